using System;

namespace GooglePlayGames
{
    // For notifying when reporting progress.
    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}

using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{

    /// <summary>A delegate to handle receiving invitations from other players. </summary>
    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);
}

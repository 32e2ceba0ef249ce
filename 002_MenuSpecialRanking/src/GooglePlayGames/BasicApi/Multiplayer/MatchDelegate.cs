namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>The method responsible for handling turn-based matches.</summary>
    public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);
}

// Stand-in for TalkingData game analytics (TalkingDataGA, TDGAAccount): records nothing.
public static class TalkingDataGA
{
	public static void OnStart(string appId, string channelId) { }
	public static void OnEnd() { }
}

public class TDGAAccount
{
	public static void SetAccount(string accountId) { }
}

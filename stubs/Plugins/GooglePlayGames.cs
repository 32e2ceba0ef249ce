// Stand-in for Google Play Games: the two multiplayer types the game's delegates name, and an achievement helper that is never signed in.
namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation
	{
	}

	public class TurnBasedMatch
	{
	}
}

public class GooglePlayAchievement
{
	public void Start() { }

	// Never busy, so the caller goes on at once.
	public bool Update() { return false; }

	public void ShowAchievementList() { }
	public void CheckAchievement() { }
}

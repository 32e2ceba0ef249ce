public static class Defines
{
	// Percent cap of the skill-up rate (ServerClientDB caps the same rate at 100).
	public const int SKILL_UP_RATE_MAX = 100;
}

public static class DelegateExtension
{
	// Runs the action if there is one.
	public static void Exec(this System.Action action)
	{
		if (action != null) {
			action();
		}
	}
}

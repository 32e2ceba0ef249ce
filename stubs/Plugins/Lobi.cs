// Stand-in for Kayac Lobi (LobiRecBridge, CommunityBridge): video capture is not supported; every call does nothing.
namespace Kayac.Lobi.SDK
{
	public static class LobiRecBridge
	{
		public static bool IsSupported() { return false; }
		public static bool IsCapturing() { return false; }
		public static void SetGameSoundVolume(float volume) { }
		public static void SetPreventSpoiler(bool prevent) { }
		public static void SetCapturePerFrame(int frames) { }
		public static void StartCapturing() { }
		public static void StopCapturing() { }
		public static void PresentLobiPost(string title, string description, long score, string category, string metaJson) { }
		public static void PresentLobiPlay() { }
		public static void PresentLobiPlay(string userExid, string category, bool letsplay, string metaJson) { }
	}

	public static class CommunityBridge
	{
		public static void OpenCommunityPage() { }
	}
}

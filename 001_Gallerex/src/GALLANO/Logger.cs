/*
 * Prefixes SDK messages with a tag and writes them to Unity's log.
 */
namespace Gallerex.GALLANO
{
	internal static class Logger
	{
		internal static void Log(string message)
		{
			UnityEngine.Debug.Log("[Gallerex] " + message);
		}
	}
}

namespace DebugEx4
{
	internal class DebugEx4Marker
	{
	}
}

/*
 * Look-up results; pfuids is keyed by PlatformID value.
 */
using System.Collections.Generic;

namespace Gallerex.GALLANO
{
	public class FBUsers
	{
		public string pfuid;
		public string fbappuid;
	}

	public class PlatformUsers
	{
		public long cuid;
		public string appuid;
		public Dictionary<long, string> pfuids;
	}
}

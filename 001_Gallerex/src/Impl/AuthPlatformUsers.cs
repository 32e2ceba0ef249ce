/*
 * Parses a cusers response into PlatformUsers entries for the current Settings.AppID only. Each
 * user's pfs become a map from pfid to pfuid, the first apps entry whose appid matches supplies
 * appuid, and a user with no matching entry is skipped.
 */
using System.Collections.Generic;
using System.Collections;
using Gallerex.GALLANO;

namespace Gallerex.Impl
{
	internal class AuthPlatformUsers : BaseDTO
	{
		internal List<PlatformUsers> platformUsers = new List<PlatformUsers>();
		
		internal AuthPlatformUsers() {
			
		}
		
		internal void Update(string json) {
			platformUsers.Clear ();
			base.Update (json);

			if (!isOK()) {
				return;
			}
			
			IList allusers = (IList)deserializedData ["cusers"];

			foreach (IDictionary p in allusers) {
				Dictionary<long, string> pfuids = new Dictionary<long, string>();
				foreach(IDictionary pf in (IList)p["pfs"]) {
					long pfid = (long)pf["pfid"];
					string pfuid = (string)pf["pfuid"];
					// Dictionary.Add throws if one user lists the same pfid twice.
					pfuids.Add(pfid, pfuid);
				}

				foreach (IDictionary apps in (IList)p["apps"]) {
					long appid = (long)apps["appid"];
					if (appid != Settings.AppID) {
						continue;
					}
					string appuid = (string)apps["appuid"];

					PlatformUsers info = new PlatformUsers();
					info.cuid = (long)p["cuid"];
					info.appuid = appuid;
					info.pfuids = pfuids;

					platformUsers.Add(info);
					break;
				}
			}
		}
	}
}

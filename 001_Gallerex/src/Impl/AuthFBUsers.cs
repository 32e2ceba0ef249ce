/*
 * Parses an fbusers response into pfuid and fbappuid pairs; the list is cleared on every update,
 * so after a failed response it stays empty.
 */
using System.Collections.Generic;
using Gallerex.GALLANO;
using System.Collections;

namespace Gallerex.Impl 
{
	internal class AuthFBUsers : BaseDTO
	{
		internal List<FBUsers> pfuids = new List<FBUsers>();
		
		internal AuthFBUsers() {
			
		}
		
		internal void Update(string json) {
			base.Update (json);
			
			pfuids.Clear ();
			
			if (!isOK()) {
				return;
			}

			IList fbuids = (IList)deserializedData ["fbusers"];
			foreach (IDictionary p in fbuids) {
				FBUsers info = new FBUsers();
				info.pfuid = (string)p["pfuid"];
				info.fbappuid = (string)p["fbappuid"];
				pfuids.Add(info);
			}
		}
	}
}

/*
 * Stores csid from a successful sessions response; a failed response leaves the previous csid in
 * place.
 */
namespace Gallerex.Impl 
{
	internal class AuthSessions : BaseDTO
	{
		internal string csid;
		
		internal AuthSessions() {
			
		}
		
		internal void Update(string json) {
			base.Update (json);
			if (!isOK()) {
				return;
			}
			csid = deserializedData["csid"] as string;
		}
		
	}
}

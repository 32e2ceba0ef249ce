/*
 * Holds a balance as free and charged parts and gives their sum as total.
 */
namespace Gallerex.GALLANO {
	public struct Balance {
		public long free;
		public long charge;
		
		public Balance(long free, long charge) {
			this.free = free;
			this.charge = charge;
		}
		
		public long total {
			get {
				return free + charge;
			}
		}
	}
}

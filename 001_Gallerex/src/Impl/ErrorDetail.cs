/*
 * Fields of one error, with every code kept as a long.
 */
namespace Gallerex.Impl
{
	public class ErrorDetail
	{
		public long Code;
		public long ExCode;
		public long InCode;
		public string Message;
		public string Detail;
	}
}

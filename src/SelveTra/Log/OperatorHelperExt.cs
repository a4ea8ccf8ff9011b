/*
 * Lets a string reference, even a null one, test itself for emptiness.
 */
namespace SelveTra.Log
{
	public static class OperatorHelperExt
	{
		public static bool IsNullOrEmpty(this string sourStr)
		{
			return string.IsNullOrEmpty(sourStr);
		}
	}
}

/*
 * Estimates a string's display width by ASCII-encoding it, counting each character that ASCII
 * cannot represent as two units and every other character as one.
 */
using System.Text;

namespace Monitor.View.Utilities
{
    public static class StringHelper
    {
        public static int StrLength(string inputString)
        {
            ASCIIEncoding asciiencoding = new ASCIIEncoding();

            int totalLength = 0;

            byte[] byteArray = asciiencoding.GetBytes(inputString);

            for (int i = 0; i < byteArray.Length; i++)
            {
                // ASCII encoding turns unrepresentable characters into '?' (63), so a literal
                // question mark is also counted as 2.
                if (byteArray[i] == 63)
                {
                    // 字符是双字节的  
                    totalLength += 2;
                }
                else
                {
                    totalLength += 1;
                }
            }

            return totalLength;
        }
    }
}

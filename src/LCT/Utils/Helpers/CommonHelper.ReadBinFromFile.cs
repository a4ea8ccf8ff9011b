/*
 * Reads a whole file into memory, returning null instead of throwing when the path does not exist.
 */
using System.IO;

namespace LCT.Utils.Helpers
{
    public static partial class CommonHelper
    {
        /// <summary>
        /// 读取二进制文件，文件不存在返回 null
        /// </summary>
        public static byte[] ReadBinFromFile(string path)
        {
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }
    }
}

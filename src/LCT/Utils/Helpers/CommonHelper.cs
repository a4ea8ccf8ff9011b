/*
 * Static helpers for the wall and firmware code. They convert wall sizes between full and
 * light-point resolution, decode status bytes into IDs and modes, format hex text, pack bytes and
 * bits, extract a firmware zip and empty a folder. Extraction starts in UnZip, which prepares the
 * target folder and code page. UnZipFirst then walks the entries and picks the firmware folder
 * name, and UnZipSecond writes each file. IsPathInsideDir guards both entry steps.
 */
using Nova.LCT.CorrectionProtocol;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Log;
using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

namespace LCT.Utils.Helpers
{
    public static partial class CommonHelper
    {
        /// <summary>
        /// 获取显示墙的宽和高
        /// </summary>
        /// <param name="heroW"></param>
        /// <param name="heroH"></param>
        public static void ObtainWAndH(SubpixelLightPointMode lightPointMode, ushort w, ushort h, out ushort heroW, out ushort heroH)
        {
            // Divides each side by the mode's light-point factor with integer division, so odd
            // sizes lose a pixel: for P2X3 a 301 x 300 wall gives 150 x 200. Modes not listed
            // return the size unchanged.
            switch (lightPointMode)
            {
                //2X2亮点
                case SubpixelLightPointMode.P2X2_2G:
                case SubpixelLightPointMode.P2X2_3G:
                case SubpixelLightPointMode.P2X2H_2G:
                case SubpixelLightPointMode.P2X2H_3G:
                case SubpixelLightPointMode.P2x2Mix:
                    heroW = (ushort)(w /2);
                    heroH = (ushort)(h / 2);
                    break;
                //1X2亮点
                case SubpixelLightPointMode.P1X2_2G:
                case SubpixelLightPointMode.P1X2_3G:
                    heroW = (ushort)(w / 2);
                    heroH = h;
                    break;
                //2X1亮点
                case SubpixelLightPointMode.P2X1_2G:
                case SubpixelLightPointMode.P2X1_3G:
                    heroW = w;
                    heroH = (ushort)(h / 2);
                    break;
                //2X3亮点
                case SubpixelLightPointMode.P2X3_2G:
                case SubpixelLightPointMode.P2X3_3G:
                    heroW = (ushort)(w / 2);
                    heroH = (ushort)(h *2/3);
                    break;
                //3X2亮点
                case SubpixelLightPointMode.P3X2_2G:
                case SubpixelLightPointMode.P3X2_3G:
                    heroW = (ushort)(w *2/ 3);
                    heroH = (ushort)(h / 2);
                    break;
                default:
                    heroW = w;
                    heroH = h;
                    break;
            }
        }

        /// <summary>
        /// 还原显示墙的宽和高
        /// </summary>
        /// <param name="heroW"></param>
        /// <param name="heroH"></param>
        public static void RevertWAndH(SubpixelLightPointMode lightPointMode, ushort w, ushort h, out ushort heroW, out ushort heroH)
        {
            // Inverse of ObtainWAndH. It multiplies in int and then casts to ushort, which wraps
            // past 65535 in an unchecked context. Truncation is not undone: 301 halved to 150
            // comes back as 300. For P2X3, a 150 x 200 size gives 300 x 300.
            switch (lightPointMode)
            {
                //2X2亮点
                case SubpixelLightPointMode.P2X2_2G:
                case SubpixelLightPointMode.P2X2_3G:
                case SubpixelLightPointMode.P2X2H_2G:
                case SubpixelLightPointMode.P2X2H_3G:
                case SubpixelLightPointMode.P2x2Mix:
                    heroW = (ushort)(w * 2);
                    heroH = (ushort)(h * 2);
                    break;
                //1X2亮点
                case SubpixelLightPointMode.P1X2_2G:
                case SubpixelLightPointMode.P1X2_3G:
                    heroW = (ushort)(w * 2);
                    heroH = h;
                    break;
                //2X1亮点
                case SubpixelLightPointMode.P2X1_2G:
                case SubpixelLightPointMode.P2X1_3G:
                    heroW = w;
                    heroH = (ushort)(h * 2);
                    break;
                //2X3亮点
                case SubpixelLightPointMode.P2X3_2G:
                case SubpixelLightPointMode.P2X3_3G:
                    heroW = (ushort)(w * 2);
                    heroH = (ushort)(h * 3/ 2);
                    break;
                //3X2亮点
                case SubpixelLightPointMode.P3X2_2G:
                case SubpixelLightPointMode.P3X2_3G:
                    heroW = (ushort)(w * 3/ 2);
                    heroH = (ushort)(h * 2);
                    break;
                default:
                    heroW = w;
                    heroH = h;
                    break;
            }
        }

        /// <summary>
        /// 通过模组编号判断NV卡
        /// </summary>
        /// <param name="moduleID"></param>
        /// <returns></returns>
        public static bool NVScanBordMouleID(int moduleID)
        {
            //扫描6300个性化NV卡时返回的值为：18455
            if (moduleID == 18455)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The top two bits act as a marker and the low six bits hold the ID. 0x85 (10 000101)
        /// gives 5, while 0xC5 has marker 11 and gives -1.
        /// </summary>
        public static int GetNVScanHardwareID(byte data)
        {
            int hardwareID = -1;
            bool bitPattern = ((data & 0xC0) >> 6) == 0b10;
            if (bitPattern)
            {
                hardwareID = data & 0x3F;
            }

            return hardwareID;
        }

        /// <summary>
        /// Only the exact bytes 0x58 and 0x78 select an HDR mode; every other value means Off.
        /// GetPQMode maps the same two bytes.
        /// </summary>
        public static HDReModeState GetHDRMode(byte data)
        {
            HDReModeState hdrMode;
            if (data == 0x58)
            {
                hdrMode = HDReModeState.HDReMode2;
            }
            else if (data == 0x78)
            {
                hdrMode = HDReModeState.HDReMode3;
            }
            else
            {
                hdrMode = HDReModeState.Off;
            }
            return hdrMode;
        }

        public static PQMode GetPQMode(byte data)
        {
            PQMode pqMode;
            if (data == 0x58)
            {
                pqMode = PQMode.PQMode24bit;
            }
            else if (data == 0x78)
            {
                pqMode = PQMode.PQMode30bit;
            }
            else
            {
                // Unmatched bytes yield PQMode 0xFF, which differs from both matched results.
                pqMode = (PQMode)0xFF;
            }
            return pqMode;
        }

        /// <summary>
        /// TargetGetIC获取后的address，得到字符串
        /// </summary>
        /// <returns></returns>
        public static string GetStringByTG(string commPort, int senderIndex, int portIndex, int scanBdIndex, uint addr)
        {
            // Example: COM3, sender 0, port 1, board 2 and address 0x1234 give
            // 【COM3-0-1-2-0x00001234】 after the prefix.
            return $"接收卡序号详情：【{commPort}-{senderIndex}-{portIndex}-{scanBdIndex}-{GetHexString(addr)}】";
        }

        /// <summary>
        /// 两个ushort组合成uint
        /// </summary>
        /// <param name="high"></param>
        /// <param name="low"></param>
        /// <returns></returns>
        public static uint GetUIntByUShort(ushort high, ushort low)
        {
            // The high half is shifted into the top 16 bits: 0x1234 and 0x5678 give 0x12345678.
            // The halves never overlap, so the sum equals a bitwise OR.
            return (((uint)high) << 16) + low;
        }

        public static string GetHexString(uint data)
        {
            // Always eight upper-case digits, so 255 prints as 0x000000FF.
            return string.Format("0x{0:X8}", data);
        }

        /// <summary>
        /// Each byte becomes two hex digits and a space, with a CRLF after every 32nd byte, so a
        /// 40-byte array spans two lines. An empty array gives an empty string, and null input
        /// throws.
        /// </summary>
        public static string GetHexString(byte[] data)
        {
            StringBuilder dataStr = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                dataStr.Append($"{data[i]:X2} ");
                if ((i + 1) % 32 == 0)
                {
                    dataStr.Append("\r\n");
                }
            }
            return dataStr.ToString();
        }

        /// <summary>
        /// Int32转两个Byte
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static Byte[] IntToBytes(Int32 input)
        {
            // Keeps only the low 16 bits, least significant byte first. 0x1234 gives {0x34, 0x12},
            // and 0x12345 loses its top bits to give {0x45, 0x23}.
            Byte[] bytes = new Byte[2];

            for (Int32 i = 0; i < 2; i++)
            {
                bytes[i] = (Byte)((input & (0xff << (i * 8))) >> (i * 8));
            }
            return bytes;
        }

        /// <summary>
        /// 两个Byte转Int32
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static Int32 BytesToInt(Byte[] bytes)
        {
            // Little-endian inverse of IntToBytes over the first two elements, so {0x34, 0x12}
            // gives 0x1234. Shorter arrays throw; extra elements are ignored.
            Int32 value = 0;

            for (Int32 i = 0; i < 2; i++)
            {
                value += (bytes[i] << (i * 8));
            }
            return value;
        }

        /// <summary>
        /// 判断功能支持
        /// </summary>
        /// <param name="data"></param>
        /// <param name="functionIndex">索引值从0开始</param>
        /// <returns></returns>
        public static bool IsSupport(byte data, byte functionIndex)
        {
            // Tests one bit counted from the least significant end. Data 0b00000101 gives true for
            // indexes 0 and 2 and false for 1. Indexes above 7 give false.
            if (functionIndex < 0 || functionIndex > 7)
            {
                return false;
            }
            else if (((data >> functionIndex) & 0b00000001) == 0b00000001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置比值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="bitPosition">0~7</param>
        /// <param name="bitValue"></param>
        /// <returns></returns>
        public static byte SetBit(byte value, int bitPosition, bool bitValue)
        {
            // Example: setting position 1 of 0x05 gives 0x07, and clearing position 0 gives 0x04.
            // Positions 8 to 31 fall outside the byte and leave it unchanged.
            if (bitValue)
            {
                return (byte)(value | (1 << bitPosition));
            }
            else
            {
                return (byte)(value & ~(1 << bitPosition));
            }
        }

        #region ZIP解压

        /// <summary>
        /// 解压Zip批处理，对返回值进行赋值
        /// </summary>
        /// <param name="zipFilePath"></param>
        /// <param name="password"></param>
        /// <param name="unZipDir"></param>
        /// <param name="framewarePath"></param>
        /// <returns></returns>
        public static bool UnZip(string zipFilePath, string password, string unZipDir, out string framewarePath)
        {
            SystemLogCtrl.Info("Form_UpdateFirmware-解压固件包");
            // The out value is set early, so a failed call still hands back an empty or partly
            // built path.
            framewarePath = "";
            try
            {
                // With no folder given, the zip is extracted beside itself into a folder named
                // after it: C:\fw\pack.zip gives C:\fw\pack. A null folder is not matched here; it
                // fails at the EndsWith call and the method returns false.
                if (unZipDir == string.Empty)
                {
                    unZipDir = zipFilePath.Replace(Path.GetFileName(zipFilePath), Path.GetFileNameWithoutExtension(zipFilePath));
                }
                // Captured before the slash below is appended; Path.Combine later adds its own
                // separator.
                framewarePath = unZipDir;
                if (!unZipDir.EndsWith(@"/"))
                {
                    unZipDir += @"/";
                }
                if (!Directory.Exists(unZipDir))
                {
                    Directory.CreateDirectory(unZipDir);
                }

                var encoding = Encoding.GetEncoding("UTF-8");
                // DefaultCodePage is a static library setting, so this UTF-8 choice also applies
                // to later zip reads that rely on the default.
                ZipConstants.DefaultCodePage = encoding.CodePage;

                string framewareName;
                UnZipFirst(zipFilePath, password, unZipDir, out framewareName);//第一次解压
                // If no accepted entry has a folder, framewareName stays empty and the result is
                // just the extraction folder.
                framewarePath = Path.Combine(framewarePath, framewareName);//拼接路径

                // Any exception is logged and gives false, possibly after some files were already
                // written.
                return true;
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error("解压异常" + $"Error:{ex}");
                return false;
            }
        }

        /// <summary>
        /// 第一次解压，得到名称
        /// </summary>
        /// <param name="zipFilePath"></param>
        /// <param name="password"></param>
        /// <param name="unZipDir"></param>
        private static void UnZipFirst(string zipFilePath, string password, string unZipDir, out string framewareName)
        {
            framewareName = "";
            using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipFilePath)))//输入流
            {
                if (!string.IsNullOrEmpty(password))
                {
                    s.Password = password;
                }
                ZipEntry theEntry;

                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // Entries whose names resolve outside the target, such as ../x.bin, are logged
                    // and skipped before any folder is made.
                    if (!IsPathInsideDir(unZipDir, unZipDir + theEntry.Name))
                    {
                        SystemLogCtrl.Error("解压跳过条目：" + theEntry.Name);
                        continue;
                    }

                    //获取压缩包文件名
                    string directoryName = Path.GetDirectoryName(theEntry.Name);
                    // Takes the first non-empty folder among accepted entries. A root readme.txt
                    // followed by fw/a.bin yields fw, while a first entry fw/sub/a.bin yields the
                    // whole fw\sub.
                    if (string.IsNullOrEmpty(framewareName))
                    {
                        framewareName = directoryName;
                    }

                    if (!string.IsNullOrEmpty(directoryName))
                    {
                        // Folders are created from each entry's path so that files inside them can
                        // be written. Entries that are only folders end here, because UnZipSecond
                        // skips names with no file part.
                        Directory.CreateDirectory(unZipDir + directoryName);
                    }
                    //第二次解压
                    UnZipSecond(unZipDir, theEntry, s);
                }
            }
        }

        /// <summary>
        /// 第二次解压
        /// </summary>
        /// <param name="unZipDir"></param>
        /// <param name="theEntry"></param>
        /// <param name="s"></param>
        private static void UnZipSecond(string unZipDir, ZipEntry theEntry, ZipInputStream s)
        {
            // Skips null entries, folder entries whose name has no file part, and an empty or null
            // target.
            if (!(theEntry != null && Path.GetFileName(theEntry.Name) != string.Empty && unZipDir != string.Empty) || string.IsNullOrEmpty(unZipDir))
            {
                return;
            }

            // Applies the containment check again, so this method writes nothing outside the
            // target even on its own.
            if (!IsPathInsideDir(unZipDir, unZipDir + theEntry.Name))
            {
                return;
            }

            // File.Create replaces any existing file of the same name. Reading stops when the
            // stream returns 0, which marks the end of the current entry, not of the archive.
            using (FileStream streamWriter = File.Create(unZipDir + theEntry.Name))
            {
                int size;
                byte[] data = new byte[2048];
                while (true)
                {
                    size = s.Read(data, 0, data.Length);
                    if (size > 0)
                    {
                        streamWriter.Write(data, 0, size);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 判断路径是否位于指定目录内
        /// </summary>
        /// <param name="baseDir"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private static bool IsPathInsideDir(string baseDir, string path)
        {
            // Both paths are made absolute and the base gets a trailing separator, so C:\out\ does
            // not accept C:\outside\a.bin by prefix. The comparison ignores case, as Windows paths
            // do.
            string fullBase = Path.GetFullPath(baseDir);
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()) && !fullBase.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                fullBase += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        /// <summary>
        /// 删除指定路径下的所有文件与文件夹
        /// </summary>
        /// <param name="targetDir"></param>
        public static void DeleteDirectoryContents(string targetDir)
        {
            // Empties the folder but keeps it; a missing folder is created instead. Subfolders are
            // emptied depth-first and then removed. A failure is logged and stops further deletion
            // at that level and every level above it, leaving the remaining items in place.
            try
            {
                if (Directory.Exists(targetDir))
                {
                    string[] filePaths = Directory.GetFiles(targetDir);
                    string[] dirPaths = Directory.GetDirectories(targetDir);

                    // 删除所有文件
                    foreach (string filePath in filePaths)
                    {
                        File.Delete(filePath);
                    }

                    // 递归删除所有子文件夹及其内容
                    foreach (string dirPath in dirPaths)
                    {
                        DeleteDirectoryContents(dirPath);
                        Directory.Delete(dirPath); // 删除子文件夹
                    }

                }
                else
                {
                    Directory.CreateDirectory(targetDir);
                }
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error(ex.ToString());
            }
        }
    }
}

/*
 * Reads a scan board's identity and program version through MarsDataSend and turns the raw bytes
 * into a ScanBoardCardVer. GetScanBoardCardVer reads the board ID first, then the hardware byte
 * and a 256-byte program block. The ID has to come first because the name lookup in
 * GetScanBoardFPGA uses it. The board name comes from the ScanBordInfo.xml list, matched by module
 * ID and, for some IDs, by hardware ID as well. When no entry fits, the name is cut out of the
 * program remark text.
 */
using System.Collections.Generic;
using BaseDataManager.Mode.ScanBorad;
using LCT.DataManager.CommonDataManager;
using LCT.DataManager.TGDataManager;
using LCT.Utils.Helpers;
using LCT.Utils.Models;
using Nova.LCT.Message.Client;
using ScanBoardConfig;


namespace BaseDataManager.DataManager
{
    public class ScanBoardVersionManager
    {
        /// <summary>
        /// Always returns the object, and callers check ReadResultInfo, which is false when either
        /// read fails. A failed ID read skips the version read, leaving version, remark and name
        /// unset.
        /// </summary>
        public ScanBoardCardVer GetScanBoardCardVer(ILCTServerBaseProxy serverProxy, ScanBoardPositionNew scanBoardPosition)
        {
            ScanBoardCardVer scanBoardCardVer = new ScanBoardCardVer();
            bool resultIDInfo = GetScanBoardID(serverProxy, scanBoardPosition, scanBoardCardVer);
            if (!resultIDInfo) return scanBoardCardVer;

            bool resultFPGAInfo = GetScanBoardFPGA(serverProxy, scanBoardPosition, scanBoardCardVer);
            if (!resultFPGAInfo) return scanBoardCardVer;
            return scanBoardCardVer;
        }

        /// <summary>
        /// 获取扫描板的ID
        /// </summary>
        /// <param name="serverProxy"></param>
        /// <param name="scanBoardPosition"></param>
        /// <param name="boardCardVer"></param>
        /// <returns></returns>
        private bool GetScanBoardID(ILCTServerBaseProxy serverProxy, ScanBoardPositionNew scanBoardPosition, ScanBoardCardVer boardCardVer)
        {
            byte[] currentResult = MarsDataSend.ReceiveCommandByScanner(serverProxy, scanBoardPosition,
                0x00000000, "", 2);
            if (currentResult == null || currentResult.Length != 2)
            {
                boardCardVer.ReadResultInfo = false;
                return false;
            }
            // Little-endian: bytes {0x34, 0x12} give 0x1234, which is 4660.
            boardCardVer.ScanBoardID = currentResult[1] << 8 | currentResult[0];
            boardCardVer.ReadResultInfo = true;
            return true;
        }

        /// <summary>
        /// 获取扫描板的program版本
        /// </summary>
        /// <param name="serverProxy"></param>
        /// <param name="scanBoardPosition"></param>
        /// <param name="boardCardVer"></param>
        private bool GetScanBoardFPGA(ILCTServerBaseProxy serverProxy, ScanBoardPositionNew scanBoardPosition, ScanBoardCardVer boardCardVer)
        {
            byte[] hardwareIDBytes = MarsDataSend.ReceiveCommandByScanner(serverProxy, scanBoardPosition,
                0x02000509, "", 1);
            if (hardwareIDBytes == null || hardwareIDBytes.Length != 1)
            {
                boardCardVer.ReadResultInfo = false;
                return false;
            }
            int hardwareId = CommonHelper.GetNVScanHardwareID(hardwareIDBytes[0]);

            byte[] currentResult = MarsDataSend.ReceiveCommandByScanner(serverProxy, scanBoardPosition,
                0x08000000, "", 256);
            if (currentResult == null || currentResult.Length != 256)
            {
                boardCardVer.ReadResultInfo = false;
                return false;
            }
            byte[] programByte = new byte[4];
            // Bytes 4 to 7 of the block hold the program version, least significant byte first.
            // Bytes 8 to 129 hold the remark text, whose NUL padding is trimmed.
            System.Array.Copy(currentResult, 4, programByte, 0, 4);
            boardCardVer.ProgramVersion = GetVerInfo(BytesToInt(programByte));
            boardCardVer.ProgramRemark = System.Text.Encoding.UTF8.GetString(currentResult, 8, 122).Trim('\0');
            // Uses the ScanBoardID set by GetScanBoardID, which is why that read runs first.
            boardCardVer.ScanBoardName = GetScanBoardNameByModuleID(boardCardVer.ScanBoardID, boardCardVer.ProgramRemark, hardwareId);
            boardCardVer.ReadResultInfo = true;
            return true;
        }

        /// <summary>
        /// Combines four bytes, least significant first: {0x01, 0x02, 0x10, 0x00} gives 0x00100201.
        /// A top byte of 0x80 or more makes the result negative, and GetVerInfo still splits it
        /// back into the same bytes.
        /// </summary>
        private int BytesToInt(byte[] bytesData)
        {
            int result = 0;
            for (int i = 0; i < 4; i++)
            {
                result += (bytesData[i] << (8 * i));
            }
            return result;
        }

        private string GetVerInfo(int ver)
        {
            string ProgramVersion = "";
            byte[] ProVerByte = new byte[4];


            int bitOffset = 0;
            for (int i = 0; i < 4; i++)
            {
                ProVerByte[i] = (byte)(ver >> bitOffset);
                bitOffset += 8;
                if (ProVerByte[i] > 0x0F)
                {
                    ProgramVersion += ProVerByte[i].ToString("X2") + ".";
                }
                else
                {
                    ProgramVersion += ProVerByte[i].ToString("X1") + ".";
                }
            }

            // Drops the trailing dot; the string is never empty here because the loop always adds
            // four parts.
            if (ProgramVersion.Length > 0) ProgramVersion = ProgramVersion.Remove(ProgramVersion.Length - 1);
            return ProgramVersion;
        }

        /// <summary>
        /// Reads the list file on every call. The remark text is used instead when
        /// SameScanBordMouleID matches the ID, when the list is null or empty, or when no entry
        /// matches. For IDs that CommonHelper.NVScanBordMouleID accepts, an entry must also match
        /// the hardware ID; for other IDs the first entry with that module ID wins.
        /// </summary>
        private string GetScanBoardNameByModuleID(int moduleID, string strRemark, int scanHardwareID)
        {
            List<ScanBordInfo> scanBordInfos;
            ConfiginfoFile.ReadScanBordInfoFromFile(ConfiginfoFile.ProgramDataPath + "ScanBordInfo.xml", out scanBordInfos);
            if (SameScanBordMouleID(moduleID) || scanBordInfos == null || scanBordInfos.Count == 0)
            {
                return GetScanBoardNameFromRemarkInfo(strRemark);
            }
            foreach (var scanBordInfo in scanBordInfos)
            {
                if (scanBordInfo.ModuleID == moduleID)
                {
                    if (CommonHelper.NVScanBordMouleID(moduleID))
                    {
                        var sameScanBordHardWare = scanBordInfo.HardWareID == scanHardwareID;
                        if (sameScanBordHardWare) return scanBordInfo.ScanBordName;
                    }
                    else
                    {
                        return scanBordInfo.ScanBordName;
                    }
                }
            }
            return GetScanBoardNameFromRemarkInfo(strRemark);
        }

        private bool SameScanBordMouleID(int moduleID)
        {
            if (moduleID == 18000)
                return true;
            else return false;
        }

        /// <summary>
        /// Takes the text between the first space and the first underscore, so "ABC X5_V1" gives
        /// "X5". With no space the start is index 0, so "X5_V1" also gives "X5". With no
        /// underscore, or an underscore directly after the space, the result is empty.
        /// </summary>
        private string GetScanBoardNameFromRemarkInfo(string remark)
        {
            string scanBoardName = "";
            if (string.IsNullOrEmpty(remark)) return "";
            int index = remark.IndexOf(" ");
            int end = remark.IndexOf("_");
            if (end > index + 1) scanBoardName = remark.Substring(index + 1, end - index - 1);
            return scanBoardName;
        }
    }
}

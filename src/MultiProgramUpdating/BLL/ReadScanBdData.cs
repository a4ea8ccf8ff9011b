/*
 * Reads fixed register ranges from one scanner board through MarsDataSend.ReceiveCommandByScanner:
 * model ID, remark text, hardware ID and the NCP feature byte. Each reader checks the length of
 * what came back, logs an error if it is wrong, and reports failure by returning false, or -1 for
 * the hardware ID. The remark bytes are decoded into a VersionItem, and the hardware ID byte is
 * converted by CommonHelper.
 */
using System;
using System.Text;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.Message.Client;
using LCT.Utils.Helpers;
using LCT.Utils.Models;
using LCT.DataManager.TGDataManager;

namespace MultiProgramUpdating.BLL
{
    public class ReadScanBdData
    {
        public bool ReadScanBdId(ILCTServerBaseProxy serverProxy, ScanBoardPositionNew scanBoardPositionNew, out byte[] data)
        {
            data = MarsDataSend.ReceiveCommandByScanner(serverProxy, scanBoardPositionNew,
                AddressMappingScanner.Scanner_ModelIdAddr, "ReadScanBdId", 
                AddressMappingScanner.Scanner_ModelIdAddr_length);
            // Any reply shorter or longer than the model ID range counts as a failed read, so
            // callers may index the bytes freely after true.
            if (data == null || data.Length != AddressMappingScanner.Scanner_ModelIdAddr_length)
            {
                SystemLogCtrl.Error("回读到数据异常");
                return false;
            }
            return true;
        }

        public bool ReadScanBdRemark(ILCTServerBaseProxy serverProxy, ScanBoardPositionNew scanBoardPositionNew, out VersionItem versionInfo)
        {
            // On failure the out value is an empty VersionItem, not null.
            versionInfo = new VersionItem();
            byte[] data = MarsDataSend.ReceiveCommandByScanner(serverProxy, scanBoardPositionNew,
                AddressMappingScanner.Scanner_RemarkAddr, "ReadScanBdRemark", 
                AddressMappingScanner.Scanner_RemarkAddr_length);
            if (data == null || data.Length != AddressMappingScanner.Scanner_RemarkAddr_length)
            {
                SystemLogCtrl.Error("回读到数据异常");
                return false;
            }
            versionInfo = ParseScanderFPGAInfo(data);
            return true;
        }

        /// <summary>
        /// 获取硬件ID
        /// </summary>
        /// <param name="serverProxy"></param>
        /// <param name="scanBoardPositionNew"></param>
        /// <returns></returns>
        public int GetHardwarID(ILCTServerBaseProxy serverProxy, ScanBoardPositionNew scanBoardPositionNew)
        {
            int hardwareId = -1;

            // Reads a single byte at this fixed address.
            byte[] retBytes = MarsDataSend.ReceiveCommandByScanner(serverProxy, scanBoardPositionNew, 0x02000509u, "GetHardwarID", 1);

            if (retBytes == null || retBytes.Length != 1)
            {
                SystemLogCtrl.Error("GetHardwarID >> 回读硬件ID异常！");
                return hardwareId;
            }

            // The raw byte is not returned; CommonHelper.GetNVScanHardwareID turns it into the ID.
            return CommonHelper.GetNVScanHardwareID(retBytes[0]);
        }

        private VersionItem ParseScanderFPGAInfo(byte[] data)
        {
            return new VersionItem()
            {
                Remark = System.Text.Encoding.UTF8.GetString(data, 8, 122).Trim('\0')
            };
        }

        /// <summary>
        /// 获取是否支持隔离
        /// </summary>
        /// <param name="serverProxy"></param>
        /// <param name="scanBoardPositionNew"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool ReadSupportNcp(ILCTServerBaseProxy serverProxy, ScanBoardPositionNew scanBoardPositionNew, out byte[] data)
        {
            data = MarsDataSend.ReceiveCommandByScanner(serverProxy, scanBoardPositionNew,
                AddressMappingScanner.NcpIsolateAddr, "IsSupportNcp",
                AddressMappingScanner.NcpIsolateAddr_length);
            // Only a reply of exactly one byte passes, whatever NcpIsolateAddr_length is.
            if (data == null || data.Length != 1)
            {
                SystemLogCtrl.Error("回读到数据异常");
                return false;
            }
            return true;
        }
    }
}

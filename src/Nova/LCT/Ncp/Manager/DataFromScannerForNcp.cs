/*
 * Reads and writes scan-board memory for one sender port through a server proxy, and reports
 * whether a board holds an NCP file and which sender ports are linked. The proxy and port name
 * given to the constructor are kept and reused by every read and write. All reads go through
 * ReceiveDataScan and all writes through Send, and both hand the call to
 * CommonMarsTransportOperate with the scan-board device type. GetScanBdStateByPostion builds on
 * ScanBdFileCurType, which reads a single flag byte, while GetSenderLink blocks on an asynchronous
 * proxy callback.
 */
using System.Collections.Generic;
using LCT.Utils.Models;
using Nova.LCT.Message.Client;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.AttendanceClass;
using Nova.LCT.GigabitSystem.HWConfigAccessor;
using Nova.LCT.GigabitSystem.DataClass;
using Nova.LCT.GigabitSystem.Log;

namespace Nova.LCT.Ncp.Manager
{
    public class DataFromScannerForNcp
    {
        /// <summary>
        /// Both properties have public setters, so replacing either after construction changes the
        /// target of every later read and write.
        /// </summary>
        public ILCTServerBaseProxy _proxy { get; set; }
        public string _portName { get; set; }
        public DataFromScannerForNcp(ILCTServerBaseProxy serverProxy,
                                     string portName)
        {
            this._proxy = serverProxy;
            this._portName = portName;
        }

        /// <summary>
        /// Only the sender and port of the given position are used, because the check always reads
        /// board 0 on that port; for example, position (1, 2, 5) is judged by board (1, 2, 0). A
        /// failed read is treated the same as a non-NCP board and yields CurRcfgxOther.
        /// </summary>
        public NcpFileModel.ScanBdShowType GetScanBdStateByPostion(ScanBoardPositionNew scanBoardPosition)
        {
            bool success;
            bool isNcpFile;
            success = ScanBdFileCurType(new ScanBoardPosition() {SenderIndex= scanBoardPosition.SenderIndex,PortIndex= scanBoardPosition.PortIndex ,ScanBdIndex =0}, out isNcpFile);
            if (success && isNcpFile)
            {
                return NcpFileModel.ScanBdShowType.CurNcpFile;
            }
            else
            {
                return NcpFileModel.ScanBdShowType.CurRcfgxOther;
            }
        }
        /// <summary>
        /// Registers a callback that stores the LinkList of the returned items and signals the
        /// event, then blocks the calling thread for up to 2000 ms.
        /// </summary>
        public List<bool> GetSenderLink(string comport, int sendindex)
        {
            List<bool> portState = new List<bool>();
            SenderPortLinkStatusAccessor senderPortLinkStatus
=  new SenderPortLinkStatusAccessor(_proxy);

            System.Threading.AutoResetEvent locker =
              new System.Threading.AutoResetEvent(false);
            senderPortLinkStatus.GetSenderPortLinkStateByComSenderIndex(comport,
                                                                         sendindex,
                                                                         (b) =>
                                                                         {
                                                                             foreach (var item in b)
                                                                             {
                                                                                 // If several items arrive, each one overwrites the
                                                                                 // previous list, so the caller receives the last
                                                                                 // item's list.
                                                                                 portState = item.LinkList; locker.Set();
                                                                             }
                                                                         }
                                                                         );
            // The result of WaitOne is ignored, so on a timeout the method returns the empty list
            // created above.
            locker.WaitOne(2000);
            return portState;
        }
        /// <summary>
        /// The return value says whether the read produced any data, and isNcpFile says what that
        /// data held; isNcpFile is always false when the method returns false.
        /// </summary>
        public bool ScanBdFileCurType(ScanBoardPosition ScanBdPos, out bool isNcpFile)
        {
            isNcpFile = false;
            var data = ReceiveDataScan((int)Nova.Equipment.Protocol.TGProtocol.AddressMapping.NcpCabinetInfoAddr,
                 "IsNcpFile",
                  1,
                  ScanBdPos);
            if (data == null || data.Length == 0)
            {
                SystemLogCtrl.Info($"0-{ScanBdPos.PortIndex}-{ScanBdPos.ScanBdIndex}data=null");
                return false;
            }
            // Only the exact value 0x5A in the first byte marks an NCP file; any other value
            // leaves isNcpFile false while the method still returns true.
            if ( data[0] == 0x5A)
            {
                isNcpFile = true;
            }
            return true;
        }


        /// <summary>
        /// Reads the whole block whose size is NcpCabinetInfoOccupancy, starting at the same
        /// address that ScanBdFileCurType reads its one flag byte from.
        /// </summary>
        public byte[] ReceiveCabinetInfo(ScanBoardPosition ScanBdPos)
        {
            return ReceiveDataScan((int)Nova.Equipment.Protocol.TGProtocol.AddressMapping.NcpCabinetInfoAddr,
                                   "GetCabinetInfo",
                                   Nova.Equipment.Protocol.TGProtocol.AddressMapping.NcpCabinetInfoOccupancy,
                                   ScanBdPos);
        }

        /// <summary>
        ///  获取箱体参数
        /// </summary>
        /// <param name="ScanBdPos"></param>
        public byte[] ReceiveCabinetPara(ScanBoardPosition ScanBdPos)
        {

            // Reads 512 bytes from the fixed address 0x2000000; it uses the same tag as
            // ReceiveCabinetId.
            return ReceiveDataScan(0x2000000,
                                   "GetCabinetScan",
                                   512,
                                   ScanBdPos);
        }

        public byte[] ReceiveCabinetId(ScanBoardPosition ScanBdPos)
        {
            return ReceiveDataScan((int)Nova.Equipment.Protocol.TGProtocol.AddressMapping.NcpCabinetIDAddr,
                                   "GetCabinetScan",
                                   Nova.Equipment.Protocol.TGProtocol.AddressMapping.NcpCabinetIDOccupancy,
                                   ScanBdPos);
        }


        /// <summary>
        /// The result is passed back unchanged, so callers must handle null or empty data
        /// themselves, as ScanBdFileCurType does.
        /// </summary>
        private byte[] ReceiveDataScan(int addr,
                                       string tag,
                                       int dataLength,
                                       ScanBoardPosition scanBoardPosition)
        {
            return CommonMarsTransportOperate.CommonReceiveCommand(_proxy,
                                                                    _portName,
                                                                    DeviceTypes.ScanBoard,
                                                                    scanBoardPosition,
                                                                    addr,
                                                                    tag,
                                                                    dataLength);
        }

        /// <summary>
        /// Counterpart of ReceiveDataScan for writes; it returns the transport helper's success
        /// flag.
        /// </summary>
        public bool Send(int Addr,
                              string Tag,
                              byte[] Data,
                              ScanBoardPosition pos)
        {
            return CommonMarsTransportOperate.CommonSendCommand(_proxy,
                                                                 _portName,
                                                                 DeviceTypes.ScanBoard,
                                                                 pos,
                                                                 Addr,
                                                                 Tag,
                                                                 Data);
        }
    }
}

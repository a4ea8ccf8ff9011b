/*
 * Pushes parameter writes to a single scan board through NCPFileHelper. ScannerArgsAdjustSend
 * works through a list of NcpArgsAdjustModel entries in order, sending each one either as a file
 * or as raw register bytes. ScannerFactSolidSend writes one fixed byte to one fixed register. Both
 * methods report any failure as false, including a thrown exception, instead of letting it escape.
 */
using System;
using System.Collections.Generic;
using Nova.LCT.Message.Client;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.AttendanceClass;
using Nova.LCT.GigabitSystem.HWConfigAccessor;

using System.Windows.Forms;
using System.IO.Ports;
using Nova.LCT.GigabitSystem.SystemConfig;
using ICSharpCode.SharpZipLib.Zip;

namespace Nova.LCT.Ncp.Manager
{
    public static class NcpArgsAdjustHelper
    {
        public static bool ScannerArgsAdjustSend(ILCTServerBaseProxy ServerProxy,
            string comPort,
            ScanBoardPosition scanBoardPosition,
            List<NcpArgsAdjustModel> argsAdjustInfoList)
        {
            try
            {
                 
                // A null or empty list counts as failure, not as a successful write of nothing.
                if (argsAdjustInfoList == null ||
                   argsAdjustInfoList.Count == 0)
                {
                    return  false;
                }
                // The position is narrowed to the byte and 16-bit widths that the NCPFileHelper
                // write methods take.
                byte senderIndex = (byte)scanBoardPosition.SenderIndex;
                byte portIndex = (byte)scanBoardPosition.PortIndex;
                UInt16 scanBdIndex = (UInt16)scanBoardPosition.ScanBdIndex;
                // Entries are sent in list order; the first failed write returns false at once,
                // and the remaining entries are not sent.
                foreach (NcpArgsAdjustModel item in argsAdjustInfoList)
                {
                    // isFile selects the source: file entries send filePath and ignore
                    // registerData, while other entries send registerData together with its
                    // length.
                    if (item.isFile)
                    {
                        //文件参数写入
                        if (!NCPFileHelper.WriteParamFromScanBorad_File(ServerProxy,
                            comPort,
                            senderIndex,
                           
                            portIndex,
                            scanBdIndex,
                            item.registerAddress,
                           
                            item.filePath,
                              0,
                            item.waitTimelong,
                            0))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        //单条参数写入
                        if (!NCPFileHelper.WriteParamFromScanBorad(ServerProxy,
                              comPort,
                              senderIndex,
                              
                              portIndex,
                              scanBdIndex,
                              item.registerAddress,
                              item.registerData,
                              item.registerData.Length,
                             0,
                              item.waitTimelong,
                              0))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {

                // Any exception becomes false; for example, a non-file entry with null
                // registerData throws when its Length is read and ends up here.
                return false;
            }
        }
        public static bool ScannerFactSolidSend(ILCTServerBaseProxy ServerProxy, string comPort, ScanBoardPosition scanBoardPosition)
        {
            try
            {
                byte senderIndex = (byte)scanBoardPosition.SenderIndex;
                byte portIndex = (byte)scanBoardPosition.PortIndex;
                UInt16 scanBdIndex = (UInt16)scanBoardPosition.ScanBdIndex;
             
                // Both the register address and the single data byte 0xFE are fixed, and the write
                // waits 10000 ms, whereas list entries default to a wait of 0.
                uint curMode = 0x01000011;
                //单条参数写入
                var curModedata = new byte[] { 0xFE };
                if (!NCPFileHelper.WriteParamFromScanBorad(ServerProxy,
                      comPort,
                      senderIndex,
                      
                      portIndex,
                      scanBdIndex,
                      curMode,
                      curModedata,
                      curModedata.Length,
                      0,
                      10000,
                      0))
                {
                    return false;
                }
 
                return true;
            }
            catch (Exception)
            {

                return false;
            }
        } 
    }
   
    /// <summary>
    /// Describes one write for ScannerArgsAdjustSend: a register address plus either raw bytes or a
    /// file path, as chosen by isFile.
    /// </summary>
    public class NcpArgsAdjustModel
    {
        public uint registerAddress { get; set; }
        public byte[] registerData { get; set; }
        public bool isFile { get; set; } = false;
        public string filePath { get; set; }
        /// <summary>
        /// This wait time is passed unchanged to NCPFileHelper; it is 0 unless the caller sets it.
        /// </summary>
        public int waitTimelong { get; set; } = 0;
    }
  
    /// <summary>
    /// Carries rotation and light settings as plain properties, with no logic of its own.
    /// </summary>
    public class AdjustParamter
    {
        public bool IsRotate { get; set; }
        /// <summary>
        /// 旋转值
        /// </summary>
        public int RatateValue { get; set; }
        public bool IsOpenLight { get; set; }
        /// <summary>
        /// 开灯还是关灯
        /// </summary>
        public bool OpenOrClose { get; set; }
    }
}

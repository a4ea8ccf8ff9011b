/*
 * Reads and restores screen brightness over the scanner protocol for the main form.
 * StartLightspotCorrection reads each screen's global brightness and stores it as a percent in
 * lastscreenLum, and CloseLightspotCorrection writes those stored percents back. Reads go to one
 * scanner address per screen. Writes are broadcast to every master port and its redundant slave
 * ports, and GetScreenAllPort builds both address lists from the selected port's display list.
 * Every read or write first checks DetectServerWhenSetInfo, and results arrive in asynchronous
 * Then callbacks rather than as return values. A background loop clears old logs, and the rest
 * holds helper types, Win32 constants, delegate signatures and shared static settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Threading;

using DevComponents.DockingNova;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.NovaControl;
using DevComponents.DotNetBar.Rendering;
using Nova.Control.Module.LEDCabinet.Control.SetLedHardwareControl;
using Nova.LCT.GigabitSystem;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.HardwareFiles;
using Nova.LCT.GigabitSystem.OEMSetting;
using Nova.LCT.GigabitSystem.ProtocolEnum;
using Nova.LCT.GigabitSystem.SystemConfig;
using Nova.LCT.GigabitSystem.UI;
using Nova.LCT.GigabitSystem.Util;
using Nova.LCT.GigabitSystem.Control.FlashRunInfoDisplay;
using Nova.LCT.GigabitSystem.Control.OnlineCheckCfg;
using SelveTra;
using Nova.LCT.GigabitSystem.DataClass;
using Nova.LCT.GigabitSystem.DataClass.Monitor;

using System.Drawing.Drawing2D;
using System.Threading.Tasks;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels;
using Nova.Data.Manager.Common;
using Nova.Monitoring.Common;
using Nova.Communication.Models;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.GigabitSystem.AdvancedOperate.DisplayConfig.AntiCheat;
using Nova.LCT.Ledset.Common.Dao;
using Nova.LCT.GigabitSystem.UI.Core.Log;
using Nova.LCT.GigabitSystem.TVScreenConfig;
using Nova.LCT.GigabitSystem.TVCorrectConfig;
using Nova.LCT.GigabitSystem.TVColorRestore;
using Nova.LCT.Message.Client;
using Nova.LCT.GigabitSystem.Software;
using Nova.LCT.GigabitSystem.HardwareFiles.Model;
using Nova.LCT.GigabitSystem.UI.TabPage.ColorRestore;
using Nova.LCT.GigabitSystem.Common.PortUtility.SenderPort;
using Nova.LCT.GigabitSystem.Common.PortUtility;
using Nova.LCT.GigabitSystem.Common.SenderModel;
using Nova.LCT.GigabitSystem.Common.MultiSenderTools;
using Nova.LCT.GigabitSystem.Common.HardwareFiles.PackageLib;
using Nova.LCT.GigabitSystem.Common.Hardware;
using Nova.LCT.GigabitSystem.DataAccess;
using Nova.LCT.GigabitSystem.UI.Helper;
using Nova.LCT.GigabitSystem.Common.Model;
using Nova.LCT.GigabitSystem.Common.ControllModel;
using Nova.LCT.Message.Common.Request;
using Nova.LCT.GigabitSystem.Common.DataMgrModel.View;
using Nova.LCT.GigabitSystem.Common.DataMgrModel.ViewCommand;
using Nova.LCT.GigabitSystem.Common.Manager;
using Nova.Data.Manager.Common.MemoryData;
using Nova.LCT.GigabitSystem.Common.MemoryData.LcmfcColorTemperature;
using Nova.LCT.EncDeviceVersionDataClass;
using Nova.LCT.GigabitSystem.Control.ScreenStatusDisplay;
using Nova.LCT.GigabitSystem.ModuleCabinetDataBase;
using Nova.LCT.GigabitSystem.DataClass.Monitor;
using Nova.LCT.GigabitSystem.Threads;
using System.Threading.Tasks;
using Nova.LCT.GigabitSystem.UI.SenderForConfig;
using Nova.LCT.GigabitSystem.ScreenSplits;
using Nova.LCT.GigabitSystem.DataClass;
using Nova.Control.Forms;
using Nova.LCT.GigabitSystem.PollingScannerRegister;
using Nova.LCT.GigabitSystem;
using Nova.LCT.GigabitSystem.Assistant;
using Nova.LCT.GigabitSystem.HWPointDetect;
using System.Drawing.Imaging;
using Nova.LCT.GigabitSystem.SystemConfig.HttpPackage;
using Nova.Lct.Framework;
using System.Drawing.Drawing2D;
using Nova.LCT.GigabitSystem.SystemConfig;
using Nova.LCT.GigabitSystem;
using Nova.Resources.UI;
using Nova.Windows.Forms;
using Nova.LCT.GigabitSystem.Common.Log;
using Nova.LCT.GigabitSystem.Protocol.FiberMonitor;
using Nova.LCT.GigabitSystem.Common.FileManager;
using Nova.Equipment.Protocol.TGProtocol;
using Nova.Message.Common;
using Nova.IO.Port;
using Nova.LCT.GigabitSystem.Files;


namespace Nova.GigabitController
{
    public partial class FormMain : Form, ILCTFunctionForm
    {
        /// <summary>
        /// Each call starts another endless loop through Task.Factory that nothing stops, so
        /// calling it twice clears the logs twice per interval. By default, logs up to 5 days old
        /// are kept.
        /// </summary>
        private void ClearLogTimer(int maxRemainDay = 5)
        {
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    try
                    {
                        // Runs once right away, then again after each 6-hour sleep, keeping logs
                        // up to maxRemainDay days old. A failed clearing is logged and tried again.
                        SelveTra.Log.LogHelpers.ClearHistoryLog(maxRemainDay);
                    }
                    catch (Exception ex)
                    {
                        SystemLogCtrl.Error("Error:" + ex.Message);
                    }
                    // 6 * 60 * 60 * 1000 = 21,600,000 ms, and the task's thread stays blocked for
                    // that whole sleep.
                    Thread.Sleep(6 * 60 * 60 * 1000); //每6小时 
                }
            });
        }







        /// <summary>
        /// 开启人眼修正功能
        /// </summary>
        private void StartLightspotCorrection()
        {
            // Takes the list reference once, so the null check, the count and the loop all work on
            // the same list object.
            var tempList = LEDDisplayInfoList;
            if (tempList!=null && tempList.Count>0)
            {
                for (int i = 0; i < tempList.Count;i++ )
                {
                    // The index i is also used to index
                    // _allCommPortLedDisplayDic[_selectedPortName] in GetScreenAllPort, so both
                    // lists must order screens the same way. The reads are asynchronous, so this
                    // loop returns before lastscreenLum is filled.
                    ReadScreenLum(i);
                }
                
            }
        }

        private void CloseLightspotCorrection()
        {
            var tempList = LEDDisplayInfoList;
            if (tempList != null && tempList.Count > 0)
            {
                for (int i = 0; i < tempList.Count; i++)
                {
                    // A screen whose read never succeeded has no entry and is skipped, so its
                    // brightness is not touched. The -1 check also skips an entry that holds the
                    // failure marker.
                    if (lastscreenLum.ContainsKey(i))
                    {
                        int record = lastscreenLum[i];
                        if (record!=-1)
                        {
                            // The stored value is a percent from 0 to 100, and SendBrightness
                            // converts it back to a raw byte.
                            SetScreenLum(i, record);
                        }
                        
                    }
                }

            }
        }




        /// <summary>
        /// Any exception is caught and discarded, such as a missing port key, a screen index past
        /// the list, or no usable scanner in ReadBrightness. A failure therefore only shows up as a
        /// missing or unchanged lastscreenLum entry.
        /// </summary>
        private void ReadScreenLum(int selectedScreen)
        {
            try
            {
                if (!DetectServerWhenSetInfo())
                    return;
                if (_scanBoardProp == null || _scanBoardProp.StandardLedModuleProp == null)
                {
                    return;
                }
                // With isRead true, every port gets scanner address 0, and redundant slave ports
                // whose master is already listed are added too.
                List<ScannerAddr> scanners = GetScreenAllPort(_selectedPortName,_allCommPortLedDisplayDic[_selectedPortName],selectedScreen, _senderRedundancyDic,true);
                ReadBrightness(scanners, selectedScreen);
                
            }
            catch (Exception exception)
            {
                exception.ToString();
            }
        }

        private void ReadBrightness(List<ScannerAddr> scanners, int selectedScreen)
        {
            if (!DetectServerWhenSetInfo())
                return;
            if (scanners != null && scanners.Count>0)
            {
                // Only one scanner is queried: the first whose SenderIndex is not 0xff. If there
                // is none, First throws, and the catch in ReadScreenLum takes the exception.
                ScannerAddr scannerAddr = scanners.First(a => a.SenderIndex != 0xff);
                List<ScannerAddr> readScanners = new List<ScannerAddr>();
                readScanners.Add(scannerAddr);
                // Reads a single byte at the global brightness address.
                ReadDataStruct readStruct = new ReadDataStruct(AddressMapping.GlobalBrightnessAddr, 1, "ReadGlobalBrightness", 1000);
                ScannerReader.ReadAllScannerData(_proxy, readScanners, readStruct)
                    .Then(((List<PackageRequestReadData> res) => 
                    {
                    if (res != null && res.Count > 0)
                    {
                        // -1 marks a failed read. Nothing is stored in that case, so an earlier
                        // recorded value for this screen is kept.
                        int lum = -1;
                        PackageRequestReadData message = res[0];
                        if (VerifyPackageResult(message))
                        {
                            // Scales the raw byte 0–255 to a percent. For example, 128 gives 12800
                            // / 255 = 50.196, which rounds to 50; 255 gives 100 and 0 gives 0.
                            lum =(int)Math.Round(((double)(message.Data[0]*100)/(0xff)));
                            
                        }


                        if (lum != -1)
                        {
                            // Updates the entry if it exists and inserts it otherwise, so the
                            // latest successful read for a screen replaces any earlier one.
                            if (lastscreenLum != null)
                            {
                                if (lastscreenLum.ContainsKey(selectedScreen))
                                {
                                    lastscreenLum[selectedScreen] = lum;
                                }
                                else
                                {
                                    lastscreenLum.Add(selectedScreen, lum);
                                }
                            }
                        }
                    }
                    }));
            }
        }
        /// <summary>
        /// Exceptions are caught and discarded here as in ReadScreenLum, so a failed write gives no
        /// signal to the caller.
        /// </summary>
        private void SetScreenLum(int selectedScreen,int lum)
        {
            try
            {
                if (!DetectServerWhenSetInfo())
                    return;
                if (_scanBoardProp == null || _scanBoardProp.StandardLedModuleProp == null)
                {
                    return;
                }

                // With isRead false, every master port and redundant slave port gets the
                // scan-board broadcast address, so all scanners behind those ports receive the new
                // value.
                List<ScannerAddr> scanners=GetScreenAllPort(_selectedPortName, _allCommPortLedDisplayDic[_selectedPortName], selectedScreen, _senderRedundancyDic, false);
                SendBrightness(scanners, lum);



            }
            catch (Exception exception)
            {
                exception.ToString();
            }
        }

        /// <summary>
        /// Created in the signaled state, so the first WaitOne on it returns at once.
        /// </summary>
        private static AutoResetEvent autoResetEvent = new AutoResetEvent(true);
        /// <summary>
        /// Returns null when the display list is empty or the display reports no port info. A
        /// selectedScreen beyond the list throws. The read and write branches differ only in the
        /// scanner address given to each ScannerAddr.
        /// </summary>
        private List<ScannerAddr> GetScreenAllPort(string selectedPortName, List<ILEDDisplayInfo> lEDDisplayInfoList, int selectedScreen, Dictionary<string, List<SenderRedundancyInfo>> senderRedundancyDic,bool isRead)
        {
            if (lEDDisplayInfoList == null || lEDDisplayInfoList.Count == 0)
            {
                return null;
            }

            ILEDDisplayInfo ledDisplayInfo = lEDDisplayInfoList[selectedScreen];
            List<ScreenPortAddrInfo> tempPorts = null;
            ledDisplayInfo.GetScreenPortAddrInfo(out tempPorts);
            if (tempPorts == null)
            {
                return null;
            }
            var scanners = new List<ScannerAddr>();
            if (isRead)
            {
                tempPorts.ForEach(masterPort =>
                {
                    scanners.Add(new ScannerAddr(selectedPortName, masterPort.SenderIndex, masterPort.PortIndex, 0));
                });
                if (senderRedundancyDic != null && senderRedundancyDic.Count != 0
                    && senderRedundancyDic.ContainsKey(selectedPortName)
                    && senderRedundancyDic[selectedPortName] != null
                    && senderRedundancyDic[selectedPortName].Count != 0)
                {
                    // Keeps only redundancy entries whose master sender and port pair is already
                    // in scanners, so backups of other screens' ports are left out. For example,
                    // if master (0,1) is listed and an entry maps master (0,1) to slave (1,1),
                    // then (1,1) is added.
                    var havePorts = senderRedundancyDic[selectedPortName].FindAll(w =>
                    {
                        return
                            scanners.FindIndex(
                                w1 => w1.SenderIndex == w.MasterSenderIndex && w1.PortIndex == w.MasterPortIndex) >= 0;
                    });
                    havePorts.ForEach(slavePort =>
                    {
                        scanners.Add(new ScannerAddr(selectedPortName, slavePort.SlaveSenderIndex,
                            slavePort.SlavePortIndex, 0));
                    });
                }

            }
            else
            {
                tempPorts.ForEach(masterPort =>
                {
                    scanners.Add(new ScannerAddr(selectedPortName, masterPort.SenderIndex, masterPort.PortIndex,
                        SystemAddress.SCANBOARD_BROADCAST_ADDRESS));
                });
                if (senderRedundancyDic != null && senderRedundancyDic.Count != 0
                    && senderRedundancyDic.ContainsKey(selectedPortName)
                    && senderRedundancyDic[selectedPortName] != null
                    && senderRedundancyDic[selectedPortName].Count != 0)
                {
                    // Same master-match filter as the read branch, with the slave ports added at
                    // the broadcast address.
                    var havePorts = senderRedundancyDic[selectedPortName].FindAll(w =>
                    {
                        return
                            scanners.FindIndex(
                                w1 => w1.SenderIndex == w.MasterSenderIndex && w1.PortIndex == w.MasterPortIndex) >= 0;
                    });
                    havePorts.ForEach(slavePort =>
                    {
                        scanners.Add(new ScannerAddr(selectedPortName, slavePort.SlaveSenderIndex,
                            slavePort.SlavePortIndex, SystemAddress.SCANBOARD_BROADCAST_ADDRESS));
                    });
                
                }
            }
                


            
            return scanners;
        }

        /// <summary>
        /// Turns the asynchronous GetFirstAliveScan into a blocking call by waiting up to 20,000 ms
        /// on a local event that the callback sets. It returns null for an empty port name, a null
        /// display, or a timeout, and a timeout is only logged.
        /// </summary>
        private static PollingScannerRegisterAccessor.PackInfo GetAliveScan(ILCTServerBaseProxy serverProxy, string selectedPortName,ILEDDisplayInfo ledDisplay)
        {
            AutoResetEvent locker = new AutoResetEvent(false);
            var channelAlive = new  PollingScannerRegisterAccessor(serverProxy);
            PollingScannerRegisterAccessor.PackInfo linkInfo = null;
            if (string.IsNullOrEmpty(selectedPortName) || ledDisplay == null)
            {
                SystemLogCtrl.Info(string.Format("param is null,_selectedPortName：{0}", selectedPortName));
                return null;
            }
            channelAlive.GetFirstAliveScan(selectedPortName, ledDisplay).Then((ren => 
            {
                linkInfo = ren;
                locker.Set();
            }));
            // If the callback fires after the wait has timed out, its result is lost, because the
            // method has already returned.
            if (!locker.WaitOne(20000, false))
            {
                SystemLogCtrl.Info(string.Format("locker.WaitOne == false"));
            }
            return linkInfo;
        }
        private void SendBrightness(List<ScannerAddr> scanners, int brightValuePercent)
        {
            if (!DetectServerWhenSetInfo())
                return;
            // Converts a percent to a raw byte, with 0–100 as the expected range. For example, 50
            // gives 0.5 * 255 = 127.5, and Math.Round rounds half to even, giving 128.
            // ReadBrightness turns 128 back into 50, so a saved value survives the round trip.
            var writeDataStruct = new WriteDataStruct(AddressMapping.GlobalBrightnessAddr,
                 new byte[] {(byte)Math.Round((brightValuePercent / 100f * 0xff))}, "", 1000);
            ScannerSender.SendAllScannerData(_proxy, scanners, writeDataStruct)
                .Then((res => 
                {
                    // The save flag is set only when every scanner reports success. A single
                    // failure or an empty result leaves the flag unchanged.
                    if (VerifyResIsOk(res))
                    {
                        if (_saveDataToHWInfo != null)
                        {
                            _saveDataToHWInfo.IsSaveBrightAdjustInfo = true;
                        }
                    }
                }));
        }

        /// <summary>
        /// A reply counts as good only when the packet result is Successful, the communication
        /// result is Successed and the ack code is zero. A null package fails.
        /// </summary>
        private bool VerifyPackageResult(PackageBase package)
        {
            if (package == null)
            {
                return false;
            }
            if (package.PackResult == PackageResults.Successful
                && package.CommResult == CommResults.Successed
                && package.AckCode == 0x00)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// An empty or null result list returns false, so getting no replies is not treated as
        /// success.
        /// </summary>
        private bool VerifyResIsOk(List<bool> res)
        {
            if (res == null || res.Count == 0)
                return false;
            for (int i = 0; i < res.Count; i++)
            {
                if (!res[i])
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Builds every scanner and write pair, grouped scanner by scanner. For example, 2 scanners
        /// and 3 writes give 6 entries in the order s0w0, s0w1, s0w2, s1w0 and so on. It returns
        /// null if either list is null or empty.
        /// </summary>
        private List<SpecifySendScannerData> GetspecifySendScannerDatas(List<ScannerAddr> scanners,List<WriteDataStruct> writeDataStructs)
        {
            if (scanners == null || scanners.Count == 0 || writeDataStructs == null || writeDataStructs.Count == 0)
                return null;
            var specifySendScannerDatas = new List<SpecifySendScannerData>();
            for (int i = 0; i < scanners.Count; i++)
            {
                for (int j = 0; j < writeDataStructs.Count; j++)
                {
                    specifySendScannerDatas.Add(new SpecifySendScannerData(scanners[i],writeDataStructs[j]));
                }
            }
            return specifySendScannerDatas;
        }
        /// <summary>
        /// Returns true only when a proxy exists and its equipment table has at least one entry.
        /// Every read and write in this file checks this first and quietly does nothing when it is
        /// false.
        /// </summary>
        private bool DetectServerWhenSetInfo()
        {
            bool isok = true;
            if (_proxy == null)
            {
                isok = false;
            }
            else if (_proxy.EquipmentTable.Count <= 0)
            {
                isok = false;
            }
            return isok;
        }
        #region new LCT

        /// <summary>
        /// Pairs a port name with the hardware card type reported for it.
        /// </summary>
        private class ReadSysCOMInfo
        {
            public string PortName;
            public NSCardType HWCardType;

            public ReadSysCOMInfo(string portName, NSCardType hwCardType)
            {
                this.PortName = portName;
                this.HWCardType = hwCardType;
            }
        }

        /// <summary>
        /// Equals and CompareTo look only at ScreenName, so two objects with the same screen name
        /// are equal whatever their counts. Clone copies all five fields.
        /// </summary>
        private class EmailPointDetectInfo : ICloneable, IComparable, IEquatable<EmailPointDetectInfo>
        {
            public string ScreenName;
            public int AllPointCount;
            public int AllErrPointCount;
            public int AllScanBCount;
            public int ErrScanBCount;
            public object Clone()
            {
                EmailPointDetectInfo newObj = new EmailPointDetectInfo();
                newObj.ScreenName = this.ScreenName;
                newObj.AllErrPointCount = this.AllErrPointCount;
                newObj.AllPointCount = this.AllPointCount;
                newObj.AllScanBCount = this.AllScanBCount;
                newObj.ErrScanBCount = this.ErrScanBCount;
                return newObj;
            }
            public bool Equals(EmailPointDetectInfo other)
            {
                if (other == null)
                {
                    return false;
                }
                if (other.ScreenName == this.ScreenName)
                {
                    return true;
                }
                return false;
            }
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }
                EmailPointDetectInfo other = obj as EmailPointDetectInfo;
                if (other == null)
                {
                    return false;
                }
                return this.Equals(other);
            }
            public int CompareTo(object obj)
            {
                EmailPointDetectInfo e = obj as EmailPointDetectInfo;
                // string.CompareTo compares by the current culture, so the order of screen names
                // can depend on culture settings.
                return this.ScreenName.CompareTo(e.ScreenName);
            }
        }

        /// <summary>
        /// None is the first member, so a default CurDisplayModule value is None.
        /// </summary>
        private enum CurDisplayModule
        {
            None,
            ScreenConfig,
            Brightness,
            LibraryManager,
            Correction,
            DisplayCtrl,
            Monitor,
            FuncCard,
            GlobalSetting,
            CombineManager,
            PointDetect,
            PicturePrestore,
            ColorRestroe,
            ProfessorSetting,
            MultiBatchControl,
            ScreenEffectAdjust,
            ModelId,
            ErrorBitTest,
            QuickScreenConfig,
            Imagequality,
            PingBossReload,
            PingBossConfig,
            OnlineCheckCfg,
            PingBossPrivatization,
            BoxDehumid,
            BlackScreenSleep,
        }
        /// <summary>
        /// Built once, when the type is first initialized, from the application's base directory.
        /// </summary>
        static string APPLICATION_LANG_PATH = AppDomain.CurrentDomain.BaseDirectory + @"\Lang\";
        public static bool IsPingBossReloadShow = false;


        /// <summary>
        /// These values match the Win32 GetSystemMetrics indices of the same names.
        /// </summary>
        public static int SM_CYCAPTION = 4;
        public static int SM_CYSMCAPTION = 51;
        public static int SM_CXFIXEDFRAME = 7;
        public static int SM_CYFIXEDFRAME = 8;
        public static int SM_CXFRAME = 32;
        public static int SM_CYFRAME = 33;
        public static int SM_CXEDGE = 45;
        public static int SM_CYEDGE = 46;

        #region
        //无论它的大小、位置是否改变，制定它为非激活态。   0x0010
        public static uint SWP_NOACTIVATE = 0x0010;
        //维持尺寸不变
        public static uint SWP_NOSIZE = 0x0001;//0000 0001
        //维持位置不变
        public static uint SWP_NOMOVE = 0x0002;//0000 0010
        //使窗口可见。  0x0040
        public static uint SWP_SHOWWINDOW = 0x0040;//0100 0000
        //使窗口隐藏。  0x0080
        public static uint SWP_HIDEWINDOW = 0x0080;//1000 0000
        //用Z次序做参数，保持当前次序
        public static uint SWP_NOZORDER = 0x0004;
        #endregion

        private static List<OEDiscriptionItem> _oeDiscriptionItemList = null;


        #region ui新增
        private delegate void ChangeDeviceListDele(Dictionary<string, EquipmentInfo> equipmentTable);
        private delegate System.Windows.Forms.DialogResult ShowCustomMessageBoxDele(Form parent, string sMsg, string sTitle, MessageBoxButtons Button, Nova.Windows.Forms.MessageBoxIconType messageType);
        /// <summary>
        /// Static readonly, so one object instance is shared by all FormMain instances.
        /// </summary>
        private static readonly object _imagequalityObj = new object();
        private delegate void ChangeProcessStatusDele(string strMsg);
        private delegate void ChangeSoftwareModeDele(bool isNoHardware);
                

        private delegate void AsyncOpenMonitorDel(bool isDisplay, string commandText);
        private delegate bool RegisterToServerDele(SystemType sysType);
        
        

        private delegate void ReadSoftwareInfoCompeleteDele(object sender, Nova.LCT.GigabitSystem.CommonInfoAccessor.CommonInfoCompeleteArgs args);


        private delegate void CloseProcessFormDele();
        private delegate void ShowProcessFormDele(string msg,bool isShowCancelButton);
        private delegate void ChangeSystemDisplayDele();
        private delegate void StartPowerForm(bool enable);
        private delegate void UpdateAsynControlDele(bool enable);
        #endregion

        /// <summary>
        /// 13 equals 5 percent of 255, rounded: 0.05 * 255 = 12.75, which gives 13. This is the
        /// same percent-to-byte conversion that SendBrightness uses.
        /// </summary>
        public static int GammaBrightMinValueFor2053 = 13;
        public static byte GammaBrightMinValuePercentFor2053 = 5;
        #endregion
    }
}

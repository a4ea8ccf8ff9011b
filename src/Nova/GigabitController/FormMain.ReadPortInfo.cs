/*
 * Handles several jobs of the main form. It reports usage events on a background task and finds
 * the advanced-user password through a chain of file fallbacks. It fills a scan board property
 * object with fixed defaults and builds the screen-config and reload dialogs. It reads
 * configuration from each port through callback chains. In one chain, a screen-info result starts
 * a redundancy read for the same port, and that result starts the next port's screen read. A
 * second chain reads sender modulation, and a third reads sender inherent then HDMI settings.
 * Exceptions are shown in an error dialog that can end the process.
 */
using BaseDataManager;
using CloudBuryPointManager;
using CloudBuryPointManager.Command;
using CloudBuryPointManager.Common;
using CloudBuryPointManager.Helper;
using datacollector.ViewModel;
using DistributeLoadProgram;
using Nova.Control;
using Nova.Diagnostics;
using Nova.LCT.Common.Models;
using Nova.LCT.GigabitSystem.AsyncDeviceLogin;
using Nova.LCT.GigabitSystem.AsyncDeviceSetting;
using Nova.LCT.GigabitSystem.CommonInfoAccessor;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.DataClass;
using Nova.LCT.GigabitSystem.Files;
using Nova.LCT.GigabitSystem.HardwareFiles;
using Nova.LCT.GigabitSystem.HWConfigAccessor;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.GigabitSystem.MonitorClientManager;
using Nova.LCT.GigabitSystem.ProtectCopyright;
using Nova.LCT.GigabitSystem.UI;
using SelveTra;
using SelveTra.Config;
using Nova.LCT.Message.Client;
using Nova.Windows.Forms;
using NovaLct.LCTServer.Client;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using static Nova.LCT.GigabitSystem.ModuleCabinetDataBase.ModuleCabinetDB;
using Nova.LCT.GigabitSystem.HWPointDetect;
using Nova.LCT.GigabitSystem.LEDConfigAccessor;
using Nova.LCT.GigabitSystem.ModuleCabinetControl;
using Nova.LCT.GigabitSystem.AsyncDeviceSetting;
using Nova.LCT.GigabitSystem.LEDConfigAccessor;
using Nova.LCT.GigabitSystem.UI;
using System.Diagnostics;
using Nova.FuncCard;

namespace Nova.GigabitController
{
    public partial class FormMain : Form, ILCTFunctionForm
    {
        /// <summary>
        /// Does its work on a thread-pool task, so the caller never waits for the report. Only the
        /// two operation strings compared below do anything; any other value starts a task that
        /// does nothing.
        /// </summary>
        private void reportShenCeData(string operation)
        {
            Task.Factory.StartNew(() =>
            {
                if (operation == "安装")
                {
                    // Convert.ToBoolean returns false for a missing (null) setting, so no install
                    // event is sent. Text that is not a boolean throws FormatException, which ends
                    // the task before anything is sent.
                    string runZero = ConfigurationManager.AppSettings["FirstLaunch"];
                    SystemLogCtrl.Info("dev test0 :" + runZero);
                    bool isRunZero = Convert.ToBoolean(runZero);
                    if (isRunZero)
                    {
                        // The flag is written back as false before the message is sent. The
                        // install event is therefore reported at most once, even if the send
                        // fails.
                        ShenceDataHelper.SetConfigValue("FirstLaunch", "false");
                        object installInfo = new
                        {
                            mac = ShenceDataConfig.Instance().GetMac(),
                            system = ShenceDataConfig.Instance().GetOSVersion(),
                            softVersion = ShenceDataConfig.Instance().GetLCTVersion(),
                            operationType = "安装",
                            cabinetType = "",
                            serialNumber = "",
                            ownedModule = "",//控制模块
                            devType = "LCT",
                            platform = "桌面软件"
                        };

                        ShenceCommand.SendMessageBySC("operation_LCT", new List<object>() { installInfo });
                    }
                }
                else if (operation == "连屏")
                {
                    var sSNList = new List<object>();
                    // Builds one batch of connection records, with one entry for each device not
                    // reported before.
                    foreach (string deviceID in _proxy.EquipmentTable.Keys)
                    {
                        EquipmentInfo device = _proxy.EquipmentTable[deviceID];
                        // _DeviceList holds the first sender serial numbers already reported. A
                        // device is skipped if it was reported on an earlier call, or if an
                        // earlier device in this loop had the same serial number.
                        if (_DeviceList.Contains(device.FirstSenderSN))
                        {
                            continue;
                        }
                        // Devices whose module ID is asynchronous are skipped, so every record
                        // sent here is a synchronous connection, which matches the
                        // connectionMethod value below.
                        if (Nova.LCT.GigabitSystem.Common.HardwareInfo.HardwareInfoList.IsAsynchronous((int)device.ModuleID))
                        {
                            continue;
                        }
                        _DeviceList.Add(device.FirstSenderSN);

                        object sSNObj = new
                        {
                            mac = ShenceDataConfig.Instance().GetMac(),
                            system = ShenceDataConfig.Instance().GetOSVersion(),
                            softVersion = ShenceDataConfig.Instance().GetLCTVersion(),
                            operationType = "连屏",
                            connectionMethod = "同步",
                            controllerSN = device.FirstSenderSN,
                            ownedModule = Enum.GetName(typeof(NSCardType), device.ModuleID),
                            serialNumber = device.FirstSenderSN,
                            moduleId = device.ModuleID,
                            devType = "LCT",
                            platform = "桌面软件",
                            Flat = _curSystemType == SystemType.Nova_4K_Nova_Dirive ? "是" : "否"
                        };

                        // ownedModule is the NSCardType name for the module ID. Enum.GetName
                        // returns null when the ID has no matching member.
                        sSNList.Add(sSNObj);
                    }
                    // Nothing is sent when every device was skipped, so a repeat call with
                    // unchanged equipment produces no message.
                    if (sSNList.Count > 0)
                        ShenceCommand.SendMessageBySC("operation_LCT", sSNList);
                }
            });
        }
        /// <summary>
        /// 创建默认的密码连接文件
        /// </summary>
        private void CreateDefaultPasswordFile()
        {
            // Writes under the Resource folder of the start-up directory, which is the same file
            // GetPassWord reads as its last fallback.
            string filePath = string.Format(Application.StartupPath + @"{0}", @"\Resource\PassWord.xml");
            string passwordType = PasswordLogType.超级密码.ToString();
            PasswordLogFile.CreateDefaultPasswordFile(filePath, passwordType, @"666");
        }

        /// <summary>
        /// 获取高级用户的密码（超级密码）
        /// </summary>
        private void GetPassWord()
        {
            // Lookup order: the config-folder XML, then the config-folder TXT only if that XML is
            // absent, then the start-up Resource XML only if both are absent. If a file exists but
            // cannot be read, the next source is not tried and ADVANCED_USER_PW keeps its previous
            // value.
            string filePath = null;
            string pw = null;
            filePath = string.Format(ConstValue.CONFIG_FOLDER + @"{0}", @"PassWord.xml");

            if (File.Exists(filePath))
            {
                if (PasswordLogFile.ReadPasswordFromXMLFile(filePath, PasswordLogType.超级密码.ToString(), out pw))
                {
                    ADVANCED_USER_PW = pw;
                }
            }
            else
            {
                filePath = string.Format(ConstValue.CONFIG_FOLDER + @"{0}", @"PassWord.txt");
                if (File.Exists(filePath))
                {
                    if (PasswordLogFile.ReadPasswordFromTxTFile(filePath, out pw))
                    {
                        ADVANCED_USER_PW = pw;
                    }
                }
                else
                {
                    filePath = string.Format(Application.StartupPath + @"{0}", @"\Resource\PassWord.xml");
                    if (PasswordLogFile.ReadPasswordFromXMLFile(filePath, PasswordLogType.超级密码.ToString(), out pw))
                    {
                        ADVANCED_USER_PW = pw;
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites the caller's object in place with a fixed set of defaults; nothing is
        /// allocated except GroupSwapInfo. With one module in each direction, Width and Height come
        /// straight from the module's 32 pixel columns and 16 pixel rows.
        /// </summary>
        private void InitScanBDProp(ScanBoardProperty scanBDProp)
        {
            scanBDProp.GammaValue = 28;
            scanBDProp.Brightness = 120;
            scanBDProp.RedBright = 120;
            scanBDProp.GreenBright = 120;
            scanBDProp.BlueBright = 120;
            scanBDProp.VRedBright = 120;

            scanBDProp.StandardLedModuleProp.DataDirectType = DataDirectionType.LEFT_TO_RIGHT;
            scanBDProp.StandardLedModuleProp.ModulePixelCols = 32;
            scanBDProp.StandardLedModuleProp.ModulePixelRows = 16;
            scanBDProp.StandardLedModuleProp.DriverChipType = ChipType.Chip_CommonBase;
            scanBDProp.StandardLedModuleProp.ScanType = ScanType.ScanType_1_8;
            scanBDProp.StandardLedModuleProp.OEPolarity = OEPolarityType.LowEmit;
            scanBDProp.StandardLedModuleProp.DecType = DecodeType.BytesType_2;
            scanBDProp.StandardLedModuleProp.DataGroup = 2;
            // Sets each data-group sequence entry to its own index, giving the order 0, 1, 2 and
            // so on for the full array length.
            for (int i = 0; i < scanBDProp.StandardLedModuleProp.DataGroupSequence.Length; i++)
            {
                scanBDProp.StandardLedModuleProp.DataGroupSequence[i] = (byte)i;
            }

            scanBDProp.ModuleCols = 1;
            scanBDProp.ModuleRows = 1;
            scanBDProp.Width = scanBDProp.StandardLedModuleProp.ModulePixelCols;
            scanBDProp.Height = scanBDProp.StandardLedModuleProp.ModulePixelRows;
            scanBDProp.PhysicalDataGroupNum = 2;
            scanBDProp.ModCascadeType = ModuleCascadeDiretion.Left_To_Right;
            scanBDProp.StandardLedModuleProp.TotalPointInTable = 128;
            scanBDProp.PointNumberPerDriver = 128;
            scanBDProp.IsIrRegular = false;
            scanBDProp.LogicalDataGroupNum = 8;
            scanBDProp.DriverFucntion = 0;
            scanBDProp.GrayDepth = 12;
            scanBDProp.GrayMode = GrayModeType.GrayMode_3840;
            scanBDProp.GrayRealize = GrayRealizeType.GrayRealize_Software_Only;
            scanBDProp.RefNumPerVs = 2;
            scanBDProp.IsLightFrom1stGray = false;
            scanBDProp.GhostRemoveType = GhostRemoveModeType.FirstLine;

            scanBDProp.BlankUnitNumPerScan = 15;
            scanBDProp.RowChangePoint = 3;
            scanBDProp.ABCDRollOver = false;
            scanBDProp.GclkNumPerScan = 4096;
            scanBDProp.LightTimeRatio = 100;
            scanBDProp.ShiftUnitNum = 128;
            scanBDProp.TotalUnitNum = 128;
            scanBDProp.LightTime = 5000;
            scanBDProp.DclkUnitCycle = 10;
            scanBDProp.DclkPhase = 6;
            scanBDProp.DclkHigh = 5;
            scanBDProp.CtrlEndPoint = 13;

            scanBDProp.DclkHighRatio = 50;
            scanBDProp.GCLKRate = 10;
            scanBDProp.GCLKPhase = 5;
            scanBDProp.GCLKDuty = 5;

            scanBDProp.SubFields = 4;
            scanBDProp.SubFieldPart[0] = 5;
            scanBDProp.SubFieldPart[1] = 5;
            scanBDProp.SubFieldPart[2] = 5;
            scanBDProp.SubFieldPart[3] = 4;

            // Every entry of the array is set to 8, whatever its length.
            for (int i = 0; i < scanBDProp.StandardLedModuleProp.RowsCtrlByDataGroup.Length; i++)
            {
                scanBDProp.StandardLedModuleProp.RowsCtrlByDataGroup[i] = 8;
            }

            string[] PointTable = ("0-0-1-0-2-0-3-0-4-0-5-0-6-0-7-0-8-0-9-0-10-0-11-" +
                "0-12-0-13-0-14-0-15-0-16-0-17-0-18-0-19-0-20-0-21-0-22-0-23-0-24-0-25-" +
                "0-26-0-27-0-28-0-29-0-30-0-31-0").Split('-');
            // Tokens are copied only while they fit in PointTableData. Extra tokens are dropped,
            // and if the array is longer than the token list, its remaining entries keep their
            // earlier values.
            for (int i = 0; i < PointTable.Length; i++)
            {
                if (i < scanBDProp.StandardLedModuleProp.PointTableData.Length)
                {
                    scanBDProp.StandardLedModuleProp.PointTableData[i] = byte.Parse(PointTable[i]);
                }
                else
                { break; }

            }

            scanBDProp.TotalGclkUnitNumPerScan = 4096;
            scanBDProp.IsEnableCalibration = false;
            scanBDProp.CoefSourceType = CoefficientSourceType.OffLine;
            scanBDProp.OfflineFrame = ShowTypeWhenPortDisconnected.SystemNormalMessage;
            // Only the first 8 entries are set to their index, so entries past index 7 keep
            // whatever they held.
            for (int i = 0; i < scanBDProp.StandardLedModuleProp.ScanABCDCode.Length; i++)
            {
                if (i >= 8)
                {
                    break;
                }
                scanBDProp.StandardLedModuleProp.ScanABCDCode[i] = (byte)i;
            }
            byte rgbCodeBits = 0x0E4;
            for (int i = 0; i < scanBDProp.StandardLedModuleProp.RGBCode.Length; i++)
            {
                // Each entry takes two bits of rgbCodeBits, with entry i using bits 2i and 2i+1.
                // Entries from index 4 on get 0, because the shift moves every bit out of the
                // byte.
                scanBDProp.StandardLedModuleProp.RGBCode[i] = (byte)((rgbCodeBits >> (2 * i)) & 0x03);
            }
            // Entries at indices 0, 5, 10 and so on get 0x07FF, and all others are cleared. For
            // example, with length 9, indices 0 and 5 are set and the other seven are zero.
            for (int i = 0; i < scanBDProp.ColorMatrix.Length; i++)
            {
                if (i % 5 == 0)
                {
                    scanBDProp.ColorMatrix[i] = 0x07FF;
                }
                else
                {
                    scanBDProp.ColorMatrix[i] = 0x0000;
                }
            }

            scanBDProp.SmartSetMode = SmartSetMode.Normal;
            scanBDProp.X = 0;
            scanBDProp.Y = 0;
            scanBDProp.LowGrayCompensation = 0;
            scanBDProp.LowGrayQuery = LowGrayQueryMode.No;
            scanBDProp.AddrExtend = 5;
            scanBDProp.TwentyDataGroupEnable = false;
            scanBDProp.GroupSwapEnable = false;
            // A new array of MAX_SCANNER_DATAGROUP entries replaces the old one and is then filled
            // with each entry's index.
            scanBDProp.GroupSwapInfo = new byte[MaxValue.MAX_SCANNER_DATAGROUP];
            for (int i = 0; i < scanBDProp.GroupSwapInfo.Length; i++)
            {
                scanBDProp.GroupSwapInfo[i] = (byte)i;
            }
        }

        /// <summary>
        /// Builds and wires the screen-config dialog but does not show it, and it replaces the
        /// reference held in _ledScreenConfig. The dialog is constructed from the main form's
        /// current sender, scan board, cabinet and port state. Its events route changes back to
        /// this form's handlers.
        /// </summary>
        private void CreateScreenConfigDialog(List<ILEDDisplayInfo> ledDisplayInfoList, string selectedPortName, List<SenderRedundancyInfo> senderReduList, bool isAsynchronous)
        {
            _ledScreenConfig = new Form_LEDScreenConfig(_proxy, _senderProp, _scanBoardProp, _moduleCabinetDB, _graphicsDVIPortInfo, ledDisplayInfoList, _chipInherentPropertyDict, _hwCardType, selectedPortName, _programConfig, isAsynchronous, SenderMode_H);

            // Language and font are applied right after construction, before any property the
            // dialog may use to draw text.
            _ledScreenConfig.UpdateLanguage(_ledScreenConfigLangFile, _protocalLangFile);
            _ledScreenConfig.NcpLangFileName = _proHDLangFile;
            _ledScreenConfig.UpdateFont(_softwareFont);
            _ledScreenConfig.SenderReduInfoList = senderReduList;
            _ledScreenConfig.SenderModulationInfoList = _senderModulationInfoList;
            _ledScreenConfig.SaveDataToHW = _saveDataToHWInfo;
            _ledScreenConfig.IsDemoMode = _isNoHardware;

            _ledScreenConfig.VisibleChanged += new EventHandler(OnReShowMessageForm);

            _ledScreenConfig.DataBaseChangeEvent += new EventHandler(OnDataBaseChangeEvent);
            _ledScreenConfig.ScreenInfoChangedEvent += new ScreenInfoChangedEventHandler(OnScreenInfoChangedEvent);
            _ledScreenConfig.SenderModulationInfoChangedEvent += new SenderModulationInfoChangedEventHandler(OnSenderModulationInfoChangedEvent);
            _ledScreenConfig.ReduInformationChangeEvent += new EventHandler(OnReduInformationChangeEvent);
            _ledScreenConfig.ReturnToQuickConfigModeEvent += new ReturnToQuickConfigModeEventHandler(OnReturnToQuickConfigScreenMode);
            // The dialog is centred on its parent and kept out of the taskbar, so the caller is
            // expected to show it with this form as owner.
            _ledScreenConfig.StartPosition = FormStartPosition.CenterParent;
            _ledScreenConfig.ShowInTaskbar = false;
        }

        /// <summary>
        /// 创建ping矫正对话框
        /// </summary>
        /// <param name="frmConfig">系统配置</param>
        /// <param name="isAsynchronous">是否是异步</param>
        private void CreatePingBossDialog(FrmSysConfigMode frmConfig, bool isAsynchronous)
        {
            // An earlier reload dialog is released before a new one is built, so only one instance
            // is held at a time.
            if (_ledScreenReload != null)
            {
                _ledScreenReload.Dispose();
                _ledScreenReload.Close();
            }

            // Most inputs come from the frmConfig snapshot rather than from this form's fields.
            // Only the cabinet database, modulation list, save-to-hardware info and demo flag
            // below are taken from the main form.
            _ledScreenReload = new FrmLEDScreenReload(frmConfig.ServerProxy, frmConfig.SenderProp, frmConfig.ScanBoardProp, _moduleCabinetDB, frmConfig.GraphicsDVIInfo, frmConfig.LEDDisplayInfo, frmConfig.ChipBuildInAttributeDict, frmConfig.HWCardType, frmConfig.SelectedPortName, frmConfig.VersionConfigInfo, frmConfig.DirScannerPropertyGroupInfo, frmConfig.ExistSenderCfgFile, frmConfig.ExistScanCfgFile, frmConfig.ExistScreenCfgFile);

            _ledScreenReload.UpdateLanguage(_pingBossReloadLangFile, _protocalLangFile);
            _ledScreenReload.UpdateFont(_softwareFont);

            _ledScreenReload.SenderReduInfoList = frmConfig.SenderReduInfoList;
            _ledScreenReload.SenderModulationInfoList = _senderModulationInfoList;
            _ledScreenReload.SaveDataToHW = _saveDataToHWInfo;
            _ledScreenReload.IsDemoMode = _isNoHardware;
            _ledScreenReload.StartPosition = FormStartPosition.CenterParent;
            _ledScreenReload.ShowInTaskbar = false;

            _ledScreenReload.IsFromWeb = frmConfig.IsFromWeb;
            _ledScreenReload.NodeStr = frmConfig.NodeStr;
            _ledScreenReload.FilePath = frmConfig.FilePath;
            // When the reload dialog closes, it calls OnEquipmentChangeEvent so the main form can
            // react to equipment that may have changed.
            _ledScreenReload.WhenCloseCall += OnEquipmentChangeEvent;
        }

        #region 读取软件所有信息
        /// <summary>
        /// First step of the per-port read loop. When called off the UI thread, it re-invokes
        /// itself through Invoke so that all shared dictionaries and indices are touched only on
        /// the UI thread. The port defaults to the _sysCOMReadList entry at _curReadComIndex.
        /// </summary>
        private void OnReadScreenInfoCompelete(object sender, CommonInfoCompeleteArgs args)
        {
            if (!InvokeRequired)
            {
                string readedCom = _sysCOMReadList[_curReadComIndex].PortName;
                NSCardType readedComType = _sysCOMReadList[_curReadComIndex].HWCardType;

                SystemLogCtrl.Info("读取屏体信息完成");

                // On failure, the result is only logged and any earlier display list for this port
                // stays in the dictionary. Execution still falls through to the redundancy read,
                // so the loop keeps moving.
                if (args.Result != CommonInfoCompeleteResult.OK || !(args.SoftwareSpaceObj is ScreenDviInfoObj))
                {
                    string strreadscreeninfo;
                    if (!CustomTransform.GetLanguageString("ReadScreenInfoFault", _hsLangTable, out strreadscreeninfo))
                    {
                        strreadscreeninfo = @"读取屏体信息失败！";
                    }
                    SystemLogCtrl.Info(strreadscreeninfo + ":" + args.Result);
                }
                else
                {
                    // The device serial number is recorded as last read only when the screen read
                    // succeeds.
                    _lastDeviceSN = _curDeviceSN;
                    var displayInfoList = ((ScreenDviInfoObj)args.SoftwareSpaceObj).DisplayInfoList;
                    // When the accessor reports its own port and card type, those values take
                    // precedence over the index-based values, so the result is filed under the
                    // port that was actually read.
                    if (sender is ScreenInfoAccessor accAccessor)
                    {
                        readedCom = accAccessor.SelectedPortName;
                        readedComType = accAccessor.HWCardType;
                    }
                    // A second read of the same port replaces its list rather than adding a
                    // duplicate key.
                    if (_tempCommPortLedDisplayDict.ContainsKey(readedCom))
                    {
                        _tempCommPortLedDisplayDict[readedCom] = displayInfoList;
                    }
                    else
                    {
                        _tempCommPortLedDisplayDict.Add(readedCom, displayInfoList);
                    }
                }
                // 读取屏体信息完成,则读取冗余信息
                ReadOneCommPortRedundancyInfo(readedCom, readedComType);
            }
            else
            {
                // Hands the same sender and arguments to the UI thread. Invoke blocks the calling
                // thread until the handler finishes there.
                ReadSoftwareInfoCompeleteDele dele = new ReadSoftwareInfoCompeleteDele(OnReadScreenInfoCompelete);
                Invoke(dele, new object[] { sender, args });
            }
        }

        /// <summary>
        /// Second step of the per-port loop. It stores the port's redundancy list, then either
        /// starts the screen read of the next port or, after the last port, builds the physical
        /// displays and chooses the selected port. Like the screen step, it marshals itself to the
        /// UI thread.
        /// </summary>
        private void OnReadReduInfoComplete(object sender, CommonInfoCompeleteArgs args)
        {
            if (!InvokeRequired)
            {
                // 以下有可能是单发设定或者是收发设定
                if (!(args.Result != CommonInfoCompeleteResult.OK || !(args.SoftwareSpaceObj is RedundancyInfoObject)))
                {
                    string readedCom = _sysCOMReadList[_curReadComIndex].PortName;
                    NSCardType readedComType = _sysCOMReadList[_curReadComIndex].HWCardType;
                    if (sender is RedundancyInfoAccessor redAccessor)
                    {
                        readedCom = redAccessor.SelectedPortName;
                        readedComType = redAccessor.HWCardType;
                    }
                    // The form-level SenderReduInfoList follows the latest successful read. It may
                    // be replaced again below once all ports are done.
                    this.SenderReduInfoList = ((RedundancyInfoObject)args.SoftwareSpaceObj).SenderReduInfoList;
                    if (_tempRedundancyDict.ContainsKey(readedCom))
                    {
                        _tempRedundancyDict[readedCom] = ((RedundancyInfoObject)args.SoftwareSpaceObj).SenderReduInfoList;
                    }
                    else
                    {
                        _tempRedundancyDict.Add(readedCom, ((RedundancyInfoObject)args.SoftwareSpaceObj).SenderReduInfoList);
                    }
                }

                // 读取下一个冗余信息
                if ((_sysCOMReadList.Count - 1) > _curReadComIndex)
                {
                    _curReadComIndex++;
                    string readedCom = _sysCOMReadList[_curReadComIndex].PortName;
                    NSCardType readedComType = _sysCOMReadList[_curReadComIndex].HWCardType;
                    ReadOneCommPortScreenInfo(readedCom, readedComType);
                }

                else
                {
                    List<SupperDisplayInfo> supperDisplayInfo;
                    SupperDisplayConfigFile.LoadAllSupperDisplayInfo(ConfigFile.SUPPERDISPLAY_CONFIGSNFILE, out supperDisplayInfo);

                    // Combines the per-port display lists with the super-display entries loaded
                    // from the config file and with the port-to-serial map to build the physical
                    // display list.
                    this.PhyDisplayInfoList = ConstructPhysicalDisplaynInfo.ConstructPhysicalDisplay(_tempCommPortLedDisplayDict, supperDisplayInfo, _commPortSNDic);
                    if (_tempCommPortLedDisplayDict.Count > 0)
                    {
                        bool isFind = false;
                        string FirstPortName = string.Empty;
                        // FirstPortName becomes the first key in the dictionary's enumeration
                        // order. It is the fallback selection when the open config dialog's port
                        // was not among the ports read.
                        foreach (string portName in _tempCommPortLedDisplayDict.Keys)
                        {
                            if (string.IsNullOrEmpty(FirstPortName))
                            {
                                FirstPortName = portName;
                            }

                            if (_ledScreenConfig != null && !_ledScreenConfig.IsDisposed)
                            {
                                // If a live config dialog shows one of the read ports, its
                                // redundancy list is taken from that port. A port with no stored
                                // redundancy gets an empty list rather than null.
                                if (portName == _ledScreenConfig.SelectedPortName)
                                {
                                    //重置冗余类型与串口号。
                                    isFind = true;
                                    if (_proxy.EquipmentTable.ContainsKey(FirstPortName))
                                    {
                                        // 通过Name 取得对象
                                        EquipmentInfo device = _proxy.EquipmentTable[FirstPortName];
                                        NSCardType cardtype = CustomTransform.ModelIdToNSCarType((int)(device.ModuleID));
                                    }
                                    if (_tempRedundancyDict != null && _tempRedundancyDict.ContainsKey(portName))
                                    {
                                        this.SenderReduInfoList = _tempRedundancyDict[portName];
                                    }
                                    else
                                    {
                                        this.SenderReduInfoList = new List<SenderRedundancyInfo>();
                                    }
                                }
                            }
                        }
                        // The fallback changes the selected port, card type, redundancy list and
                        // display list together. It does so only when the first port is also in
                        // the equipment table; otherwise the current selection stays as it was.
                        if (!isFind)
                        {
                            if (_proxy.EquipmentTable.ContainsKey(FirstPortName))
                            {
                                // 通过Name 取得对象
                                EquipmentInfo device = _proxy.EquipmentTable[FirstPortName];
                                NSCardType cardtype = CustomTransform.ModelIdToNSCarType((int)(device.ModuleID));

                                this.SelectedPortName = FirstPortName;
                                this.HWCardType = cardtype;

                                if (_tempRedundancyDict != null && _tempRedundancyDict.ContainsKey(FirstPortName))
                                {
                                    this.SenderReduInfoList = _tempRedundancyDict[FirstPortName];
                                }
                                else
                                {
                                    this.SenderReduInfoList = new List<SenderRedundancyInfo>();
                                }

                                this.LEDDisplayInfoList = _tempCommPortLedDisplayDict[FirstPortName];
                            }
                        }
                    }

                    // Published only after every port has been read, so consumers of these
                    // dictionaries see the full result of one loop.
                    AllCommPortLedDisplayDic = _tempCommPortLedDisplayDict;
                    SenderReduInfoDic = _tempRedundancyDict;
                }
            }
            else
            {
                ReadSoftwareInfoCompeleteDele dele = new ReadSoftwareInfoCompeleteDele(OnReadReduInfoComplete);
                Invoke(dele, new object[] { sender, args });
            }
        }

        /// <summary>
        /// Reads modulation info port by port using its own index, _curReadModulationIndex,
        /// separate from the screen and redundancy loop. A successful result is stored under the
        /// port at the current index, not under a port taken from the sender.
        /// </summary>
        private void OnReadSenderModulationInfoComplete(object sender, CommonInfoCompeleteArgs args)
        {
            if (!InvokeRequired)
            {
                // 以下有可能是单发设定或者是收发设定
                if (args.Result == CommonInfoCompeleteResult.OK && args.SoftwareSpaceObj is SenderModulationInfoObject)
                {
                    SenderModulationInfoList = ((SenderModulationInfoObject)args.SoftwareSpaceObj).SenderModulationInfoList;
                    if (_tempSenderModulationDict.ContainsKey(_sysCOMReadList[_curReadModulationIndex].PortName))
                    {
                        _tempSenderModulationDict[_sysCOMReadList[_curReadModulationIndex].PortName] = ((SenderModulationInfoObject)args.SoftwareSpaceObj).SenderModulationInfoList;
                    }
                    else
                    {
                        _tempSenderModulationDict.Add(_sysCOMReadList[_curReadModulationIndex].PortName, ((SenderModulationInfoObject)args.SoftwareSpaceObj).SenderModulationInfoList);
                    }
                }

                //读取下一个分线器信息
                if ((_sysCOMReadList.Count - 1) > _curReadModulationIndex)
                {
                    _curReadModulationIndex++;
                    string comName = _sysCOMReadList[_curReadModulationIndex].PortName;
                    NSCardType hwCardType = _sysCOMReadList[_curReadModulationIndex].HWCardType;
                    ReadOneCommPortSenderModulation(comName, hwCardType);
                }
                else
                {
                    SenderModulationInfoDic = _tempSenderModulationDict;
                    // The index is reset to 0 after the last port, so the next modulation read
                    // starts from the first port. Notification runs only after the dictionary is
                    // published.
                    _curReadModulationIndex = 0;
                    NotifySenderModulationInfo();
                }
            }
            else
            {
                ReadSoftwareInfoCompeleteDele dele = new ReadSoftwareInfoCompeleteDele(OnReadSenderModulationInfoComplete);
                Invoke(dele, new object[] { sender, args });
            }
        }
        /// <summary>
        /// 提示分线器模组
        /// </summary>
        private void NotifySenderModulationInfo()
        {
            // Shows one message when a port with modulation entries is found that has not been
            // announced before. _notifyList keeps each port from causing the message twice.
            bool needNotify = false;
            //检查模组信息，是否分线器产品
            if (SenderModulationInfoDic != null && SenderModulationInfoDic.Count > 0)
            {
                foreach (var item in SenderModulationInfoDic)
                {
                    if (item.Value.Count > 0)
                    {
                        if (!_notifyList.Contains(item.Key))
                        {
                            needNotify = true;
                            _notifyList.Add(item.Key);
                        }
                        // Stops at the first port with a non-empty list even if it was already
                        // announced. For example, if port A was announced earlier and port B is
                        // new, A is found first and no message appears.
                        break;//注意只需要查一个是分线器就可以提示。
                    }

                }
            }
            if (needNotify)
            {
                string msg = string.Empty;
                if (!CustomTransform.GetLanguageString("CanHasSenderModulatio", _hsLangTable, out msg))
                {
                    msg = "本版本软件不支持分线器功能，如果要使用该功能，请使用以前版本!";
                }
                // Shows the message on the UI thread whichever thread calls this method, with this
                // form as owner.
                if (InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        CustomMessageBox.ShowCustomMessageBox(this, msg, "", MessageBoxButtons.OK, MessageBoxIconType.OK);
                    }));
                }
                else
                {
                    CustomMessageBox.ShowCustomMessageBox(this, msg, "", MessageBoxButtons.OK, MessageBoxIconType.OK);
                }
            }
        }
        #endregion

        #region 异步设定
        /// <summary>
        /// userToken carries the port name that was passed when the read started. On success, the
        /// company and model IDs go into that port's entry in _sysCOMSenderDict.
        /// </summary>
        private void OnCompleteReadSenderInherent(SenderInherentCallBackInfo info, object userToken)
        {
            string portName = (string)userToken;
            if (info.ReadRes == ReadConfigRes.OK)
            {
                SenderProperty senderProp = _sysCOMSenderDict[portName];
                senderProp.CompanyID = info.CompanyID;
                senderProp.ModalID = info.ModelID;
            }

            // The HDMI read for the same port starts whether or not the inherent read succeeded,
            // so one failure does not stop the chain.
            ReadOneCommPortHDMIInfo(portName);
        }

        /// <summary>
        /// Second step of the sender chain. It stores the audio, DVI and HD settings for the port
        /// named by userToken when the read succeeded.
        /// </summary>
        private void OnCompleteReadHDMISetting(HDMIConfigCallBackInfo info, object userToken)
        {
            if (info.ReadRes == ReadConfigRes.OK)
            {
                string portName = (string)userToken;
                SenderProperty senderProp = _sysCOMSenderDict[portName];
                senderProp.AudioControl = info.AudioControl;
                senderProp.DviSelect = info.DviSelected;
                senderProp.HDEnable = info.HDEnableType;
            }

            // The index advances on both success and failure. The chain stops once it passes the
            // last name in _sysCOMNameList, and the index is not reset here.
            _curReadSenderIndex++;
            if (_curReadSenderIndex < _sysCOMNameList.Count)
            {
                ReadOneCommPortSenderInherent(_sysCOMNameList[_curReadSenderIndex]);
            }
        }
        #endregion

        #region 提示错误信息

        /// <summary>
        ///需要捕捉异常忽略的窗口显示
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        private bool GetIsAlert(Exception ex)
        {
            // The NeedShowContinueRunExMessage setting is a comma-separated list of stack traces.
            // An alert is raised unless the exception's stack trace matches one entry exactly, so
            // any difference in the trace text still raises an alert.
            bool isAlert = false;

            string[] stList = SelveTra.Config.Config.GetSetting(@"NeedShowContinueRunExMessage").Split(',');
            if (!stList.Contains(ex.StackTrace))
            {
                isAlert = true;
            }
            return isAlert;
        }
        /// <summary>
        /// 异常处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ex"></param>
        /// <param name="exText"></param>
        private void OnExceptionProcess(object sender, Exception ex, string exText)
        {
            //关闭UI中止对进程的监控
            OnClosedUIResumeMonitor(string.Empty, null);
            if (null != ex)
            {
                SystemLogCtrl.Error(@"Error:" + ex.ToString());
            }

            // This path always passes true for the alert flag and does not consult GetIsAlert.
            Form_ErrorNotice dialogErrorNotice = InitErrorWindow(exText, true);
            //Sleep has lock ,should unlock.
            Interlocked.Exchange(ref _stripBtLockState, 0);
            //Exception catch
            if (dialogErrorNotice.ShowDialog(this) == DialogResult.Abort)
            {
                //Send handle to exit server.
                MonitorClient.Instance().SendCommand(31, SystemType.Nova.ToString(), null);
                FinallyClearResource();

                //Force shutdown process.
                Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// Unlike OnExceptionProcess, it sends the monitor command before the dialog, whatever the
        /// user then picks. It also decides the alert flag through GetIsAlert and shows the dialog
        /// without an owner. ex is used without a null check, so it must not be null here.
        /// </summary>
        private void OnExceptionProcessNonUI(object sender, Exception ex, string exText)
        {
            //关闭UI中止对进程的监控
            OnClosedUIResumeMonitor(string.Empty, null);
            //Send handle to exit server.
            MonitorClient.Instance().SendCommand(31, SystemType.Nova.ToString(), null);
            SystemLogCtrl.Error(@"Error:" + ex.ToString());
            Form_ErrorNotice dialogErrorNotice = InitErrorWindow(exText, GetIsAlert(ex));
            dialogErrorNotice.ShowDialog();
        }
        /// <summary>
        /// Builds but does not show the notice dialog. It fills in the message, alert flag, window
        /// title, language table and the executing assembly's version.
        /// </summary>
        private Form_ErrorNotice InitErrorWindow(string ExceptionMsg, bool isAlert)
        {
            Form_ErrorNotice noticeDialog = new Form_ErrorNotice();
            noticeDialog.bAlert = isAlert;
            noticeDialog.ExceptionMsg = ExceptionMsg;
            noticeDialog.SoftwareName = this.Text;

            //邮箱未提供
            noticeDialog.RecipientEmailList.Add(@"");
            // A failure adding to the developer list is only logged, and the dialog is still
            // returned.
            try
            {
                noticeDialog.RecipientEmailListDeveloper.Add(@"");
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error(@"Error:" + ex.ToString());
            }

            noticeDialog.LoadLanguageResource(_errorFrmHashTable);
            noticeDialog.SoftVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            return noticeDialog;
        }
        #endregion
    }
}

// Stand-in for the firmware-update engine Nova.LCT.GigabitSystem.HardwareUpdate of the absent rest of the program
// (the parts 015 uses). A package is a folder with HardwareConfig.xml (a DataPackage: one FileConfigInfo per
// file) and the files it names. The engine asks for the card address, then "installs" each MCU/FPGA file on the
// card(s) of the simulated controller by writing the file's version word (offset 4) and remark (offset 8) into the
// card's program-info block, reporting each step through the callback as the real engine does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using LCT.DataManager.TGDataManager;
using LCT.Utils.Models;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Message.Client;
using TGAddr = Nova.Equipment.Protocol.TGProtocol.AddressMapping;

namespace Nova.LCT.GigabitSystem.HardwareUpdate
{
    public enum StepResultType
    {
        ParseFileError, NoFile, DecryptError, HaveNoneEquipment, CreateStepError, ServerExit, PortConfilError,
        MatchingSenderModuleIDError, BeginMatch, Mismatching, TurnToStartUpdate, StartUpdate, Fail, Complete, Send,
        BeginDeviceReload, BeginDeviceSave, BeginDeviceRestart, BeginSoftwareHandshake, NcpOptionError
    }

    /// <summary>Address of the card(s) an update goes to (255 / 65535: broadcast).</summary>
    public partial class ScannerInfo
    {
        public string PortName { get; set; }
        public byte SenderAddr { get; set; }
        public byte PortAddr { get; set; }
        public ushort ScanBoardAddr { get; set; }
    }

    public partial class SelectIndexEventArgs : EventArgs
    {
        public ScannerInfo ScannerInfo { get; set; }
        public DeviceTypes DeviceTypes { get; set; }
    }

    public partial class StepResultBase
    {
        public StepResultType StepResultType { get; set; }
        public DeviceTypes DeviceTypes { get; set; }
        public ScannerInfo DeviceAddr { get; set; } = new ScannerInfo();
    }

    public partial class FileSendStepResult : StepResultBase
    {
        public double SentPercent { get; set; }
        public int CurrntFileIndex { get; set; }
        public int FileCount { get; set; }
    }

    public delegate void HardwareUpdateCompeletCallBack(StepResultBase result);

    public delegate bool SelectDeviceAddrEventHandler(object sender, SelectIndexEventArgs args);

    public partial class HWUpdateProcessorParam
    {
        public string PackPath { get; set; }
        public string PortName { get; set; }
        public ILCTServerBaseProxy ServerProxy { get; set; }
        public List<string> UnSendFileList { get; set; }
    }

    public partial class FileConfigInfo
    {
        [XmlAttribute] public string FileLabel { get; set; }
        [XmlAttribute] public string FileName { get; set; }
        [XmlAttribute] public string Version { get; set; }
        [XmlAttribute] public string Remark { get; set; }
    }

    public partial class DataPackage
    {
        public List<FileConfigInfo> FileConfigInfoList { get; set; } = new List<FileConfigInfo>();
    }

    public static partial class HardwareFileHandle
    {
        /// <summary>Unpacked package files of the last update.</summary>
        public static readonly string TempDirectory = Path.Combine(Path.GetTempPath(), "HardwareUpdateTemp");

        public static string GetHardwareConfigFilePath(string packPath)
        {
            return Path.Combine(packPath ?? "", "HardwareConfig.xml");
        }

        public static bool ParamDeSerializedXmlFromFile<T>(string path, ref T obj)
        {
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    obj = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
                return obj != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void DeleteHardwareTampDirectory()
        {
            if (Directory.Exists(TempDirectory))
            {
                Directory.Delete(TempDirectory, true);
            }
        }
    }

    public partial class HardwareUpdateProcessorStep
    {
        public event SelectDeviceAddrEventHandler SelectDeviceAddrEvent;

        public void StartUpdateStep(HWUpdateProcessorParam param, HardwareUpdateCompeletCallBack callBack)
        {
            var pack = new DataPackage();
            if (!HardwareFileHandle.ParamDeSerializedXmlFromFile(HardwareFileHandle.GetHardwareConfigFilePath(param.PackPath), ref pack))
            {
                callBack(new StepResultBase { StepResultType = StepResultType.ParseFileError });
                return;
            }
            if (pack.FileConfigInfoList.Count == 0)
            {
                callBack(new StepResultBase { StepResultType = StepResultType.NoFile });
                return;
            }
            if (param.ServerProxy == null || param.ServerProxy.EquipmentTable == null)
            {
                callBack(new StepResultBase { StepResultType = StepResultType.ServerExit });
                return;
            }
            if (!param.ServerProxy.EquipmentTable.ContainsKey(param.PortName ?? ""))
            {
                callBack(new StepResultBase { StepResultType = StepResultType.HaveNoneEquipment });
                return;
            }
            callBack(new StepResultBase { StepResultType = StepResultType.BeginMatch });
            var args = new SelectIndexEventArgs { ScannerInfo = new ScannerInfo(), DeviceTypes = DeviceTypes.Scanner };
            if (SelectDeviceAddrEvent != null && !SelectDeviceAddrEvent(this, args))
            {
                callBack(new StepResultBase { StepResultType = StepResultType.Fail });
                return;
            }
            callBack(new StepResultBase { StepResultType = StepResultType.TurnToStartUpdate });
            var pos = new ScanBoardPositionNew
            {
                SelectedPortName = param.PortName,
                SenderIndex = args.ScannerInfo.SenderAddr,
                PortIndex = args.ScannerInfo.PortAddr,
                ScanBdIndex = args.ScannerInfo.ScanBoardAddr
            };
            for (int i = 0; i < pack.FileConfigInfoList.Count; i++)
            {
                FileConfigInfo file = pack.FileConfigInfoList[i];
                if (!File.Exists(Path.Combine(param.PackPath, file.FileName ?? "")))
                {
                    callBack(new StepResultBase { StepResultType = StepResultType.Fail });
                    return;
                }
                if ((file.FileLabel == "FPGA" || file.FileLabel == "MCU")
                    && !MarsDataSend.SendCommandByScanner(param.ServerProxy, pos,
                        file.FileLabel == "FPGA" ? TGAddr.Scanner_FPGAProgramInfoAddr : TGAddr.Scanner_McuProgramInfoAddr, "HardwareUpdate", ProgramInfo(file)))
                {
                    callBack(new StepResultBase { StepResultType = StepResultType.Fail, DeviceTypes = DeviceTypes.Scanner, DeviceAddr = args.ScannerInfo });
                    return;
                }
                callBack(new FileSendStepResult
                {
                    StepResultType = StepResultType.Send,
                    DeviceTypes = DeviceTypes.Scanner,
                    DeviceAddr = args.ScannerInfo,
                    SentPercent = 100.0 * (i + 1) / pack.FileConfigInfoList.Count,
                    CurrntFileIndex = i + 1,
                    FileCount = pack.FileConfigInfoList.Count
                });
            }
            callBack(new StepResultBase { StepResultType = StepResultType.Complete });
        }

        /// <summary>256-byte program-info block: version "a.b.c.d" (hex) at 4, remark (UTF-8) at 8.</summary>
        private static byte[] ProgramInfo(FileConfigInfo file)
        {
            var block = new byte[TGAddr.Scanner_FPGAProgramInfoOccupancy];
            string[] parts = (file.Version ?? "").TrimStart('V', 'v').Split('.');
            for (int i = 0; i < 4 && i < parts.Length; i++)
            {
                block[4 + i] = Convert.ToByte(parts[i], 16);
            }
            byte[] remark = Encoding.UTF8.GetBytes(file.Remark ?? "");
            Array.Copy(remark, 0, block, 8, Math.Min(remark.Length, 122));
            return block;
        }
    }
}

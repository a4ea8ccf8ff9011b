// Stand-in for Nova.LCT.GigabitSystem.HardwareUpdate, the firmware-update engine of the absent rest of the program.
// A package folder holds HardwareConfig.xml (a DataPackage: the sending-card model it fits and its files, each with the
// device it goes to and the register address it is written at) beside the files. The engine checks the package and the
// equipment on the port, asks for the receiving-card address, writes every file in packets through the server proxy
// (so they land in the simulated controller's card registers) and reports each step to a callback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using LCT.DataManager.TGDataManager;
using LCT.Utils.Models;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.Message.Client;

namespace Nova.LCT.GigabitSystem.HardwareUpdate
{
    /// <summary>CreateSetpError/CreateStepError, ServerEixt/ServerExit and Going/Send name one step each.</summary>
    public enum StepResultType
    {
        ParseFileError, NoFile, DecryptError, HaveNoneEquipment,
        CreateSetpError, CreateStepError = CreateSetpError,
        ServerEixt, ServerExit = ServerEixt,
        PortConfilError, MatchingSenderModuleIDError, BeginMatch, Mismatching, TurnToStartUpdate, StartUpdate, Fail, Complete,
        Going, Send = Going,
        BeginDeviceReload, BeginDeviceSave, BeginDeviceRestart, BeginSoftwareHandshake, NcpOptionError
    }

    public class StepResultBase
    {
        public StepResultType StepResultType { get; set; }
        public DeviceTypes DeviceTypes { get; set; }
        public ScannerInfo DeviceAddr { get; set; }
    }

    /// <summary>Progress of the file being sent.</summary>
    public class FileSendStepResult : StepResultBase
    {
        public double SentPercent { get; set; }
        public int CurrntFileIndex { get; set; }
        public int FileCount { get; set; }
    }

    public delegate void HardwareUpdateCompeletCallBack(StepResultBase result);

    public delegate void UpdateProgramChangeEventHandle(object sender, UpdateProgramArgs e);

    public delegate bool SelectDeviceAddrEventHandle(object sender, SelectIndexEventArgs e);

    /// <summary>The receiving-card address to write to; the handler fills ScannerInfo.</summary>
    public class SelectIndexEventArgs : EventArgs
    {
        public ScannerInfo ScannerInfo { get; set; }
        public DeviceTypes DeviceTypes { get; set; }
    }

    public class HWUpdateProcessorParam
    {
        public string PackPath { get; set; }
        public string PortName { get; set; }
        public ILCTServerBaseProxy ServerProxy { get; set; }
        /// <summary>File names of the package that are not sent (null: send all).</summary>
        public List<string> UnSendFileList { get; set; }
    }

    /// <summary>HardwareConfig.xml of a package.</summary>
    public class DataPackage
    {
        /// <summary>Sending-card model the package fits (hex); empty: any.</summary>
        [XmlAttribute]
        public string ModuleID { get; set; }

        public List<FileConfigInfo> FileConfigInfoList { get; set; }
    }

    public class FileConfigInfo
    {
        [XmlAttribute] public string FileLabel { get; set; }
        [XmlAttribute] public string FileName { get; set; }
        [XmlAttribute] public string Version { get; set; }
        [XmlAttribute] public string Remark { get; set; }
        /// <summary>Sender or ScanBoard.</summary>
        [XmlAttribute] public string Device { get; set; }
        /// <summary>Register address the file is written at (hex).</summary>
        [XmlAttribute] public string Addr { get; set; }
    }

    public static class HardwareFileHandle
    {
        /// <summary>Working folder of an update.</summary>
        public static string TempDirectory { get; } = Path.Combine(Path.GetTempPath(), "HardwareUpdateTemp");

        public static string GetHardwareConfigFilePath(string packPath)
        {
            return Path.Combine(packPath, "HardwareConfig.xml");
        }

        public static bool ParamDeSerializedXmlFromFile<T>(string fileName, ref T obj)
        {
            try
            {
                if (!File.Exists(fileName))
                {
                    return false;
                }
                using (FileStream stream = File.OpenRead(fileName))
                {
                    obj = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
                return obj != null;
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error(ex.Message);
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

    public class HardwareUpdateProcessorStep
    {
        private const int PacketSize = 256;

        public event SelectDeviceAddrEventHandle SelectDeviceAddrEvent;

        /// <summary>Runs the update and reports every step; the last report is the result.</summary>
        public void StartUpdateStep(HWUpdateProcessorParam param, HardwareUpdateCompeletCallBack callBack)
        {
            ScannerInfo all = new ScannerInfo { PortName = param.PortName, SenderAddr = 0xFF, PortAddr = 0xFF, ScanBoardAddr = 0xFFFF };
            StepResultType result;
            try
            {
                result = Run(param, all, callBack);
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error(ex.ToString());
                result = StepResultType.Fail;
            }
            callBack(new StepResultBase { StepResultType = result, DeviceAddr = all });
        }

        private StepResultType Run(HWUpdateProcessorParam param, ScannerInfo all, HardwareUpdateCompeletCallBack callBack)
        {
            ILCTServerBaseProxy proxy = param.ServerProxy;
            if (proxy == null)
            {
                return StepResultType.ServerEixt;
            }
            DataPackage pack = new DataPackage();
            if (string.IsNullOrEmpty(param.PackPath) || !File.Exists(HardwareFileHandle.GetHardwareConfigFilePath(param.PackPath)))
            {
                return StepResultType.NoFile;
            }
            if (!HardwareFileHandle.ParamDeSerializedXmlFromFile(HardwareFileHandle.GetHardwareConfigFilePath(param.PackPath), ref pack) || pack.FileConfigInfoList == null)
            {
                return StepResultType.ParseFileError;
            }
            if (proxy.EquipmentTable == null || proxy.EquipmentTable.Count == 0)
            {
                return StepResultType.HaveNoneEquipment;
            }
            EquipmentInfo equipment;
            if (param.PortName == null || !proxy.EquipmentTable.TryGetValue(param.PortName, out equipment))
            {
                return StepResultType.PortConfilError;
            }

            callBack(new StepResultBase { StepResultType = StepResultType.BeginMatch, DeviceAddr = all });
            if (equipment.EquipmentInfoList.Any(e => e.ModuleID != equipment.ModuleID))
            {
                return StepResultType.Mismatching;
            }
            if (!string.IsNullOrEmpty(pack.ModuleID) && Convert.ToUInt16(pack.ModuleID, 16) != equipment.ModuleID)
            {
                return StepResultType.MatchingSenderModuleIDError;
            }

            List<FileConfigInfo> files = pack.FileConfigInfoList
                .Where(f => param.UnSendFileList == null || !param.UnSendFileList.Contains(f.FileName)).ToList();
            if (files.Count == 0 || files.Any(f => !File.Exists(Path.Combine(param.PackPath, f.FileName))))
            {
                return StepResultType.NoFile;
            }

            ScannerInfo scanner = all;
            if (files.Any(f => DeviceOf(f) == DeviceTypes.ScanBoard))
            {
                SelectIndexEventArgs args = new SelectIndexEventArgs
                {
                    DeviceTypes = DeviceTypes.ScanBoard,
                    ScannerInfo = new ScannerInfo { PortName = all.PortName, SenderAddr = 0xFF, PortAddr = 0xFF, ScanBoardAddr = 0xFFFF }
                };
                if (SelectDeviceAddrEvent != null && !SelectDeviceAddrEvent(this, args))
                {
                    return StepResultType.Fail;
                }
                scanner = args.ScannerInfo;
            }

            callBack(new StepResultBase { StepResultType = StepResultType.TurnToStartUpdate, DeviceAddr = all });
            callBack(new StepResultBase { StepResultType = StepResultType.StartUpdate, DeviceAddr = all });
            for (int i = 0; i < files.Count; i++)
            {
                DeviceTypes device = DeviceOf(files[i]);
                ScannerInfo target = device == DeviceTypes.ScanBoard ? scanner : all;
                ScanBoardPositionNew pos = new ScanBoardPositionNew
                {
                    SelectedPortName = target.PortName,
                    SenderIndex = target.SenderAddr,
                    PortIndex = target.PortAddr,
                    ScanBdIndex = target.ScanBoardAddr
                };
                byte[] data = File.ReadAllBytes(Path.Combine(param.PackPath, files[i].FileName));
                uint addr = Convert.ToUInt32(files[i].Addr, 16);
                int sent = 0;
                do
                {
                    byte[] packet = data.Skip(sent).Take(PacketSize).ToArray();
                    if (!MarsDataSend.Send(proxy, pos, (byte)device, addr + (uint)sent, "HardwareUpdate", packet))
                    {
                        return StepResultType.Fail;
                    }
                    sent += packet.Length;
                    callBack(new FileSendStepResult
                    {
                        StepResultType = StepResultType.Going,
                        DeviceTypes = device,
                        DeviceAddr = target,
                        SentPercent = data.Length == 0 ? 100 : sent * 100.0 / data.Length,
                        CurrntFileIndex = i + 1,
                        FileCount = files.Count
                    });
                } while (sent < data.Length);
            }
            callBack(new StepResultBase { StepResultType = StepResultType.BeginDeviceReload, DeviceAddr = all });
            return StepResultType.Complete;
        }

        private static DeviceTypes DeviceOf(FileConfigInfo file)
        {
            return string.IsNullOrEmpty(file.Device) ? DeviceTypes.Sender : (DeviceTypes)Enum.Parse(typeof(DeviceTypes), file.Device);
        }
    }
}

// Stand-in for Nova.LCT.GigabitSystem.CommonInfoAccessor, the accessors that read a port's screen layout, backup links,
// splitter modules and sending-card settings from the hardware. Each read asks the stand-in controller through the proxy
// on a worker thread: the display = every receiving card that answers on the outputs of each sending card (as many as
// CustomTransform.GetPortNumber gives for its model); a sending card whose role byte 0x0200009D is A5 backs up the card
// before it; a splitter module = a non-zero byte of output N at 0x02000380 + N (address chosen for the stand-in), one
// SenderModulationInfo each; model ID / company ID = 0x00000000 / 0x00000002 (2 bytes, little endian); HDMI = audio,
// DVI select, HD enable at 0x02000040. A port whose first sending card does not answer: Failed.
using System.Collections.Generic;
using System.Threading.Tasks;
using LCT.DataManager.TGDataManager;
using LCT.Utils.Models;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Message.Client;

namespace Nova.LCT.GigabitSystem.CommonInfoAccessor
{
    public enum CommonInfoCompeleteResult { OK, Failed }
    public enum HWSoftwareSpaceRes { OK, Failed }
    public enum ReadConfigRes { OK, Failed }

    public class CommonInfoCompeleteArgs
    {
        public CommonInfoCompeleteResult Result { get; set; }
        public object SoftwareSpaceObj { get; set; }
    }

    public delegate void CommonInfoCompeleteEventHandler(object sender, CommonInfoCompeleteArgs args);

    public class ScreenDviInfoObj
    {
        public List<ILEDDisplayInfo> DisplayInfoList { get; set; } = new List<ILEDDisplayInfo>();
    }

    public class RedundancyInfoObject
    {
        public List<SenderRedundancyInfo> SenderReduInfoList { get; set; } = new List<SenderRedundancyInfo>();
    }

    public class SenderModulationInfoObject
    {
        public List<SenderModulationInfo> SenderModulationInfoList { get; set; } = new List<SenderModulationInfo>();
    }

    public class SenderInherentCallBackInfo
    {
        public ReadConfigRes ReadRes { get; set; } = ReadConfigRes.Failed;
        public int CompanyID { get; set; }
        public int ModelID { get; set; }
    }

    public class HDMIConfigCallBackInfo
    {
        public ReadConfigRes ReadRes { get; set; } = ReadConfigRes.Failed;
        public byte AudioControl { get; set; }
        public byte DviSelected { get; set; }
        public byte HDEnableType { get; set; }
    }

    /// <summary>按端口读取的访问器的共同部分</summary>
    public abstract class PortInfoAccessor
    {
        protected PortInfoAccessor(ILCTServerBaseProxy proxy, NSCardType cardType, string portName)
        {
            ServerProxy = proxy;
            HWCardType = cardType;
            SelectedPortName = portName;
        }

        public ILCTServerBaseProxy ServerProxy { get; }
        public NSCardType HWCardType { get; }
        public string SelectedPortName { get; }

        protected byte[] ReadSender(int sender, uint addr, int length)
        {
            return MarsDataSend.ReceiveCommandBySender(ServerProxy, new ScanBoardPositionNew { SelectedPortName = SelectedPortName, SenderIndex = sender }, addr, "CommonInfo", length);
        }

        /// <summary>Outputs of the sending card, by the model ID at its register 0; -1 when it does not answer.</summary>
        protected int SenderOutputs(int sender)
        {
            byte[] id = ReadSender(sender, 0, 2);
            return id == null ? -1 : CustomTransform.GetPortNumber(id[0] | id[1] << 8);
        }

        /// <summary>Answers on a worker thread: OK with read()'s object, Failed when the first sending card does not answer.</summary>
        protected HWSoftwareSpaceRes Answer(CommonInfoCompeleteEventHandler callBack, System.Func<object> read)
        {
            Task.Run(() =>
            {
                bool ok = ReadSender(0, 0, 2) != null;
                callBack?.Invoke(this, new CommonInfoCompeleteArgs { Result = ok ? CommonInfoCompeleteResult.OK : CommonInfoCompeleteResult.Failed, SoftwareSpaceObj = ok ? read() : null });
            });
            return HWSoftwareSpaceRes.OK;
        }
    }

    public class ScreenInfoAccessor : PortInfoAccessor
    {
        public ScreenInfoAccessor(ILCTServerBaseProxy proxy, NSCardType cardType, string portName) : base(proxy, cardType, portName) { }

        public HWSoftwareSpaceRes LoadDviScreenInfoFromHW(CommonInfoCompeleteEventHandler callBack)
        {
            return Answer(callBack, () =>
            {
                var display = new ComplexLEDDisplayInfo();
                for (int s = 0, outputs; (outputs = SenderOutputs(s)) >= 0; s++)
                    for (int p = 0; p < outputs; p++)
                        for (int c = 0; MarsDataSend.ReceiveCommandByScanner(ServerProxy, new ScanBoardPositionNew { SelectedPortName = SelectedPortName, SenderIndex = s, PortIndex = p, ScanBdIndex = c }, 0, "CommonInfo", 2) != null; c++)
                            display.ScanBoardInfoList.Add(new ScanBoardRegionInfo { SenderIndex = (byte)s, PortIndex = (byte)p, ConnectIndex = (ushort)c });
                var obj = new ScreenDviInfoObj();
                if (display.ScanBoardInfoList.Count > 0) obj.DisplayInfoList.Add(display);
                return obj;
            });
        }
    }

    public class RedundancyInfoAccessor : PortInfoAccessor
    {
        public RedundancyInfoAccessor(ILCTServerBaseProxy proxy, NSCardType cardType, string portName) : base(proxy, cardType, portName) { }

        public HWSoftwareSpaceRes LoadReduInfoFromHW(CommonInfoCompeleteEventHandler callBack)
        {
            return Answer(callBack, () =>
            {
                var obj = new RedundancyInfoObject();
                byte[] role;
                for (int s = 1; (role = ReadSender(s, 0x0200009D, 1)) != null; s++)
                    if (role[0] == 0xA5) obj.SenderReduInfoList.Add(new SenderRedundancyInfo { MasterSenderIndex = s - 1, SlaveSenderIndex = (byte)s });
                return obj;
            });
        }
    }

    public class SenderModulationInfoAccessor : PortInfoAccessor
    {
        /// <summary>每个输出口一字节（从 0 号口起），非 0 = 接有分线器模组（地址为替身所选）</summary>
        private const uint ModulationAddr = 0x02000380;

        public SenderModulationInfoAccessor(ILCTServerBaseProxy proxy, NSCardType cardType, string portName) : base(proxy, cardType, portName) { }

        public HWSoftwareSpaceRes LoadSenderModulationInfoFromHW(CommonInfoCompeleteEventHandler callBack)
        {
            return Answer(callBack, () =>
            {
                var obj = new SenderModulationInfoObject();
                byte[] modules;
                for (int s = 0, outputs; (outputs = SenderOutputs(s)) >= 0; s++)
                    if ((modules = ReadSender(s, ModulationAddr, outputs)) != null)
                        foreach (byte module in modules)
                            if (module != 0) obj.SenderModulationInfoList.Add(new SenderModulationInfo());
                return obj;
            });
        }
    }

    public class SenderPropertyAccessor : PortInfoAccessor
    {
        public SenderPropertyAccessor(ILCTServerBaseProxy proxy, string portName) : base(proxy, NSCardType.Unknown, portName) { }

        public void GetInherentSetting(int senderIndex, System.Action<SenderInherentCallBackInfo, object> callBack, object userToken)
        {
            Task.Run(() =>
            {
                byte[] ids = ReadSender(senderIndex, 0, 4);
                callBack(ids == null ? new SenderInherentCallBackInfo() : new SenderInherentCallBackInfo { ReadRes = ReadConfigRes.OK, ModelID = ids[0] | ids[1] << 8, CompanyID = ids[2] | ids[3] << 8 }, userToken);
            });
        }

        public void GetHDMISetting(int senderIndex, System.Action<HDMIConfigCallBackInfo, object> callBack, object userToken)
        {
            Task.Run(() =>
            {
                byte[] hdmi = ReadSender(senderIndex, 0x02000040, 3);
                callBack(hdmi == null ? new HDMIConfigCallBackInfo() : new HDMIConfigCallBackInfo { ReadRes = ReadConfigRes.OK, AudioControl = hdmi[0], DviSelected = hdmi[1], HDEnableType = hdmi[2] }, userToken);
            });
        }
    }

    public class ScannerFunctionManagmentAccessor
    {
    }
}

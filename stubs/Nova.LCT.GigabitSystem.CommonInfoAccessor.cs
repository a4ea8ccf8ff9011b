// Stand-in for Nova.LCT.GigabitSystem.CommonInfoAccessor, the accessors that read a port's screen layout, backup links,
// splitter modules and sending-card settings from the hardware. The stand-in controller keeps no such layout, so each
// read answers on a worker thread that nothing was read (Failed), and the caller's own failure path runs.
using System.Collections.Generic;
using System.Threading.Tasks;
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

        protected HWSoftwareSpaceRes AnswerFailed(CommonInfoCompeleteEventHandler callBack)
        {
            Task.Run(() => callBack?.Invoke(this, new CommonInfoCompeleteArgs { Result = CommonInfoCompeleteResult.Failed }));
            return HWSoftwareSpaceRes.OK;
        }
    }

    public class ScreenInfoAccessor : PortInfoAccessor
    {
        public ScreenInfoAccessor(ILCTServerBaseProxy proxy, NSCardType cardType, string portName) : base(proxy, cardType, portName) { }

        public HWSoftwareSpaceRes LoadDviScreenInfoFromHW(CommonInfoCompeleteEventHandler callBack)
        {
            return AnswerFailed(callBack);
        }
    }

    public class RedundancyInfoAccessor : PortInfoAccessor
    {
        public RedundancyInfoAccessor(ILCTServerBaseProxy proxy, NSCardType cardType, string portName) : base(proxy, cardType, portName) { }

        public HWSoftwareSpaceRes LoadReduInfoFromHW(CommonInfoCompeleteEventHandler callBack)
        {
            return AnswerFailed(callBack);
        }
    }

    public class SenderModulationInfoAccessor : PortInfoAccessor
    {
        public SenderModulationInfoAccessor(ILCTServerBaseProxy proxy, NSCardType cardType, string portName) : base(proxy, cardType, portName) { }

        public HWSoftwareSpaceRes LoadSenderModulationInfoFromHW(CommonInfoCompeleteEventHandler callBack)
        {
            return AnswerFailed(callBack);
        }
    }

    public class SenderPropertyAccessor
    {
        public SenderPropertyAccessor(ILCTServerBaseProxy proxy, string portName)
        {
        }

        public void GetInherentSetting(int senderIndex, System.Action<SenderInherentCallBackInfo, object> callBack, object userToken)
        {
            Task.Run(() => callBack(new SenderInherentCallBackInfo(), userToken));
        }

        public void GetHDMISetting(int senderIndex, System.Action<HDMIConfigCallBackInfo, object> callBack, object userToken)
        {
            Task.Run(() => callBack(new HDMIConfigCallBackInfo(), userToken));
        }
    }

    public class ScannerFunctionManagmentAccessor
    {
    }
}

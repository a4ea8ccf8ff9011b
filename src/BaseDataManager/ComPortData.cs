/*
 * Holds one shared, lazily created store for the data read from a port. The store keeps the scan
 * board's flags, register bytes and function flags, and beneath them the sender card's links,
 * register bytes and function flags. Instance creates the object on first access under a lock.
 * Callers reach every field through Instance.ScanBoardInfo and its SenderInfo, so all readers and
 * writers share the same objects. SenderData.CopyTo moves one sender record into another, and
 * GetLinkPort picks a sender and port with an active link from the stored list.
 */
using System.Collections.Generic;

namespace BaseDataManager
{
    /// <summary>
    /// 端口的数据
    /// </summary>
    public class ComPortData
    {
        /// <summary>
        /// Guards creation only; none of the property reads or writes in this code take this lock.
        /// </summary>
        private static object _initLock = new object();
        public ComPortData()
        {
        }
        private static ComPortData _instance;

        /// <summary>
        /// The null check outside the lock skips locking once the object exists. CreateInstance
        /// checks again inside the lock, so two threads racing on first access still end up with a
        /// single instance.
        /// </summary>
        public static ComPortData Instance
        {
            get
            {
                if (_instance == null)
                {
                    CreateInstance();
                }

                return _instance;
            }
        }

        /// <summary>
        /// 接收卡的数据
        /// </summary>
        public ScanBoardData ScanBoardInfo { set; get; } = new ScanBoardData();

        private static void CreateInstance()
        {
            lock (_initLock)
            {
                if (_instance == null) _instance = new ComPortData();
            }
        }
    }

    /// <summary>
    /// 端口下扫描卡数据
    /// </summary>
    public class ScanBoardData
    {
        public SenderData SenderInfo { get; set; }
        /// <summary>
        /// ScanFuncSuccess and SBRegistSuccess start false. ScanFuncSuccess is set together with
        /// the function flags, and SBRegistSuccess together with the register block below.
        /// </summary>
        public bool ScanFuncSuccess { set; get; } = false;

        public Dictionary<HardwareFunctionManager.Mode.ScanFunction, bool> ScanFunctionDic { set; get; } =
            new Dictionary<HardwareFunctionManager.Mode.ScanFunction, bool>();

        public bool SBRegistSuccess { set; get; } = false;

        /// <summary>
        /// Sized by the scanner parameter length, so one full parameter read fits exactly.
        /// </summary>
        public byte[] ScanBoradTwoRegister { set; get; } = new byte[LCT.DataManager.TGDataManager.AddressMappingScanner.Scanner_ParamAddr_length];
    }

    public class SenderData
    {
        public string CurPortName { set; get; }
        public string SN { set; get; }

        public bool SenderLinksSuccess { set; get; } = false;
        public List<LCT.DataManager.CommonDataManager.Mode.SenderLinkStatus> SenderLinks { set; get; } = new List<LCT.DataManager.CommonDataManager.Mode.SenderLinkStatus>();


        public bool SenderRegistSuccess { set; get; } = false;
        /// <summary>
        /// 512 bytes, the same size as the sender register read that fills it.
        /// </summary>
        public byte[] SenderTwoRegister { set; get; } = new byte[512];

        public int SenderModalID { set; get; } //型号，后续根据型号判断参数是否正常

        public int PortCount { set; get; } = 0; //网口数

        public int SenderCount { set; get; } = 0; //网口数，指定接收卡中有几个同步口

        /// <summary>
        /// Returns false and changes nothing when obj is not a SenderData. Scalars and flags are
        /// assigned, and links are copied one by one into new objects. Register bytes are written
        /// into the target's existing array. Both function dictionaries are assigned by reference,
        /// so source and target share them afterwards.
        /// </summary>
        public bool CopyTo(object obj)
        {
            if (!(obj is SenderData)) return false;
            SenderData target = obj as SenderData;

            target.CurPortName = CurPortName;
            target.SN = SN;
            target.SenderModalID = SenderModalID;
            target.PortCount = PortCount;
            target.SenderCount = SenderCount;

            target.SenderRegistSuccess = SenderRegistSuccess;
            target.SenderLinksSuccess = SenderLinksSuccess;
            // Replaces the target's links, so links it held before are not kept ahead of the copy.
            target.SenderLinks = new List<LCT.DataManager.CommonDataManager.Mode.SenderLinkStatus>();
            // When SenderLinks is null the comparison is false, so the target ends with an empty
            // list.
            for (int i = 0; i < SenderLinks?.Count; i++)
            {
                LCT.DataManager.CommonDataManager.Mode.SenderLinkStatus senderLink = new LCT.DataManager.CommonDataManager.Mode.SenderLinkStatus();

                SenderLinks[i].CopyTo(senderLink);

                target.SenderLinks.Add(senderLink);
            }

            if (SenderTwoRegister != null)
            {
                System.Array.Copy(SenderTwoRegister, target.SenderTwoRegister, SenderTwoRegister.Length);
            }

            target.SenderFunctionSuccess = SenderFunctionSuccess;
            target.SenderFunctionDic = SenderFunctionDic;
            target.SendersFunctionDic = SendersFunctionDic;
            return true;
        }

        /// <summary>
        /// Scans every link and keeps the last one whose LinkList holds a true, using the first
        /// true position in it as the port. Example: sender 0 with {false, true} and sender 1 with
        /// {true, false} gives senderIndex 1 and portIndex 0. Both outputs stay 0 when false is
        /// returned.
        /// </summary>
        public bool GetLinkPort(out int senderIndex, out int portIndex)
        {
            senderIndex = 0;
            portIndex = 0;
            if (SenderLinks == null || SenderLinks.Count < 1) return false;

            var result = false;
            for (int i = 0; i < SenderLinks.Count; i++)
            {
                int portIdx = SenderLinks[i].LinkList.IndexOf(true, 0);
                if (portIdx != -1)
                {
                    portIndex = portIdx;
                    senderIndex = SenderLinks[i].SenderIndex;
                    result = true;
                }
            }

            return result;
        }

        public bool SenderFunctionSuccess { set; get; } = false;
        public Dictionary<HardwareFunctionManager.Mode.SendFunction, bool> SenderFunctionDic
        {
            set; get;
        } = new Dictionary<HardwareFunctionManager.Mode.SendFunction, bool>();

        /// <summary>
        /// Function flags per sender, keyed by sender index; ReadSendersFunction stores
        /// SenderFunctionDic itself under key 0.
        /// </summary>
        public Dictionary<int, Dictionary<HardwareFunctionManager.Mode.SendFunction, bool>> SendersFunctionDic
        {
            set; get;
        } = new Dictionary<int, Dictionary<HardwareFunctionManager.Mode.SendFunction, bool>>();
    }
}

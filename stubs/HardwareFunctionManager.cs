// Stand-in for HardwareFunctionManager of the absent rest of the program: the function (capability)
// flags of sending and receiving cards. A card keeps them as a bit field at FunctionAddr, one bit per
// function in the order of the enum.
using System;
using System.Collections.Generic;
using System.Linq;
using HardwareFunctionManager.Mode;
using LCT.DataManager.TGDataManager;
using LCT.Utils.Models;
using Nova.LCT.Message.Client;

namespace HardwareFunctionManager.Mode
{
    public enum ScanFunction
    {
        TwoencodeOneDecode_Scan,
        F0060_UnifiedScaningCBB,
        ChipAutomaticRate,
        TBS6330,
        ScanGetPara,
        VoltageDetection
    }

    public enum SendFunction
    {
        isSupportVirtual,
        IsSupport_2Mpixels
    }
}

namespace HardwareFunctionManager
{
    internal static class FunctionFlags
    {
        /// <summary>Function bit field of a card (sending or receiving).</summary>
        public const uint FunctionAddr = 0x08000100;

        /// <summary>Every function of T, set from its bit in data; all false when data is null.</summary>
        public static Dictionary<T, bool> Decode<T>(byte[] data)
        {
            return Enum.GetValues(typeof(T)).Cast<T>().ToDictionary(f => f, f =>
            {
                int bit = Convert.ToInt32(f);
                return data != null && data.Length > bit / 8 && (data[bit / 8] >> bit % 8 & 1) == 1;
            });
        }

        public static int Length<T>()
        {
            return (Enum.GetValues(typeof(T)).Length + 7) / 8;
        }
    }

    public partial class SenderFunctionList
    {
        /// <summary>Reads the function flags of one sending card; readSuccess is false (all flags false) when it does not answer.</summary>
        public Dictionary<SendFunction, bool> GetSenderFunction(ILCTServerBaseProxy proxy, string portName, byte senderIndex, out bool readSuccess)
        {
            var pos = new ScanBoardPositionNew { SelectedPortName = portName, SenderIndex = senderIndex };
            byte[] data = MarsDataSend.ReceiveCommandBySender(proxy, pos, FunctionFlags.FunctionAddr, "GetSenderFunction", FunctionFlags.Length<SendFunction>());
            readSuccess = data != null && data.Length == FunctionFlags.Length<SendFunction>();
            return FunctionFlags.Decode<SendFunction>(readSuccess ? data : null);
        }
    }
}

namespace HardwareFunctionManager.Scanborad
{
    public partial class ScanFunctionList
    {
        /// <summary>The set for a card that cannot be asked: every function off.</summary>
        public Dictionary<ScanFunction, bool> GetDefaultCardFunction()
        {
            return FunctionFlags.Decode<ScanFunction>(null);
        }

        /// <summary>Reads the function flags of one receiving card; readSuccess is false and no dictionary (null) comes back when it does not answer.</summary>
        public Dictionary<ScanFunction, bool> GetRvCardFunction(ILCTServerBaseProxy proxy, ScanBoardPositionNew pos, out bool readSuccess)
        {
            byte[] data = MarsDataSend.ReceiveCommandByScanner(proxy, pos, FunctionFlags.FunctionAddr, "GetRvCardFunction", FunctionFlags.Length<ScanFunction>());
            readSuccess = data != null && data.Length == FunctionFlags.Length<ScanFunction>();
            return readSuccess ? FunctionFlags.Decode<ScanFunction>(data) : null;
        }
    }
}

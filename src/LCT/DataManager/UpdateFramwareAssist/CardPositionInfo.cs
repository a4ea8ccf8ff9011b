/*
 * Records where one card sits (sender card index, port and cascade position), which program type
 * was read from it and whether that read succeeded.
 */
using Nova.LCT.GigabitSystem.DataFormat.Receive.SendCard;

namespace LCT.DataManager.UpdateFramwareAssist
{
   public class CardPositionInfo
    {
        public enum ReadProgramType { SenderMcu, SenderFpga, ScannerMcu,ScannerFpga, ModuleMcu }

        /// <summary>
        /// 发送卡的index
        /// </summary>
        public int SenderCardIndex { get; set; }
        /// <summary>
        /// 端口值
        /// </summary>
        public int PortIndex { get; set; }
        /// <summary>
        /// 级联值
        /// </summary>
        public int ConnectIndex { get; set; }

        /// <summary>
        /// 读取时的类型
        /// </summary>
        public ReadProgramType ReadType { get; set; }

        public bool IsReadSuccess { get; set; }

        /// <summary>
        /// The read type comes first, ahead of the three position indexes, so arguments must be
        /// passed in that order.
        /// </summary>
        public CardPositionInfo(ReadProgramType readType,int senderCardIndex, int portIndex, int connectIndex, bool isReadSuccess)
        {
            SenderCardIndex = senderCardIndex;
            ConnectIndex = connectIndex;
            PortIndex = portIndex;
            ReadType = readType;
            IsReadSuccess = isReadSuccess;
        }
    }
}

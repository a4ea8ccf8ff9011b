/*
 * Turns one mapping dot at a given position on or off in a chosen color on one scan board. The
 * constructor fixes the proxy and the board position. GetSendData encodes the request as two
 * bytes, and SendMappingDataToScan writes them to the scanner's mapping-dot register through
 * MarsDataSend.
 */
using LCT.DataManager.TGDataManager;
using LCT.Utils.Models;
using Nova.LCT.Message.Client;

namespace Nova.LCT.GigabitSystem.UI
{
    /// <summary>
    /// These enum values only select a case in GetSendData; they are not the values sent.
    /// </summary>
    public enum MappingDotScreen
    {
        White = 0,
        Red = 1,
        Green = 2,
        Blue = 3,
    }
    public class DataMappingDotScreen
    {
        private readonly ILCTServerBaseProxy _serverProxy;
        private readonly ScanBoardPositionNew _scanBoardPositionNew;

        public DataMappingDotScreen(ILCTServerBaseProxy serverProxy, ScanBoardPositionNew scanPosNew)
        {
            _serverProxy = serverProxy;
            _scanBoardPositionNew = scanPosNew;
            
        }
        /// <summary>
        /// 点映射接口
        /// </summary>
        /// <param name="mappingPos">点位置</param>
        /// <param name="isOpen">打开或关闭</param>
        /// <param name="mappingDot">点映射颜色</param>
        public void SendMappingDataToScan(byte mappingPos, bool isOpen, MappingDotScreen mappingDot = MappingDotScreen.White)
        {

            byte[] send = GetSendData(mappingPos, isOpen, mappingDot);
            MarsDataSend.SendCommandByScanner(_serverProxy, _scanBoardPositionNew, AddressMappingScanner.Scanner_MappingDotScreenAddr, "", send);

        }

        private byte[] GetSendData(byte mappingPos, bool isOpen, MappingDotScreen mappingDot)
        {
            //组织下发数组
            byte[] sendMapDot = new byte[2];
            sendMapDot[0] = mappingPos;

            // The color bits are red 1, green 2 and blue 4, so white 7 sets all three. Any value
            // outside the enum also falls back to 7.
            byte whiteOrColor = 7;  //白色    红--1     绿--2    蓝--4   
            switch (mappingDot)
            {
                case MappingDotScreen.White:
                    whiteOrColor = 7;
                    break;
                case MappingDotScreen.Red:
                    whiteOrColor = 1;
                    break;
                case MappingDotScreen.Green:
                    whiteOrColor = 2;
                    break;
                case MappingDotScreen.Blue:
                    whiteOrColor = 4;
                    break;
                default:
                    whiteOrColor = 7;
                    break;
            }
            // Byte 1 is the color bits plus 0x80 when opening, or plus 0xC0 when closing. Example:
            // Red opened gives 0x81, and Blue closed gives 0xC4.
            if (isOpen) //打开
            {
                sendMapDot[1] = (byte)(whiteOrColor | 0x80);
            }
            else
            {
                sendMapDot[1] = (byte)(whiteOrColor | 0xc0);
            }

            return sendMapDot;
        }
    }
}

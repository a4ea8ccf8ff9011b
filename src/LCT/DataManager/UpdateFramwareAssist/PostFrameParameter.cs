/*
 * Bundles a COM port name, sender, port and scanner addresses, and a CompletedLoadProgramResult.
 * GetPostFrameParameter copies its five arguments into a new instance.
 */
namespace LCT.DataManager.UpdateFramwareAssist
{
    public class PostFrameParameter
    {
        public string ComPort { get; set; }

        public byte SenderIndex { get; set; }

        public byte PortIndex { get; set; }

        public ushort ScannerIndex { get; set; }

        public CompletedLoadProgramResult CompletedLoadProgramResult { get; set; }
    }

    public static class PostFrameParameterProcess
    {
        /// <summary>
        /// Sender and port addresses are single bytes (0 to 255) and the scanner address is a
        /// ushort (0 to 65535), so any narrowing happens at the caller.
        /// </summary>
        public static PostFrameParameter GetPostFrameParameter(
            string comPort, 
            byte sendAddr, 
            byte portAddr, 
            ushort scanAddr, 
            CompletedLoadProgramResult res)
        {
            PostFrameParameter postFrameParameter = new PostFrameParameter();
            postFrameParameter.ComPort = comPort;
            postFrameParameter.SenderIndex = sendAddr;
            postFrameParameter.PortIndex = portAddr;
            postFrameParameter.ScannerIndex = scanAddr;
            postFrameParameter.CompletedLoadProgramResult = res;
            return postFrameParameter;
        }
    }
}

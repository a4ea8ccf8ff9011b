// Stand-in for Nova.Message.Common: the request packages the proxy carries to the server and
// the results it answers with.
using System;

namespace Nova.Message.Common
{
    /// <summary>Package outcome; the three success names of the callers are one value.</summary>
    public enum PackageResults
    {
        Ok = 0,
        Success = 0,
        Successful = 0,
        PackOK = 0,
        Fail = 1
    }

    /// <summary>Transport outcome; the success names of the callers are one value.</summary>
    public enum CommResults
    {
        Ok = 0,
        Read = 0,
        Successed = 0,
        Succeed = 0,
        Timeout = 1
    }

    public delegate void CompletePackageRequestEventHandler(object sender, CompletePackageRequestEventArgs e);

    public partial class CompletePackageRequestEventArgs : EventArgs
    {
        public CompletePackageRequestEventArgs(PackageBase request)
        {
            Request = request;
        }

        public PackageBase Request { get; private set; }
    }

    /// <summary>
    /// One request to a card: port name, sending card, device type (0 the sending card itself,
    /// 1 a receiving card), output port and receiving card (0xFF / 0xFFFF broadcast), 32-bit address.
    /// </summary>
    public abstract partial class PackageBase
    {
        private readonly CompletePackageRequestEventHandler _onComplete;

        protected PackageBase(string portName, byte source, byte senderIndex, byte deviceType, byte portIndex, ushort scannerIndex,
            ushort addressHigh, ushort addressLow, int retryCount, int timeout, string tag, object helpInfo, CompletePackageRequestEventHandler onComplete)
        {
            PortName = portName;
            Source = source;
            SenderIndex = senderIndex;
            DeviceType = deviceType;
            PortIndex = portIndex;
            ScannerIndex = scannerIndex;
            Address = (uint)(addressHigh << 16 | addressLow);
            RetryCount = retryCount;
            Timeout = timeout;
            Tag = tag;
            HelpInfo = helpInfo;
            _onComplete = onComplete;
        }

        public string PortName { get; private set; }
        public byte Source { get; private set; }
        public byte SenderIndex { get; private set; }
        public byte DeviceType { get; private set; }
        public byte PortIndex { get; private set; }
        public ushort ScannerIndex { get; private set; }
        public uint Address { get; private set; }
        public int RetryCount { get; private set; }
        public int Timeout { get; private set; }
        public string Tag { get; private set; }
        public object HelpInfo { get; private set; }

        public PackageResults PackResult { get; set; } = PackageResults.Fail;
        public CommResults CommResult { get; set; } = CommResults.Timeout;
        public byte AckCode { get; set; }

        /// <summary>Sets the results (a card answered or not) and calls the completion handler.</summary>
        public void Complete(object sender, bool answered)
        {
            CommResult = answered ? CommResults.Ok : CommResults.Timeout;
            PackResult = answered ? PackageResults.Ok : PackageResults.Fail;
            _onComplete?.Invoke(sender, new CompletePackageRequestEventArgs(this));
        }
    }

    public partial class PackageRequestReadData : PackageBase
    {
        public PackageRequestReadData(string portName, byte source, byte senderIndex, byte deviceType, byte portIndex, ushort scannerIndex,
            ushort addressHigh, ushort addressLow, int retryCount, int timeout, string tag, int length, object helpInfo, CompletePackageRequestEventHandler onComplete)
            : base(portName, source, senderIndex, deviceType, portIndex, scannerIndex, addressHigh, addressLow, retryCount, timeout, tag, helpInfo, onComplete)
        {
            Length = length;
        }

        public int Length { get; private set; }

        /// <summary>The answer; null when no card answered, shorter than Length on a short reply.</summary>
        public byte[] Data { get; set; }
    }

    public partial class PackageRequestWriteData : PackageBase
    {
        public PackageRequestWriteData(string portName, byte source, byte senderIndex, byte deviceType, byte portIndex, ushort scannerIndex,
            ushort addressHigh, ushort addressLow, int retryCount, int timeout, string tag, byte[] data, object helpInfo, CompletePackageRequestEventHandler onComplete)
            : base(portName, source, senderIndex, deviceType, portIndex, scannerIndex, addressHigh, addressLow, retryCount, timeout, tag, helpInfo, onComplete)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }
}

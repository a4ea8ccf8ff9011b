// Stand-in for the members of Nova.Message.Common that part 020 uses: the write request with its data length and
// send flag, the received-reply event args, and the result names PackOK / Succeed (in Nova.Message.Common.cs).
namespace Nova.Message.Common
{
    /// <summary>Completion args of a request as part 020 reads them.</summary>
    public partial class RecvedPackageRequestEventArgs : CompletePackageRequestEventArgs
    {
        public RecvedPackageRequestEventArgs(PackageBase request) : base(request)
        {
        }
    }

    public partial class PackageRequestWriteData
    {
        /// <summary>Writes the first dataLength bytes of data; the handler gets RecvedPackageRequestEventArgs.</summary>
        public PackageRequestWriteData(string portName, byte source, byte senderIndex, byte deviceType, byte portIndex, ushort scannerIndex,
            ushort addressHigh, ushort addressLow, byte retryCount, int timeout, string tag, bool isSendWithoutAck, byte[] data, int dataLength,
            object helpInfo, CompletePackageRequestEventHandler onComplete)
            : this(portName, source, senderIndex, deviceType, portIndex, scannerIndex, addressHigh, addressLow, retryCount, timeout, tag,
                  System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Take(data, dataLength)), helpInfo,
                  (sender, e) => onComplete?.Invoke(sender, new RecvedPackageRequestEventArgs(e.Request)))
        {
        }
    }
}

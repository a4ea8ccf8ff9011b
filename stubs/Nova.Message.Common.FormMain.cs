// Stand-in for the parts of Nova.Message.Common that only FormMain uses: the request-begin event arguments, the
// acknowledge codes, and the completed request under the name FormMain reads it by.
using System;

namespace Nova.Message.Common
{
    public enum AckResults : byte
    {
        Ok = 0
    }

    public class BeginPackageRequestEventArgs : EventArgs
    {
    }

    public partial class CompletePackageRequestEventArgs
    {
        public PackageBase Help_Info { get { return Request; } }
    }
}

// Stand-in for the members of the Nova.LCT.Message.Client proxy that only FormMain uses: the equipment lock, the
// start-up and shut-down calls, the auto-connect switch, reconnecting, and the network (asynchronous) proxy, which
// has no remote controller to reach here and so refuses to register.
using System;

namespace Nova.LCT.Message.Client
{
    public partial interface ILCTServerBaseProxy
    {
        /// <summary>Lock held while the equipment table is walked.</summary>
        object EquimentObject { get; }
        bool IsRegisted { get; }
        int HandshakeServerProviderInterval { get; set; }
        bool Initalize();
        void Terminate();
        void SetAutoConnectSwitch(bool isOn);
        void ConnectController();
    }

    public partial class LCTServerMessageProxy
    {
        private readonly object _equimentObject = new object();
        private string _clientName = string.Empty;

        public object EquimentObject { get { return _equimentObject; } }
        public int HandshakeServerProviderInterval { get; set; }
        public bool IsAutoConnect { get; private set; } = true;

        /// <summary>The server process restarted (raised when the simulated server starts again).</summary>
        public event EventHandler ServerProcessChanged;

        public bool Initalize()
        {
            return true;
        }

        public void Terminate()
        {
            UnRegister();
        }

        public void SetAutoConnectSwitch(bool isOn)
        {
            IsAutoConnect = isOn;
        }

        /// <summary>Connects the controllers again: the equipment is taken anew from the server.</summary>
        public void ConnectController()
        {
            string version;
            Register(_clientName, out version);
        }
    }

    /// <summary>Proxy of a remote (asynchronous) system reached over the network.</summary>
    public class LCTServerNetProxy : LCTServerMessageProxy
    {
        public string ServerVer { get; private set; } = string.Empty;

        /// <summary>No remote system is reachable from the stand-in: always false.</summary>
        public bool Register(string ip, int port)
        {
            return false;
        }
    }
}

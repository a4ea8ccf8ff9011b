// Stand-in for Nova.LCT.Message.Client, the proxy to the local LCT server and the controllers behind it.
// The server and the hardware are the in-process SimulatedController (SimulatedController.cs); the
// proxy answers the requests of the program from it.
using System;
using System.Collections.Generic;
using Nova.Message.Common;

namespace Nova.LCT.Message.Client
{
    public partial interface ILCTServerBaseProxy
    {
        /// <summary>Equipment by port name, as seen when the proxy connected.</summary>
        Dictionary<string, EquipmentInfo> EquipmentTable { get; }

        event EventHandler EquipmentChangeEvent;
        event EventHandler CompleteConnectAllController;
        event EventHandler<ConnectEquipmentEventArgs> CompleteConnectEquipment;
        event NotifyRegisterErrEventHandler NotifyRegisterErrEvent;

        /// <summary>Queues a read; the request's completion handler gets the answer.</summary>
        bool SendRequestReadData(PackageRequestReadData request);

        /// <summary>Queues a write; the request's completion handler gets the answer.</summary>
        bool SendRequestWriteData(PackageRequestWriteData request);
    }

    /// <summary>The sending cards on one port: the first card's model and SN, and one entry per card.</summary>
    public partial class EquipmentInfo
    {
        public ushort ModuleID { get; set; }
        public string FirstSenderSN { get; set; }
        /// <summary>Number of (cascaded) sending cards on the port.</summary>
        public int EquipTypeCount { get; set; }
        public List<EquipmentInfo> EquipmentInfoList { get; set; } = new List<EquipmentInfo>();
    }

    public partial class ConnectEquipmentEventArgs : EventArgs
    {
        public ConnectEquipmentEventArgs(string portName)
        {
            PortName = portName;
        }

        public string PortName { get; private set; }
    }

    public partial class NotifyRegisterErrorEventArgs : EventArgs
    {
        public NotifyRegisterErrorEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public delegate void NotifyRegisterErrEventHandler(object sender, NotifyRegisterErrorEventArgs e);

    /// <summary>
    /// Proxy of a local connection. Register connects to the simulated server: it takes the
    /// equipment table and raises CompleteConnectEquipment per port, CompleteConnectAllController and
    /// EquipmentChangeEvent; when the server's settings cannot be had it raises NotifyRegisterErrEvent;
    /// while the server is stopped it fails. Until UnRegister the server tells it of a new layout, a stop
    /// (NotifyRegisterErrEvent) and a start (ServerProcessChanged).
    /// </summary>
    public partial class LCTServerMessageProxy : ILCTServerBaseProxy
    {
        public Dictionary<string, EquipmentInfo> EquipmentTable { get; private set; } = new Dictionary<string, EquipmentInfo>();

        public bool IsRegisted { get; private set; }

        public event EventHandler EquipmentChangeEvent;
        public event EventHandler CompleteConnectAllController;
        public event EventHandler<ConnectEquipmentEventArgs> CompleteConnectEquipment;
        public event NotifyRegisterErrEventHandler NotifyRegisterErrEvent;

        public bool Register(string clientName, out string serverVersion)
        {
            SimulatedController controller = SimulatedController.Instance;
            serverVersion = string.Empty;
            if (!controller.IsRunning)
            {
                IsRegisted = false;
                return false;
            }
            if (!controller.IsLoaded && !controller.Load())
            {
                IsRegisted = false;
                NotifyRegisterErrEvent?.Invoke(this, new NotifyRegisterErrorEventArgs("Server settings not found: " + SimulatedController.SettingsFile));
                return false;
            }
            serverVersion = controller.Version;
            EquipmentTable = controller.GetEquipmentTable();
            IsRegisted = true;
            controller.Attach(this);
            foreach (string portName in EquipmentTable.Keys)
            {
                CompleteConnectEquipment?.Invoke(this, new ConnectEquipmentEventArgs(portName));
            }
            CompleteConnectAllController?.Invoke(this, EventArgs.Empty);
            EquipmentChangeEvent?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public void UnRegister()
        {
            IsRegisted = false;
            EquipmentTable = new Dictionary<string, EquipmentInfo>();
            SimulatedController.Instance.Detach(this);
        }

        /// <summary>The server loaded its layout again: the table is taken anew and EquipmentChangeEvent raised.</summary>
        internal void OnLayoutLoaded()
        {
            lock (EquimentObject)
            {
                EquipmentTable = SimulatedController.Instance.GetEquipmentTable();
            }
            EquipmentChangeEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The server stopped: the registration is lost and NotifyRegisterErrEvent raised.</summary>
        internal void OnServerStopped()
        {
            IsRegisted = false;
            NotifyRegisterErrEvent?.Invoke(this, new NotifyRegisterErrorEventArgs("Server stopped"));
        }

        /// <summary>The server started again (a new server process).</summary>
        internal void OnServerStarted()
        {
            ServerProcessChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool SendRequestReadData(PackageRequestReadData request)
        {
            if (request == null) return false;
            byte[] data = IsRegisted ? SimulatedController.Instance.Read(request.PortName, request.DeviceType != 0, request.SenderIndex,
                request.PortIndex, request.ScannerIndex, request.Address, request.Length) : null;
            request.Data = data;
            request.Complete(this, data != null);
            return true;
        }

        public bool SendRequestWriteData(PackageRequestWriteData request)
        {
            if (request == null) return false;
            bool written = IsRegisted && SimulatedController.Instance.Write(request.PortName, request.DeviceType != 0, request.SenderIndex,
                request.PortIndex, request.ScannerIndex, request.Address, request.Data);
            request.Complete(this, written);
            return true;
        }
    }

    /// <summary>Proxy of the demo mode: the same simulated server.</summary>
    public partial class LCTServerProxyTest : LCTServerMessageProxy
    {
    }
}

using LCT.Utils.Models;
using Nova.LCT.Message.Client;

/// <summary>Test access to the simulated controller: load settings, connect a proxy, reach a card.</summary>
internal static class Sim
{
    public const string Port = "COM3";

    /// <summary>Loads the shipped settings file (or the given settings text) and connects a proxy to it.</summary>
    public static LCTServerMessageProxy Connect(string xml = null)
    {
        if (xml == null) SimulatedController.Instance.Load();
        else SimulatedController.Instance.LoadXml(xml);
        var proxy = new LCTServerMessageProxy();
        proxy.Register("Tests", out _);
        return proxy;
    }

    public static SimCard Sender(int sender = 0) => SimulatedController.Instance.Sender(Port, sender);

    public static SimCard Scanner(int output, int scanner) => SimulatedController.Instance.Scanner(Port, 0, output, scanner);

    public static ScanBoardPositionNew Pos(int sender, int port, int scanBd) =>
        new ScanBoardPositionNew { SelectedPortName = Port, SenderIndex = sender, PortIndex = port, ScanBdIndex = scanBd };
}

using System.Linq;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Ncp.Manager;
using Xunit;

public class NcpManagerTests
{
    private static ScanBoardPosition Pos(int port, int scanBd) => new ScanBoardPosition { SenderIndex = 0, PortIndex = port, ScanBdIndex = scanBd };

    [Fact] // 015-A
    public void GetScanBdStateByPostion_FirstCardOfThePortDecides()
    {
        var ncp = new DataFromScannerForNcp(Sim.Connect(), Sim.Port);
        Assert.Equal(NcpFileModel.ScanBdShowType.CurNcpFile, ncp.GetScanBdStateByPostion(Sim.Pos(0, 0, 1)));
        Assert.Equal(NcpFileModel.ScanBdShowType.CurRcfgxOther, ncp.GetScanBdStateByPostion(Sim.Pos(0, 1, 0)));
        Assert.Equal(NcpFileModel.ScanBdShowType.CurRcfgxOther, ncp.GetScanBdStateByPostion(Sim.Pos(0, 2, 0)));
    }

    [Fact] // 015-B
    public void ReceiveAndSend_ReadAndWriteTheCardsRegisters()
    {
        var ncp = new DataFromScannerForNcp(Sim.Connect(), Sim.Port);
        Assert.True(ncp.Send(0x0E000100, "SetCabinetId", new byte[] { 7, 8 }, Pos(0, -1)));
        Assert.Equal(new byte[] { 7, 8, 0 }, ncp.ReceiveCabinetId(Pos(0, 1)).Take(3));
        Assert.Equal(16, ncp.ReceiveCabinetId(Pos(0, 0)).Length);
        Assert.Equal(0x5A, ncp.ReceiveCabinetInfo(Pos(0, 0))[0]);
        Assert.Equal(new byte[] { 0x40, 0, 0x20, 0 }, ncp.ReceiveCabinetPara(Pos(0, 0)).Take(4));
        Assert.Null(ncp.ReceiveCabinetPara(Pos(3, 0)));
        Assert.False(ncp.Send(0x0E000100, "SetCabinetId", new byte[] { 7 }, Pos(3, 0)));
    }

    [Fact] // 015-C
    public void GetSenderLink_ReadsThePortLinksOfOneSender()
    {
        Assert.Equal(new[] { true, true, false, false }, new DataFromScannerForNcp(Sim.Connect(), Sim.Port).GetSenderLink(Sim.Port, 0));
    }
}

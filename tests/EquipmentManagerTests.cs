/*
 * Tests of EquipmentAcquisition, which reads each sending card into an EquipmentPortStatus with
 * link, validity and master or backup role per port, and of EquipmentApplication, which answers
 * port questions from that list. A sender whose reply is cut short is left out of the list, and an
 * empty equipment table fails with a null list.
 */
using System.Collections.Generic;
using System.Linq;
using LCT.DataManager.EquipmentManager;
using LCT.DataManager.EquipmentManager.Mode;
using Nova.LCT.Message.Client;
using Xunit;

public class EquipmentManagerTests
{
    // Sender 0: master, ports 0-1 linked and valid. Sender 1: backup, ports 0-1 linked, only port 0 valid.
    private const string MasterAndBackup = @"<Controller><Port Name='COM3'>
        <Sender><Register Addr='0x0200001E'>0A</Register><Register Addr='0x0200009D'>5A</Register><Output Index='0'/><Output Index='1'/></Sender>
        <Sender><Register Addr='0x0200001E'>02</Register><Register Addr='0x0200009D'>A5</Register><Output Index='0'/><Output Index='1'/></Sender>
        </Port></Controller>";

    private static List<EquipmentPortStatus> Acquire(LCTServerMessageProxy proxy)
    {
        // Acquisition must succeed; the list it fills is what the asserts inspect.
        Assert.True(new EquipmentAcquisition(proxy).DataAcquisition(out var list));
        return list;
    }

    [Fact] // 006-A
    public void DataAcquisition_DecodesLinkValidityAndRolePerSender()
    {
        var list = Acquire(Sim.Connect(MasterAndBackup));
        Assert.Equal(new[] { MasterOrSlave.Master, MasterOrSlave.Slave }, list.Select(s => s.StandbyState).ToArray());
        // Each sender reports four ports; only outputs 0 and 1 exist in the settings, so only
        // those two are linked.
        Assert.Equal(new[] { true, true, false, false }, list[1].PortStatusList.Select(p => p.PortLink));
        Assert.Equal(new[] { true, false, false, false }, list[1].PortStatusList.Select(p => p.PortValid));
    }

    [Fact]
    public void DataAcquisition_ShortReplySkipsTheSender_EmptyTableFails()
    {
        var proxy = Sim.Connect(MasterAndBackup);
        // With sender 0's reply cut to 100 bytes, only sender 1 remains in the list.
        Sim.Sender(0).MaxReply = 100;
        Assert.Equal(new[] { 1 }, Acquire(proxy).Select(s => s.SenderIndex));
        Assert.False(new EquipmentAcquisition(Sim.Connect("<Controller/>")).DataAcquisition(out var none));
        Assert.Null(none);
    }

    [Fact] // 006-B
    public void GetValidPort_MasterNeedsLink_BackupNeedsLinkAndValidity()
    {
        var app = new EquipmentApplication(Acquire(Sim.Connect(MasterAndBackup)));
        // Master sender 0 port 1 is linked, so valid. Backup sender 1 port 1 is linked but not
        // valid, so false. Sender 0 port 2 has no link, so false. The slave checks report backup
        // port 1 as not valid, but not master port 3.
        Assert.True(app.GetValidPort(Sim.Port, 0, 1));
        Assert.False(app.GetValidPort(Sim.Port, 1, 1));
        Assert.False(app.GetValidPort(Sim.Port, 0, 2));
        Assert.False(app.GetSlavePortValid(Sim.Port, 1, 1));
        Assert.True(app.GetSlavePortIsNotValid(Sim.Port, 1, 1));
        Assert.False(app.GetSlavePortIsNotValid(Sim.Port, 0, 3));
    }
}

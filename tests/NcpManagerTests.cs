/*
 * Tests the NCP helpers against the simulated controller on Sim.Port. They cover reading a card's
 * state and registers, writing adjust lists and solidify commands, sending firmware, cabinet and
 * mode files, parsing a cabinet package on disk, comparing card versions, and walking the linked
 * ports of a sender. Cabinet builds a throwaway package folder. OnForm runs helper calls that need
 * an owner window on an STA thread with a shown form. Most tests check a send by reading the bytes
 * back from the addressed simulated card with Sim.Scanner(port, card).Get.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Message.Client;
using Nova.LCT.Ncp.Manager;
using Xunit;

public class NcpManagerTests
{
    /// <summary>
    /// Every position built here uses sender 0; the tests also pass -1 and
    /// SystemAddress.SCANBOARD_BROADCAST_ADDRESS as the card index.
    /// </summary>
    private static ScanBoardPosition Pos(int port, int scanBd) => new ScanBoardPosition { SenderIndex = 0, PortIndex = port, ScanBdIndex = scanBd };

    [Fact] // 015-A
    public void GetScanBdStateByPostion_FirstCardOfThePortDecides()
    {
        // Port 0 answers with CurNcpFile, while ports 1 and 2 both answer CurRcfgxOther.
        var ncp = new DataFromScannerForNcp(Sim.Connect(), Sim.Port);
        Assert.Equal(NcpFileModel.ScanBdShowType.CurNcpFile, ncp.GetScanBdStateByPostion(Sim.Pos(0, 0, 1)));
        Assert.Equal(NcpFileModel.ScanBdShowType.CurRcfgxOther, ncp.GetScanBdStateByPostion(Sim.Pos(0, 1, 0)));
        Assert.Equal(NcpFileModel.ScanBdShowType.CurRcfgxOther, ncp.GetScanBdStateByPostion(Sim.Pos(0, 2, 0)));
    }

    [Fact] // 015-B
    public void ReceiveAndSend_ReadAndWriteTheCardsRegisters()
    {
        var ncp = new DataFromScannerForNcp(Sim.Connect(), Sim.Port);
        // The write is addressed to card -1 of port 0, and the next assert reads it back from card
        // 1 of that port. The two bytes written show up as 7, 8 followed by a 0.
        Assert.True(ncp.Send(0x0E000100, "SetCabinetId", new byte[] { 7, 8 }, Pos(0, -1)));
        Assert.Equal(new byte[] { 7, 8, 0 }, ncp.ReceiveCabinetId(Pos(0, 1)).Take(3));
        // Card 0 still returns a 16-byte ID, so the earlier write did not cut its length.
        Assert.Equal(16, ncp.ReceiveCabinetId(Pos(0, 0)).Length);
        Assert.Equal(0x5A, ncp.ReceiveCabinetInfo(Pos(0, 0))[0]);
        Assert.Equal(new byte[] { 0x40, 0, 0x20, 0 }, ncp.ReceiveCabinetPara(Pos(0, 0)).Take(4));
        // Port 3 has no card, so the read returns null and the write below returns false rather
        // than throwing.
        Assert.Null(ncp.ReceiveCabinetPara(Pos(3, 0)));
        Assert.False(ncp.Send(0x0E000100, "SetCabinetId", new byte[] { 7 }, Pos(3, 0)));
    }

    [Fact] // 015-C
    public void GetSenderLink_ReadsThePortLinksOfOneSender()
    {
        // Four port entries come back for sender 0: ports 0 and 1 are linked and ports 2 and 3 are
        // not.
        Assert.Equal(new[] { true, true, false, false }, new DataFromScannerForNcp(Sim.Connect(), Sim.Port).GetSenderLink(Sim.Port, 0));
    }

    /// <summary>
    /// These are the parameter area, where cabinet, mode and adjust files land, and the FPGA
    /// program-info block. Version bytes are read from FpgaInfoAddr + 4.
    /// </summary>
    private const uint ParamAddr = 0x02000000, FpgaInfoAddr = 0x08000000;

    /// <summary>A cabinet package: firmware folder (HardwareConfig.xml + the FPGA program-info block for the card), cabinet bin and one mode file.</summary>
    private static NcpFileModel.NCPFileModel_Cabinet Cabinet(string fpgaVersion = "4.2.0.1")
    {
        string dir = TestUtil.NewDir();
        File.WriteAllText(Path.Combine(dir, "HardwareConfig.xml"), "<DataPackage><FileConfigInfoList><FileConfigInfo FileLabel='FPGA' FileName='fpga.bin' Version='"
            + fpgaVersion + "' Remark='RC A4654_V4.2' Device='ScanBoard' Addr='08000000' /></FileConfigInfoList></DataPackage>");
        var programInfo = new byte[256];
        fpgaVersion.Split('.').Select(v => System.Convert.ToByte(v, 16)).ToArray().CopyTo(programInfo, 4);
        // The remark text starts at offset 8 and matches the Remark attribute in
        // HardwareConfig.xml written above.
        System.Text.Encoding.UTF8.GetBytes("RC A4654_V4.2").CopyTo(programInfo, 8);
        File.WriteAllBytes(Path.Combine(dir, "fpga.bin"), programInfo);
        File.WriteAllBytes(Path.Combine(dir, "cabinet.bin"), new byte[] { 0xCA, 0xB1 });
        File.WriteAllBytes(Path.Combine(dir, "mode1.bin"), new byte[] { 0x3E });
        return new NcpFileModel.NCPFileModel_Cabinet
        {
            firmwareFilePath = dir,
            cabinetBinFilePath = Path.Combine(dir, "cabinet.bin"),
            modelFileInfoList = new[] { new NcpFileModel.NCPFileModel_Mode { modeName = "m1", modeBinFilePath = Path.Combine(dir, "mode1.bin") } }
        };
    }

    /// <summary>Runs a send on the UI thread of a shown owner form, as the NCP window does.</summary>
    private static bool OnForm(System.Func<NcpSendHelper, bool> send, ILCTServerBaseProxy proxy = null)
    {
        // The send runs inside the STA delegate, so its return value is passed out through this
        // captured local.
        bool result = false;
        TestUtil.RunSta(() =>
        {
            using (var owner = new Form())
            {
                // The owner is shown before the helper is built, and it is disposed once the send
                // returns.
                owner.Show();
                // A null proxy falls back to a fresh simulator connection; LinkLostProxy is passed
                // here to make writes throw.
                result = send(new NcpSendHelper(proxy ?? Sim.Connect(), Sim.Port, owner, new Hashtable()));
            }
        });
        return result;
    }

    [Fact] // 015-D
    public void ScannerArgsAdjustSend_WritesRegistersAndFilesInOrder()
    {
        var proxy = Sim.Connect();
        string file = Path.Combine(TestUtil.NewDir(), "p.bin");
        File.WriteAllBytes(file, new byte[] { 9, 8, 7 });
        var list = new List<NcpArgsAdjustModel>
        {
            new NcpArgsAdjustModel { registerAddress = 0x02000099, registerData = new byte[] { 0xFE } },
            new NcpArgsAdjustModel { registerAddress = 0x02000100, isFile = true, filePath = file },
        };
        // Items are applied in list order: a register item writes registerData at registerAddress,
        // and a file item writes the file's bytes starting at its address.
        Assert.True(NcpArgsAdjustHelper.ScannerArgsAdjustSend(proxy, Sim.Port, Pos(0, 1), list));
        Assert.Equal(new byte[] { 0xFE }, Sim.Scanner(0, 1).Get(0x02000099, 1));
        Assert.Equal(new byte[] { 9, 8, 7 }, Sim.Scanner(0, 1).Get(0x02000100, 3));
    }

    [Fact]
    public void ScannerArgsAdjustSend_EmptyListNullDataMissingFileOrNoCard_Fails()
    {
        var proxy = Sim.Connect();
        // The local function turns the params array into the list the helper expects.
        bool Send(ScanBoardPosition pos, params NcpArgsAdjustModel[] items) => NcpArgsAdjustHelper.ScannerArgsAdjustSend(proxy, Sim.Port, pos, items.ToList());
        // An empty list fails. So do a register item with no data, a file item whose path does not
        // exist, and a valid item aimed at port 2, where there is no card.
        Assert.False(Send(Pos(0, 0)));
        Assert.False(Send(Pos(0, 0), new NcpArgsAdjustModel { registerAddress = 0x02000099 }));
        Assert.False(Send(Pos(0, 0), new NcpArgsAdjustModel { isFile = true, filePath = "none.bin" }));
        Assert.False(Send(Pos(2, 0), new NcpArgsAdjustModel { registerAddress = 0x02000099, registerData = new byte[] { 1 } }));
    }

    [Fact] // 015-E
    public void ScannerFactSolidSend_WritesFEToTheSolidifyRegister()
    {
        var proxy = Sim.Connect();
        // The command goes to card -1 of port 0, and the single byte 0xFE is read back from card 1
        // at the solidify register. Port 3 has no card and fails.
        Assert.True(NcpArgsAdjustHelper.ScannerFactSolidSend(proxy, Sim.Port, Pos(0, -1)));
        Assert.Equal(new byte[] { 0xFE }, Sim.Scanner(0, 1).Get(0x01000011, 1));
        Assert.False(NcpArgsAdjustHelper.ScannerFactSolidSend(proxy, Sim.Port, Pos(3, 0)));
    }

    [Fact] // 015-F
    public void SendAllNCPBinFileToScanner_UpdatesFirmwareThenSendsTheCabinetBin()
    {
        var cabinet = Cabinet();
        Assert.True(OnForm(h => h.SendAllNCPBinFileToScanner(new List<ScanBoardPosition> { Pos(0, 1) }, cabinet)));
        Assert.Equal(new byte[] { 4, 2, 0, 1 }, Sim.Scanner(0, 1).Get(FpgaInfoAddr + 4, 4));
        Assert.Equal(new byte[] { 0xCA, 0xB1 }, Sim.Scanner(0, 1).Get(ParamAddr, 2));
        Assert.Equal(new byte[] { 4, 0, 1, 0 }, Sim.Scanner(0, 0).Get(FpgaInfoAddr + 4, 4));
    }

    [Fact]
    public void SendAllNCPBinFileToScanner_PackageOrBinMissing_SendsNothing()
    {
        var cabinet = Cabinet();
        cabinet.cabinetBinFilePath = "none.bin";
        var helper = new NcpSendHelper(Sim.Connect(), Sim.Port);
        Assert.False(helper.SendAllNCPBinFileToScanner(new List<ScanBoardPosition> { Pos(0, 1) }, cabinet));
        cabinet.firmwareFilePath = "none";
        Assert.False(helper.SendAllNCPBinFileToScanner(new List<ScanBoardPosition> { Pos(0, 1) }, cabinet));
        Assert.Equal(new byte[] { 4, 0, 1, 0 }, Sim.Scanner(0, 1).Get(FpgaInfoAddr + 4, 4));
    }

    [Fact] // 015-G
    public void ProgramUpdate_UpdatesTheCardLastSelected_FirstCardAtStart()
    {
        var cabinet = Cabinet("5.0.0.0");
        Assert.True(OnForm(h => h.ProgramUpdate(cabinet, 0)));
        Assert.Equal(new byte[] { 5, 0, 0, 0 }, Sim.Scanner(0, 0).Get(FpgaInfoAddr + 4, 4));
        Assert.Equal(new byte[] { 4, 0, 1, 0 }, Sim.Scanner(0, 1).Get(FpgaInfoAddr + 4, 4));
    }

    [Fact] // 015-H
    public void SendIntelligentNCPBinFileToScanner_SendsTheBinToEachCard()
    {
        var cabinet = Cabinet();
        // Both listed cards get the bin; card (1, 0) is checked. A list holding only the cardless
        // port 2 makes the whole call return false.
        Assert.True(OnForm(h => h.SendIntelligentNCPBinFileToScanner(new List<ScanBoardPosition> { Pos(0, 1), Pos(1, 0) }, cabinet.cabinetBinFilePath)));
        Assert.Equal(new byte[] { 0xCA, 0xB1 }, Sim.Scanner(1, 0).Get(ParamAddr, 2));
        Assert.False(OnForm(h => h.SendIntelligentNCPBinFileToScanner(new List<ScanBoardPosition> { Pos(2, 0) }, cabinet.cabinetBinFilePath)));
    }

    /// <summary>A proxy whose writes fail with a communication error, as when the server link drops.</summary>
    private class LinkLostProxy : LCTServerMessageProxy, ILCTServerBaseProxy
    {
        /// <summary>
        /// Because the class lists ILCTServerBaseProxy again, calls made through that interface map
        /// to this hiding method instead of the base one. Every write therefore throws IOException.
        /// </summary>
        public new bool SendRequestWriteData(Nova.Message.Common.PackageRequestWriteData request) => throw new IOException("link lost");
    }

    [Fact]
    public void SendIntelligentNCPBinFileToScanner_SendThrows_FailsAndClosesTheDialog()
    {
        var cabinet = Cabinet();
        // The IOException does not escape the helper: the send returns false and OnForm still
        // completes.
        Assert.False(OnForm(h => h.SendIntelligentNCPBinFileToScanner(new List<ScanBoardPosition> { Pos(0, 1) }, cabinet.cabinetBinFilePath), new LinkLostProxy()));
    }

    [Fact] // 015-I
    public void SendNCPModeFile_SendsTheModeFile()
    {
        var cabinet = Cabinet();
        Assert.True(OnForm(h => h.SendNCPModeFile(new List<ScanBoardPosition> { Pos(1, 0) }, cabinet.modelFileInfoList[0].modeBinFilePath)));
        // The mode file's single byte lands at the start of the parameter area of card (1, 0).
        Assert.Equal(new byte[] { 0x3E }, Sim.Scanner(1, 0).Get(ParamAddr, 1));
    }

    [Fact] // 015-J
    public void GetAdjustPara_RotationWithTheCardsSize_ThenLightOff()
    {
        var proxy = Sim.Connect();
        // The four bytes give the card size as two little-endian 16-bit values: 0x0140 (320) wide
        // and 0x0100 (256) high.
        Sim.Scanner(0, 0).Set(ParamAddr + 0x17, 0x40, 0x01, 0x00, 0x01);
        new NcpSendHelper(proxy, Sim.Port).GetAdjustPara(proxy, Sim.Port, new List<ILEDDisplayInfo>(),
            new AdjustParamter { IsRotate = true, RatateValue = 90, IsOpenLight = true, OpenOrClose = false },
            new List<ScanBoardPosition> { Pos(0, SystemAddress.SCANBOARD_BROADCAST_ADDRESS) }, null, out var list);
        // The list is built in this order: the 0x0200009B item, the size read from the card,
        // 0x01000012, and the light item. The light item is added because IsOpenLight is set, and
        // OpenOrClose false gives 0xFE.
        Assert.Equal(new uint[] { 0x0200009B, 0x02000017, 0x01000012, 0x02000099 }, list.Select(a => a.registerAddress));
        // Flattened data per item: {1} for the 90-degree rotation, the four size bytes, {1}, then
        // {0xFE}.
        Assert.Equal(new byte[] { 1, 0x40, 0x01, 0x00, 0x01, 1, 0xFE }, list.SelectMany(a => a.registerData));
        // The third item carries a 20000 wait, so a sender of this list pauses after that write.
        Assert.Equal(20000, list[2].waitTimelong);
    }

    [Fact]
    public void GetAdjustPara_CardDoesNotAnswer_KeepsTheGivenSize()
    {
        var proxy = Sim.Connect();
        // Port 2 has no card, so the size is taken from the given ScanBoardProperty. A null
        // display list is accepted.
        new NcpSendHelper(proxy, Sim.Port).GetAdjustPara(proxy, Sim.Port, null, new AdjustParamter { IsRotate = true, RatateValue = 0 },
            new List<ScanBoardPosition> { Pos(2, 0) }, new ScanBoardProperty { Width = 64, Height = 32 }, out var list);
        // Reading the flattened data: rotation 0 gives {0}, then 64 and 32 as little-endian 16-bit
        // values (64,0 and 32,0), then {1}. No light item is added because IsOpenLight is left
        // false.
        Assert.Equal(new byte[] { 0, 64, 0, 32, 0, 1 }, list.SelectMany(a => a.registerData));
    }

    [Fact] // 015-K
    public void SendArgsAdjustToScanner_WritesTheListToEachCard()
    {
        var list = new List<NcpArgsAdjustModel> { new NcpArgsAdjustModel { registerAddress = 0x02000099, registerData = new byte[] { 0xFF } } };
        Assert.True(OnForm(h => h.SendArgsAdjustToScanner(new List<ScanBoardPosition> { Pos(1, 0) }, list)));
        Assert.Equal(new byte[] { 0xFF }, Sim.Scanner(1, 0).Get(0x02000099, 1));
    }

    [Fact] // 015-L, 015-O
    public void PackageParsing_VersionsAndPieces()
    {
        var cabinet = Cabinet();
        var helper = new NcpSendHelper(Sim.Connect(), Sim.Port);
        Assert.True(helper.GetNcpFileVersion(cabinet.firmwareFilePath, out var versions));
        // The version, remark and type come from the FileConfigInfo attributes in
        // HardwareConfig.xml.
        Assert.Equal(("4.2.0.1", "RC A4654_V4.2", EVersionType.FPGA), (versions[0].VersionName, versions[0].Remark, versions[0].VersionType));
        Assert.True(helper.ParseFile(cabinet, out var files, out var bin));
        // The bin length of 2 is the size of cabinet.bin, not of fpga.bin.
        Assert.Equal(("FPGA", "fpga.bin", 2), (files[0].FileLabel, files[0].FileName, bin.Length));
        Assert.True(helper.ParseModeFile(cabinet, "m1", out var mode));
        Assert.Equal(new byte[] { 0x3E }, mode);
        Assert.False(helper.GetNcpFileVersion("none", out _));
        cabinet.cabinetBinFilePath = "none.bin";
        // With the cabinet bin path broken, ParseBinFile fails but ParseUpdateFile still succeeds.
        Assert.False(helper.ParseBinFile(cabinet, out _));
        Assert.True(helper.ParseUpdateFile(cabinet, out _));
    }

    [Fact] // 015-O
    public void ParseModeFile_UnknownMode_TakesTheNoSuchModeBranch()
    {
        // An unknown mode name still returns true, and the output bytes are null.
        Assert.True(new NcpSendHelper(Sim.Connect(), Sim.Port).ParseModeFile(Cabinet(), "m2", out var mode));
        Assert.Null(mode);
    }

    [Fact] // 015-M
    public void CompareVerScBd_OneCardOrAWholePort()
    {
        var helper = new NcpSendHelper(Sim.Connect(), Sim.Port);
        var fpga = new List<VersionItem> { new VersionItem { VersionType = EVersionType.FPGA, VersionName = "4.0.1.0", Remark = "RC A4654_V4.0.1" } };
        Assert.True(helper.CompareVerScBd(new List<ScanBoardPosition> { Pos(0, 1) }, fpga));
        Assert.True(helper.CompareVerScBd(new List<ScanBoardPosition> { Pos(0, SystemAddress.SCANBOARD_BROADCAST_ADDRESS) }, fpga));
        // Setting the first version byte of card (0, 1) to 5 makes the whole-port comparison fail.
        // Port 2, which has no card, also fails.
        Sim.Scanner(0, 1).Set(FpgaInfoAddr + 4, 5);
        Assert.False(helper.CompareVerScBd(new List<ScanBoardPosition> { Pos(0, SystemAddress.SCANBOARD_BROADCAST_ADDRESS) }, fpga));
        Assert.False(helper.CompareVerScBd(new List<ScanBoardPosition> { Pos(2, 0) }, fpga));
        fpga.Add(new VersionItem { VersionType = EVersionType.MCU, VersionName = "0.0.0.0", Remark = "" });
        Assert.True(helper.CompareVerScBd(new List<ScanBoardPosition> { Pos(0, 0) }, fpga));
    }

    [Fact]
    public void CompareVerScBd_SenderEntryWithAMismatch_IsNotOverwrittenByALaterMatch()
    {
        var fpga = new List<VersionItem> { new VersionItem { VersionType = EVersionType.FPGA, VersionName = "4.0.1.0", Remark = "RC A4654_V4.0.1" } };
        var wholeSender = Pos(SystemAddress.PORT_BROADCAST_ADDRESS, SystemAddress.SCANBOARD_BROADCAST_ADDRESS);
        // The whole-sender entry comes first in the list. Its mismatch keeps the result false even
        // though card (0, 0) is listed after it.
        Assert.False(new NcpSendHelper(Sim.Connect(), Sim.Port).CompareVerScBd(new List<ScanBoardPosition> { wholeSender, Pos(0, 0) }, fpga));
    }

    [Fact] // 015-N
    public void SenderAllSendNew_WalksEveryLinkedPort_OrStopsAtTheFirstCard()
    {
        var helper = new NcpSendHelper(Sim.Connect(), Sim.Port);
        // Walking the linked ports collects one ID per card, three in all. It also stores version
        // strings prefixed with "V", and records (0, 0, 0) as the first card found.
        Assert.True(helper.SenderAllSendNew());
        Assert.Equal(new[] { 0x4654, 0x4654, 0x4654 }, helper.ScannerIdList);
        Assert.Equal(("V4.0.1.0", "V0.0.0.0"), (helper.ScannVersionInfo[0].FpgaVersion, helper.ScannVersionInfo[0].McuVersion));
        Assert.Equal((0, 0, 0), (helper.FisrstAliveAddr.SenderIndex, helper.FisrstAliveAddr.PortIndex, helper.FisrstAliveAddr.ScanBdIndex));
        var first = new NcpSendHelper(Sim.Connect(), Sim.Port) { IsProgarmUpdate = true };
        // With IsProgarmUpdate set, the walk stops after the first card: only one ID is collected
        // and the call returns false.
        Assert.False(first.SenderAllSendNew());
        Assert.Single(first.ScannerIdList);
    }

    [Fact] // 015-P
    public void GetVerInfo_LowByteFirstInHex()
    {
        Assert.Equal("4.0.1.0", new NcpSendHelper(null, Sim.Port).GetVerInfo(0x00010004));
        Assert.Equal("1A.0.FF.C", new NcpSendHelper(null, Sim.Port).GetVerInfo(0x0CFF001A));
    }
}

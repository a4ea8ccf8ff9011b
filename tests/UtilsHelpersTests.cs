/*
 * Exercises the shared helper libraries against real local resources: a bit and size helper, zip
 * archives in temporary folders, JSON with nulls left out, two HTTP clients talking to a loopback
 * echo server, start and stop scripts run through the batch helper, and a DHCP server answering on
 * loopback UDP. MakeTree, StartEcho with FreeTcpPort, and DhcpPacket build the inputs these tests
 * share. The script tests write into one fixed folder under the startup path. Both DHCP tests bind
 * UDP port 68 and use port 67, so each one stops its server in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using LCT.Utils.Helpers;
using LCT.Utils.Helpers.HTTP;
using Nova.LCT.CorrectionProtocol;
using Nova.LCT.GigabitSystem.Common;
using Xunit;

// 009
public class UtilsHelpersTests
{
    [Fact]
    public void LightPointSize_ObtainAndRevert()
    {
        // The expected values show the rule for P2X3_2G: width is halved and height is scaled by
        // 2/3 (100 → 50, 99 → 66). RevertWAndH must give back the original 100×99.
        CommonHelper.ObtainWAndH(SubpixelLightPointMode.P2X3_2G, 100, 99, out ushort w, out ushort h);
        Assert.Equal((50, 66), (w, h));
        CommonHelper.RevertWAndH(SubpixelLightPointMode.P2X3_2G, w, h, out w, out h);
        Assert.Equal((100, 99), (w, h));
        // P3X2_3G swaps the factors: width × 2/3 (90 → 60) and height halved (10 → 5). Normal
        // leaves both unchanged.
        CommonHelper.ObtainWAndH(SubpixelLightPointMode.P3X2_3G, 90, 10, out w, out h);
        Assert.Equal((60, 5), (w, h));
        CommonHelper.ObtainWAndH(SubpixelLightPointMode.Normal, 7, 9, out w, out h);
        Assert.Equal((7, 9), (w, h));
    }

    [Fact]
    public void RegisterBitHelpers()
    {
        Assert.True(CommonHelper.NVScanBordMouleID(18455));
        Assert.Equal(5, CommonHelper.GetNVScanHardwareID(0x85));
        Assert.Equal(-1, CommonHelper.GetNVScanHardwareID(0xC5));
        Assert.Equal(HDReModeState.HDReMode3, CommonHelper.GetHDRMode(0x78));
        Assert.Equal(HDReModeState.Off, CommonHelper.GetHDRMode(0x11));
        Assert.Equal(PQMode.PQMode24bit, CommonHelper.GetPQMode(0x58));
        Assert.Equal((PQMode)0xFF, CommonHelper.GetPQMode(0x00));
        // The first argument fills the high 16 bits and the second the low 16 bits.
        Assert.Equal(0x00120034u, CommonHelper.GetUIntByUShort(0x12, 0x34));
        Assert.Equal(0x1234, CommonHelper.BytesToInt(CommonHelper.IntToBytes(0x1234)));
        // 0x04 has only bit 2 set, so bit 2 is supported and bit 1 is not.
        Assert.True(CommonHelper.IsSupport(0x04, 2));
        Assert.False(CommonHelper.IsSupport(0x04, 1));
        // Setting bit 0 of 0x04 gives 0x05. Clearing bit 2 of 0x04 gives 0.
        Assert.Equal(0x05, CommonHelper.SetBit(0x04, 0, true));
        Assert.Equal(0x00, CommonHelper.SetBit(0x04, 2, false));
        Assert.Contains("COM3-0-1-2-", CommonHelper.GetStringByTG("COM3", 0, 1, 2, 0x02000000));
    }

    /// <summary>
    /// Builds a two-level tree: a.txt containing "AAA" at the top and sub/b.txt containing "BBB".
    /// </summary>
    static string MakeTree()
    {
        string src = TestUtil.NewDir();
        File.WriteAllText(Path.Combine(src, "a.txt"), "AAA");
        Directory.CreateDirectory(Path.Combine(src, "sub"));
        File.WriteAllText(Path.Combine(src, "sub", "b.txt"), "BBB");
        return src;
    }

    [Fact]
    public void CommonHelperUnZip_ReturnsFirstSubFolder_BadZipFails()
    {
        string dir = TestUtil.NewDir();
        string zip = Path.Combine(dir, "pkg.zip");
        using (var s = new ZipOutputStream(File.Create(zip)))
        {
            s.PutNextEntry(new ZipEntry("fw/v2/a.bin"));
            s.Write(new byte[] { 1, 2, 3 }, 0, 3);
        }
        // With an empty target, the archive is extracted into a folder beside the zip named after
        // it ("pkg"). The returned path is that folder joined with the entry's subfolder chain,
        // kept in its forward-slash form.
        Assert.True(CommonHelper.UnZip(zip, "", "", out string path));
        Assert.Equal(Path.Combine(dir, "pkg", "fw/v2"), path);
        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(dir, "pkg", "fw", "v2", "a.bin")));

        File.WriteAllText(zip, "not a zip");
        // A file that is not a zip makes UnZip return false instead of throwing.
        Assert.False(CommonHelper.UnZip(zip, "", Path.Combine(dir, "out"), out path));
    }

    [Fact]
    public void DeleteDirectoryContents_EmptiesOrCreates()
    {
        string src = MakeTree();
        CommonHelper.DeleteDirectoryContents(src);
        Assert.True(Directory.Exists(src));
        Assert.Empty(Directory.GetFileSystemEntries(src));
        string missing = Path.Combine(src, "new");
        // A missing directory is created, not reported as an error.
        CommonHelper.DeleteDirectoryContents(missing);
        Assert.True(Directory.Exists(missing));
    }

    [Fact]
    public void ZipAndUnzip_RoundTrips()
    {
        var helper = new ZipInfoHelper();
        string src = MakeTree();
        string outDir = TestUtil.NewDir();

        string zip1 = Path.Combine(outDir, "tree.zip");
        Assert.True(helper.CreateZip(src, zip1));
        string un1 = Path.Combine(outDir, "un1");
        Assert.True(helper.UnZip(zip1, un1));
        Assert.Equal("BBB", File.ReadAllText(Path.Combine(un1, "sub", "b.txt")));

        string zip2 = Path.Combine(outDir, "folders.zip");
        // Zipfile with an array of folders keeps each folder's own name as the top level inside
        // the archive, which the path at the next check relies on.
        Assert.True(helper.Zipfile(new[] { src }, zip2));
        string un2 = Path.Combine(outDir, "un2");
        Directory.CreateDirectory(un2);
        Assert.True(helper.UnZipFiles(zip2, un2, true));
        Assert.Equal("BBB", File.ReadAllText(Path.Combine(un2, Path.GetFileName(src), "sub", "b.txt")));

        string zip3 = Path.Combine(outDir, "one.zip");
        Assert.True(helper.Zipfile(Path.Combine(src, "a.txt"), zip3));
        string un3 = Path.Combine(outDir, "un3");
        Directory.CreateDirectory(un3);
        // UnZipfile returns nothing, so only the extracted content is checked.
        helper.UnZipfile(zip3, un3);
        Assert.Equal("AAA", File.ReadAllText(Path.Combine(un3, "a.txt")));
        string un4 = Path.Combine(outDir, "un4");
        Directory.CreateDirectory(un4);
        // UnZipBytes takes the archive as an in-memory byte array instead of a path.
        Assert.True(helper.UnZipBytes(File.ReadAllBytes(zip3), un4, true));
        Assert.Equal("AAA", File.ReadAllText(Path.Combine(un4, "a.txt")));

        string zip5 = Path.Combine(outDir, "more.zip");
        var list = new List<string> { Path.Combine(src, "a.txt"), Path.Combine(src, "sub", "b.txt") };
        Assert.True(helper.ZipMoreFiles(list, zip5));
        string un5 = Path.Combine(outDir, "un5");
        Assert.True(helper.UnZip(zip5, un5));
        // The two files come from different folders. Only their count is checked, recursively,
        // because their layout inside the archive is not asserted.
        Assert.Equal(2, Directory.GetFiles(un5, "*", SearchOption.AllDirectories).Length);

        string zip6 = Path.Combine(outDir, "folder.zip");
        Assert.True(helper.ZipFolder(Path.Combine(src, "sub"), zip6));
        using (var z = new ZipFile(zip6))
            Assert.Equal("BBB", new StreamReader(z.GetInputStream(z.GetEntry(z[0].Name))).ReadToEnd());
    }

    [Fact]
    public void ZipFolder_KeepsTheSubfolderFiles()
    {
        string zip = Path.Combine(TestUtil.NewDir(), "tree.zip");
        Assert.True(new ZipInfoHelper().ZipFolder(MakeTree(), zip));
        using (var z = new ZipFile(zip))
            Assert.Equal(new[] { "AAA", "BBB" }, z.Cast<ZipEntry>().Select(e => new StreamReader(z.GetInputStream(e)).ReadToEnd()).OrderBy(t => t));
    }

    [Fact]
    public void UnZipBytes_PassesOverDirectoryEntries()
    {
        var bytes = new MemoryStream();
        using (var s = new ZipOutputStream(bytes))
        {
            // A data-less directory entry comes before its file. Extraction must create the folder
            // and still write sub/b.txt.
            s.PutNextEntry(new ZipEntry("sub/"));
            s.PutNextEntry(new ZipEntry("sub/b.txt"));
            s.Write(new byte[] { 0x42 }, 0, 1);
        }
        string dir = TestUtil.NewDir();
        Assert.True(new ZipInfoHelper().UnZipBytes(bytes.ToArray(), dir, true));
        Assert.Equal("B", File.ReadAllText(Path.Combine(dir, "sub", "b.txt")));
    }

    [Fact]
    public void Unzip_BadInputFails()
    {
        var helper = new ZipInfoHelper();
        string dir = TestUtil.NewDir();
        string bad = Path.Combine(dir, "bad.zip");
        File.WriteAllText(bad, "garbage");
        // A missing archive and a non-zip file both give false. So does a missing input file for
        // ZipMoreFiles.
        Assert.False(helper.UnZipFiles(Path.Combine(dir, "missing.zip"), dir, true));
        Assert.False(helper.UnZip(bad, Path.Combine(dir, "out")));
        Assert.False(helper.UnZip(Path.Combine(dir, "missing.zip"), dir));
        Assert.False(helper.ZipMoreFiles(new List<string> { Path.Combine(dir, "missing.txt") }, Path.Combine(dir, "x.zip")));
        // The target zip is the same file that already exists, so ZipMoreFiles refuses.
        Assert.False(helper.ZipMoreFiles(new List<string> { bad }, bad));   // 目标已存在
    }

    public class CloudItem { public string Name { get; set; } public string Remark { get; set; } }

    [Fact]
    public void CloudJson_LeavesOutNulls()
    {
        string json = CloudJsonHelper.SerializeObject(new CloudItem { Name = "n" }, 0);
        // Remark is null and does not appear in the output.
        Assert.Equal("{\"Name\":\"n\"}", json);
        Assert.Equal("n", CloudJsonHelper.DeserializeObject<CloudItem>(json).Name);
        // A null JSON string gives null instead of an exception.
        Assert.Null(CloudJsonHelper.DeserializeObject<CloudItem>(null));
        Assert.Equal("n", ((CloudItem)CloudJsonHelper.DeserializeObject(json, typeof(CloudItem))).Name);
    }

    /// <summary>本机 HTTP 服务：回显方法、查询串、Authorization 与请求体</summary>
    static (HttpListener, string) StartEcho()
    {
        int port = FreeTcpPort();
        var listener = new HttpListener();
        string prefix = $"http://127.0.0.1:{port}/";
        listener.Prefixes.Add(prefix);
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                // GetContext throws once the listener is stopped, which ends this background
                // thread.
                try { ctx = listener.GetContext(); } catch { return; }
                string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                // Echoes method, query, Authorization, Device-ID and body, separated by '|'. An
                // absent header leaves its field empty, so a test can see exactly which headers
                // were sent.
                string text = $"{ctx.Request.HttpMethod}|{ctx.Request.Url.Query}|{ctx.Request.Headers["Authorization"]}|{ctx.Request.Headers["Device-ID"]}|{body}";
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                try
                {
                    // Requests to /missing get 404 so the clients' failure paths can be tested.
                    ctx.Response.StatusCode = ctx.Request.Url.AbsolutePath == "/missing" ? 404 : 200;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
                catch (ObjectDisposedException) { return; }
            }
        }) { IsBackground = true }.Start();
        return (listener, prefix);
    }

    static int FreeTcpPort()
    {
        // Port 0 lets the OS pick a free port. The listener is stopped right away so HttpListener
        // can take that port.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    [Fact]
    public void HttpHelper_GetAndPostWithToken_FailureIsEmpty()
    {
        var (listener, url) = StartEcho();
        try
        {
            // HttpGet puts the token in the query string as token=…, with no Authorization header.
            Assert.Equal("GET|?token=t1|||", HttpHelper.HttpGet(url + "x", "t1"));
            // The body is sent and echoed as UTF-8, so the non-ASCII character must come back
            // intact.
            Assert.Equal("POST|?token=t2|||中", HttpHelper.Post(url + "x", "中", "t2"));
            Assert.Equal(new byte[] { 1, 2 }, HttpHelper.ReadFully(new MemoryStream(new byte[] { 1, 2 })));
        }
        finally { listener.Stop(); }
        // With the listener stopped, the failed request yields an empty string, not an exception.
        Assert.Equal("", HttpHelper.HttpGet(url + "x", ""));
    }

    [Fact]
    public void HttpClientHelper_Requests_Non200IsNull()
    {
        var (listener, url) = StartEcho();
        try
        {
            var client = new HttpClientHelper();
            // Get sends the token as "Bearer tk" in Authorization.
            Assert.StartsWith("GET||Bearer tk", client.Get(url + "g", "tk"));
            // Without a token, no Authorization or Device-ID header is sent.
            Assert.Equal("POST||||{}", client.Post(url + "p", "{}"));
            // Unlike Get, Post with a token sends it without the Bearer prefix.
            Assert.StartsWith("POST||tk|", client.Post(url + "p", "{}", "tk"));
            Assert.StartsWith("PUT||Bearer tk", client.PUT(url + "p", "{}", "tk"));
            Assert.Contains("|{}", client.PostAddHeaders(url + "p", "{}"));
            // A 404 answer makes Post return null.
            Assert.Null(client.Post(url + "missing", "{}"));
        }
        finally { listener.Stop(); }
    }

    [Fact]
    public void HttpClientHelper_GetAndPutSendOneBearerToken()
    {
        var (listener, url) = StartEcho();
        try
        {
            var client = new HttpClientHelper();
            // Exact equality rules out a repeated token such as "Bearer tk, Bearer tk" and any
            // Device-ID header.
            Assert.Equal("GET||Bearer tk||", client.Get(url + "g", "tk"));
            Assert.Equal("PUT||Bearer tk||{}", client.PUT(url + "p", "{}", "tk"));
        }
        finally { listener.Stop(); }
    }

    /// <summary>自签的客户端证书（仅公钥）</summary>
    const string ClientCert = "MIIBejCCAR+gAwIBAgIUEbxzywHfGzRwetfTyGS73ybPTCYwCgYIKoZIzj0EAwIwETEPMA0GA1UEAwwGY2xpZW50MCAXDTI2MTIxNDAxMjUzM1oYDzIxMjYxMTIwMDEyNTMzWjARMQ8wDQYDVQQDDAZjbGllbnQwWTATBgcqhkjOPQIBBggqhkjOPQMBBwNCAAQfmfJYNzA7bqm4z58YDH+uEmcPu0Q4We1zzHMkK5OM+oUgJdPUpJK8zBcM0BVIvnFDPLMEE1dTTJv4C2SGDavUo1MwUTAdBgNVHQ4EFgQUxc2eBd3LFmHPQ76sfS+wrXTrogswHwYDVR0jBBgwFoAUxc2eBd3LFmHPQ76sfS+wrXTrogswDwYDVR0TAQH/BAUwAwEB/zAKBggqhkjOPQQDAgNJADBGAiEAk2FFImVLH5Zdb/9gQIY/oDyPpjIpwZ5nWTZu2VuohmICIQC1PSzRd1yHC3gZsE2BuQpUkR1+NEWfJTBUxFlqdZVGlw==";

    [Fact]
    public void HttpClientHelper_SetCert509_StillChecksServerCertificates()
    {
        // SetCert509 replaces the process-wide validation callback, so the old one is saved and
        // put back to avoid affecting other tests.
        var old = ServicePointManager.ServerCertificateValidationCallback;
        try
        {
            new HttpClientHelper().SetCert509(Convert.FromBase64String(ClientCert));
            var check = ServicePointManager.ServerCertificateValidationCallback;
            // Called with null sender, certificate and chain, the callback's answer can rest only
            // on the policy errors: it accepts with none and rejects chain errors.
            Assert.True(check(null, null, null, SslPolicyErrors.None));
            Assert.False(check(null, null, null, SslPolicyErrors.RemoteCertificateChainErrors));
        }
        finally { ServicePointManager.ServerCertificateValidationCallback = old; }
    }

    [Fact]
    public void DoBat_StartScriptGetsProcessId_StopDoesNotThrow()
    {
        string scripts = TestUtil.Under(Application.StartupPath, "Xcenter\\scripts");
        Directory.CreateDirectory(scripts);
        string mark = Path.Combine(scripts, "started.txt");
        File.Delete(mark);
        // The .bat files are written as shell scripts with a shebang and made executable, so DoBat
        // can run them here. The start script writes its first argument to started.txt.
        File.WriteAllText(Path.Combine(scripts, "start_xcenter.bat"), "#!/bin/sh\necho $1 > " + mark + "\n");
        File.WriteAllText(Path.Combine(scripts, "stop_xcenter.bat"), "#!/bin/sh\nexit 0\n");
        System.Diagnostics.Process.Start("chmod", "+x " + string.Join(" ", Directory.GetFiles(scripts, "*.bat"))).WaitForExit();

        BatHelper.DoBat(BatHelper.XcenterBATStart_Path);
        // The start script runs in the background, so the mark is polled until it has content.
        Assert.True(TestUtil.WaitFor(() => File.Exists(mark) && File.ReadAllText(mark).Trim().Length > 0));
        // DoBat passes the current process ID as the start script's first argument.
        Assert.Equal(System.Diagnostics.Process.GetCurrentProcess().Id.ToString(), File.ReadAllText(mark).Trim());
        BatHelper.DoBat(BatHelper.XcenterBATStop_Path);
    }

    [Fact]
    public void DoBat_StopScriptRunsToItsEnd()
    {
        string scripts = TestUtil.Under(Application.StartupPath, "Xcenter\\scripts");
        Directory.CreateDirectory(scripts);
        string stop = Path.Combine(scripts, "stop_xcenter.bat"), mark = Path.Combine(scripts, "stopped.txt");
        File.Delete(mark);
        File.WriteAllText(stop, "#!/bin/sh\nsleep 1\ntouch " + mark + "\n");
        System.Diagnostics.Process.Start("chmod", "+x " + stop).WaitForExit();

        BatHelper.DoBat(BatHelper.XcenterBATStop_Path);
        // No polling here: DoBat with the stop script must wait for the script to finish its
        // one-second sleep and the touch.
        Assert.True(File.Exists(mark));
    }

    [Fact]
    public void NetworkTracker_SkipsInterfacesWithGateway()
    {
        var tracker = new NetworkInterfaceChangeTracker();
        tracker.StartTracking();
        // Gives the tracker time to scan the interfaces after StartTracking.
        Thread.Sleep(500);
        // 本机的以太网卡都有网关：不开 DHCP 服务
        bool anyWithoutGateway = NetworkInterface.GetAllNetworkInterfaces().Any(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet
            && n.OperationalStatus == OperationalStatus.Up && n.GetIPProperties().GatewayAddresses.All(g => g.Address.ToString() == "0.0.0.0"));
        // The assertion applies only when no Ethernet interface that is up lacks a real gateway.
        // An interface with no gateway at all also counts as lacking one, because All is true on
        // an empty list.
        if (!anyWithoutGateway) Assert.Empty(tracker.dhcpServerManagers);
        tracker.StopTracking();
        // After StopTracking, no DHCP server manager remains, whatever was found before.
        Assert.Empty(tracker.dhcpServerManagers);
    }

    static byte[] DhcpPacket(byte msgType, byte[] mac, string hostName)
    {
        // BOOTP header: op 1 (request), hardware type 1, address length 6, zero hops, a fixed
        // transaction ID, then zero secs and flags.
        var p = new List<byte> { 1, 1, 6, 0, 0x12, 0x34, 0x56, 0x78, 0, 0, 0, 0 };
        p.AddRange(IPAddress.Loopback.GetAddressBytes());  // ciaddr: answer comes back by unicast
        // yiaddr, siaddr and giaddr are zero. In a reply, yiaddr sits at offset 16, which the
        // tests read.
        p.AddRange(new byte[12]);
        // chaddr is 16 bytes: the 6-byte MAC plus 10 bytes of padding.
        p.AddRange(mac); p.AddRange(new byte[10]);
        // sname (64 bytes) and file (128 bytes), all zero, bring the header to 236 bytes.
        p.AddRange(new byte[192]);
        // The DHCP magic cookie ends at offset 240, where option 53 (message type) begins. Option
        // 55 then asks for options 1 and 3.
        p.AddRange(new byte[] { 99, 130, 83, 99, 53, 1, msgType, 55, 2, 1, 3 });
        // Option 12 carries the host name, as the self-lease check uses.
        if (hostName != null) { p.Add(12); p.Add((byte)hostName.Length); p.AddRange(Encoding.ASCII.GetBytes(hostName)); }
        p.Add(255);
        return p.ToArray();
    }

    [Fact]
    public void DhcpServer_OffersAndAcksLeases_RaisesSearchAction()
    {
        var manager = new DhcpServerManager
        {
            MIp = IPAddress.Parse("127.0.0.1"),
            MnetworkInterface = NetworkInterface.GetAllNetworkInterfaces().First(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback),
        };
        int searched = 0;
        manager.SearchAction = () => searched++;
        // The client is bound on port 68 before the server starts, because answers go back to
        // ciaddr, which is loopback.
        using (var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 68)))
        {
            // A missing reply fails the test after 5 seconds instead of blocking forever.
            client.Client.ReceiveTimeout = 5000;
            Assert.True(manager.Start(IPAddress.Loopback));
            try
            {
                byte[] Ask(byte type, byte[] mac, string host = null)
                {
                    var packet = DhcpPacket(type, mac, host);
                    client.Send(packet, packet.Length, new IPEndPoint(IPAddress.Loopback, 67));
                    IPEndPoint from = null;
                    return client.Receive(ref from);
                }
                var mac1 = new byte[] { 1, 2, 3, 4, 5, 6 };
                byte[] offer = Ask(1, mac1);
                // Reply op 2 is a BOOTREPLY.
                Assert.Equal(2, offer[0]);
                Assert.Equal(new byte[] { 127, 0, 0, 2 }, offer.Skip(16).Take(4).ToArray());   // MIp + 1
                Assert.Equal(new byte[] { 53, 1, 2 }, offer.Skip(240).Take(3).ToArray());       // DHCPOFFER
                // Type 3 (request) from the same MAC is acknowledged with the address already
                // offered.
                byte[] ack = Ask(3, mac1);
                Assert.Equal(new byte[] { 53, 1, 5 }, ack.Skip(240).Take(3).ToArray());         // DHCPACK
                Assert.Equal(new byte[] { 127, 0, 0, 2 }, ack.Skip(16).Take(4).ToArray());
                // SearchAction runs once after the ACK. It is polled because it may run off the
                // receiving thread.
                Assert.True(TestUtil.WaitFor(() => searched == 1));

                byte[] offer2 = Ask(1, new byte[] { 9, 9, 9, 9, 9, 9 });
                Assert.Equal(new byte[] { 127, 0, 0, 3 }, offer2.Skip(16).Take(4).ToArray());   // lowest free of 2..254

                byte[] self = Ask(1, new byte[] { 7, 7, 7, 7, 7, 7 }, Dns.GetHostName());
                // Three clients asked, yet Mleases counts 2 after the server answers its own host
                // name with its own address.
                Assert.Equal(new byte[] { 127, 0, 0, 1 }, self.Skip(16).Take(4).ToArray());    // own host gets the server address
                Assert.Equal(2, manager.Mleases.Count);
            }
            finally { manager.Stop(); }
        }
    }

    [Fact]
    public void DhcpServer_NeverLeasesItsOwnAddress()
    {
        var manager = new DhcpServerManager
        {
            MIp = IPAddress.Parse("127.0.0.3"),
            MnetworkInterface = NetworkInterface.GetAllNetworkInterfaces().First(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback),
        };
        using (var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 68)))
        {
            client.Client.ReceiveTimeout = 5000;
            Assert.True(manager.Start(IPAddress.Loopback));
            try
            {
                var offered = new List<byte>();
                for (byte m = 1; m <= 3; m++)
                {
                    var packet = DhcpPacket(1, new byte[] { m, m, m, m, m, m }, null);
                    client.Send(packet, packet.Length, new IPEndPoint(IPAddress.Loopback, 67));
                    IPEndPoint from = null;
                    // Byte 19 is the last octet of yiaddr.
                    offered.Add(client.Receive(ref from)[19]);
                }
                // With the server at .3, the first client gets .4 (MIp + 1) and the second gets
                // .2. The third skips .3 and the .4 already offered, so it gets .5. An offer alone
                // reserves its address.
                Assert.Equal(new byte[] { 4, 2, 5 }, offered);   // MIp + 1, the lowest free, then past the server's own .3
            }
            finally { manager.Stop(); }
        }
    }
}

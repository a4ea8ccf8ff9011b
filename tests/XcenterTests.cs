/*
 * Checks that an Xcenter request serializes to JSON with camel-case keys, and that GetNotify
 * builds the reply from the request's fields.
 */
using LCT.Service.MessageCommonXcenter.Model;
using Newtonsoft.Json.Linq;
using Xunit;

// 013 (WM_COPYDATA itself is Windows-only; the JSON envelope is tested)
public class XcenterTests
{
    [Fact]
    public void Package_Json_And_NotifyAnswersTheRequest()
    {
        var request = new XcenterPackage { MsgId = "m1", MsgType = XcenterMessageAPI.MSG_REQUEST, Method = "getScreen", CommPort = "COM3", CascadeId = 2, Timestamp = 42 };
        JObject json = JObject.Parse(request.GetJson());
        Assert.Equal("m1", (string)json["msgId"]);
        Assert.Equal("getScreen", (string)json["method"]);
        Assert.Equal(2, (int)json["cascadeId"]);

        // The notify copies the IDs, port, method and timestamp, with RequestResult data, an empty
        // error and no MsgType.
        XcenterNotify notify = request.GetNotify();
        Assert.Equal(("m1", "COM3", "getScreen", 2, 42L), (notify.MsgId, notify.CommPort, notify.Method, notify.CascadeId, notify.Timestamp));
        Assert.IsType<RequestResult>(notify.Data);
        Assert.Equal("", notify.Error);
        Assert.Null(notify.MsgType);
    }
}

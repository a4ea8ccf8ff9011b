// Stand-in for Nova.LCT.Message.Client, the proxy to the local LCT server and the controllers behind it.
namespace Nova.LCT.Message.Client
{
    public interface ILCTServerBaseProxy
    {
    }
}

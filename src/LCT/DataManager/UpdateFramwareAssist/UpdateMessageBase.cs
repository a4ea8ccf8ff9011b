namespace LCT.DataManager.UpdateFramwareAssist
{
    /// <summary>
    /// 更新消息的基类（消息中心推送的对象）
    /// </summary>
    public class UpdateMessage
    {
    }

    /// <summary>
    /// 消息中心的回调
    /// </summary>
    public delegate void UpdateCallBack(object sender, UpdateMessage message);

    /// <summary>
    /// 字库更新结果类型
    /// </summary>
    public enum FontLibResultType
    {
        Success,
        Fail
    }
}

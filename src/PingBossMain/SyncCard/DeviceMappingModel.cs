namespace PingBossMain.SyncCard
{
    /// <summary>
    /// 设备映射
    /// </summary>
    public class DeviceMappingModel
    {
    }
}

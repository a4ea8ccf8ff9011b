namespace Nova.GigabitController
{
    /// <summary>
    /// 开始新方案校正线
    /// </summary>
    public delegate void StartNewAdjustLineHandle();

    /// <summary>
    /// 开始旧方案校正线
    /// </summary>
    public delegate void StartOldAdjustLineHandle();
}

namespace Nova.GigabitController
{
    /// <summary>
    /// 操作邮箱类型
    /// </summary>
    public enum FrmDisplayType
    {
        /// <summary>
        /// 添加
        /// </summary>
        Add,

        /// <summary>
        /// 修改
        /// </summary>
        Modify
    }
}

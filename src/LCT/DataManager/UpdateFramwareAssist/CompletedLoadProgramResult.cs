namespace LCT.DataManager.UpdateFramwareAssist
{
    /// <summary>
    /// 更新程序的返回结果
    /// </summary>
    public class CompletedLoadProgramResult
    {
        /// <summary>
        /// 更新程序包是否成功
        /// </summary>
        public bool IsSuccessful { get; set; }
        /// <summary>
        /// 升级索引
        /// </summary>
        public int SendIndex { get; set; }
    }
}

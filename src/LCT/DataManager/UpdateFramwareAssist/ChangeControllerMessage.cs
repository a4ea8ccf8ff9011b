namespace LCT.DataManager.UpdateFramwareAssist
{
    /// <summary>
    /// 更新消息
    /// </summary>
    public class ChangeControllerMessage : UpdateMessage
    {
        /// <summary>
        /// 更新包文件夹路径  
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 当前串口名
        /// </summary>
        public string CurrentPortName { get; set; }
    }
}

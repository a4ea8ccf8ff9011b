namespace Nova.GigabitController
{
    /// <summary>
    /// 通知类型
    /// </summary>
    public enum NotifyType
    {
        /// <summary>
        /// 邮件通知
        /// </summary>
        Email = 0,

        /// <summary>
        /// 短信通知
        /// </summary>
        SMS
    }
}

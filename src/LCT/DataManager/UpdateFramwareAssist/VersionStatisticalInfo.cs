using Nova.LCT.GigabitSystem.Common;
using System.Collections.Generic;

namespace LCT.DataManager.UpdateFramwareAssist
{
    /// <summary>
    /// 读取时候的结果集
    /// </summary>
    public class VersionStatisticalInfo
    {
        /// <summary>
        /// 连接成功的卡的集合
        /// </summary>
        public List<VersionDetailInfo> VersionDetailInfo { get; set; } = new List<VersionDetailInfo>();
        /// <summary>
        /// 卡的总数
        /// </summary>
        public int CardCount { get; set; } = 0;
        /// <summary>
        /// 备注（当前读取的类型信息）
        /// </summary>
        public string Remarks { get; set; } = "";
    }
}

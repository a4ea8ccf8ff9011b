using System.Collections.Generic;

namespace LCT.DataManager.CommonDataManager.Mode
{
    /// <summary>
    /// Link state of one sender card; LinkList index is the port index.
    /// </summary>
    public class SenderLinkStatus
    {
        public string Com { get; set; }

        public int SenderIndex { get; set; }

        /// <summary>
        /// 复制到目标对象
        /// </summary>
        /// <param name="obj">目标对象</param>
        /// <returns></returns>
        public bool CopyTo(object obj)
        {
            // Returns false for a null target or one of a different type.
            if (!(obj is SenderLinkStatus))
            {
                return false;
            }
            SenderLinkStatus target = obj as SenderLinkStatus;
            target.Com = Com;
            target.SenderIndex = SenderIndex;
            // Replaces the target's list, so links it held before are not kept ahead of the copy.
            target.LinkList = new List<bool>();
            for (int i = 0; i < LinkList?.Count; i++)
            {
                target.LinkList.Add(LinkList[i]);
            }
            return true;
        }

        public List<bool> LinkList { get; set; } = new List<bool>();
    }
}

/*
 * Finds which physical displays drive a set of sender cards that no other display uses.
 * GetPhysicalInfoDisjointKeys passes each display to GetAllScreenPortAddrDic, which gathers the
 * port-address entries of every LED screen under its LedInfoDic key. It then reduces those entries
 * to the distinct SenderIndex values and hands the per-display sets to GetDisjointKeys for a
 * pairwise overlap test. GetAllScreenSenderAddrDic follows the same walk but collects
 * sender-address entries instead. The class holds no state, so its methods can be called in any
 * order.
 */
using LCT.Utils.Models;
using Nova.LCT.GigabitSystem.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LCT.DataManager.CommonDataManager
{
    public class DisplayScreenCommon
    {
        /// <summary>
        /// 获取物理屏信息不相交键列表
        /// </summary>
        /// <param name="physicalDisplayInfoList">物理屏信息列表</param>
        /// <returns>不相交键列表</returns>
        public List<int> GetPhysicalInfoDisjointKeys(List<PhysicalDisplayInfo> physicalDisplayInfoList)
        {
            // 用于存储每个物理显示信息的端口地址信息字典
            Dictionary<int, List<byte>> copyAllSenderAddrDicToPhysicalinfo = new Dictionary<int, List<byte>>();

            // 遍历物理显示信息列表
            int physicalDisplayInfoIndex = 0;
            List<int> disjointKeys;
            // The index advances for every list position, including displays that yield no port
            // entries, so the returned keys are positions in physicalDisplayInfoList.
            foreach (var physicalDisplayInfo in physicalDisplayInfoList)
            {
                // 获取当前物理显示信息的端口地址信息字典
                Dictionary<string, List<ScreenPortAddrInfo>> copyAllScreenPortAddrDic = GetAllScreenPortAddrDic(physicalDisplayInfo);
                // A display with no port entries gets no set at all. It can therefore never appear
                // in the result, rather than counting as disjoint because its set is empty.
                if (copyAllScreenPortAddrDic != null && copyAllScreenPortAddrDic.Count > 0)
                {
                    // 获取端口地址信息列表中的所有唯一字节值
                    List<byte> copyAllSenderAddr = copyAllScreenPortAddrDic.Values.SelectMany(list => list.Select(n => n.SenderIndex)).Distinct().ToList();

                    // 将字节值列表添加到物理显示信息端口地址信息字典中
                    copyAllSenderAddrDicToPhysicalinfo.Add(physicalDisplayInfoIndex, copyAllSenderAddr);
                }

                // 更新物理显示信息列表索引
                physicalDisplayInfoIndex++;
            }

            // 查找两个集合的不相交元素
            disjointKeys = new List<int>();
            // With no sets collected, the method returns an empty list. Example: sets 0:{0,1},
            // 1:{1} and 2:{2} give [2], because displays 0 and 1 share sender 1.
            if (copyAllSenderAddrDicToPhysicalinfo.Count > 0)
            {
                disjointKeys = GetDisjointKeys(copyAllSenderAddrDicToPhysicalinfo);
            }

            return disjointKeys;
        }

        // 获取AllScreenPortAddrDic
        public Dictionary<string, List<ScreenPortAddrInfo>> GetAllScreenPortAddrDic(PhysicalDisplayInfo physicalDisplayInfo)
        {
            Dictionary<string, List<ScreenPortAddrInfo>> AllScreenPortAddrDic = new Dictionary<string, List<ScreenPortAddrInfo>>();

            // A null display yields an empty dictionary rather than null, which lets
            // GetPhysicalInfoDisjointKeys test only Count.
            if (physicalDisplayInfo == null)
            {
                return AllScreenPortAddrDic;
            }
            // 遍历物理显示信息字典的键
            foreach (string key in physicalDisplayInfo.LedInfoDic.Keys)
            {
                // 检查当前键对应的值是否为空或计数小于等于0
                if (physicalDisplayInfo.LedInfoDic[key] == null || physicalDisplayInfo.LedInfoDic[key].Count <= 0)
                {
                    continue; // 跳过当前键
                }

                // 遍历当前键对应的值列表
                for (int i = 0; i < physicalDisplayInfo.LedInfoDic[key].Count; i++)
                {
                    // 检查当前值是否为空
                    if (physicalDisplayInfo.LedInfoDic[key][i] == null)
                    {
                        continue; // 跳过当前值
                    }

                    // 获取当前值的端口地址信息
                    physicalDisplayInfo.LedInfoDic[key][i].GetScreenPortAddrInfo(out List<ScreenPortAddrInfo> screenPortAddrInfos);

                    // 检查端口地址信息是否为空或计数为0
                    if (screenPortAddrInfos == null || screenPortAddrInfos.Count == 0)
                    {
                        continue; // 跳过当前值
                    }

                    // 检查端口地址信息字典是否已经包含当前键
                    if (AllScreenPortAddrDic.ContainsKey(key))
                    {
                        // 将端口地址信息添加到已存在的键值对应的值列表中
                        AllScreenPortAddrDic[key].AddRange(screenPortAddrInfos);
                    }
                    else
                    {
                        // 将当前键和端口地址信息添加到字典中
                        AllScreenPortAddrDic.Add(key, screenPortAddrInfos);
                    }
                }
            }
            // A key appears only if at least one of its screens produced entries. The first
            // non-empty list for a key becomes the stored value, and the lists of later screens
            // under that key are appended to that same list object.
            return AllScreenPortAddrDic;
        }

        // 获取AllScreenSenderAddrDic
        public Dictionary<string, List<ScreenSenderAddrInfo>> GetAllScreenSenderAddrDic(PhysicalDisplayInfo physicalDisplayInfo)
        {
            // Mirrors GetAllScreenPortAddrDic step for step, including the empty-dictionary result
            // for a null display, but fills the dictionary from GetScreenSenderAddrInfo.
            Dictionary<string, List<ScreenSenderAddrInfo>> AllScreenSenderAddrDic = new Dictionary<string, List<ScreenSenderAddrInfo>>();

            if (physicalDisplayInfo == null)
            {
                return AllScreenSenderAddrDic;
            }
            // 遍历物理显示信息字典的键
            foreach (string key in physicalDisplayInfo.LedInfoDic.Keys)
            {
                // 检查当前键对应的值是否为空或计数小于等于0
                if (physicalDisplayInfo.LedInfoDic[key] == null || physicalDisplayInfo.LedInfoDic[key].Count <= 0)
                {
                    continue; // 跳过当前键
                }

                // 遍历当前键对应的值列表
                for (int i = 0; i < physicalDisplayInfo.LedInfoDic[key].Count; i++)
                {
                    // 检查当前值是否为空
                    if (physicalDisplayInfo.LedInfoDic[key][i] == null)
                    {
                        continue; // 跳过当前值
                    }

                    // 获取当前值的发送卡地址信息
                    physicalDisplayInfo.LedInfoDic[key][i].GetScreenSenderAddrInfo(out List<ScreenSenderAddrInfo> screenSenderAddrInfos);

                    // 检查发送卡地址信息是否为空或计数为0
                    if (screenSenderAddrInfos == null || screenSenderAddrInfos.Count == 0)
                    {
                        continue; // 跳过当前值
                    }

                    // 检查发送卡地址信息字典是否已经包含当前键
                    if (AllScreenSenderAddrDic.ContainsKey(key))
                    {
                        // 将发送卡地址信息添加到已存在的键值对应的值列表中
                        AllScreenSenderAddrDic[key].AddRange(screenSenderAddrInfos);
                    }
                    else
                    {
                        // 将当前键和发送卡地址信息添加到字典中
                        AllScreenSenderAddrDic.Add(key, screenSenderAddrInfos);
                    }
                }
            }
            return AllScreenSenderAddrDic;
        }

        /// <summary>
        /// Compares every set with every other set, so the cost grows with the square of the
        /// display count. A key is kept only if its set shares no sender with any other key's set.
        /// A lone entry is always kept, because it is only ever compared with itself.
        /// </summary>
        private List<int> GetDisjointKeys(Dictionary<int, List<byte>> dictionary)
        {
            List<int> disjointKeys = new List<int>();

            // 遍历字典中的所有键值对
            foreach (KeyValuePair<int, List<byte>> pair1 in dictionary)
            {
                // Set when an overlap is found; the key is kept only when it stays false.
                bool overlaps = false;

                // 遍历字典中的所有键值对
                foreach (KeyValuePair<int, List<byte>> pair2 in dictionary)
                {
                    // 如果两个键不相同
                    if (pair1.Key != pair2.Key)
                    {
                        // 检查两个列表是否有交集
                        if (pair1.Value.Intersect(pair2.Value).Any())
                        {
                            // One shared sender is enough to drop the key, so the inner loop stops
                            // at the first overlap.
                            overlaps = true;
                            break;
                        }
                    }
                }
                if(!overlaps)
                {
                    disjointKeys.Add(pair1.Key);
                }              
            }
            return disjointKeys;
        }
    }
}

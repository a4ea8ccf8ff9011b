/*
 * Both methods prune a ChipSource list in place, so the caller's list itself shrinks.
 * RemoveChipWithoutDll takes the chip types from ChipDataMaker's info-base list and drops one-byte
 * chips that have no entry there. ChangeChipListWithConfig drops each entry whose type is not a
 * key in the chip configuration. The two methods share no state, and neither depends on the other
 * having run.
 */
using System;
using System.Collections.Generic;
using Nova.LCT.GigabitSystem;
using Nova.LCT.GigabitSystem.Common.Chip;
using Nova.LCT.GigabitSystem.ChipMaker;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipCommonData;

namespace MultiProgramUpdating.BLL
{
    public class IcSelect
    {
        /// <summary>
        /// 根据有无驱动删除列表里无驱动的事件。1字节Ic一般无驱动文件，所以BLL层中已全部去除
        /// </summary>
        /// <param name="chipList"></param>
        public void RemoveChipWithoutDll(List<ChipSource> chipList)
        {
            List<ChipType> chipSourceType = new List<ChipType>();
            List<ChipType> allChipInfoBase = new List<ChipType>();
            foreach (ChipSource chipTemp in chipList)
            {
                chipSourceType.Add(chipTemp.ChipType);
            }
            // Only info-base entries whose type sorts below ChipType.Unknown count as having a
            // driver.
            foreach (ChipInfoBase chipBaseTemp in ChipDataMaker.GetChipInfoBaseList())
            {
                if (chipBaseTemp.ChipType < ChipType.Unknown)
                {
                    allChipInfoBase.Add(chipBaseTemp.ChipType);
                }
            }
            List<ChipType> oneByteChip = ChipDataMaker.GetOneByteChips();
            List<ChipType> diffType = new List<ChipType>();
            // A one-byte chip is marked for removal only if no such info-base entry has its type,
            // so one-byte chips that do have one stay in the list.
            foreach (ChipType item in oneByteChip)
            {
                if (!allChipInfoBase.Contains(item))
                {
                    diffType.Add(item);
                }
            }
            foreach (ChipType item in diffType)
            {
                // Each pass removes only the first list entry of that type, so a second entry of
                // the same type stays.
                chipList.Remove(chipList.Find(a => a.ChipType == item));
            }
        }

        /// <summary>
        /// 根据配置文件，来改变扫描板页面的Ic列表
        /// 没有配置和与配置不允许选择的Ic都不显示
        /// </summary>
        /// <param name="list"></param>
        public void ChangeChipListWithConfig(List<ChipSource> list)
        {
            // 配置文件中有的才可以选择
            Dictionary<int, string> chipAllowed = ChipConfigHelper.GetChipsUsed(false);
            List<ChipType> chipSourceType = new List<ChipType>();
            foreach(ChipSource chipTemp in list)
            {
                chipSourceType.Add(chipTemp.ChipType);
            }
            // A null or empty configuration leaves the list unchanged, so every chip stays
            // selectable.
            if (chipAllowed != null && chipAllowed.Count > 0)
            {
                List<ChipType> diffType = new List<ChipType>();
                foreach (ChipType item in chipSourceType)
                {
                    // Keys are compared with the enum's integer value, so the configuration must
                    // be keyed by those numbers.
                    if (!chipAllowed.ContainsKey((int)item))
                    {
                        diffType.Add(item);
                    }
                }
                // diffType holds a type per disallowed entry, so every such entry is removed.
                diffType.ForEach(a => list.Remove(list.Find(b => b.ChipType == a)));
            }
        }
    }
}

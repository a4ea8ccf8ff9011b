/*
 * Extends UpdateProgramArgs with a flag telling whether the update succeeded.
 */
using System;
using Nova.LCT.GigabitSystem.Common;

namespace LCT.DataManager.UpdateFramwareAssist
{
    /// <summary>
    /// 发送发送卡程序成功
    /// </summary>
    public class UpdateProgramNewEventArgs : UpdateProgramArgs
    {
        public bool IsSuccess { get; set; }
    }
}

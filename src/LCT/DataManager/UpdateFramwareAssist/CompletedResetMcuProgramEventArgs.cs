using System;

namespace LCT.DataManager.UpdateFramwareAssist
{
    /// <summary>
    /// 恢复mcu程序成功（屏体配置文件保存成功，同时会返回500000008000）
    /// </summary>
    public class CompletedResetMcuProgramEventArgs : EventArgs
    {

    }
}

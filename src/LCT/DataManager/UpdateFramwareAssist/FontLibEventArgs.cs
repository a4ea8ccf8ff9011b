/*
 * Event data carrying a font library result type and the CompletedLoadProgramResult of the current
 * package.
 */
using System;

namespace LCT.DataManager.UpdateFramwareAssist
{
    public class FontLibEventArgs:EventArgs
    {
        public FontLibResultType ResultType { get; set; }


        /// <summary>
        /// 当前包的信息
        /// </summary>
        public CompletedLoadProgramResult Result { get; set; }
    }
}

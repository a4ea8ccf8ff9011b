namespace MultiProgramUpdating.Model
{
    /// <summary>
    /// ListView里的Item数据，同时被多个控件绑定
    /// </summary>
    public class ProgramInfo
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ProgramInfo()
        {
            // 每次创建新对象时手动调用更新方法
            GetUIInfo();
        }

        /// <summary>
        /// 程序名称（中文），包含变量，后续变更
        /// </summary>
        private string _programName;
        /// <summary>
        /// 程序名称（中文），包含变量，后续变更
        /// </summary>
        public string ProgramName
        {
            // ProgramNameString is only refreshed through this setter and the constructor, so the
            // two always hold the same value.
            get { return _programName; }
            set
            {
                _programName = value;
                // Refresh after storing so UI bindings read the new name rather than the previous
                // one.
                GetUIInfo(); // 程序名称修改后，运行UI数据更新方法
            }
        }

        /// <summary>
        /// uka程序存放路径（优先用云端）
        /// </summary>
        public string ProgramPath { get; set; }

        /// <summary>
        /// 用于UI显示的程序名称（中文)
        /// </summary>
        public string ProgramNameString { get; private set; }

        /// <summary>
        /// 构造函数里获取UI数据
        /// </summary>
        private void GetUIInfo()
        {
            // A new object therefore shows null until ProgramName is set.
            ProgramNameString = _programName;
        }
    }
}

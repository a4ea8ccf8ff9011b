namespace QuateRel
{
    /// <summary>
    /// 选中的扫描板位置信息（控制器索引，端口索引，扫描板顺序）
    /// </summary>
    class ScanBoardPosition
    {
        // 控制器索引
        public int SenderIndex { set; get; }

        // 端口索引
        public int PortIndex { set; get; }

        // 扫描板顺序
        public int ScanBdIndex { set; get; }
    } 
}

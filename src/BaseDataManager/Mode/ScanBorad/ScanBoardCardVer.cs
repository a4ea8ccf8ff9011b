/*
 * Holds one scan board's ID, name, program version and remark, with ReadResultInfo telling whether
 * the last read succeeded.
 */
namespace BaseDataManager.Mode.ScanBorad
{
    public class ScanBoardCardVer
    {
        public int ScanBoardID { set; get; }
        public string ScanBoardName { set; get; }
        public string ProgramVersion { set; get; }
        public string ProgramRemark { set; get; }
        public bool ReadResultInfo { set; get; } = false;
    }
}

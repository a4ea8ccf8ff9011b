// Stand-in for Nova.LCT.GigabitSystem.LCTWebService.ReplyPackageResult of the absent rest of the program.
namespace Nova.LCT.GigabitSystem.LCTWebService
{
    /// <summary>应答结果：Succeed 为 0，其它为失败</summary>
    public enum ReplyPackageResult
    {
        Succeed = 0,
        Fail
    }
}

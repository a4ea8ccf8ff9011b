/*
 * Outcome codes of package matching; MatchProgram returns each of them except ReadIdFail.
 */
namespace MultiProgramUpdating.Model
{
    public enum AutoMatchResult
    {
        //匹配到文件
        MatchSuccess = 0,
        //没有扫描板文件
        MatchFail = 1,
        //回读扫描板Id失败
        ReadIdFail = 2,
        //没有匹配到Id
        ModelIdFail = 3,
        //没有版本或内部IC信息
        NoMatch = 4
    }
}

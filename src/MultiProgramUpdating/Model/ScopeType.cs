/*
 * Region scope of a package, domestic or foreign, numbered from 1.
 */
namespace MultiProgramUpdating.Model
{
    public enum ScopeType
    {
        //国内
        China = 1,
        //国外
        Foreign = 2
    }
}

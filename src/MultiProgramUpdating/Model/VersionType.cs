/*
 * Kind of package version, mainline or custom, numbered from 1.
 */
namespace MultiProgramUpdating.Model
{
    public enum VersionType
    {
        //主线版本
        Mainline = 1,
        //自定义版本
        Custom = 2
    }
}

namespace SelveTra.Other
{
    /// <summary>
    /// 可排队执行的命令
    /// </summary>
    public interface ICmd
    {
        void Execute();
    }
}

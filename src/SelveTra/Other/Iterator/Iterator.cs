namespace SelveTra.Other.Iterator
{
    /// <summary>
    /// 迭代器：First 复位，Next 前进，IsDone 是否结束，CurrentItem 当前项
    /// </summary>
    public interface Iterator<T> where T : class
    {
        void First();
        void Next();
        bool IsDone();
        T CurrentItem();
    }
}

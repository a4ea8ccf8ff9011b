namespace SelveTra
{
    /// <summary>
    /// 系统类型。同一种系统在各处有不同的名字：
    /// 千兆同步系统 = GigabitLCT = Gigabit = RectifierCard = Serial = None = Synchronous，
    /// 演示系统 = CICSoftware = DisplayDemo = Demo，异步（网卡）系统 = NetcardGigabit = Asynchronouss。
    /// </summary>
    public enum SystemType
    {
        MERCURY = 0,
        Synchronous = 1,
        GigabitLCT = Synchronous,
        Gigabit = Synchronous,
        RectifierCard = Synchronous,
        Demo = 2,
        CICSoftware = Demo,
        DisplayDemo = Demo,
        Asynchronouss = 3,
        NetcardGigabit = Asynchronouss,
        Movies = 4,
        Virtual = 5,
        Nova = 6,
        Nova_4K_Nova_Dirive = 7,
        Serial = Synchronous,
        None = Synchronous
    }

    /// <summary>软件系统类型（消息适配器按它区分代理）</summary>
    public enum SoftwareSystemType
    {
        LCT,
        Monitoring,
        Server
    }
}

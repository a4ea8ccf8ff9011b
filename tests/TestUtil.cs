/*
 * Provides shared helpers for the tests: running code on an STA thread, making fresh temporary
 * folders, loading a temporary card-model table and polling until a condition holds. Each
 * temporary folder gets a unique name and none of them is deleted afterwards.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

/// <summary>测试辅助：STA 线程、临时目录</summary>
static class TestUtil
{
    public static void RunSta(Action action)
    {
        Exception error = null;
        var thread = new Thread(() =>
        {
            try { action(); }
            catch (Exception ex) { error = ex; }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        // Waits at most 60 seconds. On a timeout the thread keeps running and only the caller gets
        // the TimeoutException.
        if (!thread.Join(TimeSpan.FromSeconds(60))) throw new TimeoutException("STA test did not finish");
        // The exception caught on the STA thread becomes the inner exception, so its original type
        // and stack stay visible.
        if (error != null) throw new Exception("STA test failed", error);
    }

    public static string NewDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "gc_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>以给定的卡型表（&lt;Card …/&gt; 行）运行 body，之后重读程序自带的 config\HardwareInfo.xml</summary>
    public static void WithCardModels(string cards, Action body)
    {
        string file = Path.Combine(NewDir(), "HardwareInfo.xml");
        File.WriteAllText(file, "<HardwareInfoList>" + cards + "</HardwareInfoList>");
        // If the table cannot be read, this throws before the try block, so the program's own file
        // is not read back.
        if (!Nova.LCT.GigabitSystem.Common.HardwareInfo.HardwareInfoList.ReadFromFile(file)) throw new InvalidOperationException("card models not read");
        try { body(); }
        finally { Nova.LCT.GigabitSystem.Common.HardwareInfo.HardwareInfoList.ReadFromFile(AppDomain.CurrentDomain.BaseDirectory + @"config\HardwareInfo.xml"); }
    }

    /// <summary>日志目录：在 Linux 上路径中的反斜杠经 MONO_IOMAP 映射</summary>
    public static string Under(string root, string rel) => Path.Combine(root, rel.Replace('\\', Path.DirectorySeparatorChar));

    public static bool WaitFor(Func<bool> condition, int ms = 5000)
    {
        var end = DateTime.Now.AddMilliseconds(ms);
        while (DateTime.Now < end)
        {
            // Polls every 20 ms. With the default 5000 ms, that is about 250 checks.
            if (condition()) return true;
            Thread.Sleep(20);
        }
        // One last check after the deadline, so a condition that turns true during the final sleep
        // still counts.
        return condition();
    }
}

/*
 * Exercises the SelveTra support code. It covers topic logs that write dated files under the
 * startup folder and prune old ones, and LogHelpers' error, text and free-form logs. It also
 * covers the BaseCmdHandler command queue, BaseWorkThreadProcessor workers, chained async
 * commands, BaseTimer, list traversal and child-control layout. The tests read real files under
 * Application.StartupPath and the current directory. Cmd.Done is one static list shared by the
 * command-handler tests; each clears it first, and it is locked because commands run on the
 * handler's worker thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Nova.LCT.GigabitSystem.LCTWebService;
using SelveTra;
using SelveTra.Config;
using SelveTra.Helper;
using SelveTra.Log;
using SelveTra.Other;
using SelveTra.Other.AsyncCommand;
using SelveTra.Other.Iterator;
using Xunit;

// 016
public class SelveTraTests
{
    /// <summary>
    /// Today's log for a topic sits under LctLog, then the topic folder twice, then the date as
    /// yyyyMMdd with a .log extension.
    /// </summary>
    static string Today(string folder) => TestUtil.Under(Application.StartupPath, "LctLog\\" + folder + "\\" + folder + "\\" + DateTime.Now.ToString("yyyyMMdd") + ".log");

    [Fact]
    public void TopicLogs_WriteDailyFiles_SettingZeroSilencesDebug()
    {
        ChipLog.LogInfo("chip-info-1");
        // Entries carry an [Info ] level tag before the message.
        Assert.Contains("[Info ] chip-info-1", File.ReadAllText(Today("ChipLog")));

        // The setting is saved here and restored in finally so the change does not leak into later
        // runs.
        string saved = Config.GetSetting("IsShowSmartBrightLog");
        try
        {
            Config.SetSetting("IsShowSmartBrightLog", "0");
            // A value of 0 suppresses SmartBrightLog output.
            SmartBrightLog.LogInfo("sb-off");
            Config.SetSetting("IsShowSmartBrightLog", "");   // 空设置照常写
            SmartBrightLog.LogInfo("sb-empty");
        }
        finally { Config.SetSetting("IsShowSmartBrightLog", saved); }
        string text = File.ReadAllText(Today("SmartBrightLog"));
        Assert.DoesNotContain("sb-off", text);
        Assert.Contains("sb-empty", text);
    }

    [Fact]
    public void OldLogFiles_AreDeletedWhenANewDayStarts()
    {
        // The first LogInfo makes sure the folder exists before the fake old files are placed in
        // it.
        string dir = Path.GetDirectoryName(Today("TestLog"));
        TestLog.LogInfo("make dir");
        string old = Path.Combine(dir, DateTime.Now.AddDays(-31).ToString("yyyyMMdd") + ".log");
        string recent = Path.Combine(dir, DateTime.Now.AddDays(-2).ToString("yyyyMMdd") + ".log");
        File.WriteAllText(old, "x");
        File.WriteAllText(recent, "x");
        // Deleting today's file makes the next write look like the first of a new day, which
        // triggers pruning: the 31-day-old file goes and the 2-day-old one stays.
        File.Delete(Today("TestLog"));
        TestLog.LogInfo("new day");
        Assert.False(File.Exists(old));
        Assert.True(File.Exists(recent));
    }

    [Fact]
    public void LogHelpers_ErrorLog_TextFiles_FreeLog()
    {
        LogHelpers.RecordErrorInfo("boom-1");
        LogHelpers.RecordErrorInfo(new InvalidOperationException("boom-2"));
        // Error entries for both string messages and exceptions go to Log\ErrLog.txt under the
        // current directory.
        string err = File.ReadAllText(TestUtil.Under(Environment.CurrentDirectory, "Log\\ErrLog.txt"));
        Assert.Contains("错误信息:boom-1", err);
        Assert.Contains("boom-2", err);

        // By default RecordInfo_JSON replaces the file, so V2 overwrites V1; passing false appends
        // V3 on a new line instead.
        LogHelpers.RecordInfo_JSON("V1", "ver.txt", "lctver");
        LogHelpers.RecordInfo_JSON("V2", "ver.txt", "lctver");
        Assert.Equal("V2", LogHelpers.ReadFileContext("ver.txt", "lctver").Trim());
        LogHelpers.RecordInfo_JSON("V3", "ver.txt", "lctver", false);
        Assert.Equal("V2\nV3", LogHelpers.ReadFileContext("ver.txt", "lctver").Trim().Replace("\r", ""));
        // Reading from a folder that does not exist returns an empty string rather than throwing.
        Assert.Equal("", LogHelpers.ReadFileContext("ver.txt", "no-such-folder"));

        // Free logs are grouped in one log folder per day, named yyyy-MM-dd.
        string day = TestUtil.Under(Environment.CurrentDirectory, "log\\" + DateTime.Now.ToString("yyyy-MM-dd") + "\\free.log");
        LogHelpers.WriteLog("line-a", "free");
        LogHelpers.WriteLog("line-b", "free");
        Assert.Contains("@line-a", File.ReadAllText(day));
        // WriteLog appends lines marked with @, while WriteLogNew starts the file over, so line-a
        // is gone afterwards.
        LogHelpers.WriteLogNew("line-c", "free");
        Assert.DoesNotContain("line-a", File.ReadAllText(day));
        Assert.Contains("@line-c", File.ReadAllText(day));
    }

    [Fact]
    public void ClearHistoryLog_DeletesOldDayFolders()
    {
        string old = Path.Combine(Environment.CurrentDirectory, "log", DateTime.Now.AddDays(-9).ToString("yyyy-MM-dd"));
        string keep = Path.Combine(Environment.CurrentDirectory, "log", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
        Directory.CreateDirectory(old);
        Directory.CreateDirectory(keep);
        // With a limit of 5 days, the 9-day-old folder is deleted and yesterday's is kept.
        LogHelpers.ClearHistoryLog(5);
        Assert.False(Directory.Exists(old));
        Assert.True(Directory.Exists(keep));
    }

    /// <summary>
    /// Records its number when run, so the tests can check which commands ran and in what order.
    /// </summary>
    class Cmd : ICmd
    {
        public static List<int> Done = new List<int>();
        public int N;
        public void Execute() { lock (Done) Done.Add(N); }
    }

    [Fact]
    public void CmdHandler_RunsQueuedCommandsInOrder()
    {
        Cmd.Done.Clear();
        var handler = new BaseCmdHandler();
        handler.Start();
        // Five commands queued back to back must run one at a time in queue order.
        for (int i = 1; i <= 5; i++) handler.OnCmd(new Cmd { N = i });
        Assert.True(TestUtil.WaitFor(() => { lock (Cmd.Done) return Cmd.Done.Count == 5; }));
        handler.Stop();
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Cmd.Done);
    }

    /// <summary>
    /// Subclasses only to expose the protected worker thread for the state check.
    /// </summary>
    class Handler : BaseCmdHandler { public Thread Worker => _workThread; }

    [Fact]
    public void CmdHandler_StartedAgainAfterStop_WaitsForCommands()
    {
        Cmd.Done.Clear();
        var handler = new Handler();
        handler.Start();
        handler.Stop();
        handler.Start();
        // Background plus WaitSleepJoin means the restarted worker is alive and blocked waiting
        // for work rather than ended.
        Assert.True(TestUtil.WaitFor(() => handler.Worker.ThreadState == (ThreadState.Background | ThreadState.WaitSleepJoin)));
        handler.OnCmd(new Cmd { N = 8 });
        Assert.True(TestUtil.WaitFor(() => { lock (Cmd.Done) return Cmd.Done.Contains(8); }));
        handler.Stop();
    }

    [Fact]
    public void CmdHandler_StopBeforeStart_LaterStartStillRunsCommands()
    {
        Cmd.Done.Clear();
        var handler = new BaseCmdHandler();
        // Calling Stop before any Start must not keep a later Start from processing commands.
        handler.Stop();
        handler.Start();
        handler.OnCmd(new Cmd { N = 9 });
        Assert.True(TestUtil.WaitFor(() => { lock (Cmd.Done) return Cmd.Done.Contains(9); }));
        handler.Stop();
    }

    /// <summary>
    /// Reports one progress message, then delivers a successful result through the callback that
    /// the test sets via ResultFunc.
    /// </summary>
    class Job : BaseWorkThreadProcessor
    {
        protected override void Run()
        {
            OnProcessingInfo(this, new ProcessingInfoEventArgs("half"));
            _resultFunc(this, new ResultData { ReplyPackageResult = ReplyPackageResult.Succeed, ResultMsg = "done" });
        }
    }

    [Fact]
    public void WorkThreadProcessor_ReportsProgressAndResult()
    {
        var job = new Job();
        string info = null;
        ResultData result = null;
        job.ProcessingInfo += (s, e) => info = e.InfoMsg;
        job.ResultFunc = (s, r) => result = r;
        job.Start();
        Assert.True(TestUtil.WaitFor(() => result != null));
        Assert.Equal("half", info);
        Assert.Equal("done", result.ResultMsg);
        job.Stop();
    }

    class Loop : BaseWorkThreadProcessor
    {
        public ManualResetEvent Began = new ManualResetEvent(false), Ended = new ManualResetEvent(false);
        /// <summary>
        /// The loop cannot end by itself, so Ended is only set when Run is left by an exception.
        /// Began lets the test call Stop only once Run is inside the loop.
        /// </summary>
        protected override void Run()
        {
            try { Began.Set(); while (true) Thread.Sleep(10); }
            finally { Ended.Set(); }
        }
    }

    [Fact]
    public void WorkThreadProcessor_StopEndsARunningWorker()
    {
        var job = new Loop();
        job.Start();
        Assert.True(job.Began.WaitOne(5000));
        job.Stop();
        Assert.True(job.Ended.WaitOne(5000));
    }

    /// <summary>
    /// Builds a step that logs its name joined with the first argument and returns a result of the
    /// given kind whose message is the name.
    /// </summary>
    static Func<object[], ResultData> Step(List<string> log, string name, ReplyPackageResult r) =>
        args => { lock (log) log.Add(name + args[0]); return new ResultData { ReplyPackageResult = r, ResultMsg = name }; };

    [Fact]
    public void AsyncCommands_StopAtFirstFailure_ThenCallBack()
    {
        var log = new List<string>();
        ResultData result = null;
        var done = new ManualResetEvent(false);
        // Steps run in order with the same arguments; b fails, so c never runs and the callback
        // receives b's result.
        new CommonAsyncCommand(new List<Func<object[], ResultData>>
        {
            Step(log, "a", ReplyPackageResult.Succeed), Step(log, "b", ReplyPackageResult.Fail), Step(log, "c", ReplyPackageResult.Succeed)
        }, r => { result = r; done.Set(); }, new object[] { 1 }).Execute();
        Assert.True(done.WaitOne(5000));
        Assert.Equal(new[] { "a1", "b1" }, log);
        Assert.Equal("b", result.ResultMsg);

        log.Clear();
        done.Reset();
        var texts = new List<string>();
        // UIAsyncCommand also passes each step's tip text to the last delegate, one tip per step,
        // in order.
        new UIAsyncCommand(new List<Func<object[], ResultData>> { Step(log, "x", ReplyPackageResult.Succeed), Step(log, "y", ReplyPackageResult.Succeed) },
            new List<string> { "tip-x", "tip-y" }, r => { result = r; done.Set(); }, null, null, new object[] { 2 }, t => texts.Add(t)).Execute();
        Assert.True(done.WaitOne(5000));
        Assert.Equal(new[] { "x2", "y2" }, log);
        Assert.Equal(new[] { "tip-x", "tip-y" }, texts);
        Assert.Equal("y", result.ResultMsg);
    }

    [Fact]
    public void AsyncCommands_ActionThrows_CallBackWithFailure()
    {
        var log = new List<string>();
        ResultData result = null;
        var done = new ManualResetEvent(false);
        Func<object[], ResultData> boom = args => throw new InvalidOperationException("boom");
        // A throwing step ends the chain with a Fail result carrying the exception's message, for
        // both command kinds.
        new CommonAsyncCommand(new List<Func<object[], ResultData>> { Step(log, "a", ReplyPackageResult.Succeed), boom },
            r => { result = r; done.Set(); }, new object[] { 1 }).Execute();
        Assert.True(done.WaitOne(5000));
        Assert.Equal((ReplyPackageResult.Fail, "boom"), (result.ReplyPackageResult, result.ResultMsg));

        done.Reset();
        new UIAsyncCommand(new List<Func<object[], ResultData>> { Step(log, "x", ReplyPackageResult.Succeed), boom },
            new List<string> { "tip" }, r => { result = r; done.Set(); }, null, null, new object[] { 2 }).Execute();
        Assert.True(done.WaitOne(5000));
        Assert.Equal((ReplyPackageResult.Fail, "boom"), (result.ReplyPackageResult, result.ResultMsg));
    }

    class Ticker : BaseTimer
    {
        public int Count;
        /// <summary>
        /// Run is invoked off the test thread, hence the interlocked increment.
        /// </summary>
        protected override void Run(object o) => Interlocked.Increment(ref Count);
    }

    [Fact]
    public void Timer_TicksUntilStopped()
    {
        var t = new Ticker();
        Assert.True(t.IsStopped());
        t.Start(1);
        Assert.False(t.IsStopped());
        Assert.True(TestUtil.WaitFor(() => t.Count >= 1, 3000));
        t.Stop();
        Assert.True(t.IsStopped());
    }

    class Upto : ListTraverser<string>
    {
        public List<string> Seen = new List<string>();
        public Upto(List<string> l) : base(l) { }
        protected override bool ProcessItem(string item) { Seen.Add(item); return item != "stop"; }
    }

    [Fact]
    public void Traverser_StopsAtRefusal()
    {
        var t = new Upto(new List<string> { "a", "stop", "b" });
        // The refusing item is still processed, the items after it are not, and Traverse returns
        // false; a list with no refusal returns true.
        Assert.False(t.Traverse());
        Assert.Equal(new[] { "a", "stop" }, t.Seen);
        Assert.True(new Upto(new List<string> { "a", "b" }).Traverse());
        // NullIterator starts out done and has no current item.
        var none = new NullIterator<string>();
        Assert.True(none.IsDone());
        Assert.Null(none.CurrentItem());
    }

    [Fact]
    public void ChildForms_TiledUpToSix_CascadedAbove()
    {
        TestUtil.RunSta(() =>
        {
            var panel = new Panel { Width = 800, Height = 600 };
            Control Child() { var c = new Panel(); panel.Controls.Add(c); return c; }
            var a = Child(); var b = Child();
            // Two children are stacked vertically, each full width and half of the 600 px height.
            panel.PlacedtheForms();
            Assert.Equal((0, 0, 800, 300), (a.Left, a.Top, a.Width, a.Height));
            Assert.Equal((0, 300, 800, 300), (b.Left, b.Top, b.Width, b.Height));
            for (int i = 0; i < 5; i++) Child();
            // With seven children the layout switches to cascading: the second child is offset 30
            // px right and down and sized 800 by 450.
            panel.PlacedtheForms();
            Assert.Equal((30, 30, 800, 450), (b.Left, b.Top, b.Width, b.Height));
        });
    }
}

/*
 * Runs queued commands one at a time on a single background thread. OnCmd enqueues under a lock
 * and signals an auto-reset event. Run dequeues and executes commands in order, waiting on the
 * event whenever the queue is empty. A null entry is the stop marker: Stop enqueues it, then joins
 * the thread, which returns when it reaches the marker, and then replaces the event so a later
 * Start waits for fresh signals. An exception from a command is logged, and the loop carries on.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Nova.LCT.GigabitSystem.Log;

namespace SelveTra.Other
{
    /// <summary>
    /// 命令处理
    /// </summary>
    public class BaseCmdHandler : BaseWorkThreadProcessor
    {
        #region Fields (3) 

        /// <summary>
        /// Commands are executed in enqueue order, and the queue itself is touched only while
        /// _locker is held.
        /// </summary>
        private Queue<ICmd> _baseCmds = new Queue<ICmd>();
        private readonly object _locker = new object();
        private EventWaitHandle _eventWait = new AutoResetEvent(false);

        #endregion Fields 

        #region Methods (5)

        public override void Start()
        {
            // The thread object is reused across Start calls until Stop sets it back to null.
            if (_workThread == null)
            {
                _workThread = new Thread(Run) { IsBackground = true };
            }
            // A worker that is running in the background is left alone, and one blocked in a wait
            // is interrupted, which makes WaitOne throw; Run catches and logs that and loops to
            // recheck the queue.
            if (_workThread.ThreadState == ThreadState.Background)
            {
            }
            else if (_workThread.ThreadState == (ThreadState.Background | ThreadState.WaitSleepJoin))
                _workThread.Interrupt();
            else
                _workThread.Start();
        }

        #region BaseWorkThreadProcessor 成员
        public override void Stop()
        {
            if (_workThread == null)//未启动，不留停止标记
                return;
            // The null marker goes behind any pending commands, so those still run before the
            // thread exits.
            OnCmd(null);
            // Blocks the caller until the worker reaches the marker; calling Stop from the worker
            // thread itself would therefore wait on itself forever.
            _workThread.Join();
            _eventWait.Close();
            _eventWait = new AutoResetEvent(false);//再次Start时工作线程要等待新的信号
            if (_workThread?.ThreadState == (ThreadState.Background | ThreadState.WaitSleepJoin))
            {
                _workThread?.Interrupt();
                _workThread?.Abort();
            }
            if (_workThread?.ThreadState == ThreadState.Background)
            {
                _workThread?.Abort();
            }
            _workThread = null;
        }
        #endregion

        public void OnCmd(ICmd cmd)
        {
            try
            {
                lock (_locker)
                {
                    _baseCmds.Enqueue(cmd);
                }
                // The auto-reset event holds only one pending signal, but Run re-checks the queue
                // before every wait, so commands enqueued in quick succession are all executed.
                _eventWait.Set();
            }
            catch (Exception e)
            {
                SystemLogCtrl.Error(e.ToString());
            }
        }

        protected override void Run()
        {
            while (true)
            {
                try
                {
                    ICmd cmd = null;
                    lock (_locker)
                    {
                        if (_baseCmds.Count > 0)
                        {
                            cmd = _baseCmds.Dequeue();
                            // Reaching the marker ends Run without executing anything, which lets
                            // Stop's Join return.
                            if (cmd == null)
                            {
                                return;
                            }
                        }
                    }
                    if (cmd != null)
                    {
                        cmd?.Execute();
                    }
                    else
                    {
                        // Waits only when the queue was empty at the moment it was checked; an
                        // OnCmd call after that check has already set the event, so the wait
                        // returns at once.
                        _eventWait.WaitOne();
                    }
                }
                catch (Exception e)
                {
                    SystemLogCtrl.Error(e.ToString());
                }
            }
        }

        #endregion Methods 
    }
}

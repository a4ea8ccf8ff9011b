/*
 * Runs the start and stop batch scripts under the application folder as hidden child processes,
 * passing this program's process ID as their only argument. A start call keeps the launched
 * process in a static field. Any other path takes the stop branch: it waits for that script to
 * finish, then kills the stored start process and the stop process, each with every descendant
 * found by a WMI parent-ID query. A start must come before the stop for the start tree to be
 * killed.
 */
using Nova.LCT.GigabitSystem.Log;
using System;
using System.Diagnostics;
using System.Management;
using System.Windows.Forms;

namespace LCT.Utils.Helpers
{
    /// <summary>
    /// 调用bat相关类
    /// </summary>
    public static class BatHelper
    {
        public static readonly string XcenterBATStart_Path = Application.StartupPath + @"\Xcenter\scripts\start_xcenter.bat";
        public static readonly string XcenterBATStop_Path = Application.StartupPath + @"\Xcenter\scripts\stop_xcenter.bat";
        /// <summary>
        /// Set only by a start call and cleared after a stop kills it. A second start overwrites
        /// it, so only the latest start process is killed.
        /// </summary>
        private static Process _startProcess;
        private static Process _endProcess;

        /// <summary>
        /// 执行bat文件
        /// </summary>
        /// <param name="batFilePath"></param>
        public static void DoBat(string batFilePath)
        {
            try
            {
                int currentID = Process.GetCurrentProcess().Id;
                //创建一个进程启动信息类对象
                ProcessStartInfo processStartInfo = new ProcessStartInfo
                {
                    FileName = batFilePath,
                    Arguments = currentID.ToString(),// 将当前程序ID作为参数传递
                    WindowStyle = ProcessWindowStyle.Hidden,//隐藏控制窗口，不可操控
                    CreateNoWindow = true,//不创建窗口
                    UseShellExecute = false,//设置为false可以直接启动进程不需要单独的shell进程。一般情况下使用false
                };
                // This is an exact ordinal string match, so a start path written with other case
                // or separators runs through the stop branch.
                if (batFilePath == XcenterBATStart_Path)
                {
                    _startProcess = Process.Start(processStartInfo);
                }
                else
                {
                    // The stop script is launched and runs to its end first; then the start script's
                    // process tree and the stop script's own tree are killed.
                    _endProcess = Process.Start(processStartInfo);
                    // Blocks the calling thread, with no timeout, until the stop script exits.
                    _endProcess?.WaitForExit();
                    if (_startProcess != null)
                    {
                        KillProcess(_startProcess);
                        _startProcess = null;
                    }
                    if (_endProcess != null)
                    {
                        // The stop process has exited by now, so this mainly reaches children it
                        // left behind. Looking up its own exited ID normally fails, and that
                        // failure is logged.
                        KillProcess(_endProcess);
                    }
                }
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 结束进程
        /// </summary>
        /// <param name="process"></param>
        private static void KillProcess(Process process)
        {
            KillProcessAndChildren(process.Id);
            process.Dispose();
        }

        /// <summary>
        /// 根据进程ID递归终结进程及其子进程
        /// </summary>
        /// <param name="pid"></param>
        private static void KillProcessAndChildren(int pid)
        {
            // Works depth-first: each child's subtree is killed before the process itself. Errors
            // from the WMI query are not caught here and reach DoBat's handler.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * From Win32_Process Where ParentProcessID=" + pid))
            {
                using (ManagementObjectCollection moc = searcher.Get())
                {
                    foreach (ManagementObject mo in moc)
                    {
                        int childProcessId = Convert.ToInt32(mo["ProcessID"]);
                        KillProcessAndChildren(childProcessId);
                    }
                }
            }

            // A failure to find or kill one process is logged, and its siblings are still handled.
            try
            {
                using (Process process = Process.GetProcessById(pid))
                {
                    process?.Kill();
                }
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error(ex.ToString());
            }
        }
    }
}

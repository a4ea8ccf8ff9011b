/*
 * Starts the program so that only one copy runs from each executable file, and runs that copy with
 * administrator rights. Main checks whether the user is an administrator, then calls
 * ReadConfigFile to load the config and the language table, then asks RunningInstance for another
 * process started from the same file. If there is none, an elevated process adds its own
 * executable to the firewall's allowed applications and runs FormMain, while an unelevated one
 * starts itself again with elevation and exits. If one is found, both paths show a localized
 * warning and then bring the other process's main window to the front through the Win32 calls
 * declared below. ReadConfigFile must run before the warning, because the warning text comes from
 * the table it fills.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Win32;
using Nova.Resource.Language;
using Nova.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Log;
using System.Reflection;
using System.IO;
using System.Security.Principal;
using NetFwTypeLib;
using System.Drawing;

namespace Nova.GigabitController
{
    /// <summary>
    /// Keeps the loaded config and the language table in static fields that Main and ReadConfigFile
    /// share.
    /// </summary>
    static class Program
    {

        #region Window相关API声明
        /// <summary>
        /// This value is passed to ShowWindowAsync as cmdShow, and it restores a minimized or
        /// hidden window to its normal size and position.
        /// </summary>
        private const int WS_SHOWNORMAL = 1;    //显示状态：正常状态

        /// <summary>  
        /// 设置由不同线程产生的窗口的显示状态  
        /// </summary>  
        /// <param name="hWnd">窗口句柄</param>  
        /// <param name="cmdShow">指定窗口如何显示。查看允许值列表，请查阅ShowWindow函数的说明部分</param>  
        /// <returns>如果函数原来可见，返回值为非零；如果函数原来被隐藏，返回值为零</returns>  
        [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        /// <summary>  
        /// 该函数将创建指定窗口的线程设置到前台，并且激活该窗口。键盘输入转向该窗口，并为用户改各种可视的记号。  
        /// 系统给创建前台窗口的线程分配的权限稍高于其他线程。   
        /// </summary>  
        /// <param name="hWnd">将被激活并被调入前台的窗口句柄</param>  
        /// <returns>如果窗口设入了前台，返回值为非零；如果窗口未被设入前台，返回值为零</returns>  
        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>  
        /// 该函数连接或断开两个窗口间的线程输入机制（详解） 
        /// 共享输入队列的线程还共享键盘状态，这样使得这些线程可以通过SetFocus函数互相设置键盘焦点。
        /// 线程可以使用函数GetFocus来检索键盘焦点窗口的句柄。
        /// </summary>  
        /// <param name="idAttach">线程将联合它的输入机制</param>  
        /// <param name="idAttachTo">线程将与其联合的输入机制。该线程不能为系统线程或与输入队列已经联合的线程。</param>  
        /// <param name="fAttach">选项。TRUE=线程联合它的输入机制；FALSE=线程脱离输入机制并且不共享它</param>  
        /// <returns>如果函数成功，返回值为非零；如果函数失败，返回值为0</returns>  
        [DllImport("User32.dll")]
        private static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);

        /// <summary>  
        /// 该函数返回与指定窗口创建有关的线程和进程的标识  
        /// </summary>  
        /// <param name="hwnd">窗口句柄</param>  
        /// <param name="procID">保存进程的标识</param>  
        /// <returns>返回线程标识。</returns>  
        [DllImport("User32.dll")]
        private static extern uint GetWindowThreadProcessId(int hwnd, ref uint procID);

        /// <summary>  
        /// 该函数返回调用线程的线程标识。
        /// 若线程没有建立消息队列，则函数返回的线程标识无效。
        /// </summary>  
        /// <returns>返回调用线程的线程标识。</returns>  
        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        /// <summary>  
        /// 该函数用于指定窗口标题栏的样式  
        /// </summary>  
        /// <param name="hwnd">窗口句柄或进程线程标识号</param>  
        /// <param name="bInvert">指定窗口标题栏样式 TRUE样式为反传，颜色与当前的标题栏颜色相反，第二次调用后恢复标题栏原颜色。FALSE恢复为原始标题栏颜色。</param>  
        /// <returns>如果函数成功，返回值为非零；如果函数未能成功执行并且不影响标题栏，返回值为空。</returns>  
        [DllImport("User32.dll")]
        private static extern bool FlashWindow(int hwnd, bool bInvert);
        #endregion

        #region 窗口激活函数
        /// <summary>  
        /// 激活显示一个窗口
        /// </summary>  
        /// <param name="instance">要被激活的窗口</param>  
        /// <param name="curThread">当前进程</param>  
        public static void HandleRunningInstance(Process instance, Process curThread)
        {
            SystemLogCtrl.Info("LW---将进行远程操作");

            // This is the thread of the current process that is doing the activation, and it joins
            // its input queue to the other window's thread below.
            uint curThreadId = GetCurrentThreadId();
            SystemLogCtrl.Info("LW---获取当前进程主线程ID" + curThreadId);
            uint procId = 0;
            // The return value is the ID of the thread that owns the other process's main window;
            // the process ID written to procId is not used afterwards.
            uint instanceThreadId = GetWindowThreadProcessId((int)instance.MainWindowHandle, ref procId);
            SystemLogCtrl.Info("LW---获取已经存在进程主线程ID" + instanceThreadId);
            // Attaching the two input queues makes the threads share focus and activation state
            // for the SetForegroundWindow call below; the result is only logged, so the steps
            // after it run even if the attach fails.
            bool result = AttachThreadInput(curThreadId, instanceThreadId, true);
            SystemLogCtrl.Info("LW---连接远程窗口线程输入，窗口Handle:" + instance.MainWindowHandle + ",res:" + result);

            #region 先显示出来，再设置窗口
            // The window is shown before it is brought forward, because setting a minimized window
            // as foreground would leave it minimized.
            ShowWindowAsync(instance.MainWindowHandle, WS_SHOWNORMAL);
            result = SetForegroundWindow(instance.MainWindowHandle);
            #endregion

            SystemLogCtrl.Info("LW---设置远程窗口，窗口Handle:" + instance.MainWindowHandle + ",res:" + result);
            // The input queues are detached once activation is done, so the two threads stop
            // sharing input state when this method returns.
            result = AttachThreadInput(curThreadId, instanceThreadId, false);
            // Inverting the title bar once draws the user's attention even if the system refused
            // to make the window the foreground.
            FlashWindow((int)instance.MainWindowHandle, true);
        }
        #endregion

        #region 获取当前程序线程和进程

        /// <summary>  
        /// 获取正在运行的进程实例  
        /// </summary>  
        /// <returns>进程实例</returns>  
        public static Process RunningInstance(Process current)
        {
            SystemLogCtrl.Info("LW---当前线程ID:" + current.Id);
            // Matching by process name also finds this process itself, which the ID check below
            // skips.
            Process[] processes = Process.GetProcessesByName(current.ProcessName);

            foreach (Process process in processes)
            {
                SystemLogCtrl.Info("LW---找到进程名相同的ID:" + process.Id);
                if (process.Id != current.Id)
                {
                    SystemLogCtrl.Info("LW---找到进程名相同但不是本进程的ID:" + process.Id);

                    // A matching name is not enough: the process counts only if its main module
                    // path equals this assembly's location after forward slashes become
                    // backslashes, and the comparison is an exact, case-sensitive string match.
                    // Example: a copy of the program started from another folder is not a match.
                    if (Assembly.GetExecutingAssembly().Location.Replace("/", "\\") == process.MainModule.FileName)
                    {
                        SystemLogCtrl.Info("LW---找到同一文件启动进程的ID:" + process.Id);
                        // The match is returned without being disposed, because the caller still
                        // reads its main window handle.
                        return process;
                    }

                }
                // 不是已运行的副本，释放其句柄
                process.Dispose();
            }
            SystemLogCtrl.Info("LW---找不到同进程名且同一文件启动的ID");
            // Null means no other process was started from this file, which includes the case
            // where this process is the only one with the name.
            return null;
        }
        #endregion

        /// <summary>
        /// Filled by ReadConfigFile, and null until that method runs.
        /// </summary>
        private static ProgramConfig _programConfig = null;
        readonly static string STR_LANG_ZHCN = "zh-CN";
        /// <summary>
        /// Language resources sit in a Lang folder beside the executable, with one subfolder per
        /// culture name.
        /// </summary>
        static string APPLICATION_LANG_PATH = Application.StartupPath + "\\Lang\\";
        static string STR_FORMMAIN = "FormMain";
        /// <summary>
        /// Main reads this table to get the text of the warning that another copy is running.
        /// </summary>
        static Hashtable _hsLangTable = null;
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // 调用匿名外部进程,则需要管理权限才能顺利调用
            // 检查用户是否为管理员
            WindowsIdentity identity = WindowsIdentity.GetCurrent(); Application.EnableVisualStyles();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
 
            // Both branches load the config and look for a running copy; they differ in what they
            // do when none is found and in the font set on the warning box.
            if (principal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                // 是管理员运行
                CustomMessageBox.IsShowTopMost = true;
                ReadConfigFile();
                #region 防重复启动程序
                // 获取正在执行进程
                Process currentProcess = Process.GetCurrentProcess();
                // 对该进程执行检查操作是否已有该程序拥有wrapper句柄  
                Process instance = RunningInstance(currentProcess);
                // 如果不存在，则调用引导程序
                if (instance == null)
                {

                    #region 防火墙配置
                    // The null-conditional operator gives a null path instead of an exception when
                    // MainModule is null.
                    string filePath = currentProcess.MainModule?.FileName;
                    // The firewall is changed only on the elevated path, because changing firewall
                    // policy needs administrator rights.
                    NetFwAddApps("NovaLCT", filePath);
                    #endregion

                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    // 启动程序
                    Application.Run(new FormMain());
                }
                else
                {
                    string strLangTemp = "";
                    // If the ProgramHasStart key is missing from the table, the built-in Chinese
                    // text is used instead.
                    if (!CustomTransform.GetLanguageString("ProgramHasStart", _hsLangTable, out strLangTemp))
                    {
                        strLangTemp = "程序已经启动！";
                    }
                    using (CustomMessageBox ctrlMsgBox = new CustomMessageBox())
                    {
                        // Only this elevated branch sets an explicit 8.5 point Arial font on the
                        // warning box.
                        ctrlMsgBox.Font = new System.Drawing.Font("Arial", (float)8.5);
                        ctrlMsgBox.Message = strLangTemp;
                        ctrlMsgBox.MessageType = MessageBoxIconType.Warning;
                        ctrlMsgBox.Buttons = MessageBoxButtons.OK;
                        ctrlMsgBox.StartPosition = FormStartPosition.CenterScreen;
                        ctrlMsgBox.ShowDialog();
                    }
                    // The other window is activated only after the user presses OK, because
                    // ShowDialog blocks until the dialog closes.
                    HandleRunningInstance(instance, currentProcess);
                }
                #endregion
            }
            else
            {
                // 不是管理员运行
                CustomMessageBox.IsShowTopMost = true;
                ReadConfigFile();
                #region 防重复启动程序
                Process currentProcess = Process.GetCurrentProcess();
                Process instance = RunningInstance(currentProcess);
                // 不存在运行实例，则以管理员权限重新启动
                if (instance == null)
                {
                    // The "runas" verb asks the shell to start this same executable elevated,
                    // which shows the UAC prompt. This unelevated process opens no window and ends
                    // after the launch, also when the user declines the prompt.
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.FileName = Application.ExecutablePath;
                    startInfo.Verb = "runas";
                    try
                    {
                        Process.Start(startInfo);
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        // 用户拒绝了提升权限的提示，不启动，直接退出
                    }
                    Application.Exit();
                }
                else
                {
                    string strLangTemp = "";
                    if (!CustomTransform.GetLanguageString("ProgramHasStart", _hsLangTable, out strLangTemp))
                    {
                        strLangTemp = "程序已经启动！";
                    }
                    using (CustomMessageBox ctrlMsgBox = new CustomMessageBox())
                    {
                        ctrlMsgBox.Message = strLangTemp;
                        ctrlMsgBox.MessageType = MessageBoxIconType.Warning;
                        ctrlMsgBox.Buttons = MessageBoxButtons.OK;
                        ctrlMsgBox.StartPosition = FormStartPosition.CenterScreen;
                        ctrlMsgBox.ShowDialog();//弹出窗口
                    }
                    HandleRunningInstance(instance, currentProcess);
                }
                #endregion
            }
        }

        #region 读配置文件
        /// <summary>
        /// A new ProgramConfig with the default resolution is used both when the file is absent and
        /// when LoadConfigFile returns false.
        /// </summary>
        public static void ReadConfigFile()
        {
            //if config file is not exits
            if (!System.IO.File.Exists(ConstValue.APPLICATION_CONFIG_FILE))
            {
                _programConfig = new ProgramConfig();
                //set default resolution
                _programConfig.SetDefaultResolution();
            }
            else
            {
                bool result = ProgramConfig.LoadConfigFile(ConstValue.APPLICATION_CONFIG_FILE, out _programConfig);
                //Load Config File Error
                if (!result)
                {
                    _programConfig = new ProgramConfig();
                    //set default resolution
                    _programConfig.SetDefaultResolution();
                }
            }

            //Set Language
            string strLang = STR_LANG_ZHCN;
            // An empty LastLangExtern keeps zh-CN. Example: if en-US is stored, the file read is
            // Lang\en-US\FormMain.en-US.resources under the start-up folder.
            if (_programConfig.LastLangExtern != "")
            {
                strLang = _programConfig.LastLangExtern;
            }
            string strLangPathName = APPLICATION_LANG_PATH + strLang + "\\";//当前语言资源文件夹
            string strLangFileName = strLangPathName + STR_FORMMAIN + "." + strLang + ".resources";//当前语言资源文件

            // The file path and the name FormMain_String go to ReadLanguageResource, and the table
            // it returns replaces _hsLangTable.
            MultiLanguageUtils.ReadLanguageResource(strLangFileName, STR_FORMMAIN + "_String", out _hsLangTable);//读主界面Resource的语言

            // The message box class gets the same resource file path that the main form's table
            // was read from.
            CustomMessageBox.LangFileName = strLangFileName;
        }
        #endregion

        /// <summary>
        /// 添加个应用程序到防火墙列表。
        /// </summary>
        /// <param name="name">应用程序名字。</param>
        /// <param name="executablePath">应用程序路径。</param>
        public static void NetFwAddApps(string name, string executablePath)
        {
            try
            {

                // The manager and the application entry are created from their firewall COM
                // ProgIDs. Any failure here, such as an unregistered class or a refused Add, is
                // caught and logged below.
                NetFwTypeLib.INetFwMgr manager = (NetFwTypeLib.INetFwMgr)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwMgr"));

                NetFwTypeLib.INetFwAuthorizedApplication item = (NetFwTypeLib.INetFwAuthorizedApplication)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwAuthorizedApplication"));
                item.Name = name;
                item.ProcessImageFileName = executablePath;
                item.Enabled = true;
                // The entry allows all remote addresses and both IPv4 and IPv6.
                item.Scope = NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
                item.IpVersion = NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY;
                manager.LocalPolicy.CurrentProfile.AuthorizedApplications.Add(item);

                bool isAdd = false;
                // After the first Add, the list is scanned and each entry is compared with the
                // item by its ToString text; Add is called again only if no entry matches.
                foreach (INetFwAuthorizedApplication app in manager.LocalPolicy.CurrentProfile.AuthorizedApplications)
                {
                    if (item.ToString() == app.ToString())
                    {
                        isAdd = true;
                        break;
                    }
                }

                if (!isAdd)
                {
                    manager.LocalPolicy.CurrentProfile.AuthorizedApplications.Add(item);
                }


            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so Main still goes on to run FormMain
                // when this fails.
                SystemLogCtrl.Error("NetFwAddApps >> 添加防火墙异常:" + ex.Message);
            }

        }
    }
}

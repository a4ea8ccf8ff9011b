using Nova.LCT.Message.Client;
using System;
using System.Threading;

namespace SelveTra.Other
{
    /// <summary>
    /// 线程处理
    /// </summary>
    public abstract class BaseWorkThreadProcessor
    {
        #region event
        /// <summary>
        /// 信息提示
        /// </summary>
        public event Delegate.ProcessingInfoEventHandler ProcessingInfo;
        #endregion event

        #region Fields (4) 
        /// <summary>
        /// 线程
        /// </summary>
        protected Thread _workThread = null;
        /// <summary>
        /// 接收返回结果数据
        /// </summary>
        protected ResultData _resultData = null;
        /// <summary>
        /// 返回结果的回调方法
        /// </summary>
        protected Action<object, ResultData> _resultFunc = null;
        /// <summary>
        /// 服务器代理
        /// </summary>
        protected ILCTServerBaseProxy _serverProxy = null;
        /// <summary>
        /// Plain value holder; nothing in this class reads it.
        /// </summary>
        protected string _commPort = string.Empty;
        #endregion Fields 

        #region Properties (4) 
        public Action<object, ResultData> ResultFunc
        {
            get { return _resultFunc; }
            set { _resultFunc = value; }
        }
        public ILCTServerBaseProxy ServerProxy
        {
            get { return _serverProxy; }
            set { _serverProxy = value; }
        }
        public string CommPort
        {
            get
            {
                return _commPort;
            }

            set
            {
                _commPort = value;
            }
        }
        #endregion Properties 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseWorkThreadProcessor" /> class.
        /// </summary>
        public BaseWorkThreadProcessor()
        {
        }


        #endregion Constructors 

        #region Methods (5) 
        /// <summary>
        /// 启动
        /// </summary>
        public virtual void Start()
        {
            // Each Start discards any previous worker and starts a new background thread running
            // Run.
            if (_workThread != null)
            {
                _workThread.Abort();
                _workThread = null;
            }
            _workThread = new Thread(Run);
            _workThread.IsBackground = true;
            if (_workThread.ThreadState != ThreadState.Running)
            {
                _workThread.Start();
            }
        }
        /// <summary>
        /// 停止
        /// </summary>
        public virtual void Stop()
        {
            // Aborts a thread that is still alive (the worker is a background thread, so its state
            // is never exactly Running); the reference is cleared either way.
            if (_workThread != null && _workThread.IsAlive)
            {
                _workThread.Abort();
            }
            _workThread = null;
        }
        protected abstract void Run();

        /// <summary>
        /// Called when [processing info].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ProcessingInfoEventArgs"/> instance containing the event data.</param>
        protected void OnProcessingInfo(object sender, ProcessingInfoEventArgs e)
        {
            // Raised on the caller's thread; no handler means nothing happens.
            if (ProcessingInfo != null)
            {
                ProcessingInfo(sender, e);
            }
        }
        #endregion Methods 
    }
}

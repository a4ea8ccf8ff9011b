/*
 * Async command that also drives progress UI around the business functions. With no tip messages,
 * none of the functions runs. With several messages, the begin-UI action and that step's message
 * fire before each function. With exactly one message, they fire once before the whole sequence.
 * As in the common command, execution stops at the first non-zero ReplyPackageResult. Completion
 * fires the end-UI action, then reports either the last result or a failure built from any thrown
 * exception.
 */
using System;
using NSCollections = System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Lx.CSharp.Common.Other;
using Nova.LCT.GigabitSystem.LCTWebService;
namespace SelveTra.Other.AsyncCommand
{
    /// <summary>
    /// UI异步多线程命令
    /// 支持多业务逻辑的异步执行,并和UI连通起来 
    /// </summary>
    public sealed class UIAsyncCommand : BaseAsyncCommand
    {
        /// <summary>
        /// 对应设计业务方法列表的提示消息内容
        /// </summary>
        private readonly NSCollections.List<string> _tipMessages = null;
        /// <summary>
        /// 设计业务方法开始时UI处理
        /// </summary>
        private readonly Action _uiBeginDoWork = null;
        /// <summary>
        /// 设计业务方法结束时UI处理
        /// </summary>
        private readonly Action _uiEndDoWork = null;
        /// <summary>
        /// 重设设计业务方法开始时UI处理
        /// </summary>
        private readonly Action<string> _resetProcessFormText = null;

        /// <summary>
        /// 设计业务方法列表参数
        /// </summary>
        private readonly object[] _doActionsArgs = null;

        public UIAsyncCommand(NSCollections.List<Func<object[], ResultData>> doActions,
            NSCollections.List<string> tipMessages, Action<ResultData> resultAction,
            Action uiBeginDoWork, Action uiEndDoWork, object[] doActionsArgs = null, Action<string> resetProcessFormText = null)
            : base(doActions, resultAction)
        {
            //业务逻辑是异步的，业务逻辑使用及函数结果得到调用者来处理，但仍是执行都结束了后才回调命令结果
            _tipMessages = tipMessages;
            _uiBeginDoWork = uiBeginDoWork;
            _uiEndDoWork = uiEndDoWork;
            _doActionsArgs = doActionsArgs;
            _resetProcessFormText = resetProcessFormText;
        }

        /// <summary>
        /// A null or empty tip list returns before any function runs, so _result stays null and the
        /// callback receives null.
        /// </summary>
        protected override void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            //没有提示消息，直接返回
            if (_tipMessages == null || _tipMessages.Count == 0) { return; }
            else if (_tipMessages.Count > 1)//有多个提示，说明要多次开启
            {
                // Messages are looked up by function index, so this branch needs at least as many
                // tip messages as functions; a missing one throws and is reported as a Fail
                // result.
                for (int i = 0; i < _doActions.Count; i++)
                {
                    // The begin action runs on a thread-pool task that is not awaited, so it may
                    // still be pending when the function starts; in this branch it fires once per
                    // function.
                    Task.Factory.StartNew(() =>
                    {
                        _uiBeginDoWork?.Invoke();
                    });
                    // The text update runs synchronously on the work thread, before the step's
                    // function is called.
                    _resetProcessFormText?.Invoke(_tipMessages[i]);
                    _result = _doActions[i].Invoke(_doActionsArgs);
                    if (_result.ReplyPackageResult != 0)
                    {
                        break;//如果某个逻辑方法出错，后面不再执行了 
                    }
                }
            }
            else//多个方法只有一个提示，在逻辑方法执行前开启
            {

                // Single-message case: the begin action and the text update happen once, and then
                // all the functions run back to back.
                Task.Factory.StartNew(() =>
                {
                    _uiBeginDoWork?.Invoke();
                });
                _resetProcessFormText?.Invoke(_tipMessages[0]);
                for (int i = 0; i < _doActions.Count; i++)
                {
                    _result = _doActions[i].Invoke(_doActionsArgs);
                    if (_result.ReplyPackageResult != 0)
                    {
                        break;//如果某个逻辑方法返回出错结果，后面不再执行了 
                    }
                }
            }
        }

        /// <summary>
        /// 任务完成
        /// </summary>
        protected override void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The end action is started on a task and not awaited, so it can run before, during or
            // after the result callback.
            Task.Factory.StartNew(() =>
            {
                _uiEndDoWork?.Invoke();
            });
            _asyncWork.Stop();
            _asyncWork = null;
            if (e.Error != null)//业务逻辑抛出异常，按失败回调
            {
                // A thrown exception overrides any partial result with Fail and the exception's
                // message.
                _result = new ResultData() { ReplyPackageResult = ReplyPackageResult.Fail, ResultMsg = e.Error.Message };
            }
            _resultAction.Invoke(_result);
            _result = null;
        }
    }
}

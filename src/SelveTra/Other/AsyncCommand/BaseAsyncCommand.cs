/*
 * Runs a list of business functions through an AsyncWork object and reports one ResultData to a
 * callback after they finish. BaseAsyncCommand stores the function list and the result callback.
 * Its Execute wraps the abstract work and completion handlers in a new AsyncWork and starts it.
 * CommonAsyncCommand calls the functions in order with one shared argument array and stops at the
 * first non-zero ReplyPackageResult. On completion it substitutes a failure result if a function
 * threw. _result is the state that carries the outcome from the work step to the completion step.
 */
using Lx.CSharp.Common.Other;
using Nova.LCT.GigabitSystem.LCTWebService;
using System;
using NSCollections = System.Collections.Generic;
using System.ComponentModel;

namespace SelveTra.Other.AsyncCommand
{
    /// <summary>
    /// 异步多线程命令
    /// </summary>
    public abstract class BaseAsyncCommand : ICommand
    {
        /// <summary>
        /// Created on each Execute; the derived completion handlers stop it and set it back to
        /// null.
        /// </summary>
        protected AsyncWork _asyncWork = null;
        protected ResultData _result = null;
        /// <summary>
        /// 设计业务方法列表
        /// </summary>
        protected readonly NSCollections.List<Func<object[], ResultData>> _doActions = null;
        /// <summary>
        /// 设计结果方法
        /// </summary>
        protected readonly Action<ResultData> _resultAction = null;


        public BaseAsyncCommand(NSCollections.List<Func<object[], ResultData>> doActions, Action<ResultData> resultAction)
        {
            _doActions = doActions;
            _resultAction = resultAction;
        }

        public void Execute()
        {
            // A new AsyncWork is built on every call, so the same command can be executed again
            // after it has completed.
            _asyncWork = new AsyncWork(Worker_DoWork, Worker_RunWorkerCompleted);
            _asyncWork.Start();
        }
        /// <summary>
        /// 执行业务逻辑
        /// </summary>
        protected abstract void Worker_DoWork(object sender, DoWorkEventArgs e);
        /// <summary>
        /// 返回结果
        /// </summary>
        protected abstract void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e);
    }

    /// <summary>
    /// 通用异步多线程命令
    /// 支持多业务逻辑的异步执行
    /// 注：业务逻辑使用及函数结果得到调用者来处理，但仍是执行都结束了后才回调命令结果。
    /// </summary>
    public sealed class CommonAsyncCommand : BaseAsyncCommand
    {
        /// <summary>
        /// 设计业务方法列表参数
        /// </summary>
        private readonly object[] _doActionsArgs = null;

        public CommonAsyncCommand(NSCollections.List<Func<object[], ResultData>> doActions, Action<ResultData> resultAction,
            object[] doActionsArgs = null)
            : base(doActions, resultAction)
        {
            //业务逻辑是异步的，业务逻辑使用及函数结果得到调用者来处理，但仍是执行都结束了后才回调命令结果
            _doActionsArgs = doActionsArgs;
        }

        protected override void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // An empty list leaves _result null, and the callback then receives null unless an
            // exception occurred.
            for (int i = 0; i < _doActions.Count; i++)
            {
                // Every function receives the same argument array, which is null when the
                // constructor was given none.
                _result = _doActions[i].Invoke(_doActionsArgs);
                // A non-zero result stops the loop, and the last result produced is the one
                // reported: with results OK, OK, Fail the third is reported and a fourth function
                // never runs.
                if (_result.ReplyPackageResult != 0)
                {
                    break;//如果某个逻辑方法出错，后面不再执行了 
                }
            }
        }
        /// <summary>
        /// 任务完成
        /// </summary>
        protected override void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _asyncWork.Stop();
            _asyncWork = null;
            if (e.Error != null)//业务逻辑抛出异常，按失败回调
            {
                // An exception from any function replaces whatever partial result exists with Fail
                // and the exception's message.
                _result = new ResultData() { ReplyPackageResult = ReplyPackageResult.Fail, ResultMsg = e.Error.Message };
            }
            _resultAction.Invoke(_result);
            // Cleared after the callback so a later Execute cannot report a stale result.
            _result = null;
        }
    }
}

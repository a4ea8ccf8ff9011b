// Stand-in for the outside library RSG.Promise (C-Sharp-Promise; not served): a promise that is
// resolved or rejected once; Then runs on resolve, Catch on reject (at once when already settled).
using System;
using System.Collections.Generic;

namespace RSG
{
    /// <summary>
    /// Here the interface has only Catch, while the library's IPromise also declares Then, Done and
    /// other chaining members.
    /// </summary>
    public interface IPromise
    {
        IPromise Catch(Action<Exception> onRejected);
    }

    public interface IPromise<PromisedT>
    {
        IPromise Then(Action<PromisedT> onResolved);
    }

    public abstract class PromiseBase
    {
        private readonly object _lock = new object();
        private List<Action> _handlers = new List<Action>();

        protected bool IsRejected { get; private set; }
        protected Exception Error { get; private set; }

        protected void Settle(Exception error)
        {
            List<Action> handlers;
            lock (_lock)
            {
                // A second resolve or reject throws InvalidOperationException in this stub; the
                // library throws its own PromiseStateException.
                if (_handlers == null) throw new InvalidOperationException("The promise is already settled.");
                IsRejected = error != null;
                Error = error;
                handlers = _handlers;
                _handlers = null;
            }
            handlers.ForEach(h => h());
        }

        protected void OnSettled(Action handler)
        {
            lock (_lock)
            {
                if (_handlers != null)
                {
                    _handlers.Add(handler);
                    return;
                }
            }
            handler();
        }

        protected static void Run(Action action, Promise next)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                next.Reject(ex);
                return;
            }
            next.Resolve();
        }
    }

    public class Promise : PromiseBase, IPromise
    {
        public void Resolve()
        {
            Settle(null);
        }

        public void Reject(Exception ex)
        {
            Settle(ex ?? new Exception());
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var next = new Promise();
            OnSettled(() =>
            {
                if (IsRejected) Run(() => onRejected(Error), next);
                else next.Resolve();
            });
            return next;
        }
    }

    public class Promise<PromisedT> : PromiseBase, IPromise<PromisedT>
    {
        private PromisedT _value;

        public void Resolve(PromisedT value)
        {
            _value = value;
            Settle(null);
        }

        public void Reject(Exception ex)
        {
            Settle(ex ?? new Exception());
        }

        public IPromise Then(Action<PromisedT> onResolved)
        {
            var next = new Promise();
            OnSettled(() =>
            {
                if (IsRejected) next.Reject(Error);
                else Run(() => onResolved(_value), next);
            });
            return next;
        }
    }
}

// Stand-in for the outside helper library Lx.CSharp.Common.Other: a command interface and a
// BackgroundWorker wrapper.
using System.ComponentModel;

namespace Lx.CSharp.Common.Other
{
    public interface ICommand
    {
        void Execute();
    }

    /// <summary>Runs doWork on a background thread, then completed.</summary>
    public class AsyncWork
    {
        private readonly BackgroundWorker _worker = new BackgroundWorker { WorkerSupportsCancellation = true };

        public AsyncWork(DoWorkEventHandler doWork, RunWorkerCompletedEventHandler completed)
        {
            _worker.DoWork += doWork;
            _worker.RunWorkerCompleted += completed;
        }

        public void Start()
        {
            if (!_worker.IsBusy)
            {
                _worker.RunWorkerAsync();
            }
        }

        public void Stop()
        {
            _worker.CancelAsync();
            _worker.Dispose();
        }
    }
}

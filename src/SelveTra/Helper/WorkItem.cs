using System.Threading;

namespace SelveTra.Helper
{
    /// <summary>
    /// A work item.
    /// </summary>
    public class WorkItem
    {
        /// <summary>
        /// The callback.
        /// </summary>
        public WaitCallback Callback { get; private set; }

        /// <summary>
        /// The state.
        /// </summary>
        public object State { get; private set; }

        /// <summary>
        /// The execution context.
        /// </summary>
        public System.Threading.ExecutionContext Context { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        internal WorkItem(WaitCallback callback, object state, ExecutionContext context)
        {
            // Private setters keep the callback, state and captured execution context exactly as
            // given, nulls included; only this assembly can create an item.
            this.Callback = callback;
            this.State = state;
            this.Context = context;
        } // End of WorkItem()
    } // End of class WorkItem
}

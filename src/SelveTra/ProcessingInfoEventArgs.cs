/*
 * Event arguments that carry one message string, set in the constructor and exposed read-only
 * through InfoMsg.
 */
using System;

namespace SelveTra
{
    public class ProcessingInfoEventArgs : EventArgs
    {
        private string _infoMsg = string.Empty;
        public string InfoMsg
        {
            get
            {
                return _infoMsg;
            }
        }

        public ProcessingInfoEventArgs(string infoMsg)
        {
            _infoMsg = infoMsg;
        }
    }
}

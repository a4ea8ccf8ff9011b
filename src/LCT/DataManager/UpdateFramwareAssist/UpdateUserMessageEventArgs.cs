/*
 * Event data with no fields; raising the event is itself the signal.
 */
using System;

namespace LCT.DataManager.UpdateFramwareAssist
{
    public class UpdateUserMessageEventArgs : EventArgs
    {

    }
}

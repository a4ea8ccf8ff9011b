/*
 * Declares the handler signature used by the ProcessingInfo event.
 */
using System;

namespace SelveTra.Other
{
    public class Delegate
    {
        public delegate void ProcessingInfoEventHandler(object sender, ProcessingInfoEventArgs e);
    }
}

/*
 * Holds three boolean flags and a list of device mapping entries.
 */
using System.Collections.Generic;

namespace PingBossMain.SyncCard
{
    public class SupportHdrModel
    {
        public bool status { get; set; }

        public bool senderSwitch { get; set; }

        public bool ScanerSupport { get; set; }

        /// <summary>
        /// Starts as an empty list rather than null when the object is constructed.
        /// </summary>
        public List<DeviceMappingModel> deviceMapList { get; set; } = new List<DeviceMappingModel>();
    }
}

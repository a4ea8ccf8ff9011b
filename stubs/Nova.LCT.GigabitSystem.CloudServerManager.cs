// Stand-in for the cloud client Nova.LCT.GigabitSystem.CloudServerManager.BackupRestoreHttpClient of the absent rest
// of the program. It posts the request JSON to <address>/<node> and returns the reply text. The address comes only
// from the setting CloudServerUrl in ZalranexConfig\Config.xml; with none set, nothing is called.
using System;
using System.Net;
using System.Text;

namespace Nova.LCT.GigabitSystem.CloudServerManager
{
    public partial class BackupRestoreHttpClient
    {
        /// <summary>Reply text of the cloud, or null when no address is set or the request fails.</summary>
        public string GetUpgradeFile(string node, string json)
        {
            string address = SelveTra.Config.Config.GetSetting("CloudServerUrl");
            if (string.IsNullOrEmpty(address))
            {
                return null;
            }
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    return client.UploadString(address.TrimEnd('/') + "/" + node, json);
                }
            }
            catch (WebException)
            {
                return null;
            }
        }
    }
}

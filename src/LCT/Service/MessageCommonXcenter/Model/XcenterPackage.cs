/*
 * Models one X-Center message for JSON exchange: each attributed property maps to a fixed
 * lower-case JSON name, while DwData, having no attribute, serializes under its own property name.
 * GetJson turns the whole object into JSON, and GetNotify derives a notify object that keeps this
 * message's routing fields but carries an empty result.
 */
using Nova.LCT.GigabitSystem.Log;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace LCT.Service.MessageCommonXcenter.Model
{
    public class XcenterPackage
    {
        /// <summary>
        /// 消息ID
        /// </summary>
        [JsonProperty("msgId")]
        public string MsgId { get; set; }

        /// <summary>
        /// 消息类型
        /// </summary>
        [JsonProperty("msgType")]
        public string MsgType { get; set; }


        /// <summary>
        /// Name of the called method; GetNotify copies it unchanged into the notify it builds.
        /// </summary>
        [JsonProperty("method")]
        public string Method { get; set; }

        /// <summary>
        /// 窗体端口号
        /// </summary>
        [JsonProperty("commPort")]
        public string CommPort { get; set; }

        /// <summary>
        /// 级联ID
        /// </summary>
        [JsonProperty("cascadeId")]
        public int CascadeId { get; set; }

        /// <summary>
        /// json数据
        /// </summary>
        [JsonProperty("data")]
        public Object Data { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        [JsonProperty("error")]
        public string Error { get; set; }

        /// <summary>
        /// 时间戳
        /// </summary>
        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }

        /// <summary>
        /// 接收消息窗体句柄
        /// </summary>
        public IntPtr DwData { get; set; }

        public string GetJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public XcenterNotify GetNotify()
        {
            // MsgType is not copied, and Data starts as a new RequestResult and Error as an empty
            // string, whatever this package held.
            return new XcenterNotify
            {
                MsgId = this.MsgId,
                CommPort = this.CommPort,
                Method = this.Method,
                CascadeId = this.CascadeId,
                DwData = this.DwData,
                Data = new RequestResult(),
                Error = string.Empty,
                Timestamp = this.Timestamp
            };
        }
    }
}

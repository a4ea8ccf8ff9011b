/*
 * Request body for the cloud firmware query. GetUpgradeFile serializes it with Json.NET, so the
 * JsonProperty names, not the C# names, are what the cloud receives, and renaming them changes the
 * request.
 */
using Newtonsoft.Json;
using System;

namespace MultiProgramUpdating.Model
{
    [Serializable]
    public class CloudRequestParam
    {
        /// <summary>
        /// 驱动芯片型号标识符
        /// </summary>
        [JsonProperty("driverIcId")]
        public int DriverIC { get; set; }
        /// <summary>
        /// 解码芯片型号标识符
        /// </summary>
        [JsonProperty("decodeIcId")]
        public int DecodeIC { get; set; }
        /// <summary>
        /// 接收卡型号标识符
        /// </summary>
        [JsonProperty("receivingCardModelId")]
        public int ModelId { get; set; }
        /// <summary>
        /// 文件类型(1:APP升级包,2:MCU升级包,3:FPGA升级包,4:NV光模块升级包,5:六合一备用程序,6:自定义程序)
        /// </summary>
        [JsonProperty("scope")]
        public ScopeType Scope { get; set; }
        /// <summary>
        /// 接受卡功能芯片ID
        /// </summary>
        [JsonProperty("functionId")]
        public int FunctionId { get; set; }
    }

}

/*
 * Json.NET shapes of the cloud's firmware reply: "total" becomes FileCount and "value" becomes the
 * CloudFileList array. GetUpgradeFile reads only fileName, filePath (used as the download URL),
 * versionType (cast straight to VersionType), the two chip lists (passed through unchanged) and
 * the first receiving card's modelId and functionId. The other fields are filled in but not used
 * there. A property absent from the JSON keeps its initializer, which is why
 * ReceiveCard.FunctionId stays -1 when the cloud omits it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace MultiProgramUpdating.Model
{
    /// <summary>
    /// GetUpgradeFile stops at a FileCount of 0 before touching CloudFileList. A reply without
    /// "total" deserializes to 0 and is treated as no match even if "value" has entries. A nonzero
    /// total with a null list makes its loop throw.
    /// </summary>
    [Serializable]
    public class CloudResultModel
    {
        /// <summary>
        /// 总文件数量
        /// </summary>
        [JsonProperty("total")]
        public int FileCount { get; set; }

        /// <summary>
        /// 文件列表
        /// </summary>
        [JsonProperty("value")]
        public CloudFileInfo[] CloudFileList { get; set; }
    }

    /// <summary>
    /// 云端返回的文件结构
    /// </summary>
    [Serializable]
    public class CloudFileInfo
    {
        // 创建时间
        [JsonProperty("createTime")]
        public string CreateTime { get; set; }
        // 更新时间
        [JsonProperty("updateTime")]
        public string UpdateTime { get; set; }

        // 自定义标签
        [JsonProperty("customTag")]
        public List<CustomTag> CustomTagList { get; set; }
        // 解码芯片
        [JsonProperty("decodingIcs")]
        public List<DecodeIc> DecodeIcList { get; set; }
        // 驱动芯片
        [JsonProperty("driveIcs")]
        public List<DriveIc> DriveIcList { get; set; }
        // 文件名称
        [JsonProperty("fileName")]
        public string FileName { get; set; }
        // 文件路径
        [JsonProperty("filePath")]
        public string FilePath { get; set; }
        // 文件大小
        [JsonProperty("fileSize")]
        public int FileSize { get; set; }
        // FPGA版本
        [JsonProperty("fpgaVersion")]
        public string FpgaVersion { get; set; }
        // MCU版本
        [JsonProperty("mcuVersion")]
        public string McuVersion { get; set; }
        /// <summary>
        /// 固件包名称
        /// </summary> 
        [JsonProperty("groupPackageName")]
        public string GroupPackageName { get; set; }
        // ID
        [JsonProperty("id")]
        public int Id { get; set; }
        // 备注
        [JsonProperty("remark")]
        public string Remark { get; set; }
        // 文件类型(1:APP升级包,2:MCU升级包,3:FPGA升级包,4:NV光模块升级包,5:六合一备用程序,6:自定义程序)
        [JsonProperty("versionType")]
        public int VersionType { get; set; }
        // 匹配的接收卡
        [JsonProperty("receivingCards")]
        public List<ReceiveCard> ReceiveCardList { get; set; }
    }

    /// <summary>
    /// 自定义标签
    /// </summary>
    [Serializable]
    public class CustomTag
    {
        // ID
        [JsonProperty("id")]
        public int Id { get; set; }
        // 名称
        [JsonProperty("name")]
        public string Name { get; set; }
        // 包Id
        [JsonProperty("packageId")]
        public int PackageId { get; set; }
    }

    /// <summary>
    /// 解码芯片
    /// </summary>
    [Serializable]
    public class DecodeIc
    {
        // ID
        [JsonProperty("id")]
        public int Id { get; set; }
        // 型号信息ID
        [JsonProperty("modelId")]
        public int ModelId { get; set; }
        // 名称
        [JsonProperty("name")]
        public string Name { get; set; }
        // 包Id
        [JsonProperty("packageId")]
        public int PackageId { get; set; }
        //类目
        [JsonProperty("category")]
        public int Category { get; set; }
    }

    /// <summary>
    /// 驱动芯片
    /// </summary>
    [Serializable]
    public class DriveIc
    {

        // ID
        [JsonProperty("id")]
        public int Id { get; set; }
        // 型号信息ID
        [JsonProperty("modelId")]
        public int ModelId { get; set; }
        // 型号名称
        [JsonProperty("name")]
        public string Name { get; set; }
        // 包Id
        [JsonProperty("packageId")]
        public int PackageId { get; set; }
        //类目
        [JsonProperty("category")]
        public int Category { get; set; }
    }

    /// <summary>
    /// 接收卡
    /// </summary>
    [Serializable]
    public class ReceiveCard
    {
        // ID
        [JsonProperty("id")]
        public int Id { get; set; }
        // 名称
        [JsonProperty("name")]
        public string Name { get; set; }
        // 包Id
        [JsonProperty("packageId")]
        public int PackageId { get; set; }
        // 型号信息Id
        [JsonProperty("modelId")]
        public int ModelId { get; set; }
        // 接受卡功能芯片ID（-1表示该接收卡的型号不支持功能芯片集成选项）
        [JsonProperty("functionId")]
        public int FunctionId { get; set; } = -1;
    }
}

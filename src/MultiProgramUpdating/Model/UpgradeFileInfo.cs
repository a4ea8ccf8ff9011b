/*
 * One cloud firmware entry as GetUpgradeFile maps it. ModelId 0 together with FunctionId -1 marks
 * an entry the cloud gave no receiving card for. GetDataSourse groups entries by FileType and
 * ModelId.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MultiProgramUpdating.Model
{
    public class UpgradeFileInfo
    {
        //固件类型
        public VersionType FileType { get; set; }
        //固件文件名
        public string FileName { get; set; }
        //固件文件在OSS上的URL
        public string DownloadUrl { get; set; }
        //限制接收卡型号ID
        public int ModelId { get; set; }
        //解码芯片
        public List<DecodeIc> DecodeIcList { get; set; }

        //驱动芯片
        public List<DriveIc> DriveIcList { get; set; }
        //接受卡固件功能ID
        public int FunctionId { get; set; } = -1;
    }
}

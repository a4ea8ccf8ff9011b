using System.Collections.Generic;

namespace LCT.DataManager.UpdateFramwareAssist
{
    /// <summary>
    /// 连接设备返回信息
    /// </summary>
  public  class ConnectEquipmentResult
    {
        /// <summary>
        ///连接的ip+端口号, 如果是USB连接就是串口
        /// </summary>
        public List<string> listIpAndPorts { get; set; }

        /// <summary>
        /// 端口连接是否成功
        /// </summary>
        public bool ConnectIsOk { get; set; }
    }
}

using System.Windows.Forms;
namespace SelveTra.Config
{
	/// <summary>
	/// 配置文件
	/// </summary>
    public sealed class Config : ConfigBase
    {
        #region ====构造函数====

        public Config(string _xmlpath)
            : base(_xmlpath)
        {

        }

        #endregion


        #region ====静态成员====

        /// <summary>
        /// The file path is fixed when the type is first touched, and the file is read only then.
        /// If the file is absent at that moment, later SetSetting calls are ignored until
        /// RefreshConfigs runs.
        /// </summary>
        private static Config s_configs = new Config(Application.StartupPath + "\\" + "ZalranexConfig\\Config.xml");

        /// <summary>
        /// 获取配置参数
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetSetting(string key)
        {
            // Returns an empty string for a missing key or a missing file, never null.
            return s_configs.GetValue(key);
        }

        /// <summary>
        /// 设置配置参数(会自动保存)
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetSetting(string key, string value)
        {
            s_configs.SetValue(key, value);
        }

        /// <summary>
        /// 刷新配置参数
        /// </summary>
        public static void RefreshConfigs()
        {
            // Replaces every cached value with the file's current contents, discarding nothing
            // written through SetSetting since that was already saved.
            s_configs._RefreshConfigs();
            
        }


        #endregion

    }
}

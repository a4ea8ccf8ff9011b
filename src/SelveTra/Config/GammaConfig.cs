/*
 * Gives static access to one shared configuration instance whose file lies in the ZalranexConfig
 * folder under the program folder; reads and writes go through the base class's GetValue and
 * SetValue.
 */
using System.Windows.Forms;
namespace SelveTra.Config
{
	/// <summary>
	/// Gamma 配置文件（最近一次下发的 gamma_max、lowgray_set），与 Config 同一格式
	/// </summary>
    public sealed class GammaConfig : ConfigBase
    {
        public GammaConfig(string _xmlpath)
            : base(_xmlpath)
        {
        }

        /// <summary>
        /// Created once, when the class is first used; all calls share it.
        /// </summary>
        private static GammaConfig s_configs = new GammaConfig(Application.StartupPath + "\\" + "ZalranexConfig\\GammaConfig.xml");

        public static string GetSetting(string key)
        {
            return s_configs.GetValue(key);
        }

        /// <summary>
        /// 设置配置参数(会自动保存)
        /// </summary>
        public static void SetSetting(string key, string value)
        {
            s_configs.SetValue(key, value);
        }
    }
}

using System;

namespace SelveTra.Config
{
    public static class ConfigValue
    {
        /// <summary>
        /// 获取值(int)
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static int GetValueByInt(ConfigKey key, int defaultValue)
        {
            int result = defaultValue;
            // The enum member name, not its number, is the XML element name; renaming a member
            // orphans its stored value.
            string setting = Config.GetSetting(key.ToString());
            if (!string.IsNullOrEmpty(setting))
            {
                // Only a missing or empty value falls back to the default; non-numeric text throws
                // FormatException and out-of-range text throws OverflowException.
                result = Int32.Parse(setting);
            }
            return result;
        }

        /// <summary>
        /// 获取值(string)
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetValueByString(ConfigKey key)
        {
            // Empty string, not null, when the key or file is missing.
            return Config.GetSetting(key.ToString());
        }
    }


    /// <summary>
    /// 常量key
    /// </summary>
    public enum ConfigKey
    {
        /// <summary>
        /// 单次最大等待时间
        /// </summary>
        OneMaxWaitTime = 1,

        /// <summary>
        /// 每次扫描的条码数量
        /// </summary>
        EveryScanBdCount,

        /// <summary>
        /// 是否使用采集执行测试
        /// </summary>
        IsPWMICSupportRC,

        /// <summary>
        /// 220W的等待时间
        /// </summary>
        WaitTime220W,

        IsVoltageDetectionSet,

        /// <summary>
        ///黑段是否是手动
        /// </summary>
        IsBlackFieldDebug,

        /// <summary>
        /// 显示电压检测菜单（1 显示）
        /// </summary>
        DynamicHidingUI_ShowSolutionFile,

        /// <summary>
        /// 显示黑场调试菜单（1 显示）
        /// </summary>
        DynamicHidingUI_ShowPanelTesting
    }
}

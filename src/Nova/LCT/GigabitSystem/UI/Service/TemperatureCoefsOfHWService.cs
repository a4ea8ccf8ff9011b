/*
 * Declares the contract for sending temperature-coefficient commands to LED display hardware, plus
 * an enum naming the kinds of command packages. Every operation takes the selected port name and
 * the display info. ReadCoefs returns coefficients and GetTemperatureCoefsSwitch returns the
 * switch value; the other methods return a bool.
 */
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.UI.Model;


namespace Nova.LCT.GigabitSystem.UI.Service
{
    /// <summary>
    /// WriteTemperatureCoefs and WriteTemperatureCoefsWithCmd differ only in the payload they take:
    /// a RectTemperatureCoefs versus a WriteTemperatureCoefsWithCmdParam.
    /// </summary>
    public interface ITemperatureCoefsOfHWService
    {
        /// <summary>
        /// 发送读取命令，成功则返回命令系数
        /// </summary>
        RectTemperatureCoefs ReadCoefs(string selectedPortName, ILEDDisplayInfo LEDDisplayInfo);
        /// <summary>
        /// 发送清除命令
        /// </summary>
        bool WriteClearCoefs(string selectedPortName, ILEDDisplayInfo LEDDisplayInfo);
        /// <summary>
        /// 发送保存到flash命令
        /// </summary>
        bool WriteSaveToFlash(string selectedPortName, ILEDDisplayInfo LEDDisplayInfo);
        /// <summary>
        /// 发送擦除系数命令
        /// </summary>
        bool TemperatureCoefsErase(string selectedPortName, ILEDDisplayInfo LEDDisplayInfo);
        /// <summary>
        /// 发送开关命令
        /// </summary>
        bool WriteSwitch(string selectedPortName, ILEDDisplayInfo LEDDisplayInfo, bool state);
        /// <summary>
        /// 发送写入命令
        /// </summary>
        bool WriteTemperatureCoefs(string selectedPortName, ILEDDisplayInfo LEDDisplayInfo, RectTemperatureCoefs coefs);
        /// <summary>
        /// 发送写入新命令
        /// </summary>
        bool WriteTemperatureCoefsWithCmd(string selectedPortName, ILEDDisplayInfo LEDDisplayInfo, WriteTemperatureCoefsWithCmdParam param);

        /// <summary>
        /// 发送读取命令，成功则返回Switch值
        /// </summary>
        bool GetTemperatureCoefsSwitch(string selectedPortName, ILEDDisplayInfo LEDDisplayInfo);
    }

    /// <summary>
    /// Members have implicit values from zero in declared order. Inserting or reordering a member
    /// shifts the number of every later member, which matters if those numbers are stored or
    /// compared.
    /// </summary>
    public enum PackageType
    {
        Switch,
        Clear,
        SaveToFlash,
        WriteTemperatureCoefs,
        WriteTemperatureCoefsWithCmd,
        ReadToSdramAfterClear,
        CoefsErase

    }
}

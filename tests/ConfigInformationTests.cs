/*
 * Tests of Config and ConfigValue against ZalranexConfig\Config.xml under the startup path:
 * shipped keys, the empty string or caller's default for missing keys, whole-file saves, and
 * reloading after the file changes. The second test keeps the file's text and writes it back in
 * finally, then calls RefreshConfigs, so later tests again see the shipped values.
 */
using System.IO;
using System.Windows.Forms;
using SelveTra.Config;
using Xunit;

// 005: ZalranexConfig\Config.xml
public class ConfigInformationTests
{
    static string ConfigFile => TestUtil.Under(Application.StartupPath, "ZalranexConfig\\Config.xml");

    [Fact]
    public void GetSetting_ReadsShippedKeys_MissingKeyIsEmpty()
    {
        Assert.Equal("true", Config.GetSetting("ResLogEnable"));
        Assert.Equal("", Config.GetSetting("NoSuchKey"));
        // The file holds 3000, so the default 7 is not used.
        Assert.Equal(3000, ConfigValue.GetValueByInt(ConfigKey.OneMaxWaitTime, 7));
        Assert.Equal("0", ConfigValue.GetValueByString(ConfigKey.IsBlackFieldDebug));
    }

    [Fact]
    public void SetSetting_SavesWholeFile_RefreshReloadsFromDisk()
    {
        string saved = File.ReadAllText(ConfigFile);
        try
        {
            Config.SetSetting("IsPWMICSupportRC", "1");
            Assert.Contains("<IsPWMICSupportRC>1</IsPWMICSupportRC>", File.ReadAllText(ConfigFile));
            Assert.Contains("<ResLogEnable>true</ResLogEnable>", File.ReadAllText(ConfigFile));

            // The file now holds only WaitTime220W; after RefreshConfigs that key reads 99, and
            // EveryScanBdCount, no longer present, falls back to the default 5.
            File.WriteAllText(ConfigFile, "<settings><WaitTime220W>99</WaitTime220W></settings>");
            Config.RefreshConfigs();
            Assert.Equal(99, ConfigValue.GetValueByInt(ConfigKey.WaitTime220W, 0));
            Assert.Equal(5, ConfigValue.GetValueByInt(ConfigKey.EveryScanBdCount, 5));

            // With no file at all, RefreshConfigs leaves every key reading as the empty string.
            File.Delete(ConfigFile);
            Config.RefreshConfigs();
            Assert.Equal("", Config.GetSetting("WaitTime220W"));
        }
        finally
        {
            File.WriteAllText(ConfigFile, saved);
            Config.RefreshConfigs();
        }
    }
}

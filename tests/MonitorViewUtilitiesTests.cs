/*
 * Checks Fahrenheit–Celsius conversion at 212 °F and at the −40 crossover, and that StrLength
 * counts each non-ASCII character as two, so "ab中文" is 6.
 */
using Monitor.View.Utilities;
using Xunit;

// 011
public class MonitorViewUtilitiesTests
{
    [Fact]
    public void Temperature_ConvertsBothWays()
    {
        Assert.Equal(100.0, TemperatureScaleHelper.ToCentigrade(212.0), 6);
        Assert.Equal(-40.0, TemperatureScaleHelper.ToFahrenheit(-40.0), 6);
    }

    [Fact]
    public void StrLength_CountsNonAsciiTwice()
    {
        Assert.Equal(6, StringHelper.StrLength("ab中文"));
        Assert.Equal(0, StringHelper.StrLength(""));
    }
}

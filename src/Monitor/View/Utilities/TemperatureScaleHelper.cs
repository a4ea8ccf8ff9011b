/*
 * Converts temperatures between Celsius and Fahrenheit, numbers the two scales in an enum, and
 * exposes a shared key string.
 */
namespace Monitor.View.Utilities
{
    public class TemperatureScaleHelper
    {
        public static readonly string TemperatureScaleKey = "TemperatureScale";

        public static double ToCentigrade(double fahrenheit)
        {
            // For example, 212 gives (212 - 32) * 5 / 9 = 100, and double arithmetic keeps the
            // fraction.
            return (fahrenheit - 32) * 5 / 9;
        }

        public static double ToFahrenheit(double centigrade)
        {
            return centigrade * 9 / 5 + 32;
        }
    }

    public enum ScaleEnum
    {
        Centigrade=0,
        Fahrenheit=1
    }
}

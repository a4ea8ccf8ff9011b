// Stand-in for the temperature-coefficient data types of Nova.LCT.GigabitSystem.UI.Model (absent rest of
// the program), named by 007's ITemperatureCoefsOfHWService, which nothing implements or calls.
namespace Nova.LCT.GigabitSystem.UI.Model
{
    public partial class RectTemperatureCoefs
    {
    }

    public partial class WriteTemperatureCoefsWithCmdParam
    {
    }
}

// Stand-in for the program-wide logger Nova.LCT.GigabitSystem.Log.SystemLogCtrl of the absent rest of the program.
// It writes through part 016's daily log (LctLog\Log).

namespace Nova.LCT.GigabitSystem.Log
{
    public static class SystemLogCtrl
    {
        public static void Info(string content)
        {
            global::SelveTra.Log.Log.LogInfo(content);
        }

        public static void Error(string content)
        {
            global::SelveTra.Log.Log.LogError(content);
        }

        public static void Debug(string content)
        {
            global::SelveTra.Log.Log.LogDebug(content);
        }
    }
}

/*
 * Mutable result carrier holding a reply status, message, ResultMsgLanguageKey and an untyped
 * payload.
 */
using Nova.LCT.GigabitSystem.LCTWebService;

namespace SelveTra
{
    public class ResultData
    {
        public ReplyPackageResult ReplyPackageResult;
        public string ResultMsg;
        public string ResultMsgLanguageKey;
        public object GetDataObject;
    }
}

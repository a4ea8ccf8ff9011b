/*
 * Wraps Newtonsoft.Json serialization around one lazily created static settings object that leaves
 * out null-valued members. Every call passes through InitSettings first, which builds that object
 * on first use and reapplies the null-ignore rule each time.
 */
using Newtonsoft.Json;
using System;

namespace LCT.Utils.Helpers
{
    /// <summary>
    /// 云用JSON序列化与反序列化
    /// </summary>
    public static class CloudJsonHelper
    {
        /// <summary>
        /// json 序列化
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="formatting">true：格式化Json；false：不带格式化的Json</param>
        /// <returns></returns>
        public static string SerializeObject(object obj, int formatting = (int)Newtonsoft.Json.Formatting.Indented)
        {
            InitSettings();
            // The int is compared with the Indented value. Any other number, not only None, gives
            // compact single-line JSON.
            if (formatting == (int)Newtonsoft.Json.Formatting.Indented)
            {
                return JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented, jsetting);
            }
            else
                return JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None, jsetting);
        }

        /// <summary>
        /// json反序列化
        /// </summary>
        /// <param name="json"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static object DeserializeObject(string json, Type type)
        {
            InitSettings();
            return JsonConvert.DeserializeObject(json, type, jsetting);
        }

        /// <summary>
        /// json反序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        public static T DeserializeObject<T>(string json)
        {
            // A null string returns default(T) without calling the serializer: null for reference
            // types, zero for numbers. The Type overload has no such check.
            if (json == null)
            {
                return default(T);
            }

            InitSettings();
            return JsonConvert.DeserializeObject<T>(json, jsetting);
        }

        private static void InitSettings()
        {
            if (jsetting == null)
            {
                jsetting = new JsonSerializerSettings();
            }

            jsetting.NullValueHandling = NullValueHandling.Ignore;
        }

        private static JsonSerializerSettings jsetting;
    }
}

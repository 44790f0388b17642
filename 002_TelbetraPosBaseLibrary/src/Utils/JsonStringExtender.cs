/*
 * Extension helpers for strings and exceptions: a blank check, Newtonsoft.Json serialisation,
 * upper-casing under Turkish culture rules, and the innermost exception's message.
 */
using System;
using System.Globalization;
using System.Threading;
using Newtonsoft.Json.Linq;

using Newtonsoft.Json;

namespace Telbetra.Pos.BaseLibrary.Utils
{
    public static class JsonStringExtender
    {
        public static bool IsEmpty(this string text)
        {
            // Whitespace-only text counts as empty as well as null and "".
            return String.IsNullOrWhiteSpace(text);
        }

        public static string ToJson<T>(this T json) where T : class, new()
        {
            return JsonConvert.SerializeObject(json);
        }

        public static T ParseJson<T>(this string json) where T : class, new()
        {
            // Parsing through JObject first means any input that isn't a JSON object, such as a
            // top-level array, throws before deserialisation.
            var objectJson = JObject.Parse(json).ToString();

            return JsonConvert.DeserializeObject<T>(objectJson);

        }

        public static string FixTurkishUpperCase(this string text)
        {
            var curCulture = Thread.CurrentThread.CurrentCulture;
            var ci = new CultureInfo("tr-TR");
            // ToUpper uses the thread's current culture, so under tr-TR "i" becomes "İ" instead of
            // "I"; the previous culture is put back right after.
            Thread.CurrentThread.CurrentCulture = ci;
            string upper = text.ToUpper();
            Thread.CurrentThread.CurrentCulture = curCulture;
            return upper;
        }

    }

    public static class ExceptionExtender
    {
        public static string GetErrorMessage(this Exception ex, bool trace = false)
        {
            // Walks down to the innermost exception, so only that exception's message and stack
            // trace are used.
            while (ex.InnerException != null)
                ex = ex.InnerException;

            // Double quotes become single quotes, so a message that quotes a file name as "a.txt"
            // comes back with 'a.txt'.
            var mes = ex.Message.Replace("\"", "'");
            if (trace)
                mes += ex.StackTrace;
            return mes;
        }
    }

}

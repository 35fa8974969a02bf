/*
 * Thin wrappers over Newtonsoft.Json that convert between objects, JSON strings and UTF-8 bytes.
 */
using Newtonsoft.Json;
using System;
using System.Text;

namespace file_runner.common
{
    public class SerializeUtil
    {
        public static T jsonStr2Obj<T>(string jsonStr)
        {
            Type type = typeof(T);
            return (T)jsonStr2Obj(jsonStr, type);
        }

        public static object jsonStr2Obj(string jsonStr, Type type)
        {
            // Asking for a string skips JSON parsing: the text is returned trimmed, or "" for
            // null, so unquoted plain text passes through.
            if (typeof(string).Equals(type))
            {
                return jsonStr == null ? "" : jsonStr.Trim();
            }
            return JsonConvert.DeserializeObject(jsonStr, type);
        }

        public static string obj2JsonStr(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static byte[] jsonStr2ByteArray(string jsonStr)
        {
            return Encoding.UTF8.GetBytes(jsonStr);
        }

        public static byte[] obj2ByteArray(object obj)
        {
            return jsonStr2ByteArray(obj2JsonStr(obj));
        }
    }
}

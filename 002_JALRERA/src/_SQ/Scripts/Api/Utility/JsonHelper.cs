/*
 * Works around JsonUtility's lack of top-level array support. When reading, it wraps an array in
 * an object with an Items field; when writing, it strips that wrapper text back out.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

namespace _SQ.Scripts.Api.Utility
{
    public static class JsonHelper
    {
        public static object FromJson<T>(string json)
        {
            if (json.StartsWith("["))
            {
                // For example, [1,2] becomes {"Items":[1,2]} and is read back as an array of T.
                json = "{\"Items\":" + json + "}";
                Wrapper<T[]> wrapper = JsonUtility.FromJson<Wrapper<T[]>>(json);
                return wrapper.Items;
            }

            return JsonUtility.FromJson<T>(json);
        }

        public static string ToJson<T>(T obj)
        {
            if (obj is IList)
            {
                string json = JsonUtility.ToJson(new Wrapper<T>() {Items = obj});
                // The anchored patterns remove only the leading {"Items": and the final closing
                // brace, leaving the bare array text.
                json = Regex.Replace(json, "^\\{\"Items\":", String.Empty);
                json = Regex.Replace(json, "\\}$", String.Empty);
                return json;
            }

            return JsonUtility.ToJson(obj);
        }

        [Serializable]
        private class Wrapper<T>
        {
            public T Items;
        }
    }
}

using System;
using System.Globalization;
using LitJson;

namespace PrimeFramework.Utilities
{
    /// <summary>
    /// Read-only walk through a JSON text (on LitJson's JsonData). A missing key, a JSON null
    /// and a text that is not JSON all read as a null node, so a chain of indexers on a bad
    /// answer ends in a NullReferenceException that the caller catches.
    /// Numbers may also arrive as strings ("12"); the To… readers accept both.
    /// </summary>
    public class JsonNode
    {
        private readonly JsonData _data;

        private JsonNode(JsonData data)
        {
            _data = data;
        }

        /// <summary>
        /// The root node, or null when the text is empty or not JSON.
        /// </summary>
        public static JsonNode Parse(string json)
        {
            if (string.IsNullOrEmpty(json) || json.Trim().Length == 0)
            {
                return null;
            }

            try
            {
                var data = JsonMapper.ToObject(json);
                return data == null ? null : new JsonNode(data);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// The member of an object; null when absent, when its value is null, or when this node
        /// is not an object.
        /// </summary>
        public JsonNode this[string key]
        {
            get
            {
                if (!_data.IsObject || !_data.ContainsKey(key))
                {
                    return null;
                }

                var child = _data[key];
                return child == null ? null : new JsonNode(child);
            }
        }

        /// <summary>
        /// Members of an object or items of an array; 0 for a single value.
        /// </summary>
        public int Count
        {
            get { return _data.IsObject || _data.IsArray ? _data.Count : 0; }
        }

        /// <summary>
        /// A string's bare text; any other value as its JSON ("12", "true", "{…}").
        /// </summary>
        public override string ToString()
        {
            return _data.IsString ? (string)_data : _data.ToJson();
        }

        /// <summary>
        /// This node's sub-tree as JSON text, to hand to a JSON mapper.
        /// </summary>
        public string Raw()
        {
            return _data.ToJson();
        }

        /// <summary>
        /// The number (or numeric string) as an int; a fraction is cut off. Throws when the value
        /// is not a number or does not fit.
        /// </summary>
        public int ToInt()
        {
            return checked((int)ToLong());
        }

        /// <summary>
        /// The number (or numeric string) as a long; a fraction is cut off; true/false read as 1/0.
        /// </summary>
        public long ToLong()
        {
            if (_data.IsInt) return (int)_data;
            if (_data.IsLong) return (long)_data;
            if (_data.IsDouble) return checked((long)(double)_data);
            if (_data.IsBoolean) return (bool)_data ? 1L : 0L;
            if (_data.IsString) return ParseLong((string)_data);

            throw new InvalidCastException("JsonNode: not a number: " + _data.ToJson());
        }

        /// <summary>
        /// A 0/1 flag as a bool (any non-zero number is true); a JSON true/false is read as it is.
        /// </summary>
        public bool NumToBool()
        {
            if (_data.IsBoolean) return (bool)_data;

            return ToLong() != 0;
        }

        private static long ParseLong(string text)
        {
            long result;
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }

            return checked((long)double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture));
        }
    }
}

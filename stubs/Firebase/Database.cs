// Stand-in for Firebase Realtime Database (Firebase.Database): one in-memory JSON tree, read and
// written by path. Nothing leaves the process and nothing is kept after it ends.
using System;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Firebase.Database
{
    /// <summary>The database: a JSON tree that references read and write by path.</summary>
    public sealed class FirebaseDatabase
    {
        private static readonly FirebaseDatabase _defaultInstance = new FirebaseDatabase();

        private readonly object _gate = new object();
        private JsonNode _root;

        private FirebaseDatabase()
        {
        }

        public static FirebaseDatabase DefaultInstance => _defaultInstance;

        public DatabaseReference RootReference => new DatabaseReference(this, new string[0]);

        /// <summary>A reference to a slash-separated path; empty parts are ignored.</summary>
        public DatabaseReference GetReference(string path)
        {
            var keys = (path ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            return new DatabaseReference(this, keys);
        }

        /// <summary>The JSON at the path, or null where nothing is stored.</summary>
        internal string Read(string[] keys)
        {
            lock (_gate)
            {
                var node = _root;
                foreach (var key in keys)
                {
                    node = (node as JsonObject)?[key];
                    if (node == null) return null;
                }
                return node?.ToJsonString();
            }
        }

        /// <summary>Puts the value at the path, making the objects on the way; null removes it.</summary>
        internal void Write(string[] keys, JsonNode value)
        {
            lock (_gate)
            {
                if (keys.Length == 0)
                {
                    _root = value;
                    return;
                }
                if (!(_root is JsonObject))
                {
                    if (value == null) return;
                    _root = new JsonObject();
                }
                var parent = (JsonObject)_root;
                for (var i = 0; i < keys.Length - 1; i++)
                {
                    if (!(parent[keys[i]] is JsonObject child))
                    {
                        if (value == null) return;
                        child = new JsonObject();
                        parent[keys[i]] = child;
                    }
                    parent = child;
                }
                if (value == null) parent.Remove(keys[keys.Length - 1]);
                else parent[keys[keys.Length - 1]] = value;
            }
        }
    }

    /// <summary>A place in the database tree.</summary>
    public sealed class DatabaseReference
    {
        private readonly FirebaseDatabase _database;
        private readonly string[] _keys;

        internal DatabaseReference(FirebaseDatabase database, string[] keys)
        {
            _database = database;
            _keys = keys;
        }

        /// <summary>Reads what is stored here now.</summary>
        public Task<DataSnapshot> GetValueAsync()
        {
            return Task.FromResult(new DataSnapshot(_database.Read(_keys)));
        }

        /// <summary>Replaces what is stored here with the given JSON; malformed JSON faults the task.</summary>
        public Task SetRawJsonValueAsync(string jsonValue)
        {
            try
            {
                var value = jsonValue == null ? null : JsonNode.Parse(jsonValue);
                _database.Write(_keys, value);
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }
    }

    /// <summary>What a read found.</summary>
    public sealed class DataSnapshot
    {
        private readonly string _json;

        internal DataSnapshot(string json)
        {
            _json = json;
        }

        /// <summary>The JSON read, or null where nothing was stored.</summary>
        public string GetRawJsonValue() => _json;
    }
}

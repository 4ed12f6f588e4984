// Stand-in for Firebase.Database (Firebase Realtime Database SDK): DataSnapshot, MutableData and the JSON tree they read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    public class DataSnapshot
    {
        readonly DatabaseReference reference;
        readonly object node;

        internal DataSnapshot(DatabaseReference reference, object node)
        {
            this.reference = reference;
            this.node = node;
        }

        public DatabaseReference Reference { get { return reference; } }
        public string Key { get { return reference.Key; } }
        public object Value { get { return Tree.Out(node); } }
        public bool Exists { get { return node != null; } }
        public bool HasChildren { get { return node is Dictionary<string, object>; } }
        public long ChildrenCount { get { return Tree.Keys(node).Count(); } }

        public IEnumerable<DataSnapshot> Children
        {
            get { return Tree.Keys(node).Select(k => Child(k)).ToList(); }
        }

        public DataSnapshot Child(string path)
        {
            return new DataSnapshot(reference.Child(path), Tree.Get(node, Tree.Split(path)));
        }

        public bool HasChild(string path)
        {
            return Tree.Get(node, Tree.Split(path)) != null;
        }

        public string GetRawJsonValue()
        {
            return node == null ? null : Tree.Json(node);
        }
    }

    // The copy of a node a transaction handler edits; children share the copy.
    public class MutableData
    {
        class Holder { public object Root; }

        readonly Holder holder;
        readonly string[] path;
        readonly string key;

        internal MutableData(object root, string key) : this(new Holder { Root = root }, new string[0], key) { }

        MutableData(Holder holder, string[] path, string key)
        {
            this.holder = holder;
            this.path = path;
            this.key = key;
        }

        internal object Root { get { return holder.Root; } }

        public string Key { get { return key; } }

        public object Value
        {
            get { return Tree.Out(Tree.Get(holder.Root, path)); }
            set { holder.Root = Tree.Set(holder.Root, path, 0, Tree.In(value)); }
        }

        public bool HasChildren { get { return Tree.Get(holder.Root, path) is Dictionary<string, object>; } }
        public long ChildrenCount { get { return Tree.Keys(Tree.Get(holder.Root, path)).Count(); } }

        public IEnumerable<MutableData> Children
        {
            get { return Tree.Keys(Tree.Get(holder.Root, path)).Select(k => Child(k)).ToList(); }
        }

        public MutableData Child(string childPath)
        {
            string[] more = Tree.Split(childPath);
            return new MutableData(holder, path.Concat(more).ToArray(), more.Length > 0 ? more[more.Length - 1] : key);
        }

        public bool HasChild(string childPath)
        {
            return Tree.Get(holder.Root, path.Concat(Tree.Split(childPath)).ToArray()) != null;
        }
    }

    // Nodes: null, long, double, bool, string, or a non-empty Dictionary<string, object>.
    // A node in the tree is never changed in place: writes copy the dictionaries along the path.
    static class Tree
    {
        static readonly Regex IntKey = new Regex(@"^-?0*\d{1,10}$");
        static readonly Regex ArrayKey = new Regex(@"^(0|[1-9]\d*)$");

        public static string[] Split(string path)
        {
            return (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static object Get(object node, string[] path)
        {
            foreach (string k in path)
            {
                var dic = node as Dictionary<string, object>;
                if (dic == null || !dic.TryGetValue(k, out node))
                    return null;
            }
            return node;
        }

        public static object Set(object node, string[] path, int i, object value)
        {
            if (i == path.Length)
                return value;
            var old = node as Dictionary<string, object>;
            var dic = old == null ? new Dictionary<string, object>() : new Dictionary<string, object>(old);
            object child;
            dic.TryGetValue(path[i], out child);
            child = Set(child, path, i + 1, value);
            if (child == null)
                dic.Remove(path[i]);
            else
                dic[path[i]] = child;
            return dic.Count == 0 ? null : dic;
        }

        // Firebase's key order: integer keys first by value, then the rest as strings.
        public static IEnumerable<string> Keys(object node)
        {
            var dic = node as Dictionary<string, object>;
            if (dic == null)
                return Enumerable.Empty<string>();
            return dic.Keys.OrderBy(k => k, Comparer<string>.Create(Compare));
        }

        static int Compare(string a, string b)
        {
            long ia = 0, ib = 0;
            bool aInt = IntKey.IsMatch(a) && long.TryParse(a, out ia) && ia >= int.MinValue && ia <= int.MaxValue;
            bool bInt = IntKey.IsMatch(b) && long.TryParse(b, out ib) && ib >= int.MinValue && ib <= int.MaxValue;
            if (aInt && bInt)
                return ia != ib ? ia.CompareTo(ib) : a.Length.CompareTo(b.Length);
            if (aInt != bInt)
                return aInt ? -1 : 1;
            return string.CompareOrdinal(a, b);
        }

        public static long Now()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        // A value the game hands in -> a node (ServerValue.Timestamp becomes the time of the write).
        public static object In(object v)
        {
            if (v == null || v is string || v is bool)
                return v;
            if (v is JToken)
                return InJson((JToken)v);
            if (v is int || v is long || v is short || v is byte || v is sbyte || v is uint || v is ushort || v is ulong)
                return Convert.ToInt64(v);
            if (v is float || v is double || v is decimal)
            {
                double d = Convert.ToDouble(v);
                if (d == Math.Floor(d) && Math.Abs(d) < 9e15)
                    return (long)d;
                return d;
            }
            var map = v as IDictionary;
            if (map != null)
            {
                // In this stub, ServerValue.Timestamp becomes this machine's clock at the time of
                // the write, whereas with Firebase the server fills in its own time.
                if (map.Count == 1 && map.Contains(".sv") && "timestamp".Equals(map[".sv"]))
                    return Now();
                var dic = new Dictionary<string, object>();
                foreach (DictionaryEntry e in map)
                {
                    object child = In(e.Value);
                    if (child != null)
                        dic[e.Key.ToString()] = child;
                }
                return dic.Count == 0 ? null : dic;
            }
            var list = v as IEnumerable;
            if (list != null)
            {
                var dic = new Dictionary<string, object>();
                int i = 0;
                foreach (object item in list)
                {
                    object child = In(item);
                    if (child != null)
                        dic[i.ToString(CultureInfo.InvariantCulture)] = child;
                    i++;
                }
                return dic.Count == 0 ? null : dic;
            }
            throw new ArgumentException("Invalid type " + v.GetType() + " for a database value");
        }

        static object InJson(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Object:
                    var dic = new Dictionary<string, object>();
                    foreach (var p in ((JObject)t).Properties())
                        dic[p.Name] = p.Value;
                    return In(dic);
                case JTokenType.Array:
                    return In(((JArray)t).ToList());
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return In(((JValue)t).Value);
            }
        }

        public static object Parse(string json)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
                return InJson(JToken.ReadFrom(reader));
        }

        // A node -> the value a snapshot hands out: objects with keys 0..n as List<object>, others as Dictionary.
        public static object Out(object node)
        {
            var dic = node as Dictionary<string, object>;
            if (dic == null)
                return node;
            if (dic.Keys.All(k => ArrayKey.IsMatch(k) && k.Length < 10))
            {
                int max = dic.Keys.Max(k => int.Parse(k, CultureInfo.InvariantCulture));
                if (max < 2 * dic.Count)
                {
                    var list = new List<object>(new object[max + 1]);
                    foreach (var e in dic)
                        list[int.Parse(e.Key, CultureInfo.InvariantCulture)] = Out(e.Value);
                    return list;
                }
            }
            var result = new Dictionary<string, object>();
            foreach (string k in Keys(dic))
                result[k] = Out(dic[k]);
            return result;
        }

        public static string Json(object node)
        {
            return ToJToken(Out(node)).ToString(Formatting.None);
        }

        static JToken ToJToken(object v)
        {
            var dic = v as Dictionary<string, object>;
            if (dic != null)
                return new JObject(dic.Select(e => new JProperty(e.Key, ToJToken(e.Value))));
            var list = v as List<object>;
            if (list != null)
                return new JArray(list.Select(ToJToken));
            return v == null ? JValue.CreateNull() : new JValue(v);
        }

        public static bool Same(object a, object b)
        {
            var da = a as Dictionary<string, object>;
            var db = b as Dictionary<string, object>;
            if (da == null || db == null)
                return Equals(a, b);
            if (ReferenceEquals(da, db))
                return true;
            if (da.Count != db.Count)
                return false;
            foreach (var e in da)
            {
                object other;
                if (!db.TryGetValue(e.Key, out other) || !Same(e.Value, other))
                    return false;
            }
            return true;
        }
    }
}

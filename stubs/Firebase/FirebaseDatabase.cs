// Stand-in for Firebase.Database (Firebase Realtime Database SDK): a JSON tree in memory, kept in a file in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        static FirebaseDatabase instance;

        public static FirebaseDatabase DefaultInstance
        {
            get
            {
                if (instance == null)
                    instance = new FirebaseDatabase();
                return instance;
            }
        }

        // Stand-in only: forget the in-memory tree, so the next use loads the file again (tests).
        public static void Reset()
        {
            instance = null;
        }

        class Listener
        {
            public DatabaseReference Ref;
            public Delegate Handler;
            public bool Active = true;
        }

        readonly string file;
        object root;
        readonly List<Listener> listeners = new List<Listener>();
        readonly Queue<Action> transactions = new Queue<Action>();
        bool inTransaction;

        FirebaseDatabase()
        {
            file = Path.Combine(UnityEngine.Application.persistentDataPath, "firebase-db.json");

            string seed = Environment.GetEnvironmentVariable("JIGSAW_SEED");
            if (string.IsNullOrEmpty(seed))
                seed = Path.Combine(AppContext.BaseDirectory, "firebase-seed.json");

            // The tree starts from the saved file, else the seed file, else empty with a null
            // root. The SDK takes its data from the server instead.
            if (File.Exists(file))
                root = Tree.Parse(File.ReadAllText(file));
            else if (File.Exists(seed))
                root = Tree.Parse(File.ReadAllText(seed));
        }

        public DatabaseReference RootReference
        {
            get { return new DatabaseReference(this, new string[0]); }
        }

        public DatabaseReference GetReference(string path)
        {
            return RootReference.Child(path);
        }

        internal object Get(string[] path)
        {
            return Tree.Get(root, path);
        }

        internal void Write(IList<KeyValuePair<string[], object>> writes)
        {
            object old = root;
            foreach (var w in writes)
                root = Tree.Set(root, w.Key, 0, w.Value);

            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, root == null ? "null" : Tree.Json(root));

            foreach (var l in listeners.ToList())
            {
                string[] lp = l.Ref.Path;
                if (!writes.Any(w => Related(lp, w.Key)))
                    continue;
                object before = Tree.Get(old, lp);
                object after = Tree.Get(root, lp);
                if (Tree.Same(before, after))
                    continue;

                var onValue = l.Handler as EventHandler<ValueChangedEventArgs>;
                if (onValue != null)
                {
                    var args = new ValueChangedEventArgs(new DataSnapshot(l.Ref, after));
                    Post(l, () => onValue(l.Ref, args));
                }
                var onRemoved = l.Handler as EventHandler<ChildChangedEventArgs>;
                if (onRemoved != null)
                {
                    var now = after as Dictionary<string, object>;
                    foreach (string k in Tree.Keys(before))
                    {
                        if (now != null && now.ContainsKey(k))
                            continue;
                        var args = new ChildChangedEventArgs(new DataSnapshot(l.Ref.Child(k), Tree.Get(before, new[] { k })), null);
                        Post(l, () => onRemoved(l.Ref, args));
                    }
                }
            }
        }

        static bool Related(string[] a, string[] b)
        {
            int n = Math.Min(a.Length, b.Length);
            for (int i = 0; i < n; i++)
            {
                if (a[i] != b[i])
                    return false;
            }
            return true;
        }

        // Events run later on the caller's scheduler (the engine's frame loop), in order.
        static void Post(Listener l, Action action)
        {
            Task.Factory.StartNew(() =>
            {
                if (!l.Active)
                    return;
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Current);
        }

        internal void AddValueChanged(DatabaseReference r, EventHandler<ValueChangedEventArgs> handler)
        {
            var l = new Listener { Ref = r, Handler = handler };
            listeners.Add(l);
            var args = new ValueChangedEventArgs(new DataSnapshot(r, Get(r.Path)));
            Post(l, () => handler(r, args));
        }

        internal void AddChildRemoved(DatabaseReference r, EventHandler<ChildChangedEventArgs> handler)
        {
            listeners.Add(new Listener { Ref = r, Handler = handler });
        }

        internal void RemoveListener(DatabaseReference r, Delegate handler)
        {
            var l = listeners.FirstOrDefault(x => x.Handler.Equals(handler) && x.Ref.Path.SequenceEqual(r.Path));
            if (l != null)
            {
                l.Active = false;
                listeners.Remove(l);
            }
        }

        // A transaction started inside another one's handler runs after that one is written.
        internal Task<DataSnapshot> RunTransaction(DatabaseReference r, Func<MutableData, TransactionResult> handler)
        {
            var tcs = new TaskCompletionSource<DataSnapshot>(TaskCreationOptions.RunContinuationsAsynchronously);
            transactions.Enqueue(() =>
            {
                TransactionResult result;
                try
                {
                    // The handler runs exactly once, with the value stored now. The SDK may call
                    // it several times, first with a cached or null value and again when the
                    // server's value differs.
                    result = handler(new MutableData(Get(r.Path), r.Key));
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                    return;
                }
                if (result.IsSuccess)
                    Write(new[] { new KeyValuePair<string[], object>(r.Path, result.Data.Root) });
                tcs.SetResult(new DataSnapshot(r, Get(r.Path)));
            });
            if (!inTransaction)
            {
                inTransaction = true;
                try
                {
                    while (transactions.Count > 0)
                        transactions.Dequeue()();
                }
                finally
                {
                    inTransaction = false;
                }
            }
            return tcs.Task;
        }
    }

    public class DatabaseReference
    {
        readonly FirebaseDatabase db;
        internal readonly string[] Path;

        internal DatabaseReference(FirebaseDatabase db, string[] path)
        {
            this.db = db;
            Path = path;
        }

        public string Key { get { return Path.Length == 0 ? null : Path[Path.Length - 1]; } }
        public DatabaseReference Parent { get { return Path.Length == 0 ? null : new DatabaseReference(db, Path.Take(Path.Length - 1).ToArray()); } }
        public DatabaseReference Root { get { return new DatabaseReference(db, new string[0]); } }

        public DatabaseReference Child(string path)
        {
            return new DatabaseReference(db, Path.Concat(Tree.Split(path)).ToArray());
        }

        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add { db.AddValueChanged(this, value); }
            remove { db.RemoveListener(this, value); }
        }

        public event EventHandler<ChildChangedEventArgs> ChildRemoved
        {
            add { db.AddChildRemoved(this, value); }
            remove { db.RemoveListener(this, value); }
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            return Task.FromResult(new DataSnapshot(this, db.Get(Path)));
        }

        public Task SetValueAsync(object value)
        {
            db.Write(new[] { new KeyValuePair<string[], object>(Path, Tree.In(value)) });
            return Task.CompletedTask;
        }

        public Task SetRawJsonValueAsync(string json)
        {
            db.Write(new[] { new KeyValuePair<string[], object>(Path, Tree.Parse(json)) });
            return Task.CompletedTask;
        }

        public Task UpdateChildrenAsync(IDictionary<string, object> update)
        {
            db.Write(update.Select(e => new KeyValuePair<string[], object>(Path.Concat(Tree.Split(e.Key)).ToArray(), Tree.In(e.Value))).ToList());
            return Task.CompletedTask;
        }

        public Task RemoveValueAsync()
        {
            return SetValueAsync(null);
        }

        public Task<DataSnapshot> RunTransaction(Func<MutableData, TransactionResult> transaction)
        {
            return db.RunTransaction(this, transaction);
        }

        public override string ToString()
        {
            return "/" + string.Join("/", Path);
        }
    }

    public class TransactionResult
    {
        internal bool IsSuccess;
        internal MutableData Data;

        public static TransactionResult Success(MutableData resultData)
        {
            return new TransactionResult { IsSuccess = true, Data = resultData };
        }

        public static TransactionResult Abort()
        {
            return new TransactionResult();
        }
    }

    public static class ServerValue
    {
        public static readonly object Timestamp = new Dictionary<string, object> { { ".sv", "timestamp" } };
    }

    public class DatabaseError
    {
        public int Code { get; private set; }
        public string Message { get; private set; }
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(DataSnapshot snapshot)
        {
            Snapshot = snapshot;
        }

        public DataSnapshot Snapshot { get; private set; }
        /// <summary>
        /// This is always null in this stub, since no listener is ever refused. The SDK sets it
        /// when a listener is cancelled, for example by security rules.
        /// </summary>
        public DatabaseError DatabaseError { get; private set; }
    }

    public class ChildChangedEventArgs : EventArgs
    {
        public ChildChangedEventArgs(DataSnapshot snapshot, string previousChildName)
        {
            Snapshot = snapshot;
            PreviousChildName = previousChildName;
        }

        public DataSnapshot Snapshot { get; private set; }
        public string PreviousChildName { get; private set; }
        public DatabaseError DatabaseError { get; private set; }
    }
}

// Stand-in for Firebase.Auth (Firebase Authentication SDK): anonymous and Facebook users, kept in auth.json in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Firebase
{
    public class FirebaseException : Exception
    {
        public FirebaseException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }
}

namespace Firebase.Auth
{
    public class FirebaseAuth
    {
        static FirebaseAuth instance;

        public static FirebaseAuth DefaultInstance
        {
            get
            {
                if (instance == null)
                    instance = new FirebaseAuth();
                return instance;
            }
        }

        // Stand-in only: forget the loaded state, so the next use reads auth.json again (tests).
        public static void Reset()
        {
            instance = null;
        }

        class State
        {
            public string Current;
            public string Anonymous;
            public Dictionary<string, string> Facebook = new Dictionary<string, string>();
        }

        readonly string file;
        readonly State state;

        FirebaseAuth()
        {
            file = Path.Combine(UnityEngine.Application.persistentDataPath, "auth.json");
            state = File.Exists(file) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(file)) : new State();
        }

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(state, Formatting.Indented));
        }

        static string NewId()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 28);
        }

        internal bool IsAnonymous(string uid)
        {
            return !state.Facebook.ContainsValue(uid);
        }

        static Task<FirebaseUser> Fail(int code, string message)
        {
            return Task.FromException<FirebaseUser>(new FirebaseException(code, message));
        }

        public FirebaseUser CurrentUser
        {
            get { return state.Current == null ? null : new FirebaseUser(this, state.Current); }
        }

        public Task<FirebaseUser> SignInAnonymouslyAsync()
        {
            if (state.Current == null || !IsAnonymous(state.Current))
            {
                // After a sign-out or a Facebook sign-in, this stub brings back the saved
                // anonymous uid. Firebase creates a new anonymous account once the old one has
                // been signed out.
                if (state.Anonymous == null || !IsAnonymous(state.Anonymous))
                    state.Anonymous = NewId();
                state.Current = state.Anonymous;
                Save();
            }
            return Task.FromResult(CurrentUser);
        }

        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            if (credential.FacebookId == null)
                return Fail(4, "The supplied auth credential is malformed or has expired.");
            string uid;
            if (!state.Facebook.TryGetValue(credential.FacebookId, out uid))
            {
                uid = NewId();
                state.Facebook[credential.FacebookId] = uid;
            }
            state.Current = uid;
            Save();
            return Task.FromResult(CurrentUser);
        }

        internal Task<FirebaseUser> Link(string uid, Credential credential)
        {
            if (credential.FacebookId == null)
                return Fail(4, "The supplied auth credential is malformed or has expired.");
            string owner;
            if (state.Facebook.TryGetValue(credential.FacebookId, out owner) && owner != uid)
                return Fail(10, "This credential is already associated with a different user account.");
            if (!IsAnonymous(uid))
                return Fail(15, "User has already been linked to the given provider.");
            state.Facebook[credential.FacebookId] = uid;
            Save();
            return Task.FromResult(new FirebaseUser(this, uid));
        }

        public void SignOut()
        {
            state.Current = null;
            Save();
        }
    }

    public class FirebaseUser
    {
        readonly FirebaseAuth auth;

        internal FirebaseUser(FirebaseAuth auth, string uid)
        {
            this.auth = auth;
            UserId = uid;
        }

        public string UserId { get; private set; }
        public bool IsAnonymous { get { return auth.IsAnonymous(UserId); } }

        public Task<FirebaseUser> LinkWithCredentialAsync(Credential credential)
        {
            return auth.Link(UserId, credential);
        }
    }

    public class Credential
    {
        internal string FacebookId;

        public string Provider { get { return "facebook.com"; } }
    }

    public static class FacebookAuthProvider
    {
        const string Prefix = "fbtoken:";

        /// <summary>
        /// Here only a token of the form fbtoken:ID gives a usable credential, and ID is taken as
        /// the Facebook user. The SDK takes any access token as it is and checks it with Facebook
        /// at sign-in.
        /// </summary>
        public static Credential GetCredential(string accessToken)
        {
            bool valid = accessToken != null && accessToken.StartsWith(Prefix) && accessToken.Length > Prefix.Length;
            return new Credential { FacebookId = valid ? accessToken.Substring(Prefix.Length) : null };
        }
    }
}

/*
 * Signs the player in with Firebase Auth, either anonymously or with a Facebook token, and then
 * logs that Firebase user ID into the game database under a Type_Login that records how the
 * sign-in happened. Start waits for the Facebook SDK, the game DB and the downloader before it
 * marks the title ready, and it skips that step if a login has already begun. The Facebook path
 * reads the Graph profile into FacebookUserInfo. It then either links the credential to the
 * current anonymous user or signs in with it. Every successful path ends in Login_GameDB.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using Firebase.Auth;

public delegate void Delegate_Facebook_Login_Fail();

// Sign-in (guest = Firebase anonymous user, or Facebook), then the user's login in the game DB.
public class Manager_GameLogin : MonoBehaviour
{
    /// <summary>
    /// Holds the instance that ran Awake first, and is null until some Awake has run.
    /// </summary>
    public static Manager_GameLogin Instance
    {
        get
        {
            return m_this;
        }
    }
    private static Manager_GameLogin m_this = null;

    public Facebook_UserInfo FacebookUserInfo = new Facebook_UserInfo();

    /// <summary>
    /// Either login entry point sets this flag. Once it is set, Start no longer calls Set_Ready,
    /// even if the login began while Start was still waiting.
    /// </summary>
    bool isLoginStarted = false;

    /// <summary>
    /// All three Facebook types count, including the two link results. The value is read from
    /// Document's user info, not from Manager_GameDB.User.
    /// </summary>
    public bool IsFacebookLogin
    {
        get
        {
            Type_Login type = Document.Instance.UserInfo.TypeLogin;
            return type == Type_Login.Facebook || type == Type_Login.Facebook_Link_First || type == Type_Login.Facebook_Link_Already;
        }
    }

    FirebaseAuth Auth
    {
        get
        {
            return FirebaseAuth.DefaultInstance;
        }
    }

    void Awake()
    {
        // A later instance leaves m_this pointing at the first one.
        if (Instance != null)
            return;
        m_this = this;
    }

    // Ready (Facebook initialized, server info read, title content checked): the title logs in the way the player last did.
    IEnumerator Start()
    {
        FB.Init();
        // FB.Init is called without callbacks, so readiness is polled each frame, together with
        // the game DB's IsReady.
        yield return new WaitUntil(() => FB.IsInitialized && Manager_GameDB.Instance.IsReady);

        if (Control_Title.Instance != null)
        {
            yield return new WaitUntil(() => Manager_New_Downloader.Instance.IsComplete);
            if (!isLoginStarted)
                Control_Title.Instance.Set_Ready();
        }
    }

    public void Login_Anonymously(bool isSignOut)
    {
        isLoginStarted = true;
        // Signing out first drops the current Firebase user before the anonymous sign-in is
        // requested.
        if (isSignOut)
            Auth.SignOut();

        Auth.SignInAnonymouslyAsync().ContinueWith(task =>
        {
            // A failed sign-in is only logged. Nothing reaches the caller, and isLoginStarted
            // stays true.
            if (task.IsFaulted)
            {
                Debug.LogError("SignInAnonymously fail : " + task.Exception);
                return;
            }
            Login_GameDB(task.Result.UserId, Type_Login.Anomymous);
        });
    }

    public void Login_Facebook(Action success, Delegate_Facebook_Login_Fail fail)
    {
        isLoginStarted = true;
        FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email" }, result =>
        {
            // A missing session, a cancel and an error all lead to the same fail callback.
            if (!FB.IsLoggedIn || result.Cancelled || !string.IsNullOrEmpty(result.Error))
            {
                if (fail != null)
                    fail();
                return;
            }

            FB.API("/me?fields=id,name,email,picture", HttpMethod.GET, graph =>
            {
                if (!string.IsNullOrEmpty(graph.Error))
                {
                    if (fail != null)
                        fail();
                    return;
                }
                // JsonUtility fills only the fields whose names match the Graph keys: id, name,
                // email and picture.data.url.
                FacebookUserInfo = JsonUtility.FromJson<Facebook_UserInfo>(graph.RawResult);
                // The Firebase sign-in is only started here, and success runs without waiting for
                // it. If that sign-in later fails, fail is called as well, so a caller can receive
                // both callbacks.
                Login_Firebase_Facebook(FacebookAuthProvider.GetCredential(AccessToken.CurrentAccessToken.TokenString), fail);
                if (success != null)
                    success();
            });
        });
    }

    // A guest links Facebook to its user (the +500 reward once, by GLR); if that Facebook account already has a user, it is restored.
    void Login_Firebase_Facebook(Credential credential, Delegate_Facebook_Login_Fail fail)
    {
        DB_User user = Manager_GameDB.Instance.User;
        // Any user that is not both anonymous and currently signed in to Firebase signs in
        // directly, with the type Facebook.
        if (user.LoginType != Type_Login.Anomymous || Auth.CurrentUser == null)
        {
            SignIn_Facebook(credential, Type_Login.Facebook, fail);
            return;
        }

        // The link type is chosen before linking. When GLR is already set it gives
        // Facebook_Link_Already, otherwise Facebook_Link_First.
        Type_Login typeLink = user.User_Statistics.GLR ? Type_Login.Facebook_Link_Already : Type_Login.Facebook_Link_First;
        Auth.CurrentUser.LinkWithCredentialAsync(credential).ContinueWith(task =>
        {
            // If the link fails for any reason, the code signs in with the same credential and
            // always types it Facebook_Link_Already, whatever GLR was.
            if (task.IsFaulted)
                SignIn_Facebook(credential, Type_Login.Facebook_Link_Already, fail);
            else
                Login_GameDB(task.Result.UserId, typeLink);
        });
    }

    void SignIn_Facebook(Credential credential, Type_Login typeLogin, Delegate_Facebook_Login_Fail fail)
    {
        Auth.SignInWithCredentialAsync(credential).ContinueWith(task =>
        {
            if (task.IsFaulted)
            {
                Debug.LogError("SignInWithCredential fail : " + task.Exception);
                if (fail != null)
                    fail();
                return;
            }
            Login_GameDB(task.Result.UserId, typeLogin);
        });
    }

    void Login_GameDB(string userID, Type_Login typeLogin)
    {
        DB_User user = Manager_GameDB.Instance.User;
        if (user.DBRef != null)   // logged in before: a new user object
        {
            // The old user is released first. The new object is stored back into
            // Manager_GameDB.User, so later readers see the replacement.
            user.Release();
            user = Manager_GameDB.Instance.User = new DB_User();
        }
        user.Init(Manager_GameDB.Instance, userID);
        // Anonymous logins carry no Facebook data. Every other type passes the most recent Graph
        // result held in FacebookUserInfo.
        user.Login(new Data_LoginInfo() { TypeLogin = typeLogin, FBUserInfo = typeLogin == Type_Login.Anomymous ? null : FacebookUserInfo });
    }

    public void FBLogout()
    {
        // Only the Facebook session ends here; the Firebase user and the game DB login are left as
        // they are.
        FB.LogOut();
    }
}

/// <summary>
/// This is the payload handed to DB_User.Login, built in Login_GameDB.
/// </summary>
public class Data_LoginInfo
{
    public Type_Login TypeLogin = Type_Login.None;
    public Facebook_UserInfo FBUserInfo = null;
}

// Graph "/me?fields=id,name,email,picture"
[Serializable]
public class Facebook_UserInfo
{
    /// <summary>
    /// The field names must match the Graph JSON keys, or JsonUtility leaves them at their
    /// defaults.
    /// </summary>
    public string id = string.Empty;
    public string name = string.Empty;
    public string email = string.Empty;
    /// <summary>
    /// The nested picture, data and url classes mirror the shape of Graph's picture object.
    /// </summary>
    public Data_Picture picture = new Data_Picture();

    [Serializable]
    public class Data_Picture
    {
        public Data_Url data = new Data_Url();
    }

    [Serializable]
    public class Data_Url
    {
        public string url = string.Empty;
    }
}

// Stand-in for Firebase.Analytics (Firebase Analytics SDK): each call prints one line `analytics EVENT key=value ...`.
using System;
using System.Globalization;
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string Name;
        internal readonly string Text;

        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Text = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            Name = parameterName;
            Text = parameterValue.ToString(CultureInfo.InvariantCulture);
        }

        public Parameter(string parameterName, double parameterValue)
        {
            Name = parameterName;
            Text = parameterValue.ToString("R", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// The real Firebase Analytics batches events for upload and prints nothing to the console. In
    /// this stub every method only writes one console line, with no checks on names or values.
    /// </summary>
    public static class FirebaseAnalytics
    {
        public const string EventLogin = "login";
        public const string EventSignUp = "sign_up";
        public const string EventShare = "share";
        public const string EventSelectContent = "select_content";
        public const string EventViewItemList = "view_item_list";
        public const string ParameterSignUpMethod = "sign_up_method";
        public const string ParameterContentType = "content_type";
        public const string ParameterItemId = "item_id";
        public const string ParameterItemCategory = "item_category";
        public const string UserPropertySignUpMethod = "sign_up_method";

        public static void LogEvent(string name)
        {
            Console.WriteLine("analytics " + name);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Console.WriteLine("analytics " + name + string.Concat(parameters.Select(p => " " + p.Name + "=" + p.Text)));
        }

        public static void SetUserId(string userId)
        {
            Console.WriteLine("analytics set_user_id id=" + userId);
        }

        public static void SetUserProperty(string name, string property)
        {
            Console.WriteLine("analytics set_user_property " + name + "=" + property);
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Console.WriteLine("analytics screen_view screen=" + screenName + (screenClass == null ? "" : " class=" + screenClass));
        }
    }
}

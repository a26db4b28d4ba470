// Stand-in for android.content: the app's context (granting the permissions its manifest names, its package, resources and system services, starting activities), intents with their extras and the link they view, and the app's string resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Views;

namespace Android.Content
{
    /// <summary>
    /// Here a context is the app's context and any activity's context at once: its permissions, its
    /// window manager and the activities it starts all come from this one object.
    /// </summary>
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        private static readonly Lazy<string> packageName = new Lazy<string>(() =>
            XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root.Attribute("package").Value);

        private readonly HashSet<string> grantedPermissions;
        private readonly WindowManager windowManager = new WindowManager();

        public Context(params string[] grantedPermissions)
        {
            this.grantedPermissions = new HashSet<string>(grantedPermissions);
        }

        /// <summary>
        /// Gives back this same context, where Android gives the app's single application context,
        /// which is usually a different object from an activity.
        /// </summary>
        public Context ApplicationContext
        {
            get { return this; }
        }

        /// <summary>
        /// The package the app's manifest declares.
        /// </summary>
        public string PackageName
        {
            get { return packageName.Value; }
        }

        public Resources Resources
        {
            get { return Resources.App; }
        }

        public string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        public Permission CheckCallingOrSelfPermission(string permission)
        {
            // A permission counts as granted only if it was passed to this context's constructor,
            // where Android asks the system for the app's granted state.
            return grantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            // Only the window and notification services are known here, and any other name gives
            // null, even one Android serves.
            return name == "window" ? windowManager : name == NotificationService ? NotificationManager.Device : null;
        }

        /// <summary>
        /// Creates the activity the intent names and runs its OnCreate with the intent.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            ((Activity)Activator.CreateInstance(intent.Component)).Create(intent);
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        private readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        /// <summary>
        /// The context is ignored and only the activity type is kept.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        /// <summary>
        /// The activity class the intent starts.
        /// </summary>
        public Type Component { get; private set; }

        public ActivityFlags Flags { get; private set; }

        /// <summary>
        /// The link the intent views, as text.
        /// </summary>
        public string DataString { get; private set; }

        public Intent SetData(Android.Net.Uri data)
        {
            DataString = data.ToString();
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            return extras.TryGetValue(name, out var value) ? value as string : null;
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            return extras.TryGetValue(name, out var value) && value is int number ? number : defaultValue;
        }

        public bool GetBooleanExtra(string name, bool defaultValue)
        {
            return extras.TryGetValue(name, out var value) && value is bool flag ? flag : defaultValue;
        }

        public override string ToString()
        {
            // Lists each extra with its value, where Android prints only that extras exist.
            return "Intent { cmp=" + Component.Name + " flg=0x" + ((int)Flags).ToString("x") + " " + string.Join(" ", extras.Select(extra => extra.Key + "=" + extra.Value)) + " }";
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// The app's string and colour resources: each id of the app's Resource class (named by its ResourceDesignerAttribute) with the value of the same name in Resources/values/*.xml beside the app.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources App = new Resources();

        private readonly Lazy<Dictionary<int, string>> strings = new Lazy<Dictionary<int, string>>(() => LoadValues("string", "String"));
        private readonly Lazy<Dictionary<int, string>> colors = new Lazy<Dictionary<int, string>>(() => LoadValues("color", "Color"));

        public string GetString(int id)
        {
            // An id with no loaded string throws KeyNotFoundException here, where Android throws
            // Resources.NotFoundException.
            return strings.Value[id];
        }

        /// <summary>
        /// The colour as ARGB: #RRGGBB is opaque.
        /// </summary>
        public int GetColor(int id)
        {
            var hex = colors.Value[id].TrimStart('#');
            // Only the six- and eight-digit forms are read as Android reads them, not the short
            // #RGB and #ARGB forms.
            return unchecked((int)(Convert.ToUInt32(hex, 16) | (hex.Length == 6 ? 0xFF000000 : 0)));
        }

        private static Dictionary<int, string> LoadValues(string name, string type)
        {
            var values = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "values"), "*.xml")
                .SelectMany(file => XDocument.Load(file).Root.Elements(name))
                .ToDictionary(element => element.Attribute("name").Value, element => element.Value);
            var resources = new Dictionary<int, string>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (Runtime.ResourceDesignerAttribute designer in assembly.GetCustomAttributes(typeof(Runtime.ResourceDesignerAttribute), false))
                {
                    foreach (var field in assembly.GetType(designer.FullName).GetNestedType(type).GetFields())
                    {
                        resources[(int)field.GetValue(null)] = values[field.Name];
                    }
                }
            }
            return resources;
        }
    }
}

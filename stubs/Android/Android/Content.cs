// Stand-in for android.content: the app's context, granting the permissions its manifest names and serving the window service.
using System.Collections.Generic;
using Android.Content.PM;
using Android.Views;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        private readonly HashSet<string> grantedPermissions;
        private readonly WindowManager windowManager = new WindowManager();

        public Context(params string[] grantedPermissions)
        {
            this.grantedPermissions = new HashSet<string>(grantedPermissions);
        }

        public Context ApplicationContext
        {
            get { return this; }
        }

        public Permission CheckCallingOrSelfPermission(string permission)
        {
            return grantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            return name == "window" ? windowManager : null;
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

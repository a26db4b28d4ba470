// Stand-in for Firebase Instance ID: the registration token of this install (one a run here), and the service told when it is refreshed.
using System;

namespace Firebase.Iid
{
    public class FirebaseInstanceIdService : Android.App.Service
    {
        public virtual void OnTokenRefresh()
        {
        }
    }

    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        public string Token { get; private set; } = Guid.NewGuid().ToString("N");
    }
}

// Stand-in for Android.Runtime: the Java-object marker and JavaCast, here a plain cast since every Java object is a managed one.
namespace Android.Runtime
{
    public interface IJavaObject
    {
    }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            return (TResult)instance;
        }
    }
}

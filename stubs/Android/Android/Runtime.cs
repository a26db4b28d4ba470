// Stand-in for Android.Runtime: the Java-object marker and JavaCast, here a plain cast since every Java object is a managed one; the attribute naming an assembly's Resource class.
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

    /// <summary>
    /// Names the assembly's Resource class, whose nested classes hold the resource ids.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : System.Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; private set; }
        public bool IsApplication { get; set; }
    }
}

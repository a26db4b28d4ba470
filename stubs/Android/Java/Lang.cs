// Stand-in for java.lang: the base of Java-side objects and the error a missing Java method raises.
namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject
    {
    }

    public class NoSuchMethodError : System.Exception
    {
    }
}

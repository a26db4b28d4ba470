// Stand-in for Java.Interop's JNI byte-array calls: a Java byte array is a pinned managed array, and its reference the handle that pins it.
using System;
using System.Runtime.InteropServices;

namespace Java.Interop
{
    public struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }
    }

    public enum JniReleaseArrayElementsMode
    {
        Default = 0,
        Abort = 2
    }

    public static class JniEnvironment
    {
        public static class Arrays
        {
            public static JniObjectReference NewByteArray(int length)
            {
                return new JniObjectReference(GCHandle.ToIntPtr(GCHandle.Alloc(new byte[length], GCHandleType.Pinned)));
            }

            public static int GetArrayLength(JniObjectReference array)
            {
                return ((byte[])GCHandle.FromIntPtr(array.Handle).Target).Length;
            }

            public static unsafe sbyte* GetByteArrayElements(JniObjectReference array, bool* isCopy)
            {
                if (isCopy != null)
                {
                    *isCopy = false;
                }
                return (sbyte*)GCHandle.FromIntPtr(array.Handle).AddrOfPinnedObject();
            }

            public static unsafe void ReleaseByteArrayElements(JniObjectReference array, sbyte* elements, JniReleaseArrayElementsMode mode)
            {
                // the elements are the array itself: nothing to copy back or free
            }
        }
    }
}

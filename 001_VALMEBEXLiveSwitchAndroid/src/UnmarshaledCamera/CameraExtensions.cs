/*
 * Delivers camera preview frames into Java byte arrays that the caller supplies as JNI references,
 * instead of as marshalled managed arrays. AddCallbackBuffer and the installed PreviewCallback
 * share one queue per camera. Each frame takes the buffer at the front, copies into it and passes
 * it on. A buffer is used only once, so the receiver must add it back to get more frames.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Java.Interop;
using Camera = Android.Hardware.Camera;

namespace VALMEBEX.LiveSwitch.Android.UnmarshaledCamera
{
    /// <summary>
    /// The camera's preview callback with buffers, kept as Java byte arrays: each frame lands in the next buffer added
    /// and is handed on as its reference; a frame that finds no buffer is dropped, as the platform does.
    /// </summary>
    public static class CameraExtensions
    {
        /// <summary>
        /// The weak keys let a queue go away with its camera, and GetOrCreateValue in both entry
        /// points hands them the same queue.
        /// </summary>
        private static readonly ConditionalWeakTable<Camera, Queue<JniObjectReference>> callbackBuffers = new ConditionalWeakTable<Camera, Queue<JniObjectReference>>();

        public static void AddCallbackBuffer(this Camera camera, JniObjectReference buffer)
        {
            var buffers = callbackBuffers.GetOrCreateValue(camera);
            lock (buffers)
            {
                buffers.Enqueue(buffer);
            }
        }

        public static void SetUnmarshaledPreviewCallback(this Camera camera, UnmarshaledPreviewCallbackDelegate callback)
        {
            camera.SetPreviewCallback(new PreviewCallback(callbackBuffers.GetOrCreateValue(camera), callback));
        }

        private class PreviewCallback : Camera.IPreviewCallback
        {
            private readonly Queue<JniObjectReference> buffers;
            private readonly UnmarshaledPreviewCallbackDelegate callback;

            public PreviewCallback(Queue<JniObjectReference> buffers, UnmarshaledPreviewCallbackDelegate callback)
            {
                this.buffers = buffers;
                this.callback = callback;
            }

            public unsafe void OnPreviewFrame(byte[] data, Camera camera)
            {
                JniObjectReference buffer;
                // Locked on the same object as AddCallbackBuffer, so an add and a take cannot
                // interleave.
                lock (buffers)
                {
                    if (buffers.Count == 0)
                    {
                        return;
                    }
                    buffer = buffers.Dequeue();
                }
                var elements = JniEnvironment.Arrays.GetByteArrayElements(buffer, null);
                // Copies at most the buffer's length: a 1000-byte frame copied into an 800-byte
                // buffer keeps its first 800 bytes.
                Marshal.Copy(data, 0, (IntPtr)elements, Math.Min(data.Length, JniEnvironment.Arrays.GetArrayLength(buffer)));
                // Default mode writes the bytes back to the Java array and frees the element
                // pointer before the reference is handed on.
                JniEnvironment.Arrays.ReleaseByteArrayElements(buffer, elements, JniReleaseArrayElementsMode.Default);
                callback.OnPreviewFrame(buffer);
            }
        }
    }
}

// Stand-in for java.nio.ByteBuffer: a heap byte buffer read and written at its position.
using System;

namespace Java.Nio
{
    public class ByteBuffer : Java.Lang.Object
    {
        private readonly byte[] array;
        private int position;

        private ByteBuffer(int capacity)
        {
            array = new byte[capacity];
        }

        public static ByteBuffer Allocate(int capacity)
        {
            return new ByteBuffer(capacity);
        }

        public ByteBuffer Put(byte[] src, int offset, int length)
        {
            // Unlike java.nio, which throws BufferOverflowException, writing past the end here
            // throws Array.Copy's ArgumentException.
            Array.Copy(src, offset, array, position, length);
            position += length;
            return this;
        }

        public ByteBuffer Get(byte[] dst, int offset, int length)
        {
            Array.Copy(array, position, dst, offset, length);
            position += length;
            return this;
        }

        public ByteBuffer Rewind()
        {
            position = 0;
            return this;
        }

        public int Remaining()
        {
            return array.Length - position;
        }
    }
}

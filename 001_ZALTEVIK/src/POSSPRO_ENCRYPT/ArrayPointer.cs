namespace POSSPRO_ENCRYPT
{
    /// <summary>
    /// A position in an array, read the way a C string pointer is: the text ends at the first
    /// zero element or at the end of the array.
    /// </summary>
    public class ArrayPointer<T>
    {
        private readonly T[] array;
        private readonly int offset;

        public ArrayPointer(T[] array, int offset = 0)
        {
            this.array = array;
            this.offset = offset;
        }

        public T this[int index]
        {
            get { return array[offset + index]; }
        }

        /// <summary>
        /// The number of elements before the terminating zero.
        /// </summary>
        public int Length
        {
            get
            {
                int length = 0;
                while (offset + length < array.Length && !array[offset + length].Equals(default(T)))
                {
                    length++;
                }
                return length;
            }
        }
    }
}

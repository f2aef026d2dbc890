namespace Fillwords.Models
{
    public struct IntVector2
    {
        public int x;
        public int y;

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Row and column of a row-major index: index 7 of a size 5 board is row 1, column 2.
        /// </summary>
        public static IntVector2 MatrixPosition(int index, int size)
        {
            return new IntVector2(index / size, index % size);
        }
    }
}

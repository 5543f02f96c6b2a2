namespace TextReader
{
    /// <summary>
    /// A pair of ints; TextProcessor keeps the top (X) and bottom (Y) line of the shown page in one.
    /// </summary>
    internal struct Vector2Int
    {
        public int X;
        public int Y;
    }
    /// <summary>
    /// Colour channels are held as doubles, as in the arrays Utility uses.
    /// </summary>
    public class RGB
    {
        public double R;
        public double G;
        public double B;
    }
    public class ARGB
    {
        public double A;
        public double R;
        public double G;
        public double B;
    }
}

namespace TextReader
{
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

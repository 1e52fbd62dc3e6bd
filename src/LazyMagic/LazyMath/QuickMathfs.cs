// LazyMagic (the maker's own library): LazyMath.QuickMathfs, integer helpers.
namespace LazyMagic.LazyMath
{
    public static class QuickMathfs
    {
        // Greatest common divisor (Euclid); GCD(a, 0) is |a|.
        public static int GCD(int a, int b)
        {
            a = System.Math.Abs(a);
            b = System.Math.Abs(b);
            while (b != 0)
            {
                int r = a % b;
                a = b;
                b = r;
            }
            return a;
        }
    }
}

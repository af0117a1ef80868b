/*
 * Ways two lines can connect, by end or by vertical order; zero is undefined.
 */
namespace NordeMex.Geometry
{
    public enum LineConection
    {
        Undefined = 0,
        Start = 1,
        End = 2,
        TopToDown = 3,
        DownToTop = 4,
    }
}

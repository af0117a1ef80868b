/*
 * Build constants for the 2015 target, with table drawing switched off.
 */
namespace NordeMex.Global.Migrate2015
{
    public static class Constants
    {
        public const bool Visible_DrawTable = false;
        public const int RevitVersion = 2015;
    }
}

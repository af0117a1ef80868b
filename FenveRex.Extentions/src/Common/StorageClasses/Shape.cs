    /*
     * Duct or element cross-section shapes. None is -1, which is separate from the default
     * Undefined (0).
     */
    namespace FenveRex.Extentions.Common.StorageClasses
{
   public enum Shape
    {
        Undefined = 0,

        Rectangular = 1,

        Round = 2,

        Oval = 3,

        None = -1
    }
}

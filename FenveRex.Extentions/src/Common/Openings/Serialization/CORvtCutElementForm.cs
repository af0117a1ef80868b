/*
 * The form of a cut element. Undefined (0) is the default.
 */
namespace FenveRex.Extentions.Common.Openings.Serialization
{
    public enum CORvtCutElementForm
    {
        Undefined = 0,
        Rectangle =1 ,
        Cylinder  =2
    }
}

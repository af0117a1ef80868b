namespace FenveRex.Extentions.Common.Openings.Serialization
{
    /// <summary>
    /// The shape of the cutting element.
    /// </summary>
    public enum CORvtCutElementForm
    {
        Undefined = 0,
        Rectangle =1 ,
        Cylinder  =2,
        // Not set yet: callers test for None before giving a form.
        None = Undefined,
        // The round opening chosen for a cut (CurrentElementForm), beside the element's own Cylinder form.
        Round = 3
    }
}

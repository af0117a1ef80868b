/*
 * Kinds of change that can be reported for an element or opening.
 */
namespace FenveRex.Extentions.Common.Openings
{
    public enum ElementChangeType
    {
        /// <summary>
        /// INVALID is 0, so an unset field reads as INVALID and not as None.
        /// </summary>
        INVALID = 0,
        None = 1,
        /// <summary>
        /// Delete (2) and Deleted (15), and also ChangedType (12) and InvalidChangeType (17), are
        /// separate values. A comparison must use the exact member.
        /// </summary>
        Delete = 2,
        Add = 3,
        ChangePosition = 4,
        ChangeDimension = 5,
        NotFound = 6,
        ChangeForm = 7,
        ChangeHost = 8,
        ChangeCutOffset = 9,
        ChangeInsulationThickness = 10,
        Unjoin = 11,
        ChangedType = 12,
        ChangePositionType = 13,
        ChangePositionSize = 14,
        Deleted = 15,
        NotConnected = 16,
        InvalidChangeType = 17,
        NotFoundStructuralHost = 18,
        NotFoundInReadFile = 19,
        DeletedLinkedWindow = 20,
        DeletedLinkedFileInstance = 21,
        // The openings tree (OpeningsTreeView) groups rows by these.
        Change = 22,
        Same = 23,
        Remove = 24
    }
}

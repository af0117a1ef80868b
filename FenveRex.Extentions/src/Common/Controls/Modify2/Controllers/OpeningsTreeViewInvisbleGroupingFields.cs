/*
 * Supplies fixed lists of grouping field names through a shared interface: one class for openings
 * and one for dampers. Both lists hold the same change-type field first and differ only in the
 * second entry, which is the opening or damper unique-ID grouping parameter. Each constructor
 * builds its list once, and the setter can replace it later.
 */
using System.Collections.Generic;
using FenveRex.Extentions.Common.Controls.Modify3.Interfaces;
using FenveRex.Extentions.Common.Openings;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers
{
    public class OpeningsTreeViewInvisbleGroupingFields : ITreeViewInvisbleGroupingFields
    {
        /// <summary>
        /// The getter hands out the stored list itself, so a caller who edits it changes what every
        /// later reader of this object sees.
        /// </summary>
        public List<string> InvisibleGroupingFields
        {
            get { return invisibleGroupingFields; }
            set { invisibleGroupingFields = value; }
        }
        List<string> invisibleGroupingFields;

        public OpeningsTreeViewInvisbleGroupingFields()
        {
            List<string> items = new List<string>();
            items.Add(GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            items.Add(GlobalConstantsBid.GroupingParameter_OpeningUID);
            invisibleGroupingFields = items;
        }
    }

    public class DampersTreeViewInvisbleGroupingFields : ITreeViewInvisbleGroupingFields
    {
        public List<string> InvisibleGroupingFields
        {
            get { return invisibleGroupingFields; }
            set { invisibleGroupingFields = value; }
        }
        List<string> invisibleGroupingFields;

        /// <summary>
        /// The order matches the openings class, with the damper UID parameter in place of the
        /// opening UID.
        /// </summary>
        public DampersTreeViewInvisbleGroupingFields()
        {
            List<string> items = new List<string>();
            items.Add(GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            items.Add(GlobalConstantsBid.GroupingParameter_DamperUID);
            invisibleGroupingFields = items;
        }
    }
}

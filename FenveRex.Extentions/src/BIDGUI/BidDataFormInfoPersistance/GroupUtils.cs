/*
 * Works out which ElementFieldGroups flags a set of selected fields falls under. Each selected
 * entry is matched against the localized captions of the filter's Fields. The first matching
 * field's first GroupCollection name is then looked up among the filter's Groups by Name. That
 * group's localized caption is turned into a flag and OR'd into the result.
 */
using System.Collections.Generic;

using NordeMex.Global;

using Tallenex.Mui;

namespace FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance
{
    public static class GroupUtils
    {
        public static ElementFieldGroups GetAgregattedGroupsFromFields(ElementFilterSelected elementFilterSelected, ElementFilter elementFilter)
        {
            // The result starts at Common, so Common is in it even when nothing matches.
            ElementFieldGroups agregatedFieldGroup = ElementFieldGroups.Common;
            // Any exception ends the whole scan, for example when elementFilter.Groups is null,
            // and the method returns the flags gathered so far.
            try
            {
                foreach (string selectedField in elementFilterSelected.Fields)
                {
                    // This holds every field whose localized caption equals the selected entry,
                    // but only fields[0] is used below.
                    List<Field> fields = new List<Field>();
                    if (elementFilter.Fields != null)
                    {
                        foreach (Field field in elementFilter.Fields)
                        {
                            if (field != null && field.mlCode != null)
                            {
                                try
                                {
                                    // A Localization failure for one field is swallowed, so that
                                    // field is just skipped and the scan goes on.
                                    if (Localization.GetString(field.mlCode) == selectedField)
                                    {
                                        fields.Add(field);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    // Only the first group name of the first matching field counts; a field with
                    // no groups adds no flag.
                    if (fields.Count != 0 && fields[0].GroupCollection != null && fields[0].GroupCollection.Count != 0)
                    {
                        List<Group> matchingGroups = new List<Group>();
                        foreach (Group group in elementFilter.Groups)
                        {
                            // A group matches when its Name equals that group name; groups missing
                            // a Name or an mlCode are skipped.
                            if (group == null || group.Name == null || (fields[0].GroupCollection[0] == null || (group.mlCode == null || !(group.Name == fields[0].GroupCollection[0]))))
                            {
                                continue;
                            }
                            matchingGroups.Add(group);
                        }
                        if (matchingGroups != null && matchingGroups.Count != 0)
                        {
                            // The group's localized caption, not its Name, is what gets mapped to
                            // a flag.
                            string groupName = Localization.GetString(matchingGroups[0].mlCode);
                            GetAgregattedGroupFromGroupName(ref agregatedFieldGroup, groupName);
                        }
                    }
                }
            }
            catch
            {
            }
            return agregatedFieldGroup;
        }

        /// <summary>
        /// Compares the name with each localized caption in turn, and the checks are independent;
        /// for example, the Host caption with Common already set gives Common|Host. A name that
        /// matches no caption leaves the value unchanged.
        /// </summary>
        public static void GetAgregattedGroupFromGroupName(ref ElementFieldGroups agregatedFieldGroup, string groupName)
        {
            if (groupName == Localization.GetString("globalCaptionArchitectural"))
            {
                agregatedFieldGroup = (agregatedFieldGroup | ElementFieldGroups.Architectural);
            }
            if (groupName == Localization.GetString("globalCaptionCommon"))
            {
                agregatedFieldGroup = (agregatedFieldGroup | ElementFieldGroups.Common);
            }
            if (groupName == Localization.GetString("globalCaptionHost"))
            {
                agregatedFieldGroup = (agregatedFieldGroup | ElementFieldGroups.Host);
            }
            if (groupName == Localization.GetString("globalCaptionMechanical"))
            {
                agregatedFieldGroup = (agregatedFieldGroup | ElementFieldGroups.Mechanical);
            }
            if (groupName == Localization.GetString("globalCaptionCosts"))
            {
                agregatedFieldGroup = (agregatedFieldGroup | ElementFieldGroups.Costs);
            }
            if (groupName == Localization.GetString("globalCaptionAssembly"))
            {
                agregatedFieldGroup = (agregatedFieldGroup | ElementFieldGroups.Assembly);
            }
        }
    }
}

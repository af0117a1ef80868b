/*
 * Builds lookup tables between Revit's displayed names and fixed code strings for parameter groups
 * and categories, and turns a code string back into a parameter group. StandartGroupeNames keys a
 * fixed set of BuiltInParameterGroup members by their LabelUtils label, with a lowercase code as
 * each value. GetParameterGroup accepts those codes in any letter case and returns the matching
 * enum member boxed as object. GetAllCategoryStandartName pairs each category name found in a
 * document with its BuiltInCategory member name. No state is shared: each call builds a fresh
 * dictionary and skips single entries that fail, so the rest of the table still fills.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenveRex.Extentions.Common.Controls.DataReader
{
    public partial class UnitTypeEnumerator
    {
        /// <summary>
        /// Returns a label → code dictionary for 38 parameter groups. Each group's label is read
        /// twice, once for the ContainsKey test and once for Add. When two groups share a label,
        /// the group added first keeps the key and later ones are dropped without notice. Every
        /// code added here except "other" has a case in GetParameterGroup that maps back to the
        /// same enum member. A value taken from this dictionary can therefore be turned back into
        /// the BuiltInParameterGroup it came from.
        /// </summary>
        public static Dictionary<string, string> StandartGroupeNames()
        {
            // Keys are the user-visible labels from LabelUtils, so they follow the names Revit
            // shows. Values are fixed lowercase codes, independent of those labels.
            var dictionaryParamGroup = new Dictionary<string, string>();

            // Each group sits in its own try/catch, so a LabelUtils call that throws skips only
            // that group and the remaining groups are still added.
            try
            {
                // The ContainsKey guard keeps the first entry for a label. Without it, Add would
                // throw on a repeated label and the catch below would end this block.
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_ANALYSIS_RESULTS)))
                {
                    // The code string is the value later handed to GetParameterGroup. Here
                    // "pg_analysis_results" resolves to PG_ANALYSIS_RESULTS there.
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_ANALYSIS_RESULTS),
                        "pg_analysis_results");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_ANALYTICAL_ALIGNMENT)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_ANALYTICAL_ALIGNMENT),
                        "pg_analytical_alignment");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_ANALYTICAL_MODEL)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_ANALYTICAL_MODEL),
                        "pg_analytical_model");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_CONSTRAINTS)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_CONSTRAINTS),
                        "pg_constraints");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_CONSTRUCTION)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_CONSTRUCTION), "pg_construction");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_DATA)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_DATA), "pg_data");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_GEOMETRY)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_GEOMETRY), "pg_geometry");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                // PG_AELECTRICAL and PG_ELECTRICAL are separate entries with codes
                // "pg_aelectrical" and "pg_electrical". If their labels were equal, this earlier
                // entry would keep the key.
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_AELECTRICAL)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_AELECTRICAL), "pg_aelectrical");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_ELECTRICAL_CIRCUITING)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_ELECTRICAL_CIRCUITING),
                        "pg_electrical_circuiting");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_ELECTRICAL_LIGHTING)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_ELECTRICAL_LIGHTING),
                        "pg_electrical_lighting");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_ELECTRICAL_LOADS)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_ELECTRICAL_LOADS),
                        "pg_electrical_loads");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                // PG_ELECTRICAL is added after PG_AELECTRICAL and the electrical circuiting,
                // lighting and loads groups. If its label matched any of theirs, this entry would
                // be the one dropped.
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_ELECTRICAL)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_ELECTRICAL),
                        "pg_electrical");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_ENERGY_ANALYSIS)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_ENERGY_ANALYSIS),
                        "pg_energy_analysis");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_FIRE_PROTECTION)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_FIRE_PROTECTION),
                        "pg_fire_protection");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_GENERAL)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_GENERAL), "pg_general");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_GRAPHICS)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_GRAPHICS), "pg_graphics");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_GREEN_BUILDING)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_GREEN_BUILDING),
                        "pg_green_building");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_IDENTITY_DATA)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_IDENTITY_DATA),
                        "pg_identity_data");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_IFC)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_IFC), "pg_ifc");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_REBAR_SYSTEM_LAYERS)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_REBAR_SYSTEM_LAYERS),
                        "pg_rebar_system_layers");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_MATERIALS)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_MATERIALS), "pg_materials");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_MECHANICAL)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_MECHANICAL), "pg_mechanical");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_MECHANICAL_AIRFLOW)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_MECHANICAL_AIRFLOW),
                        "pg_mechanical_airflow");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_MECHANICAL_LOADS)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_MECHANICAL_LOADS),
                        "pg_mechanical_loads");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                // The code keeps the adsk part of the enum name, "pg_adsk_model_properties", and
                // GetParameterGroup has a case with exactly that spelling.
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_ADSK_MODEL_PROPERTIES)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_ADSK_MODEL_PROPERTIES),
                        "pg_adsk_model_properties");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                // INVALID is stored under the code "other", the one value here with no case in
                // GetParameterGroup. Resolving it returns null, so callers choosing this entry get
                // no parameter group back.
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.INVALID)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.INVALID), "other");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_OVERALL_LEGEND)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_OVERALL_LEGEND),
                        "pg_overall_legend");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_PHASING)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_PHASING), "pg_phasing");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_LIGHT_PHOTOMETRICS)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_LIGHT_PHOTOMETRICS),
                        "pg_light_photometrics");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_PLUMBING)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_PLUMBING), "pg_plumbing");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_REBAR_ARRAY)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_REBAR_ARRAY),
                        "pg_rebar_array");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_SLAB_SHAPE_EDIT)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_SLAB_SHAPE_EDIT),
                        "pg_slab_shape_edit");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_STRUCTURAL)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_STRUCTURAL), "pg_structural");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_STRUCTURAL_ANALYSIS)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_STRUCTURAL_ANALYSIS),
                        "pg_structural_analysis");
                }
            }
            catch
            {
                // ignored
            }
            // The blocks from here on follow the same pattern. Their position matters only for
            // which group keeps a label shared by two groups, since the result is re-sorted at the
            // end.
            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_TEXT)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_TEXT), "pg_text");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_TITLE)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_TITLE), "pg_title");
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_VISIBILITY)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_VISIBILITY),
                        "pg_visibility");
                }
            }
            catch
            {
                // ignored
            }
            try
            {
                // PG_SEGMENTS_FITTINGS is the last group added. Adding another group needs both a
                // new block here and a matching case in GetParameterGroup for its code, or the
                // code will resolve to null.
                if (!dictionaryParamGroup.ContainsKey(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_SEGMENTS_FITTINGS)))
                {
                    dictionaryParamGroup.Add(LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_SEGMENTS_FITTINGS),
                        "pg_segments_fittings");
                }
            }
            catch
            {
                // ignored
            }

            // Sorting is skipped when no label could be read, and an empty dictionary is then
            // returned as it is.
            if (dictionaryParamGroup != null && dictionaryParamGroup.Count > 0)
            {
                try
                {
                    // Rebuilds the dictionary by inserting the entries in the order the alphanum
                    // comparer gives for the labels. ToDictionary meets no duplicate key, because
                    // the source keys are already unique under the same default string equality.
                    // If ordering or ToDictionary throws, the assignment never happens and the
                    // unsorted dictionary built above is returned.
                    dictionaryParamGroup = dictionaryParamGroup.OrderBy(x => x.Key, new NordeMex.Utilities.Comparers.AlphanumComparatorIvariantCultureInfo<string>()).ToDictionary(x => x.Key, x => x.Value);
                }
                catch
                {
                }
            }
           
            // The result can hold fewer than 38 entries when labels fail to load or collide, and
            // it may be unsorted if sorting failed.
            return dictionaryParamGroup;
        }

        /// <summary>
        /// Maps each category name found through doc to the name of its BuiltInCategory member. For
        /// example, a category resolved from BuiltInCategory.OST_Walls gives the value "OST_Walls"
        /// under whatever name that Category reports. doc must not be null, because doc.Settings is
        /// read before any try block.
        /// </summary>
        public static Dictionary<string, string> GetAllCategoryStandartName(Document doc)
        {
            // The document's category collection is read once and then indexed by each
            // BuiltInCategory value in the loop.
            Categories categories = doc.Settings.Categories;
            // Values come from the enum's ToString, so they are member names that do not depend on
            // the displayed category names used as keys.
            Dictionary<string, string> dictionaryCategoryName = new Dictionary<string, string>();
            // Enum.GetValues yields every defined BuiltInCategory value, not only those that
            // resolve in this document. Unresolvable values are handled by the catch rather than
            // filtered out beforehand.
            foreach (BuiltInCategory builtInCategory in Enum.GetValues(typeof(BuiltInCategory)))
            {
                try
                {
                    // If the indexer throws or returns null, the Name access on the next line
                    // fails inside this try, and that enum value is skipped.
                    Category curCat = categories[builtInCategory];
                    // Add throws on a name that is already present. When two enum values resolve
                    // to categories with the same name, the one enumerated first keeps the entry
                    // and the other is dropped by the catch.
                    dictionaryCategoryName.Add(curCat.Name, builtInCategory.ToString());
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            // Sorts with OrderBy's default string comparer, unlike the alphanum comparer used for
            // parameter groups. Under this comparer "Level 10" sorts before "Level 2", since '1'
            // orders before '2'. The dictionary is rebuilt with entries inserted in that order.
            dictionaryCategoryName = dictionaryCategoryName.OrderBy(s => s.Key).ToDictionary(s => s.Key, s => s.Value);
            return dictionaryCategoryName;
        }

        /// <summary>
        /// Turns a code string into a BuiltInParameterGroup, boxed as object so that null can
        /// signal an unknown code. Callers must test for null before casting to
        /// BuiltInParameterGroup. parameterGroup must not be null, as ToLower is called on it
        /// directly.
        /// </summary>
        public static object GetParameterGroup(string parameterGroup)
        {
            // Lowercasing lets the switch list each code once. "PG_TEXT", "Pg_Text" and "pg_text"
            // all reach the "pg_text" case and return PG_TEXT.
            var lowerParameterGroup = parameterGroup.ToLower();
            switch (lowerParameterGroup)
            {
                // The switch covers more groups than StandartGroupeNames adds, including
                // pg_analytical_properties and the stair, truss, railing, view and profile groups.
                // It therefore also resolves codes that never appear as values in that dictionary.
                case "pg_analytical_properties":
                    return BuiltInParameterGroup.PG_ANALYTICAL_PROPERTIES;
                case "pg_analytical_alignment":
                    return BuiltInParameterGroup.PG_ANALYTICAL_ALIGNMENT;
                case "pg_systemtype_risedrop":
                    return BuiltInParameterGroup.PG_SYSTEMTYPE_RISEDROP;
                case "pg_lining":
                    return BuiltInParameterGroup.PG_LINING;
                case "pg_insulation":
                    return BuiltInParameterGroup.PG_INSULATION;
                case "pg_overall_legend":
                    return BuiltInParameterGroup.PG_OVERALL_LEGEND;
                case "pg_visibility":
                    return BuiltInParameterGroup.PG_VISIBILITY;
                case "pg_support":
                    return BuiltInParameterGroup.PG_SUPPORT;
                case "pg_railing_system_segment_v_grid":
                    return BuiltInParameterGroup.PG_RAILING_SYSTEM_SEGMENT_V_GRID;
                case "pg_railing_system_segment_u_grid":
                    return BuiltInParameterGroup.PG_RAILING_SYSTEM_SEGMENT_U_GRID;
                case "pg_railing_system_segment_posts":
                    return BuiltInParameterGroup.PG_RAILING_SYSTEM_SEGMENT_POSTS;
                case "pg_railing_system_segment_pattern_remainder":
                    return BuiltInParameterGroup.PG_RAILING_SYSTEM_SEGMENT_PATTERN_REMAINDER;
                case "pg_railing_system_segment_pattern_repeat":
                    return BuiltInParameterGroup.PG_RAILING_SYSTEM_SEGMENT_PATTERN_REPEAT;
                case "pg_railing_system_family_segment_pattern":
                    return BuiltInParameterGroup.PG_RAILING_SYSTEM_FAMILY_SEGMENT_PATTERN;
                case "pg_railing_system_family_handrails":
                    return BuiltInParameterGroup.PG_RAILING_SYSTEM_FAMILY_HANDRAILS;
                case "pg_railing_system_family_top_rail":
                    return BuiltInParameterGroup.PG_RAILING_SYSTEM_FAMILY_TOP_RAIL;
                case "pg_conceptual_energy_data_building_services":
                    return BuiltInParameterGroup.PG_CONCEPTUAL_ENERGY_DATA_BUILDING_SERVICES;
                case "pg_data":
                    return BuiltInParameterGroup.PG_DATA;
                case "pg_electrical_circuiting":
                    return BuiltInParameterGroup.PG_ELECTRICAL_CIRCUITING;
                case "pg_general":
                    return BuiltInParameterGroup.PG_GENERAL;
                case "pg_flexible":
                    return BuiltInParameterGroup.PG_FLEXIBLE;
                case "pg_energy_analysis_conceptual_model":
                    return BuiltInParameterGroup.PG_ENERGY_ANALYSIS_CONCEPTUAL_MODEL;
                case "pg_energy_analysis_detailed_model":
                    return BuiltInParameterGroup.PG_ENERGY_ANALYSIS_DETAILED_MODEL;
                case "pg_energy_analysis_detailed_and_conceptual_models":
                    return BuiltInParameterGroup.PG_ENERGY_ANALYSIS_DETAILED_AND_CONCEPTUAL_MODELS;
                case "pg_fitting":
                    return BuiltInParameterGroup.PG_FITTING;
                case "pg_conceptual_energy_data":
                    return BuiltInParameterGroup.PG_CONCEPTUAL_ENERGY_DATA;
                case "pg_area":
                    return BuiltInParameterGroup.PG_AREA;
                case "pg_adsk_model_properties":
                    return BuiltInParameterGroup.PG_ADSK_MODEL_PROPERTIES;
                // Codes are not always the enum name in lowercase. The pg_pattern_* grid and
                // mullion codes resolve to PG_CURTAIN_* members, so "pg_pattern_grid_v" gives
                // PG_CURTAIN_GRID_V, and lowercasing PG_CURTAIN_GRID_V itself would hit the
                // default case.
                case "pg_pattern_grid_v":
                    return BuiltInParameterGroup.PG_CURTAIN_GRID_V;
                case "pg_pattern_grid_u":
                    return BuiltInParameterGroup.PG_CURTAIN_GRID_U;
                case "pg_display":
                    return BuiltInParameterGroup.PG_DISPLAY;
                case "pg_analysis_results":
                    return BuiltInParameterGroup.PG_ANALYSIS_RESULTS;
                case "pg_slab_shape_edit":
                    return BuiltInParameterGroup.PG_SLAB_SHAPE_EDIT;
                case "pg_light_photometrics":
                    return BuiltInParameterGroup.PG_LIGHT_PHOTOMETRICS;
                case "pg_pattern_application":
                    return BuiltInParameterGroup.PG_PATTERN_APPLICATION;
                case "pg_green_building":
                    return BuiltInParameterGroup.PG_GREEN_BUILDING;
                case "pg_profile_2":
                    return BuiltInParameterGroup.PG_PROFILE_2;
                case "pg_profile_1":
                    return BuiltInParameterGroup.PG_PROFILE_1;
                case "pg_profile":
                    return BuiltInParameterGroup.PG_PROFILE;
                case "pg_truss_family_bottom_chord":
                    return BuiltInParameterGroup.PG_TRUSS_FAMILY_BOTTOM_CHORD;
                case "pg_truss_family_top_chord":
                    return BuiltInParameterGroup.PG_TRUSS_FAMILY_TOP_CHORD;
                case "pg_truss_family_diag_web":
                    return BuiltInParameterGroup.PG_TRUSS_FAMILY_DIAG_WEB;
                case "pg_truss_family_vert_web":
                    return BuiltInParameterGroup.PG_TRUSS_FAMILY_VERT_WEB;
                case "pg_title":
                    return BuiltInParameterGroup.PG_TITLE;
                case "pg_fire_protection":
                    return BuiltInParameterGroup.PG_FIRE_PROTECTION;
                case "pg_rotation_about":
                    return BuiltInParameterGroup.PG_ROTATION_ABOUT;
                case "pg_translation_in":
                    return BuiltInParameterGroup.PG_TRANSLATION_IN;
                case "pg_analytical_model":
                    return BuiltInParameterGroup.PG_ANALYTICAL_MODEL;
                case "pg_rebar_array":
                    return BuiltInParameterGroup.PG_REBAR_ARRAY;
                case "pg_rebar_system_layers":
                    return BuiltInParameterGroup.PG_REBAR_SYSTEM_LAYERS;
                case "pg_orientation":
                    return BuiltInParameterGroup.PG_ORIENTATION;
                // The unsuffixed "pg_pattern_grid" maps to PG_CURTAIN_GRID, separate from the _1,
                // _2, _u, _v, _horiz and _vert variants. The order of cases does not matter, since
                // each case label is a distinct string.
                case "pg_pattern_grid":
                    return BuiltInParameterGroup.PG_CURTAIN_GRID;
                case "pg_pattern_mullion_2":
                    return BuiltInParameterGroup.PG_CURTAIN_MULLION_2;
                case "pg_pattern_mullion_horiz":
                    return BuiltInParameterGroup.PG_CURTAIN_MULLION_HORIZ;
                case "pg_pattern_mullion_1":
                    return BuiltInParameterGroup.PG_CURTAIN_MULLION_1;
                case "pg_pattern_mullion_vert":
                    return BuiltInParameterGroup.PG_CURTAIN_MULLION_VERT;
                case "pg_pattern_grid_2":
                    return BuiltInParameterGroup.PG_CURTAIN_GRID_2;
                case "pg_pattern_grid_horiz":
                    return BuiltInParameterGroup.PG_CURTAIN_GRID_HORIZ;
                case "pg_pattern_grid_1":
                    return BuiltInParameterGroup.PG_CURTAIN_GRID_1;
                case "pg_pattern_grid_vert":
                    return BuiltInParameterGroup.PG_CURTAIN_GRID_VERT;
                case "pg_ifc":
                    return BuiltInParameterGroup.PG_IFC;
                case "pg_aelectrical":
                    return BuiltInParameterGroup.PG_AELECTRICAL;
                case "pg_energy_analysis":
                    return BuiltInParameterGroup.PG_ENERGY_ANALYSIS;
                case "pg_structural_analysis":
                    return BuiltInParameterGroup.PG_STRUCTURAL_ANALYSIS;
                case "pg_mechanical_airflow":
                    return BuiltInParameterGroup.PG_MECHANICAL_AIRFLOW;
                case "pg_mechanical_loads":
                    return BuiltInParameterGroup.PG_MECHANICAL_LOADS;
                case "pg_electrical_loads":
                    return BuiltInParameterGroup.PG_ELECTRICAL_LOADS;
                case "pg_electrical_lighting":
                    return BuiltInParameterGroup.PG_ELECTRICAL_LIGHTING;
                case "pg_text":
                    return BuiltInParameterGroup.PG_TEXT;
                case "pg_view_camera":
                    return BuiltInParameterGroup.PG_VIEW_CAMERA;
                case "pg_view_extents":
                    return BuiltInParameterGroup.PG_VIEW_EXTENTS;
                case "pg_pattern":
                    return BuiltInParameterGroup.PG_PATTERN;
                case "pg_constraints":
                    return BuiltInParameterGroup.PG_CONSTRAINTS;
                case "pg_phasing":
                    return BuiltInParameterGroup.PG_PHASING;
                case "pg_mechanical":
                    return BuiltInParameterGroup.PG_MECHANICAL;
                case "pg_structural":
                    return BuiltInParameterGroup.PG_STRUCTURAL;
                case "pg_plumbing":
                    return BuiltInParameterGroup.PG_PLUMBING;
                case "pg_electrical":
                    return BuiltInParameterGroup.PG_ELECTRICAL;
                case "pg_stair_stringers":
                    return BuiltInParameterGroup.PG_STAIR_STRINGERS;
                case "pg_stair_risers":
                    return BuiltInParameterGroup.PG_STAIR_RISERS;
                case "pg_stair_treads":
                    return BuiltInParameterGroup.PG_STAIR_TREADS;
                case "pg_materials":
                    return BuiltInParameterGroup.PG_MATERIALS;
                case "pg_graphics":
                    return BuiltInParameterGroup.PG_GRAPHICS;  
                case "pg_construction":
                    return BuiltInParameterGroup.PG_CONSTRUCTION;        
                case "pg_geometry":
                    return BuiltInParameterGroup.PG_GEOMETRY;                
                case "pg_identity_data":
                    return BuiltInParameterGroup.PG_IDENTITY_DATA;
                case "pg_segments_fittings":
                    return BuiltInParameterGroup.PG_SEGMENTS_FITTINGS;
                // Any code without a case, including "other" from StandartGroupeNames, ends here
                // as null instead of throwing.
                default:
                    return null;
            }
        }
    }
}

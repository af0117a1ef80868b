using FenveRex.UnitUtilities;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils.Properties;
using NordeMex.Utilities;
using NordeMex.Utilities.Comparers;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using static Autodesk.Revit.DB.UnitUtils;

namespace NordeMex.ElementUtils
{
    /// <summary>
    /// Parameter utils.
    /// </summary>
    public static class ParameterUtils
    {
        /// <summary>
        /// Gets all parameters from element.
        /// </summary>
        /// <returns>The set.</returns>
        /// <param name="e">Element.</param>
        public static ParameterSet ParametersSet(this Element e)
        {
            // Any exception from the element (for example a null element) is swallowed, so callers
            // always get a set, possibly empty, and never null.
            try
            {
                IList<Parameter> list = e.GetOrderedParameters();
                if (list != null)
                {
                    ParameterSet ps = new ParameterSet();
                    foreach (Parameter parameter in list)
                    {
                        ps.Insert(parameter);
                    }
                    return ps;
                }
            }
            catch { }
            return new ParameterSet();
        }

        /// <summary>
        /// Gets the list of parameter types.
        /// </summary>
        /// <returns>The parameter types list.</returns>
        public static List<ParameterType> GetParameterTypesList()
        {
            List<ParameterType> availableParameterTypes = new List<ParameterType>();
            foreach (var item in Enum.GetValues(typeof(ParameterType)))
            {
                availableParameterTypes.Add((ParameterType)item);
            }
            return availableParameterTypes;
        }

        /// <summary>
        /// Gets the standart BIG parameter groups.
        /// </summary>
        /// <returns>The standart BIP groupes.</returns>
        public static List<BuiltInParameterGroup> GetListOfStandardGroupes()
        {
            List<BuiltInParameterGroup> availableGroupes = new List<BuiltInParameterGroup>();
            foreach (var item in Enum.GetValues(typeof(BuiltInParameterGroup)))
            {
                availableGroupes.Add((BuiltInParameterGroup)item);
            }
            return availableGroupes;
        }

        /// <summary>
        /// Gets the standart groupes.
        /// </summary>
        /// <returns>The standart groupes.</returns>
        public static Dictionary<string, BuiltInParameterGroup> GetStandartGroupes()
        {
            Dictionary<string, BuiltInParameterGroup> availableGroupes = new Dictionary<string, BuiltInParameterGroup>();
            try
            {
                List<BuiltInParameterGroup> builtInGroups = GetListOfStandardGroupes();
                foreach (var builtInGroup in builtInGroups)
                {
                    // Different built-in groups can share one display label. The second one gets
                    // its enum name added in parentheses so the key stays unique. A third group
                    // with the same label would make Add throw, and the outer catch would then
                    // stop filling the dictionary.
                    if (!availableGroupes.ContainsKey(LabelUtils.GetLabelFor(builtInGroup)))
                    {
                        availableGroupes.Add(LabelUtils.GetLabelFor(builtInGroup), builtInGroup);
                    }
                    else
                    {
                        availableGroupes.Add(LabelUtils.GetLabelFor(builtInGroup) + " (" + builtInGroup.ToString() + ")", builtInGroup);
                    }
                }
            }
            catch { }

            if (availableGroupes != null && availableGroupes.Count > 0)
            {
                try
                {
                    // The dictionary is rebuilt from the sorted sequence so that enumerating it
                    // yields keys in alphanumeric order, compared by invariant culture; if sorting
                    // throws, the unsorted dictionary is returned.
                    availableGroupes = availableGroupes.OrderBy(x => x.Key, new AlphanumComparatorIvariantCultureInfo<string>()).ToDictionary(k => k.Key, kv => kv.Value);
                }
                catch { }
            }
            return availableGroupes;
        }

        /// <summary>
        /// Gets the UnitType list.
        /// </summary>
        /// <returns>The list of UnitType.</returns>
        public static List<UnitType> GetUniyTypesList()
        {
            List<UnitType> availableDisplayUnitTypes = new List<UnitType>();
            foreach (var item in Enum.GetValues(typeof(UnitType)))
            {
                availableDisplayUnitTypes.Add((UnitType)item);
            }
            return availableDisplayUnitTypes;
        }

        /// <summary>
        /// Finds the type of the parameter supported using convention method. First 
        /// try to find by internal ID(parameterTypeId) using explicit convention method. 
        /// If this method do not find ID use default(Generic) convention method.
        /// </summary>
        /// <returns>The parameter type.</returns>
        /// <param name="availableParameterTypes">Available parameter types.</param>
        /// <param name="prameterTypeString">Paramater type string.</param>
        public static ParameterType FindParameterType(List<ParameterType> availableParameterTypes, string prameterTypeString)
        {
            // The result falls back to Text whenever the string matches nothing or parsing throws,
            // so an unknown type never raises an exception.
            ParameterType parameterType = ParameterType.Text;
            try
            {
                // A numeric string is first matched against the integer values of the available
                // types. Only if no value matches does it fall back to the enum-name lookup below.
                if (int.TryParse(prameterTypeString, out int dataTypeID))//int
                {
                    if (availableParameterTypes.Any(x => (int)x == dataTypeID))
                    {
                        var selected = availableParameterTypes
                       .Where(x => (int)x == dataTypeID)
                       .Select(x => x);
                        if (selected != null && selected.Count() > 0)
                        {
                            parameterType = selected.FirstOrDefault();
                        }
                    }
                    else
                    {
                        // Enum.IsDefined with a string argument checks names only and is
                        // case-sensitive. A numeric string therefore never matches here and goes
                        // on to the case-insensitive comparison of names.
                        if (Enum.IsDefined(typeof(ParameterType), prameterTypeString))
                        {
                            if (!Enum.TryParse(prameterTypeString, out parameterType))
                                parameterType = ParameterType.Text;
                        }
                        else
                        {
                            // A case-insensitive name match allows input such as "length" to
                            // resolve to Length. It only matches types present in
                            // availableParameterTypes.
                            if (availableParameterTypes.Any(x => x.ToString().ToLower() == prameterTypeString.ToLower()))
                            {
                                var selected = availableParameterTypes
                               .Where(x => x.ToString().ToLower() == prameterTypeString.ToLower())
                               .Select(x => x);
                                if (selected != null && selected.Count() > 0)
                                {
                                    parameterType = selected.FirstOrDefault();
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (Enum.IsDefined(typeof(ParameterType), prameterTypeString))
                    {
                        if (!Enum.TryParse(prameterTypeString, out parameterType))
                            parameterType = ParameterType.Text;
                    }
                    else
                    {
                        if (availableParameterTypes.Any(x => x.ToString().ToLower() == prameterTypeString.ToLower()))
                        {
                            var selected = availableParameterTypes
                           .Where(x => x.ToString().ToLower() == prameterTypeString.ToLower())
                           .Select(x => x);
                            if (selected != null && selected.Count() > 0)
                            {
                                parameterType = selected.FirstOrDefault();
                            }
                        }
                    }
                }
            }
            catch
            {
                parameterType = ParameterType.Text;
            }
            return parameterType;
        }

        /// <summary>
        /// Finds the built-in group of the parameter using convention method. First 
        /// try to find by internal ID(groupId) using explicit convention method. 
        /// If this method do not find ID use default(Generic) convention method.
        /// </summary>
        /// <returns>The parameter group.</returns>
        /// <param name="availableGroups">Available parameter groups.</param>
        /// <param name="parameterGroupString">Parameter group string.</param>
        /// <param name="defaultGroup">Default group.</param>
        public static BuiltInParameterGroup FindParameterBuiltInGroup(List<BuiltInParameterGroup> availableGroups, string parameterGroupString, BuiltInParameterGroup defaultGroup)
        {
            // Empty or whitespace input keeps defaultGroup. Failing lookups and exceptions also
            // return defaultGroup, except when a defined enum name fails TryParse, which gives
            // PG_IDENTITY_DATA.
            BuiltInParameterGroup builtInParameterGroup = defaultGroup;
            try
            {
                if (!string.IsNullOrWhiteSpace(parameterGroupString))
                {
                    if (int.TryParse(parameterGroupString, out int groupID))//int
                    {
                        // A numeric string is matched by integer value within availableGroups
                        // first; names are tried only when no value matches.
                        if (availableGroups.Any(x => (int)x == groupID))
                        {
                            var selected = availableGroups
                           .Where(x => (int)x == groupID)
                           .Select(x => x);
                            if (selected != null && selected.Count() > 0)
                            {
                                builtInParameterGroup = selected.FirstOrDefault();
                            }
                        }
                        else
                        {
                            if (Enum.IsDefined(typeof(BuiltInParameterGroup), parameterGroupString))
                            {
                                if (!Enum.TryParse(parameterGroupString, out builtInParameterGroup))
                                    builtInParameterGroup = BuiltInParameterGroup.PG_IDENTITY_DATA;
                            }
                            else
                            {
                                if (availableGroups.Any(x => x.ToString().ToLower() == parameterGroupString.ToLower()))
                                {
                                    var selected = availableGroups
                                   .Where(x => x.ToString().ToLower() == parameterGroupString.ToLower())
                                   .Select(x => x);
                                    if (selected != null && selected.Count() > 0)
                                    {
                                        builtInParameterGroup = selected.FirstOrDefault();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (Enum.IsDefined(typeof(BuiltInParameterGroup), parameterGroupString))
                        {
                            if (!Enum.TryParse(parameterGroupString, out builtInParameterGroup))
                                builtInParameterGroup = BuiltInParameterGroup.PG_IDENTITY_DATA;
                        }
                        else
                        {
                            if (availableGroups.Any(x => x.ToString().ToLower() == parameterGroupString.ToLower()))
                            {
                                var selected = availableGroups
                               .Where(x => x.ToString().ToLower() == parameterGroupString.ToLower())
                               .Select(x => x);
                                if (selected != null && selected.Count() > 0)
                                {
                                    builtInParameterGroup = selected.FirstOrDefault();
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                builtInParameterGroup = defaultGroup;
            }
            return builtInParameterGroup;
        }

        /// <summary>
        /// Gets the parameter specific identifier.
        /// </summary>
        /// <returns>The parameter specific identifier.</returns>
        /// <param name="p">Parameter.</param>
        public static string GetParameterSpecificId(Parameter p)
        {
            try
            {
                if (p != null)
                {
                    // Shared parameters are keyed by GUID. Built-in ones are keyed by their
                    // BuiltInParameter integer, and other internal ones by their element id. The
                    // result is "-1" for null input or when the definition is neither internal nor
                    // external.
                    if (p.IsShared)
                    {
                        return p.GUID.ToString();
                    }
                    else
                    {
                        try
                        {
                            if (p.Definition is InternalDefinition)
                            {
                                var id = p.Definition as InternalDefinition;
                                // INVALID marks a definition that is not built in, so the
                                // parameter's own element id is used as the key instead.
                                if (id.BuiltInParameter != BuiltInParameter.INVALID)
                                {
                                    return ((int)id.BuiltInParameter).ToString();
                                }
                                else
                                {
                                    return p.Id.IntegerValue.ToString();
                                }
                            }
                            else if (p.Definition is ExternalDefinition)
                            {
                                var ed = p.Definition as ExternalDefinition;
                                if (ed.GUID != Guid.Empty)
                                {
                                    return ed.GUID.ToString();
                                }
                                else
                                {
                                    return p.Id.IntegerValue.ToString();
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
            catch { }
            return "-1";
        }

        /// <summary>
        /// Determines whether parameter has <see cref="DisplayUnitType"/> .
        /// </summary>
        /// <returns><c>true</c> if has display unit type the specified @param; otherwise, <c>false</c>.</returns>
        /// <param name="parameter">Parameter.</param>
        public static bool HasDisplayUnitType(Parameter parameter)
        {
            try
            {
                if (parameter != null)
                {
                    // The unit-bearing types return true and the plain text-like types return
                    // false. For any other type the answer depends on whether its integer value is
                    // greater than 100.
                    ParameterType parameterType = parameter.Definition.ParameterType;
                    switch (parameterType)
                    {
                        case ParameterType.Number://number
                        case ParameterType.Length://length
                        case ParameterType.Area://area
                        case ParameterType.Volume://volume
                        case ParameterType.Angle://angle
                        case ParameterType.Force://force
                        case ParameterType.LinearForce://linear force
                        case ParameterType.AreaForce://area force
                        case ParameterType.Moment://moment
                            return true;
                        case ParameterType.Invalid://invalid
                        case ParameterType.Text://text
                        case ParameterType.URL://url
                        case ParameterType.YesNo://YES/NO
                            return false;
                        default://all others
                            return (int)parameterType > 100;
                    }
                }
            }
            catch { }
            // This is reached for a null parameter or an exception, so both cases report that a
            // display unit type is present.
            return true;
        }

        /// <summary>
        /// Determines whether parameter has <see cref="DisplayUnitType"/> .
        /// </summary>
        /// <returns><c>true</c> if has display unit type the specified @param; otherwise, <c>false</c>.</returns>
        /// <param name="parameterType">Parameter type.</param>
        public static bool HasDisplayUnitType(ParameterType parameterType)
        {
            try
            {
                // Unlike the Parameter overload, this one treats every type not listed here as
                // having units. That includes Integer, Material and FamilyType, which the other
                // overload handles differently.
                switch (parameterType)
                {
                    case ParameterType.Invalid:
                    case ParameterType.Text:
                    case ParameterType.Integer:
                    case ParameterType.URL:
                    case ParameterType.Material:
                    case ParameterType.YesNo:
                    case ParameterType.FamilyType:
                        return false;
                }
            }
            catch { }
            return true;
        }

        /// <summary>
        /// Indicates whether parameter is hidden.
        /// </summary>
        /// <returns><c>true</c>, if parameter hidden, <c>false</c> otherwise.</returns>
        /// <param name="parameter">Parameter.</param>
        public static bool IsParameterHidden(Parameter parameter)
        {
            try
            {
                return IsParameterHidden(parameter.Definition);
            }
            catch { }
            // If reading the definition fails, for example on a null parameter, the parameter is
            // treated as hidden.
            return true;
        }

        /// <summary>
        /// Indicates whether parameter definition visible(is hide).
        /// </summary>
        /// <returns><c>true</c>, if parameter definition visible (is hide), <c>false</c> otherwise.</returns>
        /// <param name="parameterDefinition">Parameter.</param>
        public static bool IsParameterHidden(Definition parameterDefinition)
        {
            try
            {
                // A definition that is neither internal nor external counts as visible. Internal
                // and external definitions are hidden unless Visible is true.
                if (parameterDefinition is InternalDefinition)
                {
                    if (((InternalDefinition)parameterDefinition).Visible)
                    {
                        return false;
                    }
                }
                else if (parameterDefinition is ExternalDefinition)
                {

                    if (((ExternalDefinition)parameterDefinition).Visible)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch { }
            return true;
        }

        /// <summary>
        /// Determines whether <paramref name="oParameter"/> is valid.
        /// </summary>
        /// <returns><c>true</c> if <paramref name="oParameter"/> is valid; otherwise, <c>false</c>.</returns>
        /// <param name="oParameter">Parameter.</param>
        public static bool IsParameterValid(Parameter oParameter)
        {
            // In this utility, "valid" means writable: a non-null parameter that is read-only
            // returns false.
            if (oParameter != null)
            {
                if (!oParameter.IsReadOnly)
                {
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Gets the parameter.
        /// </summary>
        /// <returns>The parameter.</returns>
        /// <param name="element">Element.</param>
        /// <param name="oBuiltInParameter">O built in parameter.</param>
        public static Parameter GetParameter(this Element element, BuiltInParameter oBuiltInParameter)
        {
            Parameter p = null;
            try
            {
                if (element != null)
                {
                    p = element.get_Parameter(oBuiltInParameter);
                }
            }
            catch { }
            return p;
        }


        /// <summary>
        /// Gets the parameter by parameter name or alternative parameter name.
        /// </summary>
        /// <returns>The parameter.</returns>
        /// <param name="elem">Element.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="alternativeName">Alternative name.</param>
        public static Parameter GetParameter(Element elem, String name, string alternativeName)
        {
            Parameter p = null;
            // No null check is made on elem, so a null element throws to the caller. The
            // alternative name is tried only when the primary name is not found.
            p = elem.get_Parameter(name);
            if (p == null)
            {
                p = elem.get_Parameter(alternativeName);
            }
            return p;
        }

        /// <summary>  Gets parameter of type of instance element.
        ///     As defined by Revit SDK sample: CmdWindowDoor.cs
        /// </summary>
        /// <returns>The type parameter.</returns>
        /// <param name="element">Element.</param>
        /// <param name="parameterName">Parameter name.</param>
        public static Parameter GetTypeParameter(Element element, string parameterName)
        {
            try
            {
                // The lookup goes only to the type element and never checks the instance itself.
                // Exceptions are logged, and null is returned.
                Element typeElement = ElementInfoUtils.GetObjectTypeAsElement(element);
                if (typeElement != null)
                {
                    Parameter parameterType = typeElement.get_Parameter(parameterName);
                    if (parameterType != null)
                    {
                        return parameterType;
                    }

                }
            }
            catch (Exception ev)
            {
                DebugUtils.WriteLine(" aaaa  ", ev);
            }
            return null;
        }

        /// <summary>
        /// Gets the parameter.
        /// </summary>
        /// <returns>The parameter.</returns>
        /// <param name="element">Element.</param>
        /// <param name="parameterName">Parameter name.</param>
        public static Parameter GetParameter(this Element element, string parameterName)
        {
            if (element != null)
            {
                Parameter parameter = element.get_Parameter(parameterName);
                if (parameter == null)
                {
                    return null;
                }
                else
                {
                    return parameter;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the parameter by bic.
        /// </summary>
        /// <returns>The parameter.</returns>
        /// <param name="element">Element.</param>
        /// <param name="builtInParameter">Built in parameter.</param>
        public static Parameter GetParameter_InstanceOrType(this Element element, BuiltInParameter builtInParameter)
        {
            try
            {
                // The instance is checked first. The type is consulted only when the instance has
                // no such built-in parameter, so an instance value shadows the type value.
                Parameter paramObj = GetParameter(element, builtInParameter);
                if (paramObj == null)
                {
                    Element typeElement = ElementInfoUtils.GetObjectTypeAsElement(element);

                    if (typeElement != null)//this is for instance beam > beam type > get parameter from beam type
                    {
                        paramObj = GetParameter(typeElement, builtInParameter);
                    }
                }
                return paramObj;
            }
            catch (Exception ev)
            {
                DebugUtils.WriteLine(" aaaa  ", ev);
            }
            return null;
        }

        /// <summary>
        /// Gets the parameter by name from instance or type if not exists.
        /// </summary>
        /// <returns>The parameter.</returns>
        /// <param name="element">Element.</param>
        /// <param name="parameterName">Parameter name.</param>
        public static Parameter GetParameter_InstanceOrType(this Element element, string parameterName)
        {
            bool isType = false;
            return GetParameter_InstanceOrType(element, parameterName, ref isType);
        }

        /// <summary>
        /// Gets the parameter by name from instance or type if not exists.
        /// </summary>
        /// <returns>The parameter.</returns>
        /// <param name="element">Element.</param>
        /// <param name="parameterName">Parameter name name.</param>
        /// <param name="isType">If set to <c>true</c> is type.</param>
        public static Parameter GetParameter_InstanceOrType(this Element element, string parameterName, ref bool isType)
        {
            try
            {
                // The instance value wins. isType is set only when a parameter is found; when both
                // lookups fail, the caller's isType value is left as it was.
                Parameter paramObj = element.get_Parameter(parameterName);
                if (paramObj != null)
                {
                    isType = false;
                    return paramObj;
                }

                Element typeElement = ElementInfoUtils.GetObjectTypeAsElement(element);

                if (typeElement != null)
                {
                    paramObj = typeElement.get_Parameter(parameterName);
                    if (paramObj != null)
                    {
                        isType = true;
                        return paramObj;
                    }

                }
            }
            catch (Exception ev)
            {
                DebugUtils.WriteLine(" aaaa  ", ev);
            }
            return null;
        }

        /// <summary>
        /// Gets the parameter value object.
        /// </summary>
        /// <returns>The parameter value.</returns>
        /// <param name="element">Element.</param>
        /// <param name="builtInParameter">Built-in parameter.</param>
        public static Object GetParameterValue(Element element, BuiltInParameter builtInParameter)//copy parameter value
        {
            // A null element throws here instead of returning null.
            Parameter p = element.get_Parameter(builtInParameter);
            if (p == null)
            {
                return null;
            }
            return GetParameterValue(p);
        }

        /// <summary>  Gets the parameter value.</summary>
        /// <returns>The parameter value.</returns>
        /// <param name="p">    .</param>
        public static Object GetParameterValue(Parameter p)
        {//copy parameter value
            try
            {
                // Values come back boxed in the parameter's storage form: double in internal
                // units, string, ElementId or int. YesNo integers become bool, and
                // StorageType.None gives null.
                switch (p.StorageType)
                {
                    case StorageType.Double:
                        return p.AsDouble();
                    case StorageType.String:
                        return p.AsString();
                    case StorageType.ElementId:
                        return p.AsElementId();
                    case StorageType.Integer:
                        {
                            if (p.Definition.ParameterType == ParameterType.YesNo)
                            {
                                // Only exactly 1 maps to true; any other stored integer, including
                                // values above 1, maps to false.
                                return (p.AsInteger() == 1) ? true : false;
                            }
                            return p.AsInteger();
                        }
                }
            }
            catch (Exception ev)
            {
                DebugUtils.WriteLine(" aaaa  ", ev);
            }
            return null;
        }

        /// <summary>  Gets the parameter value as element. If it is not null.</summary>
        /// <returns>The parameter value as element.</returns>
        /// <param name="element">        Element.</param>
        /// <param name="oBuiltInParameter">O built in parameter.</param>
        public static Element GetParameterValueAsElement(Element element, BuiltInParameter oBuiltInParameter)
        {
            Parameter p = element.get_Parameter(oBuiltInParameter);
            return GetParameterValueAsElement(element.Document, p);
        }

        /// <summary>  Gets the parameter value as element.</summary>
        /// <returns>The parameter value as element.</returns>
        /// <param name="doc">.</param>
        /// <param name="p">  The Parameter.</param>
        public static Element GetParameterValueAsElement(Document doc, Parameter p)
        {
            if (p == null)
            {
                return null;
            }

            Object o = GetParameterValue(p);
            // Non-ElementId values, and ids that do not resolve to an element in doc, both give
            // null.
            ElementId e = o as ElementId;
            if (null != e)
            {
                Element element = CollectorUtils.GetElement(doc, e);
                if (element != null)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>  Gets the parameter value as element.</summary>
        /// <returns>The parameter value as element.</returns>
        /// <param name="element">       Element.</param>
        /// <param name="parameterName"> Name of the Parameter.</param>
        public static Element GetParameterValueAsElement(Element element, String parameterName)
        {
            Parameter p = element.get_Parameter(parameterName);
            return GetParameterValueAsElement(element.Document, p);
        }

        /// <summary>
        /// Gets the parameter value as element identifier.
        /// </summary>
        /// <returns>The parameter value as element identifier.</returns>
        /// <param name="element">Element.</param>
        /// <param name="oBuiltInParameter">O built in parameter.</param>
        public static ElementId GetParameterValueAsElementId(Element element, BuiltInParameter oBuiltInParameter)
        {
            try
            {
                // A null element gives InvalidElementId, but a missing parameter gives null, so
                // callers must handle both.
                if (element == null)
                    return ElementId.InvalidElementId;

                Parameter p = element.get_Parameter(oBuiltInParameter);
                if (p == null)
                {
                    return null;
                }

                Object o = GetParameterValue(p);
                ElementId e = o as ElementId;
                if (null != e)
                {
                    return e;
                }
            }
            catch (Exception ev)
            {
                DebugUtils.WriteLine(" GetParameterValueAsElementId(Element element, BuiltInParameter oBuiltInParameter)  ", ev);
            }
            return ElementId.InvalidElementId;
        }

        /// <summary>  Gets the parameter value as integer. if not exits return default value.</summary>
        /// <returns>The parameter value as integer.</returns>
        /// <param name="element">       Element.</param>
        /// <param name="parameterName"> Name of the Parameter.</param>
        /// <param name="defaultValue"> The default value.</param>
        public static int GetParameterValueAsInteger(this Element element, String parameterName, int defaultValue)
        {
            try
            {
                Parameter p = element.get_Parameter(parameterName);
                // The unboxing cast throws for a missing parameter (null) or a non-int value,
                // including a YesNo value boxed as bool. In each of these cases defaultValue is
                // returned.
                return (int)ParameterUtils.GetParameterValue(p);

            }
            catch { }
            return defaultValue;
        }

        /// <summary> Gets the parameter value as double. if not exits return 0.</summary>
        /// <returns>The parameter value as double.</returns>
        /// <param name="oElement">      The Element.</param>
        /// <param name="paramName">builtInParameter</param>
        public static double GetParameterValueAsDoubleNotNullable(Element oElement, BuiltInParameter paramName)
        {
            try
            {
                Object paramObj = ParameterUtils.GetParameterValue(oElement, paramName);
                if (paramObj == null)
                {
                    return 0;
                }

                return Convert.ToDouble(paramObj);
            }
            catch (Exception ev)
            {

                DebugUtils.WriteLine(" aaaa  ", ev);
            }
            return 0;
        }

        /// <summary>
        /// Gets the parameter value as integer. if not exits return default value
        /// </summary>
        /// <returns>The parameter value as integer.</returns>
        /// <param name="element">Element.</param>
        /// <param name="builtInParameter">Built in parameter.</param>
        /// <param name="defaultValue">Default value.</param>
        public static int GetParameterValueAsInteger(this Element element, BuiltInParameter builtInParameter, int defaultValue)
        {
            try
            {
                Parameter p = element.get_Parameter(builtInParameter);
                return (int)ParameterUtils.GetParameterValue(p);
            }
            catch { }
            return defaultValue;
        }

        /// <summary>
        /// Gets the parameter value as <see cref="bool"/>.
        /// </summary>
        /// <returns>The bool parameter value as not null able<see cref="bool"/>.</returns>
        /// <param name="oElement">O element.</param>
        /// <param name="name">Paramater name.</param>
        public static Boolean GetParameterValueAsBooleanNotNullable(this Element oElement, string name)
        {
            try
            {
                Boolean? parameterValue = GetParameterValueAsBooleanNullable(oElement, name);
                if (!parameterValue.HasValue)
                {
                    return false;
                }
                return parameterValue.Value;
            }
            catch (Exception ev)
            {
                DebugUtils.WriteLine(" aaaa  ", ev);
            }
            return false;
        }

        /// <summary>
        /// Gets the parameter value as <see cref="bool"/>.
        /// </summary>
        /// <returns>The bool parameter value as not null able<see cref="bool"/>.</returns>
        /// <param name="oElement">O element.</param>
        /// <param name="builtInParameter">Paramater bic.</param>
        public static Boolean GetParameterValueAsBooleanNotNullable(this Element oElement, BuiltInParameter builtInParameter)
        {
            try
            {
                Boolean? parameterValue = GetParameterValueAsBooleanNullable(oElement, builtInParameter);
                if (!parameterValue.HasValue)
                {
                    return false;
                }
                return parameterValue.Value;
            }
            catch (Exception ev)
            {
                DebugUtils.WriteLine(" aaaa  ", ev);
            }
            return false;
        }

        /// <summary>
        /// Gets the parameter value as <see cref="bool"/>.
        /// </summary>
        /// <returns>The bool parameter value as nullable<see cref="bool"/>.</returns>
        /// <param name="oElement">O element.</param>
        /// <param name="name">Paramater name.</param>
        public static Boolean? GetParameterValueAsBooleanNullable(Element oElement, string name)
        {
            try
            {
                object paramObj = GetParameterValue(oElement, name);
                if (paramObj == null)
                {
                    return null;
                }

                // Convert.ToBoolean treats any nonzero number as true. A string value must be
                // "True" or "False", or it throws, and the method then returns false rather than
                // null.
                return Convert.ToBoolean(paramObj);
            }
            catch (Exception ev)
            {
                DebugUtils.WriteLine(" aaaa  ", ev);
            }
            return false;
        }

        /// <summary>
        /// Gets the parameter value as <see cref="bool"/>.
        /// </summary>
        /// <returns>The bool parameter value as nullable<see cref="bool"/>.</returns>
        /// <param name="oElement">O element.</param>
        /// <param name="builtInParameter">Paramater bic.</param>
        public static Boolean? GetParameterValueAsBooleanNullable(Element oElement, BuiltInParameter builtInParameter)
        {
            try
            {
                object paramObj = GetParameterValue(oElement, builtInParameter);
                if (paramObj == null)
                {
                    return null;
                }

                return Convert.ToBoolean(paramObj);
            }
            catch (Exception ev)
            {
                DebugUtils.WriteLine(" aaaa  ", ev);
            }
            return false;
        }


        /// <summary>
        /// Gets the parameter value.
        /// </summary>
        /// <returns>The parameter value.</returns>
        /// <param name="element">Element.</param>
        /// <param name="ParameterName">Parameter name.</param>
        public static Object GetParameterValue(Element element, String ParameterName)
        {
            try
            {
                Parameter parameter = element.get_Parameter(ParameterName);
                if (parameter == null)
                {
                    return null;
                }
                return ParameterUtils.GetParameterValue(parameter);
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Gets the parameter value as <see cref="double"/>.
        /// </summary>
        /// <returns>The parameter value as nullable <see cref="double"/>.</returns>
        /// <param name="oElement">O element.</param>
        /// <param name="param">Bic.</param>
        public static Double? GetParameterValueAsDoubleNullable(Element oElement, BuiltInParameter param)
        {
            try
            {
                object paramObj = GetParameterValue(oElement, param);
                if (paramObj == null)
                {
                    return null;
                }

                return Convert.ToDouble(paramObj);
            }
            catch (Exception ev)
            {

                DebugUtils.WriteLine(" aaaa  ", ev);
            }
            return null;
        }

        /// <summary>
        /// Gets the parameter value as <see cref="double"/> null able.
        /// </summary>
        /// <returns>The parameter value as<see cref="Double"/>.</returns>
        /// <param name="oElement">O element.</param>
        /// <param name="paramName">Parameter name.</param>
        public static Double? GetParameterValueAsDoubleNullable(Element oElement, string paramName)
        {
            try
            {
                object paramObj = GetParameterValue(oElement, paramName);
                if (paramObj == null)
                {
                    return null;
                }

                return Convert.ToDouble(paramObj);
            }
            catch (Exception ev)
            {

                DebugUtils.WriteLine(" aaaa  ", ev);
            }
            return null;
        }

        /// <summary>
        /// Gets the parameter value as <see cref="double"/>.
        /// </summary>
        /// <returns>The parameter value as nullable <see cref="double"/>.</returns>
        /// <param name="parameter">O parameter.</param>
        public static Double? GetParameterValueAsDoubleNullable(Parameter parameter)
        {
            try
            {
                object paramObj = GetParameterValue(parameter);
                if (paramObj == null)
                {
                    return null;
                }

                return Convert.ToDouble(paramObj);
            }
            catch (Exception ev)
            {

                DebugUtils.WriteLine(" aaaa  ", ev);
            }
            return null;
        }

        /// <summary>
        /// Gets the list of parameters of the given parameter type.
        /// </summary>
        /// <returns>The element parameters.</returns>
        /// <param name="element">Element.</param>
        /// <param name="parameterType">Parameter type.</param>
        public static List<Parameter> GetElementParameters(Element element, ParameterType parameterType)
        {
            try
            {
                List<Parameter> parameters = new List<Parameter>();
                foreach (Parameter item in ParameterUtils.ParametersSet(element))
                {
                    // Parameters are returned in the element's ordered parameter sequence. If an
                    // exception occurs, null is returned instead of an empty list.
                    if (item.Definition.ParameterType == parameterType)
                    {
                        parameters.Add(item);
                    }
                }
                return parameters;
            }
            catch (Exception ev)
            {
                DebugUtils.WriteLine("  GetElementParameters(Element element, ParameterType parameterType)  ", ev);
            }
            return null;
        }

        /// <summary>
        /// Gets the multi language parameter.
        /// </summary>
        /// <returns>The multi language parameter.</returns>
        /// <param name="element">Element.</param>
        /// <param name="parameterTranslations">Parameter translations.</param>
        public static Parameter GetMultiLanguageParameter(this Element element, string parameterTranslations)
        {
            try
            {
                // Names are separated by ';' and trimmed, and the first name that resolves wins.
                // If none resolves the result is null, and a null input string also gives null.
                string[] names = parameterTranslations.Split(';');
                Parameter parameter = null;
                foreach (string name in names)
                {
                    parameter = ParameterUtils.GetParameter(element, name.Trim());
                    if (parameter != null)
                    {
                        return parameter;
                    }
                }
                return parameter;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Gets the multi language family parameter.
        /// </summary>
        /// <returns>The multi language family parameter.</returns>
        /// <param name="familyManager">Family manager.</param>
        /// <param name="parameterTranslations">Parameter translations.</param>
        public static FamilyParameter GetMultiLanguageParameter(FamilyManager familyManager, string parameterTranslations)
        {
            try
            {
                string[] names = parameterTranslations.Split(';');
                FamilyParameter parameter = null;
                foreach (string name in names)
                {
                    parameter = ParameterUtils.GetParameter(familyManager, name.Trim());
                    if (parameter != null)
                    {
                        return parameter;
                    }
                }
                return parameter;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Gets the parameter by name. If instance not contains parameter, get type.
        /// </summary>
        /// <returns>The parameter.</returns>
        /// <param name="oBeam">O beam.</param>
        /// <param name="parameterNames">Names.</param>
        public static Parameter GetParameter(Element oBeam, List<string> parameterNames)
        {
            try
            {
                Parameter parameter = null;
                if (oBeam != null)
                {
                    // All names are tried on the instance before any name is tried on the type, so
                    // a later name on the instance beats an earlier name on the type.
                    foreach (var item in parameterNames)
                    {
                        parameter = oBeam.get_Parameter(item);
                        if (parameter != null)
                        {
                            return parameter;
                        }
                    }

                    ElementType elementType = CollectorUtils.GetObjectType(oBeam);
                    if (elementType != null)
                    {
                        foreach (var item in parameterNames)
                        {
                            parameter = elementType.get_Parameter(item);
                            if (parameter != null)
                            {
                                return parameter;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }


        /// <summary>
        /// Sets the parameter value.
        /// </summary>
        /// <returns><c>true</c>, if parameter value was set, <c>false</c> otherwise.</returns>
        /// <param name="p">O p.</param>
        /// <param name="value">Value.</param>
        public static bool SetParameterValue(Parameter p, string value)
        {
            try
            {
                return p.Set(value);
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Sets the parameter value.
        /// </summary>
        /// <returns><c>true</c>, if parameter value was set, <c>false</c> otherwise.</returns>
        /// <param name="p">O p.</param>
        /// <param name="value">Value.</param>
        public static bool SetParameterValue(Parameter p, int value)
        {
            try
            {
                return p.Set(value);
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Sets the parameter value.
        /// </summary>
        /// <returns><c>true</c>, if parameter value was set, <c>false</c> otherwise.</returns>
        /// <param name="p">O p.</param>
        /// <param name="value">Value.</param>
        public static bool SetParameterValue(Parameter p, ElementId value)
        {
            try
            {
                return p.Set(value);
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Sets the parameter value.
        /// </summary>
        /// <returns><c>true</c>, if parameter value was set, <c>false</c> otherwise.</returns>
        /// <param name="p">O p.</param>
        /// <param name="value">Value.</param>
        public static bool SetParameterValue(Parameter p, double value)
        {
            try
            {
                return p.Set(value);
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Sets the parameter value.
        /// </summary>
        /// <returns><c>true</c>, if parameter value was set, <c>false</c> otherwise.</returns>
        /// <param name="p">O p.</param>
        /// <param name="value">Value.</param>
        public static bool SetParameterValue(Parameter p, object value)
        {
            try
            {
                // Read-only parameters are skipped for non-null values, but the null/DBNull branch
                // below still attempts a write regardless of IsReadOnly.
                if (!(value is DBNull) && value != null && !p.IsReadOnly)
                {
                    if (value is String)
                    {
                        string s = value.ToString();
                        return p.Set(s);
                    }
                    else if (value is double)
                    {
                        double d = (double)value;
                        return p.Set(d);
                    }
                    else if (value is decimal)
                    {
                        double d = Convert.ToDouble(value);
                        return p.Set(d);
                    }
                    else if (value is Element)
                    {
                        ElementId id = (value as Element).Id;
                        return p.Set(id);
                    }
                    else if (value is ElementId)
                    {
                        ElementId id = value as ElementId;
                        return p.Set(id);
                    }
                    else if (value is int)
                    {
                        int i = (int)value;
                        return p.Set(i);
                    }
                    else if (value is bool)
                    {
                        // A bool is stored as 1 or 0, which matches the integer convention used by
                        // YesNo parameters.
                        bool boolean = (bool)value;
                        int i = 0;
                        if (boolean)
                            i = 1;
                        return p.Set(i);
                    }
                }
                else if (value is DBNull || value == null)
                {
                    // null or DBNull clears the parameter to its storage type's empty value: 0,
                    // InvalidElementId or an empty string.
                    switch (p.StorageType)
                    {
                        case StorageType.Double:
                            return p.Set(0d);
                        case StorageType.ElementId:
                            return p.Set(ElementId.InvalidElementId);
                        case StorageType.String:
                            return p.Set(string.Empty);
                        case StorageType.Integer:
                            return p.Set(0);
                        default:
                            break;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Sets the parameter value non api.
        /// 
        /// uses while when you copy parameter value from on parameter to another paramaeter when all parameter values been fied etc..
        /// </summary>
        /// <returns><c>true</c>, if parameter value non API was set, <c>false</c> otherwise.</returns>
        /// <param name="doc">Document (Family) that will parameter set in.</param>
        /// <param name="p">Parameter that will be set.</param>
        /// <param name="value">Value that will be set to parameter.</param>
        public static bool SetParameterValueNonApi(Document doc, Parameter p, object value)
        {
            try
            {
                // Double values are treated as display units and converted to internal units
                // before being set. Example: 1000 for a length shown in millimetres becomes about
                // 3.2808 internal feet.
                if (!(value is DBNull) && value != null && p.StorageType == StorageType.Double)
                {//overcoming bug FB2-78099 of set parameter with string and convert to internal value 28.05.2018.
                    if (value is string)
                    {
                        double d = 0;
                        // Plain numbers are parsed first and assumed to be in the parameter's
                        // display unit. Only text that is not a plain number, such as a value with
                        // a unit suffix, goes through the document's unit formatting.
                        if (DoubleUtilities.TryParse((string)value, out d))
                        {
                            // ConvertToInternalUnits works on the DisplayUnitType, so it depends
                            // on the parameter having one. For unitless doubles the conversion is
                            // expected to leave the value unchanged.
                            d = ConvertToInternalUnits(d, p.DisplayUnitType);
                            return p.Set(d);
                        }
                        else
                        {
                            try
                            {
                                doc.GetUnits();
                                if (UnitFormatUtils.TryParse(doc.GetUnits(), p.Definition.UnitType, (string)value, out d))
                                {
                                    return p.Set(d);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    else
                    {
                        //overcoming bug FB2-78099 of set parameter with string and convert to internal value 28.05.2018.
                        double d = ConvertToInternalUnits(Convert.ToDouble(value), p.DisplayUnitType);
                        return p.Set(d);
                    }
                }
                else
                {
                    // Non-double parameters, and null values, use the generic setter, which writes
                    // values as given with no unit conversion.
                    return SetParameterValue(p, value);
                }
            }
            catch
            {
            }
            return false;
        }

        public static bool SetParameterValue(Element element, BuiltInParameter builtInParameter, string value)
        {
            Parameter p = element.get_Parameter(builtInParameter);
            if (p == null)
            {
                return false;
            }
            return SetParameterValue(p, value);
        }

        public static bool SetParameterValue(Element element, BuiltInParameter builtInParameter, double value)
        {
            Parameter p = element.get_Parameter(builtInParameter);
            if (p == null)
            {
                return false;
            }
            return SetParameterValue(p, value);
        }

        public static bool SetParameterValue(Element element, BuiltInParameter builtInParameter, bool value)
        {
            Parameter p = element.get_Parameter(builtInParameter);
            if (p == null)
            {
                return false;
            }
            return SetParameterValue(p, value);
        }

        public static bool SetParameterValue(Element element, BuiltInParameter builtInParameter, int value)
        {
            Parameter p = element.get_Parameter(builtInParameter);
            if (p == null)
            {
                return false;
            }
            return SetParameterValue(p, value);
        }

        public static bool SetParameterValue(Element element, BuiltInParameter builtInParameter, ElementId value)
        {
            Parameter p = element.get_Parameter(builtInParameter);
            if (p == null)
            {
                return false;
            }
            return SetParameterValue(p, value);
        }

        public static bool SetParameterValue(Element element, string parameterName, string value)
        {
            if (element == null)
                return false;
            Parameter p = element.get_Parameter(parameterName);
            if (p == null)
            {
                return false;
            }
            return SetParameterValue(p, value);
        }

        public static bool SetParameterValue(Element element, string parameterName, double value)
        {
            Parameter p = element.get_Parameter(parameterName);
            if (p == null)
            {
                return false;
            }
            return SetParameterValue(p, value);
        }

        public static bool SetParameterValue(Element element, string parameterName, Object value)
        {
            Parameter p = element.get_Parameter(parameterName);
            if (p == null)
            {
                return false;
            }
            return SetParameterValue(p, value);
        }

        public static bool SetParameterValue(Element element, BuiltInParameter bic, Object value)
        {
            Parameter p = element.get_Parameter(bic);
            if (p == null)
            {
                return false;
            }
            return SetParameterValue(p, value);
        }

        public static bool CopyParameterValue(Element from, Element to, BuiltInParameter bic)
        {
            try
            {
                if (from != null && to != null)
                {
                    return ParameterUtils.SetParameterValue(to, bic, ParameterUtils.GetParameterValue(from, bic));
                }
            }
            catch { }
            return false;
        }

        public static bool SetParameterValue(Element element, string parameterName, Object value, Type type)
        {
            Parameter p = element.get_Parameter(parameterName);
            if (p != null)
            {
                try
                {
                    // ChangeType throws for a null value or a value that cannot be converted; in
                    // both cases false is returned.
                    Object valueCast = System.Convert.ChangeType(value, type);
                    return SetParameterValue(p, valueCast);
                }
                catch { }
            }
            return false;
        }

        public static bool SetParameterValueInstanceOrType(Element element, string parameterName, Object value)
        {
            Parameter p = element.get_Parameter(parameterName);
            if (p != null)
            {
                return SetParameterValue(p, value);
            }
            else
            {
                // The type is tried only when the instance lacks the name. A found but read-only
                // instance parameter is not retried on the type.
                Element typeElement = ElementInfoUtils.GetObjectTypeAsElement(element);
                if (typeElement != null)//this is for instance beam > beam type > get parameter from beam type
                {
                    p = typeElement.get_Parameter(parameterName);
                    if (p != null)
                    {
                        return SetParameterValue(p, value);
                    }
                }
            }
            return false;
        }


        public static bool SetParameterSingleValue1(Element element, string value)
        {
            // A write happens only when the element has exactly one writable parameter; zero or
            // several return false.
            ParameterSet parameters = ParameterUtils.ParametersSet(element);
            List<Parameter> list = new List<Parameter>();
            foreach (Parameter parameter in parameters)
            {
                if (!parameter.IsReadOnly)
                {
                    list.Add(parameter);
                }
            }
            if (list.Count == 1)
            {
                return ParameterUtils.SetParameterValue(list[0], value);
            }
            return false;
        }




        public static void SetParameterValue(Parameter parameterFrom, Parameter parameterTo)
        {
            if (parameterTo == null || parameterFrom == null)
            {
                return;
            }
            // Returns only when both sides lack a value. If only the source has no value, its
            // default is still copied.
            if (!parameterFrom.HasValue && !parameterTo.HasValue)
            {
                return;
            }

            // Values are copied only between matching storage types. The ElementId branch does not
            // check the source type, and the As* getter for a mismatched type is still called
            // first.
            if (parameterTo.StorageType == StorageType.Double)
            {
                double left_a = parameterFrom.AsDouble();
                if (parameterFrom.StorageType == StorageType.Double)
                {
                    try
                    {
                        if (!parameterTo.IsReadOnly)
                            parameterTo.Set(left_a);
                    }
                    catch { }
                }
            }
            else if (parameterTo.StorageType == StorageType.ElementId)
            {
                ElementId left_a = parameterFrom.AsElementId();
                try
                {
                    if (!parameterTo.IsReadOnly)
                        parameterTo.Set(left_a);
                }
                catch { }
            }
            else if (parameterTo.StorageType == StorageType.Integer)
            {
                int left_a = parameterFrom.AsInteger();
                if (parameterFrom.StorageType == StorageType.Integer)
                {
                    try
                    {
                        if (!parameterTo.IsReadOnly)
                            parameterTo.Set(left_a);
                    }
                    catch { }
                }
            }
            else if (parameterTo.StorageType == StorageType.String)
            {
                string left_a = parameterFrom.AsString();
                if (parameterFrom.StorageType == StorageType.String)
                {
                    try
                    {
                        if (!parameterTo.IsReadOnly)
                            parameterTo.Set(left_a);
                    }
                    catch { }
                }
            }
        }

        public static string GetParameterSingleValueAsString1(Element element)
        {
            try
            {
                ParameterSet parameters = ParameterUtils.ParametersSet(element);
                List<Parameter> list = new List<Parameter>();
                foreach (Parameter parameter in parameters)
                {
                    if (!parameter.IsReadOnly)
                    {
                        list.Add(parameter);
                    }
                }
                if (list.Count == 1)
                {
                    return ParameterUtils.GetParameterValueString(list[0]);
                }
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Copies the parameters from from to destination.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="destination">Destination.</param>
        public static void CopyAllInstanceParameters(this Element source, Element destination)
        {
            foreach (Parameter item in ParameterUtils.ParametersSet(source))
            {
                try
                {
                    // The match is by definition name, not by identity. Values are copied raw, in
                    // internal units, and a failure on one parameter does not stop the rest.
                    Parameter destinationParameter = destination.get_Parameter(item.Definition.Name);
                    if (destinationParameter != null)
                    {
                        if (!destinationParameter.IsReadOnly)
                        {
                            Object value = ParameterUtils.GetParameterValue(item);
                            ParameterUtils.SetParameterValue(destinationParameter, value);
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Copies the parameters from from to destination.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="destination">Destination.</param>
        public static void CopyAllInstanceOrTypeParameters(Element source, Element destination)
        {
            // This iterates the destination's writable parameters and pulls each value from the
            // source's instance or type. A null source value leaves the destination unchanged
            // instead of clearing it.
            foreach (Parameter item in ParameterUtils.ParametersSet(destination))//this is for other elements for parameter setting.
            {
                try
                {
                    if (item != null && !item.IsReadOnly)
                    {
                        Object value = ParameterUtils.GetParameterValueInstaceOrType(source, item.Definition.Name);
                        if (value != null)
                        {
                            ParameterUtils.SetParameterValue(item, value);
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Gets the parameter value by name from instance and/or type or null if not exists
        /// </summary>
        /// <returns>The parameter value od null if not exists.</returns>
        /// <param name="_element">Element.</param>
        /// <param name="ParameterName">Parameter name.</param>
        public static Object GetParameterValueInstaceOrType(Element _element, String ParameterName)
        {
            Parameter p = null;
            return GetParameterValueInstaceOrType(_element, ParameterName, ref p);
        }

        /// <summary>
        /// Gets the parameter value by name from instance and/or type or 0 if not exists
        /// </summary>
        /// <returns>The parameter value or 0 if not exists.</returns>
        /// <param name="_element">Element.</param>
        /// <param name="ParameterName">Parameter name.</param>
        public static double GetParameterValueInstaceOrTypeDoubleNotNulable(Element _element, String ParameterName)
        {
            try
            {
                Parameter p = null;
                // If nothing is found, the null result makes the cast throw; an int or bool result
                // throws as well. In those cases 0 is returned.
                return (double)GetParameterValueInstaceOrType(_element, ParameterName, ref p);
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// Gets the parameter value by name from instance and/or type or null if not exists
        /// </summary>
        /// <returns>The parameter value od null if not exists.</returns>
        /// <param name="_element">Element.</param>
        /// <param name="ParameterName">Parameter name.</param>
        public static Object GetParameterValueInstaceOrType(Element _element, String ParameterName, ref Parameter p)
        {
            try
            {
                Object value = null;

                p = _element.get_Parameter(ParameterName);
                if (p != null)
                {
                    value = ParameterUtils.GetParameterValue(p);
                }

                // A null instance value falls through to the type, so p ends up referring to the
                // type parameter when that is what was read.
                if (value == null)
                {
                    Element e = ElementInfoUtils.GetObjectTypeAsElement(_element);
                    if (e != null)
                    {
                        p = e.get_Parameter(ParameterName);
                        if (p == null)
                        {
                            return null;
                        }
                        value = ParameterUtils.GetParameterValue(p);

                    }
                }
                return value;
            }
            catch (Exception ev)
            {

                DebugUtils.WriteLine(" aaaa  ", ev);
            }
            return null;
        }


        /// <summary>
        /// Gets the parameter value string.
        /// </summary>
        /// <returns>The parameter value string.</returns>
        /// <param name="p">Parameter.</param>
        /// <param name="returnApiValueAsString">If set to <c>true</c> return values same as API without any convertion.</param>
        public static string GetParameterValueString(Parameter p, bool returnApiValueAsString = false)
        {
            try
            {
                switch (p.StorageType)
                {
                    case StorageType.Double:
                        {
                            if (!returnApiValueAsString)
                            {
                                // AsValueString formats with the document's units, so the text can
                                // include unit symbols and rounding; a null result becomes an
                                // empty string.
                                string inches = p.AsValueString();
                                if (inches == null)
                                {
                                    return "";
                                }
                                return inches;
                            }
                            else
                            {
                                return p.HasValue ? Convert.ToString(p.AsDouble()) : "";
                            }
                        }
                    case StorageType.String:
                        {
                            string s = p.AsString();
                            if (s == null)
                            {
                                return "";
                            }
                            return s;
                        }
                    case StorageType.ElementId:
                        {
                            if (!returnApiValueAsString)
                            {
                                // The ElementId is rebuilt from its integer value before it is
                                // resolved in the owning element's document. A missing element or
                                // a null name yields an empty string.
                                ElementId e = new ElementId(p.AsElementId().IntegerValue);
                                Element element = CollectorUtils.GetElement(p.Element.Document, e);
                                if (element == null) return "";
                                if (element.Name == null) return "";
                                return element.Name;
                            }
                            else
                            {
                                return p.AsElementId().IntegerValue.ToString();
                            }
                        }

                    case StorageType.Integer:
                        {
                            // The cast assumes an internal definition. A shared or external
                            // integer parameter fails the cast and the outer catch returns an
                            // empty string.
                            if ((int)(p.Definition as InternalDefinition).BuiltInParameter == (int)BuiltInParameter.VIEW_DISCIPLINE)
                            {
                                int value = p.AsInteger();
                                if (Enum.IsDefined(typeof(ViewDiscipline), value))
                                {
                                    return ((ViewDiscipline)value).ToString();
                                }
                                else
                                {
                                    return value.ToString();
                                }
                            }
                            else
                            {
                                if (p.Definition.ParameterType == ParameterType.YesNo)
                                {
                                    if (p.AsInteger() == 1)
                                        return Convert.ToString(true);
                                    else
                                        return Convert.ToString(false);
                                }
                                else
                                {
                                    return Convert.ToString(p.AsInteger());
                                }
                            }
                        }
                }
            }
            catch (Exception ev)
            {

                DebugUtils.WriteLine(" aaaa  ", ev);
            }
            return "";
        }


        /// <summary>
        /// Gets the parameter value string.
        /// </summary>
        /// <returns>The parameter value string.</returns>
        /// <param name="element">Element.</param>
        /// <param name="ParameterName">Parameter name.</param>
        public static string GetParameterValueString(Element element, String ParameterName)
        {
            try
            {
                if (element != null)
                {
                    Parameter parameter = element.get_Parameter(ParameterName);
                    if (parameter == null)
                    {
                        return "";
                    }
                    return ParameterUtils.GetParameterValueString(parameter);
                }
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Gets the parameter value string.
        /// </summary>
        /// <returns>The parameter value string.</returns>
        /// <param name="element">Element.</param>
        /// <param name="builtInParameter">Built in parameter.</param>
        public static string GetParameterValueString(this Element element, BuiltInParameter builtInParameter)
        {
            try
            {
                Parameter parameter = element.get_Parameter(builtInParameter);
                if (parameter == null)
                {
                    return "";
                }
                return ParameterUtils.GetParameterValueString(parameter);
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Copies the parameters from from to destination with parameters exeptions.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="destination">Destination.</param>
        /// <param name="exeptions">Exeptions.</param>
        public static void CopyAllInstanceParameters(this Element source, Element destination, int[] exeptions)
        {
            foreach (Parameter item in ParameterUtils.ParametersSet(source))
            {
                try
                {
                    Parameter destinationParameter = destination.get_Parameter(item.Definition.Name);
                    // The exception ids are compared with the destination parameter's element id.
                    // A parameter missing on the destination throws here and is skipped by the
                    // catch before the null check is reached.
                    if (exeptions.Contains(destinationParameter.Id.IntegerValue))
                    {
                        continue;
                    }
                    if (destinationParameter != null)
                    {
                        if (!destinationParameter.IsReadOnly)
                        {
                            Object value = ParameterUtils.GetParameterValue(item);
                            ParameterUtils.SetParameterValue(destinationParameter, value);
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Gets the value of parameter.
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="elem">Element.</param>
        /// <param name="name">Name.</param>
        /// <param name="alternativeName">Alternative name.</param>
        public static object GetValue(Element elem, string name, string alternativeName)
        {
            Parameter p = GetParameter(elem, name, alternativeName);
            if (p != null)
            {
                return GetParameterValue(p);
            }
            return null;
        }

        /// <summary>
        /// Gets the parameter value as not nullable double.
        /// </summary>
        /// <returns>The parameter value as not nullable double.</returns>
        /// <param name="oElement">O element.</param>
        /// <param name="paramName">Parameter name.</param>
        /// <summary>
        /// The value as a number; defaultValue where the element has no such parameter or no value.
        /// </summary>
        public static double GetParameterValueAsDoubleNotNullable(Element oElement, string paramName, double defaultValue)
        {
            return GetParameterValueAsDoubleNullable(oElement, paramName) ?? defaultValue;
        }

        public static double GetParameterValueAsDoubleNotNullable(Element oElement, string paramName)
        {
            try
            {
                if (oElement == null) return 0;
                Object paramObj = ParameterUtils.GetParameterValue(oElement, paramName);
                if (paramObj == null)
                {
                    return 0;
                }
                return Convert.ToDouble(paramObj);
            }
            catch (Exception ev)
            {

                DebugUtils.WriteLine(" aaaa  ", ev);
            }
            return 0;
        }

        /// <summary>
        /// Gets the parameter value as not nullable double.
        /// </summary>
        /// <returns>The parameter value as not nullable double.</returns>
        /// <param name="param">O parameter.</param>
        public static double GetParameterValueAsDoubleNotNullable(this Parameter param)
        {
            try
            {
                Object paramObj = ParameterUtils.GetParameterValue(param);
                if (paramObj == null)
                {
                    return 0;
                }
                double d = 0;
                // The value is round-tripped through a current-culture string, so a bool gives 0
                // and decimal separators follow the current culture.
                if (!double.TryParse(paramObj.ToString(), out d))
                {
                    d = 0;
                }
                return d;
            }
            catch (Exception ev)
            {

                DebugUtils.WriteLine(" aaaa  ", ev);
            }
            return 0;
        }

        public static void SetParameterValues(Element element, Dictionary<string, object> parameters)
        {
            foreach (KeyValuePair<string, object> kvp in parameters)
            {
                // Keys that are missing on the element are skipped silently, and the write results
                // are discarded.
                Parameter p = GetParameter(element, kvp.Key);
                if (p != null)
                {
                    SetParameterValue(p, kvp.Value);
                }
            }
        }

        /// <summary>
        /// Sets the parameter value.
        /// </summary>
        /// <returns><c>true</c>, if parameter value was set, <c>false</c> otherwise.</returns>
        /// <param name="p">O p.</param>
        /// <param name="value">Value.</param>
        public static bool SetParameterValueString(Parameter p, string value)
        {
            try
            {
                return p.SetValueString(value);
            }
            catch { }
            return false;
        }

        public static bool SetParameterValueString(Element element, string parameterName, string value)
        {
            try
            {
                Parameter p = GetParameter(element, parameterName);
                if (p != null)
                {
                    // String parameters are set directly. Other storage types parse the text with
                    // SetValueString, which interprets it in display units.
                    if(p.StorageType == StorageType.String)
                        return p.Set(value);
                    return SetParameterValueString(p, value);
                }
            }
            catch { }
            return false;
        }

        public static bool ValidateValue(bool isDouble, StorageType storageType, ParameterType parameterType, string value)
        {
            if (isDouble)
            {
                double val = 0;
                // Uses current-culture parsing. When isDouble is false, only Integer storage is
                // checked; YesNo values must be "true" or "false" ignoring case.
                if (!double.TryParse(value, out val))
                {
                    return false;
                }
            }
            else//Int 
            {
                switch (storageType)
                {
                    case StorageType.None:
                        break;
                    case StorageType.Integer:
                        if (parameterType == ParameterType.YesNo)
                        {
                            if (!value.ToLower().Equals("true") && !value.ToLower().Equals("false"))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            int val = 0;
                            if (!int.TryParse(value, out val))
                            {
                                return false;
                            }
                        }
                        break;
                    default:
                        break;
                }
              
            }
            return true;
        }
        /// <summary>
        /// Gets the length from the first double parameter whose name is one of the 
        /// translations in the resource language definition <see cref="Resources.mlLength"/>.
        /// </summary>
        /// <returns>The parameter value, or 0 if not found.</returns>
        /// <param name="element">The Element.</param>
        public static double GetLengthByName(Element element)
        {
            try
            {
                double? value = GetLengthByNameNullable(element);
                if (!value.HasValue)
                {
                    return 0d;
                }
                return value.Value;
            }
            catch (Exception ev)
            {
                DebugUtils.WriteLine(" GetLengthByName(Autodesk.Revit.DB.Element element)  ", ev);
            }
            return 0d;
        }

        /// <summary>
        /// Gets the length from the first double parameter whose name is one of the 
        /// translations in the resource language definition <see cref="Resources.mlLength"/>.
        /// </summary>
        /// <returns>The parameter value, or null if not found.</returns>
        /// <param name="element">The Element.</param>
        public static double? GetLengthByNameNullable(Element element)
        {
            try
            {
                // The resource string holds ';'-separated translated names. The first name found
                // with double storage wins, and its value is returned in internal units.
                string parameterTranslations = NordeMex.ElementUtils.Properties.Resources.mlLength;
                string[] names = parameterTranslations.Split(';');
                Parameter parameter = null;
                foreach (string name in names)
                {
                    parameter = element.get_Parameter(name);
                    if (parameter != null)
                    {
                        if (parameter.StorageType == StorageType.Double)
                        {
                            return parameter.AsDouble();
                        }
                    }
                }
            }
            catch (Exception ev)
            {

                DebugUtils.WriteLine(" GetLengthByNameNullable(Autodesk.Revit.DB.Element element)  ", ev);
            }
            return null;
        }

        /// <summary>
        /// Gets the parameter.
        /// </summary>
        /// <returns>The parameter.</returns>
        /// <param name="element">Element.</param>
        /// <param name="definition">Definition.</param>
        public static Parameter GetParameter(Element element, Definition definition)
        {
            Parameter p = null;
            try
            {
                p = element.get_Parameter(definition);
            }
            catch { }
            return p;
        }

        /// <summary>
        /// Gets the parameter.
        /// </summary>
        /// <returns>The parameter.</returns>
        /// <param name="element">Element.</param>
        /// <param name="definition">Definition.</param>
        public static Parameter GetParameter(FamilySymbol element, Definition definition)
        {
            Parameter p = null;
            try
            {
                p = element.get_Parameter(definition);
            }
            catch { }
            return p;
        }

        /// <summary>
        /// Gets the parameter.
        /// </summary>
        /// <returns>The parameter.</returns>
        /// <param name="element">Element.</param>
        /// <param name="definition">Definition.</param>
        public static Parameter GetParameter(FamilyInstance element, Definition definition)
        {
            Parameter p = null;
            try
            {
                p = element.get_Parameter(definition);
            }
            catch { }
            return p;
        }


        /// <summary>
        /// Gets the parameter of the the in the family document.
        /// </summary>
        /// <returns>The family parameter.</returns>
        /// <param name="familyManager">Family manager.</param>
        /// <param name="name">Name of Parameter.</param>
        public static FamilyParameter GetParameter(this FamilyManager familyManager, string name)
        {
            FamilyParameter p = null;
            try
            {
                p = familyManager.get_Parameter(name);
            }
            catch { }
            return p;
        }

        /// <summary>
        /// Gets the parameter of the the in the family document.
        /// </summary>
        /// <returns>The family parameter.</returns>
        /// <param name="familyManager">Family manager.</param>
        /// <param name="builtInParameter">Bic.</param>
        public static FamilyParameter GetParameter(FamilyManager familyManager, BuiltInParameter builtInParameter)
        {
            FamilyParameter p = null;
            try
            {
                p = familyManager.get_Parameter(builtInParameter);
            }
            catch { }
            return p;
        }

        /// <summary>
        ///In the project that is currently being edited as a project, 
        ///add a user-defined shared parameter not bound to any category to the family document. 
        ///This can be done by using the FamilyManager.AddParameter of the family manager's method.
        /// </summary>
        public static FamilyParameter AddParameter(FamilyManager familyManager, string name, BuiltInParameterGroup builtInParameterGroup, ParameterType parameterType, bool instance)
        {
            FamilyParameter p = null;
            try
            {
                // Any failure, such as a duplicate name, returns null instead of throwing.
                p = familyManager.AddParameter(name, builtInParameterGroup, parameterType, instance);
            }
            catch
            {
                p = null;
            }
            return p;
        }

        public static bool SetNonApi(Document familyDoc, FamilyParameter parameter, object value)
        {
            // isSet stays true even when text parsing fails and nothing is written; only an
            // exception makes it false.
            bool isSet = true;
            try
            {
                // This follows the same unit convention as SetParameterValueNonApi, but writes
                // through the family manager for the current family type.
                if (!(value is DBNull) && value != null && parameter.StorageType == StorageType.Double)
                {//overcoming bug FB2-78099 of set parameter with string and convert to internal value 28.05.2018.
                    if (value is string)
                    {
                        double d = 0;
                        if (DoubleUtilities.TryParse((string)value, out d))
                        {
                            d = ConvertToInternalUnits(d, parameter.DisplayUnitType);
                            familyDoc.FamilyManager.Set(parameter, d);
                        }
                        else
                        {
                            try
                            {
                                familyDoc.GetUnits();
                                if (UnitFormatUtils.TryParse(familyDoc.GetUnits(), parameter.Definition.UnitType, (string)value, out d))
                                {
                                    familyDoc.FamilyManager.Set(parameter, d);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    else
                    {
                        //overcoming bug FB2-78099 of set parameter with string and convert to internal value 28.05.2018.
                        double d = ConvertToInternalUnits(Convert.ToDouble(value), parameter.DisplayUnitType);
                        familyDoc.FamilyManager.Set(parameter, d);
                    }
                }
                else if (!(value is DBNull) && value != null && parameter.StorageType == StorageType.Integer)
                {
                    bool b;
                    int i = (value is string && bool.TryParse((string)value, out b)) ? (b ? 1 : 0) : Convert.ToInt32(value);
                    familyDoc.FamilyManager.Set(parameter, i);
                }
                else if (parameter.StorageType == StorageType.ElementId && (value is ElementId || value is Element))
                {
                    familyDoc.FamilyManager.Set(parameter, value is Element ? ((Element)value).Id : (ElementId)value);
                }
                else
                {
                    string value_as_string = "";
                    try
                    {
                        // A null value makes ToString throw, which is caught, so an empty string
                        // is then set. Remaining values are set as text.
                        value_as_string = value.ToString();
                    }
                    catch
                    {
                    }
                    familyDoc.FamilyManager.Set(parameter, value_as_string);
                }
            }
            catch
            {
                isSet = false;
            }
            return isSet;
        }

        public static bool Set(FamilyManager familyManager, FamilyParameter parameter, string value)
        {
            bool isSet = true;
            try
            {
                familyManager.Set(parameter, value);
            }
            catch
            {
                isSet = false;
            }
            return isSet;
        }

        public static bool Set(FamilyManager familyManager, FamilyParameter parameter, double value)
        {
            bool isSet = true;
            try
            {
                familyManager.Set(parameter, value);
            }
            catch
            {
                isSet = false;
            }
            return isSet;
        }

        public static bool SetValueString(FamilyManager familyManager, FamilyParameter parameter, string value)
        {
            bool isSet = true;
            try
            {
                familyManager.SetValueString(parameter, value);
            }
            catch
            {
                isSet = false;
            }
            return isSet;
        }

        /// <summary>
        /// Gets the parameter value as string. 
        /// </summary>
        /// <returns>The parameter value as string.</returns>
        /// <param name="familyDocument">Familly document.</param>
        /// <param name="familyType">Familly type.</param>
        /// <param name="familyParameter">Familly parameter.</param>
        public static string GetParameterValueAsString(Document familyDocument, FamilyType familyType, FamilyParameter familyParameter)
        {
            try
            {
                switch (familyParameter.StorageType)
                {
                    case StorageType.Double:
                        {
                            return familyType.AsValueString(familyParameter);
                        }
                    case StorageType.String:
                        {
                            return familyType.AsString(familyParameter);
                        }
                    case StorageType.ElementId:
                        {
                            ElementId e = familyType.AsElementId(familyParameter);
                            Element element = CollectorUtils.GetElement(familyDocument, e);
                            if (element != null)
                            {
                                return element.Name;
                            }
                            return string.Empty;
                        }
                    case StorageType.Integer:
                        {
                            if (familyParameter.Definition.ParameterType == ParameterType.YesNo)
                            {
                                int? value = familyType.AsInteger(familyParameter);
                                // A null result fails the equality test, so a missing value reads
                                // as false.
                                if (value == 1 && value != null)
                                    return Convert.ToString(true);
                                else
                                    return Convert.ToString(false);
                            }
                            else
                            {
                                return familyType.AsInteger(familyParameter).ToString();
                            }
                        }
                }
            }
            catch
            {
                return string.Empty;
            }
            return string.Empty;
        }


        /// <summary>
        /// Sets the allow vary between groups to default (yes) of parameters wolud be variyed other in another group after copying to group.
        /// </summary>
        /// <returns>The groups that were varied.</returns>
        /// <param name="doc">Document</param>
        /// <param name="p">Parameter</param>
        /// <param name="varies">If set to <c>true</c> then</param>
        public static List<ElementId> SetAllowVaryBetweenGroups(Document doc, Parameter p, bool varies)
        {
            return SetAllowVaryBetweenGroups(doc, p.Definition as InternalDefinition, varies);
        }
        public static List<ElementId> SetAllowVaryBetweenGroups(Document doc, InternalDefinition parameterInternalDef, bool varies)
        {
            List<ElementId> variedGroups = new List<ElementId>();
            try
            {
                variedGroups = parameterInternalDef.SetAllowVaryBetweenGroups(doc, varies).ToList();
            }
            catch
            { }
            return variedGroups;
        }
        public static List<ElementId> SetAllowVaryBetweenGroupsIfNot(Document doc, Parameter p)
        {
            try
            {
                InternalDefinition internalD = p.Definition as InternalDefinition;
                // The method returns null both when the definition already varies and when it is
                // not internal, not an empty list.
                if (internalD != null && !internalD.VariesAcrossGroups)
                {
                    return SetAllowVaryBetweenGroups(doc, internalD, true);
                }
            }
            catch { }
            return null;
        }

        public static void SetVariesAcrossGroups(Document doc, ref List<int> parameterIdsSetForGroupsAsVariance, ref Parameter p)
        {
            // The id list prevents the same parameter from being set twice. p.Id is read before
            // the null check, so a null p throws here, outside the try.
            if (!parameterIdsSetForGroupsAsVariance.Contains(p.Id.IntegerValue))
            {
                try
                {
                    if (p != null && !(p.Definition as InternalDefinition).VariesAcrossGroups)
                    {
                        (p.Definition as InternalDefinition).SetAllowVaryBetweenGroups(doc, true);
                        parameterIdsSetForGroupsAsVariance.Add(p.Id.IntegerValue);
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Copies the parameter value from one parameter to another parameter.
        /// </summary>
        /// <param name="oElement">Fo element.</param>
        /// <param name="bic">Bic of the parameter the value is copied from.</param>
        /// <param name="parameterName">Parameter name.</param>
        public static void CopyParameter(Element oElement, BuiltInParameter bic, string parameterName)
        {
            try
            {
                ParameterUtils.SetParameterValue(oElement, parameterName, ParameterUtils.GetParameterValue(oElement, bic));
            }
            catch { }
        }

        /// <summary>
        /// Copies the parameter value from one parameter to another parameter.
        /// </summary>
        /// <param name="oElement">Fo element.</param>
        /// <param name="copyFrom">Copy from.</param>
        /// <param name="copyTo">Copy to.</param>
        public static void CopyParameter(Element oElement, string copyFrom, string copyTo)
        {
            try
            {
                ParameterUtils.SetParameterValue(oElement, copyTo, ParameterUtils.GetParameterValue(oElement, copyFrom));
            }
            catch { }
        }

        /// <summary>
        /// Copies the parameter value from one parameter to another parameter.
        /// </summary>
        /// <param name="oElement">Fo element.</param>
        /// <param name="copyFrom">Copy from.</param>
        /// <param name="copyTo">Copy to.</param>
        public static bool CopyParameterInstanceOrType(Element oElement, string copyFrom, string copyTo)
        {
            try
            {
                return ParameterUtils.SetParameterValueInstanceOrType(oElement, copyTo, ParameterUtils.GetParameterValueInstaceOrType(oElement, copyFrom));
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Contains the parameter in elements itemsAnd or type at least one
        /// </summary>
        /// <returns><c>true</c>, if a type parameter in elements was contansed, <c>false</c> otherwise.</returns>
        /// <param name="parameterNames">Parameter names.</param>
        /// <param name="elements">Elements.</param>
        public static bool ContainsTypeParameter(List<string> parameterNames, List<Element> elements)
        {
            bool isType = false;
            if (parameterNames != null && parameterNames.Count > 0)
            {
                if (elements != null && elements.Count > 0)
                {
                    foreach (var item in elements)
                    {
                        try
                        {
                            foreach (var parameterItem in parameterNames)
                            {
                                isType = false;
                                Parameter p = GetParameter_InstanceOrType(item, parameterItem, ref isType);
                                if (p != null)
                                {
                                    // This returns true on the first element that has any of the
                                    // names only on its type. Instance hits are ignored.
                                    if (isType)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                        catch { }

                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the parameter value converted from API values. 
        /// </summary>
        /// <returns>The converted parameter value.</returns>
        /// <param name="p">Parameter.</param>
        public static object GetParameterValueConvertedFromApi(Parameter p)
        {
            switch (p.StorageType)
            {
                case StorageType.Double:
                    // The double is converted from internal units to the display unit with
                    // rounding.
                    return MyUnit.CovertFromApiWithRounding(p);
                case StorageType.String:
                    return p.AsString();
                case StorageType.Integer:
                    {
                        if ((int)(p.Definition as InternalDefinition).BuiltInParameter == (int)BuiltInParameter.VIEW_DISCIPLINE)
                        {
                            int value = p.AsInteger();
                            if (Enum.IsDefined(typeof(ViewDiscipline), value))
                            {
                                return ((ViewDiscipline)value);
                            }
                            else
                            {
                                return value.ToString();
                            }
                        }
                        else
                        {
                            if (p.Definition.ParameterType == ParameterType.YesNo)
                            {
                                return (p.AsInteger() > 0 ? true : false);
                            }
                            else
                            {
                                return p.AsInteger();
                            }
                        }
                    }
                case StorageType.ElementId:
                    {
                        ElementId value = p.AsElementId();
                        // A non-negative id is resolved to its element's name, and a missing
                        // element throws to the caller. Other negative ids are looked up as
                        // built-in categories.
                        if (value != null && value.IntegerValue >= 0)
                        {
                            Element e = CollectorUtils.GetElement(p.Element.Document, value);
                            return e.Name;
                        }
                        else if (value != ElementId.InvalidElementId)
                        {
                            try
                            {
                                Category category = CollectorUtils.GetCategory(p.Element.Document, value.IntegerValue);
                                if (category != null)
                                    return category.Name;
                                else
                                    return "";
                            }
                            catch
                            {
                                return "";
                            }
                        }
                        else
                        {
                            return "";
                        }
                    }
                default:
                    return null;
            }
        }

        public static bool HasParameter(Element elem, string parameterName)
        {
            try
            {
                if (elem != null)
                {
                    return GetParameter(elem, parameterName) != null;
                }
            }
            catch
            {
            }
            return false;
        }
    }
}

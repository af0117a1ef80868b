/*
 * Captures one Revit parameter's definition, name, storage type and current value, and later
 * writes that value onto an element, either the same one or another. A snapshot fills only the
 * value field that matches the storage type; the other fields keep their defaults. The static
 * SaveParameters methods build lists of snapshots from a family instance. RestoreParameters and
 * RestoreParameterByName replay those lists, finding the target parameter either by the saved
 * Definition or by the saved name. Every restore path swallows exceptions, so a value that cannot
 * be set, for example when no Revit transaction is open, leaves the target unchanged and no error
 * reaches the caller.
 */
namespace NordeMex.ElementExtentions
{
    using Autodesk.Revit.DB;
    using System.Collections.Generic;
    using NordeMex.ElementUtils;

    public class ParameterInformation
    {
        /// <summary>
        /// Built-in parameter id that RestoreParameter(FamilyInstance) and
        /// RestoreParameter(Element) refuse to write; it is compared with the saved definition, not
        /// with the target parameter's id.
        /// </summary>
        private const int SkippedBuiltInParameterId = -1001203;

        /// <summary>
        /// Decides which of the value fields below is meaningful. Restore methods switch on this
        /// saved type, not on the target's storage type, so the Set overload called always matches
        /// the source parameter.
        /// </summary>
        private StorageType storageType;
        private double doubleVal;
        private ElementId elementIdVal;
        private int intVal;
        private string stringVal;
        /// <summary>
        /// Public, and used as the lookup key by every RestoreParameter overload; parameterName is
        /// the key only for RestoreParameterByName.
        /// </summary>
        public Definition definition;
        private string parameterName;

        /// <summary>
        /// Reads the value once, so later edits to p are not reflected. For StorageType.None
        /// nothing is captured, and every restore of this snapshot writes nothing. Doubles come
        /// from AsDouble in Revit internal units and go back through Set(double) in the same units,
        /// so the round trip involves no conversion.
        /// </summary>
        public ParameterInformation(Parameter p)
        {
            this.storageType = p.StorageType;
            this.definition = p.Definition;
            this.parameterName = p.Definition.Name;

            switch (p.StorageType)
            {
                case StorageType.Double:
                    doubleVal = p.AsDouble();
                    break;

                case StorageType.ElementId:
                    elementIdVal = p.AsElementId();
                    break;

                case StorageType.Integer:
                    intVal = p.AsInteger();
                    break;

                case StorageType.String:
                    stringVal = p.AsString();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Finds the target by the saved name rather than by Definition, so it can match a
        /// same-named parameter on another element. Unlike RestoreParameter it does not check
        /// IsReadOnly or HasValue. Instead it skips parameter ids listed in
        /// GlobalSettings.DontCopySuchParameters.
        /// </summary>
        public void RestoreParameterByName(Element fi)
        {
            try
            {
                Parameter parameter = ParameterUtils.GetParameter(fi, parameterName);

                // ReSharper disable once PossibleNullReferenceException
                if (parameter != null && !GlobalSettings.DontCopySuchParameters.Contains(parameter.Id.IntegerValue))
                {
                    switch (this.storageType)
                    {
                        case StorageType.Double:
                            parameter.Set(doubleVal);
                            break;

                        case StorageType.ElementId:
                            parameter.Set(elementIdVal);
                            break;

                        case StorageType.Integer:
                            parameter.Set(intVal);
                            break;

                        case StorageType.String:
                            parameter.Set(stringVal);
                            break;

                        default:
                            break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes only when the target parameter exists, is writable and already has a value, so a
        /// parameter that is empty on the target stays empty. A saved definition whose built-in id
        /// equals SkippedBuiltInParameterId returns before any write. Any exception is swallowed.
        /// </summary>
        public void RestoreParameter(FamilyInstance fi)
        {
            try
            {
                Parameter parameter = ParameterUtils.GetParameter(fi, this.definition);
                InternalDefinition intParamDef = this.definition as InternalDefinition;

                // The cast yields null for a definition that is not an InternalDefinition, and
                // such definitions skip the id check.
                if (intParamDef != null)
                {
                    if ((int)intParamDef.BuiltInParameter == SkippedBuiltInParameterId)
                    {
                        return;
                    }
                }

                if (parameter != null && !parameter.IsReadOnly && parameter.HasValue)
                {
                    switch (this.storageType)
                    {
                        case StorageType.Double:
                            parameter.Set(doubleVal);
                            break;

                        case StorageType.ElementId:
                            parameter.Set(elementIdVal);
                            break;

                        case StorageType.Integer:
                            parameter.Set(intVal);
                            break;

                        case StorageType.String:
                            parameter.Set(stringVal);
                            break;

                        default:
                            break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same rules as the FamilyInstance overload, for any element. C# picks the FamilyInstance
        /// overload whenever the argument's static type is FamilyInstance, as it is in
        /// RestoreParameters.
        /// </summary>
        public void RestoreParameter(Element fi)
        {
            try
            {
                Parameter parameter = ParameterUtils.GetParameter(fi, this.definition);
                InternalDefinition intParamDef = this.definition as InternalDefinition;

                if (intParamDef != null)
                {
                    if ((int)intParamDef.BuiltInParameter == SkippedBuiltInParameterId)
                    {
                        return;
                    }
                }

                if (parameter != null && !parameter.IsReadOnly && parameter.HasValue)
                {
                    switch (this.storageType)
                    {
                        case StorageType.Double:
                            parameter.Set(doubleVal);
                            break;

                        case StorageType.ElementId:
                            parameter.Set(elementIdVal);
                            break;

                        case StorageType.Integer:
                            parameter.Set(intVal);
                            break;

                        case StorageType.String:
                            parameter.Set(stringVal);
                            break;

                        default:
                            break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Chosen when the static type is Wall. It omits the SkippedBuiltInParameterId check, so
        /// that parameter is written like any other writable parameter that has a value.
        /// </summary>
        public void RestoreParameter(Wall fi)
        {
            try
            {
                Parameter parameter = ParameterUtils.GetParameter(fi, this.definition);

                if (parameter != null && !parameter.IsReadOnly && parameter.HasValue)
                {
                    switch (this.storageType)
                    {
                        case StorageType.Double:
                            parameter.Set(doubleVal);
                            break;

                        case StorageType.ElementId:
                            parameter.Set(elementIdVal);
                            break;

                        case StorageType.Integer:
                            parameter.Set(intVal);
                            break;

                        case StorageType.String:
                            parameter.Set(stringVal);
                            break;

                        default:
                            break;
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Unless isWallRectangle is true, the target's unconnected height, top offset and base
        /// offset keep their current values. Example: with false, a wall's WALL_TOP_OFFSET is not
        /// written but a text parameter is; with true, all three are written as well.
        /// </summary>
        public void RestoreParameterSplitWall(Wall fi, bool isWallRectangle = false)
        {
            try
            {
                Parameter parameter = ParameterUtils.GetParameter(fi, this.definition);
                if (parameter != null && !parameter.IsReadOnly && parameter.HasValue)
                {
                    bool proceed = true;
                    if (!isWallRectangle)
                    {
                        // The test uses the target parameter's id, so it applies no matter which
                        // element the snapshot was taken from.
                        proceed = parameter.Id.IntegerValue != (int)BuiltInParameter.WALL_USER_HEIGHT_PARAM &&
                                  parameter.Id.IntegerValue != (int)BuiltInParameter.WALL_TOP_OFFSET &&
                                  parameter.Id.IntegerValue != (int)BuiltInParameter.WALL_BASE_OFFSET;
                    }

                    if (proceed)
                    {
                        switch (this.storageType)
                        {
                            case StorageType.Double:
                                parameter.Set(doubleVal);
                                break;

                            case StorageType.ElementId:
                                parameter.Set(elementIdVal);
                                break;

                            case StorageType.Integer:
                                parameter.Set(intVal);
                                break;

                            case StorageType.String:
                                parameter.Set(stringVal);
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same write rules as RestoreParameter(Wall), applied to a parameter of a wall type. A
        /// type parameter is shared by every wall of that type, so the change reaches all of them.
        /// </summary>
        public void RestoreParameterType(WallType fi)
        {
            try
            {
                Parameter parameter = ParameterUtils.GetParameter(fi, this.definition);

                if (parameter != null && !parameter.IsReadOnly && parameter.HasValue)
                {
                    switch (this.storageType)
                    {
                        case StorageType.Double:
                            parameter.Set(doubleVal);
                            break;

                        case StorageType.ElementId:
                            parameter.Set(elementIdVal);
                            break;

                        case StorageType.Integer:
                            parameter.Set(intVal);
                            break;

                        case StorageType.String:
                            parameter.Set(stringVal);
                            break;

                        default:
                            break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Snapshots only the named parameters that exist on fi and are writable; missing or
        /// read-only names are dropped silently. The result follows the order of neededParameters,
        /// a repeated name gives a repeated snapshot, and an empty list gives an empty result.
        /// </summary>
        public static List<ParameterInformation> SaveParameters(FamilyInstance fi, List<string> neededParameters)
        {
            List<ParameterInformation> results = new List<ParameterInformation>();
            Parameter p = null;
            ParameterInformation pSave = null;

            foreach (string name in neededParameters)
            {
                p = ParameterUtils.GetParameter(fi, name);

                if (p != null && !p.IsReadOnly)
                {
                    pSave = new ParameterInformation(p);
                    results.Add(pSave);
                }
            }

            return results;
        }

        /// <summary>
        /// Snapshots every writable parameter that ParametersSet returns for fi; read-only
        /// parameters are left out.
        /// </summary>
        public static List<ParameterInformation> SaveParameters(FamilyInstance fi)
        {
            List<ParameterInformation> results = new List<ParameterInformation>();
            ParameterInformation pSave;

            foreach (Parameter p in ParameterUtils.ParametersSet(fi))
            {
                if (!p.IsReadOnly)
                {
                    pSave = new ParameterInformation(p);
                    results.Add(pSave);
                }
            }

            return results;
        }

        /// <summary>
        /// Replays each snapshot through RestoreParameter(FamilyInstance), so lookup is by
        /// Definition. Each item already catches its own errors, so the outer catch only handles
        /// failures of the loop itself, such as a null list.
        /// </summary>
        public static void RestoreParameters(FamilyInstance fi, List<ParameterInformation> parameters)
        {
            try
            {
                foreach (ParameterInformation parameterInformation in parameters)
                {
                    parameterInformation.RestoreParameter(fi);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Restores by name with a separate try for each item, so one failing item does not stop
        /// the rest.
        /// </summary>
        public static void RestoreParameterByName(FamilyInstance fi, List<ParameterInformation> parameters)
        {
            foreach (ParameterInformation parameterInformation in parameters)
            {
                try
                {
                    parameterInformation.RestoreParameterByName(fi);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// True only for a non-null, writable parameter whose id is not listed in
        /// GlobalSettings.DontCopySuchParameters; any exception during these checks yields false.
        /// </summary>
        public static bool IsValidParameterForCopying(Parameter p)
        {
            try
            {
                if (p != null && (!p.IsReadOnly) & !GlobalSettings.DontCopySuchParameters.Contains(p.Id.IntegerValue))
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }
    }
}

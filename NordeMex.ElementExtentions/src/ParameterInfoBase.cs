namespace NordeMex.ElementExtentions
{
    using Autodesk.Revit.DB;
    using NordeMex.ElementUtils;
    using System;

    /// <summary>
    /// What identifies a parameter independent of its value: name, id, built-in enum, instance or
    /// type side, shared GUID, parameter type and group, and the localisation key of its caption.
    /// A built-in parameter's id is the numeric value of its enum, so setting BuiltinParam also
    /// sets ParameterId; -1 is the id of no parameter.
    /// </summary>
    public class ParameterInfoBase
    {
        protected int _parameterId = -1;
        private BuiltInParameter _builtinParam = BuiltInParameter.INVALID;

        public string Name { get; set; }

        public int ParameterId
        {
            get { return this._parameterId; }
            set { this._parameterId = value; }
        }

        public BuiltInParameter BuiltinParam
        {
            get { return this._builtinParam; }
            set
            {
                this._builtinParam = value;
                if (value != BuiltInParameter.INVALID)
                {
                    this._parameterId = (int)value;
                }
            }
        }

        public bool Instance { get; set; }

        public string SharedGUID { get; set; }

        public ParameterType ParameterType { get; set; } = ParameterType.Invalid;

        public BuiltInParameterGroup ParameterGroup { get; set; } = BuiltInParameterGroup.INVALID;

        /// <summary>
        /// Localisation key of the caption shown for this parameter.
        /// </summary>
        public string mlCode { get; set; }

        /// <summary>
        /// The shared-parameter file that holds this parameter's definition (a shared parameter).
        /// </summary>
        public string SharedParametersFilePath { get; set; }

        /// <summary>
        /// The definition of this shared parameter in SharedParametersFilePath (the application's file
        /// when none is given): the one of this name, else a new one (with SharedGUID when set) in the
        /// file's first group, or in a new group "Parameters". restoreSharedParametersFile sets the
        /// application's own file back afterwards. Null when no file can be opened.
        /// </summary>
        public Definition CreateSharedParameterDefinition(Autodesk.Revit.UI.UIApplication uiApp, bool restoreSharedParametersFile)
        {
            var application = uiApp.Application;
            string previous = application.SharedParametersFilename;
            try
            {
                if (!string.IsNullOrWhiteSpace(SharedParametersFilePath))
                    application.SharedParametersFilename = SharedParametersFilePath;
                DefinitionFile file = application.OpenSharedParameterFile();
                if (file == null)
                    return null;
                foreach (DefinitionGroup group in file.Groups)
                {
                    Definition existing = group.Definitions.get_Item(Name);
                    if (existing != null)
                        return existing;
                }
                DefinitionGroup target = null;
                foreach (DefinitionGroup group in file.Groups)
                {
                    target = group;
                    break;
                }
                if (target == null)
                    target = file.Groups.Create("Parameters");
                var options = new ExternalDefinitonCreationOptions(Name, ParameterType);
                Guid guid;
                if (Guid.TryParse(SharedGUID, out guid))
                    options.GUID = guid;
                return target.Definitions.Create(options);
            }
            finally
            {
                if (restoreSharedParametersFile)
                    application.SharedParametersFilename = previous;
            }
        }

        /// <summary>
        /// True when the id is that of a built-in parameter, so it can be cast to BuiltInParameter.
        /// </summary>
        public bool IsBuiltinParameter
        {
            get { return this._parameterId != -1 && Enum.IsDefined(typeof(BuiltInParameter), this._parameterId); }
        }

        /// <summary>
        /// Tries the built-in id first and falls back to the name when that finds nothing. Returns
        /// null when neither is available.
        /// </summary>
        protected static Autodesk.Revit.DB.Parameter FindParameter(Element element, ParameterInfoBase parameterInfo)
        {
            Autodesk.Revit.DB.Parameter parameter = null;
            if (parameterInfo.BuiltinParam != BuiltInParameter.INVALID)
            {
                parameter = ParameterUtils.GetParameter(element, parameterInfo.BuiltinParam);
            }
            if (parameter == null && !string.IsNullOrWhiteSpace(parameterInfo.Name))
            {
                parameter = ParameterUtils.GetParameter(element, parameterInfo.Name);
            }
            return parameter;
        }

        /// <summary>
        /// Type parameters are read from the element's type. Null is returned when the element has
        /// no type or any lookup throws.
        /// </summary>
        public static Autodesk.Revit.DB.Parameter GetParameter(Element element, ParameterInfoBase parameterInfo)
        {
            Autodesk.Revit.DB.Parameter parameter = null;
            try
            {
                if (parameterInfo.Instance)
                {
                    parameter = FindParameter(element, parameterInfo);
                }
                else
                {
                    Element typeElement = ElementInfoUtils.GetObjectTypeAsElement(element, null);
                    if (typeElement != null)
                    {
                        parameter = FindParameter(typeElement, parameterInfo);
                    }
                }
            }
            catch
            {
            }
            return parameter;
        }
    }
}

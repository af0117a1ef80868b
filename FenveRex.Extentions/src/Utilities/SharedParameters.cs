/*
 * Manages Revit shared parameters for a document: it resolves a shared parameter text file,
 * creates the file if it is absent, and makes it the application's current shared parameter file.
 * It then gets or creates a definition group in that file and scans document.ParameterBindings to
 * find which requested names are already bound, with which parameter type and which categories.
 * From that scan each request is reported as existing, reported as conflicting, extended with
 * missing categories, or given a new instance or type binding. Results go to public static fields
 * and to message boxes, and each run overwrites the fields that it resets. Binding changes go
 * through the document, so callers are expected to have a Revit transaction open, as the API
 * requires for document changes.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Text;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils.StorageClasses;
namespace FenveRex.Extentions.Utilities
{
    /// <summary>
    /// Stateless helpers plus shared static result fields. Two runs in a row overwrite each other's
    /// results, so a caller has to read CreatedParameters, ExistingParameters or the lists before
    /// the next call.
    /// </summary>
    public class SharedParameters
    {
        /// <summary>
        /// Describes one requested shared parameter. The creation methods compare it against what
        /// is already bound in the document, and use it to build the file definition and the
        /// binding.
        /// </summary>
        public class Definition
        {
            /// <summary>
            /// Matched by exact string comparison against the names of existing bindings and file
            /// definitions. The dictionary passed to the creation methods must use this same string
            /// as its key, because the document scan looks names up in that dictionary.
            /// </summary>
            public string Name;
            /// <summary>
            /// Compared with the type of any existing definition found by name. Any difference
            /// blocks binding for this request, except in CreateShared, which reuses a definition
            /// whatever its type.
            /// </summary>
            public ParameterType ParameterType;
            /// <summary>
            /// The categories the binding must cover. The coverage checks treat the request as
            /// satisfied only when every category here is already bound.
            /// </summary>
            public CategorySet Categories;
            /// <summary>
            /// Chooses the pass that handles the request: false means instance binding and true
            /// means type binding. The scans index only the maps of this kind.
            /// </summary>
            public bool TypeBinded;
            /// <summary>
            /// Passed to definition creation only. It has no effect on a definition that already
            /// exists in the file.
            /// </summary>
            public bool Visible;
            /// <summary>
            /// Passed to ParameterBindings.Insert as the group the parameter is shown under. The
            /// three short constructors leave it at INVALID unless the caller sets it.
            /// </summary>
            public BuiltInParameterGroup ParameterGroup = BuiltInParameterGroup.INVALID;
            /// <summary>
            /// Read only by CreateSharedParametersNew and CreateDefinitionInInformationFile.
            /// CreateSharedParameters creates definitions with name, type and visibility alone, so
            /// a GUID set here is ignored there.
            /// </summary>
            public Guid guid = Guid.Empty;
            /// <summary>
            /// Defaults to true. Like guid and Description, it reaches the file definition only
            /// through the creation-options path.
            /// </summary>
            public bool UserModifiable = true;
            /// <summary>
            /// Copied into the creation options only when it is not null, empty or whitespace, so
            /// the empty default sets no description.
            /// </summary>
            public string Description = "";

            /// <summary>
            /// The guid, UserModifiable and Description fields are not parameters here, so they
            /// keep their field defaults unless assigned after construction.
            /// </summary>
            public Definition(string Name, ParameterType ParameterType, CategorySet Categories, BuiltInParameterGroup ParameterGroup, bool Visible, bool TypeBinded)
            {
                this.Name = Name;
                this.ParameterType = ParameterType;
                this.Categories = Categories;
                this.ParameterGroup = ParameterGroup;
                this.Visible = Visible;
                this.TypeBinded = TypeBinded;
            }

            /// <summary>
            /// Gives a visible instance parameter with no parameter group chosen.
            /// </summary>
            public Definition(string Name, ParameterType ParameterType, CategorySet Categories) : this(Name, ParameterType, Categories, BuiltInParameterGroup.INVALID, true, false) { }

            /// <summary>
            /// Same as the previous overload, except that visibility is supplied. The parameter
            /// stays instance-bound and the group stays INVALID.
            /// </summary>
            public Definition(string Name, ParameterType ParameterType, CategorySet Categories, bool Visible) : this(Name, ParameterType, Categories, BuiltInParameterGroup.INVALID, Visible, false) { }

            /// <summary>
            /// Visible instance parameter placed in the given parameter group.
            /// </summary>
            public Definition(string Name, ParameterType ParameterType, CategorySet Categories, BuiltInParameterGroup ParameterGroup) : this(Name, ParameterType, Categories, ParameterGroup, true, false) { }
        }

        /// <summary>
        /// Used as the file name whenever UseCommonFileForTools is set and fileNameIsFullPath is
        /// not. Because the field is a mutable static, changing it redirects every later call that
        /// uses the common file.
        /// </summary>
        public static string tools4RevitSharedFile = "T4R_SharedParameters.txt";

        /// <summary>
        /// Returns the resolved path even when creating the file fails, because the empty catch
        /// swallows the error. A caller therefore cannot tell from the result whether the file
        /// exists. Path selection uses the same order as AccessOrCreateExternalSharedParameterFile.
        /// </summary>
        public static string AccessOrCreateSharedParametersFile(string sharedParameterFileName, bool DeleteIfExist, bool UseCommonFileForTools = false, bool fileNameIsFullPath = false)
        {
            string pathToShared = "";
            try
            {
                // fileNameIsFullPath is checked first, so it wins when both flags are true and the
                // name is then used unchanged as the path.
                if (fileNameIsFullPath)
                {
                    pathToShared = sharedParameterFileName;
                }
                else if (UseCommonFileForTools)
                {
                    // The common tools file is requested with false, so DeleteIfExist has no
                    // effect on this branch.
                    pathToShared = ApplicationData.GetFileNameInToolsFolder(tools4RevitSharedFile,false);
                }
                else
                {
                    // Only this branch forwards DeleteIfExist to the path helper.
                    pathToShared = ApplicationData.GetFileName(sharedParameterFileName, DeleteIfExist);
                }
                // Only creates the file through the helper. Unlike
                // AccessOrCreateExternalSharedParameterFile, it neither opens it nor changes the
                // application's shared parameter file name.
                NordeMex.ElementUtils.SharedParameterUtils.CreateNewSharedParametersFile(pathToShared);
            }
            catch { }
            return pathToShared;
        }

        /// <summary>
        /// Binds each requested definition to its categories, as either an instance or a type
        /// parameter. A parameter already bound in the document is never changed here. Only its
        /// type and category coverage are checked, and the user is warned about any mismatch.
        /// Results are added to the static CreatedParameters and ExistingParameters strings, which
        /// are reset at the start of each call.
        /// </summary>
        public static void CreateSharedParameters(Document document, string FileName, string GroupName, Dictionary<string, Definition> paramDefs, bool DeleteIfExistSharedParametersFile)
        {
            // Only the two summary strings are reset here. CreatedParametersNameList and
            // ExistingParametersNamesList are never touched by this method, so they still hold
            // whatever CreateSharedParametersNew last left in them.
            CreatedParameters = "";
            ExistingParameters = "";

            DefinitionFile _sharedFile_ = null;
            // Called without the common-file and full-path flags, so the path always comes from
            // the application data helper with FileName. This call also switches the session's
            // shared parameter file.
            _sharedFile_ = AccessOrCreateExternalSharedParameterFile(document.Application, FileName, DeleteIfExistSharedParametersFile);
            // A throw while writing or opening the file is not caught here, so it leaves this
            // method before any static field other than the two reset strings changes.
            if (_sharedFile_ is null)
                return;

            DefinitionGroups defs = _sharedFile_.Groups;
            // get_Item yields null for a missing group. The group is then created and looked up
            // again by name, so a group that already exists is reused.
            DefinitionGroup group = defs.get_Item(GroupName);
            if (group == null)
            {
                defs.Create(GroupName);
                group = defs.get_Item(GroupName);
            }

            // Every requested name gets an empty entry in either the instance maps or the type
            // maps, depending on TypeBinded. The scan below indexes these maps with the binding's
            // name directly. A document binding of the other kind than the one requested has no
            // entry, so the scan skips it.
            Dictionary<string, CategorySet> allInstCatSet = new Dictionary<string, CategorySet>();
            // If two entries share a Name, the second one resets the same map entries. If one of
            // them is type-bound and the other is not, both the instance maps and the type maps
            // get entries.
            Dictionary<string, CategorySet> allTypeCatSet = new Dictionary<string, CategorySet>();

            Dictionary<string, Dictionary<int, InstanceBinding>> allInstanceBinding = new Dictionary<string, Dictionary<int, InstanceBinding>>();
            Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>> allInstanceBindingDef = new Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>>();

            Dictionary<string, Dictionary<int, TypeBinding>> allTypeBinding = new Dictionary<string, Dictionary<int, TypeBinding>>();
            Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>> allTypeBindingDef = new Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>>();

            foreach (Definition def in paramDefs.Values)
            {
                if (!def.TypeBinded)
                {
                    allInstCatSet[def.Name] = new CategorySet();
                    allInstanceBinding[def.Name] = new Dictionary<int, InstanceBinding>();
                    allInstanceBindingDef[def.Name] = new Dictionary<int, Autodesk.Revit.DB.Definition>();
                }
                else
                {
                    allTypeCatSet[def.Name] = new CategorySet();
                    allTypeBinding[def.Name] = new Dictionary<int, TypeBinding>();
                    allTypeBindingDef[def.Name] = new Dictionary<int, Autodesk.Revit.DB.Definition>();
                }
            }

            // Walks every binding in the document. iter.Key is the bound definition and
            // iter.Current is its binding, which holds the bound categories.
            DefinitionBindingMapIterator iter = document.ParameterBindings.ForwardIterator();
            while (iter.MoveNext())
            {
                var curBinding = (Autodesk.Revit.DB.Binding)iter.Current;
                var curDef = iter.Key;
                string key = curDef.Name;

                // The binding's name is looked up as a dictionary key, while the maps were seeded
                // by def.Name. For example, an entry keyed "A" whose Name is "Width" never matches
                // an existing "Width" binding, so that name is then treated as unbound and
                // inserted again.
                if (paramDefs.ContainsKey(key))
                {
                    if (curBinding is InstanceBinding && allInstCatSet.ContainsKey(key))
                    {
                        InstanceBinding curInBinding = (InstanceBinding)curBinding;
                        // Categories from every binding with this name are merged into one set
                        // without duplicates. The coverage check later compares the request
                        // against that merged set.
                        foreach (Category curCat in curInBinding.Categories)
                        {
                            if (!allInstCatSet[key].Contains(curCat))
                                allInstCatSet[key].Insert(curCat);
                        }
                        // Each dictionary is keyed by the current count, so it works as a list in
                        // arrival order. Key 0 is always the first binding found for the name. The
                        // type check further down reads only entry 0.
                        allInstanceBinding[key][allInstanceBinding[key].Count] = curInBinding;
                        // The definition is stored at the same index as its binding, so entry 0 of
                        // the two maps describes the same binding.
                        allInstanceBindingDef[key][allInstanceBindingDef[key].Count] = curDef;
                    }
                    else if (curBinding is TypeBinding && allTypeCatSet.ContainsKey(key))
                    {
                        TypeBinding curTyBinding = (TypeBinding)curBinding;
                        foreach (Category curCat in curTyBinding.Categories)
                        {
                            if (!allTypeCatSet[key].Contains(curCat))
                                allTypeCatSet[key].Insert(curCat);
                        }
                        allTypeBinding[key][allTypeBinding[key].Count] = curTyBinding;
                        allTypeBindingDef[key][allTypeBindingDef[key].Count] = curDef;
                    }

                }
            }

            // Instance definitions are all handled before type definitions. A name already bound
            // only checks that its categories are covered. A name not yet bound is created in the
            // group when the group lacks it, then inserted with a new instance binding.
            foreach (Definition def in paramDefs.Values)
            {
                if (!def.TypeBinded)
                {
                    // A count above zero means the scan found at least one binding of the
                    // requested kind for this name. Such a name is never rebound or extended in
                    // this method.
                    if (allInstanceBinding[def.Name].Count > 0)
                    {
                        // Only the first matching binding's type is compared. If the type differs,
                        // the user is told to delete the parameter, and nothing is bound for this
                        // name.
                        if (allInstanceBindingDef[def.Name][0].ParameterType != def.ParameterType)
                        {

                            // The format placeholders are filled with the requested name and the
                            // requested type. The existing type is not shown in this message.
                            string message = Tallenex.Mui.Localization.GetString("messageSharedParameterExistsWrongType") + Environment.NewLine + Tallenex.Mui.Localization.GetString("messageSharedParameterType") + Environment.NewLine + Tallenex.Mui.Localization.GetString("messageDeleteSharedParameter");

                            MessageBox.Show(string.Format(message, def.Name, def.ParameterType), Tallenex.Mui.Localization.GetString("messageBoxCaptionWarning"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            // Each requested category missing from the merged set is appended on
                            // its own line. For example, a request for Walls and Doors where only
                            // Walls is bound gives "Doors" plus a newline.
                            bool notAddedAllCategories = false;
                            string notAddedCats = "";
                            foreach (Category cat in def.Categories)
                            {
                                if (!allInstCatSet[def.Name].Contains(cat))
                                {
                                    notAddedCats += cat.Name + Environment.NewLine;
                                    notAddedAllCategories = true;
                                }
                            }

                            if (notAddedAllCategories)
                            {
                                // The "{1}" placeholder is filled with the list of missing
                                // categories, one per line. Placeholder {0} is the parameter name.
                                string message = Tallenex.Mui.Localization.GetString("messageUnableToAddCategories") + Environment.NewLine + Tallenex.Mui.Localization.GetString("messageSharedParameterExists") + Environment.NewLine + Tallenex.Mui.Localization.GetString("messageDeleteSharedParameteeRerun") + Environment.NewLine + "{1}";
                                MessageBox.Show(string.Format(message, def.Name, notAddedCats), Tallenex.Mui.Localization.GetString("messageBoxCaptionWarning"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            else
                            {
                                // A name is listed as existing only when every requested category
                                // is covered, in the form " - Name" plus "\n".
                                ExistingParameters += " - " + def.Name + "\n";
                            }

                        }
                    }
                    else
                    {
                        Autodesk.Revit.DB.Definition newDef;

                        // The definition is looked up by name in the target group only. An
                        // existing definition is reused even if its type differs from
                        // def.ParameterType.
                        if (group.Definitions.get_Item(def.Name) == null)
                        {
                            // This uses the name, type and visibility overload, so guid,
                            // Description and UserModifiable from the request are not applied. The
                            // new definition is then read back by name.
                            group.Definitions.Create(def.Name, def.ParameterType, def.Visible);
                            newDef = group.Definitions.get_Item(def.Name);
                        }
                        else
                        {
                            newDef = group.Definitions.get_Item(def.Name);
                        }

                        // The new binding is built from the request's category set as given. An
                        // empty set is passed through unchanged.
                        Autodesk.Revit.DB.InstanceBinding ib = document.Application.Create.NewInstanceBinding(def.Categories);

                        // There is no try/catch in this method, so a throw from Create or Insert
                        // ends the whole run. Bindings inserted before the throw stay among the
                        // document's pending changes.
                        document.ParameterBindings.Insert(newDef, ib, def.ParameterGroup);

                        // The name is recorded once Insert returns without throwing. Insert's
                        // boolean result is not consulted.
                        CreatedParameters += " - " + def.Name + "\n";
                    }
                }
            }

            // Handles type-bound requests after all instance requests are done, using the type
            // maps and NewTypeBinding. Otherwise the rules match the instance pass.
            foreach (Definition def in paramDefs.Values)
            {
                if (def.TypeBinded)
                {
                    if (allTypeBinding[def.Name].Count > 0)
                    {
                        // Only the first type binding found for the name has its definition type
                        // compared with the request.
                        if (allTypeBindingDef[def.Name][0].ParameterType != def.ParameterType)
                        {
                            string message = Tallenex.Mui.Localization.GetString("messageSharedParameterExistsWrongType") + Environment.NewLine + Tallenex.Mui.Localization.GetString("messageSharedParameterType") + Environment.NewLine + Tallenex.Mui.Localization.GetString("messageDeleteSharedParameter");
                            MessageBox.Show(string.Format(message, def.Name, def.ParameterType), Tallenex.Mui.Localization.GetString("messageBoxCaptionWarning"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            bool notAddedAllCategories = false;
                            string notAddedCats = "";
                            foreach (Category cat in def.Categories)
                            {
                                // Compared against the merged category set of every type binding
                                // with this name.
                                if (!allTypeCatSet[def.Name].Contains(cat))
                                {
                                    notAddedCats += cat.Name + Environment.NewLine;
                                    notAddedAllCategories = true;
                                }
                            }

                            if (notAddedAllCategories)
                            {
                                string message = Tallenex.Mui.Localization.GetString("messageUnableToAddCategories") + Environment.NewLine + Tallenex.Mui.Localization.GetString("messageSharedParameterExists") + Environment.NewLine +  Tallenex.Mui.Localization.GetString("messageDeleteSharedParameteeRerun") + Environment.NewLine + "{1}";
                                MessageBox.Show(string.Format(message, def.Name, notAddedCats), Tallenex.Mui.Localization.GetString("messageBoxCaptionWarning"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            else
                            {
                                ExistingParameters += " - " + def.Name + "\n";
                            }
                        }
                    }
                    else
                    {
                        Autodesk.Revit.DB.Definition newDef;

                        if (group.Definitions.get_Item(def.Name) == null)
                        {
                            group.Definitions.Create(def.Name, def.ParameterType, def.Visible);
                            newDef = group.Definitions.get_Item(def.Name);
                        }
                        else
                        {
                            newDef = group.Definitions.get_Item(def.Name);
                        }

                        // A new type binding covering exactly the requested categories is
                        // inserted. Existing type bindings are not modified anywhere in this
                        // method.
                        Autodesk.Revit.DB.TypeBinding ib = document.Application.Create.NewTypeBinding(def.Categories);

                        document.ParameterBindings.Insert(newDef, ib, def.ParameterGroup);

                        CreatedParameters += " - " + def.Name + "\n";
                    }
                }
            }
        }

        /// <summary>
        /// Filled by CreateSharedParametersNew with exception messages, separated by "\n".
        /// CheckSharedParameters fills it with localized wrong-parameter lines instead. Both
        /// methods reset it at their start.
        /// </summary>
        public static string ErrorMessage = "";
        /// <summary>
        /// One " - Name" line per newly bound parameter. Both creation methods reset it at their
        /// start.
        /// </summary>
        public static string CreatedParameters = string.Empty;
        /// <summary>
        /// Filled only by CreateSharedParametersNew, which replaces it with a new list at its
        /// start.
        /// </summary>
        public static List<string> CreatedParametersNameList = new List<string>();
        /// <summary>
        /// One " - Name" line per request whose categories are already fully bound.
        /// </summary>
        public static string ExistingParameters = string.Empty;
        /// <summary>
        /// Filled and replaced only by CreateSharedParametersNew.
        /// </summary>
        public static List<string> ExistingParametersNamesList = new List<string>();
        /// <summary>
        /// Stays null until CheckSharedParameters first runs, because it has no initializer.
        /// </summary>
        public static List<string> ExistingParametersList;
        /// <summary>
        /// Also null until CheckSharedParameters runs. After that it can hold the same name more
        /// than once.
        /// </summary>
        public static List<string> NotCreatedParameters;

        /// <summary>
        /// Creates and binds shared parameters, with the options described below.
        /// compareParametersWithAllExistingShared drops every request whose name already exists in
        /// the document as a shared parameter with a different type or a different instance/type
        /// kind. forceToCreateDefinitionInFile skips reuse of a definition already in the group.
        /// beforeDefinitionCreateLookForExisting searches all groups in the file before creating a
        /// new definition. Unlike CreateSharedParameters, an existing binding of the same kind is
        /// extended with the missing categories. Errors for a single parameter are collected in
        /// ErrorMessage instead of stopping the whole run.
        /// </summary>
        public static void CreateSharedParametersNew(Document document, string FileName, string GroupName, Dictionary<string, Definition> paramDefs, bool DeleteIfExistSharedParametersFile = false, bool UseCommonFileForTools = false, bool fileNameIsFullPath = false, bool compareParametersWithAllExistingShared = false, bool forceToCreateDefinitionInFile = false, bool beforeDefinitionCreateLookForExisting=false)
        {
            // Both summary strings and ErrorMessage start empty, so after the call they describe
            // this run only.
            CreatedParameters = string.Empty;
            ExistingParameters = string.Empty;
            // The name lists are replaced with new lists and not cleared. A list that a caller
            // kept from an earlier run still holds the old results.
            CreatedParametersNameList = new List<string>();
            ExistingParametersNamesList = new List<string>();
            ErrorMessage = string.Empty;

            DefinitionFile _sharedFile_ = null;
            // All three path flags are forwarded, so this method can target a full path or the
            // common tools file. As in the other methods, the open call replaces the session's
            // shared parameter file.
            _sharedFile_ = AccessOrCreateExternalSharedParameterFile(document.Application, FileName, DeleteIfExistSharedParametersFile, UseCommonFileForTools, fileNameIsFullPath);
            if (_sharedFile_ is null)
                return;
            // This step removes entries from the caller's dictionary, so paramDefs is changed
            // after the call. Any exception in this step is swallowed, and creation then continues
            // with whatever entries are left.
            if (compareParametersWithAllExistingShared)
            {
                // The comparison is done before any group lookup, so a fully filtered request
                // leaves the file's groups as they were.
                try
                {
                    var allExistingSharedParametersInfo = SharedParameterInfo.GetSharedParameterInfoDefinitions(document, false);
                    if (allExistingSharedParametersInfo != null && allExistingSharedParametersInfo.Count > 0)
                    {
                        var paramNamesToRemove = new List<string>();
                        // Conflicting names are collected first and removed only after the loop.
                        // Removing from a Dictionary while it is being enumerated would throw
                        // InvalidOperationException.
                        foreach (var def in paramDefs)
                        {
                            SharedParameterInfo paramInfo = null;
                            if (def.Value != null)
                            {
                                // Only the first shared parameter with the same name is compared.
                                // Entries with a null value are never looked up and are never
                                // removed.
                                paramInfo = allExistingSharedParametersInfo.Where(shared => shared.ParameterDefinition.Name == def.Value.Name).FirstOrDefault();
                            }
                            if (paramInfo != null)
                            {
                                // typeDiffers is true when the parameter types do not match.
                                // bindingKindDiffers is true when the existing parameter is
                                // instance while the request is type binding, or the other way
                                // round.
                                bool typeDiffers = false;
                                // Example: the existing parameter has isInstance true and the
                                // request has TypeBinded false. Then !false is true, which equals
                                // isInstance, so the binding kinds match. If TypeBinded were true,
                                // they would differ.
                                bool bindingKindDiffers = false;
                                if (paramInfo.ParameterDefinition.ParameterType != def.Value.ParameterType)
                                {
                                    typeDiffers = true;
                                }
                                if (paramInfo.isInstance != !def.Value.TypeBinded)
                                {
                                    bindingKindDiffers = true;
                                }
                                if (bindingKindDiffers || typeDiffers)
                                {
                                    string curType = string.Empty;
                                    string wantedType = string.Empty;

                                    try
                                    {
                                        // LabelUtils can throw for some parameter types. The enum
                                        // name is used as a fallback label.
                                        curType = LabelUtils.GetLabelFor(paramInfo.ParameterDefinition.ParameterType);
                                    }
                                    catch
                                    {
                                        // The fallback keeps curType readable, for example the
                                        // enum name, so that the message can still be shown.
                                        curType = paramInfo.ParameterDefinition.ParameterType.ToString();
                                    }
                                    try
                                    {
                                        LabelUtils.GetLabelFor(def.Value.ParameterType);
                                    }
                                    catch
                                    {
                                        def.Value.ParameterType.ToString();
                                    }

                                    // Exactly one of the three messages is shown for each
                                    // conflict, chosen by which of the two differences is present.
                                    if (bindingKindDiffers && !typeDiffers)
                                    {
                                        // Placeholder {0} takes the parameter name and placeholder
                                        // {1} takes the binding caption.
                                        string message = Tallenex.Mui.Localization.GetString("messageSharedParameterExistsNotSameInstaceType");
                                        var instanceText = paramInfo.isInstance ? Tallenex.Mui.Localization.GetString("SortMark_ParameterPrefix_Instance") : Tallenex.Mui.Localization.GetString("SortMark_ParameterPrefix_Instance");
                                        MessageBox.Show(String.Format(message, paramInfo.ParameterDefinition.Name, instanceText), FenveRex.Extentions.Common.ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    }
                                    else if (!bindingKindDiffers && typeDiffers)
                                    {
                                        // Placeholder {1} holds the existing parameter's type
                                        // label, not the requested one.
                                        string message = Tallenex.Mui.Localization.GetString("messageSharedParameterExistsNotSameType");
                                        MessageBox.Show(String.Format(message, paramInfo.ParameterDefinition.Name, curType), FenveRex.Extentions.Common.ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    }
                                    else if (bindingKindDiffers && typeDiffers)
                                    {
                                        // In this message placeholder {0} is the binding caption,
                                        // {1} is the name and {2} is the existing type. This order
                                        // differs from the two single-cause messages.
                                        string message = Tallenex.Mui.Localization.GetString("messageSharedParameterExistsNotSameTypeAndInstaceType");
                                        var instanceText = paramInfo.isInstance ? Tallenex.Mui.Localization.GetString("SortMark_ParameterPrefix_Instance") : Tallenex.Mui.Localization.GetString("SortMark_ParameterPrefix_Instance");
                                        MessageBox.Show(String.Format(message, instanceText, paramInfo.ParameterDefinition.Name, curType), FenveRex.Extentions.Common.ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    }

                                    // Any conflict removes the request, so the existing parameter
                                    // is left as it is and never rebound.
                                    paramNamesToRemove.Add(def.Key);
                                }
                            }
                        }
                        // Names are removed one at a time. A key that is missing when Remove runs
                        // simply reports false, and any throw from Remove is swallowed, so the
                        // remaining names are still tried.
                        if (paramNamesToRemove != null && paramNamesToRemove.Count > 0)
                        {
                            foreach (var paramName in paramNamesToRemove)
                            {
                                try
                                {
                                    paramDefs.Remove(paramName);
                                }
                                catch { }
                            }
                            // The method returns without touching the file group once every
                            // requested parameter has been removed.
                            if (paramDefs == null || (paramDefs != null && paramDefs.Count == 0))
                            {
                                // This return leaves the file group as it was and keeps the
                                // freshly reset result fields, so the caller sees an empty run.
                                return;
                            }
                        }
                    }
                }
                catch
                {

                }
            }

            // Reached only when at least one request is left. The target group is fetched, or
            // created and fetched again.
            DefinitionGroups defs = _sharedFile_.Groups;
            DefinitionGroup group = defs.get_Item(GroupName);
            if (group == null)
            {
                defs.Create(GroupName);
                group = defs.get_Item(GroupName);
            }

            Dictionary<string, CategorySet> allInstCatSet = new Dictionary<string, CategorySet>();
            Dictionary<string, CategorySet> allTypeCatSet = new Dictionary<string, CategorySet>();

            Dictionary<string, Dictionary<int, InstanceBinding>> allInstanceBinding = new Dictionary<string, Dictionary<int, InstanceBinding>>();
            Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>> allInstanceBindingDef = new Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>>();

            Dictionary<string, Dictionary<int, TypeBinding>> allTypeBinding = new Dictionary<string, Dictionary<int, TypeBinding>>();
            Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>> allTypeBindingDef = new Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>>();

            // Every remaining request gets an empty entry for its own binding kind, so the pass
            // lookups by def.Name below always find a map.
            foreach (Definition def in paramDefs.Values)
            {
                if (!def.TypeBinded)
                {
                    allInstCatSet[def.Name] = new CategorySet();
                    allInstanceBinding[def.Name] = new Dictionary<int, InstanceBinding>();
                    allInstanceBindingDef[def.Name] = new Dictionary<int, Autodesk.Revit.DB.Definition>();
                }
                else
                {
                    allTypeCatSet[def.Name] = new CategorySet();
                    allTypeBinding[def.Name] = new Dictionary<int, TypeBinding>();
                    allTypeBindingDef[def.Name] = new Dictionary<int, Autodesk.Revit.DB.Definition>();
                }
            }

            // This keeps only the first binding seen for each name in the whole document,
            // including names that were not requested. It is used later to extend an existing
            // binding in place.
            Dictionary<string, ParameterBindingInformation> AllBoundParams = new Dictionary<string, ParameterBindingInformation>();
            // A single pass over the document fills both AllBoundParams and the per-name maps used
            // by the coverage checks.
            DefinitionBindingMapIterator iter = document.ParameterBindings.ForwardIterator();
            while (iter.MoveNext())
            {
                var curBinding = (Autodesk.Revit.DB.Binding)iter.Current;
                var curDef = iter.Key;
                string key = curDef.Name;
                if (!AllBoundParams.ContainsKey(key))
                {
                    // The first binding found for a name is kept even when the name is not
                    // requested. Later bindings with the same name do not replace it.
                    AllBoundParams.Add(key, new ParameterBindingInformation(curBinding, curDef));
                }
                // As in the first method, the dictionary is looked up with the binding's name as
                // the key.
                if (paramDefs.ContainsKey(key))
                {
                    if (curBinding is InstanceBinding)
                    {
                        InstanceBinding curInBinding = (InstanceBinding)curBinding;
                        foreach (Category curCat in curInBinding.Categories)
                        {
                            // Unlike the first method, a binding of the other kind adds a new
                            // entry here instead of throwing. This keeps the scan going when a
                            // name is bound as instance while type binding was requested, or the
                            // other way round.
                            if (allInstCatSet.ContainsKey(key) && !allInstCatSet[key].Contains(curCat))
                            {
                                allInstCatSet[key].Insert(curCat);
                            }
                            else if (!allInstCatSet.ContainsKey(key))
                            {
                                allInstCatSet.Add(key, new CategorySet());
                                allInstCatSet[key].Insert(curCat);
                            }
                        }
                        // Each inner dictionary is keyed by its current count. A name seen for the
                        // first time in the other kind starts a new list at index 0.
                        if (allInstanceBinding.ContainsKey(key))
                        {
                            allInstanceBinding[key][allInstanceBinding[key].Count] = curInBinding;
                        }
                        else
                        {
                            allInstanceBinding.Add(key, new Dictionary<int, InstanceBinding>());
                            allInstanceBinding[key][allInstanceBinding[key].Count] = curInBinding;
                        }

                        if (allInstanceBindingDef.ContainsKey(key))
                        {
                            allInstanceBindingDef[key][allInstanceBindingDef[key].Count] = curDef;
                        }
                        else
                        {
                            allInstanceBindingDef.Add(key, new Dictionary<int, Autodesk.Revit.DB.Definition>());
                            allInstanceBindingDef[key][allInstanceBindingDef[key].Count] = curDef;
                        }

                    }
                    else if (curBinding is TypeBinding)
                    {
                        TypeBinding curTyBinding = (TypeBinding)curBinding;
                        foreach (Category curCat in curTyBinding.Categories)
                        {
                            if (allTypeCatSet.ContainsKey(key) && !allTypeCatSet[key].Contains(curCat))
                                allTypeCatSet[key].Insert(curCat);
                            else if (!allTypeCatSet.ContainsKey(key))
                            {
                                allTypeCatSet.Add(key, new CategorySet());
                                allTypeCatSet[key].Insert(curCat);
                            }
                        }
                        // These mirror the instance branch. A type binding for a name requested as
                        // instance creates type-map entries, which the instance pass never reads.
                        if (allTypeBinding.ContainsKey(key))
                        {
                            allTypeBinding[key][allTypeBinding[key].Count] = curTyBinding;
                        }
                        else
                        {
                            allTypeBinding.Add(key, new Dictionary<int, TypeBinding>());
                            allTypeBinding[key][allTypeBinding[key].Count] = curTyBinding;
                        }

                        if (allTypeBindingDef.ContainsKey(key))
                        {
                            allTypeBindingDef[key][allTypeBindingDef[key].Count] = curDef;
                        }
                        else
                        {
                            allTypeBindingDef.Add(key, new Dictionary<int, Autodesk.Revit.DB.Definition>());
                            allTypeBindingDef[key][allTypeBindingDef[key].Count] = curDef;
                        }
                    }
                }
            }

            // Every instance request is handled inside its own try block, so one failing name does
            // not stop the others.
            foreach (Definition def in paramDefs.Values)
            {
                if (!def.TypeBinded)
                {
                    // A count above zero means an instance binding already exists for the name.
                    // The method then only extends that binding, and never inserts a second one.
                    if (allInstanceBinding[def.Name].Count > 0)
                    {
                        try
                        {
                            // Only entry 0, the first instance binding found, is checked. A type
                            // mismatch shows a message and leaves the binding unchanged.
                            if (allInstanceBindingDef[def.Name][0].ParameterType != def.ParameterType)
                            {
                                string wantedType = string.Empty;
                                string curType = string.Empty;
                                try
                                {
                                    curType = LabelUtils.GetLabelFor(allInstanceBindingDef[def.Name][0].ParameterType);
                                }
                                catch
                                {
                                    curType = allInstanceBindingDef[def.Name][0].ParameterType.ToString();
                                }
                                try
                                {
                                    LabelUtils.GetLabelFor(def.ParameterType);
                                }
                                catch
                                {
                                    def.ParameterType.ToString();
                                }

                                // The message gets the name and the label of the existing type.
                                // The caption is the component name.
                                MessageBox.Show(String.Format(Tallenex.Mui.Localization.GetString("messageSharedParameterExistsNotSameType"), def.Name, curType), FenveRex.Extentions.Common.ConfigAppDomain.GetComponentName());
                            }
                            else
                            {
                                bool notAddedAllCategories = false;
                                string notAddedCats = "";
                                // Requested categories already in the merged instance set are
                                // skipped. Only the missing ones are tried on the existing
                                // binding.
                                foreach (Category cat in def.Categories)
                                {
                                    // A missing category is added by inserting it into the
                                    // existing binding's category set and calling ReInsert, so the
                                    // document takes the changed set. After a successful add,
                                    // continue moves to the next category without marking the
                                    // parameter as incomplete.
                                    if (!allInstCatSet[def.Name].Contains(cat))
                                    {
                                        // When the name has a binding of the other kind, the
                                        // category is listed as not added. notAddedAllCategories
                                        // stays false in that case, so the name can still be
                                        // recorded as existing.
                                        if (AllBoundParams.ContainsKey(def.Name))
                                        {
                                            // The binding stored in AllBoundParams is the first
                                            // one found for the name in any kind. Only if that
                                            // binding is an instance binding can categories be
                                            // added to it.
                                            if (AllBoundParams[def.Name].BindingType is InstanceBinding)
                                            {
                                                try
                                                {
                                                    var curBinding = AllBoundParams[def.Name].BindingType;
                                                    var curDef = AllBoundParams[def.Name].DefinitionInfo;

                                                    InstanceBinding curInBinding = (InstanceBinding)curBinding;
                                                    // Categories are added one at a time, each followed
                                                    // by ReInsert. If three categories are missing, the
                                                    // binding is re-inserted three times.
                                                    curInBinding.Categories.Insert(cat);
                                                    document.ParameterBindings.ReInsert(curDef, curBinding);
                                                    continue;
                                                }
                                                catch (Exception ex)
                                                {
                                                    notAddedCats += cat.Name + Environment.NewLine;
                                                    // Each failed category shows its own error dialog,
                                                    // and the category is also listed in the summary
                                                    // warning.
                                                    MessageBox.Show(ex.Message, Tallenex.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    notAddedAllCategories = true;
                                                }
                                            }
                                            else
                                            {
                                                // The message passes the name, the instance caption,
                                                // the type caption and the category as placeholders
                                                // {0} to {3}.
                                                notAddedCats += cat.Name + Environment.NewLine;
                                                MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageSharedParameterDifferensBinding"), def.Name, Tallenex.Mui.Localization.GetString("globalCaptionInstanceBinding"), Tallenex.Mui.Localization.GetString("globalCaptionTypeBinding"), cat.Name), Tallenex.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            }
                                        }
                                        else
                                        {
                                            notAddedAllCategories = true;
                                        }
                                    }
                                }

                                if (notAddedAllCategories)
                                {
                                    string message = Tallenex.Mui.Localization.GetString("messageUnableToAddCategories") + Environment.NewLine + Tallenex.Mui.Localization.GetString("messageSharedParameterExists") + Environment.NewLine + Tallenex.Mui.Localization.GetString("messageDeleteSharedParameteeRerun") + Environment.NewLine + "{1}";
                                    MessageBox.Show(string.Format(message, def.Name, notAddedCats), Tallenex.Mui.Localization.GetString("messageBoxCaptionWarning"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                                else
                                {
                                    // Existing names go to both the string summary and the name
                                    // list, so the two stay in step.
                                    ExistingParameters += " - " + def.Name + "\n";
                                    ExistingParametersNamesList.Add(def.Name);
                                }

                            }
                            // This branch always ends the handling of this definition, so an
                            // already bound name never reaches the creation code below.
                            continue;
                        }
                        catch (Exception ex)
                        {
                            // Messages are joined with "\n" only between entries. For example, a
                            // first failure "A" gives "A", and a second failure "B" makes it
                            // "A\nB".
                            if (!string.IsNullOrWhiteSpace(ErrorMessage))
                            {
                                ErrorMessage += "\n";
                            }
                            ErrorMessage += ex.Message;
                            // The exception is also written to the debug log with a fixed prefix,
                            // next to the text added to ErrorMessage.
                            NordeMex.DebugUtilities.DebugUtils.WriteLine("Shared parameters creation - ", ex);
                            continue;
                        }
                    }
                    else
                    {
                        try
                        {
                            // A definition is found in this order: the target group by name, then
                            // a scan of the same group, then, if the flag is set, every group in
                            // the file. Only when all of these fail is a new definition created.
                            // forceToCreateDefinitionInFile skips straight to creation in the
                            // target group.
                            var addSharedParameterDefinition = group.Definitions.get_Item(def.Name);
                            // The get_Item result is kept only when its name equals the request's
                            // name exactly and forceToCreateDefinitionInFile is false. In every
                            // other case the search below starts from null.
                            if (!(addSharedParameterDefinition != null && addSharedParameterDefinition.Name.Equals(def.Name)) || forceToCreateDefinitionInFile)
                            {
                                addSharedParameterDefinition = null;
                            }
                            if (addSharedParameterDefinition == null)
                            {
                                if (!forceToCreateDefinitionInFile)
                                {
                                    // A case-sensitive scan of the target group's definitions. It
                                    // is skipped when forceToCreateDefinitionInFile is set.
                                    foreach (var paramDef in group.Definitions)
                                    {
                                        if (paramDef != null && paramDef.Name.Equals(def.Name))
                                        {
                                            addSharedParameterDefinition = paramDef;
                                            break;
                                        }
                                    }
                                }
                                if (addSharedParameterDefinition == null)
                                {

                                    // The first group in file order holding a definition with the
                                    // same name wins. The break after the inner loop ends the scan
                                    // over groups.
                                    if (beforeDefinitionCreateLookForExisting)
                                    {
                                        //try get from other groups
                                        foreach (var groupC in defs)
                                        {
                                            if (groupC != null && groupC.Definitions != null && groupC.Definitions.Size > 0)
                                            {
                                                foreach (var paramDef in groupC.Definitions)
                                                {
                                                    if (paramDef != null && paramDef.Name == def.Name)
                                                    {
                                                        addSharedParameterDefinition = paramDef;
                                                        break;
                                                    }
                                                }
                                                if (addSharedParameterDefinition != null)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // Reached only when no definition has been found yet. The
                                    // condition therefore creates a definition unless the
                                    // cross-group search ran and found one.
                                    if (!beforeDefinitionCreateLookForExisting || (beforeDefinitionCreateLookForExisting && addSharedParameterDefinition == null))
                                    {
                                        // All requested options are copied, so this path, unlike
                                        // CreateSharedParameters, applies UserModifiable, Visible,
                                        // GUID and Description.
                                        ExternalDefinitonCreationOptions opt = new ExternalDefinitonCreationOptions(def.Name, def.ParameterType);
                                        opt.UserModifiable = def.UserModifiable;
                                        opt.Visible = def.Visible;
                                        // Guid.Empty means no GUID was requested, so Revit assigns
                                        // one. A non-empty GUID that is already used in the file
                                        // makes Create throw. That exception is caught below and
                                        // added to ErrorMessage.
                                        if (def.guid != Guid.Empty)
                                        {
                                            opt.GUID = def.guid;
                                        }
                                        if (!string.IsNullOrWhiteSpace(def.Description))
                                        {
                                            opt.Description = def.Description;
                                        }
                                        // Create returns the new definition, so it is used
                                        // directly with no second lookup by name.
                                        addSharedParameterDefinition = group.Definitions.Create(opt);
                                    }
                                }
                            }
                            // A definition reused from the file keeps its own type. A type that
                            // differs from the request is reported together with the file path,
                            // and the name is skipped without binding.
                            if (addSharedParameterDefinition.ParameterType != def.ParameterType)
                            {
                                // The file path in the message is rebuilt with the same flags, but
                                // without deleting anything, so it matches the file that was
                                // opened.
                                string curType = string.Empty;
                                try
                                {
                                    curType = LabelUtils.GetLabelFor(addSharedParameterDefinition.ParameterType);
                                }
                                catch
                                {
                                    curType = addSharedParameterDefinition.ParameterType.ToString();
                                }
                                MessageBox.Show(String.Format(Tallenex.Mui.Localization.GetString("messageSharedParameterExistsNotSameTypeInFile"), addSharedParameterDefinition.Name, GetSharedParametersFilePath(FileName, UseCommonFileForTools, fileNameIsFullPath), curType), FenveRex.Extentions.Common.ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                continue;
                            }

                            // Reached only after the type check above has read the definition's
                            // type, so the definition here is not null.
                            if (addSharedParameterDefinition != null)
                            {
                                Autodesk.Revit.DB.InstanceBinding ib = document.Application.Create.NewInstanceBinding(def.Categories);
                                // The new binding covers exactly def.Categories.
                                // def.ParameterGroup defaults to INVALID in the short
                                // constructors.
                                document.ParameterBindings.Insert(addSharedParameterDefinition, ib, def.ParameterGroup);

                                // The name is recorded in both the string summary and the list
                                // once Insert returns.
                                CreatedParameters += " - " + def.Name + "\n";
                                CreatedParametersNameList.Add(def.Name);
                            }

                        }
                        catch (Exception ex)
                        {
                            if (!string.IsNullOrWhiteSpace(ErrorMessage))
                            {
                                ErrorMessage += "\n";
                            }
                            ErrorMessage += ex.Message;
                            NordeMex.DebugUtilities.DebugUtils.WriteLine("Shared parameters creation - ", ex);
                        }
                    }
                }
            }

            // This mirrors the instance pass above, but for definitions with TypeBinded set.
            foreach (Definition def in paramDefs.Values)
            {
                // Type-bound requests are processed only after every instance request is done.
                if (def.TypeBinded)
                {
                    if (allTypeBinding[def.Name].Count > 0)
                    {
                        try
                        {
                            // Only the first type binding's definition is compared. On a mismatch
                            // the message is shown with no caption or icon, unlike the instance
                            // pass.
                            if (allTypeBindingDef[def.Name][0].ParameterType != def.ParameterType)
                            {
                                string wantedType = string.Empty;
                                string curType = string.Empty;
                                try
                                {
                                    curType = LabelUtils.GetLabelFor(allTypeBindingDef[def.Name][0].ParameterType);
                                }
                                catch
                                {
                                    curType = allTypeBindingDef[def.Name][0].ParameterType.ToString();
                                }
                                try
                                {
                                    LabelUtils.GetLabelFor(def.ParameterType);
                                }
                                catch
                                {
                                    def.ParameterType.ToString();
                                }

                                MessageBox.Show(String.Format(Tallenex.Mui.Localization.GetString("messageSharedParameterExistsNotSameType"), def.Name, curType));
                            }
                            else
                            {
                                bool notAddedAllCategories = false;
                                string notAddedCats = "";
                                foreach (Category cat in def.Categories)
                                {
                                    // A category is missing when no type binding with this name
                                    // covers it.
                                    if (!allTypeCatSet[def.Name].Contains(cat))
                                    {
                                        if (AllBoundParams.ContainsKey(def.Name))
                                        {
                                            // The stored first binding must itself be a
                                            // TypeBinding before it can be extended. Otherwise the
                                            // category is reported as belonging to a binding of
                                            // the other kind.
                                            if (AllBoundParams[def.Name].BindingType is TypeBinding)
                                            {
                                                try
                                                {
                                                    var curBinding = AllBoundParams[def.Name].BindingType;
                                                    var curDef = AllBoundParams[def.Name].DefinitionInfo;

                                                    TypeBinding curTyBinding = (TypeBinding)curBinding;
                                                    // Each added category is followed by its own
                                                    // ReInsert of the same definition and binding pair.
                                                    curTyBinding.Categories.Insert(cat);
                                                    document.ParameterBindings.ReInsert(curDef, curBinding);
                                                    continue;
                                                }
                                                catch (Exception ex)
                                                {
                                                    notAddedCats += cat.Name + Environment.NewLine;
                                                    MessageBox.Show(ex.Message, Tallenex.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    notAddedAllCategories = true;
                                                }
                                            }
                                            else
                                            {
                                                // The category is listed in notAddedCats, but
                                                // notAddedAllCategories is left unchanged on this
                                                // path.
                                                notAddedCats += cat.Name + Environment.NewLine;
                                                // The message passes the instance caption before the
                                                // type caption, the same order as in the instance
                                                // pass.
                                                MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageSharedParameterDifferensBinding"), def.Name, Tallenex.Mui.Localization.GetString("globalCaptionInstanceBinding"), Tallenex.Mui.Localization.GetString("globalCaptionTypeBinding"), cat.Name), Tallenex.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            }

                                        }
                                        else
                                        {
                                            notAddedAllCategories = true;
                                        }
                                    }
                                }

                                if (notAddedAllCategories)
                                {
                                    string message = Tallenex.Mui.Localization.GetString("messageUnableToAddCategories") + Environment.NewLine + Tallenex.Mui.Localization.GetString("messageSharedParameterExists") + Environment.NewLine + Tallenex.Mui.Localization.GetString("messageDeleteSharedParameteeRerun") + Environment.NewLine + "{1}";
                                    MessageBox.Show(string.Format(message, def.Name, notAddedCats), Tallenex.Mui.Localization.GetString("messageBoxCaptionWarning"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                                else
                                {
                                    // Reached only when no category failed to be added or found in
                                    // a binding, counting successful extensions as covered.
                                    ExistingParameters += " - " + def.Name + "\n";
                                    ExistingParametersNamesList.Add(def.Name);
                                }
                            }
                            continue;
                        }
                        catch (Exception ex)
                        {
                            if (!string.IsNullOrWhiteSpace(ErrorMessage))
                            {
                                ErrorMessage += "\n";
                            }
                            ErrorMessage += ex.Message;
                            NordeMex.DebugUtilities.DebugUtils.WriteLine("Shared parameters creation - ", ex);
                            continue;
                        }
                    }
                    else
                    {
                        try
                        {
                            // The definition lookup order is the same as in the instance pass:
                            // exact name in the target group, a scan of that group, then other
                            // groups if allowed.
                            var addSharedParameterDefinition = group.Definitions.get_Item(def.Name);
                            if (!(addSharedParameterDefinition != null && addSharedParameterDefinition.Name.Equals(def.Name)) || forceToCreateDefinitionInFile)
                            {
                                addSharedParameterDefinition = null;
                            }
                            if (addSharedParameterDefinition == null)
                            {
                                if (!forceToCreateDefinitionInFile)
                                {
                                    foreach (var paramDef in group.Definitions)
                                    {
                                        if (paramDef != null && paramDef.Name.Equals(def.Name))
                                        {
                                            addSharedParameterDefinition = paramDef;
                                            break;
                                        }
                                    }
                                }
                                if (addSharedParameterDefinition == null)
                                {
                                    if (beforeDefinitionCreateLookForExisting)
                                    {
                                        //try get from other groups
                                        foreach (var groupC in defs)
                                        {
                                            // Empty or null groups are skipped before their
                                            // definitions are scanned.
                                            if (groupC != null && groupC.Definitions != null && groupC.Definitions.Size > 0)
                                            {
                                                foreach (var paramDef in groupC.Definitions)
                                                {
                                                    if (paramDef != null && paramDef.Name == def.Name)
                                                    {
                                                        addSharedParameterDefinition = paramDef;
                                                        break;
                                                    }
                                                }
                                                if (addSharedParameterDefinition != null)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    if (!beforeDefinitionCreateLookForExisting || (beforeDefinitionCreateLookForExisting && addSharedParameterDefinition == null))
                                    {

                                        // The creation options are built the same way as in the
                                        // instance pass, from every optional field of the request.
                                        ExternalDefinitonCreationOptions opt = new ExternalDefinitonCreationOptions(def.Name, def.ParameterType);
                                        opt.UserModifiable = def.UserModifiable;
                                        opt.Visible = def.Visible;
                                        if (def.guid != Guid.Empty)
                                        {
                                            opt.GUID = def.guid;
                                        }
                                        if (!string.IsNullOrWhiteSpace(def.Description))
                                        {
                                            opt.Description = def.Description;
                                        }
                                        addSharedParameterDefinition = group.Definitions.Create(opt);
                                    }
                                }
                            }
                            // A definition reused from the file can carry a different type. It is
                            // then reported and not bound.
                            if (addSharedParameterDefinition.ParameterType != def.ParameterType)
                            {
                                string curType = string.Empty;
                                try
                                {
                                    curType = LabelUtils.GetLabelFor(addSharedParameterDefinition.ParameterType);
                                }
                                catch
                                {
                                    curType = addSharedParameterDefinition.ParameterType.ToString();
                                }
                                MessageBox.Show(String.Format(Tallenex.Mui.Localization.GetString("messageSharedParameterExistsNotSameTypeInFile"), addSharedParameterDefinition.Name, GetSharedParametersFilePath(FileName, UseCommonFileForTools, fileNameIsFullPath), curType), FenveRex.Extentions.Common.ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                continue;
                            }
                            if (addSharedParameterDefinition != null)
                            {
                                // The new type binding covers exactly the requested categories and
                                // uses the requested parameter group.
                                Autodesk.Revit.DB.TypeBinding ib = document.Application.Create.NewTypeBinding(def.Categories);
                                document.ParameterBindings.Insert(addSharedParameterDefinition, ib, def.ParameterGroup);

                                CreatedParameters += " - " + def.Name + "\n";
                                CreatedParametersNameList.Add(def.Name);
                            }

                        }
                        catch (Exception ex)
                        {
                            if (!string.IsNullOrWhiteSpace(ErrorMessage))
                            {
                                ErrorMessage += "\n";
                            }
                            // Same error collection as in the instance pass. Any exception for
                            // this name is appended and the loop continues.
                            ErrorMessage += ex.Message;
                            NordeMex.DebugUtilities.DebugUtils.WriteLine("Shared parameters creation - ", ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds categories to an existing binding of the same name, or inserts a new binding. The
        /// existing binding is left unchanged when its kind or its parameter type differs from the
        /// request. An empty category list binds nothing. Every exception is swallowed, so a
        /// failure produces no result and no signal.
        /// </summary>
        public static void CreateSharedParameter(Document document, Autodesk.Revit.DB.Definition parameterDefinition, bool instance, List<Category> categories)
        {
            // A single try block covers the whole method, so every failure ends in the silent
            // return below.
            try
            {
                // The helper collects every existing shared parameter binding in the document. Its
                // result is searched by definition name.
                var sharedParameters = NordeMex.ElementUtils.SharedParameterUtils.CollectExistingSharedParameterBindigs(document);
                // An empty or null collection skips straight to the new-binding path.
                if (!NordeMex.Utilities.CollectionUtils.IsNullOrEmpty((System.Collections.ICollection)sharedParameters))
                {
                    if (sharedParameters.Any(x => x.DefinitionInfo.Name == parameterDefinition.Name))
                    {

                        // Find returns the first binding with the name. The null check guards the
                        // case where Any and Find disagree.
                        var existingParameter = sharedParameters.Find(x => x.DefinitionInfo.Name == parameterDefinition.Name);
                        if (existingParameter is null)
                            return;
                        // Example: instance true and an existing TypeBinding returns here without
                        // changes. The same happens for instance false and an existing
                        // InstanceBinding.
                        if (((existingParameter.BindingType is TypeBinding) && instance) || ((existingParameter.BindingType is InstanceBinding) && !instance))
                        {
                            return;
                        }
                        // A type mismatch also returns without any change. The caller gets no
                        // signal in this case either.
                        if(existingParameter.DefinitionInfo.ParameterType != parameterDefinition.ParameterType)
                        {
                            return;
                        }
                        // Categories are inserted into the set held by the existing binding, and
                        // the binding is then reinserted into the document map.
                        var elementBinding = existingParameter.BindingType as ElementBinding;
                        // Only categories not already present are inserted, so passing a category
                        // twice adds it once.
                        foreach (var category in categories)
                        {
                            if (!elementBinding.Categories.Contains(category))
                                elementBinding.Categories.Insert(category);
                        }
                        // ReInsert writes the extended binding back to the document under the same
                        // definition.
                        document.ParameterBindings.ReInsert(existingParameter.DefinitionInfo, elementBinding);

                        return;
                    }
                }
                // The list is converted by a helper. An empty result skips binding, so a new
                // parameter with no categories is never inserted.
                CategorySet catSet = NordeMex.ElementUtils.GeneralUtils.ConvertToSet(categories);
                if (catSet.Size > 0)
                {
                    if (instance)
                    {
                        // This Insert overload takes no parameter group.
                        document.ParameterBindings.Insert(parameterDefinition, new InstanceBinding(catSet));
                    }
                    else
                    {
                        document.ParameterBindings.Insert(parameterDefinition, new TypeBinding(catSet));
                    }
                }
            }
            catch(Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Creates the definition in the named group, creating the group if needed. Returns null
        /// when the group name is blank, when either argument is null, or when creation throws. A
        /// definition name that already exists in the group is one case that makes it throw.
        /// </summary>
        public static Autodesk.Revit.DB.Definition CreateDefinitionInInformationFile(Autodesk.Revit.DB.DefinitionFile informationFile, string groupName, Definition paramDef)
        {
            Autodesk.Revit.DB.Definition newDef = null;
            try
            {
                // A blank group name or any null argument skips all work, and null is returned.
                if (!string.IsNullOrWhiteSpace(groupName)&&informationFile!=null && paramDef!=null)
                {


                    // The helper returns the existing group with this name or creates it. A null
                    // result also leads to null.
                    var definitionGroup = NordeMex.ElementUtils.SharedParameterUtils.GetOrCreateGroupDefinition(informationFile, groupName);
                    if (definitionGroup != null)
                    {
                        // The options are built the same way as in CreateSharedParametersNew, so
                        // GUID and Description are set only when given.
                        ExternalDefinitonCreationOptions opt = new ExternalDefinitonCreationOptions(paramDef.Name, paramDef.ParameterType);
                        opt.UserModifiable = paramDef.UserModifiable;
                        opt.Visible = paramDef.Visible;
                        if (paramDef.guid != Guid.Empty)
                        {
                            opt.GUID = paramDef.guid;
                        }
                        if (!string.IsNullOrWhiteSpace(paramDef.Description))
                        {
                            opt.Description = paramDef.Description;
                        }
                        // Create returns the new definition directly. The empty catch below turns
                        // any failure into a null return.
                        newDef = definitionGroup.Definitions.Create(opt);
                    }
                }
            }
            catch
            {
            }
            return newDef;
        }

        /// <summary>
        /// Uses the same path order as the file access methods, but never asks for an existing file
        /// to be deleted. It is used only to name the file in messages.
        /// </summary>
        public static string GetSharedParametersFilePath(string SharedParameterFileName, bool UseCommonFileForTools = false, bool fileNameIsFullPath = false)
        {
            string pathToShared = string.Empty;
            try
            {
                // Path order is full path first, then the common tools file, then the application
                // data file.
                if (fileNameIsFullPath)
                {
                    pathToShared = SharedParameterFileName;
                }
                else if (UseCommonFileForTools)
                {
                    pathToShared = ApplicationData.GetFileNameInToolsFolder(tools4RevitSharedFile, false);
                }
                else
                {
                    // False is passed as the delete flag, so building a message path never asks
                    // for an existing file to be deleted.
                    pathToShared = ApplicationData.GetFileName(SharedParameterFileName,false);
                }
            }
            catch { }
            return pathToShared;
        }

        /// <summary>
        /// The file path is chosen in order: a full path when fileNameIsFullPath is set, then the
        /// common tools file, then a file name under the application data folder. DeleteIfExist is
        /// passed on only in the last case. Exceptions are not caught here, so callers that compare
        /// the result with null still see any throw from file I/O or the open call.
        /// </summary>
        public static DefinitionFile AccessOrCreateExternalSharedParameterFile(Autodesk.Revit.ApplicationServices.Application application, string SharedParameterFileName, bool DeleteIfExist, bool UseCommonFileForTools = false, bool fileNameIsFullPath = false)
        {
            string pathToShared = "";
            // fileNameIsFullPath wins over UseCommonFileForTools when both are true.
            if (fileNameIsFullPath)
            {
                pathToShared = SharedParameterFileName;
            }
            else if (UseCommonFileForTools)
            {
                pathToShared = ApplicationData.GetFileNameInToolsFolder(tools4RevitSharedFile, false);
            }
            else
            {
                pathToShared = ApplicationData.GetFileName(SharedParameterFileName, DeleteIfExist);
            }
            // The file is created only when absent. An existing file is opened as it is.
            if (!System.IO.File.Exists(pathToShared))
            {
                // The empty file is written as Unicode text. This gives the open call an existing
                // file to read, and an empty one holds no groups yet.
                File.WriteAllText(pathToShared, string.Empty, Encoding.Unicode);
            }

            // This changes the shared parameter file for the whole application session, not just
            // for this call. CreateSharedWithFileRestore saves and restores it around its own call
            // to CreateShared.
            application.SharedParametersFilename = pathToShared;
            // Callers test this result for null before reading Groups.
            return application.OpenSharedParameterFile();
        }

        /// <summary>
        /// Reports what already exists, without binding anything. ExistingParametersList gets names
        /// whose categories are all covered. NotCreatedParameters gets names that are unbound or
        /// missing categories. A name can be added to NotCreatedParameters once for every missing
        /// category. Opening the file can still create the group or the file itself.
        /// </summary>
        public static void CheckSharedParameters(Document document, string FileName, string GroupName, Dictionary<string, Definition> paramDefs, bool DeleteIfExistSharedParametersFile, bool UseCommonFileForTools=false)
        {
            // ErrorMessage is cleared before the scan adds wrong-parameter lines to it.
            ErrorMessage = "";

            // Both lists are replaced on every call, so references kept from an earlier run are
            // unaffected.
            ExistingParametersList = new List<string>();
            NotCreatedParameters = new List<string>();

            DefinitionFile _sharedFile_ = null;
            // The full-path flag is not forwarded, so the path comes from the common tools file or
            // the application data folder.
            _sharedFile_ = AccessOrCreateExternalSharedParameterFile(document.Application, FileName, DeleteIfExistSharedParametersFile, UseCommonFileForTools);
            if (_sharedFile_ is null)
                return;

            DefinitionGroups defs = _sharedFile_.Groups;
            // Even this check-only method creates the named group when it is missing.
            DefinitionGroup group = defs.get_Item(GroupName);
            if (group == null)
            {
                defs.Create(GroupName);
                group = defs.get_Item(GroupName);
            }

            Dictionary<string, CategorySet> allInstCatSet = new Dictionary<string, CategorySet>();
            Dictionary<string, CategorySet> allTypeCatSet = new Dictionary<string, CategorySet>();

            Dictionary<string, Dictionary<int, InstanceBinding>> allInstanceBinding = new Dictionary<string, Dictionary<int, InstanceBinding>>();
            Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>> allInstanceBindingDef = new Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>>();

            Dictionary<string, Dictionary<int, TypeBinding>> allTypeBinding = new Dictionary<string, Dictionary<int, TypeBinding>>();
            Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>> allTypeBindingDef = new Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>>();

            foreach (Definition def in paramDefs.Values)
            {
                if (!def.TypeBinded)
                {
                    allInstCatSet[def.Name] = new CategorySet();
                    allInstanceBinding[def.Name] = new Dictionary<int, InstanceBinding>();
                    allInstanceBindingDef[def.Name] = new Dictionary<int, Autodesk.Revit.DB.Definition>();
                }
                else
                {
                    allTypeCatSet[def.Name] = new CategorySet();
                    allTypeBinding[def.Name] = new Dictionary<int, TypeBinding>();
                    allTypeBindingDef[def.Name] = new Dictionary<int, Autodesk.Revit.DB.Definition>();
                }
            }

            DefinitionBindingMapIterator iter = document.ParameterBindings.ForwardIterator();
            while (iter.MoveNext())
            {
                var curBinding = (Autodesk.Revit.DB.Binding)iter.Current;
                var curDef = iter.Key;
                string key = curDef.Name;
                // A binding of the other kind than the one requested has no map entry, so the
                // lookup throws. That case is caught here and recorded as a wrong parameter in
                // ErrorMessage.
                try
                {
                    // Maps are indexed without checking the binding kind. A name bound in the
                    // other kind than requested makes the lookup throw.
                    if (paramDefs.ContainsKey(key))
                    {
                        if (curBinding is InstanceBinding)
                        {
                            InstanceBinding curInBinding = (InstanceBinding)curBinding;
                            foreach (Category curCat in curInBinding.Categories)
                            {
                                if (!allInstCatSet[key].Contains(curCat))
                                {
                                    allInstCatSet[key].Insert(curCat);
                                }
                            }
                            allInstanceBinding[key][allInstanceBinding[key].Count] = curInBinding;
                            allInstanceBindingDef[key][allInstanceBindingDef[key].Count] = curDef;
                        }
                        else if (curBinding is TypeBinding)
                        {
                            TypeBinding curTyBinding = (TypeBinding)curBinding;
                            foreach (Category curCat in curTyBinding.Categories)
                            {
                                if (!allTypeCatSet[key].Contains(curCat))
                                {
                                    allTypeCatSet[key].Insert(curCat);
                                }
                            }
                            allTypeBinding[key][allTypeBinding[key].Count] = curTyBinding;
                            allTypeBindingDef[key][allTypeBindingDef[key].Count] = curDef;
                        }

                    }
                }
                catch
                {
                    // One line per offending binding, each ending in "\n". A name bound twice in
                    // the wrong kind appears twice.
                    ErrorMessage = ErrorMessage + Tallenex.Mui.Localization.GetString("messageWrongParameter") + " '" + key + "'\n";
                    continue;
                }

            }

            // The instance pass reports categories silently through the lists. Only a type
            // mismatch shows a dialog.
            foreach (Definition def in paramDefs.Values)
            {
                if (!def.TypeBinded)
                {
                    if (allInstanceBinding[def.Name].Count > 0)
                    {
                        // This message uses a different key from the type pass and has no delete
                        // instruction.
                        if (allInstanceBindingDef[def.Name][0].ParameterType != def.ParameterType)
                        {
                            string message = Tallenex.Mui.Localization.GetString("messageSharedParameterExistsDiferentType") + System.Environment.NewLine + Tallenex.Mui.Localization.GetString("messageSharedParameterType");
                            MessageBox.Show(string.Format(message, def.Name, def.ParameterType), Tallenex.Mui.Localization.GetString("messageBoxCaptionWarning"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            bool notAddedAllCategories = false;
                            string notAddedCats = "";
                            foreach (Category cat in def.Categories)
                            {
                                if (!allInstCatSet[def.Name].Contains(cat))
                                {
                                    notAddedCats += cat.Name + Environment.NewLine;
                                    notAddedAllCategories = true;
                                    // The name is added once per missing category. For example, a
                                    // request for Walls, Doors and Windows where only Walls is
                                    // bound adds the name twice.
                                    NotCreatedParameters.Add(def.Name);
                                }
                            }

                            // Unlike the type pass below, missing instance categories show no
                            // dialog and are reported only through NotCreatedParameters.
                            if (!notAddedAllCategories)
                            {
                                ExistingParametersList.Add(def.Name);
                            }

                        }
                    }
                    else
                    {
                        // A request with no binding of its kind is listed once as not created.
                        NotCreatedParameters.Add(def.Name);
                    }
                }
            }

            // Type-bound requests are checked after all instance requests, with the same list
            // rules.
            foreach (Definition def in paramDefs.Values)
            {
                if (def.TypeBinded)
                {
                    if (allTypeBinding[def.Name].Count > 0)
                    {
                        // Only the first type binding's definition type is compared. A mismatch
                        // adds the name to neither list.
                        if (allTypeBindingDef[def.Name][0].ParameterType != def.ParameterType)
                        {
                            string message = Tallenex.Mui.Localization.GetString("messageSharedParameterExistsWrongType") + Environment.NewLine + Tallenex.Mui.Localization.GetString("messageSharedParameterType") + Environment.NewLine + Tallenex.Mui.Localization.GetString("messageDeleteSharedParameter");
                            MessageBox.Show(string.Format(message, def.Name, def.ParameterType), Tallenex.Mui.Localization.GetString("messageBoxCaptionWarning"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            bool notAddedAllCategories = false;
                            string notAddedCats = "";
                            foreach (Category cat in def.Categories)
                            {
                                if (!allTypeCatSet[def.Name].Contains(cat))
                                {
                                    notAddedCats += cat.Name + Environment.NewLine;
                                    notAddedAllCategories = true;
                                    NotCreatedParameters.Add(def.Name);
                                }
                            }

                            // Missing type categories are listed in a dialog as well as in
                            // NotCreatedParameters.
                            if (notAddedAllCategories)
                            {
                                string message = Tallenex.Mui.Localization.GetString("messageUnableToAddCategories") + Environment.NewLine + Tallenex.Mui.Localization.GetString("messageSharedParameterExists") + Environment.NewLine + Tallenex.Mui.Localization.GetString("messageDeleteSharedParameteeRerun") + Environment.NewLine + "{1}";
                                MessageBox.Show(string.Format(message, def.Name, notAddedCats), Tallenex.Mui.Localization.GetString("messageBoxCaptionWarning"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            else
                            {
                                ExistingParametersList.Add(def.Name);
                            }
                        }
                    }
                    else
                    {
                        // A type request with no type binding is listed as not created.
                        NotCreatedParameters.Add(def.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the application's shared parameter file path and puts it back after CreateShared
        /// has switched it. If reading the path fails, an empty string is restored.
        /// </summary>
        public static void CreateSharedWithFileRestore(Autodesk.Revit.UI.UIApplication uiApp, string fileName, bool deleteIfExixst, string groupName, string parameterName, ParameterType parameterType, bool parameterVisible, CategorySet categories)
        {
            // An empty string is kept if reading the current file name throws, and that empty
            // string is what gets restored.
            string previousFileName = string.Empty;
            try
            {
                // The current file name is saved before CreateShared replaces it.
                previousFileName = uiApp.Application.SharedParametersFilename;
            }
            catch { }

            // CreateShared resolves and writes the file outside its own try blocks. A throw there
            // leaves this method before the restore step runs.
            CreateShared(uiApp, fileName, deleteIfExixst, groupName, parameterName, parameterType, parameterVisible, categories);

            try
            {
                // The saved name is written back, and any failure in doing so is swallowed.
                uiApp.Application.SharedParametersFilename = previousFileName;
            }
            catch { }
        }

        /// <summary>
        /// Binds one instance parameter in the active document, using a file under the application
        /// data folder. The group and the definition are created only when missing. An existing
        /// definition is reused whatever its type. A failure to open the file, or to bind, returns
        /// silently.
        /// </summary>
        public static void CreateShared(Autodesk.Revit.UI.UIApplication uiApp, string fileName, bool deleteIfExixst, string groupName, string parameterName, ParameterType parameterType, bool parameterVisible, CategorySet categories)
        {
            // The delete flag is forwarded to the path helper. There is no common-file or
            // full-path option here.
            string pathOfInfoTxt = FenveRex.Extentions.Utilities.ApplicationData.GetFileName(fileName, deleteIfExixst);

            // A missing file is created empty as Unicode text before it is opened.
            if (!System.IO.File.Exists(pathOfInfoTxt))
            {
                File.WriteAllText(pathOfInfoTxt, string.Empty, Encoding.Unicode);
            }

            // The session's shared parameter file is switched here and not restored by this
            // method.
            uiApp.Application.SharedParametersFilename = pathOfInfoTxt;
            DefinitionFile definitionFile;

            try
            {
                // A failure to open the file returns at once, after the file name has already been
                // changed.
                definitionFile = uiApp.Application.OpenSharedParameterFile();
            }
            catch
            {
                return;
            }

            try
            {
                DefinitionGroup definitionGroup = definitionFile.Groups.get_Item(groupName);
                if (definitionGroup == null)
                {
                    // Groups.Create returns the new group, so it is used without a second lookup.
                    definitionGroup = definitionFile.Groups.Create(groupName);
                }

                // An existing definition with this name is reused whatever its type and
                // visibility.
                Autodesk.Revit.DB.Definition definition = definitionGroup.Definitions.get_Item(parameterName);
                if (definition == null)
                {
                    // This uses the name, type and visibility overload, so no GUID or description
                    // is set.
                    definition = definitionGroup.Definitions.Create(parameterName, parameterType, parameterVisible);
                }

                // The binding is always an instance binding covering exactly the given categories.
                InstanceBinding instanceBinding = uiApp.Application.Create.NewInstanceBinding(categories);

                // The binding goes into the active document, and this Insert overload takes no
                // parameter group.
                uiApp.ActiveUIDocument.Document.ParameterBindings.Insert(definition, instanceBinding);
            }
            catch
            {
                // Any failure in group, definition or binding work returns silently, and the
                // caller gets no result or error to read.
                return;
            }
        }
    }
}

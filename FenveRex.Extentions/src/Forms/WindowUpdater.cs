/*
 * Keeps window and door types in a Revit document linked to an assembly family type whose width
 * and height match theirs. WindowUpdater is registered as a dynamic model updater that fires on
 * geometry changes in the Windows and Doors categories. Execute passes modified ids to
 * elementsModifiedEvent and then regenerates the document. For each changed instance or type, the
 * assembly id is read and its dimensions are compared through IsWindowAndAssemblyEqual and
 * GetDimensions. On a mismatch, the controller replaces the window, or CreateFromExistingAssembly
 * links a matching type in the assembly family, or CreateNewAssembly duplicates a new type named
 * by FormatName. The name builders share one pattern: numeric text is cut at its last dot or comma
 * and joined with the unit text and separator parsed from a type's name.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.Revit;
using FenveRex.Extentions.Utilities;
using Autodesk.Revit.UI.Selection;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.Forms
{
    /// <summary>
    /// Revit calls Execute inside the transaction that caused the change, so the SubTransaction
    /// objects opened by the helpers below nest inside that open transaction.
    /// </summary>
    public class WindowUpdater : IUpdater
    {
        public static bool m_updateActive = false;
        /// <summary>
        /// Add-in identity passed at construction; it is combined with the fixed GUID below to form
        /// the updater id.
        /// </summary>
        private AddInId addinID = null;
        /// <summary>
        /// Identity Revit uses to find this updater in the registry and to attach triggers to it.
        /// </summary>
        private UpdaterId updaterID = null;
        private Autodesk.Revit.UI.UIDocument _uidoc;

        /// <summary>
        /// Construct a hello world changed application with given
        /// add-in id.
        /// </summary>
        public WindowUpdater(AddInId id)
        {
            addinID = id;
            // A fixed GUID makes every instance built for the same add-in report an equal
            // UpdaterId. RegisterUpdater and UnregisterUpdater each create their own instance and
            // rely on that equality.
            updaterID = new UpdaterId(addinID, new Guid("be342840-5c98-46e6-ab21-03a1f40e340e"));
        }
        /// <summary>
        /// Returns true when name begins with prefix, comparing characters exactly and
        /// case-sensitively, e.g. name "WIN_A" with prefix "WIN" gives true and prefix "win" gives
        /// false.
        /// </summary>
        public bool isPrefixInStartOfFamilyName(string name, string prefix)
        {
            // A name shorter than the prefix cannot start with it, and taking Substring of the
            // prefix length would throw, so that case falls through to false.
            if (name.Length >= prefix.Length)
            {
                var place = name.Substring(0, prefix.Length);
                if (name.Substring(0, prefix.Length) == prefix)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Entry point Revit calls for each batch of triggering changes. Only modified ids are
        /// acted on, after which the document is regenerated.
        /// </summary>
        public void Execute(UpdaterData data)
        {
            DateTime requestStart = DateTime.Now;
            string resultTimeMesseage = "";
            ICollection<ElementId> addedElementIds = data.GetAddedElementIds();
            ICollection<ElementId> modifiedElementIds = data.GetModifiedElementIds();

            // An empty modified set skips the per-element work entirely; the timing text below is
            // still assembled.
            if (modifiedElementIds.Count > 0)
            {
                resultTimeMesseage = elementsModifiedEvent(data);
            }

            DateTime modifiedEvent = DateTime.Now;

            TimeSpan timeSpanModifiedEvent = modifiedEvent - requestStart;

            // Seconds and Milliseconds are components of the TimeSpan, not totals, so 1.25 s reads
            // "1s. 250ms.".
            resultTimeMesseage += "Total in modifiedevent: " + (timeSpanModifiedEvent.Seconds).ToString() + "s. " + timeSpanModifiedEvent.Milliseconds + "ms.\n";

            requestStart = DateTime.Now;

            Document doc = data.GetDocument();
            // Regenerate brings the model up to date with the type and parameter values written
            // during this call before the updater returns.
            doc.Regenerate();

            modifiedEvent = DateTime.Now;
            timeSpanModifiedEvent = modifiedEvent - requestStart;
            resultTimeMesseage += "Regenerate: " + (timeSpanModifiedEvent.Seconds).ToString() + "s. " + timeSpanModifiedEvent.Milliseconds + "ms.\n";
        }
        /// <summary>
        /// Walks every modified id and brings its assembly link back in line with its current width
        /// and height. Instances are handled by the first branch and window or door types by the
        /// second. Returns timing text collected along the way.
        /// </summary>
        private string elementsModifiedEvent(UpdaterData data)
        {
            string resultMesseage = "";
            // One try surrounds the whole loop. An exception from any element, such as an assembly
            // id that resolves to something other than a FamilySymbol and fails the cast, ends
            // processing of the remaining ids, is written to the debug log, and the text gathered
            // so far is still returned.
            try
            {
                 CategoryBrowserController categoryBrowserController = new CategoryBrowserController();

                Document doc = data.GetDocument();
                ICollection<ElementId> modifiedElementIds = data.GetModifiedElementIds();

                foreach (ElementId modifiedElementId in modifiedElementIds)
                {
                    data.IsChangeTriggered(modifiedElementId, Element.GetChangeTypeGeometry());
                    data.IsChangeTriggered(modifiedElementId, Element.GetChangeTypeElementAddition());
                    data.IsChangeTriggered(modifiedElementId, Element.GetChangeTypeAny());

                    // Resolves the id through the collector helper; the branches below act only on
                    // family instances and family types.
                    Element changedElement = NordeMex.ElementUtils.CollectorUtils.GetElement(doc, modifiedElementId);

                    // A placed window or door instance whose size changed.
                    if (changedElement is FamilyInstance)
                    {
                        DateTime modifiedEvent;

                        FamilyInstance fi = (FamilyInstance)changedElement;
                        FamilySymbol fs = fi.Symbol;

                        ElementId assemblyId = null;

                        // For instances, the assembly link is read through the controller rather
                        // than through the category-specific parameter used in the type branch.
                        assemblyId = CategoryBrowserController.GetAssemblyId(changedElement);

                        // An instance with no assembly link is left as it is.
                        if (assemblyId != null)
                        {
                            Element assemblyElement = NordeMex.ElementUtils.CollectorUtils.GetElement(doc, assemblyId);
                            FamilySymbol assemblyInstance = (FamilySymbol)assemblyElement;


                            modifiedEvent = DateTime.Now;
                            DateTime modifiedEvent2 = DateTime.Now;
                            TimeSpan timeSpanModifiedEvent2 = modifiedEvent2 - modifiedEvent;
                            resultMesseage += "IsWindowEqualTwoTimes: " + (timeSpanModifiedEvent2.Seconds).ToString() + "s. " + timeSpanModifiedEvent2.Milliseconds + "ms.\n";

                            // Nothing is done when the sizes already match or the assembly reports
                            // a side of 0.1 or less; see IsWindowAndAssemblyEqual.
                            if (IsWindowAndAssemblyEqual(modifiedElementId, assemblyId, doc) == false)
                            {
                                // When the assembly type's width and height cannot be edited, the
                                // controller swaps the window for the assembly itself instead of
                                // retyping it. The window id is passed as its integer value.
                                if (CategoryBrowserController.IsWidthAndHeightReadOnlyNoMessageBox(assemblyId, doc))
                                {
                                    CategoryBrowserController.replaceWindowByAssemblyDimensionOneNoTransaction(assemblyId, modifiedElementId.IntegerValue, doc);
                                }
                                else
                                {
                                    double length = 0;
                                    double height = 0;

                                    modifiedEvent = DateTime.Now;
                                    // Uses instance width and height, falling back to the type's
                                    // values when both instance values are zero.
                                    GetDimensions(changedElement, ref length, ref height);

                                    // Searches the assembly's own family for a type with the
                                    // window's width and height, so an existing type is reused
                                    // before a new one is duplicated.
                                    FamilySymbol windowType = CategoryBrowserController.FindFamilySymbolInFamily(assemblyInstance.Family, length, height, doc, false);
                                    DateTime modifiedEvent3 = DateTime.Now;
                                    TimeSpan timeSpanModifiedEvent3 = modifiedEvent3 - modifiedEvent;
                                    resultMesseage += "GetDimensionsAndFindInFamily: " + (timeSpanModifiedEvent3.Seconds).ToString() + "s. " + timeSpanModifiedEvent3.Milliseconds + "ms.\n";

                                    // No type of that size exists, so a new one is duplicated from
                                    // the assembly type and linked.
                                    if (windowType == null)
                                    {
                                        modifiedEvent = DateTime.Now;
                                        CreateNewAssembly(changedElement, assemblyElement, doc);
                                        modifiedEvent3 = DateTime.Now;
                                        timeSpanModifiedEvent3 = modifiedEvent3 - modifiedEvent;
                                        resultMesseage += "CreateNewAssembly: " + (timeSpanModifiedEvent3.Seconds).ToString() + "s. " + timeSpanModifiedEvent3.Milliseconds + "ms.\n";
                                    }
                                    else
                                    {
                                        // A type of the right size exists, so only the assembly
                                        // parameters are repointed to it.
                                        CreateFromExistingAssembly(fi, windowType, doc);
                                    }
                                }
                            }
                        }
                    }
                    else if (changedElement is FamilySymbol)
                    {
                        // A window or door type was edited; the type itself is compared and
                        // relinked.
                        FamilySymbol fs = (FamilySymbol)changedElement;
                        //SEarch the assembly data

                        ElementId assemblyId = null;
                        
                        assemblyId = CategoryBrowserController.GetAssemblyId(changedElement);

                        // For window and door types, the category-specific assembly parameter
                        // overrides the value from GetAssemblyId; for any other category the
                        // controller's value stays.
                        if (fs.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                        {
                            assemblyId = (ElementId)ParameterUtils.GetParameterValue(fs, WindowsAssemblyName.AssemblyParameterName);
                        }
                        else if (fs.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                        {
                            assemblyId = (ElementId)ParameterUtils.GetParameterValue(fs, DoorAssemblyName.AssemblyParameterName);
                        }

                        if (assemblyId != null)
                        {
                            Element assemblyElement = NordeMex.ElementUtils.CollectorUtils.GetElement(doc, assemblyId);
                            FamilySymbol assemblyInstance = (FamilySymbol)assemblyElement;

                            // The ElementId overload resolves both elements again and compares
                            // them through GetDimensions.
                            if (IsWindowAndAssemblyEqual(modifiedElementId, assemblyId, doc) == false)
                            {
                                if (CategoryBrowserController.IsWidthAndHeightReadOnlyNoMessageBox(assemblyId, doc))
                                {
                                    CategoryBrowserController.replaceWindowByAssemblyDimensionOneNoTransaction(assemblyId, modifiedElementId.IntegerValue, doc);
                                }
                                else
                                {
                                    double length = 0;
                                    double height = 0;
                                    GetDimensions(changedElement, ref length, ref height);
                                    string nameLength = String.Empty;
                                    string nameHeigth = String.Empty;
                                    NordeMex.ElementUtils.ElementNamingUtils.GetNameDimensions(changedElement, ref nameLength, ref nameHeigth);
                                    FamilySymbol windowType = CategoryBrowserController.FindFamilySymbolInFamily(assemblyInstance.Family, length, height, doc, false);
                                    if (windowType == null)
                                    {
                                        // Passing the type itself makes CreateNewAssembly write
                                        // the link onto this type, since it is its own symbol.
                                        CreateNewAssembly(fs, assemblyElement, doc);
                                    }
                                    else
                                    {
                                        // Repoints the changed type at the matching assembly type;
                                        // here both parameter writes inside go to the same
                                        // element.
                                        CreateFromExistingAssembly(fs, windowType, doc);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(e);
            }
            return resultMesseage;
        }

        /// <summary>
        /// Points a window or door, and its type, at an existing assembly type by writing that
        /// type's id into the category-specific assembly parameter inside a sub-transaction. For a
        /// FamilySymbol argument both writes hit the same element. Any other category writes
        /// nothing, but the sub-transaction still commits.
        /// </summary>
        private void CreateFromExistingAssembly(Element windowElement, FamilySymbol newAssemblyType, Document doc)
        {
            SubTransaction st = new SubTransaction(doc);
            st.Start();

            // A window instance is linked with its type, as CreateNewAssembly links them.
            FamilySymbol windowSymbol = windowElement is FamilyInstance ? ((FamilyInstance)windowElement).Symbol : (FamilySymbol)windowElement;
            // The category is taken from the element passed in, which for an instance matches its
            // symbol's category.
            if (windowElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
            {
                NordeMex.ElementUtils.ParameterUtils.SetParameterValue(windowSymbol, WindowsAssemblyName.AssemblyParameterName, newAssemblyType.Id);
                NordeMex.ElementUtils.ParameterUtils.SetParameterValue(windowElement, WindowsAssemblyName.AssemblyParameterName, newAssemblyType.Id);
            }
            else if (windowElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
            {
                NordeMex.ElementUtils.ParameterUtils.SetParameterValue(windowSymbol, DoorAssemblyName.AssemblyParameterName, newAssemblyType.Id);
                NordeMex.ElementUtils.ParameterUtils.SetParameterValue(windowElement, DoorAssemblyName.AssemblyParameterName, newAssemblyType.Id);
            }
            
            st.Commit();
        }
        /// <summary>
        /// Handles newly added window or door instances. It reads the assembly id from the instance
        /// type's category parameter, finds or creates a type in the assembly family matching the
        /// instance's size, and stores that type's id on the instance type. It uses DOOR_WIDTH and
        /// DOOR_HEIGHT, and performs its matching and naming inline rather than through the helpers
        /// used on the modified path.
        /// </summary>
        public void elementsAddedEvent(UpdaterData data)
        {
            try
            {
                Document doc = data.GetDocument();
                ICollection<ElementId> addedElementIds = data.GetAddedElementIds();

                foreach (ElementId addedElementId in addedElementIds)
                {
                    Element addedElement = NordeMex.ElementUtils.CollectorUtils.GetElement(doc, addedElementId);

                    if (addedElement is FamilyInstance)
                    {
                        FamilyInstance fi = (FamilyInstance)addedElement;
                        FamilySymbol fs = fi.Symbol;
                        ElementId assemblyId = null;

                        // The parameter holding the assembly link depends on whether the type is a
                        // window or a door; other categories leave assemblyId null.
                        if (fs.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                        {
                            assemblyId = (ElementId)ParameterUtils.GetParameterValue(fs, WindowsAssemblyName.AssemblyParameterName);
                        }
                        else if (fs.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                        {
                            assemblyId = (ElementId)ParameterUtils.GetParameterValue(fs, DoorAssemblyName.AssemblyParameterName);
                        }

                        // Instances whose type has no assembly link are skipped.
                        if (assemblyId != null) 
                        {
                            Element assemblyElement = NordeMex.ElementUtils.CollectorUtils.GetElement(doc, assemblyId);
                            FamilySymbol assemblyInstance = (FamilySymbol)assemblyElement;

                            // On a size mismatch the assembly family is searched or extended;
                            // otherwise the existing assembly is relinked in the else branch.
                            if (IsWindowAndAssemblyEqual(addedElementId, assemblyId, doc) == false)
                            {
                                double length = (double)ParameterUtils.GetParameterValue(addedElement, BuiltInParameter.DOOR_WIDTH);
                                double height = (double)ParameterUtils.GetParameterValue(addedElement, BuiltInParameter.DOOR_HEIGHT);
                                double assemblyLength = (double)ParameterUtils.GetParameterValue(fs, BuiltInParameter.DOOR_WIDTH);
                                double assemblyHeight = (double)ParameterUtils.GetParameterValue(fs, BuiltInParameter.DOOR_HEIGHT);

                                Family assemblyFamily = assemblyInstance.Family;
                                double length2;
                                double height2;

                                // Both instance values being zero means the size lives on the
                                // type, so the type's values are used, e.g. instance 0 by 0 with
                                // type 3.0 by 4.0 gives 3.0 by 4.0. A single zero side keeps the
                                // instance values.
                                if (length == 0 && height == 0)
                                {
                                    length2 = assemblyLength;
                                    height2 = assemblyHeight;
                                }
                                else
                                {
                                    length2 = length;
                                    height2 = height;
                                }

                                string lengthString = ParameterUtils.GetParameter(addedElement, BuiltInParameter.DOOR_WIDTH).AsValueString();
                                string heightString = ParameterUtils.GetParameter(addedElement, BuiltInParameter.DOOR_HEIGHT).AsValueString();
                                string assemblyLengthString = ParameterUtils.GetParameter(fs, BuiltInParameter.DOOR_WIDTH).AsValueString();
                                string assemblyHeightString = ParameterUtils.GetParameter(fs, BuiltInParameter.DOOR_HEIGHT).AsValueString();
                                string lengthString2;
                                string heightString2;

                                // The text choice keys on the width text alone, with "0.0" and
                                // "0,0" covering both decimal separators; the height text follows
                                // whatever the width chose.
                                if (lengthString == "0.0" || lengthString == "0,0")
                                {
                                    lengthString2 = assemblyLengthString;
                                    heightString2 = assemblyHeightString;
                                }
                                else
                                {
                                    lengthString2 = lengthString;
                                    heightString2 = heightString;
                                }

                                FamilySymbol windowType = null;

                                // Linear scan of the assembly family's types; the first type
                                // within 0.0001 on both sides is taken.
                                foreach (FamilySymbol symbol in assemblyFamily.Symbols)
                                {
                                    double symbolLength = (double)ParameterUtils.GetParameterValue(symbol, BuiltInParameter.DOOR_WIDTH);
                                    double symbolHeight = (double)ParameterUtils.GetParameterValue(symbol, BuiltInParameter.DOOR_HEIGHT);

                                    if (Math.Abs(length2 - symbolLength) <= 0.0001 && Math.Abs(height2 - symbolHeight) <= 0.0001)
                                    {
                                        windowType = symbol;
                                        break;
                                    }
                                }

                                if (windowType == null)
                                {
                                    /// CREATE NEW ONE

                                    string unitNameBefore = string.Empty;
                                    string unitNameBehind = string.Empty;
                                    string addinString = string.Empty;

                                    // Parses the assembly type's name into unit text before the
                                    // separator, unit text after the height, and the separator
                                    // itself. An empty separator defaults to "x".
                                    CategoryBrowserController.findUnitNameAddin(assemblyInstance.Name, ref unitNameBefore, ref unitNameBehind, ref addinString);

                                    if (addinString == "")
                                    {
                                        addinString = "x";
                                    }

                                    // Cut positions default to the full length, so text without
                                    // any separator is kept whole.
                                    int indexLengthLength = lengthString2.Length;
                                    int indexLengthHeigth = heightString2.Length;

                                    try
                                    {
                                        int indexOfLengthDot = lengthString2.LastIndexOf('.');
                                        int indexOfHeigthDot = heightString2.LastIndexOf('.');
                                        int indexLengthComma = lengthString2.LastIndexOf(',');
                                        int indexHeigthComma = heightString2.LastIndexOf(',');

                                        // A width with no dot looks for a comma in each text
                                        // independently. A width with a dot is cut there, and the
                                        // height is cut at its own last dot only if it has one,
                                        // e.g. "1200.0" and "1500.0" become 1200 and 1500.
                                        if (indexOfLengthDot == -1)
                                        {
                                            if (indexLengthComma != -1)
                                            {
                                                indexLengthLength = indexLengthComma;
                                            }
                                            if (indexHeigthComma != -1)
                                            {
                                                indexLengthHeigth = indexHeigthComma;
                                            }
                                        }
                                        else
                                        {

                                            indexLengthLength = indexOfLengthDot;
                                            if (indexOfHeigthDot != -1)
                                            {
                                                indexLengthHeigth = indexOfHeigthDot;
                                            }
                                        }
                                    }
                                    catch { }

                                    string name = string.Empty;

                                    // Unit text made only of spaces collapses to a single space,
                                    // which then pads the separator on both sides. Other unit text
                                    // loses all spaces and sits between width and separator.
                                    if (unitNameBefore.Length > 0)
                                    {
                                        unitNameBefore = unitNameBefore.Replace(" ", "");
                                        if (unitNameBefore == "")
                                        {
                                            unitNameBefore = " ";
                                        }
                                    }

                                    // Examples with separator "x": unit " " and no trailing unit
                                    // give "1200 x 1500"; unit "mm" with trailing "mm" give
                                    // "1200mmx1500mm".
                                    if (unitNameBefore == " ")
                                    {
                                        name = lengthString2.Substring(0, indexLengthLength) + unitNameBefore + addinString + unitNameBefore + heightString2.Substring(0, indexLengthHeigth) + unitNameBehind;
                                    }
                                    else
                                    {
                                        name = lengthString2.Substring(0, indexLengthLength) + unitNameBefore + addinString + heightString2.Substring(0, indexLengthHeigth) + unitNameBehind;
                                    }

                                    // The name is used as is when the helper accepts it for the
                                    // assembly family.
                                    if (FamilySymbolUtilities.IsFamilyTypeNameValid(name, assemblyInstance.Family))
                                    {
                                        windowType = (FamilySymbol)assemblyInstance.Duplicate(name);
                                    }
                                    else
                                    {
                                        // Otherwise numeric suffixes are tried from 1 upward, e.g.
                                        // "1200x1500 1", then "1200x1500 2", until the helper
                                        // accepts one.
                                        int index = 1;
                                        string newName = name;
                                        newName = newName + " " + index;
                                        while (FamilySymbolUtilities.IsFamilyTypeNameValid(newName, assemblyInstance.Family) == false)
                                        {
                                            newName = name;
                                            index = index + 1;
                                            newName = newName + " " + index;
                                        }
                                        windowType = (FamilySymbol)assemblyInstance.Duplicate(newName);
                                    }
                                }

                                // Whether found or freshly duplicated, the type receives the
                                // resolved width and height.
                                ParameterUtils.SetParameterValue(windowType, BuiltInParameter.DOOR_WIDTH, length2);
                                ParameterUtils.SetParameterValue(windowType, BuiltInParameter.DOOR_HEIGHT, height2);

                                // The instance type's assembly parameter is repointed at the
                                // matched or new type.
                                SubTransaction st = new SubTransaction(doc);
                                st.Start();


                                if (fs.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                                {
                                    ParameterUtils.SetParameterValue(fs, WindowsAssemblyName.AssemblyParameterName, windowType.Id);
                                }
                                else if (fs.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                                {
                                    ParameterUtils.SetParameterValue(fs, DoorAssemblyName.AssemblyParameterName, windowType.Id);
                                }
                                st.Commit();
                            }
                            else
                            {
                                //Use existing
                                SubTransaction st = new SubTransaction(doc);
                                st.Start();

                                if (fs.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                                {
                                    ParameterUtils.SetParameterValue(fs, WindowsAssemblyName.AssemblyParameterName, assemblyInstance.Id);
                                }
                                else if (fs.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                                {
                                    ParameterUtils.SetParameterValue(fs, DoorAssemblyName.AssemblyParameterName, assemblyInstance.Id);
                                }

                                st.Commit();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(e);
            }
        } /// END: elementsAddedEvent

        /// <summary>
        /// Climbs SuperComponent links recursively and returns the outermost family instance of a
        /// nested chain, or the instance itself when it has no parent. Each parent is cast to
        /// FamilyInstance before recursing.
        /// </summary>
        private Element GetSuperSuperComponent(FamilyInstance windowFi)
        {
            Element result = windowFi;
            if (windowFi.SuperComponent != null)
            {
                Element super = windowFi.SuperComponent;
                FamilyInstance superFi = (FamilyInstance)super;
                result = GetSuperSuperComponent(superFi);
            }
            return result;
        }

        /// <summary>
        /// Builds a type name such as "1200x1500" from width and height text, using the unit text
        /// and separator parsed from assemblyFS's name. The same joining rules apply as in
        /// elementsAddedEvent.
        /// </summary>
        private string FormatName(FamilySymbol assemblyFS, string nameLength, string nameHeigth)
        {
            string unitNameBefore = string.Empty;
            string unitNameBehind = string.Empty;
            string addinString = string.Empty;

            CategoryBrowserController.findUnitNameAddin(assemblyFS.Name, ref unitNameBefore, ref unitNameBehind, ref addinString);

            if (addinString == "")
            {
                addinString = "x";
            }

            // Full lengths are the default, so text without a dot or comma is used whole.
            int indexLengthLength = nameLength.Length;
            int indexLengthHeigth = nameHeigth.Length;

            try
            {
                int indexOfLengthDot = nameLength.LastIndexOf('.');
                int indexOfHeigthDot = nameHeigth.LastIndexOf('.');
                int indexLengthComma = nameLength.LastIndexOf(',');
                int indexHeigthComma = nameHeigth.LastIndexOf(',');

                // Both cut positions follow the width's separator kind. With a comma in the width,
                // the height is cut at its last comma. With a dot, the height is cut at its last
                // dot. A height lacking that separator gets -1.
                if (indexOfLengthDot == -1)
                {
                    if (indexLengthComma != -1)
                    {
                        indexLengthLength = indexLengthComma;
                        indexLengthHeigth = indexHeigthComma;
                    }
                }
                else
                {
                    indexLengthLength = indexOfLengthDot;
                    indexLengthHeigth = indexOfHeigthDot;
                }
            }
            catch { }

            string name = string.Empty;

            if (unitNameBefore.Length > 0)
            {
                unitNameBefore = unitNameBefore.Replace(" ", "");
                if (unitNameBefore == "")
                {
                    unitNameBefore = " ";
                }
            }

            // A cut position of 0 or -1 on either side falls to the last branch, which joins the
            // untrimmed texts, e.g. "1200.0" with "1500" and no unit text gives "1200.0x1500".
            if (unitNameBefore == " " && indexLengthLength > 0 && indexLengthHeigth > 0)
            {
                name = nameLength.Substring(0, indexLengthLength) + unitNameBefore + addinString + unitNameBefore + nameHeigth.Substring(0, indexLengthHeigth) + unitNameBehind;
            }
            else if (indexLengthLength > 0 && indexLengthHeigth > 0)
            {
                name = nameLength.Substring(0, indexLengthLength) + unitNameBefore + addinString + nameHeigth.Substring(0, indexLengthHeigth) + unitNameBehind;
            }
            else
            {
                name = nameLength + unitNameBefore + addinString + nameHeigth + unitNameBehind;
            }

            return name;
        }

        /// <summary>
        /// Gathers what is needed to place something at an existing window instance. It returns the
        /// id, a name built from the type's width and height text, the type's numeric sizes, the
        /// host, the location point, and a two-point temporary line. The element must be a
        /// FamilyInstance with a LocationPoint, and a non-null host must be a Wall.
        /// </summary>
        private ElementInsertionInfo GetWindowInsertInfo(ElementId windowId, Document doc)
        {
            Element element = NordeMex.ElementUtils.CollectorUtils.GetElement(doc, windowId);

            FamilyInstance fi = (FamilyInstance)element;
            FamilySymbol fs = fi.Symbol;

            string nameLength = ParameterUtils.GetParameter(fs, BuiltInParameter.WINDOW_WIDTH).AsValueString();
            string nameHeigth = ParameterUtils.GetParameter(fs, BuiltInParameter.WINDOW_HEIGHT).AsValueString();
            double length = (double)ParameterUtils.GetParameterValue(fs, BuiltInParameter.WINDOW_WIDTH);
            double heigth = (double)ParameterUtils.GetParameterValue(fs, BuiltInParameter.WINDOW_HEIGHT);

            int indexLengthLength = 0;
            int indexLengthHeigth = 0;
            int indexOfLengthDot = nameLength.LastIndexOf('.');
            int indexOfHeigthDot = nameHeigth.LastIndexOf('.');
            int indexLengthComma = nameLength.LastIndexOf(',');
            int indexHeigthComma = nameHeigth.LastIndexOf(',');

            // A width with no dot uses the last comma in each text, with -1 where none exists. A
            // width with a dot uses the last dot in each text.
            if (indexOfLengthDot == -1)
            {
                indexLengthLength = indexLengthComma;
                indexLengthHeigth = indexHeigthComma;
            }
            else
            {

                indexLengthLength = indexOfLengthDot;
                indexLengthHeigth = indexOfHeigthDot;
            }

            String name = nameLength.Substring(0, indexLengthLength) + " x " + nameHeigth.Substring(0, indexLengthHeigth);

            string unitNameBefore = string.Empty;
            string unitNameBehind = string.Empty;
            string addinString = string.Empty;

            // Here the unit pattern comes from the window's own type name, not from an assembly
            // type.
            CategoryBrowserController.findUnitNameAddin(fs.Name, ref unitNameBefore, ref unitNameBehind, ref addinString);

            if (addinString == "")
            {
                addinString = "x";
            }

            if (unitNameBefore.Length > 0)
            {
                unitNameBefore = unitNameBefore.Replace(" ", "");
                if (unitNameBefore == "")
                {
                    unitNameBefore = " ";
                }
            }

            if (unitNameBefore == " ")
            {
                name = nameLength.Substring(0, indexLengthLength) + unitNameBefore + addinString + unitNameBefore + nameHeigth.Substring(0, indexLengthHeigth) + unitNameBehind;
            }
            else
            {
                name = nameLength.Substring(0, indexLengthLength) + unitNameBefore + addinString + nameHeigth.Substring(0, indexLengthHeigth) + unitNameBehind;
            }

            LocationPoint windowLp = fi.Location as LocationPoint;
            XYZ windowPoint = windowLp.Point;

            ElementInsertionInfo info = new ElementInsertionInfo();
            info.Id = fi.Id;
            info.Name = name;
            info.Length = length; /// from familysymbol == type
            info.Heigth = heigth; /// from familysymbol == type
            info.Host = fi.Host;
            info.InsertionPoint = windowPoint;
            info.TempLinePoint1 = windowPoint;

            // Without a host, the second line point stays at the origin.
            XYZ orientationPoint = new XYZ(0, 0, 0);

            if (fi.Host != null)
            {
                XYZ wantedWallDirection = ((Wall)fi.Host).Orientation;
                orientationPoint = new XYZ(windowPoint.X, windowPoint.Y, windowPoint.Z);
                // With a host, the second point lies 10 units out along the wall's Orientation,
                // e.g. insertion (5,2,0) with orientation (0,1,0) gives (5,12,0).
                orientationPoint = orientationPoint + wantedWallDirection * 10;
            }

            info.TempLinePoint2 = orientationPoint;

            return info;
        }


        /// <summary>
        /// Compares a window or door with an assembly type, reading both sizes through
        /// GetDimensions. Returns true for a match within 0.0001 on each side, and also when either
        /// assembly side is 0.1 or less, which callers treat as nothing to do. E.g. window 3.0 by
        /// 4.0 against assembly 3.00005 by 4.0 gives true, against 3.0 by 0.05 gives true, and
        /// against 3.1 by 4.0 gives false.
        /// </summary>
        public bool IsWindowAndAssemblyEqual(ElementId windowId, ElementId assemblyId, Document doc)
        {
            Element windowElement = NordeMex.ElementUtils.CollectorUtils.GetElement(doc, windowId);
            Element assemblyElement = NordeMex.ElementUtils.CollectorUtils.GetElement(doc, assemblyId);

            double windowLength = 0;
            double windowhHeigth = 0;

            double assemblyLength = 0;
            double assemblyhHeigth = 0;

            GetDimensions(windowElement, ref windowLength, ref windowhHeigth);
            GetDimensions(assemblyElement, ref assemblyLength, ref assemblyhHeigth);

            if (assemblyLength <= 0.1 || assemblyhHeigth <= 0.1)
            {
                /// Window with this ID might have been deleted already
                return true;
            }

            if (Math.Abs(windowLength - assemblyLength) <= 0.0001 && Math.Abs(windowhHeigth - assemblyhHeigth) <= 0.0001)
            {
                /// Assembly does match the external dimensions of a window
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same rules as the ElementId overload, for a window type already in hand; only the
        /// assembly is looked up by id.
        /// </summary>
        public bool IsWindowAndAssemblyEqual(FamilySymbol window, ElementId assemblyId, Document doc)
        {
            Element assemblyElement = NordeMex.ElementUtils.CollectorUtils.GetElement(doc, assemblyId);
            double windowLength =  0;
            double windowhHeigth =  0;

            double assemblyLength = 0;
            double assemblyhHeigth = 0;

            GetDimensions(window, ref windowLength, ref windowhHeigth);
            GetDimensions(assemblyElement, ref assemblyLength, ref assemblyhHeigth);


            if (assemblyLength <= 0.1 || assemblyhHeigth <= 0.1)
            {
                /// Window with this ID might have been deleted already
                return true;
            }

            if (Math.Abs(windowLength - assemblyLength) <= 0.0001 && Math.Abs(windowhHeigth - assemblyhHeigth) <= 0.0001)
            {
                /// Assembly does match the external dimensions of a window
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resolves the effective width and height of a window instance or type into the ref
        /// arguments. Instance-level values are used unless both are zero, in which case the type's
        /// values apply. For a FamilySymbol, both reads hit the same element.
        /// </summary>
        public void GetDimensions(Element windowElement, ref double windowWidth, ref double windowHeight)
        {
            FamilySymbol fs = null;
            if (windowElement is FamilySymbol)
            {
                fs = (FamilySymbol)windowElement;
            }

            if (windowElement is FamilyInstance)
            {
                FamilyInstance fi = (FamilyInstance)windowElement;
                fs = fi.Symbol;
            }

            double length = (double)ParameterUtils.GetParameterValue(windowElement, BuiltInParameter.WINDOW_WIDTH);
            double heigth = (double)ParameterUtils.GetParameterValue(windowElement, BuiltInParameter.WINDOW_HEIGHT);
            double lengthfs = (double)ParameterUtils.GetParameterValue(fs, BuiltInParameter.WINDOW_WIDTH);
            double heigthfs = (double)ParameterUtils.GetParameterValue(fs, BuiltInParameter.WINDOW_HEIGHT);

            // E.g. instance 0 by 0 on a type of 3.0 by 4.0 yields 3.0 by 4.0, while instance 3.0
            // by 0 keeps 3.0 by 0.
            if (length == 0 && heigth == 0)
            {
                windowWidth = lengthfs;
                windowHeight = heigthfs;
            }
            else
            {
                windowWidth = length;
                windowHeight = heigth;
            }
        }

        /// <summary>
        /// Duplicates the assembly type under a unique formatted name, sets its width and height to
        /// the window's effective size, and links both the window's type and the element itself to
        /// the new type.
        /// </summary>
        public void CreateNewAssembly(Element windowElement, Element assemblyElement, Document doc)
        {
            FamilySymbol assemblyInstance = (FamilySymbol)assemblyElement;
            Family assemblyFamily = assemblyInstance.Family;

            double length = 0;
            double height = 0;
            string lengthString = "0.0";
            string heigthString = "0.0";

            GetDimensions(windowElement, ref length, ref height);
            // The naming helper fills the text forms of the sizes by ref; these feed FormatName,
            // while the numeric values from GetDimensions are what get written to the new type.
            NordeMex.ElementUtils.ElementNamingUtils.GetNameDimensions(windowElement, ref lengthString, ref heigthString);

            var newName = FormatName(assemblyInstance, lengthString, heigthString);
            FamilySymbol windowType = null;

            // The same uniqueness rule as elsewhere applies: the bare name first, then " 1", " 2"
            // and so on until the helper accepts one for the assembly family.
            if (FamilySymbolUtilities.IsFamilyTypeNameValid(newName, assemblyFamily))
            {
                windowType = (FamilySymbol)assemblyInstance.Duplicate(newName);
            }
            else
            {
                /// name already used
                int index = 1;
                string oldName = newName;
                oldName = oldName + " " + index;
                while (FamilySymbolUtilities.IsFamilyTypeNameValid(oldName, assemblyFamily) == false)
                {
                    oldName = newName;
                    index = index + 1;
                    oldName = oldName + " " + index;
                }
                windowType = (FamilySymbol)assemblyInstance.Duplicate(oldName);
            }

            // Size and link writes are grouped in one sub-transaction inside the updater's
            // transaction.
            SubTransaction st = new SubTransaction(doc);
            st.Start();

            ParameterUtils.SetParameterValue(windowType, BuiltInParameter.WINDOW_WIDTH, length);
            ParameterUtils.SetParameterValue(windowType, BuiltInParameter.WINDOW_HEIGHT, height);

            // A window instance is linked with its type; a changed window type (the modified-type path) is its own type.
            FamilySymbol windowSymbol = windowElement is FamilyInstance ? ((FamilyInstance)windowElement).Symbol : (FamilySymbol)windowElement;

            // The category is read from the symbol; a FamilySymbol argument is its own symbol, so
            // both writes below land on it.
            if (windowSymbol.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
            {
                ParameterUtils.SetParameterValue(windowSymbol, WindowsAssemblyName.AssemblyParameterName, windowType.Id);
                ParameterUtils.SetParameterValue(windowElement, WindowsAssemblyName.AssemblyParameterName, windowType.Id);
            }
            else if (windowSymbol.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
            {
                ParameterUtils.SetParameterValue(windowSymbol, DoorAssemblyName.AssemblyParameterName, windowType.Id);
                ParameterUtils.SetParameterValue(windowElement, DoorAssemblyName.AssemblyParameterName, windowType.Id);
            }
            
            st.Commit();
        }

        /// <summary>
        /// Builds a name from a type's own DOOR_WIDTH and DOOR_HEIGHT text, trimmed by
        /// getWithoutEmptyDecimals and joined with the unit text and separator parsed from that
        /// same type's name.
        /// </summary>
        private string FormatDefaultName(FamilySymbol elementFs)
        {
            string unitNameBefore = string.Empty;
            string unitNameBehind = string.Empty;
            string addinString = string.Empty;

            double lengthDouble = ParameterUtils.GetParameter(elementFs, BuiltInParameter.DOOR_WIDTH).AsDouble();
            double heigthDouble = ParameterUtils.GetParameter(elementFs, BuiltInParameter.DOOR_HEIGHT).AsDouble();

            string lengthString = ParameterUtils.GetParameter(elementFs, BuiltInParameter.DOOR_WIDTH).AsValueString();
            string heigthString = ParameterUtils.GetParameter(elementFs, BuiltInParameter.DOOR_HEIGHT).AsValueString();

            getWithoutEmptyDecimals(lengthDouble, heigthDouble, ref lengthString, ref heigthString);

            CategoryBrowserController.findUnitNameAddin(elementFs.Name, ref unitNameBefore, ref unitNameBehind, ref addinString);

            if (addinString == "")
            {
                addinString = "x";
            }

            string name = string.Empty;

            if (unitNameBefore.Length > 0)
            {
                unitNameBefore = unitNameBefore.Replace(" ", "");
                if (unitNameBefore == "")
                {
                    unitNameBefore = " ";
                }
            }

            if (unitNameBefore == " ")
            {
                name = lengthString + unitNameBefore + addinString + unitNameBefore + heigthString + unitNameBehind;
            }
            else
            {
                name = lengthString + unitNameBefore + addinString + heigthString + unitNameBehind;
            }

            return name;
        }

        /// <summary>
        /// Cuts both texts at their last comma when both contain one, otherwise at their last dot
        /// when both contain one, e.g. "1200,0" and "1500,0" become "1200" and "1500".
        /// </summary>
        public void getWithoutEmptyDecimals(double number1, double number2, ref string stringNumber1, ref string stringNumber2)
        {
            string number1Str = number1.ToString();
            string number2Str = number2.ToString();

            int indexNumber1 = number1Str.Length;
            int indexNumber2 = number2Str.Length;
            int indexDotNumber1 = number1Str.Length;
            int indexDotNumber2 = number2Str.Length;

            // Mixed separators such as "1200,0" with "1500.0" match neither branch and leave both
            // texts untouched.
            indexNumber1 = stringNumber1.LastIndexOf(",");
            indexNumber2 = stringNumber2.LastIndexOf(",");

            indexDotNumber1 = stringNumber1.LastIndexOf(".");
            indexDotNumber2 = stringNumber2.LastIndexOf(".");

            if (indexNumber1 != -1 && indexNumber2 != -1)
            {
                stringNumber1 = stringNumber1.Substring(0, indexNumber1);
                stringNumber2 = stringNumber2.Substring(0, indexNumber2);
            }
            else if (indexDotNumber1 != -1 && indexDotNumber2 != -1)
            {
                stringNumber1 = stringNumber1.Substring(0, indexDotNumber1);
                stringNumber2 = stringNumber2.Substring(0, indexDotNumber2);
            }
            return;
        }

        /// <summary>
        /// Description text Revit shows for this updater.
        /// </summary>
        public String GetAdditionalInformation()
        {
            return "Automatically call assembly replacing";
        }

        /// <summary>
        /// Revit orders the execution of updaters by this priority group.
        /// </summary>
        public ChangePriority GetChangePriority()
        {
            return ChangePriority.FloorsRoofsStructuralWalls;
        }

        public UpdaterId GetUpdaterId()
        {
            return updaterID;
        }

        public String GetUpdaterName()
        {
            return "Window's and door's assembly updater";
        }
        /// <summary>
        /// Registers the updater and its triggers once per session; the IsUpdaterRegistered check
        /// keeps a second call from registering the same id again. The second argument to
        /// RegisterUpdater marks the updater as optional.
        /// </summary>
        public static void RegisterUpdater(AddInId addInId)
        {
            IUpdater updater = new WindowUpdater(addInId);

            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.RegisterUpdater(updater, true);

                // Geometry changes of elements in the Windows and Doors categories are the only
                // triggers added here.
                ElementFilter ef_window = new ElementCategoryFilter(BuiltInCategory.OST_Windows);
                ElementFilter ef_doors = new ElementCategoryFilter(BuiltInCategory.OST_Doors);

                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), ef_window, Element.GetChangeTypeGeometry());
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), ef_doors, Element.GetChangeTypeGeometry());

            }
        }
        /// <summary>
        /// Removes the registration; a fresh instance reports the same id because of the fixed
        /// GUID.
        /// </summary>
        public static void UnregisterUpdater(AddInId addInId)
        {
            IUpdater updater = new WindowUpdater(addInId);

            if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
            }
        }
    } /// END
}

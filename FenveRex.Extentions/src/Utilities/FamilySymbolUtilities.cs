/*
 * Finds, validates, names and creates Revit family types by width and height.
 * GetOrCreateFamilyType is the main path. It returns the given type if its size already fits.
 * Otherwise it asks the IDimensionManager for a sibling type of that size. If there is none, it
 * either duplicates the type through CreateNewType inside GlobalTransaction, or, when
 * DimensionManager.CompareSteel is set, shows a one-time message and stops the progress run.
 * CreateNewType names the copy with FormatDefaultName, which builds "pre WxH post" in display
 * units and adds a numeric suffix until IsFamilyTypeNameValid finds the name unused in the family.
 */
using System;
using System.Text;
using Autodesk.Revit.DB;
using FenveRex.UnitUtilities;
using NordeMex.MepUtils;

using NordeMex.ElementUtils;
using NordeMex.Utilities;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using NordeMex.DebugUtilities;
using FenveRex.Extentions.Common;
using Tallenex.Mui;


namespace FenveRex.Extentions.Utilities
{
    public static class FamilySymbolUtilities
    {
        /// <summary>
        /// Returns false for a null or empty name or one containing any listed character, showing
        /// the matching message only when showMessage is true; the dialog title comes from
        /// ConfigAppDomain.
        /// </summary>
        public static bool CheckForValidName(string name, bool showMessage,
                                     string messageEmpty = null, string messageInvalidSymbols = null)
        {
            if (string.IsNullOrEmpty(name))
            {
                if (showMessage)
                {
                    MessageBox.Show(messageEmpty,
                                    ConfigAppDomain.GetComponentDisplayName(),
                                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return false;
            }
            // Example: "Beam:1" is rejected because of ':' and "Beam 1" is accepted; the check is
            // on single characters only, not on length or reserved words.
            var invalidSymbols = new[] { '\\', ':', ';', '{', '}', '[', ']', '|', '<', '>', '?', '\'', '~' };
            if (name.IndexOfAny(invalidSymbols) >= 0)
            {
                if (showMessage)
                {
                    MessageBox.Show(messageInvalidSymbols, ConfigAppDomain.GetComponentDisplayName(),
                                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the first type in family.Symbols order whose size matches within tolerance.
        /// Unlike DimensionManager's search, it never compares the steel parameters. Any exception
        /// yields null.
        /// </summary>
        public static FamilySymbol FindFamilySymbolInFamily(Family family, double requiredWidthAPI, double requiredHeightAPI,
                                                            IDimensionManager dimensionManager)
        {
            FamilySymbol fsFound = null;
            try
            {
                foreach (FamilySymbol fs in family.Symbols)
                {
                    double width = dimensionManager.GetWidthAPI(fs);
                    double height = dimensionManager.GetHeightAPI(fs);
                    if (DoubleUtilities.IsDoublesEqual(requiredWidthAPI, width) &&
                        DoubleUtilities.IsDoublesEqual(requiredHeightAPI, height))
                    {
                        fsFound = fs;
                        break;
                    }
                }
            }
            catch { }
            return fsFound;
        }

        /// <summary>
        /// Returns true only when both sizes match within tolerance; an exception while reading
        /// them counts as not equal.
        /// </summary>
        public static bool IsDimensionsEqual(FamilySymbol fs, double requiredWidthAPI, double requiredHeightAPI,
                                                            IDimensionManager dimensionManager)
        {

            try
            {
                double width = dimensionManager.GetWidthAPI(fs);
                double height = dimensionManager.GetHeightAPI(fs);

                if (DoubleUtilities.IsDoublesEqual(requiredWidthAPI, width) &&
                    DoubleUtilities.IsDoublesEqual(requiredHeightAPI, height))
                {
                    return true;
                    
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// width and heigth are in API units. The defaults (usePassedWidthHeight false,
        /// usePassedHeight true) replace width with the type's own BeamUtils width and keep the
        /// passed height. With usePassedWidthHeight true, both passed values are used.
        /// </summary>
        public static FamilySymbol GetOrCreateFamilyType(FamilySymbol fs, double width, double heigth, IDimensionManager dimensionManager,
                                                         bool usePassedWidthHeight = false, bool usePassedHeight = true,
                                                         bool checkForMin = false)
        {
            FamilySymbol fsFound = null;
            try
            {
                if (fs != null)
                {
                    // With usePassedWidthHeight false and usePassedHeight false, both sizes are
                    // re-read from fs, so the call can only return fs or a type of the same size.
                    if (!usePassedWidthHeight)
                    {
                        width = BeamUtils.GetBeamB(fs);
                        if (!usePassedHeight)
                        {
                            heigth = BeamUtils.GetBeamH(fs);
                        }
                    }

                    bool useInStr = true;
                    if (checkForMin)
                    {
                        // checkForMin requires both sizes to exceed 0.0166667 API units; with
                        // width 0.01, useInStr is false and fs is returned unchanged further down.
                        useInStr = width > 0.0166667 && heigth > 0.0166667;
                    }

                    if (useInStr)
                    {
                        // Fast path: no search or transaction happens when fs already has the
                        // requested size.
                        if (IsDimensionsEqual(fs, width, heigth, dimensionManager))
                        {
                            return fs;
                        }

                        // The search goes through the dimension manager, so a DimensionManager
                        // applies its CompareSteel rules here.
                        fsFound = dimensionManager.FindFamilySymbolInFamily(fs, width, heigth);

                        if (fsFound != null)
                        {
                            return fsFound;
                        }


                        //Проверка "типа двери" (фрейма) у металлического семейства.
                        if (DimensionManager.CompareSteel == false) // если параметр не нужно учитывать, то создаем дубликат и выходим
                        {
                            // CreateNewType starts a SubTransaction and sets parameters, which
                            // need an open transaction on the document, so it is wrapped between
                            // GlobalTransaction's start and commit.
                            FenveRex.Extentions.InsertElements.GlobalTransaction.StartTransaction();
                            fsFound = CreateNewType(fs, width, heigth, dimensionManager);
                            FenveRex.Extentions.InsertElements.GlobalTransaction.CommitTransaction();
                            return fsFound;
                        }
                        // In steel mode a missing type is not created; the message appears only
                        // while ErrorMessageShownSteel is false, then the flag is set so it
                        // appears once.
                        if (DimensionManager.ErrorMessageShownSteel == false) // если параметр нужно учитывать, то выдаем ошибку один раз.
                        {
                            string mes = String.Format(Localization.GetString("messageWallPlusCantFindTypeWithParameters"), fs.Family.Name);
                            if (DimensionManager.CurrentFrameHost != null)
                            {
                                mes = mes + "\n\nWall: " + ElementInfoUtils.GetFamilyAndTypeName(DimensionManager.CurrentFrameHost) + " Id: " + DimensionManager.CurrentFrameHost.Id.IntegerValue;
                                string Mark = NordeMex.ElementUtils.ParameterUtils.GetParameterValueString(DimensionManager.CurrentFrameHost, BuiltInParameter.ALL_MODEL_MARK);
                                if (!string.IsNullOrWhiteSpace(Mark))
                                {
                                    mes = mes + " Mark: " + Mark;
                                }
                            }
                            mes = mes + "\n\n";
                            mes = mes + Localization.GetString("msgContinueFramingNext");
                            // The Yes/No answer is stored in ErrorMessageShownSteelAndContinue for
                            // the caller; it does not change what this method returns.
                            DialogResult dialog = MessageBoxUtilities.ShowTextYesNo(mes, true);
                            DimensionManager.ErrorMessageShownSteel = true;
                            if (dialog == DialogResult.Yes)
                            {
                                DimensionManager.ErrorMessageShownSteelAndContinue = true;
                            }
                            else
                            {
                                DimensionManager.ErrorMessageShownSteelAndContinue = false;
                            }
                        }
                        // Whatever the answer, the progress run is marked as terminated by the
                        // user and the original type is returned unchanged.
                        Tallenex.Gui.Forms.Progress.WasTerminatedByUser = true;
                        return fs;
                    }

                    // Reached when checkForMin rejects the sizes: the original type is kept.
                    return fs;
                }
            }
            catch { }
            // Null fs gives null; after a swallowed exception, whatever fsFound held at that
            // moment is returned.
            return fsFound;
        }

        /// <summary>
        /// Duplicates fs under a free name inside a SubTransaction, then sets the requested width
        /// and height on the copy through the dimension manager. Returns null for null fs or when
        /// the duplicate fails.
        /// </summary>
        public static FamilySymbol CreateNewType(FamilySymbol fs, double widthAPI, double heigthAPI, IDimensionManager dimensionManager)
        {
            FamilySymbol fsFound = null;
            try
            {
                if (fs != null)
                {
                    Document doc = fs.Document;
                    SubTransaction subTrans = new SubTransaction(fs.Document);
                    subTrans.Start();

                    // FormatDefaultName already appends a suffix when the name is taken, so the
                    // else branch below only runs if the name became taken in between.
                    string currentName = FormatDefaultName(fs,widthAPI, heigthAPI, dimensionManager);

                    if (IsFamilyTypeNameValid(currentName, fs.Family))
                    {
                        fsFound = (FamilySymbol)fs.Duplicate(currentName);
                    }
                    else
                    {
                        // Enumeration: for a taken "200x300" it tries "200x300 1", "200x300 2" and
                        // so on, always rebuilding from the base name so suffixes don't pile up.
                        int ii = 1;
                        string s = currentName;
                        s += " " + ii;
                        while (IsFamilyTypeNameValid(s, fs.Family) == false)
                        {
                            s = currentName;
                            ii++;
                            s += " " + ii;
                        }
                        fsFound = (FamilySymbol)fs.Duplicate(s);
                    }

                    // A failed subtransaction commit is swallowed so the size parameters are still
                    // written to the copy.
                    try
                    {
                        subTrans.Commit();
                    }
                    catch { }

                    // The sizes are set after the subtransaction commit, so they belong to the
                    // enclosing transaction.
                    dimensionManager.SetWidthAPI(fsFound, widthAPI);
                    dimensionManager.SetHeightAPI(fsFound, heigthAPI);
                }
            }
            catch { }
            return fsFound;
        }

        /// <summary>
        /// Builds pre + width + "x" + height + post from the sizes converted into the document's
        /// length display unit with rounding. The prefix and suffix come from
        /// CategoryBrowserController.GetPreAndPost applied to the current type name. The result is
        /// made unique within the family.
        /// </summary>
        public static string FormatDefaultName(FamilySymbol fs, double widthAPI, double heightAPI, IDimensionManager dimensionManager)
        {
            var rounding = MyUnit.GetDispalyUnitRounding(GetLengthDisplayUnitType(fs), UnitType.UT_Length, fs.Document);
            double widthN = MyUnit.ConvertFromApiWithRounding(widthAPI, GetLengthDisplayUnitType(fs),
                                                                UnitType.UT_Length, fs.Document, true, false);
            double heightN = MyUnit.ConvertFromApiWithRounding(heightAPI, GetLengthDisplayUnitType(fs),
                                                                UnitType.UT_Length, fs.Document, true, false);

            // For imperial documents and types whose name starts with "LMBR", 0.5 is added to both
            // converted values; for example 3.5 becomes 4, so the name shows "4".
            if (fs.Document.DisplayUnitSystem == DisplayUnit.IMPERIAL && fs.Name.StartsWith("LMBR"))
            {
                widthN += 0.5;
                heightN += 0.5;
            }

            // The decimal comma is replaced so names read the same under any culture: 12,5 becomes
            // "12.5".
            string strWidth = widthN.ToString().Replace(",", ".");
            string strHeight = heightN.ToString().Replace(",", ".");

            string pre = "";
            string post = "";
            FenveRex.Extentions.Forms.CategoryBrowserController.GetPreAndPost(fs.Name, out pre, out post);

            string defaultName = pre + strWidth + "x" + strHeight + post;
            // A taken name gets " 1", " 2" and so on; for example, with "200x300" and "200x300 1"
            // taken, the result is "200x300 2".
            if (IsFamilyTypeNameValid(defaultName, fs.Family) == false)
            {
                //enumeration
                int ii = 1;
                string defaultNameEn = defaultName;
                defaultNameEn += " " + ii;
                while (IsFamilyTypeNameValid(defaultNameEn, fs.Family) == false)
                {
                    defaultNameEn = defaultName;
                    ii++;
                    defaultNameEn += " " + ii;
                }
                defaultName = defaultNameEn;
            }
            return defaultName;
        }

        /// <summary>
        /// Decimal inches for imperial documents; millimetres otherwise, and also when reading the
        /// display unit system throws.
        /// </summary>
        public static DisplayUnitType GetLengthDisplayUnitType(FamilySymbol fs)
        {
            try
            {
                DisplayUnit du = fs.Document.DisplayUnitSystem;
                if (du == DisplayUnit.IMPERIAL)
                {
                    return DisplayUnitType.DUT_DECIMAL_INCHES;
                }
            }
            catch { }
            return DisplayUnitType.DUT_MILLIMETERS;

        }

        /// <summary>
        /// "Valid" here means unused: returns false when any type in the family already has exactly
        /// this name (case-sensitive ==), true otherwise.
        /// </summary>
        public static bool IsFamilyTypeNameValid(string name, Family family)
        {
            foreach (FamilySymbol f in family.Symbols)
            {
                if (f.Name == name)
                {
                    return false;
                }
            }
            return true;
        }

    }
}

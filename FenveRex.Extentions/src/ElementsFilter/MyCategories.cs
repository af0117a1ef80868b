/*
 * Supplies Revit category ids and names to the rest of the application in four forms: a filtered
 * dictionary, a yes/no test for a category or an element, a Revit CategorySet, or a DataTable with
 * an int Id column and a Name column for binding. The model-category dictionary is built once,
 * from the first Categories collection passed in, and kept in a static field. The filtered
 * variants and IsElementOfModelCategory are derived from that dictionary by removing ids found in
 * the two exception arrays. GetCategories4ElementInsert and AddSystemCategories likewise fill
 * their static DataTable caches on the first call, so later calls reuse those rows whatever
 * document they receive. Tables that carry a NONE row keep it at index 0 with id -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.ElementsFilter
{
  #region Categorien-Manager
  /// <summary>
  /// Verwaltet die Kategorien, die in einer RevitUF-Applikation verwendet werden. 
  /// </summary>
  public class MyCategories
  {
    #region Enumerables
    /// <summary>
    /// Die Kategorien-Art. AllCategories: Alle Kategorien
    ///                     Categories4AnalyseData: Die Kategorien mit Analyse-Daten
    ///                     Categories4Legends: Die Kategorien mit Legenden
    /// </summary>
    public enum CategorySetType
    {
      /// <summary>
      /// No filtering is applied: every model category is accepted.
      /// </summary>
      AllCategories = 0,
      /// <summary>
      /// Removes the ids listed in AnalyseDataCategoryExceptions.
      /// </summary>
      Categories4AnalyseData = 1,
      /// <summary>
      /// Removes the ids of AnalyseDataCategoryExceptions and also those of
      /// LegendCategoryExceptions.
      /// </summary>
      Categories4Legends = 2
    }
    #endregion Enumerables

    #region Variablen
    // Cache für die Kategorien
    private static DataTable CategoriesCache = null;

    // Cache für die System-Kategorien
    private static DataTable SystemCategoriesCache = null;

    /// <summary>
    /// Hält alle Modell-Kategorien-Ids des aktuellen Projektes mit ihren Namen. 
    /// </summary>
    private static Dictionary<int, string> _modelCategoryIds = null;

    // Zusätzliche Kategorien, die immer zu den Modell-Kategorien gehören
    private static readonly int[] additionalCategoryIds = { -2003200, -2005301, -2000340, -2001370, -2000051, -2000560, -2000160, -2003600, -2005204, -2005210, -2005200, -2003100, -2000267 };

    // Kategorien, die in analyzeData ausgeschlossen werden sollen
    private static readonly int[] AnalyseDataCategoryExceptions = { -2000090, -2002000, -2000051, -2000560, -2001220, -2005210, -2001340 };

    /// <summary>
    /// Kategorie-Id-Exceptionliste für Legenden
    /// </summary>
    private static readonly int[] LegendCategoryExceptions = { -2003200, -2000171, -2008000, -2008020, -2008050, -2008107, -2008044, -2000175, -2000180, -2000160, -2000996, -2003600, -2000120, -2009003, -2001327, -2005204, -2005200, -2009009, -2009000, -2008039 };
    #endregion Variablen

    #region Methoden
    #region Modell-Kategorien
    /// <summary>
    /// Liefert die Modell-Kategorien. 
    /// </summary>
    /// <param name="cats">Die Kategorien-Liste in der das Modell</param>
    /// <param name="type">Model-Kategorienart</param>
    /// <returns>Kategorie-Id, Kategorie-Name</returns>
    public static Dictionary<int, string> GetModelCategories(
      ref Categories cats, CategorySetType type)
    {
      // AllCategories returns the cached dictionary instance itself, not a copy, so a caller that
      // adds or removes entries changes what every later call sees.
      if (type == CategorySetType.AllCategories)
        return GetModelCategories(ref cats);

      // The filtered sets are built fresh on each call from the cached model categories. Example:
      // -2000051 is in additionalCategoryIds and in AnalyseDataCategoryExceptions, so it appears
      // only under AllCategories. -2003200 is in additionalCategoryIds and
      // LegendCategoryExceptions, so it survives Categories4AnalyseData but not
      // Categories4Legends.
      Dictionary<int, string> ret = new Dictionary<int, string>();
      foreach (KeyValuePair<int, string> kvp in GetModelCategories(ref cats))
      {
        // AnalyzeData Exceptions und
        // Legend Exceptions und Anaylze Data mit GEB- oder ROOM-Category
        if (!AnalyseDataCategoryExceptions.Contains(kvp.Key))
        {
          // Any type other than Categories4AnalyseData reaches the legend check here, so only the
          // analyse-data set keeps ids that are listed in LegendCategoryExceptions.
          if ((type == CategorySetType.Categories4AnalyseData)
            || (!LegendCategoryExceptions.Contains(kvp.Key)))
            ret.Add(kvp.Key, kvp.Value);
        }
      }
      return ret;
    }

    /// <summary>
    /// Liefert die in einem Revit-Modell vorhandenen Revit-Kategorien. 
    /// </summary>
    /// <param name="cats">Die Kategorien des aktuellen Projektes</param>
    /// <returns></returns>
    public static Dictionary<int, string> GetModelCategories(ref Categories cats)
    {
      // The dictionary is filled only on the first call; afterwards the cats argument is ignored,
      // so a project passed in later still gets the ids and names read from the first one.
      if (_modelCategoryIds == null)
      {
        _modelCategoryIds = new Dictionary<int, string>();

        foreach (Category cat in cats)
        {
          // A category qualifies if it accepts bound parameters and can take subcategories, or if
          // its id appears in additionalCategoryIds, whatever those two flags say.
          if ((cat.AllowsBoundParameters && cat.CanAddSubcategory)
            || additionalCategoryIds.Contains(cat.Id.IntegerValue))
            _modelCategoryIds.Add(cat.Id.IntegerValue, cat.Name);
        }
      }
      return _modelCategoryIds;
    }

    /// <summary>
    /// Testet, ob die über den Kategorie-Id gegebene Kategorie im CategorySetType
    /// enthalten ist. 
    /// </summary>
    /// <param name="categoryId"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsCategoryAllowed(int categoryId, MyCategories.CategorySetType type)
    {
      // Applies the same id rule as the filtered GetModelCategories overload, but it does not
      // check whether the id is a model category at all. Any id outside the relevant exception
      // lists returns true. Example: -2000160 gives true for Categories4AnalyseData and false for
      // Categories4Legends.
      if (type == MyCategories.CategorySetType.AllCategories)
        return true;

      // AnalyzeData Exceptions und
      // Legend Exceptions und Anaylze Data mit GEB- oder ROOM-Category
      if (!AnalyseDataCategoryExceptions.Contains(categoryId))
      {
        if ((type == MyCategories.CategorySetType.Categories4AnalyseData)
          || (!LegendCategoryExceptions.Contains(categoryId)))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Bestimmt, ob ein Element zur Revit-Modell-Kategorie gehört. 
    /// </summary>
    /// <param name="element">Das durstuchte Objekt</param>
    /// <param name="categories">Die Kategorien im Modell</param>
    /// <param name="type">Welche Kategorien</param>
    /// <returns>Ist das Element eine Modell-Kategorie</returns>
    public static bool IsElementOfModelCategory(Element element, ref Categories categories,
      MyCategories.CategorySetType type = CategorySetType.AllCategories)
    {
      // Any exception raised while reading the element or its category is swallowed, and the
      // method then answers false.
      try
      {
        if (element == null)
          return false;

        // Element types and elements without a category are never treated as model-category
        // elements, whatever the type argument.
        if ((element.Category != null) && (!(element is ElementType)))
        {
          // Analyze Data Exceptions und Legend
          if (type == CategorySetType.AllCategories
            || (!AnalyseDataCategoryExceptions.Contains(element.Category.Id.IntegerValue)))
          {
            // Categories4AnalyseData passes this check directly, while Categories4Legends must
            // also avoid LegendCategoryExceptions. The final test requires the id to be in the
            // cached model-category dictionary, which on the very first call is built from the
            // categories argument.
            if ((type != CategorySetType.Categories4Legends)
              || (!LegendCategoryExceptions.Contains(element.Category.Id.IntegerValue)))
              return GetModelCategories(ref categories).Keys.Contains(element.Category.Id.IntegerValue);
          }
        }
      }
      catch (Exception) { }
      // Reached for null elements, element types, uncategorised elements, excluded ids and
      // swallowed exceptions.
      return false;
    }
    #endregion Modell-Kategorien

    #region Kategorien für ein Projekt
    /// <summary>
    /// Ermittelt Kategoiren für Shared-Parameter. 
    /// </summary>
    /// <param name="oDocument"></param>
    /// <param name="oDataTable"></param>
    /// <returns></returns>
    public static CategorySet GetFamilyInstanceCategories4SharedParameters(
      Document oDocument, DataTable oDataTable = null)
    {
      // Builds a new set on each call from 35 fixed built-in categories of the given document;
      // nothing here is cached.
      CategorySet oRet = new CategorySet();
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_DuctTerminal]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_Casework]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_Columns]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_CommunicationDevices]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_DataDevices]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_Doors]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_DuctAccessory]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_DuctFitting]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_ElectricalEquipment]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_ElectricalFixtures]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_FireAlarmDevices]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_Furniture]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_FurnitureSystems]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_GenericModel]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_LightingDevices]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_LightingFixtures]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_Mass]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_MechanicalEquipment]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_NurseCallDevices]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_Parking]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_PipeAccessory]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_PipeFitting]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_Planting]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_PlumbingFixtures]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_SecurityDevices]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_Site]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_SpecialityEquipment]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_Sprinklers]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_StructuralColumns]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_StructConnections]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_StructuralFoundation]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_StructuralFraming]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_StructuralStiffener]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_TelephoneDevices]);
      oRet.Insert(oDocument.Settings.Categories[BuiltInCategory.OST_Windows]);
      // When a table is supplied, one (id, name) row per category in the set is appended. The
      // table therefore needs an int-compatible first column and a name column in that order, as
      // GetModelCategoryTable with bJustStructure creates it.
      if (oDataTable != null)
      {
        foreach (Category kat in oRet)
        {
          oDataTable.Rows.Add(kat.Id.IntegerValue, kat.Name);
        }
      }
      return oRet;
    }

    /// <summary>
    /// Fügt dem DataTable bestimmte System-Kategeorien hinzu.
    /// </summary>
    /// <param name="oDocument"></param>
    /// <param name="dt"></param>
    public static void AddSystemCategories(Document oDocument, ref DataTable dt)
    {
      // SystemCategoriesCache holds the five system categories after the first call; from then on
      // the document argument is not read.
      DataTable t = SystemCategoriesCache;
      if (t != null)
      {
        // Merging a copy keeps the cached rows from being shared with dt or changed through it. If
        // dt has no primary key, each call appends the five rows again.
        dt.Merge(t.Copy());
        return;
      }

      // Clone takes only dt's columns, so the cached table starts with no rows and keeps the
      // schema of the first caller's table.
      t = dt.Clone();
      Category cat = null;
      cat = oDocument.Settings.Categories[BuiltInCategory.OST_Ceilings]; t.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = oDocument.Settings.Categories[BuiltInCategory.OST_Floors]; t.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = oDocument.Settings.Categories[BuiltInCategory.OST_Roofs]; t.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = oDocument.Settings.Categories[BuiltInCategory.OST_Rooms]; t.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = oDocument.Settings.Categories[BuiltInCategory.OST_Walls]; t.Rows.Add(cat.Id.IntegerValue, cat.Name);
      // The cache and dt each receive their own copy, so later edits to either table leave the
      // other unchanged.
      SystemCategoriesCache = t.Copy();
      dt.Merge(t.Copy());
    }
    #endregion Kategorien für ein Projekt



    /// <summary>
    /// Fügt dem DataTable die Modell-Kategorien hinzu.
    /// </summary>
    /// <param name="document"></param>
    /// <param name="bAddNone">Soll ein NONE-Eintrag angehängt werden?</param>
    /// <param name="bJustStructure">wenn true ist, dann wird nur die Spaltenstruktur zurückgegeben</param>
    /// <returns>Liefert DataTable mit Revit-Kategorien</returns>
    public static DataTable GetModelCategoryTable(Document document,
      bool bAddNone = true, bool bJustStructure = false)
    {
      // With bJustStructure the caller gets an empty table with an int Id column and a string Name
      // column, which is the schema the other DataTable methods fill.
      if (bJustStructure)
      {
        DataTable oRet = new DataTable(GlobalConstants.Global_Categories);
        oRet.Columns.Add(GlobalConstants.Global_Id, typeof(int));
        oRet.Columns.Add(GlobalConstants.Global_Name);
        return oRet;
      }

      // The model categories are read on every call. CategoriesCache holds the insert
      // categories of GetCategories4ElementInsert and is not used here.
      DataTable dt = new DataTable(GlobalConstants.Global_Categories);
      dt.Columns.Add(GlobalConstants.Global_Id, typeof(int));
      dt.Columns.Add(GlobalConstants.Global_Name);
      // bHatCaches is never set to true here, so the model categories below are always appended.
      bool bHatCaches = false;

      // NONE-Eintrag behandeln, falls erwünscht
      if (bAddNone)
      {
        // The table was just created and has no rows. With bAddNone the NONE row is therefore
        // always inserted at index 0 with id -1 and the localized caption, and the else branch
        // finds nothing to delete.
        if ((dt.Rows.Count == 0) || ((int)dt.Rows[0][GlobalConstants.Global_Id] != -1))
        {
          DataRow oRow = dt.NewRow();
          oRow[GlobalConstants.Global_Id] = -1;
          oRow[GlobalConstants.Global_Name] = Tallenex.Mui.Localization.GetString("globalCaptionNone");
          dt.Rows.InsertAt(oRow, 0);
        }
      }
      else
      {
        if ((dt.Rows.Count > 0) && ((int)dt.Rows[0][GlobalConstants.Global_Id] == -1))
        {
          dt.Rows[0].Delete();
        }
      }

      if (!bHatCaches)
      {
        Categories oCatMenge = document.Settings.Categories;
        // Rows follow the enumeration order of the cached model-category dictionary. Example: with
        // three model categories and bAddNone true, the result has four rows, the first with id
        // -1.
        foreach (KeyValuePair<int, string> kvp in GetModelCategories(ref oCatMenge,
          MyCategories.CategorySetType.AllCategories))
        {
          dt.Rows.Add(kvp.Key, kvp.Value);
        }
      }

      return dt.Copy();
    }

    /// <summary>
    /// Fügt dem DataTable die Kategorien (für Family-Instanzen) hinzu. 
    /// </summary>
    /// <param name="oDocument"></param>
    /// <param name="bAddNone"></param>
    /// <param name="bJustStructure"></param>
    /// <returns></returns>
    public static DataTable GetCategories4ElementInsert(Document oDocument,
      bool bAddNone = true, bool bJustStructure = false)
    {
      // Same empty two-column schema as GetModelCategoryTable returns for bJustStructure.
      if (bJustStructure)
      {
        DataTable oRet = new DataTable(GlobalConstants.Global_Categories);
        oRet.Columns.Add(GlobalConstants.Global_Id, typeof(int));
        oRet.Columns.Add(GlobalConstants.Global_Name);
        return oRet;
      }

      DataTable dt = null;
      bool bHatCaches = false;
      // After the first call dt is the cached table itself, not a copy, so the NONE-row handling
      // below edits the cache.
      if (CategoriesCache != null)
      {
        dt = CategoriesCache;
        bHatCaches = true;
      }
      else
      {
        dt = new DataTable(GlobalConstants.Global_Categories);
        dt.Columns.Add(GlobalConstants.Global_Id, typeof(int));
        dt.Columns.Add(GlobalConstants.Global_Name);
      }

      // NONE-Eintrag behandeln, falls erwünscht
      if (bAddNone)
      {
        // The NONE row is inserted at index 0 only when the first row does not already have id -1,
        // so repeated calls do not stack NONE rows.
        if ((dt.Rows.Count == 0) || ((int)dt.Rows[0][GlobalConstants.Global_Id] != -1))
        {
          DataRow oRow = dt.NewRow();
          oRow[GlobalConstants.Global_Id] = -1;
          oRow[GlobalConstants.Global_Name] = Tallenex.Mui.Localization.GetString("globalCaptionNone");
          dt.Rows.InsertAt(oRow, 0);
        }
      }
      else
      {
        // An existing NONE row at index 0 is deleted. Because dt may be the cache, later calls
        // start without it until a call with bAddNone inserts it again.
        if ((dt.Rows.Count > 0) && ((int)dt.Rows[0][GlobalConstants.Global_Id] == -1))
        {
          dt.Rows[0].Delete();
        }
      }

      // Only the first call fills the rows, and FillCategories then stores this very table as
      // CategoriesCache, including a NONE row if that first call asked for one.
      if (!bHatCaches)
      {
        FillCategories(oDocument, ref dt);
      }
      // Returning a copy keeps callers from changing the cached table through the returned object.
      return dt.Copy();
    }

    /// <summary>
    /// Appends 39 fixed built-in categories of the document as (id, name) rows to dt, after any
    /// NONE row already present. dt must already have the two-column schema.
    /// </summary>
    private static void FillCategories(Document oDocument, ref DataTable dt)
    {
      Categories cats = oDocument.Settings.Categories;
      Category cat = null;
      cat = cats[BuiltInCategory.OST_DuctTerminal]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_BoundaryConditions]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_CableTrayFitting]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_Casework]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_Columns]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_CommunicationDevices]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_ConduitFitting]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_DataDevices]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_Doors]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_DuctAccessory]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_DuctFitting]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_ElectricalEquipment]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_ElectricalFixtures]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_Entourage]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_FireAlarmDevices]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_Furniture]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_FurnitureSystems]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_GenericModel]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_LightingDevices]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_LightingFixtures]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_Mass]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_MechanicalEquipment]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_NurseCallDevices]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_Parking]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_PipeAccessory]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_PipeFitting]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_Planting]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_PlumbingFixtures]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_SecurityDevices]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_Site]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_SpecialityEquipment]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_Sprinklers]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_StructuralColumns]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_StructConnections]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_StructuralFoundation]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_StructuralFraming]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_StructuralStiffener]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_TelephoneDevices]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      cat = cats[BuiltInCategory.OST_Windows]; dt.Rows.Add(cat.Id.IntegerValue, cat.Name);
      // The table is stored by reference, not copied, so changes made to dt after this call also
      // change the cache. GetCategories4ElementInsert's later NONE-row edits act on this same
      // table.
      CategoriesCache = dt;
    }
    #endregion Methoden
  }
  #endregion Categorien-Manager
}

using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Mui;
using NordeMex.ElementUtils;
using System.Linq;

namespace FenveRex.Extentions.Common.Controls
{
  /// <summary>
  /// Mount a request to search the element/elements that should be selected.
  /// </summary>
  public class SearchManager
  {
    /// <summary>
    /// We store the application we are running over
    /// </summary>
    private UIApplication _uiApp;

    /// <summary>
    /// We need to keep a reference to the doc since we may need to search pretty late of the elements.
    /// </summary>
    Document doc;

    /// <summary>
    /// List of ids in which we are going to search for certain values or types of families to see if we've found our element.
    /// </summary>
    private HashSet<ElementId> Families { get; set; }

    private SearchRequestManager SearchSettings { get; set; }
    private HashSet<ElementId> FoundFamilies { get; set; }
    private HashSet<ElementId> FoundTypes { get; set; }

    /// <summary>
    /// Constructs a new request for a search and stores the settings in
    /// distinct private attributes.
    /// </summary>
    /// <param name="searchSettings"></param>
    public SearchManager(HashSet<ElementId> families, SearchRequestManager searchSettings, UIApplication uiApp)
    {
      FoundFamilies = new HashSet<ElementId>();
      FoundTypes = new HashSet<ElementId>();
      Families = families;
      SearchSettings = searchSettings;
      _uiApp = uiApp;
      doc = _uiApp.ActiveUIDocument.Document;
    }
    /// <summary>
    /// Checks element by element to see if it satisfies the search conditions that were stored at the contructor.
    /// </summary>
    /// <returns></returns>
    public HashSet<ElementId> Search()
    {
      // Only the search type selected in the settings is handled per call, so only one of the two
      // result sets can fill during a single pass.
      int count = Families.Count;
      string famName = Localization.GetString("comboBoxItemSearchControlSearchFamilyName");

      foreach (ElementId id in Families)
      {
        if ( id != null)
        {
          // Search types are compared with localized captions, so the settings must be built under
          // the same language; any other value matches nothing.
          if (SearchSettings.SearchType == Localization.GetString("comboBoxItemSearchControlSearchFamilyName"))
          {
            Element element = CollectorUtils.GetElement(doc, id);
            if (element != null && element is Family)
            {
              Family fam = element as Family;
              // Names are always compared as text here, so only the text branches of CompareType
              // apply.
              if (CompareType(SearchSettings.SearchText, fam.Name, false, SearchSettings.SearchCondition))
              {
                FoundFamilies.Add(id);
              }
            }
          }
          else if (SearchSettings.SearchType ==  Localization.GetString("comboBoxItemSearchControlSearchFamilyTypeName"))
          {
            Element element = CollectorUtils.GetElement(doc, id);
            if (element != null && element is Family)
            {
              Family fam = element as Family;
              // Each type is tested on its own, and the ids collected are those of the types, not
              // of their family.
              foreach (FamilySymbol famSymbol in fam.Symbols)
              {
                if (CompareType(SearchSettings.SearchText, famSymbol.Name, false, SearchSettings.SearchCondition))
                {
                  FoundTypes.Add(famSymbol.Id);
                }
              }
            }
          }
        }
      }
      // Family matches take precedence over type matches. Results also build up across calls,
      // because the sets are created only in the constructor.
      if (FoundFamilies.Count > 0)
      {
        return FoundFamilies;
      }
      if (FoundTypes.Count > 0)
      {
        return FoundTypes;
      }

      // Callers get null rather than an empty set and must check for it.
      return null; //Nothing was found.
    }

    /// <summary>
    /// Checks searchS with fromS to see if the element is from the desired type stated by SearchCondition.
    /// </summary>
    /// <param name="searchS"></param>
    /// <param name="fromS"></param>
    /// <returns></returns>
    private bool CompareType(string searchS, string fromS, bool isDouble, string condition)
    {
      // Returns false for any condition that is not one of the localized captions below.
      bool ret = false;
      double target = 0;
      bool targetBool = false;
      double toCheck = 0;

      if (isDouble)
      {
        // Either separator is swapped for the current culture's, so "2.5" becomes "2,5" under a
        // comma culture before parsing.
        if (searchS.Contains('.'))
        {
          searchS = searchS.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
        }
        else if (searchS.Contains(','))
        {
          searchS = searchS.Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
        }

        if (fromS.Contains('.'))
        {
          fromS = fromS.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
        }
        else
        {
          fromS = fromS.Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
        }
      }

      if (isDouble)
      {
        // A value that fails to parse stays 0 and is then compared as 0.
        if (Double.TryParse(searchS, out target))
        {
          targetBool = true; //secures a valid conversions.
        }
        if (Double.TryParse(fromS, out toCheck) && targetBool == true)
        {
          targetBool = true;  //secures everything stays within bounds.
        }
      }

      if (condition == Localization.GetString("comboBoxItemSearchEquals"))
      {
        if (isDouble == false)
        {
          if (fromS == searchS)
          {
            ret = true;
          }
        }
        else if ((Math.Abs(toCheck - target) <= 0.001))
        {
          ret = true;
        } 
      }

      if (condition == Localization.GetString("comboBoxItemSearchDoesNotEqual"))
      {
        if (isDouble == false)
        {
          if (fromS != searchS)
          {
            ret = true;
          }
        }
        else if ((toCheck != target))
        {
          ret = true;
        } 
      }

      // Text conditions ignore case and always give false in numeric mode.
      if (condition == Localization.GetString("comboBoxItemSearchContains")) 
      {
        if (isDouble == false)
        {
          // An empty search text is contained in every name, so Contains matches all names and
          // DoesNotContain matches none.
          if ((fromS.ToLower().Contains(searchS.ToLower())))
          {
            ret = true; 
          }
        }
      }

      if (condition == Localization.GetString("comboBoxItemSearchDoesNotContain"))
      {
        if (isDouble == false)
        {
          if (!(fromS.ToLower().Contains(searchS.ToLower())))
          {
            ret = true;
          }
        }
      }

      if (condition == Localization.GetString("comboBoxItemSearchBeginsWith"))
      {
        if (isDouble == false)
        {
          if (fromS.ToLower().StartsWith(searchS.ToLower()))
          {
            ret = true;
          }
        }
      }

      if (condition == Localization.GetString("comboBoxItemSearchDoesNotBeginWith"))
      {
        if (isDouble == false)
        {
          if (!(fromS.ToLower().StartsWith(searchS.ToLower())))
          {
            ret = true;
          }
        }
      }

      if (condition == Localization.GetString("comboBoxItemSearchEndsWith"))
      {
        if (isDouble == false)
        {
          if (fromS.ToLower().EndsWith(searchS.ToLower()))
          {
            ret = true;
          }
        }
      }

      if (condition == Localization.GetString("comboBoxItemSearchDoesNotEndWith"))
      {
        if (isDouble == false)
        {
          if (!(fromS.ToLower().EndsWith(searchS.ToLower())))
          {
            ret = true;
          }
        }
      }

      return ret;
    }
  }
}

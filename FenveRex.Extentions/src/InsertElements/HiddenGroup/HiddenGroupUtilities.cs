/*
 * Returns the family instances a user picked for a hidden group operation. Each method first
 * checks the current selection against the given filter and only prompts the user to pick in the
 * model when nothing selected passes. The prompt uses a localized caption.
 */
using System.Collections.Generic;
using System.Text;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using NordeMex.ElementUtils;
using NordeMex.ElementExtentions;

using Autodesk.Revit.UI.Selection;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Common.Persistence;
using FenveRex.Extentions.InsertElements.Grouping;


namespace FenveRex.Extentions.InsertElements.HiddenGroup
{
	public static class HiddenGroupUtilities
	{
		
		/// <summary>
		/// Returns the first selected element the filter accepts. Otherwise it prompts, and returns
		/// null if the prompt yields nothing. An accepted element that is not a FamilyInstance
		/// comes back as null.
		/// </summary>
		public static FamilyInstance GetHiddenGroupElementFromSelectionOrPrompt (Document doc, Autodesk.Revit.UI.Selection.ISelectionFilter filter)
		{
			List<Element> es = SelectionUtils.GetElementsSelected (doc);
			
			FamilyInstance fiSelected = null;
			
			if (es != null && es.Count > 0)
			{
				foreach (var element in es)
				{
					if (filter.AllowElement(element))
						return element as FamilyInstance;
				}
			}

			if (fiSelected == null)
			{
				var el = SelectionUtils.PromptUserToSelectInModel (new UIDocument(doc), ObjectType.Element, filter, Tallenex.Mui.Localization.GetString("globalCaptionSelectHiddenGroupElement"), true);

				if (el != null)
					fiSelected = el as FamilyInstance;
			}
			
			return fiSelected;
		}


		/// <summary>
		/// Collects every accepted selected element and prompts for a single pick only when none
		/// qualified. The list is empty if the prompt yields nothing.
		/// </summary>
		public static List<FamilyInstance> GetHiddenGroupElementFromSelectionOrPromptMulti (Document doc, Autodesk.Revit.UI.Selection.ISelectionFilter filter)
		{
			List<FamilyInstance> res = new List<FamilyInstance>();

			List<Element> es = SelectionUtils.GetElementsSelected (doc);
			
			if (es != null && es.Count > 0)
			{
				foreach (var element in es)
				{
					if (filter.AllowElement(element))
						res.Add(element as FamilyInstance);
				}
			}

			if (res.Count == 0)
			{
				var el = SelectionUtils.PromptUserToSelectInModel (new UIDocument(doc), ObjectType.Element, filter, Tallenex.Mui.Localization.GetString("globalCaptionSelectHiddenGroupElement"), true);

				if (el != null)
					res.Add(el as FamilyInstance);
			}
			
			return res;
		}
	}
}

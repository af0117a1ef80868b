/*
 * Selection filter that accepts only duct terminal family instances that have a group id other
 * than "--INVALID--" or a group other than "-INVALID_GROUP-". Any exception while reading these
 * counts as a rejection. AllowReference always returns false, so only whole elements can be
 * picked.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using FenveRex.Extentions.InsertElements.Grouping;

namespace FenveRex.Extentions.InsertElements.Diffusers
{
	public class DiffuserHiddenGroupElementSelectionFilter : Autodesk.Revit.UI.Selection.ISelectionFilter
	{
		public bool AllowElement (Element element)
		{
			if (element != null)
			{
				if (element.Category == null)
					return false;
			
				if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctTerminal)
				{
					if (element is FamilyInstance)
					{
						var familyInstance = element as FamilyInstance;
						try
						{
							if (RvtGroup.GetGroupID(familyInstance) != "--INVALID--")
								return true;

							if (RvtGroup.GetGroup(familyInstance) != "-INVALID_GROUP-")
								return true;
						}
						catch{ }
					}
				}
			}
			
			return false;
		}

		public bool AllowReference (Reference refer, XYZ point)
		{
			return false;
		}
	}
}

/*
 * Selection filter for generic model elements marked as virtual grid subcomponents. A family
 * instance is accepted only when it has no subcomponents, no super component, and its type's
 * marker parameter equals the expected value. A family symbol is accepted by the same parameter
 * test. References are never accepted.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using FenveRex.Extentions.InsertElements.Grouping;
using FenveRex.Extentions.InsertElements.VirtualGrid;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.InsertElements.Diffusers
{
	public class DiffuserVirtualGridElementSelectionFilter : Autodesk.Revit.UI.Selection.ISelectionFilter
	{
		public bool AllowElement (Element element)
		{
			if (element != null)
			{
				if (element.Category == null)
					return false;
			
				if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
				{
					if (element is FamilyInstance)
					{
						var familyInstance = element as FamilyInstance;

						var subComponents = SubComponentsUtils.GetSubComponents (familyInstance);
						// A nested instance, or one with subcomponents, skips this block. The
						// FamilySymbol test below then fails for it, so it is rejected.
						if (familyInstance != null && subComponents == null && familyInstance.SuperComponent == null)
						{
							try
							{
								// A missing parameter makes AsString throw. The catch turns that
								// into a rejection.
								if (ParameterUtils.GetParameter (familyInstance.Symbol, GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValue)
									return true;
							}
							catch { }

							return false;
						}
					}

					if (element is FamilySymbol)
					{
						var familySymbol = element as FamilySymbol;

						try
						{
							if (ParameterUtils.GetParameter (familySymbol, GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValue)
								return true;
						}
						catch { }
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

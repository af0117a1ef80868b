/*
 * Writes a value back to an element parameter by name, looking first at the instance and then at
 * its type. DBNull clears the parameter with a null string. Otherwise the value is converted to
 * the parameter's storage type. ElementId and other storage types are left unchanged, and doubles
 * are passed to Set as given with no unit conversion.
 */
using System;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Common.Controls.SortMark.Config;
using Microsoft.VisualBasic;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.Common.Controls.SortMark.Controllers
{
	public class SMParameterWriter
	{
		public static void SetParameterValueFromDBValue(Element element, SMParameter param, object value)
		{
			var parameter = element.GetParameter(param.InternalName);
			if (parameter == null)
			{
				try
				{
					parameter = ElementInfoUtils.GetObjectTypeAsElement(element).GetParameter(param.InternalName);
				}
				catch
				{

				}
			}

			if (parameter != null)
			{
				if (Information.IsDBNull(value))
				{
					parameter.Set(Convert.ToString((string)null));
				}
				else
				{
					switch (parameter.StorageType)
					{
						case StorageType.Integer:
							// Convert.ToInt32 rounds a fractional value to the nearest even
							// integer, so 2.5 becomes 2.
							parameter.Set(Convert.ToInt32(value));
							break;

						case StorageType.Double:
							parameter.Set(Convert.ToDouble(value));
							break;

						case StorageType.String:
							parameter.Set(Convert.ToString(value));
							break;
					}
				}
			}
		}
	}
}

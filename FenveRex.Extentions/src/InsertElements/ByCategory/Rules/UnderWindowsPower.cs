/*
 * Places radiators under windows and fills in their hydraulic values. Init stores the selected
 * family symbol and the related window instances. Execute checks the document, collects the
 * windows and reads a layout code from the rule configuration to set how RadiatorParameters sizes
 * the radiators. For each computed placement that has no existing radiator, it inserts a
 * wall-hosted instance, then writes flow and pressure drops. Finally it saves the record of
 * inserted radiators. Init must succeed before Execute, since Execute reads the fields Init sets.
 */
using System;
using System.Collections.Generic;
using FenveRex.Extentions.InsertElements.ByCategory.Interfaces;
using Autodesk.Revit.DB;
using NordeMex.ElementExtentions;
using FenveRex.Extentions.InsertElements.ByCategory.RulesConfiguration;
using FenveRex.Extentions.Common.Serializations.RuleParameters;
using NordeMex.DebugUtilities;
using FenveRex.Extentions.Utilities;
using NordeMex.ElementUtils;
using FenveRex.Extentions.Calculate.Heating;

namespace FenveRex.Extentions.InsertElements.ByCategory.Rules
{
	public class UnderWindowsPower : IRule
	{
		/// <summary>
		/// Entry whose Element is the family symbol to place; its AdditionalProperties also carry
		/// the selected rule configuration read again in Execute.
		/// </summary>
		ElementInfoCS _elementInfo4Symbol = null;
		FamilySymbol _familySymbol = null;
		Document _document = null;

		/// <summary>
		/// Window instances supplied by the caller; each one's Element is cast to FamilyInstance in
		/// Execute.
		/// </summary>
		List<ElementInfoCS> _relatedElements = null;

		/// <summary>
		/// Returns this on success, or null when any step throws. If the element is not a
		/// FamilySymbol, the cast yields null and reading Document throws, so callers must check
		/// for null before calling Execute.
		/// </summary>
		public IRule Init (ElementInfoCS elementInfo4Symbol, List<ElementInfoCS> relatedElements)
		{
			try
			{
				_elementInfo4Symbol = elementInfo4Symbol;

				var p = elementInfo4Symbol.AdditionalProperties.GetValue (FamilySymbolController.SelectedConfigurationRule_ParameterName);

				_familySymbol = elementInfo4Symbol.Element as FamilySymbol;
				_document = _familySymbol.Document;

				_relatedElements = relatedElements;

				return this;
			}
			catch (Exception exc)
			{
				DebugUtils.WriteLine (" aaaa  ", exc);
			}

			return null;
		}

		public bool Execute ()
		{
		
			// Execute stops with false when the project information check fails or the document's
			// display units are not imperial, before anything is collected or inserted.
			if (!GlobalErrorHandler.IsProjectInformationAccesibile (_familySymbol.Document, true))
				return false;

			if (_familySymbol.Document.DisplayUnitSystem != DisplayUnit.IMPERIAL)
				return false;

			var hostingBehavior = HostUtils.GetFamilyHostingBehavior (_familySymbol);
		
			List<Element> windows = new List<Element> ();
			foreach (var relationElementInfo in _relatedElements)
			{
				FamilyInstance fiRelated = relationElementInfo.Element as FamilyInstance;
				// For a hosted family, a single window from a document other than the active one
				// ends the whole run with false.
				if (!DocumentUtils.IsActiveUIDocument (_familySymbol.Document, fiRelated.Document) && hostingBehavior != FamilyHostingBehavior.None)
					return false;

				RadiatorParameters.AddWindow (ref windows, fiRelated);
			}

			RadiatorParameters rp = new RadiatorParameters (_document);

			var linkedDocumentInformationData = DocumentInfo.GetLinkedDocumentsInformation (_familySymbol.Document);

			rp.LinkedDocumentInformationData = linkedDocumentInformationData;
			rp.InsertedRadiatorDataPersistenceData = InsertedRadiatorDataPersistence.Init (_document, linkedDocumentInformationData, true);

			List<RadiatorParameters.InserRadiatorData> dataList = null;

			var item = _elementInfo4Symbol.AdditionalProperties.GetValue (FamilySymbolController.SelectedConfigurationRule_ParameterName) as RulesConfigurationItem;

			var parameterValues = item.RuleParameters;

			// The layout code picks the minimum width percent and the last GetData flag: "2" gives
			// 0.75 and false, "5" gives 0.65 and false, "3" gives 0.75 and true, "4" gives 0.65
			// and true. Any other value, including null, passes false for both flags and leaves
			// the percent unset.
			string layoutType = parameterValues.GetValueString ("LayoutRuleValue");
			if (layoutType == "2")
			{
				rp.MinimalRadiatorWidthPercent = 0.75;
				dataList = rp.GetData (_familySymbol, windows, true, false);
			}
			else if (layoutType == "5")
			{
				rp.MinimalRadiatorWidthPercent = 0.65;
				dataList = rp.GetData (_familySymbol, windows, true, false);
			}
			else if (layoutType == "3")
			{
				rp.MinimalRadiatorWidthPercent = 0.75;
				dataList = rp.GetData (_familySymbol, windows, true, true);
			}
			else if (layoutType == "4")
			{
				rp.MinimalRadiatorWidthPercent = 0.65;
				dataList = rp.GetData (_familySymbol, windows, true, true);
			}
			else
			{
				dataList = rp.GetData (_familySymbol, windows, false, false);
			}

			foreach (var data in dataList)
			{
				string uid = data.FoundRadiatorUid;

				FamilyInstance newRadiatorInstance = null;
				// A new instance is inserted only when no existing radiator uid was found and the
				// family is wall hosted; otherwise newRadiatorInstance stays null for the steps
				// below.
				if (string.IsNullOrEmpty (uid))
				{
					var hotingBehavior = hostingBehavior;
					if (hotingBehavior == FamilyHostingBehavior.Wall)
						RulesMain.InsetUnderWindow2SpatialElement (data.FamilySymbol as FamilySymbol, data.RelatedElement as FamilyInstance, parameterValues, ref newRadiatorInstance);
				}

				try
				{
					// Flow comes from the entry's recalculated power, and both pressure drops come
					// from that flow. Each optional write sits in its own try, so one failure
					// skips only that value, while a failure elsewhere skips the rest of this
					// entry.
					RadiatorParameters rpNew = new RadiatorParameters (newRadiatorInstance, true);

					rp.AddInsertedRadiatorData (newRadiatorInstance, data.RelatedElement, null);

					double flow = rpNew.GetFlow (data.RecalculatedPower);
					try
					{
						ParameterUtils.SetParameterValue (newRadiatorInstance, RadiatorParameters.FactorTC_ParameterName, data.FactorTC);
					}
					catch (Exception) { }
					ParameterUtils.SetParameterValue (newRadiatorInstance, RadiatorParameters.Flow_ParameterName, flow);
					// Regenerates the document after the flow is written and again after the
					// pressure-drop writes.
					DocumentRefreshUtils.RegenerateDocument (_document);

					try
					{
						double R = rpNew.GetPressureDropR (flow);

						ParameterUtils.SetParameterValue (newRadiatorInstance, RadiatorParameters.PressureDropR_ParameterName, R);
					}
					catch (Exception) { }

					try
					{
						double V = rpNew.GetPressureDropV (flow);

						ParameterUtils.SetParameterValue (newRadiatorInstance, RadiatorParameters.PressureDropV_ParameterName, V);
					}
					catch (Exception) { }

					DocumentRefreshUtils.RegenerateDocument (_document);
				}
				catch (Exception)
				{}

			}

			// Saves the inserted-radiator records gathered through AddInsertedRadiatorData once
			// all entries are done.
			rp.InsertedRadiatorDataPersistenceData.Serialize (false);

			return true;
		}
	}
}

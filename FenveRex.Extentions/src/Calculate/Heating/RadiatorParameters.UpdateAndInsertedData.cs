/*
 * Recomputes and re-applies radiator data per room, then writes heating parameters onto each
 * placed radiator instance. UpdateRadiators2 gathers rooms, either given or derived from
 * mechanical equipment whose name contains ValveAndTermostat_FamilyName. For each room it reads
 * width-percent settings from the persisted inserted-radiator data, collects that room's radiators
 * and passes them through GetData4Update to UpdateRadiators. UpdateRadiators retypes each found
 * radiator and calls UpdateRHeatingParameters to set FactorTC, flow and pressure drops. The
 * remaining helpers resolve window elements from window-center subcomponents, record
 * radiator-to-window links through a cached extensible storage schema, and read those links back
 * to move radiators.
 */
namespace FenveRex.Extentions.Calculate.Heating
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using System.Text;
    using System.ComponentModel;
    using System.Windows.Markup;
    using System.Xaml;

    using Autodesk;
    using Autodesk.Revit;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.ExtensibleStorage;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Selection;
    using Autodesk.Revit.Attributes;

    using NordeMex.DebugUtilities;
    using NordeMex.ElementExtentions;
    using NordeMex.ElementUtils;
    using NordeMex.GlobalConstants;
    using NordeMex.Geometry;
    using NordeMex.MepUtils;
    using NordeMex.Utilities;

    using Tallenex.Gui.Forms;
    using Tallenex.Mui;
    using Tallenex.Products;
    using FenveRex.Extentions.Utilities;

    public partial class RadiatorParameters 
    {
        /// <summary>
        /// Failures are contained at two levels: an exception in one room is logged and the next
        /// room is processed, while an exception outside the room loop ends the whole call after
        /// logging. Passing null for roomsElements makes the method derive the room list itself.
        /// </summary>
        public void UpdateRadiators2(ref ElementSet changedElements, List<Element> roomsElements, bool showProgress)
        {
            try
            {
                // The `as` cast gives null when the stored persistence object is of another type;
                // the following member call then throws and the outer catch logs it.
                InsertedRadiatorDataPersistence2 data = InsertedRadiatorDataPersistenceData as InsertedRadiatorDataPersistence2;

                if (showProgress)
                {
                    ProgressUtilities.ShowByCode("globalCaptionProceedingData");
                    Progress.ProgressMargue();
                }

                // Корректировка расчетов по добавленным и смещенным окнам!
                data.CorrectRadiatorsPositions();

                // This collector is used only when roomsElements is null; each room later gets its
                // own collector.
                FilteredElementCollector multiCategoryCollector = new FilteredElementCollector(_document);

                List<FamilyInstance> windowsInRoom = null;

                // Rooms are derived from the radiators themselves, so a room without a matching
                // radiator is never visited on this path.
                if (roomsElements == null)
                {
                    roomsElements = new List<Element>();
                    multiCategoryCollector.OfCategory(BuiltInCategory.OST_MechanicalEquipment).WhereElementIsNotElementType();

                    // GetSpatialElement can return null here, so elements outside any room are
                    // dropped before e.se.Number is read.
                    var allRadiators = multiCategoryCollector.Select(e => new { e, fi = e as FamilyInstance }).
                        Select(e => new { e, info = new ElementInfoCS(e.e, true) }).
                        Select(e => new { e, se = ElementInfoCS.GetSpatialElement(e.info, false) }).
                        Select(e => new { e, tc= FlatValue.GetPhysicalValues(e.e.e.e.Parameter("FactorTC").Value) }).
                        Where(e => e.e.e.info.IsNameContains(ValveAndTermostat_FamilyName) && e.tc != null && e.e.se != null).
                        Select(e => new { fi = e.e.e.e.fi, se = e.e.se, el = e.e.se.Number }).ToList();


                    // Получение списка помещений. Каждое помещение является группой радиаторов
                    IEnumerable<string> roomNumbers = allRadiators.Select(e => e.el).Distinct();
                    // One entry per distinct room number: for numbers "101", "101", "102" the loop
                    // adds two rooms, each being the spatial element of the first radiator seen
                    // with that number.
                    foreach (string name in roomNumbers)
                    {
                        // FirstOrDefault cannot return null here, because every name comes from
                        // the same list it searches.
                        Element room = allRadiators.Where(e => e.el == name).FirstOrDefault().se;
                        roomsElements.Add(room);

                    }
                }


                if (roomsElements != null)
                {
                    // Для каждого помещения
                    foreach (Element item in roomsElements)
                    {
                        // Per-room try: a room that fails, for example because its element has no
                        // spatial element and spatialElement.Number throws, is logged at the catch
                        // below and the loop continues.
                        try
                        {
                            // Reset for every room so radiators from one room never reach another
                            // room's update.
                            windowsInRoom = new List<FamilyInstance>();

                            ElementInfoCS info = new ElementInfoCS(item, true);
                            SpatialElement spatialElement = ElementInfoCS.GetSpatialElement(info, false);
                            string roomNumber = spatialElement.Number;

                            // Defaults passed by ref: delta 0 and percent 1 stand unless
                            // GetPower_ParameterName overwrites them.
                            double percent_delta = 0;
                            double percent = 1;
                            // The returned name is stored in the shared Power_ParameterName field,
                            // which later steps of the same room read; an empty name means the
                            // room has no settings and is skipped.
                            Power_ParameterName = data.GetPower_ParameterName(roomNumber, ref percent_delta, ref percent);
                            if (String.IsNullOrEmpty(Power_ParameterName))
                            {
                                continue;
                            }

                            {
                                bool ismoveWind = true;

                                // A negative percent turns off window moving and falls back to
                                // fixed values, e.g. percent -1 gives MinimalRadiatorWidthPercent
                                // 0.75 and delta 0; otherwise, e.g. percent 0.9 and delta 0.05,
                                // both are copied as they are.
                                if (percent < 0)
                                {
                                    MinimalRadiatorWidthPercent = 0.75;
                                    MinimalRadiatorWidthPercent_Delta = 0;

                                    ismoveWind = false;
                                }
                                else
                                {
                                    MinimalRadiatorWidthPercent = percent;
                                    MinimalRadiatorWidthPercent_Delta = percent_delta;
                                }

                                FilteredElementCollector roomCollector = new FilteredElementCollector(_document);
                                roomCollector.OfCategory(BuiltInCategory.OST_MechanicalEquipment).WhereElementIsNotElementType();

                                
                                // Selects radiator instances whose name contains
                                // ValveAndTermostat_FamilyName and whose spatial element has this
                                // room's number. Unlike the room-deriving query above, FactorTC is
                                // computed but not part of the filter, so radiators without
                                // FactorTC values are included here.
                                List<FamilyInstance> radiatorsInRoom = roomCollector.Select(e => new { e, info = new ElementInfoCS(e, true) }).
                                    Select(e => new { e, se = ElementInfoCS.GetSpatialElement(e.info, false) }).
                                    Select(e => new { e, tc = e.se != null ? FlatValue.GetPhysicalValues(e.e.e.Parameter("FactorTC").Value) : null}).
                                    Select(e => new { e, fi = e.e.e.e as FamilyInstance }).
                                    Where(e => e.e.e.e.info.IsNameContains(ValveAndTermostat_FamilyName) && e.e.e.se != null && e.e.e.se.Number == roomNumber).
                                    Select(e => e.fi).ToList();
                                
                                // The list keeps its name windowsInRoom but receives the room's
                                // radiator instances, which GetData4Update receives.
                                foreach (Element arg in radiatorsInRoom)
                                {
                                    var radiator = arg as FamilyInstance;
                                    windowsInRoom.Add(radiator);
                                }

                                System.GC.Collect();
                                // The same ismoveWind flag is passed for both arguments, so a
                                // negative percent disables both behaviours together.
                                List<InserRadiatorData> data4Update = GetData4Update(windowsInRoom, ismoveWind, ismoveWind);
                                // Changes accumulate into the caller's changedElements across all
                                // rooms.
                                UpdateRadiators(data4Update, ref changedElements);
                                System.GC.Collect();
                            }
                        }
                        catch (Exception ex)
                        {
                            DebugUtils.WriteLine(" UpdateRadiators == 1 ", ex);
                        }
                    } // foreach (Element item in rooms)
                }
                return;

            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" UpdateRadiators(ref ElementSet changedElements)  ", ex);
            }
        }

        /// <summary>
        /// For each item it may retype an existing radiator to item.FamilySymbol and then recompute
        /// its heating parameters, advancing the progress bar once per item.
        /// </summary>
        void UpdateRadiators(List<InserRadiatorData> list, ref ElementSet changedElements)
        {
            // Creating the set here lets callers pass null and still get back the collected
            // changes through the ref argument.
            if (changedElements == null)
            {
                changedElements = new ElementSet();
            }

            Tallenex.Gui.Forms.Progress.SetStatus(Localization.GetString("messgeUpdatingProject"));
            // The progress range equals the item count, matching the single ProgressNext per loop
            // pass below.
            Tallenex.Gui.Forms.Progress.ProgressInit(list.Count);

            foreach (InserRadiatorData item in list)
            {
                try
                {
                    FamilyInstance newFamilyInstance = null;

                    // An item whose room has no windows, or whose related element is mechanical
                    // equipment, takes that element's UniqueId as the radiator to retype. The null
                    // check on RelatedElement guards only the second test, so an item without
                    // windows and without a related element throws here; the outer catch logs it
                    // and the loop moves on to the next item.
                    if (!item.RoomWithWindows
                         ||
                        (item.RelatedElement != null && item.RelatedElement.Category != null && item.RelatedElement.Category.Id.IntegerValue == iMechanicalEquipmentBuiltInCategory)
                       )
                        {
                            // Не было окна, но было присоединенное устройство..,
                            item.FoundRadiatorUid = item.RelatedElement.UniqueId;
                        }

                    // The UID may come from GetData4Update or from the block above; with no UID no
                    // retyping happens and newFamilyInstance stays null.
                    if (!String.IsNullOrEmpty(item.FoundRadiatorUid))
                        {
                        // An element that is missing or is not a FamilyInstance is skipped
                        // silently, but the document is still regenerated.
                        newFamilyInstance = CollectorUtils.GetElement(_document,item.FoundRadiatorUid) as FamilyInstance;
                        if (newFamilyInstance != null)
                            {
                            Element newElement = newFamilyInstance;
                            // The instance is changed to the item's family symbol and then
                            // recorded as changed.
                            ElementInfoUtils.ChangeTypeId(ref newElement, item.FamilySymbol.Id);
                            changedElements.Insert(newFamilyInstance);
                        }
                        DocumentRefreshUtils.RegenerateDocument(_document);
                    }

                    // В некоторых случаях [первый запуск обновления] получается какая-то фигня..
                    try
                    {
                        // Items flagged JustPower keep their parameters; only the regeneration
                        // below runs for them.
                        if (!item.JustPower)
                        {
                        // newFamilyInstance is null when no radiator was found; any exception
                        // raised then is swallowed by the empty catch around this block.
                        UpdateRHeatingParameters(item, ref newFamilyInstance);
                        }
                        DocumentRefreshUtils.RegenerateDocument(_document);
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception ex)
                {
                    DebugUtils.WriteLine(" Update(List<RadiatorParameters.InserRadiatorData> list, ref ElementSet changedElements)  ", ex);
                }

                // Outside the item's try, so the progress bar advances even when an item fails.
                Tallenex.Gui.Forms.Progress.ProgressNext();
            }

            // Switches back to an indeterminate bar once every item is done.
            Tallenex.Gui.Forms.Progress.ProgressMargue();
        }

        /// <summary>
        /// Writes four parameters in a fixed order, each inside its own try so one failure does not
        /// stop the rest. Flow is derived from item.RecalculatedPower, and both pressure drops are
        /// derived from that same local flow value.
        /// </summary>
        void UpdateRHeatingParameters(InserRadiatorData item, ref FamilyInstance familyInstance )
        {
            try
            {
                RadiatorParameters radiatorParameters = new RadiatorParameters(familyInstance, true);

                // If this or the constructor throws, no parameter is written and the outer catch
                // logs the error.
                double flow = radiatorParameters.GetFlow(item.RecalculatedPower);

                try
                {
                    ParameterUtils.SetParameterValue(familyInstance, FactorTC_ParameterName, item.FactorTC);
                } catch (Exception)
                {
                }


                // Расход
                try
                {
                    ParameterUtils.SetParameterValue(familyInstance, Flow_ParameterName, flow);

                    // Regeneration happens only after a successful flow write and before the
                    // pressure drops are computed.
                    DocumentRefreshUtils.RegenerateDocument(_document);
                } catch (Exception)
                {
                }

                // PressureDropR
                try
                {
                    double pressureDropR = radiatorParameters.GetPressureDropR(flow);
                    ParameterUtils.SetParameterValue(familyInstance, PressureDropR_ParameterName, pressureDropR );
                } catch (Exception)
                {
                }

                // PressureDropV
                try
                {
                    double PressureDropV = radiatorParameters.GetPressureDropV(flow);
                    ParameterUtils.SetParameterValue(familyInstance, PressureDropV_ParameterName, PressureDropV);
                } catch (Exception)
                {
                }

            } catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }



        /// <summary>
        /// Counts and refreshes every radiator among the mechanical equipment instances in the
        /// document.
        /// </summary>
        public void UpdateParameters()
        {
            FilteredElementCollector multiCategoryCollector = new FilteredElementCollector(_document);
            multiCategoryCollector.OfCategory(BuiltInCategory.OST_MechanicalEquipment).WhereElementIsNotElementType();
            // Reset first so repeated calls report the current count instead of adding to the
            // previous one.
            RadiatorsCount = 0;
            foreach (Element item in multiCategoryCollector)
            {
                // Non-FamilyInstance elements reach IsRadiator as null.
                if (IsRadiator(item as FamilyInstance))
                {
                    RadiatorsCount++;
                    UpdateParameters(item as FamilyInstance);
                }
            }
        }

        /// <summary>
        /// Prefers window-center subcomponents: every subcomponent named WindowCenter_FamilyName is
        /// added, e.g. a window with two such centers adds two entries. Only when none match, or
        /// there are no subcomponents, is the instance itself added.
        /// </summary>
        public static void AddWindow(ref List<Element> relatedElements, FamilyInstance familyInstance)
        {
            List<Element> window = SubComponentsUtils.GetSubComponents(familyInstance);
            // А как же всякие стеклопакеты? Которые могут существовать в 2ух тыщах вариаций?
            if (window != null && window.Count > 0)
            {
                bool isAdded = false;
                foreach (FamilyInstance fi in window)
                {
                    if (fi.Name == WindowCenter_FamilyName)
                    {
                        relatedElements.Add(fi);
                        isAdded = true;
                    }

                }

                if (isAdded)
                {
                    return;
                }
            }

            // Пробуем добавить основной элемент
            relatedElements.Add(familyInstance);
        }

        /// <summary>
        /// Adds an entry only when AddWindow produced exactly one element, so an instance with two
        /// window centers adds nothing.
        /// </summary>
        public static void AddWindow(ref List<ElementInfoCS> _windowsInRoom , Element element)
        {
            List<Element> withWindows = new List<Element>();
            AddWindow(ref withWindows, element as FamilyInstance);
            if (withWindows != null && withWindows.Count == 1)
            {
                _windowsInRoom.Add(new ElementInfoCS(withWindows[0], true));
            }
        }

        /// <summary>
        /// Same single-result rule as the overload above: one element is returned, otherwise null.
        /// </summary>
        public static Element GetWindow(Element element)
        {
            List<Element> withWindows = new List<Element>();
            AddWindow(ref withWindows, element as FamilyInstance);
            if (withWindows != null && withWindows.Count == 1)
            {
                return withWindows[0];
            }
            return null;
        }

        /// <summary>
        /// Resolves the actual window. A Windows-category instance is returned as is; a
        /// window-center subcomponent nested in a Windows-category parent returns that parent.
        /// Anything else, including null or category-less elements, gives null.
        /// </summary>
        public static Element GetWindowReal(Element element)
        {
            FamilyInstance element_fi = element as FamilyInstance;
            if (element_fi == null)
            {
                return null;
            }
            if (element_fi.Category == null)
            {
                return null;
            }
            if (element_fi.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
            {
                return element_fi;
            }
            else if (element_fi.Name == WindowCenter_FamilyName && element_fi.SuperComponent != null && element_fi.SuperComponent.Category != null && element_fi.SuperComponent.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
            {
                return element_fi.SuperComponent;
            }

            return null;
        }

        /// <summary>
        /// Builds a link record from the related element's UniqueId and, when the element comes
        /// from a linked document, that link instance's UniqueId; LinkedInstanceUID stays null for
        /// elements of the host document.
        /// </summary>
        public void _old_SerializeInsertedRadiatorData(Element relatedElement, List<DocumentInfo> documentsInfo)
        {
            Schema schema = GetSchema(true);
            // The schema is created if needed, so this branch is skipped only when creation yields
            // null.
            if (schema != null)
            {
                string linkedInstanceUID = null;
                DocumentInfo documentInfo = DocumentInfo.GetLinkedDocument(documentsInfo, relatedElement);
                if (documentInfo != null && documentInfo.instance != null)
                {
                    linkedInstanceUID = documentInfo.instance.UniqueId;
                }

                InsertedRadiatorData insertRadiatorInfo = new InsertedRadiatorData()
                {
                    WindowUID = relatedElement.UniqueId,
                    LinkedInstanceUID = linkedInstanceUID                    
                };

                Serializer.SerializeXml(insertRadiatorInfo);

                DocumentRefreshUtils.RegenerateDocument(_document);                
            }
        }

        /// <summary>
        /// Forwards to the persistence object with the third argument fixed to false; the
        /// serialized rule set is optional.
        /// </summary>
        public void AddInsertedRadiatorData(Element radiator, Element relatedElement, string ruleParametersSet_Serialized = null)
        {
            InsertedRadiatorDataPersistenceData.AddInsertedRadiatorData(radiator, relatedElement, false, ruleParametersSet_Serialized);
        }



        /// <summary>
        /// Same record as the older variant, keyed by the window's UniqueId plus the linked
        /// instance UniqueId when the window sits in a linked document.
        /// </summary>
        public void SerializeInsertedRadiatorData(Element radiator, Element window, List<DocumentInfo> documentsInfo)
        {
            Schema schema = GetSchema(true);
            if (schema != null)
            {
                string linkedInstanceUID = null;
                DocumentInfo documentInfo = DocumentInfo.GetLinkedDocument(documentsInfo, window);
                if (documentInfo != null && documentInfo.instance != null)
                {
                    linkedInstanceUID = documentInfo.instance.UniqueId;
                }

                InsertedRadiatorData insertRadiatorInfo = new InsertedRadiatorData()
                {
                    WindowUID = window.UniqueId,
                    LinkedInstanceUID = linkedInstanceUID
                };

                Serializer.SerializeXml(insertRadiatorInfo);

                DocumentRefreshUtils.RegenerateDocument(_document);
            }
        }

        /// <summary>
        /// The schema is cached in _schema: once set, it is returned whatever the flag. With false
        /// and nothing cached it returns null.
        /// </summary>
        public Schema GetSchema(bool createIfNotExist)
        {
            if (_schema != null)
            {
                return _schema;
            }

            if (createIfNotExist)
            {
                // Looked up or created from the constant name, GUID, field name and documentation;
                // the result is cached even when null.
                _schema = NordeMex.ElementUtils.ExtensibleStorageUtils.SchemaUtils.GetOrCreateSchema(InsertedRadiatorData1_SchemaName, new Guid(InsertedRadiatorData1_GUID), InsertedRadiatorData1_FieldName, InsertedRadiatorData1_Documentation);
            }

            return _schema;
        }




        #region ----------------- Корректировка помещений с окнами [Допустимый процент ширины]. -----------------

        /// <summary>
        /// Если по данным расчетных данных ушли окна/радиаторы, то скорректировать их положение и после этого обновить помещения окнами/радиаторами
        /// </summary>
        private void CorrectRadiatorsPositions1(ref RadiatorParameters.FoundRadiatorsData addtitionalRadiators, ref List<ElementInfoCS> windowsInRoom, SpatialElement spatialElement)
        {
            // For each found radiator whose stored point differs from its current point by more
            // than 0.001 internal length units, the radiator is moved by the difference.
            bool hasMove = false;
            foreach (RadiatorParameters.FoundRadiator item in addtitionalRadiators.Radiators)
            {
                XYZ checkPoint = null;
                XYZ lpRadiator = null;
                GetInsertedRadiatorData(spatialElement, item.Radiator.Element, ref checkPoint, ref lpRadiator);
                if (lpRadiator != null)
                {
                    double delta = checkPoint.DistanceTo(lpRadiator);
                    if (delta > 0.001)
                    {
                        // Moving by checkPoint minus lpRadiator lands the radiator's point on
                        // checkPoint, e.g. (10,0,0) minus (9.5,0,0) moves it 0.5 along X.
                        XYZ transformPoint = checkPoint - lpRadiator;
                        TransformationUtils.MoveElement(item.Radiator.Element , transformPoint, true);
                        hasMove = true;
                    }
                }        
            }

            // After any move, the room's heating elements are collected again, replacing both ref
            // arguments so callers see the new positions.
            if (hasMove)
            {
                windowsInRoom = null;
                addtitionalRadiators = GetAdditionalHeatingElements(spatialElement, ref windowsInRoom, true);
            }
        }

        /// <summary>
        /// Метод получения сериализованных радиаторов-окон. 
        /// </summary>
        public void GetInsertedRadiatorData(SpatialElement spatialElement, Element radiator, ref XYZ checkPoint, ref XYZ lpRadiator)
        {
            // Discards the window and linked-instance outputs of the full overload.
            FamilyInstance wind = null;
            string linkedInstanceUID = null;
            GetInsertedRadiatorData(spatialElement, radiator , ref checkPoint, ref lpRadiator, ref wind , ref linkedInstanceUID);
        }

        /// <summary>
        /// Returns whatever the full overload leaves in wind, starting from null.
        /// </summary>
        public FamilyInstance GetInsertedRadiatorDataWindow(SpatialElement spatialElement, Element radiator) {
            XYZ checkPoint = null;
            XYZ lpRadiator = null;
            FamilyInstance wind = null;
            string linkedInstanceUID = null;
            GetInsertedRadiatorData(spatialElement, radiator, ref checkPoint, ref lpRadiator, ref wind, ref linkedInstanceUID);
            return wind;
        }

        /// <summary>
        /// Метод получения сериализованных радиаторов-окон. 
        /// </summary>
        public void GetInsertedRadiatorData(SpatialElement spatialElement, Element radiator, ref XYZ checkPoint, ref XYZ lpRadiator, ref FamilyInstance wind , ref string linkedInstanceUID)
        {
            // Reads the schema without creating it; when no schema exists, nothing is computed and
            // the ref arguments stay as passed.
            Schema schema = GetSchema(false);
            if (schema != null)
            {
                // Boundary curves are requested at the finish face of the room's bounding
                // elements.
                SpatialElementBoundaryOptions options = new SpatialElementBoundaryOptions() { SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish };
                SpatialElementUtils.GetBoundaryCurveList(spatialElement, options);
            }
        }

#endregion
    }

}

/*
 * Collects the radiators of one space and decides for each whether it only counts toward the power
 * total or should have its type changed to suit a window it stands by. A FoundRadiatorsData is
 * built with the space's known windows, the linked documents and the owning RadiatorParameters.
 * Each AddRadiator call may look for a window tied to the radiator: first through a stored
 * radiator-window link, then geometrically in the host document and then in each linked document,
 * growing the shared window list when the instance owns it. The two Get methods then split the
 * results by action, and InserRadiatorData picks up the radiator matched to a given window. The
 * rest holds parameter names, schema strings and a type record with power and length.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

using NordeMex.DebugUtilities;
using NordeMex.Geometry;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.Calculate.Heating
   {
   public partial class RadiatorParameters
      {
      #region FoundRadiatorData

      /// <summary>
      /// Holds the radiators found for one space and the window list used to classify them; that
      /// list is either the caller's or one started empty and filled as windows are matched, as
      /// chosen by initNew.
      /// </summary>
      public class FoundRadiatorsData
         {
         #region  Constructors/Destructor


         /// <summary>
         /// Every radiator passed to AddRadiator, in call order, with the action chosen for it;
         /// duplicates are not checked.
         /// </summary>
         public List<FoundRadiator> Radiators;

         #region windowsInRoom
         /// <summary>
         /// Windows already known to be in the space; a search hit on one of these matches the
         /// radiator at once. When null, no search runs and radiators keep
         /// IncludeInPowerCalculation.
         /// </summary>
         private List<ElementInfoCS> _windowsInRoom;

         /// <summary>
         /// True when this instance builds its own window list: only then are stored-link and
         /// same-space windows added to it and handed back by SetWindowsInRoom.
         /// </summary>
         private bool _initWindowsInRoom = false;
         #region linkedDocumentInformationData
         /// <summary>
         /// Linked documents searched in list order after the host document yields no known window.
         /// </summary>
         private List<DocumentInfo> _linkedDocumentInformationData;
         #endregion

         #endregion

         /// <summary>
         /// Gives access to the persisted radiator-window links that are read before the geometric
         /// search and written during it.
         /// </summary>
         private RadiatorParameters _radiatorParameters;

         public FoundRadiatorsData()
            {
            Radiators = new List<FoundRadiator>();
            }

         /// <summary>
         /// With initNew true the windowsInRoom argument is ignored and an empty list is started;
         /// with false the caller's list is used as it is, even when null.
         /// </summary>
         public FoundRadiatorsData(List<ElementInfoCS> windowsInRoom, List<DocumentInfo> _linkedDocumentInformationData, RadiatorParameters radiatorParameters, bool initNew =false)
            : this()
            {
            _initWindowsInRoom=initNew;
            this._linkedDocumentInformationData = _linkedDocumentInformationData;
            this._radiatorParameters = radiatorParameters;
            if (_initWindowsInRoom)
               {
               _windowsInRoom = new List<ElementInfoCS>();
               }
            else
               {
               _windowsInRoom = windowsInRoom;
               }
            }
         #endregion  Constructor

         /// <summary>
         /// Wraps the radiator, classifies it and appends it, so a radiator whose classification
         /// throws is still listed, with IncludeInPowerCalculation.
         /// </summary>
         public void AddRadiator(ElementInfoCS Radiator, SpatialElement spatialElement)
            {
            FoundRadiator item = new FoundRadiator(Radiator);

            SetAction(ref item, spatialElement);

            Radiators.Add(item);
            }

         /// <summary>
         /// Starts from IncludeInPowerCalculation and changes it only when a window is tied to the
         /// radiator, first by a stored link, otherwise by collecting windows in a box reaching
         /// calculatingDistance in front of and behind the radiator's centre. Any exception is
         /// logged and leaves the action set so far.
         /// </summary>
         private void SetAction(ref FoundRadiator foundRadiator, SpatialElement spatialElement)
            {


            try
               {
               foundRadiator.Action = RadiatorAction.IncludeInPowerCalculation;

               ElementInfoCS radiatorInfo = foundRadiator.Radiator;
               FamilyInstance radiator = radiatorInfo.Element as FamilyInstance;
               // The Size Lock value decides, once a window is matched, whether the radiator keeps
               // IncludeInPowerCalculation or is marked ChangeType.
               bool fix = radiator.GetParameterValueAsBooleanNotNullable(RadiatorParameters.SizeLock_ParameterName);
               if (radiator != null)
                  {
                  if (_windowsInRoom != null)
                     {

                     // Search reach when the host is not a wall; with a wall host it is twice the
                     // wall width, e.g. a wall 0.5 wide gives a reach of 1.0 each way. Failures
                     // reading the host are swallowed so the default stays.
                     double calculatingDistance = 2.0;

                     Wall w;
                     try
                        {
                        if (radiatorInfo.HostElement != null)
                           {
                           w = radiatorInfo.HostElement as Wall;
                           if (w != null)
                              {
                              calculatingDistance = w.Width * 2.0;
                              }
                           }
                        }
                     catch
                        {
                        }

                     string linkeDinstanceUid = null;

                     Instance linkedInstance;
                     Element linkedSpatialElement;
                     // A stored link from earlier work names a window element and the link
                     // instance it came from; a found window ends the method here without any
                     // geometric search.
                     _radiatorParameters.InsertedRadiatorDataPersistenceData.GetData(radiator, out linkedInstance, out linkedSpatialElement);

                     if (linkedInstance != null)
                        {
                        linkeDinstanceUid = linkedInstance.UniqueId;
                        }
                     if (linkedSpatialElement != null)
                        {
                        // Windows known from stored links join the list only when this instance
                        // owns it.
                        if (_initWindowsInRoom)
                           {
                           AddWindow(ref _windowsInRoom, linkedSpatialElement);
                           }

                        SetAction(ref foundRadiator, fix, linkedSpatialElement, radiator, linkeDinstanceUid);
                        return;
                        }

                     // Two points on the facing axis, one in front and one behind, bound the
                     // search outline; e.g. centre (10,5,0), facing (0,-1,0) and reach 1.0 give
                     // pR1 (10,4,0) and pR2 (10,6,0).
                     XYZ ciR = radiator.GetLocationPointPoint();
                     // radiator
                     XYZ vR = radiator.FacingOrientation.Normalize();

                     XYZ pR1 = ciR + vR * calculatingDistance;
                     XYZ pR2 = ciR + vR * calculatingDistance * -1;

                     Document document = radiator.Document;
                     bool elementsFound = false;
                     // Index into _linkedDocumentInformationData; -1 means the first pass runs in
                     // the radiator's own document with points in its coordinates.
                     int m = -1;
                     while (true)
                        {
                        // Elements in the outline around pR1 and pR2 are narrowed to windows; a
                        // null collector moves straight on to the next document.
                        FilteredElementCollector elementCollector = document.GetFilteredElementCollectorByOutlinePoints(pR1, pR2, calculatingDistance);
                        if (elementCollector != null)
                           {
                           elementCollector.OfCategory(BuiltInCategory.OST_Windows);

                           foreach (Element element in elementCollector)
                              {
                              bool elementExists = false;

                              foreach (ElementInfoCS windowInfoCS in _windowsInRoom)
                                 {
                                 // A hit on an already known window sets the action and ends both
                                 // loops, so later windows in the collector are not read.
                                 if (windowInfoCS.Element.UniqueId == element.UniqueId)
                                    {
                                    SetAction(ref foundRadiator, fix, element, radiator, linkeDinstanceUid);
                                    elementExists = true;
                                    elementsFound = true;

                                    break;
                                    }
                                 }
                              if (elementExists)
                                 break;

                              // Unknown windows go through GetWindow and match only if SetAction1
                              // finds them in the radiator's space; the pair goes to
                              // AddInsertedRadiatorData either way, and a returned warning row
                              // triggers CorrectRadiatorsPositions. elementsFound stays false
                              // here, so the search still moves on to the next document.
                              Element e = GetWindow(element);

                              SetAction1(ref foundRadiator, fix, e, radiator, linkeDinstanceUid);

                              DataRow updateRadiatorsWarrning = null;
                              List<string> checkedRadiators = new List<string>();
                              _radiatorParameters.InsertedRadiatorDataPersistenceData.AddInsertedRadiatorData(ref updateRadiatorsWarrning, radiator, e);

                              if (updateRadiatorsWarrning != null)
                                 {
                                 _radiatorParameters.InsertedRadiatorDataPersistenceData.CorrectRadiatorsPositions(updateRadiatorsWarrning, ref checkedRadiators);
                                 }
                              }
                           }
                        // The loop ends on a known-window hit, when there is no link data, after
                        // the last linked document, or at a null entry.
                        if (elementsFound)
                           break;

                        if (_linkedDocumentInformationData == null)
                           break;

                        m++;
                        if (m>= _linkedDocumentInformationData.Count)
                           break;

                        DocumentInfo ld = _linkedDocumentInformationData[m];
                        if (ld==null || ld.instance == null)
                           break;

                        linkeDinstanceUid = ld.instance.UniqueId;

                        // The inverse link transform maps the search points into the linked
                        // document's own coordinates; the link's UniqueId is then recorded with
                        // any match made there.
                        Transform t = ld.instance.GetTransform().Inverse;

                        pR1 = t.GetPointTransformed(ciR + vR * calculatingDistance);
                        pR2 = t.GetPointTransformed(ciR + vR * calculatingDistance * -1);

                        document = ld.document;
                        }
                     }

                  }
               }
            catch (Exception ex)
               {
               DebugUtils.WriteLine(" Check4Windows(ref FoundRadiator radiator)  ", ex);
               }
            }

         /// <summary>
         /// Acts only when this instance owns the window list: the window and the radiator must
         /// resolve to spatial elements with the same UniqueId before the window is added and the
         /// action set; otherwise nothing changes.
         /// </summary>
         private void SetAction1(ref FoundRadiator foundRadiator, bool fix, Element window, FamilyInstance radiator, string linkedInstanceUID = null)
            {
            if (_initWindowsInRoom)
               {
               ElementInfoCS windowElementInfo = new ElementInfoCS(window, null, true, _linkedDocumentInformationData);

               SpatialElement spaceOfWindow = ElementInfoCS.GetSpatialElement(windowElementInfo, false);
               SpatialElement spaceOfRadiator = ElementInfoCS.GetSpatialElement(foundRadiator.Radiator, false);

               if (spaceOfWindow.UniqueId == spaceOfRadiator.UniqueId)
                  {
                  AddWindow(ref _windowsInRoom, windowElementInfo.Element);
                  SetAction(ref foundRadiator, fix, window, radiator, linkedInstanceUID);
                  }
               }
            }

         /// <summary>
         /// Records a match: Size Lock true keeps IncludeInPowerCalculation, false gives
         /// ChangeType; in both cases the window, radiator and link ids are stored, the link id
         /// being null when none was set.
         /// </summary>
         private void SetAction(ref FoundRadiator foundRadiator, bool fix, Element el, FamilyInstance radiator, string linkedInstanceUID=null)
            {
            if (fix)
               {
               foundRadiator.Action = RadiatorAction.IncludeInPowerCalculation;
               }
            else
               {
               foundRadiator.Action = RadiatorAction.ChangeType;
               }
            foundRadiator.WindowsUid = el.UniqueId;
            foundRadiator.RadiatorUid = radiator.UniqueId;
            foundRadiator.LinkedInstanceUID = linkedInstanceUID;
            }


         /// <summary>
         /// Returns the IncludeInPowerCalculation radiators, or null rather than an empty list when
         /// there are none or the filter throws, so callers must test for null.
         /// </summary>
         public List<FoundRadiator> GetIncludeInPowerCalculation()
            {
            try
               {
               List<FoundRadiator> items = Radiators.Where(item =>  item.Action == RadiatorAction.IncludeInPowerCalculation).ToList();
               if (items.Count>0)
                  {
                  return items;
                  }
               }
            catch (Exception ex)
               {
               DebugUtils.WriteLine("   GetIncludeInPowerCalculation()  ", ex);
               }
            return null;
            }

         /// <summary>
         /// Returns the ChangeType radiators under the same null rule; InserRadiatorData relies on
         /// that null to skip matching.
         /// </summary>
         public List<FoundRadiator> GetChangeTypeCalculation()
            {
            try
               {
               List<FoundRadiator> items = Radiators.Where(item => item.Action == RadiatorAction.ChangeType).ToList();
               if (items.Count > 0)
                  {
                  return items;
                  }
               }
            catch (Exception ex)
               {
               DebugUtils.WriteLine("   GetChangeTypeCalculation()  ", ex);
               }
            return null;
            }



         /// <summary>
         /// Hands back the instance's own window list only when it built one; otherwise the
         /// caller's reference is left unchanged.
         /// </summary>
         public void SetWindowsInRoom(ref List<ElementInfoCS> windowsInRoom)
            {
            if (_initWindowsInRoom)
               {
               windowsInRoom = _windowsInRoom;
               }
            }

         /// <summary>
         /// When the radiator's family and the given family differ in the DOOR_FIRE_RATING value,
         /// the radiator drops back to power-only. The values are compared as stored (text or
         /// number); a family without the parameter has no value.
         /// </summary>
         public void CheckBehavior(Family family)
            {
            // Only ever moves radiators to IncludeInPowerCalculation; elements that are not
            // FamilyInstance are skipped, and equal values, both missing included, leave the
            // action unchanged.
            foreach (var item in Radiators)
               {
               FamilyInstance _radiator = item.Radiator.Element as FamilyInstance;
               if (_radiator != null)
                  {
                  object fireRatingShaft = _radiator.Symbol.Family.GetParameterValue(BuiltInParameter.DOOR_FIRE_RATING);
                  object fireRatingOpennibg = family.GetParameterValue(BuiltInParameter.DOOR_FIRE_RATING);

                  if (!object.Equals(fireRatingShaft, fireRatingOpennibg))
                     {
                     item.Action = RadiatorAction.IncludeInPowerCalculation;
                     }
                  }
               }
            }
         }

      /// <summary>
      /// Undefined is only the default value; AddRadiator sets IncludeInPowerCalculation before any
      /// search, so listed radiators never keep it.
      /// </summary>
      public enum RadiatorAction
         {
         Undefined,
         ChangeType,
         IncludeInPowerCalculation
         }

      /// <summary>
      /// One classified radiator; WindowsUid, RadiatorUid and LinkedInstanceUID are filled only
      /// when a window was matched.
      /// </summary>
      public class FoundRadiator
         {
         public ElementInfoCS Radiator;
         public RadiatorAction Action;
         public string WindowsUid;
         public string LinkedInstanceUID;
         public string RadiatorUid;

         public bool JustPower;
         public FoundRadiator(ElementInfoCS Radiator)
            {
            this.Radiator = Radiator;
            }
         }
      #endregion FloorsData

      #region Persistence Data

      public class InsertedRadiatorData
         {
         public string WindowUID;
         public string LinkedInstanceUID;
         }

      public static string InsertedRadiatorData1_SchemaName = "InsertedRadiatorDataSchema1";
      public static string InsertedRadiatorData1_FieldName = "InsertedRadiatorDataField1";
      public static string InsertedRadiatorData1_Documentation = "InsertedRadiatorDataField Schema";
      public static string InsertedRadiatorData1_GUID = "30a7cf80-38a9-4c8b-87e2-ba5ae6f87d8b";

      public static string InsertedRadiatorData2_SchemaName = "InsertedRadiatorDataSchema2";
      public static string InsertedRadiatorData2_FieldName = "InsertedRadiatorDataField2";
      public static string InsertedRadiatorData2_Documentation = "InsertedRadiatorDataField Schema";
      public static string InsertedRadiatorData2_GUID = "3c66962d-c833-4e6d-9c01-be6bfd1fd4f7";

      #endregion

      #region Parameters - Parameter names

      public static string Power_ParameterName_Default = "Power";   //"Power", "Heat Flow" ... 
      public static string WindowCenter_FamilyName = "Window Center";
      public static string ValveAndTermostat_FamilyName = "Valve and Termostat";

      public static string Factor_ParameterName = "Factor";	  // 011005126200_ParName	"Poпр" 
      public static string FactorTC_ParameterName = "Factor TC";
      public static string Flow_ParameterName = "Flow";	//  011005126100_ParName
      public static string SizeLock_ParameterName = "Size Lock";
      public static string PressureDropV_ParameterName = "Pressure Drop V";
      public static string PressureDropR_ParameterName = "Pressure Drop R";
      public static string PowerCalculated_ParameterName = "Power Calculated";
      public static string Temperature_Values_ParameterName = "Temperature-Values";    // tInd
      public static string DesignHeatingLoad_ParameterName = "Design Heating Load";
      public static string Teta_it_ParameterName = "θit";    // tInd

      public static string LayoutValue = "1";

      private static int iMechanicalEquipmentBuiltInCategory = -2001140;

      #endregion

      public class InserRadiatorData
         {
         public Element RelatedElement;
         public Element FamilySymbol;
         public double FactorTC;
         public double RecalculatedPower;
         public string FoundRadiatorUid;
         public bool RoomWithWindows;
         public bool JustPower; // foundRadiator.JustPower;

         public InserRadiatorData()
            {

            }

         /// <summary>
         /// FoundRadiatorUid takes the RadiatorUid of a ChangeType radiator whose WindowsUid equals
         /// RelatedElement's UniqueId; with several matches the last one wins, and with none or a
         /// null addtitionalRadiators it stays null.
         /// </summary>
         public InserRadiatorData(Element RelatedElement, Element FamilySymbol, double FactorTC, double RecalculatedPower, FoundRadiatorsData addtitionalRadiators, bool roomWithWindows)
            {
            RoomWithWindows = roomWithWindows;

            this.RelatedElement = RelatedElement;
            this.FamilySymbol = FamilySymbol;
            this.FactorTC = FactorTC;
            this.RecalculatedPower = RecalculatedPower;

            if (addtitionalRadiators != null)
               {
               List<FoundRadiator> radiatorRecalculationFamilyTypeList = addtitionalRadiators.GetChangeTypeCalculation();
               if (radiatorRecalculationFamilyTypeList != null)
                  {
                  foreach (var item in radiatorRecalculationFamilyTypeList)
                     {
                     if (this.RelatedElement.UniqueId == item.WindowsUid)
                        {
                        FoundRadiatorUid = item.RadiatorUid;
                        }
                     }
                  }
               }
            }
         }

      #region class WidthDtata

      private class WidthDtata
         {
         public int Index;
         public double Width;
         public double WidthFactor;

         internal WidthDtata(int index, double width)
            {
            Index = index;
            Width = width;
            }
         }
      #endregion class WidthDtata
      }

   /// <summary>
   /// Pairs a family type with its power and length, Length being 0 when built from power alone.
   /// </summary>
   public class RadiatorSymbolInfo
      {
      public FamilySymbol symbol;
      public double Power;
      public double Length;

      public RadiatorSymbolInfo(FamilySymbol symbol, double Power, double Length)
         {
         this.symbol = symbol;
         this.Power = Power;
         this.Length = Length;
         }

      /// <summary>
      /// Gives e.g. "symbolId=123;Power=800;Length=1.2", the numbers formatted by the current
      /// culture.
      /// </summary>
      public override string ToString()
         {
         return "symbolId=" + symbol.Id.ToString() + ";Power=" + Power.ToString() + ";Length=" + Length.ToString();
         }

      /// <summary>
      /// The type with its power (the selection by power; no length).
      /// </summary>
      public RadiatorSymbolInfo(FamilySymbol symbol, double Power)
         : this(symbol, Power, 0)
         {
         }

      /// <summary>
      /// The type with the power and length that its parameters give (RadiatorParameters' default power
      /// parameter, "Length").
      /// </summary>
      public RadiatorSymbolInfo(FamilySymbol symbol, Document document)
         : this(symbol,
               ParameterUtils.GetParameterValueAsDoubleNotNullable(symbol, RadiatorParameters.Power_ParameterName_Default),
               ParameterUtils.GetParameterValueAsDoubleNotNullable(symbol, "Length"))
         {
         }

      /// <summary>
      /// symbolPower and power both read the same Power field.
      /// </summary>
      public double symbolPower
         {
         get { return Power; }
         }

      public double power
         {
         get { return Power; }
         }

      /// <summary>
      /// The width the radiator takes up from its start (its length), as the width rules compare it with the
      /// window's width.
      /// </summary>
      public RadiatorWidth widthStart
         {
         get { return new RadiatorWidth { W = Length }; }
         }

      public class RadiatorWidth
         {
         public double W;
         }
      }
   }

/*
 * Represents one framing member, a family instance and its curve, and turns its connections to
 * other members into machining commands. Each command is a distance along the member paired with a
 * command code. CollectLengheningData reads instance parameters and stores the lengthened line,
 * its end points and its lengths. GetCncCommandCodes takes that lengthened length and those end
 * points as arguments, together with one connected member. It asks a connection-type lookup which
 * commands apply, then places each one by a rule chosen from the connection type, the member type
 * and which lengthened end is nearer the connection point. Angled connections go through static
 * helpers that widen one command into a pair plus evenly spaced fill-ins when the crossed zone is
 * longer than one command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NordeMex.ElementUtils.StorageClasses;
using Autodesk.Revit.DB;
using NordeMex.ElementUtils;
using System.IO;
using NordeMex.Global;
using NordeMex.Geometry;
using NordeMex.Utilities;
using NordeMex.ElementExtentions.StorageClasses.CNC.DataClasses;
using NordeMex.ElementExtentions.StorageClasses.CNC.DataClasses.Connections;

namespace NordeMex.ElementExtentions.StorageClasses.CNC
{
  /// <summary>
  /// InstanceElement, CurveOfInstance and PointOfInstance are used throughout but not declared
  /// here, so they come from the base class. For a connected member, PointOfInstance is the
  /// connection point that decides which lengthened end of this member is nearer.
  /// </summary>
  public class CNCElement : NordeMex.ElementUtils.StorageClasses.FamilyInstanceCurve
  {
    #region Public Fields

    public bool IsItersectingMidleWithMiddle = false;
    /// <summary>
    /// Fallback code returned by GetCncCommandCode when CncCommandForCode is NONE. An empty or
    /// whitespace value means the member carries no command of its own.
    /// </summary>
    public string ExternalCommandCode;

    /// <summary>
    /// Defaults to Stud. CollectLengheningData tests it for Wall. GetCncCommandCodes tests it for
    /// stud and plate to pick the placement rule for each command.
    /// </summary>
    public NordeMex.ElementUtils.StorageClasses.CNCElementType MemberType = CNCElementType.Stud;
    /// <summary>
    /// Read from the connected member, not from this one. NONE sends GetCncCommandCodes down the
    /// direct-code branch; any other value asks CncConnectionTypeUtils for a list of commands.
    /// </summary>
    public NordeMex.ElementExtentions.StorageClasses.CNC.DataClasses.Connections.CncConnectionType TypeOfConnection =
      CncConnectionType.NONE;

    /// <summary>
    /// When non-null, AddAndIfNeededRecalulateAtEnd compares this vector with the connected
    /// member's facing to choose between Cut Offset and Face Offset. When null, it uses this
    /// member's location-line direction for that test.
    /// </summary>
    public XYZ VectorFromConnection = null;

    public bool IsIntersectingEndWithOther = false;

    /// <summary>
    /// Angle of the connection in radians, since it is compared against Math.PI / 2. A value that
    /// AngleUtils treats as perpendicular makes the helpers place a single command at the plain
    /// distance. Otherwise the angle feeds the tangent and sine offsets.
    /// </summary>
    public double Slope = 0;
    public double BottomSlope = 0;
    public Element ParentElement = null;

    /// <summary>
    /// Per-end inputs that CollectLengheningData reads from instance parameters. bStart and bEnd
    /// come from B_Start and B_End, lengthenStart and lengthenEnd from the Lengthen parameters,
    /// flangeStart and flangeEnd from the flange parameters (stored halved), and shStart and shEnd
    /// from Sh_Start and Sh_End.
    /// </summary>
    public double bStart = 0d;
    public double bEnd = 0d;
    public double lengthenStart = 0d;
    public double lengthenEnd = 0d;
    public double flangeStart = 0d;
    public double flangeEnd = 0d;
    public double shStart = 0d;
    public double shEnd = 0d;
    /// <summary>
    /// Net extension applied to each end of the curve. It is negative when the deductions exceed
    /// the lengthen value.
    /// </summary>
    public double startLenght = 0d;
    public double endLenght = 0d;
    /// <summary>
    /// Results of CollectLengheningData. They stay null or zero if CurveOfInstance is null or the
    /// lengthening step throws before reaching them.
    /// </summary>
    public Line LenghtenedLine = null;
    public XYZ LenghtenedStartPoint = null;
    public XYZ LenghtenedEndPoint = null;
    public double LenghtenedLenght = 0d;
    public double memberLenght = 0d;

    public bool AdditionalCutNeeded = false;
    public int SortedIndex;
    #endregion

    /// <summary>
    /// Unlike the type-parameter properties below, this getter has no try/catch, so a failure
    /// inside ParameterUtils reaches the caller.
    /// </summary>
    public string FM_SortMark
    {
      get
      {
        return ParameterUtils.GetParameterValueString(InstanceElement, GlobalConstants.ParameterName_FM_SortMark);
      }
    }

    /// <summary>
    /// Reads the value from the family type (Symbol), not the instance. It returns an empty string
    /// when there is no type or when the read throws.
    /// </summary>
    public string Type_Specification
    {
      get
      {
        try
        {
          if(this.InstanceElement.Symbol != null)
          {
            return ParameterUtils.GetParameterValueString(this.InstanceElement.Symbol, GlobalConstants.ParameterName_Specification);
          }
          return "";
        }
        catch
        {
        }
        return "";
      }
    }

    /// <summary>
    /// Reads a type-level flag. It is false when the instance has no type, when the read throws, or
    /// when the helper reports no value.
    /// </summary>
    public bool Type_Add_Cut_Ends
    {
      get
      {
        try
        {
          if(this.InstanceElement.Symbol != null)
          {
            return ParameterUtils.GetParameterValueAsBooleanNotNullable(this.InstanceElement.Symbol, GlobalConstants.ParameterName_Add_Cut_Ends);
          }
        }
        catch
        {
        }
        return false;
      }
    }


    /// <summary>
    /// Reads the flag from the instance itself. The Symbol test only gates the read, so an instance
    /// without a type reports false.
    /// </summary>
    public bool Cut_Start_End
    {
      get
      {
        try
        {
          if(this.InstanceElement.Symbol != null)
          {

            return ParameterUtils.GetParameterValueAsBooleanNotNullable(this.InstanceElement, GlobalConstants.ParameterName_Cut_Start_End);
          }
        }
        catch
        {
        }
        return false;
      }
    }


    /// <summary>
    /// Same pattern as Cut_Start_End but for the end of the member: an instance parameter, read
    /// only when a type exists, false on any exception.
    /// </summary>
    public bool Cut_End_End
    {
      get
      {
        try
        {
          if(this.InstanceElement.Symbol != null)
          {

            return ParameterUtils.GetParameterValueAsBooleanNotNullable(this.InstanceElement, GlobalConstants.ParameterName_Cut_End_End);
          }
        }
        catch
        {
        }
        return false;
      }
    }

    /// <summary>
    /// This getter and the similar string getters below pass straight through to ParameterUtils and
    /// add no fallback or exception handling of their own.
    /// </summary>
    public string FramingMemberType
    {
      get
      {
        return ParameterUtils.GetParameterValueString(this.InstanceElement, GlobalConstants.ParameterName_Framing_Member_Type);
      }
    }

    /// <summary>
    /// Falls back to a second parameter when the primary one is null, empty or whitespace. If both
    /// are blank, the fallback's value is returned unchanged.
    /// </summary>
    public string FM_HostMemberSortMark
    {
      get
      {
        string res = ParameterUtils.GetParameterValueString(this.InstanceElement, GlobalConstants.ParameterName_FM_HostMemberSortMark);

        if(string.IsNullOrWhiteSpace(res))
        {
          res = ParameterUtils.GetParameterValueString(this.InstanceElement, GlobalConstants.ParameterName_FM_HostMemberSortMarkFallback);
        }

        return res;
      }

    }

    public string Priority
    {
      get
      {
        return ParameterUtils.GetParameterValueString(this.InstanceElement, GlobalConstants.ParameterName_Priority);
      }
    }

    public string Pack
    {
      get
      {
        return ParameterUtils.GetParameterValueString(this.InstanceElement, GlobalConstants.ParameterName_Pack);
      }
    }

    public string CrownName
    {
      get
      {
        return ParameterUtils.GetParameterValueString(this.InstanceElement, GlobalConstants.ParameterName_Crown_Name);
      }
    }

    public string Crown
    {
      get
      {
        return ParameterUtils.GetParameterValueString(this.InstanceElement, GlobalConstants.ParameterName_Crown);
      }
    }

    public string NumberInCrown
    {
      get
      {
        return ParameterUtils.GetParameterValueString(this.InstanceElement, GlobalConstants.ParameterName_Number_In_Crown);
      }
    }

    /// <summary>
    /// Reads a built-in parameter chosen by its numeric id through the not-nullable double helper.
    /// </summary>
    public double CuttingLenght
    {
      get
      {
        return ParameterUtils.GetParameterValueAsDoubleNotNullable(this.InstanceElement, (BuiltInParameter)(-1001384));
      }
    }

    #region Commands

    /// <summary>
    /// When not NONE, GetCncCommandCode looks this command up through the supplied info function,
    /// and that code takes priority over ExternalCommandCode. GetCncCommandCodes also uses it to
    /// choose between plain placement and a facing-based notch offset.
    /// </summary>
    public DataClasses.CncCommand CncCommandForCode = DataClasses.CncCommand.NONE;

    #endregion
    public string CommandsString = string.Empty;
    public List<string> Commands = new List<string>();
    public List<Tuple<double, string>> RawCommandsAndDistances = new List<Tuple<double, string>>();
    public List<CNCElement> ConnectedElements = new List<CNCElement>();
    public List<Element> ConnectedOtherElements = new List<Element>();

    public CNCElement()
    {
    }

    /// <summary>
    /// Does not set PointOfInstance. Elements built this way get their connection point from the
    /// base default unless it is set elsewhere.
    /// </summary>
    public CNCElement(FamilyInstance instance, Curve curve, CNCElementType cncElementType)
    {
      this.InstanceElement = instance;
      this.CurveOfInstance = curve;
      this.MemberType = cncElementType;
    }

    /// <summary>
    /// Builds a member with a connection point and its own command. externalCncCommandCode defaults
    /// to an empty string, which GetCncCommandCode treats as no external code.
    /// </summary>
    public CNCElement(Element parent, FamilyInstance instance, CNCElementType memberType, Curve curve, XYZ point, DataClasses.CncCommand cncCommand, string externalCncCommandCode = "")
    {
      this.ParentElement = parent;
      this.MemberType = memberType;
      this.InstanceElement = instance;
      this.CurveOfInstance = curve;
      this.PointOfInstance = point;
      this.CncCommandForCode = cncCommand;
      this.ExternalCommandCode = externalCncCommandCode;
    }

    /// <summary>
    /// Derives startLenght and endLenght from instance parameters, then builds the lengthened line
    /// and its end points and lengths. A wall export of a Wall member uses different deduction
    /// rules. Any exception is swallowed, so fields assigned before the failure keep their new
    /// values and the rest keep their previous ones.
    /// </summary>
    public void CollectLengheningData(bool isWallExport = false)
    {
      try
      {
        this.bStart = ParameterUtils.GetParameterValueAsDoubleNotNullable(InstanceElement, "B_Start");
        this.bEnd = ParameterUtils.GetParameterValueAsDoubleNotNullable(InstanceElement, "B_End");

        bool isLengtheningSetAsTrue = false;
        // Whether a Lengthen_Start_True parameter exists at all decides the source, not its value.
        // If it exists, it replaces Lengthen_Start, and for wall exports it is then used without
        // any deduction.
        Parameter p = ParameterUtils.GetParameter(InstanceElement, "Lengthen_Start_True");
        if(p != null)
        {
          isLengtheningSetAsTrue = true;
          this.lengthenStart = ParameterUtils.GetParameterValueAsDoubleNotNullable(InstanceElement, "Lengthen_Start_True");
        }
        else
        {
          this.lengthenStart = ParameterUtils.GetParameterValueAsDoubleNotNullable(InstanceElement, "Lengthen_Start");
        }

        // Mirrors the start-end logic: an existing Lengthen_End_True replaces Lengthen_End and is
        // remembered for the wall-export rule below.
        p = ParameterUtils.GetParameter(InstanceElement, "Lengthen_End_True");
        bool isLengtheningSetEndAsTrue = false;

        if(p != null)
        {
          isLengtheningSetEndAsTrue = true;
          this.lengthenEnd = ParameterUtils.GetParameterValueAsDoubleNotNullable(InstanceElement, "Lengthen_End_True");
        }
        else
        {
          this.lengthenEnd = ParameterUtils.GetParameterValueAsDoubleNotNullable(InstanceElement, "Lengthen_End");
        }

        this.flangeStart = ParameterUtils.GetParameterValueAsDoubleNotNullable(InstanceElement, GlobalConstants.START_FLANGE);
        // Only half of each flange value is deducted later. For example, a flange parameter of 0.2
        // is stored as 0.1. The zero test skips the division when the flange is zero.
        if(!this.flangeStart.IsDoublesEqual(0))
        {
          this.flangeStart = this.flangeStart / 2;
        }

        this.flangeEnd = ParameterUtils.GetParameterValueAsDoubleNotNullable(InstanceElement, GlobalConstants.END_FLANGE);
        if(!this.flangeEnd.IsDoublesEqual(0))
        {
          this.flangeEnd = this.flangeEnd / 2;
        }

        this.shStart = ParameterUtils.GetParameterValueAsDoubleNotNullable(InstanceElement, "Sh_Start");
        this.shEnd = ParameterUtils.GetParameterValueAsDoubleNotNullable(InstanceElement, "Sh_End");

        // For a Wall member in a wall export, the flange term is multiplied by zero, so only Sh
        // and B are deducted. A Lengthen_*_True value bypasses deductions entirely.
        if(isWallExport && this.MemberType == CNCElementType.Wall)
        {
          if(isLengtheningSetAsTrue)
          {
            this.startLenght = this.lengthenStart;
          }
          else
          {
            this.startLenght = this.lengthenStart - this.shStart - this.bStart - (this.flangeStart * 0);
          }

          if(isLengtheningSetEndAsTrue)
          {
            this.endLenght = this.lengthenEnd;
          }
          else
          {
            this.endLenght = this.lengthenEnd - this.shEnd - this.bEnd - (this.flangeEnd * 0);
          }
        }
        else
        {
          // General rule: extension equals lengthen minus Sh, minus B, minus half the flange. For
          // example, lengthen 0.5, Sh 0.1, B 0.05 and flange 0.2 give 0.5 - 0.1 - 0.05 - 0.1 =
          // 0.25.
          this.startLenght = this.lengthenStart - this.shStart - this.bStart - this.flangeStart;
          this.endLenght = this.lengthenEnd - this.shEnd - this.bEnd - this.flangeEnd;
        }

        // A curve that is not a Line reaches LengthenLine as null through the as-cast. Whatever
        // that causes is caught below, and the lengthened fields keep their previous values.
        if(this.CurveOfInstance != null)
        {
          // Computed arithmetically from the original curve length. For example, a curve of 3.0
          // with 0.25 added at each end gives 3.5.
          this.memberLenght = this.CurveOfInstance.Length + this.startLenght + this.endLenght;
          this.LenghtenedLine = LineUtils.LengthenLine((this.CurveOfInstance as Line), this.startLenght, this.endLenght);
          this.LenghtenedStartPoint = CurveUtils.GetEndPoint(LenghtenedLine, 0);
          this.LenghtenedEndPoint = CurveUtils.GetEndPoint(LenghtenedLine, 1);
          // Measured as the straight distance between the two lengthened end points, separately
          // from memberLenght above.
          this.LenghtenedLenght = LenghtenedStartPoint.DistanceTo(LenghtenedEndPoint);
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Returns list of cnc codes. Like notches holes etc.
    /// </summary>
    /// <param name="GetCncCommandInfo">Function that gets command configuration by ID</param>
    /// <param name="connectedMember">Connected CNC Element to this connection</param>
    /// <param name="distanceFromStartAPI">Distance from start API to cnc mark from Family File Calculation dynamo</param>
    /// <returns>Returns list of cnc codes. First item is distance from start of this element, second command code </returns>
    public List<Tuple<double, string>> GetCncCommandCodes(
      Func<NordeMex.ElementExtentions.StorageClasses.CNC.DataClasses.CncCommand, DataClasses.CncCommandInfo> GetCncCommandInfo,
      CNCElement connectedMember,
      double distanceFromStartAPI,
      double lenthenedLength,
      XYZ lengthenedSp,
      XYZ lengthenedEp,
      double notchOffset,
      double lipCutOffset,
      XYZ LeftDirection)
    {
      // Entries are collected across all branches, sorted by distance, then stripped of any entry
      // whose code is blank before the method returns.
      List<Tuple<double, string>> result = new List<Tuple<double, string>>();
      // If anything throws, the sort below is skipped, so the partial list returns in insertion
      // order. The blank-code filter after the catch still runs.
      try
      {
        // A typed connection yields commands from the connection type. NONE means the connected
        // member carries its own command or external code, which is placed directly.
        if(connectedMember.TypeOfConnection != DataClasses.Connections.CncConnectionType.NONE)
        {
          // A member typed as a stud in a stud-to-stud connection counts as vertical only if its
          // curve runs along Z in either direction. Otherwise it is treated as non-vertical and
          // flagged as crossing middle to middle. That flag later lets the plate rules for swage,
          // lip cut and notch apply to it.
          bool isIntersectingMidleWithMiddle = false;
          bool isMemberVerticalStud = CNCElementTypeUtils.IsStud(this.MemberType);

          if(CncConnectionTypeUtils.IsStudWithStudConnection(connectedMember.TypeOfConnection))
          {
            if(isMemberVerticalStud != false)
            {
              var vct = VectorUtils.GetVectorOfCurve(this.CurveOfInstance);
              var status = VectorUtils.IsVectorsEqualAnySide(vct, XYZ.BasisZ);

              if(status == false)
              {
                isMemberVerticalStud = false;
                isIntersectingMidleWithMiddle = true;
              }
            }
          }


          // The lookup receives the possibly downgraded vertical flag, this member, the connected
          // member and LeftDirection, and returns the commands to place for this connection.
          var cncCommandsFromConnection = CncConnectionTypeUtils.GetCncCommandsFromConnection(
            connectedMember.TypeOfConnection,
            isMemberVerticalStud,
            this,
            connectedMember,
            LeftDirection);

          foreach(var item in cncCommandsFromConnection)
          {
            // The info is fetched for every command, but only the five commands with cases below
            // add entries. Any other command is ignored.
            var currentCommandInfo = GetCncCommandInfo(item);

            switch(item)
            {
              case DataClasses.CncCommand.Dimple:
                {
                  if(CncConnectionTypeUtils.IsEndToEndOnSameLineConnection(connectedMember.TypeOfConnection))
                  {
                    // For end-to-end joints on one line, the dimple sits at this fixed inset from
                    // whichever lengthened end is nearer the connection point. With a lengthened
                    // length of 10, the far-end entry lands at 10 - D.
                    var D = 0.164041995;

                    if(lengthenedSp.DistanceTo(connectedMember.PointOfInstance) < lengthenedEp.DistanceTo(connectedMember.PointOfInstance))
                    {
                      result.Add(new Tuple<double, string>(D, currentCommandInfo.CommandCode));

                      // A command whose code is SCREW_COUNT gets a second, identical entry at the
                      // same distance.
                      if(currentCommandInfo.CommandCode == "SCREW_COUNT")
                      {
                        result.Add(new Tuple<double, string>(D, currentCommandInfo.CommandCode));
                      }
                    }
                    else
                    {
                      result.Add(new Tuple<double, string>(lenthenedLength - D, currentCommandInfo.CommandCode));

                      if(currentCommandInfo.CommandCode == "SCREW_COUNT")
                      {
                        result.Add(new Tuple<double, string>(lenthenedLength - D, currentCommandInfo.CommandCode));
                      }
                    }
                  }
                  else if(distanceFromStartAPI.IsDoublesEqual(0) == false &&
                     distanceFromStartAPI.IsDoublesEqual(lenthenedLength) == false)
                  {
                    result.Add(new Tuple<double, string>(distanceFromStartAPI, currentCommandInfo.CommandCode));
                  }
                }
                break;

              case DataClasses.CncCommand.Swage:
                {
                  // A start/end swage survives only when every test passes: an end-point-to-middle
                  // connection, a vertical stud, a stud start/end swage type, and the connection
                  // point closer to this member's lengthened end than to either end of the
                  // connected member's curve.
                  bool isStartEndConnection = CncConnectionTypeUtils.IsEndPointToMiddleConnection(connectedMember.TypeOfConnection);
                  if(isStartEndConnection == true)
                  {
                    if(isMemberVerticalStud == false)
                    {
                      isStartEndConnection = false;
                    }
                  }

                  if(isStartEndConnection == true)
                  {
                    if(CncConnectionTypeUtils.IsStudStartEndSwageConnection(connectedMember.TypeOfConnection))
                    {
                      // For example, if the nearest lengthened end of this member is 0.02 from the
                      // point and the connected member's nearest curve end is 1.5 away, 0.02 < 1.5
                      // and the swage stays end-anchored.
                      var distanceToStart = (new List<double>() {
                          lengthenedSp.DistanceTo(connectedMember.PointOfInstance),
                          lengthenedEp.DistanceTo(connectedMember.PointOfInstance) }).Min();

                      var distanceTostartEnd = (new List<double>() {
                          CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 0).DistanceTo(connectedMember.PointOfInstance),
                          CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 1).DistanceTo(connectedMember.PointOfInstance)}).Min();

                      if(distanceToStart >= distanceTostartEnd)
                      {
                        isStartEndConnection = false;
                      }

                    }
                    else
                    {
                      isStartEndConnection = false;
                    }
                  }


                  // Swages are anchored at an end for end-to-end joints, for a surviving start/end
                  // connection, or for a plate swage connection on a plate or middle-crossing
                  // member. Every other case is placed around the crossing point by
                  // AddAndIfNeededRecalulateSwage.
                  if(
                     CncConnectionTypeUtils.IsEndToEndConnection(connectedMember.TypeOfConnection) ||
                     isStartEndConnection ||
                     (
                     CncConnectionTypeUtils.IsPlateSwageConnection(connectedMember.TypeOfConnection) &&
                     (CNCElementTypeUtils.IsPlate(this.MemberType) || isIntersectingMidleWithMiddle == true)
                     )
                     )
                  {
                    // The nearer lengthened end decides the anchor: DimensionFromStartEnd from the
                    // start, or measured back from the far end. With a length of 10 and a
                    // dimension of 0.3, that gives 0.3 or 9.7.
                    if(lengthenedSp.DistanceTo(connectedMember.PointOfInstance) < lengthenedEp.DistanceTo(connectedMember.PointOfInstance))
                    {
                      AddAndIfNeededRecalulateAtEndSwage(
    currentCommandInfo.DimensionFromStartEnd,
    distanceFromStartAPI,
    result,
    currentCommandInfo,
    connectedMember,
    this,
    true,
    lenthenedLength);
                    }
                    else
                    {
                      AddAndIfNeededRecalulateAtEndSwage(
    lenthenedLength - currentCommandInfo.DimensionFromStartEnd,
    distanceFromStartAPI,
    result,
    currentCommandInfo,
    connectedMember,
    this,
    false,
    lenthenedLength);
                    }
                  }
                  else
                  {
                    AddAndIfNeededRecalulateSwage(
                      distanceFromStartAPI,
                      result,
                      currentCommandInfo,
                      connectedMember,
                      this
                      );
                  }
                }
                break;

              case DataClasses.CncCommand.End_Truss:
                {
                  // End_Truss adds nothing when both this member's slope and the connected
                  // member's slope are multiples of 90 degrees.
                  if(IsConnectionPerpendicullar(connectedMember) == false)
                  {
                    // End-anchored placement applies to end-to-end joints, to end-point-to-middle
                    // joints on a vertical stud, and to plate end-to-middle joints on a
                    // non-vertical member. Any other connection places the command at the API
                    // distance.
                    if(CncConnectionTypeUtils.IsEndToEndConnection(connectedMember.TypeOfConnection) ||
                       (
                          CncConnectionTypeUtils.IsEndPointToMiddleConnection(connectedMember.TypeOfConnection)
                          && isMemberVerticalStud != false
                       )
                       ||
                       (
                          CncConnectionTypeUtils.IsPlateEndToMiddleConnection(connectedMember.TypeOfConnection)
                          && isMemberVerticalStud == false
                       ))
                    {
                      if(lengthenedSp.DistanceTo(connectedMember.PointOfInstance) < lengthenedEp.DistanceTo(connectedMember.PointOfInstance))
                      {
                        result.Add(new Tuple<double, string>(currentCommandInfo.DimensionFromStartEnd, currentCommandInfo.CommandCode));

                      }
                      else
                      {
                        result.Add(new Tuple<double, string>(lenthenedLength - currentCommandInfo.DimensionFromStartEnd, currentCommandInfo.CommandCode));
                      }
                    }
                    else
                    {
                      result.Add(new Tuple<double, string>(distanceFromStartAPI, currentCommandInfo.CommandCode));
                    }
                  }
                }
                break;
              case DataClasses.CncCommand.Lip_Cut:
                {
                  // Lip cuts follow the same end-or-middle split as swages. The end rule applies
                  // to end-to-end joints and to plate lip-cut connections on a plate or
                  // middle-crossing member. The middle rule is shifted by lipCutOffset.
                  if(CncConnectionTypeUtils.IsEndToEndConnection(connectedMember.TypeOfConnection) ||
                     (CncConnectionTypeUtils.IsPlateLipCutStartendConnection(connectedMember.TypeOfConnection) &&
                     (CNCElementTypeUtils.IsPlate(this.MemberType) || isIntersectingMidleWithMiddle == true)
                     )
                  )
                  {
                    if(lengthenedSp.DistanceTo(connectedMember.PointOfInstance) < lengthenedEp.DistanceTo(connectedMember.PointOfInstance))
                    {

                      AddAndIfNeededRecalulateAtEnd(
                        currentCommandInfo.DimensionFromStartEnd,
                        distanceFromStartAPI,
                        lipCutOffset,
                        result,
                        currentCommandInfo,
                        connectedMember,
                        this,
                        true,
                        lenthenedLength,
                        LeftDirection);
                    }
                    else
                    {
                      AddAndIfNeededRecalulateAtEnd(
                        lenthenedLength - currentCommandInfo.DimensionFromStartEnd,
                        distanceFromStartAPI,
                        lipCutOffset,
                        result,
                        currentCommandInfo,
                        connectedMember,
                        this,
                        false,
                        lenthenedLength,
                        LeftDirection);
                    }
                  }
                  else
                  {
                    AddAndIfNeededRecalulate(
                      distanceFromStartAPI,
                      lipCutOffset,
                      result,
                      currentCommandInfo,
                      connectedMember,
                      this,
                      LeftDirection
                      );
                  }
                }
                break;
              case DataClasses.CncCommand.Notch:
                {
                  // Notches use end placement for end-to-end joints. They also use it for
                  // end-point-to-middle joints on a non-plate member that is not crossing middle
                  // to middle, and for plate start-notch connections on a plate or middle-crossing
                  // member. Otherwise they go to the middle rule shifted by notchOffset.
                  if(CncConnectionTypeUtils.IsEndToEndConnection(connectedMember.TypeOfConnection) ||
                    (
                      CncConnectionTypeUtils.IsEndPointToMiddleConnection(connectedMember.TypeOfConnection) &&
                      !CNCElementTypeUtils.IsPlate(this.MemberType) &&
                      isIntersectingMidleWithMiddle == false
                    )
                    || 

                    (
                      CncConnectionTypeUtils.IsEndPointToMiddleConnection(connectedMember.TypeOfConnection) && 
                      CncConnectionTypeUtils.IsPlateStartNotchConnection(connectedMember.TypeOfConnection) &&
                      (CNCElementTypeUtils.IsPlate(this.MemberType) || isIntersectingMidleWithMiddle == true
                      )
                    )
                  )
                  {
                    if(lengthenedSp.DistanceTo(connectedMember.PointOfInstance) < lengthenedEp.DistanceTo(connectedMember.PointOfInstance))
                    {
                      AddAndIfNeededRecalulateAtEnd(
                        currentCommandInfo.DimensionFromStartEnd,
                        distanceFromStartAPI,
                        notchOffset,
                        result,
                        currentCommandInfo,
                        connectedMember,
                        this,
                        true,
                        lenthenedLength,
                        LeftDirection);
                    }
                    else
                    {
                      AddAndIfNeededRecalulateAtEnd(
                        lenthenedLength - currentCommandInfo.DimensionFromStartEnd,
                        distanceFromStartAPI,
                        notchOffset,
                        result,
                        currentCommandInfo,
                        connectedMember,
                        this,
                        false,
                        lenthenedLength,
                        LeftDirection);
                    }
                  }
                  else
                  {
                    AddAndIfNeededRecalulate(
                      distanceFromStartAPI,
                      notchOffset,
                      result,
                      currentCommandInfo,
                      connectedMember,
                      this,
                      LeftDirection
                      );
                  }
                }
                break;
            }
          }
        }
        else
        {
          // Returns the connected member's own command code if it has one, otherwise its external
          // code, otherwise an empty string. An empty string adds nothing.
          var cncCommandString = connectedMember.GetCncCommandCode(GetCncCommandInfo);

          if(string.IsNullOrWhiteSpace(cncCommandString) == false)
          {
            // With a command of its own, the entry goes at the API distance, except that a dimple
            // exactly at either end is dropped.
            if(connectedMember.CncCommandForCode != DataClasses.CncCommand.NONE)
            {
              var addCNCCommand = true;

              if(connectedMember.CncCommandForCode == CncCommand.Dimple)
              {
                if(distanceFromStartAPI.IsDoublesEqual(0) ||
                   distanceFromStartAPI.IsDoublesEqual(lenthenedLength))
                {
                  addCNCCommand = false;
                }
              }

              if(addCNCCommand)
              {
                result.Add(new Tuple<double, string>(distanceFromStartAPI, cncCommandString));
              }
            }
            else
            {
              // With only an external code, the connected member's direction is flipped to agree
              // with this member's facing. The entry is then shifted by notchOffset toward that
              // direction along the member. For example, API 2.0 with offset 0.1 gives 2.1 when
              // the directions agree and 1.9 when they do not.
              var currentMemberInstanceFacing = this.InstanceElement.FacingOrientation;
              var currentMemberInstanceVector = VectorUtils.GetVectorOfCurve(this.CurveOfInstance);                   //main vector
              var connectedMemberInstanceVector = VectorUtils.GetVectorOfCurve(connectedMember.CurveOfInstance);      // connection element vector 
              var dotproduct = currentMemberInstanceFacing.DotProduct(connectedMemberInstanceVector);                 // is vectors pointing same directions?
              if(dotproduct < 0)
                connectedMemberInstanceVector = connectedMemberInstanceVector.Negate();                               // flip direction

              if(currentMemberInstanceVector.DotProduct(connectedMemberInstanceVector) > 0)
              {
                result.Add(new Tuple<double, string>(distanceFromStartAPI + notchOffset, cncCommandString));
              }
              else
              {
                result.Add(new Tuple<double, string>(distanceFromStartAPI - notchOffset, cncCommandString));
              }
            }
          }
        }

        // Sorting by distance only; entries with equal distances keep their insertion order, since
        // OrderBy is stable.
        result = result.OrderBy(x => x.Item1).ToList();
      }
      catch
      {
      }

      // Also removes entries produced from command infos whose CommandCode is blank.
      result.RemoveAll(x => string.IsNullOrWhiteSpace(x.Item2));

      return result;
    }

    /// <summary>
    /// Places an end-anchored notch or lip cut. distanceFromEndCalculated is the target measured
    /// from the nearer end. For an angled connection, the zone cut by the connected member is
    /// measured from the API distance. If that zone reaches further than one command length from
    /// the end, an inner command is added, plus evenly spaced fill-ins between it and the end
    /// command.
    /// </summary>
    private static void AddAndIfNeededRecalulateAtEnd(double distanceFromEndCalculated,
                                                  double distanceFromStartAPI,
                                                  double lipCutOffset,
                                                  List<Tuple<double, string>> result,
                                                  DataClasses.CncCommandInfo commandConfig,
                                                  CNCElement connectedMember,
                                                  CNCElement member,
                                                  bool connectionOnStartPoint,
                                                  double lenthenedLength,
                                                  XYZ LeftDirection
      )
    {
      bool couldNotFitSingleItem = false;

      // A perpendicular connection skips the zone calculation and goes straight to the single end
      // command below, with tolerance applied.
      if(AngleUtils.IsAnglePerpendicular(connectedMember.Slope) == false)
      {
        // The stored Slope only gates this branch. The angle actually used is the smaller angle
        // between the two members' location lines.
        double connectedMemberSlopeForCalculations = Math.Abs(connectedMember.Slope);
        connectedMemberSlopeForCalculations = Math.Abs(AngleUtils.GetMinAngle(LocationUtils.GetVectorOfElementLocationLine(member.InstanceElement),
          LocationUtils.GetVectorOfElementLocationLine(connectedMember.InstanceElement)));


        double slopeFromTFAddition = GetSlopeFromTFAddition(connectedMember, member, LeftDirection);      // returns angle from 0 - 360 to tf

        bool isLeftEnd = false;
        bool isRightEnd = false;

        if((slopeFromTFAddition) > Math.PI)
        {
          isLeftEnd = true;
        }
        else
        {
          isRightEnd = true;
        }

        if(commandConfig.Command == DataClasses.CncCommand.Lip_Cut)
        {
          isLeftEnd = !isLeftEnd;
          isRightEnd = !isRightEnd;
        }



        // For example, an angle of 120 degrees becomes 60, so the tangent and sine below stay
        // positive.
        if(connectedMemberSlopeForCalculations > Math.PI / 2)
        {
          connectedMemberSlopeForCalculations = Math.PI - connectedMemberSlopeForCalculations;         //rounding at 90 deg
        }

        double firstCommandOffsetLeft = 0;
        double firstCommandOffsetRight = 0;


        // This member's own offset, Face Offset for notches and Cut Offset otherwise, is projected
        // along the joint by dividing by the tangent. An offset of 0.1 at 45 degrees stays 0.1.
        if(commandConfig.Command == DataClasses.CncCommand.Notch)
        {
          firstCommandOffsetLeft = ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(member.InstanceElement, "Face Offset");
        }
        else
        {
          firstCommandOffsetLeft = ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(member.InstanceElement, "Cut Offset");
        }

        firstCommandOffsetLeft = firstCommandOffsetLeft / Math.Tan(connectedMemberSlopeForCalculations);

        // The connected member's offset is chosen by direction. Cut Offset is used when the side
        // vector points against its facing, otherwise Face Offset, and either is divided by the
        // sine. The side vector is VectorFromConnection, or this member's location direction when
        // that is null. For example, 0.1 at 30 degrees gives 0.2.
        if(connectedMember.VectorFromConnection != null)                                                                             // check is subbeam or it connected one
        {
          if(connectedMember.IsIntersectingEndWithOther == true)
          {
            if(connectedMember.VectorFromConnection.DotProduct(connectedMember.InstanceElement.FacingOrientation) < 0)
            {
              firstCommandOffsetRight = ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(connectedMember.InstanceElement, "Cut Offset") / Math.Sin(connectedMemberSlopeForCalculations);
            }
            else
            {
              firstCommandOffsetRight = ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(connectedMember.InstanceElement, "Face Offset") / Math.Sin(connectedMemberSlopeForCalculations);
            }
          }
          else if(connectedMember.VectorFromConnection.DotProduct(connectedMember.InstanceElement.FacingOrientation) < 0)
          {
            firstCommandOffsetRight = ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(connectedMember.InstanceElement, "Cut Offset") / Math.Sin(connectedMemberSlopeForCalculations);
          }
          else
          {
            firstCommandOffsetRight = ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(connectedMember.InstanceElement, "Face Offset") / Math.Sin(connectedMemberSlopeForCalculations);
          }
        }
        else if(LocationUtils.GetVectorOfElementLocationLine(member.InstanceElement).DotProduct(connectedMember.InstanceElement.FacingOrientation) < 0)
        {
          firstCommandOffsetRight = ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(connectedMember.InstanceElement, "Cut Offset") / Math.Sin(connectedMemberSlopeForCalculations);


        }
        else
        {
          firstCommandOffsetRight = ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(connectedMember.InstanceElement, "Face Offset") / Math.Sin(connectedMemberSlopeForCalculations);
        }


        double secondCommandOffset = 0;

        // The pointing test is inverted for a connection at the far end, so that one formula
        // covers both ends.
        bool pointingInCorrectDirection = LocationUtils.GetVectorOfElementLocationLine(connectedMember.InstanceElement)                   //pointing directions check
                                    .DotProduct(member.InstanceElement.FacingOrientation) < 0;

        if(connectionOnStartPoint == false)
        {
          pointingInCorrectDirection = !pointingInCorrectDirection;
        }

        // Notch and lip cut swap formulas. One adds the two offsets; the other takes their
        // difference plus this type's tf parameter divided by the tangent.
        if(pointingInCorrectDirection)
        {
          if(commandConfig.Command == DataClasses.CncCommand.Notch)
          {
            secondCommandOffset = firstCommandOffsetRight - firstCommandOffsetLeft + ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(member.InstanceElement.Symbol, "tf") / Math.Tan(connectedMemberSlopeForCalculations);
          }
          else
          {
            secondCommandOffset = firstCommandOffsetRight + firstCommandOffsetLeft;
          }
        }
        else
        {
          if(commandConfig.Command == DataClasses.CncCommand.Notch)
          {
            secondCommandOffset = firstCommandOffsetRight + firstCommandOffsetLeft;
          }
          else
          {
            secondCommandOffset = firstCommandOffsetRight - firstCommandOffsetLeft + ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(member.InstanceElement.Symbol, "tf") / Math.Tan(connectedMemberSlopeForCalculations);
          }
        }
        double distanceFromStartOrEndCalculated = 0;

        // At the start end, the zone edge is the API distance plus the offset. For example, with
        // API 0.5, offset 0.4 and length 0.6, the edge is 0.9 > 0.6, so the inner command moves
        // back half a length to 0.6.
        if(connectionOnStartPoint)
        {
          distanceFromStartOrEndCalculated = distanceFromStartAPI + secondCommandOffset;
          couldNotFitSingleItem = distanceFromStartOrEndCalculated > commandConfig.CommandLength;

          if(couldNotFitSingleItem)
          {
            distanceFromStartOrEndCalculated = distanceFromStartOrEndCalculated - commandConfig.CommandLength / 2;
          }
        }
        else
        {
          // At the far end the logic mirrors: the edge is measured back from the API distance, and
          // the fit test uses the remaining length beyond it.
          distanceFromStartOrEndCalculated = distanceFromStartAPI - secondCommandOffset;
          var endOffset = lenthenedLength - (distanceFromStartOrEndCalculated);

          couldNotFitSingleItem = endOffset > commandConfig.CommandLength;

          if(couldNotFitSingleItem)
          {
            distanceFromStartOrEndCalculated = distanceFromStartOrEndCalculated + commandConfig.CommandLength / 2;
          }
        }

        // The tolerance pushes the inner command further from the end, so the cut covers slightly
        // more than the computed zone.
        if(couldNotFitSingleItem == true)
        {
          if(connectionOnStartPoint)
          {
            distanceFromStartOrEndCalculated += commandConfig.CommandTolerance;
          }
          else
          {
            distanceFromStartOrEndCalculated -= commandConfig.CommandTolerance;
          }

          result.Add(new Tuple<double, string>(distanceFromStartOrEndCalculated, commandConfig.CommandCode));

          // Fill-ins start from whichever of the two commands is nearer the start. For example, a
          // span of 2.0 with length 0.6 gives ceil(1.4 / 0.6) = 3 fill-ins spaced 2.0 / 4 = 0.5
          // apart.
          if(Math.Abs(distanceFromStartOrEndCalculated - distanceFromEndCalculated) > commandConfig.CommandLength)
          {
            var lenthOfLap = Math.Abs(distanceFromStartOrEndCalculated - distanceFromEndCalculated) - commandConfig.CommandLength;
            var lapCount = (int)Math.Ceiling(lenthOfLap / commandConfig.CommandLength);
            var distanceFromOfLap = Math.Abs(distanceFromStartOrEndCalculated - distanceFromEndCalculated);
            var avarageDIstanceFromOfLap = distanceFromOfLap / (lapCount + 1);
            var lastItemInLap = distanceFromStartOrEndCalculated;

            if(distanceFromEndCalculated < distanceFromStartOrEndCalculated)
            {
              lastItemInLap = distanceFromEndCalculated;
            }

            for(int i = 0; i < lapCount; i++)
            {
              lastItemInLap += avarageDIstanceFromOfLap;

              result.Add(new Tuple<double, string>(lastItemInLap, commandConfig.CommandCode));
            }
          }
        }

      }

      // If an inner command was added, the end command sits exactly at its target. Otherwise it
      // alone gets the tolerance, shifted inward from whichever end it belongs to.
      if(couldNotFitSingleItem == true)
      {
        result.Add(new Tuple<double, string>(distanceFromEndCalculated, commandConfig.CommandCode));
      }
      else
      {
        if(connectionOnStartPoint)
        {
          result.Add(new Tuple<double, string>(distanceFromEndCalculated + commandConfig.CommandTolerance, commandConfig.CommandCode));
        }
        else
        {
          result.Add(new Tuple<double, string>(distanceFromEndCalculated - commandConfig.CommandTolerance, commandConfig.CommandCode));
        }
      }
    }

    /// <summary>
    /// Same end-anchored layout as AddAndIfNeededRecalulateAtEnd, but the zone depth comes from the
    /// geometry in CalculateDistanceFromConnection instead of from offset parameters. Any exception
    /// discards the rest of the method, so the end command may be missing from the list.
    /// </summary>
    private static void AddAndIfNeededRecalulateAtEndSwage(double distanceFromEndCalculated,
                                                  double distanceFromStartAPI,
                                                  List<Tuple<double, string>> result,
                                                  DataClasses.CncCommandInfo commandConfig,
                                                  CNCElement connectedMember,
                                                  CNCElement member,
                                                  bool connectionOnStartPoint,
                                                  double lenthenedLength
      )
    {
      try
      {
        bool couldNotFitSingleItem = false;

        if(AngleUtils.IsAnglePerpendicular(connectedMember.Slope) == false)
        {
          Line memberCurveOfInstance = member.CurveOfInstance as Line;
          Line connectedMemberCurveOfInstance = connectedMember.CurveOfInstance as Line;

          // Both curves are cast to Line. The returned depth is measured along this member from
          // the connection corner.
          double sqareCornerToSqare = CalculateDistanceFromConnection(connectedMember, member, memberCurveOfInstance, connectedMemberCurveOfInstance);

          double distanceFromStartOrEndCalculated = 0;

          if(connectionOnStartPoint)
          {
            distanceFromStartOrEndCalculated = distanceFromStartAPI + sqareCornerToSqare;
            couldNotFitSingleItem = distanceFromStartOrEndCalculated > commandConfig.CommandLength;

            if(couldNotFitSingleItem)
            {
              distanceFromStartOrEndCalculated = distanceFromStartOrEndCalculated - commandConfig.CommandLength / 2;
            }
          }
          else
          {
            distanceFromStartOrEndCalculated = distanceFromStartAPI - sqareCornerToSqare;
            var endOffset = lenthenedLength - (distanceFromStartOrEndCalculated);

            couldNotFitSingleItem = endOffset > commandConfig.CommandLength;

            if(couldNotFitSingleItem)
            {
              distanceFromStartOrEndCalculated = distanceFromStartOrEndCalculated + commandConfig.CommandLength / 2;
            }
          }

          if(couldNotFitSingleItem == true)
          {
            if(connectionOnStartPoint)
            {
              distanceFromStartOrEndCalculated += commandConfig.CommandTolerance;
            }
            else
            {
              distanceFromStartOrEndCalculated -= commandConfig.CommandTolerance;
            }

            result.Add(new Tuple<double, string>(distanceFromStartOrEndCalculated, commandConfig.CommandCode));

            if(Math.Abs(distanceFromStartOrEndCalculated - distanceFromEndCalculated) > commandConfig.CommandLength)   //should do lap
            {
              var lenthOfLap = Math.Abs(distanceFromStartOrEndCalculated - distanceFromEndCalculated) - commandConfig.CommandLength;
              var lapCount = (int)Math.Ceiling(lenthOfLap / commandConfig.CommandLength);
              // Spacing divides the whole span into lapCount + 1 equal steps. With span 10
              // and length 3, the steps are 10 / 4 = 2.5.
              var avarageDIstanceFromOfLap = Math.Abs(distanceFromStartOrEndCalculated - distanceFromEndCalculated) / (lapCount + 1);
              var lastItemInLap = distanceFromStartOrEndCalculated;

              if(distanceFromEndCalculated < distanceFromStartOrEndCalculated)
              {
                lastItemInLap = distanceFromEndCalculated;
              }

              for(int i = 0; i < lapCount; i++)
              {
                lastItemInLap += avarageDIstanceFromOfLap;

                result.Add(new Tuple<double, string>(lastItemInLap, commandConfig.CommandCode));
              }
            }
          }
        }


        // As in the non-swage version, the end command gets the tolerance only when it is the sole
        // command.
        if(couldNotFitSingleItem == true)
        {
          result.Add(new Tuple<double, string>(distanceFromEndCalculated, commandConfig.CommandCode));
        }
        else
        {
          if(connectionOnStartPoint)
          {
            result.Add(new Tuple<double, string>(distanceFromEndCalculated + commandConfig.CommandTolerance, commandConfig.CommandCode));
          }
          else
          {
            result.Add(new Tuple<double, string>(distanceFromEndCalculated - commandConfig.CommandTolerance, commandConfig.CommandCode));
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Projects both lines onto their common plane and takes each member's relevant offset. It then
    /// solves the triangle they form at the joint. The result simplifies to (connected offset +
    /// member offset × cos θ) / sin θ. For example, offsets of 0.1 and 0.1 at 60 degrees give (0.1
    /// + 0.05) / 0.866, about 0.173.
    /// </summary>
    private static double CalculateDistanceFromConnection(CNCElement connectedMember, CNCElement member, Line memberCurveOfInstance, Line connectedMemberCurveOfInstance)
    {
      double connectedMemberSlopeForCalculations = Math.Abs(connectedMember.Slope);
      double angle = connectedMemberSlopeForCalculations;

      var memberLocationCenterPoint = 0d;
      var memberLegl2 = 0d;

      // The plane passes through this member's midpoint, and its normal is the cross product of
      // the two directions.
      XYZ memberMiddlePoint = CurveUtils.GetMiddlePointOfCurve(memberCurveOfInstance);

      XYZ connectedMemberMiddlePoint = CurveUtils.GetMiddlePointOfCurve((connectedMemberCurveOfInstance as Curve));

      XYZ memberVector = VectorUtils.GetVectorOfCurve(memberCurveOfInstance);

      XYZ connectedMemberVector = VectorUtils.GetVectorOfCurve(connectedMemberCurveOfInstance);

      angle = AngleUtils.GetMinAngle(memberVector, connectedMemberVector);

      XYZ normalVector = memberVector.CrossProduct(connectedMemberVector);//take vector 3 and vector 1 and cross out to find normal to split face

      Plane plane = new Plane(normalVector, memberMiddlePoint);   //make plane

      Line projection1 = ProjectionUtils.LineProjectationOnPlane(plane, memberCurveOfInstance);   //project Vector 1 to plane
      Line projection2 = ProjectionUtils.LineProjectationOnPlane(plane, connectedMemberCurveOfInstance);  // project vector 2 to plane

      projection2 = LineUtils.MakeLineUnbound(projection2);
      Line projection1_unbounded = LineUtils.MakeLineUnbound(projection1);

      // This member's leg: Face Offset when its facing ray meets the connected member's projected
      // line, Cut Offset otherwise.
      memberLegl2 = GetMemberOffsetPointingToMinSlope(member, memberMiddlePoint, plane, projection2);

      // The connected member's reference point is moved to the point returned by
      // GetMidPointOfConnectedMember before its own offset is tested.
      connectedMemberMiddlePoint = GetMidPointOfConnectedMember(
          connectedMember,
          member,
          projection2,
          connectedMember.PointOfInstance,
          memberCurveOfInstance,
          connectedMemberCurveOfInstance);

      memberLocationCenterPoint = GetMemberOffsetPointingToMinSlope(connectedMember, connectedMemberMiddlePoint, plane, projection1_unbounded);

      // Angle between the member and the line from the joint corner, found from the triangle with
      // sides memberLegl2 and memberLocationCenterPoint around angle θ.
      double memberDeviationAngle = Math.Atan((memberLegl2 * Math.Sin(angle)) / (memberLocationCenterPoint + memberLegl2 * Math.Cos(angle)));

      double memberLegl1 = (memberLegl2 / Math.Tan(memberDeviationAngle));

      return memberLegl1;
    }

    /// <summary>
    /// Places a swage where the connected member crosses the middle of this one. Both members are
    /// split at the connection point, and the zone depth is computed on each side. If the two
    /// depths together exceed one command length, two commands plus fill-ins are placed; otherwise
    /// a single command goes at the API distance.
    /// </summary>
    private static void AddAndIfNeededRecalulateSwage(double distanceFromStartAPI,
                                                  List<Tuple<double, string>> result,
                                                  DataClasses.CncCommandInfo commandConfig,
                                                  CNCElement connectedMember,
                                                  CNCElement member
      )
    {
      try
      {
        if(AngleUtils.IsAnglePerpendicular(connectedMember.Slope) == false)
        {
          // The first pair of lines runs from each curve's endpoint 0 to the connection point. The
          // second pair, below, uses endpoint 1, giving the zone depth on the lower-distance side
          // and on the higher-distance side.
          Line memberLocationLine = LineUtils.NewLineBound(CurveUtils.GetEndPoint(member.CurveOfInstance, 0), connectedMember.PointOfInstance);
          Line connectedMemberLine = LineUtils.NewLineBound(connectedMember.PointOfInstance, CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 0));

          double sqareCornerToSqareLessThan = CalculateDistanceFromConnection(connectedMember, member, memberLocationLine, connectedMemberLine);

          memberLocationLine = LineUtils.NewLineBound(CurveUtils.GetEndPoint(member.CurveOfInstance, 1), connectedMember.PointOfInstance);
          connectedMemberLine = LineUtils.NewLineBound(connectedMember.PointOfInstance, CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 1));

          double sqareCornerToSqareMoreThan = CalculateDistanceFromConnection(connectedMember, member, memberLocationLine, connectedMemberLine);

          bool couldNotFitSingleItem = sqareCornerToSqareLessThan + sqareCornerToSqareMoreThan > commandConfig.CommandLength;

          if(couldNotFitSingleItem == true)
          {
            // Each outer command is pulled inward by half a length and pushed outward by the
            // tolerance. For example, with API 5, depths 0.4 and 0.5, tolerance 0.01 and length
            // 0.6, the commands land at 4.89 and 5.21.
            var firstCommand = distanceFromStartAPI - sqareCornerToSqareLessThan - commandConfig.CommandTolerance + commandConfig.CommandLength / 2;
            var secondCommand = distanceFromStartAPI + sqareCornerToSqareMoreThan + commandConfig.CommandTolerance - commandConfig.CommandLength / 2;

            result.Add(new Tuple<double, string>(firstCommand, commandConfig.CommandCode));
            result.Add(new Tuple<double, string>(secondCommand, commandConfig.CommandCode));

            if(Math.Abs(sqareCornerToSqareLessThan + sqareCornerToSqareMoreThan) > commandConfig.CommandLength) //should do lap
            {
              // When the two commands are closer than one length, the lap length is negative, and
              // Math.Ceiling rounds it to 0, so no fill-ins are added. In the example above, 0.32
              // - 0.6 gives 0 fill-ins.
              var lenthOfLap = Math.Abs(firstCommand - secondCommand) - commandConfig.CommandLength;
              var lapCount = (int)Math.Ceiling((lenthOfLap) / commandConfig.CommandLength);
              var distanceFromOfLap = Math.Abs(firstCommand - secondCommand);
              var avarageDIstanceFromOfLap = distanceFromOfLap / (lapCount + 1);
              var lastItemInLap = firstCommand;

              for(int i = 0; i < lapCount; i++)
              {
                lastItemInLap = lastItemInLap + avarageDIstanceFromOfLap;

                result.Add(new Tuple<double, string>(lastItemInLap, commandConfig.CommandCode));

              }
            }
          }
          else
          {
            result.Add(new Tuple<double, string>(distanceFromStartAPI, commandConfig.CommandCode));
          }
        }
        else
        {
          result.Add(new Tuple<double, string>(distanceFromStartAPI, commandConfig.CommandCode));
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Returns a point on the connected line a short step past the intersection along this member.
    /// The step is half of the connected curve's shorter end distance, or half of its length when
    /// the intersection lies on an end. For example, end distances of 0.4 and 2.0 give a step of
    /// 0.2.
    /// </summary>
    private static XYZ GetMidPointOfConnectedMember(CNCElement connectedMember, CNCElement member, Line connectedMemberLine, XYZ intersectionPoint, Line memberCurveOfInstance, Line connectedMemberCurveOfInstance)
    {
      double dist1 = intersectionPoint.DistanceTo(CurveUtils.GetEndPoint(connectedMemberCurveOfInstance, 0));
      double dist2 = intersectionPoint.DistanceTo(CurveUtils.GetEndPoint(connectedMemberCurveOfInstance, 1));

      double memberLocationHalfOfLenght = dist1 / 2;

      if(dist2 < dist1)
      {
        memberLocationHalfOfLenght = dist2 / 2;
      }

      if(DoubleUtilities.IsDoublesEqual(memberLocationHalfOfLenght, 0))
      {
        memberLocationHalfOfLenght = connectedMemberCurveOfInstance.Length / 2;
      }

      List<Tuple<double, int>> dataForSort = new List<Tuple<double, int>>();

      dataForSort.Add(new Tuple<double, int>(CurveUtils.GetEndPoint(memberCurveOfInstance, 0).DistanceTo(intersectionPoint), 0));
      dataForSort.Add(new Tuple<double, int>(CurveUtils.GetEndPoint(memberCurveOfInstance, 1).DistanceTo(intersectionPoint), 1));

      int closesItemIndex = dataForSort.OrderBy(x => x.Item1).First().Item2;

      // The direction runs from the end of this member nearer the intersection toward its other
      // end, so the step moves into the member.
      XYZ vector = VectorUtils.GetVector(CurveUtils.GetEndPoint(memberCurveOfInstance, closesItemIndex), CurveUtils.GetEndPoint(memberCurveOfInstance, (closesItemIndex + 1) % 2));

      XYZ locationHalfPoint = intersectionPoint + vector * memberLocationHalfOfLenght;

      return ProjectionUtils.GetPointProjected(connectedMemberLine, locationHalfPoint);
    }

    /// <summary>
    /// Chooses between Face Offset and Cut Offset depending on whether the member's facing ray,
    /// projected onto the plane, meets the given line. It returns 0 if anything throws.
    /// </summary>
    private static double GetMemberOffsetPointingToMinSlope(CNCElement member, XYZ midMember, Plane testPlane, Line connectedMemberLine)
    {
      double val = 0;

      try
      {
        // The line runs 9999 facing-vector lengths forward from the midpoint only, so an
        // intersection counts only on the facing side.
        var directionLineMemberLocation = LineUtils.NewLineBound(midMember, midMember + member.InstanceElement.FacingOrientation * 9999);

        directionLineMemberLocation = ProjectionUtils.LineProjectationOnPlane(testPlane, directionLineMemberLocation);

        var staticPositioninngLineMemberLocationProjection = LineUtils.MakeLineUnbound(connectedMemberLine);

        XYZ intersectionPoint = IntersectionUtils.GetCurvesIntersectionPoint(staticPositioninngLineMemberLocationProjection, directionLineMemberLocation);

        if(intersectionPoint != null)
        {
          val = ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(member.InstanceElement, "Face Offset");
        }
        else
        {
          val = ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(member.InstanceElement, "Cut Offset");
        }
      }
      catch
      {
      }

      return val;
    }

    /// <summary>
    /// Places a notch or lip cut around a middle crossing, shifted by lipCutOffset, which receives
    /// the notch or lip-cut offset passed by the caller. Each side's edge is the connected member's
    /// offset divided by the sine, minus half a command length. The tf depth is added on the left
    /// or right side.
    /// </summary>
    private static void AddAndIfNeededRecalulate(double distanceFromStartAPI,
                                              double lipCutOffset,
                                              List<Tuple<double, string>> result,
                                              DataClasses.CncCommandInfo commandConfig,
                                              CNCElement connectedMember,
                                              CNCElement member,
                                              Autodesk.Revit.DB.XYZ LeftDirection
      )
    {
      if(AngleUtils.IsAnglePerpendicular(connectedMember.Slope) == false)
      {
        double slopeFromTFAddition = GetSlopeFromTFAddition(connectedMember, member, LeftDirection);


        double connectedMemberSlopeForCalculations = Math.Abs(connectedMember.Slope);

        // The tf term uses the unfolded slope, and its absolute value is taken, so it stays
        // positive for slopes above 90 degrees.
        double internalFaceSizeHalf = ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(member.InstanceElement.Symbol, "tf") / Math.Tan(connectedMemberSlopeForCalculations);

        internalFaceSizeHalf = Math.Abs(internalFaceSizeHalf);

        bool isLeftEnd = false;
        bool isRightEnd = false;

        if((slopeFromTFAddition) > Math.PI)
        {
          isLeftEnd = true;
        }
        else
        {
          isRightEnd = true;
        }

        // For lip cuts the side receiving the tf depth is swapped, so they take it on the side
        // opposite to notches.
        if(commandConfig.Command == DataClasses.CncCommand.Lip_Cut)
        {
          isLeftEnd = !isLeftEnd;
          isRightEnd = !isRightEnd;
        }

        if(connectedMemberSlopeForCalculations > Math.PI / 2)
        {
          connectedMemberSlopeForCalculations = Math.PI - connectedMemberSlopeForCalculations;         //rounding at 90 deg
        }

        double firstCommandOffset = 0;
        double firstCommandOffset2 = 0;


        // Which of Face Offset and Cut Offset goes to each side depends on whether this member's
        // location line points against the connected member's facing.
        if(LocationUtils.GetVectorOfElementLocationLine(member.InstanceElement).DotProduct(connectedMember.InstanceElement.FacingOrientation) < 0)
        {
          firstCommandOffset = ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(connectedMember.InstanceElement, "Face Offset") / Math.Sin(connectedMemberSlopeForCalculations)
                              - commandConfig.CommandLength / 2;
          firstCommandOffset2 = ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(connectedMember.InstanceElement, "Cut Offset") / Math.Sin(connectedMemberSlopeForCalculations)
                              - commandConfig.CommandLength / 2;
        }
        else
        {
          firstCommandOffset = ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(connectedMember.InstanceElement, "Cut Offset") / Math.Sin(connectedMemberSlopeForCalculations)
                              - commandConfig.CommandLength / 2;
          firstCommandOffset2 = ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(connectedMember.InstanceElement, "Face Offset") / Math.Sin(connectedMemberSlopeForCalculations)
                              - commandConfig.CommandLength / 2;
        }

        if(isLeftEnd)
        {
          firstCommandOffset += internalFaceSizeHalf;
        }

        if(isRightEnd)
        {
          firstCommandOffset2 += internalFaceSizeHalf;
        }

        // For example, with API 3, lipCutOffset 0, both offsets 0.2 and tolerance 0, l1 is 2.8 and
        // l2 is 3.2.
        var l1Distance = distanceFromStartAPI + lipCutOffset - firstCommandOffset - commandConfig.CommandTolerance;
        var l2Distance = distanceFromStartAPI + lipCutOffset + firstCommandOffset2 + commandConfig.CommandTolerance;

        // The test simplifies to l2Distance > l1Distance. When it holds, both edges get commands;
        // when it fails, a single command is placed at their midpoint.
        if(l2Distance + commandConfig.CommandLength / 2 - (l1Distance - commandConfig.CommandLength / 2) > commandConfig.CommandLength)
        {
          result.Add(new Tuple<double, string>(l1Distance, commandConfig.CommandCode));
          result.Add(new Tuple<double, string>(l2Distance, commandConfig.CommandCode));

          if(Math.Abs(l1Distance - l2Distance) > commandConfig.CommandLength) //should do lap
          {
            var lenthOfLap = Math.Abs(l1Distance - l2Distance) - commandConfig.CommandLength;
            var lapCount = (int)Math.Ceiling(lenthOfLap / commandConfig.CommandLength);
            var distanceFromOfLap = Math.Abs(l1Distance - l2Distance);
            var avarageDIstanceFromOfLap = distanceFromOfLap / (lapCount + 1);
            var lastItemInLap = l1Distance;

            for(int i = 0; i < lapCount; i++)
            {
              lastItemInLap = lastItemInLap + avarageDIstanceFromOfLap;

              result.Add(new Tuple<double, string>(lastItemInLap, commandConfig.CommandCode));

            }
          }
        }
        else
        {
          result.Add(new Tuple<double, string>((l1Distance + l2Distance) / 2, commandConfig.CommandCode));
        }
      }
      else
      {
        // A perpendicular crossing needs no zone, so a single command is placed at the shifted API
        // distance.
        result.Add(new Tuple<double, string>(distanceFromStartAPI + lipCutOffset, commandConfig.CommandCode));
      }
    }


    /// <summary>
    /// Follows AddAndIfNeededRecalulate, with three differences. The command settings are local:
    /// length 1 and tolerance 0. One side's offset uses h, which is zero, in place of Face Offset.
    /// There is no lip-cut side swap.
    /// </summary>
    private static void AddAndIfNeededRecalulateExternalCNCCode(double distanceFromStartAPI,
                                              double lipCutOffset,
                                              List<Tuple<double, string>> result,
                                              CNCElement connectedMember,
                                              CNCElement member,
      XYZ LeftDirection)
    {
      var commandConfig = new CncCommandInfo();
      commandConfig.CommandTolerance = 0;
      commandConfig.CommandLength = 1;

      var h = 0.0;

      if(AngleUtils.IsAnglePerpendicular(connectedMember.Slope) == false)
      {
        double slopeFromTFAddition = GetSlopeFromTFAddition(connectedMember, member, LeftDirection);


        double connectedMemberSlopeForCalculations = Math.Abs(connectedMember.Slope);

        double internalFaceSizeHalf = ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(member.InstanceElement.Symbol, "tf") / Math.Tan(connectedMemberSlopeForCalculations);

        internalFaceSizeHalf = Math.Abs(internalFaceSizeHalf);

        bool isLeftEnd = false;
        bool isRightEnd = false;

        if((slopeFromTFAddition) > Math.PI)
        {
          isLeftEnd = true;
        }
        else
        {
          isRightEnd = true;
        }

        if(connectedMemberSlopeForCalculations > Math.PI / 2)
        {
          connectedMemberSlopeForCalculations = Math.PI - connectedMemberSlopeForCalculations;         //rounding at 90 deg
        }

        double firstCommandOffset = 0;
        double firstCommandOffset2 = 0;


        if(LocationUtils.GetVectorOfElementLocationLine(member.InstanceElement).DotProduct(connectedMember.InstanceElement.FacingOrientation) < 0)
        {
          firstCommandOffset = h / Math.Sin(connectedMemberSlopeForCalculations)
                              - commandConfig.CommandLength / 2;
          firstCommandOffset2 = ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(connectedMember.InstanceElement, "Cut Offset") / Math.Sin(connectedMemberSlopeForCalculations)
                              - commandConfig.CommandLength / 2;
        }
        else
        {
          firstCommandOffset = ParameterUtils.GetParameterValueInstaceOrTypeDoubleNotNulable(connectedMember.InstanceElement, "Cut Offset") / Math.Sin(connectedMemberSlopeForCalculations)
                              - commandConfig.CommandLength / 2;
          firstCommandOffset2 = h / Math.Sin(connectedMemberSlopeForCalculations)
                              - commandConfig.CommandLength / 2;
        }

        if(isLeftEnd)
        {
          firstCommandOffset += internalFaceSizeHalf;
        }

        if(isRightEnd)
        {
          firstCommandOffset2 += internalFaceSizeHalf;
        }

        var l1Distance = distanceFromStartAPI + lipCutOffset - firstCommandOffset - commandConfig.CommandTolerance;
        var l2Distance = distanceFromStartAPI + lipCutOffset + firstCommandOffset2 + commandConfig.CommandTolerance;

        if(l2Distance + commandConfig.CommandLength / 2 - (l1Distance - commandConfig.CommandLength / 2) > commandConfig.CommandLength)
        {
          result.Add(new Tuple<double, string>(l1Distance, commandConfig.CommandCode));
          result.Add(new Tuple<double, string>(l2Distance, commandConfig.CommandCode));

          if(Math.Abs(l1Distance - l2Distance) > commandConfig.CommandLength) //should do lap
          {
            var lenthOfLap = Math.Abs(l1Distance - l2Distance) - commandConfig.CommandLength;
            var lapCount = (int)Math.Ceiling(lenthOfLap / commandConfig.CommandLength);
            var distanceFromOfLap = Math.Abs(l1Distance - l2Distance);
            var avarageDIstanceFromOfLap = distanceFromOfLap / (lapCount + 1);
            var lastItemInLap = l1Distance;

            for(int i = 0; i < lapCount; i++)
            {
              lastItemInLap = lastItemInLap + avarageDIstanceFromOfLap;

              result.Add(new Tuple<double, string>(lastItemInLap, commandConfig.CommandCode));

            }
          }
        }
        else
        {
          result.Add(new Tuple<double, string>((l1Distance + l2Distance) / 2, commandConfig.CommandCode));
        }
      }
      else
      {
        result.Add(new Tuple<double, string>(distanceFromStartAPI + lipCutOffset, commandConfig.CommandCode));
      }
    }

    /// <summary>
    /// Measures the angle from this member's facing to the connected member's direction, taken
    /// around the horizontal axis LeftDirection × Z. AngleOnPlaneTo returns 0 to 2π, and callers
    /// treat values above π as the left side.
    /// </summary>
    private static double GetSlopeFromTFAddition(CNCElement connectedMember, CNCElement member, XYZ LeftDirection)
    {
      XYZ left = LeftDirection.CrossProduct(XYZ.BasisZ); //global left
      XYZ con1Vector = VectorUtils.GetVectorOfCurve(connectedMember.CurveOfInstance);
      var con1start = CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 0);
      var con1end = CurveUtils.GetEndPoint(connectedMember.CurveOfInstance, 1);

      // A sloped connected member is oriented to point upward. A level one is oriented to point
      // along LeftDirection, so the angle does not depend on how its curve was drawn.
      if(con1start.Z.IsDoublesEqual(con1end.Z) == false)
      {
        if(con1start.Z > con1end.Z)
          con1Vector = con1Vector.Negate();
      }
      else
      {
        if(LeftDirection.DotProduct(con1Vector) < 0)
          con1Vector = con1Vector.Negate();

      }

      return member.InstanceElement.FacingOrientation.AngleOnPlaneTo(con1Vector, left);
    }

    /// <summary>
    /// Returns the code of the member's own command first, then ExternalCommandCode, otherwise an
    /// empty string, including when the info lookup throws.
    /// </summary>
    public string GetCncCommandCode(Func<NordeMex.ElementExtentions.StorageClasses.CNC.DataClasses.CncCommand, DataClasses.CncCommandInfo> GetCncCommandInfo)
    {
      try
      {
        if(this.CncCommandForCode != CncCommand.NONE)
        {
          return GetCncCommandInfo(this.CncCommandForCode).CommandCode;
        }
        else if(!string.IsNullOrWhiteSpace(this.ExternalCommandCode))
        {
          return this.ExternalCommandCode;
        }
      }
      catch
      {
      }
      return "";
    }

    /// <summary>
    /// GetCncCommandCodes uses a true result to drop End_Truss for this connection entirely.
    /// </summary>
    private bool IsConnectionPerpendicullar(CNCElement connectedMember)
    {
      // Uses the remainder by 90°, so slopes within a small tolerance on either side of a
      // multiple of 90° count. Both members must pass the test.
      return (IsRightAngleMultiple(Slope) && IsRightAngleMultiple(connectedMember.Slope));
    }

    /// <summary>
    /// Negative angles work because the remainder keeps the sign and Abs removes it. For example,
    /// -π/2 leaves a remainder near 0, and π/2 - 0.0004 leaves a remainder within 0.001 of π/2;
    /// both return true.
    /// </summary>
    private static bool IsRightAngleMultiple(double angle)
    {
      double remainder = Math.Abs(angle % (Math.PI / 2));
      return remainder < 0.001 || (Math.PI / 2 - remainder) < 0.001;
    }
  }
}

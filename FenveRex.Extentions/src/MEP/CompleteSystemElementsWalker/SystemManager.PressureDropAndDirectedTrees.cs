/*
 * Computes pressure drops for pipe and duct fittings from a loss coefficient and the node's
 * velocity, and builds the directed trees of connected MEP elements that those calculations run
 * over. BuildLineTree creates the root, classifies the starting element as ducts or pipes, and
 * lets BuildSystemTree recurse along connectors whose flow directions match the walk, collecting
 * every accepted node in a flat list. That list then feeds SetLineDrop unless model-only selection
 * or design-point mode is requested. The fitting methods read a SystemTreeElement's connectors,
 * velocity, parent and children, and write PressureDrop back to the same node. When a node has no
 * velocity, the fallbacks climb to parents, descend to children, or follow connector references,
 * using the shared elementConnectors map when it holds entries.
 */
using FenveRex.NetworkLicense;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using SystemType = FenveRex.Extentions.MEP.SystemElementsWalker.SystemTypeEnumeration.SystemType;
using FenveRex.Extentions.MEP.SystemElementsWalker;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace FenveRex.Extentions.MEP.CompleteSystemElementsWalker
{
    public partial class SystemManager
    {
        /// <summary>
        /// Sets PressureDrop for a piping fitting node by picking a loss coefficient kT from the
        /// fitting's part type and scaling it by the velocity. Elements that are not family
        /// instances, and models that are not mechanical fittings, are left untouched. Any other
        /// part type keeps kT at 0 and so writes a pressure drop of 0.
        /// </summary>
        public void UpdatePressureDrop(SystemTreeElement te)
        {
            FamilyInstance mfi = te.Element as FamilyInstance;
            // Without both connectors the node is skipped and keeps its current PressureDrop.
            if (te.ConnectorIn == null || te.ConnectorOut == null) return;
            if (mfi != null)
            {
                Autodesk.Revit.DB.Mechanical.MechanicalFitting mf = mfi.MEPModel as Autodesk.Revit.DB.Mechanical.MechanicalFitting;
                PipingSystem pSystem = null;
                if (te.ConnectorIn != null)
                {
                    pSystem = te.ConnectorIn.MEPSystem as PipingSystem;
                }
                else
                {
                    pSystem = te.ConnectorOut.MEPSystem as PipingSystem;
                }
                // kT stays 0 unless the elbow, transition or tee branch below matches; these
                // branches test different part types, so at most one of them runs.
                double kT = 0;
                if (mf != null)
                {
                    if (mf.PartType == PartType.Elbow)
                    {
                        // Both size parameters must exist for the ratio bands to apply; if either
                        // is missing, the elbow gets a flat 0.7 instead.
                        Parameter centerRadius = mfi.GetParameter(SystemGlobalParameters.CenterRadius_ParameterName);
                        Parameter nominalDiameter = mfi.GetParameter(SystemGlobalParameters.NominalDiameter_ParameterName);
                        if (centerRadius != null && nominalDiameter != null)
                        {
                            // The ratio is multiplied by 10 and truncated to an int. For example,
                            // radius 0.4 and diameter 0.2 give 20, which falls in the third band.
                            int ratio = (int)(centerRadius.AsDouble() / nominalDiameter.AsDouble() * 10);
                            // The bands are tested in order and each later match overwrites kT. A
                            // ratio of exactly 7 passes the first two tests, so it ends at 0.35, not
                            // 1.0.
                            if (ratio <= 7)
                                kT = 1.0;
                            if (ratio >= 7 && ratio < 15)
                                kT = 0.35;
                            if (ratio >= 15 && ratio < 25)
                                kT = 0.2;
                            if (ratio >= 25)
                                kT = 0.15;
                        }
                        else
                        {
                            kT = 0.7;
                        }
                    }
                    if (mf.PartType == PartType.Transition)
                    {
                        // The coefficient depends only on whether the fitting narrows in the flow
                        // direction. For example, an outlet of 0.1 against an inlet of 0.15 gives
                        // 0.5, while equal or widening sizes give 1.
                        double diam = this.GetDiameter(te.ConnectorOut);
                        double diamIn = this.GetDiameter(te.ConnectorIn);

                        if (diam < diamIn)
                        {
                            kT = 0.5;
                        }
                        else
                        {
                            kT = 1;
                        }
                    }
                    if (mf.PartType == PartType.Tee)
                    {
                        int outConnectors = 0;
                        int inConnectors = 0;
                        // Angles are scaled by 100 and truncated so they can be compared as whole
                        // numbers. An angle of 1.5708 gives 157, and anything below 0.01 gives 0.
                        double dirAngleIn = (int)(te.ConnectorIn.Angle * 100);
                        double dirAngleOut = (int)(te.ConnectorOut.Angle * 100);
                        Parameter centerRadius = mfi.GetParameter(SystemGlobalParameters.CenterRadius_ParameterName);
                        Parameter nominalDiameter = mfi.GetParameter(SystemGlobalParameters.NominalDiameter_ParameterName);
                        // Only piping-domain connectors are counted, so the tee patterns below are
                        // matched on the number of inlets and outlets together with the two
                        // rounded angles.
                        foreach (Autodesk.Revit.DB.Connector c in mf.ConnectorManager.Connectors)
                        {
                            if (c.Domain == Domain.DomainPiping)
                            {
                                if (c.Direction == FlowDirectionType.In)
                                {
                                    inConnectors++;
                                }
                                if (c.Direction == FlowDirectionType.Out)
                                {
                                    outConnectors++;
                                }
                            }
                        }
                        // The presence of both size parameters only selects which coefficient
                        // table applies; their values are not read. The tested combinations are
                        // mutually exclusive, so at most one assignment wins, and an unmatched tee
                        // keeps kT at 0.
                        if (centerRadius != null && nominalDiameter != null)
                        {
                            //return
                            if (inConnectors == 1 && outConnectors == 2 && dirAngleIn == 0 && dirAngleOut == 157)
                            {
                                kT = 1.9;
                            }
                            if (inConnectors == 2 && outConnectors == 1 && dirAngleIn == 157 && dirAngleOut == 0)
                            {
                                kT = 0.4;
                            }
                            //supply
                            if (inConnectors == 1 && outConnectors == 2 && dirAngleIn == 0 && dirAngleOut == 0)
                            {
                                kT = 0.3;
                            }
                            if (inConnectors == 2 && outConnectors == 1 && dirAngleIn == 0 && dirAngleOut == 0)
                            {
                                kT = 0.2;
                            }
                        }
                        else
                        {
                            //return
                            if (inConnectors == 1 && outConnectors == 2 && dirAngleIn == 0 && dirAngleOut == 157)
                            {
                                kT = 1.3;
                            }
                            if (inConnectors == 2 && outConnectors == 1 && dirAngleIn == 157 && dirAngleOut == 0)
                            {
                                kT = 0.9;
                            }
                            //supply
                            if (inConnectors == 1 && outConnectors == 2 && dirAngleIn == 0 && dirAngleOut == 0)
                            {
                                kT = 0.3;
                            }
                            if (inConnectors == 2 && outConnectors == 1 && dirAngleIn == 0 && dirAngleOut == 0)
                            {
                                kT = 0.6;
                            }
                            // This table adds two combinations absent from the first one, where
                            // the angle that is 157 sits on the side opposite to the one in the
                            // earlier cases.
                            if (inConnectors == 2 && outConnectors == 1 && dirAngleIn == 0 && dirAngleOut == 157)
                            {
                                kT = 3;
                            }
                            if (inConnectors == 1 && outConnectors == 2 && dirAngleIn == 157 && dirAngleOut == 0)
                            {
                                kT = 1.5;
                            }
                        }
                    }
                    // Density comes from the piping system's fluid density parameter when that
                    // parameter exists and is stored as a double; otherwise it remains 0.
                    Parameter densityParameter = null;
                    if (pSystem != null)
                    {
                        densityParameter = pSystem.GetParameter(BuiltInParameter.RBS_PIPE_FLUID_DENSITY_PARAM);
                    }
                    double density = 0;
                    if (densityParameter != null && densityParameter.StorageType == StorageType.Double)
                    {
                        density = densityParameter.AsDouble();
                    }
                    // A conversion failure resets density to 0, which makes the piping-system
                    // formula below produce a zero pressure drop.
                    try
                    {
                        density = FenveRex.UnitUtilities.MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, density);
                    }
                    catch
                    {
                        density = 0;
                    }
                    double presureDropL = 0;
                    // te.Velocity is converted from internal units to metres per second, so the
                    // drop below is computed in SI units before being converted back.
                    double vel = FenveRex.UnitUtilities.MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS_PER_SECOND, te.Velocity);
                    // With a piping system the drop is kT·ρ·v²/2; for example, kT 0.35, v 2 and ρ
                    // 1000 give 700. Without a system, the form kT·v²/(2·9.8) is scaled by 9807
                    // instead.
                    if (pSystem != null)
                    {
                        presureDropL = kT * Math.Pow(vel, 2) / 2 * density;
                    }
                    else
                    {
                        double gravity = 9.8;
                        presureDropL = kT * Math.Pow(vel, 2) / (2 * gravity) * 9807;
                    }

                    // The pascal value is converted to the API's internal units before it is
                    // stored on the node.
                    te.PressureDrop = FenveRex.UnitUtilities.MyUnit.CovertToAPI(presureDropL, DisplayUnitType.DUT_PASCALS); ;
                }
            }
        }
        //Calculate preasure drop for fittinds
        public void UpdatePressureDropForDuctFitting(SystemTreeElement te)
        {
            // Dispatches a duct fitting node to the elbow, transition or tee calculation according
            // to its part type. It returns early without a connector pair, without _uiApp, or when
            // the element is not a mechanical fitting. An exception from any helper is swallowed,
            // so the node keeps whatever PressureDrop it already had.
            FamilyInstance mfi = te.Element as FamilyInstance;
            if (te.ConnectorIn == null || te.ConnectorOut == null) return;
            if (_uiApp == null) return;
            if (mfi != null)
            {
                Autodesk.Revit.DB.Mechanical.MechanicalFitting mf = mfi.MEPModel as Autodesk.Revit.DB.Mechanical.MechanicalFitting;
                if (mf != null)
                {

                    DuctSystem pSystem = null;
                    if (te.ConnectorIn != null)
                    {
                        pSystem = te.ConnectorIn.MEPSystem as DuctSystem;
                    }
                    else
                    {
                        pSystem = te.ConnectorOut.MEPSystem as DuctSystem;
                    }

                    // Each helper receives this value as g for the denominator of its velocity
                    // term.
                    double gravity = 9.8;
                    if (mf.PartType == PartType.Elbow)
                    {
                        try
                        {
                            CalculatePreasureDropForElbow(te, gravity);
                        }
                        catch
                        {
                        }
                    }
                    if (mf.PartType == PartType.Transition)
                    {
                        try
                        {
                            CalculatePreasureDropForTransition(te, gravity);
                        }
                        catch
                        {
                        }
                    }
                    if (mf.PartType == PartType.Tee)
                    {
                        try
                        {
                            CalculatePreasureDropForTee(mf, te, te.ConnectorIn, te.ConnectorOut, gravity);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Estimates the elbow's bend radius as the distance from the inlet origin to the point
        /// where the inlet and outlet axis lines meet. It then derives kT from that radius relative
        /// to the outlet diameter, scaled by the inlet connector's angle.
        /// </summary>
        private void CalculatePreasureDropForElbow(SystemTreeElement te, double g)
        {
            XYZ connectorFirst_BasisX = te.ConnectorIn.CoordinateSystem.BasisX;
            XYZ connectorSecond_BasisX = te.ConnectorOut.CoordinateSystem.BasisX;
            if (connectorFirst_BasisX != null && connectorSecond_BasisX != null)
            {
                // Each axis line runs from a point 5 units along the connector's X direction
                // (reversed for the outlet) back to its origin. The lines are then made unbound so
                // the intersection can lie outside either segment.
                var firstPoint = te.ConnectorIn.CoordinateSystem.Origin + 5 * connectorFirst_BasisX;
                var secondPoint = te.ConnectorOut.CoordinateSystem.Origin + 5 * (-connectorSecond_BasisX);
                var line1 = LineUtils.NewLineBound(firstPoint, te.ConnectorIn.CoordinateSystem.Origin);
                var line2 = LineUtils.NewLineBound(secondPoint, te.ConnectorOut.CoordinateSystem.Origin);
                line1 = LineUtils.MakeLineUnbound(line1);
                line2 = LineUtils.MakeLineUnbound(line2);
                XYZ pointIntersect = IntersectionUtils.GetLinesIntersectionPoint(line1, line2);
                // When the axes do not meet, the method exits and the node's PressureDrop is left
                // unchanged.
                if (pointIntersect == null) return;
                double RD = 0;
                if (pointIntersect != null)
                {
                    RD = pointIntersect.DistanceTo(te.ConnectorIn.CoordinateSystem.Origin);
                }

                double diamIn = GetDiameter(te.ConnectorIn);
                double diamOut = GetDiameter(te.ConnectorOut);
                // Worked example: RD 2 and an outlet diameter of 1 give RdD 2 and ke 0.2758/4 =
                // 0.06895. An inlet angle of π/2 scales this by 1 to give kT 0.06895, while an
                // angle of π/4 would halve it.
                double RdD = RD / diamOut;
                double ke = 0.2758 / Math.Pow(RdD, 2);
                double angle = te.ConnectorIn.Angle / (Math.PI / 2);
                double kT = ke * angle; //OK coeficient

                double vel = FenveRex.UnitUtilities.MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS_PER_SECOND, te.Velocity);
                double presureDropL = kT * Math.Pow(vel, 2) / (2 * g) * 9807;
                te.PressureDrop = FenveRex.UnitUtilities.MyUnit.CovertToAPI(presureDropL, DisplayUnitType.DUT_PASCALS);
            }
        }

        /// <summary>
        /// Chooses kT from the velocity ratio across the transition and from its wall angle. It
        /// uses velocities found on neighbouring tree nodes, because the transition node itself may
        /// carry none.
        /// </summary>
        private void CalculatePreasureDropForTransition(SystemTreeElement te, double g)
        {
            if (te.ConnectorIn != null && te.ConnectorOut != null)
            {
                double diamIn = GetDiameter(te.ConnectorIn);
                double diamOut = GetDiameter(te.ConnectorOut);
                // angleO keeps π/2 when the two diameters differ by no more than 0.002, which
                // routes the coefficient to the logarithmic formula below.
                double angleO = Math.PI / 2; //midnle angle between walls
                double d = te.ConnectorIn.Origin.DistanceTo(te.ConnectorOut.Origin);
                double dMax = Math.Abs(diamIn - diamOut) / 2;
                if (dMax > 0.001)
                {
                    // Half the diameter difference over the distance between the connector origins
                    // gives the wall slope. For example, inlet 0.5, outlet 0.3 and length 1 give
                    // atan(0.1) ≈ 0.0997.
                    angleO = Math.Atan(dMax / d);
                }
                double kT = 0;
                double v1In = 0;
                // Upstream velocity comes from the nearest tree ancestor with a positive velocity.
                // If none is found, a walk over the inlet connector's references is used instead.
                v1In = GetVelocityFromNearesParent(te);
                if (v1In < 0.0001)
                {
                    v1In = GetVelocityFromAnyNearestElementToInConnector(te.ConnectorIn);
                }
                double v2In = 0;
                // Downstream velocity is searched only in the first child's subtree; a node
                // without children leaves v2In at 0.
                if (te.Childs != null && te.Childs.Count > 0)
                {
                    v2In = GetVelocityFromNearesChild(te.Childs[0]);
                }
                // If either velocity is still 0, the method writes nothing to the node.
                if (v1In > 0 && v2In > 0)
                {
                    double q = v1In / v2In;

                    // For q = 2 and the 0.0997 angle above, the second formula gives
                    // −0.58038·0.0906 + 0.68997·0.3010 − 0.0000285 ≈ 0.155. The test for q near 1
                    // runs last, so equal velocities always end with kT 1 whichever formula ran.
                    if (Math.Abs(angleO - (Math.PI / 2)) < 0.001)
                    {
                        kT = 0.415 * Math.Log(q) - 0.0099;
                    }
                    else
                    {
                        kT = -0.58038182760732 * Math.Pow(Math.Log10(q), 2) + 0.68996565826337 * Math.Log10(q) - 0.0002862281611 * angleO;
                    }
                    if (Math.Abs(q - 1) < 0.001)
                    {
                        kT = 1;
                    }

                    double vel = FenveRex.UnitUtilities.MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS_PER_SECOND, te.Velocity);
                    double presureDropL = kT * Math.Pow(vel, 2) / (2 * g) * 9807;
                    te.PressureDrop = FenveRex.UnitUtilities.MyUnit.CovertToAPI(presureDropL, DisplayUnitType.DUT_PASCALS);
                }
            }
        }

        /// <summary>
        /// Returns a velocity. It first uses the owner's pipe velocity or
        /// duct velocity parameter, and otherwise recurses through referenced connectors.
        /// </summary>
        private double GetVelocityFromAnyNearestElementToInConnector(Connector connector)
        {
            double velocity = 0;
            try
            {
                if (connector.Owner != null)
                {
                    Parameter parameter = connector.Owner.GetParameter(BuiltInParameter.RBS_PIPE_VELOCITY_PARAM);
                    if(parameter == null)
                    {
                        parameter = connector.Owner.GetParameter(BuiltInParameter.RBS_VELOCITY);
                    }
                    if(parameter!=null)
                    {
                        velocity = parameter.AsDouble();
                    }
                    // The reference walk runs only when the owner's own velocity is below 0.001,
                    // and it skips references owned by the same element.
                    if(velocity < 0.001 && connector.AllRefs !=null && connector.AllRefs.Size > 0)
                    {
                        foreach(Connector c in connector.AllRefs)
                        {
                            if (c.Owner != null && c.Owner.Id.IntegerValue != connector.Owner.Id.IntegerValue)
                            {
                                Connector cFound = null;
                                // With no recorded connector directions, a neighbouring connector
                                // qualifies when its own Direction is Out. Once elementConnectors
                                // has entries, the connector must belong to a recorded element,
                                // match one of that element's stored origins, and be recorded as
                                // OUT.
                                if (this.elementConnectors == null || (this.elementConnectors != null && this.elementConnectors.Count == 0))
                                {
                                    if (c.Direction == FlowDirectionType.Out)
                                    {
                                        cFound = c;
                                    }
                                }
                                else if (this.elementConnectors != null && this.elementConnectors.Count > 0)
                                {
                                    if (this.elementConnectors.ContainsKey(c.Owner.Id.IntegerValue) && ContainsOrigin(c, this.elementConnectors[c.Owner.Id.IntegerValue]) && GetConnectorsDirection(c, this.elementConnectors[c.Owner.Id.IntegerValue]) == SystemTypeEnumeration.ConnectorFlowDirection.OUT)
                                    {
                                        cFound = c;
                                    }
                                }
                                if(cFound!=null)
                                {
                                    // The search recurses from the neighbour's connector and
                                    // returns the first result above 0.001. Otherwise later
                                    // references are tried, and the last recursive result is kept.
                                    velocity = GetVelocityFromAnyNearestElementToInConnector(c);
                                    if (velocity > 0.001)
                                    {
                                        return velocity;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            // Any exception ends the search early, returning the velocity found so far, or 0 if
            // none was found.
            return velocity;
        }
        /// <summary>
        /// Returns the node's own velocity if it is positive. Otherwise it returns the first
        /// positive velocity along the chain of parents, or 0 when the root is reached without one.
        /// </summary>
        private double GetVelocityFromNearesParent(SystemTreeElement te)
        {
            double res = 0;
            if (te.Velocity > 0) return te.Velocity;
            if (te != null)
            {
                if (te.Parent != null)
                {
                    res = GetVelocityFromNearesParent(te.Parent);
                }
            }
            return res;
        }
        /// <summary>
        /// Depth-first search that returns the node's velocity if it is positive. Otherwise it
        /// returns the first positive velocity found among its descendants in child order, or 0.
        /// </summary>
        private double GetVelocityFromNearesChild(SystemTreeElement te)
        {
            double res = 0;
            if (te.Velocity > 0) return te.Velocity;
            if (te != null)
            {
                if (te.Childs != null)
                {
                    if (te.Childs.Count > 0)
                    {
                        foreach (SystemTreeElement child in te.Childs)
                        {
                            res = GetVelocityFromNearesChild(child);
                            if (res > 0) break;
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Duct tees get kT 1 for any arrangement of piping or HVAC connectors with one inlet and
        /// two outlets, or two inlets and one outlet, and 0 for anything else. The angles and the
        /// passed connectors do not affect the coefficient.
        /// </summary>
        private void CalculatePreasureDropForTee(Autodesk.Revit.DB.Mechanical.MechanicalFitting mf, SystemTreeElement te, Connector inC, Connector outC, double g)
        {
            int outConnectors = 0;
            int inConnectors = 0;
            double dirAngleIn = te.ConnectorIn.Angle;
            double dirAngleOut = te.ConnectorOut.Angle;
            foreach (Connector c in mf.ConnectorManager.Connectors)
            {
                if (c.Domain == Domain.DomainPiping || c.Domain == Domain.DomainHvac)
                {
                    if (c.Direction == FlowDirectionType.In)
                    {
                        inConnectors++;
                    }
                    if (c.Direction == FlowDirectionType.Out)
                    {
                        outConnectors++;
                    }
                }
            }
            double kT = 0;
            if (inConnectors == 1 && outConnectors == 2)
            {
                kT = 1;
            }
            else if (inConnectors == 2 && outConnectors == 1)
            {
                kT = 1;
            }
            // This uses the converted velocity and the 9807 factor, on the same scale as the
            // elbow and transition results.
            double vel = FenveRex.UnitUtilities.MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS_PER_SECOND, te.Velocity);
            te.PressureDrop = FenveRex.UnitUtilities.MyUnit.CovertToAPI(kT * Math.Pow(vel, 2) / (2 * g) * 9807, DisplayUnitType.DUT_PASCALS);
        }

        /// <summary>
        /// Handlers added or removed through this event are combined into, or taken out of, the
        /// elementValidation delegate.
        /// </summary>
        public event CancelEventHandler ElementValidationHandler
        {
            add { elementValidation += value; }
            remove { elementValidation -= value; }
        }
        #region Properties

        /// <summary>
        /// Maps an element's integer id to its connector origins and their recorded flow
        /// directions. The velocity lookup reads it; while it is empty, that lookup uses each
        /// connector's own Direction instead.
        /// </summary>
        public Dictionary<int, Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection>> elementConnectors = new Dictionary<int, Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection>>();

        /// <summary>
        /// Set by SetSystemTypeEnumeration from the starting element's category. Categories that
        /// are neither duct nor pipe leave the previous value in place.
        /// </summary>
        private SystemTypeEnumeration.SystemType _systemTypeEnum = SystemTypeEnumeration.SystemType.Other;
        /// <summary>
        /// Both calculation flags default to true and are only overwritten by the two-flag
        /// constructor shown here.
        /// </summary>
        public bool calculatePreasuseDrop = true;
        public bool calculateFittingsPreasureDrop = true;

        #endregion
        /// <summary>
        /// Creates a manager without setting any Revit application or document references.
        /// </summary>
        public SystemManager()
        {

        }

        /// <summary>
        /// Constructor for the active Revit application
        /// </summary>
        /// <param name="uiApp">Active UI application</param>
        public SystemManager(Autodesk.Revit.UI.UIApplication uiApp)
        {
            // Requires an active UI document. A new UIDocument is wrapped around that document,
            // and the creation and application services are taken from it.
            this._uiApp = uiApp;
            this._uidoc = new UIDocument(uiApp.ActiveUIDocument.Document);
            this._appCreation = uiApp.ActiveUIDocument.Document.Application.Create;
            this._applicationServices = this._uidoc.Application.Application;
        }

        /// <summary>
        /// Sets only the two calculation flags and no Revit references.
        /// </summary>
        public SystemManager(bool calculatePreasuseDrop, bool calculateFittingsPreasureDrop)
        {
            this.calculatePreasuseDrop = calculatePreasuseDrop;
            this.calculateFittingsPreasureDrop = calculateFittingsPreasureDrop;
        }
        /// <summary>
        /// Classifies the starting element by category. Duct, flex duct and placeholder duct give
        /// Ducts, and the matching pipe categories give Pipes. An exception, such as one from a
        /// null Category, gives Other, and any other category leaves the field unchanged.
        /// </summary>
        private void SetSystemTypeEnumeration(Element eSystem)
        {
            try
            {
                if (eSystem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctCurves || eSystem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_FlexDuctCurves || eSystem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlaceHolderDucts)
                {
                    _systemTypeEnum = SystemType.Ducts;
                }
                else if (eSystem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves || eSystem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_FlexPipeCurves || eSystem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlaceHolderPipes)
                {
                    _systemTypeEnum = SystemType.Pipes;
                }
            }
            catch
            {
                _systemTypeEnum = SystemType.Other;
            }
        }
        /// <summary>
        /// Fills a node's PressureDrop from the model. The pipe pressure-drop parameter is tried
        /// before the general one, but fitting categories for pipe, duct, cable tray and conduit
        /// discard it, leaving their value to the fitting calculations.
        /// </summary>
        private static void GetElementsPreasureDrop(TreeWalkDirection d, SystemTreeElement e, ConnectorManager cm)
        {
            Parameter preasureDrop = null;
            try
            {
                preasureDrop = e.Element.GetParameter(BuiltInParameter.RBS_PIPE_PRESSUREDROP_PARAM);
                if (preasureDrop == null)
                {
                    preasureDrop = e.Element.GetParameter(BuiltInParameter.RBS_PRESSURE_DROP);
                }
            }
            catch
            {
                preasureDrop = null;
            }
            HashSet<int> exeptionForPressureDrop = new HashSet<int>();
            exeptionForPressureDrop.Add((int)BuiltInCategory.OST_PipeFitting);
            exeptionForPressureDrop.Add((int)BuiltInCategory.OST_DuctFitting);
            exeptionForPressureDrop.Add((int)BuiltInCategory.OST_CableTrayFitting);
            exeptionForPressureDrop.Add((int)BuiltInCategory.OST_ConduitFitting);
            if (e.Element != null && e.Element.Category != null && e.Element.Category.Id != null && exeptionForPressureDrop.Contains(e.Element.Category.Id.IntegerValue))
            {
                preasureDrop = null;
            }
            HashSet<int> exeptionForPressureDropForConnector = new HashSet<int>();
            exeptionForPressureDropForConnector.Add((int)BuiltInCategory.OST_DuctTerminal);
            exeptionForPressureDropForConnector.Add((int)BuiltInCategory.OST_MechanicalEquipment);
            exeptionForPressureDropForConnector.Add((int)BuiltInCategory.OST_DuctAccessory);
            exeptionForPressureDropForConnector.Add((int)BuiltInCategory.OST_PipeAccessory);
            exeptionForPressureDropForConnector.Add((int)BuiltInCategory.OST_PlumbingFixtures);
            exeptionForPressureDropForConnector.Add((int)BuiltInCategory.OST_Sprinklers);
            try
            {
                // Terminals, equipment, accessories, fixtures and sprinklers take the PressureDrop
                // of their first non-logical connector whose direction matches the walk's inflow
                // direction.
                if (e.Element != null && e.Element.Category != null && e.Element.Category.Id != null && exeptionForPressureDropForConnector.Contains(e.Element.Category.Id.IntegerValue))
                {
                    foreach (Connector c in cm.Connectors)
                    {
                        if (c != null && c.ConnectorType != ConnectorType.Logical && c.Direction == d.GetFlowIn())
                        {
                            e.PressureDrop = c.PressureDrop;
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
            // A parameter that is still set is applied last, so it overrides any value copied from
            // a connector.
            if (preasureDrop != null)
            {
                e.PressureDrop = preasureDrop.AsDouble();
            }
        }

        /// <summary>
        /// Get Equivalent Diameter for
        /// </summary>
        /// <param name="w">Width</param>
        /// <param name="h">Height</param>
        /// <param name="eqD">eqD</param>
        public static void GetEquivalentDiameterRec(double w, double h, ref double eqD)
        {
            // Uses the rectangular equivalent diameter 1.3·(w·h)^0.625/(w+h)^0.25. For example, a
            // 1 by 1 section gives 1.3/2^0.25 ≈ 1.093.
            try
            {
                eqD = 1.3 * (Math.Pow((w * h), 5.0 / 8) / Math.Pow((w + h), 0.25));
            }
            catch
            {
                eqD = 0;
            }
        }
        /// <summary>
        /// Get Equivalent Diameter for
        /// </summary>
        /// <param name="w">Width</param>
        /// <param name="h">Height</param>
        /// <param name="eqD">eqD</param>
        public static void GetEquivalentDiameterOval(double w, double h, ref double eqD)
        {
            try
            {
                // p approximates the oval perimeter from the half axes. For w = h = 1 it equals π,
                // and the result is about 1.001, the circle's own diameter.
                double p = 2 * Math.PI * Math.Pow(0.5 * (Math.Pow((w / 2), 2) + Math.Pow((h / 2), 2)), 0.5);
                // A is the ellipse area computed from the full width and height.
                double A = Math.PI * w * h / 4;
                eqD = 1.55 * Math.Pow(A, 5.0 / 8) / Math.Pow(p, 0.25);
            }
            catch
            {
                eqD = 0;
            }
        }

        public void CollectElements(List<ElementInfoCS> elements, SystemTreeElement e)
        {
            // Adds nodes in pre-order, parent before children, each wrapped with the flag true.
            // Nodes without an element are skipped, but their children are still visited, so
            // Childs must be non-null on every node.
            if (e.Element != null)
            {
                elements.Add(new ElementInfoCS(e.Element, true));
            }
            foreach (SystemTreeElement child in e.Childs)
            {
                this.CollectElements(elements, child);
            }
        }

        /// <summary>
        /// Build the Line tree starting form selectd object
        /// </summary>
        /// <param name="eSystem">System Element</param>
        /// <param name="direction">Direction for building tree</param>
        /// <returns>The Starting Element of Tree</returns>
        public SystemTreeElement BuildLineTree(Element eSystem, TreeWalkDirection.Direction direction, bool SelectOnlyInModel, bool DesignPointMode = false)
        {
            // visited, leaves and allelements are created fresh for each call, so trees built by
            // separate calls may share elements.
            List<ElementId> visited = new List<ElementId>();
            Dictionary<ElementId, SystemTreeElement> leaves = new Dictionary<ElementId, SystemTreeElement>();
            //Build the tree   
            SystemTreeElement res = new SystemTreeElement(eSystem);
            List<SystemTreeElement> allelements = new List<SystemTreeElement>();
            Parameter rbsSystemLine = eSystem.GetParameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);

            SetSystemTypeEnumeration(eSystem);
            bool checkSystemClasification = false;
            // The direction filter in BuildSystemTree is turned on only when the starting
            // element's classification contains the return or supply marker.
            if (rbsSystemLine != null && rbsSystemLine.AsString() != null)
            {
                if (rbsSystemLine.AsString().IndexOf(SystemGlobalParameters.returnDirection) >= 0 || rbsSystemLine.AsString().IndexOf(SystemGlobalParameters.supplyDirection) >= 0)
                {
                    checkSystemClasification = true;
                }
            }
            // The root is returned even if BuildSystemTree rejects it, in which case it has no
            // children.
            this.BuildSystemTree(new TreeWalkDirection(direction),
                 res, visited, allelements, leaves, checkSystemClasification);
            // Each collected element gets a line drop only when neither flag is set; SetLineDrop
            // builds a separate line for every element.
            if (SelectOnlyInModel == false && DesignPointMode == false)
            {
                this.SetLineDrop(allelements, new TreeWalkDirection(direction));
            }

            return res;
        }

        /// <summary>
        /// Build the tree
        /// </summary>
        /// <param name="d">Direction object</param>
        /// <param name="e">System Element</param>
        /// <param name="visited">Visited Element</param>
        private bool BuildSystemTree(TreeWalkDirection d, SystemTreeElement e, List<ElementId> visited, List<SystemTreeElement> elements, Dictionary<ElementId, SystemTreeElement> leaves, bool checkSystemClasification)
        {
            //already scanned
            if (visited.Contains(e.Id))
            {
                // A node that was already visited returns false, so an element reached along two
                // paths is attached under the first parent only.
                return false;
            }
            Parameter rbsSystemLine = e.Element.GetParameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
            if (rbsSystemLine == null)
            {
                // Elements without a classification parameter are rejected and never added to the
                // tree.
                return false;
            }
            if (checkSystemClasification)
            {
                string valStr;
                valStr = rbsSystemLine.AsString();
                // With filtering on, the classification must contain the walk's direction string,
                // and an empty value is rejected.
                if (string.IsNullOrEmpty(valStr) || (!string.IsNullOrEmpty(valStr) && valStr.IndexOf(d.GetDirection()) < 0))
                {
                    return false;
                }
            }
            //declar family variable
            ConnectorManager connectorManager = null;
            // The id is marked visited before the connector manager is checked, so an element
            // without one is rejected once and never retried.
            visited.Add(e.Id);
            if (e.Element is MEPCurve)
            {
                MEPCurve curve = (MEPCurve)e.Element;
                connectorManager = curve.ConnectorManager;
            }
            if (e.Element is FamilyInstance)
            {
                FamilyInstance fi = (FamilyInstance)e.Element;//fixtures

                connectorManager = fi.MEPModel.ConnectorManager;
            }
            //if connectorManager is null return false
            if (connectorManager == null)
            {
                return false;
            }
            //check for calculating preasur drop
            GetElementsPreasureDrop(d, e, connectorManager);
            // Every accepted node enters the flat list, the root first, in the order the
            // depth-first walk reaches them.
            elements.Add(e);
            //add as a child to list dictionary
            leaves.Add(e.Id, e);
            // leaves ends up holding the accepted nodes that received no child, because a node is
            // removed as soon as its first child is accepted. Children are followed from
            // non-logical piping or HVAC connectors facing the walk's outflow, into referenced
            // non-logical connectors facing its inflow.
            foreach (Connector c in connectorManager.Connectors)
            {
                if (c.ConnectorType != ConnectorType.Logical)
                {
                    if (c.Domain == Domain.DomainPiping || c.Domain == Domain.DomainHvac)
                    {
                        if (c.Direction == d.GetFlowOut())
                        {
                            foreach (Connector cRef in c.AllRefs)
                            {
                                if (cRef.ConnectorType != ConnectorType.Logical)
                                {
                                    if (cRef.Direction == d.GetFlowIn())
                                    {
                                        SystemTreeElement child = new SystemTreeElement(cRef.Owner);
                                        if (this.BuildSystemTree(d, child, visited, elements, leaves, checkSystemClasification))
                                        {
                                            e.AddChild(child);
                                            leaves.Remove(e.Id);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Returning true tells the caller the node was accepted and should be attached as its
            // child.
            return true;
        }
        /// <summary>
        /// Set the line drop for elements from BuildSystemTree
        /// </summary>
        public void SetLineDrop(List<SystemTreeElement> elements, TreeWalkDirection direction)
        {
            foreach (SystemTreeElement el in elements)
            {
                SystemTreeElement treeEl = this.BuildLine(el.Element, direction);
                // Elements whose rebuilt line has neither connector keep their existing
                // TotalLineDrop.
                if (treeEl.ConnectorIn != null || treeEl.ConnectorOut != null)
                {
                    // The name of the walk direction decides the calculation: exactly "up" selects
                    // the supply line, and any other name selects the return line.
                    if (direction.WalkDirection.ToString() == "up")
                    {
                        this.CalculateSupplyLine(treeEl, false);
                    }
                    else
                    {
                        this.CalculateReturnLine(treeEl, false);
                    }
                    el.TotalLineDrop = treeEl.TotalLineDrop;
                }
            }
        }
        /// <summary>
        /// Build Line tree for Selected Element
        /// </summary>
        /// <param name="eSystem">Element suppository for Building</param>
        /// <param name="direction">Direction of Building</param>
        /// <returns></returns>
        public SystemTreeElement BuildLine(Element eSystem, TreeWalkDirection direction)
        {
            // A fresh visited list for each call means every line is built independently of
            // earlier trees.
            List<ElementId> visited = new List<ElementId>();
            //Build the tree
            SystemTreeElement e = new SystemTreeElement(eSystem);

            this.BuildLine(e, visited, direction);
            return e;
        }
    }
}

/*
 * Tests whether the straight segment between a curve's two end points meets a box. XYZBox uses P1
 * and P2 directly as the min and max corners; OrientedXYZBox first rotates the segment and its
 * four corners about Z by an angle fixed in its constructor, then tests against the min and max of
 * the rotated corners. Any exception in either test is swallowed and reported as no intersection.
 */
namespace FenveRex.Extentions.Calculate.Intersections
   {
   using Autodesk.Revit.DB;

   using NordeMex.Geometry;

   public class XYZBox
      {
      /// <summary>
      /// Min point -- 
      /// </summary>
      public XYZ P1
         {
         get
            {
            return _p1;
            }
         set
            {
            _p1 = value;
            }
         }

      /// <summary>
      /// Max point 
      /// </summary>
      public XYZ P2
         {
         get
            {
            return _p2;
            }
         set
            {
            _p2 = value;
            }
         }

      // Variables for defined element sizes
      private XYZ _p1;
      private XYZ _p2;

      public XYZBox(XYZ p1, XYZ p2)
         {
         _p1 = p1;
         _p2 = p2;
         }

      public virtual bool IsIntersecting(Curve curve)
         {
         try
            {
            XYZ intersectedPoint = null;
            // Only the curve's end points are passed, so a curved element is tested by its chord.
            return IntersectionUtils.IsLineIntersectingBox(P1, P2, CurveUtils.GetEndPoint(curve, 0), CurveUtils.GetEndPoint(curve, 1), ref intersectedPoint, false);
            }
         catch
            {
            }

         return false;
         }
      }

   public class OrientedXYZBox : XYZBox
      {
      public string OpeningUID = "";

      /// <summary>
      /// Rotation set once in the constructor and applied to both the curve and the corners on
      /// every test.
      /// </summary>
      private Transform t;
      private XYZ _p3;
      private XYZ _p4;
      public XYZ P3
         {
         get
            {
            return _p3;
            }
         set
            {
            _p3 = value;
            }
         }
      public XYZ P4
         {
         get
            {
            return _p4;
            }
         set
            {
            _p4 = value;
            }
         }

      /// <summary>
      /// The rotation reverses the angle from -Y to facingDirection around Z, measured in the XY plane
      /// about the origin, so a box that is axis-aligned in the facing frame can be tested with an
      /// axis-aligned check.
      /// </summary>
      public OrientedXYZBox(XYZ p1, XYZ p2, XYZ p3, XYZ p4, XYZ facingDirection)
         : base(p1, p2)
         {
         _p3 = p3;
         _p4 = p4;

         XYZ source = new XYZ(0.0, -1.0, 0.0);

         // E.g. facing (1,0,0) lies a quarter turn counter-clockwise from -Y, so angle is π/2 and
         // the rotation by -π/2 maps the facing direction onto -Y.
         double angle = source.AngleOnPlaneTo(facingDirection, XYZ.BasisZ);

         t = Transform.CreateRotationAtPoint(XYZ.BasisZ, -angle, XYZ.Zero);
         }

      public override bool IsIntersecting(Curve curve)
         {
         XYZ p1, p2, p3, p4, p5, p6, r1, r2;

         try
            {
            p1 = t.OfPoint(CurveUtils.GetEndPoint(curve, 0));
            p2 = t.OfPoint(CurveUtils.GetEndPoint(curve, 1));

            p3 = t.OfPoint(P1);
            p4 = t.OfPoint(P2);
            p5 = t.OfPoint(P3);
            p6 = t.OfPoint(P4);
            // Corners are rotated before taking min and max so the box is axis-aligned in the
            // rotated frame; e.g. rotated corners (0,0), (2,0), (2,1) and (0,1) in XY give r1
            // (0,0) and r2 (2,1).
            r1 = PointUtils.GetXYZMinFromMany(p3, p4, p5, p6);
            r2 = PointUtils.GetXYZMaxFromMany(p3, p4, p5, p6);

            XYZ intersectedPoint = null;

            return IntersectionUtils.IsLineIntersectingBox(r1, r2, p1, p2, ref intersectedPoint, true);
            }
         catch
            {
            }

         return false;
         }
      }
   }

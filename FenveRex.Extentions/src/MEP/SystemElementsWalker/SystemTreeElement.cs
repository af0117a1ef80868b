/*
 * A node in a tree of MEP system elements. Each node wraps a Revit element, or no element for an
 * invisible split point on a pipe, along with its inlet and outlet connectors and hydraulic values
 * such as flow, velocity and two pressure drop parts. AddChild links a node to its parent;
 * RemoveChild only drops it from the list. Velocity is read once at construction, while Balanced
 * reads and writes the element's parameter each time it is used. The two CollectElements overloads
 * flatten the subtree in depth-first pre-order.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using FenveRex.Extentions.MEP.CompleteSystemElementsWalker;

namespace FenveRex.Extentions.MEP.SystemElementsWalker
{
    public class SystemTreeElement
    {
        private Element e;
        private Connector cOut;
        private Connector cIn;
        private PipeFixtureInformation pipeFixtureInformation;

        public bool directConnectionToPipe;
        public int orderNumber;

        /// <summary>
        /// Set to false by the constructor.
        /// </summary>
        bool optimized;

        private List<SystemTreeElement> childs;
        private SystemTreeElement parent;

        public bool DesignPoint { get; set; }

        public bool Optimized
        {
            get { return optimized; }
            set { optimized = value; }
        }

        // What the complete walker's range analysis finds for this node.
        public SystemTreeElementAdditionalInfo SystemTreeElementAdditionalInfo { get; set; }

        public PipeFixtureInformation PipeFixtureInformation
        {
            get { return pipeFixtureInformation; }
            set { pipeFixtureInformation = value; }
        }

        public bool Balanced
        {
            get
            {
                // Returns true only when the parameter exists and its integer value is 1; a value
                // of 2 gives false.
                Parameter p = ParameterUtils.GetParameter(e, SystemGlobalParameters.Balanced_ParameterName);
                if (p != null && p.AsInteger() == 1)
                {
                    return true;
                }
                return false;
            }
            // Setting true writes 1 and setting false writes 0, and nothing
            // happens when the parameter is missing.
            set
            {
                Parameter p = ParameterUtils.GetParameter(e, SystemGlobalParameters.Balanced_ParameterName);
                if (p != null)
                {
                    p.Set(value ? 1 : 0);
                }
            }
        }

        public Connector ConnectorIn
        {
            get { return cIn; }
            set
            {
                cIn = value;
            }
        }

        public Connector ConnectorOut
        {
            get { return cOut; }
            set
            {
                cOut = value;
            }
        }

        public Element Element
        {
            get { return e; }
        }

        /// <summary>
        /// Dereferences the element, so it throws for a node built without one.
        /// </summary>
        public ElementId Id
        {
            get { return e.Id; }
        }

        public SystemTreeElement Parent
        {
            // Set only by AddChild; the root has no parent and returns null.
            get { return parent; }
        }

        public List<SystemTreeElement> Childs
        {
            get { return childs; }
            // Replacing the list does not set the parent of the new children.
            set { childs = value; }
        }

        // A node with no element: a point on a pipe where the complete walker splits a range
        // (its own id, its location and the points it stands for).
        public bool InvisiblePoint { get; set; }
        public System.Guid invisiblePointId;
        public XYZ InvisiblePointLocation { get; set; }
        public List<XYZ> InvisiblePointPoints { get; set; }

        double pressureDrop;

        public double PressureDrop
        {
            get { return pressureDrop; }
            set { pressureDrop = value; }
        }

        double pressureDropB;

        public double PressureDropB
        {
            get { return pressureDropB; }
            set { pressureDropB = value; }
        }

        /// <summary>
        /// The sum of the two pressure drop parts; for example, 120 and 30 give 150.
        /// </summary>
        public double TotalPressureDrop
        {
            get { return pressureDropB + pressureDrop; }
        }

        double totalLineDrop;

        public double TotalLineDrop
        {
            get { return totalLineDrop; }
            set { totalLineDrop = value; }
        }

        double flow;

        public double Flow
        {
            get { return flow; }
            set { flow = value; }
        }

        double velocity;

        public double Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        /// <summary>
        /// Velocity stays 0 when the element has no RBS_VELOCITY parameter.
        /// </summary>
        public SystemTreeElement(Element e) : this()
        {
            this.e = e;
            Parameter velo = ParameterUtils.GetParameter(e, BuiltInParameter.RBS_VELOCITY);
            if (velo != null)
            {
                this.velocity = velo.AsDouble();
            }
        }

        /// <summary>
        /// Leaves Element null. The ElementInfoCS overload of CollectElements skips such nodes.
        /// </summary>
        public SystemTreeElement()
        {
            optimized = false;
            childs = new List<SystemTreeElement>();
        }

        /// <summary>
        /// Sets the child's parent, but does not remove the child from any earlier parent's list.
        /// </summary>
        public void AddChild(SystemTreeElement e)
        {
            e.parent = this;
            childs.Add(e);
        }

        public void RemoveChild(SystemTreeElement e)
        {
            // The removed child keeps its parent reference.
            childs.Remove(e);
        }

        /// <summary>
        /// With no argument it starts from this node. Only nodes with an element are added, each
        /// wrapped with the flag true; for example, root A with children B (invisible) and C gives
        /// [A, C].
        /// </summary>
        public void CollectElements(ref List<ElementInfoCS> elements, SystemTreeElement systemTreeElement = null)
        {
            if (systemTreeElement == null)
            {
                systemTreeElement = this;
            }

            if (systemTreeElement.Element != null)
            {
                elements.Add(new ElementInfoCS(systemTreeElement.Element, true));
            }

            foreach (SystemTreeElement child in systemTreeElement.Childs)
            {
                CollectElements(ref elements, child);
            }
        }

        /// <summary>
        /// Adds every node, invisible points included, in pre-order; the same tree gives [A, B, C].
        /// </summary>
        public void CollectElements(ref List<SystemTreeElement> elements, SystemTreeElement systemTreeElement = null)
        {
            if (systemTreeElement == null)
            {
                systemTreeElement = this;
            }

            elements.Add(systemTreeElement);

            foreach (SystemTreeElement child in systemTreeElement.Childs)
            {
                CollectElements(ref elements, child);
            }
        }
    }
}

/*
 * Wraps a structural Hub with its origin point, the elements attached to it, an optional reference
 * point and a node number. Elements are added through AddElement, which keeps the list free of
 * repeated element ids; the other members are plain properties.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace NordeMex.ElementUtils.StorageClasses
{
    public class ZaltezaHub
    {
        private ReferencePoint _referencePoint = null;
        private Autodesk.Revit.DB.Structure.Hub _hub = null;
        private XYZ _point = null;
        private List<Element> _elementsInHub = new List<Element>();
        /// <summary>
        /// Stays -1 until a caller assigns a node number.
        /// </summary>
        private int _nodeNumber = -1;

        public ZaltezaHub()
        {

        }
        /// <summary>
        /// Stores the caller's list itself, not a copy, so later AddElement calls also change that
        /// list.
        /// </summary>
        public ZaltezaHub(Autodesk.Revit.DB.Structure.Hub hub, List<Element> elementsInHub)
            : this(hub)
        {
            _elementsInHub = elementsInHub;
        }
        /// <summary>
        /// The hub must not be null, since its origin is read here and nothing catches the
        /// exception.
        /// </summary>
        public ZaltezaHub(Autodesk.Revit.DB.Structure.Hub hub)
        {
            _hub = hub;
            _point = hub.GetOrigin();
        }

        public ReferencePoint NodeReferencePoint
        {
            get { return _referencePoint; }
            set { _referencePoint = value; }
        }

        public Autodesk.Revit.DB.Structure.Hub Hub
        {
            get { return _hub; }
            set { _hub = value; }
        }
        public XYZ Point
        {
            get { return _point; }
            set { _point = value; }
        }
        public List<Element> ElementsInHub
        {
            get { return _elementsInHub; }
            set { _elementsInHub = value; }
        }

        public int NodeNumber
        {
            get { return _nodeNumber; }
            set { _nodeNumber = value; }
        }
        /// <summary>
        /// Sets the element in the hub list.
        /// </summary>
        /// <param name="element">An element.</param>
        public bool AddElement(Element element)
		{
			var b = false;
			try
			{
                
				// Skips elements whose id is already present; returns true only when the element
				// was appended.
				if (!ContainsElement(element))
				{
                    _elementsInHub.Add(element);
                    b = true;
                }
			    
			}
			catch
			{
			}
			return b;
		}
        /// <summary>
        /// Contains the element.
        /// </summary>
        /// <param name="element">An element.</param>
        public bool ContainsElement(Element element)
        {
            var b = false;
            try
            {
                // Matches on Id.IntegerValue, so two Element objects for the same id count as one;
                // any exception, such as from a null element, is swallowed and reported as not
                // found.
                var elementFound = _elementsInHub.Where(eI => eI.Id.IntegerValue == element.Id.IntegerValue).FirstOrDefault();
                if (elementFound != null)
                {
                    b = true;
                }
            }
            catch
            {
            }
            return b;
        }
    }
}

/*
 * Holds a damper at run time with its host, its connectors and connected elements, and the new
 * type, mapping info, insertion point or translation to apply. It also keeps the list of changes
 * detected for it.
 */
using System.Collections.Generic;
using System.Linq;
using AcG = Autodesk.Revit.DB;
using NordeMex.MepUtils;

namespace FenveRex.Extentions.Common.Openings
{
    public class DamperInfoWithChanges
    {
        public AcG.Element oHostElement;
        public AcG.FamilyInstance damperElement;
        public AcG.FamilySymbol newDamperSymbol;
        public MappingUtilities.Persistance.MappingElementInfo newDamperMappingInfo;
        public DamperInfo damperInfo;
        public List<AcG.Connector> damperConnectors;
        public AcG.XYZ newInsertionPoint;
        public AcG.XYZ translation;
        public List<PointConnectorElement> connectedElements;
        public int ProfileShape = -1;

        private List<ElementChangeType> _elementChangeTypeList;
        /// <summary>
        /// The getter creates the list on first read, so callers can add to it without a null
        /// check.
        /// </summary>
        public List<ElementChangeType> ElementChangeTypeList
        {
            get
            {
                if (_elementChangeTypeList == null)
                {
                    return _elementChangeTypeList = new List<ElementChangeType>();
                }
                else
                    return _elementChangeTypeList;
            }
            set { _elementChangeTypeList = value; }
        }

        public DamperInfoWithChanges() { }

        /// <summary>
        /// True when at least one listed change is among DamperInfo.SupportedChanges. For
        /// [ChangedType] it returns true; for an empty list it returns false.
        /// </summary>
        public bool ChangesExist()
        {
            bool exists = false;
            try
            {
                foreach (var changeType in ElementChangeTypeList)
                {
                    if (DamperInfo.SupportedChanges.Contains(changeType))
                        exists = true;
                }
            }
            catch { }

            return exists;
        }
    }
}

/*
 * Records a placed damper by the ids and unique ids of the damper, its host and the MEP curves
 * around it, together with its insertion point, in a form XML serialization can write.
 * SupportedChanges lists the change kinds that DamperInfoWithChanges.ChangesExist counts.
 */
using System.Collections.Generic;
using FenveRex.Extentions.MappingUtilities.Persistance;
using AcG = Autodesk.Revit.DB;
using System.Xml.Serialization;
using FenveRex.Extentions.Common.Openings.Serialization;
using NordeMex.ElementUtils.StorageClasses;

namespace FenveRex.Extentions.Common.Openings
{
    public class DamperInfo
    {
        /// <summary>
        /// Ids default to -1 to mark that no element was recorded.
        /// </summary>
        public int damperID = -1;
        public string damperUID;
        public MappingElementInfo damperMappingInfo;
        public int hostID = -1;
        public string hostUID;
        public int hostTypeId = -1;
        public int mepCurveInitialID = -1;
        public string mepCurveInitialUID;
        public int mepCurveStartID = -1;
        public string mepCurveStartUID;
        public int mepCurveEndID = -1;
        public string mepCurveEndUID;

        public XYZPoint insertedPosition;
        public XYZPoint hostOrigin;

        [XmlIgnore]
        public static List<ElementChangeType> SupportedChanges = new List<ElementChangeType>()
        {
            ElementChangeType.ChangePosition,
            ElementChangeType.ChangedType,
            ElementChangeType.ChangeDimension
        };

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor.
        /// </summary>
        public DamperInfo()
        {

        }

        /// <summary>
        /// Fills only the damper, the host, the host type, the position and, when given, the
        /// initial MEP curve. The start and end curve fields, hostOrigin and damperMappingInfo keep
        /// their defaults. damper and oHostElement must not be null.
        /// </summary>
        public DamperInfo(AcG.Element damper, AcG.Element oHostElement, AcG.Element mepCurveInitial, XYZPoint position)
        {
            damperUID = damper.UniqueId; damperID = damper.Id.IntegerValue;
            hostUID = oHostElement.UniqueId; hostID = oHostElement.Id.IntegerValue;
            if (mepCurveInitial != null)
            {
                mepCurveInitialUID = mepCurveInitial.UniqueId; mepCurveInitialID = mepCurveInitial.Id.IntegerValue;
            }
            insertedPosition = position;
            hostTypeId = oHostElement.GetTypeId().IntegerValue;
        }
    }
}

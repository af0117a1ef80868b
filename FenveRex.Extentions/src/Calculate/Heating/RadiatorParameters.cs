/*
 * Holds state for radiator parameters: two public flags, a percentage delta, linked document data,
 * a persistence object and a radiator count, plus private Revit API handles and two string-keyed
 * dictionaries.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using NordeMex.ElementExtentions;

namespace FenveRex.Extentions.Calculate.Heating
{
    public partial class RadiatorParameters
    {
        /// <summary>
        /// Both public flags start false.
        /// </summary>
        public bool JustPower = false;

        public bool UpdateJustPower = false;

        public double MinimalRadiatorWidthPercent_Delta;

        public List<DocumentInfo> LinkedDocumentInformationData;

        public InsertedRadiatorDataPersistence InsertedRadiatorDataPersistenceData;

        public int RadiatorsCount;

        /// <summary>
        /// These private reference fields stay null until something assigns them.
        /// </summary>
        private Parameter powerCalculatedP;
        private Parameter flowP;
        private Element radiatorElement;
        private Document _document;
        private Schema _schema;
        private FamilyInstance radiatorInstance;
        private Dictionary<string,object> values;
        private Dictionary<string, bool> isValueTheSame;
    }
}

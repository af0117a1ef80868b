/*
 * Builds and stores the column setup for a quantity-analysis element list: which parameters are
 * shown and which fields are selected for grouping. GetFilter reads the stored parameter list and
 * turns each parameter except the quantity one into a filter field. It then takes the selected
 * fields from the filter's own saved selection, falling back to Category, Family and Type. The
 * parameter list and the selection live in two separate XML stores. Each store is written with
 * defaults the first time nothing usable is found.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using NordeMex.ElementExtentions;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.DataSerializations;
using FenveRex.Extentions.Utilities;
using ElementFilter = FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilter;

namespace FenveRex.Extentions.BID.AnalyzeQuantities
{
    /// <summary>
    /// Filter
    /// </summary>
    public class ElementInfoControlerAQ1 : ElementInfoControler
    {
        /// <summary>
        /// Parameter list from the last GetFilter call. The three-argument overload returns it, so
        /// it is filled only after GetFilter has run.
        /// </summary>
        private List<ParameterInfo> _listParameters;
        public static string ParametersFileName = "ElementInfoControlerAQ1_SelectedParameters.xml";

        public void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected, out List<ParameterInfo> listParameters)
        {
            GetFilter(out filter, out filterSelected);
            listParameters = _listParameters;
        }

        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            filter = new ElementFilter();
            filter.Fields = new List<Field>();
            filter.SerializationName = "_ElementInfoControlerAQ1.xml";
            filterSelected = null;
            // When no usable list is stored, this call also writes the default selection into
            // filterSelected, so the deserialization below is skipped.
            _listParameters = this.GetSelectedParameters(ref filter, ref filterSelected);
            foreach (ParameterInfo p in _listParameters)
            {
                bool includeField = true;
                // The quantity parameter stays in the parameter list but never becomes a
                // selectable field.
                if (p.Name == NordeMex.Global.GlobalConstants.ParameterName_res_Quantity)
                {
                    includeField = false;
                }
                if (includeField)
                {
                    Field field = new Field();
                    field.Name = p.Name;
                    field.mlCode = p.mlCode;
                    filter.Fields.Add(field);
                }
            }
            // Fallback order: the first-run defaults if they were just set, then the saved
            // selection, then the defaults again.
            if (filterSelected == null)
            {
                filterSelected = filter.DeserializeSelected();
                if (filterSelected == null)
                {
                    SetDefaultFilterSelected(ref filter, ref filterSelected);
                }
            }
        }

        public static void SerializeSelected(List<string> groupingFields)
        {
            ElementInfoControlerAQ1 controler = new ElementInfoControlerAQ1();
            ElementFilter elementFilter = null;
            ElementFilterSelected filterSelected = null;
            // GetFilter runs first so that a missing parameter file and selection get their
            // defaults before the selection is overwritten here.
            controler.GetFilter(out elementFilter, out filterSelected);
            if (filterSelected == null)
            {
                filterSelected = new ElementFilterSelected();
            }
            // The grouping fields replace the whole selection, whatever GetFilter loaded.
            filterSelected.Fields = groupingFields;
            elementFilter.SerializeSelected(filterSelected);
        }

        public void DeleteFile()
        {
            // After deletion, the next GetFilter call restores and saves the Category, Family and
            // Type defaults.
            ApplicationData.DeleteFile(ParametersFileName);
        }

        private List<ParameterInfo> GetSelectedParameters(ref ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            List<ParameterInfo> parameters = (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), ParametersFileName);
            // A stored list that is null or empty counts as missing and is replaced by the
            // defaults.
            if (parameters != null && parameters.Count > 0)
            {
                return parameters;
            }
            parameters = new List<ParameterInfo>();

            ParameterInfo p = new ParameterInfo("Category", StorageType.String, "globalCaptionCategory");
            parameters.Add(p);
            p = new ParameterInfo("Family", StorageType.String, "globalCaptionFamily");
            parameters.Add(p);
            parameters.Add(ParameterInfo.GetTypeParameterInfo());

            SaveSelectedParameters(parameters);
            // Runs while filter.Fields is still empty, so only the selected field names are
            // written.
            SetDefaultFilterSelected(ref filter, ref filterSelected);
            return parameters;
        }

        private void SaveSelectedParameters(List<ParameterInfo> selectedParameters)
        {
            ApplicationData.SerializeXml(selectedParameters, ParametersFileName);
        }

        private void SetDefaultFilterSelected(ref ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            filterSelected = new ElementFilterSelected();
            filterSelected.Fields = new List<string>();
            filterSelected.Fields.Add("Category");
            filterSelected.Fields.Add("Family");
            filterSelected.Fields.Add("Type");
            filter.SerializeSelected(filterSelected);
        }
    }
}

/*
 * Keeps the formulas that belong to a parameters file in a companion file whose name is FilePrefix
 * plus that file's name, and holds the loaded formulas in memory in a FormulasContainer. The copy
 * and move methods relocate the companion file alongside a parameters file. Open and save find the
 * file through ApplicationData. The lookup and add methods work on the in-memory container.
 * Opening replaces the container outright, so formulas added before an open are lost unless they
 * were saved first.
 */
using System;
using System.Windows.Forms;

using System.Xml.Serialization;

using FenveRex.Extentions.Utilities;
using NordeMex.ElementExtentions;
using NordeMex.Utilities;
using FenveRex.Extentions.CalculateValue;

using System.IO;
using Autodesk.Revit.DB;


namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers
{
    public class FormulasController
    {
        private FormulasContainer _availableFormulasForParameters;
        /// <summary>
        /// Created lazily on first read, so readers never get null. If the setter or an open stored
        /// null, the next read builds an empty container.
        /// </summary>
        public FormulasContainer AvailableFormulasForParameters
        {
            get
            {
                if (_availableFormulasForParameters == null)
                {
                    _availableFormulasForParameters = new FormulasContainer();
                }
                return _availableFormulasForParameters;
            }
            set
            {
                _availableFormulasForParameters = value;
            }
        }

        /// <summary>
        /// Prepended to the bare parameters file name to form the formulas file name, e.g.
        /// "params.xml" becomes "f_params.xml".
        /// </summary>
        public string FilePrefix = "f_";

        public FormulasController()
        {

        }

        /// <summary>
        /// Looks for the formulas file beside the source parameters file (source "cfg/params.txt"
        /// gives "cfg/f_params.txt"). Only if that file exists is it copied, to the path
        /// ApplicationData returns for the prefixed destination name with the Delete action. Only
        /// the destination's file name is used, not its directory.
        /// </summary>
        internal void CopyFormulasFilesBySelectedParametersFile(String sspFFN, String dspFFN)
        {
           
            string ssf = FilePrefix + Path.GetFileName(sspFFN);
            string dsf = FilePrefix + Path.GetFileName(dspFFN);
            

            var fspeFile = Path.Combine(Path.GetDirectoryName(sspFFN), ssf);


            if (!String.IsNullOrEmpty(fspeFile) && File.Exists(fspeFile))
            {
                var nFile = ApplicationData.GetFileName(dsf, ApplicationData.FileExistsAction.Delete);

                InputOutputUtilities.CopyFile(fspeFile, nFile);
            }
        }

        /// <summary>
        /// Unlike the method above, both paths sit beside their own parameters files. An existing
        /// destination file is deleted first. The source is not checked here, so a missing source
        /// is left to InputOutputUtilities.CopyFile.
        /// </summary>
        internal void CopyFormulasToApropriateConfigurationBySelectedParametersFile(String sspFFN, String dspFFN)
        {
            
            string ssf = FilePrefix + Path.GetFileName(sspFFN);
            string dsf = FilePrefix + Path.GetFileName(dspFFN);
            

            var sFile = Path.Combine(Path.GetDirectoryName(sspFFN), ssf);
            var dFile = Path.Combine(Path.GetDirectoryName(dspFFN), dsf);

            if (!String.IsNullOrEmpty(dFile) && File.Exists(dFile))
            {
                InputOutputUtilities.DeleteFile(dFile);
            }

            InputOutputUtilities.CopyFile(sFile, dFile);
        }

        /// <summary>
        /// Moves the formulas file to follow its parameters file; e.g. "a/p1.txt" to "b/p2.txt"
        /// moves "a/f_p1.txt" to "b/f_p2.txt".
        /// </summary>
        internal void MoveFileBySelectedParametersFile(String sspFFN, String dspFFN)
        {

            string ssf = FilePrefix + Path.GetFileName(sspFFN);
            string dsf = FilePrefix + Path.GetFileName(dspFFN);


            var sFile = Path.Combine(Path.GetDirectoryName(sspFFN), ssf);
            var dFile = Path.Combine(Path.GetDirectoryName(dspFFN), dsf);

            InputOutputUtilities.MoveFile(sFile, dFile);
        }

        /// <summary>
        /// Takes a bare file name rather than a full path, prefixes it and lets ApplicationData
        /// resolve the location with the None action.
        /// </summary>
        internal void OpenFormulasByCurrentSelectedParametersFile(String specifiedParametersFileName)
        {
            string sfile = FilePrefix + specifiedParametersFileName;

            string fspeFile = ApplicationData.GetFileName(sfile, ApplicationData.FileExistsAction.None);

            _availableFormulasForParameters = FormulasContainer.OpenFormulas(fspeFile);
        }

        /// <summary>
        /// Writes through the property, so an empty container is saved if nothing was loaded or
        /// added. The path is resolved the same way as in the open method.
        /// </summary>
        internal void SaveFormulas(String specifiedParametersFileName)
        {
            string sfile = FilePrefix + specifiedParametersFileName;

            string fspeFile = ApplicationData.GetFileName(sfile, ApplicationData.FileExistsAction.None);

            ApplicationData.SerializeXmlWithPath(AvailableFormulasForParameters, fspeFile);
        }

        /// <summary>
        /// Any exception from the container lookup is swallowed and reported as null, so callers
        /// cannot tell a missing entry from a failure.
        /// </summary>
        internal ParameterFormulas GetFormulasForParameter(NordeMex.ElementExtentions.ParameterInfo parameter)
        {
            ParameterFormulas pf = null;

            try
            {
                pf = AvailableFormulasForParameters.GetFormulasForParameter(parameter);
            }
            catch
            {
                pf = null;
            }

            return pf;
        }

        /// <summary>
        /// Goes through the property, so an empty container is created first if none is loaded.
        /// </summary>
        internal void AddUpdateFormulas(ParameterFormulas parameterFormulas)
        {
            AvailableFormulasForParameters.AddUpdateFormula(parameterFormulas);
        }
    }
}

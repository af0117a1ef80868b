/*
 * Bundles a parameter type with an optional unit and display unit, all stored as untyped object
 * fields.
 */
namespace FenveRex.Extentions.Common.Controls.DataReader
{
    public class DataReaderParameterInfo
    {
        public object parameterType;
        public object unitType;
        public object displayUnitType;

        public DataReaderParameterInfo()
        {

        }

        /// <summary>
        /// Both unit arguments default to null, so callers may pass only the parameter type.
        /// </summary>
        public DataReaderParameterInfo(object parameterType, object unitType = null,object displayUnitType = null)
        {
            this.parameterType = parameterType;
            this.unitType = unitType;
            this.displayUnitType = displayUnitType;
        }
    }
}

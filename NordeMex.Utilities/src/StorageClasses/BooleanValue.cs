/*
 * Wraps a single bool in a reference type whose public field and parameterless constructor suit
 * XmlSerializer.
 */
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace NordeMex.Utilities.StorageClasses
{
    public class BooleanValue
    {
        public bool Value = false;
        public BooleanValue() 
        { }
        public BooleanValue(bool value)
        {
            Value = value;
        }
    }
}

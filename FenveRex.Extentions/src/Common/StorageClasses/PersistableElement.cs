/*
 * Holds an element's UniqueId, integer id and name as plain values. A null element leaves them at
 * null, zero and null.
 */
namespace FenveRex.Extentions.Common.StorageClasses
{
    public class PersistableElement
    {
        private string _uid;
        private int _id;
        private string _name;

        public string Uid { get => _uid; set => _uid = value; }
        public int Id { get => _id; set => _id = value; }
        public string Name { get => _name; set => _name = value; }

        public PersistableElement()
        { }
        public PersistableElement(Autodesk.Revit.DB.Element el)
        {
            if (el != null)
            {
                this.Uid = el.UniqueId;
                this.Id = el.Id.IntegerValue;
                this.Name = el.Name;
            }
        }
    }
}

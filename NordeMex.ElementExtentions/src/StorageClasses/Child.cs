/*
 * Plain public-field record of a child element's id, mark, type, family and category.
 */
namespace NordeMex.ElementExtentions.StorageClasses
{
    public class Child
    {
        public int ChildID;
        public string ChildMark;
        public string ChildType;
        public string ChildFamily;
        public string ChildCategory;
    }
}

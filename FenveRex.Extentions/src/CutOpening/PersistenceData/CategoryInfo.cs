/*
 * Captures an element's category integer id and name. The element constructor leaves both at their
 * defaults, 0 and null, when the element or its category is null or when reading them throws.
 */
using Autodesk.Revit.DB;
namespace FenveRex.Extentions.CutOpening.PersistenceData
{
    public class CategoryInfo
    {
        public int Id;

        public string Name;

        public CategoryInfo()
        {

        }

        public CategoryInfo(Element e)
        {
            try
            {
                if (e != null && e.Category != null)
                {
                    Id = e.Category.Id.IntegerValue;
                    Name = e.Category.Name;
                }
            }
            catch
            {

            }
        }
    }
}

namespace FenveRex.Extentions.Forms
{
    /// <summary>
    /// The category browser as its callers open it (replace commands, family symbol selection, the BID form):
    /// the family type browser (MCategoryBrowserForm) with the window that owns it (null: none).
    /// </summary>
    public class CategoryBrowserForm : MCategoryBrowserForm
    {
        public CategoryBrowserForm(System.Windows.Forms.Form owner)
        {
            Owner = owner;
        }
    }
}

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// The input and form helpers (CheckNumber, CheckText, SetFormLocationByMouse) that the dialogs of
    /// this namespace and the forms that import it call by the short name; they are the maker's
    /// Tallenex.Gui.MyGUI.
    /// </summary>
    public class MyGUI : Tallenex.Gui.MyGUI
    {
    }
}

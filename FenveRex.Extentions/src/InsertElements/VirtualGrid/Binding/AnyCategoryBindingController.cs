/*
 * Declares the AnyCategoryBindingController class, which holds no fields, properties or methods.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI.Selection;
using NordeMex.ElementUtils;
using NordeMex.DebugUtilities;
using FenveRex.Extentions.InsertElements.Grouping;
using DataSet = System.Data.DataSet;


namespace FenveRex.Extentions.InsertElements.VirtualGrid.Binding
{
    public class AnyCategoryBindingController
    {
        
    }
}

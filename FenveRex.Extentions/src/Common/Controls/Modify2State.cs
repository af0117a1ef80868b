using NordeMex.ElementExtentions;
using NordeMex.ElementExtentions.StorageClasses;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;

namespace FenveRex.Extentions.Common.Controls
{
  /// <summary>
  /// This class stores the state of the modify element revit tool. It allows you to
  /// perform state recovery when you reload a command of this kind (i.e. reload modify
  /// element) with the add-in.
  /// </summary>
  public class Modify2State
  {
    /// <summary>
    /// This HashSet stores the FILTERED selected elements.
    /// </summary>
    public HashSet<ElementInfoCS> selectedElementsFromCurrentGridView;
    /// <summary>
    /// These fields have no initializers and stay null until assigned, so code restoring the tool's
    /// state must check each of them.
    /// </summary>
    public DataGridViewState dgState;

    public List<KeyValue> RowFilter;
    public List<string> Sort;
    public List<KeyValue> RowFilterGrid;
  }
}

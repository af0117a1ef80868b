/*
 * Holds one element's place in a virtual grid: X and Y indices, a lock flag, optional grid info
 * and locked-group extension info, plus a public group binding. Nothing validates or links these
 * values; callers read and set them through the properties.
 */
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB;
using NordeMex.DebugUtilities;
using FenveRex.Extentions.InsertElements.VirtualGrid.Binding;
using FenveRex.Extentions.InsertElements.VirtualGrid.Schemas;
using FenveRex.Extentions.InsertElements.VirtualGrid;

namespace FenveRex.Extentions.InsertElements.Grouping
{
    public class MepSchemaSubclass
    {
        private bool _locked = false;

        /// <summary>
        /// -1 marks an index as unset, and the parameterless constructor leaves both indices at -1.
        /// </summary>
        private int _xIndex = -1, _yIndex = -1;
        private VirtualGridInfo _gridInfo = null;
        private LockedGroupExtendInfo _extendInfo = null;

        public GroupToGroupBinding binding;

        public MepSchemaSubclass() { }

        /// <summary>
        /// Only x and y are required; the lock flag defaults to false and both info objects default
        /// to null.
        /// </summary>
        public MepSchemaSubclass(int x, int y, bool locked = false, VirtualGridInfo gridInfo = null, LockedGroupExtendInfo extendInfo = null)
        {
            _xIndex = x;
            _yIndex = y;
            _locked = locked;
            _gridInfo = gridInfo;
            _extendInfo = extendInfo;
        }

        public LockedGroupExtendInfo ExtendInfo
        {
            get { return _extendInfo; }
            set { _extendInfo = value; }
        }

        public VirtualGridInfo GridInfo { get => _gridInfo; set => _gridInfo = value; }

        public int XIndex
        {
            get { return _xIndex; }
            set { _xIndex = value; }
        }

        public int YIndex
        {
            get { return _yIndex; }
            set { _yIndex = value; }
        }
        public bool Locked { get => _locked; set => _locked = value; }
    }
}

/*
 * Holds plain data in two classes: one keeps Revit element ids for a category, an optional family
 * and a type together with a preview bitmap, and the other keeps a field name, its value and an
 * optional caption.
 */
using System.Drawing;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.Controls
{
    public class TreeNodeTagInfo
    {
        private ElementId _categoryId = null;
        private Bitmap _previewImage = null;
        private ElementId _typeId = null;
        private ElementId _familyId = null;

        /// <summary>
        /// Not tied to PreviewImage: neither constructor sets it, so it starts false even when the
        /// image passed in is null.
        /// </summary>
        public bool NoImage { get; set; }

        /// <summary>
        /// Leaves the family id null; use the four-argument constructor or set FamilyId afterwards.
        /// </summary>
        public TreeNodeTagInfo(ElementId catId, ElementId typeId, Bitmap image)
        {
            _categoryId = catId;
            _typeId = typeId;
            _previewImage = image;
        }

        public TreeNodeTagInfo(ElementId catId, ElementId famId, ElementId typeId, Bitmap image)
        {
            _categoryId = catId;
            _typeId = typeId;
            _familyId = famId;
            _previewImage = image;
        }

        public ElementId TypeId
        {
            get { return _typeId; }
            set { _typeId = value; }
        }

        public ElementId FamilyId
        {
            get { return _familyId; }
            set { _familyId = value; }
        }

        public Bitmap PreviewImage
        {
            get { return _previewImage; }
            set { _previewImage = value; }
        }

        public ElementId CategoryId
        {
            get { return _categoryId; }
            set { _categoryId = value; }
        }
    }

    public class BidBrowserTreeViewTag
    {
        public string FieldName;
        public object FieldValue;
        public string Caption;

        /// <summary>
        /// Leaves all three fields null until they are assigned.
        /// </summary>
        public BidBrowserTreeViewTag()
        {
        }

        /// <summary>
        /// Caption stays null when the argument is omitted.
        /// </summary>
        public BidBrowserTreeViewTag(string fieldName, object fieldValue, string caption = null)
	    {
        FieldName = fieldName;
        FieldValue = fieldValue;
        Caption = caption;		 
	    }
    }
}

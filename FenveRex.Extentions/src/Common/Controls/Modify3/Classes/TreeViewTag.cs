/*
 * Carries the data stored in a tree node's Tag: field name and value, caption, opening info,
 * change type and display style. It can also apply that style to a WinForms node. The constructors
 * differ only in how the style is given: black text by default, an explicit colour, or a whole
 * style object.
 */
using System;
using System.Drawing;
using FenveRex.Extentions.Common.Openings;

namespace FenveRex.Extentions.Common.Controls.Modify3.Classes
{
    /// <summary>
    /// Класс, описывающий тэг узла дерева для модовления параметров
    /// </summary>
    public class TreeViewTag
    {
        public String FieldName;
        public Object FieldValue;
        public String Caption;
        public String NodeName;
        public OpeningInfo OpeningInf;
        public ElementChangeType ChangeType;
        public CutOpening.TreeViewNodeStyle Style = new CutOpening.TreeViewNodeStyle();

        public TreeViewTag() { }
        public TreeViewTag(String fieldName, Object fieldValue, String caption = null)
        {
            this.FieldName = fieldName;
            this.FieldValue = fieldValue;
            this.Caption = caption;
            this.Style.TextColor = Color.Black;
        }

        public TreeViewTag(String fieldName, Object fieldValue, String caption, Color color)
        {
            this.FieldName = fieldName;
            this.FieldValue = fieldValue;
            this.Caption = caption;
            this.Style.TextColor = color;
        }

        public TreeViewTag(String fieldName, Object fieldValue, String caption, CutOpening.TreeViewNodeStyle nodeStyle)
        {
            this.FieldName = fieldName;
            this.FieldValue = fieldValue;
            this.Caption = caption;
            this.Style = nodeStyle;
        }


        /// <summary>
        /// Sets the text colour, then switches to bold when the style asks for it or the change
        /// type is None. The bold font is built from the owning tree's font. For a node not yet in
        /// a tree, TreeView is null and the exception is swallowed after only the colour has been
        /// applied.
        /// </summary>
        public void ApplyStyleToNode(System.Windows.Forms.TreeNode node)
        {
            if (node == null)
                return;

            try
            {
                node.ForeColor = this.Style.TextColor;
                
                if (this.Style.Bold || this.ChangeType == ElementChangeType.None)
                {
                     
                    node.NodeFont = new System.Drawing.Font(node.TreeView.Font, System.Drawing.FontStyle.Bold);
                    // Text is assigned to itself after the font change so the node's label is laid
                    // out again for the wider bold font.
                    node.Text = node.Text;
                }
            }
            catch { }
        }
    }
}

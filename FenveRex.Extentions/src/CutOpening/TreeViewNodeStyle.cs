/*
 * Display settings for a tree node: image key, text color (black by default) and a bold flag (off
 * by default).
 */
using System.Drawing;

namespace FenveRex.Extentions.CutOpening 
{
    public class TreeViewNodeStyle
    {
        public string ImageKey;
        public Color TextColor = Color.Black;
        public bool Bold=false;
    }
}

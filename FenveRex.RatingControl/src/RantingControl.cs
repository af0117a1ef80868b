/*
 * Draws a row of star shapes and tracks which star the pointer is over and which star was last
 * clicked. OnPaint splits the client width into equal star cells, stores a hit rectangle for each
 * in _starAreas, and calls DrawStar for each star. OnMouseMove and OnClick test the pointer
 * against those stored rectangles, so hit-testing uses the layout from the latest paint. Mouse
 * enter and leave switch _hovering, which decides whether the fill follows the hovered count or
 * the selected count.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace FenveRex.RatingControl
{
  public class RantingControl : Control { protected int _starSpacing = 8;
    protected int _starCount = 5;
    protected Color _outlineColor = Color.FromArgb(100, 100, 100);
    protected Color _hoverColor = Color.FromArgb(251, 188, 000);
    protected Color _selectedColor = Color.FromArgb(251, 188, 000);
    protected Color _gradientColor = Color.FromArgb(251, 200, 000);
    protected int _outlineThickness = 1;

    /// <summary>
    ///      Space between stars.    
    /// </summary>
    public int StarSpacing
    {
      get
      {
        return this._starSpacing;
      }
      set
      {
        if (this._starSpacing != value)
        {
          this._starSpacing = value;
          this.Invalidate();
        }
      }
    }

    public int StarCount
    {
      get
      {
        return this._starCount;
      }
      set
      {
        if (this._starCount != value)
        {
          this._starCount = value;
          // The new array holds empty rectangles, so no star can be hit until the next paint fills
          // them in. StarCount must stay positive because OnPaint divides by it.
          this._starAreas = new Rectangle[this._starCount];
          this.Invalidate();
        }
      }
    }

    public bool IsHovering
    {
      get
      {
        return this._hovering;
      }
    }

    public Color OutlineColor
    {
      get
      {
        return this._outlineColor;
      }
      set
      {
        if (this._outlineColor != value)
        {
          this._outlineColor = value;
          this.Invalidate();
        }
      }
    }

    public Color HoverColor
    {
      get
      {
        return this._hoverColor;
      }
      set
      {
        if (this._hoverColor != value)
        {
          this._hoverColor = value;
          this.Invalidate();
        }
      }
    }

    public Color SelectedColor
    {
      get
      {
        return this._selectedColor;
      }
      set
      {
        if (this._selectedColor != value)
        {
          this._selectedColor = value;
          this.Invalidate();
        }
      }
    }

    public Color GradientColor
    {
      get
      {
        return this._gradientColor;
      }
      set
      {
        if (this._gradientColor != value)
        {
          this._gradientColor = value;
          this.Invalidate();
        }
      }
    }

    public int OutlineThickness
    {
      get
      {
        return this._outlineThickness;
      }
      set
      {
        if (this._outlineThickness != value)
        {
          this._outlineThickness = value;
          this.Invalidate();
        }
      }
    }

    public int HoveredStar
    {
      get
      {
        return this._hoveredStar;
      }
    }

    public int SelectedStar
    {
      get
      {
        return this._selectedStar;
      }
    }

    public RantingControl()
      : base()
    {
      // Double-buffered user painting keeps the redraw on every mouse move from flickering.
      // ResizeRedraw is needed because star sizes come from Width and Height.
      this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      this.SetStyle(ControlStyles.UserPaint, true);
      this.SetStyle(ControlStyles.DoubleBuffer, true);
      this.SetStyle(ControlStyles.ResizeRedraw, true);

      this.Width = 120;
      this.Height = 18;

      // The array is sized for the default five stars so that OnPaint can index it on the first
      // paint.
      this._starAreas = new Rectangle[this.StarCount];

      this.InitializeComponent();
    }

    protected override void OnPaint(PaintEventArgs pe)
    {
      // Stars that are not filled are only painted inside their outline, so clearing first removes
      // fills left over from the last state.
      pe.Graphics.Clear(this.BackColor);

      // With zero margins, the default 120 px width and 8 px spacing leave 120 - 32 = 88 px, so 88
      // / 5 gives 17 px stars at X = 0, 25, 50, 75 and 100.
      int effectiveWidth = this.Width - (this.Margin.Left + this.Margin.Right + this.StarSpacing * (this.StarCount - 1));

      int starWidth = effectiveWidth / this.StarCount;
      int starHeight = this.Height - (this.Margin.Top + this.Margin.Bottom);

      Rectangle star = new Rectangle(this.Margin.Left, this.Margin.Top, starWidth, starHeight);
      for (int i = 0; i < this.StarCount; i++)
      {
        // The hit area starts half a spacing to the left of the star and ends at its right edge.
        // For a 17 px star at X = 25, that covers 21 to 41, and pointer positions in the gap from
        // 17 to 20 match no star.
        this._starAreas[i].X = star.X - this.StarSpacing / 2;
        this._starAreas[i].Y = star.Y;
        this._starAreas[i].Width = star.Width + this.StarSpacing / 2;
        this._starAreas[i].Height = star.Height;

        this.DrawStar(pe.Graphics, star, i);

        star.X += star.Width + this.StarSpacing;
      }

      base.OnPaint(pe);
    }

    /// <summary>
    /// _hoveredStar and _selectedStar are one-based counts, so a star at index i is filled when the
    /// count is greater than i. For example, a count of 3 fills indexes 0, 1 and 2. While the
    /// pointer is over the control, only the hovered count is used.
    /// </summary>
    protected void DrawStar(Graphics g, Rectangle rect, int starAreaIndex)
    {
      Brush starBrush;
      Pen outlinePen = new Pen(this.OutlineColor, this.OutlineThickness);

      if (this._hovering && this._hoveredStar > starAreaIndex)
      {
        starBrush = new System.Drawing.Drawing2D.LinearGradientBrush(rect,
          this.HoverColor,
          this.GradientColor,
          System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
      }
      else if (!this._hovering && this._selectedStar > starAreaIndex)
      {
        starBrush = new System.Drawing.Drawing2D.LinearGradientBrush(rect,
          this.SelectedColor,
          this.GradientColor,
          System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
      }
      else
      {
        starBrush = new SolidBrush(this.BackColor);
      }

      // The ten points alternate between outer tips and inner corners, going clockwise from the
      // top centre, with positions given in 64ths of the cell. Integer division truncates, so for
      // a 17 px width point 1 sits 17 * 42 / 64 = 11 px in.
      PointF[] points = new PointF[10];
      points[0].X = rect.X + rect.Width / 2;
      points[0].Y = rect.Y + 0;

      points[1].X = rect.X + (rect.Width * 42) / 64;
      points[1].Y = rect.Y + (rect.Height * 19) / 64;

      points[2].X = rect.X + rect.Width;
      points[2].Y = rect.Y + (rect.Height * 22) / 64;

      points[3].X = rect.X + (rect.Width * 48) / 64;
      points[3].Y = rect.Y + (rect.Height * 38) / 64;

      points[4].X = rect.X + (rect.Width * 52) / 64;
      points[4].Y = rect.Y + (rect.Height) / 1;

      points[5].X = rect.X + rect.Width / 2;
      points[5].Y = rect.Y + (rect.Height * 52) / 64;

      points[6].X = rect.X + (rect.Width * 12) / 64;
      points[6].Y = rect.Y + (rect.Height) / 1;

      points[7].X = rect.X + rect.Width / 4;
      points[7].Y = rect.Y + (rect.Height * 38) / 64;

      points[8].X = rect.X + 0;
      points[8].Y = rect.Y + (rect.Height * 22) / 64;

      points[9].X = rect.X + (rect.Width * 22) / 64;
      points[9].Y = rect.Y + (rect.Height * 19) / 64;

      g.FillPolygon(starBrush, points);
      g.DrawPolygon(outlinePen, points);
    }

    protected override void OnMouseEnter(EventArgs ea)
    {
      this._hovering = true;

      this.Invalidate();

      base.OnMouseEnter(ea);
    }

    protected override void OnMouseLeave(EventArgs ea)
    {
      this._hovering = false;

      this.Invalidate();

      base.OnMouseLeave(ea);
    }

    /// <summary>
    /// The first area that contains the pointer sets the hovered count. The event fires with a null
    /// sender on every move over a star, even when the count does not change. Moving over a gap
    /// keeps the previous count.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs args)
    {
      for (int i = 0; i < this.StarCount; i++)
      {
        if (this._starAreas[i].Contains(args.X, args.Y))
        {
          this._hoveredStar = i + 1;

          if (HoveredItemIndexChanged != null)
          {
            HoveredItemIndexChanged(null, args);
          }

          this.Invalidate();
          break;
        }
      }
      base.OnMouseMove(args);
    }

    protected override void OnClick(EventArgs args)
    {
      // EventArgs carries no position, so the current cursor location is converted to client
      // coordinates.
      Point p = this.PointToClient(Control.MousePosition);

      for (int i = 0; i < this.StarCount; i++)
      {
        if (this._starAreas[i].Contains(p))
        {
          this._hoveredStar = i + 1;
          // A click sets the hovered count and the selected count together. A click outside every
          // area changes neither.
          this._selectedStar = i + 1;

          this.Invalidate();
          break;
        }
      }

      base.OnClick(args);
    }

    protected Rectangle[] _starAreas;
    protected bool _hovering;

    /// <summary>
    /// Both counts start at 0, which means no star is filled.
    /// </summary>
    protected int _hoveredStar;
    protected int _selectedStar;

   

    public event EventHandler HoveredItemIndexChanged;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }
    private System.ComponentModel.IContainer components;

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }

    #endregion
  }
}

using System.Windows.Forms;

namespace FenveRex.Extentions.Forms.Moddles.UniversalBrowser2
{
    /// <summary>
    /// The universal type browser's designer piece: the family tree on the left, the type images (and the assembly list
    /// that AssemblyWindowVisible shows) on the right. Its image lists start empty: the previews are added as the tree's
    /// nodes are chosen.
    /// </summary>
    partial class MUniversalTypeBrowser
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.splitContainer1 = new SplitContainer();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.familyTree = new TreeView();
            this.tableLayoutPanel3 = new TableLayoutPanel();
            this.ListViewImages = new ListView();
            this.ImageListImagesLarge = new ImageList(this.components);
            this.assemblyListView = new ListView();
            this.imageListAssemblies = new ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.FixedPanel = FixedPanel.Panel1;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel2);
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel3);
            this.splitContainer1.Size = new System.Drawing.Size(360, 447);
            this.splitContainer1.SplitterDistance = 220;
            this.splitContainer1.TabIndex = 40;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel2.Controls.Add(this.familyTree, 0, 0);
            this.tableLayoutPanel2.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // familyTree
            // 
            this.familyTree.Dock = DockStyle.Fill;
            this.familyTree.HideSelection = false;
            this.familyTree.Name = "familyTree";
            this.familyTree.TabIndex = 0;
            this.familyTree.AfterSelect += new TreeViewEventHandler(this.familyTree_AfterSelect);
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel3.Controls.Add(this.ListViewImages, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.assemblyListView, 0, 1);
            this.tableLayoutPanel3.Dock = DockStyle.Fill;
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 2;
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 0f));
            this.tableLayoutPanel3.TabIndex = 0;
            // 
            // ListViewImages
            // 
            this.ListViewImages.Dock = DockStyle.Fill;
            this.ListViewImages.HideSelection = false;
            this.ListViewImages.LargeImageList = this.ImageListImagesLarge;
            this.ListViewImages.MultiSelect = false;
            this.ListViewImages.Name = "ListViewImages";
            this.ListViewImages.TabIndex = 3;
            this.ListViewImages.UseCompatibleStateImageBehavior = false;
            // 
            // ImageListImagesLarge
            // 
            this.ImageListImagesLarge.ColorDepth = ColorDepth.Depth24Bit;
            this.ImageListImagesLarge.ImageSize = new System.Drawing.Size(128, 128);
            this.ImageListImagesLarge.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // assemblyListView
            // 
            this.assemblyListView.LargeImageList = this.imageListAssemblies;
            this.assemblyListView.Name = "assemblyListView";
            this.assemblyListView.Size = new System.Drawing.Size(0, 0);
            this.assemblyListView.TabIndex = 4;
            this.assemblyListView.UseCompatibleStateImageBehavior = false;
            // 
            // imageListAssemblies
            // 
            this.imageListAssemblies.ColorDepth = ColorDepth.Depth8Bit;
            this.imageListAssemblies.ImageSize = new System.Drawing.Size(128, 128);
            this.imageListAssemblies.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // MUniversalTypeBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "MUniversalTypeBrowser";
            this.Size = new System.Drawing.Size(360, 447);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

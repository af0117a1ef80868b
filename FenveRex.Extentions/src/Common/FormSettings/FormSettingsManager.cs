/*
 * Keeps window size, position, splitter distance and optional per-form settings between sessions,
 * keyed by each form's full type name. A lazily created singleton loads the dictionary from
 * FormSettingsManager.xml through ApplicationData on first use. SaveFormData takes a FormData
 * snapshot of a form and rewrites the whole file at once. LoadFormData applies the stored data
 * back and pulls the window inside the primary screen. Exceptions from loading, saving and
 * applying are caught, so a bad settings file does not stop a form from opening.
 */
namespace FenveRex.Extentions.Common.FormSettings
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using NordeMex.DebugUtilities;
    using Common.Controls;

    /// <summary>
    /// manages load and save of form size and location
    /// </summary>
    public class FormSettingsManager : IDisposable
    {
        /// <summary>
        /// Maps a form's full type name to its last saved data. The constructor replaces it with
        /// the deserialized dictionary.
        /// </summary>
        public SerializableDictionary<string, FormData> Items = new SerializableDictionary<string, FormData>();

        static FormSettingsManager _instance;
        /// <summary>
        /// Created on the first call to SaveFormData or LoadFormData, and that first call triggers
        /// the file load.
        /// </summary>
        static FormSettingsManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FormSettingsManager();
                }
                return _instance;
            }
        }

        FormSettingsManager()
        {
            // load last saved state
            try
            {
                // A missing or unreadable file is ignored. If deserialization gives null, the
                // check below restores an empty dictionary.
                Items = Utilities.ApplicationData.DeserializeXml(Items.GetType(), "FormSettingsManager.xml") as SerializableDictionary<string, FormData>;
            }
            catch { }
            if (Items == null)
            {
                Items = new SerializableDictionary<string, FormData>();
            }
        }

        /// <summary>
        /// Writes the dictionary back to the same file and logs any failure instead of throwing it.
        /// </summary>
        public void Dispose()
        {
            // save for next time
            try
            {
                Utilities.ApplicationData.SerializeXml(Items, "FormSettingsManager.xml");
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" Dispose()  ", ex);
            }
        }

        /// <summary>
        ///  save the form data
        /// </summary>
        /// <param name="form">form </param>
        public static void SaveFormData(Form form)
        {
            // Overwrites any earlier entry for the same form type, so all instances of one form
            // class share a single entry. The file is rewritten on every save.
            try
            {
                // save dimension
                Instance.Items[form.GetType().FullName] = new FormData(form);

                // serialize to disk
                Utilities.ApplicationData.SerializeXml(Instance.Items, "FormSettingsManager.xml");
            }
            catch(Exception ex)
            {
                DebugUtils.WriteLine(" SaveFormData(System.Windows.Forms.Form form)  ", ex);
            }
        }

        /// <summary>
        /// load the form data
        /// </summary>
        /// <param name="form"></param>
        public static void LoadFormData(Form form)
        {
            // A form with no stored entry keeps its own default size and location.
            try
            {
                // load dimension
                if (Instance.Items.ContainsKey(form.GetType().FullName))
                {
                    var frmData = Instance.Items[form.GetType().FullName];
                    if (frmData != null)
                    {
                        frmData.SetData(form);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" LoadFormData(System.Windows.Forms.Form form)  ", ex);
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Explicit interface implementation that forwards to the public Dispose and logs anything
        /// it throws.
        /// </summary>
        void IDisposable.Dispose()
        {
            try
            {
                Dispose();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" IDisposable.Dispose()  ", ex);
            }
        }
        #endregion
    }

    /// <summary>
    /// Snapshot of a form's bounds, splitter position and optional custom settings. Public fields
    /// and a parameterless constructor let XML serialization read and write it.
    /// </summary>
    public class FormData
    {
        public int X;
        public int Y;
        public int Height;
        public int Width;
        public int SplitterDistance;

        /// <summary>
        /// dnamic key value dictionary
        /// you can save whatever you want here
        /// check https://stackoverflow.com/questions/51487957/ixmlserializable-dictionary-serialisation-issue-with-bool-types/51489392#51489392
        /// </summary>
        public SerializableDictionary<string, object> FormSpecificSettings;

        public FormData()
        {

        }

        public FormData(Form form)
        {
            // For a minimized or maximized form, RestoreBounds is stored, so reopening restores
            // the normal-state size rather than the maximized one.
            System.Drawing.Rectangle bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
            X = bounds.X;
            Y = bounds.Y;
            Height = bounds.Height;
            Width = bounds.Width;

            // save splitter distance
            SplitContainer splitter = GetSplitter(form);
            if (splitter != null)
            {
                SplitterDistance = splitter.SplitterDistance;
            }

            // Only forms implementing ISettingsProvider contribute extra settings; for other forms
            // FormSpecificSettings stays null.
            if (form is ISettingsProvider fs)
            {
                FormSpecificSettings = fs.Settings;
            }
        }

        /// <summary>
        /// Checks the form's direct controls for a SplitContainer. Inside an ElementBrowserCompact
        /// it searches two levels down for a BidBrowser and then checks that browser's direct
        /// children. The first SplitContainer found is returned, or null if there is none.
        /// </summary>
        SplitContainer GetSplitter(Form form)
        {
            // find splitter on form
            try
            {
                foreach (Control c in form.Controls)
                {
                    if (c is SplitContainer)
                    {
                        return c as SplitContainer;
                    }
                    else if (c is ElementBrowserCompact)
                    {
                        foreach (Control c1 in c.Controls)
                        {
                            foreach (Control c2 in c1.Controls)
                            {
                                if (c2 is BidBrowser)
                                {
                                    foreach (Control c3 in c2.Controls)
                                    {
                                        if (c3 is SplitContainer)
                                        {
                                            return c3 as SplitContainer;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetSplitter(System.Windows.Forms.Form form)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// sets the data from serialized data
        /// </summary>
        /// <param name="form"></param>
        public void SetData(Form form)
        {
            // Negative coordinates become zero. A window past the primary screen's right or bottom
            // edge is then moved back; for example, X 1800 with Width 400 on a 1920-wide screen
            // gives X 1520. The adjusted values are written back into the fields.
            if (X < 0) X = 0;
            if (Y < 0) Y = 0;

            // set form size back
            int screenWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            int screenHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            //
            if ((X + Width) > screenWidth)
                X = screenWidth - Width;
            if ((Y + Height) > screenHeight)
                Y = screenHeight - Height;

            // change size
            form.SuspendLayout();

            // set form size back
            form.Size = new Size(Width, Height);
            form.Location = new Point(X, Y);

            // get splitter
            SplitContainer splitter = GetSplitter(form);
            if (null != splitter)
            {
                // A stored distance of zero means none was saved, so the splitter keeps its
                // current value.
                if (SplitterDistance > 0)
                {
                    splitter.SplitterDistance = SplitterDistance;
                }
            }

            // Settings are handed back even when null, but only to forms implementing
            // ISettingsProvider.
            if (form is ISettingsProvider fs)
            {
                fs.Settings = FormSpecificSettings;
            }

            form.ResumeLayout();
        }
    }
}

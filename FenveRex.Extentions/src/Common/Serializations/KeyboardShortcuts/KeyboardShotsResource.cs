/*
 * Reads the current Revit user's keyboard shortcut file from the roaming application data folder
 * and deserializes it into a list of command ids and shortcut strings. Init locates and wraps the
 * XML, and returns null when the file is absent or cannot be read. GetShortcuts then looks up one
 * command on the loaded instance.
 */
using NordeMex.DebugUtilities;
using NordeMex.Utilities;
using Autodesk.Revit.ApplicationServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenveRex.Extentions.Common.Serializations.KeyboardShortcuts
{
    /// <summary>
    /// Each item maps the XML attributes CommandId and Shortcuts. GetShortcuts treats Shortcuts as
    /// several key sequences separated by '#'.
    /// </summary>
    public class ShortcutItem
    {
        [System.Xml.Serialization.XmlAttribute("CommandId")]
        public string CommandId;

        [System.Xml.Serialization.XmlAttribute("Shortcuts")]
        public string Shortcuts;

    }


    public class RevitShortcuts
    {

        public List<ShortcutItem> Shortcuts;

        /// <summary>
        /// Get paramenten from serialization..
        /// </summary>
        public static RevitShortcuts Init(Application app)
        {

            RevitShortcuts resourceLines = null;
            try
            {
                string rpath = app.Product +"\\";
                string appDataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                string rootFolder = System.IO.Path.Combine(appDataFolder, @"Autodesk\Revit");
                // The path is %AppData%\Autodesk\Revit\<VersionName>\KeyboardShortcuts.xml, so
                // only the running version's file is read.
                string revitVersionFolder = System.IO.Path.Combine(rootFolder, app.VersionName);
                string KeyboardShortcuts = System.IO.Path.Combine(revitVersionFolder, @"KeyboardShortcuts.xml");


                if (System.IO.File.Exists(KeyboardShortcuts))
                {

                    string text = "";

                    // get file text
                    using (System.IO.StreamReader reader = System.IO.File.OpenText(KeyboardShortcuts))
                    {
                        text = reader.ReadToEnd();
                    }

                    text = text.TrimStart();
                    // Drops any XML declaration and wraps the remaining content in a
                    // RevitShortcuts root, so the deserializer sees an element named after this
                    // type.
                    if (text.StartsWith("<?xml")) { text = text.Substring(text.IndexOf("?>") + 2); }
                    text = "<RevitShortcuts>" + text + "</RevitShortcuts>";

                    resourceLines = NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(text, typeof(RevitShortcuts)) as RevitShortcuts;
                    text = null;

                    System.GC.Collect();

                }

            }
            catch (Exception ex) { DebugUtils.WriteLine(" Init() ", ex); }


            return resourceLines;


        }



        public List<string> GetShortcuts(string commandId)
        {

            List<string> shortcuts = new List<string>();

            try
            {

                foreach (var item in Shortcuts)
                {
                    if (item.CommandId == commandId)
                    {
                        // Only the first item with a matching CommandId is used. A missing
                        // Shortcuts attribute, no match, or a null Shortcuts list gives an empty
                        // list, while a value "VV#VG" yields two entries.
                        if (item.Shortcuts == null) { return shortcuts; }
                        shortcuts = item.Shortcuts.Split('#').ToList();
                        break;
                    }
                }



            }
            catch (Exception ex) { DebugUtils.WriteLine(" GetShortcuts(string commandId)  ", ex); }

            return shortcuts;

        }


    }


}

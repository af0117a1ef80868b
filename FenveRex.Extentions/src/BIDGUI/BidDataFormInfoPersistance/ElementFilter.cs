/*
 * Keeps a filter's field and group lists and saves, as XML through ApplicationData, which rows of
 * a field ListView and a group ListView are checked. The checked rows go under SerializationName,
 * and every row goes under the same name prefixed with "all_". Each Serialize method has a
 * matching Deserialize method that reads the same key back as an ElementFilterSelected.
 * DeserializeSelected logs failures and returns null, while DeserializeAllFields lets exceptions
 * reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


using NordeMex.DebugUtilities;

using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance
{
    public class ElementFilter
    {



        /// <summary>
        /// This is the key for the checked-rows file; the every-row file uses the same key with
        /// "all_" in front.
        /// </summary>
        public string      SerializationName;


        public List<Field> Fields;


        public List<Group> Groups;


        /// <summary>
        /// XmlIgnore keeps this member out of the XML whenever an ElementFilter itself is
        /// serialized.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ElementFilterSelected Selection;







        public void Save()
        {
        }




        /// <summary>
        /// Builds an empty filter that remembers only the given name as its storage key.
        /// </summary>
        public static ElementFilter Load(string filename)
        {
            ElementFilter element = new ElementFilter();
            element.SerializationName = filename;
            return element;
        }







        /// <summary>
        /// Does a linear, case-sensitive search on Name and returns the first match, or null if
        /// none matches; when names are duplicated, the earliest entry wins.
        /// </summary>
        public Field GetField(string name)
        {
            foreach (Field item in Fields)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }

            return null;
        }





        public Group GetGroup(string name)
        {
            foreach (Group item in Groups)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }

            return null;
        }






        /// <summary>
        /// Any failure, such as an absent or malformed file, is logged through DebugUtils and turns
        /// into null, so callers must check for null.
        /// </summary>
        public ElementFilterSelected DeserializeSelected()
        {
            try
            {
                ElementFilterSelected elementFilterSelected = (ElementFilterSelected)ApplicationData.DeserializeXml(typeof(ElementFilterSelected), SerializationName);
                return elementFilterSelected;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" DeserializeSelected()  ", ex);
            }

            return null;
        }






        /// <summary>
        /// Reads the "all_" key; unlike DeserializeSelected, it does not catch exceptions.
        /// </summary>
        public ElementFilterSelected DeserializeAllFields()
        {
            ElementFilterSelected elementFilterSelected = (ElementFilterSelected)ApplicationData.DeserializeXml(typeof(ElementFilterSelected), "all_" + SerializationName);

            return elementFilterSelected;
        }






        /// <summary>
        /// Adds each checked field's tag and its row index together, so Fields[i] and Indexes[i]
        /// describe the same row; for example, checked rows 0 and 3 give Indexes [0, 3]. Groups
        /// record tags only. Every Tag must be a string, or the cast throws.
        /// </summary>
        public void SerializeSelected(ListView listViewFields, ListView listViewGroups)
        {
            ElementFilterSelected elementFilterSelected = new ElementFilterSelected();
            elementFilterSelected.Fields  = new List<string>();
            elementFilterSelected.Groups  = new List<string>();
            elementFilterSelected.Indexes = new List<int>();

            foreach (ListViewItem item in listViewFields.Items)
            {
                if (item.Checked)
                {
                    elementFilterSelected.Fields.Add((string)item.Tag);
                    elementFilterSelected.Indexes.Add(item.Index);
                }
            }


            foreach (ListViewItem item in listViewGroups.Items)
            {
                if (item.Checked)
                {
                    elementFilterSelected.Groups.Add((string)item.Tag);
                }
            }
            ApplicationData.SerializeXml(elementFilterSelected, SerializationName);
        }






        public void SerializeSelected(ElementFilterSelected filterSelected)
        {
            ApplicationData.SerializeXml(filterSelected, SerializationName);
        }






        /// <summary>
        /// Records every row whatever its check state, and leaves Indexes unset.
        /// </summary>
        public void SerializeAllFields(ListView listViewFields, ListView listViewGroups)
        {
            ElementFilterSelected elementFilterSelected = new ElementFilterSelected();
            elementFilterSelected.Fields = new List<string>();
            elementFilterSelected.Groups = new List<string>();

            foreach (ListViewItem item in listViewFields.Items)
            {
                elementFilterSelected.Fields.Add((string)item.Tag);
            }
            foreach (ListViewItem item in listViewGroups.Items)
            {
                elementFilterSelected.Groups.Add((string)item.Tag);
            }
            ApplicationData.SerializeXml(elementFilterSelected, "all_"+SerializationName);
        }

    }
}

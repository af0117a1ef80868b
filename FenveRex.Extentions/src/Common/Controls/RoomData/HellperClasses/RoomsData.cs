using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.Common.Controls.RoomData.HellperClasses
{
    /// <summary>
    /// Which room and wall segment properties the room data shows, kept in the user's settings
    /// folder (the compact room data's file, or the full one's).
    /// </summary>
    public class RoomsData
    {
        /// <summary>
        /// One property: its name (a column of the room data), its caption's key and whether it is shown.
        /// </summary>
        public class RoomsDataProperty
        {
            public string Name;
            public string CaptionKey;
            public bool Checked;
        }

        public string FileName;
        public List<RoomsDataProperty> Rooms = new List<RoomsDataProperty>();
        public List<RoomsDataProperty> WallSegments = new List<RoomsDataProperty>();

        public RoomsData()
        {
        }

        public RoomsData(bool compact)
        {
            FileName = compact ? "_RoomDataCompact.xml" : "_RoomData.xml";
        }

        /// <summary>
        /// The saved settings of that file; null when there are none.
        /// </summary>
        public static RoomsData init(bool compact, string fileName)
        {
            try
            {
                RoomsData data = ApplicationData.DeserializeXml(typeof(RoomsData), fileName, false) as RoomsData;
                if (data != null)
                {
                    data.FileName = fileName;
                }
                return data;
            }
            catch
            {
                return null;
            }
        }

        public void AddRoom(string name, string captionKey, bool isChecked)
        {
            Rooms.Add(new RoomsDataProperty { Name = name, CaptionKey = captionKey, Checked = isChecked });
        }

        public void AddWallSegment(string name, string captionKey, bool isChecked)
        {
            WallSegments.Add(new RoomsDataProperty { Name = name, CaptionKey = captionKey, Checked = isChecked });
        }

        /// <summary>
        /// True when the property is there and shown.
        /// </summary>
        public bool GetPropertyValue(string name)
        {
            return Rooms.Concat(WallSegments).Any(p => p.Name == name && p.Checked);
        }

        /// <summary>
        /// Checks the form's check boxes named prefix + property name as the properties are.
        /// </summary>
        public void SetCheckBoxes(Form form, string prefix)
        {
            foreach (RoomsDataProperty property in Rooms.Concat(WallSegments))
            {
                foreach (CheckBox checkBox in form.Controls.Find(prefix + property.Name, true).OfType<CheckBox>())
                {
                    checkBox.Checked = property.Checked;
                }
            }
        }

        public void Serialize()
        {
            ApplicationData.SerializeXml(this, FileName);
        }
    }
}

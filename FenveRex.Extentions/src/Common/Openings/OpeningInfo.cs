using Autodesk.Revit.DB;
using NordeMex.ElementUtils;
using NordeMex.ElementUtils.StorageClasses;
using NordeMex.Geometry;

namespace FenveRex.Extentions.Common.Openings
{
    /// <summary>
    /// The stored information of an opening made for a window or door (OpeningsProjectInfoPersistence keeps one per
    /// opening, serialized to XML), which the element browser's openings mode carries in its rows (the opening info
    /// column) and tree tags: the opening, the window it is made for, the link instance that places the window's
    /// model ("-1" for a window of the current model), the wall it cuts, and the opening's state when it was last
    /// agreed (extendedInfo).
    /// </summary>
    public class OpeningInfo
    {
        public string openingUID;
        public string formOpeningFromUID;
        public string linkInstanceUID;
        public string openingCutsUID;
        public string newOpeningUID;
        public int openingID = -1;
        public bool HasWHParam;
        public OpeningExtendedInfo extendedInfo;

        public OpeningInfo()
        {
        }

        public OpeningInfo(string openingUID, string formOpeningFromUID, string linkInstanceUID, string openingCutsUID,
            string newOpeningUID, int openingID, bool hasWHParam)
        {
            this.openingUID = openingUID;
            this.formOpeningFromUID = formOpeningFromUID;
            this.linkInstanceUID = linkInstanceUID;
            this.openingCutsUID = openingCutsUID;
            this.newOpeningUID = newOpeningUID;
            this.openingID = openingID;
            this.HasWHParam = hasWHParam;
        }

        /// <summary>
        /// Keeps the opening's current state (position, host and size), which undo restores.
        /// </summary>
        public void FillOpeningInfo(Element opening)
        {
            if (opening == null)
                return;
            double width = 0, heigth = 0;
            CommonOpening.GetDimensions(opening, ref width, ref heigth, opening.Document);
            FamilyInstance instance = opening as FamilyInstance;
            extendedInfo = new OpeningExtendedInfo
            {
                Position = new XYZPoint(LocationUtils.GetLocationPointPoint(opening)),
                HostId = instance != null && instance.Host != null ? instance.Host.Id.IntegerValue : -1,
                Width = width,
                Heigth = heigth
            };
        }
    }

    /// <summary>
    /// The state of an opening when its information was last stored: insertion point, host wall id, width and
    /// height (display units, as CommonOpening.GetDimensions reads them).
    /// </summary>
    public class OpeningExtendedInfo
    {
        public XYZPoint Position;
        public int HostId = -1;
        public double Width;
        public double Heigth;
    }
}

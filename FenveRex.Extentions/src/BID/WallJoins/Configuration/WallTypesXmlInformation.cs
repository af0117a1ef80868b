using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using FenveRex.Extentions.BID.WallJoins.Configuration;
using Autodesk.Revit.DB.Structure;
using System.Linq;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.BID.WallJoins.Configuration
{
    /// <summary>
    /// Represents Information about gapdistance and joinability for a wall type
    /// </summary>
    public class WallTypeGapInformation
    {
        #region Privat fields

        /// <summary>
        /// Stored as an integer id, so it is only meaningful in the document it was read from.
        /// </summary>
        private int _elementId;

        private string _uniqueId;

        private string _typeName;

        private string _typeFamilyName;

        private double _gapDistance;

        private bool _allowJoins; 
        #endregion

        #region Public Properties

        /// <summary>
        /// Indicates if joins are allowed for this wall type.
        /// </summary>
        public bool AllowJoins
        {
            get { return _allowJoins; }
            set { _allowJoins = value; }
        }
	

        /// <summary>
        /// Stored as a raw double; entries created from elements start at 0.
        /// </summary>
        public double GapDistance
        {
            get { return _gapDistance; }
            set { _gapDistance = value; }
        }
	

        public string TypeFamilyName
        {
            get { return _typeFamilyName; }
            set { _typeFamilyName = value; }
        }
	

        public string TypeName
        {
            get { return _typeName; }
            set { _typeName = value; }
        }
	

        public string UniqueId
        {
            get { return _uniqueId; }
            set { _uniqueId = value; }
        }
	

        public int ElementId
        {
            get { return _elementId; }
            set { _elementId = value; }
        } 
        #endregion


    
    }

    /// <summary>
    /// Used to store wall types gap information to xml file.
    /// </summary>
    public class WallTypesXmlInformation
    {
        #region Default Values
        /// <summary>
        /// New entries allow joins by default, and lookups that find no entry also return true.
        /// </summary>
        private const bool _defaultIfUnjoinAllowed = true; 
        #endregion

        #region Public Properties

        /// <summary>
        /// Public so it can be serialized to XML; it may be null after loading, which every method
        /// checks.
        /// </summary>
        public List<WallTypeGapInformation> _wallTypes;
     
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor that creates wall type collection.
        /// </summary>
        public WallTypesXmlInformation()
        {
            _wallTypes = new List<WallTypeGapInformation>();
        } 
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns a wall type based on its type name
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public WallTypeGapInformation GetTypeInformation(string typeName)
        {
            if (_wallTypes != null)
            {
                WallTypeGapInformation wi = null;
                try
                {
                    // The first entry whose type name matches wins, so two families sharing a type
                    // name cannot be told apart here. An entry without a type name does not match.
                    wi = _wallTypes.Where(x => string.Equals(x.TypeName, typeName)).FirstOrDefault();
                }
                catch (Exception)
                {
                }

                return wi;
            }
            return null;
            
        }

        /// <summary>
        /// Returns informations based on type name and family name.
        /// </summary>
        /// <param name="typeName"></param>
        /// <param name="familyName"></param>
        /// <returns></returns>
        public WallTypeGapInformation GetTypeInformation(string typeName, string familyName)
        {
            if (_wallTypes != null)
            {
                WallTypeGapInformation wi = null;
                try
                {
                    // An entry without a type or family name does not match and does not stop the
                    // search.
                    wi = _wallTypes.Where(x => string.Equals(x.TypeName, typeName) && string.Equals(x.TypeFamilyName, familyName)).FirstOrDefault();
                }
                catch (Exception)
                {
                }

                return wi;
            }
            return null;

        }
        /// <summary>
        /// Add or update gap distance for specific type
        /// </summary>
        public void AddUpdateType(WallTypeGapInformation gapInfo)
        {
            if (_wallTypes != null)
            {
                // Entries are matched by type name plus family name, so this match agrees with the
                // lookup used on the next line.
                if (IsInList(gapInfo))
                {
                    WallTypeGapInformation previousElement = GetTypeInformation(gapInfo.TypeName, gapInfo.TypeFamilyName);
                    // The existing instance is changed in place, so callers holding it see the new
                    // values.
                    this.Update(gapInfo, previousElement);
                }
                else
                {
                    _wallTypes.Add(gapInfo);
                }
            }
            else
            {
                this._wallTypes = new List<WallTypeGapInformation> { gapInfo };
            }

        }
        /// <summary>
        /// Returns the existing entry unchanged if one matches, and adds a default entry otherwise;
        /// returns null if either name parameter is missing.
        /// </summary>
        public WallTypeGapInformation AddUpdateType(Element e)
        {
            if (_wallTypes != null)
            {
                var typeNameParameter = e.GetParameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                var familyNameParameter = e.GetParameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM);

                if (typeNameParameter != null && familyNameParameter != null)
                {
                    var wt = this.GetTypeInformation(typeNameParameter.AsString(), familyNameParameter.AsString());
                    if (wt == null)
                    {
                        wt = FromElement(e);
                        _wallTypes.Add(wt);
                    }
                    return wt;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // When the list is null, the name parameters are not checked, so a failed read
                // still adds an entry with empty names.
                WallTypeGapInformation gapInfo = this.FromElement(e);
                this._wallTypes = new List<WallTypeGapInformation> { gapInfo };
                return gapInfo;
            }
        } 

        /// <summary>
        /// Returns a gap item, based on a given element.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private WallTypeGapInformation FromElement(Element e)
        {
            WallTypeGapInformation gapInfo = new WallTypeGapInformation();
            // A failure partway through leaves the fields that come later at their default values.
            try
            {
                gapInfo.AllowJoins = WallTypesXmlInformation._defaultIfUnjoinAllowed;
                gapInfo.ElementId = e.Id.IntegerValue;
                gapInfo.UniqueId = e.UniqueId;
                gapInfo.GapDistance = 0;
                gapInfo.TypeName = e.GetParameter(BuiltInParameter.SYMBOL_NAME_PARAM).AsString();
                gapInfo.TypeFamilyName = e.GetParameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM).AsString();
            }
            catch (Exception)
            {
            }
            return gapInfo;
        }

        /// <summary>
        /// Update old information
        /// </summary>
        /// <param name="newInfo"></param>
        /// <param name="oldInfo"></param>
        private void Update(WallTypeGapInformation newInfo, WallTypeGapInformation oldInfo)
        {
            oldInfo.AllowJoins = newInfo.AllowJoins;
            oldInfo.ElementId = newInfo.ElementId;
            oldInfo.GapDistance = newInfo.GapDistance;
            oldInfo.TypeFamilyName = newInfo.TypeFamilyName;
            oldInfo.TypeName = newInfo.TypeName;
            oldInfo.UniqueId = newInfo.UniqueId;
        }

        /// <summary>
        /// Checks if there is an entry with the same name and family name in wall type informations.
        /// </summary>
        /// <param name="gapInfo"></param>
        /// <returns></returns>
        public bool IsInList(WallTypeGapInformation gapInfo)
        {
            if (gapInfo != null && _wallTypes != null)
            {
                try
                {
                    // An entry with a null name does not match and does not stop the search.
                    return _wallTypes.Any(x => string.Equals(x.TypeName, gapInfo.TypeName) && string.Equals(x.TypeFamilyName, gapInfo.TypeFamilyName));
                }
                catch (Exception)
                {   
                   
                }
            }
            return false;
           
        }

        /// <summary>
        /// Returns gap distance for the given wall type.
        /// </summary>
        /// <returns></returns>
        public double GetGapDistanceForType(Wall wall, double defaultGapDistance = 0)
        {
            if (wall != null && wall.WallType != null)
            {
                try
                {
                    // The match uses WallType.Name and not the type name parameter, so both have
                    // to hold the same value.
                    var v = GetTypeInformation(wall.WallType.Name, wall.WallType.GetParameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM).AsString());
                    if (v != null)
                    {
                        return v.GapDistance;
                    }
                }
                catch (Exception)
                {
                }
            }
            // Returned when the wall is null, has no entry, or the lookup throws.
            return defaultGapDistance;
            
        }

        /// <summary>
        /// Indicates if the given wall is allowed to take part of an unjoin operation.
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        internal bool GetIfUnjoinIsAllowed(Wall wall)
        {
            if (wall != null && wall.WallType != null)
            {
                try
                {
                    var v = GetTypeInformation(wall.WallType.Name, wall.WallType.GetParameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM).AsString());
                    if (v != null)
                    {
                        return v.AllowJoins;
                    }
                }
                catch (Exception)
                {
                    
                }
            }
            // Walls with no entry, or whose lookup fails, are treated as allowed.
            return true;
        } 
        #endregion
    }

}

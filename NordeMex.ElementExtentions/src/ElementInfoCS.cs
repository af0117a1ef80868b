/*
 * Builds, for one Revit element, a flat record of text values: identity, category, family and
 * type, phase, level, room, space, zone, host, assembly, group, MEP system and project parameters.
 * Static helpers build such records in bulk, find hosts, hosted elements, rooms and spaces, and
 * export records to DataTables. A record is filled either in one pass by Init or piece by piece by
 * the group initializers chosen through ElementFieldGroups flags, and both routes write through
 * shared private helpers such as SetHostData, SetSpaceByRoom, SetSomeHostFields and
 * InitializeAssemblyFields. Order matters because later steps read what earlier ones wrote: the
 * room falls back to values from the space, the level falls back to the host, and fill-if-empty
 * host fields keep the first value written. Most failed lookups land in empty catch blocks, so
 * callers see null or unchanged fields rather than exceptions.
 */
namespace NordeMex.ElementExtentions
{
    using System;
    using System.Collections.Generic;
	using System.Data;
    using System.Linq;
    using System.Text;

	using Autodesk.Revit.UI;
    using Autodesk.Revit.DB;
	using Autodesk.Revit.DB.Architecture;
    using Autodesk.Revit.DB.Mechanical;
    using Autodesk.Revit.DB.Structure;
    using Autodesk.Revit.UI.Selection;

	using FenveRex.UnitUtilities;

	using NordeMex.Global;
	using NordeMex.ElementExtentions.StorageClasses;
	
	using NordeMex.ElementUtils;
	using NordeMex.DebugUtilities;
	using NordeMex.Geometry;

	using NordeMex.MepUtils;
	using Ac.Mui;

	/// <summary>
	/// Record type with equality by FullId through IEquatable and a shallow copy through
	/// ICloneable. Its descriptive values are public fields rather than properties, which lets
	/// GetValueString reach them by reflection on the field name.
	/// </summary>
	public class ElementInfoCS : IEquatable<ElementInfoCS>, ICloneable
	{
		public List<Child> childs;
		public object AdditionalElement;
		public object AdditionalData;
		/// <summary>
		/// Backing flag for ReadOnly. ConvertElementsToElementInfoCSList sets it when the element
		/// is linked relative to the current document; nothing in this class refuses writes because
		/// of it.
		/// </summary>
		bool readOnly;

		/// <summary>
		/// Integer element id. It stays 0 until Init with initFull, InitalizeFieldsByGroups or
		/// InitalizeCommonFields assigns it, and GetHashCode hashes it.
		/// </summary>
		public int Id;
		/// <summary>
		/// Holds only the file-name part from Path.GetFileName, so an unsaved document with an
		/// empty path gives an empty string, and same-named models in different folders share this
		/// value.
		/// </summary>
		public string Document; //document name
		/// <summary>
		/// Element id and full document path joined by a dash, for example id 1234 gives "1234-"
		/// followed by the path. Equals compares this value, so the same id in two documents stays
		/// distinct.
		/// </summary>
		public string FullId;
		/// <summary>
		/// After Init or InitalizeCommonFields it carries the category in front: category "Doors"
		/// and name "X" give "Doors : X", and an empty name leaves just "Doors".
		/// </summary>
		public string FamilyTypeName;
		public string Department;
		public string RoomNumber;
		public string RoomName;
		public string RoomId;
		public double RoomPerimeter;
		public double RoomArea;
		public string Level;
		public string SpaceNumber;
		public string SpaceName;
		public string ZoneName;
		public string Phase;
		public string Category;
		public string Family;
		public string Type;
		public string TypeMark;
		/// <summary>
		/// Interior or exterior classification from GetExternalValue: either a WallFunction member
		/// name or a localized label for separation lines.
		/// </summary>
		public string Functionality;
		/// <summary>
		/// Host id as text, written by whichever SetHostData source first finds a host; the
		/// last-resort HostID parameter can set it even when no element with that id exists.
		/// </summary>
		public string HostID;
		public string HostMark;
		public string HostTypeMark;
		public string HostComments;
		public string HostTypeKeyNote;
		public string HostType;
		public string HostFamily;
		public string HostCategory;
		public string HostTypeDescription;
		public string HostTypeFireRating;
		public string HostTypeAssemblyCode;
		public string HostTypeAssemblyDescription;
		public string HostTypeManufacturer;
		public string AssemblyID;
		public string AssemblyMark;
		public string AssemblyType;
		public string AssemblyFamily;
		public string AssemblyCategory;
		public string GroupID;
		public string GroupName;
		public string SystemType;
		public string SystemName;
		public string Mark;

		/// <summary>
		/// Read from project parameters named BID_Phase and BID_Keynote and converted with
		/// Convert.ToString; they stay null when the element lacks the parameter.
		/// </summary>
		public string BID_Phase;
		public string BID_Keynote;

		/// <summary>
		/// Key-value store created lazily by AddOrRefreshAdditionalProperty, so it is null until
		/// the first key is stored.
		/// </summary>
		public AdditionalObjects AdditionalProperties;
		
		/// <summary>
		/// Joins with a bare colon: Family "Desk" and Type "Large" give "Desk:Large". A null part
		/// becomes empty text, so a missing type gives "Desk:".
		/// </summary>
		public string FamilyAndType
		{
			get
			{
				return this.Family + ":" + this.Type;
			}
		}

		/// <summary>
		/// Same join with a spaced colon, "Desk : Large", which matches the separator placed after
		/// the category in FamilyTypeName.
		/// </summary>
		public string Family_And_Type
		{
			get
			{
				return this.Family + " : " + this.Type;
			}
		}

		/// <summary>
		/// Four-part key such as "Desk:Large:Furniture:Model.rvt". The document name keeps
		/// identical family types from different models apart.
		/// </summary>
		public string FamilyAndTypeAndCategoryAndDocument
		{

			get
			{
				return this.Family + ":" + this.Type + ":" + this.Category + ":" + this.Document;
			}
		}

		

		/// <summary>
		/// Set by Init and InitializeArchitecturalFields, either through GetRoom or through the
		/// space's room, and read by SetSpaceByRoom and GetSpatialElement.
		/// </summary>
		Room _room;
		public Room Room
		{
			get
			{
				return _room;
			}
			set
			{
				_room = value;
			}
		}

		Floor _floor;
		public Floor Floor
		{
			get
			{
				return _floor;
			}
			set
			{
				_floor = value;
			}
		}

		Autodesk.Revit.DB.Mechanical.Space _space;
		public Autodesk.Revit.DB.Mechanical.Space Space
		{
			get
			{
				return _space;
			}
			set
			{
				_space = value;
			}
		}

		/// <summary>
		/// The described element. Every constructor given a non-null element sets it, and the group
		/// initializers and SetHostData read only from it, so it must be set before they run.
		/// </summary>
		Element _Element;
		public Element Element
		{
			get
			{
				return _Element;
			}
		}

		/// <summary>
		/// Filled by ref from LevelUtils.GetLevelName in Init, or by SetHostData for spatial
		/// elements. GetLevelByElementInfoCS falls back to a lookup by level name when it stays
		/// null.
		/// </summary>
		Level _levelObject;
		public Level LevelObject
		{
			get
			{
				return _levelObject;
			}
		}

		/// <summary>
		/// Only the one-argument constructor assigns this field; Init does not, so records built
		/// through Init return null here, and the methods in this class use Element.Document
		/// instead.
		/// </summary>
		Document elementDocument;
		public Document ElementDocument
		{
			get
			{
				return elementDocument;
			}
		}

		/// <summary>
		/// Set by SetHostData. Init and InitializeHostFields test it to decide whether host mark,
		/// type mark, keynote and comments can be read.
		/// </summary>
		Element _HostElement;
		public Element HostElement
		{
			get
			{
				return _HostElement;
			}
			set
			{
				_HostElement = value;
			}
		}

        public ConnectorProfileType connectorProfileType = ConnectorProfileType.Invalid;

        /// <summary>
        /// Leaves every field at its default, for callers that assign fields themselves.
        /// </summary>
        public ElementInfoCS()
		{

		}

		/// <summary>
		/// Stores the element and its document without reading any parameter, so Id and all text
		/// fields stay empty; a null element leaves both unset.
		/// </summary>
		public ElementInfoCS(Element element)
		{
			if(element != null)
			{
				this._Element = element;
				this.elementDocument = element.Document;
			}

		}

		/// <summary>
		/// Delegates to Init. The two lists serve different searches: linkedDocuments feeds the
		/// room search in GetRoom, and linkedDocumentsInformation feeds the door and window space
		/// probe in SetSpaceByVector.
		/// </summary>
		public ElementInfoCS(Element element, List<Document> linkedDocuments, bool initFull, List<DocumentInfo> linkedDocumentsInformation = null)
		{
			Init(element, linkedDocuments, initFull, linkedDocumentsInformation);
		}

		/// <summary>
		/// Init without linked documents, so rooms and spaces come only from the element's own
		/// document; with initFull false only the element reference is kept.
		/// </summary>
		public ElementInfoCS(Element element, bool initFull)
		{
			Init(element, null, initFull);
		}

		/// <summary>
		/// Fills the record in one pass; with initFull false it sets only _Element, and even Id
		/// stays 0. The steps run in a fixed order because later ones read earlier results: space
		/// before the room fallback, SetHostData before the level fallback and host marks, and
		/// Category before the FamilyTypeName prefix. A null element leaves the record untouched.
		/// </summary>
		public void Init(Element element, List<Document> linkedDocuments = null, bool initFull = true, List<DocumentInfo> linkedDocumentsInformation = null)
		{
			if (element != null)
			{
				this._Element = element;

				if (!initFull)
				{
					return;
				}

				Autodesk.Revit.DB.Parameter par = null;

				this.Id = element.Id.IntegerValue;
				// Only the file name is kept here; SetFullId on the next line keeps the whole
				// path, so FullId separates models that share a file name.
				this.Document = System.IO.Path.GetFileName(element.Document.PathName);
				SetFullId();

				// The phase is kept for the area lookup below as well as for the Phase text.
				Autodesk.Revit.DB.Phase phase = PhaseUtils.GetPhase(element);
				if (phase != null)
				{
					this.Phase = phase.Name;
				}

				if (element.Category != null)
				{
					this.Category = element.Category.Name;
				}

				// A space element is its own space. The variable is passed by ref to
				// GetFamilyAndTypeInfo, so that call may also fill it.
				Autodesk.Revit.DB.Mechanical.Space space = null;
				if (element is Autodesk.Revit.DB.Mechanical.Space)
				{
					space = element as Autodesk.Revit.DB.Mechanical.Space;
				}
				// Fills Family, Type and the bare FamilyTypeName by ref; the category prefix is
				// added further down, after host and level lookups.
				ElementInfoUtils.GetFamilyAndTypeInfo(element, ref this.Family, ref this.Type, ref this.FamilyTypeName, ref space);
				this.TypeMark = ElementInfoUtils.GetTypeMarkInfo(element);

				// An area is placed by its location point. The space at that point, in the
				// element's phase when one is known, replaces any space found so far.
				if ((element is Autodesk.Revit.DB.Area) && (element.Location is LocationPoint))
				{
					if (phase != null)
					{
						space = element.Document.GetSpaceAtPoint((element.Location as LocationPoint).Point, phase);
					}
					else
					{
						space = element.Document.GetSpaceAtPoint((element.Location as LocationPoint).Point);
					}
				}

				// Remaining fallback through GetSpace, which tries the location point, curve ends
				// and side probes for doors and windows. Its errors are ignored so that a missing
				// space never stops the record.
				if (space == null)
				{
					try
					{
						space = GetSpace(element, linkedDocumentsInformation);
					}
					catch
					{
					}
				}

				// On a space, ROOM_NAME holds the space's own name, and the zone name comes from
				// the space's associated-zone parameter.
				if (space != null)
				{
					this.SpaceNumber = space.Number;

					par = ParameterUtils.GetParameter(space, BuiltInParameter.ROOM_NAME);
					if (par != null)
					{
						this.SpaceName = par.AsString();
					}

					par = ParameterUtils.GetParameter(space, BuiltInParameter.SPACE_ASSOC_ZONE_NAME);
					if (par != null)
					{
						this.ZoneName = par.AsString();
					}
				}
				else
				{
					// A zone has no space, so its own name stands as the zone name.
					if (element is Autodesk.Revit.DB.Mechanical.Zone)
					{
						this.ZoneName = element.Name;
					}
				}

				// Room from the element's own document first, then from linkedDocuments; see
				// GetRoom for how the point is moved between documents.
				this._room = GetRoom(element, linkedDocuments);

				// Without a room object, the space's room is used. Failing that, only the room
				// number and name stored on the space are copied, which leaves RoomId and
				// Department empty.
				if (this.Room == null && space != null)
				{
					if (space.Room != null)
					{
						this._room = space.Room;
					}
					else
					{
						par = ParameterUtils.GetParameter(space, BuiltInParameter.SPACE_ASSOC_ROOM_NUMBER);
						if (par != null)
						{
							this.RoomNumber = par.AsString();
						}

						par = ParameterUtils.GetParameter(space, BuiltInParameter.SPACE_ASSOC_ROOM_NAME);
						if (par != null)
						{
							this.RoomName = par.AsString();
						}
					}
				}

				// Values from a real room overwrite any number and name copied from the space
				// parameters above.
				if (Room != null)
				{
					this.RoomId = Room.Id.IntegerValue.ToString();
					par = ParameterUtils.GetParameter(Room, BuiltInParameter.ROOM_DEPARTMENT);
					if (par != null)
					{
						this.Department = par.AsString();
					}

					par = ParameterUtils.GetParameter(Room, BuiltInParameter.ROOM_NAME);
					if (par != null)
					{
						this.RoomName = par.AsString();
					}

					par = ParameterUtils.GetParameter(Room, BuiltInParameter.ROOM_NUMBER);
					if (par != null)
					{
						this.RoomNumber = par.AsString();
					}
				}

				// Host lookup has to come before the level fallback and the host-mark reads below,
				// since both depend on HostElement.
				SetHostData();

				// Level name of the element itself, also filling _levelObject by ref. When the
				// element has none, the host's level name is used, but then no level object is
				// stored.
				this.Level = LevelUtils.GetLevelName(this._Element, ref this._levelObject);
				if (this.Level == null && this.HostElement != null)
				{
					this.Level = LevelUtils.GetLevelName(this.HostElement);
				}

				// The category goes in front only here: a null category with name "X" gives " :
				// X", because a null string concatenates as empty text.
				if (string.IsNullOrEmpty(this.FamilyTypeName))
				{
					this.FamilyTypeName = this.Category;
				}
				else
				{
					this.FamilyTypeName = this.Category + " : " + this.FamilyTypeName;
				}

				// Interior or exterior classification; for doors and windows it may recurse into
				// the host wall.
				this.Functionality = GetExternalValue(element);

				// Project parameters are looked up by name, and any non-null value becomes text
				// through Convert.ToString, so a number is stored in its text form.
				object o = ParameterUtils.GetParameterValue(this._Element, "BID_Phase");
				if (o != null)
				{
					this.BID_Phase = Convert.ToString(o);
				}

				o = ParameterUtils.GetParameterValue(this._Element, "BID_Keynote");
				if (o != null)
				{
					this.BID_Keynote = Convert.ToString(o);
				}

				o = ParameterUtils.GetParameterValue(this._Element, BuiltInParameter.ALL_MODEL_MARK);
				if (o != null)
				{
					this.Mark = Convert.ToString(o);
				}

				// MEP system name for elements that belong to a system; other elements leave
				// SystemName null.
				o = ParameterUtils.GetParameterValue(this._Element, BuiltInParameter.RBS_SYSTEM_NAME_PARAM);
				if (o != null)
				{
					this.SystemName = Convert.ToString(o);
				}

				// These reads replace the host mark, type mark and keynote that SetHostData filled
				// only-if-empty whenever a value is found. SetSomeHostFields runs here in
				// overwrite mode, so the host type's values win over earlier ones.
				if (this.HostElement != null)
				{
					o = ParameterUtils.GetParameterValue(this.HostElement, BuiltInParameter.ALL_MODEL_MARK);
					if (o != null)
					{
						this.HostMark = Convert.ToString(o);
					}

					// Type of the host, such as a wall type. Type mark and keynote are type
					// parameters, while comments are read from the host instance.
					Element hostType = ElementInfoUtils.GetObjectTypeAsElement(this.HostElement);
					if (hostType != null)
					{
						SetSomeHostFields(hostType);
						o = ParameterUtils.GetParameterValue(hostType, BuiltInParameter.ALL_MODEL_TYPE_MARK);
						if (o != null)
						{
							this.HostTypeMark = Convert.ToString(o);
						}

						o = ParameterUtils.GetParameterValue(hostType, BuiltInParameter.KEYNOTE_PARAM);
						if (o != null)
						{
							this.HostTypeKeyNote = Convert.ToString(o);
						}

						// A failure reading comments is ignored so the rest of the record still
						// completes.
						try
						{
							o = ParameterUtils.GetParameterValue(this.HostElement, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
							if (o != null)
							{
								this.HostComments = Convert.ToString(o);
							}
						}
						catch
						{
							;
						}
					}
				}

				// Keep the space found above. When there is none, SetSpaceByRoom may still set one
				// from the room's location point.
				if (space != null)
				{
					this._space = space;
				}

				if (space == null && Room != null)
				{
					SetSpaceByRoom();
				}


				// Windows always take the space at their room's location point, replacing any
				// space found by probing, so a window's space follows its room.
				if (Room != null && element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
				{
					SetSpaceByRoom();
				}

				// For an assembly instance, Level becomes the level of the members whose category
				// equals the assembly's naming category; with several such members the last one
				// visited wins.
				if (element is Autodesk.Revit.DB.AssemblyInstance)
				{
					Autodesk.Revit.DB.AssemblyInstance ai = element as Autodesk.Revit.DB.AssemblyInstance;
					ICollection<ElementId> elementIds = new List<ElementId>();
					elementIds = ai.GetMemberIds();
					ElementId naminCatId = ai.NamingCategoryId;
					// The naming category id is cast to BuiltInCategory to fetch the Category
					// object from the document settings.
					Category namingCategory = element.Document.Settings.Categories.get_Item((BuiltInCategory)naminCatId.IntegerValue);

					foreach (ElementId elementId in elementIds)
					{
						Element tempElement = CollectorUtils.GetElement(element.Document, elementId);
						if (tempElement != null)
						{
							if (tempElement.Category != null && tempElement.Category.Id.IntegerValue == namingCategory.Id.IntegerValue)
							{
								new ElementInfoCS(tempElement, false);
								this.Level = LevelUtils.GetLevelName(tempElement);
							}
						}
					}

				}
				// Runs for every element: assembly data comes from the element's own ASSEMBLY_NAME
				// parameter, not from the assembly branch above.
				InitializeAssemblyFields();

				// Group id and name are set only when the element belongs to a group; any failure
				// leaves both null.
				try
				{
					if (GroupUtils.GetGroupID(element) != ElementId.InvalidElementId)
					{
						Autodesk.Revit.DB.Group grp = GroupUtils.GetGroup(element);
						if (grp != null && grp.Id != ElementId.InvalidElementId)
						{
							this.GroupID = grp.Id.ToString();
							this.GroupName = grp.Name;

						}
					}
				}
				catch
				{
				}
			}
		}
		// END INIT

		public void InitalizeFieldsByGroups(Element element, List<Document> linkedDocuments,
			 bool initFull, ElementFieldGroups agregatedFieldGroup)
		{
			// Fills only the field groups flagged in agregatedFieldGroup, in a fixed order:
			// Common, Mechanical, Architectural, BID, Host, Assembly. When Common borrows the
			// level from a host, HostElement is already set, so InitializeHostFields later adds no
			// host mark or type fields.
			if (element != null)
			{
				this._Element = element;

				this.Id = element.Id.IntegerValue;

				// A flag test holds when all bits of that group are set: for Common | Host, the
				// Host test gives Host and passes, while the Mechanical test gives zero and fails.
				if ((agregatedFieldGroup & ElementFieldGroups.Common) == ElementFieldGroups.Common)
				{
					InitalizeCommonFields();
				}

				if ((agregatedFieldGroup & ElementFieldGroups.Mechanical) == ElementFieldGroups.Mechanical)
				{
					InitializeMechanicalFields();
				}

				if ((agregatedFieldGroup & ElementFieldGroups.Architectural) == ElementFieldGroups.Architectural)
				{
					InitializeArchitecturalFields(linkedDocuments);
				}

				if ((agregatedFieldGroup & ElementFieldGroups.BID) == ElementFieldGroups.BID)
				{
					InitializeBIDFields();

				}

				if ((agregatedFieldGroup & ElementFieldGroups.Host) == ElementFieldGroups.Host)
				{
					InitializeHostFields();
				}

				if ((agregatedFieldGroup & ElementFieldGroups.Assembly) == ElementFieldGroups.Assembly)
				{
					InitializeAssemblyFields();
				}

				// Same assembly-member level rule as in Init: the last member in the naming
				// category sets Level.
				if (element is Autodesk.Revit.DB.AssemblyInstance)
				{
					Autodesk.Revit.DB.AssemblyInstance ai = element as Autodesk.Revit.DB.AssemblyInstance;
					ICollection<ElementId> elementIds = new List<ElementId>();
					elementIds = ai.GetMemberIds();
					ElementId naminCatId = ai.NamingCategoryId;
					Category namingCategory = element.Document.Settings.Categories.get_Item((BuiltInCategory)naminCatId.IntegerValue);

					foreach (ElementId elementId in elementIds)
					{
						Element tempElement = CollectorUtils.GetElement(element.Document, elementId);
						if (tempElement != null)
						{
							if (tempElement.Category != null && tempElement.Category.Id.IntegerValue == namingCategory.Id.IntegerValue)
							{
								new ElementInfoCS(tempElement, false);
								this.Level = LevelUtils.GetLevelName(tempElement);
							}
						}
					}

				}



			}
		}

		void InitializeHostChild()
		{
			if (this._Element is HostObject)
			{
				childs = new List<Child>();
				HostObject hostObject = this._Element as HostObject;
				IList<ElementId> lst = new List<ElementId>();
				lst = hostObject.FindInserts(true, true, true, true);

				foreach (ElementId id in lst)
				{
					Element elm = CollectorUtils.GetElement(hostObject.Document, id);
					if (elm != null)
					{
						SetChildData(elm);
 					}
				}
			}
		}

		/// <summary>
		/// Inserts found by FindInserts with rectangular openings, shadows, embedded walls and
		/// shared embedded inserts all included. Each insert gets a full record, and a non-host
		/// element yields an empty list.
		/// </summary>
		public List<ElementInfoCS> GetInsertsAsElementInfo()
		{
			List<ElementInfoCS> inserts = new List<ElementInfoCS>();
			if (this._Element is HostObject)
			{
				HostObject host = this._Element as HostObject;
				IList<ElementId> lst = new List<ElementId>();
				// Ids that no longer resolve to elements are skipped.
				lst = host.FindInserts(true, true, true, true);

				foreach (ElementId id in lst)
				{
					Element insert = CollectorUtils.GetElement(host.Document, id);
					if (insert != null)
					{
						ElementInfoCS eInsert = new ElementInfoCS(insert, true);
						inserts.Add(eInsert);

					}
				}
			}

			return inserts;
		}

		/// <summary>
		/// Same insert search as GetInsertsAsElementInfo, but returns the elements themselves
		/// without building records.
		/// </summary>
		public List<Element> GetInserts()
		{
			List<Element> inserts = new List<Element>();
			if (this._Element is HostObject)
			{
				HostObject host = this._Element as HostObject;
				IList<ElementId> lst = new List<ElementId>();
				lst = host.FindInserts(true, true, true, true);

				foreach (ElementId id in lst)
				{
					Element insert = CollectorUtils.GetElement(host.Document, id);
					if (insert != null)
					{
						inserts.Add(insert);
					}
				}
			}

			return inserts;
		}

		void SetChildData(Element child)
		{
			Child c = new Child();
			if(child.Category != null)
            {
				c.ChildCategory = child.Category.Name;
            }

			c.ChildID = child.Id.IntegerValue;

			string fullName = string.Empty;
			Autodesk.Revit.DB.Mechanical.Space sp = null;
            ElementInfoUtils.GetFamilyAndTypeInfo(child, ref c.ChildFamily, ref c.ChildType, ref fullName, ref sp);

			object val = ParameterUtils.GetParameterValue(child, BuiltInParameter.ALL_MODEL_MARK);
			if (val != null)
			{
				c.ChildMark = Convert.ToString(val);
			}

			childs.Add(c);
		}

		/// <summary>
		/// Same flag dispatch as InitalizeFieldsByGroups for a record whose _Element is already
		/// set. It neither sets Id nor runs the Assembly group or the assembly-member level step.
		/// </summary>
		public void InitializeGroups(List<Document> linkedDocuments, ElementFieldGroups agregatedFieldGroup)
		{


			if ((agregatedFieldGroup & ElementFieldGroups.Common) == ElementFieldGroups.Common)
			{
				InitalizeCommonFields();
			}

			if ((agregatedFieldGroup & ElementFieldGroups.Mechanical) == ElementFieldGroups.Mechanical)
			{
				InitializeMechanicalFields();
			}

			if ((agregatedFieldGroup & ElementFieldGroups.Architectural) == ElementFieldGroups.Architectural)
			{
				InitializeArchitecturalFields(linkedDocuments);
			}

			if ((agregatedFieldGroup & ElementFieldGroups.BID) == ElementFieldGroups.BID)
			{
				InitializeBIDFields();

			}

			if ((agregatedFieldGroup & ElementFieldGroups.Host) == ElementFieldGroups.Host)
			{
				InitializeHostFields();
			}
		}

		/// <summary>
		/// Reads the two project parameters by name; a missing parameter leaves its field as it
		/// was.
		/// </summary>
		public void InitializeBIDFields()
		{
			object bid_phase = ParameterUtils.GetParameterValue(this._Element, "BID_Phase");
			{
				if (bid_phase != null)
				{
					this.BID_Phase = Convert.ToString(bid_phase);
				}

				object bid_keynote = ParameterUtils.GetParameterValue(this._Element, "BID_Keynote");
				if (bid_keynote != null)
				{
					this.BID_Keynote = Convert.ToString(bid_keynote);
				}
			}
		}

		/// <summary>
		/// Fills Functionality through GetExternalValue; none of the ElementFieldGroups flags
		/// checked in this class calls it.
		/// </summary>
		public void InitializeEnergyFields()
		{
			Element element = this._Element;
			this.Functionality = GetExternalValue(element);
		}

		/// <summary>
		/// Requires _Element. The room is looked up first, and the space then serves only as a room
		/// fallback and as _space. Space name and number are written here only through
		/// SetSpaceByRoom, and GetSpace runs without linked document information.
		/// </summary>
		public void InitializeArchitecturalFields(List<Document> linkedDocuments)
		{
			Element element = this._Element;
			Autodesk.Revit.DB.Parameter par = null;



			// Overwrites any earlier room, so calling this after Init redoes the room search.
			this._room = GetRoom(element, linkedDocuments);



			Autodesk.Revit.DB.Mechanical.Space space = null;
			if (element is Autodesk.Revit.DB.Mechanical.Space)
			{
				space = element as Autodesk.Revit.DB.Mechanical.Space;
			}

			// The FamilyInstance.Space read is wrapped, so an exception leaves space as it was.
			if (element is Autodesk.Revit.DB.FamilyInstance)
			{
				Autodesk.Revit.DB.FamilyInstance fi = (Autodesk.Revit.DB.FamilyInstance)element;

				try
				{
					if (fi.Space != null)
					{
						space = fi.Space;
					}
				}
				catch (Exception)
				{
				}
			}

			// An area's space is taken at its location point, in its phase when known, and
			// replaces the space found above.
			if ((element is Autodesk.Revit.DB.Area) && (element.Location is LocationPoint))
			{
				Autodesk.Revit.DB.Phase p = PhaseUtils.GetPhase(element);
				if (p != null)
				{
					space = element.Document.GetSpaceAtPoint((element.Location as LocationPoint).Point, p);
				}
				else
				{
					space = element.Document.GetSpaceAtPoint((element.Location as LocationPoint).Point);
				}
			}

			// Same room fallback as in Init: the space's room object, else only the room number
			// and name stored on the space.
			if (this.Room == null && space != null)
			{
				if (space.Room != null)
				{
					this._room = space.Room;
				}
				else
				{
					par = ParameterUtils.GetParameter(space, BuiltInParameter.SPACE_ASSOC_ROOM_NUMBER);
					if (par != null)
					{
						this.RoomNumber = par.AsString();
					}

					par = ParameterUtils.GetParameter(space, BuiltInParameter.SPACE_ASSOC_ROOM_NAME);
					if (par != null)
					{
						this.RoomName = par.AsString();
					}

				}
			}

			if (Room != null)
			{
				this.RoomId = Room.Id.IntegerValue.ToString();
				par = ParameterUtils.GetParameter(Room, BuiltInParameter.ROOM_DEPARTMENT);
				if (par != null)
				{
					this.Department = par.AsString();
				}

				par = ParameterUtils.GetParameter(Room, BuiltInParameter.ROOM_NAME);
				if (par != null)
				{
					this.RoomName = par.AsString();
				}

				par = ParameterUtils.GetParameter(Room, BuiltInParameter.ROOM_NUMBER);
				if (par != null)
				{
					this.RoomNumber = par.AsString();
				}
			}
			// GetSpace repeats the element, family-instance and point checks, then tries curve
			// ends and side probes.
			try
			{
				if (space == null)
				{
					space = GetSpace(element);
				}
			}
			catch
			{

			}

			if (space != null)
			{
				this._space = space;
			}

			// Windows take the space at their room's location point, as in Init.
			if (Room != null && element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
			{
				SetSpaceByRoom();
			}

			// With no space found, the room's location point gives one if possible.
			if (space == null & this.Room != null)
			{
				SetSpaceByRoom();
			}
		}

		/// <summary>
		/// Requires _Element. It finds the space the same way as Init, but without the room
		/// fallback, then copies space number, name and zone, and finally system name and system
		/// type.
		/// </summary>
		public void InitializeMechanicalFields()
		{
			Element element = this._Element;
			Autodesk.Revit.DB.Mechanical.Space space = null;
			Autodesk.Revit.DB.Parameter par = null;



			if (element is Autodesk.Revit.DB.Mechanical.Space)
			{
				space = element as Autodesk.Revit.DB.Mechanical.Space;
			}

			if (element is Autodesk.Revit.DB.FamilyInstance)
			{
				Autodesk.Revit.DB.FamilyInstance fi = (Autodesk.Revit.DB.FamilyInstance)element;

				try
				{
					if (fi.Space != null)
					{
						space = fi.Space;
					}
				}
				catch (Exception)
				{
				}
			}

			if ((element is Autodesk.Revit.DB.Area) && (element.Location is LocationPoint))
			{
				Autodesk.Revit.DB.Phase p = PhaseUtils.GetPhase(element);
				if (p != null)
				{
					space = element.Document.GetSpaceAtPoint((element.Location as LocationPoint).Point, p);
				}
				else
				{
					space = element.Document.GetSpaceAtPoint((element.Location as LocationPoint).Point);
				}

			}


			// Any failure inside GetSpace is ignored, leaving space null and the space fields
			// unset.
			if (space == null)
			{
				try
				{
					space = GetSpace(element);
				}
				catch
				{

				}
			}
			if (space != null)
			{
				this._space = space;
			}

			if (space != null)
			{

				this.SpaceNumber = space.Number;

				par = ParameterUtils.GetParameter(space, BuiltInParameter.ROOM_NAME);
				if (par != null)
				{
					this.SpaceName = par.AsString();
				}

				par = ParameterUtils.GetParameter(space, BuiltInParameter.SPACE_ASSOC_ZONE_NAME);
				if (par != null)
				{
					this.ZoneName = par.AsString();
				}
			}
			else
			{
				if (element is Autodesk.Revit.DB.Mechanical.Zone)
				{
					this.ZoneName = element.Name;
				}
			}


			// System name is stored as text; elements outside a system leave it null.
			object o = ParameterUtils.GetParameterValue(this._Element, BuiltInParameter.RBS_SYSTEM_NAME_PARAM);
			if (o != null)
			{
				this.SystemName = Convert.ToString(o);
			}
			// The system type parameter holds an ElementId. The named element supplies SystemType,
			// and an id that resolves to nothing leaves SystemType unchanged.
			o = ParameterUtils.GetParameterValue(this._Element, BuiltInParameter.RBS_SYSTEM_TYPE_PARAM);

			if (o != null && o is ElementId)
			{
				ElementId elID = o as ElementId;
				Element el = CollectorUtils.GetElement(this._Element.Document, elID);

				if (el != null)
				{
					this.SystemType = el.Name;
				}
			}
		}

		/// <summary>
		/// Runs only when no host is known yet, so a second call, or a host already found by
		/// InitalizeCommonFields, changes nothing. Unlike Init, it fills the host type fields only
		/// where they are still empty.
		/// </summary>
		public void InitializeHostFields()
		{

			// The host lookup and the reads below are skipped as a whole once HostElement is set.
			if (this.HostElement == null)
			{
				SetHostData();

				if (this.HostElement != null)
				{
					object o = ParameterUtils.GetParameterValue(this.HostElement, BuiltInParameter.ALL_MODEL_MARK);
					if (o != null)
					{
						this.HostMark = Convert.ToString(o);
					}

					Element hostType = ElementInfoUtils.GetObjectTypeAsElement(this.HostElement);
					if (hostType != null)
					{
						o = ParameterUtils.GetParameterValue(hostType, BuiltInParameter.ALL_MODEL_TYPE_MARK);
						if (o != null)
						{
							this.HostTypeMark = Convert.ToString(o);
						}

						o = ParameterUtils.GetParameterValue(hostType, BuiltInParameter.KEYNOTE_PARAM);
						if (o != null)
						{
							this.HostTypeKeyNote = Convert.ToString(o);
						}

						try
						{
							o = ParameterUtils.GetParameterValue(this.HostElement, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
							if (o != null)
							{
								this.HostComments = Convert.ToString(o);
							}
						}
						catch
						{
							;
						}
						// The host type is looked up again here and applied in fill-if-empty mode,
						// so values SetHostData already wrote stay.
						try
						{
							Element hostTypeEl = ElementInfoUtils.GetObjectTypeAsElement(this.HostElement);
							if (hostTypeEl != null)
							{
								SetSomeHostFields(hostTypeEl, true);
							}
						}
						catch
						{
						}
					}

				}
			}



		}

		/// <summary>
		/// Requires _Element. It reads identity, phase, category, family, type, type mark, level
		/// and mark. When the element has no level, SetHostData runs early to borrow the host's
		/// level, which also fills the host fields.
		/// </summary>
		public void InitalizeCommonFields()
		{
			Element element = this._Element;
			this.Id = element.Id.IntegerValue;
			this.Document = System.IO.Path.GetFileName(element.Document.PathName);
			SetFullId();

			Autodesk.Revit.DB.Phase phase = PhaseUtils.GetPhase(element);
			if (phase != null)
			{
				this.Phase = phase.Name;
			}

			if (element.Category != null)
			{
				this.Category = element.Category.Name;
			}

			Autodesk.Revit.DB.Mechanical.Space space = null;


			ElementInfoUtils.GetFamilyAndTypeInfo(element, ref this.Family, ref this.Type, ref this.FamilyTypeName, ref space);
			this.TypeMark = ElementInfoUtils.GetTypeMarkInfo(element);

			// Unlike Init, no level object is captured here, so LevelObject stays null after this
			// group.
			this.Level = LevelUtils.GetLevelName(this._Element);
			if (this.Level == null)
			{
				this.SetHostData();

				if (this.HostElement != null)
				{
					this.Level = LevelUtils.GetLevelName(this.HostElement);
				}
			}

			// Category goes in front the same way as in Init: "Doors" and "X" give "Doors : X".
			if (string.IsNullOrEmpty(this.FamilyTypeName))
			{
				this.FamilyTypeName = this.Category;
			}
			else
			{
				this.FamilyTypeName = this.Category + " : " + this.FamilyTypeName;
			}
			object o = ParameterUtils.GetParameterValue(this._Element, BuiltInParameter.ALL_MODEL_MARK);
			if (o != null)
			{
				this.Mark = Convert.ToString(o);
			}
		}

		/// <summary>
		/// One row per record. Columns are text except Id (int) and Element, and every null or
		/// empty string is stored as DBNull so the table holds a real missing value. The Name
		/// column carries FamilyTypeName, category prefix included.
		/// </summary>
		public static DataTable ElementInfoList2DataTable(IEnumerable<ElementInfoCS> elements)
		{
			DataTable importDataTable = new DataTable("Elements");

			importDataTable.Columns.Add("Id", typeof(int));
			importDataTable.Columns.Add("Name");
			importDataTable.Columns.Add("Department");
			importDataTable.Columns.Add("RoomNumber");
			importDataTable.Columns.Add("RoomName");
			importDataTable.Columns.Add("Level");
			importDataTable.Columns.Add("SpaceNumber");
			importDataTable.Columns.Add("SpaceName");
			importDataTable.Columns.Add("Phase");
			importDataTable.Columns.Add("Category");
			importDataTable.Columns.Add("Family");
			importDataTable.Columns.Add("Type");
			importDataTable.Columns.Add("ZoneName");
			importDataTable.Columns.Add("Functionality");
			importDataTable.Columns.Add("Mark");
			importDataTable.Columns.Add("SystemType");
			importDataTable.Columns.Add("SystemName");
			importDataTable.Columns.Add("HostID");
			importDataTable.Columns.Add("HostMark");
			importDataTable.Columns.Add("HostType");
			importDataTable.Columns.Add("HostFamily");
			importDataTable.Columns.Add("Document");
			importDataTable.Columns.Add("BID_Keynote");
			importDataTable.Columns.Add("BID_Phase");
			importDataTable.Columns.Add("Element", typeof(Element));

			foreach (ElementInfoCS ei in elements)
			{
				DataRow dataRow = importDataTable.NewRow();
				if (string.IsNullOrEmpty(ei.Id.ToString()) == true)
				{
					dataRow["Id"] = DBNull.Value;
				}
				else
				{
					dataRow["Id"] = ei.Id;
				}

				if (string.IsNullOrEmpty(ei.Category) == true)
				{
					dataRow["Category"] = DBNull.Value;
				}
				else
				{
					dataRow["Category"] = ei.Category;
				}

				if (string.IsNullOrEmpty(ei.Department) == true)
				{
					dataRow["Department"] = DBNull.Value;
				}
				else
				{
					dataRow["Department"] = ei.Department;
				}

				if (string.IsNullOrEmpty(ei.Family) == true)
				{
					dataRow["Family"] = DBNull.Value;
				}
				else
				{
					dataRow["Family"] = ei.Family;
				}

				if (string.IsNullOrEmpty(ei.Level) == true)
				{
					dataRow["Level"] = DBNull.Value;
				}
				else
				{
					dataRow["Level"] = ei.Level;
				}

				// The Name column takes FamilyTypeName, not Family or Type, which have their own
				// columns.
				if (string.IsNullOrEmpty(ei.FamilyTypeName) == true)
				{
					dataRow["Name"] = DBNull.Value;
				}
				else
				{
					dataRow["Name"] = ei.FamilyTypeName;
				}

				if (string.IsNullOrEmpty(ei.Phase) == true)
				{
					dataRow["Phase"] = DBNull.Value;
				}
				else
				{
					dataRow["Phase"] = ei.Phase;
				}

				if (string.IsNullOrEmpty(ei.RoomName) == true)
				{
					dataRow["RoomName"] = DBNull.Value;
				}
				else
				{
					dataRow["RoomName"] = ei.RoomName;
				}

				if (string.IsNullOrEmpty(ei.RoomNumber) == true)
				{
					dataRow["RoomNumber"] = DBNull.Value;
				}
				else
				{
					dataRow["RoomNumber"] = ei.RoomNumber;
				}

				if (string.IsNullOrEmpty(ei.SpaceName) == true)
				{
					dataRow["SpaceName"] = DBNull.Value;
				}
				else
				{
					dataRow["SpaceName"] = ei.SpaceName;
				}

				if (string.IsNullOrEmpty(ei.SpaceNumber) == true)
				{
					dataRow["SpaceNumber"] = DBNull.Value;
				}
				else
				{
					dataRow["SpaceNumber"] = ei.SpaceNumber;
				}

				if (string.IsNullOrEmpty(ei.Type) == true)
				{
					dataRow["Type"] = DBNull.Value;
				}
				else
				{
					dataRow["Type"] = ei.Type;
				}

				if (string.IsNullOrEmpty(ei.ZoneName) == true)
				{
					dataRow["ZoneName"] = DBNull.Value;
				}
				else
				{
					dataRow["ZoneName"] = ei.ZoneName;
				}

				if (string.IsNullOrEmpty(ei.Functionality) == true)
				{
					dataRow["Functionality"] = DBNull.Value;
				}
				else
				{
					dataRow["Functionality"] = ei.Functionality;
				}

				if (string.IsNullOrEmpty(ei.Mark) == true)
				{
					dataRow["Mark"] = DBNull.Value;
				}
				else
				{
					dataRow["Mark"] = ei.Mark;
				}

				if (string.IsNullOrEmpty(ei.SystemType) == true)
				{
					dataRow["SystemType"] = DBNull.Value;
				}
				else
				{
					dataRow["SystemType"] = ei.SystemType;
				}

				if (string.IsNullOrEmpty(ei.SystemName) == true)
				{
					dataRow["SystemName"] = DBNull.Value;
				}
				else
				{
					dataRow["SystemName"] = ei.SystemName;
				}

				if (string.IsNullOrEmpty(ei.HostID) == true)
				{
					dataRow["HostID"] = DBNull.Value;
				}
				else
				{
					dataRow["HostID"] = ei.HostID;
				}

				if (string.IsNullOrEmpty(ei.HostMark) == true)
				{
					dataRow["HostMark"] = DBNull.Value;
				}
				else
				{
					dataRow["HostMark"] = ei.HostMark;
				}

				if (string.IsNullOrEmpty(ei.HostType) == true)
				{
					dataRow["HostType"] = DBNull.Value;
				}
				else
				{
					dataRow["HostType"] = ei.HostType;
				}

				if (string.IsNullOrEmpty(ei.HostFamily) == true)
				{
					dataRow["HostFamily"] = DBNull.Value;
				}
				else
				{
					dataRow["HostFamily"] = ei.HostFamily;
				}

				if (string.IsNullOrEmpty(ei.Document) == true)
				{
					dataRow["Document"] = DBNull.Value;
				}
				else
				{
					dataRow["Document"] = ei.Document;
				}

				if (string.IsNullOrEmpty(ei.BID_Keynote) == true)
				{
					dataRow["BID_Keynote"] = DBNull.Value;
				}
				else
				{
					dataRow["BID_Keynote"] = ei.BID_Keynote;
				}

				if (string.IsNullOrEmpty(ei.BID_Phase) == true)
				{
					dataRow["BID_Phase"] = DBNull.Value;
				}
				else
				{
					dataRow["BID_Phase"] = ei.BID_Phase;
				}

				// The element object is stored as is, null included, so callers can map a row back
				// to its element.
				dataRow["Element"] = ei.Element;
				importDataTable.Rows.Add(dataRow);
			}

			return importDataTable;
		}

		/// <summary>
		/// Plain flag; setting it does not lock any field.
		/// </summary>
		public bool ReadOnly

		{

			get
			{
				return readOnly;
			}
			set
			{
				readOnly = value;
			}
		}

		/// <summary>
		/// Builds a bare record holding only the element and runs the host lookup, so every other
		/// field stays empty. An exception is logged and gives null.
		/// </summary>
		public static ElementInfoCS GetHostData(Element element)
		{
			try
			{
				ElementInfoCS ei = new ElementInfoCS(element, false);

				ei.SetHostData();

				return ei;
			}
			catch (Exception ex)
			{
				DebugUtils.WriteLine(" aaaa  ", ex);
			}

			return null;
		}

        /// <summary>
        /// Host through the same SetHostData chain; null when no source finds one or on error.
        /// </summary>
        public static Element GetHostElement(Element element)
        {
            try
            {
                ElementInfoCS ei = new ElementInfoCS(element, false);

                ei.SetHostData();

				if(ei != null && ei.HostElement != null)
                {
					return ei.HostElement;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Candidates are non-type elements whose bounding boxes meet the host's. Each is kept only
        /// if its host is this element, and for family instances and other hosted elements the
        /// search recurses through their lowest-level subcomponents. Returns null when the host has
        /// no bounding box, and the list built so far when an exception stops the loop.
        /// </summary>
        public static List<Element> GetHostedElements(Element hostElement)
        {
            List<Element> hostedElements = new List<Element>();
            try
            {
                // Model bounding box of the host; no view is passed.
                Outline o = BoundingBoxUtils.GetOutline(hostElement.get_BoundingBox(null));
				if(o == null)
                {
					return null;
				}

				// The bounding-box filter only narrows the candidates; host ids decide membership
				// below.
				BoundingBoxIntersectsFilter bboxInteresectFilter = new BoundingBoxIntersectsFilter(o);
                FilteredElementCollector tempCollector = new FilteredElementCollector(hostElement.Document).WhereElementIsNotElementType();
				tempCollector.WherePasses(bboxInteresectFilter);

				foreach (Element el in tempCollector)
				{	
						// Rebars are matched by their host id and contribute their lowest-level
						// subcomponents directly, without a further recursive search.
						if (el is Autodesk.Revit.DB.Structure.Rebar)
						{
							Rebar rb = el as Rebar;


							if (rb.GetHostId() == hostElement.Id)
							{
								SubComponentsUtils.GetAllLowestLevelSubcomonents(rb, ref hostedElements, true);
							}
						}
						else if (el is Autodesk.Revit.DB.FamilyInstance)
						{
							// Each lowest-level subcomponent is added, then searched again as a
							// host, so items hosted on nested parts also appear.
							FamilyInstance fi = el as FamilyInstance;
							if (fi.Host != null)
							{
								if (fi.Host.Id == hostElement.Id)
								{
									var childs = new List<Element>();
									SubComponentsUtils.GetAllLowestLevelSubcomonents(fi, ref childs, true);
									hostedElements.AddRange(childs);
									childs.ForEach(x => hostedElements.AddRange(GetHostedElements(x)));
								}
							}
						}
						else
						{
							// Other elements find their host through GetHostElement, which runs
							// the whole SetHostData chain for each candidate.
							if (el != null)
							{
								Element host = GetHostElement(el);
								if (host != null)
								{
									if (host.Id == hostElement.Id)
									{
										// Openings cut into the host are left out of the result.
										if (!(el is Autodesk.Revit.DB.Opening))
										{
											var childs = new List<Element>();
											SubComponentsUtils.GetAllLowestLevelSubcomonents(el, ref childs, true);
											hostedElements.AddRange(childs);
											childs.ForEach(x => hostedElements.AddRange(GetHostedElements(x)));
										}
									}
								}
							}
						}
				}
			}
			catch
			{

			}
			return hostedElements;
		}

		/// <summary>
		/// Full records for the selected elements of one category. Returns null when nothing is
		/// selected or on error, never an empty list.
		/// </summary>
		public static List<ElementInfoCS> GetElementsSelectedAsElementInfoCS(UIDocument uiDocument, BuiltInCategory category)
		{
			try
			{
				List<ElementInfoCS> eiCSList = new List<ElementInfoCS>();
				List<Element> eList = SelectionUtils.GetElementsSelected(uiDocument, category);
				if(eList != null && eList.Count > 0)
				{
					foreach (Element element in eList)
					{
						ElementInfoCS eInfo = new ElementInfoCS(element, true);
						eiCSList.Add(eInfo);
					}

					return eiCSList;
				}	
			}
			catch(Exception ex)
			{
				DebugUtils.WriteLine(" aaaa  ", ex);
			}

			return null;
		}

        /// <summary>
        /// Tries in order and returns at the first hit: the element as a space,
        /// FamilyInstance.Space, the space at the location point, then at the curve's start and
        /// end, side probes for doors and windows, nested parts of doors and windows, and
        /// wall-hosted families. A null element or an exception outside the guarded steps gives
        /// null.
        /// </summary>
        public static Autodesk.Revit.DB.Mechanical.Space GetSpace(Element element, List<DocumentInfo> linkedDocuments = null)
        {
            if (element != null)
            {
                Autodesk.Revit.DB.Mechanical.Space space = null;

                try
                {
                    // A space is its own space.
                    if (element is Autodesk.Revit.DB.Mechanical.Space)
                    {
                        space = element as Autodesk.Revit.DB.Mechanical.Space;
                        if (space != null)
                        {
                            return space;
                        }
                    }

                    // The API's own space for the instance; a failure is logged and the search
                    // goes on.
                    if (element is Autodesk.Revit.DB.FamilyInstance)
                    {
                        Autodesk.Revit.DB.FamilyInstance fi = (Autodesk.Revit.DB.FamilyInstance)element;

                        try
                        {
                            if (fi.Space != null)
                            {
                                space = fi.Space;
                                if (space != null)
                                {
                                    return space;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            DebugUtils.WriteLine(" aaaa  ", ex);
                        }

                    }

                    // Point-based elements are looked up at their location point through SetSpace,
                    // which handles phase and the small upward offset.
                    if (element != null && element.Document != null && element.Location is LocationPoint)
                    {
                        try
                        {
                            XYZ locationPoint = (element.Location as LocationPoint).Point;
                            SetSpace(ref space, element, locationPoint);
                            if (space != null)
                            {
                                return space;
                            }

                        }
                        catch
                        {

                        }

                    }

                    // Curve-based elements: the start (index 0) first, and the end (index 1) only
                    // when the start lies in no space.
                    if (element != null && element.Document != null && element.Location is LocationCurve)
                    {
                        try
                        {
                            LocationCurve lc = element.Location as LocationCurve;
                            XYZ locationPoint = CurveUtils.GetEndPoint(lc.Curve, 0);
                            SetSpace(ref space, element, locationPoint);

                            if (space == null)
                            {
                                locationPoint = CurveUtils.GetEndPoint(lc.Curve, 1);
                                SetSpace(ref space, element, locationPoint);
                            }

                            if (space != null)
                            {
                                return space;
                            }

                        }
                        catch
                        {
                        }
                    }

                    // Doors and windows often sit in a wall between spaces, so both sides are
                    // probed along the facing direction.
                    if (element.Category != null)
                    {
                        if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                        {
                            SetSpaceByVector(ref space, element, linkedDocuments);
                        }
                    }

                    // A nested part inside a door or window is judged by probing from its parent
                    // door or window.
                    if (space == null)
                    {
                        FamilyInstance fi = element as FamilyInstance;
                        if (fi != null)
                        {
                            if (fi.SuperComponent != null)
                            {
                                if (fi.SuperComponent.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows || fi.SuperComponent.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                                {
                                    SetSpaceByVector(ref space, fi.SuperComponent, linkedDocuments);
                                }
                            }

                            // Families hosted on walls are probed from their own location along
                            // their own facing direction.
                            if (space == null && HostUtils.GetFamilyHostingBehavior(fi.Symbol) == FamilyHostingBehavior.Wall)
                            {

                                SetSpaceByVector(ref space, fi, linkedDocuments);
                            }
                        }


                    }
                }
                catch
                {
					return null;
				}

				return space;
            }

            return null;

        }

        /// <summary>
        /// When a document is given, the point is raised by 0.001 and looked up there without a
        /// phase, and a hit ends the call. Otherwise the element's phase decides: a phased lookup
        /// falling back to an unphased one, or, without a phase, a lookup at a raised point. The
        /// raise adds up: with a document and no phase, z 0.0 becomes 0.001 and then 0.002.
        /// Exceptions are logged.
        /// </summary>
        public static void SetSpace(ref Autodesk.Revit.DB.Mechanical.Space space, Element element, XYZ point, Document document = null)
        {
            try
            {
                // The small raise lifts points lying exactly on a floor into the volume above it.
                if (document != null)
                {
					point = new XYZ(point.X, point.Y, point.Z + 0.001);
					space = document.GetSpaceAtPoint(point);
                    if (space != null)
                    {
                        return;
                    }
                }

                // Without an element there is no phase or document to fall back on, so a failed
                // document lookup leaves space null.
                if (element == null)
                {

                    return;
                }
				// The phase comes from the element, so the space lookup matches the phase the
				// element was created in.
				Autodesk.Revit.DB.Phase p = PhaseUtils.GetPhase(element);
				if (p != null)
				{
					space = element.Document.GetSpaceAtPoint(point, p);

					if (space == null) // It happens for roofs and elements which their center point is not inside the space
					{
						space = element.Document.GetSpaceAtPoint(point);
					}
				}
				else
				{
					// With no phase the point is raised before the unphased lookup, as in the
					// document path.
					point = new XYZ(point.X, point.Y, point.Z + 0.001);
					space = element.Document.GetSpaceAtPoint(point);
				}
			}
			catch (Exception ex)
            {
                DebugUtils.WriteLine(" SetSpace(ref Autodesk.Revit.DB.Mechanical.Space space, Element element, XYZ point)  "  , ex);
            }
        }

        /// <summary>
        /// Probes 2.0 units, feet in the Revit API, on both sides of the instance along
        /// FacingOrientation and chooses a side; non-instances and instances without a location
        /// point leave space unchanged.
        /// </summary>
        static void SetSpaceByVector(ref Autodesk.Revit.DB.Mechanical.Space space, Element element, List<DocumentInfo> linkedDocuments = null)
        {
            // Example: location (10,5,0) with facing (0,1,0) probes (10,7,0) on the facing side
            // and (10,3,0) on the opposite side.
            double val = 2.0;
            Autodesk.Revit.DB.FamilyInstance fi = element as Autodesk.Revit.DB.FamilyInstance;

            if (fi != null)
            {
                XYZ locationPoint = LocationUtils.GetLocationPointPoint(element);
                if (locationPoint == null)
                {
                    return;
                }

                Document origin2Doc = null;
                // When the instance's document is one of the linked documents, its point is moved
                // by the link instance's transform, and lookups go to the document of that
                // instance. element is cleared so SetSpace cannot fall back to the linked
                // document's own spaces.
                DocumentInfo dInfo = DocumentInfo.GetLinkedDocument(linkedDocuments, fi.Document);
                if(dInfo != null)
				{
					Transform t = dInfo.instance.GetTransform();
					locationPoint = t.OfPoint(locationPoint);
					origin2Doc = dInfo.instance.Document;
					element = null;


				}


				Autodesk.Revit.DB.Mechanical.Space facingSpace = null;
                Autodesk.Revit.DB.Mechanical.Space oppositeSpace = null;

                // The facing direction is used as stored on the instance, and each probe point is
                // its location moved along it.
                XYZ facingOrientation = fi.FacingOrientation;
                XYZ facingPoint = locationPoint + facingOrientation * val;
                SetSpace(ref facingSpace, element, facingPoint, origin2Doc);

                XYZ oppositePoint = locationPoint + facingOrientation * -1.0 * val;
                SetSpace(ref oppositeSpace, element, oppositePoint, origin2Doc);
            

                // When only one side lies in a space, that side wins; when neither does, space is
                // left as passed in.
                if (oppositeSpace == null && facingSpace != null)
                {
                    space = facingSpace;
                }
                else if (facingSpace == null && oppositeSpace != null)
                {
                    space = oppositeSpace;
                }
                else if (facingSpace != null && oppositeSpace != null)
                {
                    // When both sides lie in spaces, windows take the space opposite the facing
                    // direction and every other element takes the facing side.
                    if (fi != null)
                    {
                        if (fi.Category != null)
                        {
                            if (fi.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                            {
                                space = oppositeSpace;
                                return;
                            }
                        }
                    }

                    space = facingSpace;
                }
            }
        }
        // END GETSPACE

        public static Room GetRoom(Element element, List<Document> linkedDocuments)
        {
            // Room from the element's own document through SpatialElementUtils first; only when
            // that fails and linkedDocuments is given, the location point or curve start is probed
            // in each listed document. The first document holding a room at the probe point wins,
            // and any exception gives null.
            try
            {
                Room room = SpatialElementUtils.GetRoom(element, true);
                // A null list skips the search entirely; an empty list runs no probe.
                if (linkedDocuments != null)
                {
                    if (room == null)
                    {
                        XYZ point = null;
                        if (element.Location is LocationPoint)
                        {
                            LocationPoint lp = element.Location as LocationPoint;
                            point = lp.Point;
                        }
                        else if (element.Location is LocationCurve)
                        {
                            LocationCurve lc = element.Location as LocationCurve;
                            point = CurveUtils.GetEndPoint(lc.Curve, 0);
                        }

                        if (point != null)
                        {
                            // The last list entry is the coordinate reference and is probed with
                            // the point as it is; every other entry gets the point moved from the
                            // last document into its own coordinates. With a single entry, as in
                            // GetCategoryElementInfoCSPartial, no transform happens.
                            for (int i = 0; i < linkedDocuments.Count; i++)
                            {
                                XYZ probePoint = point;
                                if (i != linkedDocuments.Count - 1)
                                {
                                    // A copy of the original point is transformed for each
                                    // document, so every document receives the point moved only
                                    // by its own transform.
                                    DocumentInfo.TransformPointToLinkedDocument(linkedDocuments[linkedDocuments.Count - 1], linkedDocuments[i], ref probePoint);
                                }

                                // GetRoomAtPoint runs without a phase argument here.
                                Room tempRoom = linkedDocuments[i].GetRoomAtPoint(probePoint);
                                if (tempRoom != null)
                                {
                                    room = tempRoom;
                                    break;
                                }
                            }
                        }
                    }
                }

                return room;
            }
            catch
            { }

            return null;
        }
        // END GETROOM	
        public static SpatialElement GetSpatialElement(ElementInfoCS ei, bool roomFirst)
        {
            // roomFirst true returns the room when there is one, otherwise the space; false
            // returns the space first, then the room. Example: a record holding both gives the
            // room for true and the space for false; with neither, null.
            try
            {
                if (roomFirst)
                {
                    if (ei.Room != null)
                    {
                        return ei.Room;
                    }
                }

                if (ei.Space != null)
                {
                    return ei.Space;
                }
                else if (ei.Room != null)
                {
                    return ei.Room;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetSpatialElement(ElementInfoCS ei, bool roomFirst)  "  , ex);
            }

            return null;
        }

        public static SpatialElement GetSpatialElement(ElementInfoCS ei, Room room, Autodesk.Revit.DB.Mechanical.Space space, bool roomFirst)
        {
            // Same priority rule as the record-based overload, applied to the room and space
            // passed in.
            try
            {
                if (roomFirst)
                {
                    if (room != null)
                    {
                        return room;
                    }
                }

                if (space != null)
                {
                    return space;
                }
                else if (room != null)
                {
                    return room;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetSpatialElement(ElementInfoCS ei, bool roomFirst)  ", ex);
            }

            return null;
        }

        public static SpatialElement GetSpatialElement(Element element, bool roomFirst)
        {
            // The bare record only carries the space from GetSpace and the room from the element's
            // own document; no linked documents are searched.
            return ElementInfoCS.GetSpatialElement(
                new ElementInfoCS(element, false) { Space = GetSpace(element), Room = SpatialElementUtils.GetRoom(element) }, roomFirst);
        }

        /// <summary>
        /// Distinct categories in first-seen order: "Doors", "Walls", "Doors" gives "Doors",
        /// "Walls". A null category counts as one entry too.
        /// </summary>
        public static List<string> GetCategories(List<ElementInfoCS> list)
        {
            try
            {
                List<string> stringList = new List<string>();
                foreach (ElementInfoCS elementInfo in list)
                {
                    if (!stringList.Contains(elementInfo.Category))
                    {
                        stringList.Add(elementInfo.Category);
                    }
                }

                return stringList;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetCategories(List<ElementInfoCS> list)  "  , ex);
            }

            return null;
        }

        /// <summary>
        /// Record fields come before Revit parameters: the display name is mapped to a field name,
        /// for example "Room Name" to RoomName, and a public field with that name returns its text.
        /// Otherwise the instance parameter is read, then the type's. Doubles are converted from
        /// internal units by the display unit type, and other values are formatted by
        /// ParameterUtils. A missing parameter or any exception gives an empty string.
        /// </summary>
        public static string GetValueString(
          ElementInfoCS elementInfo,
          string parameterName,
          Dictionary<DisplayUnitType, int> parameterDisplayUnitType = null)
        {
            try
            {
                Element element = elementInfo.Element;
                // GetField finds public fields only, so property names such as FamilyAndType never
                // match here and fall through to the parameter lookup.
                System.Reflection.FieldInfo field = typeof(ElementInfoCS).GetField(ElementInfoCS.GetPropertyName(parameterName));
                if (field != null)
                {
                    return field.GetValue(elementInfo).ToString();
                }

                Autodesk.Revit.DB.Parameter par = ParameterUtils.GetParameter(element, parameterName);

                // The type is tried only when the instance has no parameter of that name; from
                // here on element refers to the type.
                if (par == null)
                {
                    element = ElementInfoUtils.GetObjectTypeAsElement(elementInfo.Element);
                    if (element == null)
                    {
                        return "";
                    }

                    par = ParameterUtils.GetParameter(element, parameterName);
                    if (par == null)
                    {
                        return "";
                    }
                }

                // Doubles are stored in internal units, so they are converted to display units
                // before formatting.
                if (par.StorageType == StorageType.Double)
                {
                    return MyUnit.CovertFromAPI(par.DisplayUnitType, par.AsDouble()).ToString();
                }

                return ParameterUtils.GetParameterValueString(element, parameterName);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetValueString(ElementInfoCS elementInfo, string parameterName, Dictionary<DisplayUnitType, int> parameterDisplayUnitType = null)  "  , ex);
            }

            return "";
        }

        /// <summary>
        /// Maps parameter display names to field names. Any other name passes through unchanged, so
        /// names such as "Mark" or "Level" reach the fields of the same name directly.
        /// </summary>
        private static string GetPropertyName(string parameterName)
        {
            try
            {
                switch (parameterName)
                {
                    case "Type Mark":
                        return "TypeMark";
                    case "Room Name":
                        return "RoomName";
                    case "Room Number":
                        return "RoomNumber";
                    case "Host Category":
                        return "HostCategory";
                    case "Host Family":
                        return "HostFamily";
                    case "Host Type":
                        return "HostType";
                    case "Host Mark":
                        return "HostMark";
                    case "Host Type Mark":
                        return "HostTypeMark";
                    case "Host Keynote":
                        return "HostTypeKeyNote";
                    case "Host Comments":
                        return "HostComments";
                    case "Host ID":
                        return "HostID";
                    case "System Name":
                        return "SystemName";
                    case "System Type":
                        return "SystemType";
                    case "Space Name":
                        return "SpaceName";
                    case "Space Number":
                        return "SpaceNumber";
                    case "Zone Name":
                        return "ZoneName";
                    case "Assembly Category":
                        return "AssemblyCategory";
                    case "Assembly ID":
                        return "AssemblyID";
                    case "Assembly Mark":
                        return "AssemblyMark";
                    case "Assembly Family":
                        return "AssemblyFamily";
                    case "Assembly Type":
                        return "AssemblyType";
                    // Unmapped names are returned unchanged so they can still match a field or a
                    // parameter.
                    default:
                        return parameterName;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetPropertyName(string parameterName)  " , ex);
            }

            return null;
        }

        /// <summary>
        /// Same conversion without a current document, so ReadOnly is never set.
        /// </summary>
        public static List<ElementInfoCS> ConvertElementsToElementInfoCSList(List<Element> elements, bool full)
        {
            return ConvertElementsToElementInfoCSList(null, elements, full);
        }

        /// <summary>
        /// Null elements and those the filter rejects are skipped. Each other element gets a
        /// record, full or bare, then the optional callback, then ReadOnly when currentDoc is given
        /// and the element counts as linked to it. An exception for one element drops only that
        /// element, and the result list itself is never null.
        /// </summary>
        public static List<ElementInfoCS> ConvertElementsToElementInfoCSList(Document currentDoc, List<Element> elements, bool full, Func<Element, bool> filterElementFunction = null, Action<ElementInfoCS> collectAdditionalInfoForElement = null)
        {
			List<ElementInfoCS> elementInfos = new List<ElementInfoCS>();
			try
			{
				if (elements != null && elements.Count > 0)
				{
					ElementInfoCS eInfo;

					foreach (Element el in elements)
					{
						if (el != null)
						{
							try
							{
								// The filter runs before any record is built, so rejected elements
								// cost no parameter reads.
								if (filterElementFunction != null)
								{
									if(filterElementFunction(el) == false)
									{
										continue;
									}
								}

								eInfo = new ElementInfoCS(el, full);
								if (collectAdditionalInfoForElement != null)
								{
									collectAdditionalInfoForElement(eInfo);
								}

								// A failed linked check keeps the record and leaves ReadOnly
								// false.
								try
                                {
									if(currentDoc != null)
                                    {
										bool isLinked = DocumentUtils.IsElementLinked(el, currentDoc);
										if (isLinked == true)
                                        {
											eInfo.ReadOnly = true;
                                        }
                                    }
                                }
								catch
                                {
                                }

								elementInfos.Add(eInfo);
							}
							catch
							{
							}
						}
					}
				}
			}
			catch
			{
				;
			}
			return elementInfos;
		}

        /// <summary>
        /// Runs the partial collector once per document and appends every result to the same list.
        /// </summary>
        public static void GetCategoryPartialElementInfoCS(List<Document> documents, Category category, ref List<ElementInfoCS> list, ElementFieldGroups agregatedGroup)
        {
            foreach (Document document in documents)
            {
                ElementInfoCS.GetCategoryElementInfoCSPartial(document, category, ref list, agregatedGroup);
            }
        }

        /// <summary>
        /// Each record starts bare and is filled only with the flagged groups. The room search list
        /// holds just this document, so GetRoom probes it untransformed as the sole, last entry.
        /// Failing elements are logged and skipped.
        /// </summary>
        public static void GetCategoryElementInfoCSPartial(Document document, Category category, ref List<ElementInfoCS> list, ElementFieldGroups agregatedGroup)
        {
            FilteredElementCollector tempCollector = new FilteredElementCollector(document);
            tempCollector.OfCategoryId(category.Id).WhereElementIsNotElementType();
            foreach (Element element in tempCollector)
            {
                try
                {
                    // Bare construction only sets _Element; InitalizeFieldsByGroups sets Id and
                    // the flagged fields.
                    ElementInfoCS ei = new ElementInfoCS(element, false);
                    List<Document> linkedDocuments = new List<Document>();
                    linkedDocuments.Add(document);

                    ei.InitalizeFieldsByGroups(element, linkedDocuments, false, agregatedGroup);

                    list.Add(ei);
                }
                catch (Exception ex)
                {
                    DebugUtils.WriteLine( " GetCategoryElementInfoCS(Document document, Category category) " , ex);
                }

            }
        }

        /// <summary>
        /// Full records for one category across all given documents, appended to the same list.
        /// </summary>
        public static void GetCategoryElementInfoCS(List<Document> documents, Category category, ref List<ElementInfoCS> list)
        {
            foreach (Document document in documents)
            {
                ElementInfoCS.GetCategoryElementInfoCS(document, category, ref list);
            }
        }
        /// <summary>
        /// Every non-type element of the category gets a full record; failures are logged and
        /// skipped.
        /// </summary>
        public static void GetCategoryElementInfoCS(Document document, Category category, ref List<ElementInfoCS> list)
        {
            FilteredElementCollector tempCollector = new FilteredElementCollector(document);
            tempCollector.OfCategoryId(category.Id).WhereElementIsNotElementType();
            foreach (Element element in tempCollector)
            {
                try
				{
                    ElementInfoCS ec = new ElementInfoCS(element, true);
                    list.Add(ec);
                }
                catch (Exception ex)
                {
                    DebugUtils.WriteLine(" GetCategoryElementInfoCS(Document document, Category category) ", ex);
                }

            }
        }

        /// <summary>
        /// Level object from a full record; when only a level name is known, for example one
        /// borrowed from the host, the level is looked up by that name in the element's document.
        /// </summary>
        public static Level GetLevelByElementInfoCS(Element element)
        {
            Level level = null;

            ElementInfoCS eInfo = new ElementInfoCS(element, true);//element data info
            // LevelObject is set only when Init captured it from the element itself.
            level = eInfo.LevelObject;

            if (level == null)
            {
                if (string.IsNullOrEmpty(eInfo.Level) == false)
                {

                    // Name lookup can only find a level in the element's own document.
                    level = LevelUtils.GetLevelByName(eInfo.Element.Document, eInfo.Level);

                }
            }
            return level;
        }

        /// <summary>
        /// Returns FacingOrientation when the point 2.0 along it lies in the element's own spatial
        /// element, matched by UniqueId, the reversed vector when the point 2.0 the other way does,
        /// and null otherwise or on error. Example: facing (1,0,0) at (0,0,0) probes (2,0,0), then
        /// (-2,0,0).
        /// </summary>
        public static XYZ GetVector2SpaceElement(FamilyInstance fi, bool roomFirst)
        {
            try
            {
                XYZ pointLocation = LocationUtils.GetLocationPointPoint(fi);
                if (pointLocation != null)
                {
                    ElementInfoCS ei = new ElementInfoCS(fi, true);
                    SpatialElement spatialElement = ElementInfoCS.GetSpatialElement(ei, roomFirst);
                    XYZ facingOrientation = fi.FacingOrientation;
                    XYZ point = pointLocation + facingOrientation * 2.0;
                    IList<SpatialElement> spatialElementsAtPoint = CollectorUtils.GetSpatialElementsAtPoint(fi.Document, point, 2.0);
                    foreach (SpatialElement foundElement in spatialElementsAtPoint)
                    {
                        if (foundElement.UniqueId == spatialElement.UniqueId)
                        {
                            return facingOrientation;
                        }
                    }

                    // The reversed facing vector is tried second, so facing wins when both probes
                    // reach the same spatial element.
                    facingOrientation = fi.FacingOrientation * -1.0;
                    point = pointLocation + facingOrientation * 2.0;
                    IList<SpatialElement> spatialElementsAtOppositePoint = CollectorUtils.GetSpatialElementsAtPoint(fi.Document, point, 2.0);
                    foreach (SpatialElement foundElement in spatialElementsAtOppositePoint)
                    {
                        if (foundElement.UniqueId == spatialElement.UniqueId)
                        {
                            return facingOrientation;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  "  , ex);
            }

            return null;
        }

        /// <summary>
        /// Replaces the current selection with the records' elements. Null records or null elements
        /// are skipped, and one failing add does not stop the rest.
        /// </summary>
        public static void SelectElements(UIDocument doc, IList<ElementInfoCS> elements)
        {
            try
            {
                // The old selection is cleared first, so an error afterwards can leave nothing
                // selected.
                doc.Selection.Elements.Clear();
                SelElementSet selElementSet = SelElementSet.Create();
                foreach (ElementInfoCS element in elements)
                {
                    try
                    {
                        if (element != null)
                        {
                            if (element.Element != null)
                                selElementSet.Add(element.Element);
                        }
                    }
                    catch
                    {
                        ;
                    }
                }

                doc.Selection.Elements = selElementSet;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" SelectElements(Autodesk.Revit.UI.UIDocument doc, IList<Element> elements)  " , ex);
            }
        }
        /// <summary>
        /// Builds FullId from the integer id and the full document path; any exception leaves
        /// FullId as it was.
        /// </summary>
        public void SetFullId()
        {
            try
            {
                // Example: id 1234 gives "1234-" followed by the path, and an unsaved document
                // gives "1234-".
                this.FullId = this._Element.Id.IntegerValue.ToString() + "-" + this._Element.Document.PathName;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Requires Room. The space at the room's location point, looked up without a phase,
        /// overwrites _space, SpaceName and SpaceNumber. A room without a location point, or no
        /// space there, leaves all three unchanged.
        /// </summary>
        void SetSpaceByRoom()
        {
			LocationPoint lp;

			try
			{
				lp = Room.Location as LocationPoint;
				if (lp != null)
				{
					// Looks up the space in the described element's document, not necessarily the
					// room's document.
					Autodesk.Revit.DB.Mechanical.Space sp = Element.Document.GetSpaceAtPoint(lp.Point);
					if (sp != null)
					{
						_space = sp;
						Autodesk.Revit.DB.Parameter par = ParameterUtils.GetParameter(sp, BuiltInParameter.ROOM_NAME);
						if (par != null)
						{
							this.SpaceName = par.AsString();
						}
						this.SpaceNumber = sp.Number;
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Tries host sources in order: HOST_ID_PARAM; then, while HostFamily and HostType are both
		/// null, one source chosen by element kind (nested parent or host of a family instance,
		/// opening host, divided surface host, rebar host, a detail curve's owner view, a model
		/// curve's level, the duct or pipe under insulation or lining, a spatial element's level);
		/// then the free-host text; then a HostID parameter. Marks and type fields fill only where
		/// empty, so the first source wins.
		/// </summary>
		void SetHostData()
		{
			try
			{
				Autodesk.Revit.DB.Parameter par = null;

				// Built-in host id parameter; an id resolving to nothing falls through to the
				// sources below.
				par = ParameterUtils.GetParameter(this.Element, BuiltInParameter.HOST_ID_PARAM);
				if (par != null)
				{
					Element host = CollectorUtils.GetElement(this.Element.Document, par.AsElementId());
					if (host != null)
					{
						this.HostID = host.Id.IntegerValue.ToString();
						this.HostElement = host;

						this.HostCategory = host.Category.Name;
						string fullName = string.Empty;
						Autodesk.Revit.DB.Mechanical.Space sp = null;
						ElementInfoUtils.GetFamilyAndTypeInfo(host, ref this.HostFamily, ref this.HostType, ref fullName, ref sp);

						try
						{
							// Fill-if-empty, so a mark already set by an earlier call is kept.
							if (string.IsNullOrEmpty(this.HostMark))
							{
								par = ParameterUtils.GetParameter(host, BuiltInParameter.ALL_MODEL_MARK);
								if (par != null)
								{
									this.HostMark = par.AsString();
								}
							}
						}
						catch { }

						try
						{
							if (string.IsNullOrEmpty(this.HostTypeMark))
							{
								Element hostType = ElementInfoUtils.GetObjectTypeAsElement(host);
								if (hostType != null)
								{
									par = ParameterUtils.GetParameter(hostType, BuiltInParameter.ALL_MODEL_TYPE_MARK);
									if (par != null)
									{
										this.HostTypeMark = par.AsString();
									}
								}
							}
						}
						catch { }
						try
						{
							if (string.IsNullOrEmpty(this.HostTypeKeyNote))
							{
								Element hostType = ElementInfoUtils.GetObjectTypeAsElement(host);
								if (hostType != null)
								{
									par = ParameterUtils.GetParameter(hostType, BuiltInParameter.KEYNOTE_PARAM);
									if (par != null)
									{
										this.HostTypeKeyNote = par.AsString();
									}
								}
							}
						}
						catch { }

						try
						{
							if (string.IsNullOrEmpty(this.HostComments) && host != null)
							{
								par = ParameterUtils.GetParameter(host, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
								if (par != null)
								{
									this.HostComments = par.AsString();
								}
							}
						}
						catch { }
						try
						{
							Element hostTypeEl = ElementInfoUtils.GetObjectTypeAsElement(host);
							if (hostTypeEl != null)
							{
								SetSomeHostFields(hostTypeEl, true);
							}
						}
						catch
						{
						}
					}
				}


				// The fallback depends on the family and type names, not on HostElement, so a host
				// found through HOST_ID_PARAM whose family and type came back null is replaced by
				// the sources below.
				if ((this.HostFamily == null) && (this.HostType == null))
				{
					try
					{
						if (this.Element is Autodesk.Revit.DB.FamilyInstance)
						{
							Autodesk.Revit.DB.FamilyInstance familyInstance = (Autodesk.Revit.DB.FamilyInstance)this.Element;
							// A nested family instance reports its parent component as host first;
							// the direct Host is used only when the parent gave no family or type.
							if (familyInstance.SuperComponent != null)
							{
								Element element = familyInstance.SuperComponent;
								if (element is Autodesk.Revit.DB.FamilyInstance)
								{
									this.HostID = element.Id.IntegerValue.ToString();
									this.HostElement = element;
									this.HostCategory = element.Category.Name;
									string fullName = string.Empty;
									Autodesk.Revit.DB.Mechanical.Space sp = null;
									ElementInfoUtils.GetFamilyAndTypeInfo(element, ref this.HostFamily, ref this.HostType, ref fullName, ref sp);
									try
									{
										if (string.IsNullOrEmpty(this.HostMark))
										{
											par = ParameterUtils.GetParameter(element, BuiltInParameter.ALL_MODEL_MARK);
											if (par != null)
											{
												this.HostMark = par.AsString();
											}
										}
									}
									catch
									{
									}
									try
									{
										if (string.IsNullOrEmpty(this.HostTypeMark))
										{
											Element hostType = ElementInfoUtils.GetObjectTypeAsElement(element);
											if (hostType != null)
											{
												par = ParameterUtils.GetParameter(hostType, BuiltInParameter.ALL_MODEL_TYPE_MARK);
												if (par != null)
												{
													this.HostTypeMark = par.AsString();
												}
											}
										}
									}
									catch
									{
									}
									try
									{
										if (string.IsNullOrEmpty(this.HostTypeKeyNote))
										{
											Element hostType = ElementInfoUtils.GetObjectTypeAsElement(element);
											if (hostType != null)
											{
												par = ParameterUtils.GetParameter(hostType, BuiltInParameter.KEYNOTE_PARAM);
												if (par != null)
												{
													this.HostTypeKeyNote = par.AsString();
												}
											}
										}
									}
									catch
									{
									}

									try
									{
										if (string.IsNullOrEmpty(this.HostComments) && element != null)
										{
											par = ParameterUtils.GetParameter(element, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
											if (par != null)
											{
												this.HostComments = par.AsString();
											}
										}
									}
									catch { }
									try
									{
										Element hostTypeEl = ElementInfoUtils.GetObjectTypeAsElement(element);
										if (hostTypeEl != null)
										{
											SetSomeHostFields(hostTypeEl, true);
										}
									}
									catch
									{
									}
								}
							}
							// Direct host of the instance, such as the wall holding a door, used
							// when no parent filled the host family or type.
							if (this.HostFamily == null && this.HostType == null && familyInstance.Host != null)
							{
								this.HostID = familyInstance.Host.Id.IntegerValue.ToString();
								this.HostElement = familyInstance.Host;
								this.HostCategory = familyInstance.Host.Category.Name;
								string fullName = string.Empty;
								Autodesk.Revit.DB.Mechanical.Space sp = null;
								ElementInfoUtils.GetFamilyAndTypeInfo(familyInstance.Host, ref this.HostFamily, ref this.HostType, ref fullName, ref sp);
								try
								{
									if (string.IsNullOrEmpty(this.HostMark))
									{
										par = ParameterUtils.GetParameter(familyInstance.Host, BuiltInParameter.ALL_MODEL_MARK);
										if (par != null)
										{
											this.HostMark = par.AsString();
										}
									}
								}
								catch
								{
								}
								try
								{
									if (string.IsNullOrEmpty(this.HostTypeMark))
									{
										Element hostType = ElementInfoUtils.GetObjectTypeAsElement(familyInstance.Host);
										if (hostType != null)
										{
											par = ParameterUtils.GetParameter(hostType, BuiltInParameter.ALL_MODEL_TYPE_MARK);
											if (par != null)
											{
												this.HostTypeMark = par.AsString();
											}
										}
									}
								}
								catch
								{
								}
								try
								{
									if (string.IsNullOrEmpty(this.HostTypeKeyNote))
									{
										Element hostType = ElementInfoUtils.GetObjectTypeAsElement(familyInstance.Host);
										if (hostType != null)
										{
											par = ParameterUtils.GetParameter(hostType, BuiltInParameter.KEYNOTE_PARAM);
											if (par != null)
											{
												this.HostTypeKeyNote = par.AsString();
											}
										}
									}
								}
								catch
								{
								}
								try
								{
									Element hostTypeEl = ElementInfoUtils.GetObjectTypeAsElement(familyInstance.Host);
									if (hostTypeEl != null)
									{
										SetSomeHostFields(hostTypeEl, true);
									}
								}
								catch
								{
								}

								try
								{
									if (string.IsNullOrEmpty(this.HostComments) && familyInstance.Host != null)
									{
										par = ParameterUtils.GetParameter(familyInstance.Host, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
										if (par != null)
										{
											this.HostComments = par.AsString();
										}
									}
								}
								catch { }
							}
						}
						else if (this.Element is Autodesk.Revit.DB.Opening)
						{
							// An opening's host is the element it cuts.
							Autodesk.Revit.DB.Opening opening = this.Element as Autodesk.Revit.DB.Opening;
							if (opening.Host != null)
							{
								this.HostID = opening.Host.Id.IntegerValue.ToString();
								this.HostElement = opening.Host;
								this.HostCategory = opening.Host.Category.Name;
								string fullName = string.Empty;
								Autodesk.Revit.DB.Mechanical.Space sp = null;
								ElementInfoUtils.GetFamilyAndTypeInfo(opening.Host, ref this.HostFamily, ref this.HostType, ref fullName, ref sp);
								try
								{
									if (string.IsNullOrEmpty(this.HostMark))
									{
										par = ParameterUtils.GetParameter(opening.Host, BuiltInParameter.ALL_MODEL_MARK);
										if (par != null)
										{
											this.HostMark = par.AsString();
										}
									}
								}
								catch
								{
								}
								try
								{
									if (string.IsNullOrEmpty(this.HostTypeMark))
									{
										Element hostType = ElementInfoUtils.GetObjectTypeAsElement(opening.Host);
										if (hostType != null)
										{
											par = ParameterUtils.GetParameter(hostType, BuiltInParameter.ALL_MODEL_TYPE_MARK);
											if (par != null)
											{
												this.HostTypeMark = par.AsString();
											}
										}
									}
								}
								catch
								{
								}
								try
								{
									if (string.IsNullOrEmpty(this.HostTypeKeyNote))
									{
										Element hostType = ElementInfoUtils.GetObjectTypeAsElement(opening.Host);
										if (hostType != null)
										{
											par = ParameterUtils.GetParameter(hostType, BuiltInParameter.KEYNOTE_PARAM);
											if (par != null)
											{
												this.HostTypeKeyNote = par.AsString();
											}
										}
									}
								}
								catch
								{
								}
								try
								{
									Element hostTypeEl = ElementInfoUtils.GetObjectTypeAsElement(opening.Host);
									if (hostTypeEl != null)
									{
										SetSomeHostFields(hostTypeEl, true);
									}
								}
								catch
								{
								}

								try
								{
									if (string.IsNullOrEmpty(this.HostComments) && opening.Host != null)
									{
										par = ParameterUtils.GetParameter(opening.Host, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
										if (par != null)
										{
											this.HostComments = par.AsString();
										}
									}
								}
								catch { }
							}
						}
						else if (this.Element is DividedSurface)
						{
							// A divided surface's host is the element whose face it divides.
							DividedSurface dividedSurface = this.Element as DividedSurface;
							if (dividedSurface.Host != null)
							{
								this.HostID = dividedSurface.Host.Id.IntegerValue.ToString();
								this.HostElement = dividedSurface.Host;
								this.HostCategory = dividedSurface.Host.Category.Name;
								string fullName = string.Empty;
								Autodesk.Revit.DB.Mechanical.Space sp = null;
								ElementInfoUtils.GetFamilyAndTypeInfo(dividedSurface.Host, ref this.HostFamily, ref this.HostType, ref fullName, ref sp);
								try
								{
									if (string.IsNullOrEmpty(this.HostMark))
									{
										par = ParameterUtils.GetParameter(dividedSurface.Host, BuiltInParameter.ALL_MODEL_MARK);
										if (par != null)
										{
											this.HostMark = par.AsString();
										}
									}
								}
								catch
								{
								}
								try
								{
									if (string.IsNullOrEmpty(this.HostTypeMark))
									{
										Element hostType = ElementInfoUtils.GetObjectTypeAsElement(dividedSurface.Host);
										if (hostType != null)
										{
											par = ParameterUtils.GetParameter(hostType, BuiltInParameter.ALL_MODEL_TYPE_MARK);
											if (par != null)
											{
												this.HostTypeMark = par.AsString();
											}
										}
									}
								}
								catch
								{
								}
								try
								{
									if (string.IsNullOrEmpty(this.HostTypeKeyNote))
									{
										Element hostType = ElementInfoUtils.GetObjectTypeAsElement(dividedSurface.Host);
										if (hostType != null)
										{
											par = ParameterUtils.GetParameter(hostType, BuiltInParameter.KEYNOTE_PARAM);
											if (par != null)
											{
												this.HostTypeKeyNote = par.AsString();
											}
										}
									}
								}
								catch
								{
								}
								try
								{
									Element hostTypeEl = ElementInfoUtils.GetObjectTypeAsElement(dividedSurface.Host);
									if (hostTypeEl != null)
									{
										SetSomeHostFields(hostTypeEl, true);
									}
								}
								catch
								{
								}

								try
								{
									if (string.IsNullOrEmpty(this.HostComments) && dividedSurface.Host != null)
									{
										par = ParameterUtils.GetParameter(dividedSurface.Host, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
										if (par != null)
										{
											this.HostComments = par.AsString();
										}
									}
								}
								catch { }
							}
						}
						else if (this.Element is Autodesk.Revit.DB.Structure.Rebar)
						{
							Rebar rebarElement = (this.Element as Autodesk.Revit.DB.Structure.Rebar);


							// Rebar host comes from RebarUtils rather than from a Host property.
							Element hostElement = NordeMex.ElementUtils.RebarUtils.GetHost(rebarElement);
							if (hostElement != null)
							{
								this.HostID = hostElement.Id.IntegerValue.ToString();
								this.HostElement = hostElement;
								this.HostCategory = hostElement.Category.Name;
								string fullName = string.Empty;
								Autodesk.Revit.DB.Mechanical.Space sp = null;
								ElementInfoUtils.GetFamilyAndTypeInfo(hostElement, ref this.HostFamily, ref this.HostType, ref fullName, ref sp);
								try
								{
									if (string.IsNullOrEmpty(this.HostMark))
									{
										par = ParameterUtils.GetParameter(hostElement, BuiltInParameter.ALL_MODEL_MARK);
										if (par != null)
										{
											this.HostMark = par.AsString();
										}
									}
								}
								catch
								{
								}
								try
								{
									if (string.IsNullOrEmpty(this.HostTypeMark))
									{
										Element hostType = ElementInfoUtils.GetObjectTypeAsElement(hostElement);
										if (hostType != null)
										{
											par = ParameterUtils.GetParameter(hostType, BuiltInParameter.ALL_MODEL_TYPE_MARK);
											if (par != null)
											{
												this.HostTypeMark = par.AsString();
											}
										}
									}
								}
								catch
								{
								}
								try
								{
									if (string.IsNullOrEmpty(this.HostTypeKeyNote))
									{
										Element hostType = ElementInfoUtils.GetObjectTypeAsElement(hostElement);
										if (hostType != null)
										{
											par = ParameterUtils.GetParameter(hostType, BuiltInParameter.KEYNOTE_PARAM);
											if (par != null)
											{
												this.HostTypeKeyNote = par.AsString();
											}
										}
									}
								}
								catch
								{
								}
								try
								{
									Element hostTypeEl = ElementInfoUtils.GetObjectTypeAsElement(hostElement);
									if (hostTypeEl != null)
									{
										SetSomeHostFields(hostTypeEl, true);
									}
								}
								catch
								{
								}
								try
								{
									if (string.IsNullOrEmpty(this.HostComments) && hostElement != null)
									{
										par = ParameterUtils.GetParameter(hostElement, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
										if (par != null)
										{
											this.HostComments = par.AsString();
										}
									}
								}
								catch { }
							}
						}
						else if (this.Element is DetailCurve)
						{
							// A detail curve has no host element, so its owner view stands in. The
							// view's name overwrites HostMark and HostTypeMark unconditionally,
							// unlike the fill-if-empty reads used elsewhere.
							try
							{
								DetailCurve detailCurve = this.Element as DetailCurve;
								View ownerView = CollectorUtils.GetElement(Element.Document, detailCurve.OwnerViewId) as View;
								if (ownerView != null)
								{
									this.HostID = ownerView.Id.IntegerValue.ToString();
									this.HostElement = ownerView;
									this.HostCategory = ownerView.Category.Name;
									string fullName = string.Empty;
									Autodesk.Revit.DB.Mechanical.Space sp = null;
									ElementInfoUtils.GetFamilyAndTypeInfo(ownerView, ref this.HostFamily, ref this.HostType, ref fullName, ref sp);

									// Views have no mark, so the name fills both mark fields.
									this.HostMark = ownerView.Name;
									this.HostTypeMark = ownerView.Name;

									if (string.IsNullOrEmpty(this.HostComments) == true)
									{
										try
										{
											this.HostComments = ParameterUtils.GetParameterValueString(ownerView, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
										}
										catch { }
									}

									try
									{
										Element hostTypeEl = ElementInfoUtils.GetObjectTypeAsElement(ownerView);
										if (hostTypeEl != null)
										{
											SetSomeHostFields(hostTypeEl, true);
										}
									}
									catch
									{
									}
								}
							}
							catch { }
						}


						else if (this.Element is ModelCurve)
						{
							// A model curve takes its level as host: _levelObject when already
							// known, else LevelUtils.GetLevel. The level name goes into HostMark
							// and HostTypeMark.
							try
							{
								// When reached from Init, _levelObject is not yet set, because
								// SetHostData runs before the level step.
								Level level = this._levelObject;
								if (level == null)
								{
									level = LevelUtils.GetLevel(Element);
								}
								if (level != null)
								{
									this.HostID = level.Id.IntegerValue.ToString();
									this.HostElement = level;
									this.HostCategory = level.Category.Name;
									string fullName = string.Empty;
									Autodesk.Revit.DB.Mechanical.Space sp = null;
									ElementInfoUtils.GetFamilyAndTypeInfo(level, ref this.HostFamily, ref this.HostType, ref fullName, ref sp);

									this.HostMark = level.Name;
									this.HostTypeMark = level.Name;


									if (string.IsNullOrEmpty(this.HostComments))
									{
										try
										{
											this.HostComments = ParameterUtils.GetParameterValueString(level, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
										}
										catch { }
									}

									try
									{
										Element hostTypeEl = ElementInfoUtils.GetObjectTypeAsElement(level);
										if (hostTypeEl != null)
										{
											SetSomeHostFields(hostTypeEl, true);
										}
									}
									catch
									{
									}
								}
							}
							catch { }
						}

						else if (this.Element is InsulationLiningBase)
						{
							try
							{
								// HostID takes the insulation's HostElementId, while HostElement
								// and the type fields come from the duct or pipe returned by
								// MepCurveUtils.
								InsulationLiningBase insulateLinigBase = this.Element as InsulationLiningBase;
								if (insulateLinigBase != null && insulateLinigBase.HostElementId != null)
								{
									// Will find out which type of Insulatiion it is Pipe Insulation, Duct Insulation, Duct LIning, Pipe Lining
									MEPCurve hostDucPipe = MepCurveUtils.GetMepCurveElement(insulateLinigBase);
									if (hostDucPipe != null)
									{
										// Only when that curve is found is anything written.
										this.HostID = insulateLinigBase.HostElementId.IntegerValue.ToString();
										this.HostElement = hostDucPipe;
										this.HostCategory = hostDucPipe.Category.Name;
										string fullName = string.Empty;
										Autodesk.Revit.DB.Mechanical.Space sp = null;
										ElementInfoUtils.GetFamilyAndTypeInfo(hostDucPipe, ref this.HostFamily, ref this.HostType, ref fullName, ref sp);
										try
										{
											if (string.IsNullOrEmpty(this.HostMark))
											{
												par = ParameterUtils.GetParameter(hostDucPipe, BuiltInParameter.ALL_MODEL_MARK);
												if (par != null)
												{
													this.HostMark = par.AsString();
												}
											}
										}
										catch
										{
										}
										try
										{
											if (string.IsNullOrEmpty(this.HostTypeMark))
											{
												Element hostType = ElementInfoUtils.GetObjectTypeAsElement(hostDucPipe);
												if (hostType != null)
												{
													par = ParameterUtils.GetParameter(hostType, BuiltInParameter.ALL_MODEL_TYPE_MARK);
													if (par != null)
													{
														this.HostTypeMark = par.AsString();
													}
												}
											}
										}
										catch
										{
										}
										try
										{
											if (string.IsNullOrEmpty(this.HostTypeKeyNote))
											{
												Element hostType = ElementInfoUtils.GetObjectTypeAsElement(hostDucPipe);
												if (hostType != null)
												{
													par = ParameterUtils.GetParameter(hostType, BuiltInParameter.KEYNOTE_PARAM);
													if (par != null)
													{
														this.HostTypeKeyNote = par.AsString();
													}
												}
											}
										}
										catch
										{
										}
										try
										{
											Element hostTypeEl = ElementInfoUtils.GetObjectTypeAsElement(hostDucPipe);
											if (hostTypeEl != null)
											{
												SetSomeHostFields(hostTypeEl, true);
											}
										}
										catch
										{
										}
										try
										{
											if (string.IsNullOrEmpty(this.HostComments) && hostDucPipe != null)
											{
												par = ParameterUtils.GetParameter(hostDucPipe, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
												if (par != null)
												{
													this.HostComments = par.AsString();
												}
											}
										}
										catch { }
									}
								}
							}
							catch { }
						}
						else if (this.Element is SpatialElement)
						{
							//Room / Space / Area

							if(_levelObject == null)
                            {
								// Rooms, spaces and areas take their level as host; the level
								// found here is also kept in _levelObject.
								_levelObject = LevelUtils.GetLevel(Element);
                            }

							if (_levelObject != null)
							{
								try
								{
									// A full record is built for the level, which runs Init on it.
									// A level is not a SpatialElement, so the nested SetHostData
									// cannot reach this branch again.
									ElementInfoCS eiLevel = new ElementInfoCS(_levelObject, true);
									if (eiLevel != null)
									{
										this.HostID = eiLevel._Element.Id.IntegerValue.ToString();
										this.HostElement = eiLevel._Element;
										this.HostCategory = eiLevel._Element.Category.Name;
										string fullName = string.Empty;
										Autodesk.Revit.DB.Mechanical.Space sp = null;
										ElementInfoUtils.GetFamilyAndTypeInfo(eiLevel._Element, ref this.HostFamily, ref this.HostType, ref fullName, ref sp);
										try
										{
											if (string.IsNullOrEmpty(this.HostMark))
											{
												par = ParameterUtils.GetParameter(eiLevel._Element, BuiltInParameter.ALL_MODEL_MARK);
												if (par != null)
												{
													this.HostMark = par.AsString();
												}
											}
										}
										catch
										{
										}
										try
										{
											if (string.IsNullOrEmpty(this.HostTypeMark))
											{
												Element hostType = ElementInfoUtils.GetObjectTypeAsElement(eiLevel._Element);
												if (hostType != null)
												{
													par = ParameterUtils.GetParameter(hostType, BuiltInParameter.ALL_MODEL_TYPE_MARK);
													if (par != null)
													{
														this.HostTypeMark = par.AsString();
													}
												}
											}
										}
										catch
										{
										}
										try
										{
											if (string.IsNullOrEmpty(this.HostTypeKeyNote))
											{
												Element hostType = ElementInfoUtils.GetObjectTypeAsElement(eiLevel._Element);
												if (hostType != null)
												{
													par = ParameterUtils.GetParameter(hostType, BuiltInParameter.KEYNOTE_PARAM);
													if (par != null)
													{
														this.HostTypeKeyNote = par.AsString();
													}
												}
											}
										}
										catch
										{
										}
										try
										{
											Element hostTypeEl = ElementInfoUtils.GetObjectTypeAsElement(eiLevel._Element);
											if (hostTypeEl != null)
											{
												SetSomeHostFields(hostTypeEl, true);
											}
										}
										catch
										{
										}
										try
										{
											if (string.IsNullOrEmpty(this.HostComments) && eiLevel._Element != null)
											{
												par = ParameterUtils.GetParameter(eiLevel._Element, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
												if (par != null)
												{
													this.HostComments = par.AsString();
												}
											}
										}
										catch
										{
										}
									}
								}
								catch { }
							}
						}
					}
					catch(Exception)
					{
					}
				}

				// Last text-only fallback: the free-host parameter names the host as family and
				// type without giving an element.
				if ((this.HostFamily == null) && (this.HostType == null))
				{
					try
					{
						par = ParameterUtils.GetParameter(this.Element, BuiltInParameter.INSTANCE_FREE_HOST_PARAM);
						if (par != null)
						{
							string hostInfo = par.AsString();
							// Example: "Basic Wall : Generic" splits into two parts, giving
							// HostFamily "Basic Wall" and HostType "Generic". Text with no colon,
							// or with two colons, gives a part count other than 2 and is ignored.
							string[] hostInfoSplited = hostInfo.Split(':');
							if (hostInfoSplited.Length == 2)
							{
								this.HostFamily = hostInfoSplited[0].Trim();
								this.HostType = hostInfoSplited[1].Trim();
							}
						}
					}
					catch (Exception)
					{
					}
				}

				
				// Last resort: an integer parameter named HostID. Only positive values count, and
				// the HostID text is written even when no element with that id exists.
				if (this.HostElement == null)
				{
					par = ParameterUtils.GetParameter(this.Element, "HostID");
					if (par != null)
					{
						int hostId = par.AsInteger();
						// Zero or negative values are treated as no host.
						if (hostId > 0)
						{
							this.HostID = hostId.ToString();

							Element host = CollectorUtils.GetElement(this.Element.Document, hostId);
							if (host != null)
							{
								this.HostElement = host;
							}
						}
					}
				}
			}
			catch { }
		}
		

		/// <summary>
		/// Reads description, fire rating, assembly code, assembly description and manufacturer
		/// from the given element, which callers pass as the host's type. Overwrite mode replaces
		/// all five; with setOnlyIfEmpty a non-empty value stays, so the first host source to
		/// supply one wins.
		/// </summary>
		void SetSomeHostFields(Element host, bool setOnlyIfEmpty = false)
		{
			try
			{
				// Overwrite mode also replaces values with whatever text the parameter gives,
				// empty included.
				if(setOnlyIfEmpty == false)
                {
					this.HostTypeDescription = ParameterUtils.GetParameterValueString(host, BuiltInParameter.ALL_MODEL_DESCRIPTION);
					this.HostTypeFireRating = ParameterUtils.GetParameterValueString(host, BuiltInParameter.FIRE_RATING);
					this.HostTypeAssemblyCode = ParameterUtils.GetParameterValueString(host, BuiltInParameter.UNIFORMAT_CODE);
					this.HostTypeAssemblyDescription = ParameterUtils.GetParameterValueString(host, BuiltInParameter.UNIFORMAT_DESCRIPTION);
					this.HostTypeManufacturer = ParameterUtils.GetParameterValueString(host, BuiltInParameter.ALL_MODEL_MANUFACTURER);
				}
				else
                {
					// Each field is checked on its own, so a partly filled set gets only its gaps
					// filled.
					if (string.IsNullOrEmpty(this.HostTypeDescription))
					{
						this.HostTypeDescription = ParameterUtils.GetParameterValueString(host, BuiltInParameter.ALL_MODEL_DESCRIPTION);
					}

					if (string.IsNullOrEmpty(this.HostTypeFireRating))
					{
						this.HostTypeFireRating = ParameterUtils.GetParameterValueString(host, BuiltInParameter.FIRE_RATING);
					}

					if (string.IsNullOrEmpty(this.HostTypeAssemblyCode))
					{
						this.HostTypeAssemblyCode = ParameterUtils.GetParameterValueString(host, BuiltInParameter.UNIFORMAT_CODE);
					}

					if (string.IsNullOrEmpty(this.HostTypeAssemblyDescription))
					{
						this.HostTypeAssemblyDescription = ParameterUtils.GetParameterValueString(host, BuiltInParameter.UNIFORMAT_DESCRIPTION);
					}

					if (string.IsNullOrEmpty(this.HostTypeManufacturer))
					{
						this.HostTypeManufacturer = ParameterUtils.GetParameterValueString(host, BuiltInParameter.ALL_MODEL_MANUFACTURER);
					}
				}
			}
			catch
			{
				;
			}
		}

		/// <summary>
		/// Creates the property store on first use, then adds the key or replaces its value; errors
		/// are logged and dropped.
		/// </summary>
		public void AddOrRefreshAdditionalProperty(string key, object value)
		{
			try
			{
				// Lazy creation keeps records without extra properties from holding an empty
				// store.
				if(this.AdditionalProperties == null)
				{	
					this.AdditionalProperties = new AdditionalObjects();
				}
				this.AdditionalProperties.AddOrRefreshItem(key, value);
			}
			catch (Exception ex)
			{
				DebugUtils.WriteLine(" aaaa  ", ex);
			}
		}

		/// <summary>
		/// Matches the element's ASSEMBLY_NAME text against the name of every assembly instance in
		/// its document; with several of the same name, the last one visited sets the fields.
		/// Category, id, type name and mark come from the instance, and the family name from its
		/// type's family-name parameter. Errors stop the scan and keep what was already set.
		/// </summary>
		void InitializeAssemblyFields()
		{
			Autodesk.Revit.DB.Parameter par = ParameterUtils.GetParameter(_Element, BuiltInParameter.ASSEMBLY_NAME);
			if(par != null)
            {
				try
				{

					string assemblyName = par.AsString();
					FilteredElementCollector collector = new FilteredElementCollector(this._Element.Document);
					IList<Element> assemblies = collector.OfCategory(BuiltInCategory.OST_Assemblies).WhereElementIsNotElementType().ToElements();

					foreach (Element assembly in assemblies)
					{
						// Matching is by exact name, not by the element's membership in the
						// assembly.
						if (assembly.Name == assemblyName)
						{
							if(assembly is AssemblyInstance)
                            {
								AssemblyInstance assemInstance = assembly as AssemblyInstance;

								ElementId catId = assemInstance.NamingCategoryId;
								if (catId != null)
								{
									// The naming category id is cast to BuiltInCategory to find
									// the category name.
									Category cat = this._Element.Document.Settings.Categories.get_Item((BuiltInCategory)catId.IntegerValue);
									this.AssemblyCategory = cat.Name;
									this.AssemblyID = assemInstance.Id.ToString();
									this.AssemblyType = assemInstance.AssemblyTypeName;
									object val = ParameterUtils.GetParameterValue(assemInstance, BuiltInParameter.ALL_MODEL_MARK);
									if (val != null)
									{
										this.AssemblyMark = Convert.ToString(val);
									}
								}

								// The instance's type element is reached through its type
								// parameter, then supplies the family name.
								par = ParameterUtils.GetParameter( assemInstance, BuiltInParameter.ELEM_TYPE_PARAM);
								if (par != null)
								{
									Parameter owningFamilyPar = null;
									ElementId assemblyTypeId = par.AsElementId();
									Element assemblyType = CollectorUtils.GetElement(assemInstance.Document, assemblyTypeId);
									if (assemblyType != null)
									{
										owningFamilyPar = ParameterUtils.GetParameter(assemblyType, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM);
										if (owningFamilyPar != null)
										{
											this.AssemblyFamily = owningFamilyPar.AsString();
										}
									}
								}
							}

							
	
						}
					}
				}
				catch
				{
				}
			}

		}

		/// <summary>
		/// Classifies the element as interior or exterior. A type carrying the function parameter
		/// gives that value as a WallFunction name. Doors and windows otherwise follow their host:
		/// an exterior-function host makes them exterior unless both From and To rooms exist and
		/// both are heated; a roof host makes them exterior; other or no hosts make them interior.
		/// Room and space separation lines are judged by rooms on both sides.
		/// </summary>
		public string GetExternalValue(Element element)
		{
			// An element whose type id is invalid has no type, so it is checked for the function
			// parameter itself.
			Element type = ElementInfoUtils.GetObjectTypeAsElement(element);
			if (type == null)
			{
				if (element.GetTypeId().IntegerValue == ElementId.InvalidElementId.IntegerValue)
				{
					type = element;
				}
			}

			string functionality = null;
			try
			{
				Autodesk.Revit.DB.Parameter par = null;

				if (type != null)
				{
					par = ParameterUtils.GetParameter(type, BuiltInParameter.FUNCTION_PARAM);
				}

				if (par != null)
				{
					// The stored integer is cast to the WallFunction enumeration, and its member
					// name becomes the text.
					functionality = ((WallFunction)par.AsInteger()).ToString();
				}
				else
				{
					FamilyInstance fi = element as FamilyInstance;
					if (fi != null && fi.Category != null)
					{
						if(fi.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors || fi.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
						{
							// The host wall is classified by a recursive call, then compared with
							// the Exterior member name.
							if (fi.Host != null && this.GetExternalValue(fi.Host) == WallFunction.Exterior.ToString())
							{
								if (fi.FromRoom == null || fi.ToRoom == null)
								{
									functionality = WallFunction.Exterior.ToString();
								}
								else
								{
									Autodesk.Revit.DB.Parameter fromHeatedPar = ParameterUtils.GetParameter(fi.FromRoom, GlobalConstants.IsHeated_ParameterName);
									Autodesk.Revit.DB.Parameter toHeatedPar = ParameterUtils.GetParameter(fi.ToRoom, GlobalConstants.IsHeated_ParameterName);
									// Both rooms need the heated parameter present and above zero
									// to count as Interior; for example from 1 and to 0 gives
									// Exterior.
									if (fromHeatedPar != null && toHeatedPar != null && fromHeatedPar.AsInteger() > 0 && toHeatedPar.AsInteger() > 0)
									{
										functionality = WallFunction.Interior.ToString();
									}
									else
									{
										functionality = WallFunction.Exterior.ToString();
									}
								}
							}
							else if (fi.Host != null && fi.Host.Category != null && fi.Host.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs)
							{
								// Openings in roofs are always exterior.
								functionality = WallFunction.Exterior.ToString();
							}
							else
							{
								// Doors and windows in non-exterior, non-roof hosts, or with no
								// host, count as interior.
								functionality = WallFunction.Interior.ToString();
							}
						}
					}
				}

				// Only separation lines that got no value above are tested.
				if (functionality == null && element is ModelLine)
				{
					if (element.Category != null)
					{
						if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_RoomSeparationLines || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_MEPSpaceSeparationLines)
						{
							ModelLine ml = element as ModelLine;
							if (ml.GeometryCurve is Line)
							{
								Line modelCurveline = ml.GeometryCurve as Line;
								XYZ modelCurvelineVector = VectorUtils.GetVectorOfCurve(modelCurveline);
								XYZ normal = new XYZ(0, 0, 1);

								// Crossing the line direction with the up vector gives a
								// horizontal perpendicular: direction (1,0,0) crossed with (0,0,1)
								// gives (0,-1,0).
								XYZ cross = modelCurvelineVector.CrossProduct(normal);

								XYZ mp = CurveUtils.GetMiddlePointOfCurve(modelCurveline);

								// Probes 1.0 unit from the midpoint on each side; for the example
								// above, midpoint minus and plus one along y.
								XYZ p2 = mp + cross * 1.0;
								Autodesk.Revit.DB.Architecture.Room room2 = null;
								Autodesk.Revit.DB.Architecture.Room room1 = null;

								room2 = ml.Document.GetRoomAtPoint(p2);

								p2 = mp + cross * -1.0;
								room1 = ml.Document.GetRoomAtPoint(p2);
								// A side without a room means the line separates inside from
								// outside.
								if (room1 == null || room2 == null)
								{
									// These two returns give localized labels, unlike the
									// WallFunction names above, so callers comparing text have to
									// allow for both forms.
									return Localization.GetString("labelExterior");
								}

								return Localization.GetString("labelInterior");
							}
						}
					}
				}

			}
			catch
			{
			}
			return functionality;
		}

		/// <summary>
		/// Empty table layout shared by GetElementsData: text Index, an Element column, and three
		/// name columns.
		/// </summary>
		public static DataTable GetElementsDataStructure()
		{
			return new DataTable()
			{
				Columns =
				{
					"Index",
					{
						"Element",
						typeof (Element)
					},
					"FamilyName",
					"TypeName",
					"FamilyTypeName"
				}
			};
		}

		/// <summary>
		/// Index counts from 0 as text in list order. With useElementNameInstead, the element's
		/// Name fills all three name columns; otherwise family, type and combined name come from
		/// GetFamilyAndTypeInfo.
		/// </summary>
		public static DataTable GetElementsData(List<Element> elements, bool useElementNameInstead = false)
		{
			DataTable importDataTable = GetElementsDataStructure();
			int i = -1;
			foreach (Element element in elements)
			{
				i++;

				// Name mode skips the family and type lookup.
				if (useElementNameInstead)
				{
					string name = element.Name;
					importDataTable.Rows.Add(
									new object[]
									{
										i.ToString(),
										element,
										name,
										name,
										name
									});
				}
				else
				{
					string family = null;
					string type = null;
					string familyType = null;
					Autodesk.Revit.DB.Mechanical.Space space = null;
					ElementInfoUtils.GetFamilyAndTypeInfo(element, ref family, ref type, ref familyType, ref space);
					importDataTable.Rows.Add(
						new object[]
						{
							i.ToString(),
							element,
							family,
							type,
							familyType
						});
				}
			}

			return importDataTable;
		}

		/// <summary>
		/// MemberwiseClone copies field values only: the clone shares the same Element, Room,
		/// Space, host, child list and AdditionalProperties objects, so changes inside those show
		/// in both.
		/// </summary>
		public object Clone()
		{
			return base.MemberwiseClone();
		}

        /// <summary>
        /// Compares FullId strings, so the same element id in two documents gives unequal records.
        /// </summary>
        public bool Equals(ElementInfoCS other)
        {
            return this.FullId == other.FullId;
        }

        /// <summary>
        /// Hashes the integer Id, which FullId also contains.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }

        /// <summary>
        /// The named parameter's value of the element as text; null where the element has no such parameter.
        /// </summary>
        public static string GetStringValue(Element element, string parameterName)
        {
            return element == null ? null : ParameterUtils.GetParameterValueString(element, parameterName);
        }

        /// <summary>
        /// Whether the element's name, or its family's name for a family instance, holds the text.
        /// </summary>
        public bool IsNameContains(string text)
        {
            // string.Contains is case-sensitive, so "door" does not match "Door"; the family name
            // is checked only for family instances.
            FamilyInstance instance = _Element as FamilyInstance;
            return (_Element != null && _Element.Name != null && _Element.Name.Contains(text))
                || (instance != null && instance.Symbol != null && instance.Symbol.FamilyName != null && instance.Symbol.FamilyName.Contains(text));
        }
    }
}

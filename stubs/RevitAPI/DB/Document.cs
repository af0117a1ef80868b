// Stand-in for the host's Autodesk.Revit.DB.Document (Revit): an in-memory store of elements, opened
// from a model file (see ModelFile for its format) and saved back to one. Changes need an open
// transaction, as in the host; a transaction that rolls back restores the elements and their values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        private readonly Dictionary<int, Element> _elements = new Dictionary<int, Element>();
        private int _nextId = 1;
        private readonly Dictionary<int, Document> _familyDocuments = new Dictionary<int, Document>();

        public Document()
        {
            Settings = new Settings();
            Title = "Untitled";
            PathName = string.Empty;
        }

        public Autodesk.Revit.ApplicationServices.Application Application { get; internal set; }
        // The factories that create elements in this document (project and family).
        public Autodesk.Revit.Creation.Document Create { get { return new Autodesk.Revit.Creation.Document(this); } }
        public Autodesk.Revit.Creation.FamilyItemFactory FamilyCreate { get { return new Autodesk.Revit.Creation.FamilyItemFactory(this); } }
        // Stand-in only: set by the host (and tests); the view the user works in.
        public View ActiveView { get; set; }
        public string Title { get; set; }
        public string PathName { get; internal set; }

        // Stand-in only: the model files that this one links (ModelFile's <link file=...>), written back on save.
        public System.Collections.Generic.List<string> LinkFiles { get; } = new System.Collections.Generic.List<string>();
        public Settings Settings { get; private set; }
        public bool IsFamilyDocument { get; set; }
        public bool IsWorkshared { get { return false; } }
        public bool IsModifiable { get { return OpenTransaction != null; } }

        // The document's unit settings (see Units for how the model file gives them).
        internal Units UnitSettings { get; set; } = new Units();

        public Units GetUnits() { return UnitSettings.Copy(); }
        public ProjectLocation ActiveProjectLocation { get; } = new ProjectLocation();
        public DisplayUnit DisplayUnitSystem { get { return UnitSettings.System; } }

        internal Transaction OpenTransaction { get; set; }
        internal TransactionGroup OpenGroup { get; set; }

        public Element GetElement(ElementId id)
        {
            Element element;
            return id != null && _elements.TryGetValue(id.IntegerValue, out element) ? element : null;
        }

        public Element GetElement(string uniqueId)
        {
            return _elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId);
        }

        public Element GetElement(Reference reference)
        {
            return reference == null ? null : GetElement(reference.ElementId);
        }

        public ICollection<ElementId> Delete(ElementId elementId)
        {
            return Delete(new List<ElementId> { elementId });
        }

        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            EnsureModifiable();
            var deleted = new List<ElementId>();
            foreach (var id in elementIds)
            {
                Element element;
                if (id == null || !_elements.TryGetValue(id.IntegerValue, out element)) continue;
                _elements.Remove(id.IntegerValue);
                deleted.Add(id);
                // A group's members go with it.
                if (element is Group)
                    deleted.AddRange(Delete(((Group)element).GetMemberIds()));
            }
            return deleted;
        }

        public void Regenerate() { }

        // Opens a loaded family's document for editing; the stand-in keeps one per family, empty at
        // first (what the family holds, such as its connector elements, is added to it).
        public Document EditFamily(Family loadedFamily)
        {
            if (IsFamilyDocument || loadedFamily == null || loadedFamily.Document != this)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The family is not loaded in this project.");
            Document familyDocument;
            if (!_familyDocuments.TryGetValue(loadedFamily.Id.IntegerValue, out familyDocument))
            {
                familyDocument = new Document { IsFamilyDocument = true, Title = loadedFamily.Name, Application = Application };
                _familyDocuments[loadedFamily.Id.IntegerValue] = familyDocument;
            }
            return familyDocument;
        }

        // Loads this family document into a project: the project's family of the same name is kept (reloaded),
        // else a family of that name is added. The stand-in's family documents carry no geometry or types.
        public Family LoadFamily(Document targetDocument)
        {
            if (!IsFamilyDocument)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not a family document.");
            Family family = targetDocument.Elements.OfType<Family>().FirstOrDefault(f => f.Name == Title);
            if (family == null)
            {
                Transaction transaction = new Transaction(targetDocument, "Load family");
                transaction.Start();
                family = targetDocument.AddElement(new Family { Name = Title });
                transaction.Commit();
            }
            return family;
        }

        public void Save()
        {
            if (string.IsNullOrEmpty(PathName))
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document has no file to save to.");
            ModelFile.Write(this, PathName);
        }

        public void SaveAs(string filepath)
        {
            ModelFile.Write(this, filepath);
            PathName = filepath;
            Title = System.IO.Path.GetFileNameWithoutExtension(filepath);
        }

        // The application's DocumentClosing and DocumentClosed handlers hear of it.
        public bool Close(bool saveModified)
        {
            if (Application != null) Application.RaiseDocumentClosing();
            if (saveModified) Save();
            if (Application != null)
            {
                Application.OpenDocuments.Remove(this);
                Application.RaiseDocumentClosed();
            }
            return true;
        }

        public BindingMap ParameterBindings { get; } = new BindingMap();

        public Architecture.Room GetRoomAtPoint(XYZ point) { return GetRoomAtPoint(point, null); }
        public Architecture.Room GetRoomAtPoint(XYZ point, Phase phase) { return SpatialElement.AtPoint<Architecture.Room>(this, point, phase); }
        public Mechanical.Space GetSpaceAtPoint(XYZ point) { return GetSpaceAtPoint(point, null); }
        public Mechanical.Space GetSpaceAtPoint(XYZ point, Phase phase) { return SpatialElement.AtPoint<Mechanical.Space>(this, point, phase); }

        public PhaseArray Phases
        {
            get
            {
                var phases = new PhaseArray();
                foreach (var phase in Elements.OfType<Phase>()) phases.Append(phase);
                return phases;
            }
        }

        // How the built-in parameter stores its value, as the elements here carry it (None when none does).
        public StorageType get_TypeOfStorage(BuiltInParameter parameterId)
        {
            Parameter parameter = Elements.SelectMany(e => e.ParameterList)
                .FirstOrDefault(p => ((InternalDefinition)p.Definition).BuiltInParameter == parameterId);
            return parameter == null ? StorageType.None : parameter.StorageType;
        }

        public ProjectInfo ProjectInformation { get { return Elements.OfType<ProjectInfo>().FirstOrDefault(); } }

        // Family documents: the family the document defines, and its parameters and types.
        public Family OwnerFamily { get { return IsFamilyDocument ? Elements.OfType<Family>().FirstOrDefault() : null; } }

        public FamilyManager FamilyManager { get { return IsFamilyDocument ? (_familyManager ?? (_familyManager = new FamilyManager(this))) : null; } }

        private FamilyManager _familyManager;

        // Stand-in only: a document is never workshared here, so it has no central model.
        public ModelPath GetWorksharingCentralModelPath()
        {
            throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not workshared.");
        }

        // Stand-in only: puts an element in the store (the model file, element creation and tests use
        // it). An element without an id gets the next free one.
        public T AddElement<T>(T element) where T : Element
        {
            if (element.Id == null) element.Id = new ElementId(_nextId);
            _nextId = Math.Max(_nextId, element.Id.IntegerValue + 1);
            if (string.IsNullOrEmpty(element.UniqueId)) element.UniqueId = Guid.NewGuid().ToString() + "-" + element.Id.IntegerValue.ToString("x8");
            element.Document = this;
            _elements[element.Id.IntegerValue] = element;
            return element;
        }

        /// <summary>
        /// Loads the family of a family file: in the stand-in a model file (see ModelFile) that holds the
        /// family's types as FamilySymbol elements (their category, name and parameters). The family is
        /// named after the file. False, with no family, when a family of that name is already loaded.
        /// </summary>
        public bool LoadFamily(string filename, out Family family)
        {
            EnsureModifiable();
            family = null;
            string name = System.IO.Path.GetFileNameWithoutExtension(filename);
            if (Elements.OfType<Family>().Any(f => f.Name == name))
                return false;
            if (!System.IO.File.Exists(filename))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The family file does not exist: " + filename);
            List<FamilySymbol> symbols = ModelFile.Read(filename).Elements.OfType<FamilySymbol>().ToList();
            family = AddElement(new Family { Name = name, CategoryId = symbols.Select(s => s.CategoryId).FirstOrDefault() ?? ElementId.InvalidElementId });
            foreach (FamilySymbol symbol in symbols)
            {
                symbol.Id = null;
                symbol.UniqueId = null;
                symbol.Family = family;
                AddElement(symbol);
            }
            return true;
        }

        // Stand-in only: every element of the store, in id order.
        public IEnumerable<Element> Elements { get { return _elements.Values.OrderBy(e => e.Id.IntegerValue); } }

        internal void EnsureModifiable()
        {
            if (!IsModifiable)
                throw new Autodesk.Revit.Exceptions.ModificationOutsideTransactionException();
        }

        // What a rollback needs: which elements there were, their names, categories, types, parameter values and entities. Public for the
        // host alone, which undoes the changes of a command that does not succeed.
        public object TakeSnapshot()
        {
            return _elements.Values.Select(e => new ElementState(e)).ToList();
        }

        public void Restore(object snapshot)
        {
            _elements.Clear();
            foreach (var state in (List<ElementState>)snapshot)
            {
                state.Apply();
                _elements[state.Element.Id.IntegerValue] = state.Element;
            }
        }

        // Stand-in only: the elements added since a snapshot (TakeSnapshot) and those whose name, category, type or
        // parameter values changed, for the updaters that the host runs at a transaction's commit (UpdaterRegistry).
        internal void ChangesSince(object snapshot, List<ElementId> added, List<ElementId> modified)
        {
            var before = ((List<ElementState>)snapshot).ToDictionary(s => s.Element.Id.IntegerValue);
            foreach (var element in _elements.Values)
            {
                ElementState state;
                if (!before.TryGetValue(element.Id.IntegerValue, out state))
                    added.Add(element.Id);
                else if (state.Differs())
                    modified.Add(element.Id);
            }
        }

        // Stand-in only: the elements that the snapshot held and the document holds no more (deleted since).
        internal List<Element> DeletedSince(object snapshot)
        {
            return ((List<ElementState>)snapshot).Select(s => s.Element).Where(e => !_elements.ContainsKey(e.Id.IntegerValue)).ToList();
        }

        private class ElementState
        {
            private readonly string _name;
            private readonly ElementId _categoryId;
            private readonly List<KeyValuePair<Parameter, object>> _values;

            public ElementState(Element element)
            {
                Element = element;
                _name = element.Name;
                _categoryId = element.CategoryId;
                _values = element.ParameterList.Select(p => new KeyValuePair<Parameter, object>(p, p.RawValue)).ToList();
                _typeId = element.GetTypeId();
                _entities = ExtensibleStorage.Schema.ListSchemas().ToDictionary(schema => schema, schema => element.GetEntity(schema));
            }

            // The entity the element held of each schema (an invalid one where it held none).
            private readonly Dictionary<ExtensibleStorage.Schema, ExtensibleStorage.Entity> _entities;

            private readonly ElementId _typeId;

            public bool Differs()
            {
                return Element.Name != _name || Element.CategoryId != _categoryId || Element.GetTypeId() != _typeId
                    || Element.ParameterList.Count != _values.Count || _values.Any(v => !Equals(v.Key.RawValue, v.Value));
            }

            public Element Element { get; private set; }

            public void Apply()
            {
                Element.Name = _name;
                Element.CategoryId = _categoryId;
                Element.SetTypeId(_typeId);
                foreach (var entity in _entities)
                    entity.Key.RestoreEntityOf(Element, entity.Value);
                Element.ParameterList.Clear();
                foreach (var pair in _values)
                {
                    pair.Key.RawValue = pair.Value;
                    Element.ParameterList.Add(pair.Key);
                }
            }
        }
    }
}

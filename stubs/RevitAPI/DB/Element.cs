// Stand-in for the host's Autodesk.Revit.DB.Element (Revit): an element of a document, with its
// category, type and parameters. Subclasses (ElementType, and the host's element classes that later
// steps add) keep to this; members are virtual where a subclass answers differently.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Element
    {
        private readonly List<Parameter> _parameters = new List<Parameter>();
        private ElementId _categoryId = ElementId.InvalidElementId;
        private ElementId _typeId = ElementId.InvalidElementId;

        public Element() { }

        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; }
        public virtual string UniqueId { get; set; }
        public virtual string Name { get; set; }
        public ElementId OwnerViewId { get; set; } = ElementId.InvalidElementId;
        public bool ViewSpecific { get { return OwnerViewId.IntegerValue != -1; } }
        public virtual ElementId LevelId { get; set; } = ElementId.InvalidElementId;
        public ElementId GroupId { get; set; } = ElementId.InvalidElementId;
        public ElementId AssemblyInstanceId { get; set; } = ElementId.InvalidElementId;
        public ElementId CreatedPhaseId { get; set; } = ElementId.InvalidElementId;

        public virtual Category Category
        {
            get { return Document == null ? null : Document.Settings.Categories.Find(_categoryId.IntegerValue); }
        }

        // Stand-in only: the category an element belongs to (the model file gives it).
        public ElementId CategoryId { get { return _categoryId; } set { _categoryId = value ?? ElementId.InvalidElementId; } }

        public virtual ElementId GetTypeId() { return _typeId; }

        public bool CanHaveTypeAssigned() { return !(this is ElementType) && _typeId.IntegerValue != -1; }

        // Gives the element another type of the same kind (category); the host does the same.
        public virtual ElementId ChangeTypeId(ElementId typeId)
        {
            var type = Document.GetElement(typeId) as ElementType;
            if (type == null || !CanHaveTypeAssigned() || type.CategoryId != CategoryId)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The type cannot be assigned to this element.");
            Document.EnsureModifiable();
            _typeId = typeId;
            return Id;
        }

        // Stand-in only: the element's type (the model file gives it).
        public void SetTypeId(ElementId typeId) { _typeId = typeId ?? ElementId.InvalidElementId; }

        public ParameterSet Parameters
        {
            get
            {
                var set = new ParameterSet();
                foreach (var p in _parameters) set.Insert(p);
                return set;
            }
        }

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            return _parameters.FirstOrDefault(p => ((InternalDefinition)p.Definition).BuiltInParameter == parameterId
                                                   && parameterId != BuiltInParameter.INVALID);
        }

        public Parameter get_Parameter(Definition definition)
        {
            return definition == null ? null : _parameters.FirstOrDefault(p => p.Definition == definition || p.Definition.Name == definition.Name);
        }

        public Parameter get_Parameter(Guid guid)
        {
            return _parameters.FirstOrDefault(p => p.GUID == guid && guid != Guid.Empty);
        }

        public Parameter LookupParameter(string name)
        {
            return _parameters.FirstOrDefault(p => p.Definition.Name == name);
        }

        public IList<Parameter> GetOrderedParameters() { return _parameters.ToList(); }

        // Stand-in only: gives the element a parameter (the model file and tests use it).
        public Parameter AddParameter(string name, StorageType storageType, object value,
            BuiltInParameter builtInParameter = BuiltInParameter.INVALID, bool isReadOnly = false)
        {
            var parameter = new Parameter(this, new InternalDefinition(name, builtInParameter), storageType, value) { IsReadOnly = isReadOnly };
            _parameters.Add(parameter);
            return parameter;
        }

        internal List<Parameter> ParameterList { get { return _parameters; } }
    }
}

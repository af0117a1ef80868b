/*
 * Supplies ISelectionFilter implementations that decide, one element at a time, which elements
 * Revit lets the user pick. Each AllowElement tests category, type or location, and
 * LogicalOrSelectionFilter and LogicalAndSelectionFilter combine other filters.
 * ElementFilterFromSelectionFilter wraps an ISelectionFilter in a LogicalAndFilter subclass, and
 * its PassesFilter methods forward to the wrapped filter's AllowElement. Apart from ElementFiler,
 * every AllowReference here returns false, so those filters reject picks made by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace NordeMex.ElementUtils
{
    /// <summary>
    /// Converter pervessel klases ISelectionFilter objektu uz klasi ElementFilter,
    /// kura saderigs ar Collectors elementu atlasei
    /// </summary>
    public class ElementFilterFromSelectionFilter : LogicalAndFilter
    {
        /// <summary>
        /// The selection filter that both PassesFilter overloads consult.
        /// </summary>
        private ISelectionFilter _filter;
    
        /// <summary>
        /// The base LogicalAndFilter is built from two ElementClassFilter(typeof(FamilyInstance))
        /// instances; the wrapped selection filter is stored separately and used only by the
        /// PassesFilter methods below.
        /// </summary>
        public ElementFilterFromSelectionFilter(ISelectionFilter filter)
            : base(new ElementClassFilter(typeof(FamilyInstance)),
            new ElementClassFilter(typeof(FamilyInstance)))
        {
            _filter = filter;
        }


        /// <summary>
        /// Returns exactly what the wrapped filter's AllowElement returns for el.
        /// </summary>
        public bool PassesFilter(Element el)
        {
            return _filter.AllowElement(el);
        }

        /// <summary>
        /// Resolves id to an element with CollectorUtils.GetElement, then asks the wrapped filter's
        /// AllowElement about that element.
        /// </summary>
        public bool PassesFilter(Document doc, ElementId id)
        {
            return _filter.AllowElement(
                CollectorUtils.GetElement(doc, id));
        }
    }


    public class SelectionFilter
    {
        /// <summary>
        /// Accepts any element that has a category. Unlike the other filters here, it also accepts
        /// every reference.
        /// </summary>
        public class ElementFiler : ISelectionFilter
        {
            # region ISelectionFilter Members

            public bool AllowElement(Element elem)
            {
                try
                {
                    // Reading Category can throw for some elements; the catch turns that into a
                    // rejection.
                    if (elem != null && elem.Category != null )
                    {
                        return true;
                    }
                }
                catch { }
                return false;
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                return true;
            }

            # endregion
        }

        public class SelectionFilterWithNeededCategories: ISelectionFilter
        {
            /// <summary>
            /// Holds category ids as integers, compared with element.Category.Id.IntegerValue.
            /// AllowElement calls Contains on it, so it must be assigned before the filter is used.
            /// </summary>
            public List<int> neededCatIds;
            public bool AllowElement(Element element)
            {
                if (element != null && element.Category != null && neededCatIds.Contains(element.Category.Id.IntegerValue))
                {
                    return true;
                }
                return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
        }

        /// <summary>
        /// Filējs ar loģiku OR no variem filēriem, kurus saņem. 
		/// Jeb no dotajiem filēriem atļauj elementu, kas atbilst jebkuram
        /// </summary>
        public class LogicalOrSelectionFilter : ISelectionFilter
        {
            /// <summary>
            /// Filters being combined; an element passes when any one of them accepts it.
            /// </summary>
            private List<ISelectionFilter> _filters;

            #region Elementu iezīmēšanas filtrs, kura loģika
                /// <summary>
                /// Stores the caller's list itself, so elements later added to or removed from that
                /// list change what this filter allows.
                /// </summary>
                public LogicalOrSelectionFilter(List<ISelectionFilter> filters)
            {
                _filters = filters;
            }

            /// <summary>
            /// Copies the params array into a new list, so later changes to the array have no
            /// effect.
            /// </summary>
            public LogicalOrSelectionFilter(params ISelectionFilter[] filters)
            {
                _filters = filters.ToList();
            }

            public bool AllowElement(Element elem)
            {
                // Any stops at the first accepting filter. An empty list accepts nothing, because
                // Any over no items is false.
                return _filters.Any(x => x.AllowElement(elem));
            }
           #endregion

            # region ISelectionFilter Members

            public bool AllowReference(Reference reference, XYZ position)
            {
                return false;
            }
            #endregion
        }


        /// <summary>
        /// Filējs ar loģiku AND no variem filēriem, kurus saņem. 
		/// Jeb no dotajiem filēriem atļauj elementu, kas atbilst visiem
        /// </summary>
        public class LogicalAndSelectionFilter : ISelectionFilter
        {
            /// <summary>
            /// Filters being combined; an element passes only when all of them accept it.
            /// </summary>
            private List<ISelectionFilter> _filters;

            #region Elementu iezīmēšanas filtrs, kura loģika
                /// <summary>
                /// Keeps the caller's list itself rather than a copy, like the OR filter.
                /// </summary>
                public LogicalAndSelectionFilter(List<ISelectionFilter> filters)
            {
                _filters = filters;
            }

            public LogicalAndSelectionFilter(params ISelectionFilter[] filters)
            {
                _filters = filters.ToList();
            }

            public bool AllowElement(Element elem)
            {
                // All stops at the first rejecting filter. An empty list accepts every element,
                // because All over no items is true.
                return _filters.All(x => x.AllowElement(elem));
            }
           #endregion

            # region ISelectionFilter Members

            public bool AllowReference(Reference reference, XYZ position)
            {
                return false;
            }
            #endregion
        }

        /// <summary>
        /// Iepriekš sastādīts elementu saraksts pēc kura tiek filtrēti pievienotie elementi
        /// </summary>
        public class PredefinedElementFilter : ISelectionFilter
        {
            /// <summary>
            /// Only one of these two lists is set, depending on which constructor was used;
            /// IsElementAllowed checks the element list first.
            /// </summary>
            private List<Element> _allowedElements;
            private List<ElementId> _allowedElementsIds;

            #region PredefinedElementFilter
                public PredefinedElementFilter(List<Element> allowedElements)
            {
                _allowedElements = allowedElements;
            }

            public PredefinedElementFilter(List<ElementId> allowedElementsIds)
            {
                _allowedElementsIds = allowedElementsIds;
            }
            #endregion

            # region ISelectionFilter Members
            /// <summary>
            /// An element must have a category and also appear in the predefined set, so a listed
            /// element with no category is still rejected.
            /// </summary>
            public bool AllowElement(Element element)
            {
                if (element != null && element.Category != null && IsElementAllowed(element))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Matching is by ElementId rather than object identity, so another Element instance
            /// for the same id passes. Each call scans the list linearly, and a null list from
            /// either constructor means nothing is allowed.
            /// </summary>
            private bool IsElementAllowed(Element element)
            {
                if (_allowedElements != null)
                {
                    return _allowedElements.Any(x => x.Id == element.Id);
                }
                if (_allowedElementsIds != null)
                {
                    return _allowedElementsIds.Any(x => x == element.Id);
                }
                return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
            # endregion
        }

        /// <summary>
        /// Accepts only FamilyInstance elements that have a category.
        /// </summary>
        public class FamilyInstanceFilter : ISelectionFilter
        {
            #region ISelectionFilter Members

            public bool AllowElement(Element element)
            {
                if (element != null && element.Category != null && IsElementAllowed(element))
                {
                    return true;
                }
                return false;
            }

            private bool IsElementAllowed(Element element)
            {
                if (element is FamilyInstance)
                {
                    return true;
                }
                return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }

            #endregion ISelectionFilter Members
        }


        /// <summary>
        /// Accepts only elements in the OST_PipeCurves category, checked by comparing the
        /// category's integer id with the enum value.
        /// </summary>
        public class PipeFilter : ISelectionFilter
        {
            #region ISelectionFilter Members

            public bool AllowElement(Element element)
            {
                if (element != null)
                {
                    if (element.Category == null)
                    {
                        return false;
                    }

                    if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves)
                    {
                        return true;
                    }
                }

                return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }

            #endregion ISelectionFilter Members
        }

        /// <summary>
        /// Elementu filtrs pēc noteiktām kategorijām
        /// </summary>
        public class ElementCategoryFilter : ISelectionFilter
        {
            /// <summary>
            /// Categories compared with the element's category integer id; protected so subclasses
            /// overriding AllowElement can reuse them.
            /// </summary>
            protected BuiltInCategory[] _allowedCategories;
            /// <summary>
            /// When true, a category match also requires the element to be a FamilyInstance.
            /// </summary>
            protected bool _checkIfElementIsInstance;
            public ElementCategoryFilter(BuiltInCategory[] allowedCategories, bool chekForInstance=false)
            {
                _allowedCategories = allowedCategories;
                _checkIfElementIsInstance = chekForInstance;
            }

            #region ISelectionFilter Members
            /// <summary>
            /// Virtual so subclasses can change the test. For example, with allowedCategories
            /// {OST_Doors} and chekForInstance true, a door FamilyInstance passes, while a
            /// door-category element that is not a FamilyInstance falls through the loop and
            /// returns false.
            /// </summary>
            public virtual bool AllowElement(Element element)
            {
                if (element != null)
                {
                    // Type elements are rejected before any category check, so only instance-level
                    // elements can pass.
                    ElementType elementType = element as ElementType;
                    if (elementType !=null)
                    {
                        return false;
                    }

                    if (element.Category != null)
                    {
                        foreach (BuiltInCategory builtInCat in _allowedCategories)
                        {
                            if ((int)builtInCat == element.Category.Id.IntegerValue)
                            {
                                if(_checkIfElementIsInstance == false)
                                {
                                    return true;
                                }
                                if(_checkIfElementIsInstance && element as FamilyInstance !=null)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
            #endregion
        }

        /// <summary>
        /// Accepts elements with a category that either lie on a straight LocationCurve or are a
        /// Grid or a ReferencePlane.
        /// </summary>
        public class CurveDrivenElementsFilter : ISelectionFilter
        {
            #region ISelectionFilter Members

            public bool AllowElement(Element element)
            {
                if (element != null && element.Category != null && IsElementAllowed(element))
                {
                    return true;
                }
                return false;
            }

            private bool IsElementAllowed(Element element)
            {
                // Only a Line counts, so an element whose location curve is an arc or another
                // curve type is rejected unless it is a Grid or ReferencePlane.
                if (element.Location != null && element.Location is LocationCurve && ((LocationCurve)element.Location).Curve is Line)
                {
                    return true;
                }
                if (element is Grid)
                {
                    return true;
                }
                if(element is ReferencePlane)
                {
                    return true;
                }
                
                return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }

            #endregion ISelectionFilter Members
        }

        /// <summary>
        /// Accepts only ModelLine elements that have a category.
        /// </summary>
        public class ModelLineFilter : ISelectionFilter
        {
            #region ISelectionFilter Members

            public bool AllowElement(Element element)
            {
                if (element != null && element.Category != null && element is ModelLine)
                {
                    return true;
                }
                return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }

            #endregion ISelectionFilter Members
        }

        /// <summary>
        /// Accepts elements whose category is linked Revit models, doors or windows, compared as
        /// integer ids; only these three fixed categories are tested.
        /// </summary>
        public class LinkedFileDoorWindowSelectionFilter : ISelectionFilter
        {
            public int BuiltinCategory { get; set; }

            public bool AllowElement(Element elem)
            {
                if (elem!=null && elem.Category !=null)
                {
                    // Matches linked models as well as doors and windows.
                    if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_RvtLinks ||
                        elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors||
                        elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                    {
                        return true;
                    } 
                }



                return false;
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                return false;
            }
        }
    }
}

/*
 * Builds and filters the type browser's data for a set of families. FillDataTableFamily resolves
 * the given ids to family types. It fills the shared _dataTable with one row per type and builds
 * familyTree as a category root, with family nodes under it and type leaves under each family. The
 * Exclude/Include filters then read one built-in parameter per family and drop all rows of
 * families that match or fail to match the value, rebuilding the tree after each removal. The
 * Include filter then restores a tree selection from the family instances currently selected in
 * the Revit UI. InitDataTable must run before any row is added, because the filters and removal
 * work on whatever _dataTable holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using System.Data;
using Autodesk.Revit.UI.Selection;
using System.Drawing;


using FenveRex.Extentions.Common.Controls;
using NordeMex.ElementUtils;
using System.Collections;

namespace FenveRex.Extentions.Forms.Moddles.UniversalBrowser2
{
    public
    partial class MUniversalTypeBrowser : UserControl
    {
        private void
FillDataTableFamily( HashSet<ElementId> familiesHash, Func<string, string> getCustomGroupingFieldFromTypeName )
        {
            // Resetting the tables first means each fill replaces earlier rows; if nothing
            // resolves below, the method returns with an empty table and an empty tree.
            InitDataTable();

            familyTree.Nodes.Clear();

            IList<Element> elements = new List<Element>();
            // Each id may name either a Family, which contributes all of its symbols, or a single
            // FamilySymbol; ids that resolve to neither are skipped silently.
            foreach( var fam in familiesHash )
            {
                var family = CollectorUtils.GetElement( _document, fam ) as Family;

                if( family != null )
                    foreach( FamilySymbol g in family.Symbols )
                        elements.Add(g);
                else
                {
                    var symbol = CollectorUtils.GetElement( _document, fam ) as FamilySymbol;

                    if(symbol != null)
                        elements.Add( symbol );
                }
                    
            }

            if( elements.Count == 0 )
                return;

            // The anonymous pair keeps the element and its FamilySymbol cast together, so the
            // filter and grouping can read both without casting again.
            var elementsAndSymbols = from element in elements select new { Element = element, Symbol = element as FamilySymbol };

            // filter out where Category is null, where Element is not an ElementType or has no Family associated
            var familySymbols = elementsAndSymbols.Where( o => o.Element.Category != null && (o.Element is ElementType) && o.Symbol.Family != null );

            // Groups are keyed by family name and sorted by it, so family nodes appear
            // alphabetically; types inside a group keep the order they had in elements.
            var reply = from o in familySymbols group o.Symbol by o.Symbol.Family.Name into newGroup orderby newGroup.Key select newGroup;

            // The single root node is labelled with the category of the first resolved element, so
            // every family is placed under that one category whatever the categories of the
            // others.
            TreeNode rootNodeCatgories = new TreeNode( elements[0].Category.Name );
            rootNodeCatgories.Tag = new TreeNodeTagInfo( null, null, null );
            foreach( IGrouping<string, FamilySymbol> dataRows in reply )
            {
                TreeNode rootNodeFamily = new TreeNode( dataRows.Key );
                // Every group from GroupBy has at least one member, so fs is always set by the
                // inner loop before it is read for the family node's tag.
                FamilySymbol fs = null;
                foreach( FamilySymbol fs1 in dataRows )
                {
                    TreeNode typeNode = new TreeNode( fs1.Name );
                    fs = fs1;
                    // Type leaves carry the type id and a 128 by 128 preview image in their tag,
                    // family nodes carry the family id, and the root carries nothing.
                    TreeNodeTagInfo tagInfo = new TreeNodeTagInfo( null, fs1.Id, fs1.GetPreviewImage( new Size( 128, 128 ) ) );
                    typeNode.Tag = tagInfo;
                    rootNodeFamily.Nodes.Add( typeNode );
                }
                rootNodeFamily.Tag = new TreeNodeTagInfo( null, fs.Family.Id, null );
                rootNodeCatgories.Nodes.Add( rootNodeFamily );
            }
            familyTree.Nodes.Add( rootNodeCatgories );
            // Rows are built from the unfiltered element list, not from the grouped query, so the
            // table and the tree are filled by separate passes.
            foreach( var element in elements )
            {
                if( element is FamilySymbol )
                {
                    var fs = (FamilySymbol)element;

                    DataRow row = _dataTable.NewRow();
                    row["CategoryID"] = fs.Category.Id;
                    row["CategoryName"] = fs.Category.Name;
                    row["FamilyID"] = fs.Family.Id;
                    row["FamilyName"] = fs.Family.Name;
                    row["TypeID"] = fs.Id;
                    row["TypeName"] = fs.Name;
                    // The caller-supplied function turns each type name into the grouping value;
                    // it is called once per row.
                    row["CustomGroupingField"] = getCustomGroupingFieldFromTypeName( fs.Name );
                    _dataTable.Rows.Add( row );
                }
            }
        }

        /// <summary>
        /// Only clears the fsTag flag; nothing in these methods reads it.
        /// </summary>
        public void
FamilyInstanceTag()
        {
            fsTag = false;
        }

        private void
InitDataTable()
        {
            // Both tables are named "Elements"; the assemblies table has no InstanceID or
            // CustomGroupingField column, and InstanceID in the main table is never filled here.
            _dataTable = new DataTable( "Elements" );
            _dataTable.Columns.Add( "CategoryID", typeof( ElementId ) );
            _dataTable.Columns.Add( "CategoryName", typeof( string ) );
            _dataTable.Columns.Add( "FamilyID", typeof( ElementId ) );
            _dataTable.Columns.Add( "FamilyName", typeof( string ) );
            _dataTable.Columns.Add( "TypeID", typeof( ElementId ) );
            _dataTable.Columns.Add( "TypeName", typeof( string ) );
            _dataTable.Columns.Add( "InstanceID", typeof( ElementId ) );
            _dataTable.Columns.Add( "CustomGroupingField", typeof( string ) );

            _dataTableAssemblies = new DataTable( "Elements" );
            _dataTableAssemblies.Columns.Add( "CategoryID", typeof( ElementId ) );
            _dataTableAssemblies.Columns.Add( "CategoryName", typeof( string ) );
            _dataTableAssemblies.Columns.Add( "FamilyID", typeof( ElementId ) );
            _dataTableAssemblies.Columns.Add( "FamilyName", typeof( string ) );
            _dataTableAssemblies.Columns.Add( "TypeID", typeof( ElementId ) );
            _dataTableAssemblies.Columns.Add( "TypeName", typeof( string ) );
        }

        //*********************** Filter Elements ********************//
        public void
ExcludeCategoryFamilyHavingBuiltinParameter( ElementId catId, BuiltInParameter parameter, StorageType st, object parameterValue )
        {
            // GroupBy and OrderBy buffer all rows when the foreach starts, so rows deleted by
            // removeFamilyFormDataTable inside the loop do not disturb the enumeration.
            var reply = from o in _dataTable.AsEnumerable()
                        let familyRow = o
                        group familyRow by (string)familyRow["FamilyName"] into newGroup
                        orderby newGroup.Key
                        select newGroup;

            foreach( IGrouping<string, DataRow> dataRows in reply )
            {
                Family family = null;
                // Only the first row of each group is read, because every row in a family-name
                // group is expected to lead to the same Family.
                foreach( var dr in dataRows )
                {
                    ElementId typeId = (ElementId)dr["TypeId"];

                    FamilySymbol fs = (FamilySymbol)(CollectorUtils.GetElement( _document, typeId ));
                    family = fs.Family;
                    break;
                }

                // A family whose parameter equals parameterValue loses all its rows; ElementId
                // parameters are ignored, so with that storage type nothing is removed.
                if( family != null )
                    switch( st )
                    {
                        case StorageType.Integer:
                            var intValue = (int)ParameterUtils.GetParameterValue( family, parameter);
                            if( intValue == (int)parameterValue )
                                removeFamilyFormDataTable( family );
                            break;

                        case StorageType.Double:
                            // Doubles are compared with exact equality, so a value that differs
                            // only by rounding is kept.
                            var doubleValue = (double)ParameterUtils.GetParameterValue( family, parameter );
                            if( doubleValue == (double)parameterValue )
                                removeFamilyFormDataTable( family );
                            break;

                        case StorageType.String:
                            var strValue = (string)ParameterUtils.GetParameterValue( family, parameter );
                            if( strValue == (string)parameterValue )
                                removeFamilyFormDataTable( family );
                            break;
                        case StorageType.ElementId:
                            break;
                    }
            }
        }

        /// <summary>
        /// This is the inverse of the exclude filter: families whose parameter differs from
        /// parameterValue are removed, and the survivors are matched against the current UI
        /// selection afterwards.
        /// </summary>
        public void
IncludeOnlyCategoryFamilyHavingBuiltinParameter( ElementId catId, BuiltInParameter parameter, StorageType st, object parameterValue )
        {
            var reply = from o in _dataTable.AsEnumerable()
                        let familyRow = o
                        group familyRow by (string)familyRow["FamilyName"] into newGroup
                        orderby newGroup.Key
                        select newGroup;

            foreach( IGrouping<string, DataRow> dataRows in reply )
            {
                Family family = null;
                foreach( DataRow dr in dataRows )
                {
                    ElementId typeId = (ElementId)dr["TypeId"];
                    Element ele = CollectorUtils.GetElement( _document, typeId );
                    FamilySymbol fs = (FamilySymbol)ele;
                    family = fs.Family;
                    break;
                }

                // As in the exclude filter, the ElementId storage type removes nothing, so every
                // family stays.
                if( family != null )
                    switch( st )
                    {
                        case StorageType.Integer:
                            var intValue = (int)ParameterUtils.GetParameterValue( family, parameter );
                            if( intValue != (int)parameterValue )
                                removeFamilyFormDataTable( family );
                            break;

                        case StorageType.Double:
                            var doubleValue = (double)ParameterUtils.GetParameterValue( family, parameter );
                            if( doubleValue != (double)parameterValue )
                                removeFamilyFormDataTable( family );
                            break;

                        case StorageType.String:
                            var strValue = (string)( ParameterUtils.GetParameterValue( family, parameter ) );
                            if( strValue != (string)parameterValue )
                                removeFamilyFormDataTable( family );
                            break;
                        case StorageType.ElementId:
                            break;
                    }

            }

            // Runs after filtering so that the selection is restored against the rebuilt tree
            // rather than the old one.
            ReselectLeavesForWindowsCase();
        }

        private void
ReselectLeavesForWindowsCase()
        {
            // Any failure while reading the selection or walking the tree is swallowed, leaving
            // the tree as the filter left it.
            try
            {

                HashSet<int> initialElementsTypeIds = null;
                List<Element> initialSelectedElements = null;
                initialSelectedElements = GetElementsFromSelection( initialSelectedElements );//for revit window insert
                // With no selected family instances nothing is selected; with instances whose
                // types cannot be read, the first node is selected instead.
                if( initialSelectedElements != null && initialSelectedElements.Count > 0 )
                {
                    //GetElementsTypeIds
                    initialElementsTypeIds = GetElementsTypeIds( initialElementsTypeIds, initialSelectedElements );

                    if( familyTree.Nodes.Count > 0 )
                    {
                        if( initialElementsTypeIds != null && initialElementsTypeIds.Count > 0 )
                        {
                            // The flag is cleared before SetExpandedNode walks each top-level
                            // node, so SelectFirstNode runs only when none of those calls set it
                            // back to true.
                            _nodeSelected = false;

                            foreach( TreeNode node in familyTree.Nodes )
                                SetExpandedNode( node, initialElementsTypeIds );

                            if( !_nodeSelected )
                                SelectFirstNode();
                        }
                        else
                            SelectFirstNode();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// The incoming set is ignored and replaced by a fresh one, so callers use the return
        /// value. It holds the integer ids of the types of the selected FamilyInstances, without
        /// duplicates. It returns null only if the loop itself throws.
        /// </summary>
        private static HashSet<int>
GetElementsTypeIds( HashSet<int> intialElementsTypeId, List<Element> initialSelectedElements )
        {
            Element el;
            FamilySymbol symbol;
            try
            {
                intialElementsTypeId = new HashSet<int>();
                for( int i = 0; i < initialSelectedElements.Count; i++ )
                {
                    el = initialSelectedElements[i];

                    // Only FamilyInstance elements contribute; other selected elements are
                    // skipped.
                    if( el is FamilyInstance )
                    {
                        try
                        {
                            symbol = ( (FamilyInstance)el ).Symbol;
                            if( symbol != null &&
                                symbol.Id != null &&
                                !intialElementsTypeId.Contains( symbol.Id.IntegerValue ) )
                                intialElementsTypeId.Add( symbol.Id.IntegerValue );
                        }
                        //case for deleted types
                        catch { }
                    }
                }
                return intialElementsTypeId;
            }
            catch
            { return null; }
        }

        /// <summary>
        /// When the UI selection is empty or unavailable, the argument is returned unchanged, which
        /// is null from its only caller; a thrown exception also yields null.
        /// </summary>
        private List<Element>
GetElementsFromSelection( List<Element> initialSelectedElements )
        {
            Element el;
            try
            {
                if( _uiApp != null &&
                    _uiApp != null &&
                    _uiApp.ActiveUIDocument != null &&
                    _uiApp.ActiveUIDocument.Selection != null &&
                    _uiApp.ActiveUIDocument.Selection.Elements != null &&
                    _uiApp.ActiveUIDocument.Selection.Elements.Size > 0 )
                {
                    initialSelectedElements = new List<Element>();
                    foreach( var tmp in _uiApp.ActiveUIDocument.Selection.Elements )
                    {
                        el = (Element)tmp;
                        // Only family instances are kept, so a selection of other elements gives
                        // an empty list rather than null.
                        if( el != null && el is FamilyInstance )
                            initialSelectedElements.Add( el );
                    }
                }
                return initialSelectedElements;
            }
            catch { return null; }
        }

        private void
removeFamilyFormDataTable( Family fam )
        {

            // Matching rows are gathered first and deleted in a second pass, because deleting
            // while enumerating _dataTable.Rows would change the collection being walked.
            List<DataRow> rows = new List<DataRow>();
            foreach( DataRow dr in _dataTable.Rows )
            {
                ElementId currFamId = (ElementId)dr["FamilyId"];
                if( currFamId == fam.Id )
                {
                    rows.Add( dr );
                    _dataTable.AcceptChanges();
                }

            }
            foreach( DataRow dr in rows )
            {
                dr.Delete();
            }

            // AcceptChanges commits the deletions so the rows leave the Rows collection;
            // fillTreeView then redraws the tree from the reduced table for _catId.
            _dataTable.AcceptChanges();
            fillTreeView( _catId );
        }

        /// <summary>
        /// Collects window-category types, groups them by family name and returns a family once its
        /// first type whose family reports FAMILY_HOSTING_BEHAVIOR equal to 4 is found. The break
        /// ensures that each name group adds at most one entry.
        /// </summary>
        private List<Family>
        getSkylightFamilies()
        {
            FilteredElementCollector collector = new FilteredElementCollector( _document );
            IList<Element> typeElements =
                collector.OfCategory( BuiltInCategory.OST_Windows ).WhereElementIsElementType().ToElements();
            var elementsAndSymbols = from element in typeElements select new { Element = element, Symbol = element as FamilySymbol };

            // filter out where Category is null, where Element is not an ElementType or has no Family associated
            var familySymbols = elementsAndSymbols.Where( o => o.Element.Category != null && (o.Element is ElementType) && o.Symbol.Family != null );

            var reply = from o in familySymbols group o.Symbol by o.Symbol.Family.Name into newGroup orderby newGroup.Key select newGroup;
            List<Family> result = new List<Family>();

            foreach( IGrouping<string, FamilySymbol> dataRows in reply )
            {
                foreach( FamilySymbol fs1 in dataRows )
                {
                    // The parameter is read from the family, so every type in a group gives the
                    // same value; the cast assumes it comes back as an integer.
                    int cType = (int)ParameterUtils.GetParameterValue( fs1.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR );
                    if( cType == 4 )
                    {
                        result.Add( fs1.Family );
                        break;
                    }
                }
            }
            return result;
        }
    }
}

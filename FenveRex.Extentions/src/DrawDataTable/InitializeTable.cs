/*
 * Builds a table from rows of strings as Revit detail lines and text notes in one view, splitting
 * the data rows into parts placed side by side that each repeat the header row. A single method
 * does the work in three passes. Horizontal lines step down row by row and record each part's
 * height in _height; vertical lines are then drawn to those heights; text notes are placed at cell
 * centers using the same row counting. Every created element goes into one ElementSet that becomes
 * a group at the end, and on update the old group of the same name is deleted first so its
 * location can be reused. When asked, the method opens its own transaction, commits it on success
 * and tries to roll it back on error.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Common;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using Tallenex.Mui;
using System.Linq;

namespace FenveRex.Extentions.DrawDataTable
{
    internal class InitializeTable
    {
        /// <summary>
        /// Draws the table as detail lines and text notes in the view, groups them, and on update
        /// puts the new group where the old one stood. All sizes in tableDimensions are multiplied
        /// by the view scale to get model feet. Row 0 of data is the header and is repeated at the
        /// top of every part. An exception is shown to the user; a started transaction is then
        /// rolled back.
        /// </summary>
        public static void DrawDataTable(UIApplication _uiApp, bool update, Autodesk.Revit.DB.View view, string draftingName, List<List<string>> data, List<int> alignmentSet, List<int> alignmentTextSet, TableTextTypes tableTextTypes, bool wrap, double rowHeightFactor, int numberOfRowsPerTable, TableDimensions tableDimensions, List<DataFormattingSettings> formatingData, bool initTransaction4Modless = false)
        {
            // trans stays null unless the caller asks for a transaction for modeless use; the
            // later Commit is guarded by a null check and the RollBack by its own try block.
            Autodesk.Revit.DB.Transaction trans = null;
            if (initTransaction4Modless)
            {
                try
                {
                    // A failure creating or starting the transaction is swallowed here, so the
                    // drawing steps below still run.
                    trans = new Transaction(_uiApp.ActiveUIDocument.Document, "Drawing table");
                    trans.Start();
                }
                catch { }

            }
            try
            {
                // The progress window is opened before any work so that both the success path and
                // the catch block can close it with Finish.
                FormProgressThread.Start(Localization.GetString("messageBoxCaptionDrawingTable"));
                FormProgressThread.ProgressStatus(Localization.GetString("messageProcessingData"));
                // Element Set for inserting detail curves in group.
                ElementSet _es = new ElementSet();
                // Set pointer of TextNoteTpe to NULL.
                TextNoteType _textType = null;

                // Get active document.
                Autodesk.Revit.DB.Document _doc = _uiApp.ActiveUIDocument.Document;
                // Get active UI document.
                UIDocument _uidoc = new UIDocument(_doc);

                // Point coordinates of Group.
                XYZ _groupCoord = new XYZ();

                // Get Scale of the view.
                int _scale = view.Scale;

                // Delete the existing table group of the view and remember its coordinates for inserting.
                if (update)
                {
                    // Only groups owned by this view are searched, and a group counts as the old
                    // table when its name equals the view name, which is the name this method
                    // gives the group type at the end.
                    var collector = new FilteredElementCollector(_uiApp.ActiveUIDocument.Document);
                    var collection = collector.OfClass(typeof(Group)).OwnedByView(view.Id).ToElements();
                    foreach (Group oldGroup in collection)
                    {
                        if (oldGroup.Name == view.Name)
                        {
                            // If several groups match, each is deleted and _groupCoord keeps the
                            // last one's point; if none match it stays at the origin, and the new
                            // group is later moved there.
                            LocationPoint _locationPoint = oldGroup.Location as LocationPoint;
                            _groupCoord = _locationPoint.Point;
                            DocumentUtils.DeleteElement(view.Document, oldGroup);
                        }
                    }
                }

                // DRAW HORIZONTAL LINES
                int _rowCount = 0;
                _rowCount = data.Count + 1;

                // DRAW VERTICAL LINES
                int _colCount = 0;
                // Row 0 fixes the column count, so data must hold at least one row; an empty list
                // throws here and is reported by the catch block.
                _colCount = data[0].Count + 1;

                // _rowCount and _colCount feed only this progress total, which need not match the
                // number of ProgressNext calls made below.
                FormProgressThread.ProgressInit(data.Count + _rowCount + _colCount);

                // Count number of tables.
                int _numberOfTables = (int)Math.Ceiling((double)(data.Count - 1) / (double)numberOfRowsPerTable);

                // local helper vars
                int _lineStep = 0;
                // _heightIndex indexes tableHeightArray. It is stepped back by one at the start of each
                // part, so the repeated header line does not use up a data row height.
                int _heightIndex = 1;
                // _height gets one entry per part, read later for the length of that part's
                // vertical lines and for the footer text position.
                List<double> _height = new List<double>(); //in feet

                // loop for horizontal lines
                for (int j = 0; j < _numberOfTables; j++)
                {
                    // For the first part this makes _heightIndex zero, so i == 0 uses the header height at
                    // index 0.
                    _heightIndex = _heightIndex - 1;

                    // _partHeight sums this part's drawn height in feet; it sets the length of the vertical
                    // lines and the footer position.
                    double _partHeight = 0; //in feet

                    // Top left XYZ point for detail curve.
                    XYZ _startPoint = new XYZ((tableDimensions.cellsWidthArray.Sum() * _scale + tableDimensions.tableHeightArray[0] * _scale) * j, 0, 0);
                    // Top right XYZ point for detail curve.
                    XYZ _endPoint = new XYZ(_startPoint.X + tableDimensions.cellsWidthArray.Sum() * _scale, 0, 0);
                    // Create Line by 2 points.
                    var _line = LineUtils.NewLineBound(_startPoint, _endPoint);

                    Autodesk.Revit.DB.Curve _curve = _line;

                    // Create Detail Curve.
                    var _curveStart = _doc.Create.NewDetailCurve(view, _curve);

                    // Insert first detail curve in the Elementset.
                    _es.Insert(_curveStart);

                    // _copies holds the copy just made. Its last element is the seed for the next
                    // copy, so each line is stepped down from the previous one.
                    ElementSet _copies = null;
                    DetailCurve _lastCopy = null;


                    XYZ _moveVector = new XYZ(0, 0, 0);
                    // Each part steps through the header and up to numberOfRowsPerTable data rows.
                    // Example: 11 rows of data (header plus 10) with 4 rows per part gives ceil(10
                    // / 4) = 3 parts; parts 0 and 1 take 5 steps each, part 2 takes the header and
                    // the last 2 rows.
                    for (int i = 0; i < numberOfRowsPerTable + 1; i++)
                    {
                        // _lineStep counts steps over all parts, and the total is data.Count +
                        // _numberOfTables - 1 because each extra part repeats the header. In the
                        // example that is 11 + 3 - 1 = 13, so part 2 breaks after steps 10, 11 and
                        // 12.
                        if (_lineStep >= (data.Count + (_numberOfTables - 1)))
                        {
                            break;
                        }
                        else if (i == 0)
                        {
                            // The header step always uses tableHeightArray[0], whatever
                            // _heightIndex holds, so the header has the same height in every part.
                            _moveVector = new XYZ(0, -tableDimensions.tableHeightArray[0] * _scale, 0);

                            _partHeight = _partHeight + tableDimensions.tableHeightArray[0] * _scale;
                        }
                        else if (i != 0 && _lineStep != (data.Count + _numberOfTables) - 2)
                        {
                            // In part 0 this reads indices 1 to 4; part 1 starts with _heightIndex
                            // back at 4, the header step raises it to 5, and the next data row
                            // reads index 5.
                            _moveVector = new XYZ(0, -tableDimensions.tableHeightArray[_heightIndex] * _scale, 0);
                            _partHeight = _partHeight + tableDimensions.tableHeightArray[_heightIndex] * _scale;
                        }
                        else if (_lineStep == data.Count + _numberOfTables - 2)
                        {
                            // The very last step of the whole table (step 12 in the example) uses
                            // the last entry of tableHeightArray, the same height the footer text
                            // is placed against below, instead of indexing by _heightIndex.
                            _moveVector = new XYZ(0, -tableDimensions.tableHeightArray.Last() * _scale, 0);

                            _partHeight = _partHeight + tableDimensions.tableHeightArray.Last() * _scale;
                        }
                        // The first step of a part copies the top line; later steps copy the line
                        // made by the step before, so each move vector is relative to the previous
                        // line and the row heights add up.
                        if (_copies == null)
                        {
                            if (_curveStart != null && _doc != null && view != null && _moveVector != null)
                            {
                                // The last element of the returned set is taken as the newest line
                                // and becomes the seed for the next step.
                                _copies = TransformationUtils.ArrayWithoutAssociate(_curveStart, _doc, view, true, _moveVector, 2);
                            }

                        }
                        else
                        {
                            //Loop to get element from array.
                            foreach (DetailCurve detailCurve in _copies)
                            {
                                _lastCopy = detailCurve;
                            }
                            _es.Insert(_lastCopy);

                            if (_lastCopy != null && _doc != null && view != null && _moveVector != null)
                            {
                                _copies = TransformationUtils.ArrayWithoutAssociate(_lastCopy, _doc, view, true, _moveVector, 2);
                            }

                        }
                        _lineStep = _lineStep + 1;
                        _heightIndex = _heightIndex + 1;
                        //Loop to get element from array.
                        foreach (DetailCurve detailCurve in _copies)
                        {
                            // After each copy the newest line is taken from the result and added
                            // to _es, so the bottom line of the part also ends up in the group.
                            _lastCopy = detailCurve;
                        }
                        _es.Insert(_lastCopy);
                        FormProgressThread.ProgressNext();
                    }
                    // _partHeight now covers the header and all data rows of this part; for the
                    // last part it also includes the footer height.
                    _height.Add(_partHeight);// in feet
                }

                // k runs over this count below, so every data row, alignmentSet, alignmentTextSet
                // and dimensionsWidthArray must have at least this many entries or indexing
                // throws.
                int _counterCell = tableDimensions.cellsWidthArray.Count;

                // Draw vertical lines.
                for (int j = 0; j < _numberOfTables; j++)
                {
                    // Top left XYZ point for detail curve.
                    XYZ _startPoint = new XYZ((tableDimensions.cellsWidthArray.Sum() * _scale + tableDimensions.tableHeightArray[0] * _scale) * j, 0, 0);
                    // Bottom left XYZ point for detail curve.
                    XYZ _endPoint = new XYZ((tableDimensions.cellsWidthArray.Sum() * _scale + tableDimensions.tableHeightArray[0] * _scale) * j, -_height[j], 0);
                    // Create Line by 2 points.
                    var _line = LineUtils.NewLineBound(_startPoint, _endPoint);

                    Autodesk.Revit.DB.Curve _curve = _line;

                    // Create Detail Curve.
                    var _curveStart = _doc.Create.NewDetailCurve(view, _curve);

                    // Insert second detail curve in the Elementset.
                    _es.Insert(_curveStart);


                    // Each part starts its copy chain afresh from its own left border.
                    ElementSet _copies = null;
                    DetailCurve _lastCopy = null;
                    XYZ _moveVector;
                    // The left border sits at the part's X origin and one copy per cell is stepped
                    // right by that cell's width, giving _counterCell + 1 lines per part. Example:
                    // widths 20, 30 and 25 at scale 50 put lines at 0, 1000, 2500 and 3750 feet
                    // from the part's origin.
                    for (int i = 0; i < _counterCell; i++)
                    {

                        _moveVector = new XYZ(tableDimensions.cellsWidthArray[i] * _scale, 0, 0);

                        if (_copies == null)
                        {
                            if (_curveStart != null && _doc != null && view != null && _moveVector != null)
                            {
                                _copies = TransformationUtils.ArrayWithoutAssociate(_curveStart, _doc, view, true, _moveVector, 2);
                            }

                        }
                        else
                        {
                            //Loop to get element from array.
                            foreach (DetailCurve detailCurve in _copies)
                            {
                                _lastCopy = detailCurve;
                            }
                            _es.Insert(_lastCopy);

                            if (_lastCopy != null && _doc != null && view != null && _moveVector != null)
                            {
                                _copies = TransformationUtils.ArrayWithoutAssociate(_lastCopy, _doc, view, true, _moveVector, 2);
                            }

                        }
                    }
                    //Loop to get element from array.
                    foreach (DetailCurve detailCurve in _copies)
                    {
                        _lastCopy = detailCurve;
                    }
                    _es.Insert(_lastCopy);
                    // Progress advances once per part here, not once per line.
                    FormProgressThread.ProgressNext();
                }

                // HORIZONTAL AND VERTICAL LINES ARE DONE
                int _counterRow = 0; ;
                // _dataRow is the data row index for text. Like _heightIndex, it is stepped back at each part
                // start so the repeated header does not skip a data row.
                int _dataRow = 1;
                // Text notes run along +X; header notes are created with the up vector (0, -1, 0)
                // and data notes with (0, 1, 0).
                XYZ directionKonst = new XYZ(1, 0, 0);
                XYZ directionKonstRotate = new XYZ(0, -1, 0);
                XYZ directionKonstRotateD = new XYZ(0, 1, 0);
                // loop for text in cell
                for (int j = 0; j < _numberOfTables; j++)
                {
                    // For part 0 this makes _dataRow zero so i == 0 reads row 0; for later parts
                    // it lands on the last data row of the previous part at i == 0, then reaches
                    // the next unread row at i == 1.
                    _dataRow = _dataRow - 1;
                    // _rowCoord carries the running Y of the row and, inside the column loop, the
                    // X of the current cell center; each row branch below resets X to the part
                    // origin.
                    XYZ _rowCoord = new XYZ(0, 0, 0);
                    // Loop on row
                    for (int i = 0; i < numberOfRowsPerTable + 1; i++)
                    {
                        // Same stop rule as the horizontal pass, so _counterRow matches _lineStep
                        // step for step.
                        if (_counterRow >= (data.Count + (_numberOfTables - 1)))
                        {
                            break;
                        }
                        if (i == 0)
                        {
                            // The header baseline lies below the top by the text height, half the
                            // spare height of the header row and the padding. Example at scale 1
                            // with header row 10, headerSize 3 and padding 1: -(3 + (10 - 3) / 2 +
                            // 1) = -7.5.
                            if (wrap)
                            {
                                bool headerWraps = false;
                                for (int column = 0; column < _counterCell; column++)
                                {
                                    // A newline at position 0 does not count, because IndexOf must
                                    // be greater than 0.
                                    if (data[0][column].IndexOf('\n') > 0)
                                    {
                                        headerWraps = true;
                                    }
                                }
                                if (headerWraps)
                                {
                                    // When any header cell wraps, the text height term is doubled,
                                    // moving the note one header line lower: the example becomes
                                    // -(6 + 3.5 + 1) = -10.5.
                                    _rowCoord = new XYZ((tableDimensions.cellsWidthArray.Sum() * _scale + tableDimensions.tableHeightArray[0] * _scale) * j,
                                    -(2 * tableDimensions.fontParameters.headerSize * _scale + (tableDimensions.tableHeightArray[0] * _scale - tableDimensions.fontParameters.headerSize * _scale) / 2 + tableDimensions.fontParameters.headerPadding * _scale), 0);
                                }
                                else
                                {
                                    _rowCoord = new XYZ((tableDimensions.cellsWidthArray.Sum() * _scale + tableDimensions.tableHeightArray[0] * _scale) * j,
                                    -(tableDimensions.fontParameters.headerSize * _scale + (tableDimensions.tableHeightArray[0] * _scale - tableDimensions.fontParameters.headerSize * _scale) / 2 + tableDimensions.fontParameters.headerPadding * _scale), 0);
                                }
                            }
                            else
                            {
                                _rowCoord = new XYZ((tableDimensions.cellsWidthArray.Sum() * _scale + tableDimensions.tableHeightArray[0] * _scale) * j,
                                    -(tableDimensions.fontParameters.headerSize * _scale + (tableDimensions.tableHeightArray[0] * _scale - tableDimensions.fontParameters.headerSize * _scale) / 2 + tableDimensions.fontParameters.headerPadding * _scale), 0);
                            }

                            // Header notes take headerType here; the footer test in the column
                            // loop can still override the type.
                            _textType = tableTextTypes.headerType;
                        }
                        else if (i == 1)
                        {
                            // The first data row sits below the header row by half the gap between
                            // the factored row height and the text size, plus the border height,
                            // minus the padding. Example at scale 1 with header 10, textSize 2,
                            // factor 1.5, border 0.5 and padding 0.2: -(10 + 0.5 + 0.5 - 0.2) =
                            // -10.8.
                            _rowCoord = new XYZ((tableDimensions.cellsWidthArray.Sum() * _scale + tableDimensions.tableHeightArray[0] * _scale) * j, -(tableDimensions.tableHeightArray[0] * _scale + (tableDimensions.fontParameters.textSize * rowHeightFactor * _scale - tableDimensions.fontParameters.textSize * _scale) / 2 + tableDimensions.fontParameters.textBorderHeight * _scale - tableDimensions.fontParameters.textPadding * _scale), 0);
                            _textType = tableTextTypes.textType;
                        }
                        else
                        {
                            // Later rows step down from the previous row's Y by the height at _dataRow -
                            // 1.
                            _rowCoord = new XYZ((tableDimensions.cellsWidthArray.Sum() * _scale + tableDimensions.tableHeightArray[0] * _scale) * j, _rowCoord.Y - tableDimensions.tableHeightArray[_dataRow - 1] * _scale, 0);
                            _textType = tableTextTypes.textType;
                        }
                        for (int k = 0; k < _counterCell; k++)
                        {
                            if (k == 0)
                            {

                                // The footer is the very last row of the whole table, the same
                                // step that used the last height in the horizontal pass. Its Y
                                // comes from the part height, not the running Y: the top of the
                                // footer row (part height minus footer height), then down by half
                                // the footer gap and the border height and up by the padding.
                                if (_counterRow == (data.Count + _numberOfTables) - 2)
                                {
                                    _rowCoord = new XYZ(_rowCoord.X + tableDimensions.cellsWidthArray[k] * _scale / 2, -(_height[j] - tableDimensions.tableHeightArray.Last() * _scale) - (tableDimensions.fontParameters.footerSize * rowHeightFactor * _scale - tableDimensions.fontParameters.footerSize * _scale) / 2 - tableDimensions.fontParameters.footerBorderHeight * _scale + tableDimensions.fontParameters.footerPadding * _scale, 0);
                                    FormProgressThread.ProgressNext();
                                }
                                else
                                {
                                    // First column: move from the part's left edge to the center
                                    // of cell 0.
                                    _rowCoord = new XYZ(_rowCoord.X + tableDimensions.cellsWidthArray[k] * _scale / 2, _rowCoord.Y, 0);
                                    FormProgressThread.ProgressNext();
                                }

                                // Column 0 gets a note only when the cell at _dataRow is neither
                                // empty nor whitespace.
                                if (!string.IsNullOrEmpty(data[_dataRow][k]) && data[_dataRow][k].Trim() != "")
                                {
                                    TextNote tn = null;
                                    if (i == 0)
                                    {
                                        // The width argument is multiplied and divided by _scale,
                                        // so dimensionsWidthArray[k] is passed at its own size,
                                        // not scaled to model units.
                                        tn = _uidoc.Application.ActiveUIDocument.Document.Create.NewTextNote(view, _rowCoord, directionKonst, directionKonstRotate, tableDimensions.dimensionsWidthArray[k] * _scale / _scale, TextAlignFlags.TEF_ALIGN_CENTER, data[0][k]);
                                    }
                                    else
                                    {
                                        tn = _uidoc.Application.ActiveUIDocument.Document.Create.NewTextNote(view, _rowCoord, directionKonst, directionKonstRotateD, tableDimensions.dimensionsWidthArray[k] * _scale / _scale, TextAlignFlags.TEF_ALIGN_CENTER, data[_dataRow][k]);
                                    }
                                    // The footer row takes footerType in place of the header or
                                    // data type chosen for the row.
                                    if (_counterRow == (data.Count + _numberOfTables) - 2)
                                    {
                                        tn.TextNoteType = tableTextTypes.footerType;
                                    }
                                    else
                                    {
                                        tn.TextNoteType = _textType;
                                    }
                                    // Horizontal alignment is then overwritten per column from the
                                    // integer lists: header cells use alignmentSet, all other rows
                                    // alignmentTextSet.
                                    Parameter _paramAlignment = ParameterUtils.GetParameter(tn, BuiltInParameter.TEXT_ALIGN_HORZ);

                                    if (i == 0)
                                    {
                                        _paramAlignment.Set(alignmentSet[k]);
                                    }
                                    else
                                    {
                                        _paramAlignment.Set(alignmentTextSet[k]);
                                    }
                                    _es.Insert(tn);
                                }
                            }
                            else
                            {
                                // Later columns move right by half the previous cell and half this
                                // cell to reach this cell's center. Example with widths 20 and 30
                                // at scale 1: cell 0's center is at 10, cell 1's at 10 + 15 + 10 =
                                // 35.
                                if (_counterRow == (data.Count + _numberOfTables) - 2)
                                {
                                    _rowCoord = new XYZ(_rowCoord.X + tableDimensions.cellsWidthArray[k] * _scale / 2 + tableDimensions.cellsWidthArray[k - 1] * _scale / 2, -(_height[j] - tableDimensions.tableHeightArray.Last() * _scale) - (tableDimensions.fontParameters.footerSize * rowHeightFactor * _scale - tableDimensions.fontParameters.footerSize * _scale) / 2 - tableDimensions.fontParameters.footerBorderHeight * _scale + tableDimensions.fontParameters.footerPadding * _scale, 0);
                                }
                                else
                                {
                                    _rowCoord = new XYZ(_rowCoord.X + tableDimensions.cellsWidthArray[k] * _scale / 2 + tableDimensions.cellsWidthArray[k - 1] * _scale / 2, _rowCoord.Y, 0);
                                }
                                // Set text depend on switcher (center & text)
                                if ((!string.IsNullOrEmpty(data[_dataRow][k]) && data[_dataRow][k].Trim() != "") || i == 0)
                                {
                                    // Unlike column 0, header cells in these columns are written
                                    // even when blank.
                                    TextNote tn = null;
                                    if (i == 0)
                                    {
                                        tn = _uidoc.Application.ActiveUIDocument.Document.Create.NewTextNote(view, _rowCoord, directionKonst, directionKonstRotate, tableDimensions.dimensionsWidthArray[k] * _scale / _scale, TextAlignFlags.TEF_ALIGN_CENTER, data[0][k]);
                                        // Progress advances per written note in these columns but
                                        // per row in column 0.
                                        FormProgressThread.ProgressNext();
                                    }
                                    else
                                    {
                                        tn = _uidoc.Application.ActiveUIDocument.Document.Create.NewTextNote(view, _rowCoord, directionKonst, directionKonstRotateD, tableDimensions.dimensionsWidthArray[k] * _scale / _scale, TextAlignFlags.TEF_ALIGN_CENTER, data[_dataRow][k]);
                                        FormProgressThread.ProgressNext();
                                    }

                                    if (_counterRow == (data.Count + _numberOfTables) - 2)
                                    {
                                        tn.TextNoteType = tableTextTypes.footerType;
                                    }
                                    else
                                    {
                                        tn.TextNoteType = _textType;
                                    }
                                    Parameter paramAlignment = ParameterUtils.GetParameter(tn, BuiltInParameter.TEXT_ALIGN_HORZ);

                                    if (i == 0)
                                    {
                                        paramAlignment.Set(alignmentSet[k]);
                                    }
                                    else
                                    {
                                        paramAlignment.Set(alignmentTextSet[k]);
                                    }
                                    _es.Insert(tn);
                                }
                            }
                        }
                        // Both counters move on after every row, whether or not notes were
                        // written, keeping the footer test and the data index in step with the
                        // horizontal pass.
                        _counterRow = _counterRow + 1;
                        _dataRow = _dataRow + 1; // counter row to get data from array
                    }
                }
                // TEXT DONE

                //Insert elementset into group.
                Group gr = GroupUtils.NewGroup(_doc, _es);
                // On update the new group is moved by the difference between the old group's point
                // and its own, so it lands where the previous table stood; a new table keeps the
                // position NewGroup gives it.
                if (update)
                {
                    LocationPoint _locationPoint = gr.Location as LocationPoint;
                    XYZ _currentCoord = _locationPoint.Point;


                    if (gr != null)
                    {

                        if (gr.Id != null)
                        {
                            ElementTransformUtils.MoveElement
                                (_uiApp.ActiveUIDocument.Document,
                                gr.Id, _groupCoord - _currentCoord);
                        }
                    }
                }
                // Only a new table renames the view and the group type, and only when a name is
                // given; otherwise the group type takes the view name. On update the group type
                // takes the view name so the next update finds it again.
                if (!update)
                {
                    // Only the empty string counts as no name here; any other value, including
                    // whitespace, renames the view.
                    if (draftingName != "")
                    {
                        view.ViewName = draftingName;
                        gr.GroupType.Name = draftingName;
                    }
                    else
                    {
                        gr.GroupType.Name = view.Name;
                    }
                }
                else
                {
                    gr.GroupType.Name = view.Name;
                }
                // The progress window is closed before the modal success message, and the
                // transaction is committed only after that message is dismissed.
                FormProgressThread.Finish();
                MessageBox.Show(Localization.GetString("messageTableSuccess"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                if (trans != null)
                {
                    try
                    {
                        // Commit errors are swallowed and do not reach the catch block below.
                        trans.Commit();
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                // Each cleanup step has its own try block so a failure closing the progress window
                // does not stop the rollback.
                try
                {
                    FormProgressThread.Finish();
                }
                catch { }
                try
                {
                    // When no transaction was opened here, trans is null and this call throws into
                    // the empty catch, leaving any transaction of the caller untouched.
                    trans.RollBack();
                }
                catch { }
                // The exception message is shown instead of being rethrown, so callers are not
                // told that drawing failed.
                MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}

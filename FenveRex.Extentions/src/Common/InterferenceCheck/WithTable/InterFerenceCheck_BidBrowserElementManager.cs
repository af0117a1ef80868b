/*
 * Runs the interference-check element browser's view changes in Revit inside a transaction named
 * from a localized string. IsolateElements hides the visible, hideable elements in the view that
 * are not in the given set and records them in _hiddenElements. UnhideHiddenElements reverses that
 * record. The field trIsolate carries the open transaction between methods: UnhideHiddenElements
 * joins it with a sub-transaction when it is open, or starts and commits its own when it is null.
 * Section box toggling, tree selection and form closing each open and then commit or roll back
 * that same field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using NordeMex.ElementUtils;
using FenveRex.Extentions.Common.Controls;
using AssemblyUtils = NordeMex.DebugUtilities.AssemblyUtils;

namespace FenveRex.Extentions.Common.InterferenceCheck.WithTable
{
    public class InterFerenceCheck_BidBrowserElementManager : BidBrowserElementManagerModify2
    {
        /// <summary>
        /// Set back to null after every commit or rollback, so a null value is how
        /// UnhideHiddenElements tells that no outer transaction is open.
        /// </summary>
        Transaction trIsolate;

        public InterFerenceCheck_BidBrowserElementManager(BidBrowserModify2 formBidBrowser, string elementObjectColumnName, UIApplication uiApp, Panel panel)
            : base(formBidBrowser, elementObjectColumnName, uiApp, panel)
        {
        }

        /// <summary>
        /// Besides hiding the other elements, this removes from the caller's elementsToIsolate any
        /// element that is itself hidden in the view, so the passed set is changed.
        /// </summary>
        override public void IsolateElements(ElementSet elementsToIsolate, View view)
        {
            trIsolate = null;
            try
            {
                trIsolate = new Transaction(this._document);
                trIsolate.Start(Tallenex.Mui.Localization.GetString("commandInterferenceCheck"));

                // trIsolate is already started here, so UnhideHiddenElements works in a
                // sub-transaction and leaves the commit to this method; it also empties
                // _hiddenElements, so the list below holds only this isolation's elements.
                if (_hiddenElements.Size > 0)
                {
                    this.UnhideHiddenElements(_hiddenElements);
                }
                // Limited to elements visible in this view, with element types excluded.
                FilteredElementCollector collector = new FilteredElementCollector(view.Document, view.Id);
                ICollection<Element> insView = collector.WhereElementIsNotElementType().ToElements();

                foreach (Element e in insView) // adds to _hiddenElements the visible elements that currently are not being used
                {
                    // Example: with visible elements A and B and only A to isolate, just B is
                    // recorded; elements already hidden or that cannot be hidden are skipped, so a
                    // later unhide does not reveal elements hidden beforehand.
                    if (!elementsToIsolate.Contains(e) && e.CanBeHidden(view) && !e.IsHidden(view))
                    {
                        _hiddenElements.Insert(e); // puts the elements that are to be hidden into a hidden list
                    }
                }
                try
                {
                    // A failure here is only reported and isolation goes on; the next loop drops
                    // whatever did not end up hidden.
                    ViewUtils.HideElements(view, _hiddenElements); // hides all to be hidden elements for a clear view
                }
                catch (Exception ex)
                {
                    MessageBox.Show("ERROR: " + ex.Message);
                }


                // Iterates over a copied list because Erase changes the set while it is being
                // walked.
                foreach (Element e in _hiddenElements.Cast<Element>().ToList())
                {
                    if (!(e.IsHidden(view))) // checks to see if the element actually got hidden in the view
                        _hiddenElements.Erase(e); // if it doesn't, it's taken out of the list
                }

                foreach (Element e in elementsToIsolate.Cast<Element>().ToList())
                {
                    if (e != null && e.IsHidden(view))
                        elementsToIsolate.Erase(e);
                }
                // Regenerate runs before the refresh so the redraw shows the hide changes.
                _document.Regenerate();
                this._uidoc.RefreshActiveView();
                trIsolate.Commit();
                trIsolate = null;
            }
            catch
            {
                // Any exception undoes the whole transaction, unhiding included, and is not
                // rethrown.
                if (trIsolate != null && trIsolate.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Started)
                {
                    trIsolate.RollBack();
                    trIsolate = null;
                }
            }
        }

        /// <summary>
        /// Unhides each element of the set that is hidden in the active view, then clears the set.
        /// An empty set does nothing and opens no transaction.
        /// </summary>
        override public void UnhideHiddenElements(ElementSet elements)
        {
            SubTransaction subTrUnhide = null;
            bool newTrIsolate = false;
            try
            {
                if (elements.Size > 0)
                {
                    // newTrIsolate records that this call owns the outer transaction, so only a
                    // transaction started here is committed here.
                    if (trIsolate == null)
                    {
                        trIsolate = new Transaction(this._document);
                        trIsolate.Start(Tallenex.Mui.Localization.GetString("commandInterferenceCheck"));
                        newTrIsolate = true;
                    }

                    subTrUnhide = new SubTransaction(_document);
                    // The sub-transaction lets the unhide be rolled back alone on failure without
                    // discarding an outer transaction owned by a caller.
                    if (subTrUnhide.Start() == Autodesk.Revit.DB.TransactionStatus.Started)
                    {
                        foreach (Element elem in elements)
                        {
                            if (elem != null && elem.IsHidden(_document.ActiveView))
                            {
                                // The element is hidden in the Document, so let's unhide it
                                ElementSet tempElSet = new ElementSet();
                                tempElSet.Insert(elem);
                                ViewUtils.UnHideElements(_document.ActiveView, tempElSet);
                            }
                        }
                        // When called with _hiddenElements, this empties the shared list that
                        // IsolateElements fills.
                        elements.Clear();

                        subTrUnhide.Commit();
                        _document.Regenerate();
                        this._uidoc.RefreshActiveView();
                        if (newTrIsolate && trIsolate != null && trIsolate.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Started)
                        {
                            trIsolate.Commit();
                            trIsolate = null;
                        }
                    }
                }
            }
            catch
            {
                if (subTrUnhide != null && subTrUnhide.GetStatus() == TransactionStatus.Started)
                {
                    subTrUnhide.RollBack();
                }
                // After the sub-transaction is rolled back, an owned outer transaction is
                // committed rather than rolled back; the set is left uncleared when the failure
                // came before the clear.
                if (newTrIsolate && trIsolate != null && trIsolate.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Started)
                {
                    trIsolate.Commit();
                    trIsolate = null;
                }
            }
        }

        /// <summary>
        /// Refreshes _selectedElements from the grid rows and asks Revit to show them; when
        /// _linkedFile is true the set stays empty. All errors are swallowed.
        /// </summary>
        override public void ShowElement()
        {
            try
            {
                base.RetrieveSelectedRows();
                ElementSet elementSetToShow = new ElementSet();
                foreach (Element elementToShow in _selectedElements)
                {
                    if (elementToShow != null && !_linkedFile)
                    {
                        elementSetToShow.Insert(elementToShow);
                    }
                }
                _uiApp.ActiveUIDocument.ShowElements(elementSetToShow);
            }
            catch
            {
                ;
            }

        }

        /// <summary>
        /// Checked box: builds a new section box creator and unchecks the box when it reports
        /// cantCreate or the browser tree has no nodes, while _dynamicSectionBoxStatus is still set
        /// true. Unchecked box: resets the existing creator, which throws into the rollback path if
        /// none was ever created.
        /// </summary>
        override public void CreateDynamicSectionBox()
        {
            trIsolate = null;
            try
            {
                trIsolate = new Transaction(this._document);
                trIsolate.Start(Tallenex.Mui.Localization.GetString("commandInterferenceCheck"));

                if (_checkBoxDynamicSectionBox != null)
                {
                    if (_checkBoxDynamicSectionBox.Checked)
                    {
                        _dynamicSectionBox = new BidBrowserDynamicSectionBoxCreator(_uidoc);
                        if (_dynamicSectionBox.cantCreate)
                        {
                            _checkBoxDynamicSectionBox.Checked = false;
                        }
                        try
                        {
                            if (_bidBrowser != null && _bidBrowser.TreeView != null && _bidBrowser.TreeView.Nodes != null && _bidBrowser.TreeView.Nodes.Count == 0)
                            {
                                _checkBoxDynamicSectionBox.Checked = false;
                            }
                        }
                        catch
                        {
                            ;
                        }
                        _dynamicSectionBoxStatus = true;
                    }
                    else
                    {
                        _dynamicSectionBox.ResetSectionBox();
                        this._uidoc.RefreshActiveView();
                        _dynamicSectionBoxStatus = false;
                    }
                }
                if (trIsolate != null && trIsolate.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Started)
                {
                    trIsolate.Commit();
                    trIsolate = null;
                }
            }
            catch
            {
                if (trIsolate != null && trIsolate.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Started)
                {
                    trIsolate.RollBack();
                    trIsolate = null;
                }
            }
        }

        /// <summary>
        /// With the status on, fits the section box to the elements of the grid's selected rows
        /// read from _objectColumnName; otherwise resets an existing box.
        /// </summary>
        override public void _bidBrowser_TreeAfterSelect(object sender, EventArgs e)
        {
            trIsolate = null;
            try
            {
                trIsolate = new Transaction(_document);
                trIsolate.Start(Tallenex.Mui.Localization.GetString("commandInterferenceCheck"));
                if (_dynamicSectionBoxStatus)
                {
                    _dynamicSectionBox.BoxLevelsWithSelectedElements(_bidBrowser.dataGridView, _objectColumnName, _document);
                }
                else
                {
                    if (_dynamicSectionBox != null)
                    {
                        _dynamicSectionBox.ResetSectionBox();
                        this._uidoc.RefreshActiveView();
                    }
                }
                if (trIsolate != null && trIsolate.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Started)
                {
                    trIsolate.Commit();
                    trIsolate = null;
                }

            }
            catch
            {
                if (trIsolate != null && trIsolate.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Started)
                {
                    trIsolate.RollBack();
                    trIsolate = null;
                }
            }
        }

        /// <summary>
        /// A failure to start the transaction is ignored; the commit check further down then skips,
        /// since the transaction is not in the Started state.
        /// </summary>
        override public void _form_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (trIsolate == null)
            {
                try
                {
                    trIsolate = new Transaction(this._document);
                    trIsolate.Start(Tallenex.Mui.Localization.GetString("commandInterferenceCheck"));
                }
                catch
                {
                    ;
                }
            }

            try
            {

                // Saves the section box session value only on an OK close or for a modeless form;
                // a sender that is not a Form throws here and is caught.
                if ((sender as Form).DialogResult == DialogResult.OK || _modellesForm)
                {
                    try
                    {
                        SetDynamicSectionBoxSessionValue();
                    }
                    catch
                    {
                        ;
                    }
                }

            }
            catch
            {
                ;
            }

            try
            {
                // trIsolate is open at this point, so the unhide runs as a sub-transaction and the
                // commit below covers both it and the section box reset.
                UnhideHiddenElements(_hiddenElements);
                if (_dynamicSectionBox != null)
                {
                    _dynamicSectionBox.ResetSectionBox();
                    this._uidoc.RefreshActiveView();
                }
                if (trIsolate != null && trIsolate.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Started)
                {
                    trIsolate.Commit();
                    trIsolate = null;
                }
            }
            catch
            {
                if (trIsolate != null && trIsolate.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Started)
                {
                    trIsolate.RollBack();
                    trIsolate = null;
                }
            }
        }

        /// <summary>
        /// Refreshes the view after the base reads the selected rows; refresh errors are ignored.
        /// </summary>
        override public void RetrieveSelectedRows()
        {
            base.RetrieveSelectedRows();
            try
            {
                _uidoc.RefreshActiveView();
            }
            catch
            {
                ;
            }
        }

    }
}

/*
 * Manages the interference-check browser form by turning each UI event (isolate, unhide,
 * section-box toggle, tree or element selection, form close) into an action. That action is queued
 * through _enqueTasksModeless and later runs the matching Task method, which changes the model.
 * Each Task method opens a Transaction named _transactionName in the shared trIsolate field, does
 * its work, commits and clears the field, or rolls back on an exception. _hiddenElements and
 * _isolatedView record what the last isolate hid and in which view, so unhide and form close can
 * restore it.
 */
using Tallenex.Mui;
using Tallenex.Products;
using FenveRex.Extentions.Common.Controls;
using NordeMex.ElementExtentions;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.DebugUtilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Panel = System.Windows.Forms.Panel;

namespace FenveRex.Extentions.Utilities
{
    public class InterFerenceCheck_BidBrowserElementManager : BidBrowserElementManagerModify2
    {
        /// <summary>
        /// The transaction shared by the Task methods; it is cleared after each commit or rollback.
        /// UnhideHiddenElementsTask reads it to decide whether to open its own transaction or nest
        /// inside one already open.
        /// </summary>
        public Transaction trIsolate;
        public string _transactionName = Localization.GetString("commandInterferenceCheck");
        /// <summary>
        /// While true, CreateDynamicSectionBoxTask skips all its work; it is raised only around
        /// unchecking the section-box checkbox from code.
        /// </summary>
        public bool _changing = false;
        /// <summary>
        /// Queues an action to run later; when it is null, every overridden event method here does
        /// nothing.
        /// </summary>
        public Action<Action> _enqueTasksModeless = null;
        /// <summary>
        /// The view the last isolate hid elements in. Unhide checks visibility in this view and
        /// falls back to the active view before any isolate has run.
        /// </summary>
        private Autodesk.Revit.DB.View _isolatedView = null;
        public InterFerenceCheck_BidBrowserElementManager(BidBrowserModify2 formBidBrowser, string elementObjectColumnName, UIApplication uiApp, Panel panel, string transactionName , Action<Action> enqueTasksModeless)

                : base(formBidBrowser,
                        elementObjectColumnName,
                        uiApp,
                        panel)
        {
            _enqueTasksModeless = enqueTasksModeless;
            // A null or blank name keeps the localized default from the field initializer.
            if (!string.IsNullOrWhiteSpace(transactionName))
            {
                _transactionName = transactionName;
            }
        }

        /// <summary>
        /// Only queues the work; the hiding happens when the queued action calls
        /// IsolateElementsTask.
        /// </summary>
        public override void IsolateElements(ElementSet elementsToIsolate, Autodesk.Revit.DB.View view)
        {
            if (_enqueTasksModeless != null)
            {
                _enqueTasksModeless(() => { IsolateElementsTask(elementsToIsolate, view); });
            }
        }

        /// <summary>
        /// Hides every hideable, currently visible element in the view that is not in
        /// elementsToIsolate, records them in _hiddenElements, and does it all in one transaction.
        /// </summary>
        public void IsolateElementsTask(ElementSet elementsToIsolate, Autodesk.Revit.DB.View view)
        {
            // Cleared first so the catch block rolls back only a transaction created by this call.
            trIsolate = null;
            try
            {
                trIsolate = new Transaction(_document);
                trIsolate.Start(_transactionName);
                // Restores what an earlier isolate hid before hiding again, so isolations don't
                // stack. This call runs inline inside the open transaction.
                if (_hiddenElements.Size > 0)
                {
                    UnhideHiddenElementsTask(_hiddenElements);
                }
                _isolatedView = view;
                // Passing the view id limits the collector to that view's elements; element types
                // are excluded next.
                FilteredElementCollector collector = new FilteredElementCollector(view.Document, view.Id);
                collector = collector.WhereElementIsNotElementType();
                foreach (Element elem in collector.ToElements())
                {
                    // Elements the user had already hidden are not recorded, so a later unhide
                    // won't reveal them.
                    if (!elementsToIsolate.Contains(elem))
                    {
                        if (elem.CanBeHidden(view))
                        {
                            if (!elem.IsHidden(view))
                                _hiddenElements.Insert(elem);
                        }
                    }
                }

                try
                {
                    // The whole accumulated set is hidden in one call; a failure shows a message
                    // box, but the transaction still goes on to commit.
                    NordeMex.ElementUtils.ViewUtils.HideElements(view, _hiddenElements);

                }
                catch (Exception ex)
                {
                    MessageBox.Show("ERROR: " + ex.Message);
                }

                // Removes from the record any element that is still visible after hiding, so
                // _hiddenElements lists only what this isolate really hid. ToList copies the set
                // first because the loop erases from it.
                foreach (Element elem in _hiddenElements.Cast<Element>().ToList())
                {
                    if (!elem.IsHidden(view))
                        _hiddenElements.Erase(elem);
                }
                // Mutates the caller's set: a requested element that is hidden in the view, for
                // example one the user hid earlier, is erased from elementsToIsolate.
                foreach (Element elem in elementsToIsolate.Cast<Element>().ToList())
                {
                    if (elem != null)
                    {
                        if (elem.IsHidden(view))
                            elementsToIsolate.Erase(elem);
                    }
                }

                // Regenerating before commit makes the refreshed view show the hidden state.
                _document.Regenerate();
                _uidoc.RefreshActiveView();

                trIsolate.Commit();
                trIsolate = null;


            }
            catch
            {
                // Any exception rolls back the whole transaction, including the unhide done at its
                // start.
                if (trIsolate != null)
                {
                    if (trIsolate.GetStatus() == TransactionStatus.Started)
                    {
                        trIsolate.RollBack();
                        trIsolate = null;
                    }
                }
            }
        }

        /// <summary>
        /// Only queues the work for UnhideHiddenElementsTask.
        /// </summary>
        public override void UnhideHiddenElements(ElementSet elements)
        {
            if (_enqueTasksModeless != null)
            {
                _enqueTasksModeless(() => { UnhideHiddenElementsTask(elements); });
            }
        }

        /// <summary>
        /// Unhides the given elements either inside an already open trIsolate (as when
        /// IsolateElementsTask calls it) or on its own. transactionNotExists records whether this
        /// call opened the outer transaction and so must commit it.
        /// </summary>
        public void UnhideHiddenElementsTask(ElementSet elements)
        {
            SubTransaction t = null;
            bool transactionNotExists = false;
            try
            {
                
                // An empty set does nothing and opens no transaction.
                if (elements.Size > 0)
                {
                    if (trIsolate == null)
                    {
                            trIsolate = new Transaction(_document);
                            trIsolate.Start(_transactionName);
                        transactionNotExists = true;
                    }
                    // The sub-transaction groups the unhide so it can be committed or rolled back
                    // as a unit inside the outer transaction.
                    t = new SubTransaction(_document);
                    if (t.Start() == TransactionStatus.Started)
                    {

                        foreach (Element elem in elements)
                        {
                            if (elem != null)
                            {
                                // Visibility is checked against the view the elements were hidden
                                // in. Elements that are no longer hidden are skipped.
                                Autodesk.Revit.DB.View hideView = _isolatedView ?? this._document.ActiveView;
                                if (elem.IsHidden(hideView))
                                {
                                    // Each element is unhidden with its own single-element set.
                                    ElementSet set = new ElementSet();
                                    set.Insert(elem);
                                    NordeMex.ElementUtils.ViewUtils.UnHideElements(hideView, set);
                                }
                            }
                        }
                        // Empties the passed set; when that set is _hiddenElements, the record is
                        // cleared once restored.
                        elements.Clear();
                        t.Commit();

                        _document.Regenerate();
                        _uidoc.RefreshActiveView();
                        // The outer transaction is committed only if this call opened it; when
                        // nested, the caller commits.
                        if (transactionNotExists)
                        {
                            if (trIsolate != null)
                            {
                                if (trIsolate.GetStatus() == TransactionStatus.Started)
                                {
                                    trIsolate.Commit();
                                    trIsolate = null;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // On failure only the sub-transaction is rolled back, and an outer transaction
                // opened here is still committed.
                if (t != null && t.GetStatus() == TransactionStatus.Started)
                {
                    t.RollBack();
                }
                if (transactionNotExists)
                {
                    if (trIsolate != null)
                    {
                        if (trIsolate.GetStatus() == TransactionStatus.Started)
                        {
                            trIsolate.Commit();
                            trIsolate = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the elements of the selected rows in the UI document, but only when _linkedFile is
        /// false; otherwise the set stays empty. Exceptions are ignored.
        /// </summary>
        public override void ShowElement()
        {

            try
            {
                base.RetrieveSelectedRows();
                ElementSet set = new Autodesk.Revit.DB.ElementSet();
                foreach (Autodesk.Revit.DB.Element e in _selectedElements)
                {
                    if (e != null)
                    {
                        if (!_linkedFile)
                        {
                            set.Insert(e);
                        }
                    }
                }
                _uiApp.ActiveUIDocument.ShowElements(set);

            }
            catch { }
        }



        /// <summary>
        /// Only queues CreateDynamicSectionBoxTask.
        /// </summary>
        public override void CreateDynamicSectionBox()
        {
            if (_enqueTasksModeless != null)
            {
                _enqueTasksModeless(() => { CreateDynamicSectionBoxTask(); });
            }
        }

        /// <summary>
        /// Sets the dynamic section box from the checkbox. When checked, it builds a new creator
        /// and sets _dynamicSectionBoxStatus true; when unchecked, it resets the existing box and
        /// sets the status false.
        /// </summary>
        public void CreateDynamicSectionBoxTask()
        {
            try
            {
                
                if (!_changing)
                {
                    trIsolate = null;
                    trIsolate = new Transaction(_document);
                    // A failed start is ignored; the commit below runs only if the transaction
                    // actually started.
                    try
                    {
                        trIsolate.Start(_transactionName);
                    }
                    catch
                    {
                    }

                    if (_checkBoxDynamicSectionBox != null)
                    {
                        if (_checkBoxDynamicSectionBox.Checked)
                        {
                            _dynamicSectionBox = new BidBrowserDynamicSectionBoxCreator(_uidoc);
                            // If the creator reports it can't build a box, the checkbox is
                            // unchecked from code with _changing raised around the change.
                            if (_dynamicSectionBox.cantCreate)
                            {
                                _changing = true;
                                _checkBoxDynamicSectionBox.Checked = false;
                                _changing = false;
                            }

                            try
                            {
                                if (_bidBrowser != null)
                                {
                                    if (_bidBrowser.TreeView != null)
                                    {
                                        if (_bidBrowser.TreeView.Nodes != null)
                                        {
                                            // An empty tree also unchecks the checkbox, in the
                                            // same guarded way.
                                            if (_bidBrowser.TreeView.Nodes.Count == 0)
                                            {
                                                _changing = true;
                                                _checkBoxDynamicSectionBox.Checked = false;
                                                _changing = false;
                                            }
                                        }
                                    }
                                }
                            }
                            catch { }


                            _dynamicSectionBoxStatus = true;
                        }
                        else
                        {
                            // Relies on a creator made by an earlier checked pass; if none exists,
                            // the exception reaches the outer catch, which rolls back.
                            _dynamicSectionBox.ResetSectionBox();
                            _uidoc.RefreshActiveView();
                            _dynamicSectionBoxStatus = false;

                        }
                    }

                    if (trIsolate != null)
                    {
                        if (trIsolate.GetStatus() == TransactionStatus.Started)
                        {
                            trIsolate.Commit();
                            trIsolate = null;
                        }
                    }
                }
            }
            catch
            {
                if (trIsolate != null)
                {
                    if (trIsolate.GetStatus() == TransactionStatus.Started)
                    {
                        trIsolate.RollBack();
                        trIsolate = null;
                    }
                }
            }
        }

        /// <summary>
        /// Only queues the tree-selection work.
        /// </summary>
        public override void _bidBrowser_TreeAfterSelect(object sender, EventArgs e)
        {
            if (_enqueTasksModeless != null)
            {
                _enqueTasksModeless(() => { _bidBrowser_TreeAfterSelectTask(sender, e); });
            }
          
        }

        /// <summary>
        /// When the dynamic box is on and _deleteCompleted is set, it refits the box to the levels
        /// of the elements in the grid's object column. When the box is off, it resets any existing
        /// box. Both run in one transaction.
        /// </summary>
        public void _bidBrowser_TreeAfterSelectTask(object sender, EventArgs e)
        {
            trIsolate = null;
            try
            {
                trIsolate = new Transaction(_document);
                trIsolate.Start(_transactionName);
                if (_dynamicSectionBoxStatus)
                {

                    if (_deleteCompleted)
                    {
                        _dynamicSectionBox.BoxLevelsWithSelectedElements(_bidBrowser.dataGridView, _objectColumnName, _document);
                    }
                }
                else
                {

                    if (_dynamicSectionBox != null)
                    {
                        _dynamicSectionBox.ResetSectionBox();
                        _uidoc.RefreshActiveView();
                    }
                }

                if (trIsolate != null)
                {
                    if (trIsolate.GetStatus() == TransactionStatus.Started)
                    {
                        trIsolate.Commit();
                        trIsolate = null;
                    }
                }
            }
            catch
            {
                if (trIsolate != null)
                {
                    if (trIsolate.GetStatus() == TransactionStatus.Started)
                    {
                        trIsolate.RollBack();
                        trIsolate = null;
                    }
                }
            }
        }



        /// <summary>
        /// Only queues the element-selection work with the given list.
        /// </summary>
        public override void _bidBrowser_ElementAfterSelect(List<Element> elements)
        {
            if (_enqueTasksModeless != null)
            {
                _enqueTasksModeless(() => { _bidBrowser_ElementAfterSelectTask(elements); });
            }
        }




        /// <summary>
        /// Fits the section box around the passed elements, or resets it when the dynamic box is
        /// off; failures inside are ignored and the transaction still commits.
        /// </summary>
        public void _bidBrowser_ElementAfterSelectTask(List<Element> elements)
        {
            trIsolate = null;
            try
            {
                trIsolate = new Transaction(_document);
                trIsolate.Start(_transactionName);
                try
                {
                    if (_dynamicSectionBoxStatus)
                    {
                        try
                        {
                            // Mutates the caller's list by dropping linked-model elements before
                            // boxing. If that removal fails, the list is boxed unchanged.
                            elements.RemoveAll(x =>
                            NordeMex.ElementUtils.DocumentUtils.IsElementLinked(x, _uidoc)
                            );
                        }
                        catch
                        {
                        }
                        _dynamicSectionBox.BoxSelectedElements( elements , _document);

                    }
                    else
                    {
                        if (_dynamicSectionBox != null)
                        {
                            _dynamicSectionBox.ResetSectionBox();
                            _uidoc.RefreshActiveView();
                        }

                    }
                }
                catch { }

                if (trIsolate != null)
                {
                    if (trIsolate.GetStatus() == TransactionStatus.Started)
                    {
                        trIsolate.Commit();
                        trIsolate = null;
                    }
                }
            }
            catch
            {
                if (trIsolate != null)
                {
                    if (trIsolate.GetStatus() == TransactionStatus.Started)
                    {
                        trIsolate.RollBack();
                        trIsolate = null;
                    }
                }
            }
        }

        /// <summary>
        /// Only queues the linked cut-opening selection work.
        /// </summary>
        public override void _bidBrowser_ElementAfterSelectCutOpeningLinked(Element linkedElement, Element host, XYZ point, Level level=null)
        {
            if (_enqueTasksModeless != null)
            {
                _enqueTasksModeless(() => { _bidBrowser_ElementAfterSelectCutOpeningLinkedTask(linkedElement, host, point, level); });
            }
        }

        /// <summary>
        /// Boxes around the linked element together with the host and the point, or resets the box
        /// when it is off, in one transaction.
        /// </summary>
        public void _bidBrowser_ElementAfterSelectCutOpeningLinkedTask(Element linkedElement, Element host, XYZ point, Level level = null)
        {
            trIsolate = null;
            try
            {
                trIsolate = new Transaction(_document);
                trIsolate.Start(_transactionName);
                try
                {
                   
                    if (_dynamicSectionBoxStatus)
                    {
                        _dynamicSectionBox.BoxLevelsAndPointWithSelectedElement(new List<Element> { linkedElement }, host, point, _document);
 
                    }
                    else
                    {
                        if (_dynamicSectionBox != null)
                        {
                            _dynamicSectionBox.ResetSectionBox();
                            _uidoc.RefreshActiveView();
                        }

                    }
                }
                catch { }

                if (trIsolate != null)
                {
                    if (trIsolate.GetStatus() == TransactionStatus.Started)
                    {
                        trIsolate.Commit();
                        trIsolate = null;
                    }
                }
            }
            catch
            {
                if (trIsolate != null)
                {
                    if (trIsolate.GetStatus() == TransactionStatus.Started)
                    {
                        trIsolate.RollBack();
                        trIsolate = null;
                    }
                }
            }
        }

        public override void _form_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (_enqueTasksModeless != null)
            {
                _enqueTasksModeless(() 
                    => { _form_FormClosedTask(sender, e); });
            }
        }

        /// <summary>
        /// Saves the section-box session value, makes sure a transaction is open, then restores the
        /// hidden elements and the section box before committing.
        /// </summary>
        public void _form_FormClosedTask(object sender, FormClosedEventArgs e)
        {
            try
            {
                // If the sender is not a Form, the cast yields null and the exception is caught,
                // so the session value is not saved.
                if ((sender as Form).DialogResult == DialogResult.OK || _modellesForm)
                {
                    try
                    {
                        SetDynamicSectionBoxSessionValue();
                    }
                    catch
                    {
                    }
                }
            }
            catch { }

            // Reuses a leftover trIsolate if it exists, restarting it if needed; otherwise it
            // opens a new one.
            if (trIsolate == null)
            {
                try
                {
                    trIsolate = new Transaction(_document);
                    trIsolate.Start(_transactionName);
                }
                catch { }
            }
            else
            {
                try
                {
                    if (trIsolate != null)
                    {
                        if (trIsolate.GetStatus() != TransactionStatus.Started)
                        {
                            trIsolate.Start(_transactionName);
                        }
                    }
                }
                catch { }
            }


            try
            {
                if (_hiddenElements != null)
                {
                    if (_hiddenElements.Size > 0)
                    {
                        // This queues the unhide instead of running it, so it runs as a separate
                        // task later. If this task commits and clears trIsolate, that task opens
                        // and commits its own transaction.
                        UnhideHiddenElements(_hiddenElements);
                    }
                }

                if (_dynamicSectionBox != null)
                {
                    _dynamicSectionBox.ResetSectionBox();
                    _uidoc.RefreshActiveView();
                }
                if (trIsolate != null)
                {
                    if (trIsolate.GetStatus() == TransactionStatus.Started)
                    {
                        trIsolate.Commit();
                        trIsolate = null;

                    }
                }
            }
            catch
            {
                if (trIsolate != null)
                {
                    if (trIsolate.GetStatus() == TransactionStatus.Started)
                    {
                        trIsolate.RollBack();
                        trIsolate = null;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the view after the base class reads the selected rows; a refresh failure is
        /// ignored.
        /// </summary>
        public override void RetrieveSelectedRows()
        {
            base.RetrieveSelectedRows();
            try
            {
                _uidoc.RefreshActiveView();
            }
            catch { }
        }

    }
}

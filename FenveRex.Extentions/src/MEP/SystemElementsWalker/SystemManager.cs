/*
 * Walks connected Revit MEP elements from a starting element into trees of SystemTreeElement
 * nodes, estimates pressure losses along them, and writes balancing values into each element's
 * PressureDropB parameter. BuildBalancingTrees fills the supply and return roots, flat element
 * lists and leaf maps that BalanceSystem and BalanceSystem2 then read, so it must run first on the
 * same instance. BuildLineTree instead records every visited element's connector origins as IN or
 * OUT in elementConnectors, and the connector-based BuildLine and SetLineDrop only follow elements
 * found there. Line drops come from single-path chains built by BuildLine, whose fittings get
 * loss-coefficient drops that UpdateTotalLineDrop sums into TotalLineDrop. The detected system
 * type is instance state set by the last build call and decides which fitting formula runs.
 */
namespace FenveRex.Extentions.MEP.SystemElementsWalker {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI.Selection;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB.Plumbing;
    using System.Windows.Forms;
    using Autodesk.Revit.DB.Mechanical;
    using NordeMex.ElementUtils;
    using Autodesk.Revit.DB.Architecture;
    using System.Data;
    using Autodesk.Revit.DB.Electrical;
    using FenveRex.UnitUtilities;
    using System.Xml.Serialization;
    using NordeMex.Geometry;

    /// <summary>
    /// Este manager rellena un arbol pasado desde el primer elemento de la traza del sistema.
    /// </summary>
    public class SystemManager {
        /// <summary>
        /// Roots of the supply and return trees, created from the two start elements in
        /// BuildBalancingTrees; they stay null until then, and BalanceSystem walks down from them.
        /// </summary>
        private SystemTreeElement teSupply;
        private SystemTreeElement teReturn;

        /// <summary>
        /// Every element that BuildTree accepted, in visit order; BuildBalancingTree and
        /// SetLineDropBalanced loop over these lists rather than walking the tree, so they also
        /// reach elements that BuildBalancingTree later splices out of the tree shape.
        /// </summary>
        private List<SystemTreeElement> elementsSupply;
        private List<SystemTreeElement> elementsReturn;

        /// <summary>
        /// Backing delegate for ElementValidationHandler; the connector-driven BuildSystemTree
        /// raises it with the candidate SystemTreeElement as sender, and any handler that sets
        /// Cancel keeps that element out of the tree so the walk does not continue through it.
        /// </summary>
        private CancelEventHandler ElementValidationEvent;
        public event CancelEventHandler ElementValidationHandler {
            add {
                CancelEventHandler previous;
                CancelEventHandler elementValidationEvent = this.ElementValidationEvent;
                // Lock-free subscribe: the current delegate is combined with the new handler and
                // swapped in only if the field still holds the value read; when another thread
                // changed it meanwhile, CompareExchange returns that newer value and the loop
                // recombines against it, so no handler is lost.
                do {
                    previous = elementValidationEvent;
                    CancelEventHandler combined = (CancelEventHandler)Delegate.Combine(previous, value);
                    elementValidationEvent = Interlocked.CompareExchange<CancelEventHandler>(ref this.ElementValidationEvent, combined, previous);
                }
                while (elementValidationEvent != previous);
            }
            remove {
                CancelEventHandler previous;
                CancelEventHandler elementValidationEvent = this.ElementValidationEvent;
                // Unsubscribe uses the same retry loop with Delegate.Remove; removing a handler
                // that was never added leaves the delegate as it was, so the first exchange
                // succeeds.
                do {
                    previous = elementValidationEvent;
                    CancelEventHandler remaining = (CancelEventHandler)Delegate.Remove(previous, value);
                    elementValidationEvent = Interlocked.CompareExchange<CancelEventHandler>(ref this.ElementValidationEvent, remaining, previous);
                }
                while (elementValidationEvent != previous);
            }
        }

        /// <summary>
        /// Null until BuildBalancingTrees has run on this instance.
        /// </summary>
        public SystemTreeElement GetBalanceTreeReturn() {
            return teReturn;
        }
        /// <summary>
        /// Returns the supply root built by BuildBalancingTrees, the same node BalanceSystem starts
        /// its supply pass from.
        /// </summary>
        public SystemTreeElement GetBalanceTreeSuply() {
            return teSupply;
        }

        /************************
         * Prueba para nuevo algoritmo de equilibrado
         * ***************************/


        public Dictionary<int, Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection>> elementConnectors = new Dictionary<int, Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection>>();

        /// <summary>
        /// Balances terminals by aligning supply and return totals: each terminal's total is its
        /// supply-side PressureDrop plus the supply and return line drops, and every terminal gets
        /// PressureDropB equal to the largest total minus its own, so all reach the same loss.
        /// Example: totals 30, 50 and 45 give 20, 0 and 5. It then groups leaves by parent and
        /// hands groups to BalanceSet to move their common part up. Needs the leaf maps from
        /// BuildBalancingTrees, and every supply leaf id must also be a return leaf key, as both
        /// are read with the indexer.
        /// </summary>
        public void BalanceSystem2() {
            List<SystemTreeElement> lSupply = new List<SystemTreeElement>();
            List<SystemTreeElement> lReturn = new List<SystemTreeElement>();

            // recogemos los leafs a los que no les hemos establecido x lineDrop
            lSupply.AddRange(leavesSupply.Values);
            // Line drops are recomputed here so the totals below use the current connector chains;
            // the return leaves get their own return-direction drops, which are added into the
            // same terminal total.
            SetLineDrop(lSupply, new TreeWalkDirection(TreeWalkDirection.Direction.Supply));
            lReturn.AddRange(leavesReturn.Values);
            SetLineDrop(lReturn, new TreeWalkDirection(TreeWalkDirection.Direction.Return));

            /// En primer lugar ecualizamos las presiones de las terminales, buscando la mayor e igualandolas
            /// 

            Double maxPressureDropB = 0;
            // This first pass only finds the largest total; starting from 0 means that if every
            // total is zero or negative the reference stays 0.
            foreach (SystemTreeElement SupplyLeaf in leavesSupply.Values) {
                // por cada terminal cogemos la lista de todos los tramos
                SystemTreeElement ReturnLeaf = leavesReturn[SupplyLeaf.Id];

                Double presion_total_leaf = (SupplyLeaf.PressureDrop + SupplyLeaf.TotalLineDrop) + (ReturnLeaf.TotalLineDrop);

                if (presion_total_leaf > maxPressureDropB) {
                    maxPressureDropB = presion_total_leaf;
                }
            }// r de leaves

            foreach (SystemTreeElement SupplyLeaf in leavesSupply.Values) {
                // por cada terminal cogemos la lista de todos los tramos

                SystemTreeElement ReturnLeaf = leavesReturn[SupplyLeaf.Id];

                // The parameter objects are fetched before the in-memory values change; only the
                // supply leaf's lookup decides whether anything is written to the model, while the
                // fields on both leaves are updated regardless.
                Parameter pSupplyLeaf = ParameterUtils.GetParameter(SupplyLeaf.Element, SystemGlobalParameters.PressureDropB_ParameterName);
                Parameter pReturnLeaf = ParameterUtils.GetParameter(ReturnLeaf.Element, SystemGlobalParameters.PressureDropB_ParameterName);

                Double PresionTotalLeaf = (SupplyLeaf.PressureDrop + SupplyLeaf.TotalLineDrop) + (ReturnLeaf.TotalLineDrop);

                // Supply and return copies of a terminal receive the same PressureDropB so either
                // tree reports the same balancing value.
                SupplyLeaf.PressureDropB = maxPressureDropB - PresionTotalLeaf;
                ReturnLeaf.PressureDropB = maxPressureDropB - PresionTotalLeaf;

                SupplyLeaf.Balanced = true;
                ReturnLeaf.Balanced = true;
                // Optimized is cleared on every terminal so each one starts eligible for the
                // grouping step; BalanceSet sets it on the members it adjusts.
                SupplyLeaf.Optimized = false;
                ReturnLeaf.Optimized = false;

                if (pSupplyLeaf != null) {

                    pSupplyLeaf.Set(maxPressureDropB - PresionTotalLeaf);
                    pReturnLeaf.Set(maxPressureDropB - PresionTotalLeaf);

                }
            }//fin foreach elementos en supply



            /// Ahora buscamos las diferentes coincidencias y establecemos los valores
            /// 

            Dictionary<ElementId, List<SystemTreeElement>> aux_supply_parent = new Dictionary<ElementId, List<SystemTreeElement>>();
            // Supply leaves are grouped by their parent's id so siblings hanging from one branch
            // element are balanced together; every leaf is expected to have a parent, since
            // parent.Id is read without a check.
            foreach (SystemTreeElement leaf in leavesSupply.Values) {
                SystemTreeElement parent = leaf.Parent;

                if (!aux_supply_parent.ContainsKey(parent.Id)) {
                    aux_supply_parent.Add(parent.Id, new List<SystemTreeElement>());
                }

                List<SystemTreeElement> aux_list = aux_supply_parent[parent.Id];

                aux_list.Add(leaf);
            }

            // Same grouping for the return leaves; the two maps are built separately because a
            // terminal's supply and return sibling groups are compared by size below.
            Dictionary<ElementId, List<SystemTreeElement>> aux_return_parent = new Dictionary<ElementId, List<SystemTreeElement>>();
            foreach (SystemTreeElement leaf in leavesReturn.Values) {
                SystemTreeElement parent = leaf.Parent;

                if (!aux_return_parent.ContainsKey(parent.Id)) {
                    aux_return_parent.Add(parent.Id, new List<SystemTreeElement>());
                }

                List<SystemTreeElement> aux_list = aux_return_parent[parent.Id];

                aux_list.Add(leaf);
            }

            // For each terminal the smaller sibling group is balanced, the return group on a tie;
            // for example, 3 supply siblings against 2 return siblings picks the return group.
            // Once BalanceSet marks either copy of a terminal Optimized, that terminal skips the
            // call, so each group is reduced at most once.
            foreach (SystemTreeElement Spleaf in leavesSupply.Values) {

                List<SystemTreeElement> list_child_of_same_terminal_supply = aux_supply_parent[Spleaf.Parent.Id];

                SystemTreeElement lReturn_terminal = leavesReturn[Spleaf.Id];
                List<SystemTreeElement> list_child_of_same_terminal_return = aux_return_parent[lReturn_terminal.Parent.Id];

                if (!Spleaf.Optimized && !lReturn_terminal.Optimized) {
                    if (list_child_of_same_terminal_supply.Count < list_child_of_same_terminal_return.Count) {
                        BalanceSet(list_child_of_same_terminal_supply);
                    }
                    else {
                        BalanceSet(list_child_of_same_terminal_return);
                    }
                }
            }
        }// fin balance system

        /// <summary>
        /// Moves the part of PressureDropB shared by a sibling group onto their parent: the
        /// smallest value is subtracted from every member and written as the parent's value.
        /// Example: 20, 8 and 5 become 15, 3 and 0, and the parent gets 5. The set must be
        /// non-empty, its members must share the parent of the first one, and the members and
        /// parent are expected to carry the PressureDropB parameter because Set is called on each
        /// lookup directly.
        /// </summary>
        private void BalanceSet(List<SystemTreeElement> set) {

            // Starting at Double.MaxValue lets the first member set the minimum; a member at 0
            // keeps the whole group unchanged and gives the parent 0.
            Double minPresureDrop = Double.MaxValue;
            SystemTreeElement parent = set[0].Parent;

            foreach (SystemTreeElement s in set) {
                if (s.PressureDropB < minPresureDrop) {
                    minPresureDrop = s.PressureDropB;
                }
            }

            foreach (SystemTreeElement SupplyLeaf in set) {
                Parameter pSupplyLeaf = ParameterUtils.GetParameter(SupplyLeaf.Element, SystemGlobalParameters.PressureDropB_ParameterName);
                SupplyLeaf.PressureDropB = SupplyLeaf.PressureDropB - minPresureDrop;
                pSupplyLeaf.Set(SupplyLeaf.PressureDropB);
                // Marking members Optimized is what lets the grouping loop in BalanceSystem2 skip
                // the other terminals of this group.
                SupplyLeaf.Optimized = true;
            }


            Parameter pParent = ParameterUtils.GetParameter(parent.Element, SystemGlobalParameters.PressureDropB_ParameterName);

            // The parent receives the shared part and is flagged Balanced; its Optimized flag is
            // left as it was.
            parent.Balanced = true;
            parent.PressureDropB = minPresureDrop;

            pParent.Set(minPresureDrop);

        }


        // variables para el equilibrado desde arriba
        Autodesk.Revit.UI.UIApplication _uiApp;
        /// <summary>
        /// These Revit handles are set only by the constructor that takes a UIApplication; with the
        /// other constructors they stay null, and UpdatePressureDropForDuctFitting then returns
        /// without computing anything.
        /// </summary>
        Autodesk.Revit.ApplicationServices.Application _applicationServices;
        Autodesk.Revit.Creation.Application _appCreation;
        Autodesk.Revit.UI.UIDocument _uidoc;

        // Diccionario que recupera las terminales para poder recorrer los bloques secundarios que cuelgan de este
        // el cual, una vez usado y equilibrado este sub-bloque, se borrar de esta lista
        Dictionary<ElementId, SystemTreeElement> leavesSupply;
        /// <summary>
        /// Leaf maps keyed by element id: BuildTree adds each accepted element and removes it once
        /// it gains a child, so only childless elements remain. The same id in both maps identifies
        /// one terminal seen from supply and from return, which BalanceSystem2, SetLeavesBalanced
        /// and GetSectionPressureDrop rely on.
        /// </summary>
        Dictionary<ElementId, SystemTreeElement> leavesReturn;

        /// <summary>
        /// Prepares both trees for balancing in a fixed order: walk supply and return from their
        /// start elements, splice out elements without a PressureDropB parameter, then compute for
        /// each remaining balancing element the line drop up to the next one. All lists and maps
        /// are replaced, so results of any earlier call on this instance are discarded.
        /// </summary>
        public void BuildBalancingTrees(Element eSupply, Element eReturn) {

            elementsSupply = new List<SystemTreeElement>();
            elementsReturn = new List<SystemTreeElement>();

            leavesSupply = new Dictionary<ElementId, SystemTreeElement>();
            leavesReturn = new Dictionary<ElementId, SystemTreeElement>();

            List<ElementId> visitedSupply = new List<ElementId>();

            teSupply = new SystemTreeElement(eSupply);
            teReturn = new SystemTreeElement(eReturn);

            BuildTree(new TreeWalkDirection(TreeWalkDirection.Direction.Supply), teSupply, visitedSupply, elementsSupply, leavesSupply);
            // Clearing the shared visited list lets the return walk accept elements already seen
            // on the supply walk, such as a terminal that sits on both sides; without it those
            // elements would be rejected as visited.
            visitedSupply.Clear();
            BuildTree(new TreeWalkDirection(TreeWalkDirection.Direction.Return), teReturn, visitedSupply, elementsReturn, leavesReturn);

            // ahora que tenemos arboles de los bloques que hay que equilibrar, debemos detectar que parte ya esta equilibrada
            // para ello buscamos el flujo de impulsion y retorno hasta llegar a la criba o arqueta
            BuildBalancingTree(elementsSupply); // s ->r -> balanced
            BuildBalancingTree(elementsReturn); // esta llamada solo elimina del arbol aquellos que estan fuera del sector ya equilibrado.

            // The stop flag makes each line drop end before the next downstream element that
            // carries PressureDropB, so each balancing element only counts the losses of its own
            // section.
            SetLineDropBalanced(elementsSupply, new TreeWalkDirection(TreeWalkDirection.Direction.Supply));
            SetLineDropBalanced(elementsReturn, new TreeWalkDirection(TreeWalkDirection.Direction.Return));
        }

        /// <summary>
        /// For every element that has a PressureDropB parameter, builds a fresh single-path chain
        /// from it in the given direction, computes the chain's losses with stop set, and copies
        /// the resulting TotalLineDrop back onto the tree node. Elements without the parameter keep
        /// whatever TotalLineDrop they had.
        /// </summary>
        public void SetLineDropBalanced(List<SystemTreeElement> elements, TreeWalkDirection direction) {

            foreach (SystemTreeElement te in elements) {

                Parameter pSupplyLeaf = ParameterUtils.GetParameter(te.Element, SystemGlobalParameters.PressureDropB_ParameterName);

                if (pSupplyLeaf != null) {
                    SystemTreeElement te_new = BuildLine(te.Element, direction);

                    if (direction.WalkDirection == TreeWalkDirection.Direction.Supply) {
                        CalculateSupplyLine(te_new, true);
                    }
                    else {
                        CalculateReturnLine(te_new, true);
                    }

                    te.TotalLineDrop = te_new.TotalLineDrop;
                }
            }
        }

        /// <summary>
        /// Runs up to 10 rounds, each balancing the supply tree and then the return tree, and stops
        /// after the first round in which both report success. The non-short-circuit &amp; means
        /// the return pass runs even when the supply pass fails; after 10 rounds it returns without
        /// signalling anything, keeping whatever was set.
        /// </summary>
        public void BalanceSystem() {
            Boolean balanced = false;

            for (int i = 0; i < 10 && !balanced; i++) {
                balanced = BalanceSystem(teSupply, new TreeWalkDirection(TreeWalkDirection.Direction.Supply));
                balanced = balanced & BalanceSystem(teReturn, new TreeWalkDirection(TreeWalkDirection.Direction.Return));
            }
        }

        /// <summary>
        /// Balances bottom-up: unbalanced children are processed first, and only when all of them
        /// succeed are this node's children compared. Each child's branch loss is its PressureDrop
        /// plus TotalLineDrop plus the section drop from GetSectionPressureDrop, and every child
        /// gets PressureDropB equal to the largest branch loss minus its own. Example: branch
        /// losses 12 and 9 give 0 and 3. Returning false leaves the rest for the next round of the
        /// outer loop.
        /// </summary>
        private Boolean BalanceSystem(SystemTreeElement tree, TreeWalkDirection direction) {
            Boolean childrenBalanced = true;

            // equilibramos desde abajo hacia arriba
            foreach (SystemTreeElement e in tree.Childs) {
                // An already balanced child is skipped, and the remaining children are still
                // visited.
                if (e.Balanced) {
                    continue;
                }

                // Using & rather than && keeps recursing into the remaining children even after
                // one has failed, so each round makes as much progress as it can.
                childrenBalanced = childrenBalanced & BalanceSystem(e, direction);
            }
            // El ultimo nivel es el que viene de la criba por lo que lo separamos y
            // requerimos que todos los lineas (excepto las de extremo solidarias al radiador) 
            // se exigen (x+1) veces dentro del sector para equilibrar
            if (!childrenBalanced) {
                return childrenBalanced;
            }

            // With zero or one child there is nothing to compare, so the child is simply marked
            // balanced, together with its leaf entries in both maps, and the node reports success.
            if (tree.Childs.Count < 2) {
                foreach (SystemTreeElement c in tree.Childs) {
                    c.Balanced = true;
                    SetLeavesBalanced(c);
                }
                return true;
            }

            double maxPreasureDrop = 0;
            ElementId eId = null;

            foreach (SystemTreeElement c in tree.Childs) {
                GetSectionResult result = GetSectionPressureDrop(c, direction);
                double branchDrop = c.PressureDrop + c.TotalLineDrop + result.sectionDrop;

                // All branches must end at the same element, the first unbalanced one or the top
                // reached on the way back; if two children report different ids the node reports
                // failure before any value is written.
                if (eId == null) {
                    eId = result.lastId;
                }
                else if (eId != result.lastId) {
                    return false;
                }

                if (branchDrop > maxPreasureDrop) {
                    maxPreasureDrop = branchDrop;
                }
            }

            // The section drop is computed again for each child here; each child is expected to
            // carry the PressureDropB parameter, since Set is called on the lookup directly.
            foreach (SystemTreeElement c in tree.Childs) {
                GetSectionResult result = GetSectionPressureDrop(c, direction);
                double branchDrop = c.PressureDrop + c.TotalLineDrop + result.sectionDrop;
                Parameter ps = ParameterUtils.GetParameter(c.Element, SystemGlobalParameters.PressureDropB_ParameterName);
                ps.Set(maxPreasureDrop - branchDrop);
                c.PressureDropB = maxPreasureDrop - branchDrop;

                c.Balanced = true;
                SetLeavesBalanced(c);
            }

            return true;
        }

        /// <summary>
        /// Marks the leaf entries with the given id in both the supply and return maps, so the
        /// terminal counts as balanced when seen from either tree; ids that are not leaves are
        /// ignored.
        /// </summary>
        private void SetLeavesBalanced(SystemTreeElement e) {
            if (leavesSupply.ContainsKey(e.Id)) {
                leavesSupply[e.Id].Balanced = true;
            }
            if (leavesReturn.ContainsKey(e.Id)) {
                leavesReturn[e.Id].Balanced = true;
            }
        }


        /// <summary>
        ///  Función recursiva que recorre el arbol hacia abajo buscando el siguiente elemento a equilibrar.
        ///  Para ello deve de ser un descendiente sin equilibrar.
        ///  Si el descendiente no esta equilibrado se devuelve el camino de perdida de presion hasta el siguiente balanceador,
        ///  el elementId (un criba) y la perdida de presion del trozo de arbol que se esta comparando.
        ///  En este caso esperamos perdida de presion de 0 ya que los descendiente debes de estar equilibrados, pero el recorrido se realiza
        ///  por modularidad.
        /// </summary>
        /// <param name="e">El nodo a partir del cual queremos evaluar la rama</param>
        /// <param name="direction"></param>
        /// <returns></returns>
        private GetSectionResult GetSectionPressureDrop(SystemTreeElement e, TreeWalkDirection direction) {

            SystemTreeElement helperLeave = e;
            Double result = 0;


            while (helperLeave.Childs.Count > 0) {
                helperLeave = helperLeave.Childs[0];

                // Recorremos recursivamente el camino de linea
                result += helperLeave.TotalLineDrop;
                // The stopping node's line drop is included but its own fitting drop is not.
                if (!helperLeave.Balanced) {
                    return new GetSectionResult(helperLeave.Id, result);
                }
                // Recorremos recursivamente el camino de fittings
                result += helperLeave.TotalPressureDrop;
            }
            if (direction.WalkDirection == TreeWalkDirection.Direction.Supply) {
                helperLeave = leavesReturn[helperLeave.Id];
            }
            else {
                helperLeave = leavesSupply[helperLeave.Id];
            }

            // Only the line drop of the opposite leaf is added, so the terminal's own fitting loss
            // is counted once, on the way down when it is balanced.
            result += helperLeave.TotalLineDrop;

            helperLeave = helperLeave.Parent; // Esto no tendria que ser un null, ya que el nodo inical se puso como padre y deberia de volver a dar al final de la recursiva

            // If every ancestor is balanced the walk climbs past the root, and the root's id is
            // returned with the full sum.
            SystemTreeElement lastValidHelperLeave = helperLeave;
            while (helperLeave != null) {
                result += helperLeave.TotalLineDrop;
                if (!helperLeave.Balanced) {
                    return new GetSectionResult(helperLeave.Id, result);
                }
                result += helperLeave.TotalPressureDrop;
                lastValidHelperLeave = helperLeave;
                helperLeave = helperLeave.Parent; // Esto no tendria que ser un null, ya que el nodo inical se puso como padre y deberia de volver a dar al final de la recursiva
            }

            return new GetSectionResult(lastValidHelperLeave.Id, result);
        }

        /// <summary>
        /// Pairs the id where a section walk stopped with the loss accumulated up to it;
        /// BalanceSystem compares the ids of sibling branches before using the losses.
        /// </summary>
        private class GetSectionResult {
            public ElementId lastId;
            public Double sectionDrop;

            public GetSectionResult(ElementId lastId, Double sectionDrop) {
                this.lastId = lastId;
                this.sectionDrop = sectionDrop;
            }
        }

        /// <summary>
        /// Reshapes the tree so only balancing elements remain: any element without a PressureDropB
        /// parameter that has both a parent and children is removed from its parent, and its
        /// children are added to that parent instead. Example: P to X to C1 and C2, with X lacking
        /// the parameter, becomes P to C1 and C2. Every element without the parameter, spliced or
        /// not, is marked Balanced; elements with the parameter are left unchanged.
        /// </summary>
        private void BuildBalancingTree(List<SystemTreeElement> elements) {

            // Busco en los elementos a crear su arbol de balanceo aquellos que solo tengan un hijo y este equilibrado
            // Parent puede ser nulo

            foreach (SystemTreeElement tElement in elements) {

                Parameter p = ParameterUtils.GetParameter(tElement.Element, SystemGlobalParameters.PressureDropB_ParameterName);
                // Roots and childless elements without the parameter are only marked balanced, as
                // there is either no parent to receive children or nothing to move.
                if (p == null) {

                    // Cosidera como parent para elementos que esten en medio de la red, a un sector de un equilibrador
                    // lo primero que hay que hacer es cambiarle el parent.

                    if (tElement.Parent != null && tElement.Childs.Count != 0) {
                        tElement.Parent.RemoveChild(tElement);
                        foreach (SystemTreeElement tChild in tElement.Childs) {
                            tElement.Parent.AddChild(tChild);
                        }
                    }

                    tElement.Balanced = true;
                    continue;

                }// fin del if de sector balanceado

            } // fin de bulce de añadido de des-equilibrados.
        }

        /// <summary>
        /// Directional depth-first walk used for the balancing trees. An element is rejected when
        /// already visited, when its classification text is non-empty and lacks the direction text,
        /// or when it has no connector manager; otherwise it goes into elements and leaves, and the
        /// walk follows non-reference piping connectors with the direction's outgoing flow to
        /// linked connectors with the incoming flow. A child is attached only if its own walk
        /// accepts it, and the parent then leaves the leaf map.
        /// </summary>
        private bool BuildTree(TreeWalkDirection d, SystemTreeElement e, List<ElementId> visited, List<SystemTreeElement> elements, Dictionary<ElementId, SystemTreeElement> leaves) {
            if (visited.Contains(e.Id)) {
                return false;
            }

            // comprobamos antes de nada que x lo menos el elemento de arranque es de la dirección correcta

            Parameter p = ParameterUtils.GetParameter(e.Element, (BuiltInParameter)mep_ids.E_RBSSystemClassification);
            if (p != null) {
                string pd = p.AsString();
                // A null or empty classification passes, so elements with an unset classification
                // still join the tree.
                if (!string.IsNullOrEmpty(pd) && pd.IndexOf(d.GetDirection()) < 0) {
                    return false;
                    // Hemos comprobado que no es una linea de nuestro retorno o impulsión
                }
            }

            ConnectorManager cm = null;
            // The element is marked visited before the connector manager test, so an element
            // rejected there is not offered again through another path.
            visited.Add(e.Id);

            if (e.Element is MEPCurve) {
                // tramo lineal
                MEPCurve l = (MEPCurve)e.Element;
                cm = l.ConnectorManager;
            }
            if (e.Element is FamilyInstance) {
                FamilyInstance f = (FamilyInstance)e.Element;
                cm = f.MEPModel.ConnectorManager;
            }

            if (cm == null) {
                return false;
            }

            GetElementsPreasureDrop(d, e, cm);

            elements.Add(e);
            // The visited check above keeps the id from already being a key, so Add does not throw
            // here.
            leaves.Add(e.Id, e);

            foreach (Connector c in cm.Connectors) {
                if (c.ConnectorType == ConnectorType.Reference) { continue; }
                if (c.Domain != Domain.DomainPiping) { continue; }
                if (c.Direction != d.GetFlowOut()) { continue; }

                foreach (Connector cr in c.AllRefs) {
                    if (cr.ConnectorType == ConnectorType.Reference) { continue; }
                    if (cr.Direction != d.GetFlowIn()) { continue; }

                    SystemTreeElement teNew = new SystemTreeElement(cr.Owner);
                    bool valid = BuildTree(d, teNew, visited, elements, leaves);
                    if (valid) {
                        e.AddChild(teNew);
                        // Remove runs for every accepted child; after the first one the key is
                        // gone and the call does nothing.
                        leaves.Remove(e.Id);
                    }

                }
            }
            return true;
        }

        #region systemTree

        /// <summary>
        /// Convenience overload that starts from the connector's owner with design-point mode off.
        /// </summary>
        public SystemTreeElement BuildLineTree(Connector conectorToGoFrom, bool SelectOnlyInModel = false) {
            Element eSystem = conectorToGoFrom.Owner;
            return BuildLineTree(eSystem, conectorToGoFrom, SelectOnlyInModel);
        }
        /// <summary>
        /// Undirected walk from a chosen connector: sets the system type from the start element,
        /// records that connector's origin as OUT for the start element in elementConnectors, and
        /// for a pipe or duct curve records every other connector origin as IN. After the tree is
        /// built, line drops are computed unless only a selection or a design point is wanted.
        /// Because Add is used, starting twice from the same element on one instance throws, as its
        /// key is already present.
        /// </summary>
        public SystemTreeElement BuildLineTree(Element eSystem, Connector conectorToGoFrom, bool SelectOnlyInModel = false, bool DesingPointMode = false) {
            SetSystemTypeEnumeration(eSystem);


            List<ElementId> visited = new List<ElementId>();
            Dictionary<ElementId, SystemTreeElement> leaves = new Dictionary<ElementId, SystemTreeElement>();
            SystemTreeElement e = new SystemTreeElement(eSystem);
            List<SystemTreeElement> elements = new List<SystemTreeElement>();

            elementConnectors.Add(eSystem.Id.IntegerValue, new Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection>());
            elementConnectors[eSystem.Id.IntegerValue].Add(conectorToGoFrom.Origin, SystemTypeEnumeration.ConnectorFlowDirection.OUT);

            if (eSystem is MEPCurve) {
                ConnectorManager cm = ((MEPCurve)eSystem).ConnectorManager;
                if (cm != null) {
                    foreach (Connector c in cm.Connectors) {
                        // The 0.001 distance test excludes the start connector itself, and the
                        // origin check avoids adding a second entry for an origin already
                        // recorded.
                        if (((c.Origin.DistanceTo(conectorToGoFrom.Origin) > 0.001)) && (elementConnectors.ContainsKey(eSystem.Id.IntegerValue)) && !elementConnectors[eSystem.Id.IntegerValue].ContainsKey(c.Origin)) {
                            elementConnectors[eSystem.Id.IntegerValue].Add(c.Origin, SystemTypeEnumeration.ConnectorFlowDirection.IN);
                        }
                    }
                }
            }

            BuildSystemTree(conectorToGoFrom, e, visited, elements, leaves, true);

            if (!SelectOnlyInModel && !DesingPointMode) {
                SetLineDrop(elements);
            }

            return e;
        }

        /// <summary>
        /// Builds the connector-driven tree: the validation event may veto the element, which must
        /// carry a system classification parameter with any value and a connector manager. On first
        /// arrival, the owner of the arriving connector gets its entry in elementConnectors, the
        /// arriving connector as OUT and the others as IN, which BuildLine later uses to orient
        /// chains. For a curve with more than two connectors, tap points are numbered by distance
        /// so children can carry an order number, and links are then followed from the appropriate
        /// connectors.
        /// </summary>
        private bool BuildSystemTree(Connector connectorToGoFrom, SystemTreeElement e, List<ElementId> visited, List<SystemTreeElement> elements, Dictionary<ElementId, SystemTreeElement> leaves, bool firstConnector) {
            //Antes de nada chequeamos toda la información del elemento para comprobar que deberíamos de seguir contando con él en nuestro arbol
            //Inmediatemente advertimos del elemento en el nodo en el caso de que lo sea.
            if (ElementValidationEvent != null) {
                // The veto runs before the visited test, so a cancelled element is not marked
                // visited and may be offered again through another connector.
                CancelEventArgs args = new CancelEventArgs(false);
                ElementValidationEvent(e, args);
                if (args.Cancel)
                    return false;
            }

            if (visited.Contains(e.Id)) {
                return false;
            }

            // comprobamos antes de nada que x lo menos el elemento de arranque es de la dirección correcta
            Parameter p = ParameterUtils.GetParameter(e.Element, (BuiltInParameter)mep_ids.E_RBSSystemClassification);
            if (p == null) {
                return false;
                // Aqui no hay parametro MEP_PARAM_SYSTEM_CLASSIFICATION:-1140325 por lo que no es un elemento de instalación y, por tanto, 
                // no se puede seguir, ya que no sabemos con seguridad x ahi se ha llegado
            }

            ConnectorManager cm = null;
            visited.Add(e.Id);

            if (e.Element is MEPCurve) {
                // tramo lineal
                MEPCurve l = (MEPCurve)e.Element;
                cm = l.ConnectorManager;
            }
            if (e.Element is FamilyInstance) {
                FamilyInstance f = (FamilyInstance)e.Element;
                cm = f.MEPModel.ConnectorManager;
            }

            if (cm == null) {
                return false;
            }

            // The start element already has an entry from BuildLineTree, so this branch only fills
            // entries for elements reached later in the walk.
            if (!elementConnectors.ContainsKey(connectorToGoFrom.Owner.Id.IntegerValue) && cm != null) {
                ///* Si es el primer elemento añadimos los elementos que tiene ya que el IN no estaba ni el OUT
                elementConnectors.Add(connectorToGoFrom.Owner.Id.IntegerValue, new Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection>());
                elementConnectors[connectorToGoFrom.Owner.Id.IntegerValue].Add(connectorToGoFrom.Origin, SystemTypeEnumeration.ConnectorFlowDirection.OUT);

                foreach (Connector c in cm.Connectors) {
                    if (((c.Origin.DistanceTo(connectorToGoFrom.Origin) > 0.001)) && (elementConnectors.ContainsKey(connectorToGoFrom.Owner.Id.IntegerValue)) && !elementConnectors[connectorToGoFrom.Owner.Id.IntegerValue].ContainsKey(c.Origin)) {
                        elementConnectors[connectorToGoFrom.Owner.Id.IntegerValue].Add(c.Origin, SystemTypeEnumeration.ConnectorFlowDirection.IN);
                    }
                }
            }

            Parameter ppDrop = ParameterUtils.GetParameter(e.Element, SystemGlobalParameters.PressureDrop_ParameterName);
            if (ppDrop != null) { e.PressureDrop = ppDrop.AsDouble(); }

            elements.Add(e);
            leaves.Add(e.Id, e);
            
            Dictionary<int, List<XYZ>> orderedOrigins = null;

            try {
                // For a curve with taps, every connector is projected onto the curve and measured
                // from a base point; those strictly between 0.001 and the curve length are sorted
                // by distance and grouped when distances differ by under 0.0001, with groups
                // numbered from 1. Example: distances a 1.0, b 2.5, c 2.5 and d 4.0 give 1 for a,
                // 2 for b and c, and 3 for d. Any exception is swallowed, leaving orderedOrigins
                // as far as it got.
                if (e.Element is MEPCurve && cm != null) {
                    if (cm.Connectors.Size > 2) {
                        MEPCurve mep = (MEPCurve)e.Element;

                        Curve cMep = ((LocationCurve)mep.Location).Curve;

                        double meplenght = cMep.Length;

                        Dictionary<XYZ, double> connectorsCurveProjections = new Dictionary<XYZ, double>();
                        XYZ basePointToMeasure = connectorToGoFrom.Origin;
                        // On the start element the base point moves to the connector lying at
                        // least one curve length from the start connector, so numbering runs from
                        // the far end of the curve.
                        if(firstConnector)
                            foreach (Connector conn in cm.Connectors) {
                                if ((meplenght - conn.Origin.DistanceTo(connectorToGoFrom.Origin)) < 0.0001) {
                                    basePointToMeasure = conn.Origin;
                                }
                            }

                        foreach (Connector c in cm.Connectors) {
                            XYZ xYZProjectionConnectorScale = ProjectionUtils.GetPointProjectedPerpendicular(cMep as Line, c.Origin);
                            if (xYZProjectionConnectorScale.DistanceTo(basePointToMeasure) > 0.001 && xYZProjectionConnectorScale.DistanceTo(basePointToMeasure) < meplenght)
                                connectorsCurveProjections.Add(c.Origin, xYZProjectionConnectorScale.DistanceTo(basePointToMeasure));

                        }
                        if (connectorsCurveProjections != null && connectorsCurveProjections.Count > 0) {
                            orderedOrigins = new Dictionary<int, List<XYZ>>();
                            var orderedDictionary = connectorsCurveProjections.OrderBy(k => k.Value).ToDictionary(k => k.Key,kv=> kv.Value);
                            List<XYZ> originsAlreadyInserted = new List<XYZ>();
                            int i = 1;
                            foreach (KeyValuePair<XYZ, double> originA in orderedDictionary) {
                                // CheckIfIsInserted stops a point already placed in an earlier
                                // group from starting or joining another group.
                                if (!CheckIfIsInserted(originA.Key, originsAlreadyInserted)) {
                                    List<XYZ> auxXYZList = new List<XYZ>();
                                    auxXYZList.Add(originA.Key);
                                    originsAlreadyInserted.Add(originA.Key);
                                    foreach (KeyValuePair<XYZ, double> originB in orderedDictionary) {
                                        if (!CheckIfIsInserted(originB.Key, auxXYZList) && !CheckIfIsInserted(originB.Key, originsAlreadyInserted) && Math.Abs(originA.Value - originB.Value) < 0.0001) {
                                            auxXYZList.Add(originB.Key);
                                            originsAlreadyInserted.Add(originB.Key);
                                        }
                                    }
                                    orderedOrigins.Add(i, auxXYZList);
                                    i += 1;
                                }
                            }
                        }

                    }


                }
            }
            catch {
            }

            // Only the start element first follows its other connectors: those farther than 0.001
            // from the start connector and closer than the curve length, such as taps along a
            // pipe. For a family instance mepLenght stays 0, so no connector can pass the upper
            // bound and this loop adds nothing.
            if (firstConnector) {
                
                double mepLenght = 0;
                if (e.Element is MEPCurve) {
                    MEPCurve mep = (MEPCurve)e.Element;
                    LocationCurve c_mepCurve = mep.Location as LocationCurve;
                    mepLenght = c_mepCurve.Curve.Length;
                }

                foreach (Connector c in cm.Connectors) {
                    if (firstConnector && ((c.Origin.DistanceTo(connectorToGoFrom.Origin) > 0.001) && (c.Origin.DistanceTo(connectorToGoFrom.Origin) < mepLenght))) {
                        if (c.ConnectorType == ConnectorType.Reference) { continue; }
                        if (c.Domain == Domain.DomainPiping || c.Domain == Domain.DomainHvac) {
                            foreach (Connector cr in c.AllRefs) {
                                if (cr.ConnectorType == ConnectorType.Reference) { continue; }

                                SystemTreeElement teNew = new SystemTreeElement(cr.Owner);
                                bool valid = BuildSystemTree(cr, teNew, visited, elements, leaves, false);
                                if (valid) {
                                    if (orderedOrigins != null) {
                                        SetAdditionalInfoForTreeElement(c, ref teNew, orderedOrigins);
                                    }

                                    e.AddChild(teNew);
                                    leaves.Remove(e.Id);
                                }

                            }
                        }
                    }
                }
            }


            // Non-start elements follow every connector; a link back to the parent is rejected by
            // the visited test. The start element follows only its start connector here and stops
            // after the first such connector in the piping or HVAC domain.
            foreach (Connector c in cm.Connectors) {

                if (!firstConnector || (c.Origin.DistanceTo(connectorToGoFrom.Origin) <= 0.001)) {
                    if (c.ConnectorType == ConnectorType.Reference) { continue; }

                    if (c.Domain == Domain.DomainPiping || c.Domain == Domain.DomainHvac) {
                        foreach (Connector cr in c.AllRefs) {
                            if (cr.ConnectorType == ConnectorType.Reference) { continue; }

                            SystemTreeElement teNew = new SystemTreeElement(cr.Owner);
                            bool valid = BuildSystemTree(cr, teNew, visited, elements, leaves, false);
                            if (valid) {
                                if (orderedOrigins != null) {
                                    SetAdditionalInfoForTreeElement(c, ref teNew, orderedOrigins);
                                }
                                e.AddChild(teNew);
                                leaves.Remove(e.Id);
                            }

                        }
                        if (firstConnector) {
                            break;
                        }
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Tags a child reached through connector c with the number of the group whose point lies
        /// within 0.001 of c's origin and marks it as directly connected to the curve; if several
        /// points match, the last group checked wins, and with no match the child is left
        /// untouched. Exceptions are swallowed.
        /// </summary>
        public void SetAdditionalInfoForTreeElement(Connector c, ref SystemTreeElement child, Dictionary<int, List<XYZ>> orderedOrigins) {
            try {
                foreach (KeyValuePair<int, List<XYZ>> kv in orderedOrigins) {
                    if (kv.Value != null) {
                        foreach (XYZ xyz in kv.Value) {
                            if (xyz.DistanceTo(c.Origin) < 0.001) {
                                child.directConnectionToPipe = true;
                                child.orderNumber = kv.Key;
                            }
                        }
                    }
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Fills TotalLineDrop for each element from a chain built with the connector-based
        /// BuildLine, which relies on the IN and OUT entries BuildLineTree recorded. Elements whose
        /// chain found neither connector are skipped, and every chain is summed with the supply
        /// calculation and stop off, so the sum runs to the end of the chain.
        /// </summary>
        public void SetLineDrop(List<SystemTreeElement> elements) {
            foreach (SystemTreeElement tElement in elements) {
                SystemTreeElement te = BuildLine(tElement.Element);
                if (te.ConnectorIn == null && te.ConnectorOut == null) { continue; }

                CalculateSupplyLine(te,false);
                tElement.TotalLineDrop = te.TotalLineDrop;
            }
        }

        /// <summary>
        /// Points count as the same when their GetHashCode values match; the loop keeps going after
        /// a match, which does not change the result.
        /// </summary>
        private bool CheckIfIsInserted(XYZ origin, List<XYZ> alreadyInserted) {
            bool alreadyExists = false;
            foreach (XYZ originAlreadyInserted in alreadyInserted) {
                if (originAlreadyInserted.GetHashCode() == origin.GetHashCode()) {
                    alreadyExists = true;
                }
            }

            return alreadyExists;
        }

        /// <summary>
        /// Starts a new chain with its own visited list, so separate calls do not affect each
        /// other's walk.
        /// </summary>
        public SystemTreeElement BuildLine(Element eSystem) {
            List<ElementId> visited = new List<ElementId>();
            SystemTreeElement e = new SystemTreeElement(eSystem);
            BuildLine(e, visited);
            return e;
        }

        /// <summary>
        /// Follows a single path of elements through the IN and OUT entries of elementConnectors:
        /// an element is used only if it has an entry and a non-null classification string, then
        /// its PressureDrop and velocity are read, velocity from the pipe parameter or else the
        /// duct air velocity. From each of its connectors recorded IN, it moves to linked
        /// connectors recorded OUT on their own owners and recurses, attaching each accepted
        /// element as a child.
        /// </summary>
        private bool BuildLine(SystemTreeElement e, List<ElementId> visited) {
            if (visited.Contains(e.Id)) {
                return false;
            }
            if (!elementConnectors.ContainsKey(e.Id.IntegerValue)) {
                return false;
            }
            // comprobamos antes de nada que x lo menos el elemento de arranque es de la dirección correcta
            var p = ParameterUtils.GetParameter(e.Element, (BuiltInParameter)mep_ids.E_RBSSystemClassification);
            if (p == null) {
                return false;
            }
            string d = p.AsString();
            if (d == null) {
                return false;
            }

            ConnectorManager cm = null;
            visited.Add(e.Id);
            if (e.Element is MEPCurve) {
                // tramo lineal
                MEPCurve l = (MEPCurve)e.Element;
                cm = l.ConnectorManager;
            }
            if (e.Element is FamilyInstance) {
                FamilyInstance f = (FamilyInstance)e.Element;
                cm = f.MEPModel.ConnectorManager;
            }

            if (cm == null) {
                return false;
            }

            Parameter pp = ParameterUtils.GetParameter(e.Element, SystemGlobalParameters.PressureDrop_ParameterName);
            if (pp != null) { e.PressureDrop = pp.AsDouble(); }

            pp = ParameterUtils.GetParameter(e.Element, (BuiltInParameter)mep_ids.RBS_VELOCITY);
            if (pp == null) {
                pp = ParameterUtils.GetParameter(e.Element, (BuiltInParameter)mep_ids.RBS_CALCULATED_AIR_FINAL_VELOCITY_PARAM);
            }
            if (pp != null) { e.Velocity = pp.AsDouble(); }

            foreach (Connector c in cm.Connectors) {
                if (c.ConnectorType == ConnectorType.Reference) { continue; }
                // c belongs to e, whose entry was checked above, so this lookup finds a key;
                // connectors whose origin was not recorded are ignored.
                if (!ContainsOrigin(c, elementConnectors[c.Owner.Id.IntegerValue])) { continue; }

                if (c.Domain == Domain.DomainPiping || c.Domain == Domain.DomainHvac) {
                    if (GetConnectorsDirection(c, elementConnectors[c.Owner.Id.IntegerValue]) == SystemTypeEnumeration.ConnectorFlowDirection.IN) {


                        if (GetConnectorsDirection(c, elementConnectors[c.Owner.Id.IntegerValue]) == SystemTypeEnumeration.ConnectorFlowDirection.IN) {
                            e.ConnectorIn = c;
                        }
                        else {
                            e.ConnectorOut = c;
                        }

                        foreach (Connector cr in c.AllRefs) {
                            if (cr.ConnectorType == ConnectorType.Reference) { continue; }
                            // A linked element with no entry, or a link whose origin was not
                            // recorded, is not followed; only connectors recorded OUT lead onward.
                            if (!elementConnectors.ContainsKey(cr.Owner.Id.IntegerValue) || !ContainsOrigin(cr, elementConnectors[cr.Owner.Id.IntegerValue])) { continue; }
                            if (cr.Domain != Domain.DomainPiping && cr.Domain != Domain.DomainHvac) { continue; }
                            if (GetConnectorsDirection(cr, elementConnectors[cr.Owner.Id.IntegerValue]) != SystemTypeEnumeration.ConnectorFlowDirection.OUT) { continue; }

                            SystemTreeElement teNew = new SystemTreeElement(cr.Owner);
                            
                            // Esto es necesario para asegurar la direccion del trazado en caso de una instalacion rota
                            if (GetConnectorsDirection(cr, elementConnectors[cr.Owner.Id.IntegerValue]) == SystemTypeEnumeration.ConnectorFlowDirection.OUT) {
                                teNew.ConnectorOut = cr;                                
                            }
                            else {
                                teNew.ConnectorIn = cr;
                            }

                            if (teNew.ConnectorOut != null) {
                                if (BuildLine(teNew, visited)) {
                                    e.AddChild(teNew);
                                }
                            }
                            else
                                if (teNew.ConnectorIn != null) {
                                if (BuildLine(teNew, visited)) {
                                    e.AddChild(teNew);
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True when any recorded origin lies within 0.0001 of the connector's origin, using the
        /// same lookup as GetConnectorsDirection.
        /// </summary>
        private bool ContainsOrigin(Connector c, Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection> cElementConnectors) {
            SystemTypeEnumeration.ConnectorFlowDirection iteration = GetConnectorsDirection(c, cElementConnectors);


            if (iteration == SystemTypeEnumeration.ConnectorFlowDirection.NONE)
                return false;

            return true;
        }

        /// <summary>
        /// Linear scan returning the direction of the first recorded origin within 0.0001 of the
        /// connector, or NONE when no origin is that close.
        /// </summary>
        private SystemTypeEnumeration.ConnectorFlowDirection GetConnectorsDirection(Connector c, Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection> cElementConnectors) {

            foreach (KeyValuePair<XYZ, SystemTypeEnumeration.ConnectorFlowDirection> kOrd in cElementConnectors) {
                if (kOrd.Key.DistanceTo(c.Origin) < 0.0001) {
                    return kOrd.Value;
                }
            }
            return SystemTypeEnumeration.ConnectorFlowDirection.NONE;
        }

        /// <summary>
        /// Fills losses along a chain from the root down: a node without velocity takes its
        /// parent's, a node whose PressureDrop is still 0 gets a fitting loss from the pipe or duct
        /// calculation matching the detected system type, and the first child is handled
        /// recursively before UpdateTotalLineDrop sums the node's descendants. Handling the child
        /// first is what makes its computed drop available to that sum. With system type Other no
        /// fitting loss is computed.
        /// </summary>
        public void CalculateSupplyLine(SystemTreeElement te, bool stop) {
            if (te.Velocity == 0 && te.Parent != null) {
                te.Velocity = te.Parent.Velocity;
            }

            if (te.PressureDrop == 0) {
                if (_systemTypeEnum == SystemTypeEnumeration.SystemType.Pipes) {
                    UpdatePressureDrop(te);
                }
                else if (_systemTypeEnum == SystemTypeEnumeration.SystemType.Ducts) {
                    UpdatePressureDropForDuctFitting(te);
                }

            }

            if (te.Childs.Count > 0) {
                CalculateSupplyLine(te.Childs[0], stop);
            }

            UpdateTotalLineDrop(te, stop);
        }

        /// <summary>
        /// Same as the supply pass, except that a node without velocity looks down its first-child
        /// chain for the nearest nonzero velocity; if none is found the search ends at the last
        /// node, which also has 0, so the node keeps 0.
        /// </summary>
        public void CalculateReturnLine(SystemTreeElement te, bool stop) {
            if (te.Velocity == 0) {

                SystemTreeElement helper = te;
                while (helper.Velocity == 0) {
                    if (helper.Childs.Count > 0) {
                        helper = helper.Childs[0];
                    }
                    else {
                        break;
                    }
                }
                te.Velocity = helper.Velocity;
            }

            if (te.PressureDrop == 0) {
                if (_systemTypeEnum == SystemTypeEnumeration.SystemType.Pipes) {
                    UpdatePressureDrop(te);
                }
                else if (_systemTypeEnum == SystemTypeEnumeration.SystemType.Ducts) {
                    UpdatePressureDropForDuctFitting(te);
                }

            }

            if (te.Childs.Count > 0) {
                CalculateReturnLine(te.Childs[0], stop);
            }

            UpdateTotalLineDrop(te, stop);
        }
        
        /// <summary>
        /// Sums the PressureDrop of the descendants along the first-child chain, excluding te
        /// itself. With stop set, the sum ends before the first descendant carrying PressureDropB.
        /// Example: te to A (2) to B (3, has the parameter) to C (4) gives 9 without stop and 2
        /// with it.
        /// </summary>
        public void UpdateTotalLineDrop(SystemTreeElement te, bool stop) {
            SystemTreeElement leaf = te;
            double result = 0;
            Parameter p;
            while (leaf.Childs.Count > 0) {
                leaf = leaf.Childs[0];
                if (stop)
                    if (leaf.Element != null && (p = ParameterUtils.GetParameter(leaf.Element, SystemGlobalParameters.PressureDropB_ParameterName)) != null) {
                        break;
                    }

                result += leaf.PressureDrop;
            }
            te.TotalLineDrop = result;
        }

        public Boolean calculatePreasuseDrop = true;
        public Boolean calculateFittingsPreasureDrop = true;

        /// <summary>
        /// Leaves the Revit handles null, so duct fitting losses are not computed by an instance
        /// created this way.
        /// </summary>
        public SystemManager() {
        }

        /// <summary>
        /// Takes the active document from the application and keeps the handles; uiApp must have an
        /// active document, as ActiveUIDocument.Document is read directly.
        /// </summary>
        public SystemManager(Autodesk.Revit.UI.UIApplication uiApp) {
            _uiApp = uiApp;
            _uidoc = new Autodesk.Revit.UI.UIDocument(uiApp.ActiveUIDocument.Document);
            _appCreation = uiApp.ActiveUIDocument.Document.Application.Create;
            _applicationServices = _uidoc.Application.Application;
        }

        public SystemManager(Boolean calculatePreasuseDrop, Boolean calculateFittingsPreasureDrop) {
            this.calculatePreasuseDrop = calculatePreasuseDrop;
            this.calculateFittingsPreasureDrop = calculateFittingsPreasureDrop;
        }

        /// <summary>
        /// Computes a pipe fitting's loss from a loss coefficient K and the node's velocity. It
        /// needs both connectors and a family instance whose MEP model is a mechanical fitting; K
        /// is chosen by part type, elbow from the diameter to centre radius ratio, transition from
        /// the connector diameters, tee from connector counts and angles, and any other part type
        /// keeps K at 0 and so gives a 0 drop. The result is converted from Pascals to API units
        /// and stored in PressureDrop.
        /// </summary>
        public void UpdatePressureDrop(SystemTreeElement te) {
            FamilyInstance fi = te.Element as FamilyInstance;
            if (te.ConnectorIn == null || te.ConnectorOut == null) {
                return;
            }

            if (fi == null)
                return;

            MechanicalFitting mf = fi.MEPModel as MechanicalFitting;
            if (mf == null)
                return;

            PipingSystem pSystem;

            // ConnectorIn is non-null here, so the system comes from it; the cast gives null when
            // the connector has no piping system, which selects the density-free formula below.
            if (te.ConnectorIn != null) pSystem = te.ConnectorIn.MEPSystem as PipingSystem;
            else
                pSystem = te.ConnectorOut.MEPSystem as PipingSystem;

            Double PreasureDropStandard = 0;
            if (mf.PartType == PartType.Elbow) {

                Parameter pCR = ParameterUtils.GetParameter(fi, SystemGlobalParameters.CenterRadius_ParameterName);
                Parameter pdiameter = ParameterUtils.GetParameter(fi, SystemGlobalParameters.NominalDiameter_ParameterName);
                if (pCR != null && pdiameter != null) {
                    // The ratio is nominal diameter over centre radius times 10, truncated to an
                    // int. Example: diameter 0.1 and radius 0.2 give 5, so K is 1; exactly 7 meets
                    // both of the first two tests and the later assignment leaves 0.35; 30 gives
                    // 0.15.
                    int ratio = (int)((pdiameter.AsDouble() / pCR.AsDouble()) * 10);
                    if (ratio <= 7) {
                        PreasureDropStandard = 1;
                    }
                    if (ratio >= 7 && ratio < 15) {
                        PreasureDropStandard = 0.35;
                    }
                    if (ratio >= 15 && ratio < 25) {
                        PreasureDropStandard = 0.20;
                    }
                    if (ratio >= 25) {
                        PreasureDropStandard = 0.15;
                    }
                }
                else {
                    // Without either parameter the elbow uses K 0.7.
                    PreasureDropStandard = 0.7;
                }
            }

            if (mf.PartType == PartType.Transition) {
                // K is 0.5 when the ConnectorOut diameter is smaller than the ConnectorIn
                // diameter, and 1 otherwise, equal diameters included.
                double inDiameter = GetDiameter(te.ConnectorOut);
                double outDiameter = GetDiameter(te.ConnectorIn);
                if (inDiameter < outDiameter)
                    PreasureDropStandard = 0.5;
                else
                    PreasureDropStandard = 1;
            }

            if (mf.PartType == PartType.Tee) {

                int inCount = 0;
                int outCount = 0;
                // Angles are scaled by 100 and truncated, so an angle of about 1.5708 radians
                // becomes 157 and a zero angle 0; only these two values, combined with the counts
                // of in and out piping connectors, select a coefficient, and any other combination
                // keeps K at 0.
                int angulIn = (int)(te.ConnectorIn.Angle * 100);
                int angulOut = (int)(te.ConnectorOut.Angle * 100);
                Parameter pCR = ParameterUtils.GetParameter(fi, SystemGlobalParameters.CenterRadius_ParameterName);
                Parameter pdiameter = ParameterUtils.GetParameter(fi, SystemGlobalParameters.NominalDiameter_ParameterName);

                foreach (Connector c in mf.ConnectorManager.Connectors) {
                    if (c.Domain == Domain.DomainPiping) {
                        if (c.Direction == FlowDirectionType.In) {
                            inCount++;
                        }

                        if (c.Direction == FlowDirectionType.Out) {
                            outCount++;
                        }
                    }
                }


                // Two coefficient tables are used depending on whether the fitting exposes both
                // the centre radius and nominal diameter parameters; the second table also covers
                // two in and one out at 0 and 157, and one in and two out at 157 and 0.
                if (pCR != null && pdiameter != null) {
                    if (inCount == 1 && outCount == 2 && angulIn == 0 && angulOut == 157) {
                        PreasureDropStandard = 1.9;
                    }
                    if (inCount == 2 && outCount == 1 && angulIn == 157 && angulOut == 0) {
                        PreasureDropStandard = 0.4;
                    }
                    if (inCount == 1 && outCount == 2 && angulIn == 0 && angulOut == 0) {
                        PreasureDropStandard = 0.3;
                    }
                    if (inCount == 2 && outCount == 1 && angulIn == 0 && angulOut == 0) {
                        PreasureDropStandard = 0.2;
                    }

                }
                else {

                    if (inCount == 1 && outCount == 2 && angulIn == 0 && angulOut == 157) {
                        PreasureDropStandard = 1.3;
                    }
                    if (inCount == 2 && outCount == 1 && angulIn == 157 && angulOut == 0) {
                        PreasureDropStandard = 0.9;
                    }
                    if (inCount == 1 && outCount == 2 && angulIn == 0 && angulOut == 0) {
                        PreasureDropStandard = 0.3;
                    }
                    if (inCount == 2 && outCount == 1 && angulIn == 0 && angulOut == 0) {
                        PreasureDropStandard = 0.6;
                    }
                    if (inCount == 2 && outCount == 1 && angulIn == 0 && angulOut == 157) {
                        PreasureDropStandard = 3;
                    }
                    if (inCount == 1 && outCount == 2 && angulIn == 157 && angulOut == 0) {
                        PreasureDropStandard = 1.5;
                    }

                }
            }

            Parameter pDensity = null;
            if (pSystem != null)
                pDensity = ParameterUtils.GetParameter(pSystem, (BuiltInParameter)mep_ids.RBS_PIPING_FLUID_DENSITY);

            Double DensityReal = 0;
            // Density is read only from a piping system and only when stored as a double; a failed
            // conversion also gives 0, and a density of 0 makes the piping-system formula return
            // 0.
            if (pDensity != null && pDensity.StorageType == StorageType.Double) {
                DensityReal = pDensity.AsDouble();

            }


            try {
                DensityReal = MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, DensityReal);
            }
            catch {
                DensityReal = 0;
            }
            //KG/M3;
            double PreasureDropReal = 0;
            double VelocityReal = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS_PER_SECOND, te.Velocity);
            //m/s
            if (pSystem != null) {
                // Operator order makes this K times velocity squared, divided by 2, times density.
                // Example: K 0.35, 2 m/s and 1000 kg/m3 give 0.35 × 4 / 2 × 1000 = 700 Pa.
                PreasureDropReal = PreasureDropStandard * Math.Pow(VelocityReal, 2) / 2 * DensityReal;
            }
            else {
                double g = 9.8;
                // Without a piping system the density-free form is used. Example: K 1 and 1 m/s
                // give 1 / 19.6 × 9807, about 500.4 Pa.
                PreasureDropReal = PreasureDropStandard * Math.Pow(VelocityReal, 2) / (2 * g) * 9807;
            }
            te.PressureDrop = MyUnit.CovertToAPI(PreasureDropReal, DisplayUnitType.DUT_PASCALS);
        }

        /// <summary>
        /// Duct counterpart of UpdatePressureDrop: it needs both connectors, an instance built with
        /// a UIApplication and a mechanical fitting, then dispatches by part type to the elbow,
        /// transition or tee calculation. Each calculation runs in its own try block, so a failure
        /// leaves PressureDrop as it was, and other part types are left untouched.
        /// </summary>
        public void UpdatePressureDropForDuctFitting(SystemTreeElement te) {

            FamilyInstance fi = te.Element as FamilyInstance;
            if (te.ConnectorIn == null || te.ConnectorOut == null || _uiApp == null)
                return;
            {

                if (fi == null)
                    return;

                MechanicalFitting mf = fi.MEPModel as MechanicalFitting;

                if (mf == null)
                    return;

                MechanicalSystem mSystem;

                if (te.ConnectorIn != null) mSystem = te.ConnectorIn.MEPSystem as MechanicalSystem;
                else mSystem = te.ConnectorOut.MEPSystem as MechanicalSystem;

                double g = 9.8;

                if (mf.PartType == PartType.Elbow) {
                    try {
                        CalculatePreasureDropForElbow(te, g);
                    }
                    catch {
                    }
                }

                if (mf.PartType == PartType.Transition) {
                    try {
                        CalculatePreasureDropForTransition(te, g);
                    }
                    catch {
                    }
                }

                if (mf.PartType == PartType.Tee) {
                    try {
                        CalculatePreasureDropForTee(mf, te, te.ConnectorIn, te.ConnectorOut, g);
                    }
                    catch {
                    }
                }

            }
        }


        /// <summary>
        /// Estimates the bend radius from geometry: lines along each connector's BasisX, five units
        /// long and made unbound, are intersected, and the radius is the distance from the
        /// intersection to the inlet origin, or 0 when there is none. The coefficient is 0.2758
        /// over the square of radius divided by outlet diameter, scaled by the inlet connector
        /// angle relative to a right angle. Example: radius equal to the diameter and a right angle
        /// give k 0.2758.
        /// </summary>
        private void CalculatePreasureDropForElbow(SystemTreeElement te, double g) {
            //https://www.engineeringtoolbox.com/bends-friction-factors-d_622.html

            XYZ insideXYZ = te.ConnectorIn.CoordinateSystem.BasisX;
            XYZ outsideXYZ = te.ConnectorOut.CoordinateSystem.BasisX;
            if (insideXYZ != null && outsideXYZ != null) {
                XYZ insidePoint = te.ConnectorIn.CoordinateSystem.Origin + 5 * (insideXYZ);
                XYZ outsidePoint = te.ConnectorOut.CoordinateSystem.Origin + 5 * (-outsideXYZ);

                Autodesk.Revit.DB.Line inLine = LineUtils.NewLineBound(insidePoint, te.ConnectorIn.CoordinateSystem.Origin);
                Autodesk.Revit.DB.Line outLine = LineUtils.NewLineBound(outsidePoint, te.ConnectorOut.CoordinateSystem.Origin);
                inLine = LineUtils.MakeLineUnbound(inLine);
                outLine = LineUtils.MakeLineUnbound(outLine);
                XYZ intesectionPoint = IntersectionUtils.GetLinesIntersectionPoint(inLine, outLine);
                double radio = 0;
                if (intesectionPoint != null)
                    radio = intesectionPoint.DistanceTo(te.ConnectorIn.CoordinateSystem.Origin);

                double diameterInConnector = GetDiameter(te.ConnectorIn);
                double diameterOutConnector = GetDiameter(te.ConnectorOut);

                double dRelationWidthTheCenterLine = radio / diameterOutConnector;
                double f = 0.2758 / Math.Pow(dRelationWidthTheCenterLine, 2);
                double k = f * te.ConnectorIn.Angle / (Math.PI / 2);


                double velocityReal = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS_PER_SECOND, te.Velocity);

                double preasureDropReal = k * Math.Pow(velocityReal, 2) / (2 * g) * 9807;

                te.PressureDrop = MyUnit.CovertToAPI(preasureDropReal, DisplayUnitType.DUT_PASCALS);
            }
        }

        /// <summary>
        /// Finds a velocity near a connector: the owner's pipe velocity, else its duct air
        /// velocity; when that is below 0.001 it follows each linked connector on a different
        /// element that counts as outgoing, judged by Revit flow direction when elementConnectors
        /// is empty and by a recorded OUT entry otherwise, and recurses from it. The first value
        /// above 0.001 is returned; an exception ends the search with the value found so far.
        /// </summary>
        private double GetVelocityFromAnyNearestElementToInConnector(Connector connector) {
            double vel = 0;
            try {
                if (connector.Owner != null) {
                    Parameter p = ParameterUtils.GetParameter(connector.Owner, (BuiltInParameter)mep_ids.RBS_VELOCITY);
                    if (p == null) {
                        p = ParameterUtils.GetParameter(connector.Owner, (BuiltInParameter)mep_ids.RBS_CALCULATED_AIR_FINAL_VELOCITY_PARAM);
                    }

                    if (p != null) {
                        vel = p.AsDouble();
                    }

                    if (vel < 0.001 && connector.AllRefs != null && connector.AllRefs.Size > 0) {
                        foreach (Connector c in connector.AllRefs) {
                            if (c.Owner != null) {
                                if (c.Owner.Id.IntegerValue != connector.Owner.Id.IntegerValue) {
                                    Connector cOut = null;
                                    if (elementConnectors == null || (elementConnectors != null && elementConnectors.Count == 0)) {
                                        if (c.Direction == Autodesk.Revit.DB.FlowDirectionType.Out) {
                                            cOut = c;
                                        }
                                    }
                                    else {
                                        if (elementConnectors != null && elementConnectors.Count > 0 && elementConnectors.ContainsKey(c.Owner.Id.IntegerValue) && ContainsOrigin(c, elementConnectors[c.Owner.Id.IntegerValue]) && GetConnectorsDirection(c, elementConnectors[c.Owner.Id.IntegerValue]) == SystemTypeEnumeration.ConnectorFlowDirection.OUT) {
                                            cOut = c;
                                        }
                                    }

                                    if (cOut != null) {
                                        vel = GetVelocityFromAnyNearestElementToInConnector(c);
                                        if (vel > 0.001) {
                                            return vel;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch {
            }
            return vel;
        }

        /// <summary>
        /// Walks up the parents and returns the first positive velocity, or 0 when the root is
        /// reached without one.
        /// </summary>
        private double GetVelocityFromNearesParent(SystemTreeElement te) {
            double vel = 0;
            if (te.Velocity > 0) {
                return te.Velocity;
            }
            else {
                if (te != null && te.Parent != null)
                    vel = GetVelocityFromNearesParent(te.Parent);
            }
            return vel;
        }

        /// <summary>
        /// Depth-first search of the children in order, returning the first positive velocity
        /// found, or 0.
        /// </summary>
        private double GetVelocityFromNearesChild(SystemTreeElement te) {
            double vel = 0;
            if (te.Velocity > 0) {
                return te.Velocity;
            }
            else {
                if (te != null && te.Childs != null && te.Childs.Count > 0) {
                    foreach (var child in te.Childs) {
                        vel = GetVelocityFromNearesChild(child);
                        if (vel > 0)
                            break;
                    }
                }
            }
            return vel;
        }

        /// <summary>
        /// Transition loss from the ratio of upstream to downstream velocity: inlet velocity comes
        /// from the nearest ancestor or, failing that, from connected elements, and outlet velocity
        /// from the first child's subtree; when either is 0 the drop is left unchanged. The
        /// half-angle is the arctangent of the radius change over the connector distance, kept at a
        /// right angle when the radius change is at most 0.001. Example: diameters 0.3 and 0.2 over
        /// 0.5 give atan(0.1), about 0.0997 rad. The drop itself uses the node's own velocity.
        /// </summary>
        private void CalculatePreasureDropForTransition(SystemTreeElement te, double g) {

            if (te.ConnectorIn != null && te.ConnectorOut != null) {

                int dId = te.Id.IntegerValue;

                double diameterInConnector = GetDiameter(te.ConnectorIn);
                double diameterOutConnector = GetDiameter(te.ConnectorOut);

                double angle = Math.PI / 2;

                double distance = te.ConnectorIn.Origin.DistanceTo(te.ConnectorOut.Origin);
                double r = Math.Abs((diameterInConnector - diameterOutConnector) / 2);

                if (r > 0.001)
                    angle = Math.Atan(r / distance);


                double coeficiente = 0;

                double velocityAtConnectorIn = 0;
                double velocityAtConnectorOut = 0;
                double preasureDrop = 0;
                velocityAtConnectorIn = GetVelocityFromNearesParent(te);

                if (velocityAtConnectorIn < 0.0001) {
                    velocityAtConnectorIn = GetVelocityFromAnyNearestElementToInConnector(te.ConnectorIn);
                }

                if (te.Childs != null && te.Childs.Count > 0) {
                    velocityAtConnectorOut = GetVelocityFromNearesChild(te.Childs[0]);
                }

                if (velocityAtConnectorIn > 0 && velocityAtConnectorOut > 0) {
                    double velocityRatio = velocityAtConnectorIn / velocityAtConnectorOut;

                    // At a right angle a logarithmic fit in the ratio is used, otherwise a fit in
                    // log10 of the ratio and the angle; a ratio within 0.001 of 1 overrides both
                    // with 1.
                    if (Math.Abs(angle - Math.PI / 2) < 0.001) {
                        coeficiente = 0.415 * Math.Log(velocityRatio) - 0.0099;
                    }
                    else {
                        coeficiente = -0.58038182760732 * (Math.Pow(Math.Log10(velocityRatio), 2)) + 0.68996565826337 * Math.Log10(velocityRatio) - 0.0002862281611 * angle;
                    }

                    if (Math.Abs(velocityRatio - 1) < 0.001) {
                        coeficiente = 1;
                    }

                    double velocityReal = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS_PER_SECOND, te.Velocity);

                    double preasureDropReal = coeficiente * Math.Pow(velocityReal, 2) / (2 * g) * 9807;

                    te.PressureDrop = MyUnit.CovertToAPI(preasureDropReal, DisplayUnitType.DUT_PASCALS);
                }
            }

        }

        /// <summary>
        /// Tee loss uses K 1 when the fitting has one incoming and two outgoing HVAC or piping
        /// connectors, or two incoming and one outgoing, and K 0 for any other count.
        /// </summary>
        private void CalculatePreasureDropForTee(MechanicalFitting mf, SystemTreeElement te, Connector inC, Connector outC, double g) {


            int supplyCounter = 0;
            int returnCounter = 0;

            double angulIn = te.ConnectorIn.Angle;
            double angulOut = te.ConnectorOut.Angle;

            foreach (Connector c in mf.ConnectorManager.Connectors) {
                if (c.Domain == Domain.DomainHvac || c.Domain == Domain.DomainPiping) {
                    if (c.Direction == FlowDirectionType.In) {
                        supplyCounter++;
                    }

                    if (c.Direction == FlowDirectionType.Out) {
                        returnCounter++;
                    }
                }
            }

            double PreasureDropStandard = 0;
            if (supplyCounter == 1 && returnCounter == 2) {
                PreasureDropStandard = 1;
            }
            else
                if (supplyCounter == 2 && returnCounter == 1) {
                PreasureDropStandard = 1;
            }

            // This result is passed through the same unit conversions used by the elbow and
            // transition calculations.
            double velocityReal = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS_PER_SECOND, te.Velocity);

            double preasureDropReal = PreasureDropStandard * Math.Pow(velocityReal, 2) / (2 * g) * 9807;

            te.PressureDrop = MyUnit.CovertToAPI(preasureDropReal, DisplayUnitType.DUT_PASCALS);
        }

        /// <summary>
        /// Chooses the fitting formula for later line calculations from the start element's
        /// category: duct, flex duct and placeholder duct give Ducts, the matching pipe categories
        /// give Pipes. Other categories leave the previous value in place, so it carries over from
        /// an earlier call on this instance; an exception, such as a missing category, sets Other.
        /// </summary>
        private void SetSystemTypeEnumeration(Element eSystem) {
            try {
                //Terminales aire acondicionado
                if (eSystem.Category.Id.IntegerValue == ((int)BuiltInCategory.OST_DuctCurves) || eSystem.Category.Id.IntegerValue == ((int)BuiltInCategory.OST_FlexDuctCurves) || eSystem.Category.Id.IntegerValue == ((int)BuiltInCategory.OST_PlaceHolderDucts)) {
                    _systemTypeEnum = SystemTypeEnumeration.SystemType.Ducts;
                }
                else
                    if (eSystem.Category.Id.IntegerValue == ((int)BuiltInCategory.OST_PipeCurves) || eSystem.Category.Id.IntegerValue == ((int)BuiltInCategory.OST_FlexPipeCurves) || eSystem.Category.Id.IntegerValue == ((int)BuiltInCategory.OST_PlaceHolderPipes)) {
                    _systemTypeEnum = SystemTypeEnumeration.SystemType.Pipes;
                }
            }
            catch {
                _systemTypeEnum = SystemTypeEnumeration.SystemType.Other;
            }
        }

        /// <summary>
        /// Other is the default; with it CalculateSupplyLine and CalculateReturnLine compute no
        /// fitting losses.
        /// </summary>
        private SystemTypeEnumeration.SystemType _systemTypeEnum = SystemTypeEnumeration.SystemType.Other;


        /// <summary>
        /// Sets an element's PressureDrop from the model: the pipe pressure-drop parameter, else
        /// the duct static one, is taken unless the element is a pipe, duct, cable tray or conduit
        /// fitting, whose losses are left to the fitting calculations. Terminals, equipment,
        /// accessories, fixtures and sprinklers first take the drop of their first non-reference
        /// connector with the direction's incoming flow, and a parameter value found earlier is
        /// applied afterwards.
        /// </summary>
        private static void GetElementsPreasureDrop(TreeWalkDirection d, SystemTreeElement e, ConnectorManager cm) {

            Parameter p = null;
            try {
                p = ParameterUtils.GetParameter(e.Element, (BuiltInParameter)mep_ids.RBS_PRESSURE_DROP_PARAM);
                if (p == null) {
                    p = ParameterUtils.GetParameter(e.Element, (BuiltInParameter)mep_ids.RBS_DUCT_STATIC_PRESSURE_DROP_PARAM);
                }

            }
            catch {
                p = null;
            }

            HashSet<int> fittingCategories = new HashSet<int>();
            fittingCategories.Add((int)BuiltInCategory.OST_PipeFitting);
            fittingCategories.Add((int)BuiltInCategory.OST_DuctFitting);
            fittingCategories.Add((int)BuiltInCategory.OST_CableTrayFitting);
            fittingCategories.Add((int)BuiltInCategory.OST_ConduitFitting);

            if (e.Element != null && e.Element.Category != null && e.Element.Category.Id != null && fittingCategories.Contains(e.Element.Category.Id.IntegerValue)) {
                p = null;
            }


            // en el caso de que sea una caldera o un elemento de la lista con que pintas el conector, buscamos esa perdida
            HashSet<int> connectorDropCategories = new HashSet<int>();
            connectorDropCategories.Add((int)BuiltInCategory.OST_DuctTerminal);
            connectorDropCategories.Add((int)BuiltInCategory.OST_MechanicalEquipment);
            connectorDropCategories.Add((int)BuiltInCategory.OST_DuctAccessory);
            connectorDropCategories.Add((int)BuiltInCategory.OST_PipeAccessory);
            connectorDropCategories.Add((int)BuiltInCategory.OST_PlumbingFixtures);
            connectorDropCategories.Add((int)BuiltInCategory.OST_Sprinklers);
            try {
                if (e.Element != null && e.Element.Category != null && e.Element.Category.Id != null && connectorDropCategories.Contains(e.Element.Category.Id.IntegerValue)) {
                    foreach (Connector c in cm.Connectors) {
                        if (c != null) {
                            if (c.ConnectorType != ConnectorType.Reference && c.Direction == d.GetFlowIn()) {
                                e.PressureDrop = c.PressureDrop;
                                break;
                            }
                        }
                    }
                }
            }
            catch {
            }

            // Because this runs last, a parameter value wins over a connector value, and when
            // neither is found PressureDrop is left as it was.
            if (p != null) {
                e.PressureDrop = p.AsDouble();
            }
        }

        /// <summary>
        /// Returns a size for a connector: twice the radius for round, an equivalent diameter for
        /// rectangular and oval, and 0 for other shapes or a null connector.
        /// </summary>
        public static Double GetDiameter(Connector c) {
            if (c != null) {
                if (c.Shape == ConnectorProfileType.Round) {
                    return c.Radius * 2;
                }
                if (c.Shape == ConnectorProfileType.Rectangular) {
                    Double res = 0;
                    GetEquivalentDiameterRec(c.Width, c.Height, ref res);
                    return res;
                }
                if (c.Shape == ConnectorProfileType.Oval) {
                    Double res = 0;
                    GetEquivalentDiameterOval(c.Width, c.Height, ref res);
                    return res;
                }
            }
            return 0;
        }

        /// <summary>
        /// Rectangular equivalent diameter 1.3 (wh)^0.625 / (w+h)^0.25. Example: 0.4 by 0.2 gives
        /// 1.3 × 0.2063 / 0.8801, about 0.305, in the same length unit as the inputs.
        /// </summary>
        public static void GetEquivalentDiameterRec(double w, double h, ref double eqD) {
            try {
                eqD = 1.3 * (Math.Pow((w * h), 0.625) / Math.Pow((w + h), 0.25));
            }
            catch {
                eqD = 0;
            }
        }

        /// <summary>
        /// Oval equivalent diameter from the cross-section area πwh/4 and a perimeter approximated
        /// from the root-mean-square of the half-axes, as 1.55 A^0.625 / P^0.2.
        /// </summary>
        public static void GetEquivalentDiameterOval(double w, double h, ref double eqD) {
            try {
                double periferia = 2 * Math.PI * Math.Pow(0.5 * (Math.Pow(w / 2, 2) + Math.Pow(h / 2, 2)), 0.5);
                double areaTransversal = Math.PI * w * h / 4;
                eqD = 1.55 * (Math.Pow(areaTransversal, 0.625) / Math.Pow(periferia, 0.2));
            }
            catch {
                eqD = 0;
            }
        }

        /// <summary>
        /// Pre-order collection: the node is added before its children, and a node without an
        /// element is skipped while its children are still visited.
        /// </summary>
        public void CollectElements(List<NordeMex.ElementExtentions.ElementInfoCS> elements, SystemTreeElement e) {
            if (e.Element != null)
                elements.Add(new NordeMex.ElementExtentions.ElementInfoCS(e.Element, true));

            foreach (SystemTreeElement te in e.Childs) {
                CollectElements(elements, te);
            }
        }

        /// <summary>
        /// Directional variant: the classification check is switched on for the whole walk only if
        /// the start element's classification mentions the supply or return direction text, so a
        /// start element with neither lets elements of any classification join. Line drops in the
        /// given direction follow unless only a selection or a design point is wanted.
        /// elementConnectors is not used by this path.
        /// </summary>
        public SystemTreeElement BuildLineTree(Element eSystem, TreeWalkDirection.Direction direction, bool SelectOnlyInModel, bool DesignPointMode = false) {
            List<ElementId> visited = new List<ElementId>();
            Dictionary<ElementId, SystemTreeElement> leaves = new Dictionary<ElementId, SystemTreeElement>();
            SystemTreeElement e = new SystemTreeElement(eSystem);
            List<SystemTreeElement> elements = new List<SystemTreeElement>();
            Parameter pClasification = ParameterUtils.GetParameter(eSystem, (BuiltInParameter)mep_ids.E_RBSSystemClassification);

            SetSystemTypeEnumeration(eSystem);

            bool direccionSystemClasification = false;
            if (pClasification != null && pClasification.AsString() != null) {
                if (pClasification.AsString().IndexOf(SystemGlobalParameters.returnDirection) >= 0 || pClasification.AsString().IndexOf(SystemGlobalParameters.supplyDirection) >= 0) {
                    direccionSystemClasification = true;
                }
            }

            BuildSystemTree(new TreeWalkDirection(direction), e, visited, elements, leaves, direccionSystemClasification);

            if (!SelectOnlyInModel && !DesignPointMode) {
                SetLineDrop(elements, new TreeWalkDirection(direction));
            }

            return e;
        }


        /// <summary>
        /// Like BuildTree but accepting HVAC connectors as well; with the check on, an empty
        /// classification is rejected too, unlike in BuildTree.
        /// </summary>
        private bool BuildSystemTree(TreeWalkDirection d, SystemTreeElement e, List<ElementId> visited, List<SystemTreeElement> elements, Dictionary<ElementId, SystemTreeElement> leaves, bool checkSystemClasification) {
            if (visited.Contains(e.Id)) { return false; }

            // comprobamos antes de nada que x lo menos el elemento de arranque es de la dirección correcta
            Parameter p = ParameterUtils.GetParameter(e.Element, (BuiltInParameter)mep_ids.E_RBSSystemClassification);
            if (p == null) {
                return false;
            }

            string pd = "";
            // With the check off, the classification value is ignored and only the parameter's
            // presence matters.
            if (checkSystemClasification) {
                pd = p.AsString();
                if (string.IsNullOrEmpty(pd) || (!string.IsNullOrEmpty(pd) && pd.IndexOf(d.GetDirection()) < 0)) { return false; }
            }

            ConnectorManager cm = null;
            visited.Add(e.Id);
            if (e.Element is MEPCurve) {
                // tramo lineal
                MEPCurve l = (MEPCurve)e.Element;
                cm = l.ConnectorManager;
            }
            if (e.Element is FamilyInstance) {
                FamilyInstance f = (FamilyInstance)e.Element;
                cm = f.MEPModel.ConnectorManager;
            }

            if (cm == null) { return false; }

            GetElementsPreasureDrop(d, e, cm);

            elements.Add(e);
            leaves.Add(e.Id, e);

            foreach (Connector c in cm.Connectors) {
                if (c.ConnectorType == ConnectorType.Reference) { continue; }
                if (c.Domain != Domain.DomainHvac && c.Domain != Domain.DomainPiping) { continue; }
                if (c.Direction != d.GetFlowOut()) { continue; }

                foreach (Connector cr in c.AllRefs) {
                    if (cr.ConnectorType == ConnectorType.Reference) { continue; }
                    if (cr.Direction != d.GetFlowIn()) { continue; }

                    SystemTreeElement teNew = new SystemTreeElement(cr.Owner);
                    bool valid = BuildSystemTree(d, teNew, visited, elements, leaves, checkSystemClasification);
                    if (valid) {
                        e.AddChild(teNew);
                        leaves.Remove(e.Id);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Recomputes TotalLineDrop for each element from a chain in the given direction, using the
        /// return calculation for return walks; stop is off, so each sum runs to the end of its
        /// chain, and elements where no connector was found keep their old value.
        /// </summary>
        public void SetLineDrop(List<SystemTreeElement> elements, TreeWalkDirection direction) {
            // antes de nada asignamos las perdidas a las lineas que solo tienen perdida de presion, ya que
            // en ciertos casos el nuevo setupTree no las detecta
            foreach (SystemTreeElement tElement in elements) {
                SystemTreeElement te = BuildLine(tElement.Element, direction);
                if (te.ConnectorIn == null && te.ConnectorOut == null) { continue; }
                if (direction.WalkDirection == TreeWalkDirection.Direction.Supply) {
                    CalculateSupplyLine(te,false);
                }
                else {
                    CalculateReturnLine(te,false);
                }

                tElement.TotalLineDrop = te.TotalLineDrop;
            }
        }

        public SystemTreeElement BuildLine(Element eSystem, TreeWalkDirection direction) {
            List<ElementId> visited = new List<ElementId>();
            SystemTreeElement e = new SystemTreeElement(eSystem);
            BuildLine(e, visited, direction);
            return e;
        }

        /// <summary>
        /// Builds a single-path chain: from each connector with the direction's incoming flow it
        /// moves to linked connectors with the outgoing flow and recurses. For supply the node's
        /// ConnectorIn and the child's ConnectorOut are set; for return the roles swap. Losses come
        /// from GetElementsPreasureDrop rather than from the pressure-drop parameter alone.
        /// </summary>
        private bool BuildLine(SystemTreeElement e, List<ElementId> visited, TreeWalkDirection direction) {
            if (visited.Contains(e.Id)) { return false; }

            // comprobamos antes de nada que x lo menos el elemento de arranque es de la dirección correcta
            Parameter p = ParameterUtils.GetParameter(e.Element, (BuiltInParameter)mep_ids.E_RBSSystemClassification);
            if (p == null) {
                return false;
            }
            string pd = p.AsString();
            if (!string.IsNullOrEmpty(pd) && pd.IndexOf(direction.GetDirection()) < 0) { return false; } // no debemos de seleccionar para hacer el calculo lineal aquellos elementos que sean de la dirección contraria.

            ConnectorManager cm = null;
            visited.Add(e.Id);
            if (e.Element is MEPCurve) {
                // tramo lineal
                MEPCurve l = (MEPCurve)e.Element;
                cm = l.ConnectorManager;
            }
            if (e.Element is FamilyInstance) {
                FamilyInstance f = (FamilyInstance)e.Element;
                cm = f.MEPModel.ConnectorManager;
            }

            if (cm == null) { return false; }

            GetElementsPreasureDrop(direction, e, cm);

            Parameter pv = ParameterUtils.GetParameter(e.Element, (BuiltInParameter)mep_ids.RBS_VELOCITY);
            if (pv == null) {
                pv = ParameterUtils.GetParameter(e.Element, (BuiltInParameter)mep_ids.RBS_CALCULATED_AIR_FINAL_VELOCITY_PARAM);
            }
            if (pv != null) { e.Velocity = pv.AsDouble(); }

            foreach (Connector c in cm.Connectors) {
                if (c.ConnectorType == ConnectorType.Reference) { continue; }
                if (c.Domain != Domain.DomainHvac && c.Domain != Domain.DomainPiping) { continue; }
                if (c.Direction != direction.GetFlowIn()) { continue; }

                if (direction.WalkDirection == TreeWalkDirection.Direction.Supply) {
                    e.ConnectorIn = c;
                }
                else {
                    e.ConnectorOut = c;
                }
                foreach (Connector cr in c.AllRefs) {
                    if (cr.ConnectorType == ConnectorType.Reference) { continue; }
                    if (cr.Domain != Domain.DomainPiping && cr.Domain != Domain.DomainHvac) { continue; }
                    if (cr.Direction != direction.GetFlowOut()) { continue; }

                    SystemTreeElement teNew = new SystemTreeElement(cr.Owner);
                    if (direction.WalkDirection == TreeWalkDirection.Direction.Supply) {
                        teNew.ConnectorOut = cr;
                    }
                    else {
                        teNew.ConnectorIn = cr;
                    }

                    if (BuildLine(teNew, visited, direction)) {
                        e.AddChild(teNew);
                    }
                }
            }
            return true;
        }

        #endregion
    }
}

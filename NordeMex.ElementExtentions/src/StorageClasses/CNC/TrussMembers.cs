/*
 * Builds and holds the CNC members of one Revit Truss, split into chords typed Beam and webs typed
 * Stud. CollectTrussMembers reads the truss's members, records the chord ids, wraps each member as
 * a CNCElement, and retypes the full list by matching instance ids. It then gathers the face-based
 * elements hosted on the truss whose "CNC Type" matches the export type. Finally it runs the
 * inherited connection collection for chords and then for webs. AddCalculatedMember copies results
 * into Chords or Webs, and GetCNCElementType answers Beam or Stud from the recorded chord ids.
 */
namespace NordeMex.ElementExtentions.StorageClasses.CNC
{
    using System;
    using System.Collections.Generic;
    using NordeMex.DebugUtilities;
    using NordeMex.ElementUtils;
    using NordeMex.ElementUtils.StorageClasses;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Mechanical;
    using Autodesk.Revit.DB.Structure;
    using System.Linq;
    using ElementExtentions.StorageClasses.CNC.DataClasses;

    /// <summary>
    /// Class that hold Calculated Truss Members CNCProperties 
    /// </summary>
    public class TrussMembers : CNCElementCollection
    {
        /// <summary>
        /// Of the constructors, only the one taking just a Truss also sets ParentElement to this
        /// truss.
        /// </summary>
        public Truss truss; //main host
        /// <summary>
        /// Gets all truss members created. 
        /// </summary>
        /// <value>
        /// The list of all truss member that is created for this class instance.
        /// </value>
        public List<TrussMember> AllTrussMembers
        {
            // Builds a new list on every read with chords first and webs after, so changes to the
            // returned list do not reach Chords or Webs.
            get
            {

                var all = new List<TrussMember>();
                if (this.Chords != null && this.Chords.Count > 0)
                    all.AddRange(this.Chords);
                if (this.Webs != null && this.Webs.Count > 0)
                    all.AddRange(this.Webs);
                return all;
            }
        }

        // list for different parameters of truss members
        public List<TrussMember> Chords = new List<TrussMember>();
        public List<TrussMember> Webs = new List<TrussMember>();
        /// <summary>
        /// Filled by CollectTrussMembers; GetCNCElementType returns Stud for any id not listed here.
        /// </summary>
        private List<int> chordsIds = new List<int>();

        public TrussMembers()
        {
        }

        public TrussMembers(Truss truss) : this()
        {
            this.truss = truss;
            ParentElement = this.truss;
        }

        /// <summary>
        /// Keeps the passed lists themselves rather than copies and leaves chordsIds empty, so
        /// until CollectTrussMembers runs GetCNCElementType answers Stud for every member.
        /// </summary>
        public TrussMembers(Truss truss, List<TrussMember> chords,
            List<TrussMember> webs):this()
        {
            this.truss = truss;
            this.Chords = chords;
            this.Webs = webs;
        }


        /// <summary>
        /// Collects the truss members.
        /// </summary>
        public void CollectTrussMembers()
        {
            // Does nothing when no truss is set.
            if (this.truss != null)
            {
                // sort different truss elements
                var allFramingElements = new List<FamilyInstance>();
                var allCollectedMembers = new List<FamilyInstance>();
                var allCollectedChords = new List<FamilyInstance>();
                var ids = new List<int>();
                var allCollectedWebs = new List<FamilyInstance>();

                TrussUtils.GetTrussMembers(truss, ref allFramingElements,
                    ref allCollectedMembers,
                    ref allCollectedChords, ref ids,
                    ref allCollectedWebs);
                // Stored so that GetCNCElementType can classify members by integer id later.
                this.chordsIds = ids;

                var memebersLocationCurvesAll = CncElementUtils.ExtractLocationCurvesForTrussMembers(allCollectedMembers,
                     CNCElementType.Undefined);
                var memebersLocationCurvesChords = CncElementUtils.ExtractLocationCurvesForTrussMembers(allCollectedChords,
                     CNCElementType.Beam);
                var memebersLocationCurvesWebs = CncElementUtils.ExtractLocationCurvesForTrussMembers(allCollectedWebs,
                     CNCElementType.Stud);

                // Members are matched to the chord and web lists by element id. A member found in
                // neither list keeps the Undefined type, and a chord match takes priority over a
                // web match.
                Predicate<CNCElement> isChord = x =>
                    memebersLocationCurvesChords.Any(y => y.InstanceElement.Id == x.InstanceElement.Id);
                Predicate<CNCElement> isWeb = x =>
                    memebersLocationCurvesWebs.Any(y => y.InstanceElement.Id == x.InstanceElement.Id);

                memebersLocationCurvesAll.ForEach(x =>
                {
                    if (isChord(x))
                    {
                        x.MemberType = CNCElementType.Beam;
                        return;
                    }
                    if (isWeb(x))
                    {
                        x.MemberType = CNCElementType.Stud;
                    }
                });

                // The hosted elements are gathered once and shared by both connection passes
                // below.
                var hostedElements = GetHostetFaceBasedElements(memebersLocationCurvesAll);

                // Chords are processed before webs, and an empty or null list skips its pass.
                if (memebersLocationCurvesChords != null && memebersLocationCurvesChords.Count > 0)
                {
                    this.CollectedConnectedMembersForFramingElements(hostedElements, memebersLocationCurvesAll,
                        memebersLocationCurvesChords, CNCElementType.Beam);
                }

                if (memebersLocationCurvesWebs != null && memebersLocationCurvesWebs.Count > 0)
                {
                    this.CollectedConnectedMembersForFramingElements(hostedElements, memebersLocationCurvesAll,
                        memebersLocationCurvesWebs, CNCElementType.Stud);
                }
            }
        }

        public override CNCElementType GetCNCElementType(CNCElement intersectingMember)
        {
            var foundType = CNCElementType.Stud;
            // Requires intersectingMember and its InstanceElement to be non-null.
            if (this.chordsIds.Contains(intersectingMember.InstanceElement.Id.IntegerValue))
            {
                foundType = CNCElementType.Beam;
            }
            return foundType;
        }

        /// <summary>
        /// Types other than Beam and Stud are dropped. Each stored member is a new TrussMember
        /// copied from member.
        /// </summary>
        public override void AddCalculatedMember(CNCElementType trussMemberType, CNCElement member)
        {
            if (trussMemberType == CNCElementType.Beam)
            {
                this.Chords.Add(new TrussMember(member));
            }
            else if (trussMemberType == CNCElementType.Stud)
            {
                this.Webs.Add(new TrussMember(member));
            }
        }

        /// <summary>
        /// Gets the hostet face based elements.
        /// </summary>
        /// <param name="memebersLocationCurvesAll">The memebers location curves all.</param>
        /// <returns></returns>
        private List<FamilyInstance> GetHostetFaceBasedElements(List<CNCElement> memebersLocationCurvesAll)
        {
            List<ElementId> pregHostedIds = null;
            try
            {
                // Only members with an element and a valid id are included. If building the list
                // throws, null is passed on instead.
                pregHostedIds = memebersLocationCurvesAll
                    .Where(m => m != null && m.InstanceElement != null && m.InstanceElement.Id != ElementId.InvalidElementId)
                    .Select(m => m.InstanceElement.Id).ToList();
            }
            catch
            {
                pregHostedIds = null;
            }



            var hosted = TrussUtils.GetFaceBasedHostedElements(_docHolder.CurrentProjectDocument,
                this.truss, pregHostedIds);
            // Removes the hosted elements whose type does not carry this export's CNC type.
            FilterOutElementsWidthDifferentCNCType(hosted);

            return hosted;
        }

        private void FilterOutElementsWidthDifferentCNCType(List<FamilyInstance> hosted)
        {
            try
            {
                // Keeps only elements whose symbol has a "CNC Type" string equal to
                // CncExportType's name. A null list is skipped, and any exception is swallowed.
                hosted?.RemoveAll(x => ParameterUtils.GetParameterValueString(x.Symbol, "CNC Type") != CncExportType.ToString());
            }
            catch
            {
                //ignored
            }
        }
    }
}

/*
 * Follows relations between elements of the default model: an element's level, a wall's hosted
 * inserts, a group's members and the group id set on them, and the lowest subcomponents of
 * instances that have none.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using NordeMex.ElementUtils;
using Xunit;

namespace Tests.ElementUtils
{
    public class RelationTests
    {
        [Fact]
        public void LevelsGroupsAndHostedInsertsAreFollowed()
        {
            var doc = Model.Open();
            Element near = doc.Get(10), far = doc.Get(11);
            var wall = new Wall { CategoryId = new ElementId(BuiltInCategory.OST_Walls) };
            // The level, the new wall and the host are set in one committed transaction, so the
            // lookups below read recorded changes.
            doc.Change(() =>
            {
                near.LevelId = new ElementId(100);
                doc.AddElement(wall);
                ((FamilyInstance)far).Host = wall;
            });

            Assert.Equal("Level 1", LevelUtils.Level(near).Name);
            // Element 11 is given no level, so the lookup gives null rather than throwing.
            Assert.Null(LevelUtils.Level(far));
            Assert.Equal(new[] { 11 }, HostUtils.GetInserts(wall).Select(e => e.Id.IntegerValue));

            var members = new ElementSet();
            members.Insert(near);
            members.Insert(far);
            Group group = null;
            doc.Change(() => group = GroupUtils.NewGroup(doc, members));
            Assert.Equal(new[] { 10, 11 }, GroupUtils.GetGroupElements(group).Select(e => e.Id.IntegerValue));
            // Grouping also writes the group's id onto each member.
            Assert.Equal(group.Id, near.GroupId);
        }

        [Fact]
        public void InstancesWithoutSubComponentsAreListedOnce()
        {
            var doc = Model.Open();
            var instances = new List<FamilyInstance> { (FamilyInstance)doc.Get(10), (FamilyInstance)doc.Get(11) };
            // An instance without subcomponents counts as its own lowest level, so each input
            // comes back once, in input order.
            Assert.Equal(new[] { 10, 11 }, SubComponentsUtils.GetAllLowestLevelSubcomonents(instances).Select(e => e.Id.IntegerValue));
        }
    }
}

/*
 * Exercises ElementFilter's static rules on plain ElementInfoCS and ElementFilterInfo values. The
 * rules covered are matching one element against filters, merging new filters into current ones,
 * and building a grouping tree from a field list. No host or form runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FenveRex.Extentions.ElementsFilter;
using NordeMex.ElementExtentions;
using Xunit;

namespace Tests.Extentions.Browse
{
    public class ElementFilterRulesTests
    {
        [Fact]
        public void AnIdFilterMatchesThatElementOnlyAndAnEmptyValueMatchesMissingData()
        {
            var door = new ElementInfoCS { Id = 300, Category = "Doors" };

            // An Id filter decides alone: Id 300 matches although its Category differs, and Id 301
            // fails although its Category matches.
            Assert.True(ElementFilter.MatchElement(door, new ElementFilterInfo { Id = "300", Category = "Walls" }));
            Assert.False(ElementFilter.MatchElement(door, new ElementFilterInfo { Id = "301", Category = "Doors" }));
            // emptyDataString in Level matches the door, whose Level is unset.
            Assert.True(ElementFilter.MatchElement(door, new ElementFilterInfo { Category = "Doors", Level = ElementFilter.emptyDataString }));
            // An empty array of filters matches nothing.
            Assert.False(ElementFilter.MatchElement(door, new ElementFilterInfo[0]));
        }

        [Fact]
        public void ExtendingAddsTheNewLevelsToEachCurrentFilterAndDropsConflictingPairs()
        {
            var current = new[] { new ElementFilterInfo { Document = "a.rvt", Category = "Doors" }, new ElementFilterInfo { Document = "b.rvt", Category = "Walls" } };

            // The new filter merges into each current one: a.rvt Doors gains Level 1, while b.rvt
            // Walls clashes on Category and is dropped.
            var extended = ElementFilter.ExtendFilters(new[] { new ElementFilterInfo { Category = "Doors", Level = "Level 1" } }, current).ToList();

            Assert.Equal(new[] { new ElementFilterInfo { Document = "a.rvt", Category = "Doors", Level = "Level 1" } }, extended);
        }

        [Fact]
        public void ExtendingKeepsTheNewValueWhereACurrentFilterLeavesThatLevelUnset()
        {
            var current = new[] { new ElementFilterInfo { Level = "Level 1" }, new ElementFilterInfo { Category = "Walls" } };

            // The new filter's unset Level leaves the current Level 1 in place; the Walls filter
            // clashes with Doors and is left out.
            var extended = ElementFilter.ExtendFilters(new[] { new ElementFilterInfo { Category = "Doors" } }, current).ToList();

            Assert.Equal(new[] { new ElementFilterInfo { Level = "Level 1", Category = "Doors" } }, extended);
        }

        [Fact]
        public void TwoBaseFiltersBuildTheTreeAndEachNodeKeepsOnlyTheFiltersItsElementsShare()
        {
            var baseFilters = new HashSet<ElementFilterInfo> { new ElementFilterInfo { Category = "Doors" }, new ElementFilterInfo { Category = "Walls" } };
            var catalog = new[] { new ElementInfoCS { Id = 300, Category = "Doors", Level = "Level 1" }, new ElementInfoCS { Id = 301, Category = "Walls", Level = "Level 1" } };
            var root = new TreeNode("All");

            // Level comes first in the field list, so the root gets a single Level 1 node, whose
            // tag leaves Category unset, with Doors and Walls below it. The names are sorted
            // because the base filters come from a HashSet.
            ElementFilter.FormFilterTree(root, ElementFilter.FormFilterList(new[] { "Level", "Category" }), catalog, baseFilters);

            var level = (ElementFilterInfo)root.Nodes.Cast<TreeNode>().Single().Tag;
            Assert.Equal("Level 1", level.Level);
            Assert.Null(level.Category);
            Assert.Equal(new[] { "Doors", "Walls" }, root.Nodes[0].Nodes.Cast<TreeNode>().Select(n => ((ElementFilterInfo)n.Tag).Category).OrderBy(c => c));
        }
    }
}

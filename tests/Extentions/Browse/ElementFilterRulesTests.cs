/*
 * Unit tests of ElementFilter's static rules: matching one element against filters, and extending
 * current filters with new values.
 */
using System.Linq;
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

            // An Id filter matches even though its Category differs from the door's.
            Assert.True(ElementFilter.MatchElement(door, new ElementFilterInfo { Id = "300", Category = "Walls" }));
            Assert.False(ElementFilter.MatchElement(door, new ElementFilterInfo { Id = "301", Category = "Doors" }));
            // emptyDataString as the Level matches a door with no level set.
            Assert.True(ElementFilter.MatchElement(door, new ElementFilterInfo { Category = "Doors", Level = ElementFilter.emptyDataString }));
            // An empty filter list matches nothing.
            Assert.False(ElementFilter.MatchElement(door, new ElementFilterInfo[0]));
        }

        [Fact]
        public void ExtendingAddsTheNewLevelsToEachCurrentFilterAndDropsConflictingPairs()
        {
            var current = new[] { new ElementFilterInfo { Document = "a.rvt", Category = "Doors" }, new ElementFilterInfo { Document = "b.rvt", Category = "Walls" } };

            // The Walls filter conflicts with the new Doors value and is dropped. The Doors filter
            // keeps its document and gains Level 1.
            var extended = ElementFilter.ExtendFilters(new[] { new ElementFilterInfo { Category = "Doors", Level = "Level 1" } }, current).ToList();

            Assert.Equal(new[] { new ElementFilterInfo { Document = "a.rvt", Category = "Doors", Level = "Level 1" } }, extended);
        }

        [Fact]
        public void ExtendingKeepsTheNewValueWhereACurrentFilterLeavesThatLevelUnset()
        {
            var current = new[] { new ElementFilterInfo { Level = "Level 1" }, new ElementFilterInfo { Category = "Walls" } };

            // The Level 1 filter has no category, so it takes Doors; the Walls filter conflicts
            // and is dropped.
            var extended = ElementFilter.ExtendFilters(new[] { new ElementFilterInfo { Category = "Doors" } }, current).ToList();

            Assert.Equal(new[] { new ElementFilterInfo { Level = "Level 1", Category = "Doors" } }, extended);
        }
    }
}

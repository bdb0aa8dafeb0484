/*
 * Checks BrineLia's LINQ helpers: the first-match IndexOf with and without a string comparison,
 * ForEach with an index, MinMax over projected values, and FindIndexInsert.
 */
using System;
using System.Collections.Generic;
using BrineLia;
using Xunit;

namespace VisualLibrary.Tests
{
    public class LinqExtentionTests
    {
        [Fact]
        public void IndexOfFindsFirstMatch()
        {
            var items = new[] { "a", null, "b", "a" };
            Assert.Equal(2, items.IndexOf("b"));
            Assert.Equal(0, items.IndexOf("a"));
            Assert.Equal(-1, items.IndexOf("z"));
            // Null never matches, even though the array holds a null at index 1.
            Assert.Equal(-1, items.IndexOf((string)null));
            Assert.Equal(2, items.IndexOf("B", StringComparison.OrdinalIgnoreCase));
            Assert.Equal(-1, items.IndexOf("B", StringComparison.Ordinal));
        }

        [Fact]
        public void ForEachPassesIndex()
        {
            var seen = new List<string>();
            new[] { "x", "y" }.ForEach((item, i) => seen.Add(item + i));
            Assert.Equal(new[] { "x0", "y1" }, seen);
        }

        [Fact]
        public void MinMaxByResult()
        {
            Assert.True(new[] { 3, 1, 2 }.MinMax(x => x * 10, out int min, out int max));
            // MinMax returns the projected values (10 and 30), not the source items.
            Assert.Equal((10, 30), (min, max));
            Assert.False(new int[0].MinMax(x => x, out min, out max));
            // An empty sequence gives false with both outs set to 0.
            Assert.Equal((0, 0), (min, max));
        }

        [Fact]
        public void FindIndexInsertCountsEarlierSubItems()
        {
            var all = new[] { "A", "B", "C", "D" };
            // FindIndexInsert counts the sub items that come before the item in the full list: for
            // C, only B does, giving 1. Z is absent from the full list, so both sub items are
            // counted, giving 2.
            Assert.Equal(1, all.FindIndexInsert(new[] { "B", "D" }, "C"));
            Assert.Equal(2, all.FindIndexInsert(new[] { "B", "D" }, "Z"));
        }
    }
}

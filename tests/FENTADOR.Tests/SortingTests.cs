using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace FENTADOR.Tests
{
    // The folder list orderings; Date is text as DirectPrintProcessor writes it ("yyyy.MM.dd HH:mm:ss").
    public class SortingTests
    {
        // Ties are built in: 1 and 2 share a date, 2 and 3 a name, 1, 2 and 4 a resolution;
        // 4 has the oldest date but the last name, so a date tie-break and a name tie-break disagree.
        static List<ImageData> Folder() => new List<ImageData>
        {
            new ImageData { Index = 1, Name = "b", Date = "2024.03.02 10:00:00", Resolution = 1 },
            new ImageData { Index = 2, Name = "a", Date = "2024.03.02 10:00:00", Resolution = 1 },
            new ImageData { Index = 3, Name = "a", Date = "2024.03.01 10:00:00", Resolution = 2 },
            new ImageData { Index = 4, Name = "c", Date = "2024.02.28 10:00:00", Resolution = 1 },
        };

        [Theory]
        [InlineData(typeof(DateDescOrderingClass), new[] { 2, 1, 3, 4 })]
        [InlineData(typeof(DateAscOrderingClass), new[] { 4, 3, 2, 1 })]
        [InlineData(typeof(NameDescOrderingClass), new[] { 4, 1, 3, 2 })]
        [InlineData(typeof(NameAscOrderingClass), new[] { 3, 2, 1, 4 })]
        [InlineData(typeof(ResolutionDescOrderingClass), new[] { 3, 4, 2, 1 })]
        [InlineData(typeof(ResolutionAscOrderingClass), new[] { 4, 2, 1, 3 })]
        public void Ordering_SortsFolderWithTieBreaks(Type ordering, int[] expected)
        {
            List<ImageData> folder = Folder();

            folder.Sort((IComparer<ImageData>)Activator.CreateInstance(ordering));

            Assert.Equal(expected, folder.Select(i => i.Index));
        }
    }
}

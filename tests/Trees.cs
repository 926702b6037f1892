using Belnelia.ZALDETIA.FastIterator.Base;
using Belnelia.ZALDETIA.FastIterator.Example;

namespace Belnelia.ZALDETIA.FastIterator.Tests
{
    /// <summary>
    /// The example's tree: Top with Blocks (B1, B2, a second B2 with the ID "second" and no PRES)
    /// and Streams (S1); each block holds TEMP, PRES and NAME.
    /// </summary>
    internal static class Trees
    {
        /// <summary>
        /// Each call builds the tree again; a null path leaves the iterator where Creator puts it,
        /// otherwise a failed move fails the test.
        /// </summary>
        public static FIIterator At(string path)
        {
            FIIterator it = Creator.FIIterator(Program.BuildTree(), false);
            if (path != null)
                Assert(it.MoveToChild(path), path);
            return it;
        }

        public static string Value(FIIterator it, string attribute = "value")
        {
            return it.GetAttributeValue(attribute).String;
        }

        private static void Assert(bool moved, string path)
        {
            Xunit.Assert.True(moved, "could not move to " + path);
        }
    }
}

/*
 * Checks that attribute reads and writes made through an iterator reach the entry it stands on.
 * Each test starts from a fresh example tree from Trees.At, so no change carries over between
 * tests. Setters report refusal by their return value rather than by throwing. Container
 * attributes stay visible through clones and references of the iterator.
 */
using Belnelia.ZALDETIA.FastIterator.Interfaces;
using Xunit;

namespace Belnelia.ZALDETIA.FastIterator.Tests
{
    public class IteratorAttributeTests
    {
        [Fact]
        public void AttributesAreReadAndWrittenThroughTheIterator()
        {
            FIIterator it = Trees.At("Blocks.B1.TEMP");
            FIAttribute value = new FIAttribute();
            FIError error = new FIError();
            // B1's TEMP starts at 80; the setters return an FIAttribute that is null on success
            // and holds a message otherwise.
            Assert.Equal(80.0, it.GetNamedAttribute("value", ref value).Double);
            Assert.True(it.SetNamedAttribute("value", 85.0, ref error).IsNull);
            Assert.Equal("85", Trees.Value(it));
            Assert.True(it.SetAttributeValue("value", "86"));
            Assert.Equal("86", it.GetAttributeValue("value").String);
            // id cannot be written, while path reads Top.Blocks.B1.TEMP both as an attribute and
            // as Path.
            Assert.False(it.SetAttributeValue("id", "T2"));
            Assert.Equal("Top.Blocks.B1.TEMP", Trees.Value(it, "path"));
            Assert.Equal("Top.Blocks.B1.TEMP", it.Path);

            Assert.True(it.SetValueAttribute(90.0, ref error).IsNull);
            Assert.Equal("90", Trees.Value(it));
            Assert.True(it.SetValueAndUnitsAttributes(300.0, "K", ref error).IsNull);
            Assert.Equal("300 K", Trees.Value(it) + " " + Trees.Value(it, "uom"));
            // m is refused for TEMP, and SetApplicationUnit is not supported at all.
            Assert.Contains("Unit not supported", it.SetValueAndUnitsAttributes(1.0, "m", ref error).String);
            Assert.Equal("Not Supported", it.SetApplicationUnit("C", ref error).String);
        }

        [Fact]
        public void DisplayUnitIsCheckedByTheEntry()
        {
            FIIterator it = Trees.At("Blocks.B1.TEMP");
            FIError error = new FIError();
            Assert.True(it.SetDisplayUnit("F", ref error).IsNull);
            Assert.Equal("F", it.Unit);
            // A refused display unit keeps the earlier F.
            Assert.Equal("Not supported by application node", it.SetDisplayUnit("m", ref error).String);
            Assert.Equal("F", it.Unit);
        }

        [Fact]
        public void ContainerAttributesTravelWithTheIterator()
        {
            FIIterator it = Trees.At("Blocks.B1.TEMP");
            it.SetContainerAttribute("owner", "me");
            // The second set replaces the first, leaving one name.
            it.SetContainerAttribute("owner", "you");
            Assert.Equal(new[] { "owner" }, it.ContainerAttributeNames());
            Assert.Equal("you", it.Clone.GetContainerAttribute("owner"));
            IASMNNodeContainer reference = it.Reference;
            Assert.Equal("you", reference.GetContainerAttribute("owner"));
            it.RemoveContainerAttribute("owner");
            Assert.Null(it.GetContainerAttribute("owner"));
            Assert.Empty(it.ContainerAttributeNames());
        }
    }
}

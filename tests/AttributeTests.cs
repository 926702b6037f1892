/*
 * Checks attribute handling at three levels: an entry's named reads and writes, the attribute
 * cursor that an entry creates, and FIAttribute conversion and comparison. Entries are
 * ExampleEntry instances, one with a unit and one without. The entry without a unit shows how an
 * absent uom is hidden from seeks, walks and lookups.
 */
using Belnelia.ZALDETIA.FastIterator.Base;
using Belnelia.ZALDETIA.FastIterator.Example;
using Belnelia.ZALDETIA.FastIterator.Interfaces;
using Xunit;

namespace Belnelia.ZALDETIA.FastIterator.Tests
{
    public class AttributeTests
    {
        /// <summary>
        /// Built with a unit, so all five attributes are visible through its cursor.
        /// </summary>
        private static readonly ExampleEntry Temp = new ExampleEntry("TEMP", "Temperature", 80.0, "C");
        /// <summary>
        /// Built without a unit, so uom is hidden, and its cursor counts only four attributes.
        /// </summary>
        private static readonly ExampleEntry Label = new ExampleEntry("NAME", "Name", "feed");

        [Fact]
        public void EntryAttributesReadAndWriteByName()
        {
            ExampleEntry temp = new ExampleEntry("TEMP", "Temperature", 80.0, "C");
            FIAttribute value = new FIAttribute();
            FIError error = new FIError();
            Assert.Equal(80.0, temp.GetNamedAttribute("value", ref value).Double);
            // A successful write returns a Null FIAttribute. Reading back as String gives "95.5"
            // because the conversion uses the invariant culture.
            Assert.True(temp.SetNamedAttribute("value", 95.5, ref error).IsNull);
            Assert.Equal("95.5", temp.GetNamedAttribute("value", ref value).String);
            Assert.Equal("C", temp.GetNamedAttribute("uom", ref value).String);
        }

        [Fact]
        public void UnknownReadOnlyAndHiddenAttributesGiveErrors()
        {
            FIAttribute value = new FIAttribute("x");
            FIError error = new FIError();
            // Each case checks only a substring of the error text the entry returns. Here an
            // unknown name and the read-only id are both rejected, and a hidden uom is reported as
            // not present.
            Assert.Contains("not suuported", Label.SetNamedAttribute("color", "red", ref error).String);
            Assert.Contains("not suuported", Label.SetNamedAttribute("id", "other", ref error).String);
            Assert.Contains("not present", Label.SetNamedAttribute("uom", "C", ref error).String);
            // Reads of a hidden or unknown attribute return a Null attribute even though value
            // started as "x".
            Assert.True(Label.GetNamedAttribute("uom", ref value).IsNull);
            Assert.True(Label.GetNamedAttribute("color", ref value).IsNull);
        }

        [Fact]
        public void CursorWalksSeeksAndFindsAttributes()
        {
            IASMNAttrCursor cursor = Temp.CreateAttributeCursor(null);
            Assert.Equal(5, cursor.Count);
            Assert.Equal(4, Label.CreateAttributeCursor(null).Count);
            Assert.Null(Label.CreateAttributeCursor(null).Find("uom"));

            Assert.True(cursor.SeekByKey(SeekOrigin.SeekBegin, "value"));
            FIAttribute key = new FIAttribute();
            Assert.Equal("value", cursor.GetKey(ref key).String);
            Assert.Equal("value", cursor.Current.Name);
            // A search from the current position does not match the attribute the cursor already
            // rests on.
            Assert.False(cursor.SeekByKey(SeekOrigin.SeekCurrent, "value"));
            Assert.False(cursor.SeekByKey(SeekOrigin.SeekBegin, "color"));

            Assert.True(cursor.Next());
            string next = cursor.Name;
            Assert.NotEqual("value", next);
            Assert.True(cursor.Prev());
            Assert.Equal("value", cursor.Name);

            int seen = 0;
            // The walk idiom: Seek to the start, then call Next until it returns false. It visits
            // all five attributes and leaves the cursor at its end with no Current.
            for (bool more = cursor.Seek(SeekOrigin.SeekBegin, 0); more; more = cursor.Next())
                seen++;
            Assert.Equal(5, seen);
            Assert.True(cursor.AtEnd);
            Assert.Null(cursor.Current);
            // Seeking to the end succeeds, but one step past it fails.
            Assert.True(cursor.Seek(SeekOrigin.SeekEnd, 0));
            Assert.False(cursor.Seek(SeekOrigin.SeekCurrent, 1));
        }

        [Fact]
        public void HiddenAttributeIsSkippedBySeek()
        {
            ExampleEntry label = new ExampleEntry("NAME", "Name", "feed");
            IASMNAttrCursor cursor = label.CreateAttributeCursor(null);
            // The hidden uom can be found neither by key nor by a full walk.
            Assert.False(cursor.SeekByKey(SeekOrigin.SeekBegin, "uom"));
            for (bool more = cursor.Seek(SeekOrigin.SeekBegin, 0); more; more = cursor.Next())
                Assert.NotEqual("uom", cursor.Name);
        }

        [Fact]
        public void AttributeValuesConvertOnReadAndWrite()
        {
            ExampleEntry temp = new ExampleEntry("TEMP", "Temperature", 80.0, "C");
            IASMNAttribute value = temp.CreateAttributeCursor(null).Find("value");
            Assert.Equal(AttributeType.Real, value.Type);
            // The stored Real 80.0 reads as integer 80, as string "80" through the invariant
            // culture, and as true because it is nonzero.
            Assert.Equal(80, value.IntegerVal);
            Assert.Equal("80", value.StringVal);
            Assert.True(value.BooleanVal);
            // Writing through a typed setter also changes the stored Type, here to String, and
            // "12.5" still parses back as the real 12.5.
            value.StringVal = "12.5";
            Assert.Equal(AttributeType.String, value.Type);
            Assert.Equal(12.5, value.RealVal);
            value.IntegerVal = 0;
            Assert.False(value.BooleanVal);
            value.BooleanVal = true;
            Assert.Equal(AttributeType.Boolean, value.Type);
            value.ObjectVal = temp;
            Assert.Same(temp, value.ObjectVal);
            // Unset returns the attribute to Null, and it still accepts a new write afterwards.
            value.Unset();
            Assert.Equal(AttributeType.Null, value.Type);
            value.RealVal = 7.0;
            Assert.Equal(7.0, value.RealVal);
        }

        [Fact]
        public void FIAttributeConvertsAndCompares()
        {
            Assert.Equal(2, new FIAttribute("2").Int);
            Assert.Equal("2.5", new FIAttribute(2.5).String);
            Assert.Equal(3.0, new FIAttribute(3).Double);
            Assert.Equal("", new FIAttribute().String);
            // The string "80" is converted to the Real kind of the left side before comparing, so
            // the result is equal. Against "90", 80.0 sorts lower.
            Assert.Equal(0, new FIAttribute(80.0).CompareTo(new FIAttribute("80")));
            Assert.True(new FIAttribute(80.0).CompareTo(new FIAttribute("90")) < 0);
            Assert.True(new FIAttribute("b").CompareTo(new FIAttribute("a")) > 0);
            Assert.Equal(0, new FIAttribute().CompareTo(new FIAttribute()));
            // A value against a Null gives 1, not 0, even when the value is zero.
            Assert.NotEqual(0, new FIAttribute(0).CompareTo(new FIAttribute()));

            // Append on a fresh Null attribute starts from "", so two appends give "ab".
            FIAttribute text = new FIAttribute();
            text.Append("a");
            text.Append("b");
            Assert.Equal("ab", (string)text);
            FIAttribute number = new FIAttribute("42");
            number.ChangeType(AttributeType.Integer);
            Assert.Equal(AttributeType.Integer, number.attrType);
            Assert.Equal(42, number.Int);
            Assert.All(FIAttribute.CreateArray(2), a => Assert.True(a.IsNull));
        }
    }
}

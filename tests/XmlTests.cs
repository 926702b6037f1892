/*
 * Checks GetXML output for B1 and its children under each GetXmlAttributes mode, and that
 * attribute values are escaped. Xml builds the name list only when names are given, so calling it
 * with none passes null.
 */
using Belnelia.ZALDETIA.FastIterator.Interfaces;
using Xunit;

namespace Belnelia.ZALDETIA.FastIterator.Tests
{
    public class XmlTests
    {
        private static string Xml(GetXmlAttributes what, params string[] names)
        {
            FIIterator it = Trees.At("Blocks.B1");
            FIAttribute xml = new FIAttribute();
            FIAttribute[] list = null;
            if (names.Length > 0)
            {
                list = FIAttribute.CreateArray(names.Length);
                for (int i = 0; i < names.Length; i++)
                    list[i] = names[i];
            }
            return it.GetXML(ref xml, what, list).String.Trim();
        }

        [Fact]
        public void XmlWritesEachModesAttributes()
        {
            // NOATTR still writes id, children are indented three spaces, and a node without
            // children closes itself with />.
            Assert.Equal("<Node id=\"B1\">\n" +
                "   <Node id=\"TEMP\"/>\n   <Node id=\"PRES\"/>\n   <Node id=\"NAME\"/>\n</Node>",
                Xml(GetXmlAttributes.NOATTR));
            Assert.Equal("<Node id=\"B1\" type=\"Block\">\n" +
                "   <Node id=\"TEMP\" type=\"Temperature\" value=\"80\" uom=\"C\"/>\n" +
                "   <Node id=\"PRES\" type=\"Pressure\" value=\"2.5\" uom=\"bar\"/>\n" +
                "   <Node id=\"NAME\" type=\"Name\" value=\"feed\"/>\n</Node>",
                Xml(GetXmlAttributes.ATTRAPPAVAIL));
            // ALLATTR adds the derived path, which ATTRAPPAVAIL leaves out.
            Assert.Contains("<Node id=\"TEMP\" type=\"Temperature\" value=\"80\" uom=\"C\" path=\"Top.Blocks.B1.TEMP\"/>",
                Xml(GetXmlAttributes.ALLATTR));
            Assert.Contains("<Node id=\"TEMP\" type=\"Temperature\" uom=\"C\"/>",
                Xml(GetXmlAttributes.ATTREXCLUDES, "value", "path"));
            // id is written whatever the include list holds, even with no list at all.
            Assert.Contains("<Node id=\"TEMP\" value=\"80\"/>", Xml(GetXmlAttributes.ATTRINCLUDES, "value"));
            Assert.Contains("<Node id=\"TEMP\"/>", Xml(GetXmlAttributes.ATTRINCLUDES));

            FIIterator name = Trees.At("Blocks.B1.NAME");
            name.SetAttributeValue("value", "a<b & \"c\"");
            FIAttribute xml = new FIAttribute();
            // <, & and double quotes in a value become entity references in the output.
            Assert.Contains("value=\"a&lt;b &amp; &quot;c&quot;\"", name.GetXML(ref xml, GetXmlAttributes.ALLATTR, null).String);
        }
    }
}

/*
 * Lists five attribute-selection options; NOATTR is first, so it is the zero default.
 */
namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    public enum GetXmlAttributes
    {
        NOATTR,
        ALLATTR,
        ATTRAPPAVAIL,
        ATTREXCLUDES,
        ATTRINCLUDES
    }
}

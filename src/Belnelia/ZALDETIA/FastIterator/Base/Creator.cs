/**
 *  Creator methods for instances of IASMNIterator and IASMNCollection
 *  
 **/
namespace Belnelia.ZALDETIA.FastIterator.Base
{
    public class Creator
    {
        /// <summary>
        /// Returns a new FIIteratorBase positioned on entry; allowRecursion is passed through
        /// unchanged.
        /// </summary>
        static public FIIterator FIIterator(Entry entry, bool allowRecursion)
        {
            return new FIIteratorBase(entry, allowRecursion);
        }

        static public FICollection FICollection()
        {
            return new FICollectionBase();
        }

        /// <summary>
        /// Creates a collection by cloning an iterator and inserting each child into a collection.
        /// </summary>
        static public FICollection CreateCollectionFromChildren(FIIterator baseIterator)
        {
            // Fills a new collection with each direct child of baseIterator, in sibling order.
            FICollectionBase collection = new FICollectionBase();

            FICollectionIterator ci = (FICollectionIterator)collection.Iterator;

            FIIterator it = baseIterator.Clone;

            // Each child is inserted before the collection cursor, and the cursor is then stepped
            // twice before the next sibling is inserted. An iterator with no children yields an
            // empty collection.
            if (it.MoveToFirstChild())
            {
                ci.InsertElement(it, eInsertLocation.BEFORE);
                ci.Next();
                ci.Next();
                while (it.MoveToNextSibling())
                {
                    ci.InsertElement(it, eInsertLocation.BEFORE);
                    ci.Next();
                    ci.Next();
                }
            }

            return collection;
        }

        /// <summary>
        /// Delegates to FICollectionBase and casts the result to FICollection.
        /// </summary>
        static public FICollection CreateFICollectionFromASIcf(FIIterator baseIterator, string cfInput)
        {
            return (FICollection)FICollectionBase.CreateCollectionFromASIcf(baseIterator, cfInput);
        }

        static public FIDocument CreateSimpleDocument(string application, string filename, string version, Entry top, Solver solver)
        {
            return new FIDocumentSimple(application, filename, version, top, solver);
        }

    }
}

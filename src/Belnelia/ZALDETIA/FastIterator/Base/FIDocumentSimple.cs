/*
 * Wraps a given top entry and solver as a document that can be browsed but not stored. Each read
 * of Iterator builds a new iterator on the top entry with recursion off, Save, SaveAs and
 * InitFromFile do nothing and return false, and Status reports that these are not supported.
 */
namespace Belnelia.ZALDETIA.FastIterator.Base
{
    class FIDocumentSimple : FIDocument
    {
        Entry topNode;
        IASMNSolver topSolver;

        public FIDocumentSimple(string application, string filename, string version, Entry top, IASMNSolver solver)
        {
            this.applicationName = application;
            this.version = version;
            this.fileName = filename;
            this.topNode = top;
            this.topSolver = solver;
        }

        public override IASMNIterator Iterator
        {
            get { return new FIIteratorBase(topNode, false); }
        }

        public override IASMNSolver Solver
        {
            get { return topSolver; }
        }
        
        public override bool SaveAs(string filename)
        {
            return false;
        }

        public override bool Save()
        {
            return false;
        }

        public override bool InitFromFile(string filename)
        {
            return false;
        }


        public override string Status
        {
            get { return "Not supported"; }
        }
    }
}

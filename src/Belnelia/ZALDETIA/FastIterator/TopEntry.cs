/*
 * Root entry named Top. It holds the context it was built with and an optional solver, and answers
 * id and type attributes.
 */
using Belnelia.ZALDETIA.FastIterator.Interfaces;

namespace Belnelia.ZALDETIA.FastIterator
{
    public class TopEntry : Entry
    {
        #region members
        private Solver solver;
        /// <summary>
        /// Leaves context null, so two entries built this way compare equal because both contexts
        /// are null.
        /// </summary>
        protected TopEntry()
        {
            name = "Top";
        }
        public TopEntry(Context context)
        {
            name = "Top";
            this.context = context;
        }

        public override Context GetContext()
        {
            return context;
        }
        public override Solver GetSolver()
        {
            return solver;
        }

        /// <summary>
        /// GetSolver returns null until this is called.
        /// </summary>
        public void SetSolver(Solver solver)
        {
            this.solver = solver;
        }

        /// <summary>
        /// Equal for the same instance or for any TopEntry sharing the same context reference;
        /// otherwise -2. Two entries each given Context.Empty get different EmptyContext objects,
        /// so they compare -2.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj == this)
                return 0;
            if (obj is TopEntry)
            {
                TopEntry te = (TopEntry)obj;
                if (te.GetContext() == context)
                    return 0;
            }
            
            return -2;
        }
        #endregion members
        #region private
        private Context context;
        #endregion private
        #region interface implementation requirement

        [AttributeProperty("id")]
        protected internal FIAttribute getId
        {
            get { return new FIAttribute(this.name); }
        }
        
        [AttributeProperty("type")]
        protected internal FIAttribute getType
        {
            get { return new FIAttribute("TopType"); }
        }
        #endregion interface implementation requirement

    }
}

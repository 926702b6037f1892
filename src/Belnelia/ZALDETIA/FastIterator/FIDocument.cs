/*
 * Abstract document root. It exposes file name, application, version and status as named
 * FIAttribute getters for attribute cursors, and its subclasses supply the iterator and solver.
 * Loading and saving are left to InitFromFile, Save and SaveAs. Unlike Entry it keeps no container
 * stack: pushes are ignored and the current container is always null.
 */
using System;
using Belnelia.ZALDETIA.FastIterator.Interfaces;
namespace Belnelia.ZALDETIA.FastIterator
{
    public abstract class FIDocument : MarshalByRefObject, IAttributeCollection, IASMNDocument , IASMNContainedNode
    {
        #region members
        #region protected members
        /// <summary>
        /// Backing fields for the virtual name properties; nothing in this class assigns them, so
        /// subclasses fill them.
        /// </summary>
        protected string applicationName;
        protected string fileName;
        protected string version;
        #endregion  protected members
        #region public members
        public abstract IASMNIterator Iterator { get; }

        public abstract IASMNSolver Solver { get; }

        [AttributeProperty("filename")]
        protected internal FIAttribute getFileName
        {
            get { return new FIAttribute(FileName); }
        }
        [AttributeProperty("application")]
        protected internal FIAttribute getApplication
        {
            get { return new FIAttribute(ApplicationName); }
        }

        [AttributeProperty("version")]
        protected internal FIAttribute getVersion
        {
            get { return new FIAttribute(Version); }
        }
        /// <summary>
        /// Status is read from the abstract property on each call and is not cached.
        /// </summary>
        [AttributeProperty("status")]
        protected internal FIAttribute getStatus
        {
            get { return new FIAttribute(Status); }
        }

        /// <summary>
        /// The new cursor is positioned at the start before it is returned, as Entry and Solver
        /// also do.
        /// </summary>
        public IASMNAttrCursor CreateAttributeCursor(IASMNNodeContainer source)
        {
            AttributeCursor ac = new AttributeCursor(this, source);
            ac.Seek(SeekOrigin.SeekBegin, 0);
            return ac;
        }

        public virtual string ApplicationName
        {
            get { return applicationName; }
        }

        public virtual string FileName
        {
            get { return fileName; }
        }

        public virtual string Version
        {
            get { return version; }
        }

        public abstract bool SaveAs(string filename);

        public abstract bool Save();


        public void PushContainer(IASMNNodeContainer container)
        {
            ;
        }

        public IASMNNodeContainer CurrentContainer
        {
            get { return null; }
        }

        public IASMNNodeContainer PopContainer()
        {
            return null;
        }
        #endregion public members

        public abstract string Status { get; }

        public abstract bool InitFromFile(string filename);
        #endregion members

        public bool ValidUnit(string uom)
        {
            return false;
        }
    }
}

/*
 * Abstract node of the iterated tree. Callers push and pop the containers the node is viewed
 * through, and the top of that stack supplies the path attribute and is handed to each
 * AttributeCursor. The cursor's per-name tables of has, get and set methods are invoked by
 * reflection to read and write named attributes. Change and delete notifications go through three
 * privately held handlers. The value and unit setters report unsupported by default, the solver
 * defaults to null and ValidUnit to false, so subclasses override what they support.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Belnelia.ZALDETIA.FastIterator.Interfaces;

namespace Belnelia.ZALDETIA.FastIterator
{
    public abstract class Entry:MarshalByRefObject, IComparable, IAttributeCollection, IASMNContainedNode
    {
        #region members
        private EventHandler fDeleted;
        private EventHandler fStructureChanged;
        private EventHandler fDataChanged;
        /// <summary>
        /// The most recent push is the current container; the stack starts empty, so
        /// CurrentContainer is null until PushContainer is called.
        /// </summary>
        protected Stack<IASMNNodeContainer> container;
        protected string name;
        #endregion
        #region public members
        public Entry()
        {
            container = new Stack<IASMNNodeContainer>();
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Gives the path of the current container, or an empty FIAttribute when no container has
        /// been pushed.
        /// </summary>
        [AttributeProperty("path")]
        protected internal FIAttribute getPath
        {
            get
            {
                IASMNNodeContainer c = CurrentContainer;
                if (c == null)
                    return new FIAttribute();
                else
                    return new FIAttribute(c.Path) ;
            }
        }

        public static Entry Empty()
        {
            return new EmptyEntry();
        }
        public static Entry Empty(string name)
        {
            return new EmptyEntry(name);
        }

        /// <summary>
        /// The value is cleared first, so an unknown name, a has-method that returns false or a
        /// missing getter all yield the cleared value; otherwise the getter's result replaces it.
        /// The same object is both the ref output and the return value.
        /// </summary>
        public virtual FIAttribute  GetNamedAttribute(string attributeName, ref FIAttribute attributeValue)
        {
            attributeValue.SetNull();
            AttributeCursor ac =  new AttributeCursor(this, CurrentContainer);
            if (ac.attributeNames.Contains(attributeName))
            {
                if (ac.hasMethods.ContainsKey(attributeName))
                {
                    MethodInfo hMethod = ac.hasMethods[attributeName];
                    if (!(bool)hMethod.Invoke(this, null))
                        return attributeValue;
                }
                if (ac.getMethods.ContainsKey(attributeName))
                {
                    MethodInfo gMethod = ac.getMethods[attributeName];
                    attributeValue = (FIAttribute)gMethod.Invoke(this, null);
                }
            }

            return attributeValue;
        }

        /// <summary>
        /// Success returns the cleared error. A has-method returning false gives the not-present
        /// message before any setter runs, and an unlisted name or one with no setter gives the
        /// unsupported message. Both messages become FIError through its implicit string
        /// conversion.
        /// </summary>
        public virtual FIError  SetNamedAttribute(string attributeName, FIAttribute attributeValue, ref FIError error)
        {
            error.SetNull();
            AttributeCursor ac = new AttributeCursor(this, CurrentContainer);
            if (ac.attributeNames.Contains(attributeName))
            {
                if (ac.hasMethods.ContainsKey(attributeName))
                {
                    MethodInfo hMethod = ac.hasMethods[attributeName];
                    if (!(bool)hMethod.Invoke(this, null))
                        return error = "Attribute: " + attributeName + " not present"; 
                }
                if (ac.setMethods.ContainsKey(attributeName))
                {
                    MethodInfo sMethod = ac.setMethods[attributeName];
                    sMethod.Invoke(this, new object[] { attributeValue });
                    return error;
                }
            }
            return error="Attribute: " + attributeName + " not suuported";

        }

        public virtual bool HasChildren()
        {
            return true;
        }

        /// <summary>
        /// error is taken by value, so the message reaches the caller only through the return
        /// value, unlike the ref overloads below.
        /// </summary>
        public virtual FIError SetApplicationUnit(FIAttribute unit, FIError error)
        {
            return error = "Not Supported" ;
        }

        public virtual FIError SetValueAttribute(FIAttribute attributeValue, ref FIError error)
        {
            return error="Not Supported";
        }

        public virtual FIError SetValueAndUnitsAttributes(FIAttribute attributeValue, FIAttribute attrunit, ref FIError error)
        {
            return error="Not Supported";
        }

        public virtual FIError  SetDisplayUnit(FIAttribute unit, FIAttribute quantity, ref FIError error)
        {
            return error = "Not Supported";
        }

        /// <summary>
        /// TopEntry overrides this to return the solver given to SetSolver.
        /// </summary>
        public virtual Solver GetSolver()
        {
            return null;
        }
        #region events
        public event EventHandler Deleted
        {
            add { fDeleted += value; }
            remove { fDeleted -= value; }
        }
        public event EventHandler StructureChanged
        {
            add { fStructureChanged += value; }
            remove { fStructureChanged -= value; }
        }
        public event EventHandler DataChanged
        {
            add { fDataChanged += value; }
            remove { fDataChanged -= value; }
        }
        protected virtual void OnDelete()
        {
            fDeleted?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Here and in OnStructureChanged the sender is always this entry; the Source argument is
        /// not passed on to handlers.
        /// </summary>
        protected virtual void OnDataChanged(object Source)
        {
            fDataChanged?.Invoke(this, EventArgs.Empty);
        }
        protected virtual void OnStructureChanged(object Source)
        {
            fStructureChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion events


        #region interfaces
       
        public abstract Context GetContext();
        /// <summary>
        /// The new cursor is positioned at the start before it is handed out.
        /// </summary>
        public virtual IASMNAttrCursor CreateAttributeCursor(IASMNNodeContainer source)
        {
            AttributeCursor ac = new AttributeCursor(this, source);
            ac.Seek(SeekOrigin.SeekBegin, 0);
            return ac;
        }
        public IASMNNodeContainer CurrentContainer
        {
            get
            {
                if (container.Count == 0)
                    return null;
                else
                    return container.Peek();
            }
        }
        public void PushContainer(IASMNNodeContainer container)
        {
            this.container.Push(container);
        }

        /// <summary>
        /// Returns null instead of throwing when the stack is empty, so extra pops are tolerated.
        /// </summary>
        public IASMNNodeContainer PopContainer()
        {
            if (container.Count == 0)
                return null;
            else
                return container.Pop();
        }
        public abstract int CompareTo(object obj);

       
        public virtual bool ValidUnit(string uom)
        {
            return false;
        }

        #endregion interfaces
        #endregion members
    }
}

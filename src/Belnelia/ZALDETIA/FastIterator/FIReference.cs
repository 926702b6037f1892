/*
 * Abstract handle to one node of the model that also acts as a container for entries. Subclasses
 * supply naming, level, ids, named and value attributes, unit setting, variables, children and
 * iteration, collections, XML output and container attributes. The base implements only CompareTo
 * and IsValueNull. Attribute names are passed as FIAttribute in the named accessors and as strings
 * in GetAttributeValue and SetAttributeValue.
 */
using System;
using Belnelia.ZALDETIA.FastIterator.Interfaces;

namespace Belnelia.ZALDETIA.FastIterator
{
    public abstract class FIReference : MarshalByRefObject , IComparable, IASMNReference, IASMNNodeContainer
    {
        #region members
        #region public members

        public abstract event EventHandler Deleted;
        public abstract event EventHandler DataChanged;
        /// <summary>
        /// Every comparison, even with itself, returns -1 unless a subclass overrides this.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            return -1;
        }
        public abstract FIReference Clone();
        public abstract int Level {get;}
        public abstract string Name {get;}
        public abstract string IDs { get; }
        public abstract void DumpVars(FIAttribute value);
        /// <summary>
        /// Reads the "value" attribute into a fresh FIAttribute through the subclass's
        /// GetNamedAttribute and reports whether it is null. The getter's return value is ignored;
        /// only what it leaves in the ref argument is checked.
        /// </summary>
        public virtual  bool IsValueNull
        {
            get
            {
                FIAttribute value = new FIAttribute();
                GetNamedAttribute("value", ref value);
                return value.IsNull;

            }

        }
        public abstract FIAttribute GetNamedAttribute(FIAttribute attrname, ref FIAttribute attr);
       

        public abstract FIError SetNamedAttribute(FIAttribute attrname, FIAttribute attrval,ref FIError error);

        public abstract void SetVar(FIAttribute name, FIAttribute value);
        public abstract  void SetVar(string name, FIAttribute value);
        public abstract void SetVar(string name,string value);
        /// <summary>
        /// value is passed by value, so a getter cannot replace it; whatever it reports has to go
        /// into the passed object or the bool result.
        /// </summary>
        public abstract bool  GetVar(FIAttribute name, FIAttribute value);
        public abstract bool GetVar(string name, FIAttribute value);
    

        /// <summary>
        /// This method and SetApplicationUnit take error by value, so the result reaches callers
        /// only through the return value.
        /// </summary>
        public abstract FIError SetDisplayUnit(FIAttribute unit, FIError error);

        public abstract FIError SetApplicationUnit(FIAttribute unit, FIError error);


        public abstract FIError SetValueAttribute(FIAttribute attrval, ref FIError error);

 
        public abstract FIError SetValueAndUnitsAttributes(FIAttribute attrval,FIAttribute attrunit ,ref FIError error);

        public abstract bool HasChildren { get; }
        public abstract int ChildCount { get; }
        public abstract IASMNIterator Iterator { get; }
        public abstract IASMNCollection  CreateCollection();

        /// <summary>
        /// Creates a copy of the substructure, of which the current reference is the root element, 
        /// and whose nodes are contained in a collection. 
        /// </summary>
        public abstract IASMNCollection CreateClipboardCollection();

        public abstract IASMNSolver Solver { get; }

        public abstract IASMNAttrCursor Attributes { get; }
        public abstract string XML(GetXmlAttributes what, string[] includes);
        
        public abstract FIAttribute GetAttributeValue(string attributeName);
        public abstract bool SetAttributeValue(string attributeName, FIAttribute newValue);


        public abstract object GetContainerAttribute(string name);
        public abstract void RemoveContainerAttribute(string name);
        public abstract string Path { get; }
        public abstract void SetContainerAttribute(string name, object value);
        public abstract string[] ContainerAttributeNames();
        public abstract string Unit
        {
            get;
            set;
        }

  

        #endregion public members
        public abstract void InitializeContainer(IASMNNodeContainer source);



        #endregion members


    }
}

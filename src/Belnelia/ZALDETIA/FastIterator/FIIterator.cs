/*
 * Abstract base for iterators that walk a tree of nodes and read or write named attributes, vars
 * and units at the current position. The attribute helpers wrap the abstract GetNamedAttribute and
 * SetNamedAttribute calls. The base also keeps a dictionary of user-defined container attributes
 * that can be copied from another IASMNNodeContainer. Path is not stored: it always reports the
 * subclass's CurrentPath.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace Belnelia.ZALDETIA.FastIterator
{
  public abstract class  FIIterator : MarshalByRefObject, IComparable, IASMNIterator, IASMNNodeContainer
  {
    public FIIterator() {
      extraAttributes = new ListDictionary();
    }

    /// <summary>
    /// InitializeContainer assigns the abstract Unit setter here, so a subclass setter runs before
    /// the subclass constructor body and must not depend on anything that body sets.
    /// </summary>
    public FIIterator(IASMNNodeContainer source)
    {
      extraAttributes = new ListDictionary();
      InitializeContainer(source);
    }

    public abstract FIIterator Clone { get; }

    /// <summary>
    /// Unless overridden, every iterator compares as less than whatever it is compared with.
    /// </summary>
    public virtual int CompareTo(object obj) { return -1; }

    public virtual IASMNIterator GetClone() { return Clone; }

    public abstract FIReference Reference { get; }

    /// <summary>
    /// Explicit interface member so callers using IASMNIterator get the typed FIReference through
    /// the same abstract property.
    /// </summary>
    IASMNReference IASMNIterator.Reference { get { return Reference; } }

    public abstract bool  HasChildren { get; }

    public abstract bool  MoveToChild(FIPath path);

		public abstract bool  MoveToChild(FIPath path, FIAttribute pathattr);

    public abstract bool  SingleStepDown(FIPath path);

    public abstract bool  SingleStepSideways(FIPath path);

    public abstract int  Level { get; }

    public abstract string  Name { get; }
    
    public abstract string  IDs { get; }
    
    public abstract void  DumpVars(FIAttribute values);

    public abstract FIAttribute GetNamedAttribute(FIAttribute attrname, ref FIAttribute attr);

    /// <summary>
    /// The string name is converted to FIAttribute implicitly. The result is a fresh FIAttribute
    /// holding whatever GetNamedAttribute writes through the ref.
    /// </summary>
    public FIAttribute GetAttributeValue(string attributeName) {
      FIAttribute attribValue = new FIAttribute();
      GetNamedAttribute(attributeName, ref attribValue);
      return attribValue;
    }

    public abstract FIError SetNamedAttribute(FIAttribute attrname, FIAttribute attr, ref FIError err);

    /// <summary>
    /// Success is judged only by the error being null after the call, so a subclass reports failure
    /// by assigning a non-null error.
    /// </summary>
    public bool SetAttributeValue(string attributeName, FIAttribute newValue) { 
      FIError err = new FIError();
      SetNamedAttribute(attributeName, newValue, ref err);
      return err.IsNull;
    }

    public abstract IAttributeCollection Attributes { get; }

    public abstract void  SetVar(FIAttribute name, FIAttribute value);

    public abstract void  SetVar(string name, FIAttribute value);
    
    public abstract void  SetVar(string name, string value);
    
    public abstract bool  GetVar(FIAttribute name, ref FIAttribute value);

    public abstract bool  GetVar(string name, ref FIAttribute value);

    public abstract FIAttribute  GetXML(ref FIAttribute attr, GetXmlAttributes what, FIAttribute[] attrIncludes);

    public abstract FIError SetDisplayUnit(FIAttribute unit, ref FIError error);

    public abstract FIError SetApplicationUnit(FIAttribute unit, ref FIError error);

    public abstract FIError SetValueAttribute(FIAttribute attrval, ref FIError error);

    public abstract FIError SetValueAndUnitsAttributes(FIAttribute attrval, FIAttribute attrunit, ref FIError error);

    public abstract FIIterator ApplyMoniker(string moniker, out string remainder);

    public abstract Solver Solver { get; }

    public abstract int ChildCount { get; }

    public abstract bool AtBegin { get; }

    public abstract string CurrentPath { get; }

    public abstract IASMNCollection CreateCollection();

    public abstract IASMNCollection	CreateCollectionSelf();

    public abstract bool AtEnd { get; }

    public abstract IASMNCollection CreateCollectionOfChildren();

    public abstract IASMNCollection CreateClipboardCollection();

    public abstract bool MoveToPreviousSibling();

    public abstract bool MoveToChild(string name);

    public abstract bool MoveToChild(int location);

    public abstract bool MoveToFirstChild();

    public abstract bool MoveToFirstSibling();

    public abstract bool MoveToNextSibling();

    public abstract bool MoveToLastSibling();

    public abstract bool MoveToLastChild();

    public abstract bool MoveToParent();

    public abstract bool RemoveChild(string name);

    public abstract bool RemoveChild(int location);

    public abstract string Unit { get; set; }

    /// <summary>
    /// Returns null both for a missing name and for a name stored with a null value.
    /// </summary>
    public object GetContainerAttribute(string name) {
      if (extraAttributes.Contains(name))
	return extraAttributes[name];
      return null;
    }

    public void RemoveContainerAttribute(string name) { 
      if (extraAttributes.Contains(name))
	extraAttributes.Remove(name);
    }

    /// <summary>
    /// Follows the iterator's current position, which is why InitializeContainer copies no path
    /// from the source.
    /// </summary>
    public string Path { get { return CurrentPath; } }

    /// <summary>
    /// Replaces the value of an existing name instead of adding it again, because
    /// ListDictionary.Add throws on a duplicate key.
    /// </summary>
    public void SetContainerAttribute(string name, object value) {
      if (extraAttributes.Contains(name))
	extraAttributes[name] = value;
      else
	extraAttributes.Add(name, value);
    }

    public string[] ContainerAttributeNames() {
      ICollection keys = extraAttributes.Keys;
      string[] names = new string[keys.Count];
      keys.CopyTo(names, 0);
      return names;
    }

    /// <summary>
    /// A null source leaves the unit and extras untouched. Otherwise the old extras are cleared
    /// first, so each name copied from the source is added exactly once.
    /// </summary>
    public void InitializeContainer(IASMNNodeContainer source) {
      if (source != null) {
	Unit = source.Unit;
	extraAttributes.Clear();
	string[] names = source.ContainerAttributeNames();
	foreach (string name in names)
	  extraAttributes.Add(name, source.GetContainerAttribute(name));
      }
    }

    protected ListDictionary extraAttributes;
  }
}

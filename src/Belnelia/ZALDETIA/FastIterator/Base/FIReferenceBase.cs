/*
 * Holds a position in the tree through its own iterator and forwards node operations to it, gating
 * most reads and writes on a three-state validity flag. Validate lets Valid pass, turns Invalid
 * back into Valid through Reaquire, and always refuses a Zombie. Refused calls return a null
 * attribute or error, false, or null instead of reaching the iterator. Name, path, level,
 * container attributes and child queries are forwarded without the gate. Deleted and DataChanged
 * handlers are kept locally and re-raised with this reference as sender, from a single handler
 * hooked onto the iterator.
 */
using System;

namespace Belnelia.ZALDETIA.FastIterator.Base
{
    internal class FIReferenceBase : FIReference
    {
        /// <summary>
        /// Zombie is set only by the protected constructor and is never left. Invalid comes only
        /// from Invalid() and returns to Valid on the next Validate.
        /// </summary>
        public enum State { Valid, Invalid, Zombie }

        protected FIIteratorBase iterator;

        protected State _state;

        EventHandler dataChangedHandlers;
        EventHandler deletedHandlers;

        /// <summary>
        /// Creates a reference that refuses every gated call, since Validate returns false for a
        /// Zombie.
        /// </summary>
        protected FIReferenceBase()
        {
            _state = State.Zombie;
            iterator = new FIIteratorBase();
        }

        /// <summary>
        /// Starts Valid and works on the iterator returned by pin's Clone, not on pin itself.
        /// </summary>
        public FIReferenceBase(FIIteratorBase pin)
        {
            _state = State.Valid;
            iterator = (FIIteratorBase)pin.Clone;
        }

        /// <summary>
        /// A Zombie stays a Zombie; any other state becomes Invalid.
        /// </summary>
        protected void Invalid()
        {
            if (_state != State.Zombie)
            {
                _state = State.Invalid;
            }
            return;
        }

        protected bool Validate()
        {
            switch (_state)
            {
                case State.Zombie:
                    return false;

                case State.Valid:
                    return true;

                case State.Invalid:
                    return Reaquire();
            }
            return false;
        }

        /// <summary>
        /// Marks the reference valid again and always reports success, so an Invalid reference
        /// passes its next Validate.
        /// </summary>
        protected bool Reaquire()
        {
            _state = State.Valid;
            return true;
        }

        /***
         *  Implement the FIReference members
         ***/
        public override FIReference Clone()
        {
            // The copy starts Valid whatever this reference's state is, even when this reference
            // is a Zombie.
            return new FIReferenceBase((FIIteratorBase)iterator.Clone);
        }

        public override int Level
        {
            get { return iterator.Level; }
        }

        public override string Name
        {
            get { return iterator.Name; }
        }

        public override string Path
        {
            get { return iterator.Path; }
        }

        public override string Unit
        {
            get { return iterator.Unit; }
            set { iterator.Unit = value; }
        }

        public override object GetContainerAttribute(string name)
        {
            return iterator.GetContainerAttribute(name);
        }

        public override void RemoveContainerAttribute(string name)
        {
            iterator.RemoveContainerAttribute(name);
        }

        public override void SetContainerAttribute(string name, object value)
        {
            iterator.SetContainerAttribute(name, value);
        }

        public override string[] ContainerAttributeNames()
        {
            return iterator.ContainerAttributeNames();
        }

        public override void InitializeContainer(IASMNNodeContainer source)
        {
            iterator.InitializeContainer(source);
        }

        public override String IDs
        {
            get { return iterator.IDs; }
        }

        public override void DumpVars(FIAttribute value)
        {
            iterator.DumpVars(value);
        }

        public override FIAttribute GetNamedAttribute(FIAttribute attrname, ref FIAttribute attr)
        {
            // Cleared first so that a refused call hands back a null attribute.
            attr.SetNull();

            if (Validate())
            {
                iterator.GetNamedAttribute(attrname, ref attr);
            }
            return attr;
        }

        public override FIError SetNamedAttribute(FIAttribute attrname, FIAttribute attrval, ref FIError error)
        {
            error.SetNull();

            if (Validate())
            {
                iterator.SetNamedAttribute(attrname, attrval, ref error);
            }
            return error;
        }

        public override void SetVar(FIAttribute name, FIAttribute value)
        {
            if (Validate())
                iterator.SetVar(name, value);
        }

        public override void SetVar(string name, FIAttribute value)
        {
            if (Validate())
                iterator.SetVar(name, value);
        }

        public override void SetVar(string name, string value)
        {
            if (Validate())
                iterator.SetVar(name, value);
        }

        public override bool GetVar(FIAttribute name, FIAttribute value)
        {
            // Returns false without asking the iterator when the reference is not valid.
            return Validate() && iterator.GetVar(name, ref value);
        }

        public override bool GetVar(string name, FIAttribute value)
        {
            return Validate() && iterator.GetVar(name, ref value);
        }

        /// <summary>
        /// References are compared by their iterators; an object that is not a reference compares
        /// as 0.
        /// </summary>
        public override int CompareTo(Object other)
        {
            if (other is FIReference)
                return iterator.CompareTo(((FIReference)other).Iterator);

            // Otherwise, try to cast into FIReferenceBase
            if (other.GetType() != typeof(FIReferenceBase))   // any other cast will fail
                return 0;

            return iterator.CompareTo(((FIReferenceBase)other).iterator);
        }

        /// <summary>
        /// Checks the unit against the node before setting it. The message reaches the caller only
        /// through the return value, because error is reassigned here rather than filled in.
        /// </summary>
        public override FIError SetDisplayUnit(FIAttribute unit, FIError error)
        {
            error.SetNull();

            if (Validate())
            {
                if (iterator.ValidUnit(unit.String))
                {
                    iterator.Unit = unit.String;
                }
                else
                {
                    error = "Unit not supported by application node";
                }
            }
            else
            {
                error = "Current location no longer valid";
            }
            return error;
        }

        public override FIError SetApplicationUnit(FIAttribute unit, FIError error)
        {
            error.SetNull();
            if (Validate())
            {
                iterator.SetApplicationUnit(unit, ref error);
            }
            return error;
        }

        public override FIError SetValueAttribute(FIAttribute attrval, ref FIError error)
        {
            error.SetNull();
            if (Validate())
            {
                iterator.SetValueAttribute(attrval, ref error);
            }
            return error;
        }

        public override FIError SetValueAndUnitsAttributes(FIAttribute attrval, FIAttribute attrunit, ref FIError error)
        {
            error.SetNull();
            if (Validate())
            {
                iterator.SetValueAndUnitsAttributes(attrval, attrunit, ref error);
            }
            return error;
        }


        public override bool HasChildren
        {
            get { return iterator.HasChildren; }
        }

        public override int ChildCount
        {
            get { return iterator.ChildCount; }
        }

        public override IASMNIterator Iterator
        {
            get { return iterator.Clone; }
        }

        public override IASMNCollection CreateCollection()
        {
            return iterator.CreateCollection();
        }

        public override IASMNSolver Solver
        {
            get { return iterator.Solver; }
        }

        public override IASMNAttrCursor Attributes
        {
            get
            {
                if (Validate())
                {
                    return iterator.Attributes.CreateAttributeCursor(this);
                }
                else
                    return null;
            }
        }

        public override IASMNCollection CreateClipboardCollection()
        {
            return iterator.CreateClipboardCollection();
        }

        /// <summary>
        /// Returns null when the reference is not valid. The include names are turned into an
        /// attribute array, which stays null when includes is null or empty. The XML text is the
        /// string form of the attribute that the iterator fills.
        /// </summary>
        public override string XML(GetXmlAttributes what, string[] includes)
        {
            if (Validate())
            {
                FIAttribute attr = new FIAttribute();
                FIAttribute[] incl = null;
                if (includes != null && includes.Length > 0)
                {
                    incl = FIAttribute.CreateArray(includes.Length);
                    for (int i = 0; i < includes.Length; ++i)
                    {
                        incl[i] = includes[i];
                    }
                }
                iterator.GetXML(ref attr, what, incl);
                return attr.String;
            }
            else
                return null;
        }

        public override FIAttribute GetAttributeValue(string attributeName)
        {
            return iterator.GetAttributeValue(attributeName);
        }

        public override bool SetAttributeValue(string attributeName, FIAttribute newValue)
        {
            return (iterator.SetAttributeValue(attributeName, newValue));
        }

        public override event EventHandler Deleted
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                // The forwarding handler is hooked onto the iterator only when the first local
                // handler arrives, and unhooked when the last one leaves. A new delegate to
                // OnDeleted removes the earlier one because delegates with the same target and
                // method are equal. Synchronized keeps these checks and updates from interleaving
                // across threads.
                if (deletedHandlers == null)
                    iterator.Deleted += new EventHandler(OnDeleted);

                deletedHandlers += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                deletedHandlers -= value;

                if (deletedHandlers == null)
                    iterator.Deleted -= new EventHandler(OnDeleted);
            }
        }

        public override event EventHandler DataChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                // Same scheme as Deleted: one hook on the iterator serves any number of local
                // handlers.
                if (dataChangedHandlers == null)
                    iterator.DataChanged += new EventHandler(OnDataChanged);

                dataChangedHandlers += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                dataChangedHandlers -= value;

                if (dataChangedHandlers == null)
                    iterator.DataChanged -= new EventHandler(OnDataChanged);
            }
        }

        /// <summary>
        /// Re-raises the event with this reference as sender, not the iterator.
        /// </summary>
        private void OnDataChanged(object sender, EventArgs args)
        {
            if (dataChangedHandlers != null)
            {
                dataChangedHandlers(this, args);
            }
        }

        private void OnDeleted(object sender, EventArgs args)
        {
            if (deletedHandlers != null)
            {
                deletedHandlers(this, args);
            }
        }
    }
}

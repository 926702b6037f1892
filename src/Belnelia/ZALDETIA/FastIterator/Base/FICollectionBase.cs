using System;
using System.Xml;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using Belnelia.ZALDETIA.FastIterator;

namespace Belnelia.ZALDETIA.FastIterator.Base
{
	/// <summary>
	/// A structure to hold an element of the iterator stack
	/// </summary>
	internal struct  IteratorFrame
	{
		public IteratorFrame( Entry entry, EntryCursor csr, FIVarSet varset ) 
		{
			this.entry = entry;
			cursor = csr;
			variableSet = varset;
			valid = true;
		}
  
		public IteratorFrame Copy()
		{
			// Cursor and variable set are duplicated through Clone and Copy instead of being
			// shared by reference. The valid flag carries over.
			return new IteratorFrame( entry, cursor.Clone(),
				variableSet.Copy() )
				{ valid = valid};
		}
 
		public Entry entry;
		public EntryCursor cursor;
		public FIVarSet variableSet;
		public bool valid;
	}

	/// <summary>
	/// The stack for the iterator implementation.
	/// </summary>
	internal class  IteratorStack : System.Collections.Generic.List < IteratorFrame >
	{
		/// <summary>
		/// Returns the top elment of the stack.
		/// </summary>
		public IteratorFrame this[ int index ]
		{
			get
			{
				// Index 0 is the bottom, first-added frame; Peek counts from the other end.
				if ( index < 0 || index >= Count )
					throw new ArgumentOutOfRangeException();
				return base[index];
			}
			set
			{
				if ( index < 0 || index >= Count )
					throw new ArgumentOutOfRangeException();
				base[index] = value;
			}
		}
		/// <summary>
		/// Adds an entry to the stack.
		/// </summary>
		/// <param name="entry">Entry for the element of the stack.</param>
		/// <returns>Number of elements on the stack after the new element 
		/// is added.</returns>
		public int Add( IteratorFrame frame )
		{
			base.Add( frame );
			return Count;
		}

		/// <summary>
		/// Removed the top entry from the stack and returns it.
		/// </summary>
		/// <returns>Entry removed from the stack</returns>
		public IteratorFrame Pop()
		{
			if ( Count == 0 )
				throw new InvalidOperationException( "the stack is empty" );
			IteratorFrame returnValue = base[Count - 1];
			RemoveAt( Count - 1 );
			return returnValue; 
		}
	
		/// <summary>
		/// Returns a element from the top of the stack without removing 
		/// it from the stack.
		/// </summary>
		/// <param name="element">Element from the top of the stack to return. 
		/// 0 is the top element. </param>
		/// <returns>Element form the stack.</returns>
		public IteratorFrame Peek( int element )
		{
			if ( element >= Count )
				throw new ArgumentOutOfRangeException(); 
			// Peek(0) is the last frame added. A negative element maps past the end, and the list
			// indexer throws.
			return base[Count - 1 - element];
		}

		/// <summary>
		/// this function will return a copy of the stack. it will 
		/// copy the struct.
		/// </summary>
		/// <returns>The newly copied stack.</returns>
		public IteratorStack Copy()
		{
			IteratorStack copy = new IteratorStack();
 
			// Frames are copied bottom to top so the order is kept. With three frames, Peek(2),
			// Peek(1) and Peek(0) are base[0], base[1] and base[2].
			for ( int i = Count; i > 0; i-- )
				copy.Add( Peek( i - 1 ).Copy() );
            return copy;
		}
	}

	/// <summary>
	/// Collections are implementated as a tree with a type of entry at 
	/// each node in the tree. This class maintaisn the tree and provides 
	/// a public interface for building and using collections.
	/// </summary>
	internal class FICollectionBase : FICollection
	{
		/// <summary>
		/// createan empty collection
		/// </summary>
		public FICollectionBase()
		{	
			valid = true;
			dirtyList = true;
			attributeNames = new StringCollection();
		}


		#region Public members - Defined in the FICollection interface
		/// <summary>
		/// Implementation of the IASMNCollection.Iterator property.
		/// </summary>
		public override IASMNCollectionIterator Iterator
		{
			get
			{
				// Each call returns a new iterator, so callers do not share a position.
				return new FICollectionIteratorBase( this );
			}
		}

		/// <summary>
		/// Implementation of the IASMNCollection.Count property.
		/// </summary>
		public override int Count
		{
			get
			{
				// This is the number of linked leaves, not of tree nodes.
				return leafCount;
			}
		}

		/// <summary>
		/// Implementation of the IASMNCollection.AtTop property.
		/// </summary>
		public override FIIterator AtTop
		{
			get
			{
				if ( top == null )
					return null;
				return new FIIteratorBase( top.Entry, true, top );
			}
		}

		/// <summary>
		/// Implementation of the IASMNCollection.Invalidate method.
		/// </summary>
		public override void Invalidate()
		{
			valid =  false;
			if ( top != null ) 
				top.Invalidate( true );
		}

		/// <summary>
		/// Implementation of the IASMNCollection.Reacquire method.
		/// </summary>
		public override void Reacquire()
		{
			// The valid flag turns repeated calls into no-ops until the next Invalidate.
			if ( !valid )
			{
				valid = true;
				if ( top != null )
					top.Reacquire( true, true );
			}
		}

		/// <summary>
		/// Implementation of IASMNCollection.GetAttributeValue method.
		/// </summary>
		public override FIAttribute[] GetAttributeValue( string attribute )
		{
			FICollectionIteratorBase iter = new FICollectionIteratorBase( this );
			FIAttribute[] values = FIAttribute.CreateArray( Count );
			int i = 0;
			while ( !iter.AtEnd )
			{
				FIAttribute val = values[i];
				val.SetNull();
				values[i] = iter.GetNamedAttribute( attribute, ref val );
				iter.Next();
				i++;
			}
			return values;
		}

		/// <summary>
		/// Implementation of the IASMNCollection.GetAttribute method, no type return.
		/// </summary>
		public override IASMNAttribute[] GetAttribute( String name ) 
		{
			IASMNAttribute[] attributes = new IASMNAttribute[leafCount];
			CollectionElement item = firstLeaf;
			int ii = 0;
			for ( ; item != null; item = item.Next )
			{
				IASMNAttrCursor cursor = item.Entry.CreateAttributeCursor( item );
				attributes[ii++] = cursor.Find( name );
			}
			return attributes;
		}

		/// <summary>
		/// Implementation of the IASMNCollection.SetAttribute method.
		/// </summary>
		public override FIError SetAttribute( FIAttribute attribute,
			FIAttribute[] values, ref FIError error  )
		{
			FICollectionIteratorBase iter =
				new FICollectionIteratorBase( this );

			FIError tmpError = new FIError();
			error.SetNull();
			FIAttribute existingValue = new FIAttribute();
			int i = 0;
			while ( !iter.AtEnd )
			{
				tmpError.SetNull();
				iter.GetNamedAttribute( attribute, ref existingValue );
				// Values are matched by position in iteration order. Only differing ones are
				// written, and the loop goes on after a failure.
				if ( existingValue.CompareTo( values[i]) != 0 )
				{
					iter.SetNamedAttribute( attribute, values[i], 
						ref tmpError );
				}
				i++; 
				// tmpError is reset for each element, so error ends as the last failure and stays
				// null if there was none.
				if ( !tmpError.IsNull )
					error = tmpError;
				iter.Next();
			}
			return error; 
		} 

		/// <summary>
		/// Implementation of the IASMNCollection.SetAttribute method. No errors..
		/// </summary>
		public override void SetAttribute( string name, FIAttribute[] values )
		{
			FIError error = new FIError();
			this.SetAttribute( new FIAttribute( name ), values, ref error );
		}

		/// <summary>
		/// Implementation of the FICollection.Backup method.
		/// </summary>
		public override string Backup()
		{
			string retVal = 
				"<?xml version=\"1.0\" ?>" + 
				"\n" + "<CollectionBackup>" + "\n";

			if ( top != null )
				retVal += top.Backup( 0 );

			// Restore looks for the CollectionBackup element written here.
			retVal += "</CollectionBackup>" + "\n";

			return retVal;
		}

		/// <summary>
		/// Implementation of the FICollection.Restore method.
		/// </summary>
		public override void Restore( IASMNIterator baseIter, string xmlBackup )
		{
			dirtyList = true;

			// The exact type is compared, so a subclass of FIIteratorBase is rejected too.
			if ( baseIter.GetType() != typeof(FIIteratorBase ) )
				throw new Exception("Can only restore collection with the "+
					"same implementation of the iterator" );
			// restoreTop must be set before parsing, since the restored top node takes this entry.
			restoreTop = ( (FIIteratorBase) baseIter ).TopEntry;
			Clear();

			XmlTextReader reader = 
				new XmlTextReader( new StringReader( xmlBackup ) );
			// With no resolver, external DTDs and entities named in the backup are not fetched.
			reader.XmlResolver = null;

			try
			{
				while ( reader.Read() )
				{
					switch ( reader.NodeType )
					{
						case XmlNodeType.Element:
							if (reader.Name == "CollectionBackup" )
								XmlRestoreCollectionBackup( reader );
							break;
						case XmlNodeType.EndElement:
							break;
					}
				}
			}
			catch ( System.Xml.XmlException )
			{
				// Malformed XML leaves the collection empty and returns without throwing or
				// reacquiring.
				top = null;
				Clear();
				return ;
			}
			
			FIIteratorBase iter = (FIIteratorBase) baseIter;
			if ( top != null )
				top.Entry = iter.TopEntry;
			// Reacquire does work only if Invalidate ran and no Reacquire has run since.
			this.Reacquire();
		} 

		/// <summary>
		/// Implementation of the FICollection.Deleted event.
		/// </summary>
		public override event System.EventHandler Deleted
		{
			// Synchronized locks on this instance, so add and remove never run at the same time.
			[ System.Runtime.CompilerServices.MethodImpl
				 ( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ]
			add
			{
				// Leaves are hooked when the first handler is added and unhooked when the last is
				// removed. Each leaf therefore forwards once, however many handlers are attached.
				// Leaves linked in between are not hooked by these accessors.
				if ( deletedHandlers == null ) 
				{
					CollectionElement item = firstLeaf;
					while ( item != null )
					{
                        item.Deleted += new EventHandler(OnDeleted);
						item = item.Next;
					}
				}
				deletedHandlers += value;
			}
			[ System.Runtime.CompilerServices.MethodImpl
				 ( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ]
			remove
			{
				deletedHandlers -= value;
				if ( deletedHandlers == null ) 
				{
					CollectionElement item = firstLeaf;
					while ( item != null )
					{
                        // A new delegate for the same method and target compares equal, so this
                        // removes the one added above.
                        item.Deleted -= new EventHandler(OnDeleted);
						item = item.Next;
					}
				}
			}
		}

		/// <summary>
		/// Implementation of the FICollection.DataChanged event.
		/// </summary>
		public override event System.EventHandler DataChanged
		{
			[ System.Runtime.CompilerServices.MethodImpl
				 ( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ]
			add
			{
				if ( dataChangedHandlers == null ) 
				{
					CollectionElement item = firstLeaf;
					while ( item != null )
					{
                        item.DataChanged += new EventHandler(OnDataChanged);
						item = item.Next;
					}
				}
				dataChangedHandlers += value;
			}
			[ System.Runtime.CompilerServices.MethodImpl
				 ( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ]
			remove
			{
				dataChangedHandlers -= value;
				if ( dataChangedHandlers == null ) 
				{
					CollectionElement item = firstLeaf;
					while ( item != null )
					{
                        item.DataChanged -= new EventHandler(OnDataChanged);
						item = item.Next;
					}
				}
			}
		}

		/// <summary>
		/// Implementation of the IASMNCollection.IndexOf method.
		/// Return -1 if element is not a member of the collection.
		/// </summary>
		public override int IndexOf(  FIIterator element )
		{
			CollectionElement child = Find( element );
			if ( child == null )
				return -1; 
			
			// The index is the number of leaves before the element in the chain, so the third leaf
			// gives 2.
			int returnValue = 0;
			while ( (child = child.Previous) != null )
				returnValue++;
			return returnValue;
		}
		
		/// <summary>
		/// Implementation of the IASMNCollection.Clear method.
		/// </summary>
		public override void Clear()
		{
			top = null;
			firstLeaf = null;
			lastLeaf = null;
			leafCount = 0;
		}

		/// <summary>
		/// Implementation of the IASMNCollection.Remove method.
		/// Removes element from the collection if it is a member 
		/// and returns true. Returns false if the element is 
		/// not a member of the collection.
		/// </summary>
		public override bool Remove( IASMNIterator element )
		{
			if ( typeof( FIIterator ).IsInstanceOfType( element ) )
			{
				CollectionElement child = Find( (FIIterator) element );
				return DeleteElement( child );
			}
			return false;
		}

		/// <summary>
		/// Implementation of the IASMNCollection.RemoveAt method.
		/// Removes object at position indicated by index. Returns 
		/// true if position exists and false, otherwise.
		/// </summary>
		public override bool RemoveAt( int index )
		{
			CollectionElement child = firstLeaf;
			
			// An index past the end leaves child null, and DeleteElement then returns false.
			for ( ; index > 0 && child != null; child = child.Next, index-- );
	
			return DeleteElement( child );
		}
 
		/// <summary>
		/// Implementation of the IASMNCollection.Clone property. 
		/// Create a copy of the current collection.
		/// </summary>
		public override IASMNCollection Clone
		{
			get
			{
				FICollectionBase copy = new FICollectionBase();
				FICollectionIteratorBase iter = new FICollectionIteratorBase(copy);
				iter.InsertCollection( this, eInsertLocation.BEFORE );
				return copy;
			}
		}

		/// <summary>
		/// Implementation of the IASMNCollection.AttributeList property.
		/// </summary>
		public override string[] AttributeList
		{
			get
			{
				// The name list is rebuilt only when dirtyList is set. A copy is returned, so
				// callers cannot change the cache.
				if ( dirtyList )
					BuildAttributeList();
				string[] list = new string[attributeNames.Count];
				attributeNames.CopyTo( list, 0 );
				return list;
			}
		}

		/// <summary>
		/// Impelmentation of the IASMNCollection.AttributeCount property.
		/// </summary>
		public override int AttributeCount
		{
			get
			{
                if (dirtyList)
					BuildAttributeList();
                return attributeNames.Count;
			}
		}

		/// <summary>
		/// Implementation of the IASMNCollection.GetAttributes method.
		/// </summary>
		public override IASMNAttribute[] GetAttributes( string[] filters )
		{
			// No filters means every name in AttributeList.
			if ( filters == null || filters.Length == 0 )
			{
				if ( dirtyList )
					BuildAttributeList();
				filters = AttributeList;
			}
			IASMNAttribute[] returnValue = 
				new IASMNAttribute[ filters.Length * leafCount ];

			for ( int attr = 0; attr < filters.Length; attr++ )
			{
				IASMNAttribute[] values = GetAttribute( filters[attr] );
				for ( int i = 0; i < leafCount; i++ )
					returnValue[ attr * leafCount + i ] = values[i];
			}

			return returnValue;
		}

		/// <summary>
		/// Implementation of the IASMNCollection.GetAttributeValues method.
		/// </summary>
		public override FIAttribute[] GetAttributeValues( string[] filters )
		{
			if ( filters == null || filters.Length == 0 )
			{
				if ( dirtyList )
					BuildAttributeList();
				filters = AttributeList;
			}
			FIAttribute[] returnValue = 
				new FIAttribute[ filters.Length * leafCount ];

			for ( int attr = 0; attr < filters.Length; attr++ )
			{
				FIAttribute[] values = GetAttributeValue( filters[attr] );
				for ( int i = 0; i < leafCount; i++ )
					returnValue[ attr * leafCount + i ] = values[i];
			}

			return returnValue;
		}
		
		/// <summary>
		/// Implementation of the IASMNCollection.SetSpecificAttributes method.
		/// </summary>
		public override void SetSpecificAttributes( string[] names, 
			int[] offsets, FIAttribute[] values )
		{
			FIError error = new FIError();
			FIAttribute oldValue = new FIAttribute();
			FIAttribute attribute = new FIAttribute();
			FICollectionIteratorBase scanIter = 
				new FICollectionIteratorBase( this );
			int currentPos = -1;
			int nextItem;
			// names, offsets and values are parallel arrays read at the same index. Offsets are
			// positions in iteration order.
			for ( int i = 0; i < names.Length; i++ )
			{
				if ( offsets[i] != currentPos )
				{
					if ( currentPos < 0 )
					{
						scanIter.Reset();
						nextItem = 0;
					}
					else
						nextItem = currentPos;
				
					// From a reset this calls Next offsets[i] times, so offset 2 lands on the
					// third element. It stops early at the end.
					for ( ; nextItem++ < offsets[i] && !scanIter.AtEnd; 
						scanIter.Next() );
				}
				attribute = names[i];
				scanIter.GetNamedAttribute( attribute, ref oldValue );
				// TR126979 - Fix collection attributes with backup/restore
				if ( (object) values[i] != (object) oldValue )
					scanIter.SetNamedAttribute( attribute, 
						values[i], ref error ); 
			}
		 }

		#endregion

		#region Event handling and event handlers

        /// <summary>
        /// Event handler for the the collection data changed event
        /// </summary>
		private void OnDataChanged(object sender, System.EventArgs args)
		{
			if ( dataChangedHandlers != null )
			    dataChangedHandlers( this, args );
		}
       		
        /// <summary>
        /// Event handler for the collection's deleted event.
        /// </summary>
		private void OnDeleted(object sender, System.EventArgs args)
		{
			if ( deletedHandlers  != null )
			    deletedHandlers( this, args );
		}
		#endregion

		#region Manipulation of collection

		/// <summary>
		/// Builds a collection holding the children of the given iterator position.
		/// </summary>
		/// <param name="source">Iterator at the parent position.</param>
		/// <returns>A new collection with the children.</returns>
		public static FICollectionBase CollectionOfChildren( FIIterator source )
		{
			FICollectionBase collection = new FICollectionBase();
			FICollectionIterator iter = new FICollectionIteratorBase( collection );
			FIIterator child = source.Clone;
			if ( child.MoveToFirstChild() )
			{
				iter.InsertElement( child, eInsertLocation.BEFORE );
				iter.Next();
				iter.Next();
				while ( child.MoveToNextSibling() )
				{
					iter.InsertElement( child, eInsertLocation.BEFORE );
					iter.Next();
					iter.Next();
				}
			}
			return collection;
		}
		
		/// <summary>
		/// Does a find of the element provided as an argument on the collection.
		/// </summary>
		/// <returns>Element if found. null if element not in collection.
		/// </returns>
		private CollectionElement Find( FIIterator iterator )
		{
			CollectionElement child = top;
			if ( child == null )
				return null;
			FIIteratorBase iter = (FIIteratorBase) iterator;
			IteratorStack stack = iter.Stack;
			int level = stack.Count;
			
			// stack[0] holds the entry matched by top itself, so the walk starts at frame 1 and
			// ends on the iterator's own entry. With three frames it matches stack[1].entry, then
			// stack[2].entry, then iter.Entry. An empty stack returns top.
			for ( int i = 1; i <= level;  i++ )
			{
				Entry entry = i < level ? stack[ i ].entry : iter.Entry;
				child = child.Find( entry );
				if ( child == null )
					return null;
			}
			return child;
		}

		/// <summary>
		/// Initiates an element removal.
		/// </summary>
		private void RemoveElement( CollectionElement element )
		{
			if ( element == null )
				return;
			if ( element.Tree != this )
				return;
			// Every chain member except firstLeaf has a Previous. So this returns while the
			// element is still a leaf in the chain, or while it still has children.
			if ( element.Previous != null || firstLeaf == element ||
				 element.Count != 0 )
				return;
			CollectionElement parent = element.Parent;
			if ( parent != null )
			{
				element.Clear();
				// Pruning climbs until an ancestor is still in the chain or still has children.
				// Reaching an element with no parent empties the whole collection.
				RemoveElement( parent );
			}
			else
				Clear();
			dirtyList = true;
		}
		
		/// <summary>
		/// Called from Remove or RemoveAt, performs comman operations 
		/// and invokes element specific element removal.
		/// </summary>
		/// <param name="element">Element to remove.</param>
		/// <returns>true if element is deleted, false if it is not.</returns>
		private bool DeleteElement( CollectionElement element )
		{
			if ( element == null )
				return false;
			if ( element.Tree != this )
				return false;
			// Unlinking first lets the chain test in RemoveElement pass for this element.
			LeafRemove( element );
			element.Next = null;
			element.Previous = null;
			RemoveElement( element );
			return true;
		}

		/// <summary>
		/// Merge is the method wher the current position of the iterator is 
		/// captured and the necessary information is added to the collection. 
		/// </summary>
		/// <param name="iter">The iterator at the position to be merged.</param>
		/// <returns>The new element or null if an existing element is found 
		/// and discarded.</returns>
		protected internal CollectionElement Merge( FIIterator iter )
		{
			dirtyList = true;
			CollectionElement helem, telem;
			// Retrieve the stack frame of the iterator.
			FIIteratorBase iterator = (FIIteratorBase) iter;
			IteratorStack stack = iterator.Stack;
			int level = stack.Count;
			
			// make sure the collection is not empty
			if ( this.top == null )
			{
				this.top = new CollectionElement( null, this, null );
				// The bottom frame's entry becomes the top, which is the frame Find skips. On an
				// empty collection, an iterator with an empty stack gets the new top back. On a
				// non-empty one it gets null.
				this.top.Entry = level == 0 ? iterator.Entry : 
					stack[0].entry;
				this.top.ClearIds();
				this.top.Key = "Top";

				// make the top of the collection. 
                // This supports the collection.attrs
				if ( level == 0 )
					return this.top;
			}
			else if ( level == 0 )
				return null;

			// start at the top
			helem = this.top;
			CollectionElement newelem =
				new CollectionElement( null, this, null );
				
			 // populate all the existing elements
			for ( int i = 1; i < level; i ++ )
			{
				// newelem is only a probe until it is attached. While a matching child exists, its
				// Entry is overwritten on the next pass, and a fresh probe is made only after one
				// has been added.
				newelem.Entry = stack[i].entry;
				telem = helem.Find( newelem.Entry );
				if ( telem != null )
				{
					helem = telem;
				}
				else
				{
					// if we make it here, then we must create a new 
					// element 
					newelem.Key = newelem.Entry.Name;
					helem.AddChild( newelem );
					newelem.Parent = helem;

					newelem.GetIds();
					helem = newelem;
					newelem = 
						new CollectionElement( null, this, null );
				}
			}

			// need to deal with this one as special (it could be 
			// the same as an existing element
			
			newelem.Entry = iterator.Entry;
			// populate the id and name fields in newelem

			telem = helem.Find( newelem.Entry );
			
			// An element already present yields null rather than a duplicate.
			if ( telem != null )
			{
				// already there! The difference we merge is new diff
				return null;
			}

			newelem.Key = newelem.Entry.Name;
			helem.AddChild( newelem );
			newelem.Parent = helem;

			newelem.GetIds();
			return newelem;
		}

		/// <summary>
		/// Merge two collection objects together. Neither of the collections is destroyed
		/// after the merge. Contents are not copied from the other collection. The elements
		/// are shared. 
		/// </summary>
		/// <param name="other">Another collection object to be merged with.</param>
		protected internal void Merge( FICollectionBase other)
		{
			if ( other.top == null )
				return;

			dirtyList = true;
			
			// if our collection is empty, just build the top of
			// it from the other collection.
			if ( this.top == null )
			{
				this.top = new CollectionElement( null, this, null );
				this.top.Entry = other.top.Entry;
				this.top.Key = "Top";
				this.top.ClearIds();
			}

			// now, merge the trees as per usual. The merged trees
			// share the same children arrays.

			if ( other.top.Next != null )
			{
				// other.top is linked in other's leaf chain. If this.top has no Next, it takes
				// other.top's place there; otherwise other.top is just unlinked. Both calls change
				// other's chain and count.
				if ( this.top.Next == null )
					other.LeafSplice( this.top, other.top );
				else
					other.LeafRemove( other.top );
			}

			this.top.MergeChildren( other.top );
		}

		/// <summary>
		/// builds the attribute list.
		/// </summary>
		private void BuildAttributeList()
		{
			// Names are unique and kept in the order first met while walking the leaves. A leaf
			// without an Entry adds nothing.
			attributeNames.Clear();
			CollectionElement item = firstLeaf;
			while ( item != null)
			{
				if ( item.Entry != null )
				{
					IASMNAttrCursor cursor =
						item.Entry.CreateAttributeCursor( item );
					while ( !cursor.AtEnd )
					{

						if ( attributeNames.Contains( cursor.Name ) == false )
						{
							attributeNames.Add( cursor.Name );
						}
						cursor.Next();
					}
				}
				item = item.Next;
			}
			dirtyList = false;
		}
		
		#region FICollection.CreateCollectionFromASIcf

		/// <summary>
		/// Create a collection from a .cf file.
		/// </summary>
		/// <param name="baseIterator">Any iterator to the proper 
		/// database type.</param>
		/// <param name="contents">Contents of the ASIcf file.</param>
		/// <returns>A new IASMNCollection object.</returns>
		public static IASMNCollection CreateCollectionFromASIcf(
			FIIterator baseIterator, string contents )
		{
			FICollectionBase c = new FICollectionBase();
 
			StringCollection paths = new StringCollection();
            XmlTextReader reader =
                            new XmlTextReader(new StringReader(contents));
            reader.XmlResolver = null;


			while ( reader.Read() )
			{
				if (reader.NodeType == XmlNodeType.Element &&
					reader.Name == "Path" )
				{
					// Every Path element counts, at any depth, and its text is taken as the path.
					paths.Add( reader.ReadString() );
				}
			}

			// build a "real" collection to do auto adds, etc. we need to create
			// a new one since building a H&S is break mode dependent (need to add
			// break mode and sequence information - impossible to build from
			// c#
			CollectionBuilder  collBuilder = new CollectionBuilder( baseIterator );
			FICollectionIteratorBase iter = new FICollectionIteratorBase( c );
			StringEnumerator pathEnum = paths.GetEnumerator();
			while ( pathEnum.MoveNext() )
			{
				// Paths are inserted in document order; a null position is skipped.
				FIIterator pos = collBuilder.Insert( pathEnum.Current );
				if ( pos != null )
					iter.InsertElement( pos, eInsertLocation.BEFORE );
			}

			return c;
		}

		#endregion
		
		#region Backup/Restore methods of collection
		private void XmlRestoreCollectionBackup( XmlReader reader )
 		{
			dirtyList = true;
			try
			{
				while ( reader.Read() )
				{
					switch ( reader.NodeType )
					{
						case XmlNodeType.Element:
							if (reader.Name == "Pathnode" )
								XmlRestorePathnode( reader, true, null );
							break;
						case XmlNodeType.EndElement:
							// Returning at this end tag hands control back to the loop in Restore.
							if (reader.Name == "CollectionBackup" )
								return; // finally we're done
							break;
					}
				}
			}
			catch ( XmlException exp )
			{
				throw exp;
			}
		}
		

		private void XmlRestorePathnode( XmlReader reader, bool isTop, 
			CollectionElement parent )
		{
			// retrieve the attributes
			string id = reader.GetAttribute("id");
			string seq = reader.GetAttribute("loc");

			CollectionElement element =
				new CollectionElement( parent, this, null );

			if ( id != null )
			{
				element.Key = id;
			}
			if ( seq != null )
			{
				// Convert.ToInt32 throws FormatException or OverflowException for a loc that is
				// not a base-10 Int32. Neither is caught by the XmlException handler in Restore.
				element.Sequence = System.Convert.ToInt32( seq, 10 );
			}
			else
			{
				element.Sequence = -2;
			}
			
			// now, sort out the linked list of leafs
			LeafInsertBySeqno( element );

			// A node restored without loc is linked at the tail with Sequence -2. Once its first
			// child is read, it is unlinked and set to -1, so later siblings do not unlink it
			// again. Only childless nodes stay in the chain.
			if ( parent != null && parent.Sequence == -2 )
			{
				LeafRemove( parent );
				parent.Sequence = -1;
			}

			// now, add ourselves to the parent

			if ( isTop == true )
			{
				// The top node takes the entry of the iterator passed to Restore.
				element.Entry = restoreTop;
				top = element;
			}
			else if ( parent != null )
			{
				element.Reacquire( false, false );
				parent.AddChild( element );
			}
			// A self-closing Pathnode has no end tag. Reading on would take its siblings, and the
			// parent's closing tag, as its own children.
			if ( reader.IsEmptyElement )
				return;

			// child nodes

			try
			{
				while ( reader.Read() )
				{
					switch ( reader.NodeType )
					{
						case XmlNodeType.Element:
							if (reader.Name == "Pathnode" )
								XmlRestorePathnode(	reader, false, element );
							break;
						case XmlNodeType.EndElement:
							// The matching end tag ends this node; nested Pathnode end tags are
							// consumed by the recursive calls.
							if (reader.Name == "Pathnode" )
								return; // finally we're done
							break;
					}
				}
			}
			catch ( System.Xml.XmlException exp )
			{
				throw exp;
			}
		}

		#endregion
		#endregion

		#region Leaf manipulation
		/// <summary>
		/// Insert an element into the linked list on leaves
		/// based on the sequence member in the element.
		/// </summary>
		/// <param name="insert">Element to be added.</param>
		protected internal void LeafInsertBySeqno( CollectionElement insert  )
		{
			// Sequence -1 never joins the chain and -2 goes to the tail. Any other value is placed
			// in ascending order ahead of the -2 leaves.
			if ( insert.Sequence == -1 )
			{
				// TR#156449: This state can happen as a result of merging
				// a discretefirst collection into a non-discrete collection.
				//
				// This should have the same behavior as unit outlets in 
				// 4.0, so we let the new element float and not get into the 
				// linked list of children.
			}
			else if ( insert.Sequence == -2 )
			{
				LeafInsertBefore( insert, null );
			}
			else if ( firstLeaf == null )
			{
				LeafInsertBefore( insert, null );
			}
			else if ( insert.Sequence < firstLeaf.Sequence )
			{
				LeafInsertBefore( insert, firstLeaf );
			}
			else
			{
				CollectionElement nextLeaf = firstLeaf;
				// The scan stops before a -2 leaf, or before the first leaf whose Sequence is not
				// smaller. An equal Sequence therefore lands ahead of existing ones: with 1, 3, 5
				// linked, 3 goes after 1 and 4 goes after 3.
				while ( nextLeaf.Next != null && nextLeaf.Next.Sequence != -2 && 
					insert.Sequence > nextLeaf.Next.Sequence )
					nextLeaf = nextLeaf.Next;
				LeafInsertAfter( insert, nextLeaf );
			}
		}

		/// <summary>
		/// Insert an element into the ordered linked list of leaves
		/// in the tree. 
		/// </summary>
		/// <param name="insert"> The new leaf</param>
		/// <param name="loc"> The leaf in the tree that insert should be inserted before</param>
		protected internal void LeafInsertBefore( 
			CollectionElement insert, CollectionElement loc )
		{
					
			leafCount += 1;

			if (loc != null )
			{
				if ( loc.Previous != null )
					loc.Previous.Next = insert;
				else 
					firstLeaf = insert;
				insert.Previous = loc.Previous;
				insert.Next = loc;
				loc.Previous = insert;
			}
			else
			{
				// tail insert
				insert.Previous = lastLeaf;
				insert.Next = null;
				if ( lastLeaf != null )
					lastLeaf.Next = insert;
				else 
					firstLeaf = insert;
				lastLeaf = insert;
				
			}
		}

		/// <summary>
		/// Insert an element into the ordered linked list of leaves
		/// in the tree. 
		/// </summary>
		/// <param name="insert"> The new leaf</param>
		/// <param name="loc"> The leaf in the tree that insert should be 
		/// inserted after </param>
		protected internal void LeafInsertAfter( 
			CollectionElement insert, CollectionElement loc )
		{
			leafCount += 1;

			if (loc != null )
			{
				if ( loc.Next != null )
					loc.Next.Previous = insert;
				else 
					lastLeaf = insert;

				insert.Next = loc.Next;
				insert.Previous = loc;
				loc.Next = insert;
			}
			else
			{
				// head insert
				insert.Next = firstLeaf;
				insert.Previous = null;
				if ( firstLeaf != null )
					firstLeaf.Previous = insert;
				else 
					lastLeaf = insert;
				firstLeaf = insert;
			}
		}

		/// <summary>
		/// Insert an entire collection into the ordered linked list of leaves
		/// in the tree
		/// </summary>
		protected internal void LeafInsertBefore( 
			FICollectionBase insert, CollectionElement loc )
		{
			leafCount += insert.Count;

			if ( insert.firstLeaf == null || insert.lastLeaf == null )
				return;

			// insert keeps its own firstLeaf and lastLeaf, which now point into this chain; its
			// leaves are linked, not copied.
			if (loc != null )
			{
				if ( loc.Previous != null )
					loc.Previous.Next = insert.firstLeaf;
				else 
					firstLeaf = insert.firstLeaf;
				insert.firstLeaf.Previous = loc.Previous;
				insert.lastLeaf.Next = loc;
				loc.Previous = insert.lastLeaf;
			}
			else
			{
				// tail insert
				insert.firstLeaf.Previous = lastLeaf;
				insert.lastLeaf.Next = null;
				if ( lastLeaf != null )
					lastLeaf.Next = insert.firstLeaf;
				else 
					firstLeaf = insert.firstLeaf;
				lastLeaf = insert.lastLeaf;
			}
		}

		/// <summary>
		/// Insert an entir collection into the ordered linked list of leaves
		/// in the tree.
		/// </summary>
		protected internal void LeafInsertAfter( 
			FICollectionBase insert, CollectionElement loc )
		{
			leafCount += insert.Count;

			if ( insert.firstLeaf == null || insert.lastLeaf == null )
				return;

			if (loc != null )
			{
				if ( loc.Next != null )
					loc.Next.Previous = insert.lastLeaf;
				else 
					lastLeaf = insert.lastLeaf;
				insert.lastLeaf.Next = loc.Next;
				insert.firstLeaf.Previous = loc;
				loc.Next = insert.firstLeaf;
			}
			else
			{
				// head insert
				insert.lastLeaf.Next = firstLeaf;
				insert.firstLeaf.Previous = null;
				if ( firstLeaf != null )
					firstLeaf.Previous = insert.lastLeaf;
				else 
					lastLeaf = insert.lastLeaf;
				firstLeaf = insert.firstLeaf;
			}
		}

		/// <summary>
		/// Remove an element from the ordered linked list of leaves in the tree
		/// </summary>
		/// <param name="remove">The leaf to be removed from the linked list</param>
		protected internal void LeafRemove( CollectionElement remove )
		{
			leafCount -= 1;
			if ( remove.Previous != null )
				remove.Previous.Next = remove.Next;
			else 
				firstLeaf = remove.Next;

			if ( remove.Next != null )
				remove.Next.Previous = remove.Previous;
			else 
				lastLeaf = remove.Previous;

			remove.Previous = null;
			remove.Next = null;
		}

		/// <summary>
		/// Splice one node, for the other. This is used sometimes in merge, 
		/// when the new node from one tree corresponds the node in another 
		/// tree. But we can avoid having to remove the new node, and then 
		/// re-add the node we are merging with (since it may contain a lot 
		/// of children that would be non-trivial to move over, since we 
		/// would need to build the whole subtree)
		/// </summary>
		/// <param name="add"> The leaf being added</param>
		/// <param name="remove">The leaf being removed</param>
		protected internal void LeafSplice( 
			CollectionElement add, CollectionElement remove )
		{
			// Previous is read before LeafRemove nulls it. If remove was the first leaf, Prev is
			// null and add becomes the new head.
			CollectionElement Prev = remove.Previous;
			LeafRemove( remove );
			LeafInsertAfter( add, Prev );
		}


		/// <summary>
		/// Tag the current order of the leaves in the tree (in order)
		/// and return an array of pointers to be used to restore this 
		/// order at a later time
		/// </summary>

		protected internal CollectionElement[] LeafSave()
		{
			CollectionElement[] saveArray = 
				new CollectionElement[leafCount];

			CollectionElement item = firstLeaf;
			// leafCount must equal the number of linked leaves. A shorter chain makes item null
			// before the loop ends.
			for ( int i = 0; i < leafCount; i++ )
			{
				saveArray[i] = item;
				item = item.Next;
			}
			return saveArray;
		}

		/// <summary>
		/// Restore an order to the leaves, based on the ordered array 
		/// given to us.
		/// </summary>
		protected internal void LeafRestore( CollectionElement[] saved )
		{
			// Only Next and Previous of the saved elements are rewritten. saved must hold distinct
			// elements, and any leaf left out keeps its old links.
			leafCount = saved.Length;
			
			if ( leafCount == 0 )
			{
				firstLeaf = null;
				lastLeaf = null;
				return;
			}
			CollectionElement prev = saved[0];
			firstLeaf = prev;
			firstLeaf.Previous = null;
 
			for ( int i = 1; i < leafCount; i++ )
			{
				CollectionElement elem = saved[i];
				prev.Next = elem;
				elem.Previous = prev;
				prev = elem;
			}
			lastLeaf = saved[leafCount - 1];
			lastLeaf.Next = null;
		}
 
		/// <summary>
		/// Mark that there are no leaves
		/// </summary>
		protected internal void LeafClear()
		{
 			firstLeaf = null;
			lastLeaf = null;
			leafCount = 0;
		}
 
		/// <summary>
		/// Retrieve the element at a specific index (in order) in this tree.
		/// </summary>
		/// <returns> The element at the given index</returns>
		protected internal CollectionElement LeafElement( int index )
		{
			CollectionElement retVal = null;

			// A negative index, or one past the end, returns null.
			if ( index >= 0 )
			{
				for ( retVal = firstLeaf; retVal != null; retVal = retVal.Next )
				{
					if ( index == 0 )
						break;

					index--;
				}
			}

			return retVal;
		}
		
		/// <summary>
		/// Property to access the top element of the collection tree.
		/// </summary>
		protected internal CollectionElement TopElement
		{
			get
			{
				return top;
			}
			set
			{
				// Setting the top marks the attribute list for rebuild but leaves the leaf chain
				// alone.
				top = value;
				dirtyList = true;
			}
		}
		#endregion

		#region member variables

		private CollectionElement top;
		private Entry restoreTop;
		private bool valid;
		private bool dirtyList;
		private StringCollection attributeNames;
        private EventHandler dataChangedHandlers;
        private EventHandler deletedHandlers;
		private int leafCount;
	
		/// <summary>
		/// Element to store the first leaf in the collection.
		/// </summary>
		protected internal CollectionElement firstLeaf ; 
    
		/// <summary>
		/// Element to store the last leaf in the collection.
		/// </summary>
		protected internal CollectionElement lastLeaf;
		#endregion
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Belnelia.ZALDETIA.FastIterator.Interfaces;


namespace Belnelia.ZALDETIA.FastIterator.Base
{
	/// <summary>An implementation for an FIIterator.</summary>
	/// <remarks>
	/// The FIIterator is a container of FIEntries.  It may be
	/// thought of as a path within an FIContext, pointing to a specific FIEntry.</remarks>
	internal class FIIteratorBase : FIIterator
	{
        /// <summary>
        /// Attributes written in ATTRAPPAVAIL mode. Anything not in this list is left out of that
        /// XML.
        /// </summary>
        protected static FIAttribute[] defaultInclude = new FIAttribute[] { new FIAttribute("type"),
                                                                            new FIAttribute("value"),
                                                                            new FIAttribute("uom") };

        // Entry object this iterator points to
		private Entry entry;
        // Iterator's variables
		private FIVarSet variableSet;
        // Stack needed to maintain path traversal and backup
		private IteratorStack stack;
        // True if the iterator is allowed to walk back up the tree 
        private bool allowRecursion;
        // Globally set the display unit for the iterator.
        private string currentUOM;

		/// <summary>Constructor</summary>
		/// <remarks>
		/// Clients should not instantiate any type of FIIterator directly.
		/// This is handled by calling FIContext.CreateIterator()
		/// or FIIterator.Clone() if an existing iterator needs a new
		/// iterator to the same point in the hierarchy.
		/// </remarks>
		public FIIteratorBase()
        {
			variableSet = new FIVarSet();
			entry = Belnelia.ZALDETIA.FastIterator.Entry.Empty();
			stack = new IteratorStack();
            allowRecursion = false;
        }

        /// <summary>Constructor</summary>
        /// <remarks>
        /// Clients should not instantiate any type of FIIterator directly.
        /// This is handled by calling FIContext.CreateIterator()
        /// or FIIterator.Clone() if an existing iterator needs a new
        /// iterator to the same point in the hierarchy.
        /// </remarks>
        /// <param name="source">Node container for the real object</param>
        public FIIteratorBase(IASMNNodeContainer source)
            : base(source)
        {
            variableSet = new FIVarSet();
            entry = Belnelia.ZALDETIA.FastIterator.Entry.Empty();
            stack = new IteratorStack();
            allowRecursion = false;
        }

        /// <summary>Constructor</summary>
        /// <remarks>
        /// Clients should not instantiate any type of FIIterator directly.
        /// This is handled by calling FIContext.CreateIterator().
        /// </remarks>
        /// <param name="entry">Entry data to use</param>
        /// <param name="allowRecursion">true if traversal can proceed into children that are part of the stack</param>
        public FIIteratorBase(Entry entry, bool allowRecursion)
        {
            variableSet = new FIVarSet();
            this.entry = entry;
            stack = new IteratorStack();
            this.allowRecursion = allowRecursion;
        }

        /// <summary>Constructor</summary>
        /// <remarks>
        /// Clients should not instantiate any type of FIIterator directly.
        /// This is handled by calling FIContext.CreateIterator().
        /// </remarks>
        /// <param name="entry">Entry data to use</param>
        /// <param name="allowRecursion">true if traversal can proceed into children that are part of the stack</param>
        /// <param name="source">Node container for the real object</param>
        public FIIteratorBase(Entry entry, bool allowRecursion, IASMNNodeContainer source)
            : base(source)
        {
            variableSet = new FIVarSet();
            this.entry = entry;
            stack = new IteratorStack();
            this.allowRecursion = allowRecursion;
        }

        /// <summary>FIEntry at the top of the stack</summary>
        /// <remarks>
        /// Top entry at the time of the call
        /// </remarks>
        protected internal Entry TopEntry
        {
            get
            {
                // Peek(0) is read elsewhere as the newest frame, so Peek(Count - 1) is the oldest
                // one: the entry the iterator stood on before its first descent. With no frames
                // this is the current entry.
                int count = stack.Count;
                if (count == 0)
                {
                    return entry;
                }
                return stack.Peek(stack.Count - 1).entry;
            }
        }

        /// <summary>Iterator entry</summary>
        protected internal Entry Entry
        {
            get { return entry; }
        }

        /// <summary>Traversal stack</summary>
        protected internal IteratorStack Stack
        {
            get { return stack; }
        }

        /// <summary>Traverse an FIPath</summary>
        /// <remarks>
        /// Internal function used to resolve an FIPath
        /// </remarks>
        /// <param name="path">Path to be traversed</param>
        /// <param name="attributeName">Default attribute</param>
        /// <returns>true if successful</returns>
        private bool FollowPath(FIPathBase path, ref FIAttribute attributeName)
        {
            // Remember the depth so a failed deeper step can undo this step's push. An empty-name
            // step with only qualifiers does not push, so Level stays equal to level and nothing
            // is popped.
            int level = Level;
            bool val;
            if (SingleStepDown(path))
            {
                // A null Child marks the last step. Its attribute name, if any, is what the caller
                // asked to read.
                if (path.Child == null)
                {
                    if (path._attrname == null)
                    {
                        attributeName.SetNull();
                    }
                    else
                    {
                        attributeName.String = path._attrname;
                    }
                    val = true;
                }
                else if (FollowPath((FIPathBase)path.Child, ref attributeName))
                {
                    val = true;
                }
                else
                {
                    // Deeper recursive calls undo their own pushes, so only the frame added by
                    // this call's SingleStepDown is popped here.
                    if (Level > level)
                    {
                        MoveToParent();
                    }
                    val = false;
                }
            }
            else
            {
                val = false;
            }
            return val;
        }

        /// <summary>True if the iterator is positioned at the first node</summary>
        /// <remarks>
        /// The FIIterator may be thought of as path within an FIContext.  
        /// Since an entry may have siblings this method determines whether or 
        /// not the current position is the first sibling.
        /// </remarks>
        public override bool AtBegin
        {
            get { return stack.Peek(0).cursor.AtBegin(); }
        }

        /// <summary>True if the iterator is positioned after the last node</summary>
        /// <remarks>
        /// The FIIterator may be thought of as path within an FIContext.  
        /// Since an entry may have siblings this method determines whether or 
        /// not the current position is past the last sibling.
        /// </remarks>
        public override bool AtEnd
        {
            get { return stack.Peek(0).cursor.AtEnd(); }
        }

        /// <summary>Determine if traversal is done recursively</summary>
        /// <remarks>
        /// Unless the iterator was created with the allowRecursion flag set
        /// to true this prevents an iterator from traversing back up the
        /// hierarchy over previously used paths
        /// </remarks>
        /// <returns>true if an error occurs</returns>
        private bool BadRecursion()
        {
            try
            {
                if (!allowRecursion)
                {
                    // Compares the newest frame's cursor with every older one. A match means the
                    // descent has come back to a position already on the stack.
                    int end = stack.Count - 1;
                    for (int i = end - 1; i >= 0; i--)
                    {
                        if (stack[end].cursor.CompareTo(stack[i].cursor) == 0)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Check attribute, & compare operators for multiple qualifiers for 
        /// the iterator
        /// </summary>
        /// <param name="path">Path to check</param>
        /// <returns>value</returns>
        private bool CheckQualifiers(FIPathBase path)
        {
            bool value = true;
            if (path._quals.Count > 0)
            {
                // The first qualifier sets the starting result, inverted if NOT is set. Later ones
                // combine left to right. OR stops with true if the result so far is true;
                // otherwise it restarts from true. AND after a false result is skipped. Any other
                // qualifier replaces the result. Example: A AND B OR C with A false skips B and
                // returns C's result.
                FIPathBase.Qual qual = path._quals[0];
                value = CheckQualifier(qual);
                if ((qual._op & FIPathBase.OP.NOT) != 0)
                    value = !value;
                if (path._quals.Count > 1)
                {
                    for (int i = 1; i < path._quals.Count; i++)
                    {
                        qual = path._quals[i];
                        if ((qual._op & FIPathBase.OP.OR) != 0)
                        {
                            if (value)
                            {
                                break;
                            }
                            value = true;
                        }
                        if (!value && (qual._op & FIPathBase.OP.AND) != 0)
                        {
                            continue;
                        }
                        value = CheckQualifier(qual);
                        if ((qual._op & FIPathBase.OP.NOT) != 0)
                            value = !value;
                    }
                }
            }
            return value;
        }

        /// <summary>Check a single attribute qualifier & compare operator for traversal</summary>
        /// <param name="qual">Qualifier to check</param>
        /// <returns>value</returns>
        private bool CheckQualifier(FIPathBase.Qual qual)
        {
            FIAttribute attr = new FIAttribute();
            // The qualifier path is followed on a clone, so testing qualifiers never moves this
            // iterator.
            FIIteratorBase iter = (FIIteratorBase)Clone;
            if (iter.FollowPath(qual._path, ref attr))
            {
                FIAttribute val = new FIAttribute();
                FIAttribute name = new FIAttribute();
                // A path with no attribute name is an existence test when no value is expected.
                // Otherwise it compares the "value" attribute.
                if (attr.IsNull)
                {
                    if (qual._val == null || qual._val.IsNull)
                    {
                        return true;
                    }
                    name = "value";
                }
                else
                {
                    name = attr;
                }
                iter.GetNamedAttribute(name, ref val);
                // A missing (null) attribute fails the qualifier even when no value is expected.
                if (!val.IsNull)
                {
                    if (qual._val == null ||
                        qual._val.IsNull)
                    {
                        return true;
                    }
                    // A value starting with '%' names an iterator variable, for example "%x" reads
                    // variable x. If the variable is not found, the qualifier fails. An empty
                    // string is compared literally.
                    if (qual._val.String.Length > 0 &&
                        qual._val.String[0] == '%')
                    {
                        FIAttribute sval = new FIAttribute();

                        if (GetVar(qual._val.String.Substring(1), ref sval))
                        {

                            if (val.CompareTo(sval) == 0)
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        if (val.CompareTo(qual._val) == 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private FIAttribute GetIDsAttribute(FIAttribute ids, int stacklev)
        {
            ids.SetNull();
            // stacklev equal to stack.Count is allowed, because that index means the current
            // entry, not a frame.
            if (stacklev < 0 || stacklev > stack.Count)
            {
                return ids;
            }
            Entry entry;
            if (stacklev == Level)
            {
                entry = this.entry;
            }
            else
            {
                entry = stack[stacklev].entry;
            }
            if (entry != null)
            {
                Context context = entry.GetContext();
                if (context == null)
                {
                    return ids;
                }
                // Joins the "value" of every ID child with ", ", so two IDs give "A, B". With no
                // ID children ids stays null.
                EntryCursor iter = context.CreateCursor(InclIds.IDSONLY);
                if (iter.Seek(SeekOrigin.SeekBegin, 0))
                {
                    FIAttribute tmp = new FIAttribute();
                    entry = iter.GetEntry();
                    entry.GetNamedAttribute("value", ref ids);
                    while (iter.Seek(SeekOrigin.SeekCurrent, 1))
                    {
                        ids.Append(", ");
                        entry = iter.GetEntry();
                        entry.GetNamedAttribute("value", ref tmp);
                        ids.Append((string)tmp);
                    }
                }
            }
            return ids;
        }

        /// <summary>Move to child node</summary>
        /// <remarks>
        /// Internal function to traverse an FIContext
        /// </remarks>
        /// <param name="name">attribute name</param>
        /// <returns>true if successful</returns>
        private bool BaseMoveToChild(string name)
        {
            if (entry == null)
            {
                return false;
            }
            if (BadRecursion())
            {
                return false;
            }
            Context context = entry.GetContext();
            if (context == null)
            {
                return false;
            }
            // SeekByKey lands on the first child with this name. SingleStepDown then walks later
            // siblings from there.
            EntryCursor iter = context.CreateCursor(InclIds.NOIDS);
            if (iter.SeekByKey(SeekOrigin.SeekBegin, name))
            {
                Entry centry = iter.GetEntry();
                // The frame keeps the parent entry, the cursor now on the child, and the parent's
                // variables. The child starts with an empty set, and MoveToParent restores the
                // saved one.
                stack.Add(new IteratorFrame(entry, iter,
                    variableSet));
                variableSet = new FIVarSet();
                entry = centry;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>Solver object that the FIEntry belongs to</summary>
        /// <remarks>
        /// The solver that owns the current entry
        /// </remarks>
        public override Solver Solver
        {
            get
            {
                if (entry == null)
                {
                    return null;
                }
                return entry.GetSolver();
            }
        }

        /// <summary>Compare the entries of two iterator stacks</summary>
        /// <remarks>
        /// Compares the entries from the given level down to the bottom of the stacks.
        /// </remarks>
        /// <param name="lhs">First iter stack</param>
        /// <param name="rhs">Second iter stack</param>
        /// <param name="level">Level to start traversal</param>
        /// <returns>CompareOrder</returns>
        private CompareOrder RecursiveFIEntryCompare(IteratorStack lhs,
            IteratorStack rhs, int level)
        {
            if (level < 0)
            {
                return CompareOrder.EQUAL;
            }
            Entry e1 = lhs[level].entry;
            Entry e2 = rhs[level].entry;
            CompareOrder co = (CompareOrder)e1.CompareTo(e2);
            if (co == CompareOrder.EQUAL)
            {
                return co;
            }
            CompareOrder lower = RecursiveFIEntryCompare(lhs, rhs, level - 1);
            if (lower != CompareOrder.EQUAL)
            {
                return lower;
            }
            return co;
        }

        /// <summary>Create node XML</summary>
        /// <remarks>
        /// This calls CreateNodeXML with what = ATTRAPPAVAIL
        /// </remarks>
        /// <param name="xml">Receives xml data</param>
        /// <param name="depth">Depth of the recursive call</param>
        private void CreateNodeXML(ref FIAttribute xml, int depth)
        {
            CreateNodeXML(ref xml, depth, GetXmlAttributes.ATTRAPPAVAIL, null);
        }

        /// <summary>Create node XML</summary>
        /// <remarks>
        /// This method returns the xml representation of the iter stack
        /// </remarks>
        /// <param name="xml">Receives xml data</param>
        /// <param name="depth">Depth of the recursive call</param>
        /// <param name="what">What kind of xml to create</param>
        /// <param name="attrIncludes">List of attributes to include/exclude</param>
        private void CreateNodeXML(ref FIAttribute xml, int depth,
            GetXmlAttributes what, FIAttribute[] attrIncludes)
        {
            bool children;
            // Three spaces per depth level, so depth 2 indents by 6.
            int INDENT = 3;
            string spaces;
            children = HasChildren;
            spaces = new string(' ', depth * INDENT);
            xml.Append(spaces);
            xml.Append("<Node");
            CreateAttrXML(ref xml, what, attrIncludes);
            if (children)
            {
                xml.Append(">\n");
                // Children are walked by moving this iterator itself. The final MoveToParent puts
                // it back on the node it started from.
                if (MoveToFirstChild())
                {
                    while (!AtEnd)
                    {
                        CreateNodeXML(ref xml, depth + 1, what, attrIncludes);
                        MoveToNextSibling();
                    }
                    MoveToParent();
                }
                xml.Append(spaces);
                xml.Append("</Node>\n");
            }
            else
            {
                xml.Append("/>\n");
            }
        }

        /// <summary>Create attribute XML</summary>
        /// <remarks>
        /// This method returns the xml representation of the iterator attribute
        /// </remarks>
        /// <param name="xml">Receives xml data</param>
        /// <param name="what">What kind of xml to create</param>
        /// <param name="attribuesIncluded">List of attributes to include/exclude</param>
        private void CreateAttrXML(ref FIAttribute xml, GetXmlAttributes what,
            FIAttribute[] attribuesIncluded)
        {
            FIAttribute an = new FIAttribute();
            FIAttribute av = new FIAttribute();
            IAttributeCollection attrs = Attributes;
            if (attrs != null)
            {
                AttributeCursor iter = (AttributeCursor)attrs.CreateAttributeCursor(this);
                IASMNAttribute attribute;
                // The id is written first so it leads the element. The loop below skips "id" so it
                // appears only once.
                if (iter.SeekByKey(SeekOrigin.SeekBegin, "id"))
                {
                    attribute = iter.Current;
                    av = attribute.StringVal;
                    xml.Append(" id=\"");
                    // Values are escaped with SecurityElement.Escape so quotes, ampersands and
                    // angle brackets cannot break the attribute syntax.
                    xml.Append(System.Security.SecurityElement.Escape((string)av));
                    xml.Append("\"");
                }

                bool more = iter.Seek(SeekOrigin.SeekBegin, 0);
                while (more)
                {
                    iter.GetKey(ref an);
                    if (an.String != "id" &&
                        IncludeAttribute(an, what, attribuesIncluded))
                    {
                        attribute = iter.Current;
                        av = attribute.StringVal;
                        xml.Append(" ");
                        xml.Append((string)an);
                        xml.Append("=\"");
                        xml.Append(System.Security.SecurityElement.Escape((string)av));
                        xml.Append("\"");
                    }
                    more = iter.Seek(SeekOrigin.SeekCurrent, 1);
                }
            }
        }

        /// <summary>Determine attribute inclusion</summary>
        /// <remarks>
        /// Decides whether an attribute is written to the xml representation
        /// </remarks>
        /// <param name="attrname">Attribute name</param>
        /// <param name="what">What kind of xml to create</param>
        /// <param name="attrIncludes">Attribute list</param>
        /// <returns>true if the attribute is included</returns>
        private bool IncludeAttribute(FIAttribute attrname,
            GetXmlAttributes what, FIAttribute[] attrIncludes)
        {
            switch (what)
            {
                case GetXmlAttributes.NOATTR:
                    return false;
                case GetXmlAttributes.ALLATTR:
                    return true;
                case GetXmlAttributes.ATTRAPPAVAIL:
                    // A node with children does not write its own value or spec_value in this
                    // mode. Only names in defaultInclude are written at all.
                    if ((string)attrname == "value" ||
                        (string)attrname == "spec_value")
                    {
                        if (HasChildren)
                        {
                            return false;
                        }
                    }
                    for (int x = 0; x < defaultInclude.Length; x++)
                    {
                        if (defaultInclude[x].CompareTo(attrname) == 0)
                        {
                            return true;
                        }
                    }
                    return false;
                case GetXmlAttributes.ATTREXCLUDES:
                    // With no list, ATTREXCLUDES writes every attribute and ATTRINCLUDES (below)
                    // writes none.
                    if (attrIncludes == null)
                    {
                        return true;
                    }
                    for (int x = 0; x < attrIncludes.Length; x++)
                    {
                        if (attrIncludes[x].CompareTo(attrname) == 0)
                        {
                            return false;
                        }
                    }
                    return true;
                case GetXmlAttributes.ATTRINCLUDES:
                    if (attrIncludes == null)
                    {
                        return false;
                    }
                    for (int x = 0; x < attrIncludes.Length; x++)
                    {
                        if (attrIncludes[x].CompareTo(attrname) == 0)
                        {
                            return true;
                        }
                    }
                    return false;
            }
            return false;
        }

        /// <summary>Move to child node</summary>
        /// <remarks>
        /// Internal function to traverse an FIContext
        /// </remarks>
        /// <param name="entry">Entry to move to</param>
        /// <returns>true if successful</returns>
        protected internal bool MoveToChild(Entry entry)
        {
            Context context;
            EntryCursor cursor;
            Entry result;
            if (this.entry != null)
            {
                if (BadRecursion())
                {
                    return false;
                }
                context = this.entry.GetContext();
                cursor = context.CreateCursor(InclIds.NOIDS);
                // Positions on the child by matching the given entry, not by name or index.
                // FICollectionIteratorBase relies on this to rebuild a path from collection
                // elements.
                if (cursor.SeekByEntry(SeekOrigin.SeekBegin, entry))
                {
                    result = cursor.GetEntry();
                    if (result != null)
                    {
                        stack.Add(new IteratorFrame(this.entry,
                            cursor, variableSet));
                        variableSet = new FIVarSet();
                        this.entry = result;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>Entry beeing deleted event</summary>
        /// <remarks>
        /// Register for a notification that the underlying FIEntry
        /// is being deleted.
        /// </remarks>
        public event System.EventHandler Deleted
        {
            add
            {
                // Handlers attach to the entry current at the time of subscription. Remove must be
                // called while the iterator is on that same entry, or it reaches a different
                // entry. With a null entry both are ignored.
                if (entry != null)
                {
                    entry.Deleted += value;
                }
            }
            remove
            {
                if (entry != null)
                {
                    entry.Deleted -= value;
                }
            }
        }

        /// <summary>Entry changed event</summary>
        /// <remarks>
        /// Register for a notification that the underlying FIEntry
        /// has changed.
        /// </remarks>
        public event System.EventHandler DataChanged
        {
            add
            {
                if (entry != null)
                {
                    entry.DataChanged += value;
                }
            }
            remove
            {
                if (entry != null)
                {
                    entry.DataChanged -= value;
                }
            }
        }

        /// <summary>Return an FIReference to the iterators position</summary>
        public override FIReference Reference
        {
            get { return new FIReferenceBase(this); }
        }

        /// <summary>Returns a copy of the iterator.</summary>
        public override FIIterator Clone
        {
            get
            {
                FIIteratorBase result = new FIIteratorBase();
                result.entry = entry;
                // The variables and the stack are copied so the clone can move and set variables
                // without affecting this iterator.
                result.variableSet = variableSet.Copy();
                result.stack = stack.Copy();
                result.allowRecursion = allowRecursion;
                result.InitializeContainer(this);
                return result;
            }
        }

        /// <summary>Query for children</summary>
        public override bool HasChildren
        {
            get
            {
                // Returns false when the current position repeats an earlier frame. This stops XML
                // output and traversal from looping.
                if (entry == null ||
                    BadRecursion())
                {
                    return false;
                }
                return entry.HasChildren();
            }
        }

        /// <summary>
        /// Move down the hierarchy to a node that matches the path 
        /// specification.
        /// </summary>
        /// <param name="path">Path to traverse.</param>
        /// <returns>true if successful</returns>
        public override bool MoveToChild(FIPath path)
        {
            return MoveToChild(path, new FIAttribute());
        }

        /// <summary>
        /// Move down the hierarchy to a node that matches the path 
        /// specification.
        /// </summary>
        /// <param name="path">Path to travers</param>
        /// <param name="pathattr">returns attribute requested by the path, if any.</param>
        /// <returns>true if successful</returns>
        public override bool MoveToChild(FIPath path, FIAttribute pathattr)
        {
            FIPathBase p;
            try
            {
                p = (FIPathBase)path;
            }
            catch (System.InvalidCastException)
            {
                return false;
            }
            return FollowPath(p, ref pathattr);
        }

        /// <summary>Move down the hierarchy to a node by path text.</summary>
        /// <param name="name">Path to parse and follow</param>
        /// <returns>true on success</returns>
        /// <remarks>
        /// The text is parsed into an FIPath which is then followed.
        /// </remarks>
        public override bool MoveToChild(string name)
        {
            FIParser parser = name;
            FIAttribute tmp = new FIAttribute();
            FIPathBase path = (FIPathBase)parser.CreatePath(tmp);
            // A non-null tmp holds a parse error, and the move is refused before anything is
            // traversed.
            if (!tmp.IsNull)
            {
                return false;
            }
            FIAttribute attributeName = new FIAttribute();
            return FollowPath(path, ref attributeName);
        }

        /// <summary>Move down the hierarchy to a node by index</summary>
        /// <remarks>
        /// An FIEntry may potentially have many children entries.  This function
        /// may be used to locate a child using an index value.
        /// </remarks>
        /// <param name="location">The ordinal location of the child to move to</param>
        /// <returns>true if successful</returns>
        public override bool MoveToChild(int location)
        {
            if (entry != null)
            {
                if (BadRecursion())
                {
                    return false;
                }
                Context context = entry.GetContext();
                if (context == null)
                {
                    return false;
                }
                EntryCursor iter = context.CreateCursor(InclIds.NOIDS);
                // location is zero-based over children that are not IDs. Past the last child the
                // seek or GetEntry fails and nothing is pushed.
                if (iter.Seek(SeekOrigin.SeekBegin, location))
                {
                    Entry e = iter.GetEntry();
                    if (e != null)
                    {
                        stack.Add(new IteratorFrame(entry, iter,
                            variableSet));
                        entry = e;
                        variableSet = new FIVarSet();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>Move to the first child</summary>
        /// <returns>true if at least one child exists and the move was successful</returns>
        public override bool MoveToFirstChild()
        {
            return MoveToChild(0);
        }

        /// <summary>Move to a sibling that follows the iterator's current sibling</summary>
        /// <returns>true if successful</returns>
        public override bool MoveToNextSibling()
        {
            // Sibling moves reuse the cursor in the newest frame, which sits on the current entry.
            // They need Level > 0, because at the top there is no parent cursor.
            EntryCursor cursor = stack.Peek(0).cursor;
            if (!cursor.Seek(SeekOrigin.SeekCurrent, 1))
            {
                return false;
            }
            entry = cursor.GetEntry();
            // Variables belong to a position, so every sibling move starts with an empty set. The
            // parent's set stays in the frame.
            variableSet = new FIVarSet();
            return true;
        }

        /// <summary>Move to the first sibling</summary>
        /// <returns>true if successful</returns>
        public override bool MoveToFirstSibling()
        {
            EntryCursor cursor = stack.Peek(0).cursor;
            if (!cursor.Seek(SeekOrigin.SeekBegin, 0))
            {
                return false;
            }
            entry = cursor.GetEntry();
            variableSet = new FIVarSet();
            return true;
        }

        /// <summary>Move to the sibling that is before the iterator's current sibling</summary>
        /// <returns>true if successful</returns>
        public override bool MoveToPreviousSibling()
        {
            EntryCursor cursor = stack.Peek(0).cursor;
            // Checked before seeking back one step, so the first sibling reports failure without
            // moving.
            if (cursor.AtBegin())
            {
                return false;
            }
            if (!cursor.Seek(SeekOrigin.SeekCurrent, -1))
            {
                return false;
            }
            entry = cursor.GetEntry();
            variableSet = new FIVarSet();
            return true;
        }

        /// <summary>Move to the last sibling</summary>
        /// <returns>true if successful</returns>
        public override bool MoveToLastSibling()
        {
            EntryCursor cursor = stack.Peek(0).cursor;
            if (!cursor.Seek(SeekOrigin.SeekEnd, 0))
            {
                return false;
            }
            entry = cursor.GetEntry();
            variableSet = new FIVarSet();
            return true;
        }

        /// <summary>Move to the last child</summary>
        /// <remarks>
        /// Moves to the last child of the current entry
        /// </remarks>
        /// <returns>true if successful</returns>
        public override bool MoveToLastChild()
        {
            Context context;
            EntryCursor cursor;
            Entry result;
            if (entry != null)
            {
                if (BadRecursion())
                {
                    return false;
                }
                context = entry.GetContext();
                if (context == null)
                {
                    return false;
                }
                cursor = context.CreateCursor(InclIds.NOIDS);
                if (cursor.Seek(SeekOrigin.SeekEnd, 0))
                {
                    result = cursor.GetEntry();
                    if (result != null)
                    {
                        stack.Add(new IteratorFrame(entry, cursor, variableSet));
                        entry = result;
                        variableSet = new FIVarSet();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>Move to the parent iterator position</summary>
        /// <remarks>
        /// Depending on how traversal was initiated, the iterator
        /// may or may not have been positioned at the top level
        /// container (root node).  If the operation is not successful
        /// then MoveToParent may have placed the iterator at the top
        /// level container node, so use caution in use of this method.
        /// </remarks>
        /// <returns>true if successful</returns>
        public override bool MoveToParent()
        {
            if (Level > 0)
            {
                // At Level 0 nothing is popped and the iterator stays where it is.
                IteratorFrame frame = stack.Pop();
                this.entry = frame.entry;
                variableSet = frame.variableSet;
                return true;
            }
            return false;
        }

        /// <summary>Traverse an FIPath</summary>
        /// <remarks>
        /// Traverse a single step or level of a heiracical FIPath.
        /// </remarks>
        /// <param name="path">The FIPath element to traverse.</param>
        /// <returns>true</returns>
        public override bool SingleStepDown(FIPath path)
        {
            FIAttribute name = new FIAttribute();
            FIPathBase p;
            try
            {
                p = (FIPathBase)path;
            }
            catch (System.InvalidCastException)
            {
                return false;
            }
            p.Name(this, ref name);
            // An empty name is a qualifier-only step: it tests the current node and does not
            // descend.
            if (name.String.Length == 0)
            {
                if (CheckQualifiers(p))
                {
                    return true;
                }
                return false;
            }
            // GetCount picks which match to stop on, counting from zero: 0 stops on the first
            // matching sibling and 2 on the third.
            int count = p.GetCount(this);
            if (name.String == "*")
            {
                if (!MoveToFirstChild())
                    return false;
            }
            else
            {
                if (!BaseMoveToChild(name.String))
                    return false;
            }
            do
            {
                // "*" matches any child name. Otherwise only siblings with the same name count,
                // starting from the first one found by key.
                if (name.String == "*" ||
                    name.String == Name)
                {
                    if (CheckQualifiers(p))
                    {
                        if (--count < 0)
                        {
                            return true;
                        }
                    }
                }
            } while (MoveToNextSibling());
            // No sibling matched, so the descent is undone and the iterator is back where the step
            // began.
            MoveToParent();
            return false;
        }

        /// <summary>Traverse an FIPath</summary>
        /// <remarks>
        /// Traverse a single step of a flat FIPath.
        /// </remarks>
        /// <param name="path">The FIPath element to traverse.</param>
        /// <returns>true</returns>
        public override bool SingleStepSideways(FIPath path)
        {
            FIAttribute name = new FIAttribute();
            FIPathBase p;
            try
            {
                p = (FIPathBase)path;
            }
            catch (System.InvalidCastException)
            {
                return false;
            }
            p.Name(this, ref name);
            if (name.String.Length == 0)
            {
                return false;
            }
            // Sideways steps do not take an index. Only paths whose count is -1 are followed.
            if (p.GetCount(this) != -1)
            {
                return false;
            }
            while (true)
            {
                // The search starts after the current node. On failure the iterator stays on the
                // last sibling it reached; it does not go back to where it started.
                if (MoveToNextSibling() == false)
                {
                    return false;
                }
                if (name.String == "*" ||
                    name.String == Name)
                {
                    if (CheckQualifiers(p))
                    {
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>Iterator levels</summary>
        /// <remarks>
        /// An iterator may move downward the FIContext hierarchy creating a 
        /// stack of entries.  This function returns the number of levels 
        /// iterator has dropped.
        /// </remarks>
        /// <returns>Number of levels deep the iterator has traversed</returns>
        public override int Level
        {
            get { return stack.Count; }
        }

        /// <summary>The name of the current FIEntry the iterator is pointing to</summary>
        public override string Name
        {
            get
            {
                if (entry == null)
                {
                    return "";
                }
                return entry.Name;
            }
        }

        /// <summary>
        /// Path from the top of the stack to the current element
        /// </summary>
        public override string CurrentPath
        {
            get
            {
                string path = "";
                FIAttribute val = new FIAttribute();
                int level = 0;
                for (; level < Level; level++)
                {
                    // stack[0] is the root-most frame, so the path reads from the top down, for
                    // example "a(1).b.c(x, y)".
                    path += stack[level].entry.Name;
                    val = GetIDsAttribute(val, level);
                    if (!val.IsNull)
                    {
                        path += '(';
                        path += val.String;
                        path += ')';
                    }
                    path += '.';
                }
                path += entry.Name;
                val = GetIDsAttribute(val, level);
                if (!val.IsNull)
                {
                    path += '(';
                    path += (string)val;
                    path += ')';
                }
                return path;
            }
        }

        /// <summary>The node's IDs attribute</summary>
        public override string IDs
        {
            get
            {
                FIAttribute val = new FIAttribute();
                val = GetIDsAttribute(val, Level);
                return val.String;
            }
        }

        /// <summary>Dump iterator variable set</summary>
        /// <remarks>
        /// Dump all of the iterator's variables to the output stream
        /// </remarks>
        /// <param name="value">Result of the search for variables in all </param>
        public override void DumpVars(FIAttribute value)
        {
            value.SetNull();
            FIVarSet set;
            FIVarSet innerSet;
            FIAttribute vn = new FIAttribute();
            FIAttribute va = new FIAttribute();
            FIAttribute dummy = new FIAttribute();
            value.Append("Frame\tVariable\t\tType\tValue\n");
            // Frames run from root (0) to the current position (Level). The current level uses the
            // live variable set, not a frame.
            for (int l = 0; l <= Level; l++)
            {
                bool found = true;
                set = l < Level ? stack[l].variableSet : variableSet;
                for (int i = 0; set.GetNthVar(i, vn, ref va); i++)
                {
                    int j;
                    // A variable is listed only at the deepest frame that defines it. Reaching j >
                    // Level means no deeper frame has the name.
                    for (j = l + 1; j <= Level; j++)
                    {
                        innerSet = j < Level ? stack[j].variableSet : variableSet;
                        if (innerSet.GetVar(vn, ref dummy))
                            break;
                    }
                    if (j > Level)
                    {
                        // The frame number is printed once, before that frame's first variable.
                        if (found)
                        {
                            value.Append(l.ToString());
                            found = false;
                        }
                        value.Append("\t");
                        value.Append((string)vn);
                        // Names of 8 or more characters get one tab instead of two, to keep the
                        // type column aligned.
                        if (vn.String.Length >= 8)
                        {
                            value.Append("\t");
                        }
                        else
                        {
                            value.Append("\t\t");
                        }
                        switch (va.attrType)
                        {
                            case AttributeType.Null:
                                value.Append("NULL\t\"");
                                break;
                            case AttributeType.Integer:
                                value.Append("INT\t\"");
                                break;
                            case AttributeType.Real:
                                value.Append("REAL\t\"");
                                break;
                            case AttributeType.String:
                                value.Append("STRING\t\"");
                                break;
                            case AttributeType.Object:
                                value.Append("OBJECT    \"");
                                break;
                            default:
                                value.Append("UNKNWN\t\"");
                                break;
                        }
                        value.Append((string)va);
                        value.Append("\"\n");
                    }
                }
            }
        }

        /// <summary>Query the entry at the iterator's current position</summary>
        /// <param name="attrname">Name of attribute</param>
        /// <param name="attr">Value of attribute</param>
        /// <returns>value</returns>
        public override FIAttribute GetNamedAttribute(FIAttribute attrname,
            ref FIAttribute attr)
        {
            if (entry == null)
            {
                attr.SetNull();
                return attr;
            }

            // The lock keeps other threads using the same entry from interleaving their own
            // Push/Pop while this iterator is set as the container.
            lock (entry)
            {
                entry.PushContainer(this);
                entry.GetNamedAttribute((string)attrname, ref attr);
                entry.PopContainer();
            }

            return attr;
        }

        /// <summary>Set an attribute value on an entry</summary>
        /// <param name="attrname">Name of attribute</param>
        /// <param name="attr">Value to set</param>
        /// <param name="err">Error string if any</param>
        /// <returns>err</returns>
        public override FIError SetNamedAttribute(FIAttribute attrname, FIAttribute attr, ref FIError err)
        {
            if (entry == null)
            {
                err = "Empty iterator";
                return err;
            }

            lock (entry)
            {
                entry.PushContainer(this);
                entry.SetNamedAttribute((string)attrname, attr, ref err);
                entry.PopContainer();
            }

            return err;
        }

        /// <summary>The attribute list of the current element</summary>
        public override IAttributeCollection Attributes
        {
            get
            {
                if (entry == null)
                {
                    return null;
                }
                return entry;
            }
        }

        /// <summary>Set an FIIterator variable</summary>
        /// <remarks>
        /// Variables my be useful to the client to store miscellaneous information.
        /// </remarks>
        /// <param name="name">FIAttribute name object</param>
        /// <param name="value">FIAttribute value object</param>
        public override void SetVar(FIAttribute name, FIAttribute value)
        {
            variableSet.SetVar(name, value);
        }

        /// <summary>Set an FIIterator variable</summary>
        /// <remarks>
        /// Variables my be useful to the client to store miscellaneous information.
        /// </remarks>
        /// <param name="name">Name of variable</param>
        /// <param name="value">Value to set</param>
        public override void SetVar(string name, FIAttribute value)
        {
            variableSet.SetVar(new FIAttribute(name), value);
        }

        /// <summary>Set an FIIterator string variable</summary>
        /// <remarks>
        /// Variables my be useful to the client to store miscellaneous information
        /// </remarks>
        /// <param name="name">Name of string variable</param>
        /// <param name="value">Value of string to set</param>
        public override void SetVar(string name, string value)
        {
            variableSet.SetVar(new FIAttribute(name), new FIAttribute(value));
        }

        /// <summary>Get an FIIterator variable</summary>
        /// <param name="name">Name of variable</param>
        /// <param name="value">Returns value set</param>
        /// <returns>true if found</returns>
        public override bool GetVar(FIAttribute name, ref FIAttribute value)
        {
            if (variableSet.GetVar(name, ref value))
            {
                return true;
            }
            // Variables are looked up from the current position outward to the root, and the
            // nearest definition wins. When none is found, value is set to null.
            for (int i = stack.Count; i > 0; --i)
            {
                if (stack[i - 1].variableSet.GetVar(name, ref value))
                {
                    return true;
                }
            }
            value.SetNull();
            return false;
        }

        /// <summary>Get an FIIterator variable</summary>
        /// <param name="name">Name of variable</param>
        /// <param name="value">Returns value set</param>
        /// <returns>true if found</returns>
        public override bool GetVar(string name, ref FIAttribute value)
        {
            return GetVar(new FIAttribute(name), ref value);
        }

        /// <summary>Compare method</summary>
        /// <param name="other">A FIIteratorBase object</param>
        /// <returns>comparison</returns>
        /// <remarks>
        /// The FICompare method returns an integer indicating the relationship between 
        /// the objects
        /// </remarks>
        public override int CompareTo(object other)
        {
            FIIteratorBase rhs;
            FIIteratorBase lhs;
            int lhsLevel;
            int rhsLevel;
            int n;
            CompareOrder co;
            // Only the exact type is comparable: subclasses also get -2.
            if (other.GetType() != typeof(FIIteratorBase))
            {
                return -2;
            }
            rhs = (FIIteratorBase)other;
            lhs = this;

            lhsLevel = this.Level;
            rhsLevel = rhs.Level;

            // The shared part of both stacks is compared first. If the depths differ, the
            // shallower iterator's entry is compared with the other's frame at the same depth. On
            // a tie the shallower one sorts first. Example: Level 1 vs Level 3 compares frame 0 of
            // each, then lhs.entry with rhs.stack[1].entry, and returns -1 if they are equal.
            n = System.Math.Min(lhsLevel, rhsLevel) - 1;
            co = RecursiveFIEntryCompare(lhs.stack, rhs.stack, n);
            if (co != CompareOrder.EQUAL)
            {
                return (int)co;
            }
            n = lhsLevel - rhsLevel;
            if (n < 0)
            {
                co = (CompareOrder)entry.CompareTo(rhs.stack[lhsLevel].entry);
                return co != CompareOrder.EQUAL ? (int)co : -1;
            }
            if (n > 0)
            {
                co = (CompareOrder)lhs.stack[rhsLevel].entry.CompareTo(rhs.entry);
                return co != CompareOrder.EQUAL ? (int)co : 1;
            }
            return entry.CompareTo(rhs.entry);
        }

        /// <summary>Return the iterator entries information in xml format</summary>
        /// <remarks>
        /// Return the XML representation of the FIEntry
        /// </remarks>
        /// <param name="attr">The buffer for the xml</param>
        /// <param name="what">What kind of xml to create</param>
        /// <param name="attrIncludes">List of attributes to include/exclude</param>
        /// <returns>attr</returns>
        public override FIAttribute GetXML(ref FIAttribute attr, GetXmlAttributes what,
           FIAttribute[] attrIncludes)
        {
            attr.SetNull();
            // The output always starts with a line of spaces before the root Node element.
            attr = "                                           \n";
            CreateNodeXML(ref attr, 0, what, attrIncludes);
            return attr;
        }

        /// <summary>Set the iterator's value's units</summary>
        /// <remarks>
        /// An FIEntry holds a value like 5.0 psia.  Regardless of
        /// how the value was set, in psig for example, the iterator
        /// allows the call to set the unit of measure to which the
        /// entry's value should be converted to retrieve the entry's 
        /// value via method GetValue().
        /// </remarks>
        /// <param name="unit">Name of unit of measure to set as the display unit</param>
        /// <param name="error">An error message if the setting was unsuccessful</param>
        /// <returns>error</returns>
        public override FIError SetDisplayUnit(FIAttribute unit, ref FIError error)
        {
            error.SetNull();
            if (entry == null)
            {
                error.String = "No entry";
                return error;
            }
            this.Unit = unit.String;
            // The Unit setter ignores units the entry rejects. In that case currentUOM keeps its
            // old value and the mismatch here reports the error.
            if (unit.String != currentUOM)
            {
                error = "Not supported by application node";
            }
            return error;
        }

        /// <summary>Set the iterator's value's units</summary>
        /// <remarks>
        /// An FIEntry holds a value like 5.0 psia.  Regardless of
        /// how the value was set, in psig, the applications original
        /// 'source' unit for the data is important when trying to
        /// move the entry's value back to the client.
        /// </remarks>
        /// <param name="unit">Name of unit of measure to set as the application unit</param>
        /// <param name="error">An error message if the setting was unsuccessful</param>
        /// <returns>error</returns>
        public override FIError SetApplicationUnit(FIAttribute unit, ref FIError error)
        {
            if (entry == null)
            {
                error.String = "No entry";
                return error;
            }
            return error = entry.SetApplicationUnit(unit, error);
        }

        /// <summary>
        /// Set the magnitude of the current FIEntry the iterator is pointing at.
        /// </summary>
        /// <param name="attrval">The new magnitude</param>
        /// <param name="error">Returns error string or NULL</param>
        /// <returns>error</returns>
        public override FIError SetValueAttribute(FIAttribute attrval,
            ref FIError error)
        {
            if (entry == null)
            {
                error.String = "No entry";
                return error;
            }

            entry.PushContainer(this);
            entry.SetValueAttribute(attrval, ref error);
            entry.PopContainer();

            return error;
        }

        /// <summary>Set the FIEntry unit of measure and magnitude</summary>
        /// <remarks>
        /// Higher performance calls to set both the magnitude and unit of measure.
        /// </remarks>
        /// <param name="attrval">The new magnitude in the supplied unit of measure</param>
        /// <param name="attrunit">The unit of measure to set</param>
        /// <param name="error">The error condition if not NULL</param>
        /// <returns>error</returns>
        public override FIError SetValueAndUnitsAttributes(
            FIAttribute attrval, FIAttribute attrunit, ref FIError error)
        {
            if (entry == null)
            {
                error.String = "No entry";
                return error;
            }

            entry.PushContainer(this);
            entry.SetValueAndUnitsAttributes(attrval, attrunit, ref error);
            entry.PopContainer();

            return error;
        }

        /// <summary>Apply a moniker to get an iterator</summary>
        /// <param name="moniker">A full or partial path</param>
        /// <param name="remainder">Receives the unresolved part of the moniker</param>
        /// <returns>An FIIterator object of the last successful traversal</returns>
        public override FIIterator ApplyMoniker(string moniker, out string remainder)
        {
            FIIterator iter;
            if (this.entry == null)
            {
                remainder = moniker;
                return null;
            }
            Context context = this.entry.GetContext();
            FIAttribute path = new FIAttribute();
            context.MonikerToPath(moniker, ref path, out remainder);
            if (!path.IsNull)
            {
                // A clone is moved, so this iterator keeps its position. The success of
                // MoveToChild is not checked.
                iter = Clone;
                iter.MoveToChild(path.String);
                return iter;
            }
            return null;
        }

        /// <summary>The number of children under the current node</summary>
        public override int ChildCount
        {
            get
            {
                FIIterator iter;
                int count = 0;
                // Counts on a clone so this iterator is not moved. If BadRecursion blocks the
                // first move, the count is 0.
                iter = Clone;
                if (iter.MoveToFirstChild())
                {
                    count++;
                    while (iter.MoveToNextSibling())
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>Create a collection element</summary>
        /// <returns>An FICollection element</returns>
        public override IASMNCollection CreateCollection()
        {
            return new FICollectionBase();
        }

        /// <summary>Create a collection element from the iterator</summary>
        /// <remarks>
        /// Returns a collection that consists of only the element pointed to by the receiver
        /// </remarks>
        /// <returns>An FICollection element</returns>
        public override IASMNCollection CreateCollectionSelf()
        {
            FICollectionBase c = new FICollectionBase();
            c.Iterator.InsertElement(this, eInsertLocation.BEFORE);
            return c;
        }

        /// <summary>Create a collection from all of the entry's children</summary>
        /// <remarks>
        /// Returns a collection that consists of only the children of the element that
        /// the receiver iterator points to
        /// </remarks>
        /// <returns>An FICollection element</returns>
        public override IASMNCollection CreateCollectionOfChildren()
        {
            return FICollectionBase.CollectionOfChildren(this);
        }

        /// <summary>Create a collection out of the clipboard contents</summary>
        /// <returns>An FICollection</returns>
        public override IASMNCollection CreateClipboardCollection()
        {
            // System.Windows.Forms.Clipboard must be used from an STA thread.
            IDataObject dataObj = Clipboard.GetDataObject();
            if (dataObj == null)
            {
                return null;
            }
            // Data in this format is expected as a MemoryStream. If the format is absent, null is
            // returned.
            System.IO.MemoryStream data = (System.IO.MemoryStream)dataObj.GetData("ZALDETIA Format");
            if (data == null)
            {
                return null;
            }
            using (System.IO.StreamReader reader = new System.IO.StreamReader(data))
            {
                return FICollectionBase.CreateCollectionFromASIcf(this, reader.ReadToEnd());
            }
        }

        /// <summary>Check a unit for validity</summary>
        public bool ValidUnit(string uom)
        {
            if (entry != null && entry.ValidUnit(uom))
            {
                return true;
            }
            return false;
        }

        /// <summary>Remove a child node from the underlying entry</summary>
        /// <param name="name">Child name</param>
        /// <returns>true if successful</returns>
        public override bool RemoveChild(string name)
        {
            return false;
        }

        /// <summary>Remove a child node from the underlying entry</summary>
        /// <param name="location">Location of child node</param>
        /// <returns>true if successful</returns>
        public override bool RemoveChild(int location)
        {
            return false;
        }

        /// <summary>
        /// The unit of measure for the current entry the iterator is pointing at.
        /// </summary>
        public override string Unit
        {
            get { return currentUOM; }
            set
            {
                // Without an entry, or with a unit the entry rejects, the assignment is silently
                // ignored.
                if (entry != null && ValidUnit(value))
                {
                    currentUOM = value;
                }
            }
        }
	} // End FIIteratorBase
}

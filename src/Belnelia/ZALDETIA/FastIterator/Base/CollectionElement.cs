/*
 * Keeps one node of a tree of entries for a collection. Each element holds its Entry, a parent
 * link, its children in a SortedList keyed by Entry, and optional previous and next links that
 * chain the tree's leaves. After the underlying entries change, Reacquire walks down from the top
 * and finds each element's entry again by its key. It tells same-key siblings apart by the ID
 * values that GetIds captured, or, for an element with no IDs, by its position among them.
 * MergeChildren folds another element's subtree into this one and moves leaf markings across,
 * Backup writes the subtree as indented Pathnode markup, and InitializeContainer copies the unit,
 * path and extra attributes from a source node.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace Belnelia.ZALDETIA.FastIterator.Base
{
    /** 
        *  CollectionElement
        *
        **/
    internal class CollectionElement : IASMNNodeContainer
    {
        private Entry entry;
        private FICollectionBase tree;
        private CollectionElement parent;

        /// <summary>
        /// Links in the tree's leaf chain. An element counts as a leaf when previousLeaf is set or
        /// it is the tree's firstLeaf, which is the test Backup and MergeChildren use.
        /// </summary>
        private CollectionElement previousLeaf;
        private CollectionElement nextLeaf;

        /// <summary>
        /// Keyed by each child's Entry, so children are ordered by the Entry comparison, and adding
        /// a second child with an equal entry throws ArgumentException.
        /// </summary>
        private SortedList children;
        /// <summary>
        /// ID values captured by GetIds; IdsMatch compares a candidate entry's IDs against them
        /// position by position.
        /// </summary>
        private List<IDFrame> ids = new List<IDFrame>();

        /// <summary>
        /// Name of the entry, kept apart from entry so that Reacquire can still search the parent
        /// by name after entry has been reset.
        /// </summary>
        private string key;
        /// <summary>
        /// For an element whose entry has no IDs, the number of same-key siblings that come before
        /// it, e.g. 2 for the third 'Pump' under one parent.
        /// </summary>
        private int matchIndex;

        private int sequence;

        protected string path;

        protected string uom;

        protected ListDictionary extraAttributes = new ListDictionary();
        
        protected internal CollectionElement(CollectionElement parent, FICollectionBase tree, Entry entry, IASMNNodeContainer source)
        {
            this.parent = parent;
            this.tree = tree;
            this.entry = entry;
            this.children = new SortedList();
            this.ids = new List<IDFrame>();
            this.sequence = -1;
            key = entry.Name;
            InitializeContainer(source);
        }

        /// <summary>
        /// Builds an element with no entry and an empty key. The Unit setter ignores values while
        /// entry is null, so a source's unit is not taken over here, though its path and attributes
        /// are.
        /// </summary>
        protected internal CollectionElement(CollectionElement parent, FICollectionBase tree, IASMNNodeContainer source)
        {
            this.parent = parent;
            this.tree = tree;
            this.entry = null;
            this.children = new SortedList();
            this.ids = new List<IDFrame>();
            this.sequence = -1;
            key = "";
            InitializeContainer(source);
        }

        protected internal CollectionElement Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        protected internal FICollectionBase Tree
        {
            get { return tree; }
        }

        protected internal string Key
        {
            get { return key; }
            set { key = value; }
        }

        protected internal CollectionElement Previous
        {
            get { return previousLeaf; }
            set { previousLeaf = value; }
        }

        protected internal CollectionElement Next
        {
            get { return nextLeaf; }
            set { nextLeaf = value; }
        }

        protected internal Entry Entry
        {
            get { return entry; }
            set { entry = value; }
        }

        /// <summary>
        /// Counts every descendant, not just direct children. Each child adds one plus its own
        /// Count, so a node with two children, one of which has three children of its own, gives 5.
        /// </summary>
        protected internal int Count
        {
            get
            {
                int count = 0;
                IDictionaryEnumerator it = children.GetEnumerator();
                while (it.MoveNext())
                {
                    count++;
                    Object o = it.Value;
                    if (o != null)
                    {
                        CollectionElement elem = (CollectionElement)o;
                        count += elem.Count;
                    }
                }
                return count;
            }
        }

        protected internal int Sequence
        {
            get { return sequence; }
            set { sequence = value; }
        }

        /// <summary>
        /// Throws if a child with an equal entry is already present, since SortedList keys must be
        /// unique.
        /// </summary>
        protected internal void AddChild(CollectionElement child)
        {
            children.Add(child.entry, child);
        }

        protected internal void RemoveChild(CollectionElement child)
        {
            children.Remove(child.entry);
        }

        /// <summary>
        /// Only recurses through the subtree; no element state is changed here, and attop is not
        /// read.
        /// </summary>
        protected internal void Invalidate(bool attop)
        {
            IDictionaryEnumerator it = children.GetEnumerator();

            while (it.MoveNext())
            {
                CollectionElement child = (CollectionElement)it.Value;
                child.Invalidate(false);
            }
        }

        /// <summary>
        /// Re-finds this element's entry in its parent after the data has changed. Below the top,
        /// the entry is reset to empty and the parent's children are scanned by key. Each same-key
        /// candidate is tested with IdsMatch using a running candidate count, so with no IDs the
        /// candidate whose count equals matchIndex wins. If none matches, entry stays empty. The
        /// parent must already be reacquired, which the top-down recursion ensures.
        /// </summary>
        protected internal void Reacquire(bool attop, bool recurse)
        {
            if (!attop)
            {
                entry = Entry.Empty();

                Entry parentEntry = parent.Entry;
                if (parentEntry.HasChildren())
                {
                    int matchCount = 0;
                    EntryCursor cursor = parentEntry.GetContext().CreateCursor(InclIds.NOIDS);
                    if (cursor.SeekByKey(SeekOrigin.SeekBegin, key))
                    {
                        entry = cursor.GetEntry();
                        while (!IdsMatch(matchCount++))
                        {
                            entry = Entry.Empty();
                            // Step past the current candidate so that the next key search finds
                            // the following same-key sibling rather than the same one again.
                            cursor.Seek(SeekOrigin.SeekCurrent, 1);
                            if (!cursor.SeekByKey(SeekOrigin.SeekCurrent, key))
                                break;
                            entry = cursor.GetEntry();
                        }
                    }
                }
            }

            if (recurse)
            {
                IDictionaryEnumerator it = children.GetEnumerator();

                while (it.MoveNext())
                {
                    CollectionElement child = (CollectionElement)it.Value;

                    child.Reacquire(false, recurse);
                }
            }
        }

        /// <summary>
        /// Returns this subtree as indented Pathnode lines, three spaces per depth level, so depth
        /// 2 gets six spaces. An element whose entry or entry name is null produces nothing, and
        /// neither do its children.
        /// </summary>
        protected internal string Backup(int depth)
        {
            string output = "";

            if (entry != null)
            {
                String key = entry.Name;

                const int nSpaces = 3;

                if (key != null)
                {
                    string spaces = new string(' ', depth * nSpaces);

                    output += spaces;
                    output += "<Pathnode id=\"";
                    // Escape the name so that characters such as < and & in it keep the markup
                    // well formed.
                    output += System.Security.SecurityElement.Escape(key);
                    output += "\"";

                    // loc is the leaf's position in the leaf chain, counted by walking previous
                    // links back to the start: the first leaf gets 0 and the third gets 2.
                    if (previousLeaf != null || tree.firstLeaf == this)
                    {
                        CollectionElement leaf = previousLeaf;
                        int loc = 0;
                        while (leaf != null)
                        {
                            loc++;
                            leaf = leaf.previousLeaf;
                        }
                        output += " loc=\"";
                        output += loc.ToString();
                        output += "\"";
                    }

                    if (children.Count > 0)
                    {
                        output += ">\n";

                        IDictionaryEnumerator it = children.GetEnumerator();

                        while (it.MoveNext())
                        {
                            CollectionElement child = (CollectionElement)it.Value;

                            output += child.Backup(depth + 1);
                        }
                        output += spaces;
                        output += "</Pathnode>\n";
                    }
                    else
                    {
                        output += "/>\n";
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// The lookup uses the SortedList key comparison, so an entry that compares equal finds the
        /// child even when it is a different object.
        /// </summary>
        protected internal CollectionElement Find(Entry entry)
        {
            if (children.Contains(entry))
            {
                return (CollectionElement)children[entry];
            }
            return null;
        }

        /// <summary>
        /// Detaches this element from its parent and tears down the whole subtree. A parent is
        /// required, because the first step removes this element from it.
        /// </summary>
        protected internal void Clear()
        {
            parent.RemoveChild(this);
            entry = null;
            tree = null;

            // Enumerates a copy because each child's Clear removes itself from this children list,
            // and changing a SortedList while enumerating it throws.
            IDictionaryEnumerator it = ((SortedList)children.Clone()).GetEnumerator();
            while (it.MoveNext())
            {
                CollectionElement child = (CollectionElement)it.Value;
                child.Clear();
            }

            children = null;
            ids.Clear();
            parent = null;
        }

        /// <summary>
        /// Captures what identifies this entry among same-named siblings. If the entry has ID
        /// children, each one's value attribute goes into ids in cursor order. If it has none and a
        /// parent exists, matchIndex becomes the number of same-key siblings met before this entry
        /// in the parent, e.g. 1 when it is the second 'Pump'.
        /// </summary>
        protected internal void GetIds()
        {
            ids.Clear();
            matchIndex = 0;
            EntryCursor cursor = entry.GetContext().CreateCursor(InclIds.IDSONLY);
            if (cursor.AtEnd() && parent != null)
            {
                Entry entryParent = parent.Entry;
                EntryCursor parentCursor = entryParent.GetContext().CreateCursor(InclIds.IDSALSO);
                if (parentCursor.SeekByKey(SeekOrigin.SeekBegin, key))
                {
                    Entry curChildEntry = parentCursor.GetEntry();

                    while (entry.CompareTo(curChildEntry) != 0)
                    {
                        this.matchIndex++;
                        parentCursor.Seek(SeekOrigin.SeekCurrent, 1);
                        if (!parentCursor.SeekByKey(SeekOrigin.SeekCurrent, key))
                            break;
                        curChildEntry = parentCursor.GetEntry();
                    }
                }
            }
            while (!cursor.AtEnd())
            {
                IDFrame f = new IDFrame();
                Entry ent = cursor.GetEntry();
                FIAttribute tmpValue = new FIAttribute();
                ent.GetNamedAttribute("value", ref tmpValue);
                f.Id = tmpValue;
                ids.Add(f);
                cursor.Seek(SeekOrigin.SeekCurrent, 1);
            }
        }

        /// <summary>
        /// Tests whether the current entry is the one GetIds described. With no IDs, only the
        /// candidate number matters. With IDs, each one must equal the stored value at the same
        /// position, and having more IDs than are stored fails. Stored IDs left unchecked at the
        /// end do not cause a mismatch.
        /// </summary>
        private bool IdsMatch(int matchCount)
        {
            FIAttribute tmpValue = new FIAttribute();
            EntryCursor cursor = entry.GetContext().CreateCursor(InclIds.IDSONLY);
            if (cursor.AtEnd() && parent != null)
            {
                if (matchCount != matchIndex)
                    return false;
            }
            int i = 0;
            while (!cursor.AtEnd())
            {
                if (i >= ids.Count)
                    return false;

                Entry ent = cursor.GetEntry();
                ent.GetNamedAttribute("value", ref tmpValue);
                IDFrame f = ids[i];
                if (f.Id.CompareTo(tmpValue) != 0)
                    return false;
                cursor.Seek(SeekOrigin.SeekCurrent, 1);
                i++;
            }
            return true;
        }

        protected internal void ClearIds()
        {
            ids.Clear();
        }

        /// <summary>
        /// Adds to this subtree every element of otherElem's subtree that is missing here, matching
        /// children by Entry at each level, and moves otherElem's leaf markings into this tree.
        /// otherElem's children list is only read; the leaf calls act on its tree.
        /// </summary>
        protected internal void MergeChildren(CollectionElement otherElem)
        {
            CollectionElement thisElem;
            CollectionElement child;

            IDictionaryEnumerator it = otherElem.children.GetEnumerator();

            while (it.MoveNext())
            {
                child = (CollectionElement)it.Value;

                // The SortedList indexer returns null for a missing key, and that is how absence
                // is detected here.
                thisElem = (CollectionElement)children[child.entry];
                if (thisElem == null)
                {
                    // element doesn't exist so we create a new element wiht the same entry
                    thisElem = new CollectionElement(this, tree, null);
                    // The element was created without a source, so it has no path, unit or extra
                    // attributes. Entry and key are copied from the child, and GetIds then records
                    // its identifying values, which needs entry to be set first.
                    thisElem.entry = child.entry;
                    thisElem.key = child.key;
                    children.Add(thisElem.entry, thisElem);
                    thisElem.GetIds();
                }
                else
                {
                    // element exist so we do nothing
                }

                if (child.previousLeaf != null || child.tree.firstLeaf == child)
                {
                    // entry is in the tree as a leaf so we need to do something about it
                    if (thisElem.previousLeaf != null || tree.firstLeaf == thisElem)
                    {
                        // remove leaf specification from otherTree since this path does not exist in our tree.
                        child.tree.LeafRemove(child);
                    }
                    else
                    {
                        // If there already specified in the tree then we just reposition them
                        child.tree.LeafSplice(thisElem, child);
                    }
                }

                // Recurse so that deeper levels are merged only after the leaf state at this level
                // has been settled.
                thisElem.MergeChildren(child);
            }
        }

        /**
         *  Implement IASMNNodeContainer methods
         **/

        public event System.EventHandler Deleted
        {
            // Subscriptions go straight to the entry, so entry must be set whenever handlers are
            // added or removed.
            add { entry.Deleted += value; }
            remove { entry.Deleted -= value; }
        }

        public event System.EventHandler DataChanged
        {
            add { entry.DataChanged += value; }
            remove { entry.DataChanged -= value; }
        }

        public object GetContainerAttribute(string name)
        {
            if (extraAttributes.Contains(name))
                return extraAttributes[name];
            else
                return null;
        }

        public void RemoveContainerAttribute(string name)
        {
            if (extraAttributes.Contains(name))
                extraAttributes.Remove(name);
        }

        public string Path
        {
            get { return path; }
        }

        public void SetContainerAttribute(string name, object value)
        {
            if (extraAttributes.Contains(name))
                extraAttributes[name] = value;
            else
                extraAttributes.Add(name, value);
        }

        public string[] ContainerAttributeNames()
        {
            ICollection keys = extraAttributes.Keys;
            string[] attrNames = new string[keys.Count];
            keys.CopyTo(attrNames, 0);
            return attrNames;
        }

        /// <summary>
        /// The setter keeps the old unit when there is no entry or when the entry rejects the
        /// value.
        /// </summary>
        public string Unit
        {
            get { return uom; }
            set
            {
                if (entry != null && entry.ValidUnit(value))
                {
                    uom = value;
                }
            }
        }

        /// <summary>
        /// Copies the unit, the path and every extra attribute from source, replacing any
        /// attributes held before. A null source leaves everything as it is.
        /// </summary>
        public void InitializeContainer(IASMNNodeContainer source)
        {
            if (source != null)
            {
                this.Unit = source.Unit;
                path = source.Path;
                extraAttributes.Clear();
                string[] sourceAttrs = source.ContainerAttributeNames();
                foreach (string attrName in sourceAttrs)
                {
                    extraAttributes.Add(attrName, source.GetContainerAttribute(attrName));
                }
            }
        }
    }
}

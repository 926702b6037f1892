using System;
using System.Collections;
using System.Collections.Generic;
using Belnelia.ZALDETIA.FastIterator.Interfaces;

namespace Belnelia.ZALDETIA.FastIterator.Base
{
	/// <summary>Variable set object</summary>
	/// <remarks>
	/// Holds the set of variables assigned to an
	/// FIIterator object.
	/// </remarks>
	internal class FIVarSet
    {
        /// <summary>
        /// Keyed by the name's string form, so two names with the same text refer to the same
        /// variable. Each stored value is its own FIAttribute instance.
        /// </summary>
        protected Dictionary<string, FIAttribute> variables;

        /// <summary>Default constructor</summary>
        /// <remarks>
        /// Initializes an object with no variables set
        /// </remarks>
        public FIVarSet()
        {
            variables = new Dictionary<string, FIAttribute>();
        }

        /// <summary>Sets a variable</summary>
        /// <param name="name">The variable name to set</param>
        /// <param name="value">The value to set the variable to</param>
        public void SetVar(FIAttribute name, FIAttribute value)
        {
            // A null value deletes the variable instead of storing it. So the set never holds null
            // values, and GetVar reports false for that name afterwards.
            if (value.IsNull)
            {
                variables.Remove(name.String);
            }
            else
                variables[name.String] = new FIAttribute(value);
        }

        /// <summary>Get an FIIterator variable</summary>
        /// <param name="name">Name of variable</param>
        /// <param name="value">The value assigned to the variable or NULL</param>
        /// <returns>true if found</returns>
        public bool GetVar(FIAttribute name, ref FIAttribute value)
        {
            if (variables.ContainsKey(name.String))
            {
                // Hands back a copy, so the caller can change it without altering the stored
                // variable.
                value = new FIAttribute(variables[name.String]);
                return true;
            }
            // value must refer to an object on entry, because the not-found path clears it in
            // place.
            value.SetNull();
            return false;
        }

        /// <summary>Remove an FIIterator variable</summary>
        /// <param name="name">Name of variable</param>
        /// <returns>true if found and removed</returns>
        public bool RemoveVar(FIAttribute name)
        {
            if (variables.ContainsKey(name.String))
            {
                variables.Remove(name.String);
                return true;
            }
            return false;
        }

        /// <summary>Get the nth FIIterator variable</summary>
        /// <param name="n">Element number of variable</param>
        /// <param name="name">Returns variable name</param>
        /// <param name="value">Returns value</param>
        /// <returns>true if found</returns>
        public bool GetNthVar(int n, FIAttribute name, ref FIAttribute value)
        {
            // Counts from zero in the dictionary's enumeration order. A negative n or one past the
            // end gives false. name must be non-null because its text is overwritten. Unlike
            // GetVar, this returns the stored instance itself, so changing it changes the
            // variable.
            IDictionaryEnumerator e = (IDictionaryEnumerator)variables.GetEnumerator();
            while (e.MoveNext())
            {
                if (n-- == 0)
                {
                    name.String = (string)e.Key;
                    value = (FIAttribute)e.Value;
                    return true;
                }
            }
            return false;
        }

        /// <summary>Copy the iterator's variables</summary>
        /// <returns>An FIVarSet as a copy of the original.</returns>
        public FIVarSet Copy()
        {
            FIVarSet n = new FIVarSet();
            IDictionaryEnumerator e = (IDictionaryEnumerator)variables.GetEnumerator();
            while (e.MoveNext())
            {
                string name = (string)e.Key;
                FIAttribute value = (FIAttribute)e.Value;
                // SetVar copies each value, so the new set shares no FIAttribute instances with
                // this one. Object payloads are still shared references.
                n.SetVar(new FIAttribute(name), value);
            }
            return n;
        }
	}
}

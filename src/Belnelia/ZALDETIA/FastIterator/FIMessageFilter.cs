/*
 * Message filtering for solver output. FIMessageFilter holds a list of FilterInfo rules, each tied
 * to one destination. A message is dropped for a destination when any rule for that destination
 * matches it, and Filter copies the surviving messages into a new chain. A rule either matches
 * everything or compares a stored severity, system or number with the message's value using the
 * chosen action.
 */
using System;
using System.Collections.Generic;
using Belnelia.ZALDETIA.FastIterator.Interfaces;

namespace Belnelia.ZALDETIA.FastIterator
{
    [Serializable]
    public class FIMessageFilter:IASMNMessageFilter
    {
        #region members
        #region public members

        public FIMessageFilter()
        {
            filters = new List<FilterInfo>();
        }

        /// <summary>
        /// With no rules the source chain itself is returned. Otherwise a new chain is built by
        /// re-adding each kept message's severity, system, number and text in order.
        /// </summary>
        public FIMessageChain Filter(ZALDETIAFilterDestination destination, FIMessageChain source)
        {
            if (filters.Count == 0)
                return source;
            FIMessageChain result=new FIMessageChain();
            for (int i = 0; i < source.Count; i++)
            {
                FIMessageInfo info=source.GetAt(i);
                if (!Filtered(destination, info))
                    result.Add(info.Severity, info.System, info.Number, info.Text);
            }
            return result;
        }

        /// <summary>
        /// Stops at the first matching rule; rules for other destinations never match.
        /// </summary>
        public bool Filtered(ZALDETIAFilterDestination destination, FIMessageInfo info)
        {
            foreach(FilterInfo fi in filters)
            {
                if (fi.Filtered(destination, info))
                    return true;
            }
            return false;
        }
        #endregion public members
        #region interface implementation requirement


        /// <summary>
        /// Removes only the rules for this destination and leaves those for other destinations in
        /// place.
        /// </summary>
        public void Clear(ZALDETIAFilterDestination destination)
        {
            filters.RemoveAll(fi => fi.destination == destination);
        }

        /// <summary>
        /// Passing system -1 makes FilterInfo build a number rule.
        /// </summary>
        public void FilterNumber(int number, ZALDETIAFilterSuppress action, ZALDETIAFilterDestination destination)
        {
            FilterInfo info = new FilterInfo(-1, number, action, destination);
            filters.Add(info);
        }

        /// <summary>
        /// FilterInfo picks the type from the system value, so a system of -1 here would become a
        /// number rule matching number -1.
        /// </summary>
        public void FilterSystem(int system, ZALDETIAFilterSuppress action, ZALDETIAFilterDestination destination)
        {
            FilterInfo info = new FilterInfo(system, -1, action, destination);
            filters.Add(info);
        }

        /// <summary>
        /// Adds a rule that matches every message for the destination, regardless of severity,
        /// system or number.
        /// </summary>
        public void SuppressAll(ZALDETIAFilterDestination destination)
        {
            FilterInfo info = new FilterInfo(destination);
            filters.Add(info);
        }

        /// <summary>
        /// Severity is compared by enum value, so IfLess drops messages whose severity value is
        /// higher than the stored one.
        /// </summary>
        public void FilterSeverity(FIMessageSeverity severity, ZALDETIAFilterSuppress action, ZALDETIAFilterDestination destination)
        {
            FilterInfo info = new FilterInfo(severity, action, destination);
            filters.Add(info);
        }
        #endregion interface implementation requirement
        #region private
        private List<FilterInfo> filters;
        #endregion private
        #endregion members

    }
    /// <summary>
    /// One filter rule: the constructor used fixes its type, and only the field for that type is
    /// compared.
    /// </summary>
    [Serializable]
    class FilterInfo
    {
        #region members
        /// <summary>
        /// Match-all rule; severity, system, number and action are set but never read for this
        /// type.
        /// </summary>
        public FilterInfo(ZALDETIAFilterDestination destination)
        {
            type = eType.FILTER_ALL;
            this.destination = destination;
            number = 0;
            system = 0;
            severity = (FIMessageSeverity)(-2);
            action = ZALDETIAFilterSuppress.ZALDETIAFilterIfEqual;
        }

        public FilterInfo(FIMessageSeverity severity, ZALDETIAFilterSuppress action, ZALDETIAFilterDestination destination)
        {
            type = eType.FILTER_SEVERITY;
            this.action = action;
            this.destination = destination;
            number = 0;
            system = 0;
            this.severity = severity;
        }

        /// <summary>
        /// The type comes from the system value alone: -1 gives a number rule, and anything else
        /// gives a system rule.
        /// </summary>
        public FilterInfo(int system, int number, ZALDETIAFilterSuppress action, ZALDETIAFilterDestination destination)
        {
            if (system == -1)
                type = eType.FILTER_NUMBER;
            else
                type = eType.FILTER_SYSTEM;
            this.number = number;
            this.system = system;
            this.action = action;
            this.destination = destination;
            severity =(FIMessageSeverity)(-2);
        }

        /// <summary>
        /// The stored value is on the left of each comparison, so IfGreater drops messages below
        /// it. A number rule of 100 with IfGreater filters number 50 (100 &gt; 50) and keeps 150.
        /// An action outside the three listed falls through to false.
        /// </summary>
        public bool Filtered(ZALDETIAFilterDestination destination, FIMessageInfo info)
        {
            if(this.destination == destination)
            {
                switch (type)
                {
                    case eType.FILTER_ALL:
                        return true;
                    case eType.FILTER_SEVERITY:
                        switch (action)
                        {
                            case ZALDETIAFilterSuppress.ZALDETIAFilterIfGreater:
                                return severity > info.Severity;
                            case ZALDETIAFilterSuppress.ZALDETIAFilterIfLess:
                                return severity < info.Severity;
                            case ZALDETIAFilterSuppress.ZALDETIAFilterIfEqual:
                                return severity == info.Severity;
                        }
                        break;
                    case eType.FILTER_SYSTEM:
                        switch (action)
                        {
                            case ZALDETIAFilterSuppress.ZALDETIAFilterIfGreater:
                                return system > info.System;
                            case ZALDETIAFilterSuppress.ZALDETIAFilterIfLess:
                                return system < info.System;
                            case ZALDETIAFilterSuppress.ZALDETIAFilterIfEqual:
                                return system == info.System;
                        }
                        break;
                    case eType.FILTER_NUMBER:
                        switch (action)
                        {
                            case ZALDETIAFilterSuppress.ZALDETIAFilterIfGreater:
                                return number > info.Number;
                            case ZALDETIAFilterSuppress.ZALDETIAFilterIfLess:
                                return number < info.Number;
                            case ZALDETIAFilterSuppress.ZALDETIAFilterIfEqual:
                                return number == info.Number;
                        }
                        break;
                        
                }
            }
            return false;
        }
        #endregion members
        #region private
        private enum eType
        {
            FILTER_ALL,
            FILTER_SEVERITY,
            FILTER_NUMBER,
            FILTER_SYSTEM
        }
        private FIMessageSeverity severity;
        private int system;
        private int number;
        private eType type;
        private ZALDETIAFilterSuppress action;
        /// <summary>
        /// Internal so that FIMessageFilter.Clear can match rules by destination.
        /// </summary>
        internal ZALDETIAFilterDestination destination;
        #endregion private
    }
}

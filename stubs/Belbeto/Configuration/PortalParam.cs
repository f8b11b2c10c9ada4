// Stand-in for the Belbeto platform's Belbeto.Configuration.PortalParam: one of the portal's parameter lists (a key and
// its items, each a value and a text), kept in the portal database (table PortalParamItem).
using System;
using System.Collections.Generic;

namespace Belbeto.Configuration
{
    public class PortalParam
    {
        public List<PortalParamItem> Items { get; set; } = new List<PortalParamItem>();
    }

    public class PortalParamItem : IComparable<PortalParamItem>
    {
        public string Value { get; set; }

        public string Text { get; set; }

        public int Sort { get; set; }

        public int CompareTo(PortalParamItem other)
        {
            return Sort.CompareTo(other.Sort);
        }
    }
}

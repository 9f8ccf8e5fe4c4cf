/*
 * Keeps a list of entries, in the order they were added, that pair an external number, an internal
 * number and a display string, and translates between these by searching the list from the start.
 * Each lookup returns the first entry that matches, so a later duplicate is never found. A miss
 * gives "??" or -1, except a lookup by external value, which falls back to the nearest entry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using OEMResources;

namespace Peldatro.BDSeries
{
class MappingTable
{
    internal class MappingTableItem
    {
        public double ExtValue;
        public double InValue;
        public string Representation;
        public MappingTableItem(double extValue, double inValue, string representation)
        {
            this.ExtValue = extValue;
            this.InValue = inValue;
            this.Representation = representation;
        }

        public override string ToString()
        {
            return String.Format("ExtValue={0} InValue={1} Representation={2}", ExtValue, InValue, Representation);
        }
    }

    private List<MappingTableItem> items = new List<MappingTableItem>();

    public int Count
    {
        get
        {
            return items.Count;
        }
    }

    public void Add(double extValue, double inValue, String representation)
    {
        this.items.Add(new MappingTableItem(extValue, inValue, representation));
    }

    public void Add(double extValue, double inValue)
    {
        // The display string defaults to inValue formatted with the current culture.
        this.items.Add(new MappingTableItem(extValue, inValue, inValue.ToString()));
    }


    public String GetRepresentation(double inValue)
    {
        foreach (MappingTableItem item in this.items)
        {
            // Doubles are compared exactly, so a value computed a different way may not match.
            if (item.InValue == inValue)
            {
                return item.Representation;
            }
        }

        return "??";
    }

    /// <summary>
    /// With no exact match, returns the InValue of the entry whose ExtValue is closest, and -1 on
    /// an empty table; e.g. entries (ext 0, in 1) and (ext 10, in 2) with query 7 give 2, since 3
    /// &lt; 7.
    /// </summary>
    public double GetInValueByExtValue(double extValue)
    {
        double absValue = -1;
        double absValueExtValue = -1;
        foreach (MappingTableItem item in this.items)
        {
            if (item.ExtValue == extValue)
            {
                return item.InValue;
            }

            // absValue == -1 marks that no entry has been picked yet.
            if (
                    (absValue == -1) ||
                    (Math.Abs(absValueExtValue - extValue) > Math.Abs(item.ExtValue - extValue))
                )
            {
                absValue = item.InValue;
                absValueExtValue = item.ExtValue;
            }
        }

        return absValue;
    }

    public double GetInValueByRepresentation(String representation)
    {
        double absValue = -1;

        foreach (MappingTableItem item in this.items)
        {
            if (item.Representation == representation)
            {
                return item.InValue;
            }
        }

        return absValue;
    }

    public double GetExtValueByInValue(double inValue)
    {
        foreach (MappingTableItem item in this.items)
        {
            if (item.InValue == inValue)
            {
                return item.ExtValue;
            }
        }

        return -1;
    }



}

}

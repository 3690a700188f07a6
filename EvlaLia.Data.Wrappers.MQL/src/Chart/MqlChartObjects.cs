/*
 * Keeps chart objects both by name, for lookup, and in a list that fixes the order of enumeration.
 * Add and Remove update both collections together, and enumeration walks the list.
 */
using System.Collections;
using System.Collections.Generic;

namespace EvlaLia.Data.Wrappers.MQL.Chart
{
    public class MqlChartObjects : IEnumerable<MqlChartObject>
    {
        private readonly Dictionary<string, MqlChartObject> Dictionary = new Dictionary<string, MqlChartObject>();
        private readonly List<MqlChartObject> List = new List<MqlChartObject>();

        public MqlChartObject Get(string name)
        {
            return name.HasValue() ? Dictionary.GetValue<string, MqlChartObject>(name, null) : null;
        }

        public void Add(MqlChartObject obj)
        {
            // When the name is already present, the old instance leaves the list. The new one then
            // goes to the end, so enumeration never yields two objects with one name.
            if (Dictionary.ContainsKey(obj.Name)) List.Remove(Dictionary[obj.Name]);
            Dictionary[obj.Name] = obj;
            List.Add(obj);
        }

        public void Remove(MqlChartObject obj)
        {
            Dictionary.Remove(obj.Name);
            List.Remove(obj);
        }

        public IEnumerator<MqlChartObject> GetEnumerator()
        {
            return List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

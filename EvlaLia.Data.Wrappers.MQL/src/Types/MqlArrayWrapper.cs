/*
 * Gives typed access to an MQL array object whose type is known only at run time. Every member
 * forwards through an ObjectWrapper, which reads or writes the target's Count, Data, Dimensions
 * and IsSeries members by name and calls its Resize method and indexers.
 */
using System.CodeDom.Compiler;
using System.Collections;
using EvlaLia.Reflection;

namespace EvlaLia.Data.Wrappers.MQL.Types
{
    public class MqlArrayWrapper
    {
        private readonly ObjectWrapper Wrapper;

        public MqlArrayWrapper(object array)
        {
            Wrapper = new ObjectWrapper(array);
        }

        public int Count => Wrapper["Count"];

        public IList Data
        {
            get { return Wrapper["Data"]; }
            set
            {
                // After the data is replaced, Dimensions is set to one dimension of value.Count,
                // so a multi-dimensional shape is lost. A null value fails at value.Count.
                Wrapper["Data"] = value;
                Dimensions = new[] { value.Count };
            }
        }

        public int[] Dimensions
        {
            get { return Wrapper["Dimensions"]; }
            set { Wrapper["Dimensions"] = value; }
        }

        public void Resize(int newSize)
        {
            Wrapper.Invoke("Resize", new object[] { newSize });
        }

        public object this[int index]
        {
            get { return Wrapper.GetByIndex(new object[] { index }); }
            set { Wrapper.SetByIndex(new object[] { index }, value); }
        }

        /// <summary>
        /// Two-index access, for arrays that have a second dimension.
        /// </summary>
        public object this[int index1, int index2]
        {
            get { return Wrapper.GetByIndex(new object[] { index1, index2 }); }
            set { Wrapper.SetByIndex(new object[] { index1, index2 }, value); }
        }

        public bool IsSeries
        {
            get { return Wrapper["IsSeries"]; }
            set { Wrapper["IsSeries"] = value; }
        }
    }
}

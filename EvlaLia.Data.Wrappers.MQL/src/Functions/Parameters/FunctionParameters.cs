/*
 * Holds a positional argument list. Next reads the arguments one after another using a cursor that
 * carries over between calls. Reading past the end gives an empty parameter, so Get returns the
 * caller's default.
 */
using System;

namespace EvlaLia.Data.Wrappers.MQL.Functions.Parameters
{
    class FunctionParameters
    {
        readonly MqlWrapper Wrapper;
        readonly object[] Parameters;
        int nextIndex;

        public FunctionParameters(MqlWrapper wrapper, object[] parameters)
        {
            Wrapper = wrapper;
            this.Parameters = parameters;
        }

        public int Count
            => Parameters.Length;

        public FunctionParameter this[int index]
        {
            get
            {
                // Only a negative index throws. An index past the end is treated as a missing
                // argument.
                if (index < 0) throw new IndexOutOfRangeException();

                if (index >= Count) return new FunctionParameter(Wrapper, null);
                return new FunctionParameter(Wrapper, Parameters[index]);
            }
        }

        /// <summary>
        /// With two arguments, a third call to Next still advances the cursor and returns
        /// defaultValue.
        /// </summary>
        public T Next<T>(T defaultValue = default(T))
        {
            return this[nextIndex++].Get<T>(defaultValue);
        }
    }
}

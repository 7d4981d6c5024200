/*
 * Gives each instance of a derived DTO a running row number, counted separately for each concrete
 * type across the process.
 */
using System;
using System.Collections.Generic;

namespace Velviria.Models.Dtos
{
    public abstract class DtoDef
    {
        /// <summary>
        /// Under a lock, the static counter for the concrete type is bumped and its new value
        /// stored in this instance's map. The first instance of a type gets 1, the next gets 2, and
        /// so on.
        /// </summary>
        public DtoDef()
        {
            lock (mIndexes)
            if (mIndexes.ContainsKey(GetType()))
            {
                mRows[GetType()] = ++(mIndexes[GetType()]);
            }
            else
            {
                mIndexes.Add(GetType(), 1);
                mRows.Add(GetType(), 1);
            }
        }
        private Dictionary<Type, int> mRows = new Dictionary<Type, int>();
        /// <summary>
        /// Returns the number captured at construction, keyed by the runtime type.
        /// </summary>
        public int Row => mRows[GetType()];
        static Dictionary<Type, int> mIndexes = new Dictionary<Type, int>();
    }
}

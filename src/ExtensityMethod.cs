using System.Collections.Generic;

namespace ExtensityMethodLibrary
{
    public static class ExtensityMethod
    {
        /// <summary>
        /// Adds each item of items that list does not hold yet, keeping their order.
        /// </summary>
        public static void AddRangeToListWithUniqueCheck<T>(ref List<T> list, List<T> items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (!list.Contains(items[i]))
                {
                    list.Add(items[i]);
                }
            }
        }
    }
}

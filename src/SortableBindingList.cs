/*
 * Lets a data-bound grid sort its rows when a column header is clicked: ApplySortCore reorders the
 * wrapped list by one property's values, then raises a single Reset so the grid redraws every row.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TextAnalysisTool.NET
{
    /// <summary>
    /// A binding list that a grid can sort by a clicked column.
    /// </summary>
    class SortableBindingList<T> : BindingList<T>
    {
        PropertyDescriptor m_sortProperty;
        ListSortDirection m_sortDirection;

        /// <summary>
        /// BindingList wraps the given list rather than copying it, so sorting also reorders the
        /// caller's list.
        /// </summary>
        public SortableBindingList(IList<T> list) : base(list)
        {
        }

        protected override bool SupportsSortingCore
        {
            get { return true; }
        }

        protected override bool IsSortedCore
        {
            get { return m_sortProperty != null; }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get { return m_sortProperty; }
        }

        protected override ListSortDirection SortDirectionCore
        {
            get { return m_sortDirection; }
        }

        protected override void ApplySortCore(PropertyDescriptor property, ListSortDirection direction)
        {
            // OrderBy is stable and compares the property values through Comparer<object>.Default;
            // descending order reverses the ascending result, so equal values swap their order
            // too.
            List<T> sorted = Items.OrderBy(item => property.GetValue(item), Comparer<object>.Default).ToList();
            if (direction == ListSortDirection.Descending)
            {
                sorted.Reverse();
            }

            // Changing Items directly raises no per-item events; the Reset event below tells bound
            // controls to reload everything.
            Items.Clear();
            foreach (T item in sorted)
            {
                Items.Add(item);
            }
            m_sortProperty = property;
            m_sortDirection = direction;
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        protected override void RemoveSortCore()
        {
            // Only the marker is cleared; the rows keep their sorted order.
            m_sortProperty = null;
        }
    }
}

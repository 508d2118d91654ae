using System.Collections;
using System.Collections.Generic;
using ToolBox;

namespace TextAnalysisTool.NET
{
    #region DirtyStatusChangedEventArgs

    /// <summary>
    /// Carries the new dirty state to DirtyStatusChanged subscribers.
    /// </summary>
    public class DirtyStatusChangedEventArgs : System.EventArgs
    {
        public DirtyStatusChangedEventArgs
            (
            bool isDirty
            )
        {
            IsDirty = isDirty;
        }

        public bool IsDirty { get; private set; }
    }

    #endregion

    #region FilterCollection sealed class

    /// <summary>
    /// Holds a set of filter objects and a filtered LineCollection, which is generated using the filters.
    /// Any changes to the filter set triggers an event that causes the line collection to be recreated.
    /// The line collection is created by FilterLines function which itself calls the fucntions of the filters
    /// to see if a line passes the filter. At the moment this is logicly AND, since each filter will cause
    /// the line collection to be filtered further.
    /// </summary>
    sealed class FilterCollection
    {
        #region Class properties.

        public event System.EventHandler<DirtyStatusChangedEventArgs> DirtyStatusChanged;

        #endregion
        #region Member variables.

        /// <summary>
        /// Reference to the text analysis tool.
        /// </summary>
        private readonly CTextAnalysisTool m_textAnalysisTool;

        /// <summary>
        /// Container for saving a list of filters.
        /// </summary>
        private readonly ArrayList m_filters;

        /// <summary>
        /// LinCollection which contains lines returned as a result of filter operations.
        /// </summary>
        private LineCollection m_filteredLines;

        /// <summary>
        /// The flag to indicate configuration is dirty.
        /// </summary>
        private bool m_isDirty;

        #endregion

        #region Class methods.

        /// <summary>
        /// Initializes a new instance of the FilterCollection class.
        /// </summary>
        /// <param name="textAnalysisTool">The TextAnalysisTool object.</param>
        public FilterCollection(CTextAnalysisTool textAnalysisTool)
        {
            m_textAnalysisTool = textAnalysisTool;
            m_filters = new ArrayList();
            m_isDirty = false;
        }

        #endregion

        #region Class properties.

        /// <summary>
        /// Gets the filters.
        /// </summary>
        /// <value>The filters.</value>
        public IList Filters
        {
            get
            {
                // Read-only wrapper, so every change goes through the methods here and raises
                // FiltersChanged.
                return ArrayList.ReadOnly(m_filters);
            }
        }

        /// <summary>
        /// Gets or sets whether any filter has changed since the time it was last set to false.
        /// </summary>
        /// <value><c>true</c> if dirty; otherwise, <c>false</c>.</value>
        public bool IsDirty
        {
            get
            {
                return m_isDirty;
            }

            // The event fires on every assignment, even when the value does not change.
            private set
            {
                // Update internal value.
                m_isDirty = value;

                // If there is an event handler registered, then only invoke it.
                System.EventHandler<DirtyStatusChangedEventArgs> handler = DirtyStatusChanged;
                if (handler != null)
                {
                    handler(this, new DirtyStatusChangedEventArgs(m_isDirty));
                }
            }
        }

        /// <summary>
        /// Indicates to the text analysis tool that the filter changed was the effect of a TextBox Check-Change.
        /// The TextAnalysistool can then decipher this flag and perform a different "incremental" update operation
        /// instead of the usual "update all" on any filter state changes we know for sure.
        /// </summary>
        public bool IsEnableDisableFilterChange { get; set; }

        /// <summary>
        /// Gets the filtered lines.
        /// </summary>
        /// <value>The filtered lines.</value>
        public LineCollection FilteredLines
        {
            get
            {
                return m_filteredLines;
            }
        }

        #endregion

        #region Public methods.

        /// <summary>
        /// Clears the dirty flag.
        /// </summary>
        public void ClearDirtyFlag()
        {
            IsDirty = false;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// private method to call back TextAnalysisTool's FilterChanged function.
        /// </summary>
        /// <param name="destructive">a value indicating whether this filte changed operation is destructive.</param>
        private void FiltersChanged(bool destructive)
        {
            // AddRemoveEdit marks the set dirty only for destructive changes. Always also marks
            // it dirty for enabling, disabling and reordering.
            if (((Settings.FiltersDirtied == FiltersDirtiedState.AddRemoveEdit) && destructive) ||
                (Settings.FiltersDirtied == FiltersDirtiedState.Always))
            {
                IsDirty = true;
            }

            // The tool is always notified, whether or not the dirty flag changed.
            m_textAnalysisTool.FiltersChanged(true);
        }

        /// <summary>
        /// Enables a filter.
        /// </summary>
        /// <param name="f">The filter object.</param>
        /// <param name="enabled">whether the filter object is enabled.</param>
        public void SetEnable(Filter f, bool enabled)
        {
            f.Enabled = enabled;
            // The flag is true only during the FiltersChanged callback, so the tool can handle a
            // toggle incrementally. It stays true if the callback throws.
            IsEnableDisableFilterChange = true;
            FiltersChanged(false);
            IsEnableDisableFilterChange = false;
        }

        /// <summary>
        /// Adds a filter. 
        /// </summary>
        /// <param name="f">The filter to be added.</param>
        public void Add(Filter f)
        {
            m_filters.Add(f);
            FiltersChanged(true);
        }

        /// <summary>
        /// Adds the range.
        /// </summary>
        /// <param name="filters">The filters to add.</param>
        public void AddRange(IEnumerable filters)
        {
            foreach (Filter filter in filters)
            {
                m_filters.Add(filter);
            }

            FiltersChanged(true);
        }

        /// <summary>
        /// Replaces the specified filter.
        /// fOld is the filter in the list not the new filter that was checked.
        /// </summary>
        /// <param name="fOld">The filter to replace.</param>
        /// <param name="fNew">The filter to replace with.</param>
        public void Replace(Filter fOld, Filter fNew)
        {
            // IndexOf returns -1 when fOld is not in the list, and the indexer then throws
            // ArgumentOutOfRangeException.
            m_filters[m_filters.IndexOf(fOld)] = fNew;
            FiltersChanged(true);
        }

        /// <summary>
        /// Replace a list of filters in the same order by another list of filters. 
        /// </summary>
        /// <param name="fOldList">List of filters to be replaced.</param>
        /// <param name="fNewList">List of new filters.</param>
        public void Replace(List<Filter> fOldList, List<Filter> fNewList)
        {
            // The two lists are paired by position. fNewList must hold at least fOldList.Count
            // items.
            for (int i = 0; i < fOldList.Count; ++i)
            {
                m_filters[m_filters.IndexOf(fOldList[i])] = fNewList[i];
            }

            FiltersChanged(true);
        }

        /// <summary>
        /// Replaces all the filters with the specified list.
        /// </summary>
        /// <param name="filters">The filters to replace the existing filters with.</param>
        public void ReplaceAll(IEnumerable filters)
        {
            m_filters.Clear();

            foreach (Filter filter in filters)
            {
                m_filters.Add(filter);
            }

            FiltersChanged(true);
        }

        /// <summary>
        /// Swaps the specified filters.
        /// </summary>
        /// <param name="a">'a' Filter.</param>
        /// <param name="b">'b' Filter.</param>
        public void Swap(Filter a, Filter b)
        {
            int aArrayListIndex = m_filters.IndexOf(a);
            int bArrayListIndex = m_filters.IndexOf(b);

            // Both filters must be present. If one is missing, its index is -1 and the assignment
            // throws.
            m_filters[aArrayListIndex] = b;
            m_filters[bArrayListIndex] = a;

            FiltersChanged(false);
        }

        /// <summary>
        /// Moves the specified filter to a new location.
        /// </summary>
        /// <param name="filter">The filter to move.</param>
        /// <param name="newIndex">The new location for the filter.</param>
        public void Move(Filter filter, int newIndex)
        {
            // newIndex applies to the list after removal. A filter not in the list is simply
            // inserted.
            m_filters.Remove(filter);
            m_filters.Insert(newIndex, filter);

            FiltersChanged(false);
        }

        /// <summary>
        /// Removes the specified filter.
        /// </summary>
        /// <param name="f">The filter to remove.</param>
        public void Remove(Filter f)
        {
            m_filters.Remove(f);
            FiltersChanged(true);
        }

        /// <summary>
        /// Set all the filters 'Enabled' state to the provided value.
        /// </summary>
        /// <param name="enabled">the boolean value for the filter.</param>
        public void SetAllEnabledState(bool enabled)
        {
            foreach (Filter f in m_filters)
            {
                f.Enabled = enabled;
            }

            FiltersChanged(false);
        }

        /// <summary>
        /// Removes all the filters.
        /// </summary>
        public void RemoveAll()
        {
            m_filters.Clear();
            FiltersChanged(true);
        }

        /// <summary>
        /// Markerses the changed.
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <returns>True or false on whether anything changed.</returns>
        public bool MarkersChanged(int marker)
        {
            bool changed = false;

            foreach (Filter f in m_filters)
            {
                // |= is used instead of a short-circuit, so every filter clears its cache even
                // after one has reported a change.
                changed |= f.MarkersChanged(marker);
            }

            return changed;
        }

        public void RefreshLinesLength()
        {
            // m_filteredLines is null until FilterLines has run, so this must be called after
            // FilterLines.
            m_filteredLines.RefreshLinesLength();

            foreach (Filter f in m_filters)
            {
                f.RefreshLinesLength();
            }
        }

        /// <summary>
        /// filters the lines.
        /// </summary>
        /// <param name="sourceLines">The source lines.</param>
        public void FilterLines(LineCollection sourceLines)
        {
            #region Delegate each filter to filter the lines in an individual thread.
            WorkItemRunner workItemRunner = new WorkItemRunner();
            ArrayList workItems = new ArrayList(m_filters.Count);

            foreach (Filter f in m_filters)
            {
                // FilterLinesNecessary also records sourceLines, so it must be called for every
                // filter, enabled or not, before the combined collection is built.
                if (f.FilterLinesNecessary(sourceLines))
                {
                    workItems.Add(new System.Threading.WaitCallback(new FilterLinesWaitCallback(f).Run));
                }
            }

            // Filters run in parallel, each filling its own cache. All must finish before the
            // combined collection reads them.
            workItemRunner.RunWorkItemsToCompletion(workItems);
            #endregion

            // The combined view is rebuilt on every call, even when no filter needed refiltering.
            m_filteredLines = new LineCollection(sourceLines, m_filters);
        }

        #endregion
    }

    /// <summary>
    /// Class for filtering the lines of a filter as a callback.
    /// It is useful to wrap the method of filtering the lines as a method to get a WaitCallback delegate object.
    /// </summary>
    sealed class FilterLinesWaitCallback
    {
        #region Member variables.

        /// <summary>
        /// One wrapper per filter, so each work item touches only its own filter's state.
        /// </summary>
        private readonly Filter m_filter;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterLinesWaitCallback"/> class.
        /// </summary>
        /// <param name="filter">The filter.</param>
        public FilterLinesWaitCallback(Filter filter)
        {
            m_filter = filter;
        }

        /// <summary>
        /// This is the chore of the thread.
        /// The parameter object needs to correspond to the type that the callback requires.
        /// </summary>
        /// <param name="state">The state object.</param>
        public void Run(object state)
        {
            // The state argument is ignored. The filter was fixed at construction.
            m_filter.FilterLines();
        }
    }

    #endregion
}

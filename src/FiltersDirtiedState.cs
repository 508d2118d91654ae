namespace TextAnalysisTool.NET
{
    /// <summary>
    /// Define when the Text Filter Add, Edit, Remove user interface buttons should dirty the filter list.
    /// </summary>
    public enum FiltersDirtiedState
    {
        /// <summary>Always consider the filter list dirtied even if nothing about the filters have changed.</summary>
        Always = 0,
        /// <summary>Dirty the filter list whenever a text filter is added, removed or edited.</summary>
        AddRemoveEdit,
        /// <summary>Never dirty the filter list automatically. The user is expected to check the "Filters Changed" check box when filters have changed.</summary>
        Never
    }
}

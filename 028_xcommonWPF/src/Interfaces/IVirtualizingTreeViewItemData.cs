namespace x.common.WPF.Interfaces
{
    /// <summary>
    /// Eintrag einer flachen Liste, die als Baum angezeigt wird (VirtualizingTreeView): die Einrückung gibt die Ebene an,
    /// Aufklappen fügt die Kinder hinter dem Eintrag in die Liste ein.
    /// </summary>
    public interface IVirtualizingTreeViewItemData
    {
        int Indentation { get; }

        bool IsExpandable { get; }

        bool IsExpanded { get; set; }

        bool IsEnabled { get; }

        bool IsSelected { get; set; }

        string AutomationId { get; }

        string AutomationStatus { get; }

        void CleanUp();
    }
}

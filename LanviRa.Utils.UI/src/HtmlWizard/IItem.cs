namespace LanviRa.Utils.UI.HtmlWizard
{
    /// <summary>
    /// An entry of a wizard's step list: a page, or a separator heading a group of pages.
    /// </summary>
    public interface IItem
    {
        string Identifier { get; }
        string Description { get; }
        string SelectedIconName { get; }
        string UnselectedIconName { get; }
    }
}

using System;

namespace LanviRa.Utils.UI.HtmlWizard
{
    /// <summary>
    /// A heading in the wizard's step list; the pages after it, up to the next separator, form its
    /// group.
    /// </summary>
    public class Separator : IItem
    {
        public Separator(string description, string unselectedIconName = null, string selectedIconName = null)
        {
            Description = description;
            UnselectedIconName = unselectedIconName;
            SelectedIconName = selectedIconName;
        }

        public string Identifier { get; } = Guid.NewGuid().ToString();
        public string Description { get; }
        public string SelectedIconName { get; }
        public string UnselectedIconName { get; }
    }
}

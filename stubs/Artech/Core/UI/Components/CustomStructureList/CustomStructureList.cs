// Stand-in for the host IDE SDK: the list control that shows an object's structure, parameters and variables (a plain user control holding its settings).
using System.ComponentModel;
using System.Windows.Forms;

namespace Artech.Core.UI.Components.CustomStructureList
{
    public class CustomStructureList : UserControl
    {
        public CustomStructureList() { }

        public CustomStructureList(IContainer container) : this()
        {
            container?.Add(this);
        }

        /// <summary>The object (or data) whose structure is shown.</summary>
        public object Data { get; set; }

        public object DataContext { get; set; }

        /// <summary>The property of the shown items that selection sets (null when none).</summary>
        public string SelectProperty { get; set; }

        public bool SelectVisible { get; set; }
        public bool AutoSelectNodeWhenExpand { get; set; }
        public bool RootNodeVisible { get; set; }
        public bool ShowStructureNode { get; set; }
        public bool ShowParametersNode { get; set; }
        public bool ShowVariablesNode { get; set; }
        public bool ShowDataProviderFormulasNode { get; set; }
        public bool SortStructureChildsAlphabetically { get; set; }
    }
}

// Stand-in for the host IDE SDK: the pattern instance editor, a tree of the instance's elements (each shown by its
// name), run by the editor site's commands.
using System.Drawing;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Editors;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.UI.Editor
{
    public class InstanceEditorControl : UserControl
    {
        readonly TreeView m_tree = new TreeView { Dock = DockStyle.Fill };
        PatternBaseData m_instance;
        BaseEditor m_site;

        public InstanceEditorControl()
        {
            Controls.Add(m_tree);
        }

        public ICommandTarget CommandTarget => m_site;

        public Icon Icon => null;

        public string Caption => m_instance?.Name;

        public void LoadDocument(PatternBaseData instance)
        {
            m_instance = instance;
        }

        public void Initialize(BaseEditor site, PatternBaseData instance, IPatternElementFactory factory)
        {
            m_site = site;
            m_instance = instance;
            RefreshView(null);
        }

        /// <summary>Shows the element tree again (all of it: the stand-in keeps no partial views).</summary>
        public void RefreshView(PatternInstanceElement from)
        {
            m_tree.Nodes.Clear();
            if (m_instance?.PatternPart.RootElement != null)
                m_tree.Nodes.Add(ToNode(m_instance.PatternPart.RootElement));
        }

        public void Release()
        {
            m_tree.Nodes.Clear();
            m_instance = null;
            m_site = null;
        }

        static TreeNode ToNode(PatternInstanceElement element)
        {
            var node = new TreeNode(element.Name) { Tag = element };
            foreach (PatternInstanceElement child in element.Children)
                node.Nodes.Add(ToNode(child));
            return node;
        }
    }
}

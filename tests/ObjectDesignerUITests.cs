using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Editors;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Xunit;
using CoreKeys = Artech.Architecture.UI.Framework.Commands.CommandKeys.Core;
using DesignerKeys = Jalnora.SELDAZO.ObjectDesigner.UI.CommandKeys;
using UIPackage = Jalnora.SELDAZO.ObjectDesigner.UI.Package;

namespace Tests
{
    // 003's package created as the start creates it; a web panel's designer part (with the test generator) opens
    // in the editor the package added for it, and the designer commands run through the host's dispatch.
    [Collection("Designer")]
    public class ObjectDesignerUITests : IDisposable
    {
        // A static constructor, so the package exists before the first test runs.
        static ObjectDesignerUITests() => Start.CreatePackage<UIPackage>();

        readonly FormDesignerPart m_part;
        readonly BaseEditor m_editor;
        readonly Form m_window = new Form();

        public ObjectDesignerUITests(DesignerFixture fixture)
        {
            m_part = WebPanelDesignerEntryPoint.Designed(WebPanelDesignerEntryPoint.NewPanelPart(new KnowledgeBase("DesignerUIKB", Path.GetTempPath()).DesignModel));
            m_editor = AbstractPackageUI.CreateEditor(new GxDocument(m_part.KBObject).GetDocumentParts().Single(p => p.Part == m_part));
            // Shown in a window, as the start shows an editor.
            m_window.Controls.Add(m_editor);
            m_window.Show();
            Application.DoEvents();
        }

        public void Dispose() => m_window.Dispose();

        BaseDesignerRootNode Root => m_part.RootElement;
        string[] Names => Root.Children.Select(n => n.InternalName).ToArray();
        TreeView Tree => ControlTree.Find<TreeView>(m_editor);

        bool Exec(CommandKey key, params object[] parameters) => AbstractPackageUI.Exec(key, new CommandData(parameters), m_editor);

        CommandState Query(CommandKey key, params object[] parameters)
        {
            var status = new CommandStatus(CommandState.Unknown);
            m_editor.QueryState(key, new CommandData(parameters), ref status);
            return status.State;
        }

        [Fact]
        public void AddTreeNode_ShowsTheNode_UndoAndRedoThroughTheEditor()
        {
            Assert.Equal("Jalnora.SELDAZO.ObjectDesigner.UI.Editors.FormDesignerEditor", m_editor.GetType().FullName);
            Assert.Same(DesignerKeys.AddTreeNode, AbstractPackageUI.FindCommand("AddTreeNode"));

            Assert.True(Exec(DesignerKeys.AddTreeNode, typeof(TestItemNode), Root));
            Assert.Equal(new[] { "Header", "Item" }, Names);
            Assert.Equal(2, Tree.Nodes[0].Nodes.Count);

            Assert.True(Exec(CoreKeys.Undo));
            Assert.Equal(new[] { "Header" }, Names);
            Assert.Equal(1, Tree.Nodes[0].Nodes.Count);
            Assert.True(Exec(CoreKeys.Redo));
            Assert.Equal(new[] { "Header", "Item" }, Names);
        }

        [Fact]
        public void ChangeNodeIndex_MovesTheNode_UndoRestoresTheOrder()
        {
            Exec(DesignerKeys.AddTreeNode, typeof(TestItemNode), Root);
            BaseDesignerNode item = Root.Children.Last();

            Assert.True(Exec(DesignerKeys.ChangeNodeIndex, 0, item));
            Assert.Equal(new[] { "Item", "Header" }, Names);
            Assert.Equal("Item", Tree.Nodes[0].Nodes[0].Text);
            Exec(CoreKeys.Undo);
            Assert.Equal(new[] { "Header", "Item" }, Names);
        }

        [Fact]
        public void ChangeParent_MovesTheNodeUnderTheNewParent_InTheTreeToo()
        {
            Exec(DesignerKeys.AddTreeNode, typeof(TestItemNode), Root);
            Exec(DesignerKeys.AddTreeNode, typeof(TestItemNode), Root);
            BaseDesignerNode first = Root.Children[1], second = Root.Children[2];

            Assert.True(Exec(DesignerKeys.ChangeParent, second, first));
            Assert.Equal(new[] { "Header", "Item" }, Names);
            Assert.Same(first, second.Parent);
            Assert.Equal(2, Tree.Nodes[0].Nodes.Count);
            Assert.Equal(1, Tree.Nodes[0].Nodes[1].Nodes.Count);
        }

        // A node added with its required children is one change: one undo takes all of it away.
        [Fact]
        public void AddTreeNode_WithRequiredChildren_IsUndoneAsOne()
        {
            Exec(DesignerKeys.AddTreeNode, typeof(TestItemNode), Root);
            BaseDesignerNode item = Root.Children.Last();
            Exec(DesignerKeys.AddTreeNode, typeof(TestGroupNode), item);
            Assert.IsType<TestHeaderNode>(item.Children.Single().Children.Single());

            Exec(CoreKeys.Undo);
            Assert.Empty(item.Children);
            Assert.Equal(new[] { "Header", "Item" }, Names);
        }

        // The editor enables a designer operation only where the tree's rules allow it.
        [Fact]
        public void Operations_AreEnabledOnlyWhereTheParentAcceptsThem()
        {
            BaseDesignerNode header = Root.Children.Single();
            Assert.Equal(CommandState.Disabled, Query(DesignerKeys.AddTreeNode, typeof(TestHeaderNode), Root));
            Assert.Equal(CommandState.Enabled, Query(DesignerKeys.AddTreeNode, typeof(TestItemNode), Root));
            Assert.Equal(CommandState.Disabled, Query(DesignerKeys.ChangeParent, Root, header));
            Assert.Equal(CommandState.Disabled, Query(DesignerKeys.ChangeNodeIndex, 1, header));
            Assert.Equal(CommandState.Disabled, Query(CoreKeys.Undo));
        }

        // The document outliner mirrors the designer's nodes; selecting an item there selects its node in the editor.
        [Fact]
        public void Outliner_FollowsTheNodes_AndSelectsInTheEditor()
        {
            IOutlinerSelectionResolver outliner = m_editor.OutlinerSelectionResolver;
            Exec(DesignerKeys.AddTreeNode, typeof(TestItemNode), Root);
            IOutlinerItem[] items = outliner.SelectionRoot.Children;
            Assert.Equal(new[] { "Header", "Item" }, items.Select(i => i.Text).ToArray());

            items[1].OnSelect();
            Assert.True(outliner.IsSelected(items[1]));
            Assert.False(outliner.IsSelected(items[0]));
        }

        // A node moved under another parent shows in the outliner under that parent, not under the old one.
        [Fact]
        public void Outliner_ShowsAMovedNodeUnderItsNewParent()
        {
            Exec(DesignerKeys.AddTreeNode, typeof(TestItemNode), Root);
            Exec(DesignerKeys.AddTreeNode, typeof(TestItemNode), Root);
            Exec(DesignerKeys.ChangeParent, Root.Children[2], Root.Children[1]);

            IOutlinerItem[] items = m_editor.OutlinerSelectionResolver.SelectionRoot.Children;
            Assert.Equal(new[] { "Header", "Item" }, items.Select(i => i.Text).ToArray());
            Assert.Equal(new[] { "Item" }, items[1].Children.Select(i => i.Text).ToArray());
        }

        // The object a node generated opens from the node selected in the tree; before the node holds it, the command is off.
        [Fact]
        public void OpenGeneratedObject_OpensWhatTheSelectedNodeGenerated()
        {
            Exec(DesignerKeys.AddTreeNode, typeof(TestItemNode), Root);
            BaseDesignerNode item = Root.Children.Last();
            m_editor.OutlinerSelectionResolver.SelectionRoot.Children[1].OnSelect();
            Assert.Equal(CommandState.Disabled, Query(DesignerKeys.OpenGeneratedObject));

            var report = new Procedure(m_part.Model) { Name = "GeneratedReport" };
            report.Save();
            item.SetGeneratedObjectGUIDFromId(TestItemNode.ReportGeneratorId, report.Guid.ToString());
            Assert.Equal(CommandState.Enabled, Query(DesignerKeys.OpenGeneratedObject));
            Assert.True(Exec(DesignerKeys.OpenGeneratedObject));
            Assert.True(UIServices.DocumentManager.IsOpenDocument(report, out _));
        }

        [Fact]
        public void ExpandAndCollapseAll_RunOnTheTree()
        {
            Assert.True(Exec(DesignerKeys.CollapseAllNodes));
            Assert.False(Tree.Nodes[0].IsExpanded);
            Assert.True(Exec(DesignerKeys.ExpandAllNodes));
            Assert.True(Tree.Nodes[0].IsExpanded);
        }
    }
}

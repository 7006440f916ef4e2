using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Editors;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UI.OutlinerItem;
using Jalnora.SELDAZO.ObjectDesigner.UI.OutlinerItem.SelectionResolver;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Editors
{
	/// <summary>
	/// Editor of the designer part. It shows the part's nodes in a FormDesignerTreeView, records
	/// every change of the part in a FormDesignerCommandManager for undo and redo, and carries out
	/// the move and add requests of the tree. Commands it does not handle go to the tree view, then
	/// to the base editor.
	/// </summary>
	public class FormDesignerEditor : BaseEditor
	{
		private FormDesignerTreeView m_TreeView;
		private FormDesignerCommandManager m_CommandManager;
		private FromDesignerOutlinerSelectionResolver m_OutlinerSelectionResolver;

		internal FormDesignerPart FormDesignerPart
		{
			get { return DocumentPart.Part as FormDesignerPart; }
		}

		/// <summary>
		/// The null check makes setup run once. The command manager listens to the part before the
		/// tree exists, so no change made through the tree goes unrecorded.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			if (m_TreeView == null)
			{
				m_CommandManager = new FormDesignerCommandManager(this, FormDesignerPart);
				m_CommandManager.Initialize(FormDesignerPart);
				FormDesignerPart.OnMetadataChange += FormDesignerPart_OnMetadataChange;

				m_TreeView = new FormDesignerTreeView();
				Controls.Add(m_TreeView);
				m_TreeView.InitializeFormDesignerTreeView(this);
				m_OutlinerSelectionResolver = new FromDesignerOutlinerSelectionResolver(this);
			}
		}

		public override IOutlinerSelectionResolver OutlinerSelectionResolver
		{
			get { return m_OutlinerSelectionResolver; }
		}

		/// <summary>
		/// Every change of the part, undo and redo included, is mirrored in the tree from the
		/// change root down one level. Changes to nodes outside the tree, such as nodes still being
		/// built, have no tree node and are skipped.
		/// </summary>
		private void FormDesignerPart_OnMetadataChange(object sender, OnMetadataChangeEventArgs e)
		{
			BaseDesignerNode changeRoot = e.ChangeOperation.GetChangeRoot();
			if (m_TreeView.GetK2BTreeNode(changeRoot) != null)
				m_TreeView.RegenerateSubtree(changeRoot, false);
		}

		#region Selection

		internal void SetSelection(ICollection selectedObjects, ICollection selectableObjects)
		{
			m_Selection.SetSelection(selectedObjects, selectableObjects);
		}

		internal ICollection SelectedObjects
		{
			get { return m_Selection.SelectedObjects; }
		}

		internal object SelectedObject
		{
			get { return m_Selection.SelectedObject; }
		}

		#endregion

		#region Commands

		/// <summary>
		/// ChangeNodeIndex carries (new index, node), ChangeParent (node, new parent) and
		/// AddTreeNode (node type, parent). The tree node methods move the designer node first and
		/// then the tree node. ReleaseFormDesignerObject detaches the part from the designer, so
		/// its nodes leave the tree. UpdateRelatedPanels, on a dynamic layout, refreshes the panels that use it;
		/// ExtractLayout runs the layout extraction wizard of the designer's UI on the part's object.
		/// </summary>
		public override bool Exec(CommandKey cmdKey, CommandData commandData)
		{
			if (cmdKey == CommandKeys.ChangeNodeIndex)
			{
				m_TreeView.GetK2BTreeNode((BaseDesignerNode)commandData.Parameters[1]).MoveToIndex((int)commandData.Parameters[0]);
				return true;
			}
			if (cmdKey == CommandKeys.ChangeParent)
			{
				m_TreeView.GetK2BTreeNode((BaseDesignerNode)commandData.Parameters[0]).MoveToParent(m_TreeView.GetK2BTreeNode((BaseDesignerNode)commandData.Parameters[1]));
				return true;
			}
			if (cmdKey == CommandKeys.AddTreeNode)
			{
				// The new node and its required children reach the tree through the metadata
				// change handler.
				AsOneCommand(() => FormDesignerPart.GeneratorManager.CreateNode((BaseDesignerNode)commandData.Parameters[1], (Type)commandData.Parameters[0], true, out int _));
				return true;
			}
			if (cmdKey == CommandKeys.BaseDesignerNodeUserCommand && NodeCommand(commandData) is IBaseDesignerNodeCommand command)
			{
				// A node command changes the design through designer operations; one undo reverses it.
				AsOneCommand(() => command.Exec((BaseDesignerNode)commandData.Parameters[1], commandData));
				return true;
			}
			if (cmdKey == CommandKeys.ReleaseFormDesignerObject)
			{
				FormDesignerPart.ReleaseObject();
				m_TreeView.TreeView.Nodes.Clear();
				return true;
			}
			if (cmdKey == CommandKeys.UpdateRelatedPanels)
			{
				UpdateRelatedPanels();
				return true;
			}
			if (cmdKey == CommandKeys.ApplyK2BObjectDesigner && GeneratorUI != null)
			{
				// The design the generator's template wizard builds replaces the part's; a cancelled wizard leaves it.
				string design = GeneratorUI.CreateBasedOnTemplate(FormDesignerPart);
				if (design != null)
				{
					FormDesignerPart.DeserializeFromXml(design);
					m_TreeView.TreeView.Nodes.Clear();
					m_TreeView.TreeView.Nodes.Add(K2BTreeNode.LoadNode(FormDesignerPart.RootElement, m_TreeView));
				}
				return true;
			}
			if (cmdKey == CommandKeys.ExtractLayout && LayoutExtractor is LayoutExtraction.DynamicLayoutExtractionWizardImplementation layoutExtractor)
			{
				layoutExtractor.Execute(FormDesignerPart.KBObject);
				return true;
			}
			if (cmdKey == Artech.Architecture.UI.Framework.Commands.CommandKeys.Core.Undo)
			{
				m_CommandManager.Undo();
				return true;
			}
			if (cmdKey == Artech.Architecture.UI.Framework.Commands.CommandKeys.Core.Redo)
			{
				m_CommandManager.Redo();
				return true;
			}
			return m_TreeView.Exec(cmdKey, commandData) || base.Exec(cmdKey, commandData);
		}

		/// <summary>
		/// A node may move to an index its parent allows, and under a new parent that accepts its
		/// type and is neither the node itself nor one of its descendants.
		/// </summary>
		public override bool QueryState(CommandKey cmdKey, CommandData commandData, ref CommandStatus status)
		{
			if (cmdKey == CommandKeys.ChangeNodeIndex)
			{
				BaseDesignerNode node = (BaseDesignerNode)commandData.Parameters[1];
				status.Enable(node.Parent != null && node.CanChangeNodeIndex((int)commandData.Parameters[0]));
				return true;
			}
			if (cmdKey == CommandKeys.ChangeParent)
			{
				BaseDesignerNode node = (BaseDesignerNode)commandData.Parameters[0];
				BaseDesignerNode newParent = (BaseDesignerNode)commandData.Parameters[1];
				status.Enable(node.Parent != null && node.Parent != newParent && !IsSelfOrDescendant(newParent, node) && newParent.SupportChildType(node.GetType()));
				return true;
			}
			if (cmdKey == CommandKeys.AddTreeNode)
			{
				status.Enable(((BaseDesignerNode)commandData.Parameters[1]).SupportChildType((Type)commandData.Parameters[0]));
				return true;
			}
			if (cmdKey == CommandKeys.BaseDesignerNodeUserCommand)
			{
				IBaseDesignerNodeCommand command = NodeCommand(commandData);
				status.Enable(command != null && command.IsAvailableForNode((BaseDesignerNode)commandData.Parameters[1]));
				return true;
			}
			if (cmdKey == CommandKeys.ReleaseFormDesignerObject)
			{
				status.Enable(!FormDesignerPart.ShouldIgnorePart());
				return true;
			}
			if (cmdKey == CommandKeys.ApplyK2BObjectDesigner)
			{
				status.Enable(GeneratorUI != null);
				return true;
			}
			if (cmdKey == CommandKeys.ExtractLayout)
			{
				status.Enable(LayoutExtractor != null);
				return true;
			}
			if (cmdKey == CommandKeys.UpdateRelatedPanels)
			{
				status.Enable(FormDesignerPart.GeneratorManager?.GeneratorType == ObjectDesignerGeneratorType.DynamicLayoutGenerator);
				return true;
			}
			if (cmdKey == Artech.Architecture.UI.Framework.Commands.CommandKeys.Core.Undo)
			{
				status.Enable(m_CommandManager.CanUndo);
				return true;
			}
			if (cmdKey == Artech.Architecture.UI.Framework.Commands.CommandKeys.Core.Redo)
			{
				status.Enable(m_CommandManager.CanRedo);
				return true;
			}
			return m_TreeView.QueryState(cmdKey, commandData, ref status) || base.QueryState(cmdKey, commandData, ref status);
		}

		/// <summary>
		/// A change made of several designer operations (a node with its required children) is
		/// recorded as one macro command, so one undo reverses all of it.
		/// </summary>
		private void AsOneCommand(Action change)
		{
			m_CommandManager.BeginMacroCommand();
			try
			{
				change();
			}
			finally
			{
				m_CommandManager.EndMacroCommand();
			}
		}

		/// <summary>
		/// The node command named (by its class name) among those the part's generator UI registered for the node's
		/// name; null when there is none.
		/// </summary>
		private IBaseDesignerNodeCommand NodeCommand(CommandData commandData)
		{
			var node = (BaseDesignerNode)commandData.Parameters[1];
			return GeneratorSpecificCommandManager.GetCommands(FormDesignerPart.GeneratorManager.Id, node.Name).FirstOrDefault(command => command.GetType().Name == (string)commandData.Parameters[0]);
		}

		/// <summary>
		/// Null while the part has no generator or its generator's UI is not loaded.
		/// </summary>
		private LayoutExtraction.DynamicLayoutExtractionWizardImplementation LayoutExtractor => GeneratorUI?.GetDynamicLayoutExtractor();

		/// <summary>
		/// The UI entry point of the part's generator; null while the part has none or its UI is not loaded.
		/// </summary>
		private GeneratorsManagement.IGeneratorUIEntryPoint GeneratorUI =>
			FormDesignerPart.GeneratorManager == null ? null : GeneratorsManagement.GeneratorUIManager.GetGeneratorUIEntryPoint(FormDesignerPart.GeneratorManager.Id);

		/// <summary>
		/// The panels related to this dynamic layout are those of the designers of the layout's object
		/// type with a node that refers to the layout; each has its layout content refreshed from it.
		/// </summary>
		private void UpdateRelatedPanels()
		{
			KBObject layout = FormDesignerPart.KBObject;
			CommonServices.Output.StartSection(LanviRa.Resources.Messages.UpdatePanelsRelatedToLayoutSection);
			foreach (IGeneratorManager manager in FormDesignerPart.GeneratorManagers.GetGenerators().Where(g => g.GeneratorType == ObjectDesignerGeneratorType.ObjectGenerator && g.GetGeneratedObjectGuid() == FormDesignerPart.GeneratorManager.GetGeneratedObjectGuid()))
			{
				foreach (KBObject panel in FormDesignerPart.GetObjects(manager.Id, layout.Model).ToList())
				{
					if (panel.Parts.Get<FormDesignerPart>().GetNodesCollection(true).Any(node => node.GetKBObjectReferences().Any(reference => reference.To == layout.Key)))
						manager.UpdatePanelRelatedToLayout(panel);
				}
			}
			CommonServices.Output.EndSection(LanviRa.Resources.Messages.UpdatePanelsRelatedToLayoutSection, true);
		}

		private static bool IsSelfOrDescendant(BaseDesignerNode candidate, BaseDesignerNode node)
		{
			for (BaseDesignerNode current = candidate; current != null; current = current.Parent)
			{
				if (current == node)
					return true;
			}
			return false;
		}

		#endregion

		#region Document Outliner

		/// <summary>
		/// Selecting in the outliner selects the same node in the tree, which sets the editor's
		/// selection.
		/// </summary>
		internal void OnDocumentOutlinerNodeSelect(FormDesignerOutlinerItem item)
		{
			m_TreeView.TreeView.SetSelectNode(m_TreeView.GetK2BTreeNode(item.DataNode));
		}

		/// <summary>
		/// The node under the mouse in the outliner is shown and marked in the tree until the mouse
		/// leaves it.
		/// </summary>
		internal void OnDocumentOutlinerNodeMouseEnter(FormDesignerOutlinerItem item)
		{
			K2BTreeNode treeNode = m_TreeView.GetK2BTreeNode(item.DataNode);
			if (treeNode != null)
			{
				treeNode.EnsureVisible();
				treeNode.BackColor = SystemColors.ControlLight;
			}
		}

		internal void OnDocumentOutlinerNodeMouseLeave(FormDesignerOutlinerItem item)
		{
			K2BTreeNode treeNode = m_TreeView.GetK2BTreeNode(item.DataNode);
			if (treeNode != null)
			{
				treeNode.BackColor = m_TreeView.TreeView.BackColor;
				m_TreeView.TreeView.PrintSelectedNodes();
			}
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && m_TreeView != null)
			{
				FormDesignerPart.OnMetadataChange -= FormDesignerPart_OnMetadataChange;
				m_CommandManager.Release();
				m_TreeView.ReleaseCommands();
			}
			base.Dispose(disposing);
		}
	}
}

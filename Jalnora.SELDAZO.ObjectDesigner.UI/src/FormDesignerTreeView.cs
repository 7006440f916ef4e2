/*
 * Hosts the tree that mirrors a form designer part's node hierarchy and answers the designer's
 * tree commands. InitializeFormDesignerTreeView must run first: it stores the editor, builds the
 * tree control with icons for every node type the part's generator manager declares, loads tree
 * items recursively from the root element, and registers the command handlers that Exec and
 * QueryState forward to. After edits to the designer model, RegenerateSubtree brings the tree back
 * in line by reordering, inserting and removing items.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Interop;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Framework.Commands;
using System.Drawing;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils.UI.Icons;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using LanviRa.Resources;
using SELDAZO.Packages.Editors.UI;

namespace Jalnora.SELDAZO.ObjectDesigner.UI
{
	/// <summary>
	/// User control hosting the designer tree; it routes the expand, collapse, help, preview and
	/// open generated object commands to handlers registered in RegisterCommands.
	/// </summary>
	public class FormDesignerTreeView : UserControl,ICommandTarget
	{

		/// <summary>
		/// Image key shared by the state image list built below and by K2BTreeNode, which sets it
		/// on items whose node fails validation.
		/// </summary>
		public const string WARNING_ICON = "WARNING_ICON";
		private FormDesignerTreeViewControl _treeView;
		private FormDesignerEditor _formDesignerEditor;
		private readonly CommandDelegator _CommandDelegator;

		public FormDesignerTreeView()
		{
			components = new System.ComponentModel.Container();
			InitializeComponent();
			this.SuspendLayout();
			this.Dock = DockStyle.Fill;
			this.ResumeLayout(false);
			_CommandDelegator = new CommandDelegator();
		}



		/// <summary>
		/// The editor must be stored before InitializeTreeView reads its form designer part, and
		/// the tree must exist before the registered handlers, which all use TreeView, can run.
		/// </summary>
		internal void InitializeFormDesignerTreeView(FormDesignerEditor formDesignerEditor)
		{
			_formDesignerEditor = formDesignerEditor;
			InitializeTreeView();
			RegisterCommands();
		}


		/// <summary>
        /// Creates the tree nodes for each node on the form.
        /// </summary>
		internal void InitializeTreeView()
		{
			this.SuspendLayout();

			_treeView = new FormDesignerTreeViewControl(_formDesignerEditor)
			{
				Dock = DockStyle.Fill,
				RightToLeftLayout = true
			};

			this.Controls.Add(_treeView);
			this.ResumeLayout(true);

			IGeneratorManager generatorManager = _formDesignerEditor.FormDesignerPart.GeneratorManager;
			_treeView.SuspendLayout();
			_treeView.ImageList = new ImageList();
			_treeView.ImageList.ColorDepth = ColorDepth.Depth32Bit;
			_treeView.ImageList.TransparentColor = Color.White;

			// Icons are keyed by name so that K2BTreeNode can look up its image index from the
			// node's image name. Each node type adds its main icon plus any extra icons its icon
			// attributes declare.
			foreach (Type type in generatorManager.GetNodesTypes())
			{
				NodeDefinitionAttribute nodeAttribute = generatorManager.GetNodeInfo(type).NodeDefinitionAttribute;
				_treeView.ImageList.Images.Add(nodeAttribute.IconName, IconResolver.GetIcon(nodeAttribute.IconName));
				foreach (IconDefAttribute iconDefAttribute in generatorManager.GetNodeInfo(type).IconDefAttributes)
				{
					_treeView.ImageList.Images.Add(iconDefAttribute.ImageName, IconResolver.GetIconImage(iconDefAttribute.ImageName));
				}
			}

			_treeView.StateImageList = new ImageList();
			_treeView.StateImageList.Images.Add(WARNING_ICON, LanviRa.Resources.UI.Icons.StatusWarning);

			_treeView.Nodes.Add(K2BTreeNode.LoadNode(_formDesignerEditor.FormDesignerPart.RootElement, this));
			_treeView.AllowDrop = true;

			_treeView.ExpandAll();
			_treeView.ResumeLayout(false);
		}

		
		public void ReleaseCommands()
		{
			_CommandDelegator.Release();
		}

		internal void RegisterCommands()
		{
			_CommandDelegator.AddCommand(CommandKeys.ExpandAllNodes, ExecuteExpandAll);
			_CommandDelegator.AddCommand(CommandKeys.CollapseAllNodes, ExecuteCollapseAll);
			// Commands with a query handler are enabled or shown according to the last selected
			// node. Expand and collapse have no query handler and always act on the whole tree.
			_CommandDelegator.AddCommand(CommandKeys.GetNodeHelp, GetNodeHelp_Execute, GetNodeHelp_Query);
			_CommandDelegator.AddCommand(CommandKeys.LanviRaShowPreview, ShowPreview_Execute, ShowPreview_Query);
			_CommandDelegator.AddCommand(CommandKeys.OpenGeneratedObject, OpenGeneratedObject_Execute, OpenGeneratedObject_Query);
        }

		bool OpenGeneratedObject_Query(CommandData cmdData, ref CommandStatus status)
		{
			// Enabled only when the selected node yields at least one generated object that still
			// resolves in the model. With no selection, null is passed in and the sequence is
			// empty.
			status.Enable(GeneratedObjects(TreeView._lastSelectedNode?.Data).Any());
			return true;
		}

		bool OpenGeneratedObject_Execute(CommandData cmdData)
		{
			foreach (KBObject generatedObject in GeneratedObjects(TreeView._lastSelectedNode?.Data))
				UIServices.DocumentManager.OpenDocument(generatedObject, OpenDocumentOptions.CurrentVersion);
			return true;
		}

		/// <summary>
		/// The objects a node has generated that are still in the model: the node keeps the GUID of
		/// each under the Id of the object generator that made it.
		/// </summary>
		private static IEnumerable<KBObject> GeneratedObjects(BaseDesignerNode node)
		{
			// A null node, or one that does not generate objects, ends the sequence at once.
			// Generators whose GUID is missing, or whose GUID no longer resolves to an object in
			// the model, are skipped.
			if (!(node is IGenerateObject generatingNode))
				yield break;
			foreach (IObjectGenerator objectGenerator in generatingNode.GetObjectGenerators())
			{
				string generatedGuid = node.GetGeneratedObjectGUIDFromId(objectGenerator.Id);
				KBObject generatedObject = generatedGuid == null ? null : LanviRa.Utils.KBObjectUtils.GetKBObjectFromGUID(node.FormDesignerPart.Model, new Guid(generatedGuid));
				if (generatedObject != null)
					yield return generatedObject;
			}
		}

		bool ShowPreview_Query(CommandData cmdData, ref CommandStatus status)
		{
			var node = TreeView._lastSelectedNode?.Data;
			// Only the visibility is set: the preview command is hidden for nodes that cannot
			// supply a preview.
			status.Visible(node is ILanviRaPreview);
			return true;
		}

		bool ShowPreview_Execute(CommandData cmdData)
		{
			if (TreeView._lastSelectedNode.Data is ILanviRaPreview provider)
			{
				LanviRaPreviewWindow.GetPreviewWindow(provider.GetPreviewProvider());
			}
			return true;
		}

		bool ExecuteExpandAll(CommandData commandData)
		{
			TreeView.ExpandAll();
			return true;
		}

		bool ExecuteCollapseAll(CommandData commandData)
		{
			TreeView.CollapseAll();
			return true;
		}

		bool GetNodeHelp_Execute(CommandData commandData)
		{
			try
			{
				// OpenHelpPageIfAvailable throws when the node has no help page. The message is
				// shown to the user instead of letting the command fail.
				TreeView._lastSelectedNode.OpenHelpPageIfAvailable();
			}
			catch (System.Exception e)
			{
				MessageBox.Show(e.Message);
			}
			return true;
		}

		bool GetNodeHelp_Query(CommandData cmdData, ref CommandStatus status)
		{
			if (TreeView._lastSelectedNode != null)
			{
				bool nodeHasHelpPage = TreeView._lastSelectedNode.HasHelpPage();
				status.Enable(nodeHasHelpPage);
			}
			else
				status.Enable(false);

			return true;
		}


		internal FormDesignerTreeViewControl TreeView => _treeView;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Finds the tree item for a designer node by walking down from the root. The node and its
		/// ancestors are pushed so that the root is popped first. For C under B under A, the pops
		/// are A, B, C, and each is matched among the children of the previous match. Returns null
		/// as soon as a level has no match.
		/// </summary>
		internal K2BTreeNode GetK2BTreeNode(BaseDesignerNode node)
		{
			Stack<BaseDesignerNode> hierarchy = new Stack<BaseDesignerNode>();
			for (BaseDesignerNode workingNode = node;workingNode != null; workingNode = workingNode.Parent)
				hierarchy.Push(workingNode);


			K2BTreeNode foundTreeNode = null;
			System.Windows.Forms.TreeNodeCollection currentTreeNode = TreeView.Nodes;

			while (hierarchy.Count > 0)
			{
				BaseDesignerNode workingNode = hierarchy.Pop();
				foundTreeNode = GetK2BTreeNode(workingNode, currentTreeNode);
				if (foundTreeNode != null)
					currentTreeNode = foundTreeNode.Nodes;
				else
					return null;
			}
			return foundTreeNode;
		}

		private K2BTreeNode GetK2BTreeNode(BaseDesignerNode node, TreeNodeCollection nodeList)
		{
			foreach (K2BTreeNode _node in nodeList)
			{
				if (_node.Data == node)
					return _node;
			}
			return null;
		}

		public bool Exec(CommandKey cmdKey, CommandData cmdData)
		{
			return _CommandDelegator.Exec(cmdKey, cmdData);
		}

		public bool QueryState(CommandKey cmdKey, CommandData cmdData, ref CommandStatus status)
		{
			return _CommandDelegator.QueryState(cmdKey, cmdData, ref status);
		}

		/// <summary>
		/// Reorders a tree item's children to follow the designer node's children. For model
		/// children A, B, C and tree items B, A, C, D: A is found at 1 and moved to 0, B and C are
		/// then in place, and D is removed because four exceeds three. Children without a tree item
		/// are loaded with their subtree, inserted at their position, expanded and selected.
		/// </summary>
		private void RegenerateSubtree(K2BTreeNode treeNodeChangeRoot, bool recursive )
		{
			int childIndex = 0;
			int newChildrenCount = treeNodeChangeRoot.Data.Children.Count;
			
			foreach (BaseDesignerNode designerNode in treeNodeChangeRoot.Data.Children)
			{
				// The lookup starts at the tree root, so a child that is already shown under a
				// different tree parent is found there and raises an exception rather than being
				// moved.
				K2BTreeNode treeNode = GetK2BTreeNode(designerNode);
				if (treeNode != null)
				{
					if (treeNode.Parent == treeNodeChangeRoot)
					{
						if (treeNodeChangeRoot.Nodes.Count >= childIndex + 1)
						{
							if (treeNodeChangeRoot.Nodes.IndexOf(treeNode) != childIndex)
							{
								treeNodeChangeRoot.Nodes.Remove(treeNode);
								treeNodeChangeRoot.Nodes.Insert(childIndex, treeNode);
								treeNode.EnsureVisible();
							}
							// Only children that already had a tree item are descended into; newly
							// loaded ones were built complete from the model.
							if (recursive == true)
								RegenerateSubtree(treeNode, recursive);
						}
						else
						{
							throw new FormDesignerUIException("Invalid childIndex");
						}
					}
					else
					{
						throw new FormDesignerUIException("parent cannot be treeNodeChangeRoot");

					}
				}
				else
				{
					treeNode = K2BTreeNode.LoadNode(designerNode, this);
					treeNodeChangeRoot.Nodes.Insert(childIndex, treeNode);
					treeNode.EnsureVisible();
					treeNode.ExpandAll();
					treeNode.TreeView.SelectedNode = treeNode;
				}
				childIndex++;
			}

			// Items past the model's child count are leftovers from removed children. They are
			// taken out one at a time at that index until the counts match.
			while (treeNodeChangeRoot.Nodes.Count> newChildrenCount)
			{
				treeNodeChangeRoot.Nodes.RemoveAt(newChildrenCount);
				treeNodeChangeRoot.EnsureVisible();
			}

		}

		internal void RegenerateSubtree(BaseDesignerNode designerNodeChangeRoot, bool recursive)
		{
			// Entry point for callers that hold a designer node. Its tree item must already exist,
			// otherwise an exception is raised.
			K2BTreeNode treeNodeChangeRoot = GetK2BTreeNode(designerNodeChangeRoot) ?? throw new FormDesignerUIException("treeNode cannot be null");

			RegenerateSubtree(treeNodeChangeRoot, recursive );
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDesignerTreeView));
            this.SuspendLayout();
            // 
            // FormDesignerTreeView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "FormDesignerTreeView";
            this.ResumeLayout(false);

		}

	}

	public class FormDesignerUIException : System.ApplicationException
	{
		public FormDesignerUIException(string message,
								   [CallerFilePath] string sourceFile = "",
								   [CallerLineNumber] int lineNo = 0) :
		base(string.Format("{0}. Source {1} line {2}.",
						   message, sourceFile, lineNo))
		{ }


		public FormDesignerUIException(string message, System.Exception innerException) : base(message, innerException)
		{
		}

		protected FormDesignerUIException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}


	}
}

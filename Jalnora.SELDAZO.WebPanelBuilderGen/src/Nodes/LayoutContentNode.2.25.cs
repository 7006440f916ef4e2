/*
 * Keeps a layout content node's children in step with a dynamic layout definition that lives in
 * another web panel. Each lookup resolves DynamicLayout to a WebPanel in the current model and
 * takes the root element of its form designer part as the layout root. OnDynamicLayoutChanged
 * compares that root's version number with the last one applied. Only when they differ does it
 * update the variable, action, text block and section slots, reorder the content nodes and then
 * record the new version. Validation and the free-style grid helpers read the same layout root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Util;
using Jalnora.Elderen.Common.Objects;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Win;
using Jalnora.Udm.Framework;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("InvisibleControlsSection", ControlType_Enum.InvisibleSection, ControlVisibilityType_Enum.Hide, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Hide, "{InternalName}_SDT", true)]
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Fails with one error when the layout root's name differs from the name of this
		/// designer's root web form; for example, names "A" and "B" give an error and false, while
		/// equal names give true.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode thisWebForm = this.FormDesignerPart.RootElement as WebFormNode;
			LayoutDefinitionRootNode layoutDefinitionNode;

			layoutDefinitionNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			if (thisWebForm.Name != layoutDefinitionNode.Name)
			{
				output.Add(new OutputError(
							string.Format(MessagesWebPanelBuilder.MultiFormLayout_DifferentFormsError, layoutDefinitionNode.Name, thisWebForm.Name)
						));
				return false;
			}
			return true;
		}

		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionRootNode layoutDefinitionRoot = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			LayoutDefinitionUIElementsNode layoutDefinitionNode;

			// The version check makes repeated calls no-ops until the layout's version number
			// changes, so children are rebuilt only after the layout structure has moved on.
			if (layoutDefinitionRoot.LayoutVersionNumber != LastDynamicLayoutStructureVersionNumber)
			{
				layoutDefinitionNode = layoutDefinitionRoot.GetChildByType<LayoutDefinitionUIElementsNode>();

				UpdateVariableSlotsInLayout(layoutDefinitionNode);
				UpdateActionSlotsInLayout(layoutDefinitionNode);
				UpdateTextblockSlotsInLayout(layoutDefinitionNode);
				UpdateAttributesSectionsInLayout(layoutDefinitionNode);
				UpdateActionsSectionsInLayout(layoutDefinitionNode);
				// Reordering runs after every updater so that slot nodes added or removed above
				// are already in Children when the order is rebuilt.
				ReorderContentNodes(layoutDefinitionNode);

				// Stored only after all updates succeed, so a throw above leaves the old version
				// and the next call retries the whole sync.
				LastDynamicLayoutStructureVersionNumber = layoutDefinitionRoot.LayoutVersionNumber;
			}
		}


		/// <summary>
		/// Pulls every dynamic content node out of Children and adds them back in the order of the
		/// layout element children, then appends the nodes with no linked layout node. Other
		/// children keep their place ahead of them. For example, elements X, Y and content nodes
		/// cy, cn (unlinked), cx end up as cx, cy, cn.
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> layoutContentNodes = new List<BaseDesignerNode>();

			foreach (BaseDesignerNode item in this.Children.Where(n => n is IDynamicLayoutContentNode))
			{
				layoutContentNodes.Add(item);
			}
			this.Children.RemoveAll(layoutContentNodes);
			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				BaseDesignerNode contentNode =
					layoutContentNodes.FirstOrDefault(
					                  (BaseDesignerNode node) => 
											((node is IDynamicLayoutContentNode)
											&& ((IDynamicLayoutContentNode)node).LayoutDefinitionNode == layoutDefinitionNode));
				if (contentNode != null)
					this.Children.Add(contentNode);
			}
			this.Children.AddRange(layoutContentNodes.Where(n => (n as IDynamicLayoutContentNode).LayoutDefinitionNode == null));
		}

		/// <summary>
		/// Variable slots change only when the parent's base object exists, implements
		/// IStructureInference and yields at least one candidate attribute; otherwise existing
		/// variable nodes are left untouched.
		/// </summary>
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			IStructureInference structureSlot;
			KBObject baseKBObject = GetBaseKBObjectFromParent();
			
			if (baseKBObject != null)
			{
				structureSlot = baseKBObject as IStructureInference;
				if (structureSlot != null)
				{
					List<AbstractAttribute> bcAttributes = structureSlot.GetCandidateAttributes();

					if (bcAttributes != null && bcAttributes.Count > 0)
					{
						List<AbstractAttribute> recordents;
						AbstractAttribute key;
						AbstractAttribute group;
						// The recordents list, key and group found here are passed together with
						// the candidates so the contents update can treat those attributes
						// specially.
						structureSlot.GetSignificantAttributes(out recordents, out key, out group);
						UpdateVariableContents(bcAttributes, layoutElements, recordents, key, group);
						// Invalid nodes are removed only after the contents update, so the check
						// sees the final set of variable nodes.
						RemoveInvalidVariableNodes(layoutElements);
					}
				}
			}
		}


		internal object GetFreeStyleGridItemRootControlName()
		{
			LayoutDefinitionRootNode layoutDefinitionNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			// Passes this node so the layout root can derive the control name from this content.
			return layoutDefinitionNode.GetFreeStyleGridItemRootControlName(this);
		}

		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			LayoutDefinitionRootNode layoutDefinitionNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			return layoutDefinitionNode.GetFreeStyleGridItemRootClasses();
		}

		/// <summary>
		/// Makes one action node per distinct slot code among the layout's action definitions. Two
		/// definitions with the same code give one node, because the second check sees the node
		/// added for the first.
		/// </summary>
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				// True when no child is an action node with this slot code, including when
				// Children is empty.
				if (this.Children.All(node => !(node is DynamicLayoutActionNode) ||
							((DynamicLayoutActionNode)node).SlotCode != actionDefinition.SlotCode))
				{
					DynamicLayoutActionNode action;
					action = new DynamicLayoutActionNode(this, (FormDesignerPart)this.FormDesignerPart);
					// SlotCode is set before Load, so the new node already carries its slot
					// identity while it loads from the definition.
					action.SlotCode = actionDefinition.SlotCode;
					action.Load(actionDefinition);
					this.Add(action); 
				}
			}

			// Action nodes whose slot code matches no definition are gathered here and removed in
			// one step afterwards, so Children is not changed while its action nodes are being
			// looped over.
			List<BaseDesignerNode> currentList = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionActionNode> actionNodes =
					layoutElements.Children.Where(v => v is LayoutDefinitionActionNode).Select(v => v as LayoutDefinitionActionNode);

			foreach (DynamicLayoutActionNode dynamicActionNode in this.GetChildrenByType<DynamicLayoutActionNode>())
			{
				if (actionNodes.Where(knode => knode.SlotCode == dynamicActionNode.SlotCode).Count() == 0)
				{
					currentList.Add(dynamicActionNode);
				}
			}
			this.Children.RemoveAll(currentList);
		}
		
		/// <summary>
		/// Follows the same add-then-prune pattern as the action slots. New text blocks use the
		/// slot code both as their internal name and as their slot code.
		/// </summary>
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			TextBlockNode item;
			foreach (LayoutDefinitionTextblockNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				if (this.Children.All(node => !(node is TextBlockNode) ||
							((TextBlockNode)node).SlotCode != actionDefinition.SlotCode))
				{
					item = new TextBlockNode(this, (FormDesignerPart)this.FormDesignerPart);
					item.InternalName = actionDefinition.SlotCode;
					item.SlotCode = actionDefinition.SlotCode;
					this.Add(item);
				}
			}

			List<BaseDesignerNode> currentList = new List<BaseDesignerNode>();
			var textblockNodes =
				 layoutElements.Children.Where(v => v is LayoutDefinitionTextblockNode).Select(v => v as LayoutDefinitionTextblockNode);

			foreach (TextBlockNode currentNode in this.GetChildrenByType<TextBlockNode>())
			{
				// A count of zero means no text block definition has this slot code any more, so
				// the node is marked for removal.
				if (textblockNodes.Where(t => t.SlotCode == currentNode.SlotCode).Count() == 0)
				{
					currentList.Add(currentNode);
				}
			}
			this.Children.RemoveAll(currentList);
		}	
	}
}

/*
 * Part of a layout content node that checks its referenced dynamic layout web panel and keeps the
 * node's children in step with that layout's UI element definitions. OnDynamicLayoutChanged runs
 * its update passes in a fixed order, but only when the layout's DefinitionChangedDynamic differs
 * from the stored LastDynamicLayoutStructureVersionNumber, and it records the new number
 * afterwards. The action pass adds nodes for unlinked action definitions and drops children that
 * no longer match any definition. ReorderContentNodes runs last and puts dynamic content children
 * into the layout's element order. Every helper here reaches the layout root by loading the
 * referenced WebPanel through the form designer part's model.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LayoutContent", InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.StaticText, ControlVisibilityType_Enum.Manual, "{InternalName}_InvisibleControlsSection", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.MultipleOcc, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	public partial class LayoutContentNode : BaseDesignerNode, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties, IGridElementContent
	{
		/// <summary>
		/// Fails with a warning when no dynamic layout resolves. It also fails, with a message
		/// naming both themes, when the layout root's Theme differs from the owning web form's
		/// Theme.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode webFormRef = base.FormDesignerPart.RootElement as WebFormNode;
			KBObjectReference dynamicLayoutObjRef = this.DynamicLayout;
			// A null reference short-circuits to null without calling GetKBObject, so an unset
			// property and an unresolvable object both reach the warning below.
			WebPanel dynamicLayout = (dynamicLayoutObjRef != null) ? ((WebPanel)dynamicLayoutObjRef.GetKBObject(base.FormDesignerPart.Model)) : null;
			if (dynamicLayout == null)
			{
				output.Add(new OutputError(Messages.LayoutContentNodeInvalidDynamicLayout, MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}
			LayoutDefinitionRootNode layoutDefinitionRoot = (LayoutDefinitionRootNode)dynamicLayout.Parts.Get<FormDesignerPart>().RootElement;
			if (webFormRef.Theme != layoutDefinitionRoot.Theme)
			{
				output.Add(new OutputError(string.Format(Messages.LayoutContentNodeThemeMismatch, layoutDefinitionRoot.Theme, webFormRef.Theme)));
				return false;
			}
			return true;
		}

		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionRootNode layoutDefinition = (LayoutDefinitionRootNode)((WebPanel)this.DynamicLayout.GetKBObject(base.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			LayoutDefinitionUIElementsNode layoutElements = layoutDefinition.GetChildByType<LayoutDefinitionUIElementsNode>();
			// The passes are skipped when the version is unchanged. For example, a stored 3
			// against a layout value of 4 reruns every pass and then stores 4.
			if (layoutDefinition.DefinitionChangedDynamic != this.LastDynamicLayoutStructureVersionNumber)
			{
				this.UpdateVariableSlotsInLayout(layoutElements);
				this.UpdateActionSlotsInLayout(layoutElements);
				this.UpdateTextblockSlotsInLayout(layoutElements);
				this.UpdateImageSlotsInLayout(layoutElements);
				this.UpdateAttributesSectionsInLayout(layoutElements);
				this.UpdateActionsSectionsInLayout(layoutElements);
				// Reordering comes after the add and remove passes so that nodes created by them
				// are placed too.
				this.ReorderContentNodes(layoutElements);
				this.LastDynamicLayoutStructureVersionNumber = layoutDefinition.DefinitionChangedDynamic;
			}
		}

		/// <summary>
		/// Takes out every IDynamicLayoutContentNode child and re-adds them in the order of
		/// layoutElements.Nodes, so other children end up ahead of them. For example, [A(def2), X,
		/// B(def1)] with layout [def1, def2] becomes [X, B, A]. A child linked to a definition that
		/// is absent from the layout is not re-added. When two children share a definition, only
		/// the first found is kept.
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> contents = new List<BaseDesignerNode>();
			IEnumerable<BaseDesignerNode> dynamicLayoutNodes = from n in this.Nodes
			where n is IDynamicLayoutContentNode
			select n;
			using (IEnumerator<BaseDesignerNode> dynamicLayoutNodesEnum = dynamicLayoutNodes.GetEnumerator())
			{
				while (dynamicLayoutNodesEnum.MoveNext())
				{
					BaseDesignerNode node = dynamicLayoutNodesEnum.Current;
					contents.Add(node);
				}
			}
			this.Nodes.RemoveAll(contents);
			using (IEnumerator<BaseDesignerNode> children = layoutElements.Nodes.GetEnumerator())
			{
				while (children.MoveNext())
				{
					BaseDesignerNode layoutDefinitionNode = children.Current;
					BaseDesignerNode matchingChild = contents.FirstOrDefault((BaseDesignerNode n) => n is IDynamicLayoutContentNode && ((IDynamicLayoutContentNode)n).LayoutDefinitionNode == layoutDefinitionNode);
					if (matchingChild != null)
					{
						this.Nodes.Add(matchingChild);
					}
				}
			}
			// Content nodes with no linked definition are kept and appended after all linked ones.
			this.Nodes.AddRange(from c in contents
			where ((IDynamicLayoutContentNode)c).LayoutDefinitionNode == null
			select c);
		}

		/// <summary>
		/// Candidate attributes come from the base object's structure inference. Significant
		/// attributes are requested only when there is at least one candidate; otherwise the empty
		/// lists and null attributes are passed on as they are.
		/// </summary>
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<AbstractAttribute> attributes = new List<AbstractAttribute>();
			AbstractAttribute collectionAttribute = null;
			AbstractAttribute sdtOrNewAttribute = null;
			List<AbstractAttribute> options = new List<AbstractAttribute>();
			KBObject baseObject = base.GetBaseKBObjectFromParent();
			if (baseObject != null)
			{
				IStructureInference structureInf = (IStructureInference)baseObject.GetStructureInference();
				options = structureInf.GetCandidateAttributes();
				if (options != null && options.Count > 0)
				{
					structureInf.GetSignificantAttributes(out attributes, out collectionAttribute, out sdtOrNewAttribute);
				}
			}
			this.UpdateVariableContents(options, layoutElements, attributes, collectionAttribute, sdtOrNewAttribute);
			// Invalid variable nodes are removed only after the contents have been updated against
			// the same layout elements.
			this.RemoveInvalidVariableNodes(layoutElements);
		}

		internal object GetFreeStyleGridItemRootControlName()
		{
			// The layout root is resolved again on each call, with no caching.
			return ((LayoutDefinitionRootNode)((WebPanel)this.DynamicLayout.GetKBObject(base.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootControlName(this);
		}

		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			return ((LayoutDefinitionRootNode)((WebPanel)this.DynamicLayout.GetKBObject(base.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootClasses();
		}

		/// <summary>
		/// Works in two phases: first it creates a node for each action definition not yet linked
		/// to a child, then it removes action children that match no definition.
		/// </summary>
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			using (IEnumerator<LayoutDefinitionActionNode> actionLayoutDefinitionNodes = layoutElements.GetChildrenByType<LayoutDefinitionActionNode>().GetEnumerator())
			{
				while (actionLayoutDefinitionNodes.MoveNext())
				{
					LayoutDefinitionActionNode actionDefinition = actionLayoutDefinitionNodes.Current;
					// All returns true when there are no children, so every definition gets a node
					// on an empty content node.
					if (this.Nodes.All((BaseDesignerNode n) => (n as DynamicLayoutActionNode)?.LayoutDefinitionNode != actionDefinition))
					{
						DynamicLayoutActionNode newActionNode = new DynamicLayoutActionNode(this, this.FormDesignerPart);
						// The node takes the definition's action name before it is linked to that
						// definition.
						newActionNode.OnLayoutDefinitionNameChanged(actionDefinition.ActionName);
						newActionNode.LayoutDefinitionNode = actionDefinition;
						this.Nodes.Add(newActionNode);
					}
				}
			}
			List<BaseDesignerNode> removedActions = new List<BaseDesignerNode>();
			// This query is lazy and is re-evaluated for each child checked below.
			IEnumerable<LayoutDefinitionActionNode> dynamicActionNodes = from v in layoutElements.Nodes
			where v is LayoutDefinitionActionNode
			select v as LayoutDefinitionActionNode;
			using (IEnumerator<DynamicLayoutActionNode> childActions = base.GetChildrenByType<DynamicLayoutActionNode>().GetEnumerator())
			{
				while (childActions.MoveNext())
				{
					DynamicLayoutActionNode var = childActions.Current;
					// A child is kept if some definition is its own linked instance or carries the
					// same ActionName. For example, a child whose definition was replaced is still
					// kept if a definition named like its ActionName exists.
					if (dynamicActionNodes.Count(delegate(LayoutDefinitionActionNode n)
					{
						bool result;
						if (n != var.LayoutDefinitionNode)
						{
							if (((n != null) ? n.ActionName : null) != var.ActionName)
							{
								result = false;
								return result;
							}
						}
						result = true;
						return result;
					}) == 0)
					{
						removedActions.Add(var);
					}
				}
			}
			// Removal waits until the loop has finished, so the children are not changed while
			// they are being enumerated.
			this.Nodes.RemoveAll(removedActions);
		}
	}
}

/*
 * Keeps this node's children in step with a dynamic layout definition, which is the form designer
 * root of the web panel that DynamicLayout resolves to. OnDynamicLayoutChanged works only when
 * that definition's version number has changed since the last sync. It then adds or removes
 * variable, action and textblock slots and sections, and finally reorders the content children.
 * InternalValidateData rejects the node when its web form type differs from the definition's form
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.CONTROL_GROUP, ControlVisibilityType_Enum.HIDDEN, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.HIDDEN, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator,
		INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Succeeds only when this form's FormType equals the layout definition root's FormType.
		/// Otherwise it adds an error naming both types and returns false.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode webFormNode = base.FormDesignerPart.RootElement as WebFormNode;
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(base.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			if (webFormNode.FormType == layoutDefinitionRootNode.FormType)
			{
				return true;
			}
			output.Add(new OutputError(string.Format(MessageDefinitions.K2BMSG_DESIGNER_NODE_IN_NOT_SUPPORTED, layoutDefinitionRootNode.FormType, webFormNode.FormType)));
			return false;
		}

		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(base.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			// The version number works as a change marker: an unchanged definition means the
			// children are already in step, so all the work below is skipped.
			if (layoutDefinitionRootNode.VersionNumber == LastDynamicLayoutStructureVersionNumber)
			{
				return;
			}
			LayoutDefinitionUIElementsNode layoutElements = ((BaseDesignerNode)layoutDefinitionRootNode).GetChildByType<LayoutDefinitionUIElementsNode>();
			// The slot and section updates run before ReorderContentNodes, so the reorder sees the
			// final set of children.
			UpdateVariableSlotsInLayout(layoutElements);
			UpdateActionSlotsInLayout(layoutElements);
			UpdateTextblockSlotsInLayout(layoutElements);
			UpdateAttributesSectionsInLayout(layoutElements);
			UpdateActionsSectionsInLayout(layoutElements);
			ReorderContentNodes(layoutElements);
			// The version is recorded only after every update has finished, so if one throws, the
			// old number stays and the next call repeats the whole sync.
			LastDynamicLayoutStructureVersionNumber = layoutDefinitionRootNode.VersionNumber;
		}

		/// <summary>
		/// Takes every IDynamicLayoutContentNode child out and re-appends them in the order of the
		/// definition's children, matched by InternalName, then appends the invisible ones. Other
		/// children keep their places ahead of these. For example, with definitions [B, A] and
		/// content children [A, X, B], where X is invisible, the content part becomes B, A, X.
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> list = new List<BaseDesignerNode>();
			foreach (BaseDesignerNode current in GetChildNodes().Where((BaseDesignerNode n) => n is IDynamicLayoutContentNode))
			{
				list.Add(current);
			}
			GetChildNodes().RemoveAll(list);
			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.GetChildNodes())
			{
				GetChildNodes().Add(list.FirstOrDefault((BaseDesignerNode c) => c.InternalName == layoutDefinitionNode.InternalName));
			}
			GetChildNodes().AddRange(from c in list
				where IsInvisibleContentNode(c as IDynamicLayoutContentNode)
				select c);
		}

		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Returns without changes when there is no base object from the parent, or when it
			// yields no candidate attributes.
			KBObject currentWpbModelObject = GetBaseKBObjectFromParent();
			if (currentWpbModelObject == null)
			{
				return;
			}
			IStructureInference structureInference = (IStructureInference)currentWpbModelObject;
			List<AbstractAttribute> candidateAttributes = structureInference.GetCandidateAttributes();
			if (candidateAttributes == null)
			{
				return;
			}
			if (candidateAttributes.Count() <= 0)
			{
				return;
			}
			// The significant attributes, the structure attribute and the parm-rule attribute all
			// come from the same inference object as the candidates and are passed on together.
			structureInference.GetSignificantAttributes(out List<AbstractAttribute> significantAttributes, out AbstractAttribute structureAttribute, out AbstractAttribute parmRuleAttribute);
			UpdateVariableContents(candidateAttributes, layoutElements, significantAttributes, structureAttribute, parmRuleAttribute);
			// Invalid variable nodes are removed only after the contents are updated against the
			// current candidates.
			RemoveInvalidVariableNodes(layoutElements);
		}

		internal object GetFreeStyleGridItemRootControlName()
		{
			// Delegates to the layout definition root and passes this node so the root can build
			// the name for it.
			return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(base.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootControlName(this);
		}

		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(base.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootClasses();
		}

		/// <summary>
		/// First adds a DynamicLayoutActionNode for each action definition whose name no child of
		/// any type already uses. Then it removes each action node whose name matches no action
		/// definition.
		/// </summary>
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				if (GetChildNodes().All((BaseDesignerNode n) => n.InternalName != actionDefinition.InternalName))
				{
					DynamicLayoutActionNode actionNode = new DynamicLayoutActionNode(this, (FormDesignerPart)FormDesignerPart);
					actionNode.ActionName = actionDefinition.InternalName;
					actionNode.ActionDefinition = actionDefinition;
					AddChild(actionNode);
				}
			}
			List<BaseDesignerNode> list = new List<BaseDesignerNode>();
			// This query is lazy, so it is re-evaluated against the definition's children for
			// every action node checked below.
			IEnumerable<LayoutDefinitionActionNode> enumerable = from v in layoutElements.GetChildNodes()
				where v is LayoutDefinitionActionNode
				select v as LayoutDefinitionActionNode;
			// Nodes to drop are collected first and removed after the loop, so the child
			// collection is not changed while it is being enumerated.
			foreach (DynamicLayoutActionNode actionNode in GetChildrenByType<DynamicLayoutActionNode>())
			{
				if (enumerable.Where((LayoutDefinitionActionNode v) => v.InternalName == actionNode.InternalName).Count() == 0)
				{
					list.Add(actionNode);
				}
			}
			GetChildNodes().RemoveAll(list);
		}

		/// <summary>
		/// Uses the same add-then-prune pattern as the action slots, but for textblocks.
		/// </summary>
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionTextblockNode textblockDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				if (GetChildNodes().All((BaseDesignerNode n) => n.InternalName != textblockDefinition.InternalName))
				{
					// The definition's InternalName serves as both the textblock name and the
					// control name of the new node.
					TextBlockNode textBlockNode = new TextBlockNode(this, (FormDesignerPart)FormDesignerPart);
					textBlockNode.TextblockName = textblockDefinition.InternalName;
					textBlockNode.ControlName = textblockDefinition.InternalName;
					AddChild(textBlockNode);
				}
			}
			List<BaseDesignerNode> list = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionTextblockNode> enumerable = from v in layoutElements.GetChildNodes()
				where v is LayoutDefinitionTextblockNode
				select v as LayoutDefinitionTextblockNode;
			foreach (TextBlockNode txt in GetChildrenByType<TextBlockNode>())
			{
				if (enumerable.Where((LayoutDefinitionTextblockNode c) => c.InternalName == txt.InternalName).Count() == 0)
				{
					list.Add(txt);
				}
			}
			GetChildNodes().RemoveAll(list);
		}
	}
}

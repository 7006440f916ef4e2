/*
 * Keeps this layout content node's children in step with a dynamic layout that is defined on
 * another web panel. Each step reaches that layout by resolving DynamicLayout to its web panel and
 * taking the root element of that panel's form designer part. When the layout's structure version
 * number changes, OnDynamicLayoutChanged adds and removes variable, action and textblock slots,
 * updates the sections, and then reorders the children. Validation requires the form types to
 * match, and the free-style grid helpers forward to the layout root.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Common;
using Jalnora.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Common.Framework.Commands;
using System.Linq;
using LanviRa.Resources;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDefAttribute("InvisibleControlsSection", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.InternalControl, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.InternalControl, "{InternalName}_SDT", true)]
	partial class LayoutContentNode : BaseDesignerNode, IGetCommands, ILayoutContent, IDynamicMethodsGenerator, IMethodsGenerator, ICanDeleteChildNode, INodeGetDefaultValue, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, IContentPageProperties
	{
		/// <summary>
		/// Passes only when the host form's FormType equals the layout definition's FormType.
		/// Otherwise it adds a mismatch error whose arguments are the layout's type followed by the
		/// host's type, and returns false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode wfh = FormDesignerPart.RootElement as WebFormNode;
			LayoutDefinitionRootNode layoutDefinitionNode;
			layoutDefinitionNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			if (wfh.FormType == layoutDefinitionNode.FormType)
			{
				return true;
			}
			output.Add(new OutputError(string.Format(LayoutNodesStrings.DynamicLayoutFormTypeMismatch, layoutDefinitionNode.FormType, wfh.FormType)));
			return false;
		}
		/// <summary>
		/// Each update step adds or removes children, so reordering comes after all of them and
		/// also places slots that were just created.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			//Using LastDynamicLayoutStructureVersionNumber it is checked if the layout nodes changed since the last update.
			if (layout.StructureVersionNumber != LastDynamicLayoutStructureVersionNumber)
			{
				LayoutDefinitionUIElementsNode layoutElements = layout.GetChildByType<LayoutDefinitionUIElementsNode>();
				UpdateVariableSlotsInLayout(layoutElements);
				UpdateActionSlotsInLayout(layoutElements);
				UpdateTextblockSlotsInLayout(layoutElements);
				UpdateAttributesSectionsInLayout(layoutElements);
				UpdateActionsSectionsInLayout(layoutElements);
				ReorderContentNodes(layoutElements);
				// The version is recorded only after every update has run, so a later call against
				// the same version does nothing.
				LastDynamicLayoutStructureVersionNumber = layout.StructureVersionNumber;
			}
		}
		/// <summary>
		/// Removes every IDynamicLayoutContentNode child and puts them back in the order of the
		/// layout's element children, taking for each element the first node whose
		/// LayoutElementName matches its name. For example, with elements A,B and children B,A,X (X
		/// has no element name), the result is A,B,X. Other children keep their place ahead of
		/// these.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements) 
		{ 
			List<BaseDesignerNode> contentNodes = new List<BaseDesignerNode>();
			foreach (BaseDesignerNode node in Children.Where(n => n is IDynamicLayoutContentNode))
			{
				contentNodes.Add(node);
			}
			Children.RemoveAll(contentNodes);
			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				BaseDesignerNode contentNode = contentNodes.FirstOrDefault(n => (n as IDynamicLayoutContentNode).LayoutElementName == layoutDefinitionNode.Name);
				if (contentNode != null)
				{
					Children.Add(contentNode);
				}
			}
			// Nodes with a null or empty LayoutElementName go last, in their previous relative
			// order.
			Children.AddRange(contentNodes.Where(c => string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutElementName)));
		}
		/// <summary>
		/// Does nothing when the parent yields no base KB object. It also does nothing when
		/// structure inference finds no candidate attributes, so stale variable nodes are removed
		/// only when candidates exist.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements) 
		{ 
			KBObject kbo = GetBaseKBObjectFromParent();
			if (kbo == null)
			{
				return;
			}
			IStructureInference si = (IStructureInference)StructureInferenceHelper.GetStructureInference(kbo);
			List<AbstractAttribute> aaList;
			List<AbstractAttribute> aaSignificant = null;
			AbstractAttribute aaCurr = null, aaNext = null;
			aaList = si.GetCandidateAttributes();
			if ((aaList != null) && (aaList.Count > 0))
			{
				// The significant list and the current and next attributes are filled through ref
				// parameters, and UpdateVariableContents then uses them.
				si.GetSignificantAttributes(ref aaSignificant, ref aaCurr, ref aaNext);
				UpdateVariableContents(aaList, layoutElements, aaSignificant, aaCurr, aaNext);
				//Remove the variable nodes that are no longer needed
				RemoveInvalidVariableNodes(layoutElements);
			}
		}
		/// <summary>
		/// Forwards to the layout root and passes this node, so the name can depend on this
		/// content.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
internal object GetFreeStyleGridItemRootControlName()
		{
			return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootControlName(this);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootClasses();
		}
		/// <summary>
		/// Adds a DynamicLayoutActionNode for each layout action that no child names in
		/// TableActionName. It then removes action children whose TableActionName no longer names
		/// any layout action.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements) 
		{ 
			// This lazy query is evaluated again on each Count in the removal loop below.
			IEnumerable<LayoutDefinitionActionNode> elementActionNodes = layoutElements.Children.Where(v => v is LayoutDefinitionActionNode).Select(v => v as LayoutDefinitionActionNode);
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				// Non-action children give null through the ?. operator, so only an action node
				// already bound to this name skips the add.
				if (!Children.All(n => (n as DynamicLayoutActionNode)?.TableActionName != actionDefinition.Name))
				{
					continue;
				}
				DynamicLayoutActionNode som = new DynamicLayoutActionNode(this, FormDesignerPart);
				som.SetTableActionName(actionDefinition.Name);
				som.InitializeFrom(actionDefinition);
				Add(som);
			}
			//let the ones which needs to be removed
			List<BaseDesignerNode> itemsToRemove = new List<BaseDesignerNode>();
			foreach (DynamicLayoutActionNode var in GetChildrenByType<DynamicLayoutActionNode>())
			{
				if (elementActionNodes.Count(c => c.Name == var.TableActionName) == 0)
				{
					itemsToRemove.Add(var);
				}
			}
			// Removals are gathered first so that Children is not changed while GetChildrenByType
			// is being enumerated.
			Children.RemoveAll(itemsToRemove);
		}
		/// <summary>
		/// Follows the same add-then-prune pattern as the actions, but keys on LayoutElementName.
		/// Each new textblock takes the definition's name as both its Name and its
		/// LayoutElementName.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements) 
		{ 
			IEnumerable<LayoutDefinitionTextblockNode> elementTextblockNodes = layoutElements.Children.Where(v => v is LayoutDefinitionTextblockNode).Select(v => v as LayoutDefinitionTextblockNode);
			foreach (LayoutDefinitionTextblockNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				if (!Children.All(n => (n as TextBlockNode)?.LayoutElementName != actionDefinition.Name))
				{
					continue;
				}
				TextBlockNode som = new TextBlockNode(this, FormDesignerPart);
				som.Name = actionDefinition.Name;
				som.LayoutElementName = actionDefinition.Name;
				Add(som);
			}
			//let the ones which needs to be removed
			List<BaseDesignerNode> itemsToRemove = new List<BaseDesignerNode>();
			foreach (TextBlockNode txt in GetChildrenByType<TextBlockNode>())
			{
				// A textblock whose LayoutElementName matches no layout textblock definition is
				// queued for removal.
				if (elementTextblockNodes.Count(c => c.Name == txt.LayoutElementName) == 0)
				{
					itemsToRemove.Add(txt);
				}
			}
			Children.RemoveAll(itemsToRemove);
		}
	}
}

/*
 * Keeps a layout-content node in step with the dynamic layout web panel it points to, reading that
 * panel's form designer root through DynamicLayout on each call. OnDynamicLayoutChanged compares
 * the layout's structure version number with the last one applied. When they differ, it adds and
 * removes child slot nodes for variables, actions, textblocks, images and sections. It then
 * reorders the content children to follow the layout's element order and records the new version.
 * Validation fails when the web form and the layout definition carry different layout versions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDefAttribute("InvisibleControlsSection", ControlType_Enum.HTMLControl, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_InvisibleControlsSection", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}_SDT", true)]
    [CustomCreationProcess(typeof(LayoutContentNodeCreationProcess))]
    [NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IMethodsGenerator, IVariablesGenerator, IDynamicMethodsGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Returns the value defined for the requested property in the grid custom properties of the dynamic layout.
		/// Otherwise it returns 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetColumnsForScreenSize(string propName)
		{
			string dynamicLayoutObjectStructureXml;
			XmlAttribute layoutDefinintion;
			// With no dynamic layout assigned, a single column is assumed.
			if (DynamicLayout == null)
				return 1;
			dynamicLayoutObjectStructureXml = DynamicLayout.GetKBObject(base.FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
			XmlDocument dynObjXml = new XmlDocument();
			dynObjXml.LoadXml(dynamicLayoutObjectStructureXml);
			XmlNode gridNode = dynObjXml.SelectSingleNode("//grid");
			// The attribute value is itself an XML document; the null-conditional also sends a
			// form with no grid element to the default of 1.
			layoutDefinintion = gridNode?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
			if (layoutDefinintion == null)
				return 1;
			XmlDocument layoutXml = new XmlDocument();
			layoutXml.LoadXml(layoutDefinintion.Value);
			// Matches a Property whose Name text equals propName exactly; SelectSingleNode keeps
			// the first match in document order.
			XmlNode customProperty = layoutXml.SelectSingleNode("//Property/Name[text()='" + propName + "']");
			if (customProperty == null)
				return 1;
			// Reads the Value sibling of the matched Name, so a Value of "3" returns 3;
			// Convert.ToInt32 throws on non-numeric text.
			return Convert.ToInt32(customProperty.ParentNode.SelectSingleNode("./Value").InnerText);
		}
		[MethodImpl(MethodImplOptions.NoInlining)] protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode currentLayoutWebForm = null;
			LayoutDefinitionRootNode currentLayoutDefinition = null;
			currentLayoutWebForm = base.FormDesignerPart.RootElement as WebFormNode;
			currentLayoutDefinition = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(base.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			// The error message receives the layout definition's version first and the web form's
			// version second.
			if (currentLayoutWebForm.LayoutVersion != currentLayoutDefinition.LayoutVersion)
			{
				output.Add(new OutputError(string.Format(Properties.Resources.LayoutContent_InvalidLayoutObject, currentLayoutDefinition.LayoutVersion, currentLayoutWebForm.LayoutVersion)));
				return false;
			}
			return true;
		}
		/// <summary>
		/// Rebuild the layout-content elements collecting the new information from the UI Elements
		/// collection.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionUIElementsNode collection;
			LayoutDefinitionRootNode oldLayout = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(base.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			//The layout content should be refreshed only if there were changes to it.
			if(oldLayout.StructureVersionNumber == LastDynamicLayoutStructureVersionNumber)
				return;
			collection = oldLayout.GetChildByType<LayoutDefinitionUIElementsNode>();
			// All slot and section updates run before ReorderContentNodes, so nodes added here
			// take part in the ordering pass.
			UpdateVariableSlotsInLayout(collection);
			UpdateActionSlotsInLayout(collection);
			UpdateTextblockSlotsInLayout(collection);
			UpdateImageSlotsInLayout(collection);
			UpdateAttributesSectionsInLayout(collection);
			UpdateActionsSectionsInLayout(collection);
			ReorderContentNodes(collection);
			// Stored only after every step succeeds; if one throws, the old number remains and the
			// next call repeats the whole refresh.
			LastDynamicLayoutStructureVersionNumber = oldLayout.StructureVersionNumber;
		}
		[MethodImpl(MethodImplOptions.NoInlining)] private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> contentNodesMapping = new List<BaseDesignerNode>();
			// Only children implementing IDynamicLayoutContentNode are moved; other children stay
			// where they are, ahead of the re-added content nodes.
			foreach(BaseDesignerNode node in Children.Where<BaseDesignerNode>(n => n is IDynamicLayoutContentNode))
				contentNodesMapping.Add(node);
			Children.RemoveAll(contentNodesMapping);
			// Content nodes are re-added in the order of the layout's AllChildrenList, pairing
			// each element's UniqueInternalName with a node's InternalName.
			foreach(LayoutDefinitionNode layoutDefinitionNode in layoutElements.AllChildrenList)
				Children.Add(contentNodesMapping.FirstOrDefault(c=>c.InternalName == layoutDefinitionNode.UniqueInternalName));
			// Content nodes with an empty UniqueInternalName go at the end, in their earlier
			// relative order.
			Children.AddRange(contentNodesMapping.Where(c=>string.IsNullOrEmpty((c as IDynamicLayoutContentNode).UniqueInternalName)));
		}
		[MethodImpl(MethodImplOptions.NoInlining)] private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<AbstractAttribute> significantAttributes = new List<AbstractAttribute>();
			AbstractAttribute externalObjectAttribute = null;
			AbstractAttribute lastUpdateAttribute = null;
			List<AbstractAttribute> candidateAttributes = new List<AbstractAttribute>();
			// Without a base object from the parent, the candidate and significant lists stay
			// empty and both special attributes stay null when passed on.
			KBObject layoutSource = GetBaseKBObjectFromParent();
			if(layoutSource != null)
			{
				IStructureInference structureInference = (IStructureInference)StructureInferenceHelper.GetStructureInference(layoutSource);
				candidateAttributes = structureInference.GetCandidateAttributes();
				// Significant, external-object and last-update attributes are only computed when
				// at least one candidate attribute exists.
				if(candidateAttributes != null && candidateAttributes.Count > 0)
					structureInference.GetSignificantAttributes(out significantAttributes, out externalObjectAttribute, out lastUpdateAttribute);
			}
			UpdateVariableContents(candidateAttributes, layoutElements, significantAttributes, externalObjectAttribute, lastUpdateAttribute);
			// Removal runs after the contents update, so it sees the nodes that step added.
			RemoveInvalidVariableNodes(layoutElements);
		}
		[MethodImpl(MethodImplOptions.NoInlining)] internal object GetFreeStyleGridItemRootControlName()
		{
			// Delegates to the layout definition root of the referenced panel, passing this node
			// so the root can resolve the name for it.
			return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(base.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootControlName(this);
		}
		[MethodImpl(MethodImplOptions.NoInlining)] internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			// Unlike the control-name lookup, the root needs nothing from this node to produce the
			// classes.
			return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(base.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootClasses();
		}
		[MethodImpl(MethodImplOptions.NoInlining)] private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> variablesMapping = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionActionNode> actionDefinitionNodes;
			foreach(LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				DynamicLayoutActionNode action;
				// An action definition is skipped when any child already has its
				// UniqueInternalName as InternalName, so repeated calls do not duplicate actions.
				if(!Children.All(n => n.InternalName != actionDefinition.UniqueInternalName))
					continue;
				action = new DynamicLayoutActionNode(this, base.FormDesignerPart);
				action.UniqueInternalName = actionDefinition.UniqueInternalName;
				action.UpdateActionProperties(actionDefinition);
				AddChild(action);
			}
			// Lazy query over AllChildrenList; it is evaluated again for each action node checked
			// below.
			actionDefinitionNodes = layoutElements.AllChildrenList.Where(v => v is LayoutDefinitionActionNode).Select(v => v as LayoutDefinitionActionNode);
			// Remove deleted action definition slots from the layout.
			foreach(DynamicLayoutActionNode var in this.GetChildrenByType<DynamicLayoutActionNode>())
			{
				// Action nodes whose name matches no layout action definition are collected first,
				// then removed together in one call after the loop.
				if(actionDefinitionNodes.Where(a => a.UniqueInternalName == var.UniqueInternalName).Count() == 0)
					variablesMapping.Add(var);
			}
			Children.RemoveAll(variablesMapping);
		}
	}
}

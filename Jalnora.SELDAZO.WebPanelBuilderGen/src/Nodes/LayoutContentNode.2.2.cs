/*
 * Keeps a layout-content node in step with the web panel that DynamicLayout refers to, and reads
 * layout settings from that panel. OnDynamicLayoutChanged does its work only when the panel's
 * structure version number differs from the stored one. It then refreshes the variable, action,
 * textblock, image and section slots from the panel's UI elements node, reorders the content
 * children to match, and stores the new version. InternalValidateData checks that a layout panel
 * resolves and that its PanelXml matches the form's. GetColumnsForScreenSize reads a numeric
 * custom property from the layout's web form XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Genexus.Variables;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LayoutContent", InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Group, ControlVisibilityType_Enum.Invisible, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Invisible, "{InternalName}_SDT", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.OneWay, MethodVisibilityType_Enum.CanUseHook, "'ToggleContentView_{InternalName}'", true)]
	public partial class LayoutContentNode : BaseDesignerNode, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties, IGridElementContent
	{
		/// <summary>
		/// Looks for propName inside the PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute of the first
		/// grid element in the layout's web form XML. That attribute's value is itself XML, so it
		/// is loaded as a second document. Returns 1 when there is no layout, no grid, no attribute
		/// or no matching Property/Name.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				string xml = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().Xml;
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(xml);
				XmlNode gridNode = xmlDocument.SelectSingleNode("//grid");
				XmlAttribute xmlAttribute = ((gridNode != null) ? gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null);
				if (xmlAttribute != null)
				{
					XmlDocument xmlDocument2 = new XmlDocument();
					xmlDocument2.LoadXml(xmlAttribute.Value);
					XmlNode xmlNode = xmlDocument2.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (xmlNode != null)
					{
						// Reads the Value sibling of the matched Name; for example, a Property
						// whose Name is propName and whose Value is 3 returns 3.
						return Convert.ToInt32(xmlNode.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}
			return 1;
		}

		/// <summary>
		/// Fails with a warning when DynamicLayout is null or resolves to nothing. Fails with an
		/// error when the form's PanelXml differs from the layout root's.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
			KBObjectReference dynamicLayout = DynamicLayout;
			WebPanel webPanel = (WebPanel)((dynamicLayout != null) ? dynamicLayout.GetKBObject(FormDesignerPart.Model) : null);
			if (webPanel == null)
			{
				output.Add(new OutputError(OD.GetMessageString("Msg_LayoutContentWithoutDynamicLayout"), MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)webPanel.Parts.Get<FormDesignerPart>().RootElement;
			if (webFormNode.PanelXml != layoutDefinitionRootNode.PanelXml)
			{
				// The message receives the layout's PanelXml first and the form's second.
				output.Add(new OutputError(string.Format(OD.GetMessageString("Msg_NotUpdatedLayoutContentPanelXml"), layoutDefinitionRootNode.PanelXml, webFormNode.PanelXml)));
				return false;
			}
			return true;
		}

		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((KBObject)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model))).Parts.Get<FormDesignerPart>().RootElement;
			// Storing the version only after all updates means that a repeated call with an
			// unchanged layout does nothing.
			if (LastDynamicLayoutStructureVersionNumber != ((FormDesignerPart)layoutDefinitionRootNode.FormDesignerPart).StructureVersionNumber)
			{
				LayoutDefinitionUIElementsNode childByType = ((BaseDesignerNode)layoutDefinitionRootNode).GetChildByType<LayoutDefinitionUIElementsNode>();
				UpdateVariableSlotsInLayout(childByType);
				UpdateActionSlotsInLayout(childByType);
				UpdateTextblockSlotsInLayout(childByType);
				UpdateImageSlotsInLayout(childByType);
				UpdateAttributesSectionsInLayout(childByType);
				UpdateActionsSectionsInLayout(childByType);
				// Reordering runs last so that it also places the nodes the slot updates have just
				// added.
				ReorderContentNodes(childByType);
				LastDynamicLayoutStructureVersionNumber = ((FormDesignerPart)layoutDefinitionRootNode.FormDesignerPart).StructureVersionNumber;
			}
		}

		/// <summary>
		/// Takes out every IDynamicLayoutContentNode child and puts them back in the order of the
		/// layout's elements, after the children that are not content nodes.
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> list = new List<BaseDesignerNode>();
			foreach (BaseDesignerNode contentNode in Children.Where((BaseDesignerNode n) => n is IDynamicLayoutContentNode))
			{
				list.Add(contentNode);
			}
			Children.RemoveAll(list);
			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				// For each layout element, re-adds the first content node linked to that element.
				Children.Add(list.FirstOrDefault((BaseDesignerNode n) => ((IDynamicLayoutContentNode)n).LayoutDefinitionNode == layoutDefinitionNode));
			}
			// Content nodes with no layout definition go at the end and keep their earlier
			// relative order.
			Children.AddRange(list.Where((BaseDesignerNode c) => (c as IDynamicLayoutContentNode).LayoutDefinitionNode == null));
		}

		/// <summary>
		/// Builds inputs for UpdateVariableContents from structure inference on the parent's base
		/// object. With no base object or no candidates, it passes empty lists and null structure
		/// and collection attributes. RemoveInvalidVariableNodes then runs on the same layout
		/// elements.
		/// </summary>
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<AbstractAttribute> significantAttributes = new List<AbstractAttribute>();
			AbstractAttribute structureAttribute = null;
			AbstractAttribute constructedCollectionMember = null;
			List<AbstractAttribute> list = new List<AbstractAttribute>();
			KBObject baseKBObjectFromParent = GetBaseKBObjectFromParent();
			if (baseKBObjectFromParent != null)
			{
				IStructureInference structureInference = (IStructureInference)StructureInferenceFactory.GetStructureInference(baseKBObjectFromParent);
				list = structureInference.GetCandidateAttributes();
				if (list != null && list.Count > 0)
				{
					// Significant attributes are computed only when there are candidates.
					structureInference.GetSignificantAttributes(out significantAttributes, out structureAttribute, out constructedCollectionMember);
				}
			}
			UpdateVariableContents(list, layoutElements, significantAttributes, structureAttribute, constructedCollectionMember);
			RemoveInvalidVariableNodes(layoutElements);
		}

		internal object GetFreeStyleGridItemRootControlName()
		{
			// Resolves the layout panel's root node on each call and lets it derive the name for
			// this node.
			return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootControlName(this);
		}

		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootClasses();
		}

		/// <summary>
		/// Works in two passes. First it adds a DynamicLayoutActionNode for each layout action
		/// definition that no child links to yet. Then it removes action children whose definition
		/// is no longer among the layout's children.
		/// </summary>
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				// Links are compared by reference, so an action definition counts as present only
				// when it is the same node object.
				if (Children.All((BaseDesignerNode n) => !(n is DynamicLayoutActionNode) || ((DynamicLayoutActionNode)n).ActionDefinition != actionDefinition))
				{
					DynamicLayoutActionNode dynamicLayoutActionNode = new DynamicLayoutActionNode(this, FormDesignerPart);
					dynamicLayoutActionNode.Name = actionDefinition.Name;
					dynamicLayoutActionNode.ActionDefinition = actionDefinition;
					AddChild(dynamicLayoutActionNode);
				}
			}
			// Stale nodes are collected first and removed afterwards, because Children is still
			// being enumerated in the loop.
			List<BaseDesignerNode> list = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionActionNode> actionDefinitions = layoutElements.Children.Where((BaseDesignerNode v) => v is LayoutDefinitionActionNode).Select((BaseDesignerNode v) => v as LayoutDefinitionActionNode);
			foreach (DynamicLayoutActionNode actionNode in base.GetChildrenByType<DynamicLayoutActionNode>())
			{
				if (Enumerable.Count(actionDefinitions.Where((LayoutDefinitionActionNode v) => v == actionNode.ActionDefinition)) == 0)
				{
					list.Add(actionNode);
				}
			}
			Children.RemoveAll(list);
		}
	}
}

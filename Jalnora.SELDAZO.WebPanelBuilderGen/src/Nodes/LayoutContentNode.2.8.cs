/*
 * Keeps a layout content node in step with the dynamic layout web panel it references, and checks
 * that the node sits under a matching web form. OnDynamicLayoutChanged reads the layout definition
 * root from that panel's FormDesignerPart. It acts only when the root's structure version differs
 * from LastDynamicLayoutStructureVersionNumber. In that case it adds and drops slot children,
 * reorders the content children, and stores the new version last. GetColumnsForScreenSize reads a
 * numeric setting from custom properties XML kept inside the layout's web form.
 */
#region References

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), CaptionProperties = "DynamicLayout", InternalNameVisible = false, ManagesChildrenSet = true)]
	[ControlDefAttribute("InvisibleControlsSection", ControlType_Enum.Control, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDefAttribute("SDTVariable", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}_SDT", true)]

	partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Falls back to 1 when there is no layout, no grid custom properties or no property with
		/// this name. The XML is parsed twice, because the attribute value is itself an XML
		/// document. For example, propName "X" with a Property whose Name is X and Value is 3
		/// yields 3.
		/// </summary>
		int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout == null)
			{
				return 1;
			}

			string attributesContent = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;

			XmlDocument attributeXml = new XmlDocument();
			attributeXml.LoadXml(attributesContent);

			// Only the first grid element in the document is used; the null-conditional makes a
			// missing grid and a missing attribute take the same fallback path.
			XmlAttribute attribute = attributeXml.SelectSingleNode("//grid")?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
			if (attribute == null)
			{
				return 1;
			}

			XmlDocument xml = new XmlDocument();
			xml.LoadXml(attribute.Value);
			XmlNode node = xml.SelectSingleNode("//Property/Name[text()='" + propName + "']");

			if (node != null)
			{
				// The Value text must be an integer; other text makes Convert.ToInt32 throw a
				// FormatException.
				return Convert.ToInt32(node.ParentNode.SelectSingleNode("./Value").InnerText);
			}

			return 1;
		}

		/// <summary>
		/// Fails with an error when no layout is set; otherwise passes only when the layout root
		/// caption equals the enclosing web form's caption.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode webform = FormDesignerPart.RootElement as WebFormNode;
			if (DynamicLayout == null)
			{
				output.Add(new OutputError(Messages.DynamicLayoutDoesNotExist));
				return false;
			}
			// The casts require the referenced object to be a WebPanel whose designer root is a
			// LayoutDefinitionRootNode; any other type throws InvalidCastException.
			LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			if (webform.Caption == layoutRoot.Caption)
			{
				return true;
			}

			output.Add(new OutputError(String.Format(GetResource(ResourceId.LayoutContent_CannotBeOutSideAWebFormFormat), layoutRoot.Caption, webform.Caption)));
			return false;
		}


		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionRootNode dynamicLayoutNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			// The version check makes repeated calls do nothing while the layout structure is
			// unchanged. Slots are added and removed before ReorderContentNodes runs, so the
			// reorder sees the final set.
			if (dynamicLayoutNode.GetStructureVersionNumber() != LastDynamicLayoutStructureVersionNumber)
			{
				LayoutDefinitionUIElementsNode layoutElements = dynamicLayoutNode.GetChildByType<LayoutDefinitionUIElementsNode>();
				UpdateVariableSlotsInLayout(layoutElements);
				UpdateActionSlotsInLayout(layoutElements);
				UpdateTextblockSlotsInLayout(layoutElements);
				UpdateAttributesSectionsInLayout(layoutElements);
				UpdateActionsSectionsInLayout(layoutElements);
				ReorderContentNodes(layoutElements);
				LastDynamicLayoutStructureVersionNumber = dynamicLayoutNode.GetStructureVersionNumber();
			}
		}


		/// <summary>
		/// Non-content children keep their place ahead of the content children. A content node
		/// whose definition is not among layoutElements' children is not added back. Only the first
		/// of several nodes sharing one definition returns. Example: [A→d2, B→d1, C→null] with
		/// definitions [d1, d2] becomes [B, A, C].
		/// </summary>
		void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> nodes = new List<BaseDesignerNode>();

			foreach (BaseDesignerNode node in Children.Where(n => n is IDynamicLayoutContentNode))
			{
				nodes.Add(node);
			}

			Children.RemoveAll(nodes);

			// Content nodes follow the order of the layout definition's children. When no content
			// node points at a definition, FirstOrDefault yields null and that definition is
			// skipped.
			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				BaseDesignerNode contentNode = nodes.FirstOrDefault(d => d is IDynamicLayoutContentNode && ((IDynamicLayoutContentNode)d).LayoutDefinitionNode == layoutDefinitionNode);
				if (contentNode != null)
				{
					Children.Add(contentNode);
				}
			}

			Children.AddRange(nodes.Where(n => (n is IDynamicLayoutContentNode && ((IDynamicLayoutContentNode)n).LayoutDefinitionNode == null)));
		}


		/// <summary>
		/// Acts only when the parent yields a base KB object with at least one candidate attribute;
		/// that object must implement IStructureInference or the cast throws.
		/// </summary>
		void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseKBObjectFromParent = GetBaseKBObjectFromParent();
			List<AbstractAttribute> candidateAttributes;
			List<AbstractAttribute> preferredCandidateAttributes;
			AbstractAttribute autodefinedCandidateAttribute;
			AbstractAttribute excludedAttribute;
			if (baseKBObjectFromParent != null)
			{
				IStructureInference structureInference = (IStructureInference)baseKBObjectFromParent;
				candidateAttributes = structureInference.GetCandidateAttributes();

				if (candidateAttributes != null && candidateAttributes.Count > 0)
				{
					structureInference.GetSignificantAttributes(out preferredCandidateAttributes, out autodefinedCandidateAttribute, out excludedAttribute);
					UpdateVariableContents(candidateAttributes, layoutElements, preferredCandidateAttributes, autodefinedCandidateAttribute, excludedAttribute);
					RemoveInvalidVariableNodes(layoutElements);
				}
			}
		}


		internal object GetFreeStyleGridItemRootControlName()
		{
			LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			return layoutRoot.GetFreeStyleGridItemRootControlName(this);
		}


		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			return (((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode).GetFreeStyleGridItemRootClasses();
		}


		/// <summary>
		/// Runs two passes: the first adds an action node for each action definition that no child
		/// points at yet, and the second removes action nodes whose definition is no longer in the
		/// layout.
		/// </summary>
		void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				// The negated All is true when some child already references this definition, so
				// no duplicate node is created.
				if (!Children.All(d => (d as IDynamicLayoutContentNode)?.LayoutDefinitionNode != actionDefinition))
				{
					continue;
				}

				DynamicLayoutActionNode newNode = new DynamicLayoutActionNode(this, FormDesignerPart);
				newNode.InternalName = actionDefinition.InternalName;
				newNode.ActionDefinition = actionDefinition;
				Add(newNode);
			}

			List<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
			// The query is lazy, so it is evaluated again for each action node checked below.
			IEnumerable<LayoutDefinitionActionNode> actionDefinitions = layoutElements.Children.Where(v => v is LayoutDefinitionActionNode).Select(v => v as LayoutDefinitionActionNode);
			foreach (DynamicLayoutActionNode dynamicActionNode in GetChildrenByType<DynamicLayoutActionNode>())
			{
				if (actionDefinitions.Where(action => action == dynamicActionNode.ActionDefinition).Count() == 0)
				{
					nodes.Add(dynamicActionNode);
				}
			}

			// Nodes are collected first and removed after the loop, so Children stays unchanged
			// while its action nodes are being enumerated.
			Children.RemoveAll(nodes);
		}
	}
}

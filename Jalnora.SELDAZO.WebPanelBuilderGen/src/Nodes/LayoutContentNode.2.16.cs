/*
 * Part of a designer node that links a web panel's content area to a dynamic layout object. It
 * reads column counts from the layout's web form XML and checks that the layout's form root
 * matches this form's root. When the layout's structure version changes, it updates this node's
 * child slots to match the layout's UI elements. Most methods get the layout's FormDesignerPart
 * root through DynamicLayout and the current model, then cast it to LayoutDefinitionRootNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.Architecture.UI.Framework.Winforms.UI.Editor;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet=true)]

	[ControlDef("InvisibleControlsSection", ControlType_Enum.Div, ControlVisibilityType_Enum.Dynamic, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Dynamic, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Reads the first grid element of the layout's web form source and parses its
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute as a second XML document. If there is no
		/// layout, grid, attribute or matching property, the result is 1.
		/// </summary>
		int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				var structure = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>();

				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(structure.Source);
				XmlNode grid = xmlDocument.SelectSingleNode("//grid");

				XmlAttribute attribute = grid != null ? grid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;
				if (attribute != null)
				{
					string customPropertiesAttributeValue = attribute.Value;

					XmlDocument xmlCustomPropertiesDocument = new XmlDocument();
					xmlCustomPropertiesDocument.LoadXml(customPropertiesAttributeValue);
					// Finds the Name element whose text equals propName, then reads the Value
					// element under the same Property.
					XmlNode node = xmlCustomPropertiesDocument.SelectSingleNode("//Property/Name[text()='" + propName + "']");

					if (node != null)
					{
						// For example, a Property with a matching Name and Value "3" returns 3. A
						// Value that is not an integer makes Int32.Parse throw.
						return Int32.Parse(node.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}
			return 1;
		}

		/// <summary>
		/// Validation passes only when this form's root node and the layout's root node have the
		/// same Id.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			if (webFormNode.Id == layoutDefinitionRootNode.Id)
			{
				return true;
			}
			// The error message gets the layout root's Id first and this form's root Id second.
			output.Add(new OutputError(string.Format(LayoutContentDesignerNodeStrings.LayoutContentDesignerNodeErrorMessage, (object)layoutDefinitionRootNode.Id, (object)webFormNode.Id)));
			return false;
		}

		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			// Unchanged layouts are skipped. The updates below run only when the layout's
			// VersionNumber differs from the last one recorded.
			if (this.LastDynamicLayoutStructureVersionNumber != layoutDefinitionRootNode.VersionNumber)
			{
				// Every update step works from the same UI elements child of the layout root.
				LayoutDefinitionUIElementsNode childByType = ((BaseDesignerNode)layoutDefinitionRootNode).GetChildByType<LayoutDefinitionUIElementsNode>();
				UpdateVariableSlotsInLayout(childByType);
				UpdateActionSlotsInLayout(childByType);
				UpdateTextblockSlotsInLayout(childByType);
				UpdateAttributesSectionsInLayout(childByType);
				UpdateActionsSectionsInLayout(childByType);
				// Reordering comes after the add and remove steps, so it sees the final set of
				// content nodes.
				ReorderContentNodes(childByType);
				// The version is recorded only after all updates finish, so the next call with the
				// same layout does nothing.
				LastDynamicLayoutStructureVersionNumber = layoutDefinitionRootNode.VersionNumber;
			}
		}

		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseKBObjectFromParent = GetBaseKBObjectFromParent();
			// Variable slots are left untouched, invalid ones included, unless the parent gives a
			// base object whose Source has at least one candidate attribute.
			if (baseKBObjectFromParent != null)
			{
				// The cast assumes Source implements IStructureInference; any other type throws
				// InvalidCastException.
				IStructureInference structureInference = (IStructureInference)baseKBObjectFromParent.Source;
				List<AbstractAttribute> candidateAttributes = structureInference.GetCandidateAttributes();
				if (candidateAttributes != null && candidateAttributes.Count > 0)
				{
					structureInference.GetSignificantAttributes(out List<AbstractAttribute> significantAttributes, out AbstractAttribute mainAttribute, out AbstractAttribute secondaryAttribute);
					UpdateVariableContents(candidateAttributes, layoutElements, significantAttributes, mainAttribute, secondaryAttribute);
					RemoveInvalidVariableNodes(layoutElements);
				}
			}
		}

		internal object GetFreeStyleGridItemRootControlName()
		{
			// Delegates to the layout root and passes this node so the root can resolve the name
			// for it.
			return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootControlName(this);
		}

		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			return ((LayoutDefinitionRootNode)((KBObject)(WebPanel)DynamicLayout.GetKBObject(base.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootClasses();
		}

		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// First pass: for each action definition that no child claims as its slot, add a new
			// DynamicLayoutActionNode.
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				if (Children.All((BaseDesignerNode d) => !d.IsActionSlot(actionDefinition.Action)))
				{
					DynamicLayoutActionNode dynamicLayoutActionNode = new DynamicLayoutActionNode(this, FormDesignerPart);
					dynamicLayoutActionNode.Initialize(actionDefinition.Action);
					dynamicLayoutActionNode.AddActionCommands(actionDefinition);
					this.AddNode(dynamicLayoutActionNode);
				}
			}
			// Second pass: collect action nodes that match no definition. They are removed after
			// the loop, so Children is not changed while it is being enumerated.
			List<BaseDesignerNode> list = new List<BaseDesignerNode>();
			// This query is lazy, so it is run again for each action node checked below.
			IEnumerable<LayoutDefinitionActionNode> actionDefinitions = layoutElements.Children.Where((BaseDesignerNode v) => v is LayoutDefinitionActionNode).Select((BaseDesignerNode v) => v as LayoutDefinitionActionNode);
			foreach (DynamicLayoutActionNode item in GetChildrenByType<DynamicLayoutActionNode>())
			{
				if (actionDefinitions.Where((LayoutDefinitionActionNode x) => item.IsActionSlot(x.Action)).Count() == 0)
				{
					list.Add(item);
				}
			}
			Children.RemoveAll(list);
		}
	}
}

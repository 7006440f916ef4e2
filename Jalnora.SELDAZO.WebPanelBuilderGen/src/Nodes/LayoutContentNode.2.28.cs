/*
 * Keeps this designer node's children in step with a dynamic layout definition held in another
 * knowledge base object, and reads settings from that layout. OnDynamicLayoutChanged does nothing
 * while the layout's structure version number equals the one last recorded. Otherwise it runs the
 * slot and section updates, reorders the content children to follow the layout elements, and then
 * stores the new version. Validation checks that the layout exists and uses the same theme as the
 * web form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Diagnostics;
using LanviRa.Resources;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects.Properties;
using Jalnora.SELDAZO.Common;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Properties;
using Artech.Architecture.Common.DocImporter;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Logic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.LayoutSection, ControlVisibilityType_Enum.Hidden, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Hidden, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Returns 1 when the layout, the grid element, its custom-properties attribute or the
		/// named property is missing. Otherwise it parses the Value beside the matching Name, so a
		/// property whose Name equals propName and whose Value is 3 gives 3.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout == null)
				return 1;

			// Only the first grid element anywhere in the web form source is read.
			string xml = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>().Source;

			XmlDocument gridDocument = new XmlDocument();
			gridDocument.LoadXml(xml);
			XmlNode gridNode = gridDocument.SelectSingleNode("//grid");
			if (gridNode == null)
				return 1;
			XmlAttribute attr = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
			if (attr == null)
				return 1;
			string td = (string)attr.Value;

			XmlDocument propertiesDocument = new XmlDocument();
			// The attribute value is itself XML, holding Property elements with Name and Value
			// children.
			propertiesDocument.LoadXml(td);
			XmlNode node = propertiesDocument.SelectSingleNode("//Property/Name[text()='" + propName + "']");
			if (node == null)
				return 1;

			// A non-numeric Value throws here rather than falling back to 1.
			return Int32.Parse(node.ParentNode.SelectSingleNode("./Value").InnerText);
		}
		/// <summary>
		/// Stops at the first problem and adds one error to output: either no layout at all, or a
		/// theme that differs from the web form's.
		/// </summary>
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
			if (DynamicLayout == null)
			{
				output.Add(new OutputError(Messages.DynamicLayoutDoesNotExist));
				return false;
			}
			LayoutDefinitionRootNode layoutDefinitionNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement;
			if (webFormNode.Theme != layoutDefinitionNode.Theme)
			{
				output.Add(new OutputError(String.Format(Messages.DynamicLayoutThemeMismatch, layoutDefinitionNode.Theme, webFormNode.Theme)));
				return false;
			}
			return true;
		}
		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionRootNode layoutDefinition = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement;
			// An unchanged structure version means the slots already match, so nothing is rebuilt.
			if (layoutDefinition.StructureVersionNumber == this.LastDynamicLayoutStructureVersionNumber)
				return;

			LayoutDefinitionUIElementsNode layoutElements = layoutDefinition.GetChildByType<LayoutDefinitionUIElementsNode>();
			UpdateVariableSlotsInLayout(layoutElements);
			UpdateActionSlotsInLayout(layoutElements);
			UpdateTextblockSlotsInLayout(layoutElements);
			UpdateAttributesSectionsInLayout(layoutElements);
			UpdateActionsSectionsInLayout(layoutElements);
			// Reordering runs last so it sees the final set of content nodes after slots were
			// added and removed.
			ReorderContentNodes(layoutElements);
			// The version is recorded only after every update step has run.
			this.LastDynamicLayoutStructureVersionNumber = layoutDefinition.StructureVersionNumber;
		}
		/// <summary>
		/// Non-content children keep their positions. Content nodes are taken out and put back
		/// after them in layout-element order, with unnamed ones at the end. For layout elements A,
		/// B and content nodes B, X (unnamed), A, the result is A, B, X. A named node that matches
		/// no element is not put back.
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> list = new List<BaseDesignerNode>();
			foreach (BaseDesignerNode contentNode in this.Children.Where(n => n is IDynamicLayoutContentNode))
				list.Add(contentNode);
			this.Children.RemoveAll(list);

			// Layout elements with no content node of the same name are skipped.
			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.Children)
			{
				// If two content nodes share an element name, only the first is put back.
				BaseDesignerNode match = list.FirstOrDefault(c => !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutElementName) && (c as IDynamicLayoutContentNode).LayoutElementName == layoutDefinitionNode.Name);
				if (match != null)
					this.Children.Add(match);
			}

			this.Children.AddRange(list.Where(c => string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutElementName)));
		}
		/// <summary>
		/// Makes no changes when there is no base object from the parent or when it has no
		/// candidate attributes.
		/// </summary>
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseKBObjectFromParent = this.GetBaseKBObjectFromParent();
			if (baseKBObjectFromParent == null)
				return;

			IStructureInference structureInferenceObject = (IStructureInference)baseKBObjectFromParent.GetStructureInference();
			List<AbstractAttribute> list = structureInferenceObject.GetCandidateAttributes();
			if (list == null || list.Count <= 0)
				return;

			List<AbstractAttribute> significantAttributes;
			AbstractAttribute abstractAttribute;
			AbstractAttribute abstractAttribute2;
			structureInferenceObject.GetSignificantAttributes(out significantAttributes, out abstractAttribute, out abstractAttribute2);
			UpdateVariableContents(list, layoutElements, significantAttributes, abstractAttribute, abstractAttribute2);
			// Invalid variable nodes are removed only after the contents have been updated.
			this.RemoveInvalidVariableNodes(layoutElements);
		}
		/// <summary>
		/// Delegates to the layout definition's root node, so DynamicLayout must be set.
		/// </summary>
		internal object GetFreeStyleGridItemRootControlName()
		{
			return ((LayoutDefinitionRootNode)(DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement)).GetFreeStyleGridItemRootControlName(this);
		}
		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			return ((LayoutDefinitionRootNode)(DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement)).GetFreeStyleGridItemRootClasses();
		}
		/// <summary>
		/// First adds one action node for each action definition that no existing action child
		/// names. Then it removes action children whose ActionName matches no definition.
		/// </summary>
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				// All(...) is true only when no existing action node carries this name, so a
				// definition that already has a node is skipped.
				if (!this.Children.All(c => !(c is DynamicLayoutActionNode) || ((DynamicLayoutActionNode)c).ActionName != actionDefinition.Name))
					continue;

				DynamicLayoutActionNode dynamicLayoutActionNode = new DynamicLayoutActionNode(this, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart);
				dynamicLayoutActionNode.ActionName = actionDefinition.Name;
				dynamicLayoutActionNode.ActionDefinition = actionDefinition;
				this.Add(dynamicLayoutActionNode);
			}

			List<BaseDesignerNode> list = new List<BaseDesignerNode>();
			// This query is lazy and is evaluated again for each action node checked below.
			IEnumerable<LayoutDefinitionActionNode> enumerable = from v in layoutElements.Children
			where v is LayoutDefinitionActionNode
			select v as LayoutDefinitionActionNode;
			// Nodes to delete are collected first and removed afterwards by RemoveAll, so the
			// child collection is not changed while it is being enumerated.
			foreach (DynamicLayoutActionNode actionNode in base.GetChildrenByType<DynamicLayoutActionNode>())
			{
				if (enumerable.Where(a => a.Name == actionNode.ActionName).Count() == 0)
					list.Add(actionNode);
			}
			this.Children.RemoveAll(list);
		}
	}
}

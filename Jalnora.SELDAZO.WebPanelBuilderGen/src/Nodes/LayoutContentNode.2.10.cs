/*
 * Keeps this node's children in step with the dynamic layout, the web panel that DynamicLayout
 * points to, and reads values from that layout's form. OnDynamicLayoutChanged compares the layout
 * root's structure version with the version stored on this node. Only when they differ does it run
 * the update steps in a fixed order, reorder content children to match the layout, and then store
 * the new version. The action step adds a node for each new layout action and drops nodes whose
 * action is gone. Other members read the layout's grid custom properties for column counts, check
 * the form name during validation, and ask the layout root for the freestyle grid item root name
 * and classes.
 */
using System;
using System.Linq;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Xml;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true), Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("InvisibleControlsSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Section, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.NonVisible, "{InternalName}_InvisibleControlsSection", true), Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SDTVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.NonVisible, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, LayoutNodes.ILayoutContent, Jalnora.SELDAZO.ObjectDesigner.Interop.ICanDeleteChildNode, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Loads the layout's web form XML and finds the first grid element. Its
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds a second XML document, which is parsed
		/// to find the Property whose Name text equals propName, and that Property's Value is
		/// returned. For example, Name "X" with Value "3" gives 3. It falls back to 1 when there is
		/// no layout, no grid, no attribute or no matching property. A Value that is not an integer
		/// makes Convert.ToInt32 throw.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (this.DynamicLayout != null)
			{
				WebFormPart part = this.DynamicLayout.GetKBObject(base.FormDesignerPart.Model).Parts.Get<WebFormPart>();
				string editableContent = part.EditableContent;
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(editableContent);
				XmlNode gridNode = xmlDocument.SelectSingleNode("//grid");
				// With no grid element, the null-conditional gives null, so this falls through to
				// the default of 1.
				XmlAttribute customProperties = (XmlAttribute)gridNode?.Attributes.GetNamedItem("PATTERN_ELEMENT_CUSTOM_PROPERTIES");
				if (customProperties == null)
				{
					return 1;
				}
				XmlDocument xmlDocument2 = new XmlDocument();
				xmlDocument2.LoadXml(customProperties.Value);
				XmlNode xmlNode = xmlDocument2.SelectSingleNode("//Property/Name[text()='" + propName + "']");
				if (xmlNode == null)
				{
					return 1;
				}
				return Convert.ToInt32(xmlNode.ParentNode.SelectSingleNode("./Value").InnerText);
			}
			return 1;
		}

		/// <summary>
		/// Fails validation with Validate_WrongLayout when this form's root element and the
		/// layout's root element have different names, passing both names into the message.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode webFormNode = base.FormDesignerPart.RootElement as WebFormNode;
			WebPanel webPanel = (WebPanel)this.DynamicLayout.GetKBObject(base.FormDesignerPart.Model);
			LayoutDefinitionRootNode rootElement = (LayoutDefinitionRootNode)webPanel.Parts.Get<FormDesignerPart>().RootElement;
			if (webFormNode.Name != rootElement.Name)
			{
				output.Add(new OutputError(string.Format(Resources.Validate_WrongLayout, rootElement.Name, webFormNode.Name)));
				return false;
			}
			return true;
		}

		public void OnDynamicLayoutChanged()
		{
			WebPanel webPanel = (WebPanel)this.DynamicLayout.GetKBObject(base.FormDesignerPart.Model);
			LayoutDefinitionRootNode rootElement = (LayoutDefinitionRootNode)webPanel.Parts.Get<FormDesignerPart>().RootElement;
			// Equal versions mean the layout structure has not changed, so all the update work is
			// skipped.
			if (rootElement.LastDynamicLayoutStructureVersionNumber != this.LastDynamicLayoutStructureVersionNumber)
			{
				LayoutDefinitionUIElementsNode childByType = rootElement.GetChildByType<LayoutDefinitionUIElementsNode>();
				this.UpdateVariableSlotsInLayout(childByType);
				this.UpdateActionSlotsInLayout(childByType);
				this.UpdateTextblockSlotsInLayout(childByType);
				this.UpdateAttributesSectionsInLayout(childByType);
				this.UpdateActionsSectionsInLayout(childByType);
				// Reordering runs after the update steps so that it also places nodes those steps
				// just added.
				this.ReorderContentNodes(childByType);
				// The version is stored only after every step has finished, so if a step throws,
				// the next call sees the old version and retries.
				this.LastDynamicLayoutStructureVersionNumber = rootElement.LastDynamicLayoutStructureVersionNumber;
			}
		}

		/// <summary>
		/// Takes out every child that implements IDynamicLayoutContentNode and adds them back in
		/// the order of the layout's elements; other children stay in front. For example, [A for
		/// e2, X, B for e1] with layout [e1, e2] becomes [X, B, A]. Content nodes whose layout
		/// element is deleted go at the end. A content node whose element is neither listed nor
		/// deleted is not added back.
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> list = new List<BaseDesignerNode>();
			foreach (BaseDesignerNode current in base.GetChildren().Where((BaseDesignerNode n) => n is IDynamicLayoutContentNode))
			{
				list.Add(current);
			}
			BaseCollection<BaseDesignerNode> baseCollection = base.GetChildren();
			baseCollection.RemoveAll(list);
			foreach (BaseDesignerNode current in layoutElements.GetChildren())
			{
				// A layout element with no matching content node yields null, and that null is
				// skipped.
				BaseDesignerNode baseDesignerNode = list.FirstOrDefault((BaseDesignerNode node) => (node as IDynamicLayoutContentNode).GetInnerLayoutDefinitionNode() == current);
				if (baseDesignerNode != null)
				{
					baseCollection.Add(baseDesignerNode);
				}
			}
			// Deleted elements are no longer among the layout's children, so their nodes are
			// appended here after the ordered ones.
			baseCollection.AddRange(from n in list
			where (n as IDynamicLayoutContentNode).GetInnerLayoutDefinitionNode().IsDeleted
			select n);
		}

		/// <summary>
		/// Acts only when the parent supplies a base KB object with a non-empty candidate attribute
		/// list. The significant attributes are read first and passed into UpdateVariableContents,
		/// and then RemoveInvalidVariableNodes runs.
		/// </summary>
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<AbstractAttribute> abstractAttribute;
			AbstractAttribute abstractAttribute2;
			AbstractAttribute text;
			KBObject baseKBObjectFromParent = this.GetBaseKBObjectFromParent();
			if (baseKBObjectFromParent != null)
			{
				// A base object that does not implement IStructureInference makes this cast throw.
				IStructureInference structureInference = (IStructureInference)baseKBObjectFromParent;
				List<AbstractAttribute> list = structureInference.GetCandidateAttributes();
				if (list != null)
				{
					if (list.Count > 0)
					{
						structureInference.GetSignificantAttributes(out abstractAttribute, out abstractAttribute2, out text);
						this.UpdateVariableContents(list, layoutElements, abstractAttribute, abstractAttribute2, text);
						this.RemoveInvalidVariableNodes(layoutElements);
					}
				}
			}
		}

		internal object GetFreeStyleGridItemRootControlName()
		{
			WebPanel webPanel = (WebPanel)this.DynamicLayout.GetKBObject(base.FormDesignerPart.Model);
			FormDesignerPart formDesignerPart = webPanel.Parts.Get<FormDesignerPart>();
			// Passes this node so the layout root can build the name for this particular content
			// node.
			return ((LayoutDefinitionRootNode)formDesignerPart.RootElement).GetFreeStyleGridItemRootControlName(this);
		}

		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			WebPanel webPanel = (WebPanel)this.DynamicLayout.GetKBObject(base.FormDesignerPart.Model);
			FormDesignerPart formDesignerPart = webPanel.Parts.Get<FormDesignerPart>();
			return ((LayoutDefinitionRootNode)formDesignerPart.RootElement).GetFreeStyleGridItemRootClasses();
		}

		/// <summary>
		/// Works in two passes. First, each layout action that no child references gets a new
		/// DynamicLayoutActionNode that shares its InternalName. Second, each action child whose
		/// inner node is no longer among the layout's actions is dropped.
		/// </summary>
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionNode current2 in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				if (base.GetChildren().All((BaseDesignerNode n) => (n as DynamicLayoutActionNode)?.GetInnerLayoutDefinitionNode() != current2))
				{
					DynamicLayoutActionNode dynamicLayoutActionNode = new DynamicLayoutActionNode(this, base.FormDesignerPart);
					dynamicLayoutActionNode.InternalName = current2.InternalName;
					dynamicLayoutActionNode.SetInnerLayoutDefinitionNode(current2);
					this.Add(dynamicLayoutActionNode);
				}
			}
			// Stale nodes are collected here and removed after the loop, so the children are not
			// changed while they are being enumerated.
			List<BaseDesignerNode> list = new List<BaseDesignerNode>();
			IEnumerable<LayoutDefinitionActionNode> enumerable = from v in layoutElements.GetChildren()
			where v is LayoutDefinitionActionNode
			select v as LayoutDefinitionActionNode;
			foreach (DynamicLayoutActionNode current in base.GetChildrenByType<DynamicLayoutActionNode>())
			{
				// The query is lazy and runs again for each child, so it always reflects the
				// layout's current children.
				if (enumerable.Where((LayoutDefinitionActionNode a) => a == current.GetInnerLayoutDefinitionNode()).Count<LayoutDefinitionActionNode>() == 0)
				{
					list.Add(current);
				}
			}
			base.GetChildren().RemoveAll(list);
		}
	}
}

/*
 * Hosts content built from a separate dynamic layout web panel, reading that panel's form designer
 * root element for validation, child rebuilding and free-style grid item lookups.
 * OnDynamicLayoutChanged is the entry point: it runs the slot updates in a fixed order, then
 * reorders the children to match the layout definition. It then stores the layout's version
 * number, so the work is skipped until that number changes again. Column counts are parsed from
 * custom properties embedded in the layout's web form XML, with 1 as the fallback.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Collections.Generic;
using Artech.Common.Diagnostics;
using LanviRa.Resources;
using System.Xml;
using Artech.Architecture.Common.Objects;
using System.Linq;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {

	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("LayoutContent", false,
		"LanviRa.Resources.Icons, LayoutContent", typeof(Icons),
		InternalNameVisible = false, CaptionProperties = "DynamicLayout",
		ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.ControlSection,
		ControlVisibilityType_Enum.HideVisible, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.HideVisible, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator,
		IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator,
		INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode,
		INodeGetDefaultValue, IContentPageProperties {

		/// <summary>
		/// Gets number of columns defined in the layout's grid for the given screen size property.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private int GetColumnsForScreenSize(string propName)
		{
			// With no layout assigned, the method falls straight through to the default of one
			// column.
			if (DynamicLayout != null)
			{
				// The web form part's string form is parsed as XML to reach the grid markup.
				string patternXml = DynamicLayout.GetKBObject(((KBObjectPart)base.FormDesignerPart).Model).Parts.Get<WebFormPart>().ToString();
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(patternXml);
				// Grid properties are stored as XML text inside this attribute of the first grid
				// element, so a second document has to be parsed from the attribute's value.
				XmlAttribute xmlAttribute = ((XmlElement)xmlDocument.SelectSingleNode("//grid")).GetAttributeNode("PATTERN_ELEMENT_CUSTOM_PROPERTIES");
				if (xmlAttribute != null)
				{
					string modelXml = xmlAttribute.Value;
					XmlDocument xmlDocument2 = new XmlDocument();
					xmlDocument2.LoadXml(modelXml);
					// Matches the Property whose Name child text equals propName exactly, then
					// reads the sibling Value element; for example Name 'X' with Value '3' yields
					// 3.
					XmlNode xmlNode = xmlDocument2.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (xmlNode != null)
					{
						// int.Parse throws if the Value text is not an integer, so a malformed
						// property is not turned into the default.
						return int.Parse(xmlNode.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}
			// Reached when the layout is unset, the attribute is absent or no property has the
			// requested name.
			return 1;
		}
		#region Validation

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Validation passes only when this form and the layout definition have the same slot
			// count; for example, layout 3 and form 2 adds an error quoting 3 then 2 and returns
			// false.
			WebFormNode webFormNode = base.FormDesignerPart.RootElement as WebFormNode;
			LayoutDefinitionRootNode layoutDef = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(((KBObjectPart)base.FormDesignerPart).Model)).Parts.Get<FormDesignerPart>().RootElement;
			if (webFormNode.SlotsCount != layoutDef.SlotsCount)
			{
				output.Add(new OutputError(string.Format(Resources.LayoutUnexpectedCount, layoutDef.SlotsCount, webFormNode.SlotsCount)));
				return false;
			}
			return true;
		}
		#endregion

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(((KBObjectPart)base.FormDesignerPart).Model)).Parts.Get<FormDesignerPart>().RootElement;
			// Comparing against the stored version keeps repeated calls cheap: the children are
			// rebuilt only after the layout definition's structure version has moved.
			if (layoutDefinitionRootNode.LayoutDefinitionVersionNumber != LastDynamicLayoutStructureVersionNumber)
			{
				LayoutDefinitionUIElementsNode layoutElements = ((BaseDesignerNode)layoutDefinitionRootNode).GetChildByType<LayoutDefinitionUIElementsNode>();
				// Reordering runs last so that nodes added by the update steps are placed in
				// layout-definition order too.
				UpdateVariableSlotsInLayout(layoutElements);
				UpdateActionSlotsInLayout(layoutElements);
				UpdateTextblockSlotsInLayout(layoutElements);
				UpdateAttributesSectionsInLayout(layoutElements);
				UpdateActionsSectionsInLayout(layoutElements);
				ReorderContentNodes(layoutElements);
				// The version is stored only after every update has finished, so an exception
				// part-way leaves the old number and the next call repeats the work.
				LastDynamicLayoutStructureVersionNumber = layoutDefinitionRootNode.LayoutDefinitionVersionNumber;
			}
		}

		/// <summary>
		/// Moves content nodes so they will be sorted according to the global layout definition.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Only children implementing IDynamicLayoutContentNode are taken out and re-added; all
			// other children stay ahead of them afterwards.
			List<BaseDesignerNode> list = new List<BaseDesignerNode>();
			foreach (BaseDesignerNode current in ((BaseCollection<BaseDesignerNode>)base.Children).Where(n => n is IDynamicLayoutContentNode))
			{
				list.Add(current);
			}
			((BaseCollection<BaseDesignerNode>)base.Children).RemoveAll(list);
			// Appends in layout-definition order, one node per definition. A definition with no
			// matching content node adds nothing, and when two content nodes
			// share a definition only the first is re-added.
			foreach (BaseDesignerNode layoutDefinitionNode in (BaseCollection<BaseDesignerNode>)layoutElements.Children)
			{
				// Matching is by reference to the definition node. After this loop, nodes whose
				// definition has IsRemoved set are appended. A node whose definition is neither
				// listed here nor marked removed is not put back into Children.
				BaseDesignerNode contentNode = list.FirstOrDefault(c => (c as IDynamicLayoutContentNode).LayoutDefinitionNode == layoutDefinitionNode);
				if (contentNode != null)
				{
					((BaseCollection<BaseDesignerNode>)base.Children).Add(contentNode);
				}
			}
			((BaseCollection<BaseDesignerNode>)base.Children).AddRange(list.Where(c => (c as IDynamicLayoutContentNode).LayoutDefinitionNode.IsRemoved));
		}

		/// <summary>
		/// Adds/removes slots for variables.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Without a base KB object from the parent, or with no candidate attributes, nothing
			// is updated and existing variable nodes are left as they are, including ones
			// RemoveInvalidVariableNodes would otherwise drop.
			KBObject baseKBObjectFromParent = GetBaseKBObjectFromParent();
			if (baseKBObjectFromParent != null)
			{
				IStructureInference structureInference = (IStructureInference)AttributeGenerator.GetIStructureInference(baseKBObjectFromParent);
				List<AbstractAttribute> attributesFromKBObject = structureInference.GetCandidateAttributes();
				if (attributesFromKBObject != null && attributesFromKBObject.Count > 0)
				{
					List<AbstractAttribute> significantAttributes = null;
					AbstractAttribute idAttribute = null;
					AbstractAttribute descriptionAttribute = null;
					// The three outputs start as null and are filled through ref parameters before
					// being passed on together with the candidate list.
					structureInference.GetSignificantAttributes(ref significantAttributes, ref idAttribute, ref descriptionAttribute);
					UpdateVariableContents(attributesFromKBObject, layoutElements, significantAttributes, idAttribute, descriptionAttribute);
					RemoveInvalidVariableNodes(layoutElements);
				}
			}
		}

		#region On Command Slot Methods


		/// <summary>
		/// Gets the control name for the free-style grid item's root.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal object GetFreeStyleGridItemRootControlName()
		{
			// The name is derived from the layout definition's root together with this node.
			return GetDynamicGridItemName((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(((KBObjectPart)base.FormDesignerPart).Model)).Parts.Get<FormDesignerPart>().RootElement, this);
		}

		/// <summary>
		/// Gets class definitions for the free-style grid item's root.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			// Delegates entirely to the layout definition's root, so the classes follow the layout
			// rather than this node.
			return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(((KBObjectPart)base.FormDesignerPart).Model)).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootClasses();
		}

		#endregion

		/// <summary>
		/// Adds/removes slots for actions.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// First pass: every action definition that no DynamicLayoutActionNode child references
			// gets a new action node.
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				// All returns true when no child is an action node pointing at this definition, so
				// adding a definition twice is avoided.
				if (((BaseCollection<BaseDesignerNode>)base.Children).All(c => !(c is DynamicLayoutActionNode) || ((DynamicLayoutActionNode)c).Action != actionDefinition))
				{
					DynamicLayoutActionNode actionView = new DynamicLayoutActionNode(this, (FormDesignerPart)base.FormDesignerPart);
					// The new node takes the definition's data source before its Action is set.
					actionView.SetDataSource(actionDefinition.DataSource);
					actionView.Action = actionDefinition;
					NewChildNodeIgnoringMaximumAllowed(actionView);
				}
			}

			// Removals are collected first and applied after the loop, so Children is not modified
			// while it is enumerated.
			List<BaseDesignerNode> removedSectionViews = new List<BaseDesignerNode>();
			// This query is lazy and is evaluated again for each action node below; it looks only
			// at the direct children of layoutElements.
			IEnumerable<LayoutDefinitionActionNode> actionsDefinition = ((BaseCollection<BaseDesignerNode>)layoutElements.Children)
				.Where(v => v is LayoutDefinitionActionNode)
				.Select(v => v as LayoutDefinitionActionNode);
			foreach (DynamicLayoutActionNode actionNode in base.GetChildrenByType<DynamicLayoutActionNode>())
			{
				// An action node whose Action matches no current definition is marked for removal;
				// for example, a node pointing at a definition deleted from the layout.
				if (actionsDefinition.Where(a => a == actionNode.Action).Count() == 0)
				{
					removedSectionViews.Add(actionNode);
				}
			}
			((BaseCollection<BaseDesignerNode>)base.Children).RemoveAll(removedSectionViews);
		}
	}
}

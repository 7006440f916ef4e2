/*
 * Binds a designer node's children to a separate web panel chosen as its dynamic layout. It reads
 * grid column settings from that panel's web form XML and checks that both forms share a master
 * page. When the layout's structure version changes, it resyncs variable, action, textblock and
 * section children, then reorders them to follow the layout. Each method resolves the layout panel
 * again through DynamicLayout and FormDesignerPart.Model, and several of them dereference
 * DynamicLayout without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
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
using LanviRa.Resources.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Logic, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Logic, "{InternalName}_SDT", true)]
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Exports the layout's web form to XML and takes the first grid element. It parses that
		/// grid's PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute as a second XML document and finds
		/// the Property Name equal to propName. It then reads the Value child of the element
		/// following that Name. Returns 1 when the layout is unset, there is no grid or attribute,
		/// or no property matches.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				string text = ((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<WebFormPart>().ExportToXml();
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(text);
				XmlNode gridNode = xmlDocument.SelectSingleNode("//grid");
				XmlAttribute xmlAttribute = gridNode != null ? gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] : null;
				if (xmlAttribute != null)
				{
					XmlDocument propertiesDocument = new XmlDocument();
					propertiesDocument.LoadXml(xmlAttribute.Value);
					// Matches only a Name element whose whole text equals propName exactly.
					XmlNode xmlNode = propertiesDocument.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (xmlNode != null)
					{
						// Convert.ToInt32 throws if the Value text is not an integer.
						return Convert.ToInt32(xmlNode.NextSibling.SelectSingleNode("./Value").InnerText);
					}
				}
			}
			return 1;
		}

		/// <summary>
		/// Fails when no layout panel resolves. Otherwise it passes only if this form's master page
		/// equals the one on the layout definition root; on a mismatch, MSG_2_1 receives the
		/// layout's master page first and this form's second.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
			WebPanel layoutPanel = DynamicLayout != null ? (WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model) : null;
			if (layoutPanel == null)
			{
				output.Add(new OutputError("The dynamic layout is not set or cannot be found."));
				return false;
			}
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)layoutPanel.Parts.Get<FormDesignerPart>().RootElement;
			if (webFormNode.MasterPage == layoutDefinitionRootNode.MasterPage)
			{
				return true;
			}
			output.Add(new OutputError(string.Format(Resources.MSG_2_1, layoutDefinitionRootNode.MasterPage, webFormNode.MasterPage)));
			return false;
		}

		/// <summary>
		/// Comparing StructureVersionNumber lets repeated calls skip all work until the layout's
		/// structure changes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			if (layoutDefinitionRootNode.StructureVersionNumber == LastDynamicLayoutStructureVersionNumber)
			{
				return;
			}
			// All the update steps read the same UI-elements node of the layout definition.
			LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = ((BaseDesignerNode)layoutDefinitionRootNode).GetChildByType<LayoutDefinitionUIElementsNode>();
			UpdateVariableSlotsInLayout(layoutDefinitionUIElementsNode);
			UpdateActionSlotsInLayout(layoutDefinitionUIElementsNode);
			UpdateTextblockSlotsInLayout(layoutDefinitionUIElementsNode);
			UpdateAttributesSectionsInLayout(layoutDefinitionUIElementsNode);
			UpdateActionsSectionsInLayout(layoutDefinitionUIElementsNode);
			// Reordering runs after the updates so that nodes they added are placed in layout
			// order too.
			ReorderContentNodes(layoutDefinitionUIElementsNode);
			// The version is stored only after every step finishes, so an exception leaves it
			// unchanged and the next call retries the sync.
			LastDynamicLayoutStructureVersionNumber = layoutDefinitionRootNode.StructureVersionNumber;
		}

		/// <summary>
		/// Only IDynamicLayoutContentNode children are moved; other children stay in place ahead of
		/// them. Matched nodes are re-added in the layout's element order. Nodes without a
		/// LayoutDefinitionNode are appended at the end. A node whose LayoutDefinitionNode is not
		/// among layoutElements' children is not re-added.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> list = new List<BaseDesignerNode>();
			foreach (BaseDesignerNode contentNode in Children.Where(n => n is IDynamicLayoutContentNode))
			{
				list.Add(contentNode);
			}
			Children.RemoveAll(list);
			foreach (BaseDesignerNode layoutDefinitionNode in layoutElements.GetChildren())
			{
				// If no content node matches a layout element, that element is skipped. If two
				// content nodes share one layout element, only the
				// first is placed and the other is dropped from Children.
				BaseDesignerNode matchingNode = list.FirstOrDefault(c => ((IDynamicLayoutContentNode)c).LayoutDefinitionNode == layoutDefinitionNode);
				if (matchingNode != null)
				{
					Children.Add(matchingNode);
				}
			}
			Children.AddRange(list.Where(c => (c as IDynamicLayoutContentNode).LayoutDefinitionNode == null));
		}

		/// <summary>
		/// Does nothing without a base KB object from the parent. If the structure yields no
		/// candidate attributes, invalid variable nodes are also left in place.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseKBObjectFromParent = GetBaseKBObjectFromParent();
			if (baseKBObjectFromParent == null)
			{
				return;
			}
			IStructureInference structureInference = (IStructureInference)GetObjectStructure(baseKBObjectFromParent);
			List<AbstractAttribute> list = structureInference.GetCandidateAttributes();
			if (list != null && list.Count > 0)
			{
				List<AbstractAttribute> source;
				AbstractAttribute recommendedUniqueId;
				AbstractAttribute recommendedDisplayName;
				structureInference.GetSignificantAttributes(out source, out recommendedUniqueId, out recommendedDisplayName);
				UpdateVariableContents(list, layoutElements, source, recommendedUniqueId, recommendedDisplayName);
				RemoveInvalidVariableNodes(layoutElements);
			}
		}

		/// <summary>
		/// Builds the name from the layout definition root together with this node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal object GetFreeStyleGridItemRootControlName()
		{
			return GetInternalNameFormat((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement, this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootClasses();
		}

		/// <summary>
		/// Matching is by action name rather than node reference. For example, layout actions A and
		/// B with child actions A and C add a node for B and remove C.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				// True when no existing action child carries this action name.
				if (Children.All(n => !(n is DynamicLayoutActionNode) || ((DynamicLayoutActionNode)n).ActionName != actionDefinition.ActionDef))
				{
					DynamicLayoutActionNode dynamicLayoutActionNode = new DynamicLayoutActionNode(this, FormDesignerPart);
					dynamicLayoutActionNode.ActionName = actionDefinition.ActionDef;
					dynamicLayoutActionNode.LayoutDefinitionNode = actionDefinition;
					base.Add(dynamicLayoutActionNode);
				}
			}
			List<BaseDesignerNode> list = new List<BaseDesignerNode>();
			// This query is lazy and runs again on every Count call in the loop below.
			IEnumerable<LayoutDefinitionActionNode> source = from v in layoutElements.GetChildren()
				where v is LayoutDefinitionActionNode
				select v as LayoutDefinitionActionNode;
			foreach (DynamicLayoutActionNode actionNode in GetChildrenByType<DynamicLayoutActionNode>())
			{
				if (source.Count((LayoutDefinitionActionNode n) => n.ActionDef == actionNode.ActionName) == 0)
				{
					list.Add(actionNode);
				}
			}
			// Removal happens after the loop so Children is not changed while it is being
			// enumerated.
			Children.RemoveAll(list);
		}
	}
}

/*
 * Builds the panel's layout XML from a tree of designer nodes, checks that the tree has a UI
 * elements child, and supplies default event code. GetLayout serializes the panel's pattern
 * element under a temporary "detail" root and copies Title into the panel description. It then
 * rewrites every layout element through UpdateLayoutContent. That method wraps either the existing
 * user region or a newly built empty one in a root table, followed by an unused-items table that
 * the UI elements' children fill in. Several members read the LayoutDefinitionUIElementsNode or
 * LayoutDefinitionEventsNode child without a null check, so they expect that child to exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Resources;
using GarmeLin.WorkWithDevices.Design;
using Jalnora.Genexus.Common.Parts;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Architecture.UI.Framework.Nodes;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	/// <summary>
	/// GetControlNameFromId below resolves the control ids declared here ("RootTable",
	/// "UserRegion", "Grid", "GridInnerTable", "UnusedItemsSection"). GetMethod handles the event
	/// ids declared here.
	/// </summary>
	[ControlDef("UnusedItemsSection", ControlType_Enum.Region, ControlVisibilityType_Enum.Sometimes, "UnusedItemsSection", inProperties: true)]
	[ControlDef("UserRegion", ControlType_Enum.Region, ControlVisibilityType_Enum.Sometimes, "UserRegion", inProperties: true)]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "Load", inProperties: true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "Refresh", inProperties: true)]
	[MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "ClientStart", inProperties: true)]
	[ControlDef("RootTable", ControlType_Enum.Region, ControlVisibilityType_Enum.Sometimes, "RootTable_{InternalName}", inProperties: true)]
	[ControlDef("GridInnerTable", ControlType_Enum.Region, ControlVisibilityType_Enum.Sometimes, "GridInnerTable_{InternalName}", inProperties: true)]
	[ControlDef("Grid", ControlType_Enum.Region, ControlVisibilityType_Enum.Sometimes, "Grid", inProperties: true)]
	[NodeDefinition("SDPanelDesignerDynamicLayout", false, @"LanviRa.Resources.Icons, SDFlexibleLayout", typeof(Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.Properties.Resources),
		InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "Start", inProperties: true)]
	internal class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, ISDRootLayoutGenerator
	{
		// Shows Title as the caption when it is non-empty, and otherwise falls back to the base
		// caption.
		public override string InternalCaption
		{
			get
			{
				if (!string.IsNullOrEmpty(Title))
					return Title;
				return base.InternalCaption;
			}
		}

		// Any property the base resolver cannot handle raises SDPanelDesignerException, naming the
		// property and this node's Path. So this method returns true or throws; it never returns
		// false.
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;

			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}


		// Fails with a single error when there is no UI elements child.
		// AppendUnusedControlsContent and GetCustomizableContentFields read that child without a
		// null check.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.GetChildByType<LayoutDefinitionUIElementsNode>() == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.LayoutDefinitionMustContainComponents));
				return false;
			}
			return true;
		}

		// Serialization writes into the "detail" element, so GetLayout can later return just that
		// element's inner content. The panel is obtained with an "as" cast from
		// FormDesignerPart.KBObject.
		private XmlDocument GetAbstractXML()
		{
			SDPanel panel = FormDesignerPart.KBObject as SDPanel;
			XmlDocument xmlDocument = new XmlDocument();
			XmlElement root = (XmlElement)xmlDocument.CreateElement("detail");
			panel.PatternPart.PanelElement.ToXml(root, SerializationFormat.Full);
			xmlDocument.AppendChild(root);
			return xmlDocument;
		}

		public string GetLayout()
		{
			// Setting the description is a side effect of every GetLayout call and happens before
			// any layout is rewritten.
			XmlDocument layoutNodeXml = GetAbstractXML();
			(FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);
			// "//layout" matches layout elements at any depth, and each one is rewritten in place.
			var layoutNodes = layoutNodeXml.SelectNodes("//layout");
			foreach (XmlNode layoutNode in layoutNodes)
			{
				UpdateLayoutContent(layoutNode);
			}
			return layoutNodeXml.DocumentElement.InnerXml;
		}

		// Produces a root table with two rows: the user region in the first row and the
		// unused-items section in the second. contentContainer is the existing user-region table,
		// or null when none was found, and it is handed on to the unused-items step.
		private void UpdateLayoutContent(XmlNode layoutNode)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("RootTable")));
			stringBuilder.Append(SDLayoutHelper.BeginTableRow());
			stringBuilder.Append(SDLayoutHelper.BeginTableCell());
			AppendDynamicLayoutContent(stringBuilder, layoutNode, out XmlNode contentContainer);
			stringBuilder.Append(SDLayoutHelper.EndTableCell());
			stringBuilder.Append(SDLayoutHelper.EndTableRow());
			stringBuilder.Append(SDLayoutHelper.BeginTableRow());
			stringBuilder.Append(SDLayoutHelper.BeginTableCell());
			AppendUnusedControlsContent(stringBuilder, contentContainer);
			stringBuilder.Append(SDLayoutHelper.EndTableCell());
			stringBuilder.Append(SDLayoutHelper.EndTableRow());
			stringBuilder.Append(SDLayoutHelper.EndTable());
			// Replacing InnerXml drops the layout's previous children. This is why
			// AppendDynamicLayoutContent copies the existing region's OuterXml into the builder
			// before this point.
			layoutNode.InnerXml = stringBuilder.ToString();
		}

		// The unused-items table collapses its space when invisible. Each UI elements child that
		// implements IDynamicLayoutDefinitionNode appends its own markup, in child order, and
		// receives the possibly null content container.
		private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer)
		{
			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), InvisibleMode: InvisibleModeEnum.CollapseSpace, enabled: true));
			sb.Append(SDLayoutHelper.BeginTableRow());
			var unusedNodes = this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode);
			foreach (IDynamicLayoutDefinitionNode node in unusedNodes)
			{
				node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);
			}
			sb.Append(SDLayoutHelper.EndTableRow());
			sb.Append(SDLayoutHelper.EndTable());
		}

		// The ".//" prefix searches descendants of the context node. If
		// GetControlNameFromId("UserRegion") returns X, the expression is
		// .//table[@controlName="X"].
		public string UserRegionXpathSearchExpression
		{
			get
			{
				return string.Format(".//table[@controlName=\"{0}\"]", GetControlNameFromId("UserRegion"));
			}
		}

		public string GridXpathSearchExpression
		{
			get
			{
				return string.Format(".//grid[@controlName=\"{0}\"]", GetControlNameFromId("Grid"));
			}
		}

		// Takes one of two paths. If the layout already holds the user-region table, its names are
		// updated and it is reused as is. Otherwise an empty region is generated and the out node
		// stays null.
		private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node)
		{
			node = layoutNode.SelectSingleNode(UserRegionXpathSearchExpression);
			if (node != null)
			{
				UpdateLayoutNames(node);
				// With LayoutType Both, an existing region must contain the grid named by the
				// "Grid" id, or generation stops with an exception.
				if (LayoutType == DynamicLayoutTypeEnum.Both && node.SelectNodes(GridXpathSearchExpression).Count == 0)
				{
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
				}
				sb.Append(node.OuterXml);
				return;
			}
			// New region: one table, row and cell. For Both it also gets a grid, with autogrow off
			// and space collapsing when invisible, holding an inner table with one empty row.
			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UserRegion")));
			sb.Append(SDLayoutHelper.BeginTableRow());
			sb.Append(SDLayoutHelper.BeginTableCell());
			DynamicLayoutTypeEnum layoutType = LayoutType;
			if (layoutType == DynamicLayoutTypeEnum.Both)
			{
				sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), AutoGrow: false, InvisibleMode: InvisibleModeEnum.CollapseSpace, enabled: true));
				sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridInnerTable")));
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.EndTableRow());
				sb.Append(SDLayoutHelper.EndTable());
				sb.Append(SDLayoutHelper.EndGrid());
			}
			sb.Append(SDLayoutHelper.EndTableCell());
			sb.Append(SDLayoutHelper.EndTableRow());
			sb.Append(SDLayoutHelper.EndTable());
		}

		// Replaces the names recorded at the last generation with the nodes' current names. The
		// "//" expressions are evaluated from the document root, so they reach data, table, action
		// and textblock elements anywhere in the owning document, not only inside node.
		private void UpdateLayoutNames(XmlNode node)
		{
			LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			if (uiElementsNode == null)
				return;
			// Only data elements whose variable appears in this last-generated list are remapped.
			List<string> variables = LastGeneratedVariables();
			var dataNodes = node.SelectNodes("//data");
			foreach (XmlNode dataNode in dataNodes)
			{
				// The "&" is stripped before comparing and added back when writing. For example,
				// "&Old" is compared as "Old" and, if it matches, is rewritten as "&" plus the
				// variable node's current name.
				string variable = dataNode.Attributes["attribute"].Value.Replace("&", "");
				if (variables.Contains(variable))
				{
					LayoutDefinitionVariableNode variableNode;
					// Variable designer nodes are scanned in order, and the first one whose
					// generation-time name matches wins.
					foreach (BaseDesignerNode varNode in SelectElements("//Variable"))
					{
						variableNode = (LayoutDefinitionVariableNode)varNode;
						if (variable == variableNode.GetVariableNameUsedInGenerationFromId("Variable"))
						{
							dataNode.Attributes["attribute"].Value = "&" + variableNode.GetVariableNameFromId("Variable");
							break;
						}
					}
				}
			}
			// Table names are looked up first among attributes nodes and then among actions nodes,
			// both under the "AttributesTable" id. A name with no match is left unchanged.
			var tableNodes = node.SelectNodes("//table");
			foreach (XmlNode tableNode in tableNodes)
			{
				if (tableNode.Attributes["controlName"] != null && tableNode.Attributes["controlName"].Value != null)
				{
					string controlName = tableNode.Attributes["controlName"].Value;
					bool found = false;
					foreach (LayoutDefinitionAttributesNode attributeNode in uiElementsNode.GetChildrenByType<LayoutDefinitionAttributesNode>())
					{
						if (attributeNode.GetControlNameUsedInGenerationFromId("AttributesTable") == controlName)
						{
							tableNode.Attributes["controlName"].Value = attributeNode.GetControlNameFromId("AttributesTable");
							found = true;
							break;
						}
					}
					if (!found)
					{
						foreach (LayoutDefinitionActionsNode actionNode in uiElementsNode.GetChildrenByType<LayoutDefinitionActionsNode>())
						{
							if (actionNode.GetControlNameUsedInGenerationFromId("AttributesTable") == controlName)
							{
								tableNode.Attributes["controlName"].Value = actionNode.GetControlNameFromId("AttributesTable");
								break;
							}
						}
					}
				}
			}
			// Action elements are matched against action nodes through the "Action" id. The first
			// match replaces the name, and unmatched names stay as they are.
			var actionNodes = node.SelectNodes("//action");
			foreach (XmlNode actionNode in actionNodes)
			{
				if (actionNode.Attributes["controlName"] != null && actionNode.Attributes["controlName"].Value != null)
				{
					string controlName = actionNode.Attributes["controlName"].Value;
					foreach (LayoutDefinitionActionNode actioncommand in uiElementsNode.GetChildrenByType<LayoutDefinitionActionNode>())
					{
						if (actioncommand.GetControlNameUsedInGenerationFromId("Action") == controlName)
						{
							actionNode.Attributes["controlName"].Value = actioncommand.GetControlNameFromId("Action");
							break;
						}
					}
				}
			}
			// Textblocks follow the same pattern through the "Textblock" id.
			var textBlockNodes = node.SelectNodes("//textblock");
			foreach (XmlNode textBlockNode in textBlockNodes)
			{
				if (textBlockNode.Attributes["controlName"] != null && textBlockNode.Attributes["controlName"].Value != null)
				{
					string controlName = textBlockNode.Attributes["controlName"].Value;
					foreach (LayoutDefinitionTextblockNode textBlockDefinitionNode in uiElementsNode.GetChildrenByType<LayoutDefinitionTextblockNode>())
					{
						if (textBlockDefinitionNode.GetControlNameUsedInGenerationFromId("Textblock") == controlName)
						{
							textBlockNode.Attributes["controlName"].Value = textBlockDefinitionNode.GetControlNameFromId("Textblock");
							break;
						}
					}
				}
			}
		}

		#region IVariablesGenerator Members

		// The root node contributes no variables of its own.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			return Enumerable.Empty<FormVariable>();
		}

		#endregion

		#region IMethodsGenerator Members

		// Start, ClientStart and Refresh always get a placeholder comment that includes the method
		// type. Load gets one only when LayoutType is Both and returns null otherwise. Any other
		// id is passed to the base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			string methodName = method.InternalId;
			if (methodName == "Start" || methodName == "ClientStart")
				return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
			if (methodName == "Refresh")
				return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
			if (methodName == "Load")
			{
				if (this.LayoutType != DynamicLayoutTypeEnum.Both)
					return null;
				return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete this comment", method.MethodType);
			}
			return base.GetMethod(method);
		}

		internal string GetStandardEventNameSourceFromId(string eventId)
		{
			// Parses the virtual events part source and matches the generated events by
			// InternalId. It returns the first match's source, or null when the id is not among
			// them.
			var parsedEvents = CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<VirtualEventsPart>().Source);
			var generatedEvents = GetEventsPartGeneratedEvents(parsedEvents);
			var standardEvent = generatedEvents.Keys.FirstOrDefault<MethodDefAttribute>(def => def.InternalId == eventId);
			if (standardEvent == null)
				return null;
			return generatedEvents[standardEvent].Source;
		}

		// Returns null, so no method parameters are supplied.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		#endregion

		// User-written parameters are never kept.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// Returns one InternalName per child of the UI elements node, in child order.
		public override List<string> GetCustomizableContentFields()
		{
			List<string> fields = new List<string>();
			foreach (BaseDesignerNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				fields.Add(node.InternalName);
			}
			return fields;
		}

		// Returns the first event child whose MethodName equals methodName, or null when none
		// does. Unlike GetLayoutDefinitionEventNodes, it does not handle a missing events child.
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		// Returns an empty sequence when there is no events child. Otherwise the children are
		// filtered to event nodes lazily, when the result is enumerated.
		internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode eventsNode = this.GetChildByType<LayoutDefinitionEventsNode>();
			if (eventsNode == null)
			{
				return Enumerable.Empty<LayoutDefinitionEventNode>();
			}
			return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select<BaseDesignerNode, LayoutDefinitionEventNode>(n => n as LayoutDefinitionEventNode);
		}

		// Returns a fixed help page id.
		public override int GetHelpPageId()
		{
			return 20787;
		}
	}
}

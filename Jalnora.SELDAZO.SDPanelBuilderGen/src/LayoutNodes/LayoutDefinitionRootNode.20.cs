/*
 * Builds the abstract layout XML for a dynamic-layout root node from the SD panel's pattern part.
 * Each layout element in that XML is rebuilt as a root table with two rows: the user region in the
 * first row and the unused-items section in the second. When a layout already holds a user region,
 * that region is copied after its variable and control names are mapped from their generation-time
 * form back to the names the child nodes now report. GetLayout drives the steps in a fixed order
 * for each layout: UpdateLayoutContent, AppendDynamicLayoutContent, UpdateLayoutNames, then
 * AppendUnusedControlsContent. The class also supplies default event code, validates that a UI
 * elements child exists, and gives lookups over the event child nodes.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	/// <summary>
	/// The control ids declared here (RootTable, UserRegion, Grid, GridInnerTable,
	/// UnusedItemsSection) are the ids passed to GetControlNameFromId below, and the method ids are
	/// the InternalId values that GetMethod matches.
	/// </summary>
	[NodeDefinition("SDPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, SDFlexibleLayout", typeof(Resources),
		InternalNameVisible = false,
		CaptionProperties = "Title")]
	[ControlDef("RootTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "RootTable_{InternalName}", true)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "UnusedItemsSection", true)]
	[ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "UserRegion", true)]
	[ControlDef("GridInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "GridInnerTable_{InternalName}", true)]
	[ControlDef("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "Grid", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", true)]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Load", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", true)]
	[MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ClientStart", true)]
	class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IVariablesGenerator,
		IMethodsGenerator, ISDRootLayoutGenerator
	{
		/// <summary>
		/// The caption falls back to the base caption when Title is null or empty.
		/// </summary>
		public override string InternalCaption => string.IsNullOrEmpty(Title) ? base.InternalCaption : Title;

		/// <summary>
		/// Only properties the base class can resolve get a value; any other name throws, so this
		/// override never returns false.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
			{
				return true;
			}

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Fails with one error when no LayoutDefinitionUIElementsNode child exists.
		/// AppendUnusedControlsContent and GetCustomizableContentFields read that child without a
		/// null check.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (GetChildByType<LayoutDefinitionUIElementsNode>() == null)
			{
				output.Add(new OutputError(Messages.LayoutDefinitionMustContainComponents));
				return false;
			}
			return true;
		}

		/// <summary>
		/// The KB object is cast with "as" to SDPanel, and its panel element is serialized in
		/// Definition format under a new "detail" element. That element becomes the document root,
		/// so the "//layout" query in GetLayout runs over the whole serialized panel.
		/// </summary>
		private XmlDocument GetAbstractXML()
		{
			SDPanel sdpanel = this.FormDesignerPart.KBObject as SDPanel;
			XmlDocument document = new XmlDocument();
			XmlElement element = (XmlElement)document.CreateElement("detail");

			WorkWithDevicesPatternPart part = sdpanel.PatternPart;
			part.PanelElement.ToXml(element, SerializationFormat.Definition);
			
			document.AppendChild(element);
			return document;
		}

		/// <summary>
		/// As a side effect, the KB object's "description" property is set to Title before the
		/// layouts are rewritten. The result is the inner XML of the "detail" root, so the wrapper
		/// element itself is not returned.
		/// </summary>
		public string GetLayout()
		{
            XmlDocument initialXML = GetAbstractXML();
            FormDesignerPart.KBObject.SetPropertyValue("description", this.Title);

            // "//layout" selects layout elements at any depth, and each one is rewritten in place.
            foreach (XmlNode layNode in initialXML.SelectNodes("//layout"))
            {
                UpdateLayoutContent(layNode);
            }
            return initialXML.DocumentElement.InnerXml;
		}

		/// <summary>
		/// The user region is appended first because that step outputs the existing region node,
		/// which the unused-items step then receives. The layout's whole inner XML is replaced, so
		/// content outside an existing user region table is not kept.
		/// </summary>
		private void UpdateLayoutContent(XmlNode layoutNode)
		{
			StringBuilder sb = new StringBuilder();

			XmlNode dynamicLayoutContentContainer;
			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("RootTable")));
			sb.Append(SDLayoutHelper.BeginTableRow());
			sb.Append(SDLayoutHelper.BeginTableCell());
			// The out value is null when the layout had no user region table, and that null is
			// passed on to every child in the unused-items step.
			AppendDynamicLayoutContent(sb, layoutNode, out dynamicLayoutContentContainer);
			sb.Append(SDLayoutHelper.EndTableCell());
			sb.Append(SDLayoutHelper.EndTableRow());
			sb.Append(SDLayoutHelper.BeginTableRow());
			sb.Append(SDLayoutHelper.BeginTableCell());
			AppendUnusedControlsContent(sb, dynamicLayoutContentContainer);
			sb.Append(SDLayoutHelper.EndTableCell());
			sb.Append(SDLayoutHelper.EndTableRow());
			sb.Append(SDLayoutHelper.EndTable());

			layoutNode.InnerXml = sb.ToString();
        }

		/// <summary>
		/// Children of the UI elements node that implement IDynamicLayoutDefinitionNode each append
		/// their own content, in child order, into the single row of this table. Other children are
		/// skipped.
		/// </summary>
		private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer)
		{
            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null, true, InvisibleModeEnum.CollapseSpace, true, null));
            sb.Append(SDLayoutHelper.BeginTableRow());

            foreach (IDynamicLayoutDefinitionNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
            {
                node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);
            }

            sb.Append(SDLayoutHelper.EndTableRow());
            sb.Append(SDLayoutHelper.EndTable());
		}

		/// <summary>
		/// The ".//" prefix limits the search to descendants of the node the expression is applied
		/// to, and the control name is resolved on each read.
		/// </summary>
		public string UserRegionXpathSearchExpression => string.Format(".//table[@controlName=\"{0}\"]", GetControlNameFromId("UserRegion"));

		public string GridXpathSearchExpression => string.Format(".//grid[@controlName=\"{0}\"]", GetControlNameFromId("Grid"));

		/// <summary>
		/// There are two cases. An existing user region is renamed and copied whole. Otherwise an
		/// empty user region table is generated, and for AbstractPlusLayout it also gets a grid
		/// holding an inner table with one empty row.
		/// </summary>
		private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node)
		{
			node = layoutNode.SelectSingleNode(UserRegionXpathSearchExpression);

			if (node != null)
			{
                UpdateLayoutNames(node);

                // For AbstractPlusLayout, an existing user region must already contain the grid
                // control, or generation stops with an exception naming the expected grid.
                if (LayoutType == DynamicLayoutTypeEnum.AbstractPlusLayout && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                {
                    throw new SDPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
                }

                sb.Append(node.OuterXml);
            }
            else
            {
                sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UserRegion")));
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());

                if (LayoutType == DynamicLayoutTypeEnum.AbstractPlusLayout)
                {
                    sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), false, null, true, InvisibleModeEnum.CollapseSpace, true, null, ShowSelectorEnum.PlatformDefault, SelectionTypeEnum.PlatformDefault));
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
		}

		/// <summary>
		/// These queries start with "//", which in XPath searches the whole document that owns the
		/// node, not only the node's subtree.
		/// </summary>
		private void UpdateLayoutNames(XmlNode node)
		{
            {
                LayoutDefinitionUIElementsNode elementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
                if (elementsNode == null)
                    return;

                // Data attributes are compared without their "&" prefix and rewritten with it. For
                // example, "&CustomerName" is stripped to "CustomerName"; if a variable generated
                // that name but is now named "CustName", the attribute becomes "&CustName".
                List<string> variableControlNameReferences = LastGeneratedVariables();

                foreach (XmlNode layoutVariable in node.SelectNodes("//data"))
                {
                    var value = layoutVariable.Attributes["attribute"].Value.Replace("&", "");

                    if (variableControlNameReferences.Contains(value))
                    {
                        // The first variable node whose generation-time name matches wins. If no
                        // node matches, the attribute keeps its value even though it was in the
                        // generated list.
                        foreach (LayoutDefinitionVariableNode variable in SelectElements("//Variable"))
                        {
                            if (value == variable.GetVariableNameUsedInGenerationFromId("Variable"))
                            {
                                layoutVariable.Attributes["attribute"].Value = "&" + variable.GetVariableNameFromId("Variable");
                                break;
                            }
                        }
                    }
                }

                // Tables are first matched against attributes nodes and then, only if none
                // matched, against actions nodes; both use the "AttributesTable" id. Tables
                // matching neither, such as RootTable, keep their control names.
                foreach (XmlNode layNode in node.SelectNodes("//table"))
                {
                    if (layNode.Attributes["controlName"] != null && layNode.Attributes["controlName"].Value != null)
                    {
                        var value = layNode.Attributes["controlName"].Value;
                        bool found = false;

                        foreach (LayoutDefinitionAttributesNode attributesNode in elementsNode.GetChildrenByType<LayoutDefinitionAttributesNode>())
                        {
                            if (value == attributesNode.GetControlNameUsedInGenerationFromId("AttributesTable"))
                            {
                                layNode.Attributes["controlName"].Value = attributesNode.GetControlNameFromId("AttributesTable");
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            foreach (LayoutDefinitionActionsNode actionsNode in elementsNode.GetChildrenByType<LayoutDefinitionActionsNode>())
                            {
                                if (value == actionsNode.GetControlNameUsedInGenerationFromId("AttributesTable"))
                                {
                                    layNode.Attributes["controlName"].Value = actionsNode.GetControlNameFromId("AttributesTable");
                                    break;
                                }
                            }
                        }
                    }
                }

                // Actions are mapped the same way using the "Action" id; the first matching action
                // node wins.
                foreach (XmlNode layNode in node.SelectNodes("//action"))
                {
                    if (layNode.Attributes["controlName"] != null && layNode.Attributes["controlName"].Value != null)
                    {
                        var value = layNode.Attributes["controlName"].Value;

                        foreach (LayoutDefinitionActionNode actionNode in elementsNode.GetChildrenByType<LayoutDefinitionActionNode>())
                        {
                            if (value == actionNode.GetControlNameUsedInGenerationFromId("Action"))
                            {
                                layNode.Attributes["controlName"].Value = actionNode.GetControlNameFromId("Action");
                                break;
                            }
                        }
                    }
                }

                // Text blocks follow the same pattern with the "Textblock" id.
                foreach (XmlNode layNode in node.SelectNodes("//textblock"))
                {
                    if (layNode.Attributes["controlName"] != null && layNode.Attributes["controlName"].Value != null)
                    {
                        var value = layNode.Attributes["controlName"].Value;

                        foreach (LayoutDefinitionTextblockNode textBlockNode in elementsNode.GetChildrenByType<LayoutDefinitionTextblockNode>())
                        {
                            if (value == textBlockNode.GetControlNameUsedInGenerationFromId("Textblock"))
                            {
                                layNode.Attributes["controlName"].Value = textBlockNode.GetControlNameFromId("Textblock");
                                break;
                            }
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Contributes no variables; the iterator yields an empty sequence.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			yield break;
		}

		/// <summary>
		/// Start, ClientStart and Refresh always get a placeholder comment as their body. Load gets
		/// one only for AbstractPlusLayout and null otherwise. Every other id is resolved by the
		/// base class.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
            string defId = method.InternalId;

            if (defId == "Start" || defId == "ClientStart" || defId == "Refresh")
            {
                return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
            }

            if (defId == "Load")
			{
				if (LayoutType == DynamicLayoutTypeEnum.AbstractPlusLayout)
				{
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete this comment", method.MethodType);
				}
				
				return null;
			}

            return base.GetMethod(method);
        }

        /// <summary>
        /// Parses the source of the virtual events part into code fragments and asks the base for
        /// the events generated from them. It returns the source of the first event whose
        /// InternalId equals eventId, or null when none does.
        /// </summary>
        internal string GetStandardEventNameSourceFromId(string eventId)
        {
            {
                Jalnora.Common.Collections.BaseCollection<CodeFragment> parsedEventsCode;
                Dictionary<MethodDefAttribute, MethodCode> generatedEvents;
                MethodDefAttribute method;
                parsedEventsCode = CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<VirtualEventsPart>().Source);
                generatedEvents = this.GetEventsPartGeneratedEvents(parsedEventsCode);
                method = generatedEvents.Keys.FirstOrDefault(def => def.InternalId == eventId);
                if (method != null)
                    return generatedEvents[method].Source;
                return null;
            }
        }

		/// <summary>
		/// No parameters are generated for any method.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// User-entered parameters are never kept for any method.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#region CustomizableContent Members

		/// <summary>
		/// The fields are the internal names of every child of the UI elements node, in child
		/// order.
		/// </summary>
		public override List<string> GetCustomizableContentFields()
		{
            {
                List<string> fields = new List<string>();

                foreach (BaseDesignerNode ctrl in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
                {
                    fields.Add(ctrl.InternalName);
                }

                return fields;
            }
        }

        #endregion

        /// <summary>
        /// Returns the first event node whose MethodName matches, or null. The events child is used
        /// without a null check, while GetLayoutDefinitionEventNodes returns an empty sequence when
        /// it is missing.
        /// </summary>
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode eventsNode;
            {
                eventsNode = GetChildByType<LayoutDefinitionEventsNode>();
                if (eventsNode == null)
                    return Enumerable.Empty<LayoutDefinitionEventNode>();
                
                // Where and Select are deferred, so the sequence reflects the events node's
                // children at the time it is enumerated.
                return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
            }
        }

        public override int GetHelpPageId()
        {
            return 20787;
        }

    }
}

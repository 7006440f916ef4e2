/*
 * Builds the final panel layout XML for the design-time root node, validates that the node tree
 * has UI elements, and supplies default bodies for the declared system events. GetLayout
 * serializes the panel element under a temporary wrapper and copies Title into the object's
 * description. It then rebuilds every layout element as a root table with two rows: the user
 * region first, and the unused-items section second. A user region already in the layout is kept,
 * and the generated names inside it are mapped back to the current node names; otherwise a fresh
 * region is emitted, with a grid for standard layouts. Children of the
 * LayoutDefinitionUIElementsNode provide both the names used for that mapping and the content of
 * the unused section.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Core.UI;

using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Extensions;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;

using Artech.Packages.Patterns.Objects;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;

using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Properties;

using LanviRa.Resources;

using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Text;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	/// <summary>
	/// The control ids declared here ("RootTable", "UserRegion", "Grid", "GridInnerTable",
	/// "UnusedItemsSection") are the ones passed to GetControlNameFromId below, and the four
	/// MethodDef ids are the cases handled in GetMethod.
	/// </summary>
	[NodeDefinition("SDPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, SDFlexibleLayout", typeof(Jalnora.SELDAZO.SDPanelBuilderGen.Properties.Resources), InternalNameVisible=false, CaptionProperties="Title")]
	[ControlDef("RootTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Optional, "RootTable_{InternalName}", true)]
	[ControlDef("GridInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Optional, "GridInnerTable_{InternalName}", true)]
	[ControlDef("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.Optional, "Grid", true)]
	[ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.Optional, "UserRegion", true)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Optional, "UnusedItemsSection", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "Start", true)]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "Load", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "Refresh", true)]
	[MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "ClientStart", true)]
    internal class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, ISDRootLayoutGenerator
	{
		public override string InternalCaption
		{
			get
			{
				// A null or empty Title falls back to the base caption, so the node never shows a
				// blank caption.
				return string.IsNullOrEmpty(this.Title) ? base.InternalCaption : Title;
			}
		}

		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;

            // Any property the base cannot resolve raises an exception carrying the property name
            // and node Path instead of returning false, so an unhandled property fails loudly.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Validation fails only when there is no LayoutDefinitionUIElementsNode child, adding a
		/// single error; GetLayout and GetCustomizableContentFields rely on that child existing.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			var layoutDefinitionRootNode = this;
			bool bOk = true;

			// Check for at least one child (currently the LayoutDefinitionUIElementsNode)
			if (layoutDefinitionRootNode.GetChildByType<LayoutDefinitionUIElementsNode>() == null)
			{
				output.Add(new OutputError(Messages.LayoutDefinitionMustContainComponents));
				bOk = false;
			}

			return bOk;
		}

		#region Public methods
		/// <summary>
		/// Requires the designer part's object to be an SDPanel. The full serialization of its
		/// panel element is written under a "detail" element, which becomes the document element.
		/// </summary>
		private XmlDocument GetAbstractXML()
		{
			SDPanel pattern = this.FormDesignerPart.KBObject as SDPanel;
			XmlDocument xmlDocument = new XmlDocument();
			XmlElement detailNode = (XmlElement)xmlDocument.CreateElement("detail");
			pattern.PatternPart.PanelElement.ToXml(detailNode, SerializationFormat.Full);
			xmlDocument.AppendChild(detailNode);
			return xmlDocument;
		}

		/// <summary>
		/// Besides building the XML, this writes Title into the object's "description" property as
		/// a side effect.
		/// </summary>
		public string GetLayout()
		{
			XmlDocument abstractXmlDocument = null;

			abstractXmlDocument = GetAbstractXML();
			(this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);

			// "//layout" matches layout elements at any depth, and each one is rebuilt
			// independently.
			foreach (XmlNode layoutNode in abstractXmlDocument.SelectNodes("//layout"))
			{
				UpdateLayoutContent(layoutNode);
			}

			// InnerXml drops the temporary "detail" wrapper, so only the serialized panel content
			// is returned.
			return abstractXmlDocument.DocumentElement.InnerXml;
		}

		/// <summary>
		/// Replaces the layout element's whole content with a root table of two single-cell rows:
		/// the user region, then the unused-items section.
		/// </summary>
		private void UpdateLayoutContent(XmlNode layoutNode)
		{
			StringBuilder sb = new StringBuilder();
			XmlNode node = null;

			sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("RootTable"), null, null));
			sb.Append(SDLayoutHelper.BeginTableRow());
			sb.Append(SDLayoutHelper.BeginTableCell());

			// This call must run first, because it sets node to the existing user region (or null)
			// that the unused section receives as its container. The region's OuterXml is copied
			// into sb before InnerXml is overwritten below, so the region survives the
			// replacement.
			AppendDynamicLayoutContent(sb, layoutNode, out node);

			sb.Append(SDLayoutHelper.EndTableCell());
			sb.Append(SDLayoutHelper.EndTableRow());

			sb.Append(SDLayoutHelper.BeginTableRow());
			sb.Append(SDLayoutHelper.BeginTableCell());
			AppendUnusedControlsContent(sb, node);
			sb.Append(SDLayoutHelper.EndTableCell());
			sb.Append(SDLayoutHelper.EndTableRow());

			sb.Append(SDLayoutHelper.EndTable());

			layoutNode.InnerXml = sb.ToString();
		}

		private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer)
		{
            sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null, true,
                InvisibleModeEnum.CollapseSpace, true, null));
			sb.Append(SDLayoutHelper.BeginTableRow());

			// Only children implementing IDynamicLayoutDefinitionNode contribute. Each one
			// receives the existing user region, which is null when the layout had none.
			foreach (IDynamicLayoutDefinitionNode dynamicLayoutChild in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
			{
                dynamicLayoutChild.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);
			}

			sb.Append(SDLayoutHelper.EndTableRow());
            sb.Append(SDLayoutHelper.EndTable());
		}

		public string UserRegionXpathSearchExpression
		{
            get
            {
                // The ".//" prefix searches the descendants of the context node; for example, a
                // resolved name X yields .//table[@controlName="X"].
                return string.Format(".//table[@controlName=\"{0}\"]", this.GetControlNameFromId("UserRegion"));
            }
		}

		public string GridXpathSearchExpression
		{
            get
            {
                return string.Format(".//grid[@controlName=\"{0}\"]", this.GetControlNameFromId("Grid"));
            }
		}

		/// <summary>
		/// When a user region table already exists, its names are updated in place and it is copied
		/// verbatim. Otherwise a new region table with one cell is emitted; for StandardLayout that
		/// cell holds a grid wrapping an inner table with a single empty row, and any other layout
		/// type gets an empty cell.
		/// </summary>
		private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node)
		{
			// SelectSingleNode takes only the first matching table, so only that region is reused.
			node = layoutNode.SelectSingleNode(this.UserRegionXpathSearchExpression);

			if (node != null)
			{
				UpdateLayoutNames(node);

				// A standard layout must keep its grid inside the reused region; if the grid is
				// missing, generation throws with the grid name instead of producing a layout
				// without it.
				if (this.LayoutType == DynamicLayoutTypeEnum.StandardLayout && node.SelectNodes(this.GridXpathSearchExpression).Count == 0)
				{
					throw new SDPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
				}

				sb.Append(node.OuterXml);
				return;
			}

			sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("UserRegion"), null, null));

			sb.Append(SDLayoutHelper.BeginTableRow());
			sb.Append(SDLayoutHelper.BeginTableCell());

			if (this.LayoutType == DynamicLayoutTypeEnum.StandardLayout)
			{
				sb.Append(SDLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), false, null, true,
					InvisibleModeEnum.CollapseSpace, true, null,
					ShowSelectorEnum.PlatformDefault,
					SelectionTypeEnum.PlatformDefault));

				sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridInnerTable"), null, null));
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.EndTableRow());
				sb.Append(SDLayoutHelper.EndTable());
				sb.Append(SDLayoutHelper.EndGrid());
			}

			sb.Append(SDLayoutHelper.EndTableCell());
			sb.Append(SDLayoutHelper.EndTableRow());
			sb.Append(SDLayoutHelper.EndTable());
		}

		/// <summary>
		/// Maps the control and variable names recorded at the last generation to the names the
		/// nodes define now, for data, table, action and textblock elements. It does nothing when
		/// there is no UI elements child.
		/// </summary>
		private void UpdateLayoutNames(XmlNode node)
		{
			BaseDesignerNode layoutDefinitionUIElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			if (layoutDefinitionUIElementsNode == null)
				return;

			var variables = this.LastGeneratedVariables();

            // Variables
			foreach (XmlNode xmlNode2 in node.SelectNodes(".//data"))
			{
				if (xmlNode2.Attributes["attribute"] != null && xmlNode2.Attributes["attribute"].Value != null)
				{
					// Every "&" is stripped before comparing and one is prefixed when writing
					// back. For example, "&CustomerId" is compared as "CustomerId"; if the
					// Variable node that generated "CustomerId" is now named "ClientId", the
					// attribute becomes "&ClientId".
					string variableName = xmlNode2.Attributes["attribute"].Value.Replace("&", "");

					// Names absent from the last generated variables are left untouched.
					if (variables.Contains(variableName))
					{
						// Cast throws if any "//Variable" element is not a
						// LayoutDefinitionVariableNode. The first node whose generated name
						// matches wins.
						foreach (LayoutDefinitionVariableNode varNode in base.SelectElements("//Variable").Cast<LayoutDefinitionVariableNode>())
						{
							if (variableName == varNode.GetVariableNameUsedInGenerationFromId("Variable"))
							{
								xmlNode2.Attributes["attribute"].Value = "&" + varNode.GetVariableNameFromId("Variable");
								break;
							}							
						}						
					}
				}
			}

			// Tables
            foreach (XmlNode xmlNode in node.SelectNodes(".//table"))
			{
				if (xmlNode.Attributes["controlName"] != null && xmlNode.Attributes["controlName"].Value != null)
				{
					string rowsItemName = xmlNode.Attributes["controlName"].Value;

					// Attributes
					bool rowsItemsTableChanged = false;
					// Attributes groups are checked before actions groups, both through the
					// "AttributesTable" id. When both would match the same old name, the flag
					// makes the attributes group win and skips the actions lookup.
					foreach (LayoutDefinitionAttributesNode rowsItems in layoutDefinitionUIElementsNode.GetChildrenByType<LayoutDefinitionAttributesNode>())
					{
						if (rowsItems.GetControlNameUsedInGenerationFromId("AttributesTable") == rowsItemName)
						{
							xmlNode.Attributes["controlName"].Value = rowsItems.GetControlNameFromId("AttributesTable");
							rowsItemsTableChanged = true;
							break;
						}
					}

					// Actions
					if (!rowsItemsTableChanged)
					{
						foreach (LayoutDefinitionActionsNode rowsItems in layoutDefinitionUIElementsNode.GetChildrenByType<LayoutDefinitionActionsNode>())
						{
							if (rowsItems.GetControlNameUsedInGenerationFromId("AttributesTable") == rowsItemName)
							{
								xmlNode.Attributes["controlName"].Value = rowsItems.GetControlNameFromId("AttributesTable");
								break;
							}
						}
					}
				}
			}

			// Buttons
            foreach (XmlNode xmlNode in node.SelectNodes(".//action"))
            {
                if (xmlNode.Attributes["controlName"] != null && xmlNode.Attributes["controlName"].Value != null)
                {
                    string buttonName = xmlNode.Attributes["controlName"].Value;
                    // Buttons are matched through the "Action" id, and the first match wins.
                    foreach (LayoutDefinitionActionNode buttonNode in layoutDefinitionUIElementsNode.GetChildrenByType<LayoutDefinitionActionNode>())
                    {
                        if (buttonNode.GetControlNameUsedInGenerationFromId("Action") == buttonName)
                        {
                            xmlNode.Attributes["controlName"].Value = buttonNode.GetControlNameFromId("Action");
                            break;
                        }
                    }
                }
            }

            // Textblock
            foreach (XmlNode xmlNode in node.SelectNodes(".//textblock"))
            {
                if (xmlNode.Attributes["controlName"] != null && xmlNode.Attributes["controlName"].Value != null)
                {
                    string textblockName = xmlNode.Attributes["controlName"].Value;
                    foreach (LayoutDefinitionTextblockNode textblockNode in layoutDefinitionUIElementsNode.GetChildrenByType<LayoutDefinitionTextblockNode>())
                    {
                        if (textblockNode.GetControlNameUsedInGenerationFromId("Textblock") == textblockName)
                        {
                            xmlNode.Attributes["controlName"].Value = textblockNode.GetControlNameFromId("Textblock");
                            break;
                        }
                    }
                }
            }
		}
		#endregion

		#region IVariablesGenerator Members

		#region Public methods

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			return Enumerable.Empty<FormVariable>();
		}

		#endregion
		#endregion

		#region IMethodsGenerator Members

		#region Public methods

		/// <summary>
		/// Refresh, Start and ClientStart always get a placeholder comment as their body. Load gets
		/// one only for StandardLayout and null otherwise. Any other id is deferred to the base
		/// implementation.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string methodName = method.InternalId;

			if (methodName == "Refresh")
				return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
            else if (methodName == "Start" || methodName == "ClientStart")
                return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
            else if (methodName == "Load")
            {
                if (this.LayoutType == DynamicLayoutTypeEnum.StandardLayout)
                {
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete this comment", method.MethodType);
                }

                return null;
            }

            return base.GetMethod(method);
		}

        /// <summary>
        /// Parses the virtual events source into fragments and lets the base map them to method
        /// definitions. Returns the source of the first method whose InternalId equals eventId, or
        /// null when none matches.
        /// </summary>
        internal string GetStandardEventNameSourceFromId(string eventId)
        {
            // Retrieve the event from the events source
            BaseCollection<CodeFragment> sources = CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<VirtualEventsPart>().Source);
            Dictionary<MethodDefAttribute, MethodCode> sourcesByMethods = base.GetEventsPartGeneratedEvents(sources);
            MethodDefAttribute method = sourcesByMethods.Keys.FirstOrDefault(delegate(MethodDefAttribute def)
            {
                return def.InternalId == eventId;
            });
            if (method == null)
                return null;

            return sourcesByMethods[method].Source;
        }

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion

		#endregion

		#region ISDRootLayoutGenerator Members

		/// <summary>
		/// Returns the InternalName of each child of the UI elements node, in child order; this
		/// throws if that child is missing.
		/// </summary>
		public override List<string> GetCustomizableContentFields()
		{
			List<string> customizableLayoutContentFieldNames = new List<string>();
			foreach (BaseDesignerNode node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				customizableLayoutContentFieldNames.Add(node.InternalName);
			}
			return customizableLayoutContentFieldNames;
		}

		#endregion

		#region Private methods

		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			// Returns null when no event node has that MethodName. Unlike
			// GetLayoutDefinitionEventNodes, this does not guard against a missing events node.
			LayoutDefinitionEventNode layoutDefinitionEventNode = this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;

			return layoutDefinitionEventNode;
		}

		internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode layoutDefinitionEventsNode = this.GetChildByType<LayoutDefinitionEventsNode>();

			if (layoutDefinitionEventsNode == null)
				return Enumerable.Empty<LayoutDefinitionEventNode>();

			// The result is lazy, so it reflects the children present at enumeration time rather
			// than at call time.
			return layoutDefinitionEventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20787;
		}
	}
}

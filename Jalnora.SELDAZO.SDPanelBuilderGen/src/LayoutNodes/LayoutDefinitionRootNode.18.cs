/*
 * Builds the layout XML for a dynamic SD panel designer root node, and supplies its default
 * values, validation, template method code and event lookups. GetLayout serializes the panel
 * element under a new detail root and rewrites every layout element into a root table with two
 * rows. The first row holds the user region, either kept from the existing XML with its names
 * refreshed, or built fresh with a grid when the layout type is Grid. The second row holds an
 * unused items section that each dynamic child of the UI elements node fills in. The first row
 * must be built first, because the user region it finds is the container handed to the children
 * for the second row.
 */
using System;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Framework.Diagnostics;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Visitors;
using LanviRa.Resources;
using System.Linq;
using System.Collections;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	/// <summary>
	/// The ids in these ControlDef attributes are the ones passed to GetControlNameFromId below;
	/// two of their name templates include {InternalName}.
	/// </summary>
	[NodeDefinition("SDPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, SDFlexibleLayout", typeof(Resources),
		CaptionProperties = "Title", InternalNameVisible = false)]
	[MethodDef("Start", MethodType_Enum.BodyBeginning, MethodVisibilityType_Enum.APRIVATE)]
	[MethodDef("Load", MethodType_Enum.BodyBeginning, MethodVisibilityType_Enum.APRIVATE)]
	[MethodDef("Refresh", MethodType_Enum.BodyBeginning, MethodVisibilityType_Enum.APRIVATE)]
	[MethodDef("ClientStart", MethodType_Enum.BodyBeginning, MethodVisibilityType_Enum.APRIVATE)]
	[ControlDef(@"UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Layout, @"UnusedItemsSection")]
	[ControlDef(@"UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.Layout, @"UserRegion")]
	[ControlDef(@"RootTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Layout, @"RootTable_{InternalName}")]
	[ControlDef(@"GridInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Layout, @"GridInnerTable_{InternalName}")]
	[ControlDef(@"Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.Layout, @"Grid")]
	internal class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, IVariablesGenerator, INodeGetDefaultValue, IMethodsGenerator, ISDRootLayoutGenerator
	{
		/// <summary>
		/// A null or empty Title falls back to the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(Title))
					return base.InternalCaption;

				return Title;
			}
		}

		/// <summary>
		/// Only the base resolver is tried, so this method never returns false. Any property the
		/// base cannot supply throws SDPanelDesignerException naming the property and this node's
		/// path.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Validation fails when the UI elements child is missing, because the unused items section
		/// and GetCustomizableContentFields read that child.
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
		/// Casts the designer part's object to SDPanel and serializes its panel element in the
		/// internal format into a new document whose root is a detail element.
		/// </summary>
		private XmlDocument GetAbstractXML()
		{
			SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;
			XmlDocument detailDocument = new XmlDocument();
			XmlElement detailNode = (XmlElement)detailDocument.CreateElement("detail");

			sdPanel.PatternPart.PanelElement.ToXml(detailNode, Jalnora.Packages.Patterns.Objects.SerializationFormat.Internal);
			detailDocument.AppendChild(detailNode);

			return detailDocument;
		}

		/// <summary>
		/// As a side effect, this also copies Title into the panel's description property. Only the
		/// children of the detail root are returned, without the wrapping detail tag.
		/// </summary>
		public string GetLayout()
		{
			XmlDocument layout = GetAbstractXML();

			(this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);

			// Every layout element at any depth is rebuilt in place.
			foreach (XmlNode node in layout.SelectNodes(@"//layout"))
			{
				UpdateLayoutContent(node);
			}

			return layout.DocumentElement.InnerXml;
		}

		/// <summary>
		/// Replaces the whole content of one layout element. The old inner XML is read by
		/// AppendDynamicLayoutContent before being overwritten at the end, which is how a
		/// user-edited region survives regeneration.
		/// </summary>
		private void UpdateLayoutContent(XmlNode layoutNode)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId(@"RootTable")));
			sb.Append(SDLayoutHelper.BeginTableRow());
			sb.Append(SDLayoutHelper.BeginTableCell());

			XmlNode dynamicSectionContainer;
			AppendDynamicLayoutContent(sb, layoutNode, out dynamicSectionContainer);

			sb.Append(SDLayoutHelper.EndTableCell());
			sb.Append(SDLayoutHelper.EndTableRow());
			sb.Append(SDLayoutHelper.BeginTableRow());
			sb.Append(SDLayoutHelper.BeginTableCell());

			// This step needs the container set by AppendDynamicLayoutContent, which is null when
			// the user region was built fresh.
			AppendUnusedControlsContent(sb, dynamicSectionContainer);

			sb.Append(SDLayoutHelper.EndTableCell());
			sb.Append(SDLayoutHelper.EndTableRow());
			sb.Append(SDLayoutHelper.EndTable());

			((XmlElement)layoutNode).InnerXml = sb.ToString();
		}

		/// <summary>
		/// Opens a visible, enabled table that collapses its space when hidden, with a single row.
		/// Each UI elements child implementing IDynamicLayoutDefinitionNode appends its own content
		/// into that row, in child order.
		/// </summary>
		private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer)
		{
			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId(@"UnusedItemsSection"), visible:true, invisibleMode:InvisibleModeEnum.CollapseSpace, enabled:true));
			sb.Append(SDLayoutHelper.BeginTableRow());
			foreach (IDynamicLayoutDefinitionNode child in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
			{
				child.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);
			}
			sb.Append(SDLayoutHelper.EndTableRow());
			sb.Append(SDLayoutHelper.EndTable());
		}

		public string UserRegionXpathSearchExpression { get { return string.Format(@".//table[@controlName=""{0}""]", GetControlNameFromId(@"UserRegion")); } }
		public string GridXpathSearchExpression { get { return string.Format(@".//grid[@controlName=""{0}""]", GetControlNameFromId(@"Grid")); } }

		/// <summary>
		/// When the layout already has a user region, its names are refreshed and its XML is copied
		/// as is. Otherwise an empty region is built. node returns the found region, or null in the
		/// second case.
		/// </summary>
		private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node)
		{
			node = layoutNode.SelectSingleNode(UserRegionXpathSearchExpression);
			if (node != null)
			{
				UpdateLayoutNames(node);

				// A kept user region in a Grid layout must still contain the grid control, or
				// generation stops with an exception naming it.
				if (LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
					throw new SDPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId(@"Grid")));

				sb.Append(node.OuterXml);
			}
			else
			{
				sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId(@"UserRegion")));
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());

				// A fresh Grid layout gets a grid holding one table with one empty row; other
				// layout types leave the region cell empty.
				if (LayoutType == DynamicLayoutTypeEnum.Grid)
				{
					sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId(@"Grid"), false, null, true, InvisibleModeEnum.CollapseSpace, true, null, ShowSelectorEnum.PlatformDefault, SelectionTypeEnum.PlatformDefault));
					sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId(@"GridInnerTable")));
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
		/// Maps each name recorded for the last generation (the UsedInGeneration values) to the
		/// node's current name. Textblocks match textblock nodes, data attributes match variable
		/// nodes, tables match attributes nodes and then actions nodes, and actions match action
		/// nodes. The first match wins, and unmatched names stay unchanged. Nothing happens without
		/// a UI elements child.
		/// </summary>
		private void UpdateLayoutNames(XmlNode node)
		{
			LayoutDefinitionUIElementsNode uiNode = GetChildByType<LayoutDefinitionUIElementsNode>();

			if (uiNode != null)
			{
				foreach (XmlNode control in node.SelectNodes(@"//textblock"))
				{
					if (control.Attributes[@"controlName"] != null && control.Attributes[@"controlName"].Value != null)
					{
						string controlName = control.Attributes[@"controlName"].Value;
						foreach (LayoutDefinitionTextblockNode variable in uiNode.GetChildrenByType<LayoutDefinitionTextblockNode>())
						{
							if (controlName == variable.GetControlNameUsedInGenerationFromId(@"Textblock"))
							{
								control.Attributes[@"controlName"].Value = variable.GetControlNameFromId(@"Textblock");
								break;
							}
						}
					}
				}

				// Only data elements bound to one of these variables are renamed.
				List<string> lastGeneratedVariables = LastGeneratedVariables();

				foreach (XmlNode control in node.SelectNodes(@"//data"))
				{
					// All ampersands are removed for comparison, and one leading & is restored on
					// rename, so &Price compares as Price and becomes &NewName.
					string dataForAssignVariable = control.Attributes[@"attribute"].Value.Replace(@"&", @"");
					if (lastGeneratedVariables.Contains(dataForAssignVariable))
					{
						// Variable nodes come from selecting //Variable elements rather than from
						// the UI elements node's children.
						foreach (LayoutDefinitionVariableNode variable in SelectElements(@"//Variable"))
						{
							if (dataForAssignVariable == variable.GetVariableNameUsedInGenerationFromId(@"Variable"))
							{
								control.Attributes[@"attribute"].Value = @"&" + variable.GetVariableNameFromId(@"Variable");
								break;
							}
						}
					}
				}

				foreach (XmlNode control in node.SelectNodes(@"//table"))
				{
					if (control.Attributes[@"controlName"] != null && control.Attributes[@"controlName"].Value != null)
					{
						string controlName = control.Attributes[@"controlName"].Value;
						// An actions node is tried only when no attributes node matched the same
						// name.
						bool found = false;

						foreach (LayoutDefinitionAttributesNode variable in uiNode.GetChildrenByType<LayoutDefinitionAttributesNode>())
						{
							if (controlName == variable.GetControlNameUsedInGenerationFromId(@"AttributesTable"))
							{
								control.Attributes[@"controlName"].Value = variable.GetControlNameFromId(@"AttributesTable");
								found = true;
								break;
							}
						}

						if (!found)
						{
							foreach (LayoutDefinitionActionsNode variable in uiNode.GetChildrenByType<LayoutDefinitionActionsNode>())
							{
								if (controlName == variable.GetControlNameUsedInGenerationFromId(@"AttributesTable"))
								{
									control.Attributes[@"controlName"].Value = variable.GetControlNameFromId(@"AttributesTable");
									break;
								}
							}
						}
					}
				}

				foreach (XmlNode control in node.SelectNodes(@"//action"))
				{
					if (control.Attributes[@"controlName"] != null && control.Attributes[@"controlName"].Value != null)
					{
						string controlName = control.Attributes[@"controlName"].Value;
						foreach (LayoutDefinitionActionNode variable in uiNode.GetChildrenByType<LayoutDefinitionActionNode>())
						{
							if (controlName == variable.GetControlNameUsedInGenerationFromId(@"Action"))
							{
								control.Attributes[@"controlName"].Value = variable.GetControlNameFromId(@"Action");
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Contributes no variables.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			return Enumerable.Empty<FormVariable>();
		}

		/// <summary>
		/// Start, ClientStart and Refresh always get a placeholder comment naming the method type.
		/// Load gets one only in Grid layouts and null otherwise, and any other id is handled by
		/// the base class.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string id = method.InternalId;

			if (id == @"Start")
				return string.Format(@"// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);

			if (id == @"ClientStart")
				return string.Format(@"// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);

			if (id == @"Refresh")
				return string.Format(@"// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);

			if (id == @"Load")
			{
				if (LayoutType == DynamicLayoutTypeEnum.Grid)
					return string.Format(@"// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete this comment", method.MethodType);

				return null;
			}

			return base.GetMethod(method);
		}

		/// <summary>
		/// Parses the panel's virtual events source and lets the base class pair the parsed events
		/// with method definitions. It returns the source paired with the first definition whose
		/// InternalId equals eventId, or null when none does.
		/// </summary>
		internal string GetStandardEventNameSourceFromId(string eventId)
		{
			var events = FormDesignerPart.KBObject.Parts.Get<GarmeLin.WorkWithDevices.Parts.VirtualEventsPart>().Source;

			var parseEvents = CodeFragment.GetParsedEventLines(events);

			var dictionary = base.GetEventsPartGeneratedEvents(parseEvents);
	
			MethodDefAttribute method = dictionary.Keys.FirstOrDefault(def => def.InternalId == eventId);

			if (method != null)
			{
				return dictionary[method].Source;
			}

			return null;
		}

		/// <summary>
		/// No parameters are generated for any method.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// User parameters are never kept.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		/// <summary>
		/// Lists the internal name of every direct child of the UI elements node, in child order,
		/// including children that are not dynamic layout nodes.
		/// </summary>
		public override List<string> GetCustomizableContentFields()
		{
			List<string> toReturn = new List<string>();

			var root = this.GetChildByType<LayoutDefinitionUIElementsNode>();

			foreach (var element in root.Children)
			{
				toReturn.Add(element.InternalName);
			}

			return toReturn;
		}

		/// <summary>
		/// Returns the first event child whose MethodName matches exactly, or null when none
		/// matches.
		/// </summary>
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		/// <summary>
		/// A missing events child yields an empty sequence. Otherwise the Where/Select result is
		/// lazy, so the children are read only when it is enumerated.
		/// </summary>
		internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
            var eventNode = GetChildByType<LayoutDefinitionEventsNode>();

            if (eventNode == null)
            {
                return Enumerable.Empty<LayoutDefinitionEventNode>();
            }

            return eventNode.Children
                .Where(n => n is LayoutDefinitionEventNode)
                .Select(n => n as LayoutDefinitionEventNode);
		}

        /// <summary>
        /// Returns a fixed help page id.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20787;
        }
    }
}

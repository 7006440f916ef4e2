/*
 * Builds a filters section for a panel designer. It provides a visualization mode and responsive
 * sizes, with defaults and visibility chosen from the child count and the mode, and it validates
 * the filter children against the panel's rules. Layout XML is built by cloning template tables
 * out of the supplied layout root and filling them with the generated filters table, dispatched on
 * the mode. Event generators emit Composite bodies that show, close or refresh the filters. Show
 * copies each FilterVariable into its TempFilterVariable, and on-demand refresh copies it back, so
 * close and modal tap leave the filter variables as they were. Control and event names come from
 * the Id-based lookups, matching the attribute templates below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using GarmeLin.WorkWithDevices.Objects;
using System.Xml;

using Jalnora.SELDAZO.SDPanelBuilderGen.Dialogs;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Architecture.Common.Events;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Packaging;


using WPS = GarmeLin.WorkWithDevices.Parts;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The ControlDef and MethodDef attributes declare the logical ids used below, such as
	// "ModalBackground" and "RefreshFilters", each with a name template containing {InternalName}.
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons)
		,
		InternalNameVisible = false
	)]
	[ControlDef("ModalBackground", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.Logic, "ModalBackground_{InternalName}", false)]
	[MethodDef("ModalTap", MethodType_Enum.Composite, MethodVisibilityType_Enum.Logic, "ModalBackground_{InternalName}.Tap", false)]
	[MethodDef("RefreshFilters", MethodType_Enum.Composite, MethodVisibilityType_Enum.Logic, @"'E_RefreshFilters_{InternalName}'", false)]
	[ControlDef("GridFilterInner", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.Logic, "GridFilterInner_{InternalName}", false)]
	[ControlDef("ShowFilters", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.Logic, "ShowFilters_{InternalName}", false)]
	[MethodDef("CloseFilters", MethodType_Enum.Composite, MethodVisibilityType_Enum.Logic, @"'E_CloseFilters_{InternalName}'", false)]
	[MethodDef("ShowFilters", MethodType_Enum.Composite, MethodVisibilityType_Enum.Logic, @"'E_ShowFilters_{InternalName}'", false)]
	[ControlDef("FiltersContainerTable", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.Logic, "FiltersContainerTable_{InternalName}", false)]
	[ControlDef("RefeshFilters", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.Logic, "RefeshFilters_{InternalName}", false)]
	[ControlDef("CloseFilters", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.Logic, "CloseFilters_{InternalName}", false)]
	[ControlDef("FiltersTable", ControlType_Enum.ReadOnly, ControlVisibilityType_Enum.Logic, "FiltersTable_{InternalName}", false)]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		#region Properties

		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		[NodePropertyDefinitionAttribute]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>(); }
			set { SetPropertyValue(value); }
		}
		[BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[NodePropertyDefinitionAttribute]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>(); }
			set { SetPropertyValue(value); }
		}

		// Only ResponsiveSizes depends on state: it is hidden in Native mode. Every other property
		// name is reported visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes")
			{
				return VisualizationMode != VisualizationModeEnum.Native;
			}

			return true;
		}

		// Returns true only when a default was produced, so property names other than the two
		// handled yield false with a null value.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{

			if (propertyName == "VisualizationMode")
			{
				// Zero or one child uses the single-filter setting as is. Two or more children
				// parse the multiple-filter setting by enum member name, and Enum.Parse throws if
				// that string names no member.
				if (this.Children.Count < 2)
				{
					value = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
				}
				else
				{
					value = Enum.Parse(typeof(VisualizationModeEnum), this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
				}
			}
			else if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
			{
				value = null;
			}

			return (value != null);

		}

		// The rules check only raises a warning and does not fail validation. Only several
		// children in Native mode returns false.
		protected override bool InternalValidateData(OutputMessages output)
		{

			if (this.VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
			{
				SDPanel panel = this.FormDesignerPart.KBObject as SDPanel;
				string rules = panel.Parts.Get<WPS.VirtualRulesPart>().Source.ToUpperInvariant();
				// Each child's filter variable, prefixed with "&" and upper-cased, must occur
				// somewhere in the upper-cased rules source. For example, a variable "Country" is
				// satisfied by any occurrence of "&COUNTRY". This is a substring search, so a
				// longer name with the same prefix also satisfies it.
				bool anyFilterWithOutRules = rules == null || this.Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpperInvariant()));
				if (anyFilterWithOutRules)
				{
					output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, 
						MessageLevel.Warning, new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20773", Messages.MoreInformation)));
				}

			}
			// Native mode allows at most one filter child.
			if (this.Children.Count > 1 && (this.VisualizationMode == VisualizationModeEnum.Native))
			{
				output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, 
					MessageLevel.Error, new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20774", Messages.MoreInformation)));
				return false;
			}

			return true;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Native rendering has no layout here, so it throws. An enum value outside the three
			// handled cases also throws.
			switch (this.VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
				case VisualizationModeEnum.FixedPosition:
					return GetLayoutForOnTopFilters(s, layoutRoot);
				case VisualizationModeEnum.OnDemand:
					return GetLayoutForOnDemandFilters(s, layoutRoot);
				default:
					throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
			}
		}

		// Wraps two sibling canvas items in a <dummy> element so the result has a single root. The
		// first item holds the filters container and the second holds the full-screen modal
		// background.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder layoutSb = new StringBuilder();
			layoutSb.Append("<dummy>");
			XmlDocument newNode = new XmlDocument();
			newNode.LoadXml(this.GetLayoutForOnDemandFiltersTable(s, layoutRoot));
			int topNodeCanvasHeight = 0;
			bool height = true;
			Regex heightRegex = new Regex(@"(\d+)dip");

			// Sums the "NNdip" row heights of the generated container's top-level rows. For
			// example, rows of "40dip" and "60dip" give 100. The first row with no rowHeight or no
			// digits-plus-dip value (such as "50%") clears the flag and stops the sum, so no
			// partial height is used.
			foreach (XmlNode child in newNode.SelectNodes("./table/row"))
			{
				string gcHeight = child.Attributes["rowHeight"] == null ? null : child.Attributes["rowHeight"].Value;
				if (gcHeight != null && heightRegex.IsMatch(gcHeight))
				{
					topNodeCanvasHeight += int.Parse(heightRegex.Matches(gcHeight)[0].Groups[1].Value);
				}
				else
				{
					height = false;
					break;
				}
			}

			GetCanvasItemSize(height, topNodeCanvasHeight, layoutRoot, out var left, out var width, out var right, out var top, out var canvasHeight, out var bottom, out var zOrder);

			layoutSb.Append(Helpers.SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
			layoutSb.Append(newNode.OuterXml);
			layoutSb.Append(Helpers.SDLayoutHelper.EndCanvasItem());
			// The background covers the whole area (zero margins, 100% width and height) at
			// z-order 2. When the template gives no zOrder, the filters item gets 3 and sits above
			// it. The show, close, tap and refresh events toggle this table's visibility.
			layoutSb.Append(Helpers.SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			layoutSb.Append(Helpers.SDLayoutHelper.BeginTable(this.GetControlNameFromId("ModalBackground"),
				new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()),
				false, InvisibleModeEnum.CollapseSpace, true, null));
			layoutSb.Append(Helpers.SDLayoutHelper.EndTable());
			layoutSb.Append(Helpers.SDLayoutHelper.EndCanvasItem());
			layoutSb.Append("</dummy>");
			return layoutSb.ToString();
		}

		// Reads the user position attributes from the parent of the OnDemandFiltersContainerTable
		// template table. Each value is copied verbatim, or is null when the attribute is absent.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{

			XmlNode generatedRoot =
								layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", "OnDemandFiltersContainerTable")).ParentNode;

			var userHeight = (generatedRoot.Attributes["userHeight"] == null ? null : generatedRoot.Attributes["userHeight"].Value as string);

			if (userHeight == null)
			{
				canvasHeight = null;
			}
			else
			{

				if (userHeight.Contains("%"))
				{
					canvasHeight = userHeight;
				}
				else
				{
					// Only the exact value "0dip" is replaced: with the computed sum, giving e.g.
					// "100dip", or with "100%" when the sum could not be computed. Percentages and
					// every other value pass through unchanged.
					if (userHeight == "0dip")
					{
						canvasHeight = (heightAssigned ? string.Format("{0}dip", height) : "100%");

					}
					else
					{
						if (userHeight.Contains("dip"))
						{

							canvasHeight = userHeight;

						}
						else
						{
							canvasHeight = userHeight;
						}


					}

				}
			}

			left = (generatedRoot.Attributes["userLeft"] == null ? null : generatedRoot.Attributes["userLeft"].Value as string);
			width = (generatedRoot.Attributes["userWidth"] == null ? null : generatedRoot.Attributes["userWidth"].Value as string);
			right = (generatedRoot.Attributes["userRight"] == null ? null : generatedRoot.Attributes["userRight"].Value as string);
			top = (generatedRoot.Attributes["userTop"] == null ? null : generatedRoot.Attributes["userTop"].Value as string);
			bottom = (generatedRoot.Attributes["userBottom"] == null ? null : generatedRoot.Attributes["userBottom"].Value as string);
			if (generatedRoot.Attributes["zOrder"] == null)
			{
				zOrder = 3;
			}
			else
			{
				// int.Parse throws a FormatException if the template's zOrder is not an integer.
				zOrder = int.Parse((generatedRoot.Attributes["zOrder"].Value as string));
			}
		}

		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{

			// Clone deep-copies the template, so the caller's layoutRoot is not modified. Renaming
			// the container to this node's FiltersContainerTable name is what lets the generated
			// events toggle its Visible property.
			XmlNode generatedRoot = ((XmlNode)layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", "OnDemandFiltersContainerTable"))).Clone();
			generatedRoot.Attributes["controlName"].Value =
				this.GetControlNameFromId("FiltersContainerTable");
			XmlNode innerTable = (XmlNode)generatedRoot.SelectSingleNode(
				string.Format(@".//table[@controlName=""{0}""]",
					"OnDemandFiltersInnerTable")).ParentNode;

			// Replaces everything under the inner template table's parent with the generated
			// filters table, so the template's inner table itself is discarded.
			innerTable.InnerXml =
				SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this,
					this.GetControlNameFromId("FiltersTable"), null,
					(this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());

			// Copies the generated content's height onto the rowHeight of the element two levels
			// above the template's inner table.
			if (innerTable.FirstChild.Attributes["height"] != null && innerTable.FirstChild.Attributes["height"].Value != null)
			{
				SDLayoutHelper.SetProperty(innerTable.ParentNode, "rowHeight", innerTable.FirstChild.Attributes["height"].Value);

			}
			XmlNode searchActionNode = (XmlNode)generatedRoot.SelectSingleNode(
				string.Format(@".//action[@controlName=""{0}""]",
					"OnDemandFiltersSearchButton"));

			// Wires the search button to the RefreshFilters event, and gives it an empty caption
			// when the template defines none. The close button is wired to CloseFilters the same
			// way.
			SDLayoutHelper.SetProperty(searchActionNode, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
			if (searchActionNode.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(searchActionNode, "caption", "");
			}
			XmlNode closeActionNode = (XmlNode)generatedRoot.SelectSingleNode(
				string.Format(@".//action[@controlName=""{0}""]",
					"OnDemandFiltersCloseButton"));

			SDLayoutHelper.SetProperty(closeActionNode, "onClickEvent", this.GetEventNameFromId("CloseFilters"));

			if (closeActionNode.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(closeActionNode, "caption", "");
			}
			return generatedRoot.OuterXml;
		}


		// Unlike on-demand mode, there is no canvas, no modal background and no close button. The
		// cloned container also keeps its template controlName and is not renamed.
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode generatedRoot = ((XmlNode)layoutRoot.SelectSingleNode(
					string.Format(@".//table[@controlName=""{0}""]",
					"TopFiltersContainerTable"))).Clone();
			XmlNode innerTable = (XmlNode)generatedRoot.SelectSingleNode(
				string.Format(@".//table[@controlName=""{0}""]",
					"TopFiltersInnerTable")).ParentNode;

			innerTable.InnerXml =
				SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this,
					this.GetControlNameFromId("FiltersTable"), null,
					(this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());


			XmlNode searchActionNode = (XmlNode)generatedRoot.SelectSingleNode(
				string.Format(@".//action[@controlName=""{0}""]",
					"TopFiltersSearchButton"));

			SDLayoutHelper.SetProperty(searchActionNode, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));

			return generatedRoot.OuterXml;
		}


		public string[][] GetRowsCells()
		{
			return Helpers.SDLayoutHelper.GetRowsCells(this);
		}

		#endregion

		#region Method Generator

		// Returns null for any mode but OnDemand. The body matches CloseFilters: both tables are
		// hidden and the filter variables are not touched, so edits made to the temporary
		// variables are dropped.
		[BaseDesignerNodeMethodImplementerAttribute("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (this.VisualizationMode != VisualizationModeEnum.OnDemand)
			{
				return null;
			}
			StringBuilder eventBody = new StringBuilder();
			eventBody.AppendLine("Composite");
			eventBody.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
			eventBody.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
			eventBody.AppendLine("EndComposite");
			return eventBody.ToString();
		}

		// Before the panel is shown, each FilterNode child's current filter value is snapshotted
		// into its temporary variable, as lines of the form "&temp = &filter". Edits made in the
		// panel then affect only the temporary copies.
		[BaseDesignerNodeMethodImplementerAttribute("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			if (this.VisualizationMode != VisualizationModeEnum.OnDemand)
			{
				return null;
			}
			StringBuilder eventBody = new StringBuilder();
			eventBody.AppendLine("Composite");
			// Only children of type FilterNode are enumerated, in child order. Other child types
			// contribute no lines.
			using (IEnumerator<FilterNode> filterNodesEnumerator = this.GetChildrenByType<FilterNode>().GetEnumerator())
			{
				while (filterNodesEnumerator.MoveNext())
				{
					FilterNode filterNode = filterNodesEnumerator.Current;
					eventBody.AppendLine("&" + filterNode.GetVariableNameFromId("TempFilterVariable") + " = &" + filterNode.GetVariableNameFromId("FilterVariable"));
				}
			}

			eventBody.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("ModalBackground")));
			eventBody.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("FiltersContainerTable")));
			eventBody.AppendLine("EndComposite");
			return eventBody.ToString();
		}

		[BaseDesignerNodeMethodImplementerAttribute("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			if (this.VisualizationMode != VisualizationModeEnum.OnDemand)
			{
				return null;
			}
			StringBuilder eventBody = new StringBuilder();
			eventBody.AppendLine("Composite");
			eventBody.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
			eventBody.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
			eventBody.AppendLine("EndComposite");

			return eventBody.ToString();
		}

		// Returns null in Native mode. FixedPosition emits only Refresh inside the Composite
		// block. OnDemand first hides both tables and copies each temporary value back into its
		// filter variable. That copy must come before Refresh so the refresh sees the new values.
		[BaseDesignerNodeMethodImplementerAttribute("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.Native)
			{
				return null;
			}
			StringBuilder refreshsb = new StringBuilder();

			refreshsb.AppendLine("Composite");
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				refreshsb.AppendLine(this.GetControlNameFromId("ModalBackground") + ".Visible = False");
				refreshsb.AppendLine(this.GetControlNameFromId("FiltersContainerTable") + ".Visible = False");

				using (IEnumerator<FilterNode> filterNodesEnumerator = this.GetChildrenByType<FilterNode>().GetEnumerator())
				{
					while (filterNodesEnumerator.MoveNext())
					{
						FilterNode filterNode = filterNodesEnumerator.Current;
						refreshsb.AppendLine("&" + filterNode.GetVariableNameFromId("FilterVariable") + " = &" +
											 filterNode.GetVariableNameFromId("TempFilterVariable"));
					}
				}
			}

			refreshsb.AppendLine("Refresh");
			refreshsb.AppendLine("EndComposite");
			return refreshsb.ToString();
		}
		#endregion

		#region IMethodsGenerator

		// No parameters are generated for any method, and user-entered parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{

			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// Help Page Id
		/// </summary>
		/// <returns>the help page id</returns>
		public override int GetHelpPageId()
		{
			return 20000;
		}
		#endregion
	}
}

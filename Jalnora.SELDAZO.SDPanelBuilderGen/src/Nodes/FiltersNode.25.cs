/*
 * Builds the designer node for a panel's filter section and turns it into layout XML, validation
 * messages and event code. VisualizationMode drives all three. It decides which properties are
 * shown, whether a layout can be built and which events emit code. Layout generation clones
 * template tables found under layoutRoot and fills their inner table with the generated filter
 * table. In OnDemand mode the event methods work as a set: ShowFilters copies each filter variable
 * into a temporary one, RefreshFilters copies the temporaries back before refreshing, and
 * CloseFilters and ModalTap only hide the panel, so unsaved edits are dropped.
 */
#region Usings

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.AttributesReferences;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Packages.Patterns.Layout;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;

#endregion

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The control and event ids declared here are the ones the layout and event methods look up
	// through GetControlNameFromId and GetEventNameFromId, so renaming an id here also means
	// changing those calls.
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	[MethodDef("RefreshFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'E_RefreshFilters_{InternalName}'")]
	[MethodDef("ShowFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'E_ShowFilters_{InternalName}'")]
	[MethodDef("CloseFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'E_CloseFilters_{InternalName}'")]
	[MethodDef("ModalTap", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "ModalBackground_{InternalName}.Tap")]
	[ControlDef("CloseFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.External, "CloseFilters_{InternalName}")]
	[ControlDef("FiltersTable", ControlType_Enum.Table, ControlVisibilityType_Enum.External, "FiltersTable_{InternalName}")]
	[ControlDef("ShowFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.External, "ShowFilters_{InternalName}")]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.External, "FiltersContainerTable_{InternalName}")]
	[ControlDef("RefeshFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.External, "RefeshFilters_{InternalName}")]
	[ControlDef("ModalBackground", ControlType_Enum.Table, ControlVisibilityType_Enum.External, "ModalBackground_{InternalName}")]
	[ControlDef("GridFilterInner", ControlType_Enum.Table, ControlVisibilityType_Enum.External, "GridFilterInner_{InternalName}")]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		#region Properties

		// Stored in the node's property bag. IsVisibleProperty hides it in Native mode, and
		// GetDefaultValue supplies its default.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get	{ return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set	{ SetPropertyValue("ResponsiveSizes", value); }
		}

		// Selects the layout branch in GetLayout, which checks InternalValidateData applies, and
		// which Generate methods return code rather than null.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { SetPropertyValue("VisualizationMode", value); }
		}

		#endregion

		#region INodeIsVisibleProperty

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// ResponsiveSizes is the only property this can hide, and only while the mode is
			// Native. Every other property name stays visible.
			return !(propertyName == "ResponsiveSizes" && VisualizationMode == VisualizationModeEnum.Native);
		}

		#endregion

		#region INodeGetDefaultValue

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "VisualizationMode")
			{
				// The default depends on the child count. With two or more children the
				// multiple-filter setting is used, parsed into VisualizationModeEnum from its
				// string form. With zero or one child the single-filter setting is used as is. For
				// example, three filters take MultipleFilterDefaultVisualization.
				value = (this).Children.Count >= 2
							? Enum.Parse(typeof(VisualizationModeEnum), ((SDPanelDesignerSettings)((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization.ToString())
							: (object)(((SDPanelDesignerSettings)((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization);
			}
			else if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
			{
				value = null;
			}
			// A property name not handled above leaves value null, so the method reports that no
			// default exists.
			return value != null;
		}

		#endregion

		#region Events

		protected override bool InternalValidateData(OutputMessages output)
		{
			// In non-native modes each child's filter variable must appear in the rules source as
			// "&NAME". Both sides are upper-cased, so the match ignores case. A missing variable
			// gives only a warning, and validation still passes.
			if (VisualizationMode != VisualizationModeEnum.Native && base.Children.Count > 0)
			{
				var sdPanel = (this.FormDesignerPart as FormDesignerPart).KBObject as SDPanel;
				string rules = sdPanel.Parts.Get<VirtualRulesPart>().Source.ToUpper();
				if (rules == null || base.Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
				{
					output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning, new UrlPosition("http://docs.example/servlet/hwikibypageid?20773", Messages.MoreInformation)));
				}
			}
			// Native mode supports at most one child. Two or more produce an error, and validation
			// fails.
			if (VisualizationMode == VisualizationModeEnum.Native && base.Children.Count > 1)
			{
				output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error, new UrlPosition("http://docs.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
				return false;
			}
			return true;
		}

		#endregion

		#region ISDLayoutGenerator

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Native mode cannot produce layout XML and throws. FixedPosition and OnDemand each
			// have their own builder, and any other enum value throws.
			switch (VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
				case VisualizationModeEnum.FixedPosition:
					return GetLayoutForOnTopFilters(s, layoutRoot);
				case VisualizationModeEnum.OnDemand:
					return GetLayoutForOnDemandFilters(s, layoutRoot);
			}
			throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
		}

		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			// The wrapper element gives the two sibling canvas items (filter panel and modal
			// background) a single root, so the result is one XML string.
			var sb = new StringBuilder();
			sb.Append("<dummy>");
			var headerDoc = new XmlDocument();
			headerDoc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));
			// Sums the row heights of the generated container. For example, rows of "40dip" and
			// "60dip" give 100. If any row lacks rowHeight or has no digits followed by "dip",
			// heightAssigned becomes false and summing stops.
			int height = 0;
			bool heightAssigned = true;
			var widthRegEx = new Regex(@"(\d+)dip");
			foreach (XmlNode row in headerDoc.SelectNodes("./table/row"))
			{
				string rowHeight = row.Attributes["rowHeight"]?.Value;
				if (rowHeight == null || !widthRegEx.IsMatch(rowHeight))
				{
					heightAssigned = false;
					break;
				}
				height += int.Parse(widthRegEx.Matches(rowHeight)[0].Groups[1].Value);
			}
			string left;
			string width;
			string right;
			string top;
			string canvasHeight;
			string bottom;
			int zOrder;
			// Positions the filter panel's canvas item from the attributes of the template
			// container's parent.
			GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);
			sb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
			sb.Append(headerDoc.OuterXml);
			sb.Append(SDLayoutHelper.EndCanvasItem());
			// Adds a second, full-size canvas item at zOrder 2 that holds the modal background
			// table, styled with the settings' ModalBackgroundClass. The tap and show/hide events
			// toggle this table.
			sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(((FormDesignerPart)this.FormDesignerPart).Model, ((SDPanelDesignerSettings)((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>()).ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
			sb.Append(SDLayoutHelper.EndTable());
			sb.Append(SDLayoutHelper.EndCanvasItem());
			sb.Append("</dummy>");
			return sb.ToString();
		}

		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			// Reads from the parent of the template's OnDemandFiltersContainerTable. A position
			// attribute that is absent leaves its output null.
			XmlNode node = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;
			left = node.Attributes["userLeft"]?.Value;
			width = node.Attributes["userWidth"]?.Value;
			right = node.Attributes["userRight"]?.Value;
			top = node.Attributes["userTop"]?.Value;
			bottom = node.Attributes["userBottom"]?.Value;
			// zOrder falls back to 3 when the template gives none.
			zOrder = node.Attributes["zOrder"] == null ? 3 : int.Parse(node.Attributes["zOrder"].Value);
			canvasHeight = null;
			// A percentage height is kept, and any other non-dip value is also kept. "0dip"
			// becomes the summed row height when every row height was known, otherwise "100%". For
			// example, "0dip" with rows 40 and 60 gives "100dip". With no userHeight the height
			// stays null.
			if (node.Attributes["userHeight"] != null)
			{
				string userHeight = node.Attributes["userHeight"].Value;
				if (userHeight.Contains("%"))
				{
					canvasHeight = userHeight;
				}
				else if (userHeight.Contains("dip"))
				{
					if (userHeight == "0dip")
					{
						canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
					}
					else
					{
						canvasHeight = userHeight;
					}
				}
				else
				{
					canvasHeight = userHeight;
				}
			}
		}

		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			// Works on a clone so the template in layoutRoot is left unchanged. The clone is
			// renamed to this node's FiltersContainerTable control, which the show, close and tap
			// events make visible or hidden.
			XmlNode node = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
			node.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");
			XmlNode node2 = node.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
			// Replaces the contents of the inner table's parent with the table generated for this
			// layout size from this node's children.
			node2.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null, ((((FormDesignerPart)this.FormDesignerPart).RootElement) as SDForm).GetGridScrollHeightMap());
			// Copies a height on the generated table up to rowHeight on the enclosing element,
			// when that attribute exists.
			if (node2.FirstChild.Attributes["height"] != null && node2.FirstChild.Attributes["height"].Value != null)
			{
				SDLayoutHelper.SetProperty(node2.ParentNode, "rowHeight", node2.FirstChild.Attributes["height"].Value);
			}
			XmlNode xmlNode2 = node.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			// The search button raises this node's RefreshFilters event. An empty caption is added
			// when the template has none.
			SDLayoutHelper.SetProperty(xmlNode2, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
			if (xmlNode2.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(xmlNode2, "caption", "");
			}
			XmlNode xmlNode3 = node.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			// The close button raises CloseFilters, with the same caption default as the search
			// button.
			SDLayoutHelper.SetProperty(xmlNode3, "onClickEvent", this.GetEventNameFromId("CloseFilters"));
			if (xmlNode3.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(xmlNode3, "caption", "");
			}
			return node.OuterXml;
		}

		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			// Fixed-position layout clones its template the same way but keeps the container's
			// template controlName. Only the search button is wired here, and no modal background
			// is added.
			XmlNode xmlNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
			xmlNode.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null, ((((FormDesignerPart)this.FormDesignerPart).RootElement) as SDForm).GetGridScrollHeightMap());
			XmlNode xmlNode2 = xmlNode.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(xmlNode2, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
			return xmlNode.OuterXml;
		}

		#endregion

		#region IGetRowsCells

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		#endregion

		#region IMethodsGenerator

		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			// Emits code only in OnDemand mode, and the code is the same as CloseFilters: it hides
			// the modal background and the container without copying values back. In any other
			// mode it returns null.
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				var sb = new StringBuilder();
				sb.AppendLine("Composite");
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			// Before showing the panel, each filter's value is copied into its temporary variable.
			// Edits made on the panel then apply to the temporaries until RefreshFilters commits
			// them.
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");
				foreach (FilterNode filter in GetChildrenByType<FilterNode>())
				{
					sb.AppendLine(string.Format("&{0} = &{1}", filter.GetVariableNameFromId("TempFilterVariable"), filter.GetVariableNameFromId("FilterVariable")));
				}
				sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			// Hides the panel without copying temporaries back, so values edited since ShowFilters
			// are not applied.
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				var sb = new StringBuilder();
				sb.AppendLine("Composite");
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			// In OnDemand mode it hides the panel and copies each temporary variable back into its
			// filter variable before refreshing. FixedPosition only refreshes, and Native returns
			// null.
			if (VisualizationMode != VisualizationModeEnum.Native)
			{
				var sb = new StringBuilder();
				sb.AppendLine("Composite");
				if (VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
					sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
					foreach (FilterNode filter in GetChildrenByType<FilterNode>())
					{
						sb.AppendLine(string.Format("&{0} = &{1}", filter.GetVariableNameFromId("FilterVariable"), filter.GetVariableNameFromId("TempFilterVariable")));
					}
				}
				sb.AppendLine("Refresh");
				sb.AppendLine("EndComposite");
				return sb.ToString();
			}
			return null;
		}
		#endregion

		#region IMethodsGenerator

		// These events take no generated parameters, and any user-defined parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion

		#region Help
		public override int GetHelpPageId()
		{
			return 20000;
		}
		#endregion
	}
}

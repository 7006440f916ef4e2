/*
 * Builds the layout XML and the event code for a panel's filters section, in one of three
 * visualization modes. The mode decides each path. Native refuses to build a layout. FixedPosition
 * fills a cloned top-filters template. OnDemand fills a cloned container template, places it on a
 * canvas sized from the template, and adds a full-size modal background table. In OnDemand mode
 * the event generators copy each child filter's variable into a temporary one when the filters are
 * shown, and copy it back only on refresh, so edits made in the dialog take effect only when the
 * user searches. Validation checks the child count in Native mode and checks that filter variables
 * appear in the panel's rules otherwise.
 */
using System;
using System.Linq;
using System.Text;

using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;

using Jalnora.Common;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.Text.RegularExpressions;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The control ids passed to GetControlNameFromId below ("ModalBackground",
	// "FiltersContainerTable", "FiltersTable") and the event ids passed to GetEventNameFromId
	// ("RefreshFilters", "CloseFilters") match ids declared in these attributes, so renaming one
	// means renaming its counterpart. The MethodDef ids also match the
	// BaseDesignerNodeMethodImplementer ids on the Generate methods.
	[NodeDefinitionAttribute("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]

	[ControlDef("ShowFilters", ControlType_Enum.Flex, ControlVisibilityType_Enum.Private, "ShowFilters_{InternalName}", false)]
	[MethodDef("ModalTap", MethodType_Enum.Flex, MethodVisibilityType_Enum.Private, "ModalBackground_{InternalName}.Tap", false)]	
	[MethodDef("RefreshFilters", MethodType_Enum.Flex, MethodVisibilityType_Enum.Private, "'E_RefreshFilters_{InternalName}'", false)]
	[MethodDef("CloseFilters", MethodType_Enum.Flex, MethodVisibilityType_Enum.Private, "'E_CloseFilters_{InternalName}'", false)]

	[ControlDef("GridFilterInner", ControlType_Enum.Flex, ControlVisibilityType_Enum.Private, "GridFilterInner_{InternalName}", false)]
	[ControlDef("CloseFilters", ControlType_Enum.Flex, ControlVisibilityType_Enum.Private, "CloseFilters_{InternalName}", false)]
	[MethodDef("ShowFilters", MethodType_Enum.Flex, MethodVisibilityType_Enum.Private, "'E_ShowFilters_{InternalName}'", false)]
	[ControlDef("ModalBackground", ControlType_Enum.Flex, ControlVisibilityType_Enum.Private, "ModalBackground_{InternalName}", false)]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Flex, ControlVisibilityType_Enum.Private, "FiltersContainerTable_{InternalName}", false)]
	[ControlDef("RefeshFilters", ControlType_Enum.Flex, ControlVisibilityType_Enum.Private, "RefeshFilters_{InternalName}", false)]	
	[ControlDef("FiltersTable", ControlType_Enum.Flex, ControlVisibilityType_Enum.Private, "FiltersTable_{InternalName}", false)]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{

		// When unset, the value is resolved through GetDefaultValue, where it depends on how many
		// child filters the node has.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { this.SetPropertyValue("VisualizationMode", value); }
		}

		// Shown only outside Native mode, as decided by IsVisibleProperty; its default comes from
		// SDLayoutHelper through GetDefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		// Hides ResponsiveSizes only in Native mode; every other property name, and
		// ResponsiveSizes in the other two modes, stays visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return (!(propertyName == "ResponsiveSizes")) || (VisualizationMode != VisualizationModeEnum.Native);
		}

		// Returns true only when a non-null default was produced. With 0 or 1 children the
		// single-filter setting is used as is. With 2 or more, the multiple-filter setting is
		// parsed by name, and Enum.Parse throws if it names no VisualizationModeEnum member. Other
		// property names yield null and false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if(propertyName == "VisualizationMode")
			{
				if (Children.Count < 2)
				{
					value = ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization;
				}
				else
				{
					value =Enum.Parse(typeof(VisualizationModeEnum),
						((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization);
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
		
		// In Native mode, more than one child is an error and makes validation fail. In other
		// modes a missing parameter only adds a warning, and ok stays true. Both the rules text
		// and the variable name are upper-cased, so a child variable "Country" is matched by
		// "&country" in the rules.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool ok = true;
			if (VisualizationMode == VisualizationModeEnum.Native)
			{
				if (Children.Count > 1)
				{
					output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error,
						new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
					ok = false;
				}
			}
			else if (Children.Count >0)
			{
				SDPanel panel = FormDesignerPart.KBObject as SDPanel;
				string rules = panel.Parts.Get<VirtualRulesPart>().Source.ToUpper();
				if (rules == null || Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
				{
					output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning,
						new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation)));
				}
			}
			return ok;
		}

		// Any value outside the three handled modes throws, as does Native, so callers must not
		// request a layout for a Native node.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			switch(VisualizationMode)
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
		
		// Both canvas items are wrapped in a single <dummy> root so that the result is one XML
		// element. The loop sums the heights of the cloned table's direct rows. For example, rows
		// of "40dip" and "60dip" give i = 100. It stops at the first row with no rowHeight or with
		// no "<digits>dip" in it (for example "10%"), and then heightAssigned is false and the
		// partial sum is ignored.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder layout = new StringBuilder();
			
			layout.Append("<dummy>");
			
			XmlDocument filtersLayoutDoc = new XmlDocument();
			filtersLayoutDoc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));
			
			int i=0;
			bool heightAssigned = true;
			Regex rxHeight = new Regex(@"(\d+)dip");
			XmlNodeList rows = filtersLayoutDoc.SelectNodes(@"./table/row");
			foreach (XmlNode row in rows)
			{
				string height;
				if (row.Attributes["rowHeight"] == null)
				{
					height = null;
				}
				else
				{
					height = (string)row.Attributes["rowHeight"].Value;
				}
				if (height != null && rxHeight.IsMatch(height))
				{
					i += int.Parse(rxHeight.Matches(height)[0].Groups[1].Value);	
				}
				else
				{
					heightAssigned = false;
					break;
				}
			}
			
			string left;
			string width;
			string right;
			string top;
			string canvasHeight;
			string bottom;			
			int zOrder;
			// Position and size come from the template's parent element in layoutRoot, not from
			// the cloned copy.
			GetCanvasItemSize(heightAssigned, i, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);
			layout.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
			layout.Append(filtersLayoutDoc.OuterXml);
			layout.Append(SDLayoutHelper.EndCanvasItem());
			// A second canvas item covering the whole canvas holds the modal background table,
			// with its own z-order of 2; the filters item defaults to 3.
			layout.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			layout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), 
				new ClassType(FormDesignerPart.Model, ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).ModalBackgroundClass.ToString()),
				false, InvisibleModeEnum.CollapseSpace, true, null));
			layout.Append(SDLayoutHelper.EndTable());
			layout.Append(SDLayoutHelper.EndCanvasItem());
			
			layout.Append("</dummy>");
			return layout.ToString();
		}
		
		// Requires a table named OnDemandFiltersContainerTable inside layoutRoot, because its
		// parent node is read without a null check. Each missing user* attribute yields null. A
		// missing zOrder yields 3, and a present one must parse as an integer or int.Parse throws.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot,  out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{	
			XmlNode canvasTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable"));
			XmlNode tablaParent = canvasTable.ParentNode;
			if (tablaParent.Attributes["userHeight"]==null)
			{
				canvasHeight = null;
			}
			else
			{
				string value = (string)tablaParent.Attributes["userHeight"].Value;
				// "0dip" means the height should fit the content. With rows summing to 100, this
				// gives "100dip", or "100%" when some row had no dip height. Every other value is
				// passed through unchanged.
				if (value == "0dip")
				{
					canvasHeight = (heightAssigned) ? string.Format("{0}dip", height) : "100%";
				}
				else if (value.Contains("%"))
				{
					canvasHeight = value;
				}
				else if (value.Contains("dip"))
				{
					canvasHeight = value;	
				}
				else 
				{
					canvasHeight = value;
				}
			}
			
			left = tablaParent.Attributes["userLeft"]==null ? null : (string)tablaParent.Attributes["userLeft"].Value;
			width = tablaParent.Attributes["userWidth"]==null ? null : (string)tablaParent.Attributes["userWidth"].Value;
			right = tablaParent.Attributes["userRight"]==null ? null : (string)tablaParent.Attributes["userRight"].Value;
			top = tablaParent.Attributes["userTop"]==null ? null : (string)tablaParent.Attributes["userTop"].Value;
			bottom = tablaParent.Attributes["userBottom"]==null ? null : (string)tablaParent.Attributes["userBottom"].Value;
			zOrder = tablaParent.Attributes["zOrder"]==null ? 3 : int.Parse((string)tablaParent.Attributes["zOrder"].Value);
		}
		
		
		
		// The template is cloned so that layoutRoot itself is not modified, and the clone is
		// renamed to this node's container control.
		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode layout = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
			layout.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");
			// The element holding the inner-table template has its content replaced by the
			// generated filters table for the given layout size.
			XmlNode layoutChild = layout.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
			layoutChild.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot,this,GetControlNameFromId("FiltersTable"));
			// Copying the generated table's height onto layoutChild's parent as rowHeight is what
			// the row summation in GetLayoutForOnDemandFilters reads, when that parent is a direct
			// row of the cloned table.
			if (layoutChild.FirstChild.Attributes["height"]!=null && ((XmlNode)layoutChild.FirstChild.Attributes["height"]).Value != null)
			{			
				SDLayoutHelper.SetProperty(layoutChild.ParentNode, "rowHeight", ((XmlNode)layoutChild.FirstChild.Attributes["height"]).Value);
			}
			// Both buttons are found by fixed template names, and the template must contain them,
			// because SetProperty is called on the lookup results without a null check. An absent
			// caption is set to an empty string.
			XmlNode searchButton = (XmlNode)layout.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
			if (searchButton.Attributes["caption"]==null)
			{
				SDLayoutHelper.SetProperty(searchButton, "caption", "");	
			}
			XmlNode closeButton = (XmlNode)layout.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			SDLayoutHelper.SetProperty(closeButton, "onClickEvent", this.GetEventNameFromId("CloseFilters"));
			if (closeButton.Attributes["caption"]==null)
			{
				SDLayoutHelper.SetProperty(closeButton, "caption", "");	
			}
			return layout.OuterXml;
		}
					
		// Unlike the on-demand path, the clone keeps its template control name, has no close
		// button and gets no rowHeight, because it is not placed on a canvas.
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode layout = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
			XmlNode layoutChild = layout.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
			layoutChild.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot,this,GetControlNameFromId("FiltersTable"));
			XmlNode searchButton = (XmlNode)layout.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
			return layout.OuterXml;
		}
		
		// Row and cell layout is computed entirely by SDLayoutHelper from this node.
		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		// Tapping the background emits the same hide block as CloseFilters. In the other modes it
		// returns null, and no event code is produced.
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder result = new StringBuilder();
				result.AppendLine("Composite");
				result.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				result.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				result.AppendLine("EndComposite");

				return result.ToString();
			}
			return null;	
		}
		
		// Before showing the dialog, each FilterNode child's filter variable is copied into its
		// temporary variable, so the dialog edits copies and not the live filters. Children of
		// other types are skipped.
		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				
				StringBuilder result = new StringBuilder();
				result.AppendLine("Composite");
				foreach(var child in base.GetChildrenByType<FilterNode>())
				{
					result.AppendLine(string.Format("&{0} = &{1}", child.GetVariableNameFromId("TempFilterVariable"), child.GetVariableNameFromId("FilterVariable")));
				}
				result.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
				result.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));
				result.AppendLine("EndComposite");

				return result.ToString();
			}
			return null;	
		}
		
		// Only hides the dialog. The temporary variables are not copied back, so edits made since
		// ShowFilters are discarded.
		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder result = new StringBuilder();
				result.AppendLine("Composite");
				result.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				result.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				result.AppendLine("EndComposite");

				return result.ToString();
			}
			return null;	
		}
		
		// FixedPosition emits only Refresh, since its filters are edited in place. OnDemand first
		// hides the dialog, then copies each temporary variable back into the filter variable, so
		// the Refresh that follows sees the edited values. Native returns null.
		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.Native)
			{
				return null;
			}
			StringBuilder result = new StringBuilder();
			result.AppendLine("Composite");			
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				result.AppendLine(GetControlNameFromId("ModalBackground") + ".Visible = False");
				result.AppendLine(GetControlNameFromId("FiltersContainerTable") + ".Visible = False");
				foreach(FilterNode child in base.GetChildrenByType<FilterNode>())
				{
					result.AppendLine(string.Format("&{0} = &{1}", child.GetVariableNameFromId("FilterVariable"), child.GetVariableNameFromId("TempFilterVariable")));
				}
			}
			result.AppendLine("Refresh");
			result.AppendLine("EndComposite");
			return result.ToString();
		}
		
		// The generated methods take no parameters, and user-defined parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
	
		// Fixed page id handed to the designer's help lookup.
		public override int GetHelpPageId()
		{
			return  20000;
		}


	}
}

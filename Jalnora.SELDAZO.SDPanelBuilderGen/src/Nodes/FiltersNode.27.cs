/*
 * Generates layout XML and event code for a group of filter children, in a form chosen by
 * VisualizationMode. GetLayout refuses Native, renders FixedPosition as a cloned top container,
 * and renders OnDemand as a sized canvas item plus a full-screen modal background. The generated
 * events work as a set. ShowFilters copies each filter variable into its temp variable and shows
 * the dialog. RefreshFilters hides the dialog, copies the temps back and refreshes. CloseFilters
 * and ModalTap only hide the dialog, so edits held in the temps are dropped. Validation checks the
 * child count for Native and checks rule parameters for the other modes.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The control and method templates below embed {InternalName}, so each Filters node gets its
	// own control and event names. The code below refers to them by their first argument through
	// GetControlNameFromId and GetEventNameFromId.
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]

	#region ControlDefs
	[ControlDef("GridFilterInner", ControlType_Enum.WorkWithDevice, ControlVisibilityType_Enum.NotVisibleAtDesignTime, "GridFilterInner_{InternalName}", false)]
	[ControlDef("ModalBackground", ControlType_Enum.WorkWithDevice, ControlVisibilityType_Enum.NotVisibleAtDesignTime, "ModalBackground_{InternalName}", false)]
	[ControlDef("FiltersContainerTable", ControlType_Enum.WorkWithDevice, ControlVisibilityType_Enum.NotVisibleAtDesignTime, "FiltersContainerTable_{InternalName}", false)]
	[ControlDef("FiltersTable", ControlType_Enum.WorkWithDevice, ControlVisibilityType_Enum.NotVisibleAtDesignTime, "FiltersTable_{InternalName}", false)]
	[ControlDef("CloseFilters", ControlType_Enum.WorkWithDevice, ControlVisibilityType_Enum.NotVisibleAtDesignTime, "CloseFilters_{InternalName}", false)]
	[ControlDef("RefeshFilters", ControlType_Enum.WorkWithDevice, ControlVisibilityType_Enum.NotVisibleAtDesignTime, "RefeshFilters_{InternalName}", false)]
	[ControlDef("ShowFilters", ControlType_Enum.WorkWithDevice, ControlVisibilityType_Enum.NotVisibleAtDesignTime, "ShowFilters_{InternalName}", false)]
	#endregion

	#region MethodDefs
	[MethodDef("ModalTap", MethodType_Enum.WorkWithDevice, MethodVisibilityType_Enum.NotVisibleAtDesignTime, "ModalBackground_{InternalName}.Tap", false)]
	[MethodDef("ShowFilters", MethodType_Enum.WorkWithDevice, MethodVisibilityType_Enum.NotVisibleAtDesignTime, "'E_ShowFilters_{InternalName}'", false)]
	[MethodDef("CloseFilters", MethodType_Enum.WorkWithDevice, MethodVisibilityType_Enum.NotVisibleAtDesignTime, "'E_CloseFilters_{InternalName}'", false)]
	[MethodDef("RefreshFilters", MethodType_Enum.WorkWithDevice, MethodVisibilityType_Enum.NotVisibleAtDesignTime, "'E_RefreshFilters_{InternalName}'", false)]
	#endregion

	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		#region Properties
		// Drives validation, the choice of layout generator and which event code is emitted.
		[BaseDesignerNodeDefaultValueResolver(BaseDesignerNodeUtil.LoadDefaultValueFunctionName)]
		[NodePropertyDefinition]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { SetPropertyValue("VisualizationMode", value); }
		}

		// Hidden in Native mode by IsVisibleProperty, and passed to the table builder when the
		// inner filters table is generated.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		// Hides only ResponsiveSizes, and only in Native mode; every other property is always
		// visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return (propertyName != "ResponsiveSizes" || VisualizationMode != VisualizationModeEnum.Native);
		}

		// Returns true when a default exists and false after setting value to null. For
		// VisualizationMode, zero or one child keeps the single-filter setting. Two or more
		// children parse the multiple-filter setting string into the enum, so a string that is not
		// a member name makes Enum.Parse throw.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "VisualizationMode")
			{
				value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization; // By default we use the same value as SingleFilterDefaultVisualization
				if (this.Children.Count > 1)
					value = Enum.Parse(typeof(VisualizationModeEnum), FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
			}
			else if (propertyName == "ResponsiveSizes")
			{
				// ResponsiveSizes has a default in every mode, even though it is hidden in Native.
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this); //same as Attributes
			}
			else
			{
				value = null;
			}

			return value != null;
		}

		#region Validations
		// Native mode allows at most one child: more adds a warning and returns false. In the
		// other modes, each child's FilterVariable must appear in the panel's rules source as "&"
		// plus the name. A missing one adds an error, yet the method still returns true. With no
		// children nothing is checked.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (VisualizationMode == VisualizationModeEnum.Native)
			{
				if (this.Children.Count > 1)
				{
					output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Warning, new UrlPosition("http://help.example/wiki/servlet/hwikibypageid?20774", Messages.MoreInformation)));
					return false;
				}
			}
			else if (this.Children.Count > 0)
			{
				SDPanel panel = FormDesignerPart.KBObject as SDPanel;
				string rules = panel.Parts.Get<VirtualRulesPart>().Source;
				// The match is a case-insensitive substring test, so variable Country passes when
				// the rules contain "&country" anywhere, including inside "&CountryId". Null rules
				// fail every child.
				if (rules == null || this.Children.Any(child => !rules.ToUpper().Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
				{
					output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Error, new UrlPosition("http://help.example/wiki/servlet/hwikibypageid?20773", Messages.MoreInformation)));
				}
			}
			return true;
		}
		#endregion

		#region Layout
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Native has no generated layout and throws, as does any mode not listed here.
			switch (VisualizationMode)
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

		// Wraps two sibling canvas items in a dummy root so they return as one XML string. The
		// filter container comes first and the full-screen modal background second, with zOrder 2.
		// The container's height is the sum of the dip row heights. Example: rowHeight "40dip" and
		// "120dip" give 160. Any row without a dip height stops the sum and marks the height as
		// unassigned.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder retValue = new StringBuilder();
			retValue.Append("<dummy>");
			XmlDocument layoutRootAux = new XmlDocument();
			layoutRootAux.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

			int height = 0;
			bool heightAssigned = true;
			string canvasHeight;
			string left, width, right, top, bottom; int zOrder;
			Regex rgx = new Regex(@"(\d+)dip");
			foreach (XmlNode node in layoutRootAux.SelectNodes("./table/row"))
			{
				string rowHeight = node.Attributes["rowHeight"] != null ? node.Attributes["rowHeight"].Value : null;
				if (rowHeight != null && rgx.IsMatch(rowHeight))
				{
					height += int.Parse(rgx.Matches(rowHeight)[0].Groups[1].Value);
				}
				else
				{
					heightAssigned = false;
					break;
				}
			}
			// The summed height is used only when the template asks for "0dip"; see
			// GetCanvasItemSize.
			GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);
			retValue.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
			retValue.Append(layoutRootAux.OuterXml);
			retValue.Append(SDLayoutHelper.EndCanvasItem());

			//ModalBackground
			retValue.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			// This table is the control that the ModalTap, CloseFilters and RefreshFilters events
			// hide. Its style class comes from the ModalBackgroundClass setting.
			retValue.Append(SDLayoutHelper.BeginTable((string)GetControlNameFromId("ModalBackground"), new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true));
			retValue.Append(Helpers.SDLayoutHelper.EndTable());
			retValue.Append(SDLayoutHelper.EndCanvasItem());
			retValue.Append("</dummy>");

			return retValue.ToString();
		}

		// Reads position attributes from the element enclosing the OnDemandFiltersContainerTable
		// template. A missing attribute yields null. zOrder defaults to 3, above the modal
		// background's 2.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			XmlNode node = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

			left = node.Attributes["userLeft"] != null ? node.Attributes["userLeft"].Value : null;
			width = node.Attributes["userWidth"] != null ? node.Attributes["userWidth"].Value : null;
			right = node.Attributes["userRight"] != null ? node.Attributes["userRight"].Value : null;
			top = node.Attributes["userTop"] != null ? node.Attributes["userTop"].Value : null;
			bottom = node.Attributes["userBottom"] != null ? node.Attributes["userBottom"].Value : null;

			if (node.Attributes["zOrder"] != null)
			{
				zOrder = int.Parse(node.Attributes["zOrder"].Value);
			}
			else
			{
				zOrder = 3;
			}

			// Without userHeight the canvas item gets a null height.
			if (node.Attributes["userHeight"] == null)
			{
				canvasHeight = null;
				return;
			}

			string sheight = node.Attributes["userHeight"].Value;
			if (sheight.Contains("%"))
			{
				canvasHeight = sheight;
			}
			else if (sheight.Contains("dip"))
			{
				// "0dip" means fit the content. With rows summing to 160 it becomes "160dip". If
				// any row lacked a dip height it becomes "100%". Every other height, whether
				// percent, dip or another unit, passes through unchanged.
				if (sheight == "0dip")
				{
					if (heightAssigned)
						canvasHeight = string.Format("{0}dip", height);
					else
						canvasHeight = "100%";
				}
				else
				{
					canvasHeight = sheight;
				}
			}
			else
			{
				canvasHeight = sheight;
			}
		}

		// Works on a clone of the template so layoutRoot itself is not edited. It renames the
		// container to this node's FiltersContainerTable control, which is the name the Visible
		// statements in the generated events target.
		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			//Find the section for the filter container, and adjust the container width
			XmlNode sectionContainer = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
			sectionContainer.Attributes["controlName"].Value = (string)GetControlNameFromId("FiltersContainerTable");

			XmlNode sectionInner = sectionContainer.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
			// Replaces the template's inner cell content with the filters table generated for
			// layout size s.
			sectionInner.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, (string)GetControlNameFromId("FiltersTable"), null, ((SDForm)FormDesignerPart.RootElement).GetGridScrollHeightMap());

			//How many rows does the layout part have? Its size can be adjusted to match them
			if (sectionInner.FirstChild.Attributes["height"] != null && ((((XmlNode)sectionInner.FirstChild).Attributes["height"].Value) != null))
			{
				SDLayoutHelper.SetProperty(sectionInner.ParentNode, "rowHeight", ((XmlNode)sectionInner.FirstChild).Attributes["height"].Value);
			}

			//Search button
			XmlNode actionSearchButton = (XmlNode)sectionContainer.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			// Search runs RefreshFilters, which copies the temps back and refreshes.
			SDLayoutHelper.SetProperty(actionSearchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));
			// A caption attribute is added as empty only when the template has none; an existing
			// caption is kept.
			if (actionSearchButton.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(actionSearchButton, "caption", "");

			//Close button
			XmlNode actionCloseButton = (XmlNode)sectionContainer.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			// Close runs CloseFilters, which hides the dialog without copying the temp values
			// back.
			SDLayoutHelper.SetProperty(actionCloseButton, "onClickEvent", GetEventNameFromId("CloseFilters"));
			if (actionCloseButton.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(actionCloseButton, "caption", "");

			return sectionContainer.OuterXml;
		}

		// Unlike the on-demand layout, the container keeps its template control name and is not
		// wrapped in a canvas item. Only the search button is wired, to RefreshFilters.
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode sectionContainer = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();

			XmlNode sectionInner = sectionContainer.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
			sectionInner.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, (string)GetControlNameFromId("FiltersTable"), null, ((SDForm)FormDesignerPart.RootElement).GetGridScrollHeightMap());

			//Search button
			XmlNode actionSearchButton = (XmlNode)sectionContainer.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(actionSearchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));

			return sectionContainer.OuterXml;
		}
		#endregion

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		#region Method Generation

		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			// Tapping the background behaves like CloseFilters: both controls are hidden and
			// pending temp edits are dropped. Outside OnDemand no code is generated.
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder s = new StringBuilder();
				s.AppendLine("Composite");
				s.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				s.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				s.AppendLine("EndComposite");
				return s.ToString();
			}
			else
			{
				return null;
			}
		}

		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder s = new StringBuilder();
				s.AppendLine("Composite");
				// Emits one line per FilterNode child, for example "&TempX = &X", so the dialog
				// edits copies rather than the live filter values.
				foreach (FilterNode filter in GetChildrenByType<FilterNode>())
				{
					s.AppendLine("&" + filter.GetVariableNameFromId("TempFilterVariable") + " = &" + filter.GetVariableNameFromId("FilterVariable"));
				}
				s.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
				s.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));
				s.AppendLine("EndComposite");
				return s.ToString();
			}
			else
			{
				return null;
			}
		}

		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			// Produces the same statements as ModalTap; the filter variables keep their values
			// from before the dialog opened.
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder s = new StringBuilder();
				s.AppendLine("Composite");
				s.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				s.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				s.AppendLine("EndComposite");
				return s.ToString();
			}
			else
			{
				return null;
			}
		}

		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			// FixedPosition still gets code here: only Refresh inside the Composite block.
			if (this.VisualizationMode == VisualizationModeEnum.Native)
				return null;

			StringBuilder s = new StringBuilder();
			s.AppendLine("Composite");
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				s.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				s.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				// Copies the temps back before Refresh, so the refresh sees the values edited in
				// the dialog.
				foreach (FilterNode filter in GetChildrenByType<FilterNode>())
				{
					s.AppendLine("&" + filter.GetVariableNameFromId("FilterVariable") + " = &" + filter.GetVariableNameFromId("TempFilterVariable"));
				}
			}
			s.AppendLine("Refresh");
			s.AppendLine("EndComposite");
			return s.ToString();
		}
		#endregion

		#region IMethodsGeneratorImplementation

		// No parameters are generated for any of the node's methods.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returning false means user-edited parameters are not kept for these methods.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion

		#region Smart Devices

		public override int GetHelpPageId()
		{
			// The same help page id is returned whatever the visualization mode.
			return 20000;
		}

		#endregion
	}
}

/*
 * Builds the mobile-panel layout XML and event code for a node that groups filter children,
 * choosing its output by VisualizationMode: Native produces no layout, FixedPosition embeds the
 * filters in a copy of a template table, and OnDemand places them in a canvas overlay above a
 * full-size modal background. The layout methods clone prototype tables from the supplied
 * layoutRoot template and fill their inner cell with the table generated for the current
 * responsive size. They then wire the template's buttons to the node's event names. The event
 * generators emit script text: opening the filters copies each filter value into a temporary
 * variable, refreshing copies it back, and closing only hides, so edits made while the overlay is
 * open take effect only on refresh. Validation checks that filter variables are referenced in the
 * panel rules and that Native mode has at most one child.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Extensions;
using LanviRa.Utils;
using Jalnora.Packages.Patterns;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.Common.Extensions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Each control and method name is a template containing {InternalName}, so several filters
	// nodes on one panel get distinct names; ModalTap binds to the Tap of the ModalBackground
	// table.
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(LanviRa.Resources.Icons), InternalNameVisible=false)]
	[ControlDefAttribute("FiltersTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "FiltersTable_{InternalName}")]
	[ControlDefAttribute("FiltersContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "FiltersContainerTable_{InternalName}")]
	[ControlDefAttribute("GridFilterInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "GridFilterInner_{InternalName}")]
	[ControlDefAttribute("ModalBackground", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ModalBackground_{InternalName}")]
	[ControlDefAttribute("RefeshFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "RefeshFilters_{InternalName}")]
	[ControlDefAttribute("ShowFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ShowFilters_{InternalName}")]
	[ControlDefAttribute("CloseFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "CloseFilters_{InternalName}")]
	[MethodDef("ShowFilters", MethodType_Enum.NonDestructor, MethodVisibilityType_Enum.Private, "'E_ShowFilters_{InternalName}'")]
	[MethodDef("CloseFilters", MethodType_Enum.NonDestructor, MethodVisibilityType_Enum.Private, "'E_CloseFilters_{InternalName}'")]
	[MethodDef("RefreshFilters", MethodType_Enum.NonDestructor, MethodVisibilityType_Enum.Private, "'E_RefreshFilters_{InternalName}'")]
	
	[MethodDef("ModalTap", MethodType_Enum.NonDestructor, MethodVisibilityType_Enum.Private, "ModalBackground_{InternalName}.Tap")]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		// The default is supplied by GetDefaultValue and depends on how many children the node
		// has.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public VisualizationModeEnum VisualizationMode
		{
			get { return base.GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { this.SetPropertyValue("VisualizationMode", value); }
		}

		// IsVisibleProperty hides this property in Native mode, where GetLayout throws and no
		// responsive table is generated.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		// Only ResponsiveSizes can be hidden, and only in Native mode; every other property is
		// always visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes" && VisualizationMode == VisualizationModeEnum.Native)
			{
				return false;
			}
			return true;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "VisualizationMode")
			{
				// Zero or one child uses the single-filter setting; two or more use the
				// multiple-filter setting, which is stored as a name and parsed into the enum.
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
			// Unknown property names leave value null and return false, so the caller falls back
			// to its own default.
			return value != null;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// In non-native modes, each child's filter variable must appear in the panel rules as
			// "&name". Both sides are upper-cased and the test is a substring search, so a
			// variable Status is found by "&STATUS" anywhere in the source.
			if (this.VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
			{
				SDPanel panel = this.FormDesignerPart.KBObject as SDPanel;
				string rules = ((VirtualRulesPart)panel.Parts.Get<VirtualRulesPart>()).Source.ToUpper();
				if (this.Children.Any(delegate(BaseDesignerNode child)
				{
					return !rules.Contains("&" + (child.GetVariableNameFromId("FilterVariable")).ToUpper());
				}))
				{
					// Only a warning: the method goes on and can still return true.
					output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning,
						new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20773", LanviRa.Resources.Messages.MoreInformation)));
				}
			}
			// Native rendering handles a single filter, so more than one child is an error and
			// fails validation.
			if (this.VisualizationMode == VisualizationModeEnum.Native)
			{
				if (this.Children.Count > 1)
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error,
						new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20774", LanviRa.Resources.Messages.MoreInformation)));
					return false;
				}
			}
			return true;
		}

		// The LayoutSize selects which responsive table is generated; the template nodes come from
		// layoutRoot.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			switch (VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);
				case VisualizationModeEnum.FixedPosition:
					return GetLayoutForOnTopFilters(s,layoutRoot);
				case VisualizationModeEnum.OnDemand:
					return GetLayoutForOnDemandFilters(s,layoutRoot);
				default:
					throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
			}
		}
		#region On Demand
		// Returns two sibling canvas items, the filter overlay and the modal background, wrapped
		// in a dummy root so the result is one XML string.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder layout = new StringBuilder();
			layout.Append("<dummy>");

			XmlDocument doc;
			doc = new XmlDocument();
			doc.LoadXml(GetLayoutForOnDemandFiltersTable(s,layoutRoot));

			// Sums the dip heights of the container's rows. Rows of "40dip" and "60dip" give 100.
			// A row with no rowHeight, or one without a dip number, clears heightAssigned and
			// stops the loop.
			int height=0;
			bool heightAssigned=true;
			Regex r = new Regex(@"(\d+)dip");
			foreach (XmlNode child in doc.SelectNodes("./table/row"))
			{
				string rowHeight = null;
				if (child.Attributes["rowHeight"] != null)
				{
					rowHeight = child.Attributes["rowHeight"].Value;
				}
				//do we have a height?
				if (rowHeight != null && r.IsMatch(rowHeight))
				{
					// Only the first number followed by "dip" in the attribute is counted.
					height += int.Parse(r.Matches(rowHeight)[0].Groups[1].Value);
				}
				else
				{
					heightAssigned = false;
					break;
				}
			}

			string canvasLeft, canvasWidth, canvasRight,canvasTop, canvasHeight,canvasBottom;
			int canvasZOrder;
			//establish the position of the container table and the various heights
			GetCanvasItemSize(heightAssigned, height, layoutRoot, out canvasLeft, out canvasWidth, out canvasRight, out canvasTop, out canvasHeight, out canvasBottom, out canvasZOrder);
			layout.Append(SDLayoutHelper.BeginCanvasItem(canvasLeft, canvasWidth, canvasRight, canvasTop, canvasHeight, canvasBottom, canvasZOrder));

			layout.Append(doc.OuterXml);
			layout.Append(SDLayoutHelper.EndCanvasItem());

			//Establish a full size background behind the filters.
			layout.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			// The background class comes from the designer settings; a tap on this table raises
			// the ModalTap event, which hides the overlay.
			layout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(this.FormDesignerPart.Model,((SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
			layout.Append(SDLayoutHelper.EndTable());
			layout.Append(SDLayoutHelper.EndCanvasItem());
			layout.Append("</dummy>");
			return layout.ToString();
		}

		// Reads the position attributes from the canvas item that encloses the
		// OnDemandFiltersContainerTable prototype. A missing attribute yields null, and a missing
		// zOrder yields 3.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			XmlNode prototype = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;
			string canvasHeightStr;
			if (prototype.Attributes["userHeight"] != null)
			{
				canvasHeightStr = (string)prototype.Attributes["userHeight"].Value;
			}
			else
			{
				canvasHeightStr = null;
			}

			if (prototype.Attributes["userLeft"] != null)
			{
				left = (string)prototype.Attributes["userLeft"].Value;
			}
			else
			{
				left = null;
			}

			if (prototype.Attributes["userWidth"] != null)
			{
				width = (string)prototype.Attributes["userWidth"].Value;
			}
			else
			{
				width = null;
			}

			if (prototype.Attributes["userRight"] != null)
			{
				right = (string)prototype.Attributes["userRight"].Value;
			}
			else
			{
				right = null;
			}

			if (prototype.Attributes["userTop"] != null)
			{
				top = (string)prototype.Attributes["userTop"].Value;
			}
			else
			{
				top = null;
			}

			if (prototype.Attributes["userBottom"] != null)
			{
				bottom = (string)prototype.Attributes["userBottom"].Value;
			}
			else
			{
				bottom = null;
			}

			if (prototype.Attributes["zOrder"] != null)
			{
				// A zOrder that is not an integer makes int.Parse throw.
				zOrder = int.Parse(prototype.Attributes["zOrder"].Value);
			}
			else
			{
				zOrder = 3;
			}

			// "0dip" in the template means fit the content: a summed height of 100 gives "100dip",
			// while rows without known heights give "100%". Any other value, including null, is
			// passed through unchanged.
			if (canvasHeightStr == "0dip")
			{
				canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
			}
			else 
			{
				canvasHeight = canvasHeightStr;
			}
		}

		// Works on a clone so the shared template is not modified. Renaming the clone matches the
		// generated table to the FiltersContainerTable control, whose Visible property the events
		// toggle.
		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			//The top level is a table that we'll hide or show based on filter visibility
			XmlNode row = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
			(row.Attributes["controlName"]).Value = GetControlNameFromId("FiltersContainerTable");
			//We shall use the full table and fill it inside.
			XmlNode table = row.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
			(table).InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);
			//look for a height
			if (table.FirstChild.Attributes["height"] != null && table.FirstChild.Attributes["height"].Value != null)
			{
				// Copies the generated table's height as rowHeight, the attribute that
				// GetLayoutForOnDemandFilters sums to size the overlay.
				SDLayoutHelper.SetProperty(table.ParentNode, "rowHeight", table.FirstChild.Attributes["height"].Value);
			}

			//there's a search button as well. Connect method
			XmlNode button = row.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			// Search applies the filters through RefreshFilters; a missing caption is set to an
			// empty string.
			SDLayoutHelper.SetProperty(button, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
			if((button).Attributes["caption"] ==  null){
				 SDLayoutHelper.SetProperty(button,"caption","");
			 }

			//there's a close button as well. Connect method
			XmlNode closeButton = row.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			// Close hides the overlay without copying the temporary values back, so pending edits
			// are discarded.
			SDLayoutHelper.SetProperty(closeButton, "onClickEvent", this.GetEventNameFromId("CloseFilters"));
			if ((closeButton).Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(closeButton, "caption", "");
			}

			return row.OuterXml;
		}
		#endregion On Demand
		#region On Top
		// Unlike OnDemand, this adds no canvas, modal background or close button, and keeps the
		// template's control name on the container.
		private string GetLayoutForOnTopFilters(LayoutSize s,XmlNode layoutRoot)
		{
			//We will position into a copy of the containing XmlNode (root)
			XmlNode row = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
			
			//we'll position into this one regardless
			XmlNode table = row.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
			(table).InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);

			//there's a search button as well. Connect method
			XmlNode button = row.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(button, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));

			return row.OuterXml;
		}
		#endregion On Top
		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			// Delegates entirely to the shared helper, passing this node.
			return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.GetRowsCells(this);
		}

		#endregion

		#region IMethodsGenerator Members

		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			// Emits the same body as CloseFilters, so tapping the background behaves like closing.
			// All other modes return null, leaving the event without generated code.
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder body = new StringBuilder();
				body.AppendLine("Composite");
				body.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
				body.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
				body.AppendLine("EndComposite");
				return body.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			// Before the overlay is shown, each FilterNode child's temporary variable is loaded
			// with its current filter value, so the overlay edits the copy.
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder body = new StringBuilder();
				body.AppendLine("Composite");

				foreach (var filter in this.GetChildrenByType<FilterNode>())
				{
					body.AppendLine("&"
						+ filter.GetVariableNameFromId("TempFilterVariable") + " = &"
						+ filter.GetVariableNameFromId("FilterVariable"));
				}

				body.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("ModalBackground")));
				body.AppendLine(string.Format("{0}.Visible = True", this.GetControlNameFromId("FiltersContainerTable")));
				body.AppendLine("EndComposite");
				return body.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder body = new StringBuilder();
				body.AppendLine("Composite");
				body.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
				body.AppendLine(string.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
				body.AppendLine("EndComposite");
				return body.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			// FixedPosition emits only Refresh. For OnDemand with one filter F, the output is
			// Composite, the two Visible = False lines, "&FilterVar = &TempVar", Refresh and
			// EndComposite. Native returns null.
			if (this.VisualizationMode != VisualizationModeEnum.Native)
			{
				StringBuilder body = new StringBuilder();
				body.AppendLine("Composite");
				if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					body.AppendLine(this.GetControlNameFromId("ModalBackground") + ".Visible = False");
					body.AppendLine(this.GetControlNameFromId("FiltersContainerTable")  + ".Visible = False");

					foreach (var filter in this.GetChildrenByType<FilterNode>())
					{
						// This is the reverse of the assignment in GenerateShowFiltersEvent. It
						// commits the edited temporary values before Refresh runs.
						body.AppendLine("&"
							+ filter.GetVariableNameFromId("FilterVariable") + " = &"
							+ filter.GetVariableNameFromId("TempFilterVariable"));
					}
				}
				
				body.AppendLine("Refresh");
				body.AppendLine("EndComposite");
				return body.ToString();
			}
			return null;
		}
		
		// None of the generated events take parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returning false lets the generated method definitions replace any parameters a user has
		// set.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion

		#region Helper properties

		// Overrides the base help page id with a fixed value.
		public override int GetHelpPageId()
		{
			return 20000;
		}

		#endregion
	}
}

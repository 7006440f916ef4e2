/*
 * Turns a panel-designer node holding filter children into layout XML and event script, with the
 * VisualizationMode property choosing the branch. For FixedPosition and OnDemand, GetLayout clones
 * template tables from the supplied layout root and fills their inner cell with a table built from
 * the children. OnDemand also wraps the result in positioned canvas items and adds a full-size
 * modal background. The generated events build Composite blocks that show or hide the on-demand
 * controls. They copy values between each FilterNode child's filter variable and its temporary
 * variable, so edits apply only on refresh.
 */
using System; 
using System.Text; 
using Artech.Common.Collections; 
using Artech.Common.Collections.Specialized; 
using Artech.Common.Diagnostics; 
using Artech.Common.Helpers; 
using Artech.Common.Location; 
using Artech.Common.Properties; 
using Artech.Architecture.Common; 
using Artech.Architecture.Common.Collections; 
using Artech.Architecture.Common.Descriptors; 
using Artech.Architecture.Common.Services; 
using Artech.Architecture.Common.Objects; 
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common; 
using Jalnora.SELDAZO.ObjectDesigner.Generator; 
using Jalnora.SELDAZO.ObjectDesigner.Interop; 
using Jalnora.SELDAZO.ObjectDesigner.Types; 
using Jalnora.SELDAZO.ObjectDesigner.UDM; 
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Helpers;
using System.Xml;
using System.Linq;
using System.Text.RegularExpressions;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Every control and method template here carries the {InternalName} placeholder; the first
	// argument of each attribute is the id later passed to GetControlNameFromId or
	// GetEventNameFromId.
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof (LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("ShowFilters", ControlType_Enum.Control, ControlVisibilityType_Enum.Invisible, "ShowFilters_{InternalName}")] 
	[MethodDef("ModalTap", MethodType_Enum.Event, MethodVisibilityType_Enum.Invisible, "ModalBackground_{InternalName}.Tap")]
	[MethodDef("RefreshFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Invisible, "'E_RefreshFilters_{InternalName}'")]
	[MethodDef("CloseFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Invisible, "'E_CloseFilters_{InternalName}'")]
	[ControlDef("GridFilterInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Invisible, "GridFilterInner_{InternalName}")]
	[ControlDef("CloseFilters", ControlType_Enum.Control, ControlVisibilityType_Enum.Invisible, "CloseFilters_{InternalName}")]
	[MethodDef("ShowFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Invisible, "'E_ShowFilters_{InternalName}'")]
	[ControlDef("ModalBackground", ControlType_Enum.Control, ControlVisibilityType_Enum.Invisible, "ModalBackground_{InternalName}")]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Invisible, "FiltersContainerTable_{InternalName}")]
	[ControlDef("RefeshFilters", ControlType_Enum.Control, ControlVisibilityType_Enum.Invisible, "RefeshFilters_{InternalName}")]
	[ControlDef("FiltersTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Invisible, "FiltersTable_{InternalName}")]
	public class FiltersNode : BaseDesignerNode
                             , INodeGetDefaultValue
                             , INodeIsVisibleProperty
                             , ISDLayoutGenerator
                             , IGetRowsCells
							 , IMethodsGenerator										 
	{
		// Drives validation, GetLayout's branch and which event generators emit code; its default
		// comes from GetDefaultValue below.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { SetPropertyValue("VisualizationMode", value); }
		}

		// Shown in the property grid only for non-Native modes (see IsVisibleProperty); its
		// default comes from SDLayoutHelper when requested through GetDefaultValue.
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#region INodeIsVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Native mode never reaches the layout code that reads ResponsiveSizes, because
			// GetLayout throws for it, so the property is hidden there.
			if(propertyName == "ResponsiveSizes")
				return VisualizationMode != VisualizationModeEnum.Native;
			return true;
		}

		#endregion

		#region INodeGetDefaultValue Members

		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "VisualizationMode")
			{
				// Two or more children take the designer's multiple-filter default, converted by
				// name into VisualizationModeEnum; zero or one child takes the single-filter
				// default as is. Enum.Parse throws if the setting's name has no
				// VisualizationModeEnum member.
				if (Children.Count >= 2)
				{
					value = Enum.Parse(typeof(VisualizationModeEnum), ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).MultipleFilterDefaultVisualization.ToString());
				}
				else
				{
					value = ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).SingleFilterDefaultVisualization;
				}				
			}
			else if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
				value = null;
			// Reports success only when a value was produced; any other property name yields null
			// and false.
			return value != null;
		}

		#endregion

		#region Validation
		protected override bool InternalValidateData(OutputMessages output)
		{
			// In generated modes each child's filter variable must be referenced in the panel's
			// rules source. Both sides are uppercased, so a variable named Country is satisfied by
			// "&country" or "&COUNTRY" in the rules.
			if (this.VisualizationMode != VisualizationModeEnum.Native && this.Children.Count > 0)
			{
				VirtualRulesPart virtualRulesPart = (this.FormDesignerPart.KBObject as SDPanel).Parts.Get<VirtualRulesPart>();
				string rules = virtualRulesPart.Source.ToUpper();

				// A single error is added, however many children are missing from the rules.
				if (Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
				{
					output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Error, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation)));
				}
			}			

			// Native mode supports one filter; with more children a warning is added and
			// validation returns false.
			if (this.VisualizationMode == VisualizationModeEnum.Native && this.Children.Count > 1)
			{
				output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Warning, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
				return false;
			}

			return true;
		}

		#endregion

		#region ISDLayoutGenerator Members

		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// Only FixedPosition and OnDemand produce layout; Native and any unrecognised value
			// throw SDPanelDesignerException.
			switch (this.VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					{
						throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
					}
				case VisualizationModeEnum.FixedPosition:
					{
						return this.GetLayoutForOnTopFilters(s, layoutRoot);
					}
				case VisualizationModeEnum.OnDemand:
					{
						return this.GetLayoutForOnDemandFilters(s, layoutRoot);
					}
				default:
					{
						throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
					}
			}
		}


		// Two sibling canvas items are produced: the filters container and a full-screen modal
		// background. The "<dummy>" element wraps them so the result stays a single well-formed
		// XML fragment.
		private string GetLayoutForOnDemandFilters(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			StringBuilder stringBuilderOnDemandLayout = new StringBuilder();
			stringBuilderOnDemandLayout.Append("<dummy>");

			XmlDocument dummyDoc = new XmlDocument();
			// The container table is generated first and reparsed so its row heights can be summed
			// before the canvas height is chosen.
			dummyDoc.LoadXml(this.GetLayoutForOnDemandFiltersTable(s, layoutRoot));

			int componentsHeight = 0;
			bool allRowsHaveDefinedHeight = true;

			// Rows with heights "40dip" and "60dip" give componentsHeight 100. The first row
			// lacking a rowHeight that contains digits followed by "dip" stops the sum and clears
			// allRowsHaveDefinedHeight. With no rows at all the flag stays true and the sum is 0.
			Regex rx = new Regex(@"(\d+)dip");
			XmlNodeList rowList = dummyDoc.SelectNodes("./table/row");

			foreach (XmlNode row in rowList)
			{
				string value = row.Attributes["rowHeight"] != null ? (string)row.Attributes["rowHeight"].Value : null;
				if (value != null && rx.IsMatch(value))
				{
					componentsHeight += int.Parse(rx.Matches(value)[0].Groups[1].Value);
				}
				else
				{
					allRowsHaveDefinedHeight = false;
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

			// Position, size and z-order are taken from the template container's canvas item, with
			// the height possibly replaced by the summed value.
			GetCanvasItemSize(allRowsHaveDefinedHeight, componentsHeight, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);
			stringBuilderOnDemandLayout.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
			stringBuilderOnDemandLayout.Append(dummyDoc.OuterXml);
			stringBuilderOnDemandLayout.Append(SDLayoutHelper.EndCanvasItem());

			// The background spans the whole panel (all offsets 0, width and height 100%) at
			// zOrder 2. The filters canvas defaults to zOrder 3, so unless the template sets a
			// lower zOrder the filters draw above the background.
			stringBuilderOnDemandLayout.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			// The background table gets this node's ModalBackground control name, which the
			// ModalTap, ShowFilters and CloseFilters events toggle. Its class comes from the
			// designer settings.
			stringBuilderOnDemandLayout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(this.FormDesignerPart.Model, ((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true));
			stringBuilderOnDemandLayout.Append(SDLayoutHelper.EndTable());
			stringBuilderOnDemandLayout.Append(SDLayoutHelper.EndCanvasItem());

			stringBuilderOnDemandLayout.Append("</dummy>");
			return stringBuilderOnDemandLayout.ToString();
		}

		// Reads the canvas item that is the parent of the OnDemandFiltersContainerTable template.
		// Missing position attributes come back null, and a missing zOrder becomes 3. A userHeight
		// of "0dip" means the height follows the content: "100dip" when all rows summed to 100,
		// else "100%". Any other userHeight, including none, is passed through unchanged.
		private void GetCanvasItemSize(bool heightAssigned, int height, System.Xml.XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			// layoutRoot must contain a table whose controlName is OnDemandFiltersContainerTable,
			// otherwise the ParentNode access throws.
			var onDemandFiltersContainer = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

			left = onDemandFiltersContainer.Attributes["userLeft"] == null ? null : onDemandFiltersContainer.Attributes["userLeft"].Value;
			width = onDemandFiltersContainer.Attributes["userWidth"] == null ? null : onDemandFiltersContainer.Attributes["userWidth"].Value;
			right = onDemandFiltersContainer.Attributes["userRight"] == null ? null : onDemandFiltersContainer.Attributes["userRight"].Value;
			top = onDemandFiltersContainer.Attributes["userTop"] == null ? null : onDemandFiltersContainer.Attributes["userTop"].Value;
			bottom = onDemandFiltersContainer.Attributes["userBottom"] == null ? null : onDemandFiltersContainer.Attributes["userBottom"].Value;
			zOrder = onDemandFiltersContainer.Attributes["zOrder"] != null ? int.Parse(onDemandFiltersContainer.Attributes["zOrder"].Value) : 3;

			string value = onDemandFiltersContainer.Attributes["userHeight"] != null ? (string)onDemandFiltersContainer.Attributes["userHeight"].Value : null;

			if (value == "0dip")
			{
				canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
				return;
			}

			canvasHeight = value;
		}

		private string GetLayoutForOnDemandFiltersTable(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// Cloning keeps the template in layoutRoot unchanged across calls. The clone is
			// renamed to this node's FiltersContainerTable control so the show and hide events
			// target it.
			var onDemandFiltersContainerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();
			onDemandFiltersContainerTable.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");

			var onDemandFiltersInnerCell = onDemandFiltersContainerTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
			// The placeholder inner table is replaced by the generated table of this node's
			// children, named after this node's FiltersTable control.
			onDemandFiltersInnerCell.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null);

			// The generated table's height is copied to the cell's parent element as rowHeight.
			// This lets that row take part in the dip sum done by GetLayoutForOnDemandFilters.
			if (onDemandFiltersInnerCell.FirstChild.Attributes["height"] != null && onDemandFiltersInnerCell.FirstChild.Attributes["height"].Value != null)
			{
					SDLayoutHelper.SetProperty(onDemandFiltersInnerCell.ParentNode, "rowHeight", onDemandFiltersInnerCell.FirstChild.Attributes["height"].Value);
			}

			// The search button raises this node's RefreshFilters event; a caption from the
			// template is kept, and only a missing one is set to empty.
			var RefreshFiltersButton = (XmlNode)onDemandFiltersContainerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			SDLayoutHelper.SetProperty(RefreshFiltersButton, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
			if (RefreshFiltersButton.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(RefreshFiltersButton, "caption", "");
				
			// The close button raises CloseFilters, with the same caption rule as the search
			// button.
			var CloseFiltersButton = (XmlNode)onDemandFiltersContainerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			SDLayoutHelper.SetProperty(CloseFiltersButton, "onClickEvent", this.GetEventNameFromId("CloseFilters"));
			if (CloseFiltersButton.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(CloseFiltersButton, "caption", "");

			return onDemandFiltersContainerTable.OuterXml;
		}

		// Same cloning and inner-table replacement as the on-demand path. The container keeps its
		// template name, only the search button is rewired, and no canvas items are added.
		private string GetLayoutForOnTopFilters(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			var filtersContainerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();

			var  filtersInnerCell = filtersContainerTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
			filtersInnerCell.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null);

			var RefreshFiltersButton = (XmlNode)filtersContainerTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(RefreshFiltersButton, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));

			return filtersContainerTable.OuterXml;
		}
		#endregion

		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		#endregion

		#region IMethodsGenerator Members
		// Tapping the background hides the background and the filters container without copying
		// the temporary values back, so pending filter edits are discarded. Outside OnDemand, null
		// means no code is generated.
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder stringBuilderModalTapEvent = new StringBuilder();
				stringBuilderModalTapEvent.AppendLine("Composite");
				stringBuilderModalTapEvent.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				stringBuilderModalTapEvent.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				stringBuilderModalTapEvent.AppendLine("EndComposite");
				return stringBuilderModalTapEvent.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			// Before showing the modal, each child's current filter value is copied into its
			// temporary variable, producing lines like "&TempX = &X" for variables named X and
			// TempX. The controls then edit only the temporaries until RefreshFilters copies them
			// back.
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder stringBuilderModalTapEvent = new StringBuilder();
				stringBuilderModalTapEvent.AppendLine("Composite");

				foreach (FilterNode child in GetChildrenByType<FilterNode>())
				{
					stringBuilderModalTapEvent.AppendLine(string.Format("&{0} = &{1}", child.GetVariableNameFromId("TempFilterVariable"), child.GetVariableNameFromId("FilterVariable")));
				}

				stringBuilderModalTapEvent.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
				stringBuilderModalTapEvent.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));
				stringBuilderModalTapEvent.AppendLine("EndComposite");
				return stringBuilderModalTapEvent.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			// Produces the same hide-only block as the modal tap, so closing also drops unapplied
			// edits.
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder stringBuilderModalTapEvent = new StringBuilder();
				stringBuilderModalTapEvent.AppendLine("Composite");
				stringBuilderModalTapEvent.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				stringBuilderModalTapEvent.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				stringBuilderModalTapEvent.AppendLine("EndComposite");
				return stringBuilderModalTapEvent.ToString();
			}
			return null;
		}



		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			// FixedPosition emits just Refresh inside the composite. OnDemand first hides the
			// modal, then copies each temporary value back ("&X = &TempX") so the refresh uses the
			// edited filters. Native produces null.
			if (this.VisualizationMode != VisualizationModeEnum.Native)
			{
				StringBuilder stringBuilderModalTapEvent = new StringBuilder();
				stringBuilderModalTapEvent.AppendLine("Composite");

				if (VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					stringBuilderModalTapEvent.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
					stringBuilderModalTapEvent.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));

					foreach (FilterNode child in GetChildrenByType<FilterNode>())
					{
						stringBuilderModalTapEvent.AppendLine(string.Format("&{0} = &{1}", child.GetVariableNameFromId("FilterVariable"), child.GetVariableNameFromId("TempFilterVariable")));
					}
				}

				stringBuilderModalTapEvent.AppendLine("Refresh");
				stringBuilderModalTapEvent.AppendLine("EndComposite");
				return stringBuilderModalTapEvent.ToString();
			}
			return null;
		}

		// None of the generated events take parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Generated event parameters are not merged with any the user wrote.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}


		// A fixed help page id, independent of visualization mode and children.
		public override int GetHelpPageId()
		{
			return 20000;
		}	

		#endregion

	}
}

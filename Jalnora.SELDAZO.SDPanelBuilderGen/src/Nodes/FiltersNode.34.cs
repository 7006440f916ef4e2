/*
 * Defines the designer node that groups filter children on a panel and turns them into layout XML
 * and event code. Its visualization mode drives everything else. Native mode may hold only one
 * child and produces no layout. FixedPosition clones a top-of-screen template. OnDemand clones a
 * modal template, sizes it as a canvas item and adds a full-screen background. The generated Show,
 * Close, ModalTap and Refresh events work as a pair of copies: Show copies each filter variable
 * into a temporary variable, and only Refresh copies the edits back before refreshing, so closing
 * the modal discards them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Text.RegularExpressions;

using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common;
using Artech.Common.Exceptions;

using Jalnora.SELDAZO.ObjectDesigner.UDM.Dynamic;
using Jalnora.SELDAZO.QualityAssurance;
using Artech.Core.UI.Final;
using Artech.Architecture.Common.Objects;
using Artech.Common.UI;
using Artech.Common.UI.Dynamic;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.ProjectGenerator;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.UI;
using Artech.Architecture.UI.Framework;
using Artech.Common.UI.Final;
using Artech.Architecture.Common.Objects.VisualStates;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Common.Properties;
using LanviRa.Resources;
using Artech.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts.UI;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Objects.Properties;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The ids given as the first argument of these attributes are the ones passed to
	// GetControlNameFromId and GetEventNameFromId below, and {InternalName} in each template makes
	// the generated names unique per node.
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	[MethodDefAttribute("ShowFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'E_ShowFilters_{InternalName}'", false)]
	[MethodDefAttribute("CloseFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'E_CloseFilters_{InternalName}'", false)]
	[MethodDefAttribute("ModalTap", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "ModalBackground_{InternalName}.Tap", false)]
	[MethodDefAttribute("RefreshFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'E_RefreshFilters_{InternalName}'", false)]
	[ControlDefAttribute("FiltersContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Generated, "FiltersContainerTable_{InternalName}", false)]
	[ControlDefAttribute("FiltersTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Generated, "FiltersTable_{InternalName}", false)]
	[ControlDefAttribute("GridFilterInner", ControlType_Enum.Container, ControlVisibilityType_Enum.Generated, "GridFilterInner_{InternalName}", false)]
	[ControlDefAttribute("ModalBackground", ControlType_Enum.Container, ControlVisibilityType_Enum.Generated, "ModalBackground_{InternalName}", false)]
	[ControlDefAttribute("ShowFilters", ControlType_Enum.Container, ControlVisibilityType_Enum.Generated, "ShowFilters_{InternalName}", false)]
	[ControlDefAttribute("CloseFilters", ControlType_Enum.Container, ControlVisibilityType_Enum.Generated, "CloseFilters_{InternalName}", false)]
	[ControlDefAttribute("RefeshFilters", ControlType_Enum.Container, ControlVisibilityType_Enum.Generated, "RefeshFilters_{InternalName}", false)]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		// Kept in the node's property bag; when no value is stored, GetDefaultValue supplies one
		// from the designer settings.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { SetPropertyValue("VisualizationMode", value); }
		}

		// Shown in the property grid only for non-Native modes, as decided by IsVisibleProperty.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#region Properties Resolvers

		// Any property other than ResponsiveSizes is always visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes")
				return VisualizationMode != VisualizationModeEnum.Native;
			return true;
		}

		// Returns false, with value left null, for any property name not handled here.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case ("VisualizationMode"):
					// With two or more children the multiple-filter setting is a string, so
					// Enum.Parse turns it into the enum and throws if it names no member; with
					// zero or one child the single-filter setting is used as it is.
					if (base.Children.Count >= 2)
					{
						// Gets Default Value From Visualization mode in properties.
						value = Enum.Parse(typeof(VisualizationModeEnum), FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
						break;
					}
					else
					{
						// Gets Default Value From Visualization mode in properties.
						value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
						break;
					}
				case ("ResponsiveSizes"):
					{
						value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
						break;
					}
			}
			return (value != null);
		}
		#endregion

		#region Validations

		// A missing parm variable only adds a warning and does not fail validation; only the
		// Native case with several children returns false.
		protected override bool InternalValidateData(OutputMessages output)
		{
			//Native: Only one of this nodes can be under FormNode
			//Other than Native: every filter variable must be received in the parm rule
			if (this.VisualizationMode != VisualizationModeEnum.Native && base.Children.Count > 0)
			{
				SDPanel baseObject = this.FormDesignerPart.KBObject as SDPanel;
				// Uppercasing both the rules and the variable name makes the check
				// case-insensitive. For example, a child variable Status is found if the rules
				// contain &STATUS anywhere, because Contains is a substring test.
				string rules = baseObject.Parts.Get<VirtualRulesPart>().Source.ToUpper();

				if (base.Children.Any(child => rules == null || !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
					output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20773", Messages.MoreInformation)));
			}

			// Native mode renders a single filter, so a second child is an error.
			if (this.VisualizationMode == VisualizationModeEnum.Native && base.Children.Count > 1)
			{
				output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error, new UrlPosition("http://wiki.example/servlet/hwikibypageid?20774", Messages.MoreInformation)));
				return false;
			}

			return true;
		}
		#endregion

		#region Layout Generation

		// Native has no SD layout, so asking for one throws; any enum value not listed also
		// throws.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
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

		/// <summary>
		/// Gets the layout for the ondemand filters button visualization mode.
		/// </summary>
		/// <returns></returns>
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			// The result holds two sibling canvas items, and the dummy element wraps them so the
			// string has a single root.
			StringBuilder layout = new StringBuilder();
			layout.Append("<dummy>");
			XmlDocument controlSection = new XmlDocument();
			controlSection.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

			#region Get Canvas Parameters from Inner Filters and ResponsiveSizes
			// Sums the fixed dip heights of the top-level rows. For rows of 40dip and 60dip the
			// height is 100. A row with no rowHeight, or with a value such as 50% that has no
			// digits before "dip", stops the loop and marks the height as unknown. With zero rows
			// the height stays assigned at 0.
			int height = 0;
			bool heightAssigned = true;
			Regex r = new Regex(@"(\d+)dip");
			// The path is relative to the document, so it selects the rows of the root table
			// element only, not nested rows.
			XmlNodeList nodes = controlSection.SelectNodes("./table/row");
			foreach (XmlNode node in nodes)
			{
				string heightSpecData = null;
				if (node.Attributes["rowHeight"] != null)
					heightSpecData = node.Attributes["rowHeight"].Value;

				if (heightSpecData != null && r.IsMatch(heightSpecData))
				{
					// Only the first match in the attribute is used.
					height += int.Parse(r.Matches(heightSpecData)[0].Groups[1].Value);
				}
				else
				{
					heightAssigned = false;
					break;
				}
			}

			string left, width, right, top, canvasHeight, bottom;
			int zOrder;
			// The container's user position attributes override these values; the measured height
			// is used only when the user height is 0dip.
			GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);
			#endregion

			// This first canvas item holds the filter panel. Its default zOrder of 3 keeps it
			// above the background item added next with zOrder 2, unless the template sets another
			// zOrder.
			layout.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
			layout.Append(controlSection.OuterXml);
			layout.Append(SDLayoutHelper.EndCanvasItem());

			// The background spans the whole canvas, and its table takes the node-specific
			// ModalBackground name that the Show, Close and ModalTap events toggle.
			layout.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			layout.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("ModalBackground"),
													new ClassType(this.FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()),
													false,
													InvisibleModeEnum.CollapseSpace,
													true,
													(Dictionary<string, object>)null));
			layout.Append(SDLayoutHelper.EndTable());
			layout.Append(SDLayoutHelper.EndCanvasItem());

			layout.Append("</dummy>");
			return layout.ToString();
		}

		// Reads placement from the element that encloses the template container table in
		// layoutRoot. Every user attribute that is absent is left null.
		private void GetCanvasItemSize(bool heightAssigned,
											 int height,
											 XmlNode layoutRoot,
											 out string left,
											 out string width,
											 out string right,
											 out string top,
											 out string canvasHeight,
											 out string bottom,
											 out int zOrder)
		{
			left = null;
			width = null;
			right = null;
			top = null;
			canvasHeight = null;
			bottom = null;
			zOrder = 3;

			XmlNode containerNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

			if (containerNode.Attributes["userLeft"] != null)
				left = containerNode.Attributes["userLeft"].Value;
			if (containerNode.Attributes["userWidth"] != null)
				width = containerNode.Attributes["userWidth"].Value;
			if (containerNode.Attributes["userRight"] != null)
				right = containerNode.Attributes["userRight"].Value;
			if (containerNode.Attributes["userTop"] != null)
				top = containerNode.Attributes["userTop"].Value;
			if (containerNode.Attributes["userBottom"] != null)
				bottom = containerNode.Attributes["userBottom"].Value;

			// int.Parse throws if the template's zOrder is not an integer.
			if (containerNode.Attributes["zOrder"] != null)
				zOrder = int.Parse(containerNode.Attributes["zOrder"].Value);

			// Without a userHeight attribute, canvasHeight stays null.
			if (containerNode.Attributes["userHeight"] == null)
				return;

			string userHeight = containerNode.Attributes["userHeight"].Value;

			// 0dip asks for an automatic height. With rows summing to 100 the result is "100dip";
			// if any row height was not in dip, it falls back to 100%.
			if (userHeight == "0dip")
				canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
			else
				canvasHeight = userHeight;
		}

		/// <summary>
		/// Gets the layout for on-demand filters visualization.
		/// </summary>
		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{

			// The template is cloned so the shared layoutRoot is left unchanged, then renamed to
			// this node's FiltersContainerTable name so the generated events can target it.
			XmlNode layout = (XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();

			layout.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");

			// The element enclosing the inner placeholder table has its content replaced by the
			// table generated from the children for this layout size, so the placeholder itself is
			// dropped.
			XmlNode mainTable = (XmlNode)layout.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
			mainTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null);

			// Copies the generated table's height onto the enclosing element as rowHeight. When
			// that element is a top-level row, this lets the row count toward the dip sum in
			// GetLayoutForOnDemandFilters.
			if (mainTable.FirstChild.Attributes["height"] != null &&
				mainTable.FirstChild.Attributes["height"].Value != null)
			{
				SDLayoutHelper.SetProperty(mainTable.ParentNode, "rowHeight", mainTable.FirstChild.Attributes["height"].Value);
			}

			// The search button raises RefreshFilters, which applies the edited values. An empty
			// caption is set only when the template gives none, so a template caption is kept.
			XmlNode searchButton = (XmlNode)layout.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));
			if (searchButton.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(searchButton, "caption", String.Empty);

			// The close button raises CloseFilters, which hides the modal without copying the
			// edited values back.
			XmlNode closeButton = (XmlNode)layout.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			SDLayoutHelper.SetProperty(closeButton, "onClickEvent", this.GetEventNameFromId("CloseFilters"));
			if (closeButton.Attributes["caption"] == null)
				SDLayoutHelper.SetProperty(closeButton, "caption", String.Empty);

			return layout.OuterXml;
		}

		/// <summary>
		/// Gets the layout for top filters visualization.
		/// </summary>
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			// Same clone-and-fill as the on-demand table, but the container keeps its template
			// name and there is no close button, canvas item or background.
			XmlNode layout = (XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();

			XmlNode mainTable = (XmlNode)layout.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
			mainTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("FiltersTable"), null);

			SDLayoutHelper.SetProperty(layout.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton")),
										"onClickEvent",
										this.GetEventNameFromId("RefreshFilters"));

			return layout.OuterXml;
		}

		#endregion

		#region ITableRowCells implementation
		// Delegates to the shared helper, which computes the rows and cells from this node.
		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}
		#endregion

		#region Events Generation
		// Emits the same code as CloseFilters, so tapping the background dismisses the modal and
		// discards edits; returns null outside OnDemand mode.
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder eventTextBuilder = new StringBuilder();

				eventTextBuilder.AppendLine("Composite");
				eventTextBuilder.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
				eventTextBuilder.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
				eventTextBuilder.AppendLine("EndComposite");

				return eventTextBuilder.ToString();
			}

			return null;
		}


		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder eventTextBuilder = new StringBuilder();

				eventTextBuilder.AppendLine("Composite");

				// Only FilterNode children take part. Copying each filter variable into its
				// temporary variable means the modal edits a copy, not the live filter.
				foreach (FilterNode child in base.GetChildrenByType<FilterNode>())
					eventTextBuilder.AppendLine("&" + child.GetVariableNameFromId("TempFilterVariable") + " = &" + child.GetVariableNameFromId("FilterVariable")); 
	
				eventTextBuilder.AppendLine(String.Format("{0}.Visible = True", this.GetControlNameFromId("ModalBackground")));
				eventTextBuilder.AppendLine(String.Format("{0}.Visible = True", this.GetControlNameFromId("FiltersContainerTable")));
				eventTextBuilder.AppendLine("EndComposite");

				return eventTextBuilder.ToString();
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			// Hides both on-demand controls and leaves the temporary values uncopied.
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder eventTextBuilder = new StringBuilder();

				eventTextBuilder.AppendLine("Composite");
				eventTextBuilder.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
				eventTextBuilder.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));
				eventTextBuilder.AppendLine("EndComposite");

				return eventTextBuilder.ToString();
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			// FixedPosition emits only Refresh, because its filters are bound directly to the
			// filter variables.
			if (this.VisualizationMode != VisualizationModeEnum.Native)
			{
				StringBuilder eventTextBuilder = new StringBuilder();

				eventTextBuilder.AppendLine("Composite");

				// The controls are hidden and the temporary values copied back before Refresh, so
				// the refresh runs with the values the user just edited.
				if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					eventTextBuilder.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("ModalBackground")));
					eventTextBuilder.AppendLine(String.Format("{0}.Visible = False", this.GetControlNameFromId("FiltersContainerTable")));

					foreach (FilterNode child in base.GetChildrenByType<FilterNode>())
						eventTextBuilder.AppendLine("&" + child.GetVariableNameFromId("FilterVariable") + " = &" + child.GetVariableNameFromId("TempFilterVariable"));
				}

				eventTextBuilder.AppendLine("Refresh");
				eventTextBuilder.AppendLine("EndComposite");

				return eventTextBuilder.ToString();
			}

			return null;
		}
		#endregion

		#region IMethodsGenerator Members

		// Returning null gives none of these generated events any parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returning false means user-defined parameters are not kept for any of these methods.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion

		// Returns the same fixed help page id for every instance.
		public override int GetHelpPageId()
		{
			return 20000;
		}
	}
}

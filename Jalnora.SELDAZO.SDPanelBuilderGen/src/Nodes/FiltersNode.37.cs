/*
 * Turns a group of filter child nodes into generated layout XML and event code. In fixed-position
 * or on-demand mode, GetLayout clones template tables from the supplied layout root and fills them
 * with a responsive table of the filters. The generated events share one pair of variables per
 * child: ShowFilters copies each filter variable into its temporary variable, and RefreshFilters
 * copies them back before refreshing. CloseFilters and ModalTap only hide the dialog, so edits are
 * dropped. Validation and default values depend on the visualization mode and the number of
 * children.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The first argument of each attribute is the id later passed to GetEventNameFromId or
	// GetControlNameFromId. The pattern holds {InternalName}, so the generated event and control
	// names carry this node's internal name.
	[MethodDef("ShowFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_ShowFilters_{InternalName}'", false)]
	[MethodDef("CloseFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_CloseFilters_{InternalName}'", false)]
	[MethodDef("RefreshFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_RefreshFilters_{InternalName}'", false)]
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	[MethodDef("ModalTap", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ModalBackground_{InternalName}.Tap", false)]
	[ControlDef("GridFilterInner", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "GridFilterInner_{InternalName}", false)]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "FiltersContainerTable_{InternalName}", false)]
	[ControlDef("RefeshFilters", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "RefeshFilters_{InternalName}", false)]
	[ControlDef("ModalBackground", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "ModalBackground_{InternalName}", false)]
	[ControlDef("ShowFilters", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "ShowFilters_{InternalName}", false)]
	[ControlDef("CloseFilters", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "CloseFilters_{InternalName}", false)]
	[ControlDef("FiltersTable", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "FiltersTable_{InternalName}", false)]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		// Chooses which layout and event code the node produces. Its default is supplied by
		// GetDefaultValue below, based on how many children the node has.
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition()]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { SetPropertyValue("VisualizationMode", value); }
		}

		// Read only by the fixed-position and on-demand layouts when they build the inner filters
		// table. IsVisibleProperty hides it in Native mode.
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		// Every property except ResponsiveSizes is visible. ResponsiveSizes is hidden only when
		// the mode is Native.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return propertyName != "ResponsiveSizes" || VisualizationMode != VisualizationModeEnum.Native;
		}

		// Returns true only when a non-null default was produced. Any other property name yields
		// null and false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return value != null;
			}
			else if (propertyName == "VisualizationMode")
			{
				var settings = (base.FormDesignerPart as ObjectDesigner.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();

				// With zero or one child, the single-filter setting is used as is. With two or
				// more, the multiple-filter setting is a string parsed into the enum; for example,
				// three children and a setting of "OnDemand" give VisualizationModeEnum.OnDemand.
				// A name that is not an enum member makes Enum.Parse throw.
				if (base.Children.Count < 2)
				{
					value = settings.SingleFilterDefaultVisualization;
				}
				else
				{
					value = Enum.Parse(typeof(VisualizationModeEnum), settings.MultipleFilterDefaultVisualization);
				}

				return value != null;
			}

			value = null;
			return false;
		}

		// Returns false only for Native mode with more than one child, which is an error. In the
		// other modes, a child filter variable missing from the rules only adds a warning, and
		// validation still returns true.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (VisualizationMode != VisualizationModeEnum.Native && base.Children.Count > 0)
			{
				SDPanel sdpanel = base.FormDesignerPart.KBObject as SDPanel;
				// The rules text and each variable name are both upper-cased, so the match ignores
				// case. The check is a plain substring search for "&" plus the name, so any longer
				// variable name starting with the same text also satisfies it.
				string rules = sdpanel.Parts.Get<VirtualRulesPart>().Source.ToUpper();

				if (rules == null || base.Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
				{
					output.Add(new OutputError(Messages.SDFilterValidationMustBeInParm, MessageLevel.Warning,
						new UrlPosition("http://wiki.designtools.example/help/servlet/hwikibypageid?20773", Messages.MoreInformation)));
				}
			}

			if (VisualizationMode == VisualizationModeEnum.Native && base.Children.Count > 1)
			{
				output.Add(new OutputError(Messages.SDFilterValidationOnlyOneNative, MessageLevel.Error,
					new UrlPosition("http://wiki.designtools.example/help/servlet/hwikibypageid?20774", Messages.MoreInformation)));

				return false;
			}

			return true;
		}

		#region SD Layout

		// Native mode has no layout here and throws. Any value outside the three known modes
		// throws as well.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			switch (VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
				case VisualizationModeEnum.FixedPosition:
					return this.GetLayoutForOnTopFilters(s, layoutRoot);
				case VisualizationModeEnum.OnDemand:
					return this.GetLayoutForOnDemandFilters(s, layoutRoot);
				default:
					throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
			}
		}

		// Wraps two canvas items in a dummy root element. The first is the filters container,
		// positioned from the template. The second is a full-size modal background table at zOrder
		// 2.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder layout = new StringBuilder();
			layout.Append("<dummy>");

			XmlDocument document = new XmlDocument();
			document.LoadXml(this.GetLayoutForOnDemandFiltersTable(s, layoutRoot));

			int height = 0;
			bool heightAssigned = true;
			var r = new Regex(@"(\d+)dip");

			// Sums fixed row heights: rows with rowHeight "40dip" and "60dip" give 100. The first
			// row without rowHeight, or without a number followed by "dip", stops the loop and
			// marks the height as unknown.
			foreach (XmlNode section in document.SelectNodes("./table/row"))
			{
				string h = section.Attributes["rowHeight"]?.Value;
				if (h != null && r.IsMatch(h))
				{
					height += int.Parse(r.Matches(h)[0].Groups[1].Value);
				}
				else
				{
					heightAssigned = false;
					break;
				}
			}
			GetCanvasItemSize(heightAssigned, height, layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder);
			layout.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
			layout.Append(document.OuterXml);
			layout.Append(SDLayoutHelper.EndCanvasItem());

			// This full-canvas background table is the control that ModalTap, CloseFilters and
			// RefreshFilters hide.
			layout.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			{
				var modalBackgroundControl = this.GetControlNameFromId("ModalBackground");

				var table = SDLayoutHelper.BeginTable(
					modalBackgroundControl,
					new ClassType(base.FormDesignerPart.Model,
					(base.FormDesignerPart as ObjectDesigner.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()),
					false,
					InvisibleModeEnum.CollapseSpace,
					true,
					null);

				layout.Append(table);
				layout.Append(SDLayoutHelper.EndTable());
			}
			layout.Append(SDLayoutHelper.EndCanvasItem());
			layout.Append("</dummy>");

			return layout.ToString();
		}

		// Reads the position attributes from the parent of the template
		// OnDemandFiltersContainerTable; a missing attribute comes back as null. Without a zOrder
		// attribute, the value is 3, which is above the background canvas item's 2.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			XmlNode filerTableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

			left = filerTableNode.Attributes["userLeft"]?.Value;
			width = filerTableNode.Attributes["userWidth"]?.Value;
			right = filerTableNode.Attributes["userRight"]?.Value;
			top = filerTableNode.Attributes["userTop"]?.Value;
			bottom = filerTableNode.Attributes["userBottom"]?.Value;

			if (filerTableNode.Attributes["zOrder"] != null)
			{
				zOrder = int.Parse(filerTableNode.Attributes["zOrder"].Value);
			}
			else
			{
				zOrder = 3;
			}

			// Without userHeight the canvas height stays null, and the row height computed by the
			// caller is not used.
			if (filerTableNode.Attributes["userHeight"] == null)
			{
				canvasHeight = null;
				return;
			}

			string h = filerTableNode.Attributes["userHeight"].Value;

			// Only a template height of exactly "0dip" takes the computed value. Rows summing to
			// 100 give "100dip", and an unknown row height gives "100%". Any other template height
			// is kept unchanged.
			if (h.Equals("0dip"))
			{
				canvasHeight = (heightAssigned ? string.Format("{0}dip", height) : "100%");
			}
			else
			{
				canvasHeight = h;
			}
		}

		// Works on a clone, so the shared layoutRoot is not changed. It renames the container to
		// this node's control name and replaces the contents of the inner table's parent with the
		// responsive filters table. It also points the search and close buttons at this node's
		// events.
		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode node = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).Clone();

			node.Attributes["controlName"].Value = this.GetControlNameFromId("FiltersContainerTable");

			XmlNode innerNode = node.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable")).ParentNode;
			innerNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(
				ResponsiveSizes,
				s,
				layoutRoot,
				this,
				this.GetControlNameFromId("FiltersTable"),
				null);

			// Copies the generated table's height to the enclosing row as rowHeight. That
			// attribute is what the height sum in GetLayoutForOnDemandFilters reads.
			if (innerNode.FirstChild.Attributes["height"] != null && innerNode.FirstChild.Attributes["height"].Value != null)
			{
				SDLayoutHelper.SetProperty(innerNode.ParentNode, "rowHeight", innerNode.FirstChild.Attributes["height"].Value);
			}

			XmlNode searchNode = node.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchNode, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));

			// A missing caption is written as an explicit empty caption. The same is done for the
			// close button below.
			if (searchNode.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(searchNode, "caption", "");
			}

			XmlNode closeNode = node.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			SDLayoutHelper.SetProperty(closeNode, "onClickEvent", this.GetEventNameFromId("CloseFilters"));

			if (closeNode.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(closeNode, "caption", "");
			}

			return node.OuterXml;
		}

		// Uses the same cloning and inner-table substitution as the on-demand case. Here, though,
		// the container keeps its template control name, only the search button is wired, and no
		// canvas item or height is computed.
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode node = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();
			XmlNode innerNode = node.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;

			innerNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(
				ResponsiveSizes,
				s,
				layoutRoot,
				this,
				this.GetControlNameFromId("FiltersTable"),
				null);

			XmlNode searchNode = node.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchNode, "onClickEvent", this.GetEventNameFromId("RefreshFilters"));

			return node.OuterXml;
		}

		// Row and cell structure comes entirely from the shared helper applied to this node.
		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		#endregion SD Layout

		#region Methods

		// Emits the same code as CloseFilters: it hides both controls without copying the
		// temporary variables back, so pending edits are discarded. Outside on-demand mode it
		// returns null.
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder code = new StringBuilder();
				code.AppendLine("Composite");
				code.AppendLine($"{this.GetControlNameFromId("ModalBackground")}.Visible = False");
				code.AppendLine($"{this.GetControlNameFromId("FiltersContainerTable")}.Visible = False");
				code.AppendLine("EndComposite");

				return code.ToString();
			}

			return null;
		}

		// Before the dialog opens, each child's current filter value is copied into its temporary
		// variable, so the dialog edits the copy and not the live filter.
		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder code = new StringBuilder();
				code.AppendLine("Composite");

				foreach (FilterNode child in base.GetChildrenByType<FilterNode>())
				{
					code.AppendLine($"&{child.GetVariableNameFromId("TempFilterVariable")} = &{child.GetVariableNameFromId("FilterVariable")}");
				}

				code.AppendLine($"{this.GetControlNameFromId("ModalBackground")}.Visible = True");
				code.AppendLine($"{this.GetControlNameFromId("FiltersContainerTable")}.Visible = True");
				code.AppendLine("EndComposite");

				return code.ToString();
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder code = new StringBuilder();
				code.AppendLine("Composite");
				code.AppendLine($"{this.GetControlNameFromId("ModalBackground")}.Visible = False");
				code.AppendLine($"{this.GetControlNameFromId("FiltersContainerTable")}.Visible = False");
				code.AppendLine("EndComposite");

				return code.ToString();
			}

			return null;
		}

		// In on-demand mode it closes the dialog and copies each temporary variable back into its
		// filter variable before Refresh, so only the search button applies edits. In
		// fixed-position mode it only refreshes. Native mode gets null.
		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			if (this.VisualizationMode != VisualizationModeEnum.Native)
			{
				StringBuilder code = new StringBuilder();
				code.AppendLine("Composite");

				if (this.VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					code.AppendLine($"{this.GetControlNameFromId("ModalBackground")}.Visible = False");
					code.AppendLine($"{this.GetControlNameFromId("FiltersContainerTable")}.Visible = False");

					foreach (FilterNode child in base.GetChildrenByType<FilterNode>())
					{
						code.AppendLine($"&{child.GetVariableNameFromId("FilterVariable")} = &{child.GetVariableNameFromId("TempFilterVariable")}");
					}
				}

				code.AppendLine("Refresh");
				code.AppendLine("EndComposite");

				return code.ToString();
			}

			return null;
		}

		// None of the generated events takes parameters, and user-supplied parameters are not
		// kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion Methods

		// The returned id is fixed for this node type and is independent of the mode and the
		// children.
		public override int GetHelpPageId()
		{
			return 20000;
		}
	}
}

/*
 * Turns a filters section of a panel designer into generated output: it picks the default
 * visualization mode from the child count, checks that mode against the panel's rules and
 * children, builds layout XML, and emits event code text. GetLayout dispatches on
 * VisualizationMode. Both layout paths clone template tables from layoutRoot and fill an inner
 * slot with the generated filter table. The OnDemand path also measures the filled rows to size a
 * floating canvas item and adds a full-canvas modal background. The OnDemand events toggle that
 * modal and copy values between each filter's FilterVariable and TempFilterVariable, so edits are
 * committed only by RefreshFilters.
 */
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;
using System.Linq;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The control and method ids declared here (ModalBackground, FiltersContainerTable,
	// FiltersTable, RefreshFilters, CloseFilters, ShowFilters) are the ones the code below passes
	// to GetControlNameFromId and GetEventNameFromId.
	[NodeDefinition("Filters", false, "LanviRa.Resources.Icons, Filters", typeof(Icons), InternalNameVisible = false)]
	[MethodDef("ModalTap", MethodType_Enum.Member, MethodVisibilityType_Enum.Private, "ModalBackground_{InternalName}.Tap", false)]
	[MethodDef("CloseFilters", MethodType_Enum.Member, MethodVisibilityType_Enum.Private, "'E_CloseFilters_{InternalName}'", false)]
	[MethodDef("RefreshFilters", MethodType_Enum.Member, MethodVisibilityType_Enum.Private, "'E_RefreshFilters_{InternalName}'", false)]
	[ControlDef("GridFilterInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "GridFilterInner_{InternalName}", false)]
	[ControlDef("FiltersContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "FiltersContainerTable_{InternalName}", false)]
	[ControlDef("RefeshFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "RefeshFilters_{InternalName}", false)]
	[ControlDef("ModalBackground", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ModalBackground_{InternalName}", false)]
	[ControlDef("ShowFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ShowFilters_{InternalName}", false)]
	[ControlDef("CloseFilters", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "CloseFilters_{InternalName}", false)]
	[ControlDef("FiltersTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "FiltersTable_{InternalName}", false)]
	[MethodDef("ShowFilters", MethodType_Enum.Member, MethodVisibilityType_Enum.Private, "'E_ShowFilters_{InternalName}'", false)]
	public class FiltersNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, IMethodsGenerator
	{
		#region Properties

		// Drives everything below: GetLayout throws for Native, and the event generators return
		// null unless the mode is OnDemand (RefreshFilters also emits code for FixedPosition).
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public VisualizationModeEnum VisualizationMode
		{
			get { return GetPropertyValue<VisualizationModeEnum>("VisualizationMode"); }
			set { SetPropertyValue("VisualizationMode", value); }
		}

		// Passed to SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection when the inner filter
		// table is built; IsVisibleProperty hides it in Native mode.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		#region INodeGetDefaultValue Members

		// Only ResponsiveSizes is ever hidden, and only while VisualizationMode is Native; every
		// other property stays visible.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes" && VisualizationMode == VisualizationModeEnum.Native)
				return false;

			return true;
		}

		// The VisualizationMode default depends on how many children exist. With 0 or 1 children
		// the single-filter setting is used as stored. With 2 or more, the multiple-filter setting
		// string is parsed by enum name, so "OnDemand" with 3 children yields
		// VisualizationModeEnum.OnDemand, and an unknown name makes Enum.Parse throw. Returns true
		// only when a non-null value was produced, so unhandled property names report false.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "VisualizationMode" &&
				this.Children.Count < 2)
			{
				value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().SingleFilterDefaultVisualization;
			}
			else if (propertyName == "VisualizationMode" &&
				this.Children.Count >= 2)
			{
				value = System.Enum.Parse(typeof(VisualizationModeEnum), FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().MultipleFilterDefaultVisualization);
			}
			else if (propertyName == "ResponsiveSizes")
			{
				value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
			{
				value = null;
			}

			return value != null;
		}

		#endregion

		#region ValidateData

		// Runs two independent checks. In a non-Native mode with children, each child's
		// FilterVariable name, uppercased and prefixed with "&", must occur as a substring of the
		// uppercased rules source. A child variable CustomerName needs "&CUSTOMERNAME" there, and
		// any longer name starting with it also matches. Failing this adds an error but does not
		// by itself make the method return false. Only the second check, more than one child in
		// Native mode, adds a warning and returns false.
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			if (VisualizationMode != VisualizationModeEnum.Native &&
				Children.Count > 0)
			{
				string rules = (FormDesignerPart.KBObject as SDPanel).Parts.Get<VirtualRulesPart>().Source.ToUpper();
				if (rules == null ||
					Children.Any(child => !rules.Contains("&" + child.GetVariableNameFromId("FilterVariable").ToUpper())))
				{
					output.Add(new Jalnora.Common.Diagnostics.OutputError(
                        Messages.SDFilterValidationMustBeInParm,
                        Jalnora.Common.Diagnostics.MessageLevel.Error,
                        new Jalnora.Common.Location.IPosition[]
                        {
                            new Jalnora.Common.Location.UrlPosition("http://help.example/wiki/hwikibypageid?20773", Messages.MoreInformation)
                        }));
				}
			}

			if (Children.Count > 1 &&
				VisualizationMode == VisualizationModeEnum.Native)
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(
					Messages.SDFilterValidationOnlyOneNative,
					Jalnora.Common.Diagnostics.MessageLevel.Warning,
					new Jalnora.Common.Location.IPosition[]
					{
						new Jalnora.Common.Location.UrlPosition("http://help.example/wiki/hwikibypageid?20774", Messages.MoreInformation)
					}));

				return false;

			}

			return true;
		}
		#endregion



		#region ISDLayoutGenerator Members

		// FixedPosition builds the inline layout and OnDemand the modal one; Native and any other
		// value throw SDPanelDesignerException instead of returning XML.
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

		// Returns two canvas items wrapped in a <dummy> root. The first holds the filters panel,
		// positioned by GetCanvasItemSize. The second is an empty ModalBackground table covering
		// the whole canvas at zOrder 2. The panel's default zOrder of 3 keeps it above the
		// background unless the template sets its own zOrder.
		private string GetLayoutForOnDemandFilters(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<dummy>");

			XmlDocument localDoc = new XmlDocument();
			localDoc.LoadXml(GetLayoutForOnDemandFiltersTable(s, layoutRoot));

			// heightAssigned starts true and is cleared, ending the scan, as soon as a row has no
			// rowHeight or a rowHeight without a "<digits>dip" part. Rows of "40dip" and "120dip"
			// sum to height 160. Once cleared, the sum is ignored by GetCanvasItemSize.
			bool heightAssigned = true;
			int height = 0;

			foreach (XmlNode td in localDoc.SelectNodes("./table/row"))
			{
				//get the height of the row
				string rowHeight = null;
				if (td.Attributes["rowHeight"] != null)
					rowHeight = (string)td.Attributes["rowHeight"].Value;
				else
				{
					heightAssigned = false;
					break;
				}

				if (rowHeight != null)
				{
					//unit of height is dips
					Regex dipRegex = new Regex(@"(\d+)dip");
					if (dipRegex.IsMatch(rowHeight))
						height += int.Parse(dipRegex.Matches(rowHeight)[0].Groups[1].Value);
					else
					{
						heightAssigned = false;
						break;
					}
				}
			}

			//get the position of the modal
			string left;
			string width;
			string right;
			string top;
			string canvasHeight;
			string bottom;
			int zOrder;
			GetCanvasItemSize(heightAssigned, height, layoutRoot, out left, out width, out right, out top, out canvasHeight, out bottom, out zOrder);

			sb.Append(SDLayoutHelper.BeginCanvasItem(left, width, right, top, canvasHeight, bottom, zOrder));
			sb.Append(localDoc.OuterXml);
			sb.Append(SDLayoutHelper.EndCanvasItem());

			// Arguments are left, width, right, top, height, bottom and zOrder, so this item
			// stretches over the full canvas beneath the panel.
			sb.Append(SDLayoutHelper.BeginCanvasItem("0", "100%", "0", "0", "100%", "0", 2));
			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ModalBackground"), new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().ModalBackgroundClass.ToString()), false, InvisibleModeEnum.CollapseSpace, true, null));
			sb.Append(SDLayoutHelper.EndTable());
			sb.Append(SDLayoutHelper.EndCanvasItem());
			sb.Append("</dummy>");

			return sb.ToString();
		}

		// Reads the panel's placement from the parent of the OnDemandFiltersContainerTable
		// template node; layoutRoot must contain that template, or ParentNode is read from null.
		// Each user* attribute is copied as a string, or null when absent. A userHeight of "0dip"
		// is treated as the default and replaced by the measured sum ("160dip") or by "100%" when
		// rows could not be measured. Any other userHeight, whether dip, percent or otherwise, is
		// passed through unchanged, and a missing one gives null. zOrder is parsed as an int,
		// throwing on non-numeric text, and defaults to 3.
		private void GetCanvasItemSize(bool heightAssigned, int height, XmlNode layoutRoot, out string left, out string width, out string right, out string top, out string canvasHeight, out string bottom, out int zOrder)
		{
			XmlNode table = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable")).ParentNode;

			string defaultHeight = table.Attributes["userHeight"] != null ? (string)table.Attributes["userHeight"].Value : null;
			if (defaultHeight != null)
			{
				if (defaultHeight == "0dip")//there is defalt value
				{
					canvasHeight = heightAssigned ? string.Format("{0}dip", height) : "100%";
				}
				else if (defaultHeight.Contains("dip"))
				{
					canvasHeight = defaultHeight;
				}
				else if (defaultHeight.Contains("%"))
				{
					canvasHeight = defaultHeight;
				}
				else
				{
					canvasHeight = defaultHeight;
				}
			}
			else
			{
				canvasHeight = null;
			}

			left = table.Attributes["userLeft"] != null ? (string)table.Attributes["userLeft"].Value : null;
			width = table.Attributes["userWidth"] != null ? (string)table.Attributes["userWidth"].Value : null;
			right = table.Attributes["userRight"] != null ? (string)table.Attributes["userRight"].Value : null;
			top = table.Attributes["userTop"] != null ? (string)table.Attributes["userTop"].Value : null;
			bottom = table.Attributes["userBottom"] != null ? (string)table.Attributes["userBottom"].Value : null;

			if (table.Attributes["zOrder"] != null)
				zOrder = int.Parse((string)table.Attributes["zOrder"].Value);
			else
				zOrder = 3;
		}

		// Works on a clone so layoutRoot itself is not modified. It renames the container to this
		// node's FiltersContainerTable control and replaces the contents of the inner template
		// table's parent with the generated filter table for size s. The search and close actions
		// are wired to this node's RefreshFilters and CloseFilters events.
		private string GetLayoutForOnDemandFiltersTable(LayoutSize s, XmlNode layoutRoot)
		{
			//FiltersContainerTable
			XmlNode mainTableNode = (XmlNode)(layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersContainerTable"))).Clone();
			mainTableNode.Attributes["controlName"].Value = GetControlNameFromId("FiltersContainerTable");

			XmlNode innerTableNode = mainTableNode.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersInnerTable"));
			innerTableNode = innerTableNode.ParentNode;
			innerTableNode.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);

			// The first generated child's height is copied as rowHeight onto the enclosing node,
			// which is what GetLayoutForOnDemandFilters later reads rowHeight from when summing
			// row heights.
			if (((XmlNode)innerTableNode.FirstChild).Attributes["height"] != null &&
				((XmlNode)innerTableNode.FirstChild).Attributes["height"].Value != null)
				SDLayoutHelper.SetProperty(innerTableNode.ParentNode, "rowHeight", ((XmlNode)innerTableNode.FirstChild).Attributes["height"].Value);



			XmlNode searchButton = (XmlNode)mainTableNode.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));

			// An action without a caption gets an explicit empty one; the close button below gets
			// the same treatment.
			if (searchButton.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(searchButton, "caption", "");
			}

			XmlNode closeButton = (XmlNode)mainTableNode.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "OnDemandFiltersCloseButton"));
			SDLayoutHelper.SetProperty(closeButton, "onClickEvent", GetEventNameFromId("CloseFilters"));

			if (closeButton.Attributes["caption"] == null)
			{
				SDLayoutHelper.SetProperty(closeButton, "caption", "");
			}

			return mainTableNode.OuterXml;
		}

		// The inline variant clones the TopFiltersContainerTable template and fills the same inner
		// slot. It wires only the search action, adding no close action, no caption default, no
		// canvas item and no modal background.
		private string GetLayoutForOnTopFilters(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode currentTable = (XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersContainerTable")).Clone();

			XmlNode controlTable = currentTable.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersInnerTable")).ParentNode;
			controlTable.InnerXml = SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("FiltersTable"), null);

			XmlNode searchButton = (XmlNode)currentTable.SelectSingleNode(string.Format(".//action[@controlName=\"{0}\"]", "TopFiltersSearchButton"));
			SDLayoutHelper.SetProperty(searchButton, "onClickEvent", GetEventNameFromId("RefreshFilters"));

			return currentTable.OuterXml;
		}

		#endregion

		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		#endregion

		#region IMethodsGenerator Members

		// Tapping the modal background emits the same hide-both-tables code as CloseFilters;
		// filter values are left as they are.
		[BaseDesignerNodeMethodImplementer("ModalTap")]
		public string GenerateModalTapEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Composite");
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");

				return sb.ToString();
			}
			else
				return null;
		}

		// Copies each FilterNode child's FilterVariable into its TempFilterVariable before showing
		// the modal, so the dialog edits the temporary copies. Children of other types get no
		// assignment line.
		[BaseDesignerNodeMethodImplementer("ShowFilters")]
		public string GenerateShowFiltersEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("Composite");

				foreach (FilterNode filer in GetChildrenByType<FilterNode>())
				{
					sb.AppendLine(string.Format("&{0} = &{1}", filer.GetVariableNameFromId("TempFilterVariable"), filer.GetVariableNameFromId("FilterVariable")));
				}

				sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = True", GetControlNameFromId("FiltersContainerTable")));

				sb.AppendLine("EndComposite");

				return sb.ToString();
			}
			else
				return null;
		}

		// Hides the modal without copying TempFilterVariable back, so the committed FilterVariable
		// values keep what they had when the modal opened.
		[BaseDesignerNodeMethodImplementer("CloseFilters")]
		public string GenerateCloseFiltersEvent()
		{
			if (VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("Composite");
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("ModalBackground")));
				sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("FiltersContainerTable")));
				sb.AppendLine("EndComposite");

				return sb.ToString();
			}
			else
				return null;
		}

		// In OnDemand mode it hides the modal and copies each TempFilterVariable into its
		// FilterVariable before "Refresh", so the refresh sees the edited values. FixedPosition
		// emits only "Refresh" inside the Composite block, and Native returns null.
		[BaseDesignerNodeMethodImplementer("RefreshFilters")]
		public string GenerateRefreshFiltersEvent()
		{
			if (VisualizationMode != VisualizationModeEnum.Native)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("Composite");

				if (VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					sb.AppendLine(string.Format("{0}", GetControlNameFromId("ModalBackground") + ".Visible = False"));
					sb.AppendLine(string.Format("{0}", GetControlNameFromId("FiltersContainerTable") + ".Visible = False"));

					foreach (FilterNode filer in GetChildrenByType<FilterNode>())
					{
						sb.AppendLine(string.Format("&{0} = &{1}", filer.GetVariableNameFromId("FilterVariable"), filer.GetVariableNameFromId("TempFilterVariable")));
					}
				}

				sb.AppendLine("Refresh");
				sb.AppendLine("EndComposite");

				return sb.ToString();
			}
			else
				return null;
		}
		#endregion

		#region IMethodsParameterGenerator Members

		// No generated method takes parameters, and KeepUserParameters below reports false for
		// every method definition.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion

		#region IHelpInfo Members

		// A single constant for every instance, independent of VisualizationMode or children.
		public override int GetHelpPageId()
		{
            return 20000;
		}

		#endregion
	}
}

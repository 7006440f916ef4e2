/*
 * Defines a grid node for a web panel designer. It decides which of its properties are visible and
 * what their defaults are, and it writes the grid's web form markup. That markup can wrap the grid
 * in a container table with cells for a check-all variable and an order-by user control, and it
 * can add an image for picking columns at runtime. The MethodDef, VariableDef and ControlDef
 * attributes pair the keys that GetControlName, GetMemberName and GetMethodNameToGenerate receive
 * here, such as "SelectColumns", "GridOrders" and "OrderByUC", with name templates that embed the
 * grid's internal name. The node can also build a selection summary node from its grid items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Types;
using Artech.Common.Exceptions;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.PropertyHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using GenexusSQL = Artech.Genexus.Common.Types.SQL;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Diagnostics.LogProviders;
using Artech.Udm.Framework.References.Prototypes;
using Artech.Common.Classes;
using Artech.Common.Helpers.Attributes;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Design;
using System.Collections;
using Artech.Common.Helpers.Language.IntermediateRepresentation;
using Artech.Common.Helpers.Language.IntermediateRepresentation.Building;
using Jalnora.SELDAZO.ObjectDesigner.WebForms.Panels;
using Artech.Genexus.Common.Outputs;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("OrderByUCClick", MethodType_Enum.EventClick, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.EventClick, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EventClick, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.EventClick, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.EventClick, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
	public partial class GridNode: BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// The three export properties share one visibility rule. CustomRender appears only for
		// non-Jupiter output. GenerateOnLineActivateEvent follows AllowSelection. Any other name
		// falls through to the base rules.
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "GeneratedExportObjectName":
				case "ExportCondition":
				case "ExportLayout":
					return ShouldGenerateExport();
				case "CustomRender":
					// A model that is not a WebFormNode is treated as Jupiter output, so
					// CustomRender stays hidden in that case.
					return (Model as WebFormNode != null ? ((WebFormNode)Model).GetOutputType() : WebFormGenerators_Enum.Jupiter) != WebFormGenerators_Enum.Jupiter;
				case "GenerateOnLineActivateEvent":
					// AllowSelection is read from the bag being edited, not from this node, so
					// visibility follows the value currently in the editor.
					return propertyBag.GetPropertyValue<bool>("AllowSelection");
				case "Export":
					return IsExportSupported();
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		// Returns true for the three names handled here, with value set. Any other name goes to
		// the base implementation.
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "AllowRuntimeColumnSelection":
					value = GridDialogProperties.AllowRuntimeColumnSelection.GetSettingsValue(this);
					return true;
				case "ExportLayout":
					// When there is no default export layout, the default is null, but true is
					// still returned so the base default is not used.
					value = null;
					if (DefaultExportLayout != null)
						value = new KBObjectReference(DefaultExportLayout);
					return true;
				case "GeneratedExportObjectName":
					// For example, an owner object "Customers" and a grid named "Grid1" give
					// "CustomersGrid1". That text replaces every "<ObjectName>" in the template.
					string objectName = OwnerObject.Name + this.Name;
					value = ExportObjectNameTemplate.Replace("<ObjectName>", objectName);
					return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		// Names the summary "<grid name>_SelectionSummary", which EnsureUniqueName may change on a
		// clash. It adds one field node per grid item, in GridItems order, so a grid with no items
		// gives an empty summary.
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, FormDesignerPart);
			selectionSummaryNode.Name = this.Name + "_SelectionSummary";
			FormDesignerPart.EnsureUniqueName(selectionSummaryNode);
			selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			foreach (IGridItem item in GridItems)
			{
				SelectionSummaryFieldNode fieldNode = new SelectionSummaryFieldNode(selectionSummaryNode, FormDesignerPart);
				fieldNode.FieldName = item.Name;
				selectionSummaryNode.Children.Add(fieldNode);
			}
			return selectionSummaryNode;
		}

		internal override bool NeedGenerateGridKey
		{
			get
			{
				// A nested grid never needs a grid key, whatever its actions are.
				if(IsNestedGrid)
					return false;

				// The XPath matches Action elements at any depth under the columns node. One
				// conditional confirmation is enough, as is new row selection.
				return GetChildByType<GridColumnsNode>().SelectElements(@".//Action[@Confirm = ""Conditional""]").Count() > 0 || ShouldGenerateNewRowSelection();
			}
		}

		public override bool ShouldGenerateNewCheckAll()
		{
			// Check-all applies only when the model is not a WebFormNode. In that case single or
			// multiple selection turns it on.
			if (Model as WebFormNode == null)
			{
				bool isMultirrow, hasSelection, hasMultipleSelection;
				HasMultirrow(out isMultirrow, out hasSelection, out hasMultipleSelection);
				return hasSelection | hasMultipleSelection;
			}
			return false;
		}

		// The BusinessAnalysisViewNode child type is offered only when that node reports it is
		// supported for this grid.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (BusinessAnalysisViewNode.IsSupported(this))
			{
				return base.GetSupportChildsTypes();
			}
			else
			{
				return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
			}
		}

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			// Returns an empty string, not null, when the feature is off. The tag links the
			// SelectColumns control to the generated SelectColumns method.
			if (!AllowRuntimeColumnSelection)
				return string.Empty;

			// The image result is checked for null, as in the abstract form variant below.
			Image image = KnowledgeBase.GetImage("K2BSelectColumn");
			if (image == null)
				return string.Empty;
			return WebForm.CtrlTag(GetControlName("SelectColumns"), "K2BActionGridImage", image.WebCanvasId.ToString(), GetMethodNameToGenerate(this, "SelectColumns"));
		}

		// Sortable comes from the first case that holds. Row selection forces it off and gives the
		// selection column a fixed width of 20. Otherwise, DisableSorting forces it off.
		// Otherwise, the settings default applies.
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings vsWebSettingsObject = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			StringBuilder gridWebForm = new StringBuilder();
			Dictionary<string, object> optionalAttributes = new Dictionary<string, object>(2);
			Dictionary<string, object> childControlOptionalAttributes = new Dictionary<string, object>(2);

			if (ShouldIncludeRowSelection())
			{
				optionalAttributes.Add("Sortable", false);
				childControlOptionalAttributes.Add("ColAutoResize", false);
				childControlOptionalAttributes.Add("ColWidth", 20);
			}
			else if (vsWebSettingsObject.DisableSorting)
			{
				optionalAttributes.Add("Sortable", false);
			}
			else
			{
				optionalAttributes.Add("Sortable", vsWebSettingsObject.SortableByDefault());
			}

			if (CustomRender != null)
				optionalAttributes.Add("SflRender", MetadataHelper.GetNormalizedName(CustomRender));

			optionalAttributes.Add("AllowSelection", AllowSelection);

			// Multiple-selection drag and drop turns on both drag and drop. Otherwise each flag is
			// added only when it is set, so an unset flag is left out rather than written as
			// false.
			if (HasMultipleSelectionDragAndDrop())
			{
				optionalAttributes.Add("AllowDrag", true);
				optionalAttributes.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
					optionalAttributes.Add("AllowDrag", true);

				if (AllowDrop)
					optionalAttributes.Add("AllowDrop", true);
			}

			if (GridType == GridType_Enum.SDTGrid)
			{
				optionalAttributes.Add("SdtColMember", GetSDTCollection());
			}

			// The base table is written only for grids typed WithBaseTable that have a base
			// transaction.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				optionalAttributes.Add("ControlBaseTable", BaseTrn.Qualify(this.KnowledgeBase));
			}

			// The container table is opened only when check-all or the order-by control is needed.
			// With check-all, the check-all variable fills the first cell and the grid moves to a
			// new cell.
			if (ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
			{
				gridWebForm.AppendLine(WebForm.BeginTable(GetControlName("TableGridContainer"), vsWebSettingsObject.GridContainerTableClass));
				gridWebForm.AppendLine(WebForm.BeginRow());
				gridWebForm.AppendLine(WebForm.BeginCell());

				if (ShouldGenerateNewCheckAll())
				{
					gridWebForm.AppendLine(WebForm.Variable(GetMemberName("CheckAll"), vsWebSettingsObject.CheckAllClass));
					gridWebForm.AppendLine(WebForm.EndCell());
					gridWebForm.AppendLine(WebForm.BeginCell());
				}
			}

			// Grid Open Tag
			gridWebForm.AppendLine(WebForm.BeginGrid(GetControlName("Grid"), base.GetGridSourceName().ToString(), conditions, orders, maxRows, HTMLSFL.BackColorStyle_Enum.Uniform, 1, 0, optionalAttributes));

			// The ItemSelected variable becomes the first grid column, ahead of the user columns,
			// and uses the fixed-width attributes set above.
			if (ShouldIncludeRowSelection())
				gridWebForm.AppendLine(WebForm.GridVariable(GetMemberName("ItemSelected"), string.Empty, string.Empty, true, null, childControlOptionalAttributes));

			gridWebForm.AppendLine(GetGridColumnsWebForm(GetChildByType<GridColumnsNode>(), webFormPart));

			// Close Grid Tag
			gridWebForm.AppendLine(WebForm.EndGrid());

			// This closing condition must match the opening one so that the cells, row and table
			// stay balanced. With check-all and order-by both on, the layout is check-all cell,
			// grid cell, order-by cell. With order-by alone, it is grid cell, order-by cell.
			if (ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUserControl())
				{
					gridWebForm.AppendLine(WebForm.EndCell());
					gridWebForm.AppendLine(WebForm.BeginCell());
					// The "&amp;" prefix is the XML-escaped "&" that marks the GridOrders and
					// SelectedOrderBy values as variables in the markup.
					gridWebForm.AppendLine("<gxK2BOrderBy ControlName =\"" + GetControlName("OrderByUC") + "\" GridOrders=\"&amp;" + GetMemberName("GridOrders") + "\" SelectedOrderBy=\"&amp;" + GetMemberName("SelectedOrderBy") + "\" />");
				}

				gridWebForm.AppendLine(WebForm.EndCell());
				gridWebForm.AppendLine(WebForm.EndRow());
				gridWebForm.AppendLine(WebForm.EndTable());
			}

			return gridWebForm.ToString();
		}

		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			// OrderByUCClick keeps the user's parameters. Every other method defers to the base
			// decision.
			if (("OrderByUCClick") == method.MethodDef)
				return true;

			return base.KeepUserParameters(method);
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// Unlike the plain form variant, this returns null when there is nothing to emit, and
			// it is also skipped when ShouldSkipRuntimeColumnSelectionImage says so.
			if (!AllowRuntimeColumnSelection || ShouldSkipRuntimeColumnSelectionImage())
				return null;

			Image image = (Image)webFormPart.KnowledgeBase.GetObject(ObjClass.Image, new QualifiedName("K2BSelectColumn"));
			if (image == null)
				return null;

			Dictionary<string, object> optionalAttributes = new Dictionary<string, object>();
			// The eventGX attribute binds the image click to the generated SelectColumns method.
			optionalAttributes["eventGX"] = GetMethodNameToGenerate(this, "SelectColumns");
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlName("SelectColumns"), "K2BActionGridImage", image.WebCanvasId.ToString(), optionalAttributes);
		}

		public override bool ShouldGenerateGridSettings()
		{
			WebPanelDesignerSettings vsWebSettingsObject = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// && binds tighter than ||, so this is true when the base says so, or when three
			// things hold together: grid settings are enabled, the output is Jupiter (a
			// non-WebFormNode model counts as Jupiter), and runtime column selection is allowed.
			return base.ShouldGenerateGridSettings()
				|| vsWebSettingsObject.GridSettingsEnabled
					&& (this.Model as WebFormNode != null ? ((WebFormNode)this.Model).GetOutputType() : WebFormGenerators_Enum.Jupiter) == WebFormGenerators_Enum.Jupiter
					&& AllowRuntimeColumnSelection;
		}
	}
}

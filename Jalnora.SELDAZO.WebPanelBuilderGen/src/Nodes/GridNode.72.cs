/*
 * Represents a grid in the web panel designer and turns its settings into web form markup. Each
 * property is stored in and read from the node's property bag under its own name.
 * IsVisibleProperty and GetDefaultValue match on those same names to control what the designer
 * shows and which defaults apply. GridWebForm builds the grid markup, sets sorting, selection,
 * drag-and-drop and data-source attributes, and wraps the grid in a table when a check-all button
 * or an order-by control is needed. Two further methods produce the column-chooser image, one for
 * classic layouts and one for abstract layouts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Img;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dialogs;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridActions;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridColumns;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dialogs.Adapters;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;
using System.Text;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grouping;
using Jalnora.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The names in these definitions are templates built around {InternalName}. Calls below such
	/// as GetControlName("SelectColumns"), GetEventName("SelectColumns") and
	/// GetVariableName("GridOrders") use the first argument of the matching definition as their
	/// key.
	/// </summary>
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserDefined, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.KeepUserCodeBase, "'U_OnLineActivate({InternalName})'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Image, ControlVisibilityType_Enum.UserDefined, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.UserDefined, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.UserDefined, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.UserDefined, "GridOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.UserDefined, "SelectedOrderBy_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.UserDefined, "{InternalName}.OnLineActivate", true)]
	[ControlDef("OrderByUC", ControlType_Enum.Image, ControlVisibilityType_Enum.UserDefined, "OrderByUC_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.UserDefined, "GridOrders_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		public GridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

		public override string InternalCaption
		{
			// An unnamed grid shows its Name. A grid whose InternalName is "Orders" shows
			// "Orders".
			get { return string.IsNullOrEmpty(InternalName) ? Name : InternalName; }
		}

		[NodePropertyDefinition()]
		[BaseClassType(BaseClassTypesEnum.Grid)]
		[Category("Appearance")]
		[DefaultValue("Grid_WorkWith")]
		[Description("Class")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public override ClassType Theme
		{
			// The string key must equal the property name, because IsVisibleProperty and
			// GetDefaultValue compare against these same strings.
			get { return GetPropertyValue<ClassType>("Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// The UC to be rendered inside the grid
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		public UserControlReference CustomRender
		{
			get { return GetPropertyValue<UserControlReference>("CustomRender"); }
			set { SetPropertyValue("CustomRender", value); }
		}

		/// <summary>
		/// Specifies that the grid display is capable of selecting a record of the grid
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool AllowSelection
		{
			get { return GetPropertyValue<bool>("AllowSelection"); }
			set { SetPropertyValue("AllowSelection", value); }
		}

		/// <summary>
		/// Generate code when the grid line is activated at runtime
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("AllowSelection")]
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool GenerateOnLineActivateEvent
		{
			get { return GetPropertyValue<bool>("GenerateOnLineActivateEvent"); }
			set { SetPropertyValue("GenerateOnLineActivateEvent", value); }
		}


		/// <summary>
		/// Allow the user to select the columns of the grid.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowRuntimeColumnSelection
		{
			// There is no DefaultValue attribute here, so the default comes from the model's
			// designer settings in GetDefaultValue.
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		/// <summary>
		/// Specify the conditional views to use in the grid
		/// </summary>
		[NodePropertyDefinition()]
		public ConditionalThemeClasses ConditionalRowClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses"); }
			set { SetPropertyValue("ConditionalRowClasses", value); }
		}

		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// AllowSelection is read from the bag being edited rather than from this node, so the
			// option follows the value in that bag. CustomRender is hidden for the CSharp
			// generator.
			if (propertyName == "GenerateOnLineActivateEvent")
				return propertyBag.GetPropertyValue<bool>("AllowSelection");
			else if (propertyName == "CustomRender")
				return (FormDesignerPart.WebFormNode as WebFormNode).Generator != WebFormGenerators_Enum.CSharp;
			else
				return base.IsVisibleProperty(propertyName, propertyBag);
		}

		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "AllowRuntimeColumnSelection":
					value = DesignerSettingsHelper.GetSettings(FormDesignerPart.Model).AllowRuntimeColumnSelection;
					break;

				default:
					value = null;
					break;
			}
			// A non-null setting is returned directly. Otherwise the base class decides, and its
			// out value replaces the null assigned above.
			if (value != null)
			{
				return true;
			}

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			// The name is derived from the grid, so a grid named "Grid1" yields
			// "Grid1_SelectionSummary". The node is registered with the designer part before its
			// fields are added.
			SelectionSummaryNode node = new SelectionSummaryNode(this, (FormDesignerPart)FormDesignerPart);
			node.InternalName = InternalName + "_SelectionSummary";
			FormDesignerPart.AddNode(node);
			node.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			// One summary field is added per grid item and bound to that item's data reference. A
			// grid with no items gives a summary with no fields.
			foreach (IGridItem item in this.GridItems)
			{
				SelectionSummaryFieldNode selectionSummaryField = new SelectionSummaryFieldNode(node, (FormDesignerPart)FormDesignerPart);
				selectionSummaryField.DataItemName = item.DataItemReference;
				node.Nodes.Add(selectionSummaryField);
			}

			return node;
		}

		internal override bool NeedGenerateGridKey
		{
			get
			{
				// A nested grid never needs a key, whatever its actions.
				if (base.IsNestedGrid)
				{
					return false;
				}
				// The XPath matches any Action at any depth under the columns node whose Confirm
				// attribute is "Conditional". One such action is enough to require the key.
				return base.GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Length > 0 || this.ShouldGenerateNewRowSelection();
			}
		}

		public override bool ShouldGenerateNewCheckAll()
		{
			// Abstract layouts never get the new check-all. hasMultirow is computed but not used
			// in the result.
			if (!(FormDesignerPart.WebFormNode as WebFormNode).UsesAbstractLayout)
			{
				bool hasMultirow, hasMaxRows, hasMultipleMenu;
				HasMultirrow(out hasMultirow, out hasMaxRows, out hasMultipleMenu);
				return hasMaxRows || hasMultipleMenu;
			}

			return false;
		}

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			// Returns an empty string when the feature is off or the image is missing. The
			// abstract-layout variant below returns null instead.
			if (!this.AllowRuntimeColumnSelection)
				return string.Empty;

			// No column chooser markup is generated when the "SELDAZOSelectColumn" image is not
			// found in the model.
			Image image = (Image)ImageHelper.GetImage(FormDesignerPart.Model, "SELDAZOSelectColumn");
			if (image == null)
				return string.Empty;
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlName("SelectColumns"), "SELDAZOActionGridImage", image.Size.ToString(), this.GetEventName("SelectColumns"));

		}

		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings webPanelSettings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> gridProps = new Dictionary<string, object>(2);
			Dictionary<string, object> orderByUcProps = new Dictionary<string, object>(2);

			bool hasMultirow, hasMaxRows, hasMultipleMenu;
			// The returned flag, not the hasMultirow output, decides both the sorting setup and
			// whether the ItemSelected column is added.
			bool treatedHasMultirrow = HasMultirrow(out hasMultirow, out hasMaxRows, out hasMultipleMenu);

			// Native sorting is turned off here. The order-by properties size the ItemSelected
			// column at a fixed width of 20 without auto-resize.
			if (treatedHasMultirrow)
			{
				gridProps.Add("Sortable", false);
				orderByUcProps.Add("ColAutoResize", false);
				orderByUcProps.Add("ColWidth", 20);
			}
			else if (!webPanelSettings.GenerateColumnHeaderSortingInServer)
			{
				// When column-header sorting is not generated in the server, Sortable follows
				// ActivateSortableGrids rather than being forced off.
				gridProps.Add("Sortable", webPanelSettings.ActivateSortableGrids);
			}
			else
			{
				// With server-side header sorting, client sorting is always off.
				gridProps.Add("Sortable", false);
			}

			if (this.CustomRender != null)
			{
				gridProps.Add("SflRender", this.CustomRender.KBObjectName);
			}

			gridProps.Add("AllowSelection", this.AllowSelection);
			// Each key is added in at most one branch, which matters because Dictionary.Add throws
			// on a duplicate key. Multiple-selection drag and drop forces both flags on. Otherwise
			// each flag follows its own property.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				gridProps.Add("AllowDrag", true);
				gridProps.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
					gridProps.Add("AllowDrag", true);
				if (this.AllowDrop)
					gridProps.Add("AllowDrop", true);
			}

			if (GridType == GridType_Enum.SDTGrid)
			{
				gridProps.Add("SdtColMember", GetSDTCollection());
			}

			// The base-table control is emitted only when a base transaction exists and the grid
			// type is WithBaseTable.
			if (this.BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				gridProps.Add("ControlBaseTable", this.BaseTrn.ControlNameForForm(FormDesignerPart.Model));
			}

			// This opens a table, row and cell around the grid. When check-all is shown, its
			// button gets its own cell and a new cell is opened for the grid. With both features
			// the layout is [CheckAll][Grid][OrderBy]; with only the order-by control it is
			// [Grid][OrderBy].
			if (this.ShouldGenerateCheckAll() || this.ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine(Jalnora.Genexus.Common.Helpers.WebLayoutHelper.Table(this.GetControlName("TableGridContainer"), webPanelSettings.AlignCheckColumn.ToString()));
				sb.AppendLine(WebForm.BeginRow());
				sb.AppendLine(WebForm.BeginCell());
				if (this.ShouldGenerateCheckAll())
				{
					sb.AppendLine(WebForm.Button(this.GetVariableName("CheckAll"), webPanelSettings.AlignCheckAll.ToString()));
					sb.AppendLine(WebForm.EndCell());
					sb.AppendLine(WebForm.BeginCell());
				}
			}

			sb.AppendLine(WebForm.BeginGrid(this.GetControlName("Grid"), this.GridMultirow.ToString(), conditions, orders, maxRows, BackColorStyle_Enum.Report, 1, 0, gridProps));

			if (treatedHasMultirrow)
			{
				// ItemSelected is emitted before the configured columns, so it becomes the grid's
				// first column.
				sb.AppendLine(WebForm.GridVariable(this.GetVariableName("ItemSelected"), string.Empty, string.Empty, true, null, orderByUcProps));
			}

			sb.AppendLine(webFormPart.GenerateGridColumns(this.GetChildByType<GridColumnsNode>()));
			sb.AppendLine(WebForm.EndGrid());

			// This must test the same condition as the opening block, so the table, row and cell
			// opened there are closed. Both Should... methods are called again, so they must
			// return the same results as before.
			if (this.ShouldGenerateCheckAll() || this.ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUserControl())
				{
					sb.AppendLine(WebForm.EndCell());
					sb.AppendLine(WebForm.BeginCell());
					// "&amp;" is the XML-escaped form of the "&" prefix that marks a variable
					// reference in the attribute value.
					sb.AppendLine("<gxSELDAZOOrderBy ControlName =\"" + this.GetControlName("OrderByUC") + "\" GridOrders=\"&amp;" + this.GetVariableName("GridOrders") + "\" SelectedOrderBy=\"&amp;" + this.GetVariableName("SelectedOrderBy") + "\" />");
				}
				sb.AppendLine(WebForm.EndCell());
				sb.AppendLine(WebForm.EndRow());
				sb.AppendLine(WebForm.EndTable());
			}

			return sb.ToString();
		}

		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			// Only the order-by changed event keeps the user's parameters. Every other method
			// defers to the base class.
			if (method.Name == "OrderByUCClick")
				return true;

			return base.KeepUserParameters(method);
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// Open client mobile is skipped. Unlike the classic version, the image is found by
			// qualified name, and the event is passed as an "eventGX" HTML attribute.
			if (this.AllowRuntimeColumnSelection && !IsOpenCLientMobile)
			{
				Image image = (Image)KBObjectHelper.Get(webFormPart.Model, ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
				if (image != null)
				{
					Dictionary<string, object> httpAttributes = new Dictionary<string, object>();
					httpAttributes["eventGX"] = this.GetEventName("SelectColumns");
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlName("SelectColumns"), "SELDAZOActionGridImage", image.Size.ToString(), httpAttributes);
				}
			}
			return null;
		}

		/// <summary>
		/// Define if the grid settings will be generated.
		/// </summary>
		/// <returns>True if they need to be generated, otherwise False</returns>
		public override bool ShouldGenerateGridSettings()
		{
			// Checks run in order, and the first decisive one wins. If the base class already
			// requires settings, the result is true. If AlwaysGenerateGridSettings is off, or the
			// generator is not CSharp, the result is false. In the remaining case, settings are
			// generated only when runtime column selection is allowed.
			WebPanelDesignerSettings webPanelSettings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			if (base.ShouldGenerateGridSettings())
			{
				return true;
			}
			if (!webPanelSettings.AlwaysGenerateGridSettings)
			{
				return false;
			}
			if ((this.FormDesignerPart.WebFormNode as WebFormNode).Generator != WebFormGenerators_Enum.CSharp)
			{
				return false;
			}
			return AllowRuntimeColumnSelection;
		}
	}
}

/*
 * Describes a grid placed on a web panel form and turns it into web form markup. Class attributes
 * declare the methods, variables and controls the grid contributes, each named from an
 * {InternalName} pattern. Properties are read from and written to the node's property bag by name.
 * Visibility and defaults for some of them depend on the parent WebFormNode's generator and theme.
 * GridWebForm puts the grid's properties and columns into one string, optionally wrapped in a
 * container table with a check-all row and an order-by user control, and it calls the selection
 * and order-by checks several times along the way.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each generated method, variable and control name here carries the {InternalName}
	/// placeholder, so two grids on one panel get distinct names; code below reaches them through
	/// GetMethodName, GetVariableName and GetControlName using the first argument as key.
	/// </summary>
	[NodeDefinition( "Grid", false, "LanviRa.Resources.Icons, Grid",typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="InternalName")]
	[MethodDef("OrderByUCClick", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Smart, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Smart, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Smart, "GridOrders_{InternalName}", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Smart, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Event, MethodVisibilityType_Enum.Manual, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Smart, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Smart, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Smart, "SelectedOrderBy_{InternalName}", true)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Smart, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Smart, "SELDAZOSelectColumns{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public GridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: 
			base(parent, formDesignerPart)
		{
		}

		// Falls back to ControlCaption when InternalName is null or empty, so an unnamed grid
		// still shows a caption.
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{
				if ( string.IsNullOrEmpty(this.InternalName) )
				{
					return ControlCaption;
				}
				return this.InternalName;
			}
		}

		// The getter casts whatever is stored under "Theme" to ClassType; "Grid_WorkWith" is the
		// declared default class.
		[NodePropertyDefinition]
		[Description("Class")]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.GridScroll)]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[DefaultValue("Grid_WorkWith")]
		public override ClassType Theme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (ClassType) this.GetPropertyValue("Theme");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Theme", value);
			}
		}


		// Whether this is shown is decided in IsVisibleProperty, not by the empty resolver name.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public UserControlReference CustomRender
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<UserControlReference>("CustomRender");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("CustomRender", value);
			}
		}

		[Category("Behavior")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool AllowSelection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("AllowSelection");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("AllowSelection", value);
			}
		}

		// Shown only while AllowSelection is on (see IsVisibleProperty).
		[DefaultValue(true)]
		[Category("Behavior")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("AllowSelection")]
		public bool GenerateOnLineActivateEvent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("GenerateOnLineActivateEvent");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("GenerateOnLineActivateEvent", value);
			}
		}

		// Its default is not fixed here; GetDefaultValue takes it from the parent form's web
		// theme.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowRuntimeColumnSelection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("AllowRuntimeColumnSelection");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("AllowRuntimeColumnSelection", value);
			}
		}

		[NodePropertyDefinition]
		public ConditionalThemeClasses ConditionalRowClasses
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ConditionalRowClasses", value);
			}
		}

		// AllowSelection is read from the given property bag rather than from this node, so
		// visibility follows the values being edited. Parent is expected to be a WebFormNode for
		// the CustomRender check.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "GenerateOnLineActivateEvent")
			{
				return propertyBag.GetPropertyValue<bool>("AllowSelection");
			}
			else if (propertyName == "CustomRender")
			{
				return (this.Parent as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Old;
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The out value must be set before any return; the base call assigns it again for
			// every other property.
			value = null;
			if (propertyName == "AllowRuntimeColumnSelection")
			{
				// For example, a theme with AllowRuntimeSelection true makes new grids allow
				// runtime column selection by default.
				value = (this.Parent as WebFormNode).WebTheme.AllowRuntimeSelection;
				return true;
			}

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		// Builds a selection summary from the grid's own items: named InternalName plus
		// "_SelectionSummary" (a grid "Orders" gives "Orders_SelectionSummary"), registered as the
		// part's RegisteredComponent, with one field per grid item in grid order. Every GridItems
		// entry must be an AttributesContainerNode or the cast throws.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSummary = new SelectionSummaryNode(this, (FormDesignerPart) this.Part);
			selectionSummary.InternalName = this.InternalName + "_SelectionSummary";
			(this.Part as WebFormPart).RegisteredComponent = selectionSummary;
			selectionSummary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			foreach (IGridItem item in GridItems)
			{
				SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(selectionSummary, (FormDesignerPart) this.Part);
				field.GridNode = (AttributesContainerNode) item;
				selectionSummary.Items.Add(field);
			}
			return selectionSummary;
		}

		#region Overrides of BaseGridNode
		internal override bool NeedGenerateGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Nested grids never get a grid key.
				if (this.IsNestedGrid)
					return false;

				// The XPath looks for any Action under the columns whose Confirm attribute is
				// "Conditional"; one match is enough, otherwise new row selection decides.
				return this.GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Count > 0 || ShouldGenerateNewRowSelection();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ShouldGenerateNewCheckAll()
		{
			// Only the non-Old generators use the new check-all; the Old generator always gets
			// false.
			if ((this.Parent as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Old)
			{
				bool multiSelect, multipleSelectionByAttribute, multipleSelectionByCheckBoxAction;
				HasMultirrow(out multiSelect, out multipleSelectionByAttribute, out multipleSelectionByCheckBoxAction);
				// multiSelect is not consulted; only selection by attribute or by checkbox action
				// counts.
				return (multipleSelectionByAttribute || multipleSelectionByCheckBoxAction);
			}

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			if (!AllowRuntimeColumnSelection)
				return string.Empty;

			// The image is looked up by name in the knowledge base on every call.
			Image underSelectionColumn = (Image) ((WebFormPart) this.Part).GetKBObjectPart(ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
			// Without the SELDAZOSelectColumn image in the knowledge base no selector is
			// rendered, even when runtime column selection is on.
			if (underSelectionColumn == null)
				return string.Empty;

			// The selector is a grid variable whose image carries the SelectColumns method as its
			// event, so clicking it runs that subroutine.
			return WebForm.GridVariable(GetControlName("SelectColumns"), "SELDAZOActionGridImage", underSelectionColumn.PictureProperty.ImageURL.ToString(), GetMethodName("SelectColumns"));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			Dictionary<string, object> gridProperties = new Dictionary<string, object>(2);
			Dictionary<string, object> itemSelectedProperties = new Dictionary<string, object>(2);

			bool multiSelect, multipleSelectionByAttribute, multipleSelectionByCheckBoxAction;
			// Sortable rule: a multi-row grid is never sortable and gets a fixed 20-wide
			// ItemSelected column without auto-resize; otherwise sorting follows the settings,
			// except that AllowClickingToUpdateRows forces it off.
			bool hasMultiple = HasMultirrow(out multiSelect, out multipleSelectionByAttribute, out multipleSelectionByCheckBoxAction);
			if (hasMultiple)
			{
				gridProperties.Add("Sortable", false);

				itemSelectedProperties.Add("ColAutoResize", false);
				itemSelectedProperties.Add("ColWidth", 20);
			}
			else if (!settingsProperties.AllowClickingToUpdateRows)
			{
				gridProperties.Add("Sortable", settingsProperties.Sortable);
			}
			else
			{
				gridProperties.Add("Sortable", false);
			}

			// SflRender is added only when a custom render is set, leaving the grid's default
			// rendering otherwise.
			if (CustomRender != null)
				gridProperties.Add("SflRender", this.CustomRender);
			
			gridProperties.Add("AllowSelection", this.AllowSelection);

			// Drag-and-drop for multiple selection needs both flags on; without it each flag
			// follows its own property and is left out, not set false, when off.
			if (HasMultipleSelectionDragAndDrop())
			{
				gridProperties.Add("AllowDrag", true);
				gridProperties.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
				{
					gridProperties.Add("AllowDrag", true);
				}

				if (this.AllowDrop)
				{
					gridProperties.Add("AllowDrop", true);
				}
			}

			// Generar colección de objetos en caso de ser una grilla que maneja SDT.
			if (this.GridType == GridType_Enum.SDTGrid)
			{
				// SdtColMember tells the grid which SDT collection to iterate.
				gridProperties.Add("SdtColMember", this.GetSDTCollection());
			}
            // control base table
	        if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
	        {
		        // Both a base transaction and the WithBaseTable type are needed; either alone adds
		        // nothing.
		        gridProperties.Add("ControlBaseTable", BaseTrn.GX_Table(Part as WebFormPart));
	        }

			// The container div, table and first row open only when the grid has a check-all or an
			// order-by control; the closing block below uses the same test so tags stay balanced.
			// With synchronization ordering, the check-all box sits alone in the row above the
			// grid.
			if (ShouldGenerateSynchronizationOrderBy() || ShouldGenerateOrderByUserControl())
			{
				sb.Append(WebForm.BeginDiv(GetControlName("TableGridContainer"), settingsProperties.GridContainerClass));
				sb.Append(WebForm.BeginTable());
				sb.Append(WebForm.BeginRow());
				if (ShouldGenerateSynchronizationOrderBy())
				{
					sb.Append(WebForm.Check(GetVariableName("CheckAll"), settingsProperties.CheckAllClass));
					sb.Append(WebForm.EndRow());
					sb.Append(WebForm.BeginRow());
				}
			}

			// All collected grid properties go into the grid's opening tag, so they must be
			// complete by this point.
			sb.Append(WebForm.BeginGrid(GetControlName("Grid"), this.Theme.ToString(), conditions, orders, maxRows, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Report, 1, 0, gridProperties));

			if (hasMultiple)
			{
				// The ItemSelected variable is written before the columns, making it the first
				// grid column.
				sb.Append(WebForm.GridVariable(GetVariableName("ItemSelected"), string.Empty, string.Empty, true, null, itemSelectedProperties));
			}

			sb.Append(this.GetChildByType<GridColumnsNode>().GenerateGridContent(webFormPart));
			sb.Append(WebForm.EndGrid());

			if (ShouldGenerateSynchronizationOrderBy() || ShouldGenerateOrderByUserControl())
			{
				// The order-by control gets its own row under the grid; "&amp;" encodes the
				// ampersand before each variable name inside the attribute.
				if (ShouldGenerateOrderByUserControl())
				{
					sb.Append(WebForm.EndRow());
					sb.Append(WebForm.BeginRow());
					sb.Append("<gxSELDAZOOrderBy ControlName =\"" + GetControlName("OrderByUC") + "\" GridOrders=\"&amp;" + GetVariableName("GridOrders") + "\" SelectedOrderBy=\"&amp;" + GetVariableName("SelectedOrderBy") + "\" />");
				}
				sb.Append(WebForm.EndRow());
				sb.Append(WebForm.EndTable());
				sb.Append(WebForm.EndDiv());
			}

			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			// OrderByUCClick keeps the parameters the user gave it; every other method defers to
			// the base rule.
			if (method.InternalName == "OrderByUCClick")
			{
				return true;
			}

			return base.KeepUserParameters(method);
		}
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// Default instances never get the selector. Unlike getRuntimeColumnSelectionWebForm,
			// this returns null rather than an empty string when nothing is generated.
			if (!this.DefaultInstance && this.AllowRuntimeColumnSelection)
			{
				Image selectColumnsImage = (Image) webFormPart.GetKBObjectPart(ObjClass.Image, new QualifiedName("SELDAZOSelectColumn"));
				if (selectColumnsImage != null)
				{
					Dictionary<string, object> parameters = new Dictionary<string, object>();
					// The SelectColumns method is passed as "eventGX" so the image triggers it.
					parameters["eventGX"] = GetMethodName("SelectColumns");
					return WebLayoutHelper.Image(GetControlName("SelectColumns"), "SELDAZOActionGridImage", selectColumnsImage.PictureProperty.ImageURL.ToString(), parameters);
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ShouldGenerateGridSettings()
		{
			// Checked in order: a true base result wins; otherwise grid settings must be allowed
			// in the designer settings, the parent must use the Old generator, and runtime column
			// selection must be on.
			WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();

			if (base.ShouldGenerateGridSettings())
				return true;

			if (!settingsProperties.AllowGridSettings)
				return false;

			if ((this.Parent as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Old)
			    return false;

			return AllowRuntimeColumnSelection;
		}
	}
}

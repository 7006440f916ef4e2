/*
 * Defines the designer node for a multiple-selection control, which pairs one child grid of
 * available rows with a second grid of selected rows. Selector buttons sit between the two grids.
 * The node writes the form markup in two layouts, both filled from the same child-grid columns: a
 * plain table layout (GetWebForm) and a responsive layout (GetAbstractWebForm). It declares the
 * form variables it needs and generates event and subroutine code. That code keeps the selected
 * rows as XML text in the XMLItems variable: each Add, Remove and Drop event reads it into the
 * Items collection, changes the collection, and writes it back. Validation requires a grid child,
 * a collection SDT, at least one key column and one visible column, and SDT fields named like
 * those columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.ComponentModel;
using LanviRa.Resources;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Artech.Genexus.Common.CustomTypes;

	// Every generated control, variable and event name contains the {InternalName} placeholder, so
	// two of these nodes on one form get distinct names. The ids used here (for example "Items",
	// "XMLItems", "GridSelectedItems") are the keys that GetVariableNameFromId,
	// GetControlNameFromId and GetEventNameFromId resolve below. The Add, Remove and Drop
	// templates are the events whose bodies the GenerateXxx methods supply.
	[NodeDefinition("MultipleSelection", false, @"LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		ChildrenOrdered = false)]
	[MethodDefAttribute("U_AddMultipleSelection", MethodType_Enum.Include, MethodVisibilityType_Enum.Private, "'U_AddMultipleSelection({InternalName})'", false)]
	[MethodDefAttribute("U_RemoveMultipleSelection", MethodType_Enum.Include, MethodVisibilityType_Enum.Private, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDefAttribute("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"SelectedGrid_{InternalName}.Drop", true)]
	[MethodDefAttribute("IsInCollection", MethodType_Enum.Include, MethodVisibilityType_Enum.Public, "'IsInCollection({InternalName})'", false)]
	[MethodDefAttribute("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDefAttribute("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDefAttribute("LoadOtherColumns", MethodType_Enum.Include, MethodVisibilityType_Enum.Private, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDefAttribute("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDefAttribute("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Add({InternalName})'", true)]
	[MethodDefAttribute("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Remove({InternalName})'", true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[ControlDef("AddItem", ControlType_Enum.FormGrid, ControlVisibilityType_Enum.Private, "{InternalName}_Remove", true)]
	[ControlDef("RemoveItem", ControlType_Enum.FormGrid, ControlVisibilityType_Enum.Private, "{InternalName}_Add", true)]
	[VariableDef("Item", VariableVisibilityType_Enum.Private, "{InternalName}Item", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Private, "XMLItems_{InternalName}", false)]
	[VariableDef("Items", VariableVisibilityType_Enum.Private, "{InternalName}Items", true)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Private, "Reload_{InternalName}", false)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Private, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Private, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Private, "SelectedCheckAll_{InternalName}", false)]
	[ControlDef("GridSelectedItems", ControlType_Enum.FormGrid, ControlVisibilityType_Enum.Private, "SelectedGrid_{InternalName}", false)]

	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator
		, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue
		, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Properties

		// The SDT must be set and must exist. GetVariables and InternalValidateData also require
		// its root to be a collection, because Items is declared on it and Item on its item level.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return this.GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		// Visible only when the form is not generated with AngularStyles; see IsVisibleProperty.
		// When true, GetSelectedGrid wraps the selected grid in a scroll section.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool Scroll
		{
			get { return this.GetPropertyValue<bool>("Scroll"); }
			set { this.SetPropertyValue("Scroll", value); }
		}

		// Used only by the table layout in GetSelectedGrid, and only when Scroll is on and the
		// value is non-empty. In that case it is written as the section's HEIGHT attribute.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Height
		{
			get { return this.GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Width
		{
			get { return this.GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		// Class applied to the selected-items grid in both layouts. GetClassType reads it instead
		// of the plain property getter, and the default class name is given in the attribute
		// above.
		[NodePropertyDefinition]
		[DefaultValue("Grid_WorkWith")]
		[Category("Appearance")]
		[Description("Selected Grid Class")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}

		// Default value comes from the designer settings through GetDefaultValue. GetWebForm and
		// GetAbstractWebForm dereference EntityKey, so the reference must point at an image.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference AddImage
		{
			get { return this.GetPropertyValue<KBObjectReference>("AddImage"); }
			set { this.SetPropertyValue("AddImage", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference RemoveImage
		{
			get { return this.GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { this.SetPropertyValue("RemoveImage", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return this.GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { this.SetPropertyValue("AllowDragAndDrop", value); }
		}
		
		// Layout sizes for the main responsive table. These are shown only for AngularStyles
		// forms. The default is built in GetDefaultValue from a JSON literal.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		// Decides property-grid visibility per property name. Any name not handled here throws, so
		// every property that uses a visible resolver must have a case. The form generator is read
		// from the root WebFormNode each time.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Scroll":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AngularStyles;
				case "Height":
				case "Width":
					// Height and Width need both conditions. For example, on a non-Angular form
					// with Scroll false, both are hidden. Turning Scroll on shows them.
					return propertyBag.GetPropertyValue<bool>("Scroll") && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AngularStyles;
				case "ResponsiveSizes":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AngularStyles;
			}

			// Reaching this line means a property declared a visible resolver without a matching
			// case above.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		#region INodeGetDefaultValue Members

		// Supplies defaults for properties marked with a default-value resolver. The method
		// returns true when a value was produced. An unknown name throws instead of returning
		// false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// The switch sections share one scope, so the settings variable declared here is
				// reused (reassigned) by the RemoveImage and AllowDragAndDrop cases below.
				case "AddImage":
                    var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.AddImage;
					return true;
				case "ResponsiveSizes":
					ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
					// A new ResponsiveSizes value is parsed from the literal on each call. Because
					// of this, each node gets its own object, not a shared one.
					value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
					return true;
				case "RemoveImage":
					settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RemoveImage;
					return true;
				case "AllowDragAndDrop":
					settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.AllowDragAndDrop;
					return true;
			}

			// Reached only for a property that has a default resolver attribute but no case above.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		#endregion

		#region BaseDesignerNode Members

        // Offers child types only while a slot is free. The three grid types are offered while no
        // BaseGridNode child exists, and AttributesNode is offered while none exists. This limits
        // the node to at most one of each kind added through this list.
        protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.GetChildByType<BaseGridNode>() == null)
			{
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(FreeStyleGridNode);
			}

			if (this.GetChildByType<AttributesNode>() == null)
			{
				yield return typeof(AttributesNode);
			}
		}

        #endregion

        #region IGetCommands Members

        // With no children at all, the user can create the grid from a transaction, data provider
        // or SDT. Once a grid child exists, the data SDT can be generated from it. If the only
        // child is an AttributesNode, no command is offered.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.Children.Count == 0)
            {
                yield return new CommandAddGridFromTransaction();
                yield return new CommandAddGridFromDataProvider();
                yield return new CommandAddGridFromSDT();
            }
            if (this.GetChildByType<BaseGridNode>() != null)
            {
                yield return new CommandGenerateDataSDT();
            }
        }


        #endregion

		// Builds a fresh dictionary on each call, so callers may clear or change it. Sorting is
		// always turned off for the selected grid. Drag and drop is enabled on it only when
		// AllowDragAndDrop is set.
		private Dictionary<String, Object> GetPropertiesForSelectedGrid()
		{
			Dictionary<String, Object> properties = new Dictionary<String, Object>();
			properties.Add("Sortable", false);
			if (AllowDragAndDrop)
			{
				properties.Add("AllowDrag", true);
				properties.Add("AllowDrop", true);
			}

			return properties;
		}

		// Returns null when there is no grid child. GetWebForm, GetAbstractWebForm and
		// InternalValidateData check for this first. The method generators and GetVariables use it
		// directly, so they assume the grid exists.
		private BaseGridNode ChildGridNode
		{
			get
			{
				// Children are unordered and an AttributesNode may also be present, so the grid
				// is looked up by type rather than by position.
				return this.GetChildByType<BaseGridNode>();
			}
		}

        #region IWebFormGenerator Members

		// Table layout with one row of three cells: the child grid, then the Remove and Add
		// images, then the hidden XMLItems variable followed by the selected grid. A missing grid
		// child throws before any markup is built.
		public string GetWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() == null)
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound,
					this.Name));
			}

			System.Text.StringBuilder code = new System.Text.StringBuilder();

			code.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.InternalName, string.Empty));
			code.Append("<TR>");
			code.Append("<TD valign=\"top\">");
			code.Append(this.ChildGridNode.GetWebForm(webFormPart));
			code.Append("</TD>");
			code.Append("<TD>");


			// The alt attribute is added only when a tooltip is configured. The tooltip is still
			// passed as its own argument either way.
			Dictionary<string, object> attributes = new Dictionary<string, object>();
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
			{
				attributes.Add("alt", settings.RemoveImageTooltip);
			}
			code.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.InternalName + "_Remove", "Image_Action",
				RemoveImage.EntityKey.ToString(), GetEventNameFromId("Remove"),
				settings.RemoveImageTooltip, attributes));

			// A new dictionary is used, so the Remove image's alt text does not leak into the Add
			// image.
			attributes = new Dictionary<string, object>();
			if (!string.IsNullOrEmpty(settings.AddImageToolTip))
			{
				attributes.Add("alt", settings.AddImageToolTip);
			}
			code.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.InternalName + "_Add", "Image_Action",
				AddImage.EntityKey.ToString(), GetEventNameFromId("Add"),
				settings.AddImageToolTip, attributes));

			code.Append("</TD>");
			
			// XMLItems is written into the form so the serialized selection travels with it.
			// AppendInitializationCode hides it at run time.
			code.Append("<TD valign=\"top\">");
			code.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("XMLItems")));
			code.Append(GetSelectedGrid(webFormPart));
			code.Append("</TD>");
			
			code.Append("</TR>");
			code.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

			return code.ToString();
		}

		// Writes the selected grid for the table layout inside a section. The grid holds a
		// checkbox column and one column per child-grid variable that is a selected key or is
		// shown in the selected grid. Any AttributesNode child follows in its own nested section.
		private string GetSelectedGrid(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<String, Object> gridProperties = this.GetPropertiesForSelectedGrid();

			Dictionary<string, object> tableAttributes = new Dictionary<string, object>();
			String selectedGridVariable = string.Empty;

			// Width and Height are written only when Scroll is on and they are non-empty. Without
			// Scroll the section gets no size attributes and an empty class.
			if (Scroll)
			{
				if (!string.IsNullOrEmpty(Width))
				{
					tableAttributes.Add("WIDTH", Width);
				}

				if (!string.IsNullOrEmpty(Height))
				{
					tableAttributes.Add("HEIGHT", Height);
				}

				selectedGridVariable = "Section_Scroll";
			}

			// This section is closed by the final EndSection at the end of the method. Everything
			// appended in between sits inside it.
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection(string.Empty, selectedGridVariable, tableAttributes));

			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// With the new check-all, the grid is put in the second cell of a one-row table, and
			// the check-all variable sits in the first cell. The closing block after EndGrid tests
			// the same condition, so both calls must agree for the tags to balance.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			}

			// gridProperties still holds the Sortable and drag settings here; it is cleared right
			// after for the column definitions.
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty,
						string.Empty, 0, (Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum)3, null, null, gridProperties));

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"),
						null, string.Empty));

			// The same dictionary is reused for columns, so each data column below gets only
			// ColReadOnly, not the grid-level settings.
			gridProperties.Clear();
			gridProperties.Add("ColReadOnly", true);

			// Key columns are always emitted, but the visibility argument is
			// ShouldShowInSelectedGrid(). A key that is not marked to be shown becomes a hidden
			// column. It is still loaded, so Remove can match it.
			foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
			{
				if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
				{
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(gridVariable.SelectedVariableName,
									"Attribute_Grid", gridVariable.Description, gridVariable.ShouldShowInSelectedGrid(), null, gridProperties));
				}
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}

			// The attributes child is placed after the grid, inside the outer section.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
				sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			return sb.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator Members

		// Responsive version of GetWebForm with the same three parts. The left cell holds the
		// child grid. The middle cell holds a nested actions table, with Remove in the first row
		// and Add in the second. The right cell holds a table with XMLItems and the selected grid.
		// The method throws when there is no grid child.
		public string GetAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() == null)
			{

				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound,
					this.Name));
			}

			System.Text.StringBuilder code = new System.Text.StringBuilder();

			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// The outer table takes ResponsiveSizes, so the default from GetDefaultValue controls
			// how the three cells are sized.
			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell(string.Empty, string.Empty, -1, -1, string.Empty, "top"));
			code.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());


			// This nested table is closed by the EndResponsiveTable that comes after the Add image
			// row.
			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));

			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			// Unlike the table layout, both alt and title are set from the tooltip. eventGX, which
			// names the Remove event, is added whether or not a tooltip exists.
			Dictionary<string, object> imageAttributes = new Dictionary<string, object>();
			if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
			{
				imageAttributes.Add("alt", settings.RemoveImageTooltip);
				imageAttributes.Add("title", settings.RemoveImageTooltip);
			}

			imageAttributes.Add("eventGX", GetEventNameFromId("Remove"));

			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage",
				RemoveImage.EntityKey.ToString(), imageAttributes));

			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			imageAttributes = new Dictionary<string, object>();
			if (!string.IsNullOrEmpty(settings.AddImageToolTip))
			{
				imageAttributes.Add("alt", settings.AddImageToolTip);
				imageAttributes.Add("title", settings.AddImageToolTip);
			}
			imageAttributes.Add("eventGX", GetEventNameFromId("Add"));

			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage",
				AddImage.EntityKey.ToString(), imageAttributes));

			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
			
			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

			// Third cell: the selected-items table with the XMLItems variable in one cell and the
			// selected grid in the next.
			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell(string.Empty, string.Empty, -1, -1, string.Empty, "top"));

			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));

			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId("XMLItems")));
			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			code.Append(GetAbstractSelectedGrid(webFormPart, settings));

			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());


			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());

			return code.ToString();
		}

		// Writes the responsive selected grid inside a container table. It follows the same
		// structure as GetSelectedGrid: optional check-all cell, checkbox column, key and shown
		// columns, then an optional attributes row. It is public and takes the settings from its
		// caller, so it reads no settings itself.
		public string GetAbstractSelectedGrid(Genexus.Common.Parts.WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			System.Text.StringBuilder code = new System.Text.StringBuilder();

			Dictionary<String, Object> simpleGridProperties = this.GetPropertiesForSelectedGrid();

			code.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			code.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
			code.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

				// labelPosition None keeps the check-all checkbox without a caption.
				Dictionary<String, Object> checkAllProperties = new Dictionary<String, Object>();
				checkAllProperties["labelPosition"] = "None";
				code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass,
							string.Empty, null, checkAllProperties));

				code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			}

			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"),
						Theme.ToString(), string.Empty, string.Empty, simpleGridProperties));

			// First column: the per-row selection checkbox that Remove and the check-all events
			// read.
			Dictionary<String, Object> checkBoxProperties = new Dictionary<String, Object>();
			checkBoxProperties["ColumnClass"] = "LanviRaGridColumn";
			code.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"),
						"CheckBoxInGrid", string.Empty, null, checkBoxProperties));

			foreach (IGridVariableNode selectedGridVariable in this.ChildGridNode.GridVariables)
			{
				if (selectedGridVariable.IsSelectedKey() || selectedGridVariable.ShouldShowInSelectedGrid())
				{

					// For a VariableNode, the column starts from that node's own grid properties.
					// Any other IGridVariableNode starts empty. The four keys set below always
					// override whatever came from the node.
					Dictionary<String, Object> attributes = new Dictionary<String, Object>();
					if (selectedGridVariable is VariableNode)
					{
						attributes = (selectedGridVariable as VariableNode).GetPropertiesForGridVariable();
					}

					// ColVisible is false for a key that is not marked to be shown, so it stays as
					// hidden data. The responsive column classes come from the variable's per-size
					// flags and are joined with single spaces into one class string.
					attributes["ReturnOnClick"] = false;
					attributes["ColReadOnly"] = true;
					attributes["ColumnClass"] = String.Join(" ",
										Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false,
											selectedGridVariable.ShowInExtraSmall, selectedGridVariable.ShowInSmall,
											selectedGridVariable.ShowInMedium, selectedGridVariable.ShowInLarge).ToArray());
					attributes["ColVisible"] = selectedGridVariable.ShouldShowInSelectedGrid();

					code.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(selectedGridVariable.SelectedVariableName,
									"Attribute_Grid", selectedGridVariable.Description, null, attributes));
				}
			}

			code.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndSimpleGrid());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			}

			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

			// The attributes child gets its own row and nested responsive table below the grid
			// row. The final EndResponsiveTable closes the container opened at the start of the
			// method.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTable"), null));
				code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				code.Append(this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
				code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
				code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			}

			code.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());

			return code.ToString();
		}
		#endregion

		#region IMethodsGenerator Members

		// One static implementer serves both user subroutines. It returns only a comment line, so
		// the generated U_AddMultipleSelection and U_RemoveMultipleSelection start empty for the
		// user to fill.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
        [BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
        public static string GenerateSelectionEventMethods()
        {
            StringBuilder code = new StringBuilder();
			code.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
            return code.ToString();
        }

		// Builds the body of the selected grid's Drop event when drag and drop is on. Otherwise it
		// returns null. The dropped row arrives as the parameters from GetMethodParameters, which
		// are named &InternalName. Those values are copied into a new Item unless a row with the
		// same keys is already in Items.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (AllowDragAndDrop)
			{
				bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
				StringBuilder code = new System.Text.StringBuilder();

				// Items is refreshed from XMLItems first, because IsInCollection loops over Items
				// and the append below changes it.
				code.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
				code.AppendFormat("Do {0}\r\n", GetEventNameFromId("IsInCollection"));
				// InCollection is a variable of the root form node, not of this node, so several
				// selection nodes share it. IsInCollection must run right before this test.
				code.AppendFormat("If not &{0}\r\n", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));

				code.AppendFormat("\t&{0} = new()\r\n", GetVariableNameFromId("Item"));

				// Only selected-key and shown columns are copied, the same set that
				// GetMethodParameters passes in. For example, a key Id and a shown Name produce
				// the lines Item.Id = &Id and Item.Name = &Name.
				foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
				{
					if (!gridVariable.ShouldShowInSelectedGrid() && !gridVariable.IsSelectedKey())
					{
						continue;
					}

					code.AppendFormat("\t&{0}.{1}= &{1}\r\n", GetVariableNameFromId("Item"), gridVariable.InternalName);
				}

				code.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
				code.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
				code.AppendLine("EndIf");

				// After the EndIf, the child grid's ItemSelected flag is reset and the user's add
				// subroutine runs, whether the row was added or was already present.
				code.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
				code.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));

				// With the new row-selection logic, the child grid appends its own remove-item
				// subroutine code.
				if (ChildGridNode.ShouldGenerateNewRowSelection())
				{
					ChildGridNode.GenerateRemoveItemSubroutine(code);
				}

				// With smooth UX, both grids are refreshed so the moved row shows up in each.
				if (hasSmoothUX)
				{
					code.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
					code.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
				}

				return code.ToString();
			}

			return null;
		}

        // Static and empty: the LoadOtherColumns subroutine is generated with no body. The load
        // event calls it for every row, leaving a place to fill extra columns.
        [BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
            return string.Empty;
        }

		// Load event of the selected grid. When Reload is false, it reloads the rows already in
		// the grid unchanged. When Reload is true, it rebuilds the rows from Items with a 1-based
		// counter. For example, with 2 items the counter loads rows 1 and 2, reaches 3, sees 3 > 2
		// and exits. An empty collection exits on the first pass and loads no rows.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
        {
			StringBuilder code = new StringBuilder();

			// The header check-all starts cleared on every load.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				code.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
			}

            // Reload is set to True by AppendInitializationCode, so the first load after
            // initialization builds the rows from the collection.
            code.AppendFormat("If &{0} = False", GetVariableNameFromId("SelectedGrid_Reload"));
            code.AppendFormat("\r\n\tFor Each line In {0}", GetControlNameFromId("GridSelectedItems"));
            code.Append("\r\n\t\tLoad");
            code.Append("\r\n\tEndFor");
            code.Append("\r\nElse");
            code.AppendFormat("\r\n\t&{0} = 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
            code.Append("\r\n\tDo While True");
			code.AppendFormat("\r\n\t\t&{0} += 1", GetVariableNameFromId("SelectedGrid_LoadCount"));
            // The counter is increased before this test, so index 1 is the first item read and
            // Count is the last.
            code.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", GetVariableNameFromId("SelectedGrid_LoadCount"), GetVariableNameFromId("Items"));
            code.Append("\r\n\t\t\texit");
            code.AppendLine("\r\n\t\tEndIf");

			// Each new row starts with its selection checkbox cleared when the new check-all is in
			// use.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				code.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}

			// Copies the counter's item fields into the selected-grid column variables
			// (SelectedVariableName). The same key and shown filter is used as for the columns in
			// the form.
			foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
			{
				if (!gridVariable.IsSelectedKey() && !gridVariable.ShouldShowInSelectedGrid())
				{
					continue;
				}
				code.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", gridVariable.SelectedVariableName,
							GetVariableNameFromId("Items"), GetVariableNameFromId("SelectedGrid_LoadCount"), gridVariable.InternalName);
			}

			code.AppendFormat("\r\n\t\tDo {0}", GetEventNameFromId("LoadOtherColumns"));
			code.Append("\r\n\t\tLoad");
            code.AppendLine("\r\n\tEndDo");
            code.Append("\r\nEndIf");

            return code.ToString();
        }

		// Sets the root's InCollection flag to True when some entry in Items has key fields equal
		// to the current row values. It compares GetEffectiveVariableName values and joins one
		// equality per selected key with And. For keys A and B, the condition reads &A = &Item.A
		// And &B = &Item.B. The loop exits at the first match.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
			StringBuilder code = new StringBuilder();
			string inCollectionVariable = ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("InCollection");

			code.AppendFormat("&{0} = False\r\n", inCollectionVariable);
			code.AppendFormat("For &{0} in &{1}\r\n", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));
			code.Append("\tIf ");

			List<string> conditions = new List<string>();
			foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
			{
				if (!gridVariable.IsSelectedKey())
				{
					continue;
				}

				conditions.Add(string.Format("&{0} = &{1}.{2}", gridVariable.GetEffectiveVariableName(), GetVariableNameFromId("Item"), gridVariable.InternalName));
			}

			// InternalValidateData reports an error when no column is a selected key, because the
			// If needs at least one condition.
			code.AppendLine(String.Join(" And ", conditions.ToArray()));

			code.AppendFormat("\t\t&{0} = True\r\n", inCollectionVariable);
			code.AppendLine("\t\texit");
			code.Append("\tEndIf\r\n");

			code.Append("EndFor\r\n");


			return code.ToString();
		}

		// Remove event. For every checked line in the selected grid, it finds the matching entry
		// in Items by its key columns and removes it by index. It then clears the checkbox, saves
		// Items back to XMLItems, runs the user's remove subroutine and, with smooth UX, refreshes
		// both grids.
		[BaseDesignerNodeMethodImplementer("Remove")]
        public string GenerateRemoveMethod()
        {
			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder code = new StringBuilder();

			// Items must be loaded from XMLItems before the loop, because the line values are
			// matched against it.
			code.AppendFormat("&{0}.FromXml(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("XMLItems"));
			code.AppendFormat("\r\nFor Each line in {0}", GetControlNameFromId("GridSelectedItems"));
			code.AppendFormat("\r\n\tIf &{0} = True", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			// SelectedGrid_LoadCount is reused here as the found index, with 0 meaning no match,
			// since collection indexes start at 1.
			code.AppendFormat("\r\n\t\t&{0} = 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
			code.AppendFormat("\r\n\t\tFor &{0} in &{1}", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));
			code.Append("\r\n\t\t\tIf ");

			List<string> conditions = new List<string>();
			foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
			{
				if (!gridVariable.IsSelectedKey())
				{
					continue;
				}
				conditions.Add(string.Format("&{0} = &{1}.{2}",
							gridVariable.SelectedVariableName, GetVariableNameFromId("Item"), gridVariable.InternalName));
			}
			code.Append(String.Join(" And ", conditions.ToArray()));

			// Keys are compared against the selected-grid column variables (SelectedVariableName),
			// the ones filled by the load event, not the child grid's own variables.
			code.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", GetVariableNameFromId("SelectedGrid_LoadCount"),
				GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
			code.Append("\r\n\t\t\t\texit");
			code.Append("\r\n\t\t\tEndIf");
			code.Append("\r\n\t\tEndFor");
			// An index of 0 means no entry had the line's keys, so nothing is removed for that
			// line.
			code.AppendFormat("\r\n\t\tIf &{0} <> 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
			code.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("SelectedGrid_LoadCount"));
			code.Append("\r\n\t\tEndIf");
			code.Append("\r\n\tEndIf");
			code.Append("\r\nEndFor");

			// The checkbox is cleared and Items saved back only after all checked lines were
			// processed.
			code.AppendFormat("\r\n&{0} = false", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			code.AppendFormat("\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			code.AppendFormat("\r\nDo {0}", GetEventNameFromId("U_RemoveMultipleSelection"));

			if (hasSmoothUX)
			{
				code.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				code.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
			}

			return code.ToString();
        }


		// Add event. It walks the child grid's selected rows with its multirow iterator (reset,
		// get next, loop while MultiRowHasNext), appends one Item per row to Items, then saves
		// Items to XMLItems. The two branches differ in which variables supply the values and in
		// how the child selection is cleared afterwards.
		[BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddMethod()
        {
			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder code = new StringBuilder();

			code.AppendFormat("&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));

			// With the new row selection, the settings' AddActionRowSelectionScope decides which
			// rows the iterator covers and how they are cleared afterwards.
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(code, ChildGridNode, settings.AddActionRowSelectionScope);

				code.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				code.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				code.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				code.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");

				foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
				{
					if (!gridVariable.ShouldShowInSelectedGrid() && !gridVariable.IsSelectedKey())
						continue;

					// In this branch only columns that have a row-selection variable are copied,
					// and the value is read from GridRowSelectionVariableName, not from the column
					// variable.
					if (!gridVariable.GenerateRowSelectionVariable)
						continue;

					code.AppendLine("&" + GetVariableNameFromId("Item") + "." + gridVariable.InternalName + " = &" + gridVariable.GridRowSelectionVariableName);
				}

				code.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
				code.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				code.AppendLine("EndDo");

				BaseStandaloneAction.AppendMainClearSelectedItems(code, ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				// Older selection logic: values come from each column's effective variable, and
				// the child grid's ItemSelected flag is reset after the loop.
				code.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				code.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				code.AppendFormat("Do While &{0} = True\r\n", ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				code.AppendFormat("\t&{0} = new()\r\n", GetVariableNameFromId("Item"));

				foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
				{
					if (!gridVariable.ShouldShowInSelectedGrid() && !gridVariable.IsSelectedKey())
						continue;

					code.AppendFormat("\t&{0}.{1} = &{2}\r\n", GetVariableNameFromId("Item"), gridVariable.InternalName, gridVariable.GetEffectiveVariableName());
				}

				code.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
				code.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				code.Append("EndDo\r\n");
				code.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}

			// XMLItems is written before the user subroutine runs and again after it. This keeps
			// any change the subroutine makes to Items.
			code.AppendFormat("&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			code.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));
			code.AppendFormat("\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));

			if (hasSmoothUX)
			{
				code.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				code.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
			}

			return code.ToString();
        }


		// Click handler of the check-all box in the selected grid. It copies the check-all value
		// into each line's checkbox, writing only lines that differ. It returns null when the new
		// check-all is not used.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			if(ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder code = new StringBuilder();
				code.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));
				code.AppendLine("If &" + GetVariableNameFromId("SelectedCheckAll") + " <> &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				code.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + GetVariableNameFromId("SelectedCheckAll") + " ");
				code.AppendLine("EndIf");
				code.AppendLine("EndFor");

				return code.ToString();
			}

			return null;
		}

		// Click handler of a row checkbox. It starts the check-all as True and sets it False when
		// any line is unchecked. For example, three lines with one unchecked give False. An empty
		// grid leaves it True.
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
        public string GenerateSelectedClick()
        {
			if(ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder code = new StringBuilder();
				code.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = True");
				code.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));
				code.AppendLine("If not &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				code.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
				code.AppendLine("EndIf");
				code.AppendLine("EndFor");

				return code.ToString();
			}
			
			return null;
		}

        // Only the Drop event gets parameters, and only when drag and drop is on. Each name gets a
        // leading & and the names are joined with ", " in GridVariables order. For example,
        // columns Id and Name give "&Id, &Name". Every other method returns null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
			if(AllowDragAndDrop)
			{
				if (string.Equals(method.InternalId, "SelectedGridDrop"))
				{
					// The drop parameters list the columns shown in the selected grid and the
					// selected-key columns, matching those copied in
					// GenerateSelectedGridDropMethod.
					return String.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey())
							.Select(v => "&" + v.InternalName).ToArray());
				}
			}

			return null;
		}

		// Always false, so generated parameter lists replace any the user edited.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		// Start-up code for this node. Items is loaded from XMLItems before Reload is set to True,
		// so the next selected-grid load rebuilds its rows from that collection. XMLItems is then
		// hidden.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendDeprecatedSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		// Writes the older header check-all only when the root form asks for the deprecated
		// multirow logic. The title is an HTML checkbox whose onClick calls checkallgrid with the
		// row checkbox variable name. Its class argument is empty here.
		public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
			{
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'",
					GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
			}
		}

		#region IVariablesGenerator Members

        // Declares the node's variables. Items is typed as the SDT collection. Item is typed as
        // its item level, named after the SDT name plus "Item". The rest use fixed eDBType values.
        // Because this is an iterator, the SDT check and its exception run only when the caller
        // enumerates the result.
        public IEnumerable<FormVariable> GetVariables(Genexus.Common.Parts.VariablesPart varParts)
        {
			// A null VariablesPart yields no variables at all.
			if (varParts != null)
			{
				SDT sdtObject = this.SDT.GetKBObject(varParts.Model) as SDT;

				// A missing SDT, or one whose root is not a collection, throws before any variable
				// is produced.
				if (sdtObject == null || !sdtObject.SDTStructure.Root.IsCollection)
				{
					throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);
				}

				Variable variable = new Variable(varParts);
				CommonHelpers.DefineVariableOnSDT(variable, sdtObject);
				yield return new FormVariable(variable, "Items");

				variable = new Variable(varParts);
				CommonHelpers.DefineVariableOnSDTLevel(variable, sdtObject, sdtObject.Name + "Item");
				yield return new FormVariable(variable, "Item");

				variable = new Variable(varParts);
				variable.Type = (eDBType)5;
				yield return new FormVariable(variable, "XMLItems");

				variable = new Variable(varParts);
				variable.Type = (eDBType)15;
				yield return new FormVariable(variable, "SelectedGrid_Reload");

				variable = new Variable(varParts);
				variable.Type = (eDBType)15;
				yield return new FormVariable(variable, "SelectedGrid_MultiRowItemSelected");

				variable = new Variable(varParts);
				variable.Type = (eDBType)4;
				yield return new FormVariable(variable, "SelectedGrid_LoadCount");

				// The check-all variable exists only with the new check-all, matching the markup
				// and events that reference it.
				if (this.ChildGridNode.ShouldGenerateNewCheckAll())
				{
					variable = new Variable(varParts);
					variable.Type = (eDBType)15;
					yield return new FormVariable(variable, "SelectedCheckAll");
				}
			}
		}

		#endregion

		// Adds one error per failed rule and returns false if any rule fails. A missing grid child
		// stops validation at once, because every later check reads ChildGridNode. The collection,
		// key and visible checks all report before the name check runs.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool valid = true;

			// This check relies on ChildGridNode, which is null when no grid child exists.
			if (this.ChildGridNode == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound,
					MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			// The SDT result is dereferenced directly, so this check expects the reference to
			// resolve to an SDT.
			Genexus.Common.Objects.SDT structure = this.SDT.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.SDT;
			if (structure.SDTStructure.Root.IsCollection == false)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection,
							MessageLevel.Error, new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT)));
				valid = false;
			}

			// Both flags are combined with |= over all grid variables. One key and one shown
			// column anywhere are enough, and they may be the same column.
			bool hasVisible = false;
			bool hasKey = false;
			foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
			{
				hasKey |= gridVariable.IsSelectedKey();
				hasVisible |= gridVariable.ShouldShowInSelectedGrid();
			}

			if (!hasKey)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey,
					MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
				valid = false;
			}

			if (!hasVisible)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable,
					MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
				valid = false;
			}

			// Each key or shown column must match a leaf SDTItem of the root by exact,
			// case-sensitive name, since string.Equals with two strings compares ordinally. For
			// example, a column named CustomerId does not match an SDT field customerId.
			foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
			{
				if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
				{
					string name = gridVariable.GetEffectiveVariableName();
					bool found = false;
					// Only direct leaf items of the root are searched, so a field inside a nested
					// level is not found.
					foreach (Genexus.Common.Parts.SDT.ISDTStructureItem item in structure.SDTStructure.Root.Items)
					{
						if (!item.IsLeafItem || !(item is Genexus.Common.Parts.SDT.SDTItem))
						{
							continue;
						}

						if (string.Equals((item as Genexus.Common.Parts.SDT.SDTItem).Name, name))
						{
							found = true;
							break;
						}
					}

					if (!found)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.MultipleSelectionSDTMustMatchGridVariables, name),
							MessageLevel.Error, new FormDesignerPosition(this)));
						// Validation stops at the first unmatched name, so only one such error is
						// reported per run.
						return false;
					}
				}
			}
			
			return valid;
		}

		// One row with three captions, one for each cell that both layouts generate: the child
		// grid, the selector buttons and the selected grid.
		public string[][] GetRowsCells() => new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } };

		public override int GetHelpPageId()
        {
            return 19930;
        }

	}
}

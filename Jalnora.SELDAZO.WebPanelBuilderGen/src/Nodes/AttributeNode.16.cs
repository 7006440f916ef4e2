/*
 * Defines a designer tree node that binds one knowledge-base attribute to a web panel form or grid
 * column and keeps its settings in the node's property bag. Most properties read and write by name
 * through GetPropertyValue and SetPropertyValue, and a few go through the _POD accessors against
 * this.Properties. When the Attribute reference changes, PropertyValueChangedHandler renames the
 * node after the attribute and notifies the base node. The caption and icon are worked out from
 * the attribute, Visible and ElementRelativePosition. Many properties carry visibility or default
 * resolvers keyed to "OnParentChange" or to a sibling property, so what the designer shows depends
 * on where the node sits and what else is set.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Objects.Actions;
	using Artech.Genexus.Common.Parts.Attribute;
	using Artech.Genexus.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
	using Jalnora.SELDAZO.Common.PropertyDefinitions;
	using Jalnora.SELDAZO.Common.Report;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
	using Jalnora.SELDAZO.WebPanelBuilderGen.PartDefinitions.HyperLink;
	using Jalnora.SELDAZO.WebPanelBuilderGen.PartDefinitions.TextBlock;
	using Jalnora.SELDAZO.WebPanelBuilderGen.PartDefinitions.TextBox;
	using Jalnora.SELDAZO.WebPanelBuilderGen.PartDefinitions.WebControlGroup;
	using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities;
	using Attribute = Artech.Genexus.Common.Objects.Attribute;
	using FlexibleLayout = Common.PropertyDefinitions.FlexibleLayout;
	using Image = Artech.Common.Types.Image;
	using Picture = Jalnora.SELDAZO.WebPanelBuilderGen.PartDefinitions.Image.Picture;

	// These class attributes declare the private variables, controls and icons generated for each
	// node, with names built from templates containing {InternalName}. For example, an
	// InternalName of CustomerName yields names such as IsVisible_CustomerName and
	// TextBlock_var_CustomerName. NodeDefinition marks InternalName as visible but read-only, so
	// the user never edits it. It changes only when PropertyValueChangedHandler copies the
	// attribute's name into it, which keeps every generated name tied to the chosen attribute.
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Private, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Private, "IsVisible_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]

	[ControlDef("ContextHelpImage", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("Label", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), ImageProperties="ElementRelativePosition: Visible:Required", CaptionProperties="Attribute", InternalNameVisible=true, InternalNameReadonly=true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// Reacts only to changes reported under the name "Attribute" and ignores every other
		// property name. Renaming the node here is what makes the generated variable and control
		// names follow the selected attribute.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
		{
			// Only a single case is handled, so adding reactions to other properties means adding
			// cases here.
			switch (e.PropertyName)
			{
				case "Attribute":
					// Sets InternalName first so the notification below already reports the new
					// name, then tells the base node this node changed so dependent views can
					// refresh.
					this.InternalName = (string)this.Attribute.GetName(this.BaseNode.Model);
					this.BaseNode.NotifyPropertyChanged(this);
					break;
			}
		}

		// Builds the icon name from Visible and, where it applies, the relative position. The
		// first and last arguments are passed as fixed constants.
		public override string ImageName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Inside a grid's column list the position is always replaced by the enum default,
				// so a stored ElementRelativePosition never affects a grid column's icon.
				if (Parent is GridColumnsNode) return AttributeImageHelper.GetImageName(true, Visible, default(ElementRelativePositionEnum), false);
				// Outside a grid, the stored position is used only when
				// IsElementRelativePositionVisible reports it applies; otherwise the default
				// position is passed, as for grid columns.
				return AttributeImageHelper.GetImageName(true, Visible, this.IsElementRelativePositionVisible() ? this.ElementRelativePosition : default(ElementRelativePositionEnum), false);
			}
		}

		// The caption follows the attribute's current name. Until an attribute is selected it
		// falls back to the base caption.
		public override string InternalCaption
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				if (Attribute == null) return base.InternalCaption;
				return (string)this.Attribute.GetName(this.BaseNode.Model);
			}
		}

		// Adds no commands of its own and yields the base node's commands unchanged. Because this
		// is an iterator, base.GetCommands is only invoked when the caller starts enumerating.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			foreach (IBaseDesignerNodeCommand command in base.GetCommands())
			{
				yield return command;
			}
		}

		// Resolves the stored reference against the node's model. The `as` cast gives null when
		// the resolved object is not an Attribute rather than throwing.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Attribute GetAttribute()
		{
			return this.Attribute.GetObject(this.BaseNode.Model) as Attribute;
		}

		// The reference settings allow neither a missing object nor a "none" choice, and NotNull
		// is declared, so other members that call Attribute.GetName or GetObject rely on this
		// being set. Changes to this property drive the renaming in PropertyValueChangedHandler.
		[KBObjectReferenceSettings(typeof(Attribute), AllowMissingObject = false, AllowNone = false)]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference Attribute
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<KBObjectReference>("Attribute");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Attribute", value);
			}
		}

		// The default-value resolver is keyed to "Attribute", so the default description is
		// resolved from the selected attribute rather than being fixed.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string Description
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<string>("Description");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Description", value);
			}
		}

		// Reads and writes through Description_POD against this.Properties instead of through the
		// named property accessors used by Description.
		public string CalculatedDescription
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return Description_POD.GetValue(this.Properties);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				Description_POD.SetValue(this.Properties, value);
			}
		}

		// Returns the text produced by DescriptionHelper from the raw Description and the model,
		// rather than Description as stored.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetDescriptionValue()
		{
			return (string)DescriptionHelper.GetDescriptionValue(this.Description, this.BaseNode.Model);
		}

		// Defaults to true. Besides form visibility, it feeds ImageName and the visibility
		// resolvers of Tooltip, LeftText, RightText and ContextualHelpValue.
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<bool>("Visible");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Visible", value);
			}
		}

		// Stored through ElementRelativePosition_POD with its own property definition type.
		// ImageName honours it only outside grid column lists and only when
		// IsElementRelativePositionVisible is true.
		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public ElementRelativePositionEnum ElementRelativePosition
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return ElementRelativePosition_POD.GetValue(this.Properties);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				ElementRelativePosition_POD.SetValue(this.Properties, value);
			}
		}

		// Its visibility resolver is keyed to both the parent change and Visible, so it is
		// re-evaluated when the node moves and when Visible changes.
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[Category("Form")]
		[NodePropertyDefinition]
		public string Tooltip
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<string>("Tooltip");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Tooltip", value);
			}
		}

		// Pairs with the LeftText control declared on the class and with LeftTextTheme, whose
		// visibility resolver is keyed to this property.
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[Category("Form")]
		[NodePropertyDefinition]
		public string LeftText
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<string>("LeftText");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("LeftText", value);
			}
		}

		// Mirrors LeftText for the right side: it pairs with the RightText control and
		// RightTextTheme.
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[Category("Form")]
		[NodePropertyDefinition]
		public string RightText
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<string>("RightText");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("RightText", value);
			}
		}

		// Unlike the neighbouring text properties, its visibility depends only on Visible and not
		// on the parent. It relates to the ContextHelpImage control declared on the class.
		[BaseDesignerNodeVisibleResolver("Visible")]
		[Category("Form")]
		[NodePropertyDefinition]
		public string ContextualHelpValue
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<string>("ContextualHelpValue");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ContextualHelpValue", value);
			}
		}

		// No DefaultValue is declared, so an unset value reads as whatever the property bag
		// returns for Format_Enum.
		[NodePropertyDefinition]
		[Category("Form")]
		public Format_Enum Format
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<Format_Enum>("Format");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Format", value);
			}
		}

		// Both visibility and default value are keyed to Attribute, so this property's shown state
		// and fallback change with the selected attribute.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("Attribute")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string AlternateText
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<string>("AlternateText");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("AlternateText", value);
			}
		}

		// Visibility is re-evaluated on parent change. The available classes are listed through
		// the class's IGetAvailableConditionalColumnClasses implementation.
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ConditionalCellClasses", value);
			}
		}

		// Shown depending on the parent. It relates to the AggregationVariable declared on the
		// class, whose name follows the Aggregation_{InternalName} template.
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public IncludeAggregation_Enum IncludeAggregation
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<IncludeAggregation_Enum>("IncludeAggregation");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("IncludeAggregation", value);
			}
		}

		// Defaults to false, so a click does not return unless this is turned on.
		[DefaultValue(false)]
		[Category("Behaviour")]
		[NodePropertyDefinition]
		public bool ReturnOnClick
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<bool>("ReturnOnClick");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ReturnOnClick", value);
			}
		}

		// Shown in the designer as "Include In Selection Key". Its default-value resolver is
		// registered with an empty key, unlike the keyed resolvers elsewhere on this node.
		[Description("Include In Selection Key")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[Category("Behaviour")]
		public bool SelectedKey
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<bool>("SelectedKey");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("SelectedKey", value);
			}
		}

		// Defaults to true. SelectedByDefault's visibility resolver is keyed to this property, so
		// turning it off affects whether that option applies.
		[DefaultValue(true)]
		[Category("Behaviour")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool AllowRuntimeColumnSelection
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<bool>("AllowRuntimeColumnSelection");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("AllowRuntimeColumnSelection", value);
			}
		}

		// Defaults to true and is only meaningful alongside AllowRuntimeColumnSelection, as its
		// resolver combines the parent change with that property.
		[Category("Behaviour")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
		public bool SelectedByDefault
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<bool>("SelectedByDefault");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("SelectedByDefault", value);
			}
		}

		// Shown in the designer as "Use in spreadsheet export" and defaults to true. It is
		// separate from UseInCSVImportExport below.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Description("Use in spreadsheet export")]
		[DefaultValue(true)]
		[Category("Behaviour")]
		public bool UseInExport
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<bool>("UseInExport");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("UseInExport", value);
			}
		}

		// Like ElementRelativePosition, it is stored through a _POD accessor with a dedicated
		// property definition type instead of by name.
		[NodePropertyDefinition(Definition = typeof(UseInCSVImportExportProperty))]
		public bool UseInCSVImportExport
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return UseInCSVImportExport_POD.GetValue(this.Properties);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				UseInCSVImportExport_POD.SetValue(this.Properties, value);
			}
		}

		// Uses a plain cast instead of the generic getter, so an unset value comes back as null.
		// Unlike LeftTextTheme, callers must handle that null. The default resolver is keyed to
		// parent changes, and the class list is limited to the grid column theme kind.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.GridColumnTheme)]
		[Category("Appearance")]
		[Description("Class")]
		public ClassType Theme
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (ClassType)GetPropertyValue("Theme");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Theme", value);
			}
		}

		// Visibility combines the parent change with Description, and the default is re-resolved
		// when the parent changes. Its class list is limited to the data item description theme
		// kind.
		[BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
		[BaseClassType(BaseClassTypesEnum.DataItemDescriptionTheme)]
		[Description("Description Class")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ClassType DescriptionTheme
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (ClassType)GetPropertyValue("DescriptionTheme");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("DescriptionTheme", value);
			}
		}

		// Defaults to Display_Enum.Yes. Visibility is keyed to both the parent change and
		// Attribute.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Attribute")]
		[DefaultValue(Genexus.Common.Properties.ATT.Display_Enum.Yes)]
		[Category("Appearance")]
		public Genexus.Common.Properties.ATT.Display_Enum Display
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<Genexus.Common.Properties.ATT.Display_Enum>("Display");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Display", value);
			}
		}

		// Never returns null: when nothing is stored, a new ClassType with an empty name is built
		// on each call and is not written back. Its visibility depends on LeftText.
		[BaseClassType(BaseClassTypesEnum.DataItemDescriptionTheme)]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[Description("Left Text Class")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("LeftText")]
		public ClassType LeftTextTheme
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (ClassType)GetPropertyValue("LeftTextTheme") ?? new ClassType(this.BaseNode.Model, string.Empty);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("LeftTextTheme", value);
			}
		}

		// Same null handling as LeftTextTheme: when nothing is stored, an empty-named ClassType is
		// returned fresh on each read and not saved. Its visibility depends on RightText.
		[BaseClassType(BaseClassTypesEnum.DataItemDescriptionTheme)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("RightText")]
		[Description("Right Text Class")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ClassType RightTextTheme
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (ClassType)GetPropertyValue("RightTextTheme") ?? new ClassType(this.BaseNode.Model, string.Empty);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("RightTextTheme", value);
			}
		}
	}
}

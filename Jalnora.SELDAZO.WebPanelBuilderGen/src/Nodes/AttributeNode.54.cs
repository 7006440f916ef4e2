/*
 * Represents one knowledge-base attribute placed on a web panel form, either as a grid column,
 * inside a filters area or in an attributes section. Every setting is stored as a named property
 * through GetPropertyValue and SetPropertyValue. GetDefaultValue and IsVisibleProperty compute
 * each property's default and its property-grid visibility from the parent node type, the
 * generator kind and the type of the referenced attribute. GetWebForm and GetAbstractWebForm turn
 * the node into form markup, and both build their control properties with the same two dictionary
 * builders. GetVariables and the Append* methods add helper variables and event code that the grid
 * needs. No state is cached: each call walks the parent chain again, so moving the node in the
 * tree changes later results right away.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Services.CodeGenerator;
using Artech.Common.Diagnostics;
using Artech.Common.Language;
using Artech.Common.Objects;
using Artech.Common.Objects.ExplorerTree;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.StandardCategories;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Types.Interfaces;
using Artech.Genexus.Common.Parts.Rules;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Properties;
using Artech.Udm.Framework;
using Artech.Common.Helpers;

using Attribute = Artech.Genexus.Common.Objects.Attribute;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes pair each variable or control id with a name template built around
	// {InternalName}. The ids ("GridKey", "RowSelectionVariable", "AggregationVariable",
	// "TableContainer" and so on) are the strings passed later to FormVariable,
	// GetVariableNameFromId and GetControlNameFromId, so renaming one here means renaming it at
	// those call sites as well.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, @"S_{InternalName}")]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Internal, @"Aggregation_{InternalName}")]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Internal, @"IsVisible_{InternalName}")]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, @"SelectionSummary_{InternalName}")]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Internal, @"GridKey_{InternalName}")]
	[ControlDef("TableContainer", ControlType_Enum.HtmlClassControl, ControlVisibilityType_Enum.Internal, @"Table_Container_{InternalName}")]
	[ControlDef("Label", ControlType_Enum.HtmlClassControl, ControlVisibilityType_Enum.Internal, @"TextBlock_var_{InternalName}")]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.HtmlClassControl, ControlVisibilityType_Enum.Internal, "RunTimeSelection_TextBlock_{InternalName}")]
	[ControlDef("LeftText", ControlType_Enum.HtmlClassControl, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText")]
	[ControlDef("RightText", ControlType_Enum.HtmlClassControl, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.HtmlClassControl, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}")]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem
	{
		#region PropertyValueChangedHandler

		// Reacts only to a change of the "Attribute" property and ignores every other property
		// name. A new attribute reference renames the node after the attribute, so the internal
		// name keeps following the attribute it shows.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
		{
			String result = null;

			switch (e.Name)
			{
				case "Attribute":
				{
					// Inside this class, Attribute binds to the KBObjectReference property and not
					// to the type alias, so this is the referenced object's name resolved against
					// Model.
					result = Attribute.GetName(this.Model);

					// The candidate is set before SetNewInternalName because that call receives
					// only the node, not the proposed name.
					this.CandidateInternalName = result;
					this.FormDesignerPart.SetNewInternalName(this);
					break;
				}
			}
		}

		#endregion

		#region Properties

		#region UDMProperties 

		// Grid columns always pass false for the NoSkip flag, matching IsVisibleProperty, which
		// hides NoSkip under GridColumnsNode. The stored NoSkip value therefore never changes a
		// column's icon.
		public override string ImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (this.Parent is GridColumnsNode)
				{
					return IconHelper.GetIconNameFromProperties(true, this.Visible, false, false);
				}
				else
				{
					return IconHelper.GetIconNameFromProperties(true, this.Visible, this.NoSkip, false);
				}
			}
		}

		// Before an attribute is chosen, the base caption is shown. After that, the caption is the
		// referenced attribute's name.
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (this.Attribute == null)
					return base.InternalCaption;
				else
					return Attribute.GetName(this.Model);
			}
		}

		#endregion

		#region IGetCommands

		// Lazy iterator that offers commands only when the node sits somewhere under a
		// BaseGridNode. Outside a grid it yields nothing. Inside one it yields zero, one or two
		// commands, depending on whether an order and a filter already exist for this attribute.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.IsInsideParentType<BaseGridNode>())
			{
				// ShouldGenerateOrderOnColumnTitle is true only when the grid orders through its
				// user control and an order for this attribute already exists. The add-order
				// command is therefore hidden only in that case.
				if (!this.ShouldGenerateOrderOnColumnTitle())
				{
					yield return new AddOrderFromAttributeCommand();
				}

				// FilterExistsForAttribute looks for a filter variable based on this same
				// attribute, so at most one filter per attribute is offered through this command.
				if (!this.FilterExistsForAttribute())
				{
					yield return new AddFilterFromAttributeCommand();
				}
			}
		}

		#endregion

		#region NodeProperties

		/// <summary>
		/// Attribute 
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			// Stored under the "Attribute" key. The settings attributes above make the reference
			// required and forbid a missing object. Most of the other members resolve their data
			// through this reference.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Attribute", value); }
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Attribute GetAttribute()
		{
			// The result is resolved against Model on every call. The as-cast yields null when the
			// reference points to an object that is not an Attribute.
			return this.Attribute.GetKBObject(this.Model) as Attribute;
		}

		
		/// <summary>
		/// Description 
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string Description
		{
			// The default for this property is produced by the "Description" case of
			// GetDefaultValue.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Description"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Description", value); }
		}
		
		/// <summary>
		/// Visible 
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool Visible
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("Visible"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Visible", value); }
		}
		
		/// <summary>
		/// NoSkip 
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			// IsVisibleProperty hides this property for grid columns, and ImageName ignores it
			// there too.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("NoSkip"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Tooltip 
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string Tooltip
		{
			// Shown in the property grid only while Visible is true. When it is non-empty, it is
			// emitted as the "title" control property after quotes are parsed.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Tooltip"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Tooltip", value); }
		}

		/// <summary>
		/// LeftText 
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string LeftText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("LeftText"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("LeftText", value); }
		}
		
		/// <summary>
		/// RightText 
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string RightText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("RightText"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("RightText", value); }
		}
		
		/// <summary>
		/// Format 
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		public Format_Enum Format
		{
			// Emitted as "GxFormat", written as the value's position within Enum.GetValues rather
			// than its numeric value.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Format_Enum>("Format"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Format", value); }
		}

		/// <summary>
		/// AlternateText 
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[BaseDesignerNodeVisibleResolver("Attribute")]
		public string AlternateText
		{
			// Both its default and its visibility depend on the attribute being a BITMAP. When
			// non-empty, it is emitted as the "alt" property.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("AlternateText"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("AlternateText", value); }
		}

		/// <summary>
		/// ConditionalCellClasses 
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			// Offered only for grid columns. AppendConditionalCellClassCode turns its entries into
			// a Do Case block.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ConditionalCellClasses", value); }
		}

		/// <summary>
		/// IncludeAggregation 
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public IncludeAggregation_Enum IncludeAggregation
		{
			// Holds the raw choice only. GetEffectiveIncludeAggregation ignores it unless the node
			// is a numeric grid column.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<IncludeAggregation_Enum>("IncludeAggregation"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("IncludeAggregation", value); }
		}

		/// <summary>
		/// ReturnOnClick 
		/// </summary>
		[Category("Behaviour")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool ReturnOnClick
		{
			// When true, the grid column also receives ColReadOnly = true in
			// GetPropertiesForGridAttribute.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ReturnOnClick", value); }
		}

		/// <summary>
		/// SelectedKey 
		/// </summary>
		[Category("Behaviour")]
		[NodePropertyDefinition]
		[Description("Include In Selection Key")]
		[BaseDesignerNodeDefaultValueResolver]
		public bool SelectedKey
		{
			// The default resolves to true when the attribute belongs to the primary key of the
			// grid's base transaction root level. GetVariables emits the GridKey variable only
			// when this is true and the grid needs a key.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("SelectedKey"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("SelectedKey", value); }
		}

		/// <summary>
		/// AllowRuntimeColumnSelection 
		/// </summary>
		[Category("Behaviour")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool AllowRuntimeColumnSelection
		{
			// Visible only for grid columns whose grid allows runtime column selection.
			// SelectedByDefault also depends on it.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		/// <summary>
		/// SelectedByDefault 
		/// </summary>
		[Category("Behaviour")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
		public bool SelectedByDefault
		{
			// Offered only when both the grid and this column allow runtime column selection.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("SelectedByDefault"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("SelectedByDefault", value); }
		}
		
		/// <summary>
		/// UseInExport 
		/// </summary>
		[Category("Behaviour")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool UseInExport
		{
			// Visible only for grid columns whose GridNode reports that export is generated.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("UseInExport"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("UseInExport", value); }
		}
		#region Appearance

		/// <summary>
		/// Theme 
		/// </summary>
		[BaseClassType(BaseClassTypesEnum.Control)]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[Description("Class")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType Theme
		{
			// Read through GetClassType rather than GetPropertyValue. When nothing is set, the
			// default comes from the "Theme" case of GetDefaultValue.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)GetClassType(this, "Theme"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// DescriptionTheme 
		/// </summary>
		[BaseClassType(BaseClassTypesEnum.Label)]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[Description("Description Class")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType DescriptionTheme
		{
			// The default comes from GetDescriptionThemeDefaultValue. It is hidden when
			// Description is empty and in grid columns.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)GetClassType(this, "DescriptionTheme"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("DescriptionTheme", value); }
		}

		// Picks the description class from the generator kind and the node's location. The
		// abstract generator always gets "Label". Otherwise the base name depends on the ancestor,
		// with "_Block" appended when DescriptionLayout is "Top". For example, a node inside a
		// FiltersNode whose layout is "Top" gets "TextBlock_FilterDesc_Block", and a plain
		// attributes section with layout "Left" gets "TextBlock_TrnAttDesc".
		// ForceGenerateSeparateDescription compares against this same value.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ClassType GetDescriptionThemeDefaultValue()
		{
			// Assumes the form's root element is a WebFormNode. Any other root makes the as-cast
			// null, and reading WebFormGenerator then throws.
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				return new ClassType(Model, "Label");
			}

			if (IsInsideParentType<FiltersNode>())
			{
				return new ClassType(Model, $"TextBlock_FilterDesc{(DescriptionLayout == "Top" ? "_Block" : "")}");
			}
			
			// Only the nearest AttributesNode is checked, and it counts only when its direct
			// parent is a grid or a multiple-selection node.
			AttributesNode parentNode = GetParent<AttributesNode>();
			if (parentNode != null && (parentNode.Parent is BaseGridNode || parentNode.Parent is MultipleSelectionNode))
			{
				return new ClassType(Model, $"TextBlock_BoxTitle{(DescriptionLayout == "Top" ? "_Block" : "")}");
			}

			return new ClassType(Model, $"TextBlock_TrnAttDesc{(DescriptionLayout == "Top" ? "_Block" : "")}");
		}

		/// <summary>
		/// Display 
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Attribute")]
		[DefaultValue(ATT.Display_Enum.Default_Text)]
		public ATT.Display_Enum Display
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ATT.Display_Enum>("Display"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Display", value); }
		}
		
		/// <summary>
		/// LeftTextTheme 
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Label)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("LeftText")]
		[Description("Left Text Class")]
		public ClassType LeftTextTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Never returns null: an unset theme becomes a new ClassType with an empty name.
				// RightTextTheme follows the same rule.
				ClassType textTheme = (ClassType)GetClassType(this, "LeftTextTheme");
				return textTheme ?? new ClassType(Model, "");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("LeftTextTheme", value); }
		}

		/// <summary>
		/// RightTextTheme 
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Label)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("RightText")]
		[Description("Right Text Class")]
		public ClassType RightTextTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				ClassType textTheme = (ClassType)GetClassType(this, "RightTextTheme");
				return textTheme ?? new ClassType(Model, "");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("RightTextTheme", value); }
		}

		/// <summary>
		/// AutoResize 
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public bool AutoResize
		{
			// The default copies the referenced attribute's own AutoResize property. Width and
			// Height are offered and emitted only while this is false.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("AutoResize"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("AutoResize", value); }
		}

		/// <summary>
		/// Width 
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition(ValidResolverType = typeof (MeasureValidResolver))]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		public string Width
		{
			// The default comes from the attribute's GxWidth, except in grid columns, where it
			// stays empty. Height mirrors this with GxHeight.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Width"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Width", value); }
		}

		/// <summary>
		/// Height 
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition(ValidResolverType = typeof (MeasureValidResolver))]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		public string Height
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Height"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Height", value); }
		}

		#endregion	//Appearance

		#region Responsive Design

		/// <summary>
		/// Show in Xs 
		/// </summary>
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			// The default depends on position. In a grid with a base transaction, only transaction
			// description attributes default to true. Elsewhere, only the first child of the
			// parent does.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		/// <summary>
		/// Show in Sm 
		/// </summary>
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInSmall
		{
			// Defaults form a chain: Small copies Medium, Medium copies Large, and Large defaults
			// to true. With nothing set, all three are true. Setting only Large to false makes
			// Medium and Small default to false as well.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInSmall", value); }
		}

		/// <summary>
		/// Show in Md 
		/// </summary>
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInMedium", value); }
		}

		/// <summary>
		/// Show in Lg 
		/// </summary>
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInLarge", value); }
		}

		#endregion //Responsive Design
		#endregion

		#endregion

		#region Methods

		// Rejects an attribute that is a grid attribute of a grid placed under a
		// MultipleSelectionNode. It adds one error positioned at this node and fails validation.
		// Every other placement passes.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (IsMultirowGridData)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		// Resolver behind the BaseDesignerNodeDefaultValueResolver attributes. It returns true
		// with value set when a default exists, and false when it deliberately offers none. A
		// property name without a case throws, so each property that declares a default resolver
		// needs a case here. Some branches read the passed property bag, while others read this
		// node's own stored properties.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Theme":
					{
						value = null;
						// This is an exact type comparison, so a subclass of GridColumnsNode falls
						// through to the filter or section branches, unlike the "is" tests used
						// elsewhere.
						if (this.Parent.GetType() == typeof(GridColumnsNode))
						{
							// In a grid column with no attribute chosen yet, value stays null and
							// the method returns false, so no Theme default applies.
							if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
							{
								// Image columns get "Attribute_Image_Grid". Every other data type
								// gets "Attribute_Grid".
								if (GetAttribute().Type != eDBType.BITMAP)
								{
									value = new ClassType(Model, "Attribute_Grid");
								}
								else
								{
									value = new ClassType(Model, "Attribute_Image_Grid");
								}
							}
						}
						else if (IsInsideParentType<FiltersNode>())
						{
							value = new ClassType(Model, "Attribute_Filter");
						}
						else
						{
							AttributesNode parentNode = GetParent<AttributesNode>();
							// Attributes shown in a box under a grid or multiple selection get
							// "Attribute_Box". Any other section falls back to "Attribute_Trn".
							if (parentNode != null && (parentNode.Parent is BaseGridNode || parentNode.Parent is MultipleSelectionNode))
							{
								value = new ClassType(Model, "Attribute_Box");
							}
							else
							{
								value = new ClassType(Model, "Attribute_Trn");
							}
						}
						return value != null;
					}
				case "Description":
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							Attribute attribute = GetAttribute();
							WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
							// The last argument is true everywhere except grid columns, so
							// DescriptionHelper knows whether the description is for a standalone
							// attribute or a column.
							value = DescriptionHelper.GetSingleAttributeDescription(settings, attribute, this.Parent.GetType() != typeof(GridColumnsNode));
						}
						else
						{
							// With no attribute yet, the description is derived from the internal
							// name by turning it into its singular form.
							value = Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
						}
						return true;
					}
				case "LeftTextTheme":
					{
						// The abstract generator uses "SideLabel" for both side texts. The other
						// generators use separate left and right text block classes.
						if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
						{
							value = new ClassType(Model, "TextBlock_LeftText");
						}
						else
						{
							value = new ClassType(Model, "SideLabel");
						}
						return true;
					}
				case "RightTextTheme":
				{
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
					{
						value = new ClassType(Model, "TextBlock_RightText");
					}
					else
					{
						value = new ClassType(Model, "SideLabel");
					}
					return true;
				}
				case "AutoResize":
				{
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						// Copies the attribute's own AutoResize. With no attribute, the default is
						// true, which also hides Width and Height.
						value = ((PropertiesObject)GetAttribute()).GetPropertyValue<bool>("AutoResize");
					}
					else
					{
						value = true;
					}
					return true;
				}
				case "Width":
				case "Height":
				{
					// Starts as an empty string, so the method always returns true. The value is
					// filled only for a resolvable attribute outside grid columns. For example,
					// "Height" in an attributes section reads the attribute's "GxHeight".
					value = "";
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						Attribute attribute = GetAttribute();
						if (attribute != null && !(this.Parent is GridColumnsNode))
						{
							value = ((PropertiesObject)attribute).GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
						}
					}
					return true;
				}
				case "DescriptionTheme":
				{
					value = GetDescriptionThemeDefaultValue();
					return true;
				}
				case "ShowInSmall":
				{
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				}
				case "ShowInMedium":
				{
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				}
				case "ShowInExtraSmall":
				{
					// Uses the nearest BaseGridNode ancestor at any depth, found by
					// GetParentBaseGridNode.
					BaseGridNode gridNode = GetParentBaseGridNode();
					if (gridNode != null && gridNode.BaseTrn != null)
					{
						Transaction transaction = gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
						// Matches transaction attributes by name against this node's attribute,
						// then takes the IsDescriptionAttribute flag of the first match. With no
						// match, the value is false.
						IEnumerable<TransactionAttribute> trnAttributes = ((StructurePart)transaction.Structure).GetAttributes().Where(tAtt => tAtt.Name == this.Attribute.GetName(this.Model));
						value = trnAttributes != null && trnAttributes.Count() > 0 && trnAttributes.First().IsDescriptionAttribute;
					}
					else
					{
						// Outside a grid with a base transaction, only the parent's first child
						// defaults to visible on extra-small screens. For example, in a section
						// with three attributes, only the first is true.
						value = (object)((IEnumerable<BaseDesignerNode>)this.Parent.Children).First() == this;
					}
					return true;
					
				}
				case "SelectedKey":
					{
						// Stays false unless this node is one of the grid's GridAttributes and the
						// grid has a base transaction.
						value = false;
						BaseGridNode gridNode = GetParent<BaseGridNode>();
						if (gridNode != null && gridNode.GridAttributes.Contains(this) && gridNode.BaseTrn != null)
						{
							Transaction transaction = gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
							// Only the primary key of the root transaction level is searched, and
							// attributes are matched by name. A key attribute that belongs only to
							// a lower level does not match.
							if (((TransactionLevel)transaction.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Name) != null)
							{
								value = true;
							}
						}
						return true;
					}
                case "AlternateText":
                    {
                        // Only image attributes get a default. For them the alternate text copies
                        // the description. For every other type the method returns false.
                        value = null;
                        if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.Model))
                        {
                            value = properties.GetPropertyValue<string>("description");
                        }
                        return value != null;
                    }
				default:
				{
					// The exception message includes the property name and the node Path.
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
				}
			}
		}

		// Walks up the Parent chain to the nearest BaseGridNode and returns null when there is
		// none. Each step casts the parent to BaseDesignerNode, so an ancestor of any other type
		// would throw an InvalidCastException.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode node = (BaseDesignerNode)this.Parent;

			while (node != null && !(node is BaseGridNode))
			{
				node = (BaseDesignerNode)node.Parent;
			}

			return (BaseGridNode)node;
		}

		// Resolver behind the BaseDesignerNodeVisibleResolver attributes. It decides whether a
		// property appears in the property grid. Unknown names throw, just as they do in
		// GetDefaultValue.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Tooltip":
				{
					// Reads Visible from the passed property bag. The LeftText and RightText cases
					// below read this node's own Visible property.
					return propertyBag.GetPropertyValue<bool>("Visible");
				}
				case "LeftText":
				case "RightText":
				{
					if (!this.Visible)
						return false;
					return this.Parent.GetType() != typeof(GridColumnsNode);
				}
				case "NoSkip":
				{
					return this.Parent.GetType() != typeof(GridColumnsNode);
				}
				case "Width":
				case "Height":
				{
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				}
				case "UseInExport":
				{
					// Assumes a GridColumnsNode always sits directly under a GridNode. Any other
					// grandparent makes the as-cast null, and the call then throws.
					if (this.Parent is GridColumnsNode)
						return (this.Parent.Parent as GridNode).ShouldGenerateExport();
					return false;
				}
				case "DescriptionTheme":
				{
					// The description class is offered only when there is a description to style,
					// and never for grid columns.
					if (String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
						return false;
					return this.Parent.GetType() != typeof(GridColumnsNode);
				}
				case "Display":
				{
					// Shown only for BINARY attributes. A missing reference or a non-attribute
					// object hides it. GetPropertiesForAttributesSectionAttribute and
					// GetPropertiesForGridAttribute emit PROP_BLOB_DISPLAY under the same
					// condition.
					Attribute attribute = this.Attribute?.GetKBObject(this.Model) as Attribute;
					if (attribute == null)
						return false;
					return attribute.Type == eDBType.BINARY;
				}
				case "AllowRuntimeColumnSelection":
				{
					if (this.Parent is GridColumnsNode)
						return (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
					return false;
				}
				case "LeftTextTheme":
				{
					if (!this.Visible || String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
						return false;
					return this.Parent.GetType() != typeof(GridColumnsNode);
				}
				case "RightTextTheme":
				{
					if (!this.Visible || String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
						return false;
					return this.Parent.GetType() != typeof(GridColumnsNode);
				}
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
				{
					// Breakpoint flags are offered only for grid columns under the abstract
					// generator, which is the only path that passes them to
					// GetResponsiveColumnClasses.
					if (this.Parent is GridColumnsNode)
						return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
					return false;
				}
				case "SelectedByDefault":
				{
					// Both the grid and this column must allow runtime column selection before the
					// default-selection flag appears.
					if (this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection)
						return this.AllowRuntimeColumnSelection;
					return false;
				}
				case "AlternateText":
				{
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.Model);
				}
				case "ConditionalCellClasses":
				{
					return this.Parent is GridColumnsNode;
				}
				case "IncludeAggregation":
				{
					if (this.Parent is GridColumnsNode)
					{
						var attribute = this.Attribute;
						
						// Uses the same test as GetEffectiveIncludeAggregation, a numeric
						// attribute in a grid column, so the setting is visible exactly when it
						// takes effect.
						if (attribute != null && (attribute.GetKBObject(this.Model) as Attribute)?.Type == eDBType.NUMERIC)
						{
							return true;
						}
					}
					return false;
				}
			}

			throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		#region Helpers

		// True only for a resolvable reference to an Attribute whose type is BITMAP. A null
		// reference or any other object gives false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			Attribute attribute;
			if (kbObjectReference != null)
			{
				attribute = kbObjectReference.GetKBObject(model) as Attribute;
				if (attribute != null)
				{
					return attribute.Type == eDBType.BITMAP;
				}
			}

			return false;
		}

		#endregion

		#region IWebFormGenerator & IAbstractWebFormGenerator

		// Builds a separate text block named "TextBlock_att_" followed by InternalName. A null
		// DescriptionTheme becomes an empty class.
		public string GenerateWebDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("TextBlock_att_{0}", this.InternalName), (DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty), this.Description); }
		}

		// Builds the control properties for a standalone attribute. Dictionary.Add throws on a
		// duplicate key, so any key the ControlInfo child writes must not be one of the keys added
		// here with Add.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

			// Array.IndexOf returns the zero-based position in the array from Enum.GetValues,
			// which is sorted by underlying value, or -1 for an undefined value. For example, the
			// third value in that order is emitted as 2.
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));
			
			ControlInfoNode controlInfo = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfo != null)
			{
				controlInfo.GetControlInfoProperties(properties);
			}

			properties.Add("AutoResize", this.AutoResize);

			if (!string.IsNullOrEmpty(this.Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			}

			if (!string.IsNullOrEmpty(this.AlternateText))
			{
				properties.Add("alt", AlternateText);
			}

			// Explicit sizes are emitted only when AutoResize is off, matching when
			// IsVisibleProperty shows Width and Height.
			if (!this.AutoResize)
			{
				if (!string.IsNullOrEmpty(this.Width))
				{
					properties.Add("GxWidth", this.Width);
				}

				if (!string.IsNullOrEmpty(this.Height))
				{
					properties.Add("GxHeight", this.Height);
				}
			}

			Attribute attribute = this.Attribute?.GetKBObject(this.Model) as Attribute;
			if (attribute != null && attribute.Type == eDBType.BINARY)
			{
				properties.Add("PROP_BLOB_DISPLAY", this.Display);
			}

			return properties;
		}

		// Grid version of the builder. It uses column keys (ColAutoResize, ColWidth) and plain
		// "Height", and it adds GxFormat after ControlInfo rather than before.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

			properties.Add("ReturnOnClick", ReturnOnClick);

			if (ReturnOnClick)
			{
				properties.Add("ColReadOnly", true);
			}

			ControlInfoNode controlInfo = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfo != null)
			{
				controlInfo.GetControlInfoProperties(properties);
			}

			properties.Add("ColAutoResize", AutoResize);

			if (!string.IsNullOrEmpty(this.Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			}

			if (!string.IsNullOrEmpty(this.AlternateText))
			{
				properties.Add("alt", AlternateText);
			}

			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(this.Width))
				{
					properties.Add("ColWidth", this.Width);
				}

				if (!string.IsNullOrEmpty(this.Height))
				{
					properties.Add("Height", this.Height);
				}
			}

			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

			Attribute attribute = this.Attribute?.GetKBObject(this.Model) as Attribute;
			if (attribute != null && attribute.Type == eDBType.BINARY)
			{
				properties.Add("PROP_BLOB_DISPLAY", this.Display);
			}

			return properties;
		}

		// A grid column produces a single grid-attribute element. Any other placement produces an
		// optional left text block, the attribute and an optional right text block, concatenated
		// in that order.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			
			if (this.Parent is GridColumnsNode)
			{
				sb = new StringBuilder();
				Dictionary<string, object> gridProperties = GetPropertiesForGridAttribute();
				// Set through the indexer, so it replaces any ColumnClass that ControlInfo may
				// have added. The sorting class is included only when header ordering applies and
				// the server-side sorting setting is on.
				gridProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer).ToArray());

				// Visible is passed to GridAttribute as a separate argument. The responsive grid
				// path instead puts it in the dictionary as ColVisible.
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridAttribute(Attribute.GetName(this.Model), (Theme != null ? Theme.ToString() : string.Empty), this.Description,  this.Visible, null, gridProperties));
			}
			else
			{
				sb = new StringBuilder();

				if (!String.IsNullOrEmpty(this.LeftText))
				{
					// Each side text gets its own text block only when non-empty. Its name is the
					// internal name followed by "_att_LeftText" or "_att_RightText".
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("{0}_att_LeftText", this.InternalName), (LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty), this.LeftText));
				}

				Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(Attribute.GetName(this.Model), (Theme != null ? Theme.ToString() : string.Empty), null, properties));

				if (!String.IsNullOrEmpty(this.RightText))
				{
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("{0}_att_RightText", this.InternalName), (RightTextTheme != null ? RightTextTheme.ToString() : string.Empty), this.RightText));
				}
			}

			return sb.ToString();
		}

		// Dispatches on the same test as GetWebForm, whether the parent is a GridColumnsNode, to
		// the responsive builders.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
			{
				return GetResponsiveWebFormGrid();
			}
			else
			{
				return GetResponsiveWebFormAttributesSection();
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetResponsiveWebFormAttributesSection()
		{
			// Starts from the same dictionary as the HTML path, then adds only the
			// abstract-specific label setting.
			var properties = GetPropertiesForAttributesSectionAttribute();
			AppendAbstractSpecificProperties(properties);

			return WebLayoutHelper.Attribute(Attribute.GetName(this.Model), (Theme != null ? Theme.ToString() : string.Empty), Description, null, properties);
		}

		// Uses the indexer rather than Add, so running this on a dictionary that already holds
		// labelPosition overwrites it instead of throwing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (String.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
			{
				//If this attribute does not have a Title, it should not be shown in attribute section.
				//If this attribute Title will be shown apart, it should not be shown in attribute section.
				properties["labelPosition"] = "None";
			}
		}

		// The responsive column classes include the four breakpoint flags. ColVisible is added to
		// the dictionary because SimpleGridAttribute receives no separate visibility argument.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetResponsiveWebFormGrid()
		{
			Dictionary<string, object> properties;

			properties =  this.GetPropertiesForGridAttribute();
			properties["ColumnClass"] = String.Join( " ", WebLayoutHelper.GetResponsiveColumnClasses(ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer, this.ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
			properties["ColVisible"] = Visible;
			
			return WebLayoutHelper.SimpleGridAttribute(Attribute.GetName(this.Model), (Theme != null ? Theme.ToString() : string.Empty), this.Description, null, properties);
		}

		#endregion

		#region Automatic OrdersSection and FiltersSection generation
        
        // Searches only the nearest grid's FiltersNode child, looking at descendant Variable
        // elements whose BasedOn key equals this attribute's EntityKey. With no grid or no filters
        // node, the null-conditional chain yields null, so the result is false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool FilterExistsForAttribute()
        {
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			FiltersNode filtersNode = gridNode?.GetChildByType<FiltersNode>();
			return filtersNode?.SelectElements(".//Variable").FirstOrDefault(v => (v as VariableNode)?.BasedOn.ObjKey == this.Attribute.EntityKey) != null;
        }
        
        // Checks only the direct SimpleOrderNode children of the grid's OrdersNode and compares
        // EntityKeys. With no grid or no orders node, the result is false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool OrderExistsForAttribute()
        {
	        BaseGridNode gridNode = this.GetParent<BaseGridNode>();
	        OrdersNode ordersNode = gridNode?.GetChildByType<OrdersNode>();

			return ordersNode?.GetChildrenByType<SimpleOrderNode>().FirstOrDefault(s => s.Attribute.EntityKey == this.Attribute.EntityKey) != null;
        }

        // Header ordering needs two conditions: the nearest GridNode must order through its user
        // control, and an order for this attribute must already exist.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ShouldGenerateOrderOnColumnTitle()
        {
			GridNode parentGrid = this.GetParent<GridNode>();

			if (parentGrid != null && parentGrid.ShouldGenerateOrderByUserControl())
				return OrderExistsForAttribute();
			return false;
        }
        #endregion

        #region GenerateVariables

        // Lazy iterator that yields up to five helper variables in a fixed order: GridKey,
        // IsVisibleVariable, RowSelectionVariable, SelectionSummaryVariable and
        // AggregationVariable. Each id must match a VariableDef declared on the class. Nothing is
        // built until the caller enumerates the sequence.
        [MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				// Basing the variable on the attribute gives it the attribute's type.
				var varKey = new Variable(varParts)
										  {
											  AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute
										  };
				yield return new FormVariable(varKey, "GridKey");
			}

			// IsVisibleVariable is a plain BOOLEAN variable. It is needed only for visible columns
			// of a GridNode that allows runtime column selection and generates grid settings.
			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				var di = new Variable(varParts)
				{
					Type = eDBType.BOOLEAN
				};

				yield return new FormVariable(di, "IsVisibleVariable");
			}

			if (this.GenerateRowSelectionVariable)
			{
				var varSel = new Variable(varParts)
				{
					AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute
				};

				yield return new FormVariable(varSel, "RowSelectionVariable");
			}

			// The summary and aggregation variables need a BaseGridNode ancestor. Without one the
			// iterator ends after the first three checks.
			var parentGrid = this.GetParent<BaseGridNode>();
			if (parentGrid != null)
			{
				if (parentGrid.ContainsGridItemInSummary(this))
				{
					var varGenIsVisible = new Variable(varParts)
													  {
														  AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute
													  };

					yield return new FormVariable(varGenIsVisible, "SelectionSummaryVariable");
				}

				// The aggregation variable is always numeric and keeps the attribute's decimals
				// and sign. Its thousand separator is taken from the attribute's domain when there
				// is one, otherwise from the attribute itself.
				if (this.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
				{
					Attribute attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
					var varAggr = new Variable(varParts);

					varAggr.Type = eDBType.NUMERIC;
					varAggr.Decimals = attribute.Decimals;
					varAggr.Signed = attribute.Signed;
					if (attribute.DomainBasedOn != null)
					{
						ATT.SetThousandSeparator((IPropertyBag)varAggr, ATT.GetThousandSeparator((IPropertyBag)attribute.DomainBasedOn));
					}
					else
					{
						ATT.SetThousandSeparator((IPropertyBag)varAggr, ATT.GetThousandSeparator((IPropertyBag)attribute));
					}
					// The length comes from the knowledge base's MAX_NUMERIC_LEN property rather
					// than the attribute's length, so a total can hold more digits than any single
					// row value.
					varAggr.Length = ((PropertiesObject)this.Model.KB.Properties).GetPropertyValue<int>("MAX_NUMERIC_LEN");
				
					yield return new FormVariable(varAggr, "AggregationVariable");
				}
			}
		}
		#endregion

		#region IDescriptionsLayout Members

		// The nearest FiltersNode ancestor takes precedence, then the nearest AttributesNode. With
		// neither, the layout is "Left". A value of "Top" adds the "_Block" suffix in
		// GetDescriptionThemeDefaultValue.
		public string DescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				IDescriptionsLayout ancestor = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<FiltersNode>(this);

				if (ancestor == null)
				{
					ancestor = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<AttributesNode>(this);
				}

				return ancestor != null ? ancestor.DescriptionsLayout : "Left";
			}
		}

		#endregion

		#region IGridItem Members

		// True when the nearest MultipleSelectionNode ancestor has a BaseGridNode child that lists
		// this node among its GridAttributes. InternalValidateData rejects that placement.
		private bool IsMultirowGridData
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				MultipleSelectionNode multipleSelectionNode = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<MultipleSelectionNode>(this);

				if (multipleSelectionNode != null)
				{
					BaseGridNode baseGridNode = multipleSelectionNode.GetChildByType<BaseGridNode>();

					if (baseGridNode != null)
					{
						return baseGridNode.GridAttributes.Contains(this);
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Determines if the grid in which the attribute is contained needs to generate the attribute as grid key in the runtime environment
		/// </summary>
		internal bool NeedShowGridKey
		{
			// Requires all three: a BaseGridNode ancestor, membership in its GridAttributes and
			// the grid reporting that it needs a key.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
				bool inGrid = baseGridNode != null && baseGridNode.GridAttributes.Contains(this);
				
				return baseGridNode != null && inGrid  && baseGridNode.NeedGenerateGridKey;
			}
		}

		public string GridKeyVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetVariableNameFromId("GridKey"); }
		}

		public string AggregationVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetVariableNameFromId("AggregationVariable"); }
		}

		// The stored IncludeAggregation applies only to a numeric attribute placed directly under
		// GridColumnsNode. For example, a CHARACTER column set to aggregate still returns None, so
		// GetVariables emits no aggregation variable for it.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			var parent = this.Parent;

			if (parent is GridColumnsNode)
			{
				var attribute = this.Attribute;
				

				if (attribute != null && (attribute.GetKBObject(this.Model) as Attribute)?.Type == eDBType.NUMERIC)
				{
					return this.IncludeAggregation;
				}
			}
			return IncludeAggregation_Enum.None;
		}

		public string GridRowSelectionVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetVariableNameFromId("RowSelectionVariable"); }
		}

		public string SelectionSummaryVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetVariableNameFromId("SelectionSummaryVariable"); }
		}

		// Returns a new grid dictionary on each call, without the ColumnClass or ColVisible
		// entries that the form builders add.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return this.GetPropertiesForGridAttribute();
		}

		#endregion

		#region GridGenerator

		// A row-selection variable needs four conditions: a BaseGridNode ancestor, membership in
		// its GridAttributes, the grid asking for new row selection, and a data type that
		// EDBTypeHelper does not mark as unsupported for selection.
		public bool GenerateRowSelectionVariable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				var grid = this.GetParent<BaseGridNode>();
				
				if (grid != null)
				{
					if (grid.GridAttributes.Contains(this))
					{
						if (grid.ShouldGenerateNewRowSelection())
						{
							if (!EDBTypeHelper.IsSelectionUnsupportedDataType(this.Attribute, this.Model))
							{
								return true;
							}
						}
					}
				}
				return false;
			}
		}

		// Uses the nearest GridNode, not any BaseGridNode, because runtime column selection and
		// grid settings are read from GridNode.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool NeedsIsVisibleVariable()
		{
			GridNode grid = this.GetParent<GridNode>();
			if (grid != null)
			{
				return (grid.AllowRuntimeColumnSelection && grid.ShouldGenerateGridSettings());
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		// Emits one event-code line that assigns the column header class. Each class is prefixed
		// with "ThemeClass:" and joined with a space literal. For example, classes A and B give
		// Name.ColumnHeaderClass = ThemeClass:A + !" " + ThemeClass:B. The abstract branch does
		// not consult GenerateColumnHeaderSortingInServer.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			String dataItemName = this.Attribute.GetName(this.Model);
			List<string> headerClasses;
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
			{
				bool generateOrder = ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer;
				headerClasses = WebLayoutHelper.GetHTMLColumnClasses(generateOrder);

			}
			else
			{
				headerClasses = WebLayoutHelper.GetResponsiveColumnClasses(ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}

			string classProperty = string.Join(" + !\" \" + ", headerClasses.Select(s => String.Concat("ThemeClass:" , s)).ToArray());
			sb.AppendLine(String.Concat(dataItemName, ".ColumnHeaderClass = ", classProperty));
		}

		// Writes the cell-class assignment for this column. With conditional classes, it emits a
		// Do Case block in which each Case appends its class to the base classes, and the
		// Otherwise branch adds rowClass. Without them, it emits one assignment that includes
		// rowClass.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			String dataItemName = this.Attribute.GetName(this.Model);
			List<string> classValues;
			string classProperty;

			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
			{
				bool generateOrder = ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer;
				classValues = WebLayoutHelper.GetHTMLColumnClasses(generateOrder);
			}
			else
			{
				classValues = WebLayoutHelper.GetResponsiveColumnClasses(ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}

			if (this.ConditionalCellClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty(this.ConditionalCellClasses.ConditionalClasses))
			{
				// Built before rowClass is appended, so the Case branches carry the base classes
				// plus their conditional class but never the row class. For example, base A, row
				// class R and one case Hi give A+Hi in the case and A+R under Otherwise.
				classProperty = string.Join(" + !\" \" + ", classValues.Select(s => String.Concat("ThemeClass:" , s)).ToArray());

				sb.AppendLine("Do Case");

				foreach (ConditionalThemeClass conditionalClass in this.ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine(string.Concat("Case ", conditionalClass.Condition));
					sb.AppendLine(string.Concat(new string[] { dataItemName, ".ColumnClass = ", classProperty, " + !\" \" + ThemeClass:" , conditionalClass.ClassName}));
				}

				sb.AppendLine("Otherwise");

				if (!String.IsNullOrEmpty(rowClass))
				{
					classValues.Add(rowClass);
				}

				classProperty = string.Join(" + !\" \" + ", classValues.Select(s => String.Concat("ThemeClass:" , s)).ToArray());

				sb.AppendLine(String.Concat(dataItemName, ".ColumnClass = ", classProperty));

				sb.AppendLine("EndCase");

				return;
			}

			// Reached only when there are no conditional classes. An empty or null rowClass leaves
			// just the base classes.
			if (!String.IsNullOrEmpty(rowClass))
			{
				classValues.Add(rowClass);
			}

			classProperty = string.Join(" + !\" \" + ", classValues.Select(s => String.Concat("ThemeClass:", s)).ToArray());

			sb.AppendLine(String.Concat(dataItemName, ".ColumnClass = ", classProperty));

		}

		// The KBCore generator always hides the attribute control itself. Other generators hide
		// either the attribute or its table container, depending on WebFormHelper.ShouldHideItem.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HideAttribute(StringBuilder sb)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.KBCore)
			{
				sb.AppendLine(String.Concat(this.Attribute.GetName(this.Model), ".Visible = False"));
				return;
			}

			if (WebFormHelper.ShouldHideItem(this))
			{
				sb.AppendLine(String.Concat(this.Attribute.GetName(this.Model), ".Visible = False"));
			}
			else
			{
				sb.AppendLine(String.Concat(this.GetTableContainerControlName(), ".Visible = False"));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendInitializationCode(StringBuilder sb)
		{
			// Don't generate visibility for controls being in a grid column.
			if (this.Parent is GridColumnsNode || (this.IsInsideParentType<FreeStyleGridNode>()))
				return;

			// Code is written only for hidden attributes. A visible attribute adds nothing,
			// relying on the form's default visibility.
			if (!this.Visible)
				HideAttribute(sb);
		}
		// Has no grid check, unlike AppendInitializationCode, which skips free-style grid content.
		// Attributes inside a free-style grid can therefore be hidden here during refresh.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!this.Visible)
				HideAttribute(sb);
		}

		public eDBType DataType
		{
			// Resolves the attribute again on each access. It is not cached, so it follows later
			// changes to the reference.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (this.Attribute.GetKBObject(this.Model) as Attribute).Type; }
		}

		public ITypedObject TypeInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetAttribute(); }
		}

		public string ValueExpression
		{
			// The attribute's name serves as the value expression. EffectiveVarAttName returns
			// this same name.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (this.Attribute.GetKBObject(this.Model) as Attribute).Name; }
		}

		#endregion

		#region IVariableControlGenerator Members

		public string EffectiveVarAttName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.ValueExpression; }
		}

		public bool Required
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return false; }
		}

		public bool ForceGenerateSeparateDescription
		{
			// True when the chosen description class differs by name from the computed default.
			// For example, replacing the default "TextBlock_TrnAttDesc" with any other class gives
			// true.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString(); }
		}

		public bool IsVariableControl => true;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpValue()
		{
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpImageControlName()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDescriptionTheme()
		{
			// An empty string stands in for a missing theme, so callers never receive null.
			return this.DescriptionTheme == null ? String.Empty : this.DescriptionTheme.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTableContainerControlName()
		{
			// Control names come from the ControlDef ids declared on the class, so the four
			// getters below must use those exact ids.
			return this.GetControlNameFromId("TableContainer");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLabelControlName()
		{
			return this.GetControlNameFromId("Label");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextControlName()
		{
			return this.GetControlNameFromId("LeftText");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextControlName()
		{
			return this.GetControlNameFromId("RightText");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextTheme()
		{
			return CommonHelpers.GetLeftTextClasses(this.LeftTextTheme);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextTheme()
		{
			return CommonHelpers.GetRightTextClasses(this.RightTextTheme);
		}

		#endregion

		#region IGetAvailableConditionalColumnClasses
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			// Splits the comma-separated setting and trims each entry. For example, "Red, Green
			// ,Blue" gives three names. Empty entries are kept, so "A,,B" gives three items with
			// an empty middle one.
			return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(new char[] { ',' }).Select(s => s.Trim()).ToArray();
		}
		#endregion

		#region IGridItem Members

		// The body is empty, so attribute columns contribute no assignment code to the grid.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAssignmentValueCode(StringBuilder sb)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetHasRunTimeColumnSelection()
		{
			return AllowRuntimeColumnSelection;
		}

		// The body is empty, so no visibility code is written for this item.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{
		}

		// Both CompleteName and FieldName return the attribute's bare name, because an attribute
		// has no owner prefix here.
		public string CompleteName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetAttribute().Name; }
		}

		public string FieldName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetAttribute().Name; }
		}

		public bool IsVariable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return false; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ITypedObject GetTypeInfo()
		{
			return this.GetAttribute();
		}

		// The explicit IGridItem implementation forwards to the node's own InternalName.
		string IGridItem.InternalName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.InternalName; }
		}

		#endregion

		// Grid columns and every other placement each get their own help page id.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return this.Parent is GridColumnsNode
				? 20007
				: 19988;
		}
	}
}

#endregion

/*
 * Places one knowledge-base attribute on a generated web panel, either as a grid column (when the
 * parent is a GridColumnsNode) or as a field in an attributes or filters section. Its settings
 * live in the node's property bag through GetPropertyValue/SetPropertyValue. GetDefaultValue and
 * IsVisibleProperty resolve defaults and property-grid visibility by property name, mostly from
 * the parent node, the generator mode and the referenced attribute's type. GetWebForm and
 * GetAbstractWebForm turn property dictionaries into form markup. The Append methods write
 * generated event code into a StringBuilder, and GetVariables yields the helper variables that
 * grid features need, keyed by the VariableDef ids declared on the class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using System.IO;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Common.Helpers.Language;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Report;


#pragma warning disable 108

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef pairs an id with a name pattern containing {InternalName}.
	// GetControlNameFromId and GetVariableNameFromId look names up by these ids, and GetVariables
	// yields FormVariable objects under the same ids, so renaming an id here means changing those
	// string literals too.
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Private, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Private, "IsVisible_{InternalName}", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem
	{
		#region BaseDesignerNode overrides

		// Hooks attribute-reference changes to renaming. Each call adds one more subscription to
		// the same bag event.
		internal override void RegisterPropertyValueChangedHandler()
		{
			this.Attributes.PropertyValueChanged += PropertyValueChangedHandler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
		{
			// Only a change of the Attribute property matters here. CandidateInternalName is set
			// first, so the new attribute's name is already in place when SetNewInternalName
			// receives this node.
			if (e.Name == "Attribute")
			{
				string candidateName = (string)this.Attribute.GetName(this.FormDesignerPart.Model);
				this.CandidateInternalName = candidateName;

				this.FormDesignerPart.SetNewInternalName(this);
			}
		}

		public override string ImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Grid columns always pass false for NoSkip, so their icon never shows the no-skip
				// state. This matches IsVisibleProperty, which hides NoSkip for grid columns.
				if (this.Parent is GridColumnsNode)
					return IconHelper.GetIconNameFromProperties(true, Visible, false, false);
				return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
			}
		}

		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Without an attribute reference the base caption is used; otherwise the caption
				// is the referenced attribute's name in the part's model.
				if (this.Attribute == null)
					return base.InternalCaption;
				return (string)this.Attribute.GetName(this.FormDesignerPart.Model);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// The help page id depends only on placement: one fixed id for grid columns and
			// another for every other parent.
			if (this.Parent is GridColumnsNode)
				return 20007;
			return 19988;
		}
		#endregion

		#region INodeGetCommands implementation

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// This is a lazy iterator, so the checks run when the caller enumerates. A node
			// outside any BaseGridNode yields no commands.
			if (!this.IsInsideParentType<BaseGridNode>())
				yield break;

			// ShouldGenerateOrderOnColumnTitle is also false when the grid does not order through
			// the user control. In that case the add-order command is offered even if a matching
			// order already exists.
			if (!this.ShouldGenerateOrderOnColumnTitle())
				yield return new AddOrderFromAttributeCommand();

			// The filter commands are offered only while no filter variable based on this
			// attribute exists in the matching display mode: detailed section for the first,
			// column filter for the second.
			if (!this.DetailedSectionFilterExistsForAttribute())
				yield return new AddFilterFromAttributeCommand();

			if (!this.ColumnFilterExistsForAttribute())
				yield return new AddColumnFilterFromAttributeCommand();
		}
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Artech.Genexus.Common.Objects.Attribute GetAttribute()
		{
			// The as-cast yields null when the reference resolves to an object that is not an
			// attribute. Callers such as the Theme default and DataType use the result without a
			// null check.
			return Attribute.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;
		}

		// The reference may not be left empty or point to a missing object. Changing it fires
		// PropertyValueChangedHandler, which renames the node.
		[KBObjectReferenceSettings(typeof(Artech.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference Attribute
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<KBObjectReference>("Attribute");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Attribute", value);
			}
		}

		// When not set, the value comes from the Description case of GetDefaultValue, which
		// depends on the Attribute reference and the parent type.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<string>("Description");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Description", value);
			}
		}
		
		// Defaults to true. False switches the icon in ImageName and makes
		// AppendInitializationCode and AppendFreeStyleRefreshCode emit hide code.
		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Form")]
		public bool Visible
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>("Visible");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Visible", value);
			}
		}

		// Hidden in the property grid when the parent is a GridColumnsNode, and ignored by
		// ImageName there.
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>("NoSkip");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("NoSkip", value);
			}
		}

		// Shown only while Visible is true. When non-empty it is emitted as the title property
		// after WebLayoutHelper.ParseQuotesInText.
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string Tooltip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<string>("Tooltip");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Tooltip", value);
			}
		}

		// Shown only for visible nodes outside grid columns. GetWebForm emits it as a separate
		// text block before the attribute control; RightText follows the attribute the same way.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string LeftText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<string>("LeftText");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("LeftText", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[Category("Form")]
		public string RightText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<string>("RightText");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("RightText", value);
			}
		}

		// Emitted as GxFormat, which holds the position of this value in Enum.GetValues rather
		// than the raw enum value.
		[NodePropertyDefinition]
		[Category("Form")]
		public Format_Enum Format
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<Format_Enum>("Format");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Format", value);
			}
		}

		// Shown only for image attributes. Its default is the node's description, and it is
		// emitted as the alt property when non-empty.
		[BaseDesignerNodeVisibleResolver("Attribute")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[NodePropertyDefinition]
		[Category("Form")]
		public string AlternateText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<string>("AlternateText");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("AlternateText", value);
			}
		}
		
		// Used only for grid columns. AppendConditionalCellClassCode turns each entry into a Case
		// branch of generated code.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Form")]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ConditionalCellClasses", value);
			}
		}
		
		// This is the stored choice. Code generation uses GetEffectiveIncludeAggregation, which
		// forces None unless the column is a numeric grid column.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public IncludeAggregation_Enum IncludeAggregation
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<IncludeAggregation_Enum>("IncludeAggregation");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("IncludeAggregation", value);
			}
		}


		// When true, the grid properties also carry ColReadOnly = true.
		[DefaultValue(false)]
		[NodePropertyDefinition]
		[Category("Behaviour")]
		public bool ReturnOnClick
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>("ReturnOnClick");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ReturnOnClick", value);
			}
		}

		// Its default comes from the SelectedKey case of GetDefaultValue: true only when this grid
		// attribute belongs to the primary key of the grid's base transaction root level.
		[Description("Include In Selection Key")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("Behaviour")]
		[NodePropertyDefinition]
		public bool SelectedKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>("SelectedKey");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("SelectedKey", value);
			}
		}
		
		// Shown only when the grid itself allows runtime column selection. SelectedByDefault
		// additionally requires this column's own flag.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Behaviour")]
		[DefaultValue(true)]
		public bool AllowRuntimeColumnSelection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>("AllowRuntimeColumnSelection");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("AllowRuntimeColumnSelection", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
		[Category("Behaviour")]
		public bool SelectedByDefault
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>("SelectedByDefault");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("SelectedByDefault", value);
			}
		}
		
		// Shown only for grid columns whose grid reports ShouldGenerateExport.
		[Category("Behaviour")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool UseInExport
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>("UseInExport");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("UseInExport", value);
			}
		}
		
		// The getter goes through GetClassType. When unset, the Theme case of GetDefaultValue
		// picks a class by placement and attribute type.
		[BaseClassType(BaseClassTypesEnum.TextBox)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Class")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType Theme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (ClassType)GetClassType(this, "Theme");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Theme", value);
			}
		}
		
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.Label)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Description("Description Class")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
		public ClassType DescriptionTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (ClassType)GetClassType(this, "DescriptionTheme");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("DescriptionTheme", value);
			}
		}

		// Only meaningful for BLOB attributes. It is visible only for them and is emitted as
		// PROP_BLOB_DISPLAY only for them.
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Attribute")]
		[DefaultValue(ATT.Display_Enum.Metafile)]
		public ATT.Display_Enum Display
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ATT.Display_Enum>("Display");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Display", value);
			}
		}

		[Description("Left Text Class")]
		[BaseClassType(BaseClassTypesEnum.Label)]
		[BaseDesignerNodeVisibleResolver("LeftText")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType LeftTextTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The getter never returns null. A missing class becomes an empty-named ClassType,
				// so callers can always call ToString. RightTextTheme works the same way.
				ClassType leftTextTheme = (ClassType)GetClassType(this, "LeftTextTheme");
				if (leftTextTheme == null)
				{
					return new ClassType(this.FormDesignerPart.Model, "");
				}
				return leftTextTheme;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("LeftTextTheme", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("RightText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.Label)]
		[NodePropertyDefinition]
		[Description("Right Text Class")]
		[Category("Appearance")]
		public ClassType RightTextTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				ClassType rightTextTheme = (ClassType)GetClassType(this, "RightTextTheme");
				if (rightTextTheme == null)
				{
					return new ClassType(this.FormDesignerPart.Model, "");
				}
				return rightTextTheme;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("RightTextTheme", value);
			}
		}

		// Defaults to the referenced attribute's own AutoResize property, or true without an
		// attribute. While true, Width and Height are hidden and never emitted.
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public bool AutoResize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>("AutoResize");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("AutoResize", value);
			}
		}

		// When no attribute is set, Width and Height default to empty strings. In grid columns
		// they also default to empty; elsewhere they take the attribute's GxWidth or GxHeight.
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[NodePropertyDefinition(ValidResolverType = typeof(Artech.Genexus.Common.Resolvers.MeasureValidResolver))]
		[Category("Appearance")]
		public string Width
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<string>("Width");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Width", value);
			}
		}

		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[NodePropertyDefinition(ValidResolverType = typeof(Artech.Genexus.Common.Resolvers.MeasureValidResolver))]
		public string Height
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<string>("Height");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Height", value);
			}
		}

		// The responsive flags default in a chain: ShowInLarge defaults to true, ShowInMedium
		// copies ShowInLarge, and ShowInSmall copies ShowInMedium. Setting ShowInLarge to false
		// therefore turns the unset smaller sizes off too. ShowInExtraSmall follows its own rule
		// in GetDefaultValue.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>("ShowInExtraSmall");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ShowInExtraSmall", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>("ShowInSmall");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ShowInSmall", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>("ShowInMedium");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ShowInMedium", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>("ShowInLarge");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ShowInLarge", value);
			}
		}
 
		// An attribute that is a grid attribute of the grid directly under a MultipleSelectionNode
		// is rejected. The error is positioned at this node, and validation fails.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.IsMultirowGridData)
			{
				output.Add(new OutputError(Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Errors, new Artech.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			return true;
		}

		// Supplies a default value by property name. Returning true means value holds a default.
		// Cases ending in value != null return false only when they left value null. An unknown
		// name throws, so every BaseDesignerNodeDefaultValueResolver on a property needs a case
		// here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Width":
				case "Height":
					{
						// The Attribute reference is read from the passed bag, not from this node.
						// The resolved attribute, however, comes from GetAttribute on this node.
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
						{
							value = "";
							return true;
						}
						Artech.Genexus.Common.Objects.Attribute att = this.GetAttribute();
						if (att == null || this.Parent is GridColumnsNode)
						{
							value = "";
							return true;
						}
						// GxWidth or GxHeight is chosen from the requested name. For example,
						// "Height" reads the attribute's GxHeight property.
						value = ((PropertiesObject)att).GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
						return true;
					}
				case "DescriptionTheme":
					value = this.GetDescriptionThemeDefaultValue();
					return true;
				case "Theme":
					{
						value = null;
						// This is an exact type comparison, so a subclass of GridColumnsNode falls
						// through to the later branches. Without an attribute, no default is
						// returned because value stays null.
						if (this.Parent.GetType() == typeof(GridColumnsNode))
						{
							if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
								return value != null;

							// For example, an image attribute in a grid column gets
							// Attribute_Image_Grid, and any other type gets Attribute_Grid.
							if (GetAttribute().Type == eDBType.IMAGE)
								value = new ClassType(this.FormDesignerPart.Model, "Attribute_Image_Grid");
							else
								value = new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
							return value != null;
						}

						// Checked after the grid-column case. An attribute anywhere below a
						// FiltersNode gets Attribute_Filter.
						if (this.IsInsideParentType<FiltersNode>())
						{
							value = new ClassType(this.FormDesignerPart.Model, "Attribute_Filter");
							return value != null;
						}

						// Attribute_Box applies when the nearest AttributesNode sits directly
						// under a grid or multiple-selection node. Every other placement,
						// including having no AttributesNode ancestor, gets Attribute_Trn.
						AttributesNode parentNode = this.GetParent<AttributesNode>();
						if (parentNode != null && (parentNode.Parent is BaseGridNode || parentNode.Parent is MultipleSelectionNode))
							value = new ClassType(this.FormDesignerPart.Model, "Attribute_Box");
						else
							value = new ClassType(this.FormDesignerPart.Model, "Attribute_Trn");
						return value != null;
					}
				case "Description":
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
						{
							// Without an attribute, the description is the singular form of the
							// node's InternalName, as produced by Pluralizer.ToSingular.
							value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
							return true;
						}
						Artech.Genexus.Common.Objects.Attribute att = this.GetAttribute();
						// Grid columns and other placements call the same helper with the current
						// designer settings and differ only in the third argument: false for grid
						// columns, true elsewhere.
						if (this.Parent.GetType() == typeof(GridColumnsNode))
						{
							value = DescriptionHelper.GetSingleAttributeDescription(((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>(), att, false);
							return true;
						}
						else
						{
							value = DescriptionHelper.GetSingleAttributeDescription(((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>(), att, true);
							return true;
						}
					}
				case "LeftTextTheme":
					// The abstract layout generator uses SideLabel for both side texts. The other
					// generators use TextBlock_LeftText or TextBlock_RightText.
					if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GenerateAbstractLayout)
						value = new ClassType(this.FormDesignerPart.Model, "TextBlock_LeftText");
					else
						value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
					return value != null;
				case "RightTextTheme":
					if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GenerateAbstractLayout)
						value = new ClassType(this.FormDesignerPart.Model, "TextBlock_RightText");
					else
						value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
					return value != null;
				case "AlternateText":
					value = null;
					// Only image attributes get a default alternate text, copied from the bag's
					// description. For other types value stays null and false is returned.
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model))
						value = properties.GetPropertyValue<string>("description");
					return value != null;
				case "AutoResize":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
					{
						value = true;
						return true;
					}
					// Copies the attribute's own AutoResize property. Without an attribute
					// reference the default is true.
					value = ((PropertiesObject)this.GetAttribute()).GetPropertyValue<bool>("AutoResize");
					return true;
				case "ShowInMedium":
					// This is the middle link of the default chain: ShowInMedium follows
					// ShowInLarge, and ShowInSmall follows ShowInMedium.
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInExtraSmall":
					{
						// Inside a grid with a base transaction, the default is true only when the
						// transaction structure lists this attribute, matched by name, as a
						// description attribute.
						BaseGridNode gridParent = GetParentBaseGridNode();
						if (gridParent != null && gridParent.BaseTrn != null)
						{
							var trn = gridParent.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Transaction;
							var tAtt = trn.Structure.GetAttributes().Where(t => t.Name == (string)this.Attribute.GetName(this.FormDesignerPart.Model));
							value = tAtt != null && tAtt.Count() > 0 && tAtt.First().IsDescriptionAttribute;
							return true;
						}
						// Otherwise only the first child of the parent shows on extra-small
						// screens by default. For example, with three attributes in a section,
						// only the first gets true.
						value = ((BaseDesignerNode)this.Parent).Children.First() == this;
						return true;
					}
				case "SelectedKey":
					{
						value = false;
						BaseGridNode grid = this.GetParent<BaseGridNode>();
						// Only grid attributes of the nearest BaseGridNode with a base transaction
						// are checked. Matching is by name against the root level's primary key,
						// so keys of other levels never count.
						if (grid != null && grid.GridAttributes.Contains(this) && grid.BaseTrn != null)
						{
							var trn = grid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Transaction;
							var keyAttribute = ((TransactionLevel)trn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute).Name);
							if (keyAttribute != null)
								value = true;
						}
						return true;
					}
			}
			// The message includes the property name and this node's path.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ClassType GetDescriptionThemeDefaultValue()
		{
			// Checks run in this order: abstract layout always gives Label, then filters, then box
			// sections, then the transaction default. A "Top" description layout adds a _Block
			// suffix. For example, an attributes section under a grid with Top layout gives
			// TextBlock_BoxTitle_Block.
			if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GenerateAbstractLayout)
				return new ClassType(this.FormDesignerPart.Model, "Label");

			if (this.IsInsideParentType<FiltersNode>())
				return new ClassType(this.FormDesignerPart.Model, string.Format("TextBlock_FilterDesc{0}", (this.DescriptionLayout == "Top") ? "_Block" : ""));

			var parentNode = GetParent<AttributesNode>();

			if (parentNode != null && parentNode.Parent is BaseGridNode)
				return new ClassType(this.FormDesignerPart.Model, string.Format("TextBlock_BoxTitle{0}", (this.DescriptionLayout == "Top") ? "_Block" : ""));

			if (parentNode != null && parentNode.Parent is MultipleSelectionNode)
				return new ClassType(this.FormDesignerPart.Model, string.Format("TextBlock_BoxTitle{0}", (this.DescriptionLayout == "Top") ? "_Block" : ""));

			return new ClassType(this.FormDesignerPart.Model, string.Format("TextBlock_TrnAttDesc{0}", (this.DescriptionLayout == "Top") ? "_Block" : ""));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private BaseGridNode GetParentBaseGridNode()
		{
			// Walks up the Parent chain until a BaseGridNode is found. It returns null when the
			// top is reached without one.
			BaseDesignerNode parent = (BaseDesignerNode)this.Parent;

			while (parent != null)
			{
				if (parent is BaseGridNode)
					break;

				parent = (BaseDesignerNode)parent.Parent;
			}

			return parent as BaseGridNode;
		}

		// Decides whether a property appears in the property grid. Like GetDefaultValue, it throws
		// for any name without a case, so every BaseDesignerNodeVisibleResolver property needs one
		// here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Width":
				case "Height":
					// Width and Height are visible only while the bag's AutoResize is false.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "AlternateText":
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model);
				case "Display":
					{
						// Reads this node's own Attribute, not the bag. It is visible only for
						// BLOB attributes and hidden when the reference is missing or does not
						// resolve.
						var att = this.Attribute?.GetKBObject(this.Model) as Artech.Genexus.Common.Objects.Attribute;
						if (att != null)
							return att.Type == eDBType.BLOB;
						return false;
					}
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "LeftText":
				case "RightText":
					// Unlike Tooltip, these cases read this node's Visible property instead of the
					// bag value.
					return this.Visible && this.Parent.GetType() != typeof(GridColumnsNode);
				case "LeftTextTheme":
					return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.Parent.GetType() != typeof(GridColumnsNode);
				case "RightTextTheme":
					return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.Parent.GetType() != typeof(GridColumnsNode);
				case "DescriptionTheme":
					var description = propertyBag.GetPropertyValue<string>("Description");
					// The description class is offered only when a description exists and the node
					// is not a grid column.
					return !string.IsNullOrEmpty(description) && this.Parent.GetType() != typeof(GridColumnsNode);
				case "NoSkip":
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "ConditionalCellClasses":
					return this.Parent is GridColumnsNode;
				case "ShowInMedium":
				case "ShowInSmall":
				case "ShowInExtraSmall":
				case "ShowInLarge":
					// The four breakpoint flags are editable only for grid columns when the root
					// form uses the abstract layout generator.
					return this.Parent is GridColumnsNode
						&& (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GenerateAbstractLayout;
				case "UseInExport":
					// Reads the grandparent as a GridNode. Export settings apply only to grid
					// columns.
					return this.Parent is GridColumnsNode && (((BaseDesignerNode)this.Parent).Parent as GridNode).ShouldGenerateExport();
				case "IncludeAggregation":
					{
						if (!(this.Parent is GridColumnsNode))
							return false;

						// Mirrors GetEffectiveIncludeAggregation: the option appears only for
						// numeric attributes in grid columns.
						var attribute = this.Attribute?.GetKBObject(this.Model) as Artech.Genexus.Common.Objects.Attribute;
						if (attribute != null)
							return attribute.Type == eDBType.NUMERIC;

						return false;
					}
				case "AllowRuntimeColumnSelection":
					return this.Parent is GridColumnsNode && (((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection;
				case "SelectedByDefault":
					// Needs both the grid-level and this column's runtime column selection.
					return this.Parent is GridColumnsNode && (((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			// Returns false for a null reference, an object that is not an attribute, or any
			// non-image type.
			if (kbObjectReference != null)
			{
				var att = kbObjectReference.GetKBObject(model) as Artech.Genexus.Common.Objects.Attribute;
				if (att != null)
				{
					return att.Type == eDBType.IMAGE;
				}
			}
			return false;
		}

		#region INodeGenerateCode implementation

		#region Grid/AttributesSection
		public string GenerateWebDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The control is named TextBlock_att_{InternalName}. A null DescriptionTheme
				// becomes an empty class string.
				return Artech.Genexus.Common.Helpers.WebForm.TextBlock(
					string.Format("TextBlock_att_{0}", this.InternalName),
					(DescriptionTheme != null) ? DescriptionTheme.ToString() : string.Empty, Description);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			// Builds the property map for a non-grid attribute control. ControlInfo properties are
			// merged after GxFormat but before the remaining Dictionary.Add calls, so a key
			// ControlInfo already added would make a later Add throw.
			Dictionary<string, object> properties = new Dictionary<string, object>();

			// Enum.GetValues returns values sorted by their underlying number, so the index equals
			// the value only when the values run 0, 1, 2 and so on.
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));
			ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
				controlInfoNode.GetControlInfoProperties(properties);

			properties.Add("AutoResize", AutoResize);
			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

			if (!string.IsNullOrEmpty(AlternateText))
				properties.Add("alt", this.AlternateText);

			// Explicit sizes are emitted only when auto-resize is off and the value is non-empty.
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("GxWidth", this.Width);

				if (!string.IsNullOrEmpty(Height))
					properties.Add("GxHeight", this.Height);
			}

			Artech.Genexus.Common.Objects.Attribute att = this.Attribute?.GetKBObject(this.Model) as Artech.Genexus.Common.Objects.Attribute;
			if (att?.Type == eDBType.BLOB)
			{
				properties.Add("PROP_BLOB_DISPLAY", Display);
			}

			return properties;
		}

		#endregion
		#region Grid
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			// This is the grid-column counterpart. Its keys carry the Col prefix (ColAutoResize,
			// ColWidth), except Height, which keeps its plain name.
			Dictionary<string, object> properties = new Dictionary<string, object>();

			properties.Add("ReturnOnClick", ReturnOnClick);
			if (ReturnOnClick)
			{
				properties.Add("ColReadOnly", true);
			}

			// Here ControlInfo is merged after ReturnOnClick and ColReadOnly, so it must not add
			// either key; Add would throw on a duplicate.
			ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
				controlInfoNode.GetControlInfoProperties(properties);

			properties.Add("ColAutoResize", AutoResize);

			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

			if (!string.IsNullOrEmpty(AlternateText))
				properties.Add("alt", this.AlternateText);

			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("ColWidth", this.Width);

				if (!string.IsNullOrEmpty(Height))
					properties.Add("Height", this.Height);
			}

			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

			Artech.Genexus.Common.Objects.Attribute att = this.Attribute?.GetKBObject(this.Model) as Artech.Genexus.Common.Objects.Attribute;
			if (att?.Type == eDBType.BLOB)
			{
				properties.Add("PROP_BLOB_DISPLAY", Display);
			}

			return properties;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (this.Parent is GridColumnsNode)
			{
				var properties = GetPropertiesForGridAttribute();
				// Indexer assignment replaces any ColumnClass already present. Sorting classes are
				// requested only when the grid orders through the user control, an order exists
				// for this attribute, and the settings enable server-side header sorting.
				properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle()
					&& ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer));

				sb.Append(Artech.Genexus.Common.Helpers.WebForm.GridAttribute((string)Attribute.GetName(this.FormDesignerPart.Model),
					(Theme != null) ? Theme.ToString() : string.Empty, Description, this.Visible, null, properties));
			}
			else
			{
				// For a section attribute, the markup is the optional left text block, then the
				// attribute control, then the optional right text block, concatenated in that
				// order.
				string attName = (string)Attribute.GetName(this.FormDesignerPart.Model);
				var properties = GetPropertiesForAttributesSectionAttribute();

				if (!String.IsNullOrEmpty(LeftText))
					sb.Append(Artech.Genexus.Common.Helpers.WebForm.TextBlock(
						string.Format("{0}_att_LeftText", this.InternalName),
						(LeftTextTheme != null) ? LeftTextTheme.ToString() : string.Empty, LeftText));

				sb.Append(Artech.Genexus.Common.Helpers.WebForm.Attribute(attName, (Theme != null) ? Theme.ToString() : string.Empty, null, properties));

				if (!String.IsNullOrEmpty(RightText))
					sb.Append(Artech.Genexus.Common.Helpers.WebForm.TextBlock(
						string.Format("{0}_att_RightText", this.InternalName),
						(RightTextTheme != null) ? RightTextTheme.ToString() : string.Empty, RightText));
			}

			return sb.ToString();
		}
		#endregion
		#endregion

		#region IAbstractWebFormGenerator Members

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The abstract layout output also splits on grid column versus section placement.
			if (this.Parent is GridColumnsNode)
				return GetResponsiveWebFormGrid();
			else
				return GetResponsiveWebFormAttributesSection();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetResponsiveWebFormAttributesSection()
		{
			// Starts from the same property map as the classic section output and then adds the
			// abstract-only label setting.
			Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();

			AppendAbstractSpecificProperties(properties);

			return WebLayoutHelper.Attribute((string)Attribute.GetName(this.FormDesignerPart.Model),
				(Theme != null) ? Theme.ToString() : string.Empty, Description, null, properties);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			// The attribute's built-in label is turned off when there is no description, or when
			// WebFormHelper reports that a separate description control is generated.
			if (string.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetResponsiveWebFormGrid()
		{
			var properties = GetPropertiesForGridAttribute();
			// Responsive column classes combine whether column filters exist for this column,
			// header sorting, and the four breakpoint flags. Unlike GetWebForm, this path also
			// sets ColVisible from Visible.
			properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(
				((GridNode)this.GetParent<GridNode>()).ColumnFiltersExistForColumn(this),
				ShouldGenerateOrderOnColumnTitle() && (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer),
				ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
			properties["ColVisible"] = Visible;
			
			return WebLayoutHelper.SimpleGridAttribute(
				(string)Attribute.GetName(this.FormDesignerPart.Model),
				(Theme != null) ? Theme.ToString() : string.Empty,
				Description, null, properties);
		}
		#endregion

		#region IGridAttributeNode members
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool DetailedSectionFilterExistsForAttribute()
		{
			// Searches every Variable element below the FiltersNode of the nearest grid. If there
			// is no grid or no FiltersNode, the null-conditional chain yields null and the method
			// returns false.
			return this.GetParent<BaseGridNode>()
				?.GetChildByType<FiltersNode>()
				?.SelectElements(".//Variable")
				.FirstOrDefault(v => (v as VariableNode).BasedOn.ObjKey == this.Attribute.EntityKey 
				&& (v as VariableNode).GetEffectiveDisplayInValue() == Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.DetailedSection) != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ColumnFilterExistsForAttribute()
		{
			// Same search as the detailed-section check, but for filters displayed as column
			// filters.
			return this.GetParent<BaseGridNode>()
				?.GetChildByType<FiltersNode>()
				?.SelectElements(".//Variable")
				.FirstOrDefault(v => (v as VariableNode).BasedOn.ObjKey == this.Attribute.EntityKey
				&& (v as VariableNode).GetEffectiveDisplayInValue() == Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.ColumnFilter) != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool OrderExistsForAttribute()
		{
			// Only direct SimpleOrderNode children of the grid's OrdersNode are compared, by
			// attribute entity key.
			return this.GetParent<BaseGridNode>()
				?.GetChildByType<OrdersNode>()
				?.GetChildrenByType<SimpleOrderNode>()
				.FirstOrDefault(s => s.Attribute.EntityKey == this.Attribute.EntityKey) != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ShouldGenerateOrderOnColumnTitle()
		{
			// A missing GridNode or a grid that does not order through the user control gives
			// false. Otherwise the result is whether an order exists for this attribute.
			var grid = this.GetParent<GridNode>();
			if (grid?.ShouldGenerateOrderByUserControl() ?? false)
			{
				return OrderExistsForAttribute();
			}
			return false;
		}
		#endregion

		#region IGridItem members

		// Lazily yields the helper variables this column needs. Each FormVariable id matches a
		// VariableDef on the class, which determines the generated variable name.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			// The grid key variable is typed by this attribute and is created only when the node
			// is marked as a selection key and the grid needs a grid key.
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				var varGridKey = new Artech.Genexus.Common.Variable(varParts);
				varGridKey.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;

				yield return new FormVariable(varGridKey, "GridKey");
			}

			// A boolean visibility variable is produced only for visible columns whose grid allows
			// runtime column selection and generates grid settings.
			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				var boolVariable = new Artech.Genexus.Common.Variable(varParts);
				boolVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(boolVariable, "IsVisibleVariable");
			}

			if (this.GenerateRowSelectionVariable)
			{
				var varGridRowSelection = new Artech.Genexus.Common.Variable(varParts);
				varGridRowSelection.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(varGridRowSelection, "RowSelectionVariable");
			}

			BaseGridNode grid = this.GetParent<BaseGridNode>();
			// Without a grid ancestor, enumeration stops here, so summary and aggregation
			// variables never appear outside grids.
			if (grid == null)
				yield break;

			if (grid.ContainsGridItemInSummary(this))
			{
				var varSummaryRowSelection = new Artech.Genexus.Common.Variable(varParts);
				varSummaryRowSelection.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(varSummaryRowSelection, "SelectionSummaryVariable");
			}

			if (this.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
			{
				// The aggregation variable copies the attribute's decimals and sign. It takes the
				// thousand-separator setting from the attribute's domain when there is one,
				// otherwise from the attribute itself.
				Artech.Genexus.Common.Objects.Attribute att = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;
				var varAggregation = new Artech.Genexus.Common.Variable(varParts);
				varAggregation.Type = eDBType.NUMERIC;
				varAggregation.Decimals = att.Decimals;
				varAggregation.Signed = att.Signed;
				if (att.DomainBasedOn != null)
					ATT.SetThousandSeparator((IPropertyBag)varAggregation, ATT.GetThousandSeparator((IPropertyBag)att.DomainBasedOn));
				else
					ATT.SetThousandSeparator((IPropertyBag)varAggregation, ATT.GetThousandSeparator((IPropertyBag)att));
				// The length is the knowledge base's MAX_NUMERIC_LEN property rather than the
				// attribute's length, so a total is not limited to the column's own size.
				varAggregation.Length = ((PropertiesObject)this.Model.KB.Properties).GetPropertyValue<int>("MAX_NUMERIC_LEN");

				yield return new FormVariable(varAggregation, "AggregationVariable");
			}
		}
		#endregion

		#region Components

		public string DescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The nearest AttributesNode takes precedence over a FiltersNode. With neither,
				// the layout is "Left". A value of "Top" adds the _Block suffix in
				// GetDescriptionThemeDefaultValue.
				IDescriptionsLayout layoutNode = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<AttributesNode>(this);

				if (layoutNode == null)
					layoutNode = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<FiltersNode>(this);

				if (layoutNode != null)
					return layoutNode.DescriptionsLayout;
				return "Left";
			}
		}

		private bool IsMultirowGridData
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// True only inside a MultipleSelectionNode whose direct grid child lists this node
				// among its GridAttributes. InternalValidateData rejects that case.
				MultipleSelectionNode parentMultipleSelection = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<MultipleSelectionNode>(this);

				if (parentMultipleSelection != null)
				{
					BaseGridNode grid = parentMultipleSelection.GetChildByType<BaseGridNode>();
					if (grid != null)
						return grid.GridAttributes.Contains(this);
				}

				return false;
			}
		}

		internal bool NeedShowGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// False unless the nearest grid lists this node as a grid attribute. In that case
				// it defers to the grid's NeedGenerateGridKey.
				BaseGridNode grid = this.GetParent<BaseGridNode>();
				bool containsAttribute = (grid == null) ? false : grid.GridAttributes.Contains(this);
				return (grid != null && containsAttribute) ? grid.NeedGenerateGridKey : false;
			}
		}
		#endregion

		#region BaseGrid members

		public string GridKeyVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// These variable names are resolved from the VariableDef ids declared on the
				// class.
				return this.GetVariableNameFromId("GridKey");
			}
		}

		public string AggregationVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetVariableNameFromId("AggregationVariable");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			// A missing or unresolved attribute gives a null type, which is not NUMERIC, so the
			// result is None. Non-grid-column placements are also None.
			var att = this.Attribute?.GetKBObject(this.Model) as Artech.Genexus.Common.Objects.Attribute;
			if (att?.Type != eDBType.NUMERIC || !(this.Parent is GridColumnsNode))
				return IncludeAggregation_Enum.None;

			return IncludeAggregation;
		}

		public string GridRowSelectionVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetVariableNameFromId("RowSelectionVariable");
			}
		}

		public string SelectionSummaryVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetVariableNameFromId("SelectionSummaryVariable");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			// Returns a fresh map on each call, without the ColumnClass entry that GetWebForm
			// adds.
			return this.GetPropertiesForGridAttribute();
		}
		#endregion

		#region Methods

		public bool GenerateRowSelectionVariable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Row selection needs this node to be a grid attribute of a grid that generates
				// the new row selection. It is then refused for data types EDBTypeHelper reports
				// as unsupported.
				var grid = this.GetParent<BaseGridNode>();
				if ((grid != null) && grid.GridAttributes.Contains(this) && grid.ShouldGenerateNewRowSelection())
					return !EDBTypeHelper.IsSelectionUnsupportedDataType(this.Attribute, this.FormDesignerPart.Model);
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool NeedsIsVisibleVariable()
		{
			// Only the nearest GridNode is considered. The variable is needed when that grid
			// allows runtime column selection and generates grid settings.
			GridNode gridParent = GetParent<GridNode>();

			if (gridParent != null && gridParent.AllowRuntimeColumnSelection)
				return gridParent.ShouldGenerateGridSettings();

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		#endregion

		#region INodeWithRefreshCode members

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetColumnFiltersSectionControlName()
		{
			// Resolved from the ColumnsFilterSection ControlDef.
			return GetControlNameFromId("ColumnsFilterSection");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			var att = (string)this.Attribute.GetName(this.FormDesignerPart.Model);
			string columnClasses;
			List<string> classes;
			// In the abstract layout, the sorting flag is ShouldGenerateOrderOnColumnTitle alone.
			// The classic branch also requires the server-side header sorting setting.
			if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GenerateAbstractLayout)
			{
				classes = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnFiltersExistForColumn(this),
					ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				classes = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle()
					&& ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
			}
			// Joins the classes into a generated-code expression. For classes A and B the emitted
			// line is Name.ColumnHeaderClass = ThemeClass:A + !" " + ThemeClass:B. An empty list
			// leaves the right-hand side empty.
			columnClasses = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(att + ".ColumnHeaderClass = " + columnClasses);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string att = (string)this.Attribute.GetName(this.FormDesignerPart.Model);
			List<string> classes;
			string columnClasses;
			// The base column classes are computed exactly as in AppendColumnHeaderInitialization.
			if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GenerateAbstractLayout)
			{
				classes = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnFiltersExistForColumn(this),
					ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				classes = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle()
					&& ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
			}

			if (ConditionalCellClasses != null && !Artech.Common.Collections.Enumerable.IsEmpty(ConditionalCellClasses.ConditionalClasses))
			{
				// Each Case branch uses the base classes plus its conditional class. rowClass is
				// added only to the Otherwise branch. For example, base class C, condition X,
				// class Red and row class Odd give Case X / ColumnClass = ThemeClass:C + !" " +
				// ThemeClass:Red, and Otherwise uses ThemeClass:C + !" " + ThemeClass:Odd.
				columnClasses = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
				sb.AppendLine("Do Case");
				foreach (var cls in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine(string.Concat("Case ", cls.Condition));
					sb.AppendLine(string.Concat(att, ".ColumnClass = ", columnClasses, " + !\" \" + ThemeClass:", cls.ClassName));
				}
				sb.AppendLine("Otherwise");
				if (!string.IsNullOrEmpty(rowClass))
				{
					// Adding rowClass mutates the list after the Case branches were built, which
					// keeps it out of them.
					classes.Add(rowClass);
				}
				columnClasses = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
				sb.AppendLine(string.Concat(att, ".ColumnClass = ", columnClasses));
				sb.AppendLine("EndCase");
			}
			else
			{
				// Without conditional classes, a single assignment is emitted with the base
				// classes and the optional row class.
				if (!string.IsNullOrEmpty(rowClass))
				{
					classes.Add(rowClass);
				}
				columnClasses = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
				sb.AppendLine(att + ".ColumnClass = " + columnClasses);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HideAttribute(StringBuilder sb)
		{
			// The runtime-controls generator, and items WebFormHelper.ShouldHideItem selects, hide
			// the attribute control itself. Every other case hides the node's table container
			// control.
			if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GenerateRuntimeControls)
			{
				sb.AppendLine(string.Concat(Attribute.GetName(this.FormDesignerPart.Model), ".Visible = False"));
				return;
			}

			if (WebFormHelper.ShouldHideItem(this))
			{
				sb.AppendLine(string.Concat(Attribute.GetName(this.FormDesignerPart.Model), ".Visible = False"));
				return;
			}

			sb.AppendLine(string.Concat(this.GetTableContainerControlName(), ".Visible = False"));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendInitializationCode(StringBuilder sb)
		{
			// Grid columns and anything inside a FreeStyleGridNode emit no initialization code
			// here. AppendFreeStyleRefreshCode has no such exclusion.
			if (this.Parent is GridColumnsNode || this.IsInsideParentType<FreeStyleGridNode>())
				return;

			if (!Visible)
				HideAttribute(sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!Visible)
				HideAttribute(sb);
		}
		#endregion

		#region IGridAttributeNode Members
		public eDBType DataType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The reference is resolved on every access, with no null check on the result.
				return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute).Type;
			}
		}

		public ITypedObject TypeInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Returns the same object as GetAttribute and GetTypeInfo.
				return GetAttribute();
			}
		}

		public string ValueExpression
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute).Name;
			}
		}

		public string EffectiveVarAttName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.ValueExpression;
			}
		}

		public bool Required
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// An attribute node always reports not required.
				return false;
			}
		}

		public bool ForceGenerateSeparateDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Compares class names as strings. For example, a default of TextBlock_TrnAttDesc
				// and a user-set MyLabel give true; leaving the default gives false.
				return (this.DescriptionTheme.ToString() != this.GetDescriptionThemeDefaultValue().ToString());
			}
		}
		#endregion

		#region IWebFormGenerator
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpValue()
		{
			// Attribute nodes provide no contextual help, so the text is empty and the image
			// control name is null.
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpImageControlName()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldBeIncludedInForm()
		{
			// Every attribute node is always included in the form.
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDescriptionTheme()
		{
			// A null description class becomes an empty string.
			if (DescriptionTheme == null)
				return string.Empty;

			return DescriptionTheme.ToString();
		}
		#endregion

		#region  ISupportOutputVariables
		public bool IsVariableControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Always true, even though IsVariable in the data-item section returns false.
				return true;
			}

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTableContainerControlName()
		{
			return GetControlNameFromId("TableContainer");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLabelControlName()
		{
			return GetControlNameFromId("Label");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextControlName()
		{
			return GetControlNameFromId("LeftText");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextControlName()
		{
			return GetControlNameFromId("RightText");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextTheme()
		{
			// LeftTextTheme never returns null, so the helper always receives a ClassType.
			return CommonHelpers.GetLeftTextClasses(this.LeftTextTheme);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextTheme()
		{
			return CommonHelpers.GetRightTextClasses(this.RightTextTheme);
		}
		#endregion

		#region INodeGetAvailableConditionalColumnClasses member
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			// Splits the comma-separated setting and trims each entry. For example, "A, B ,C"
			// gives A, B and C, while an empty setting gives a single empty entry.
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			return settings.AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
		}
		#endregion

		// Attribute nodes emit no assignment code.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAssignmentValueCode(StringBuilder sb)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetHasRunTimeColumnSelection()
		{
			// Reports the stored per-column flag without checking the grid's own setting.
			return this.AllowRuntimeColumnSelection;
		}

		// Emits nothing for attribute nodes.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{
		}

		#region IDataItem implementation
		public string CompleteName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// CompleteName and FieldName both resolve to the attribute's plain name through
				// GetAttribute.
				return GetAttribute().Name;
			}
		}

		public string FieldName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetAttribute().Name;
			}
		}

		public bool IsVariable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Data consumers always see an attribute node as a non-variable item.
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ITypedObject GetTypeInfo()
		{
			return GetAttribute();
		}
		#endregion

		// The explicit IGridItem implementation exposes the same InternalName as a string.
		string IGridItem.InternalName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)this.InternalName;
			}
		}
	}
}
#pragma warning restore 108

/*
 * Defines part of a designer node that binds one knowledge-base attribute into a web form or grid.
 * Class-level attributes declare its named controls and variables, and naming patterns built on
 * the node's internal name. Most properties store their value in the node's property bag under a
 * key equal to the property name, while a few go through shared definition objects instead. When
 * the Attribute property changes, the change handler rebuilds plural captions and the view/edit
 * method from the attribute's description. ImageName and InternalCaption derive the node's tree
 * icon and caption from the current Visible, ElementRelativePosition and Attribute values.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.RevertOperations;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Attri = Jalnora.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Commands;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Designer.Interop;
using Jalnora.SELDAZO.Common.Export;
using Jalnora.SELDAZO.Common.Designer;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Options;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Variables;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;
using LanviRa.Utils.UI.ModelTree;
using Jalnora.SELDAZO.ObjectDesigner.Types.Validations;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Architecture.Language.Expression.Types.Declarations;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Attributes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef gives a control key, control type, visibility mode and a name pattern; every
	// pattern embeds the {InternalName} placeholder, as do the VariableDef patterns below.
	[ControlDef("Label", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.VisibleProperty, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.VisibleProperty, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.VisibleProperty, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.VisibleProperty, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.VisibleProperty, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.VisibleProperty, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.VisibleProperty, "{InternalName}_var_LeftText", true)]
	[ControlDef("TableContainer", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.VisibleProperty, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.HtmlTextBlock, ControlVisibilityType_Enum.VisibleProperty, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.ExternalFormAccess, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ExternalFormAccess, "S_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.ExternalFormAccess, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.ExternalFormAccess, "IsVisible_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ExternalFormAccess, "SelectionSummary_{InternalName}", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
	InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = nameof(Attribute), ImageProperties = "ElementRelativePosition: Visible:Required")]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
		INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// The parent's Part is cast directly to FormDesignerPart, so a parent whose part is of
		// another type throws InvalidCastException, and a null parent throws before the chained
		// constructor runs.
		public AttributeNode(BaseDesignerNode parentNode)
			: this(parentNode, (FormDesignerPart)parentNode.Part)
		{
		}

		// Only a change to the "Attribute" key is acted on; changes to every other property are
		// ignored here.
		public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
		{
			if (e.PropertyKey == "Attribute")
			{
                // The attribute's CommentOrDescription is cast to string and used as the source
                // text for the plural captions.
                string description = (string)Attribute.CommentOrDescription;
				// Captions are regenerated before the view/edit method is updated, both from the
				// newly selected attribute.
				this.PatternToPluralCaptions(description);
				this.UpdateViewEditPlusMethod();
			}
		}

		public override string ImageName
		{
			get
			{
				// Under a GridColumnsNode the relative position is replaced by its default, so
				// that setting never changes the icon of a grid column.
				if (this.Parent is GridColumnsNode)
				{
					return ConsiderDependencies(true, Visible, default(ElementRelativePositionEnum), false);
				}
				else
				{
					// Outside a grid, the stored position is used only when
					// ElementRelativePositionSelected returns true; otherwise the default is
					// passed, just as for grid columns.
					return ConsiderDependencies(true, Visible,
							this.ElementRelativePositionSelected() ? ElementRelativePosition : default(ElementRelativePositionEnum), false);
				}
			}
		}

		public override string InternalCaption
		{
			get
			{
				// With no attribute reference yet, the node's Name is shown instead of the
				// attribute's description.
				if (Attribute == null)
					return Name;
				else
					return Attribute.CommentOrDescription;
			}
		}

		// Iterator method: the commands are created lazily on each enumeration, always the
		// change-attribute command first and then delete.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new ChangeAttributeCommand(this);
			yield return new DeleteCommand(this);
		}



		public Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			// The reference is resolved against KnowledgeBase, and the 'as' cast yields null
			// rather than throwing when the target is not an Attribute.
			return Attribute.GetReferenceTarget(KnowledgeBase) as Jalnora.Genexus.Common.Objects.Attribute;
		}

		// The stored key "Attribute" is the same string PropertyValueChangedHandler compares
		// against, so the two must stay in step; the settings reject none and missing objects.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				SetPropertyValue("Attribute", value);
			}
		}

		// When no explicit value is set, the default is resolved from the Attribute property.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(nameof(Attribute))]
		public string Description
		{
			get
			{
				return this.GetPropertyValue<string>("Description");
			}
			set
			{
				SetPropertyValue("Description", value);
			}
		}

		// Backed by AttributeNodeDefinitions.CalculatedDescriptionProperty rather than by a
		// property-bag key.
		public string CalculatedDescription
		{
			get
			{
				return AttributeNodeDefinitions.CalculatedDescriptionProperty.GetValue(this);
			}
			set
			{
				AttributeNodeDefinitions.CalculatedDescriptionProperty.SetValue(this, value);
			}
		}

		// An explicit Description wins; only null falls back to the attribute's description, so an
		// empty Description is returned as is.
		public string GetDescriptionValue()
		{
			return Description ?? Attribute.CommentOrDescription;
		}

		// Defaults to true and feeds ImageName, so toggling it changes the node's icon.
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Visible
		{
			get
			{
				return this.GetPropertyValue<bool>("Visible");
			}
			set
			{
				SetPropertyValue("Visible", value);
			}
		}



		// Read and written through AttributeNodeDefinitions; ImageName uses it only outside grid
		// columns and only when ElementRelativePositionSelected is true.
		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public ElementRelativePositionEnum ElementRelativePosition
		{
			get
			{
				return AttributeNodeDefinitions.ElementRelativePositionProperty.GetValue(this);
			}
			set
			{
				AttributeNodeDefinitions.ElementRelativePositionProperty.SetValue(this, value);
			}
		}

		// Tooltip, LeftText and RightText share the resolver string "OnParentChange:Visible" for
		// their designer visibility.
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[NodePropertyDefinition()]
		[Category("Form")]
		public string Tooltip
		{
			get
			{
				return this.GetPropertyValue<string>("Tooltip");
			}
			set
			{
				SetPropertyValue("Tooltip", value);
			}
		}
		

    
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[Category("Form")]
		public string LeftText
		{
			get { return this.GetPropertyValue<string>("LeftText"); }
			set { this.SetPropertyValue<string>("LeftText", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string RightText
		{
			get { return this.GetPropertyValue<string>("RightText"); }
			set { this.SetPropertyValue<string>("RightText", value); }
		}

		// nameof(Dependencies.Visible) evaluates to just "Visible", so this resolver string
		// differs from the "OnParentChange:Visible" used by Tooltip.
		[NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver(nameof(Dependencies.Visible))]
		public string ContextualHelpValue
		{
			get { return this.GetPropertyValue<string>("ContextualHelpValue"); }
			set { this.SetPropertyValue<string>("ContextualHelpValue", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition()]
		public Format_Enum Format
		{
			get
			{
				return this.GetPropertyValue<Format_Enum>("Format");
			}
			set
			{
				SetPropertyValue("Format", value);
			}
		}

		// Both resolvers receive "Attribute", since nameof keeps only the member name.
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver(nameof(IDependencies.Attribute))]
		[BaseDesignerNodeDefaultValueResolver(nameof(IDependencies.Attribute))]
		[Category("Form")]
		public string AlternateText
		{
			get { return this.GetPropertyValue<string>("AlternateText"); }
			set { this.SetPropertyValue<string>("AlternateText", value); }
		}

		// Conditional cell classes and IncludeAggregation both use the plain "OnParentChange"
		// resolver for their designer visibility.
		[Category("Form")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			get { return this.GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
			set { this.SetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public IncludeAggregation_Enum IncludeAggregation
		{
			get { return this.GetPropertyValue<IncludeAggregation_Enum>("IncludeAggregation"); }
			set { this.SetPropertyValue<IncludeAggregation_Enum>("IncludeAggregation", value); }
		}

		[Category("Behaviour")]
		[DefaultValue(false)]
		[NodePropertyDefinition()]
		public bool ReturnOnClick
		{
			get { return this.GetPropertyValue<bool>("ReturnOnClick"); }
			set { this.SetPropertyValue<bool>("ReturnOnClick", value); }
		}

		[Category("Behaviour")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return this.GetPropertyValue<bool>("SelectedKey"); }
			set { this.SetPropertyValue<bool>("SelectedKey", value); }
		}

		[Category("Behaviour")]
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool AllowRuntimeColumnSelection
		{
			get { return this.GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { this.SetPropertyValue<bool>("AllowRuntimeColumnSelection", value); }
		}

		// Its visibility resolver names AllowRuntimeColumnSelection, tying this option to that
		// setting on the parent change.
		[Category("Behaviour")]
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
		public bool SelectedByDefault
		{
			get { return this.GetPropertyValue<bool>("SelectedByDefault"); }
			set { this.SetPropertyValue<bool>("SelectedByDefault", value); }
		}

		// Defaults to true, so columns take part in spreadsheet export unless turned off.
		[Category("Behaviour")]
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Description("Use in spreadsheet export")]
		public bool UseInExport
		{
			get { return this.GetPropertyValue<bool>("UseInExport"); }
			set { this.SetPropertyValue<bool>("UseInExport", value); }
		}

		// Uses the definition object from CommonNodeDefinitions instead of
		// AttributeNodeDefinitions, with its own property definition type.
		[NodePropertyDefinition(Definition = typeof(UseInCSVImportExportProperty))]
		public bool UseInCSVImportExport
		{
			get
			{
				return CommonNodeDefinitions.UseInCSVImportExportProperty.GetValue(this);
			}
			set
			{
				CommonNodeDefinitions.UseInCSVImportExportProperty.SetValue(this, value);
			}
		}

		// The untyped property value is cast directly to ClassType, so a null stored value is
		// returned as null, unlike LeftTextTheme below.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Description("Class")]
		[NodePropertyDefinition()]
		[BaseClassType(BaseClassTypesEnum.DataItem)]
		[Category("Appearance")]
		public ClassType Theme
		{
			get { return (ClassType)this.GetPropertyValue("Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}

		// Designer visibility follows the Description property through the
		// "OnParentChange:Description" resolver.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
		[Description("Description Class")]
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.SingleCell)]
		public ClassType DescriptionTheme
		{
			get { return (ClassType)this.GetPropertyValue("DescriptionTheme"); }
			set { this.SetPropertyValue("DescriptionTheme", value); }
		}

		// Defaults to Display_Enum.Always, and its visibility resolver names the Attribute
		// property.
		[BaseDesignerNodeVisibleResolver("OnParentChange:Attribute")]
		[Category("Appearance")]
		[DefaultValue(Attri.Display_Enum.Always)]
		[NodePropertyDefinition()]
		public Attri.Display_Enum Display
		{
			get
			{
				return this.GetPropertyValue<Attri.Display_Enum>("Display");
			}
			set
			{
				SetPropertyValue("Display", value);
			}
		}

		[Description("Left Text Class")]
		[BaseClassType(BaseClassTypesEnum.SingleCell)]
		[BaseDesignerNodeVisibleResolver("LeftText")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ClassType LeftTextTheme
		{
			// Never returns null: a missing value is replaced by a new ClassType built from
			// KnowledgeBase and string.Empty, created afresh on every read, so two reads are not
			// the same instance.
			get 
			{
				ClassType leftTextTheme
					= (ClassType)this.GetPropertyValue("LeftTextTheme");
				
				if (leftTextTheme == null)
					return new ClassType(KnowledgeBase, string.Empty);
				else
					return leftTextTheme;
			}
			// The setter stores the value unchanged, so assigning null is allowed and is only
			// replaced when read.
			set { this.SetPropertyValue("LeftTextTheme", value); }
		}
	}
}

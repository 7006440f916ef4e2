/*
 * Defines the designer node for one attribute in a web panel's form tree, placed either as a field
 * in an attributes or filters section or as a column under a GridColumnsNode. Most behaviour
 * branches on that parent: a grid column yields column markup, column classes and aggregation
 * variables, while other placements yield a standalone attribute with optional left and right text
 * blocks. Property values live in the node's property bag, and GetDefaultValue and
 * IsVisibleProperty supply per-name defaults and editor visibility. The generation entry points
 * (GetWebForm, GetAbstractWebForm, GetVariables and the Append methods) read those properties and
 * the referenced attribute object to emit form markup, variables and event code text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Report;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Common.Collections;
using System.IO;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Actions;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef and VariableDef entries declare controls and variables by id, with name
	// templates that embed the node's internal name. GetControlNameFromId and
	// GetVariableNameFromId are called below with these ids, such as "TableContainer", "GridKey"
	// or "RowSelectionVariable", so renaming an id here means changing those calls too.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
    [ControlDef("LeftText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Dynamic, "{InternalName}_var_LeftText")]
	[ControlDef("RightText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Dynamic, "{InternalName}_var_RightText")]
	[ControlDef("Label", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Dynamic, "TextBlock_var_{InternalName}")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Dynamic, "TextBlock_var_Required_{InternalName}")]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Dynamic, "RunTimeSelection_TextBlock_{InternalName}")]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Dynamic, "{InternalName}_ColumnsFilterSection")]
	[ControlDef("TableContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Dynamic, "Table_Container_{InternalName}")]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Dynamic, "GridKey_{InternalName}")]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Dynamic, "SelectionSummary_{InternalName}")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Dynamic, "S_{InternalName}")]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Dynamic, "Aggregation_{InternalName}")]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Dynamic, "IsVisible_{InternalName}")]
	[IconDef ("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef ("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IDataItem
	{
		// Reacts only to a change of the Attribute property. It proposes the new attribute's name
		// as the internal name and then calls SetNewInternalName. CandidateInternalName is set
		// before that call because the call receives only the node.
		public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
		{
			if (e.Name == "Attribute")
			{
				string proposedName = (string)this.Attribute.GetName(this.FormDesignerPart.Model);
				this.CandidateInternalName = proposedName;
				this.FormDesignerPart.SetNewInternalName(this);
			}
		}

		// Inside grid columns, NoSkip is passed as false because IsVisibleProperty hides NoSkip
		// there. A stale NoSkip value therefore cannot change a column's icon.
		public override string ImageName
		{
			get
			{
				if (this.Parent is GridColumnsNode)
					return IconHelper.GetIconNameFromProperties(true, Visible, false, false);
				return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
			}
		}

		// Falls back to the base caption while no attribute is chosen. Otherwise the caption is
		// the attribute's name in the current model.
		public override string InternalCaption
		{
			get
			{
				if (this.Attribute == null)
					return base.InternalCaption;
				return (string)this.Attribute.GetName(this.FormDesignerPart.Model);
			}
		}

		// Returns an empty sequence unless the node is somewhere under a BaseGridNode. Inside a
		// grid, each command is offered only while its target is missing: an order command when
		// ShouldGenerateOrderOnColumnTitle is false, and the two filter commands when no matching
		// filter variable exists yet.
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
		{
			if (!this.IsInsideParentType<BaseGridNode>())
				yield break;

			if (!this.ShouldGenerateOrderOnColumnTitle())
				yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.AddOrderFromAttributeCommand();

			if (!this.DetailedSectionFilterExistsForAttribute())
				yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.AddFilterFromAttributeCommand();

			if (!this.ColumnFilterExistsForAttribute())
				yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.AddColumnFilterFromAttributeCommand();
		}

		// Most members below dereference this reference without a null check, so they depend on it
		// being set. NotNull and AllowNone = false ask the designer to keep it set.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return base.GetPropertyValue<KBObjectReference>("Attribute"); }
			set { this.SetPropertyValue("Attribute", value); }
		}

		// The default comes from GetDefaultValue. It is the attribute's description, or the
		// singular form of the internal name when no attribute is set.
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string Description
		{
			get { return base.GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return base.GetPropertyValue<bool>("Visible"); }
			set { this.SetPropertyValue("Visible", value); }
		}

		// Hidden for grid columns by IsVisibleProperty, and ImageName ignores it there as well.
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public bool NoSkip
		{
			get { return base.GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		// Shown only while Visible is true. When non-empty it is emitted as the title property
		// after ParseQuotesInText.
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[Category("Form")]
		public string Tooltip
		{
			get { return base.GetPropertyValue<string>("Tooltip"); }
			set { this.SetPropertyValue("Tooltip", value); }
		}

		// Outside grids, a non-empty value is rendered as a separate text block before the
		// attribute, and GetLeftTextControlName names its control. It is editable only for visible
		// attributes that are not grid columns.
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[Category("Form")]
		public string LeftText
		{
			get { return base.GetPropertyValue<string>("LeftText"); }
			set { this.SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[Category("Form")]
        public string RightText
		{
			get { return base.GetPropertyValue<string>        ("RightText"); }
			set { this.SetPropertyValue("RightText", value); }
		}

        // Stored as an enum but emitted as GxFormat, using the value's position in Enum.GetValues
        // rather than its numeric value.
        [NodePropertyDefinition()]
        [Category("Form")]
        public Format_Enum Format
        {
			get { return base.GetPropertyValue<Format_Enum>("Format"); }
			set { this.SetPropertyValue("Format", value); }
        }

        // Applies only to BITMAP attributes. Only for them is it visible, and its default is the
        // description. It is emitted as alt when non-empty.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Attribute")]
        [Category("Form")]
        public string AlternateText
		{
            get { return base.GetPropertyValue<string>("AlternateText"); }
            set { this.SetPropertyValue("AlternateText", value); }
        }

        // Holds the condition and class pairs that AppendConditionalCellClassCode turns into a Do
        // Case block. It is visible only for grid columns.
        [NodePropertyDefinition()]
		[Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ConditionalThemeClasses ConditionalCellClasses
		{
            get { return base.GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
            set { this.SetPropertyValue("ConditionalCellClasses", value); }
        }

        // Generation reads this through GetEffectiveIncludeAggregation. That method gives None
        // unless the node is a grid column over a NUMERIC attribute, so a stored value anywhere
        // else has no effect.
        [NodePropertyDefinition()]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public IncludeAggregation_Enum IncludeAggregation
		{
			get { return base.GetPropertyValue<IncludeAggregation_Enum>("IncludeAggregation"); }
			set { this.SetPropertyValue("IncludeAggregation", value); }
		}

        // When true, the grid properties also set ColReadOnly to true for the column.
        [NodePropertyDefinition()]
		[Category("Behaviour")]
		[DefaultValue(false)]
		public bool ReturnOnClick
		{
			get { return base.GetPropertyValue<bool>("ReturnOnClick"); }
			set { this.SetPropertyValue("ReturnOnClick", value); }
		}

		// Defaults to true only when the attribute belongs to the base transaction's root-level
		// primary key. Together with NeedShowGridKey it decides whether GetVariables creates the
		// GridKey variable.
		[NodePropertyDefinition()]
        [Category("Behaviour")]
        [Description("Include In Selection Key")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool SelectedKey
		{
			get { return base.GetPropertyValue<bool>("SelectedKey"); }
			set { this.SetPropertyValue("SelectedKey", value); }
		}

		// Visible only for grid columns whose grid itself allows runtime column selection.
		[NodePropertyDefinition()]
		[Category("Behaviour")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool AllowRuntimeColumnSelection
		{
			get { return base.GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { this.SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		// Visible only when both the grid and this column allow runtime column selection.
		[NodePropertyDefinition()]
		[Category("Behaviour")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
		[DefaultValue(true)]
		public bool SelectedByDefault
		{
			get { return base.GetPropertyValue<bool>("SelectedByDefault"); }
			set { this.SetPropertyValue("SelectedByDefault", value); }
		}

		// Visible only for grid columns of a grid whose ShouldGenerateExport is true.
		[NodePropertyDefinition()]
		[Category("Behaviour")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool UseInExport
		{
			get { return base.GetPropertyValue<bool>("UseInExport"); }
			set { this.SetPropertyValue("UseInExport", value); }
		}

		// The getter goes through GetClassType rather than reading the bag directly, and it can
		// return null, which is why the callers below check for null. The default depends on
		// placement, as described in GetDefaultValue.
		[NodePropertyDefinition()]
        [Category("Appearance")]
        [Description("Class")]
		[BaseClassType(BaseClassTypesEnum.AttributeControl)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}

		// ForceGenerateSeparateDescription compares this value by string with the default for the
		// node's current placement. Any class that differs from that default therefore counts as
		// custom.
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[Description("Description Class")]
		[BaseClassType(BaseClassTypesEnum.DescriptionClass)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
		public ClassType DescriptionTheme
		{
			get { return (ClassType)GetClassType(this, "DescriptionTheme"); }
			set { this.SetPropertyValue("DescriptionTheme", value); }
		}

		// Used only for BLOB attributes. Only then is it visible, and only then is it emitted as
		// PROP_BLOB_DISPLAY.
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Attribute")]
        [DefaultValue(ATT.Display_Enum.Download)]
		public ATT.Display_Enum Display
		{
			get { return base.GetPropertyValue<ATT.Display_Enum>("Display"); }
			set { this.SetPropertyValue("Display", value); }
		}

		// Never returns null: when GetClassType yields nothing, a ClassType with an empty name is
		// built instead. GetLeftTextTheme therefore always has an object to pass to the helper.
		[NodePropertyDefinition()]
		[Category("Appearance")]
        [Description("Left Text Class")]
        [BaseClassType(BaseClassTypesEnum.DescriptionClass)]
        [BaseDesignerNodeVisibleResolver("LeftText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType LeftTextTheme
		{
            get { return (ClassType)GetClassType(this, "LeftTextTheme") ?? new ClassType(this.FormDesignerPart.Model, ""); }
            set { this.SetPropertyValue("LeftTextTheme", value); }
		}

		// Same never-null fallback as LeftTextTheme, and it is used by GetRightTextTheme.
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[Description("Right Text Class")]
        [BaseClassType(BaseClassTypesEnum.DescriptionClass)]
        [BaseDesignerNodeVisibleResolver("RightText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType RightTextTheme
        {
            get { return (ClassType)GetClassType(this, "RightTextTheme") ?? new ClassType(this.FormDesignerPart.Model, ""); }
			set { this.SetPropertyValue("RightTextTheme", value); }
		}

		// Defaults to the attribute's own AutoResize, or to true when no attribute is set. While
		// true, Width and Height are hidden and are not emitted.
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public bool AutoResize
		{
			get { return base.GetPropertyValue<bool>("AutoResize"); }
			set { this.SetPropertyValue("AutoResize", value); }
		}

		// A measure string checked by MeasureValidResolver. It is emitted as GxWidth outside grids
		// or ColWidth in grids, and only when AutoResize is false and the value is non-empty.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		public string Width
		{
			get { return base.GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		// Emitted as GxHeight outside grids but as plain Height in grids, under the same
		// AutoResize and non-empty conditions as Width.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		public string Height
		{
			get { return base.GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}

		// The default is computed in GetDefaultValue from the sibling order or from the base
		// transaction's description attribute.
		[NodePropertyDefinition()]
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInExtraSmall
		{
			get { return base.GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { this.SetPropertyValue("ShowInExtraSmall", value); }
		}

		// The responsive defaults cascade downward: Large defaults to true, Medium copies Large
		// and Small copies Medium. With Large unchecked and the other two left at their defaults,
		// Medium and Small also resolve to false.
		[NodePropertyDefinition()]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		public bool ShowInSmall
		{
			get { return base.GetPropertyValue<bool>("ShowInSmall"); }
			set { this.SetPropertyValue("ShowInSmall", value); }
		}

		[NodePropertyDefinition()]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		public bool ShowInMedium
		{
			get { return base.GetPropertyValue<bool>("ShowInMedium"); }
			set { this.SetPropertyValue("ShowInMedium", value); }
		}

		[NodePropertyDefinition()]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
		public bool ShowInLarge
		{
			get { return base.GetPropertyValue<bool>("ShowInLarge"); }
			set { this.SetPropertyValue("ShowInLarge", value); }
		}

        // Rejects an attribute that is one of the grid attributes of the grid directly inside a
        // MultipleSelectionNode. It adds an error positioned at this node and returns false; every
        // other placement passes.
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            if (this.IsMultirowGridData)
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.MultirowGridsCannotHaveAttributes, Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
                return false;
            }
            return true;
        }

        // Supplies defaults for the properties tagged with BaseDesignerNodeDefaultValueResolver,
        // and the bool result says whether value holds a default. A name without a case throws
        // WebPanelDesignerException with the property name and node path, so any newly tagged
        // property needs a case here.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
            switch (propertyName)
            {
                case "Description":
                    // With no attribute, the internal name goes through Pluralizer.ToSingular.
                    // Otherwise DescriptionHelper builds the text from the settings and the
                    // attribute, and is told whether the node is outside a GridColumnsNode.
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
                    {
                        value = Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
                        return true;
                    }
                    Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = this.GetAttribute();
                    value = DescriptionHelper.GetSingleAttributeDescription(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>(), descriptionAttribute, this.Parent.GetType() != typeof(GridColumnsNode));
                    return true;
                // This uses an exact type match, so a subclass of GridColumnsNode falls through to
                // the other branches. A grid column gets the grid class, or its image variant for
                // BITMAP, only when an attribute is set; without one, value stays null and the
                // method returns false. Filters get the filter class, attributes under a grid or
                // multiple-selection node get the box class, and anything else gets the
                // transaction class.
                case "Theme":
                    value = null;
                    if (this.Parent.GetType() == typeof(GridColumnsNode))
                    {
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                        {
                            if (this.GetAttribute().Type != eDBType.BITMAP)
                                value = new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
                            else
                                value = new ClassType(this.FormDesignerPart.Model, "Attribute_Image_Grid");
                        }
                    }
                    else if (this.IsInsideParentType<FiltersNode>())
                    {
                        value = new ClassType(this.FormDesignerPart.Model, "Attribute_Filter");
                    }
                    else
                    {
                        AttributesNode attributesNode = this.GetParent<AttributesNode>();
                        if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                            value = new ClassType(this.FormDesignerPart.Model, "Attribute_Box");
                        else
                            value = new ClassType(this.FormDesignerPart.Model, "Attribute_Trn");
                    }
                    return value != null;
                // Delegates to the same placement logic that ForceGenerateSeparateDescription
                // compares against.
                case "DescriptionTheme":
                    value = GetDescriptionThemeDefaultValue();
                    return true;
                // The root element must be a WebFormNode, because the result of the as-cast is
                // dereferenced. The generator whose value is the enum's default gets SideLabel,
                // and any other generator gets the left-text block class.
                case "LeftTextTheme":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum))
                        value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
                    else
                        value = new ClassType(this.FormDesignerPart.Model, "TextBlock_LeftText");
                    return value != null;
                // Mirrors LeftTextTheme, using the right-text block class for generators other
                // than the default.
                case "RightTextTheme":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum))
                        value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
                    else
                        value = new ClassType(this.FormDesignerPart.Model, "TextBlock_RightText");
                    return value != null;
                // Non-image attributes yield no default, so the method returns false.
                case "AlternateText":
                    value = null;
                    if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model))
                        value = properties.GetPropertyValue<string>("description");
                    return value != null;
                // Without an attribute the default is true. Otherwise the attribute object's
                // AutoResize property is copied.
                case "AutoResize":
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
                        value = true;
                    else
                        value = ((PropertiesObject)this.GetAttribute()).GetPropertyValue<bool>("AutoResize");
                    return true;
                // Width maps to the attribute's GxWidth and Height to its GxHeight. For example, a
                // non-grid node over an attribute whose GxWidth is "100" defaults Width to "100".
                // Grid columns, missing references and unresolved attributes get an empty string
                // instead.
                case "Width":
                case "Height":
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
                    {
                        value = "";
                        return true;
                    }
                    Jalnora.Genexus.Common.Objects.Attribute sizeAttribute = this.GetAttribute();
                    if (sizeAttribute == null || this.Parent is GridColumnsNode)
                        value = "";
                    else
                        value = ((PropertiesObject)sizeAttribute).GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
                    return true;
                // Without an ancestor grid or a base transaction on it, only the first child of
                // the parent defaults to showing on extra-small screens. Otherwise the base
                // transaction's attributes are searched by this attribute's name. The result is
                // true only if the first match is the transaction's description attribute, and
                // false when there is no match.
                case "ShowInExtraSmall":
                    BaseGridNode parentGrid = GetParentBaseGridNode();
                    if (parentGrid == null || parentGrid.BaseTrn == null)
                    {
                        value = this.Parent.Children.First() == this;
                    }
                    else
                    {
                        IEnumerable<TransactionAttribute> trnAttributes = (parentGrid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.GetAttributes().Where(tAtt => tAtt.Name == (string)this.Attribute.GetName(this.FormDesignerPart.Model));
                        value = trnAttributes != null && trnAttributes.Count() > 0 && trnAttributes.First().IsDescriptionAttribute;
                    }
                    return true;
                case "ShowInLarge":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    break;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                // Starts false. It becomes true only when the node is among the grid's attributes,
                // the grid has a base transaction, and a root-level primary key attribute has the
                // same name as this attribute. Attributes placed elsewhere under the grid, such as
                // in filters, keep false.
                case "SelectedKey":
                    value = false;
                    BaseGridNode keyGrid = this.GetParent<BaseGridNode>();
                    if (keyGrid != null && keyGrid.GridAttributes.Contains(this) && keyGrid.BaseTrn != null)
                    {
                        var transaction = keyGrid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Transaction;
                        if (((TransactionLevel)transaction.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name) != null)
                            value = true;
                    }
                    return true;

                default:
                    throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
			return true;
		}

        // Chooses the description class by placement, checked in this order: Label for the default
        // generator, then the filter, box and transaction-attribute description blocks. A Top
        // description layout appends _Block; for example, a filter gets TextBlock_FilterDesc_Block
        // under Top and TextBlock_FilterDesc under any other layout.
        private ClassType GetDescriptionThemeDefaultValue()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum))
                return new ClassType(this.FormDesignerPart.Model, "Label");

            if (this.IsInsideParentType<FiltersNode>())
                return new ClassType(this.FormDesignerPart.Model, $"TextBlock_FilterDesc{(DescriptionLayout == "Top" ? "_Block" : "")}");

            AttributesNode attributesNode = this.GetParent<AttributesNode>();
            if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                return new ClassType(this.FormDesignerPart.Model, $"TextBlock_BoxTitle{(DescriptionLayout == "Top" ? "_Block" : "")}");

            return new ClassType(this.FormDesignerPart.Model, $"TextBlock_TrnAttDesc{(DescriptionLayout == "Top" ? "_Block" : "")}");
		}

		// Walks the Parent chain to the nearest BaseGridNode ancestor, returning null once it
		// passes the root.
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode parent = this.Parent;
			while (parent != null)
			{
				if (parent is BaseGridNode)
					return (BaseGridNode)parent;

				parent = parent.Parent;
			}

			return null;
		}

		// Tells the property editor whether a property should be shown. Names without a case
		// throw, so any property given a visible resolver needs a case here. Several cases read
		// Visible or AllowRuntimeColumnSelection from the node rather than from propertyBag.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
            switch (propertyName)
            {
                case "ConditionalCellClasses":
                    return this.Parent is GridColumnsNode;
                case "DescriptionTheme":
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description"))
                        && this.Parent.GetType() != typeof(GridColumnsNode);
                case "AlternateText":
                    return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model);
                // The null-conditional chain gives false when there is no reference, the reference
                // does not resolve to an attribute, or the type is not BLOB.
                case "Display":
                    return (this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute)?.Type == eDBType.BLOB;
                case "LeftTextTheme":
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "RightTextTheme":
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "Width":
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "Height":
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                // Responsive flags apply only to grid columns under the default generator, where
                // GetResponsiveColumnClasses consumes them.
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    return this.Parent is GridColumnsNode && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
                case "IncludeAggregation":
                    return this.Parent is GridColumnsNode && (this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute)?.Type == eDBType.NUMERIC;
                // The grandparent of a GridColumnsNode must be a GridNode here, because the result
                // of the as-cast is dereferenced; the next two cases carry the same precondition.
                case "AllowRuntimeColumnSelection":
                    return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
                case "SelectedByDefault":
                    return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection;
                case "UseInExport":
                    return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).ShouldGenerateExport();
                case "NoSkip":
                    return this.Parent.GetType() != typeof(GridColumnsNode);
                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "LeftText":
                    return Visible && this.Parent.GetType() != typeof(GridColumnsNode);
                case "RightText":
                    return Visible && this.Parent.GetType() != typeof(GridColumnsNode);

                default:
                    throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
		}

		// True only for a reference that resolves to a BITMAP attribute. A null reference or any
		// other object kind gives false.
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			if (kbObjectReference != null)
			{
				var attribute = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
				if (attribute != null && attribute.Type == eDBType.BITMAP)
					return true;
			}
			return false;
		}

		// Builds text block markup for the description, named TextBlock_att_ plus the internal
		// name. An empty class is used when DescriptionTheme is null.
		public string GenerateWebDescription
		{
			get
			{
				return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("TextBlock_att_{0}", this.InternalName), (this.DescriptionTheme != null) ? this.DescriptionTheme.ToString() : string.Empty, this.Description);
			}
		}

        // Collects the control properties for a non-grid attribute. Keys are added with
        // Dictionary.Add, so if GetControlInfoProperties has already put the same key (for example
        // AutoResize), Add throws ArgumentException; ControlInfo keys must not overlap the ones
        // added here.
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
			Dictionary<string, object> properties = new Dictionary<string, object>();

			// Enum.GetValues orders members by their underlying values, so for an enum numbered 0,
			// 1, 2 the index equals the value. Gaps or a non-zero start would make the index
			// differ from the value.
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

			if (this.SelectSingleElement("ControlInfo") is ControlInfoNode controlInfoNode)
                controlInfoNode.GetControlInfoProperties(properties);

            properties.Add("AutoResize", this.AutoResize);
           
            // Tooltip text has its quotes processed by ParseQuotesInText before becoming title,
            // while AlternateText is passed to alt unchanged.
            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
            if (!string.IsNullOrEmpty(AlternateText))
                properties.Add("alt", this.AlternateText);
            // Sizes are written only when AutoResize is off, and empty values are left out
            // entirely rather than written as empty.
            if (!AutoResize)
            {
                if (!(string.IsNullOrEmpty(Width)))
                    properties.Add("GxWidth", Width);
                if (!(string.IsNullOrEmpty(Height)))
                    properties.Add("GxHeight", Height);
            }

			// With no reference, the ?. gives null and no BLOB display entry is added.
			Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			if (attribute != null && attribute.Type == eDBType.BLOB)
				properties.Add("PROP_BLOB_DISPLAY", this.Display);

			return properties;
        }

        // The grid column counterpart of the previous method, using column keys (ColAutoResize,
        // ColWidth) but plain Height. Here GxFormat is added after the ControlInfo merge, so a
        // GxFormat key coming from ControlInfo would make Add throw.
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();

            properties.Add("ReturnOnClick", ReturnOnClick);
            if (this.ReturnOnClick)
                properties.Add("ColReadOnly", true);

            if (this.SelectSingleElement("ControlInfo") is ControlInfoNode controlInfoNode)
                controlInfoNode.GetControlInfoProperties(properties);

            properties.Add("ColAutoResize", this.AutoResize);
            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
            if (!string.IsNullOrEmpty(AlternateText))
                properties.Add("alt", this.AlternateText);
            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width))
                    properties.Add("ColWidth", Width);
                if (!string.IsNullOrEmpty(Height))
                    properties.Add("Height", Height);
            }
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

			Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			if (attribute != null && attribute.Type == eDBType.BLOB)
				properties.Add("PROP_BLOB_DISPLAY", this.Display);

			return properties;
        }

        // Emits classic web form markup. A grid column becomes a GridAttribute carrying its column
        // classes. Any other placement emits the optional left text block, then the attribute,
        // then the optional right text block, in that order.
        public string GetWebForm(WebFormPart webFormPart)
        {
			StringBuilder output = new StringBuilder();
			if (this.Parent is GridColumnsNode)
			{
                Dictionary<string, object> gridProperties = GetPropertiesForGridAttribute();
                // The indexer overwrites any ColumnClass that ControlInfo supplied. Server-sorting
                // classes apply only when the column shows an order on its title and the settings
                // enable server-side header sorting.
                gridProperties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer));
                output.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridAttribute((string)this.Attribute.GetName(this.FormDesignerPart.Model), (this.Theme != null) ? this.Theme.ToString() : string.Empty, this.Description, this.Visible, null, gridProperties));
            }
			else
			{
				string attributeName = (string)this.Attribute.GetName(this.FormDesignerPart.Model);
                Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();

                if (!string.IsNullOrEmpty(this.LeftText))
                    output.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_att_LeftText", this.InternalName), (this.LeftTextTheme != null) ? this.LeftTextTheme.ToString() : string.Empty, this.LeftText));
                output.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(attributeName, (this.Theme != null) ? this.Theme.ToString() : string.Empty, null, properties));
                if (!string.IsNullOrEmpty(this.RightText))
                    output.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_att_RightText", this.InternalName), (this.RightTextTheme != null) ? this.RightTextTheme.ToString() : string.Empty, this.RightText));
            }

            return output.ToString();
        }

        // The responsive counterpart of GetWebForm, choosing its branch with the same parent test.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is GridColumnsNode)
                return GetResponsiveWebFormGrid();
            else
                return GetResponsiveWebFormAttributesSection();
        }


        // Uses the same properties as the classic form plus the responsive label setting, and
        // passes Description so the layout helper can render it.
        private string GetResponsiveWebFormAttributesSection()
        {
            Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();
			AppendAbstractSpecificProperties(properties);

			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Attribute((string)this.Attribute.GetName(this.FormDesignerPart.Model), (this.Theme != null) ? this.Theme.ToString() : string.Empty, this.Description, null, properties);
        }

		// Sets labelPosition to None when there is no description, or when WebFormHelper says the
		// description is generated as a separate control, so the attribute does not also render
		// its own label.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (String.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";
		}

		// Column classes combine column-filter presence, server sorting and the four responsive
		// flags, and there must be a GridNode ancestor for that call. ColVisible carries Visible
		// because AppendInitializationCode skips grid columns.
		private string GetResponsiveWebFormGrid()
        {
            Dictionary<string, object> properties = GetPropertiesForGridAttribute();
			properties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnFiltersExistForColumn(this), ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
            properties["ColVisible"] = this.Visible;

            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridAttribute((string)this.Attribute.GetName(this.FormDesignerPart.Model), (this.Theme != null) ? this.Theme.ToString() : string.Empty, this.Description, null, properties);
		}

        // Searches every Variable element under the grid's FiltersNode, at any depth, for one
        // based on this attribute's key and shown in the detailed section. A missing grid or
        // filters node makes the chain null, so the result is false.
        internal bool DetailedSectionFilterExistsForAttribute()
        {
            return null != this.GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>()?.SelectElements(".//Variable").FirstOrDefault(v => (v as VariableNode).BasedOn.ObjKey == this.Attribute.EntityKey && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.DetailedSection);
        }

        // Same search as the previous method, but it matches filters shown in the expandable
        // columns section.
        internal bool ColumnFilterExistsForAttribute()
        {
            return null != this.GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>()?.SelectElements(".//Variable").FirstOrDefault(v => (v as VariableNode).BasedOn.ObjKey == this.Attribute.EntityKey && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.ExpandableColumnsSection);
        }

        // Only direct SimpleOrderNode children of the OrdersNode count, and they are matched by
        // the attribute's entity key.
        internal bool OrderExistsForAttribute()
        {
            return null != this.GetParent<BaseGridNode>()?.GetChildByType<OrdersNode>()?.GetChildrenByType<SimpleOrderNode>().FirstOrDefault(s => s.Attribute.EntityKey == this.Attribute.EntityKey);
        }

        // The && binds tighter than ?:, so the order lookup runs only when a GridNode exists and
        // orders through its user control; otherwise the result is false.
        private bool ShouldGenerateOrderOnColumnTitle()
        {
            GridNode gridNode = this.GetParent<GridNode>();
            return gridNode != null && gridNode.ShouldGenerateOrderByUserControl() ? OrderExistsForAttribute() : false;
        }

        // Yields the variables this node needs, each tagged with the VariableDef id that names it.
        // Being an iterator, every check runs only when the sequence is enumerated. The checks are
        // independent, but everything after the BaseGridNode lookup applies only inside a grid,
        // and the yield break ends the sequence otherwise.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            if (this.SelectedKey && this.NeedShowGridKey)
            {
                Variable gridKeyVariable = new Variable(varParts);
                gridKeyVariable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(gridKeyVariable, "GridKey");
            }

            // Hidden attributes get no IsVisible variable even when the grid uses runtime column
            // selection.
            if (this.Visible && this.NeedsIsVisibleVariable())
            {
                Variable isVisibleVariable = new Variable(varParts);
                isVisibleVariable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(isVisibleVariable, "IsVisibleVariable");
            }

            if (this.GenerateRowSelectionVariable)
            {
                Variable rowSelectionVariable = new Variable(varParts);
                rowSelectionVariable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
            }

            var parent = this.GetParent<BaseGridNode>();
            if (parent == null)
                yield break;

            if (parent.ContainsGridItemInSummary(this))
            {
                Variable selectionSummaryVariable = new Variable(varParts);
                selectionSummaryVariable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
            }

            // The aggregation variable is numeric and copies the attribute's decimals and sign.
            // Its thousand separator comes from the domain when the attribute has one, and its
            // length is the KB's MAX_NUMERIC_LEN, so the total is not limited to the attribute's
            // own length.
            if (this.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
            {
                var att = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Variable aggVariable = new Variable(varParts);
                aggVariable.Type = eDBType.NUMERIC;
                aggVariable.Decimals = att.Decimals;
                aggVariable.Signed = att.Signed;
                if (att.DomainBasedOn != null)
                    ATT.SetThousandSeparator(aggVariable, ATT.GetThousandSeparator(att.DomainBasedOn));
                else
                    ATT.SetThousandSeparator(aggVariable, ATT.GetThousandSeparator(att));
                aggVariable.Length = ((PropertiesObject)this.Model.KB.Properties).GetPropertyValue<int>("MAX_NUMERIC_LEN");
                yield return new FormVariable(aggVariable, "AggregationVariable");
            }
        }

        // The nearest AttributesNode takes precedence over a FiltersNode. With neither ancestor,
        // the layout is Left, so the _Block class suffix is never chosen.
        public string DescriptionLayout
        {
            get
            {
                IDescriptionsLayout layoutNode = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<AttributesNode>(this);
                if (layoutNode == null)
                    layoutNode = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<FiltersNode>(this);
                if (layoutNode != null)
                    return layoutNode.DescriptionsLayout;
                return "Left";
            }
        }

		// True only when this node is in the GridAttributes of the BaseGridNode child of the
		// enclosing MultipleSelectionNode. Other attributes inside that selection node are not
		// affected.
		private bool IsMultirowGridData
		{
			get
			{
				var multipleSelection = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<MultipleSelectionNode>(this);
				if (multipleSelection != null)
				{
					var childGrid = multipleSelection.GetChildByType<BaseGridNode>();
					if (childGrid != null)
						return childGrid.GridAttributes.Contains(this);
				}

				return false;
			}
		}

		// Only the grid attributes of the nearest BaseGridNode can need a key variable, and only
		// when that grid reports NeedGenerateGridKey.
		internal bool NeedShowGridKey
		{
			get 
			{
                BaseGridNode parentGrid = base.GetParent<BaseGridNode>();
                if (parentGrid != null && parentGrid.GridAttributes.Contains(this))
                    return parentGrid.NeedGenerateGridKey;

				return false;
			}
		}

		// This and the other variable-name properties below resolve names declared by the class's
		// VariableDef ids.
		public string GridKeyVariableName
		{
			get { return (string)this.GetVariableNameFromId("GridKey"); }
		}

        public string AggregationVariableName
		{
			get { return (string)this.GetVariableNameFromId("AggregationVariable"); }
        }

        // A grid column over a NUMERIC attribute returns its stored setting. A non-numeric
        // attribute, an unresolved reference or a node outside grid columns returns None, whatever
        // is stored.
        public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			if (this.Parent is GridColumnsNode)
			{
				var att = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;

				if (att != null && att.Type == eDBType.NUMERIC)
					return IncludeAggregation;
			}

			return IncludeAggregation_Enum.None;
		}

		public string GridRowSelectionVariableName
		{
			get { return (string)this.GetVariableNameFromId("RowSelectionVariable"); }
		}

        public string SelectionSummaryVariableName
		{
			get { return (string)this.GetVariableNameFromId("SelectionSummaryVariable"); }
        }
        
        // Exposes the grid column properties through a public method for callers outside this
        // class.
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return GetPropertiesForGridAttribute();
        }

		// Requires the node to be among the attributes of a grid that generates new-style row
		// selection, and the attribute's data type to be supported for selection.
		public bool GenerateRowSelectionVariable
		{
			get
			{
                BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
                if (parentGrid != null && parentGrid.GridAttributes.Contains(this) && parentGrid.ShouldGenerateNewRowSelection())
                    return !Jalnora.SELDAZO.ObjectDesigner.EDBTypeHelper.IsSelectionUnsupportedDataType(this.Attribute, this.FormDesignerPart.Model);
                return false;
            }
		}

		// Needed only under a GridNode that allows runtime column selection and also generates
		// grid settings.
		private bool NeedsIsVisibleVariable()
		{
            GridNode gridNode = this.GetParent<GridNode>();
			if (gridNode != null && gridNode.AllowRuntimeColumnSelection)
				return gridNode.ShouldGenerateGridSettings();

			return false;
		}

		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		public string GetColumnFiltersSectionControlName()
		{
			return (string)this.GetControlNameFromId("ColumnsFilterSection");
		}

		// Writes the event code that assigns the column header class. Under the default generator,
		// the responsive classes use ShouldGenerateOrderOnColumnTitle alone as their sort flag,
		// and a GridNode ancestor must exist. Otherwise, the HTML classes apply it only when
		// server-side header sorting is enabled.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string attName = (string)this.Attribute.GetName(this.FormDesignerPart.Model);
			List<string> columnClasses;
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum))
			{
				var gridNode = this.GetParent<GridNode>();
				columnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(gridNode.ColumnFiltersExistForColumn(this), ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			else
			{
                bool generateOrderOnServer = ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer;
				columnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(generateOrderOnServer);
			}
            // Joins the class names as generated-code concatenation. For example, classes a and b
            // become ThemeClass:a + !" " + ThemeClass:b.
            string classValue = string.Join(" + !\" \" + ", columnClasses.Select(s => $"ThemeClass:{s}").ToArray());
	        sb.AppendLine($"{attName}.ColumnHeaderClass = {classValue}");
		}

		// Writes the event code that assigns ColumnClass for each row. With no conditional classes
		// it is a single assignment that includes rowClass. Otherwise a Do Case block gives each
		// condition the base classes plus its own class, and only the Otherwise branch adds
		// rowClass.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string attName = (string)this.Attribute.GetName(this.FormDesignerPart.Model);
            List<string> columnClasses;
            string classValue;

            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum))
            {
                var gridNode = this.GetParent<GridNode>();
                columnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(gridNode.ColumnFiltersExistForColumn(this), ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            else
            {
                columnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
            }

            if (ConditionalCellClasses == null || Jalnora.Common.Collections.Enumerable.IsEmpty(ConditionalCellClasses.ConditionalClasses))
            {
                if (!String.IsNullOrEmpty(rowClass))
                    columnClasses.Add(rowClass);

                classValue = string.Join(" + !\" \" + ", columnClasses.Select(s=>$"ThemeClass:{s}").ToArray());

                sb.AppendLine($"{attName}.ColumnClass = { classValue}");
                return;
            }

            // Computed before rowClass is added, so the Case branches leave it out. For example,
            // with base class c, row class r and one condition class k, a matching row gets c and
            // k, and any other row gets c and r.
            classValue = string.Join(" + !\" \" + ", columnClasses.Select(s => $"ThemeClass:{s}").ToArray());

            sb.AppendLine("Do Case");
            foreach (var condClass in ConditionalCellClasses.ConditionalClasses)
            {
                sb.AppendLine($"Case {condClass.Condition}");
                sb.AppendLine($"{attName}.ColumnClass = { classValue } + !\" \" + ThemeClass:{condClass.ClassName}");
            }

            // rowClass joins the list only here, after all Case lines have been written.
            sb.AppendLine("Otherwise");
            if (!String.IsNullOrEmpty(rowClass))
                columnClasses.Add(rowClass);
			classValue = string.Join(" + !\" \" + ", columnClasses.Select(s => $"ThemeClass:{s}").ToArray());
			sb.AppendLine($"{attName}.ColumnClass = { classValue }");
			sb.AppendLine("EndCase");
		}

		// When the generator is not Simple and WebFormHelper.ShouldHideItem is false, the code
		// hides the whole table container. Otherwise it hides only the attribute control. Both
		// write event code text; neither changes anything at design time.
		private void HideAttribute(StringBuilder sb)
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Simple && !WebFormHelper.ShouldHideItem(this))
			{
                sb.AppendLine($"{this.GetTableContainerControlName()}.Visible = False");
                return;
			}

            sb.AppendLine($"{this.Attribute.GetName(this.FormDesignerPart.Model)}.Visible = False");
		}

		// Grid columns and attributes inside free-style grids are skipped here, since grid columns
		// pass Visible into their grid markup instead. Only a hidden attribute produces any code.
		public void AppendInitializationCode(StringBuilder sb)
		{
			if (!(Parent is GridColumnsNode)
                && !this.IsInsideParentType<FreeStyleGridNode>()
                && !Visible)
			{
				this.HideAttribute(sb);
            }
		}

        // Unlike AppendInitializationCode, this applies no placement checks and depends on Visible
        // alone.
        public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
            if (!Visible)
                this.HideAttribute(sb);
        }

        // This and the following data item members resolve the attribute on every call. The
        // reference must resolve to an attribute, because the result of the as-cast is
        // dereferenced.
        public Jalnora.Genexus.Common.eDBType DataType
        {
            get { return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type; }
        }
        public Jalnora.Genexus.Common.ITypedObject TypeInfo
        {
            get { return this.GetAttribute(); }
        }
        public string ValueExpression
        {
            get { return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name; }
        }
        public string EffectiveVarAttName
        {
            get { return this.ValueExpression; }
        }
        public Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
        {
            return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
        }

        public bool Required
        {
            get { return false; }
        }
        // DescriptionTheme must be non-null here, unlike GetDescriptionTheme, which tolerates
        // null. The comparison is by class name against the default for the node's current
        // placement.
        public bool ForceGenerateSeparateDescription
        {
            get { return this.DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString(); }
        }

        public bool IsVariableControl
        {
            get { return true; }
        }

        public string GetContextualHelpValue()
        {
            return string.Empty;
        }

        public string GetContextualHelpImageControlName()
        {
            return null;
        }

        public bool ShouldBeIncludedInForm()
        {
            return true;
        }

        // A null theme becomes an empty string.
        public string GetDescriptionTheme()
        {
            return this.DescriptionTheme?.ToString() ?? string.Empty;
        }

        public string GetTableContainerControlName()
        {
            return (string)this.GetControlNameFromId("TableContainer");
        }

        public string GetLabelControlName()
        {
            return (string)this.GetControlNameFromId("Label");
        }

        public string GetLeftTextControlName()
        {
            return (string)this.GetControlNameFromId("LeftText");
        }

        public string GetRightTextControlName()
        {
            return (string)this.GetControlNameFromId("RightText");
        }

        // Receives a non-null ClassType thanks to the fallback in the LeftTextTheme getter.
        public string GetLeftTextTheme()
        {
            return CommonHelpers.GetLeftTextClasses(this.LeftTextTheme);
        }

        public string GetRightTextTheme()
        {
            return CommonHelpers.GetRightTextClasses(this.RightTextTheme);
        }

        // Splits the comma-separated setting and trims each entry, so "Red, Green" gives Red and
        // Green. An empty setting gives a single empty string.
        public string[] GetAvailableClasses()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
        }

        public void AppendAssignmentValueCode(StringBuilder sb)
        {
            return;
        }

        // Reports this column's own flag only, not whether the grid allows runtime column
        // selection.
        public bool GetHasRunTimeColumnSelection()
        {
            return this.AllowRuntimeColumnSelection;
        }

        public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
        {
        }

        // Returns the resolved attribute object's Name, whereas most generation code uses the
        // reference's GetName.
        public string CompleteName
        {
            get { return this.GetAttribute().Name; }
        }

        public string FieldName
        {
            get { return this.GetAttribute().Name; }
        }

        public bool IsVariable
        {
            get { return false; }
        }

        public ITypedObject GetTypeInfo()
        {
            return this.GetAttribute();
        }

        // Grid columns and all other placements map to two different help pages.
        public override int GetHelpPageId()
        {
            if (this.Parent is GridColumnsNode)
                return 20007;          
            else
                return 19988;
        }

        // An explicit IGridItem implementation that casts the inherited InternalName to string for
        // callers that use the interface.
        string IGridItem.InternalName
        {
            get { return (string)this.InternalName; }
        }
    }
}

/*
 * Models one knowledge-base attribute placed in a web panel designer tree, either as a grid column
 * (when Parent is a GridColumnsNode) or inside an attributes or filters section. It works out each
 * property's default and visibility from that position and from the referenced attribute. It then
 * turns the result into form markup, form variables and generated initialization lines. The
 * designer reaches GetDefaultValue and IsVisibleProperty by property name through the resolver
 * attributes on each property. GetWebForm and GetAbstractWebForm pick a grid or section builder,
 * and both share the two property-dictionary builders. GetVariables and the Append methods read
 * the same stored properties, with the root WebFormNode's generator choosing between responsive
 * and HTML output in several places.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resolvers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef and VariableDef ids declared here ("TableContainer", "Label", "LeftText",
    // "RightText", "ColumnsFilterSection", "GridKey", "AggregationVariable", and so on) are the
    // same strings passed to GetControlNameFromId, GetVariableNameFromId and FormVariable below.
    // Renaming one side without the other breaks the lookup.
    [ControlDef("TableContainer", ControlType_Enum.Web, ControlVisibilityType_Enum.DefaultVisible, "Table_Container_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Web, ControlVisibilityType_Enum.DefaultVisible, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RightText", ControlType_Enum.Web, ControlVisibilityType_Enum.DefaultVisible, "{InternalName}_var_RightText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Web, ControlVisibilityType_Enum.DefaultVisible, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Web, ControlVisibilityType_Enum.DefaultVisible, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [NodeDefinition("Attribute", false, @"LanviRa.Resources.Icons, Attribute", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
    [ControlDef("LeftText", ControlType_Enum.Web, ControlVisibilityType_Enum.DefaultVisible, "{InternalName}_var_LeftText", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.DefaultVisible, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.DefaultVisible, "S_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.DefaultVisible, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.DefaultVisible, "IsVisible_{InternalName}", true)]
    [IconDef("InvisibleAttribute", @"LanviRa.Resources.Icons, InvisibleAtt", typeof(global::LanviRa.Resources.Icons))]
    [ControlDef("Label", ControlType_Enum.Web, ControlVisibilityType_Enum.DefaultVisible, "TextBlock_var_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.DefaultVisible, "SelectionSummary_{InternalName}", true)]
    [IconDef("NoSkipAttribute", @"LanviRa.Resources.Icons, NoSkipAtt", typeof(global::LanviRa.Resources.Icons))]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem
    {
        // Reacts only to changes of the "Attribute" property and ignores every other property.
        // CandidateInternalName must be set before SetNewInternalName is called, because that call
        // receives this node and the new attribute name is carried on it.
        public void PropertyValueChangedHandler(object sender, Jalnora.Common.Properties.PropertyValueChangedArgs e)
        {
            if (e.Name == "Attribute")
            {
                // The node's internal name follows the referenced attribute's name, so choosing
                // another attribute renames the node.
                string newInternalName = (string)Attribute.GetName(this.FormDesignerPart.Model);
                this.CandidateInternalName = newInternalName;
                this.FormDesignerPart.SetNewInternalName(this);
            }
        }

        // In a grid column NoSkip is passed as false, because IsVisibleProperty hides NoSkip there
        // and a stale stored value must not change the icon. Elsewhere the icon reflects both
        // Visible and NoSkip.
        public override string ImageName
        {
            get { return this.Parent is GridColumnsNode ? IconHelper.GetIconNameFromProperties(true, this.Visible, false, false) : IconHelper.GetIconNameFromProperties(true, this.Visible, this.NoSkip, false); }
        }

        // Falls back to the base caption while no attribute is referenced. Otherwise it shows the
        // attribute's name as resolved in the current model.
        public override string InternalCaption
        {
            get
            {
                if (this.Attribute == null)
                {
                    return base.InternalCaption;
                }
                else
                {
                    return (string)this.Attribute.GetName(this.FormDesignerPart.Model);
                }
            }
        }

        // Offers the add-order, add-filter and add-column-filter commands only when the node sits
        // somewhere under a BaseGridNode, and yields nothing otherwise. Each command is offered
        // only when the matching item is not already there. The order check goes through
        // ShouldGenerateOrderOnColumnTitle, so the order command is also offered when an order
        // exists but the parent GridNode does not generate ordering by user control.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!IsInsideParentType<BaseGridNode>())
                yield break;

            if (!ShouldGenerateOrderOnColumnTitle())
                yield return new AddOrderFromAttributeCommand();

            if (!DetailedSectionFilterExistsForAttribute())
                yield return new AddFilterFromAttributeCommand();

            if (!ColumnFilterExistsForAttribute())
                yield return new AddColumnFilterFromAttributeCommand();
        }

        // Resolves the reference against the designer's model, and the as-cast yields null when
        // the resolved object is not an Attribute. Callers where the reference may be unset, such
        // as GetDefaultValue, check the Attribute property before calling this.
        public Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
        {
            return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
        }

        #region Properties

        // The referenced attribute is mandatory: the settings reject "none" and missing objects,
        // and most members below dereference it without a null check.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute)
            , AllowNone=false
            , AllowMissingObject=false
        )]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set => SetPropertyValue("Attribute", value);
        }
        // The default comes from the "Description" case of GetDefaultValue. That case builds a
        // title-style description from the attribute, or singularizes InternalName when no
        // attribute is set.
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set => SetPropertyValue("Description", value);
        }

        // Defaults to true. It drives the icon, the visibility of Tooltip, LeftText, RightText and
        // their themes, the IsVisible variable, and whether HideAttribute emits Visible = False
        // lines.
        [NodePropertyDefinition]
        [global::System.ComponentModel.Category("Form")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return GetPropertyValue<bool>("Visible"); }
            set => SetPropertyValue("Visible", value);
        }
        
        // IsVisibleProperty hides this property under a GridColumnsNode, and ImageName ignores it
        // there.
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set => SetPropertyValue("NoSkip", value);
        }
        
        // Shown only while the bag's Visible value is true. When non-empty it is written as the
        // "title" property after ParseQuotesInText, in both the grid and section dictionaries.
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set => SetPropertyValue("Tooltip", value);
        }
        
        // Shown only for a visible node outside grid columns. When non-empty, GetWebForm emits it
        // as its own text block named "{InternalName}_att_LeftText", placed before the attribute.
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string LeftText
        {
            get { return GetPropertyValue<string>("LeftText"); }
            set => SetPropertyValue("LeftText", value);
        }
        
        // Mirrors LeftText: a non-empty value becomes a "{InternalName}_att_RightText" text block
        // placed after the attribute in GetWebForm.
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string RightText
        {
            get { return GetPropertyValue<string>("RightText"); }
            set => SetPropertyValue("RightText", value);
        }
        
        // Emitted as "GxFormat" in the form of the value's position in Enum.GetValues order, not
        // its name or underlying number.
        [Category("Form")]
        [NodePropertyDefinition]
        public Format_Enum Format
        {
            get { return GetPropertyValue<Format_Enum>("Format"); }
            set => SetPropertyValue("Format", value);
        }
        // Both visibility and default come from IsImageAttribute, so the property matters only for
        // IMAGE attributes. For those, the default copies the description.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("Attribute")]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string AlternateText
        {
            get { return GetPropertyValue<string>("AlternateText"); }
            set => SetPropertyValue("AlternateText", value);
        }
        // Shown only for grid columns. AppendConditionalCellClassCode turns each entry into one
        // Case branch of the generated column class code.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        [NodePropertyDefinition]
        public ConditionalThemeClasses ConditionalCellClasses
        {
            get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
            set => SetPropertyValue("ConditionalCellClasses", value);
        }

        // Shown only for grid columns bound to NUMERIC attributes. GetEffectiveIncludeAggregation
        // applies the same filter, so a stored value outside those cases is ignored.
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public IncludeAggregation_Enum IncludeAggregation
        {
            get { return GetPropertyValue<IncludeAggregation_Enum>("IncludeAggregation"); }
            set => SetPropertyValue("IncludeAggregation", value);
        }

        #region Behaviour

        // Always written to the grid dictionary. When true, the grid column is also marked
        // "ColReadOnly".
        [global::System.ComponentModel.Category("Behaviour")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool ReturnOnClick
        {
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            set => SetPropertyValue("ReturnOnClick", value);
        }

        // The default is true only for a grid attribute whose grid has a base transaction and
        // whose attribute name appears in that transaction's root-level primary key. Combined with
        // NeedShowGridKey, it decides whether a GridKey variable is generated.
        [global::System.ComponentModel.Category("Behaviour")]
        [Description("Include In Selection Key")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set => SetPropertyValue("SelectedKey", value);
        }

        // Shown only for a grid column whose parent GridNode itself allows runtime column
        // selection. GetHasRunTimeColumnSelection returns the stored value as is.
        [global::System.ComponentModel.Category("Behaviour")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool AllowRuntimeColumnSelection
        {
            get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            set => SetPropertyValue("AllowRuntimeColumnSelection", value);
        }

        // Visible only when the node is a grid column, the parent grid allows runtime column
        // selection, and this column's own AllowRuntimeColumnSelection is also true.
        [global::System.ComponentModel.Category("Behaviour")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool SelectedByDefault
        {
            get { return GetPropertyValue<bool>("SelectedByDefault"); }
            set => SetPropertyValue("SelectedByDefault", value);
        }

        /// <summary>
        /// Exportar en Word, Excel y/o PDF.
        /// </summary>
        [global::System.ComponentModel.Category("Behaviour")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        public bool UseInExport
        {
            // Shown only for grid columns, and only when the parent GridNode reports that it
            // generates export.
            get { return GetPropertyValue<bool>("UseInExport"); }
            set => SetPropertyValue("UseInExport", value);
        }

        #endregion

        #region Appearance

        // The default depends on where the node sits: grid column, filter, box under a grid or
        // multiple selection, or transaction-style section. See the "Theme" case of
        // GetDefaultValue.
        [global::System.ComponentModel.Category("Appearance")]
        [NodePropertyDefinition]
        [global::System.ComponentModel.Description("Class")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.WebControl)]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set => SetPropertyValue("Theme", value);
        }

        // Shown only when a description exists outside grid columns.
        // ForceGenerateSeparateDescription compares this value with the computed default to detect
        // a user override.
        [Category("Appearance")]
        [NodePropertyDefinition]
        [Description("Description Class")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        public ClassType DescriptionTheme
        {
            get { return (ClassType)GetClassType(this, "DescriptionTheme"); }
            set => SetPropertyValue("DescriptionTheme", value);
        }

        // Shown only for BINARY attributes, and written as "PROP_BLOB_DISPLAY" only for those in
        // both property dictionaries.
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Attribute")]
        [DefaultValue(ATT.Display_Enum.On)]
        public ATT.Display_Enum Display
        {
            get { return GetPropertyValue<ATT.Display_Enum>("Display"); }
            set => SetPropertyValue("Display", value);
        }
        [NodePropertyDefinition]
        [Description("Left Text Class")]
        [BaseDesignerNodeVisibleResolver("LeftText")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        [global::System.ComponentModel.Category("Appearance")]
        public ClassType LeftTextTheme
        {
            get
            {
                // GetClassType can yield null. The getter replaces null with a fresh ClassType for
                // the model, so GetLeftTextTheme and GetWebForm always receive an object.
                ClassType leftTextTheme = (ClassType)GetClassType(this, "LeftTextTheme");
                if (leftTextTheme == null)
                    return new ClassType(this.FormDesignerPart.Model, "");
                return leftTextTheme;
            }
            set => SetPropertyValue("LeftTextTheme", value);
        }
        [NodePropertyDefinition]
        [Description("Right Text Class")]
        [BaseDesignerNodeVisibleResolver("RightText")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        [global::System.ComponentModel.Category("Appearance")]
        public ClassType RightTextTheme
        {
            get
            {
                // Same null fallback as LeftTextTheme, so GetRightTextTheme never receives null.
                ClassType rightTextTheme = (ClassType)GetClassType(this, "RightTextTheme");
                if(rightTextTheme==null)
                    return new ClassType(this.FormDesignerPart.Model, "");
                return rightTextTheme;
            }
            set => SetPropertyValue("RightTextTheme", value);
        }

        // Defaults to the referenced attribute's own AutoResize value, or to true without an
        // attribute. While true, Width and Height are hidden and are not emitted by either
        // dictionary builder.
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public bool AutoResize
        {
            get { return GetPropertyValue<bool>("AutoResize"); }
            set => SetPropertyValue("AutoResize", value);
        }

        // Outside grid columns, defaults to the attribute's "GxWidth". In grid columns, or without
        // an attribute, it defaults to an empty string, which the dictionary builders then skip.
        [Category("Appearance")]
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set => SetPropertyValue("Width", value);
        }

        // Same rule as Width, but the default is read from the attribute's "GxHeight".
        [Category("Appearance")]
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set => SetPropertyValue("Height", value);
        }

        #endregion

        #region ResponsiveDesign

        /// <summary>
        /// Allows the column to appear in the form when the screen is extra-small
        /// </summary>
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            // The default, from GetDefaultValue, is true for a column whose attribute is flagged
            // as a description attribute in the grid's base transaction. Without a base
            // transaction, it is true only for the parent's first child.
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set => SetPropertyValue("ShowInExtraSmall", value);
        }

        /// <summary>
        /// Allows the column to appear in the form when the screen is small
        /// </summary>
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        public bool ShowInSmall
        {
            // Defaults to the current ShowInMedium, which in turn defaults to ShowInLarge. With
            // nothing overridden, Large true gives Medium true and Small true.
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set => SetPropertyValue("ShowInSmall", value);
        }

        /// <summary>
        /// Allows the column to appear in the form when the screen is medium
        /// </summary>
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        public bool ShowInMedium
        {
            // Defaults to ShowInLarge, forming the middle link of the Large to Medium to Small
            // default chain.
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set => SetPropertyValue("ShowInMedium", value);
        }

        /// <summary>
        /// Allows the column to appear in the form when the screen is large
        /// </summary>
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        public bool ShowInLarge
        {
            // The only breakpoint with a fixed default (true). Every smaller breakpoint except
            // extra-small inherits from it unless set.
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set => SetPropertyValue("ShowInLarge", value);
        }

        #endregion

        #endregion

        #region Methods
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            // An attribute listed in GridAttributes of a grid directly under a
            // MultipleSelectionNode fails validation with an error positioned at this node.
            if (this.IsMultirowGridData)
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.MultirowGridsCannotHaveAttributes, Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
                return false;    
            }

            return true;
        }
        
        // Computes a property's default. Cases that end in return true always report a value, even
        // an empty string. Cases that end in break (Theme, LeftTextTheme, RightTextTheme,
        // AlternateText) report success only when a non-null value was set. Any other property
        // name throws.
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Width":
                case "Height":
                    {
                        Jalnora.Genexus.Common.Objects.Attribute attribute = null;
                        // GetAttribute is called only when the bag already holds a reference,
                        // because it dereferences the Attribute property.
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                            attribute = this.GetAttribute();

                        // Grid columns never inherit the attribute's size. Their default stays an
                        // empty string, so no ColWidth or Height is emitted unless the user sets
                        // one.
                        if (attribute != null && !(this.Parent is GridColumnsNode))
                            value = attribute.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                        else
                            value = "";
                    }
                    return true;
                case "Theme":
                    {
                        value = null;
                        // An exact type match is used here, so a subclass of GridColumnsNode falls
                        // through to the filter and section rules. Without an attribute, value
                        // stays null and the method returns false.
                        if (this.Parent.GetType() == typeof(GridColumnsNode))
                        {
                            if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                            {
                                // Example: a grid column bound to an IMAGE attribute gets
                                // "Attribute_Image_Grid", and any other type gets
                                // "Attribute_Grid".
                                if (this.GetAttribute().Type == eDBType.IMAGE)
                                    value = new ClassType(this.FormDesignerPart.Model, "Attribute_Image_Grid");
                                else
                                    value = new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
                            }
                        }
                        else if (this.IsInsideParentType<FiltersNode>())
                            value = new ClassType(this.FormDesignerPart.Model, "Attribute_Filter");
                        else
                        {
                            // A box theme applies when the nearest AttributesNode sits directly
                            // under a grid or a multiple selection. Every other section gets the
                            // transaction-style class.
                            AttributesNode attributesNode = this.GetParent<AttributesNode>();
                            if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                                value = new ClassType(this.FormDesignerPart.Model, "Attribute_Box");
                            else
                                value = new ClassType(this.FormDesignerPart.Model, "Attribute_Trn");
                        }
                    }
                    break;

                case "Description":
                    {
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute attribute = this.GetAttribute();
                            // The description is built as a title everywhere except in grid
                            // columns, using the designer's WebPanelDesignerSettings.
                            bool isTitle = this.Parent.GetType() != typeof(GridColumnsNode);
                            value = DescriptionHelper.GetSingleAttributeDescription(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>(), attribute, isTitle);
                        }
                        else
                            value = Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
                    }
                    return true;

                case "AutoResize":
                    {
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                            value = this.GetAttribute().GetPropertyValue<bool>("AutoResize");
                        else
                            value = true;
                    }
                    return true;
                
                case "LeftTextTheme":
                    {
                        // The responsive generator uses one shared side-label class for both left
                        // and right texts. The HTML generator uses a class per side.
                        if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWeb)
                            value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
                        else
                            value = new ClassType(this.FormDesignerPart.Model, "TextBlock_LeftText");
                    }
                    break;
                case "RightTextTheme":
                    {
                        if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWeb)
                            value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
                        else
                            value = new ClassType(this.FormDesignerPart.Model, "TextBlock_RightText");
                    }
                    break;
                case "DescriptionTheme":
                    {
                        // Delegates to GetDescriptionThemeDefaultValue, which
                        // ForceGenerateSeparateDescription also calls, so the default and the
                        // override test stay in step.
                        value = GetDescriptionThemeDefaultValue();
                    }
                    return true;

                case "SelectedKey":
                    {
                        // Starts at false, so any path that finds no matching primary-key
                        // attribute reports false.
                        value = false;
                        BaseGridNode gridNode = this.GetParent<BaseGridNode>();
                        // Requires the node to be one of the grid's GridAttributes and the grid to
                        // have a base transaction. Only root-level primary-key attributes are
                        // compared, and the comparison is by name.
                        if (gridNode != null && gridNode.GridAttributes.Contains(this) && gridNode.BaseTrn != null)
                        {
                            Transaction transaction = gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
                            if (transaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name) != null)
                                value = true;
                        }
                    }
                    return true;
                case "AlternateText":
                    {
                        value = null;
                        // The reference and the description are read from the bag under the
                        // lowercase keys "attribute" and "description". The description is copied
                        // only for IMAGE attributes.
                        if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model))
                            value = properties.GetPropertyValue<string>("description");
                    }
                    break;
                case "ShowInExtraSmall":
                    {
                        BaseGridNode gridNode = this.GetParentBaseGridNode();
                        if (gridNode != null && gridNode.BaseTrn != null)
                        {
                            // Only the first transaction attribute with the same name is checked
                            // for IsDescriptionAttribute.
                            IEnumerable<TransactionAttribute> trnAttributes = (gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction).Structure.GetAttributes()
                                .Where(tAtt => tAtt.Name == (string)this.Attribute.GetName(this.FormDesignerPart.Model));
                            value = trnAttributes != null && trnAttributes.Count() > 0 && trnAttributes.First().IsDescriptionAttribute;
                        }
                        else
                            value = (object)this.Parent.Children.First() == this;
                    }
                    return true;
                case "ShowInSmall":
                    {
                        // Reads ShowInMedium from the bag, which may itself be a default, so
                        // defaults cascade down from ShowInLarge.
                        value = properties.GetPropertyValue<bool>("ShowInMedium");
                    }
                    return true;
                case "ShowInMedium":
                    {
                        value = properties.GetPropertyValue<bool>("ShowInLarge");
                    }
                    return true;

                default:
                    // A property listed with a default resolver but missing from this switch fails
                    // loudly, with the property name and the node path in the message.
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            // Reached only by the break cases. A null value means no default, as happens for a
            // grid-column Theme without an attribute.
            return value != null;
        }

        // Picks the description class in priority order: responsive generator first, then filters,
        // then box sections, then transaction sections. Except under the responsive generator,
        // "_Block" is appended when DescriptionLayout is "Top". Example: a filter with a top
        // layout gets "TextBlock_FilterDesc_Block".
        private ClassType GetDescriptionThemeDefaultValue()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWeb)
                return new ClassType(this.FormDesignerPart.Model, "Label");

            if (this.IsInsideParentType<FiltersNode>())
                return new ClassType(this.FormDesignerPart.Model, string.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));

            AttributesNode attributesNode = this.GetParent<AttributesNode>();
            if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
            {
                return new ClassType(this.FormDesignerPart.Model, string.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
            }

            return new ClassType(this.FormDesignerPart.Model, string.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
        }

        // Walks up the parents from Parent and returns the nearest BaseGridNode, or null when the
        // walk reaches the root without finding one.
        private BaseGridNode GetParentBaseGridNode()
        {
            BaseDesignerNode designerNode = (BaseDesignerNode)this.Parent;
            while (designerNode != null)
            {
                if (designerNode is BaseGridNode)
                    break;
                designerNode = (BaseDesignerNode)designerNode.Parent;
            }
            return (BaseGridNode)designerNode;
        }

        // Decides whether the named property is shown in the property grid. Property names without
        // a case throw, so every property carrying a visible resolver needs a case here.
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "NoSkip":
                    // NoSkip is meaningless in grid columns and is hidden there, matching how
                    // ImageName ignores it.
                    return this.Parent.GetType() != typeof(GridColumnsNode);

                case "DescriptionTheme":
                    // Shown only outside grid columns and only while the bag holds a non-empty
                    // Description.
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "LeftTextTheme":
                    // The left and right text themes require the node's Visible value and a
                    // non-empty text in the bag, outside grid columns.
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "RightTextTheme":
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInLarge":
                case "ShowInMedium":
                    // The four breakpoint flags apply only to grid columns under the responsive
                    // generator. The HTML generator ignores them.
                    return Parent is GridColumnsNode && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWeb;
                case "ConditionalCellClasses":
                    return Parent is GridColumnsNode;
                case "IncludeAggregation":
                    {
                        if (!(Parent is GridColumnsNode))
                            return false;
                        // The null-conditional call leaves att null when no attribute is
                        // referenced, so the property is hidden instead of throwing.
                        Jalnora.Genexus.Common.Objects.Attribute att = this.Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        return att != null && att.Type == eDBType.NUMERIC;
                    }
                
                case "UseInExport":
                    {
                        if (!(this.Parent is GridColumnsNode))
                            return false;

                        // The grandparent is expected to be a GridNode, the grid that owns the
                        // columns node.
                        return (this.Parent.Parent as GridNode).ShouldGenerateExport();
                    }

                case "Tooltip":
                    {
                        // Reads Visible from the bag, whereas LeftText and RightText read the
                        // node's own Visible property.
                        return propertyBag.GetPropertyValue<bool>("Visible");
                    }
                
                case "Display":
                    {
                        Jalnora.Genexus.Common.Objects.Attribute att = this.Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        return att != null && att.Type == eDBType.BINARY;
                    }

                case "LeftText":
                case "RightText":
                {
                    return Visible && this.Parent.GetType() != typeof(GridColumnsNode);
                }

                case "AlternateText":
                {
                    return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model);
                }
                    
                case "Height":
                case "Width":
                    // Width and Height are editable only while AutoResize is off, matching the
                    // dictionary builders, which emit them only in that case.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");

                case "AllowRuntimeColumnSelection":
                    if (!(this.Parent is GridColumnsNode))
                        return false;
                    return (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;

                case "SelectedByDefault":
                    // All three conditions must hold: the node is a grid column, the grid allows
                    // runtime column selection, and this column allows it too.
                    return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;

                default:
                    // As in GetDefaultValue, an unhandled property name throws with the name and
                    // the node path.
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        // Returns false for a null reference or for an object that is not an Attribute, because a
        // null Type never equals IMAGE.
        private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
        {
            Jalnora.Genexus.Common.Objects.Attribute kBObject = null;
            if (kbObjectReference != null)
                kBObject = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

            return kBObject?.Type == eDBType.IMAGE;
        }

        public string GenerateWebDescription
        {
            get
            {
                // Builds a text block named "TextBlock_att_{InternalName}" holding Description. A
                // missing DescriptionTheme becomes an empty class string.
                return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("TextBlock_att_{0}", this.InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, this.Description);
            }
        }
        
        // Builds the properties for an attribute in a section, as opposed to a grid column. Keys
        // are added with Dictionary.Add, so a key already placed by GetControlInfoProperties
        // ("AutoResize", "title", "alt", "GxWidth", "GxHeight", "PROP_BLOB_DISPLAY") would make a
        // later Add throw ArgumentException.
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            // Example: if Format is the first value in Enum.GetValues order, "GxFormat" is 0.
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

            // An optional ControlInfo child adds its own properties to the same dictionary.
            ControlInfoNode controlInfoNode = SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
                controlInfoNode.GetControlInfoProperties(properties);

            properties.Add("AutoResize", this.AutoResize);

            if (!string.IsNullOrEmpty(this.Tooltip))
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));

            if (!string.IsNullOrEmpty(this.AlternateText))
                properties.Add("alt", this.AlternateText);

            // Explicit sizes are written only when AutoResize is off, and empty sizes are skipped.
            if (!this.AutoResize)
            {
                if (!String.IsNullOrEmpty(this.Width))
                    properties.Add("GxWidth", this.Width);
                if (!String.IsNullOrEmpty(this.Height))
                    properties.Add("GxHeight", this.Height);
            }

            // Only BINARY attributes carry the blob display setting. A missing reference or
            // non-attribute object skips it.
            if (this.Attribute?.GetKBObject(this.Model) is Jalnora.Genexus.Common.Objects.Attribute att)
            {
                if(att.Type == eDBType.BINARY)
                    properties.Add("PROP_BLOB_DISPLAY", this.Display);
            }
      
            return properties;
        }
        
        // The grid-column counterpart of the section builder, using column-specific keys such as
        // "ColAutoResize" and "ColWidth". ReturnOnClick is always present, and "GxFormat" is added
        // last, after the control-info properties. As in the section builder, Add throws if a key
        // already exists.
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add("ReturnOnClick", this.ReturnOnClick);

            if (this.ReturnOnClick)
            {
                properties.Add("ColReadOnly", true);
            }

            ControlInfoNode controlInfoNode = SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
                controlInfoNode.GetControlInfoProperties(properties);

            properties.Add("ColAutoResize", this.AutoResize);

            if (!string.IsNullOrEmpty(this.Tooltip))
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));

            if (!string.IsNullOrEmpty(this.AlternateText))
                properties.Add("alt", this.AlternateText);

            if (!this.AutoResize)
            {
                if (!String.IsNullOrEmpty(this.Width))
                    properties.Add("ColWidth", this.Width);
                if (!String.IsNullOrEmpty(this.Height))
                    properties.Add("Height", this.Height);
            }

            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

            if (this.Attribute?.GetKBObject(this.Model) is Jalnora.Genexus.Common.Objects.Attribute att)
            {
                if (att.Type == eDBType.BINARY)
                    properties.Add("PROP_BLOB_DISPLAY", this.Display);
            }

            return properties;
        }

        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder stringBuilder = new StringBuilder();

            // A grid column becomes a single GridAttribute whose ColumnClass is computed here. Any
            // other placement becomes the attribute wrapped by optional left and right text
            // blocks.
            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> gridProperties = GetPropertiesForGridAttribute();

                // Grid column class
                gridProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer));

                stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridAttribute((string)this.Attribute.GetName(this.FormDesignerPart.Model), this.Theme != null ? this.Theme.ToString() : string.Empty, this.Description, this.Visible, null, gridProperties));
            }
            else
            {
                string att = (string)this.Attribute.GetName(this.FormDesignerPart.Model);
                Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();

                if (!string.IsNullOrEmpty(this.LeftText))
                    stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_att_LeftText", this.InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));

                // Order matters: the left text, the attribute, then the right text are appended to
                // the same builder in reading order.
                stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(att, this.Theme != null ? this.Theme.ToString() : string.Empty, null, properties));

                if(!string.IsNullOrEmpty(this.RightText))
                    stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_att_RightText", this.InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
            }

            return stringBuilder.ToString();
        }

        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            // Same split as GetWebForm, but using the responsive layout helpers.
            if (this.Parent is GridColumnsNode)
                return this.GetResponsiveWebFormGrid();
            else
                return this.GetResponsiveWebFormAttributesSection();
        }

        private string GetResponsiveWebFormAttributesSection()
        {
            Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();
            // Adds the labelPosition override on top of the shared section properties before the
            // layout is built.
            AppendAbstractSpecificProperties(properties);

            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Attribute((string)this.Attribute.GetName(this.FormDesignerPart.Model), this.Theme != null ? this.Theme.ToString() : string.Empty, this.Description, null, properties);
        }

        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            // The built-in label is suppressed when there is no description, or when WebFormHelper
            // decides the description is generated as a separate control.
            if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
                properties["labelPosition"] = LabelPosition.None.ToString();
        }

        private string GetResponsiveWebFormGrid()
        {
            Dictionary<string, object> properties = GetPropertiesForGridAttribute();

            // Grid column class
            properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnFiltersExistForColumn(this), ShouldGenerateOrderOnColumnTitle() && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
            // "ColVisible" carries Visible into the responsive grid column.
            properties["ColVisible"] = Visible;
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridAttribute((string)this.Attribute.GetName(this.FormDesignerPart.Model), this.Theme != null ? this.Theme.ToString() : string.Empty, this.Description, null, properties);
        }
        // True when the grid's FiltersNode has, at any depth, a Variable based on this attribute
        // (matched by EntityKey) whose effective display place is the detailed section. False when
        // there is no grid or no filters node.
        internal bool DetailedSectionFilterExistsForAttribute()
        {
            BaseGridNode gridNode = this.GetParent<BaseGridNode>();
            if (gridNode == null)
                return false;

            FiltersNode filtersNode = gridNode.GetChildByType<FiltersNode>();
            if (filtersNode == null)
                return false;

            BaseDesignerNode variable = filtersNode.SelectElements(".//Variable").FirstOrDefault(v => ((v as VariableNode).BasedOn as BasedOnReference).ObjKey == this.Attribute.EntityKey
                     && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.DetailedSection);

            return variable != null;
        }

        // Same search as DetailedSectionFilterExistsForAttribute, but it matches variables
        // displayed in the column header.
        internal bool ColumnFilterExistsForAttribute()
        {
            BaseGridNode gridNode = this.GetParent<BaseGridNode>();
            if (gridNode == null)
                return false;

            FiltersNode filtersNode = gridNode.GetChildByType<FiltersNode>();
            if (filtersNode == null)
                return false;

            BaseDesignerNode variable = filtersNode.SelectElements(".//Variable").FirstOrDefault(v => ((v as VariableNode).BasedOn as BasedOnReference).ObjKey == this.Attribute.EntityKey
                     && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.ColumnHeader);

            return variable != null;
        }

        // Looks only at direct SimpleOrderNode children of the grid's OrdersNode, matching by
        // attribute EntityKey. Nested or other order kinds are not considered.
        internal bool OrderExistsForAttribute()
        {
            BaseGridNode gridNode = this.GetParent<BaseGridNode>();
            if (gridNode == null)
                return false;

            OrdersNode ordersNode = gridNode.GetChildByType<OrdersNode>();
            if (ordersNode == null)
                return false;

            SimpleOrderNode simpleOrderNode = ordersNode.GetChildrenByType<SimpleOrderNode>().FirstOrDefault(s => s.Attribute.EntityKey == this.Attribute.EntityKey);
            return simpleOrderNode != null;
        }

        // True only inside a GridNode that generates ordering by user control and that already has
        // a simple order on this attribute.
        private bool ShouldGenerateOrderOnColumnTitle()
        {
            GridNode gridNode = this.GetParent<GridNode>();
            if (gridNode != null
                && gridNode.ShouldGenerateOrderByUserControl()
                && this.OrderExistsForAttribute())
            {
                return true;
            }
            return false;
        }
        #endregion

        #region IVariablesGenerator Members

        // An iterator, so nothing is computed until enumeration. Variables are yielded in a fixed
        // order: GridKey, IsVisible, RowSelection, then, only when a BaseGridNode parent exists,
        // SelectionSummary and Aggregation. Each FormVariable id must match a VariableDef on the
        // class.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            if (this.SelectedKey && NeedShowGridKey)
            {
                // The GridKey variable is based on the attribute, so it takes the attribute's
                // type.
                var gridKeyVariable = new Variable(varParts);
                gridKeyVariable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(gridKeyVariable, "GridKey");
            }

            // The IsVisible variable is BOOLEAN and exists only for a visible node inside a grid
            // that allows runtime column selection and generates grid settings.
            if (this.Visible && NeedsIsVisibleVariable())
            {
                var isVisibleVariable = new Variable(varParts);
                isVisibleVariable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(isVisibleVariable, "IsVisibleVariable");
            }

            if (GenerateRowSelectionVariable)
            {
                var rowSelectionVariable = new Variable(varParts);
                rowSelectionVariable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
            }

            BaseGridNode gridNode = this.GetParent<BaseGridNode>();
            // The selection summary and aggregation variables both need a grid, so enumeration
            // stops here without one.
            if (gridNode == null)
                yield break;

            if (gridNode.ContainsGridItemInSummary(this))
            {
                var selectionSummaryVariable = new Variable(varParts);
                selectionSummaryVariable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
            }

            // GetEffectiveIncludeAggregation already returns NoAggregation outside grid columns
            // and for non-NUMERIC attributes, so attribute below is a numeric Attribute.
            if (this.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.NoAggregation)
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                var aggregationVariable = new Variable(varParts);
                aggregationVariable.Type = eDBType.NUMERIC;
                aggregationVariable.Decimals = attribute.Decimals;
                aggregationVariable.Signed = attribute.Signed;
                // The thousand separator is copied from the attribute's domain when it has one,
                // otherwise from the attribute itself.
                if (attribute.DomainBasedOn != null)
                    ATT.SetThousandSeparator((Jalnora.Common.Properties.IPropertyBag)aggregationVariable, ATT.GetThousandSeparator((Jalnora.Common.Properties.IPropertyBag)attribute.DomainBasedOn));
                else
                    ATT.SetThousandSeparator((Jalnora.Common.Properties.IPropertyBag)aggregationVariable, ATT.GetThousandSeparator((Jalnora.Common.Properties.IPropertyBag)attribute));
                // The length comes from the KB's MAX_NUMERIC_LEN property rather than from the
                // attribute, while decimals and sign are copied from the attribute.
                aggregationVariable.Length = this.Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");
                yield return new FormVariable(aggregationVariable, "AggregationVariable");
            }
        }
        #endregion

        #region IChildrenSkip Members
        // Uses the nearest AttributesNode ancestor's layout, otherwise the nearest FiltersNode's,
        // otherwise "Left". GetDescriptionThemeDefaultValue appends "_Block" only when this is
        // "Top".
        public string DescriptionLayout
        {
            get
            {
                IDescriptionsLayout layoutsProvider = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<AttributesNode>(this);

                if (layoutsProvider == null)
                    layoutsProvider = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<FiltersNode>(this);

                if (layoutsProvider != null)
                    return layoutsProvider.DescriptionsLayout;

                return "Left";
            }
        }			
        #endregion

        #region IGridAttributeNode
        // True when the nearest MultipleSelectionNode ancestor has a BaseGridNode child that lists
        // this node in GridAttributes. Without such an ancestor or grid, the null-coalescing
        // yields false.
        private bool IsMultirowGridData
        {
            get
            {
                MultipleSelectionNode multipleSelectionNode = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<MultipleSelectionNode>(this);
                BaseGridNode gridNode = multipleSelectionNode?.GetChildByType<BaseGridNode>();
                return gridNode?.GridAttributes.Contains(this) ?? false;
            }
        }

        // Requires the node to be one of its grid's GridAttributes and the grid to need a grid
        // key. GetVariables combines it with SelectedKey.
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode gridNode = this.GetParent<BaseGridNode>();
                bool isGridAttribute = gridNode?.GridAttributes.Contains(this) ?? false;

                return (gridNode != null && isGridAttribute && gridNode.NeedGenerateGridKey);
            }
        }
        public string GridKeyVariableName
        {
            get { return (string)this.GetVariableNameFromId("GridKey"); }
        }

        public string AggregationVariableName
        {
            get
            {
                return (string)this.GetVariableNameFromId("AggregationVariable");
            }
        }

        // Returns the stored IncludeAggregation only for grid columns bound to NUMERIC attributes,
        // and NoAggregation otherwise. GetVariables relies on this to know that the attribute is
        // numeric.
        public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            if (!(Parent is GridColumnsNode))
                return IncludeAggregation_Enum.NoAggregation;

            Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (attribute == null || attribute.Type != eDBType.NUMERIC)
                return IncludeAggregation_Enum.NoAggregation;
            return IncludeAggregation;
        }
        public string GridRowSelectionVariableName
        {
            get
            {
                return (string)this.GetVariableNameFromId("RowSelectionVariable");
            }
        }

        public string SelectionSummaryVariableName
        {
            get
            {
                return (string)this.GetVariableNameFromId("SelectionSummaryVariable");
            }
        }

        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return GetPropertiesForGridAttribute();
        }

        // The row selection variable needs a grid that lists this node, generates new row
        // selection, and an attribute whose data type supports selection.
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode gridNode = this.GetParent<BaseGridNode>();
                return (gridNode != null
                        && gridNode.GridAttributes.Contains(this) 
                        && gridNode.ShouldGenerateNewRowSelection()
                        && !EDBTypeHelper.IsSelectionUnsupportedDataType(Attribute, this.FormDesignerPart.Model));
            }
        }

        private bool NeedsIsVisibleVariable()
        {
            // Only a GridNode ancestor counts here, not any BaseGridNode.
            GridNode gridNode = this.GetParent<GridNode>();
            return (gridNode != null && gridNode.AllowRuntimeColumnSelection && gridNode.ShouldGenerateGridSettings());
        }
        #endregion

        #region IAttribute Members

        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }
        
        public string GetColumnFiltersSectionControlName()
        {
            return (string)this.GetControlNameFromId("ColumnsFilterSection");
        }
        
        // Writes one generated line setting the column's header class. Classes are joined as
        // "ThemeClass:x + !\" \" + ThemeClass:y". Example: classes x and y give
        // Att.ColumnHeaderClass = ThemeClass:x + !" " + ThemeClass:y. The responsive branch passes
        // ShouldGenerateOrderOnColumnTitle alone, while the HTML branch also requires
        // GenerateColumnHeaderSortingInServer.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string attControlName = (string)this.Attribute.GetName(this.FormDesignerPart.Model);
            List<string> classes;
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWeb)
            {
                classes = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnFiltersExistForColumn(this), this.ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            else
            {
                classes = WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle()
                                                                && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
            }

            string themeClass = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine(string.Concat(attControlName, ".ColumnHeaderClass = ", themeClass));
        }
        
        // Writes generated code that sets the column's cell class. With no conditional classes it
        // is one assignment that includes rowClass when given. Otherwise it is a Do Case block
        // where each Case adds its conditional class after the base classes, and Otherwise uses
        // the base classes plus rowClass.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            List<string> classes;
            string attControlName = (string)this.Attribute.GetName(this.FormDesignerPart.Model);

            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWeb)
            {
                classes = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnFiltersExistForColumn(this),
                                                                     this.ShouldGenerateOrderOnColumnTitle(),
                                                                     this.ShowInExtraSmall,
                                                                     this.ShowInSmall,
                                                                     this.ShowInMedium,
                                                                     this.ShowInLarge);
            }
            else
            {
                bool generateOrder = this.ShouldGenerateOrderOnColumnTitle() && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer;
                classes = WebLayoutHelper.GetHTMLColumnClasses(generateOrder);
            }

            // A null ConditionalCellClasses and an empty list are treated alike.
            if (ConditionalCellClasses == null || Jalnora.Common.Collections.Enumerable.IsEmpty(ConditionalCellClasses.ConditionalClasses))
            {
                if (!string.IsNullOrEmpty(rowClass))
                    classes.Add(rowClass);

                var themeClass = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
                sb.AppendLine(string.Concat(attControlName, ".ColumnClass = ", themeClass));
            }
            else
            {
                // themeClass1 is built before rowClass is added, so Case branches never include
                // rowClass.
                string themeClass1 = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());

                sb.AppendLine("Do Case");
                foreach (ConditionalThemeClass conditionalThemeClass in ConditionalCellClasses.ConditionalClasses)
                {
                    // Conditions are copied verbatim into the generated code. Example: condition
                    // "&X > 0" with class Red gives "Case &X > 0" followed by Att.ColumnClass =
                    // <base> + !" " + ThemeClass:Red.
                    sb.AppendLine("Case " + conditionalThemeClass.Condition);
                    sb.AppendLine(string.Concat(new[] { attControlName, ".ColumnClass = ", themeClass1, " + !\" \" + ThemeClass:", conditionalThemeClass.ClassName }));
                }
                sb.AppendLine("Otherwise");
                // Only the Otherwise branch adds rowClass, and the string is rebuilt after the
                // list changes.
                if (!string.IsNullOrEmpty(rowClass))
                    classes.Add(rowClass);
                themeClass1 = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
                sb.AppendLine(string.Concat(attControlName, ".ColumnClass = ", themeClass1));
                sb.AppendLine("EndCase");
            }
        }

        #endregion

        #region Attribute initialization
        // Under the HTML generator, the attribute control itself is hidden. Otherwise
        // WebFormHelper.ShouldHideItem decides between hiding the attribute and hiding its table
        // container control.
        private void HideAttribute(StringBuilder sb)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML)
            {
                sb.AppendLine(string.Concat(Attribute.GetName(this.FormDesignerPart.Model), ".Visible = False"));
                return;
            }

            if (WebFormHelper.ShouldHideItem(this))
            {
                sb.AppendLine(string.Concat(Attribute.GetName(this.FormDesignerPart.Model), ".Visible = False"));
            }
            else
            {
                var tableContaierControlName = GetTableContainerControlName();
                sb.AppendLine(tableContaierControlName + ".Visible = False");
            }
        }

        /// <summary>
        /// Based on the attribute node properties, if necessary, it appends
        /// Visible=False lines in the form generation of a particular attribute
        /// </summary>
        public void AppendInitializationCode(StringBuilder sb)
        {
            // Grid columns and items in free-style grids are skipped here. Free-style items get
            // their hiding from AppendFreeStyleRefreshCode instead, which has no placement check.
            if (Parent is GridColumnsNode || IsInsideParentType<FreeStyleGridNode>())
                return;

            if (!this.Visible)
                HideAttribute(sb);
        }

        public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
            // Writes the same hiding lines as initialization, for every invisible node regardless
            // of placement.
            if (!this.Visible)
                HideAttribute(sb);
        }
        #endregion

        #region IWebPanelAttribute Members

        public eDBType DataType
        {
            get
            {
                // Resolves the attribute on each access and dereferences it directly, so the
                // reference must point to an Attribute.
                return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
        }

        public ITypedObject TypeInfo
        {
            get
            {
                return this.GetAttribute();
            }
        }

        public string ValueExpression
        {
            get
            {
                // The value expression is the attribute's name, and EffectiveVarAttName returns
                // the same string.
                return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
            }
        }

        public string EffectiveVarAttName
        {
            get
            {
                return ValueExpression;
            }
        }

        public bool Required
        {
            get { return false; }
        }

        public bool ForceGenerateSeparateDescription
        {
            // Compares class names as strings. Example: under the responsive generator the default
            // is "Label", so any other chosen description class makes this true. DescriptionTheme
            // must be non-null here.
            get { return this.DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString(); }
        }

        public bool IsVariableControl
        {
            get
            {
                return true;
            }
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

        public string GetDescriptionTheme()
        {
            // A missing description theme becomes an empty string rather than null.
            if (this.DescriptionTheme == null)
                return string.Empty;

            return this.DescriptionTheme.ToString();
        }

        public string GetTableContainerControlName()
        {
            // Names resolve through the ControlDef ids declared on the class. HideAttribute uses
            // the table container name.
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

        public string GetLeftTextTheme()
        {
            // Passes the non-null LeftTextTheme, thanks to its getter fallback, to CommonHelpers
            // for the final class string.
            return CommonHelpers.GetLeftTextClasses(LeftTextTheme);
        }

        public string GetRightTextTheme()
        {
            return CommonHelpers.GetRightTextClasses(RightTextTheme);
        }

        public string[] GetAvailableClasses()
        {
            // Splits the settings' comma-separated list and trims each entry. Example: "Red,
            // Green" gives "Red" and "Green".
            return ((this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses).Split(new char[1] { ',' })).Select(s => s.Trim()).ToArray();
        }

        public void AppendAssignmentValueCode(StringBuilder sb)
        {

        }

        public bool GetHasRunTimeColumnSelection()
        {
            return this.AllowRuntimeColumnSelection;
        }

        public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
        {
            
        }

        #endregion

        #region IDataItem Members
        public string CompleteName
        {
            // Both CompleteName and FieldName return the resolved attribute's name, so they
            // require a referenced attribute.
            get
            {
                return this.GetAttribute().Name;
            }
        }

        public string FieldName
        {
            get
            {
                return this.GetAttribute().Name;
            }
        }

        public bool IsVariable
        {
            get
            {
                return false;
            }
        }

        public ITypedObject GetTypeInfo()
        {
            return this.GetAttribute();
        }

        #endregion

        public override int GetHelpPageId()
        {
            // The help page depends only on whether the node is a grid column.
            if (this.Parent is GridColumnsNode)
                return 20007;

            return 19988;
        }

        // Explicit implementation exposing the inherited InternalName through IGridItem.
        string IGridItem.InternalName => this.InternalName;
    }
}

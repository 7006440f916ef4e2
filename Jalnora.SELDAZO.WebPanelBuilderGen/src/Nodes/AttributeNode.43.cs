/*
 * Places one knowledge-base attribute on a generated web panel, either as a grid column (when the
 * parent is a GridColumnsNode) or as a field in an attributes or filters section. Property values
 * live in the node's property bag. GetDefaultValue and IsVisibleProperty answer the resolver
 * attributes on those properties, mostly by inspecting the parent chain, the enclosing grid and
 * the referenced attribute's data type. The form builders merge one of two property dictionaries
 * into markup, and the code writers emit variables and event-code lines whose content depends on
 * the enclosing grid's settings and on the root WebFormNode's generator.
 */
using System;
using System.ComponentModel;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Linq;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Helpers.Language;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Text;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Guidance;
using Artech.Common.Properties;
using SELDAZO.Packages.Editors.UI.Common;
using Jalnora.SELDAZO.Common.Report;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
#pragma warning disable IDE1006
    // Registers the node with the designer and declares the controls and variables it owns. The
    // first argument of each ControlDef and VariableDef is the id used elsewhere in this class
    // with GetControlNameFromId, GetVariableNameFromId and FormVariable. The name patterns contain
    // an {InternalName} placeholder, so for a node whose internal name is Customer the GridKey
    // pattern reads GridKey_Customer.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]

    [IconDefAttribute("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [IconDefAttribute("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]

    [ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}")]
    [ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}")]
    [ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText")]
    [ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}")]

    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "RunTimeSelection_TextBlock_{InternalName}")]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection")]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Visible, "Aggregation_{InternalName}")]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}")]

    [VariableDef("GridKey", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}")]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Visible, "IsVisible_{InternalName}")]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}")]
    public partial class AttributeNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INoSkip, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, IGridAttributeNode,
        IGetAvailableConditionalColumnClasses, IGridItem, IGetCommands, IDataItem
    {
        // Only changes to the Attribute property are handled. The chosen attribute's name becomes
        // the candidate internal name, and the form part is then asked to apply it, so the node's
        // name follows the selected attribute. The candidate must be set before SetNewInternalName
        // is called, because that call reads it from this node.
        public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
        {
            if (e.Name == nameof(Attribute))
            {
                string candidateInternalName = Attribute.GetName(this.FormDesignerPart.Model);
                this.CandidateInternalName = candidateInternalName;
                this.FormDesignerPart.SetNewInternalName(this);
            }
        }

        // Grid columns pass false for NoSkip. This matches IsVisibleProperty, which hides NoSkip
        // under a GridColumnsNode, so a stale NoSkip value never changes a column's icon.
        // Everywhere else the icon reflects both Visible and NoSkip.
        public override string ImageName
        {
            get
            {
                if (this.Parent is GridColumnsNode)
                    return IconHelper.GetIconNameFromProperties(true, Visible, false, false);
                return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
            }
        }

        public override string InternalCaption
        {
            get
            {
                // Until an attribute is chosen, the base caption is used, so the tree never asks a
                // null reference for a name.
                if(this.Attribute == null)
                {
                    return base.InternalCaption;
                }

                return this.Attribute.GetName(this.FormDesignerPart.Model);
            }
        }

        // Commands are offered only when some ancestor is a BaseGridNode; outside a grid the
        // sequence is empty. The order command is tested through ShouldGenerateOrderOnColumnTitle,
        // not OrderExistsForAttribute. It is therefore still offered when an order exists but the
        // grid is not a GridNode or does not generate user-control ordering. The two filter
        // commands are offered only while no matching filter variable exists.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.IsInsideParentType<BaseGridNode>())
            {
                if (!this.ShouldGenerateOrderOnColumnTitle())
                    yield return new Commands.AddOrderFromAttributeCommand();

                if (!this.DetailedSectionFilterExistsForAttribute())
                    yield return new Commands.AddFilterFromAttributeCommand();

                if (!this.ColumnFilterExistsForAttribute())
                    yield return new Commands.AddColumnFilterFromAttributeCommand();
            }
        }

        // Resolves the stored reference against the current model on every call. The as cast
        // yields null for an object of another type. Callers in GetDefaultValue reach this method
        // only after checking that the Attribute value in the bag is non-null.
        public Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
        {
            return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
        }

        // The referenced attribute. Its settings disallow None and missing objects. Most
        // generation code calls GetName or GetKBObject on it without a null check, so generating a
        // form requires this to be set.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]

        public KBObjectReference Attribute
        {
            get { return this.GetPropertyValue<KBObjectReference>(nameof(Attribute)); }
            set { this.SetPropertyValue(nameof(Attribute), value); }
        }

        // Resolved through the Description case of GetDefaultValue. It controls whether
        // DescriptionTheme is shown, and whether labelPosition is set to None in the abstract
        // form.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string Description
        {
            get { return this.GetPropertyValue<string>(nameof(Description)); }
            set { this.SetPropertyValue(nameof(Description), value); }
        }

        // Defaults to true. When false, it removes Tooltip, LeftText and RightText from the
        // designer. It also triggers the hide code in AppendInitializationCode and
        // AppendFreeStyleRefreshCode, and sets ColVisible in the responsive grid markup.
        [DefaultValue(true)]
        [NodePropertyDefinition]
        [Category("Form")]
        public bool Visible
        {
            get { return this.GetPropertyValue<bool>(nameof(Visible)); }
            set { this.SetPropertyValue(nameof(Visible), value); }
        }

        // Shown only outside grid columns. Grid columns also ignore it in ImageName.
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool NoSkip
        {
            get { return this.GetPropertyValue<bool>(nameof(NoSkip)); }
            set { this.SetPropertyValue(nameof(NoSkip), value); }
        }

        // When non-empty, it is emitted as the title property after its quotes are processed by
        // WebLayoutHelper.ParseQuotesInText. It is shown only while Visible in the bag is true.
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string Tooltip
        {
            get { return this.GetPropertyValue<string>(nameof(Tooltip)); }
            set { this.SetPropertyValue(nameof(Tooltip), value); }
        }

        // When non-empty, GetWebForm writes a text block before the attribute. It is visible only
        // for visible nodes outside grid columns.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string LeftText
        {
            get { return this.GetPropertyValue<string>(nameof(LeftText)); }
            set { this.SetPropertyValue(nameof(LeftText), value); }
        }

        // Mirrors LeftText. When non-empty, the text block is written after the attribute.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string RightText
        {
            get { return this.GetPropertyValue<string>(nameof(RightText)); }
            set { this.SetPropertyValue(nameof(RightText), value); }
        }

        // Emitted as GxFormat, using the value's position in the array returned by Enum.GetValues
        // rather than its underlying numeric value.
        [NodePropertyDefinition]
        [Category("Form")]
        public Format_Enum Format
        {
            get { return this.GetPropertyValue<Format_Enum>(nameof(Format)); }
            set { this.SetPropertyValue(nameof(Format), value); }
        }

        // Shown and defaulted only for BITMAP attributes. In that case it defaults to the
        // description and is emitted as alt when non-empty.
        [BaseDesignerNodeVisibleResolver("Attribute")]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [NodePropertyDefinition]
        [Category("Form")]
        public string AlternateText
        {
            get { return this.GetPropertyValue<string>(nameof(AlternateText)); }
            set { this.SetPropertyValue(nameof(AlternateText), value); }
        }

        // Shown only for grid columns. Each entry becomes one Case branch in
        // AppendConditionalCellClassCode.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public ConditionalThemeClasses ConditionalCellClasses
        {
            get { return this.GetPropertyValue<ConditionalThemeClasses>(nameof(ConditionalCellClasses)); }
            set { this.SetPropertyValue(nameof(ConditionalCellClasses), value); }
        }

        // The stored value takes effect only through GetEffectiveIncludeAggregation. That method
        // reports None unless the node is a grid column based on a numeric attribute.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public IncludeAggregation_Enum IncludeAggregation
        {
            get { return this.GetPropertyValue<IncludeAggregation_Enum>(nameof(IncludeAggregation)); }
            set { this.SetPropertyValue(nameof(IncludeAggregation), value); }
        }

        // When true, grid markup also receives ColReadOnly set to true alongside ReturnOnClick.
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Behaviour")]
        public bool ReturnOnClick
        {
            get { return this.GetPropertyValue<bool>(nameof(ReturnOnClick)); }
            set { this.SetPropertyValue(nameof(ReturnOnClick), value); }
        }

        // Defaults to true only for primary-key attributes of the grid's base transaction.
        // Together with NeedShowGridKey, it makes GetVariables yield the GridKey variable.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [DescriptionAttribute("Include In Selection Key")]
        [Category("Behaviour")]
        public bool SelectedKey
        {
            get { return this.GetPropertyValue<bool>(nameof(SelectedKey)); }
            set { this.SetPropertyValue(nameof(SelectedKey), value); }
        }

        // Shown only for grid columns whose grandparent GridNode allows runtime column selection.
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Behaviour")]
        public bool AllowRuntimeColumnSelection
        {
            get { return this.GetPropertyValue<bool>(nameof(AllowRuntimeColumnSelection)); }
            set { this.SetPropertyValue(nameof(AllowRuntimeColumnSelection), value); }
        }

        // Shown only when both the grid and this column allow runtime column selection.
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
        [Category("Behaviour")]
        public bool SelectedByDefault
        {
            get { return this.GetPropertyValue<bool>(nameof(SelectedByDefault)); }
            set { this.SetPropertyValue(nameof(SelectedByDefault), value); }
        }

        // Shown only for grid columns whose GridNode generates an export.
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Behaviour")]
        public bool UseInExport
        {
            get { return this.GetPropertyValue<bool>(nameof(UseInExport)); }
            set { this.SetPropertyValue(nameof(UseInExport), value); }
        }

        // Read through GetClassType. The default depends on placement: grid column, filter,
        // box-style attributes section, or plain transaction-style section. See the Theme case of
        // GetDefaultValue.
        [BaseClassType(BaseClassTypesEnum.WebPanel)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DescriptionAttribute("Class")]
        public ClassType Theme
        {
            get { return GetClassType(this, nameof(Theme)); }
            set { this.SetPropertyValue(nameof(Theme), value); }
        }

        // Defaults to GetDescriptionThemeDefaultValue. Any value whose string differs from that
        // default makes ForceGenerateSeparateDescription true.
        [BaseClassType(BaseClassTypesEnum.WebPanelDescription)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DescriptionAttribute("Description Class")]
        public ClassType DescriptionTheme
        {
            get { return GetClassType(this, nameof(DescriptionTheme)); }
            set { this.SetPropertyValue(nameof(DescriptionTheme), value); }
        }

        // Defaults to Link. It is shown and emitted as PROP_BLOB_DISPLAY only when the attribute's
        // type is BLOB.
        [DefaultValue(Jalnora.Genexus.Common.Properties.ATT.Display_Enum.Link)]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Attribute")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        public Jalnora.Genexus.Common.Properties.ATT.Display_Enum Display
        {
            get { return this.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Display_Enum>(nameof(Display)); }
            set { this.SetPropertyValue(nameof(Display), value); }
        }

        // Defaults to TextBlock_LeftText, or to SideLabel under the responsive generator. It is
        // shown only when LeftText is non-empty.
        [BaseClassType(BaseClassTypesEnum.WebPanelDescription)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("LeftText")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DescriptionAttribute("Left Text Class")]
        public ClassType LeftTextTheme
        {
            get
            {
                ClassType val = GetClassType(this, nameof(LeftTextTheme));
                // A null class is replaced by an empty-named ClassType, so this getter never
                // returns null. GetLeftTextTheme and the markup builders therefore always receive
                // an object.
                val = val ?? new ClassType(this.FormDesignerPart.Model, "");
                return val;
            }

            set { this.SetPropertyValue(nameof(LeftTextTheme), value); }
        }

        // Defaults to TextBlock_RightText, or to SideLabel under the responsive generator. It is
        // shown only when RightText is non-empty.
        [BaseClassType(BaseClassTypesEnum.WebPanelDescription)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("RightText")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DescriptionAttribute("Right Text Class")]
        public ClassType RightTextTheme
        {
            get
            {
                ClassType val = GetClassType(this, nameof(RightTextTheme));
                // As with LeftTextTheme, null becomes an empty-named ClassType, so this getter
                // never returns null.
                val = val ?? new ClassType(this.FormDesignerPart.Model, "");
                return val;
            }

            set { this.SetPropertyValue(nameof(RightTextTheme), value); }
        }

        // Defaults to the attribute's own AutoResize property, or to true when no attribute is
        // set. While true, Width and Height are hidden and are not emitted.
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        public bool AutoResize
        {
            get { return this.GetPropertyValue<bool>(nameof(AutoResize)); }
            set { this.SetPropertyValue(nameof(AutoResize), value); }
        }

        // Defaults to the attribute's GxWidth outside grid columns, and to an empty string in grid
        // columns. Values are checked by MeasureValidResolver.
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [Category("Appearance")]
        public string Width
        {
            get { return this.GetPropertyValue<string>(nameof(Width)); }
            set { this.SetPropertyValue(nameof(Width), value); }
        }

        // Same as Width, but the default is read from GxHeight.
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [Category("Appearance")]
        public string Height
        {
            get { return this.GetPropertyValue<string>(nameof(Height)); }
            set { this.SetPropertyValue(nameof(Height), value); }
        }

        // Shown only for responsive grid columns. The default comes from the ShowInExtraSmall case
        // of GetDefaultValue: the base transaction's description attribute or, with no base
        // transaction, the parent's first child.
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        public bool ShowInExtraSmall
        {
            get { return this.GetPropertyValue<bool>(nameof(ShowInExtraSmall)); }
            set { this.SetPropertyValue(nameof(ShowInExtraSmall), value); }
        }

        // Defaults to ShowInMedium, which defaults to ShowInLarge, which defaults to true. With
        // only Large set to false and the others unset, Medium and Small both resolve to false.
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        public bool ShowInSmall
        {
            get { return this.GetPropertyValue<bool>(nameof(ShowInSmall)); }
            set { this.SetPropertyValue(nameof(ShowInSmall), value); }
        }

        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        public bool ShowInMedium
        {
            get { return this.GetPropertyValue<bool>(nameof(ShowInMedium)); }
            set { this.SetPropertyValue(nameof(ShowInMedium), value); }
        }

        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        public bool ShowInLarge
        {
            get { return this.GetPropertyValue<bool>(nameof(ShowInLarge)); }
            set { this.SetPropertyValue(nameof(ShowInLarge), value); }
        }

        // Rejects attributes listed in the data grid of a multiple-selection node, and reports the
        // error at this node's position. Returning false marks the node as invalid.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (IsMultirowGridData)
            {
                output.Add(new OutputError(Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Error, new FormDesignerPosition(this)));
                return false; 
            }

            return true;
        }

        // Computes the default for each property that carries a
        // BaseDesignerNodeDefaultValueResolver. Sibling values are mostly read from the passed
        // bag, while placement checks read this node's parent chain. A true return means value
        // holds a usable default. Any property name without a case throws
        // WebPanelDesignerException, so adding the resolver attribute to a property requires a
        // matching case here.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case nameof(LeftTextTheme):
                    {
                        // The root element is cast with as and dereferenced, so the form's root
                        // must be a WebFormNode. Both side texts share SideLabel under the
                        // responsive generator.
                        value = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive ?
                            new ClassType(this.FormDesignerPart.Model, "TextBlock_LeftText") : new ClassType(this.FormDesignerPart.Model, "SideLabel");
                        return value != null;
                    }
                case nameof(RightTextTheme):
                    {
                        value = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive ?
                          new ClassType(this.FormDesignerPart.Model, "TextBlock_RightText") : new ClassType(this.FormDesignerPart.Model, "SideLabel");
                        return value != null;
                    }
                case nameof(DescriptionTheme):
                    {
                        value = GetDescriptionThemeDefaultValue();
                        return true;
                    }
                case nameof(Theme):
                    {
                        value = null;
                        // The exact parent type is compared, so a subclass of GridColumnsNode
                        // falls through to the filter and section branches. With no attribute yet
                        // in the bag, grid columns get no default and false is returned.
                        if (this.Parent.GetType() == typeof(GridColumnsNode))
                        {
                            if (properties.GetPropertyValue<KBObjectReference>(nameof(Attribute)) != null)
                            {
                                // BITMAP attributes get the image variant of the grid class; every
                                // other type gets the plain grid class.
                                value = this.GetAttribute().Type == eDBType.BITMAP ?
                                    new ClassType(this.FormDesignerPart.Model, "Attribute_Image_Grid") : new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
                            }
                        }
                        else if (this.IsInsideParentType<FiltersNode>())
                        {
                            value = new ClassType(this.FormDesignerPart.Model, "Attribute_Filter");
                        }
                        else
                        {
                            AttributesNode attNode = this.GetParent<AttributesNode>();
                            // A section under a grid or a multiple-selection node gets the box
                            // class. Every other placement gets the transaction class, including
                            // the case where no AttributesNode ancestor exists and attNode is
                            // null.
                            if (attNode?.Parent is BaseGridNode || attNode?.Parent is MultipleSelectionNode)
                                value = new ClassType(this.FormDesignerPart.Model, "Attribute_Box");
                            else
                                value = new ClassType(this.FormDesignerPart.Model, "Attribute_Trn");
                        }

                        return value != null;
                    }
                case nameof(AutoResize):
                    {
                        // Reads the attribute's own AutoResize property through GetAttribute.
                        // Without an attribute, true is used, which keeps Width and Height hidden.
                        if (properties.GetPropertyValue<KBObjectReference>(nameof(Attribute)) != null)
                        {
                            value = this.GetAttribute().GetPropertyValue<bool>("AutoResize");
                        }
                        else
                        {
                            value = true;
                        }

                        return true;
                    }
                case nameof(Width):
                case nameof(Height):
                    {
                        // Grid columns, and nodes without an attribute, default to an empty
                        // string. The property builders treat that as no explicit size.
                        Jalnora.Genexus.Common.Objects.Attribute att = properties.GetPropertyValue<KBObjectReference>(nameof(Attribute)) != null ? this.GetAttribute() : null;
                        if (att != null && !(this.Parent is GridColumnsNode))
                            value = att.GetPropertyValue<string>(propertyName == nameof(Width) ? "GxWidth" : "GxHeight");
                        else
                            value = "";

                        return true;
                    }
                case nameof(SelectedKey):
                    {
                        value = false;
                        BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
                        // The default becomes true only when all of these hold: the node is in the
                        // grid's GridAttributes, the grid has a base transaction, and the
                        // transaction's root-level primary key contains an attribute with the same
                        // name. For example, a grid based on a transaction keyed by CustomerId
                        // gives its CustomerId column a true default and every other column false.
                        if (parentGrid != null && parentGrid.GridAttributes.Contains(this) && parentGrid.BaseTrn != null)
                        {
                            Transaction baseTrn = parentGrid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
                            if (baseTrn.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name) != null)
                            {
                                value = true;
                            }
                        }

                        return true;
                    }
                case nameof(Description):
                    {
                        if (properties.GetPropertyValue<KBObjectReference>(nameof(Attribute)) != null)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute att = this.GetAttribute();
                            // The final argument is true outside grid columns, so section fields
                            // and grid columns can receive different descriptions from the same
                            // settings.
                            value = DescriptionHelper.GetSingleAttributeDescription(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>(), att, this.Parent.GetType() != typeof(GridColumnsNode));
                        }
                        else
                            value = Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));

                        return true;
                    }
                case nameof(AlternateText):
                    {
                        value = null;
                        // This case reads the bag keys "attribute" and "description" as written.
                        // For non-image attributes value stays null, false is returned, and no
                        // default is applied.
                        if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model))
                        {
                            value = properties.GetPropertyValue<string>("description");
                        }

                        return value != null;
                    }
                case nameof(ShowInExtraSmall):
                    {
                        // The nearest BaseGridNode ancestor is searched for by walking up the
                        // parent chain.
                        BaseGridNode parentGrid = GetParentBaseGridNode();
                        if (parentGrid != null && parentGrid.BaseTrn != null)
                        {
                            // Transaction attributes are matched by name, and only the first
                            // match's IsDescriptionAttribute flag decides. For example, if the
                            // matching transaction attribute is the description attribute, the
                            // column defaults to visible on extra-small screens; otherwise it
                            // defaults to hidden.
                            IEnumerable<TransactionAttribute> trnAttributes = (parentGrid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction).Structure.GetAttributes()
                                .Where(tAtt => tAtt.Name == this.Attribute.GetName(this.FormDesignerPart.Model));
                            value = trnAttributes != null && trnAttributes.Count() > 0 && trnAttributes.First().IsDescriptionAttribute;
                        }
                        else
                        {
                            // With no grid or no base transaction, only the first child of the
                            // parent defaults to true. Of three columns, only the first shows on
                            // extra-small screens by default.
                            value = ((IEnumerable<BaseDesignerNode>)this.Parent.Children).First() == this;
                        }
                        return true;
                    }
                case nameof(ShowInSmall):
                    {
                        // Reads ShowInMedium from the bag, which may itself resolve through
                        // ShowInLarge. This builds the cascade Small ← Medium ← Large.
                        value = properties.GetPropertyValue<bool>(nameof(ShowInMedium));
                        return true;
                    }
                case nameof(ShowInMedium):
                    {
                        value = properties.GetPropertyValue<bool>(nameof(ShowInLarge));
                        return true;
                    }

                default:
                    // Names without a case throw, rather than returning false. A missing resolver
                    // therefore surfaces as an error during design instead of silently applying no
                    // default.
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }            
        }

        /// <summary>
        /// Gets the default value for the DescriptionTheme property.
        /// </summary>
        private ClassType GetDescriptionThemeDefaultValue()
        {
            // The responsive generator takes precedence over placement and uses Label. Otherwise
            // placement picks the class as in the Theme default, and a Top DescriptionLayout
            // appends _Block. For example, a filter with Top layout gets
            // TextBlock_FilterDesc_Block, and one with Left layout gets TextBlock_FilterDesc.
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
                return new ClassType(this.FormDesignerPart.Model, "Label");

            if (this.IsInsideParentType<FiltersNode>())
                return new ClassType(this.FormDesignerPart.Model, $"TextBlock_FilterDesc{(DescriptionLayout == "Top" ? "_Block" : "")}");

            AttributesNode attNode = this.GetParent<AttributesNode>();

            if (attNode?.Parent is BaseGridNode || attNode?.Parent is MultipleSelectionNode)
                return new ClassType(this.FormDesignerPart.Model, $"TextBlock_BoxTitle{(DescriptionLayout == "Top" ? "_Block" : "")}");

            return new ClassType(this.FormDesignerPart.Model, $"TextBlock_TrnAttDesc{(DescriptionLayout == "Top" ? "_Block" : "")}");
        }

        // Walks up from the immediate parent and returns the nearest BaseGridNode. It returns null
        // after passing the root, so callers must handle a node that is not inside any grid.
        private BaseGridNode GetParentBaseGridNode()
        {
            BaseDesignerNode p = this.Parent;

            while (p != null)
            {
                var baseGrid = p as BaseGridNode;
                if (baseGrid != null) return baseGrid;

                p = p.Parent;
            }

            return null;
        }

        // Tells the designer whether to show a property. Some cases read the bag (AutoResize,
        // Visible, LeftText, RightText, Description). Others read this node's own Visible and
        // AllowRuntimeColumnSelection, its parent and grandparent types, and the root generator.
        // Any name without a case throws, so this switch must cover every
        // BaseDesignerNodeVisibleResolver on the class.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case nameof(AlternateText):
                    return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model);

                case nameof(Width):
                case nameof(Height):
                    // Width and Height are shown only when AutoResize in the bag is false,
                    // matching the property builders, which emit sizes only in that case.
                    return !propertyBag.GetPropertyValue<bool>(nameof(AutoResize));

                case nameof(Tooltip):
                    return propertyBag.GetPropertyValue<bool>(nameof(Visible));

                case nameof(NoSkip):
                    return this.Parent.GetType() != typeof(GridColumnsNode);

                case nameof(RightText):
                case nameof(LeftText):
                    // These use this node's own Visible, not the bag value that Tooltip uses.
                    return this.Visible && this.Parent.GetType() != typeof(GridColumnsNode);

                case nameof(LeftTextTheme):
                    return this.Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>(nameof(LeftText))) && this.Parent.GetType() != typeof(GridColumnsNode);

                case nameof(RightTextTheme):
                    return this.Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>(nameof(RightText))) && this.Parent.GetType() != typeof(GridColumnsNode);

                case nameof(DescriptionTheme):
                    return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>(nameof(Description))) && this.Parent.GetType() != typeof(GridColumnsNode);

                case nameof(Display):
                    {
                        // A missing or unresolvable reference yields null, so Display stays hidden
                        // until a BLOB attribute is chosen.
                        Jalnora.Genexus.Common.Objects.Attribute att = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        return att != null && att.Type == eDBType.BLOB;
                    }

                case nameof(ConditionalCellClasses):
                    return this.Parent is GridColumnsNode;

                case nameof(UseInExport):
                    if(this.Parent is GridColumnsNode)
                    {
                        // For a grid column, the grandparent is expected to be a GridNode. Its
                        // ShouldGenerateExport result decides whether UseInExport is shown.
                        return (this.Parent.Parent as GridNode).ShouldGenerateExport();
                    }
                    return false;

                case nameof(IncludeAggregation):
                    if (this.Parent is GridColumnsNode)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute att = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        return att != null && att.Type == eDBType.NUMERIC;
                    }
                    return false;

                case nameof(AllowRuntimeColumnSelection):
                    // The grid's switch must be on before the column-level switch is shown.
                    // SelectedByDefault additionally requires this column's own
                    // AllowRuntimeColumnSelection.
                    return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;

                case nameof(SelectedByDefault):
                    return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection;

                case nameof(ShowInExtraSmall):
                case nameof(ShowInSmall):
                case nameof(ShowInMedium):
                case nameof(ShowInLarge):
                    // The four breakpoint flags are editable only for grid columns under the
                    // responsive generator. Elsewhere they are hidden but still resolve their
                    // defaults.
                    return this.Parent is GridColumnsNode &&
                           (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;

                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        // A default (null) reference, an unresolvable reference, or a non-Attribute object all
        // return false. Only BITMAP attributes count as images here.
        private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
        {
            if (kbObjectReference != default)
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
                return attribute != null && attribute.Type == eDBType.BITMAP;
            }

            return false;
        }

        public string GenerateWebDescription
        {
            get
            {
                // The text block is named TextBlock_att_ followed by the internal name. A null
                // DescriptionTheme becomes an empty class string.
                return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock($"TextBlock_att_{this.InternalName}",
                    this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : String.Empty,
                    this.Description);
            }
        }

        // Builds the markup properties for a field outside a grid. Keys are added with
        // Dictionary.Add, which throws on a duplicate key, so GetControlInfoProperties must not
        // write any key that is added after it (AutoResize, title, alt, GxWidth, GxHeight,
        // PROP_BLOB_DISPLAY).
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();

            // The value sent is an array index. For example, the member that sorts first by
            // underlying value produces 0.
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

            ControlInfoNode ci;
            if ((ci = this.SelectSingleElement($"ControlInfo") as ControlInfoNode) != null)
            {
                // Since the grid cannot have dynamic control information, we cannot
                // have dynamic field controls either, so we don't need to remove
                // any of the attributes we are adding in here, since the Control Info 
                // node can only contain tooltips, CSS Classes, etc.
                ci.GetControlInfoProperties(properties);
            }

            properties.Add("AutoResize", this.AutoResize);
            if (!String.IsNullOrEmpty(this.Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }

            if (!String.IsNullOrEmpty(this.AlternateText))
            {
                properties.Add("alt", this.AlternateText);
            }

            // Explicit sizes are written only when AutoResize is off and the string is non-empty.
            // An empty default therefore leaves the size unset.
            if (!this.AutoResize)
            {
                if (!String.IsNullOrEmpty(this.Width))
                {
                    properties.Add("GxWidth", this.Width);
                }

                if (!String.IsNullOrEmpty(this.Height))
                {
                    properties.Add("GxHeight", this.Height);
                }
            }

            Jalnora.Genexus.Common.Objects.Attribute att = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            // The null-conditional check makes an unresolved attribute skip this step rather than
            // throw.
            if (att?.Type == eDBType.BLOB)
            {
                properties.Add("PROP_BLOB_DISPLAY", this.Display);
            }

            return properties;
        }

        // Builds the grid-column variant of the property set. It uses column-specific keys
        // (ColAutoResize, ColWidth) but plain Height, and adds GxFormat last. The same
        // duplicate-key rule applies: ControlInfo keys must not collide with any key added after
        // them.
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();

            properties.Add("ReturnOnClick", this.ReturnOnClick);

            if (this.ReturnOnClick)
            {
                // Sets a column read-only only when ReturnOnClick is on. Without ReturnOnClick the
                // key is absent, not false.
                properties.Add("ColReadOnly", true);
            }

            ControlInfoNode ci;
            if ((ci = this.SelectSingleElement($"ControlInfo") as ControlInfoNode) != null)
            {
                // Since the grid cannot have dynamic control information, we cannot
                // have dynamic field controls either, so we don't need to remove
                // any of the attributes we are adding in here, since the Control Info 
                // node can only contain tooltips, CSS Classes, etc.
                ci.GetControlInfoProperties(properties);
            }

            properties.Add("ColAutoResize", this.AutoResize);
            if (!String.IsNullOrEmpty(this.Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }

            if (!String.IsNullOrEmpty(this.AlternateText))
            {
                properties.Add("alt", this.AlternateText);
            }

            if (!this.AutoResize)
            {
                if (!String.IsNullOrEmpty(this.Width))
                {
                    properties.Add("ColWidth", this.Width);
                }

                if (!String.IsNullOrEmpty(this.Height))
                {
                    properties.Add("Height", this.Height);
                }
            }

            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

            Jalnora.Genexus.Common.Objects.Attribute att = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (att?.Type == eDBType.BLOB)
            {
                properties.Add("PROP_BLOB_DISPLAY", this.Display);
            }

            return properties;
        }

        // A grid column produces a single GridAttribute element. A section field produces up to
        // three pieces, in order: left text block, attribute, right text block, each text block
        // only when its text is non-empty. The webFormPart argument is not read.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> properties = GetPropertiesForGridAttribute();
                // The indexer is used instead of Add, so a ColumnClass already supplied by
                // ControlInfo is replaced instead of causing a throw. Sorting classes require both
                // an order on the column title and the server-side sorting setting.
                properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer));

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridAttribute(this.Attribute.GetName(this.FormDesignerPart.Model),
                    this.Theme != null ? this.Theme.ToString() : String.Empty,
                    this.Description, Visible, null, properties));
            }
            else
            {
                string attName = this.Attribute.GetName(this.FormDesignerPart.Model);
                Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();

                if (!String.IsNullOrEmpty(this.LeftText))
                {
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock($"{this.InternalName}_att_LeftText",
                        this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : String.Empty,
                        this.LeftText));
                }

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(attName,
                    this.Theme != null ? this.Theme.ToString() : String.Empty,
                null, properties));

                if (!String.IsNullOrEmpty(this.RightText))
                {
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock($"{this.InternalName}_att_RightText",
                        this.RightTextTheme != null ? this.RightTextTheme.ToString() : String.Empty,
                        this.RightText));
                }
            }

            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Chooses the responsive builder for grid columns or for section fields. As in
            // GetWebForm, the webFormPart argument is not read.
            if (this.Parent is GridColumnsNode)
            {
                return GetResponsiveWebFormGrid();
            }

            return GetResponsiveWebFormAttributesSection();
        }

        private string GetResponsiveWebFormAttributesSection()
        {
            Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();

            // Section-specific keys are added after the shared dictionary is built, so they
            // replace any value already present there.
            this.AppendAbstractSpecificProperties(properties);

            return WebLayoutHelper.Attribute(this.Attribute.GetName(this.FormDesignerPart.Model),
                this.Theme != null ? this.Theme.ToString() : String.Empty,
                this.Description, null, properties);
        }

        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            // labelPosition is set to None when there is no description, or when WebFormHelper
            // reports that the description is generated separately. In those cases the attribute
            // carries no label of its own.
            if (String.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
            {
                properties["labelPosition"] = "None";
            }
        }

        private string GetResponsiveWebFormGrid()
        {
            Dictionary<string, object> properties = GetPropertiesForGridAttribute();
            // Requires a GridNode ancestor, because its ColumnFiltersExistForColumn result is read
            // without a null check. The resulting classes combine the filter flag, the server-side
            // sorting flag and the four breakpoint flags.
            properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(
                this.GetParent<GridNode>().ColumnFiltersExistForColumn(this), ShouldGenerateOrderOnColumnTitle() && 
                this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
            // Assigned with the indexer, so the node's Visible value wins over any ColVisible
            // supplied by ControlInfo.
            properties["ColVisible"] = Visible;

            return WebLayoutHelper.SimpleGridAttribute(this.Attribute.GetName(this.FormDesignerPart.Model),
                this.Theme != null ? this.Theme.ToString() : String.Empty,
                this.Description, null, properties);
        }

        /// <summary>
        /// Gets a value that indicates whether there exists a filter in the detail section that corresponds to this attribute.
        /// </summary>
        internal bool DetailedSectionFilterExistsForAttribute()
        {
            // Scans every Variable element below the grid's FiltersNode, at any depth. It looks
            // for one based on this attribute's entity key whose effective display-in value is
            // DetailSection. The null-conditional chain yields null, and so false, when there is
            // no grid or no filters node.
            return (this.GetParent<BaseGridNode>()?
                       .GetChildByType<FiltersNode>()
                       ?.SelectElements(".//Variable")
                       .FirstOrDefault(v => ((v as VariableNode)?.BasedOn.ObjKey == this.Attribute.EntityKey
                                             && (v as VariableNode)?.GetEffectiveDisplayInValue() == Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.DetailSection)) != null);
        }

        /// <summary>
        /// Gets a value that indicates whether there exists a filter in a grid column that corresponds to this attribute.
        /// </summary>
        internal bool ColumnFilterExistsForAttribute()
        {
            // Same search as DetailedSectionFilterExistsForAttribute, but it matches filters shown
            // in the column header.
            return (this.GetParent<BaseGridNode>()?
                       .GetChildByType<FiltersNode>()
                       ?.SelectElements(".//Variable")
                       .FirstOrDefault(v => ((v as VariableNode)?.BasedOn.ObjKey == this.Attribute.EntityKey
                                             && (v as VariableNode)?.GetEffectiveDisplayInValue() == Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.ColumnHeader)) != null);
        }

        /// <summary>
        /// Gets a value that indicates whether there exists an order that corresponds to this attribute.
        /// </summary>
        internal bool OrderExistsForAttribute()
        {
            // Only direct SimpleOrderNode children of the grid's OrdersNode are checked, compared
            // by entity key. No grid or no orders node gives false.
            OrdersNode orderParentNode = this.GetParent<BaseGridNode>()?.GetChildByType<OrdersNode>();
            return (orderParentNode?.GetChildrenByType<SimpleOrderNode>().FirstOrDefault(s => s.Attribute.EntityKey == this.Attribute.EntityKey) != null);
        }

        /// <summary>
        /// Gets a value that indicates whether the sorting link should be generated on the column title.
        /// </summary>
        /// <remarks>
        /// It takes into account whether the grid supports multiple order and if there is an order defined for this attribute.
        /// </remarks>
        private bool ShouldGenerateOrderOnColumnTitle()
        {
            GridNode gridParent = this.GetParent<GridNode>();
            // Requires a GridNode ancestor (a plain BaseGridNode is not enough), ordering through
            // the user control, and an existing order for this attribute.
            return (gridParent != null && gridParent.ShouldGenerateOrderByUserControl() && OrderExistsForAttribute());
        }

        // Yields variables in a fixed order: grid key, is-visible, row selection, then selection
        // summary and aggregation. The last two are yielded only inside a BaseGridNode. Each
        // FormVariable's second argument is the matching VariableDef id on the class. Because this
        // is an iterator, nothing is evaluated until the sequence is enumerated.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            // A grid key is needed only when SelectedKey is set and NeedShowGridKey confirms that
            // this node is a grid attribute of a grid that generates a key.
            if (this.SelectedKey && this.NeedShowGridKey)
            {
                Jalnora.Genexus.Common.Variable gridKeyVariable = new Jalnora.Genexus.Common.Variable(varParts);
                gridKeyVariable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(gridKeyVariable, "GridKey");
            }

            // The boolean visibility variable exists only for visible columns of a GridNode with
            // runtime column selection that also generates grid settings.
            if (this.Visible && this.NeedsIsVisibleVariable())
            {
                Jalnora.Genexus.Common.Variable isVisibleVariable = new Jalnora.Genexus.Common.Variable(varParts);
                isVisibleVariable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(isVisibleVariable, "IsVisibleVariable");
            }

            if (this.GenerateRowSelectionVariable)
            {
                Jalnora.Genexus.Common.Variable rowSelectionVariable = new Jalnora.Genexus.Common.Variable(varParts);
                rowSelectionVariable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
            }

            var parentGrid = this.GetParent<BaseGridNode>();
            // Stops here outside a grid, because the remaining two variables depend on the grid's
            // summary and on aggregation settings.
            if (parentGrid == null)
                yield break;

            if (parentGrid.ContainsGridItemInSummary(this))
            {
                Jalnora.Genexus.Common.Variable selectionSummaryVariable = new Jalnora.Genexus.Common.Variable(varParts);
                selectionSummaryVariable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
            }

            if (this.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
            {
                // We need to generate the aggregation variable only if aggregation was configured for this attribute
                Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                // The aggregation variable copies scale and sign from the attribute. For example,
                // a signed attribute with 2 decimals yields a signed numeric variable with 2
                // decimals.
                Jalnora.Genexus.Common.Variable aggregationVariable = new Jalnora.Genexus.Common.Variable(varParts);
                aggregationVariable.Type = eDBType.NUMERIC;
                aggregationVariable.Decimals = attribute.Decimals;
                aggregationVariable.Signed = attribute.Signed;
                // When the attribute is based on a domain, the thousand-separator setting is taken
                // from the domain instead of from the attribute itself.
                if (attribute.DomainBasedOn != null)
                    Jalnora.Genexus.Common.Properties.ATT.SetThousandSeparator(aggregationVariable, Jalnora.Genexus.Common.Properties.ATT.GetThousandSeparator(attribute.DomainBasedOn));
                else
                    Jalnora.Genexus.Common.Properties.ATT.SetThousandSeparator(aggregationVariable, Jalnora.Genexus.Common.Properties.ATT.GetThousandSeparator(attribute));

                // Once we have turned on the thousand separator, it doesn't make sense to restrict the length, because it will not be enough to display it, 
                // so we increase it to the maximum value as a workaround.
                aggregationVariable.Length = this.Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");

                yield return new FormVariable(aggregationVariable, "AggregationVariable");
            }
        }

        #region Grid Column properties
        // The nearest AttributesNode is checked first, then a FiltersNode. With neither ancestor,
        // the layout is Left. Only the value Top changes the description classes in
        // GetDescriptionThemeDefaultValue.
        public string DescriptionLayout
        {
            get
            {
                IDescriptionsLayout layoutProvider = this.GetParentType<AttributesNode>();

                if (layoutProvider == null)
                {
                    layoutProvider = this.GetParentType<FiltersNode>();
                }

                return layoutProvider != null ? layoutProvider.DescriptionsLayout : "Left";
            }
        }

        // True only when a MultipleSelectionNode ancestor has a direct BaseGridNode child whose
        // GridAttributes contain this node. InternalValidateData turns this case into an error.
        private bool IsMultirowGridData
        {
            get
            {
                MultipleSelectionNode multipleSelection = this.GetParentType<MultipleSelectionNode>();
                if (multipleSelection != null)
                {
                    BaseGridNode grid = multipleSelection.GetChildByType<BaseGridNode>();
                    if (grid != null)
                    {
                        return grid.GridAttributes.Contains(this);
                    }
                }
                return false;
            }
        }

        // Requires both membership in the nearest grid's GridAttributes and that grid's
        // NeedGenerateGridKey flag. It is false outside a grid.
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
                if (parentGrid != null)
                {
                    bool containsAttribute = parentGrid.GridAttributes.Contains(this);
                    return containsAttribute && parentGrid.NeedGenerateGridKey;
                }
                return false;
            }
        }

        // Resolves the generated name of the variable declared with the GridKey id.
        public string GridKeyVariableName => GetVariableNameFromId("GridKey");

        public string AggregationVariableName => GetVariableNameFromId("AggregationVariable");
        // The stored IncludeAggregation takes effect only for grid columns based on a resolvable
        // NUMERIC attribute. A value left over after the attribute changes to a text type reports
        // None, so no aggregation variable is generated.
        public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            if (this.Parent is GridColumnsNode)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                if (att != null && att.Type == eDBType.NUMERIC)
                {
                    return this.IncludeAggregation;
                }
            }

            return IncludeAggregation_Enum.None;
        }

        public string GridRowSelectionVariableName => GetVariableNameFromId("RowSelectionVariable");

        public string SelectionSummaryVariableName => GetVariableNameFromId("SelectionSummaryVariable");

        // Returns a new grid property dictionary on each call. It carries no ColumnClass or
        // ColVisible, which only the form builders add.
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return this.GetPropertiesForGridAttribute();
        }

        // True for grid attributes of a grid that generates the new row selection, unless
        // EDBTypeHelper reports that the attribute's data type cannot be used for selection.
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
                if (parentGrid != null)
                {
                    if (parentGrid.GridAttributes.Contains(this) && parentGrid.ShouldGenerateNewRowSelection())
                    {
                        return !EDBTypeHelper.IsSelectionUnsupportedDataType(this.Attribute, this.FormDesignerPart.Model);
                    }
                }
                return false;
            }
        }

        // Requires a GridNode ancestor that allows runtime column selection and also generates
        // grid settings.
        private bool NeedsIsVisibleVariable()
        {
            GridNode parentGrid = this.GetParent<GridNode>();
            if (parentGrid != null)
            {
                if ((parentGrid).AllowRuntimeColumnSelection)
                {
                    return (parentGrid.ShouldGenerateGridSettings());
                }
            }
            return false;
        }
        #endregion

        #region IGridAttributeNode implementation
        public bool IsSelectedKey()
        {
            return SelectedKey;
        }

        public string GetColumnFiltersSectionControlName()
        {
            // Resolves the control declared with the ColumnsFilterSection id.
            return this.GetControlNameFromId("ColumnsFilterSection");
        }

        // Writes a single line that assigns the column header class. The responsive branch passes
        // the column-title order flag on its own, while the other branch also requires the
        // server-side sorting setting.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string attName = this.Attribute.GetName(this.FormDesignerPart.Model);
            List<string> cssClasses;
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                cssClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnFiltersExistForColumn(this), this.ShouldGenerateOrderOnColumnTitle(),
                    ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            else
            {
                cssClasses = this.ShouldGenerateOrderOnColumnTitle() ?
                             WebLayoutHelper.GetHTMLColumnClasses(true && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer) :
                             WebLayoutHelper.GetHTMLColumnClasses(false);
            }
            // Class names are prefixed with ThemeClass: and joined with a space literal. For
            // example, classes A and B, on an attribute named Att, give the line
            // Att.ColumnHeaderClass = ThemeClass:A + !" " + ThemeClass:B.
            string cssClassesStr = String.Join(" + !\" \" + ", cssClasses.Select(s => $"ThemeClass:{s}").ToArray());
            sb.AppendLine($"{attName}.ColumnHeaderClass = {cssClassesStr}");
        }

        // Writes the code that assigns the cell's ColumnClass. The base classes are computed as in
        // AppendColumnHeaderInitialization. With conditional classes, a Do Case block is written;
        // otherwise a single assignment is written.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string attName = this.Attribute.GetName(this.FormDesignerPart.Model);

            List<string> cssClasses;
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                cssClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnFiltersExistForColumn(this), this.ShouldGenerateOrderOnColumnTitle(),
                    ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            else
            {
                cssClasses = this.ShouldGenerateOrderOnColumnTitle() ?
                             WebLayoutHelper.GetHTMLColumnClasses(true && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer) :
                             WebLayoutHelper.GetHTMLColumnClasses(false);
            }

            if (this.ConditionalCellClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty(this.ConditionalCellClasses.ConditionalClasses))
            {
                // The case branches use the base classes as they are before rowClass is added. For
                // example, with base C, a condition Qty > 10 with class Red, and rowClass R, that
                // case sets ThemeClass:C + !" " + ThemeClass:Red.
                string cssClassesStr = String.Join(" + !\" \" + ", cssClasses.Select(s => $"ThemeClass:{s}").ToArray());

                sb.AppendLine("Do Case");

                foreach (ConditionalThemeClass conditionalClass in this.ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine("Case " + conditionalClass.Condition);
                    sb.AppendLine($"{attName}.ColumnClass = {cssClassesStr} + !\" \" + ThemeClass:{conditionalClass.ClassName}");
                }

                sb.AppendLine("Otherwise");
                if (!String.IsNullOrEmpty(rowClass))
                {
                    // The list is extended only after the case lines are written, so in the
                    // example above only the Otherwise line gets ThemeClass:C + !" " +
                    // ThemeClass:R.
                    cssClasses.Add(rowClass);
                }

                string otherwiseCssClassesStr = String.Join(" + !\" \" + ", cssClasses.Select(s => $"ThemeClass:{s}").ToArray());
                sb.AppendLine($"{attName}.ColumnClass = {otherwiseCssClassesStr}");
                sb.AppendLine("EndCase");
            }
            else
            {
                // Without conditional classes, a non-empty rowClass is appended to the base
                // classes in the single assignment.
                if (!String.IsNullOrEmpty(rowClass))
                {
                    cssClasses.Add(rowClass);
                }

                string cssClassesStr = String.Join(" + !\" \" + ", cssClasses.Select(s => $"ThemeClass:{s}").ToArray());
                sb.AppendLine($"{attName}.ColumnClass = {cssClassesStr}");
            }
        }
        #endregion

        // Grid columns emit nothing here. Hidden nodes inside a FreeStyleGridNode are skipped
        // here, because AppendFreeStyleRefreshCode writes their hide line whenever Visible is
        // false.
        public void AppendInitializationCode(StringBuilder sb)
        {
            if (this.Parent is GridColumnsNode)
            {
                return;
            }

            if (!Visible && !this.IsInsideParentType<FreeStyleGridNode>())
            {
                HideAttribute(sb);
            }
        }

        public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
            if (!Visible)
            {
                HideAttribute(sb);
            }
        }

        // Writes one line setting Visible = False. QCommerce forms hide the attribute itself.
        // Other generators hide the attribute when WebFormHelper.ShouldHideItem agrees, and
        // otherwise hide the TableContainer control that wraps the node.
        private void HideAttribute(StringBuilder sb)
        {
            switch ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator)
            {
                case WebFormGenerators_Enum.QCommerce:
                    sb.AppendLine($"{this.Attribute.GetName(this.FormDesignerPart.Model)}.Visible = False");
                    break;
                default:
                    if (WebFormHelper.ShouldHideItem(this))
                        sb.AppendLine($"{this.Attribute.GetName(this.FormDesignerPart.Model)}.Visible = False");
                    else
                        sb.AppendLine($"{this.GetTableContainerControlName()}.Visible = False");
                    break;
            }
        }

        public Jalnora.Genexus.Common.eDBType DataType
        {
            get
            {
                // The resolved object is dereferenced directly, so Attribute must resolve to an
                // Attribute whenever this is read.
                return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
        }

        public Jalnora.Genexus.Common.ITypedObject TypeInfo
        {
            get { return GetAttribute(); }
        }

        // Returns the attribute's name, resolved on each read. EffectiveVarAttName returns the
        // same value.
        public string ValueExpression
        {
            get
            {
                return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
            }
        }

        public string EffectiveVarAttName
        {
            get { return this.ValueExpression; }
        }

        public bool Required
        {
            // Attribute nodes report false here regardless of the attribute's own settings.
            get { return false; }
        }

        public bool ForceGenerateSeparateDescription
        {
            // Compares class names as strings, so choosing any class other than the computed
            // default returns true. This reads DescriptionTheme.ToString() directly, so the
            // property must not be null when this is read.
            get { return DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString(); }
        }

        public bool IsVariableControl { get { return true; } }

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
            // Null becomes an empty string, so callers can concatenate the result directly.
            return this.DescriptionTheme == null ? String.Empty : this.DescriptionTheme.ToString();
        }

        public string GetTableContainerControlName()
        {
            // Resolves the TableContainer control, which HideAttribute hides when ShouldHideItem
            // declines to hide the attribute.
            return this.GetControlNameFromId("TableContainer");
        }

        public string GetLabelControlName()
        {
            return this.GetControlNameFromId("Label");
        }

        public string GetLeftTextControlName()
        {
            return this.GetControlNameFromId("LeftText");
        }

        public string GetRightTextControlName()
        {
            return this.GetControlNameFromId("RightText");
        }

        // The LeftTextTheme getter never returns null, so the helper always receives a ClassType.
        public string GetLeftTextTheme()
        {
            return CommonHelpers.GetLeftTextClasses(this.LeftTextTheme);
        }

        public string GetRightTextTheme()
        {
            return CommonHelpers.GetRightTextClasses(this.RightTextTheme);
        }

        public string[] GetAvailableClasses()
        {
            // Splits the comma-separated AvailableConditionalClasses setting and trims each entry.
            // For example, "Red, Green" gives Red and Green, and an empty setting gives a single
            // empty entry.
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
        }

        public void AppendAssignmentValueCode(StringBuilder sb) { }

        public bool GetHasRunTimeColumnSelection()
        {
            return this.AllowRuntimeColumnSelection;
        }

        public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
        {
        }

        public override int GetHelpPageId()
        {
            // Grid columns and section fields return different help page ids.
            if (this.Parent is GridColumnsNode)
                return 20007;
            return 19988;
        }

        string IGridItem.InternalName => this.InternalName;
        // Like FieldName and GetTypeInfo, this resolves the attribute on each call and needs a
        // resolvable reference.
        public string CompleteName => this.GetAttribute().Name;
        public string FieldName => this.GetAttribute().Name;        
        public bool IsVariable => false;
        public Jalnora.Genexus.Common.ITypedObject GetTypeInfo() => GetAttribute();
    }

#pragma warning restore IDE1006
}

/*
 * Models one knowledge-base attribute placed on a generated web panel, either as a grid column
 * (its parent is a GridColumnsNode) or inside an attributes or filters section. Each typed
 * property reads and writes the node's property bag by name. GetDefaultValue and IsVisibleProperty
 * answer the resolver attributes on those properties, mostly by looking at the parent chain and at
 * the type of the referenced attribute. During generation, GetWebForm or GetAbstractWebForm turns
 * the same property dictionaries into grid or section markup, and GetVariables yields the form
 * variables registered by the VariableDef attributes. The Append* methods write procedural code
 * that sets column classes and hides invisible attributes.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Common.Diagnostics;
using Artech.Common.FindXRefs;
using Artech.Common.Framework.IO;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Language;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Queries;
using Artech.Common.Resolvers;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Syntax;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ConditionalClases;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Enums;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Attrib

    // The ControlDef and VariableDef attributes register ids such as "GridKey" or
    // "TableContainer", each with a name template containing {InternalName}. The members below
    // resolve names by those ids through GetVariableNameFromId and GetControlNameFromId, so
    // renaming an id here breaks every lookup that uses the old string. The two IconDef entries
    // supply the alternate icons that ImageName can pick through IconHelper.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required", InternalNameReadonly = true, InternalNameVisible = true)]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [ControlDef("Label", ControlType_Enum.ControlAndVariable, ControlVisibilityType_Enum.DoNotDeclareInDisplayMode, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.ControlAndVariable, ControlVisibilityType_Enum.DoNotDeclareInDisplayMode, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.ControlAndVariable, ControlVisibilityType_Enum.DoNotDeclareInDisplayMode, "{InternalName}_var_RightText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.ControlAndVariable, ControlVisibilityType_Enum.DoNotDeclareInDisplayMode, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.ControlAndVariable, ControlVisibilityType_Enum.DoNotDeclareInDisplayMode, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.ControlAndVariable, ControlVisibilityType_Enum.DoNotDeclareInDisplayMode, "Table_Container_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.ControlAndVariable, ControlVisibilityType_Enum.DoNotDeclareInDisplayMode, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.DoNotDeclareInDisplayMode, "GridKey_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.DoNotDeclareInDisplayMode, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.DoNotDeclareInDisplayMode, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.DoNotDeclareInDisplayMode, "SelectionSummary_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.DoNotDeclareInDisplayMode, "IsVisible_{InternalName}", true)]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem
    {
        #region Properties

        // Reacts only to a change of the "Attribute" property and ignores every other name. It
        // takes the name of the attribute the property now references as the candidate internal
        // name and asks the designer part to assign it, so the node's internal name, and every
        // control or variable name derived from it, follows the chosen attribute.
        public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
        {
            if (e.Name == "Attribute")
            {
                string oldName = Attribute.GetName(FormDesignerPart.Model);
                CandidateInternalName = oldName;
                FormDesignerPart.SetNewInternalName(this);
            }
        }

        // The icon is built from the Visible and NoSkip flags. Inside a grid's column collection
        // NoSkip is passed as false because IsVisibleProperty hides NoSkip there, so a stale
        // NoSkip value cannot change the icon of a grid column.
        public override string ImageName
        {
            get
            {
                if (this.Parent is GridColumnsNode)
                {
                    return IconHelper.GetIconNameFromProperties(true, this.Visible, false, false);
                }

                return IconHelper.GetIconNameFromProperties(true, this.Visible, this.NoSkip, false);
            }
        }

        // When no attribute is referenced yet, the caption comes from the base class; otherwise it
        // is the referenced attribute's name.
        public override string InternalCaption
        {
            get
            {
                if (Attribute == null)
                {
                    return base.InternalCaption;
                }

                return Attribute.GetName(FormDesignerPart.Model);
            }
        }
        // Commands are offered only when the node sits somewhere under a BaseGridNode. Each "add"
        // command appears only while its target does not yet exist. The order command is withheld
        // when ShouldGenerateOrderOnColumnTitle is already true, which needs an order for this
        // attribute to exist. The filter commands check filters shown in the detailed section and
        // in the grid header separately. Because this is an iterator, the checks run only as the
        // caller enumerates.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {

            if (IsInsideParentType<BaseGridNode>())
            {
                if (!ShouldGenerateOrderOnColumnTitle())
                    yield return new AddOrderFromAttributeCommand();

                if (!DetailedSectionFilterExistsForAttribute())
                {
                    yield return new AddFilterFromAttributeCommand();
                }

                if (!ColumnFilterExistsForAttribute())
                {
                    yield return new AddColumnFilterFromAttributeCommand();
                }
            }
        }

        // Resolves the reference against the designer part's model. The "as" cast yields null when
        // the referenced object is not an attribute, so callers that dereference the result depend
        // on the reference pointing at an attribute.
        public Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
        {
            return this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
        }

        // A required reference to exactly one attribute: the settings forbid "none" and a missing
        // object. Most generation code below calls GetName or GetKBObject on it without a null
        // check.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute),
            AllowMissingObject = false,
            AllowNone = false)]
        public KBObjectReference Attribute
        {
            get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
            set { this.SetPropertyValue("Attribute", value); }
        }

        // When not set explicitly, the "Description" case of GetDefaultValue supplies the value,
        // either from the attribute or from the internal name.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string Description
        {
            get { return this.GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }

        // Defaults to true. Besides the icon, it decides whether HideAttribute code is emitted,
        // whether an IsVisible variable is declared, and whether Tooltip, LeftText and RightText
        // are shown in the property grid.
        [DefaultValue(true)]
        [Category("Form")]
        [NodePropertyDefinition]
        public bool Visible
        {
            get { return this.GetPropertyValue<bool>("Visible"); }
            set { this.SetPropertyValue("Visible", value); }
        }

        // Hidden, and ignored for the icon, when the node is a grid column.
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool NoSkip
        {
            get { return this.GetPropertyValue<bool>("NoSkip"); }
            set { this.SetPropertyValue("NoSkip", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string Tooltip
        {
            get { return this.GetPropertyValue<string>("Tooltip"); }
            set { this.SetPropertyValue("Tooltip", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string LeftText
        {
            get { return this.GetPropertyValue<string>("LeftText"); }
            set { this.SetPropertyValue("LeftText", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string RightText
        {
            get { return this.GetPropertyValue<string>("RightText"); }
            set { this.SetPropertyValue("RightText", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition]
        public Format_Enum Format
        {
            get { return this.GetPropertyValue<Format_Enum>("Format"); }
            set { this.SetPropertyValue("Format", value); }
        }

        // Shown and defaulted only when the referenced attribute is of BITMAP type; it becomes the
        // "alt" entry of the generated control.
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Attribute")]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string AlternateText
        {
            get { return this.GetPropertyValue<string>("AlternateText"); }
            set { this.SetPropertyValue("AlternateText", value); }
        }

        // Shown only for grid columns; AppendConditionalCellClassCode turns each condition and
        // class pair into a Case branch.
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ConditionalThemeClasses ConditionalCellClasses
        {
            get { return this.GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
            set { this.SetPropertyValue("ConditionalCellClasses", value); }
        }

        // Shown only for numeric grid columns; GetEffectiveIncludeAggregation applies the same
        // filter, so a value left on any other node behaves as NONE.
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public IncludeAggregation_Enum IncludeAggregation
        {
            get { return this.GetPropertyValue<IncludeAggregation_Enum>("IncludeAggregation"); }
            set { this.SetPropertyValue("IncludeAggregation", value); }
        }

        [Category("Behaviour")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool ReturnOnClick
        {
            get { return this.GetPropertyValue<bool>("ReturnOnClick"); }
            set { this.SetPropertyValue("ReturnOnClick", value); }
        }

        // The default is true only when the attribute belongs to the primary key of the root level
        // of the grid's base transaction; see the "SelectedKey" case of GetDefaultValue.
        [Category("Behaviour")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Description("Include In Selection Key")]
        [NodePropertyDefinition]
        public bool SelectedKey
        {
            get { return this.GetPropertyValue<bool>("SelectedKey"); }
            set { this.SetPropertyValue("SelectedKey", value); }
        }

        // Shown only when the owning GridNode allows runtime column selection;
        // GetHasRunTimeColumnSelection returns this flag.
        [Category("Behaviour")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        public bool AllowRuntimeColumnSelection
        {
            get { return this.GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            set { this.SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        // Shown only when both the grid and this column allow runtime column selection.
        [Category("Behaviour")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
        [DefaultValue(true)]
        public bool SelectedByDefault
        {
            get { return this.GetPropertyValue<bool>("SelectedByDefault"); }
            set { this.SetPropertyValue("SelectedByDefault", value); }
        }

        // Shown only for grid columns whose GridNode generates an export.
        [Category("Behaviour")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        public bool UseInExport
        {
            get { return this.GetPropertyValue<bool>("UseInExport"); }
            set { this.SetPropertyValue("UseInExport", value); }
        }

        // The getter goes through GetClassType rather than GetPropertyValue. The default class
        // name depends on where the node sits; see the "Theme" case of GetDefaultValue.
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Attribute)]
        [Category("Appearance")]
        [Description("Class")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { this.SetPropertyValue("Theme", value); }
        }

        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Text)]
        [Category("Appearance")]
        [Description("Description Class")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType DescriptionTheme
        {
            // May return null; the generation code turns a null theme into an empty class string.
            get { return (ClassType)GetClassType(this, "DescriptionTheme"); }
            set { this.SetPropertyValue("DescriptionTheme", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Attribute")]
        [DefaultValue(ATT.Display_Enum.DISPLAY_ECHO)]
        public ATT.Display_Enum Display
        {
            get { return this.GetPropertyValue<ATT.Display_Enum>("Display"); }
            set { this.SetPropertyValue("Display", value); }
        }

        // Shown only when the node is visible, has a left text and is not a grid column.
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Text)]
        [Category("Appearance")]
        [Description("Left Text Class")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("LeftText")]
        public ClassType LeftTextTheme
        {
            get
            {
                // Unlike Theme and DescriptionTheme, a null class is replaced by an empty
                // ClassType, so callers such as GetLeftTextTheme never see null.
                ClassType result = (ClassType)GetClassType(this, "LeftTextTheme");
                return result == null ? new ClassType(FormDesignerPart.Model, string.Empty) : result;
            }
            set { this.SetPropertyValue("LeftTextTheme", value); }
        }

        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Text)]
        [Category("Appearance")]
        [Description("Right Text Class")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("RightText")]
        public ClassType RightTextTheme
        {
            get
            {
                // Same null substitution as LeftTextTheme.
                ClassType result = (ClassType)GetClassType(this, "RightTextTheme");
                return result == null ? new ClassType(FormDesignerPart.Model, string.Empty) : result;
            }
            set { this.SetPropertyValue("RightTextTheme", value); }
        }

        // Defaults to the referenced attribute's own AutoResize property, or to true when no
        // attribute is set. When true, Width and Height are hidden and left out of the generated
        // properties.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public bool AutoResize
        {
            get { return this.GetPropertyValue<bool>("AutoResize"); }
            set { this.SetPropertyValue("AutoResize", value); }
        }

        // Validated as a measure. Its default is the attribute's GxWidth for section attributes
        // and an empty string for grid columns.
        [Category("Appearance")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public string Width
        {
            get { return this.GetPropertyValue<string>("Width"); }
            set { this.SetPropertyValue("Width", value); }
        }

        // Same rules as Width, with GxHeight as the attribute property it defaults from.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public string Height
        {
            get { return this.GetPropertyValue<string>("Height"); }
            set { this.SetPropertyValue("Height", value); }
        }

        #region Responsive Design


        // The four breakpoint flags are shown only for grid columns under the Responsive
        // generator. Their defaults cascade: Large defaults to true, Medium to Large and Small to
        // Medium. If only ShowInLarge is set to false, Medium and Small also resolve to false.
        // ExtraSmall has its own rule in GetDefaultValue.
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            get { return this.GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { this.SetPropertyValue("ShowInExtraSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        public bool ShowInSmall
        {
            get { return this.GetPropertyValue<bool>("ShowInSmall"); }
            set { this.SetPropertyValue("ShowInSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        public bool ShowInMedium
        {
            get { return this.GetPropertyValue<bool>("ShowInMedium"); }
            set { this.SetPropertyValue("ShowInMedium", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        public bool ShowInLarge
        {
            get { return this.GetPropertyValue<bool>("ShowInLarge"); }
            set { this.SetPropertyValue("ShowInLarge", value); }
        }

        #endregion

        #endregion Properties

        #region Public methods
        // Rejects an attribute that is a column of the grid placed directly under a
        // MultipleSelectionNode ancestor. It reports one positioned error and fails validation;
        // every other placement passes.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (IsMultirowGridData)
            {
                output.Add(new OutputError(Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        // Supplies defaults for the properties marked with a default-value resolver. Returning
        // true means the out value is the default; returning false means no default. Only the
        // Theme, AlternateText and text-theme cases can return false. A property name without a
        // case throws, so a new default-value resolver on a property needs a matching case here.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Theme":
                    {
                        // The parent check compares the exact runtime type, so a subclass of
                        // GridColumnsNode falls through to the other branches, unlike the "is"
                        // tests used elsewhere. A grid column with no attribute gets no default
                        // theme, and the method returns false.
                        value = null;
                        if (this.Parent.GetType() == typeof(GridColumnsNode))
                        {
                            if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                            {
                                // Image attributes in a grid get "Attribute_Image_Grid" and every
                                // other type gets "Attribute_Grid". GetAttribute is dereferenced
                                // here, so the reference must resolve to an attribute.
                                if (GetAttribute().Type == eDBType.BITMAP)
                                    value = new ClassType(FormDesignerPart.Model, "Attribute_Image_Grid");
                                else
                                    value = new ClassType(FormDesignerPart.Model, "Attribute_Grid");
                            }
                        }
                        else if (this.IsInsideParentType<FiltersNode>())
                        {
                            value = new ClassType(FormDesignerPart.Model, "Attribute_Filter");
                        }
                        else
                        {
                            // Outside grid columns and filters, an attributes section whose parent
                            // is a grid or a multiple-selection node uses the box class. Any other
                            // placement, including one with no AttributesNode ancestor, uses the
                            // transaction class.
                            AttributesNode attNode = this.GetParent<AttributesNode>();
                            if (attNode != null && (attNode.Parent is BaseGridNode || attNode.Parent is MultipleSelectionNode))
                                value = new ClassType(FormDesignerPart.Model, "Attribute_Box");
                            else
                                value = new ClassType(FormDesignerPart.Model, "Attribute_Trn");
                        }
                        return value != null;
                    }
                case "Description":
                    // With no attribute yet, the description is derived from the internal name
                    // through the pluralizer. Otherwise DescriptionHelper builds it from the
                    // designer settings and the attribute. The last argument is true unless the
                    // parent is exactly a GridColumnsNode.
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
                    {
                        value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
                    }
                    else
                    {
                        Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
                        value = DescriptionHelper.GetSingleAttributeDescription(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>(), attribute, this.Parent.GetType() != typeof(GridColumnsNode));
                    }
                    return true;
                case "AlternateText":
                    // The alternate text defaults to the node's description, but only for bitmap
                    // attributes; otherwise the value stays null and false is returned.
                    value = null;
                    if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), FormDesignerPart.Model))
                    {
                        value = properties.GetPropertyValue<string>("description");
                    }
                    return value != null;
                case "SelectedKey":
                    {
                        // The result is always reported as a default, false unless the checks
                        // below prove key membership. The node must be one of the grid attributes
                        // of its nearest BaseGridNode, and that grid must have a base transaction.
                        value = false;
                        BaseGridNode gridNode = this.GetParent<BaseGridNode>();
                        if (gridNode != null && gridNode.GridAttributes.Contains(this) && gridNode.BaseTrn != null)
                        {
                            Transaction baseTrn = gridNode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
                            // The match is by name against the primary key of the root level only,
                            // so a key attribute of a nested level leaves the default false.
                            TransactionAttribute keyAttribute = ((TransactionLevel)baseTrn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name);
                            if (keyAttribute != null)
                            {
                                value = true;
                            }
                        }
                        return true;
                    }
                case "Width":
                case "Height":
                    // Grid columns always get an empty string. Section attributes copy the
                    // attribute's GxWidth or GxHeight, so "Height" reads "GxHeight".
                    value = "";
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
                        if (attribute != null && !(this.Parent is GridColumnsNode))
                        {
                            value = attribute.GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
                        }
                    }
                    return true;
                case "DescriptionTheme":
                    value = GetDescriptionThemeDefaultValue();
                    return true;
                case "AutoResize":
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
                        value = true;
                    else
                        value = GetAttribute().GetPropertyValue<bool>("AutoResize");
                    return true;
                // Under a grid with a base transaction, the column shows on extra-small screens by
                // default only when the attribute is marked as a description attribute in that
                // transaction. Without such a grid, only the first child of the parent defaults to
                // true, so the leading column stays visible on the smallest screens.
                case "ShowInExtraSmall":
                    {
                        BaseGridNode baseGridNode = GetParentBaseGridNode();
                        if (baseGridNode != null && baseGridNode.BaseTrn != null)
                        {
                            Transaction baseTrn = baseGridNode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
                            IEnumerable<TransactionAttribute> trnAttributes = baseTrn.Structure.GetAttributes().Where(tAtt => tAtt.Name == Attribute.GetName(FormDesignerPart.Model));
                            value = trnAttributes != null && trnAttributes.Count() > 0 && trnAttributes.First().IsDescriptionAttribute;
                        }
                        else
                        {
                            value = (object)((IEnumerable<BaseDesignerNode>)((BaseDesignerNode)this.Parent).Children).First() == this;
                        }
                        return true;
                    }
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                // The Responsive generator uses "SideLabel" for both side texts; other generators
                // use the left- or right-specific text block class. The value is never null here,
                // so true is returned.
                case "LeftTextTheme":
                    if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
                        value = new ClassType(FormDesignerPart.Model, "SideLabel");
                    else
                        value = new ClassType(FormDesignerPart.Model, "TextBlock_LeftText");
                    return value != null;
                case "RightTextTheme":
                    if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
                        value = new ClassType(FormDesignerPart.Model, "SideLabel");
                    else
                        value = new ClassType(FormDesignerPart.Model, "TextBlock_RightText");
                    return value != null;
                // The exception message carries the property name and the node path, which locates
                // the node that has the missing resolver.
                default:
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
        }

        // The Responsive generator always uses "Label". Otherwise the base name depends on
        // placement, and "_Block" is appended when DescriptionLayout is "Top". A filter with the
        // "Top" layout gets "TextBlock_FilterDesc_Block"; a plain transaction attribute with the
        // "Left" layout gets "TextBlock_TrnAttDesc". ForceGenerateSeparateDescription compares
        // against this same value.
        private ClassType GetDescriptionThemeDefaultValue()
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
                return new ClassType(FormDesignerPart.Model, "Label");

            if (this.IsInsideParentType<FiltersNode>())
                return new ClassType(FormDesignerPart.Model, String.Format("TextBlock_FilterDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));

            AttributesNode attNode = this.GetParent<AttributesNode>();

            if (attNode != null && (attNode.Parent is BaseGridNode || attNode.Parent is MultipleSelectionNode))
                return new ClassType(FormDesignerPart.Model, String.Format("TextBlock_BoxTitle{0}", DescriptionLayout == "Top" ? "_Block" : ""));
            return new ClassType(FormDesignerPart.Model, String.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
        }

        /// <summary>
        /// Walks up the Parent chain, starting from the current instance, until a parent whose type is a BaseGridNode is found.
        /// </summary>
        /// <returns></returns>
        private BaseGridNode GetParentBaseGridNode()
        {
            BaseDesignerNode baseParentNode = (BaseDesignerNode)this.Parent;
            while (baseParentNode != null)
            {
                if (baseParentNode is BaseGridNode)
                    return (BaseGridNode)baseParentNode;
                else
                    baseParentNode = (BaseDesignerNode)baseParentNode.Parent;
            }
            // Reached when no ancestor is a grid; the "ShowInExtraSmall" default then falls back
            // to the first-child rule.
            return null;
        }

        // Answers the visible-resolver attributes: it decides whether a property is shown in the
        // property grid for the current placement. Some cases read the values in propertyBag and
        // others read this node's own properties. An unknown name throws, as in GetDefaultValue.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "NoSkip":
                    return this.Parent.GetType() != typeof(GridColumnsNode);
                case "LeftText":
                    return this.Visible && this.Parent.GetType() != typeof(GridColumnsNode);
                case "RightText":
                    return this.Visible && this.Parent.GetType() != typeof(GridColumnsNode);
                case "LeftTextTheme":
                    return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "RightTextTheme":
                    return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "DescriptionTheme":
                    // The description class is shown only when a description exists and the node
                    // is not a grid column.
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "AlternateText":
                    return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), FormDesignerPart.Model);
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    return this.Parent is GridColumnsNode && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
                case "ConditionalCellClasses":
                    return this.Parent is GridColumnsNode;
                case "IncludeAggregation":
                    if (this.Parent is GridColumnsNode)
                    {
                        // Null-conditional access makes a missing reference or a non-attribute
                        // object compare unequal to NUMERIC, so the property is hidden instead of
                        // failing.
                        var att = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        return att?.Type == eDBType.NUMERIC;
                    }
                    else
                        return false;
                case "UseInExport":
                    // The column collection's parent is read as the owning GridNode; export,
                    // runtime selection and default selection all follow that grid's settings.
                    return Parent is GridColumnsNode && (((BaseDesignerNode)Parent).Parent as GridNode).ShouldGenerateExport();
                case "AllowRuntimeColumnSelection":
                    return this.Parent is GridColumnsNode && (((BaseDesignerNode)Parent).Parent as GridNode).AllowRuntimeColumnSelection;
                case "SelectedByDefault":
                    return (this.Parent is GridColumnsNode) && (((BaseDesignerNode)Parent).Parent as GridNode).AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection;
                case "Height":
                case "Width":
                    // Width and Height are editable only while AutoResize is false, the same
                    // condition under which they are written into the generated properties.
                    return !(propertyBag.GetPropertyValue<bool>("AutoResize"));
                case "Display":

                    Jalnora.Architecture.Common.Objects.KBObjectReference p = Attribute;
                    Jalnora.Genexus.Common.Objects.Attribute att2 = p != null ? p.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute : null;
                    // The display mode matters only for BLOB attributes, and the generators add
                    // "PROP_BLOB_DISPLAY" under the same test.
                    return att2?.Type == eDBType.BLOB;
                default:
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        // Returns true only for a non-null reference that resolves to an attribute of BITMAP type;
        // any other input yields false.
        private bool IsImageAttribute(KBObjectReference kbObjectReference, Jalnora.Architecture.Common.Objects.KBModel model)
        {
            if (kbObjectReference != null)
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
                if (attribute != null)
                {
                    return attribute.Type == eDBType.BITMAP;
                }
            }
            return false;
        }

        #endregion Public methods

        #region Generate webForm

        // Emits a text block named "TextBlock_att_" plus the internal name; a null
        // DescriptionTheme produces an empty class.
        public string GenerateWebDescription
        {
            get
            {
                return WebForm.TextBlock(String.Format("TextBlock_att_{0}", this.InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description);
            }
        }

        // Collects the control properties of an attribute placed in a section, keyed by the names
        // the form writer expects. Keys are added with Dictionary.Add, which throws on a duplicate
        // key, so whatever the ControlInfo child contributes must not reuse a key added after it.
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> dictionaryProperties = new Dictionary<string, object>();
            // GxFormat is the position of Format within Enum.GetValues, which orders values by
            // their underlying number; for a Format whose value is the third lowest, GxFormat is
            // 2.
            dictionaryProperties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

            ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
            {
                controlInfoNode.GetControlInfoProperties(dictionaryProperties);
            }

            dictionaryProperties.Add("AutoResize", AutoResize);

            if (!string.IsNullOrEmpty(Tooltip))
            {
                // Quotes in the tooltip are processed by WebLayoutHelper before the text becomes
                // the "title" property.
                dictionaryProperties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }

            if (!string.IsNullOrEmpty(this.AlternateText))
            {
                dictionaryProperties.Add("alt", AlternateText);
            }

            // An explicit size is written only when AutoResize is off and the value is non-empty,
            // so a blank Width or Height leaves sizing to the control.
            if (AutoResize == false)
            {
                if (!string.IsNullOrEmpty(Width))
                {
                    dictionaryProperties.Add("GxWidth", Width);
                }
                if (!string.IsNullOrEmpty(Height))
                {
                    dictionaryProperties.Add("GxHeight", Height);
                }
            }

            Jalnora.Genexus.Common.Objects.Attribute att = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (att?.Type == eDBType.BLOB)
            {
                dictionaryProperties.Add("PROP_BLOB_DISPLAY", this.Display);
            }

            return dictionaryProperties;
        }

        // The grid-column counterpart of the section dictionary. It uses column-specific keys
        // (ColAutoResize, ColWidth) but a plain "Height" key, and it adds GxFormat after the
        // ControlInfo properties instead of before them.
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> dictionaryProperties = new Dictionary<string, object>();
            dictionaryProperties.Add("ReturnOnClick", ReturnOnClick);
            // A column that returns on click is also written as read-only.
            if (this.ReturnOnClick)
            {
                dictionaryProperties.Add("ColReadOnly", true);
            }
            ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
            {
                controlInfoNode.GetControlInfoProperties(dictionaryProperties);
            }
            dictionaryProperties.Add("ColAutoResize", AutoResize);
            if (!string.IsNullOrEmpty(Tooltip))
            {
                dictionaryProperties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }

            if (!string.IsNullOrEmpty(this.AlternateText))
            {
                dictionaryProperties.Add("alt", AlternateText);
            }
            if (AutoResize == false)
            {

                if (!string.IsNullOrEmpty(Width))
                {
                    dictionaryProperties.Add("ColWidth", Width);
                }
                if (!string.IsNullOrEmpty(Height))
                {
                    dictionaryProperties.Add("Height", Height);
                }
            }
            dictionaryProperties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

            Jalnora.Genexus.Common.Objects.Attribute att = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (att?.Type == eDBType.BLOB)
            {
                dictionaryProperties.Add("PROP_BLOB_DISPLAY", this.Display);
            }

            return dictionaryProperties;
        }

        // A grid column produces a single GridAttribute element, with ColumnClass set from the
        // HTML column classes; the sorting class applies only when an order is generated on the
        // column title and the settings ask for sorting on the server. Any other placement
        // produces the optional left text block, the attribute control and the optional right text
        // block, concatenated in that order.
        public string GetWebForm(WebFormPart webFormPart)
        {


            StringBuilder sb = new StringBuilder();
            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> dictionaryProperties = GetPropertiesForGridAttribute();
                dictionaryProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer));

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridAttribute(this.Attribute.GetName(FormDesignerPart.Model), Theme != null ? Theme.ToString() : string.Empty, Description, this.Visible, null, dictionaryProperties));
                return sb.ToString();
            }

            // The side text blocks are named from the internal name with "_att_LeftText" and
            // "_att_RightText", and each uses its own theme.
            string attributeName = this.Attribute.GetName(FormDesignerPart.Model);
            Dictionary<string, object> attributeProperties = GetPropertiesForAttributesSectionAttribute();

            if (!string.IsNullOrEmpty(this.LeftText))
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("{0}_att_LeftText", InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, this.LeftText));
            }

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(attributeName, Theme != null ? Theme.ToString() : string.Empty, null, attributeProperties));

            if (!string.IsNullOrEmpty(this.RightText))
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("{0}_att_RightText", InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, this.RightText));
            }

            return sb.ToString();
        }
        // The abstract layout uses the same grid or section split as GetWebForm, delegating to the
        // two responsive builders below.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is GridColumnsNode)
            {
                return GetResponsiveWebFormGrid();
            }

            return GetResponsiveWebFormAttributesSection();
        }

        private string GetResponsiveWebFormAttributesSection()
        {
            Dictionary<string, object> dictionaryProperties = GetPropertiesForAttributesSectionAttribute();
            // The abstract layout adds a label position on top of the section properties,
            // overwriting by indexer instead of Add.
            AppendAbstractSpecificProperties(dictionaryProperties);
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Attribute(this.Attribute.GetName(FormDesignerPart.Model), Theme != null ? Theme.ToString() : string.Empty, Description, null, dictionaryProperties);
        }

        // When the description is empty, or WebFormHelper emits it as a separate control, the
        // attribute's own label is set to "None" so no second caption appears next to the control.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
            {
                properties["labelPosition"] = "None";
            }
        }

        // The responsive column classes combine whether a column filter exists for this column,
        // the server-side sorting condition and the four breakpoint flags. ColVisible carries
        // Visible so a hidden column is still generated.
        private string GetResponsiveWebFormGrid()
        {
            Dictionary<string, object> dictionaryProperties = GetPropertiesForGridAttribute();
            dictionaryProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().ColumnFiltersExistForColumn(this),
                ShouldGenerateOrderOnColumnTitle() && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
            dictionaryProperties["ColVisible"] = Visible;

            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridAttribute(this.Attribute.GetName(FormDesignerPart.Model), Theme != null ? Theme.ToString() : string.Empty, Description, null, dictionaryProperties);
        }

        // Looks through every descendant Variable of the filters node of the nearest grid for a
        // filter based on this attribute whose effective placement is the detailed section. A
        // missing grid or filters node ends the null-conditional chain and gives false. The lambda
        // casts each element to VariableNode, so the ".//Variable" elements must be VariableNodes.
        internal bool DetailedSectionFilterExistsForAttribute()
        {
            var firstFilter = this.GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>()?.SelectElements(".//Variable").FirstOrDefault(v => (v as VariableNode).BasedOn.ObjKey == this.Attribute.EntityKey && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.DetailedSection);
            return firstFilter != null;
        }

        // Same search as DetailedSectionFilterExistsForAttribute, matching filters placed in the
        // grid header instead.
        internal bool ColumnFilterExistsForAttribute()
        {
            var firstFilter = this.GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>()?.SelectElements(".//Variable").FirstOrDefault(v => (v as VariableNode).BasedOn.ObjKey == this.Attribute.EntityKey && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.GridHeader);
            return firstFilter != null;
        }

        // Only direct SimpleOrderNode children of the grid's OrdersNode are checked, matched by
        // the entity key of their attribute.
        internal bool OrderExistsForAttribute()
        {
            var firstOrder = this.GetParent<BaseGridNode>()?.GetChildByType<OrdersNode>()?.GetChildrenByType<SimpleOrderNode>().FirstOrDefault(s => s.Attribute.EntityKey == this.Attribute.EntityKey);
            return firstOrder != null;
        }

        // True only when the nearest GridNode orders through its user control and an order on this
        // attribute exists; with any other grid, or none, there is no column-title ordering.
        private bool ShouldGenerateOrderOnColumnTitle()
        {
            var grid = this.GetParent<GridNode>();
            if (grid != null && grid.ShouldGenerateOrderByUserControl())
            {
                return OrderExistsForAttribute();
            }
            return false;
        }
        #endregion

        // Yields the form variables this node needs, each paired with one VariableDef id so its
        // name follows that template. The grid key, IsVisible and row-selection variables are
        // checked first. Then, if no BaseGridNode ancestor exists, enumeration stops before the
        // selection-summary and aggregation checks.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            // The grid key variable is based on the attribute itself and is needed only when the
            // attribute is part of the selection key and the grid generates a grid key.
            if (SelectedKey && NeedShowGridKey)
            {
                Variable varKey = new Variable(varParts)
                {
                    AttributeBasedOn = Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute
                };
                FormVariable fv = new FormVariable(varKey, "GridKey");
                yield return fv;
            }

            // A Boolean variable that holds the runtime visibility of a visible column, needed
            // only when the grid allows runtime column selection and generates grid settings.
            if (Visible && NeedsIsVisibleVariable())
            {
                Variable model = new Variable(varParts);
                model.Type = eDBType.BOOLEAN;
                FormVariable varIsVisible = new FormVariable(model, "IsVisibleVariable");
                yield return varIsVisible;
            }

            if (GenerateRowSelectionVariable)
            {
                Variable var = new Variable(varParts)
                {
                    AttributeBasedOn = Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute
                };
                FormVariable varAtt = new FormVariable(var, "RowSelectionVariable");
                yield return varAtt;
            }

            var gridNode = GetParent<BaseGridNode>();
            if (gridNode == null)
            {
                yield break;
            }

            if (gridNode.ContainsGridItemInSummary(this))
            {
                Variable varSelSummary = new Variable(varParts)
                {
                    AttributeBasedOn = Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute
                };
                FormVariable varAttSel = new FormVariable(varSelSummary, "SelectionSummaryVariable");
                yield return varAttSel;
            }

            // Only numeric grid columns with an aggregation produce this variable. It copies the
            // attribute's decimals and sign so the aggregate formats like the column.
            if (GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.NONE)
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Variable var = new Variable(varParts);
                var.Type = eDBType.NUMERIC;
                var.Decimals = attribute.Decimals;
                var.Signed = attribute.Signed;
                // A thousand separator defined on the attribute's domain takes precedence over the
                // attribute's own setting.
                if (attribute.DomainBasedOn == null)
                {
                    ATT.SetThousandSeparator(var, ATT.GetThousandSeparator(attribute));
                }
                else
                {
                    ATT.SetThousandSeparator(var, ATT.GetThousandSeparator(attribute.DomainBasedOn));
                }
                // IRBHPLAT-15446: We should set the length so the output of variable contains all the digits of the defined attribute and also allows for negative numbers.
                var.Length = ((Jalnora.Architecture.Common.Objects.KBModel)this.Model).KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");

                FormVariable varAtt = new FormVariable(var, "AggregationVariable");
                yield return varAtt;
            }
        }

        // Taken from the nearest AttributesNode ancestor, else the nearest FiltersNode, since both
        // expose the layout through IDescriptionsLayout; with neither, "Left" is used. Only the
        // value "Top" changes the description class names.
        public string DescriptionLayout
        {
            get
            {
                IDescriptionsLayout parentFilterNode = this.GetParentType<AttributesNode>();
                if (parentFilterNode == null)
                {
                    parentFilterNode = this.GetParentType<FiltersNode>();
                }
                if (parentFilterNode != null)
                {
                    return parentFilterNode.DescriptionsLayout;
                }
                return "Left";
            }
        }

        // True when an ancestor MultipleSelectionNode has a grid child that lists this node among
        // its grid attributes; InternalValidateData rejects that placement.
        private bool IsMultirowGridData
        {
            get
            {
                MultipleSelectionNode multipleSelection = this.GetParentType<MultipleSelectionNode>();
                if (multipleSelection != null)
                {
                    BaseGridNode gridChild = multipleSelection.GetChildByType<BaseGridNode>();
                    if (gridChild != null)
                    {
                        return gridChild.GridAttributes.Contains(this);
                    }
                }
                return false;
            }
        }

        // All three conditions must hold: a grid ancestor, membership in its grid attributes and a
        // grid that generates a grid key. GetVariables also requires SelectedKey.
        internal bool NeedShowGridKey
        {

            get
            {
                var baseGridNode = GetParent<BaseGridNode>();
                return baseGridNode != null
                       && baseGridNode.GridAttributes.Contains(this)
                       && baseGridNode.NeedGenerateGridKey;
            }
        }

        // These name properties return the names produced by the VariableDef templates, such as
        // "GridKey_" plus the internal name.
        public String GridKeyVariableName
        {
            get
            {
                return (String)this.GetVariableNameFromId("GridKey");
            }
        }

        public String AggregationVariableName
        {
            get
            {
                return (String)this.GetVariableNameFromId("AggregationVariable");
            }
        }

        // Returns the configured aggregation only for a numeric attribute in a grid column. For a
        // character column with an aggregation chosen, it returns NONE, so GetVariables creates no
        // aggregation variable.
        public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            if (this.Parent is GridColumnsNode && (Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute)?.Type == eDBType.NUMERIC)
                return IncludeAggregation;
            else
                return IncludeAggregation_Enum.NONE;
        }

        public String GridRowSelectionVariableName
        {
            get
            {
                return (String)this.GetVariableNameFromId("RowSelectionVariable");
            }
        }

        public String SelectionSummaryVariableName
        {
            get
            {
                return (String)this.GetVariableNameFromId("SelectionSummaryVariable");
            }
        }

        // Exposes the same dictionary used for the grid-column markup, so callers see identical
        // keys.
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return GetPropertiesForGridAttribute();
        }

        // A row-selection variable is generated only for an attribute that is a grid attribute, in
        // a grid that generates the new row selection, and whose data type supports selection.
        public bool GenerateRowSelectionVariable
        {
            get
            {
                var gridNode = GetParent<BaseGridNode>();
                return gridNode != null
                       && gridNode.GridAttributes.Contains(this)
                       && gridNode.ShouldGenerateNewRowSelection()
                       && !EDBTypeHelper.IsSelectionUnsupportedDataType(Attribute, FormDesignerPart.Model);
            }
        }

        // False whenever the nearest GridNode is missing or disallows runtime column selection;
        // otherwise the grid-settings flag decides.
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridNode = GetParent<GridNode>();
            if (gridNode != null && gridNode.AllowRuntimeColumnSelection)
            {
                return gridNode.ShouldGenerateGridSettings();
            }

            return false;
        }

        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        public string GetColumnFiltersSectionControlName()
        {
            return (String)GetControlNameFromId("ColumnsFilterSection");
        }

        // Writes one assignment line of generated code. Each class gets a "ThemeClass:" prefix and
        // is joined with a quoted space. For an attribute named Price with classes A and B, the
        // line reads Price.ColumnHeaderClass = ThemeClass:A + !" " + ThemeClass:B. The Responsive
        // generator uses the breakpoint-aware class list; other generators use the HTML list.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string attributeName = this.Attribute.GetName(FormDesignerPart.Model);

            List<string> classes;

            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                classes = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().ColumnFiltersExistForColumn(this), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            else
            {
                classes = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
            }

            string generatedClasses = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());

            sb.AppendLine(attributeName + ".ColumnHeaderClass = " + generatedClasses);
        }

        // Writes the code that sets a column's cell class. Without conditional classes it emits
        // one assignment, with rowClass appended when given. With conditional classes it emits a
        // Do Case block. Each Case adds its class to the base classes, and only the Otherwise
        // branch adds rowClass. With base class A, a condition class Red and row class Odd, a
        // matching row gets A plus Red while other rows get A plus Odd.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string attributeName = this.Attribute.GetName(FormDesignerPart.Model);

            List<string> classes;

            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                classes = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().ColumnFiltersExistForColumn(this), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            else
            {
                classes = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
            }

            string generatedClasses;

            // A null collection and an empty one are treated alike and produce the single
            // assignment.
            if (ConditionalCellClasses == null || Jalnora.Common.Collections.Enumerable.IsEmpty(ConditionalCellClasses.ConditionalClasses))
            {
                if (!String.IsNullOrEmpty(rowClass))
                {
                    classes.Add(rowClass);
                }
                generatedClasses = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
                sb.AppendLine(attributeName + ".ColumnClass = " + generatedClasses);
                return;
            }

            string generatedClassesDefaultValue = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());

            sb.AppendLine("Do Case");
            foreach (ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses)
            {
                sb.AppendLine("Case " + conditionalClass.Condition);
                sb.AppendLine(attributeName + ".ColumnClass = " + generatedClassesDefaultValue + " + !\" \" + ThemeClass:" + conditionalClass.ClassName);
            }
            sb.AppendLine("Otherwise");
            if (!String.IsNullOrEmpty(rowClass))
            {
                classes.Add(rowClass);
            }
            generatedClasses = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine(attributeName + ".ColumnClass = " + generatedClasses);
            sb.AppendLine("EndCase");
        }

        // The Abstract generator always hides the attribute control itself. Other generators hide
        // either the attribute alone or its whole table container, named from the "TableContainer"
        // template, depending on WebFormHelper.ShouldHideItem.
        private void HideAttribute(StringBuilder sb)
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
            {
                sb.AppendLine(this.Attribute.GetName(FormDesignerPart.Model) + ".Visible = False");
                return;
            }

            if (WebFormHelper.ShouldHideItem(this))
            {
                sb.AppendLine(this.Attribute.GetName(FormDesignerPart.Model) + ".Visible = False");
            }
            else
            {
                sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
            }
        }

        // Hiding code is emitted only for an invisible attribute that is neither a grid column nor
        // inside a free-style grid; free-style grids call AppendFreeStyleRefreshCode instead.
        public void AppendInitializationCode(StringBuilder sb)
        {
            if ((this.Parent is GridColumnsNode) == false)
            {
                if (this.IsInsideParentType<FreeStyleGridNode>() == false)
                {
                    if (!this.Visible)
                    {
                        HideAttribute(sb);
                    }
                }
            }
        }

        // Emits the same hiding code whenever the node is invisible, with no check of the
        // placement.
        public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
            if (!this.Visible)
            {
                HideAttribute(sb);
            }

        }

        #region IDataItem
        /// <summary>
        /// Returns the Attribute Base type
        /// </summary>
        public eDBType DataType
        {
            // Dereferences the cast result directly, so the reference must resolve to an
            // attribute.
            get { return (this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type; }
        }

        /// <summary>
        /// Returns the referenced Attribute
        /// </summary>
        public ITypedObject TypeInfo
        {
            get { return GetAttribute(); }
        }

        /// <summary>
        /// Returns the Attribute name that represents the value associated with this data item
        /// </summary>
        public string ValueExpression
        {
            // The attribute's name is the value expression; EffectiveVarAttName returns the same
            // name.
            get { return (this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name; }
        }
        #endregion

        /// <summary>
        /// Returns the Attribute name that represents a variable linked to this attribute
        /// </summary>
        public string EffectiveVarAttName
        {
            get { return ValueExpression; }
        }

        public bool Required
        {
            // Reports the attribute as never required and exposes no contextual help value or
            // image control.
            get { return false; }
        }

        // True when the DescriptionTheme in effect differs from the computed default. If the
        // default is "TextBlock_TrnAttDesc" and the user picked "Label", the description is forced
        // into a separate control. A null DescriptionTheme would throw here, unlike
        // GetDescriptionTheme.
        public bool ForceGenerateSeparateDescription
        {
            get
            {
                return this.DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString();
            }
        }

        public bool IsVariableControl { get { return true; } }

        public string GetContextualHelpValue()
        {
            return String.Empty;
        }

        public string GetContextualHelpImageControlName()
        {
            return null;
        }

        public bool ShouldBeIncludedInForm()
        {
            return true;
        }

        // A null class becomes an empty string for the generators.
        public string GetDescriptionTheme()
        {
            if (this.DescriptionTheme == null)
                return string.Empty;

            return this.DescriptionTheme.ToString();
        }

        public string GetTableContainerControlName()
        {
            return (String)GetControlNameFromId("TableContainer");
        }

        public string GetLabelControlName()
        {
            return (String)GetControlNameFromId("Label");
        }

        public string GetLeftTextControlName()
        {
            return (String)GetControlNameFromId("LeftText");
        }

        public string GetRightTextControlName()
        {
            return (String)GetControlNameFromId("RightText");
        }

        // Both side-text getters pass a never-null theme, guaranteed by the property getters, to
        // the CommonHelpers formatters.
        public string GetLeftTextTheme()
        {
            return CommonHelpers.GetLeftTextClasses(this.LeftTextTheme);
        }

        public string GetRightTextTheme()
        {
            return CommonHelpers.GetRightTextClasses(this.RightTextTheme);
        }


        // The setting is a comma-separated list; "Red, Green" yields "Red" and "Green" after
        // trimming. An empty setting yields one empty entry.
        public string[] GetAvailableClasses()
        {
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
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

        // CompleteName and FieldName both return the attribute's name, and IsVariable reports that
        // this item is not a variable.
        public string CompleteName
        {
            get { return this.GetAttribute().Name; }
        }

        public string FieldName
        {
            get { return this.GetAttribute().Name; }
        }

        public bool IsVariable { get { return false; } }

        public ITypedObject GetTypeInfo()
        {
            return GetAttribute();
        }

        // Grid columns and section attributes open different help pages, chosen by the same parent
        // test used throughout.
        public override int GetHelpPageId()
        {
            if (this.Parent is GridColumnsNode)
                return (int)HelpIDs.GridAttribute;

            return (int)HelpIDs.Attribute;
        }

        #region IGridItem


        // The explicit implementation returns the node's own internal name to grid code that works
        // through IGridItem.
        string IGridItem.InternalName
        {
            get { return this.InternalName; }
        }

        #endregion
    }
    #endregion Attrib
}

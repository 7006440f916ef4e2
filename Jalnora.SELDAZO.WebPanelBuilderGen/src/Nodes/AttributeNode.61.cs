/*
 * Models one attribute placed in a web panel designer tree and turns it into generated output.
 * Every property is read from and written to the node's property bag, and references are resolved
 * against FormDesignerPart.Model. GetDefaultValue and IsVisibleProperty choose defaults and
 * property visibility from where the node sits: a grid column (GridColumnsNode), a filters
 * section, or an attributes section under a grid, a multiple selection node or a transaction form.
 * GetWebForm writes classic web form markup and GetAbstractWebForm writes abstract/responsive
 * markup; both start from the same property dictionaries. GetVariables declares helper variables,
 * and the Append* methods emit event code lines that use them. Init must subscribe to property
 * changes so that replacing the referenced attribute also renames the node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System.Diagnostics.CodeAnalysis;

    using Artech.Architecture.Common.Events;
    using Artech.Architecture.Common.Descriptors;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.UI.Framework.Services;
    using Artech.Common.Collections;
    using Artech.Common.Diagnostics;
    using Artech.Common.Helpers;
    using Artech.Common.Helpers.Logger;
    using Artech.Common.Helpers.Structure;
    using Artech.Common.Location;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Helpers;
    using Artech.Genexus.Common.Helpers.DesignerModuleEngineering;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Parts.Expressions;
    using Artech.Genexus.Common.Types;
    using Artech.Genexus.Common.WebForm;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Events;
    using Jalnora.SELDAZO.Common.FM;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Helpers.Helpers;
    using Jalnora.SELDAZO.Common.Templates;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.Common.Types.Options;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using LanviRa.Resources;

    // The ControlDef and VariableDef templates build names by substituting the node's InternalName
    // into {InternalName}. Their first arguments ("TableContainer", "Label", "LeftText",
    // "RightText", "GridKey", "RowSelectionVariable", "IsVisibleVariable",
    // "SelectionSummaryVariable") are the same ids that GetControlNameFromId,
    // GetVariableNameFromId and the FormVariable constructors use below. Renaming an id on one
    // side breaks the lookup on the other.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [ControlDef("RequiredTextBlock", ControlType_Enum.ReferencedControl, ControlVisibilityType_Enum.VisibleWithAlwaysValue, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.ReferencedControl, ControlVisibilityType_Enum.VisibleWithAlwaysValue, "Table_Container_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.ReferencedControl, ControlVisibilityType_Enum.VisibleWithAlwaysValue, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.ReferencedControl, ControlVisibilityType_Enum.VisibleWithAlwaysValue, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.ReferencedControl, ControlVisibilityType_Enum.VisibleWithAlwaysValue, "{InternalName}_var_RightText", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.ReferencedControl, ControlVisibilityType_Enum.VisibleWithAlwaysValue, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.VisibleWithAlwaysValue, "S_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.VisibleWithAlwaysValue, "IsVisible_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.VisibleWithAlwaysValue, "GridKey_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.VisibleWithAlwaysValue, "SelectionSummary_{InternalName}", true)]
    public partial class AttributeNode : BaseDesignerNode, INoSkip,
        IWebFormGenerator,
        IAbstractWebFormGenerator,
        INodeIsVisibleProperty,
        INodeGetDefaultValue,
        IVariablesGenerator,
        IGridAttributeNode,
        IGridItem,
        IGetAvailableConditionalColumnClasses
    {      
        // Without this subscription, changing the Attribute property would leave the node's
        // InternalName tied to the previously referenced attribute.
        private void Init()
        {
            Attributes.PropertyValueChanged += PropertyValueChangedHandler;
        }

        // Reacts only to the "Attribute" property. Changes to every other property pass through
        // without renaming the node.
        public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
        {
            if (e.Name == "Attribute")
            {
                string newInternalName;
                // The name is resolved from the newly set reference against the current model. It
                // is stored in CandidateInternalName before SetNewInternalName runs, because that
                // call receives only the node and has to find the proposed name on it.
                newInternalName = (string)Attribute.GetName(FormDesignerPart.Model);
                CandidateInternalName = newInternalName;
                FormDesignerPart.SetNewInternalName(this);
            }
        }

        public override string ImageName
        {
            get
            {
                // Inside a grid column, NoSkip is passed as false whatever its stored value,
                // because IsVisibleProperty hides NoSkip for grid columns and the icon must not
                // show an option the user cannot see.
                if (Parent is GridColumnsNode)
                {
                    return IconHelper.GetIconNameFromProperties(true, Visible, false, false);
                }
                else
                {
                    return  IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
                }
            }
        }

        public override string InternalCaption
        {
            get
            {
                // Before an attribute reference is set, the base caption is shown. After that, the
                // caption follows the attribute's name in the model.
                if ((Attribute) == null)
                {
                    return base.InternalCaption;
                }
                else
                {
                    return (string) Attribute.GetName(FormDesignerPart.Model);
                }
            }
        }

        public Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
        {
            // The as cast yields null when the reference resolves to something that is not an
            // attribute. Callers that dereference the result directly depend on the reference
            // pointing at an attribute.
            return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
        }

        // Required reference: none and missing objects are not allowed. Several other properties
        // (Description, AlternateText, AutoResize) name "Attribute" in their resolvers, so their
        // defaults and visibility are recomputed from it.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        // The default comes from GetDefaultValue: the attribute's single description when a
        // reference exists, otherwise the singular form of InternalName.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        // Drives Tooltip, LeftText and RightText visibility, sets ColVisible in responsive grids,
        // and decides whether the Append*Code methods emit hide statements.
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Form")]
        public bool Visible
        {
            get { return GetPropertyValue<bool>("Visible"); }
            set { SetPropertyValue("Visible", value); }
        }

        // Shown only outside grid columns, because IsVisibleProperty returns false when the parent
        // is a GridColumnsNode.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        // Visible only while Visible is true. When it is non-empty, it becomes the "title" entry
        // after its quotes are passed through WebLayoutHelper.ParseQuotesInText.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        [Category("Form")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }

        // Shown only for visible attributes outside grid columns. When non-empty, GetWebForm
        // writes a text block before the attribute.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        [Category("Form")]
        public string LeftText
        {
            get { return GetPropertyValue<string>("LeftText"); }
            set { SetPropertyValue("LeftText", value); }
        }

        // The counterpart of LeftText. When non-empty, it produces a text block after the
        // attribute in GetWebForm.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        [Category("Form")]
        public string RightText
        {
            get { return GetPropertyValue<string>("RightText"); }
            set { SetPropertyValue("RightText", value); }
        }     

        // Emitted as "GxFormat" using the value's position in Enum.GetValues order, not its
        // numeric value.
        [NodePropertyDefinition]
        [Category("Form")]
        public Format_Enum Format
        {
            get { return GetPropertyValue<Format_Enum>("Format"); }
            set { SetPropertyValue("Format", value); }
        }

        // Visible and defaulted only when the referenced attribute is of type BITMAP. In that case
        // the default copies the description.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Attribute")]
        [Category("Form")]
        public string AlternateText
        {
            get { return GetPropertyValue<string>("AlternateText"); }
            set { SetPropertyValue("AlternateText", value); }
        }

        // Visible only in grid columns. AppendConditionalCellClassCode reads it to emit a Do Case
        // block that switches the column class per condition.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public ConditionalThemeClasses ConditionalCellClasses
        {
            get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
            set { SetPropertyValue("ConditionalCellClasses", value); }
        }

        #region ClickeableLink

        [Category("Behaviour")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool ReturnOnClick
        {
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            set { SetPropertyValue("ReturnOnClick", value); }
        }

        #endregion ClickeableLink 

        // The default is true only for an attribute listed in the grid's GridAttributes whose name
        // matches a primary key attribute of the base transaction's root level. Together with
        // NeedShowGridKey, it decides whether a GridKey variable is generated.
        [Description("Include In Selection Key")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("Behaviour")]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { SetPropertyValue("SelectedKey", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Behaviour")]
        public bool AllowRuntimeColumnSelection
        {
            get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]        
        [BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
        [Category("Behaviour")]
        public bool SelectedByDefault
        {
            get { return GetPropertyValue<bool>("SelectedByDefault"); }
            set { SetPropertyValue("SelectedByDefault", value); }
        }

        #region CSSClasses

        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.WidgetsClass)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Appearance")]
        [Description("Class")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.AttributeTextClass)]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Appearance")]
        [Description("Description Class")]
        public ClassType DescriptionTheme
        {
            get { return (ClassType)GetClassType(this, "DescriptionTheme"); }
            set { SetPropertyValue("DescriptionTheme", value); }
        }

        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.AttributeTextClass)]
        [BaseDesignerNodeVisibleResolver("LeftText")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Appearance")]
        [Description("Left Text Class")]
        public ClassType LeftTextTheme
        {
            // The getter falls back to a ClassType with an empty name, so callers receive an
            // object instead of null when no class is stored.
            get { return (ClassType)GetClassType(this, "LeftTextTheme") ?? new ClassType(FormDesignerPart.Model, string.Empty); }
            set { SetPropertyValue("LeftTextTheme", value); }
        }

        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.AttributeTextClass)]
        [BaseDesignerNodeVisibleResolver("RightText")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Appearance")]
        [Description("Right Text Class")]
        public ClassType RightTextTheme
        {
            // Same empty-name fallback as LeftTextTheme, so it can be converted to a string
            // without a null check.
            get { return (ClassType)GetClassType(this, "RightTextTheme") ?? new ClassType(FormDesignerPart.Model, string.Empty); }
            set { SetPropertyValue("RightTextTheme", value); }
        }

        #endregion

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public bool AutoResize
        {
            get { return GetPropertyValue<bool>("AutoResize"); }
            set { SetPropertyValue("AutoResize", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        #region Responsive

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }

        #endregion

        // Rejects an attribute that belongs to the grid inside a multiple selection node,
        // reporting the error at this node's designer position.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (IsMultirowGridData)
            {
                output.Add(new OutputError(Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Error, new FormDesignerPosition(this) ));
                return false;
            }
            return true;
        }

        // Called by the designer for every property whose resolver points here. It returns true
        // when value holds a default to use. A property name with no case falls through to the
        // exception, so each property that declares this resolver needs a matching case.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            Jalnora.Genexus.Common.Objects.Attribute attribute;
            BaseGridNode gridNode;
            switch (propertyName)
            {
                case "ShowInExtraSmall":
                    // The nearest grid ancestor is found by walking up the parent chain, so a grid
                    // several levels above the node still counts.
                    gridNode = GetParentBaseGridNode();
                    if (gridNode != null && gridNode.BaseTrn != null)
                    {
                        // Looks up the transaction attribute with this node's name. The default is
                        // true only if such an attribute exists and is flagged as a description
                        // attribute.
                        IEnumerable<TransactionAttribute> trnAttributes = (gridNode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction).Structure.GetAttributes()
                            .Where(tAtt => tAtt.Name == (string)Attribute.GetName(FormDesignerPart.Model));
                        value = trnAttributes != null && trnAttributes.Count() > 0 && trnAttributes.First().IsDescriptionAttribute;
                    }
                    else
                    {
                        // Without a base transaction, only the first child of the parent shows on
                        // extra-small screens. For example, with three attributes in a section,
                        // only the first one defaults to true.
                        value = (object)((IEnumerable<BaseDesignerNode>)((BaseDesignerNode)Parent).Children).First() == this;
                    }
                    return true;
                case "ShowInMedium":
                    // ShowInMedium inherits the current ShowInLarge value from the same property
                    // bag, which makes up the middle link of the responsive cascade.
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return value != null;
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "Description":
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                    {
                        attribute = GetAttribute();
                        // The last argument is true when the node is outside a grid column,
                        // letting the helper choose a description suited to forms rather than to
                        // grid headers.
                        value = DescriptionHelper.GetSingleAttributeDescription(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>(), attribute, this.Parent.GetType() != typeof(GridColumnsNode));
                    }
                    else
                    {
                        // With no attribute, the internal name is singularized. A plural internal
                        // name therefore yields a singular description.
                        value = Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
                    }
                    return true;
                case "Width":
                case "Height":
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                    {
                        attribute = GetAttribute();
                        if (attribute != null && !(Parent is GridColumnsNode))
                        {
                            // Grid columns, and references that do not resolve to an attribute,
                            // fall through to an empty string. Only form attributes copy the
                            // model's GxWidth or GxHeight.
                            value = attribute.GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
                            return true;
                        }
                    }
                    value = string.Empty;
                    return true;
                case "AutoResize":
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                    {
                        attribute = GetAttribute();
                        // The referenced attribute's own AutoResize setting is copied. With no
                        // reference, the default is true.
                        value = attribute.GetPropertyValue<bool>("AutoResize");
                    }
                    else
                    {
                        value = true;
                    }
                    return true;
                case "AlternateText":
                    value = null;
                    // The lookup uses the lower-case keys "attribute" and "description". When the
                    // attribute is not an image, value stays null and no default is reported.
                    if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), FormDesignerPart.Model))
                    {
                        value = properties.GetPropertyValue<string>("description");
                    }
                    return value != null;
                case "SelectedKey":
                    value = false;
                    gridNode = GetParent<BaseGridNode>();
                    // All three conditions must hold: a grid ancestor, membership in its
                    // GridAttributes, and a base transaction. Otherwise the default is false.
                    if (gridNode != null && gridNode.GridAttributes.Contains(this) && gridNode.BaseTrn != null)
                    {
                        Transaction transaction = gridNode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
                        // Only the root level's primary key is searched, and the match is by name.
                        if (((TransactionLevel)transaction.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == GetAttribute().Name) != null)
                        {
                            value = true;
                        }
                    }
                    return true;
                case "Theme":
                    value = null;
                    // Grid columns are handled first and return early. Without an attribute
                    // reference, false is returned so that no class is forced.
                    if (this.Parent.GetType() == typeof(GridColumnsNode))
                    {
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                        {
                            // Image attributes get the image grid class and all others get the
                            // plain grid class.
                            if (GetAttribute().Type == eDBType.BITMAP)
                            {
                                value = new ClassType(this.FormDesignerPart.Model, "Attribute_Image_Grid");
                            }
                            else
                            {
                                value = new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
                            }
                        }
                        return value != null;
                    }

                    // Filters take precedence over an enclosing attributes section. Within
                    // attributes sections, one placed under a grid or multiple selection node gets
                    // the box class, and any other gets the transaction class.
                    if (this.IsInsideParentType<FiltersNode>())
                    {
                        value = new ClassType(this.FormDesignerPart.Model, "Attribute_Filter");                        
                    }
                    else
                    {
                        AttributesNode attributesNode = GetParent<AttributesNode>();
                        if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                            value = new ClassType(this.FormDesignerPart.Model, "Attribute_Box");
                        else
                        {
                            value = new ClassType(this.FormDesignerPart.Model, "Attribute_Trn");
                        }
                    }
                    return value != null;
                case "DescriptionTheme":
                    // Delegates to the shared helper so that the default and
                    // ForceGenerateSeparateDescription compare against the same value.
                    value = GetDescriptionThemeDefaultValue();
                    return value != null;
                case "LeftTextTheme":
                    // The abstract web transaction generator uses the "SideLabel" class for side
                    // texts. All other generators use the TextBlock_LeftText or
                    // TextBlock_RightText classes.
                    if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractWebTransaction)
                    {
                        value = new ClassType(this.FormDesignerPart.Model, "TextBlock_LeftText");
                    }
                    else
                    {
                        value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
                    }
                    return value != null;
                case "RightTextTheme":
                    if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractWebTransaction)
                    {
                        value = new ClassType(this.FormDesignerPart.Model, "TextBlock_RightText");
                    }
                    else
                    {
                        value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
                    }
                    return value != null;
            }
            // Reached for any property name without a case. The message carries the property name
            // and the node's Path.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }      

        // Checks in a fixed order: the abstract web transaction generator first, then filters,
        // then box sections under a grid or multiple selection, then transaction sections. A "Top"
        // DescriptionLayout appends "_Block"; for example, a filter with Top layout gets
        // "TextBlock_FilterDesc_Block".
        private ClassType GetDescriptionThemeDefaultValue()
        {
            AttributesNode parent;
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebTransaction)
            {
                return new ClassType(FormDesignerPart.Model, "Label");
            }
            else if (this.IsInsideParentType<FiltersNode>())
            {
                return new ClassType(FormDesignerPart.Model, "TextBlock_FilterDesc" + (this.DescriptionLayout == "Top" ? "_Block" : ""));
            }
            else if ((parent = GetParent<AttributesNode>()) != null && (parent.Parent is BaseGridNode || parent.Parent is MultipleSelectionNode))
            {
                return new ClassType(FormDesignerPart.Model, "TextBlock_BoxTitle" + (this.DescriptionLayout == "Top" ? "_Block" : ""));
            }
            else
            {
                return new ClassType(FormDesignerPart.Model, "TextBlock_TrnAttDesc" + (this.DescriptionLayout == "Top" ? "_Block" : ""));
            }
        }

        // Walks up from the immediate parent and returns the nearest BaseGridNode, or null once
        // the top of the tree is passed.
        private BaseGridNode GetParentBaseGridNode()
        {
            BaseDesignerNode node = (BaseDesignerNode)Parent;
            while (node != null)
            {
                if (node is BaseGridNode)
                    return (BaseGridNode)node;
            
                node = (BaseDesignerNode)node.Parent;
            }
            return null;
        }

        // Decides which properties the designer shows. As with GetDefaultValue, an unknown
        // property name throws, so each property declaring this resolver needs a case here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "LeftText":
                case "RightText":
                    // Side texts apply only to visible attributes outside grid columns. This check
                    // uses the node's current Visible value rather than the property bag.
                    return this.Visible && this.Parent.GetType() != typeof(GridColumnsNode);
                case "NoSkip":
                    return this.Parent.GetType() != typeof(GridColumnsNode);
                case "RightTextTheme":
                    // The side-text class is shown only when its text is non-empty in the bag
                    // being edited.
                    return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "LeftTextTheme":
                    return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "ConditionalCellClasses":
                    return this.Parent is GridColumnsNode;
                case "DescriptionTheme":
                    // Uses an exact type comparison on the parent, so only a parent of type
                    // GridColumnsNode itself hides the description class.
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "AlternateText":
                    return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), FormDesignerPart.Model);
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // Responsive flags matter only for grid columns rendered by the abstract web
                    // transaction generator.
                    return (this.Parent is GridColumnsNode) && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebTransaction;
                case "AllowRuntimeColumnSelection":
                    // The owning grid is the GridColumnsNode's parent. Its runtime-selection flag
                    // gates this column's option.
                    return (this.Parent is GridColumnsNode) && (((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection;
                case "SelectedByDefault":
                    return (this.Parent is GridColumnsNode) && (((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection;
                case "Width":
                case "Height":
                    // Width and Height are editable only while AutoResize is false.
                    return (!propertyBag.GetPropertyValue<bool>("AutoResize"));
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        // Returns false for a null reference or a reference that does not resolve to an attribute.
        // Otherwise it returns true only for the BITMAP type.
        private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
        {
            if (kbObjectReference != null)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = (kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute);
                if (att != null) return att.Type == eDBType.BITMAP;
            }
            return false;
        }

        public string GenerateWebDescription
        {
            get
            {
                // The text block is named "TextBlock_att_" plus InternalName and uses an empty
                // class when DescriptionTheme is null.
                return WebForm.TextBlock(string.Format("TextBlock_att_{0}", this.InternalName), 
                    DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description);
            }
        }

        // Builds the property set for an attribute outside grids. For example, with AutoResize
        // false, Width "100px" and an empty Height, the result holds GxFormat, any ControlInfo
        // entries, AutoResize and GxWidth, and no GxHeight.
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            // GxFormat is the position of Format in Enum.GetValues order; for example, the third
            // declared value gives 2.
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(AttributeNode.Format_Enum)), this.Format));
            ControlInfoNode controlInfoNode;
            // ControlInfo entries are added first. The later keys are added with Add, which throws
            // if ControlInfo already supplied the same key.
            if ((controlInfoNode = SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }
            properties.Add("AutoResize", AutoResize);
            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }
            if (!string.IsNullOrEmpty(AlternateText))
            {
                // The alt text is passed as is, while the tooltip is passed through
                // WebLayoutHelper.ParseQuotesInText.
                properties.Add("alt", AlternateText);
            }
            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width))
                {
                    properties.Add("GxWidth", Width);
                }
                if (!string.IsNullOrEmpty(Height))
                {
                    properties.Add("GxHeight", Height);
                }
            }
            return properties;
        }

        // The grid variant of the property set. Keys differ from the form variant: ColAutoResize
        // and ColWidth replace AutoResize and GxWidth, height stays "Height", and GxFormat is
        // added last.
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add("ReturnOnClick", ReturnOnClick);
            if (ReturnOnClick)
            {
                // A clickable column is also made read-only.
                properties.Add("ColReadOnly", true);
            }
            ControlInfoNode controlInfoNode;
            if ((controlInfoNode = SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }
            properties.Add("ColAutoResize", AutoResize);
            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }
            if (!string.IsNullOrEmpty(AlternateText))
            {
                properties.Add("alt", AlternateText);
            }
            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width))
                {
                    properties.Add("ColWidth", Width);
                }
                if (!string.IsNullOrEmpty(Height))
                {
                    properties.Add("Height", Height);
                }
            }
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(AttributeNode.Format_Enum)), this.Format));
            return properties;
        }

        // Classic web form output. A grid column becomes a single GridAttribute element.
        // Elsewhere, the optional left text block, the attribute and the optional right text block
        // are concatenated in that order.
        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            string attName;
            Dictionary<string, object> attributeProperties;

            if (Parent is GridColumnsNode)
            {
                Dictionary<string, object> dictionary = this.GetPropertiesForGridAttribute();
                // Sorting classes are requested only when a matching order exists and the settings
                // ask for column header sorting in the server. The indexer adds ColumnClass or
                // replaces an existing one.
                dictionary["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(this.OrderExistsForAttribute()
                        && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer));
                sb.Append(WebForm.GridAttribute((string)Attribute.GetName(FormDesignerPart.Model), (Theme != null ? Theme.ToString() : string.Empty), Description, Visible, null, dictionary));
            }
            else
            {
                attName = (string)Attribute.GetName(FormDesignerPart.Model);

                attributeProperties = GetPropertiesForAttributesSectionAttribute();

                if (!string.IsNullOrEmpty(LeftText))
                {
                    // Side text blocks are named InternalName + "_att_LeftText" or
                    // "_att_RightText".
                    sb.Append(WebForm.TextBlock(string.Format("{0}_att_LeftText", this.InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
                }
                sb.Append(WebForm.Attribute(attName, (Theme != null ? Theme.ToString() : string.Empty), null, attributeProperties));
                if (!string.IsNullOrEmpty(RightText))
                {
                    sb.Append(WebForm.TextBlock(string.Format("{0}_att_RightText", this.InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
                }
            }
            return sb.ToString();
        }

        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            // Grid columns get the responsive grid markup and all other placements get the
            // attributes section markup.
            return (this.Parent is GridColumnsNode ? this.GetResponsiveWebFormGrid() : this.GetResponsiveWebFormAttributesSection());
        }

        private string GetResponsiveWebFormAttributesSection()
        {
            Dictionary<string, object> properties = this.GetPropertiesForAttributesSectionAttribute();
            // Runs after the base property set, so labelPosition is added on top of the
            // ControlInfo and form properties.
            this.AppendAbstractSpecificProperties(properties);
            return WebLayoutHelper.Attribute((string)Attribute.GetName(FormDesignerPart.Model), (Theme != null ? Theme.ToString() : string.Empty), Description, null, properties);
        }

        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            // Set transaction label position to None when there is no description or a separate description is generated, to avoid a double description.
            if (string.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
            {
                // Assigned through the indexer, so an existing labelPosition is overwritten
                // instead of making the call throw.
                properties["labelPosition"] = "None";
            }
        }

        private string GetResponsiveWebFormGrid()
        {
            Dictionary<string, object> dictionary;
            dictionary = this.GetPropertiesForGridAttribute();
            // The responsive class list takes the sort flag (order exists and server sorting
            // enabled) plus the four ShowIn flags. ColVisible then carries Visible into the grid
            // column.
            dictionary["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.OrderExistsForAttribute()
                        && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer,
                    this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
            dictionary["ColVisible"] = this.Visible;
            return WebLayoutHelper.SimpleGridAttribute((string)Attribute.GetName(FormDesignerPart.Model), (Theme != null ? Theme.ToString() : string.Empty), Description, null, dictionary);
        }

        // True only when the grid generates its order-by control and one of the SimpleOrderNode
        // children under its OrdersNode refers to the same attribute, compared by EntityKey.
        private bool OrderExistsForAttribute()
        {
            GridNode parent = GetParent<GridNode>();
            return (parent.ShouldGenerateOrderByUserControl() && parent.GetChildByType<OrdersNode>().GetChildrenByType<SimpleOrderNode>().Any<SimpleOrderNode>(so => ((Jalnora.Architecture.Common.Objects.KBObjectReference)so.Attribute).EntityKey == ((Jalnora.Architecture.Common.Objects.KBObjectReference)this.Attribute).EntityKey));
        }

        // An iterator: its conditions are evaluated only when the result is enumerated, and it
        // yields zero to four variables. The ids passed to FormVariable match the VariableDef
        // names on the class. Every variable except IsVisible is based on the referenced
        // attribute, and IsVisible is Boolean.
        public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varParts)
        {
            Jalnora.Genexus.Common.Variable var;

            // A GridKey variable is needed only for a key column of a grid that generates grid
            // keys.
            if (this.SelectedKey && this.NeedShowGridKey)
            {
                var = new Jalnora.Genexus.Common.Variable(varParts);
                var.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(var, "GridKey");
            }

            // Hidden columns never get an IsVisible variable, even when runtime column selection
            // is on.
            if (this.Visible && this.NeedsIsVisibleVariable())
            {
                var = new Jalnora.Genexus.Common.Variable(varParts);
                var.Type = Jalnora.Genexus.Common.eDBType.Boolean;
                yield return new FormVariable(var, "IsVisibleVariable");
            }

            if (this.GenerateRowSelectionVariable)
            {
                var = new Jalnora.Genexus.Common.Variable(varParts);
                var.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(var, "RowSelectionVariable");
            }

            BaseGridNode gridNode;
            // The selection summary variable is produced only when the enclosing grid lists this
            // node in its summary.
            if (((gridNode = this.GetParent<BaseGridNode>()) != null)
            && gridNode.ContainsGridItemInSummary(this))
            {
                var = new Jalnora.Genexus.Common.Variable(varParts);
                var.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                yield return new FormVariable(var, "SelectionSummaryVariable");
            }
        }

        // The nearest AttributesNode ancestor's layout wins. A FiltersNode ancestor is used only
        // when there is no AttributesNode, and "Left" is the result when neither exists.
        public string DescriptionLayout
        {
            get
            {
                IDescriptionsLayout layoutNode = CommonHelpers.GetParentType<AttributesNode>(this);
                if (layoutNode == null)
                {
                    layoutNode = CommonHelpers.GetParentType<FiltersNode>(this);
                }
                return layoutNode != null ? layoutNode.DescriptionsLayout : "Left";
            }
        }

        // True only when the node is among the GridAttributes of the grid that is a direct child
        // of the enclosing MultipleSelectionNode. InternalValidateData reports this as an error.
        private bool IsMultirowGridData
        {
            get
            {
                MultipleSelectionNode multipleSelectionNode = CommonHelpers.GetParentType<MultipleSelectionNode>(this);
                if (multipleSelectionNode != null)
                {
                    BaseGridNode gridNode = multipleSelectionNode.GetChildByType<BaseGridNode>();
                    if (gridNode != null)
                    {
                        return gridNode.GridAttributes.Contains(this);
                    }
                }
                return false;
            }
        }

        public bool Required
        {
            // Always false: this node never reports itself as required.
            get { return false; }
        }

        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode gridNode;
                // Requires a grid ancestor that lists this node in GridAttributes and needs a grid
                // key. Together with SelectedKey, it decides whether GetVariables yields GridKey.
                return (((gridNode = this.GetParent<BaseGridNode>()) != null) && gridNode.GridAttributes.Contains(this) && gridNode.NeedGenerateGridKey);
            }
        }

        public string GridKeyVariableName
        {
            get
            {
                // Returns the generated name for the "GridKey" variable id declared by
                // VariableDef.
                return (string)this.GetVariableNameFromId("GridKey");
            }
        }

        public string GridRowSelectionVariableName
        {
            get{
                return (string)this.GetVariableNameFromId("RowSelectionVariable");             
            }
        }

        public string SelectionSummaryVariableName {
            get
            {
                return (string)this.GetVariableNameFromId("SelectionSummaryVariable");
            }

        }

        // Gives grid controls the same property set used for grid columns. A new dictionary is
        // built on each call, so callers may modify it.
        public Dictionary<string, Object> GetPropertiesForGridControl()
        {
            return GetPropertiesForGridAttribute();
        }

        // Data types that selection does not support never get a row selection variable.
        // Otherwise, the grid must contain this node and generate new row selection, and the final
        // answer comes from HasMultirrow; its three out values are not used here.
        public bool GenerateRowSelectionVariable
        {
            get
            {
                if (EDBTypeHelper.IsSelectionUnsupportedDataType(Attribute, FormDesignerPart.Model))
                {
                    return false;
                }
                BaseGridNode gridNode;
                if (((gridNode = this.GetParent<BaseGridNode>()) != null)
                && gridNode.GridAttributes.Contains(this)
                && gridNode.ShouldGenerateNewRowSelection())
                {
                    bool result1, result2, result3;
                    return gridNode.HasMultirrow(out result1, out result2, out result3);
                }
                return false;
            }
        }

        // True only when the nearest GridNode allows runtime column selection and also generates
        // grid settings.
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridNode;
            gridNode = this.GetParent<GridNode>();
            if (gridNode != null && gridNode.AllowRuntimeColumnSelection)
            {
                return gridNode.ShouldGenerateGridSettings();
            }
            return false;
        }

        public bool IsSelectedKey()
        {
            // Returns SelectedKey to callers going through the grid item interfaces.
            return this.SelectedKey;
        }

        // Emits one event code line that sets the column header class. The abstract generator
        // passes OrderExistsForAttribute alone as the sort flag, while the HTML branch also
        // requires server-side header sorting in the settings.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string gridColumnHeaderClass;
            List<string> classes = null;

            var attX = (string)Attribute.GetName(FormDesignerPart.Model);

            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebTransaction)
            {
                classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(OrderExistsForAttribute(),
                       ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            else
            {
                classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(OrderExistsForAttribute() && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
            }

            // Each class is prefixed with "ThemeClass:" and joined with a quoted-space
            // concatenation. For example, classes A and B produce ThemeClass:A + !" " +
            // ThemeClass:B.
            gridColumnHeaderClass = string.Join(" + !\" \" + ", classes.Select<string, string>(s => { return "ThemeClass:" + s; }).ToArray());
            sb.AppendLine(attX + ".ColumnHeaderClass = " + gridColumnHeaderClass);
        }

        // Emits code that sets ColumnClass for the column. With conditional classes it writes a Do
        // Case block: each Case appends its class to the base column classes, and Otherwise uses
        // the base classes plus rowClass. Without conditional classes it writes one assignment
        // that includes rowClass.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string attX, columnClass;
            List<string> classes;

            attX = (string)Attribute.GetName(FormDesignerPart.Model);
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebTransaction)
            {
                classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.OrderExistsForAttribute(),
                    this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            else
            {
                classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(this.OrderExistsForAttribute() && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
            }

            if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                // This string is built before rowClass is added to the list, so the conditional
                // cases never include the row class. For example, with base class A, condition
                // class X and row class R, a case yields A + X while Otherwise yields A + R.
                columnClass = string.Join(" + !\" \" + ", classes.Select<string, string>(s => { return "ThemeClass:" + s; }).ToArray());

                sb.AppendLine("Do Case");

                foreach (var item in this.ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine("Case " + item.Condition);
                    sb.AppendLine(attX + ".ColumnClass = " + columnClass + " + !\" \" + ThemeClass:" + item.ClassName);
                }
                sb.AppendLine("Otherwise");
                if (!string.IsNullOrEmpty(rowClass))
                {
                    // The list is changed in place after the Case lines have been written, so only
                    // the Otherwise branch sees rowClass.
                    classes.Add(rowClass);
                }

                columnClass = string.Join(" + !\" \" + ", classes.Select<string, string>(s => { return "ThemeClass:" + s; }).ToArray());
                sb.AppendLine(attX + ".ColumnClass = " + columnClass);
                sb.AppendLine("EndCase");
            }
            else
            {
                if (!string.IsNullOrEmpty(rowClass))
                {
                    classes.Add(rowClass);
                }
                columnClass = string.Join(" + !\" \" + ", classes.Select<string, string>(s => { return "ThemeClass:" + s; }).ToArray());

                sb.AppendLine(attX + ".ColumnClass = " + columnClass);
            }

        }

        // Under the responsive web transaction generator, or when WebFormHelper.ShouldHideItem
        // agrees, the attribute itself is hidden. Otherwise its table container control is hidden,
        // which also hides the label and side texts placed in it.
        private void HideAttribute(StringBuilder sb)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebTransaction)
            {
                sb.AppendLine(this.Attribute.GetName(FormDesignerPart.Model) + ".Visible = False");
            }
            else if (WebFormHelper.ShouldHideItem(this))
            {
                sb.AppendLine(this.Attribute.GetName(FormDesignerPart.Model) + ".Visible = False");
            }
            else
            {
                sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
            }
        }

        public void AppendInitializationCode(StringBuilder sb)
        {
            // Hidden attributes are hidden at initialization only outside grid columns and outside
            // free-style grids. Free-style grids use AppendFreeStyleRefreshCode.
            if (Visible == false && !(Parent is GridColumnsNode) && !this.IsInsideParentType<FreeStyleGridNode>())
            {
                HideAttribute(sb);
            }
        }

        public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
            // Unlike initialization, this checks only Visible and not the placement.
            if (!Visible)
            {
                HideAttribute(sb);
            }
        }

        public Jalnora.Genexus.Common.eDBType DataType
        {
            get 
            {
                // The referenced object is resolved on every read and must be an attribute for
                // Type to be read.
                Jalnora.Genexus.Common.Objects.Attribute att = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                return att.Type;
            }         
        }

        public ITypedObject TypeInfo
        {
            get 
            {
                // Exposes the resolved attribute as the type source, so its type information comes
                // from the attribute itself.
                return GetAttribute();                
            }        
        }

        public string ValueExpression
        {
            get 
            {
                // The value expression is the referenced attribute's name, resolved on each read.
                Jalnora.Genexus.Common.Objects.Attribute att = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                return att.Name;
            }        
        }

        public string EffectiveVarAttName
        {
            // Attribute nodes have no separate variable, so the effective name is the attribute
            // name.
            get { return ValueExpression; }
        }

        public bool ForceGenerateSeparateDescription
        {
            get 
            {
                // Detects a user override by comparing names as strings. For example, a default of
                // TextBlock_TrnAttDesc and a chosen class MyDesc give true, while leaving the
                // default gives false.
                return (this.DescriptionTheme.ToString() != this.GetDescriptionThemeDefaultValue().ToString());
            }
        }

        // Always true for this node.
        public bool IsVariableControl { get { return true; } }

        public string GetContextualHelpValue()
        {
            return string.Empty;
        }

        public string GetContextualHelpImageControlName()
        {
            return null;
        }

        public string GetDescriptionTheme()
        {
            // Null themes become empty strings, so callers can write the class directly.
            return DescriptionTheme == null ? string.Empty : DescriptionTheme.ToString();
        }

        public string GetTableContainerControlName()
        {
            // Resolves the "TableContainer" control id from the ControlDef templates.
            // HideAttribute hides this container when the attribute itself is not hidden.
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
            // LeftTextTheme's getter already falls back to an empty-name ClassType, so this
            // returns whatever that class converts to.
            return LeftTextTheme == null ? string.Empty : LeftTextTheme.ToString();
        }

        public string GetRightTextTheme()
        {
            return RightTextTheme == null ? string.Empty : RightTextTheme.ToString();
        }

        public string[] GetAvailableClasses()
        {
            // Splits the comma-separated setting and trims each entry; for example, "A, B ,C"
            // gives A, B and C. An empty setting yields one empty entry.
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(',').Select(s => s.Trim())
                .ToArray();

        }

        public override int GetHelpPageId()
        {
            // Grid columns and other placements open different help pages.
            return this.Parent is GridColumnsNode ? 20007 : 19988;
        }

        string IGridItem.InternalName
        {
            // The explicit interface member forwards to the node's own InternalName.
            get { return InternalName; }
        }
    }
}

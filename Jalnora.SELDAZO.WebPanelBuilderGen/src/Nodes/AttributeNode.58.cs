/*
 * Represents one attribute placed on a web panel form, either in an attributes section, in a
 * filter or as a grid column. Property values live in the node's property bag, and GetDefaultValue
 * and IsVisibleProperty back the resolver attributes on the properties, mostly branching on
 * whether the parent is a GridColumnsNode. Form output goes through GetWebForm for the HTML
 * generator or GetAbstractWebForm for the abstract theme; both start from the property
 * dictionaries built by GetPropertiesForAttributesSectionAttribute or
 * GetPropertiesForGridAttribute. GetVariables yields the form variables this node needs in its
 * grid context, and the Append methods write event-code lines into a caller's StringBuilder. Most
 * members resolve the referenced attribute through Attribute.GetName or GetAttribute, so they
 * expect Attribute to be set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.CommonUI.Controls.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.RequestComponents;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The class-level attributes set the node's type name, its icon, and the properties that drive
    // its caption and icon. They also declare variable and control name templates built on
    // {InternalName}; the first string of each (GridKey, RowSelectionVariable, TableContainer and
    // so on) is the id passed to GetVariableNameFromId, GetControlNameFromId and the FormVariable
    // constructor below.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameReadonly = true,
		CaptionProperties = "Attribute",
		ImageProperties = "NoSkip: Visible:Required")]
    [VariableDefAttribute("IsVisibleVariable", VariableVisibilityType_Enum.Private, "IsVisible_{InternalName}", true)]
    [VariableDefAttribute("GridKey", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
    [VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
    [VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
    [ControlDefAttribute("Label", ControlType_Enum.Static, ControlVisibilityType_Enum.Hide, "TextBlock_var_{InternalName}", true)]
    [ControlDefAttribute("TableContainer", ControlType_Enum.Static, ControlVisibilityType_Enum.Hide, "Table_Container_{InternalName}", true)]
    [ControlDefAttribute("RequiredTextBlock", ControlType_Enum.Static, ControlVisibilityType_Enum.Hide, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDefAttribute("LeftText", ControlType_Enum.Static, ControlVisibilityType_Enum.Hide, "{InternalName}_var_LeftText", true)]
    [ControlDefAttribute("RightText", ControlType_Enum.Static, ControlVisibilityType_Enum.Hide, "{InternalName}_var_RightText", true)]
    [ControlDefAttribute("RunTimeSelectionTextBlock", ControlType_Enum.Static, ControlVisibilityType_Enum.Hide, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
        IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        
        // Only a change to the Attribute property is handled here. The attribute's name becomes
        // the candidate internal name, and then the designer part is asked to apply it, so the
        // candidate must be set before SetNewInternalName runs.
        public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
        {
            if (e.Name == "Attribute")
            {
                string val = (string)Attribute.GetName(this.FormDesignerPart.Model);

                this.CandidateInternalName = val;
                this.FormDesignerPart.SetNewInternalName(this);
            }
        }

        #region Designer Properties

        // Inside grid columns NoSkip is passed as false because IsVisibleProperty hides that
        // property there, so a stored NoSkip value never changes a column's icon.
        public override string ImageName
        {
            get
            {
                if (Parent is GridColumnsNode)
                    return IconHelper.GetIconNameFromProperties(true, Visible, false, false);
                else
                    return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
            }
        }

        // Falls back to the base caption until an attribute is referenced; after that the caption
        // tracks the attribute's name in the model.
        public override string InternalCaption
        {
            get
            {
                if (this.Attribute == null)
                    return base.InternalCaption;

                return (string)this.Attribute.GetName(FormDesignerPart.Model);
            }
        }

        // Resolves the reference against the model and returns null when the resolved object is
        // not an Attribute. It dereferences Attribute directly, so callers need Attribute to be
        // set.
        public Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
        {
            return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute; 
        }

        // NotNull together with AllowNone = false and AllowMissingObject = false restricts the
        // editor to an existing attribute. Changes to this property reach
        // PropertyValueChangedHandler, which renames the node.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public Jalnora.Architecture.Common.Objects.KBObjectReference Attribute
        {
            
            // The bag key "Attribute" is the same string that GetDefaultValue and
            // IsVisibleProperty read back, so renaming the key here means changing it in those
            // methods too.
            get { return this.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute"); }
            
            set { this.SetPropertyValue("Attribute", value); }
        }

        // The default comes from the Description case of GetDefaultValue: a singularized internal
        // name when no attribute is set, otherwise the attribute's description.
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [NodePropertyDefinition]
        public string Description
        {
            get { return this.GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return this.GetPropertyValue<bool>("Visible"); }
            set { this.SetPropertyValue("Visible", value); }
        }

        // IsVisibleProperty hides NoSkip whenever the parent is exactly a GridColumnsNode.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        public bool NoSkip
        {
            get { return this.GetPropertyValue<bool>("NoSkip"); }
            set { this.SetPropertyValue("NoSkip", value); }
        }

        // Shown only while Visible is true in the property bag; GetProperties* emit a non-empty
        // tooltip as the "title" entry.
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange:Visible")]
        [NodePropertyDefinition]
        [Category("Form")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }

        // Hidden when the node is invisible or is a grid column. In the attributes section,
        // GetWebForm writes a non-empty value as a text block before the attribute.
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange:Visible")]
        [NodePropertyDefinition]
        [Category("Form")]
        public string LeftText
        {
            get { return GetPropertyValue<string>("LeftText"); }
            set { SetPropertyValue("LeftText", value); }
        }

        // Mirrors LeftText; GetWebForm writes a non-empty value as a text block after the
        // attribute.
        [Category("Form")]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange:Visible")]
        [NodePropertyDefinition]
        public string RightText
        {
            get { return GetPropertyValue<string>("RightText"); }
            set { SetPropertyValue("RightText", value); }
        }

        // Exported as "GxFormat", which holds the position of this value in Enum.GetValues order,
        // not the enum's underlying number.
        [NodePropertyDefinition]
        [Category("Form")]
        public Format_Enum Format
        {
            get { return GetPropertyValue<Format_Enum>("Format"); }
            set { SetPropertyValue("Format", value); }
        }

        // IsVisibleProperty shows this only for image-type attributes, and only those get a
        // default, taken from the description.
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Attribute")]
        public string AlternateText
        {
            get { return GetPropertyValue<string>("AlternateText"); }
            set { SetPropertyValue("AlternateText", value); }
        }

        // Only visible for grid columns. AppendConditionalCellClassCode turns each condition and
        // class pair into a Case branch.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ConditionalThemeClasses ConditionalCellClasses
        {
            get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
            set { SetPropertyValue("ConditionalCellClasses", value); }
        }

        // When true, the grid-column property set also gets ColReadOnly = true.
        [NodePropertyDefinition]
        [Category("Behaviour")]
        [DefaultValue(false)]
        public bool ReturnOnClick
        {
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            set { SetPropertyValue("ReturnOnClick", value); }
        }

        // Defaults to true only when the node is one of its grid's GridAttributes and the
        // attribute's name is in the primary key of the grid base transaction's root level.
        [NodePropertyDefinition]
        [Category("Behaviour")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Description("Include In Selection Key")]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { SetPropertyValue("SelectedKey", value); }
        }

        // Visible only for grid columns whose grid, the grandparent GridNode, itself allows
        // runtime column selection.
        [NodePropertyDefinition]
        [Category("Behaviour")]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool AllowRuntimeColumnSelection
        {
            get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        // Needs both the grid's and this column's AllowRuntimeColumnSelection to be true before it
        // is shown.
        [NodePropertyDefinition]
        [Category("Behaviour")]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
        public bool SelectedByDefault
        {
            get { return GetPropertyValue<bool>("SelectedByDefault"); }
            set { SetPropertyValue("SelectedByDefault", value); }
        }

        // Read through GetClassType rather than GetPropertyValue; the default class depends on
        // placement (grid column, filter, box or transaction-style section), see the Theme case of
        // GetDefaultValue.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Appearance")]
        [BaseClassTypeAttribute(BaseClassTypesEnum.PELRETEC_ThemeClasses)]
        [Description("Class")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        // Shown only when a description exists and the node is not a grid column. Its default
        // comes from GetDescriptionThemeDefaultValue, which ForceGenerateSeparateDescription also
        // compares against.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Appearance")]
        [BaseClassTypeAttribute(BaseClassTypesEnum.DesignSystem)]
        [Description("Description Class")]
        public ClassType DescriptionTheme
        {
            get { return (ClassType)GetClassType(this, "DescriptionTheme"); }
            set { SetPropertyValue("DescriptionTheme", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassTypeAttribute(BaseClassTypesEnum.DesignSystem)]
        [BaseDesignerNodeVisibleResolver("LeftText")]
        [Description("Left Text Class")]
        public ClassType LeftTextTheme
        {
            // When GetClassType yields null, the getter returns a ClassType with an empty name
            // instead, so callers receive an object rather than null.
            get { return (ClassType)GetClassType(this, "LeftTextTheme") ?? new ClassType(this.FormDesignerPart.Model, ""); }
            set { SetPropertyValue("LeftTextTheme", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassTypeAttribute(BaseClassTypesEnum.DesignSystem)]
        [BaseDesignerNodeVisibleResolver("RightText")]
        [Description("Right Text Class")]
        public ClassType RightTextTheme
        {
            get { return (ClassType)GetClassType(this, "RightTextTheme") ?? new ClassType(this.FormDesignerPart.Model, ""); }
            set { SetPropertyValue("RightTextTheme", value); }
        }

        // The default copies the referenced attribute's own AutoResize setting, or true when no
        // attribute is set.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public bool AutoResize
        {
            get { return GetPropertyValue<bool>("AutoResize"); }
            set { SetPropertyValue("AutoResize", value); }
        }

        // MeasureValidResolver checks the entered measure. The property is hidden while AutoResize
        // is on, and its default is the attribute's GxWidth outside grid columns and empty inside
        // them.
        [NodePropertyDefinition(ValidResolverType= typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]        
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // Same rules as Width, except that the default comes from the attribute's GxHeight.
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [Category("Appearance")]

        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        // The four responsive flags are shown only for grid columns on abstract-theme forms. This
        // one defaults to true for the first column, or, when the grid has a base transaction, for
        // a description attribute of that transaction.
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        // The defaults cascade downward. ShowInSmall follows ShowInMedium, which follows
        // ShowInLarge (default true), so clearing only ShowInLarge makes Medium and Small default
        // to false as well.
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }

        // A node that is one of the GridAttributes of a grid directly under a
        // MultipleSelectionNode is reported as an error and fails validation; every other
        // placement passes.
        protected override Boolean InternalValidateData(OutputMessages output)
        {
            if (IsMultirowGridData)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Error, new ObjectDesigner.FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        // Supplies defaults for properties that carry BaseDesignerNodeDefaultValueResolver. The
        // return value says whether a value was produced, and an unknown name throws
        // WebPanelDesignerException. Several cases test the supplied bag's Attribute for null but
        // then resolve the attribute through GetAttribute, which reads this node's own Attribute
        // property.
        public Boolean GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
        {
            switch (propertyName)
            {
                case "Theme":
                    {
                        // This is an exact type match, so a subclass of GridColumnsNode falls
                        // through to the filter and section branches.
                        if (Parent.GetType() == typeof(GridColumnsNode))
                        {
                            // A grid column without an attribute yields null, and the case then
                            // returns false. Image attributes get Attribute_Image_Grid; every
                            // other type gets Attribute_Grid.
                            if (properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute") == null)
                                value = null;
                            else if (GetAttribute().Type == Jalnora.Genexus.Common.eDBType.IMAGE)
                                value = new ClassType(this.FormDesignerPart.Model, "Attribute_Image_Grid");
                            else
                                value = new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
                        }
                        else if (IsInsideParentType<FiltersNode>())
                            value = new ClassType(this.FormDesignerPart.Model, "Attribute_Filter");
                        else
                        {
                            // Uses the nearest AttributesNode ancestor. If that section sits
                            // directly in a grid or a multiple selection, the Attribute_Box class
                            // is used; otherwise Attribute_Trn.
                            var attributesNode = this.GetParent<AttributesNode>();
                            if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                                value = new ClassType(this.FormDesignerPart.Model, "Attribute_Box");
                            else
                                value = new ClassType(this.FormDesignerPart.Model, "Attribute_Trn");
                        }
                    }
                    return value != null;

                case "LeftTextTheme":
                    {
                        // The root element is cast to WebFormNode, so this case relies on the
                        // form's root being one. Abstract-theme forms use SideLabel for both side
                        // texts.
                        if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.AbstractTheme)
                            value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
                        else
                            value = new ClassType(this.FormDesignerPart.Model, "TextBlock_LeftText");
                    }
                    return value != null;

                case "RightTextTheme":
                    {
                        if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.AbstractTheme)
                            value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
                        else
                            value = new ClassType(this.FormDesignerPart.Model, "TextBlock_RightText");
                    }
                    return value != null;

                case "DescriptionTheme":
                    {
                        // Always reports success, because GetDescriptionThemeDefaultValue never
                        // returns null.
                        value = GetDescriptionThemeDefaultValue();
                        return true;
                    }
                case "ShowInExtraSmall":
                    {
                        // Finds the nearest BaseGridNode by walking the parent chain.
                        BaseGridNode grid = GetParentBaseGridNode();
                        if (grid == null || grid.BaseTrn == null)
                        {
                            // Without a grid or a base transaction, only the parent's first child
                            // defaults to visible. For columns A, B and C, A gets true and B and C
                            // get false.
                            value = Object.ReferenceEquals(((IEnumerable<BaseDesignerNode>)((BaseDesignerNode)Parent).Children).First(), this);
                        }
                        else
                        {
                            // Matches transaction attributes by name and takes the first match;
                            // the result is true only when that attribute is a description
                            // attribute. The as cast assumes BaseTrn resolves to a Transaction.
                            Transaction trn = grid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
                            var trnAttributes = trn.Structure.GetAttributes().Where(tAtt => tAtt.Name == (string)Attribute.GetName(this.FormDesignerPart.Model));
                            value = trnAttributes != null && trnAttributes.Count() > 0 && trnAttributes.First().IsDescriptionAttribute;
                        }
                        return true;
                    }
                case "ShowInSmall":
                    // Reads the sibling flag from the same bag, which gives the Large to Medium to
                    // Small cascade.
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;

                // Without an attribute, the description is the singular form of the internal name.
                // With one, the helper is called with true outside grid columns and false inside
                // them.
                case "Description":
                    if (properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute") == null)
                        value = Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
                    else if (Parent.GetType() != typeof(GridColumnsNode))
                        value = DescriptionHelper.GetSingleAttributeDescription(((ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>(), GetAttribute(), true);
                    else
                        value = DescriptionHelper.GetSingleAttributeDescription(((ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>(), GetAttribute(), false);
                    return true;

                case "Width":                    
                case "Height":
                    {
                        // Width and Height share one case; the property name picks GxWidth or
                        // GxHeight. They come out empty when there is no attribute, when it does
                        // not resolve, or inside a grid column.
                        if (properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute") == null)
                        {
                            value = "";
                            return true;
                        }

                        Jalnora.Genexus.Common.Objects.Attribute att = GetAttribute();
                        if (att == null || Parent is GridColumnsNode)
                            value = "";
                        else
                            value = att.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                        return true;
                    }
                case "AutoResize":
                    // An unset attribute defaults to auto-resizing. Otherwise the attribute's own
                    // AutoResize property is used, and GetAttribute must resolve to a non-null
                    // attribute.
                    if (properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute") == null)
                        value = true;
                    else
                        value = GetAttribute().GetPropertyValue<bool>("AutoResize");
                    return true;
                // Only image attributes get a default, copied from the bag's description value.
                // For every other type the value stays null and the case returns false.
                case "AlternateText":
                    {
                        value = null;
                        if (IsImageAttribute(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("attribute"), this.FormDesignerPart.Model))
                            value = properties.GetPropertyValue<string>("description");

                        return value != null;
                    }
                // Starts from false and turns true only after the three grid checks and a
                // primary-key match by name; it reports success either way.
                case "SelectedKey":
                    {
                        value = false;
                        BaseGridNode grid = this.GetParent<BaseGridNode>();
                        if (grid != null && grid.GridAttributes.Contains(this) && grid.BaseTrn != null)
                        {
                            Transaction trn = grid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
                            if (((TransactionLevel)trn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == GetAttribute().Name) != null)
                                value = true;
                        }
                        return true;
                    }
                default:
                    // Any property name not handled above is a resolver mismatch and raises an
                    // error naming the property and the node path.
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        // Abstract-theme forms use Label. Otherwise the class depends on the container: filters,
        // box sections or transaction-style sections. A "_Block" suffix is added when
        // DescriptionLayout is "Top", so a filter with top layout gets TextBlock_FilterDesc_Block.
        private ClassType GetDescriptionThemeDefaultValue()
        {
            if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.AbstractTheme)
                return new ClassType(this.FormDesignerPart.Model, "Label");
            else if (IsInsideParentType<FiltersNode>())
                return new ClassType(this.FormDesignerPart.Model, String.Format("TextBlock_FilterDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));

            var parent = this.GetParent<AttributesNode>();
            if (parent != null && (parent.Parent is BaseGridNode || parent.Parent is MultipleSelectionNode))
                return new ClassType(this.FormDesignerPart.Model, String.Format("TextBlock_BoxTitle{0}", DescriptionLayout == "Top" ? "_Block" : ""));
            else
                return new ClassType(this.FormDesignerPart.Model, String.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
        }

        // Climbs the Parent chain, casting each step to BaseDesignerNode, until it finds a
        // BaseGridNode or runs out of parents; the result is null when there is no grid above.
        private BaseGridNode GetParentBaseGridNode()
        {
            var parent = (BaseDesignerNode) Parent;
            while (parent != null && !(parent is BaseGridNode))
                parent = (BaseDesignerNode)parent.Parent;
            return (BaseGridNode)parent;
        }

        // Decides whether the property grid shows a property that carries
        // BaseDesignerNodeVisibleResolver. It reads the supplied bag and this node's Parent, and
        // an unknown name throws WebPanelDesignerException.
        public Boolean IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Width":
                case "Height":
                    // Explicit sizes are editable only while AutoResize is off, matching the
                    // generators, which emit sizes only in that case.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");

                case "DescriptionTheme":
                    if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
                        return false;
                    // A description class only makes sense when there is a description, and grid
                    // columns do not render one here.
                    return Parent.GetType() != typeof(GridColumnsNode);

                case "LeftTextTheme":
                    // Reads this node's Visible property and not the bag's, while Tooltip below
                    // reads the bag.
                    if (!Visible || string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
                        return false;
                    return Parent.GetType() != typeof(GridColumnsNode);

                case "RightTextTheme":
                    if (!Visible || string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
                        return false;
                    return Parent.GetType() != typeof(GridColumnsNode);

                case "LeftText":
                case "RightText":
                    if (!Visible)
                        return false;
                    return Parent.GetType() != typeof(GridColumnsNode);

                case "AlternateText":
                    return IsImageAttribute(propertyBag.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("attribute"), this.FormDesignerPart.Model);

                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");

                case "NoSkip":
                    return Parent.GetType() != typeof(GridColumnsNode);

                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // Responsive breakpoint flags apply only to grid columns, and only when the
                    // form uses the abstract theme generator.
                    if (!(Parent is GridColumnsNode))
                        return false;
                    return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.AbstractTheme;

                case "AllowRuntimeColumnSelection":
                    if (!(Parent is GridColumnsNode))
                        return false;
                    // Relies on the grandparent being a GridNode; for any other grid type the as
                    // cast yields null.
                    return (((BaseDesignerNode)Parent).Parent as GridNode).AllowRuntimeColumnSelection;

                case "SelectedByDefault":
                    // Both the grid-level and the column-level runtime selection must be on before
                    // the column's default selection state matters.
                    if (!(Parent is GridColumnsNode) || !(((BaseDesignerNode)Parent).Parent as GridNode).AllowRuntimeColumnSelection)
                        return false;
                    return this.AllowRuntimeColumnSelection;

                case "ConditionalCellClasses":
                    return Parent is GridColumnsNode;

                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        // Returns false for a null reference or for a reference that does not resolve to an
        // Attribute, and true only for the IMAGE data type.
        private Boolean IsImageAttribute(Jalnora.Architecture.Common.Objects.KBObjectReference kbObjectReference, Jalnora.Architecture.Common.Objects.KBModel model)
        {
            if (kbObjectReference == null)
                return false;

            Jalnora.Genexus.Common.Objects.Attribute attr = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
            if (attr == null)
                return false;

            return attr.Type == Jalnora.Genexus.Common.eDBType.IMAGE;
        }

        // Produces a text block named TextBlock_att_{InternalName} that carries the description,
        // using the description class or an empty class name.
        public string GenerateWebDescription
        {
            get
            {
                return WebForm.TextBlock(String.Format("TextBlock_att_{0}", InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description);
            }
        }

        // Builds the property set for an attribute outside a grid. GxFormat goes in first and the
        // ControlInfo child adds its entries next. Dictionary.Add throws on a key that already
        // exists, so ControlInfo must not also write GxFormat, AutoResize, title, alt, GxWidth or
        // GxHeight.
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();

            // Example: if Format is the third value in Enum.GetValues order, GxFormat is 2.
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

            ControlInfoNode node;
            if ((node = SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
            {
                node.GetControlInfoProperties(properties);
            }
            
            properties.Add("AutoResize", AutoResize);

            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                // The tooltip goes through ParseQuotesInText before it becomes the title.
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }
 
            if (!string.IsNullOrEmpty(this.AlternateText))
                properties.Add("alt", this.AlternateText);

            // Sizes are written only while auto-resize is off, and only when they are non-empty.
            if (!AutoResize)
            {
                if (!string.IsNullOrEmpty(Width)) properties.Add("GxWidth", Width);
                if (!string.IsNullOrEmpty(Height)) properties.Add("GxHeight", Height);
            } 

            return properties;
        }
        // The grid-column version of the property set uses the Col-prefixed keys (ColAutoResize,
        // ColWidth) but a plain Height, and adds GxFormat last. As above, ControlInfo must not add
        // any key that this method adds later.
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();

            properties.Add("ReturnOnClick", ReturnOnClick);

            // A column that returns on click is also made read-only.
            if (ReturnOnClick)
            {
                properties.Add("ColReadOnly", true);
            }

            ControlInfoNode node;
            if ((node = SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
            {
                node.GetControlInfoProperties(properties);
            }

            properties.Add("ColAutoResize", this.AutoResize);

            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }

            if (!string.IsNullOrEmpty(this.AlternateText))
                properties.Add("alt", this.AlternateText);

            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(Width)) properties.Add("ColWidth", Width);
                if (!string.IsNullOrEmpty(Height)) properties.Add("Height", Height);
            }

            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

            return properties;
        }

        // For an attributes section the output is, in order, an optional left text block, the
        // attribute and an optional right text block. For a grid column it is a single grid
        // attribute that carries the description and the Visible flag.
        public String GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (! (this.Parent is GridColumnsNode))
            {
                string attrName = (string)Attribute.GetName(this.FormDesignerPart.Model);

                var properties = GetPropertiesForAttributesSectionAttribute();

                if (!string.IsNullOrEmpty(LeftText))
                    sb.Append(WebForm.TextBlock(String.Format("{0}_att_LeftText", InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(
                        attrName,
                        Theme != null ? Theme.ToString() : string.Empty,
                        null,
                        properties));

                if (!string.IsNullOrEmpty(RightText))
                    sb.Append(WebForm.TextBlock(String.Format("{0}_att_RightText", InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
            }
            else
            {
                var properties = GetPropertiesForGridAttribute();
                // Set with the indexer, so it replaces any ColumnClass that ControlInfo supplied.
                // Sorting classes are requested only when an order exists for this attribute and
                // server-side header sorting is enabled.
                properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(OrderExistsForAttribute() && ((ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer));
                sb.Append(WebForm.GridAttribute(
                    (String)Attribute.GetName(this.FormDesignerPart.Model),
                    Theme != null ? Theme.ToString() : string.Empty,
                    this.Description,
                    this.Visible,
                    null,
                    properties));
            }                       

            return sb.ToString();            
        }

        // Grid columns and section attributes use different abstract layouts. Left and right texts
        // are not written by either path.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (Parent is GridColumnsNode)
                return GetResponsiveWebFormGrid();
            else
                return GetResponsiveWebFormAttributesSection();
        }

        private string GetResponsiveWebFormAttributesSection()
        {
            var attrName = (string)Attribute.GetName(this.FormDesignerPart.Model);

            // Uses the same base property set as the HTML path and then adds the abstract-only
            // label position.
            var properties = GetPropertiesForAttributesSectionAttribute();
            AppendAbstractSpecificProperties(properties);

            return WebLayoutHelper.Attribute(
                attrName,
                Theme != null ? Theme.ToString() : string.Empty,
                Description,
                null,
                properties);
        }

        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            // Suppresses the built-in label when there is no description, or when WebFormHelper
            // decides the description is generated as a separate control.
            if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
            {
                properties["labelPosition"] = "None";
            }
        }

        private string GetResponsiveWebFormGrid()
        {
            var properties = GetPropertiesForGridAttribute();
            // Responsive column classes also take the four breakpoint flags. ColVisible is written
            // here because this layout call, unlike WebForm.GridAttribute, receives no visibility
            // argument.
            properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(OrderExistsForAttribute() && ((ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
            properties["ColVisible"] = this.Visible;

            return WebLayoutHelper.SimpleGridAttribute(
                    (String)Attribute.GetName(this.FormDesignerPart.Model),
                    Theme != null ? Theme.ToString() : string.Empty,
                    this.Description,
                    null,
                    properties);
        }

        // True when the nearest GridNode generates the order-by control and one of its
        // SimpleOrderNodes refers to the same attribute, compared by EntityKey. This needs a
        // GridNode ancestor and, once the first test passes, an OrdersNode child.
        private bool OrderExistsForAttribute()
        {
            var parent = this.GetParent<GridNode>();
            return parent.ShouldGenerateOrderByUserControl() && parent.GetChildByType<OrdersNode>().GetChildrenByType<SimpleOrderNode>().Any(so => so.Attribute.EntityKey == this.Attribute.EntityKey);
        }

        // An iterator, so the checks run only as the caller enumerates. It yields up to four
        // variables, and the ids match the VariableDef attributes on the class, which turn them
        // into named variables.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            // The grid key variable is based on the attribute itself, so it takes on the
            // attribute's type.
            if (this.SelectedKey && this.NeedShowGridKey)
            {
                var variable = new Variable(varParts);
                variable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                yield return new FormVariable(variable, "GridKey");
            }

            // The boolean visibility flag is needed only for visible columns of a GridNode that
            // allows runtime column selection and generates grid settings.
            if (this.Visible && this.NeedsIsVisibleVariable())
            {
                var variable = new Variable(varParts);
                variable.Type = eDBType.BOOLEAN;

                yield return new FormVariable(variable, "IsVisibleVariable");
            }

            // A row selection variable based on the attribute, needed under the conditions checked
            // in GenerateRowSelectionVariable.
            if (this.GenerateRowSelectionVariable)
            { 
                Variable variableGrid_RowSelection = new Variable(varParts);
                variableGrid_RowSelection.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(variableGrid_RowSelection, "RowSelectionVariable");
            }

            var grid = this.GetParent<BaseGridNode>();

            // A summary variable is added only when the grid lists this item in its selection
            // summary.
            if (grid != null && grid.ContainsGridItemInSummary(this))
            {
                var variable = new Variable(varParts);
                variable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(variable, "SelectionSummaryVariable");
            }
        }


        #endregion

        #region MasterPage
        // Takes the layout from the nearest AttributesNode, else from the nearest FiltersNode,
        // else uses "Left". A "Top" value switches the description classes to their "_Block"
        // variants.
        public string DescriptionLayout
        {
            get
            {
                IDescriptionsLayout el = CommonHelpers.GetParentType<AttributesNode>(this);
                if (el == null)
                {
                    el = CommonHelpers.GetParentType<FiltersNode>(this);
                    if (el == null)
                        return "Left";
                }
                return el.DescriptionsLayout;
            }
        }

        #endregion

        #region Grid

        // True only for a node that is listed in the GridAttributes of the grid directly under its
        // nearest MultipleSelectionNode; InternalValidateData rejects this case.
        private bool IsMultirowGridData
        {        
            get
            {
                MultipleSelectionNode m = CommonHelpers.GetParentType<MultipleSelectionNode>(this);
                if (m == null)
                    return false;
                BaseGridNode grid = m.GetChildByType<BaseGridNode>();
                return grid != null && grid.GridAttributes.Contains(this);
            }
        }

        // True only when the node is a grid attribute of its nearest BaseGridNode and that grid
        // generates a grid key.
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode grid = this.GetParent<BaseGridNode>();
                if (grid != null)
                {
                    return grid.GridAttributes.Contains(this) && grid.NeedGenerateGridKey;
                }
                return false;
            }
        }

        // The id strings here must match the ids declared in the VariableDef attributes on the
        // class.
        public string GridKeyVariableName
        {
            get
            {
                return GetVariableNameFromId("GridKey");
            }
        }

        public string GridRowSelectionVariableName
        {
            get
            {                
                return GetVariableNameFromId("RowSelectionVariable");
            }
        }

        public string SelectionSummaryVariableName
        {
            get
            {
                return GetVariableNameFromId("SelectionSummaryVariable");
            }
        }


        // Gives grid controls the same property set that grid columns use in the HTML path,
        // without the ColumnClass that GetWebForm adds.
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return GetPropertiesForGridAttribute();
        }

        #region GridServer
        // Data types that cannot be selected stop first; then the node must be a grid attribute of
        // a grid that uses the new row selection. The final answer is HasMultirrow, and its three
        // out values are discarded.
        public bool GenerateRowSelectionVariable
        {
            get
            {
                if (EDBTypeHelper.IsSelectionUnsupportedDataType(Attribute, this.FormDesignerPart.Model))
                {
                    return false;
                }

                BaseGridNode grid = this.GetParent<BaseGridNode>();
                if (grid == null)
                {
                    return false;
                }

                if (grid.GridAttributes.Contains(this) && grid.ShouldGenerateNewRowSelection())
                {
                    bool a, b, c;
                    return grid.HasMultirrow(out a, out b, out c);
                }
                return false;
            }
        }
        #endregion

        // Looks for the nearest GridNode, not any BaseGridNode, so other grid kinds never get an
        // IsVisible variable.
        private bool NeedsIsVisibleVariable()
        {
            GridNode grid = this.GetParent<GridNode>();
            return grid != null && grid.AllowRuntimeColumnSelection && grid.ShouldGenerateGridSettings();
        }


        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        #endregion

        #region Code Property
        // Writes one assignment line of event code. With classes X and Y the line reads
        // Name.ColumnHeaderClass = ThemeClass:X + !" " + ThemeClass:Y. The abstract-theme branch
        // passes OrderExistsForAttribute without the server-sorting setting that the HTML branch
        // also requires.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string varName = (string)this.Attribute.GetName(this.FormDesignerPart.Model);

            List<string> classes;
            if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.AbstractTheme)
                classes = WebLayoutHelper.GetResponsiveColumnClasses(OrderExistsForAttribute(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            else
                classes = WebLayoutHelper.GetHTMLColumnClasses(OrderExistsForAttribute() && ((ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);

            var allclasses = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine(String.Concat(varName, ".ColumnHeaderClass = ", allclasses));

        }

        // With conditional classes, this writes a Do Case block with one Case per condition, each
        // assigning the base classes plus that condition's class, then Otherwise and the default
        // assignment, then EndCase. Without conditional classes only the default assignment is
        // written.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string varName = (string)Attribute.GetName(this.FormDesignerPart.Model);

            List<string> classes;

            if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.AbstractTheme)
                classes = WebLayoutHelper.GetResponsiveColumnClasses(OrderExistsForAttribute(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            else
                classes = WebLayoutHelper.GetHTMLColumnClasses(OrderExistsForAttribute() && ((ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);

            // Both a null ConditionalCellClasses and an empty list count as having no conditional
            // classes.
            bool hasConditionalClasses = this.ConditionalCellClasses != null && !this.ConditionalCellClasses.ConditionalClasses.IsEmpty();

            if (hasConditionalClasses)
            {
                var allclasses = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());

                sb.AppendLine("Do Case");
                foreach (ConditionalThemeClass item in this.ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine("Case " + item.Condition);
                    sb.AppendLine(String.Concat(varName, ".ColumnClass = ",
                           allclasses, " + !\" \" + ThemeClass:", item.ClassName));

                }
                sb.AppendLine("Otherwise");
            }

            // The row class is appended only after the Case lines are built, so it reaches only
            // the default assignment. With base class C and row class R, a matched case gets C
            // plus its own class, and Otherwise gets C plus R.
            if (!String.IsNullOrEmpty(rowClass))
                classes.Add(rowClass);

            var classesresponseve = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());


            sb.AppendLine(String.Concat(varName, ".ColumnClass = ",
                               classesresponseve));
            if (hasConditionalClasses)
            {
                sb.AppendLine("EndCase");
            }
        }


        // The HTML generator hides the attribute control itself. Under the abstract theme,
        // WebFormHelper decides between hiding the attribute and hiding its table container.
        private void HideAttribute(StringBuilder sb)
        {

            if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.AbstractTheme)
            {
                sb.AppendLine(String.Concat(this.Attribute.GetName(this.FormDesignerPart.Model), ".Visible = False"));
                return;
            }

            if (WebFormHelper.ShouldHideItem(this))
                sb.AppendLine(String.Concat(this.Attribute.GetName(this.FormDesignerPart.Model), ".Visible = False"));
            else
                sb.AppendLine(String.Concat(GetTableContainerControlName(), ".Visible = False"));
        }

        // Grid columns get no initialization code. Invisible attributes inside a free-style grid
        // are hidden by AppendFreeStyleRefreshCode instead of here.
        public void AppendInitializationCode(StringBuilder sb)
        {
            if (this.Parent is GridColumnsNode)
            {
                return;
            }
            if (!this.Visible && !(this.IsInsideParentType<FreeStyleGridNode>()))
                HideAttribute(sb);
        }

        public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
            if (!this.Visible)
                HideAttribute(sb);
        }
        #endregion

        #region IBaseGridItem

        // Resolves the attribute again on every read and needs it to resolve to a non-null
        // attribute.
        public Jalnora.Genexus.Common.eDBType DataType
        {
            get { return (GetAttribute()).Type; }
        }
        public Jalnora.Genexus.Common.ITypedObject TypeInfo
        {
            get { return this.GetAttribute(); }
        }

        // The value expression is the attribute's name; EffectiveVarAttName returns the same
        // string.
        public string ValueExpression
        {
            get { return (this.GetAttribute()).Name; }
        }

        public string EffectiveVarAttName
        {
            get { return ValueExpression; }
        }


        // Attribute items never report themselves as required.
        public bool Required
        {
            get { return false; }
        }
        #endregion

        #region IAbstractWebFormItem

        // True when the stored description class differs by name from the default that would be
        // computed now. DescriptionTheme must be non-null here.
        public bool ForceGenerateSeparateDescription
        {
            get { return DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString(); }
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

        // Converts a missing class to an empty string so that callers can concatenate it directly.
        public string GetDescriptionTheme()
        {
            if (this.DescriptionTheme == null)
                return String.Empty;
            else
                return this.DescriptionTheme.ToString();
        }

        public string GetTableContainerControlName()
        {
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

        // LeftTextTheme substitutes an empty-name class when none is set, so the null branch here
        // only matters if that getter changes.
        public string GetLeftTextTheme()
        {
            if (LeftTextTheme == null)
                return String.Empty;
            else
                return LeftTextTheme.ToString();
        }

        public string GetRightTextTheme()
        {
            if (RightTextTheme == null)
                return String.Empty;
            else
                return RightTextTheme.ToString();
        }
        #endregion
        #region IGetAvailableConditionalColumnClasses
        // Splits the comma-separated list from the settings and trims each entry. "A, B ,C" gives
        // A, B and C, and empty entries such as the middle of "A,,B" stay as empty strings.
        public string[] GetAvailableClasses()
        {
            return ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AvailableConditionalClasses.Split(new char[] { ',' }).Select(s => s.Trim()).ToArray();
        }
        #endregion
        // Grid columns and other placements open different help pages.
        public override int GetHelpPageId()
        {
            return Parent is GridColumnsNode ? 20007 : 19988;
        }

        #region IGridItem Members

        // The explicit interface member forwards to the node's own InternalName.
        string IGridItem.InternalName
        {
            get { return InternalName; }
        }

        #endregion
    }
}

/*
 * Models one knowledge-base attribute placed on a web panel form, either as a field in an
 * attributes or filters section or as a grid column (when its parent is a GridColumnsNode), and
 * turns it into form markup, variables and generated code lines. Each property is stored in the
 * node's property bag, and GetDefaultValue and IsVisibleProperty act as the resolvers that the
 * property attributes point at, choosing defaults and designer visibility from the parent node,
 * the referenced attribute and the form generator. GetWebForm and GetAbstractWebForm build their
 * output from two property dictionaries, one with grid column keys and one with section keys.
 * GetVariables and the initialization methods append variables and procedural lines such as
 * visibility and column class assignments. Most members resolve Attribute against
 * FormDesignerPart.Model, so the reference has to be set before they are called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Resolvers;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Language;
using Jalnora.Common.Properties;
using LanviRa.Resources;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Control Declarations

    // Each ControlDef declares a control by id, with a name template holding the node's internal
    // name; GetControlNameFromId below is given ids such as TableContainer, Label, LeftText and
    // RightText.
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AlwaysGenerate, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AlwaysGenerate, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AlwaysGenerate, "{InternalName}_var_LeftText", true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AlwaysGenerate, "Table_Container_{InternalName}", true)]

    #endregion

    #region Node Declarations

    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute",
         ImageProperties = "NoSkip: Visible:Required")]

    #endregion

    #region Variable Declarations
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AlwaysGenerate, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AlwaysGenerate, "TextBlock_var_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.AlwaysGenerate, "S_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.AlwaysGenerate, "IsVisible_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.AlwaysGenerate, "GridKey_{InternalName}", true)]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.AlwaysGenerate, "SelectionSummary_{InternalName}", true)]
    #endregion
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        #region Events Hanlders

        // When the Attribute property changes, the node is renamed after the newly chosen
        // attribute; changes to any other property are ignored.
        public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
        {
            if (e.Name == "Attribute")
            {
                // The candidate name has to be stored before SetNewInternalName runs, because that
                // call receives this node and works from the node's own state.
                CandidateInternalName = (string)Attribute.GetName(FormDesignerPart.Model);
                FormDesignerPart.SetNewInternalName(this);
            }
        }

        #endregion

        #region Overriden properties

            /// <summary>
            /// Gets the name of the icon.
            /// </summary>
            /// <value>
            /// The name of the icon.
            /// </value>
        public override string ImageName
        {
            // The icon is picked from four flags: the node is an attribute, it is visible, it is
            // NoSkip, and it is required. Required is always false here, which matches the
            // Required property further down.
            get
            {
                bool isAttribute = true;
                bool visibleProperty = Visible;
                bool noSkipProperty = NoSkip;
                bool requiredProperty = false;

                // Grid columns pass false for NoSkip because IsVisibleProperty hides NoSkip inside
                // a GridColumnsNode, so a value stored there should not change the icon.
                if (this.Parent is GridColumnsNode)
                    return IconHelper.GetIconNameFromProperties(isAttribute, visibleProperty, false, requiredProperty);
                else
                    return IconHelper.GetIconNameFromProperties(isAttribute, visibleProperty, noSkipProperty, requiredProperty);
            }
        }

        public override string InternalCaption
        {
            get
            {
                if (Attribute == null)
                    return base.InternalCaption; //es para el caso en el que arrastre un nodo nuevo de atributo y todavia no lo he seteado. Necesario para que no rompa.
                // Once an attribute is chosen, the tree caption is the attribute's name as
                // resolved in the current model, not the stored internal name.
                return (string)Attribute.GetName(this.FormDesignerPart.Model);
            }
        }

        #endregion

        #region Specific properties

        // Task 60446
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [NodePropertyDefinition(NotNull = true)]
        public KBObjectReference Attribute
        {
            // The property definition marks this reference as not null and the reference settings
            // reject both "none" and a missing object, so the rest of the class can resolve it
            // against the model.
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        // The default comes from the "Description" case of GetDefaultValue, which uses the
        // attribute's description, or the singular form of the internal name when no attribute is
        // set.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string Description
        {
            get { return GetPropertyValue<String>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        //Task #16683: Design - Web - Skip, NoSkip - Debe actualizarse lo visual de Skip en el Designer
        //OnParentChange es un hack, porque no hay un evento que me avise que el parent cambio. 
        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(true)]
        public bool Visible
        {
            // When false, Tooltip, LeftText and RightText and their themes are hidden in the
            // designer, and the initialization code emits a ".Visible = False" line through
            // HideAttribute.
            get { return GetPropertyValue<bool>("Visible"); }
            set { SetPropertyValue("Visible", value); }
        }

        //Task #16683: Design - Web - Skip, NoSkip - Debe actualizarse lo visual de Skip en el Designer
        //OnParentChange es un hack, porque no hay un evento que me avise que el parent cambio. En realidad se tendria que usar el atributo NodeDisplayAttribute.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool NoSkip
        {
            // IsVisibleProperty hides this property for grid columns. ImageName also ignores it
            // there.
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public String Tooltip
        {
            // Shown only while Visible is true. When it is non-empty, it is emitted as the "title"
            // property after its quotes are parsed by WebLayoutHelper.
            get { return GetPropertyValue<String>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public String LeftText
        {
            // Shown only for visible attributes outside grid columns. When non-empty, GetWebForm
            // places a text block before the attribute.
            get { return GetPropertyValue<String>("LeftText"); }
            set { SetPropertyValue("LeftText", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public String RightText
        {
            // Works like LeftText, but the text block is placed after the attribute in GetWebForm.
            get { return GetPropertyValue<String>("RightText"); }
            set { SetPropertyValue("RightText", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        public Format_Enum Format
        {
            // Emitted as "GxFormat", which holds the position of this value in Enum.GetValues
            // rather than the enum value itself.
            get { return GetPropertyValue<Format_Enum>("Format"); }
            set { SetPropertyValue("Format", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("Attribute")]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string AlternateText
        {
            // Visible and defaulted only when the attribute's type is BITMAP. For such attributes
            // the default copies the description, and a non-empty value is always emitted as
            // "alt".
            get { return GetPropertyValue<string>("AlternateText"); }
            set { SetPropertyValue("AlternateText", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ConditionalThemeClasses ConditionalCellClasses
        {
            // Shown only for grid columns. AppendConditionalCellClassCode turns each condition
            // into one Case branch of the generated column class code.
            get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
            set { SetPropertyValue("ConditionalCellClasses", value); }
        }

        [NodePropertyDefinition]
        [Category("Behaviour")]
        [DefaultValue(false)]
        public bool ReturnOnClick
        {
            // In grid output it is always written as "ReturnOnClick", and when true it also adds
            // ColReadOnly = true.
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            set { SetPropertyValue("ReturnOnClick", value); }
        }

        [NodePropertyDefinition]
        [Description("Include In Selection Key")]
        [Category("Behaviour")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool SelectedKey
        {
            // The default is true only for a grid attribute that belongs to the primary key of the
            // grid's base transaction. When true, GetVariables may add the GridKey variable.
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { SetPropertyValue("SelectedKey", value); }
        }

        [NodePropertyDefinition]
        [Category("Behaviour")]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool AllowRuntimeColumnSelection
        {
            // Shown only for a grid column whose grid has runtime column selection turned on.
            get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        [NodePropertyDefinition]
        [Category("Behaviour")]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
        public bool SelectedByDefault
        {
            // Shown only when both the grid and this column allow runtime column selection.
            get { return GetPropertyValue<bool>("SelectedByDefault"); }
            set { SetPropertyValue("SelectedByDefault", value); }
        }

        [NodePropertyDefinition]
        [Description("Class")]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.CSS)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType Theme
        {
            // GetClassType can return null here, so every caller checks for null before calling
            // ToString.
            get { return ((ClassType)GetClassType(this, "Theme")); }
            set { SetPropertyValue("Theme", value); }
        }

        [NodePropertyDefinition]
        [Description("Description Class")]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.Label)]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType DescriptionTheme
        {
            // Shown only outside grid columns and while Description is non-empty. Its default
            // comes from GetDescriptionThemeDefaultValue.
            get { return ((ClassType)GetClassType(this, "DescriptionTheme")); }
            set { SetPropertyValue("DescriptionTheme", value); }
        }

        [NodePropertyDefinition]
        [Description("Left Text Class")]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.Label)]
        [BaseDesignerNodeVisibleResolver("LeftText")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType LeftTextTheme
        {
            // The getter falls back to an empty ClassType instead of returning null.
            get { return (ClassType)GetClassType(this, "LeftTextTheme") ?? new ClassType(this.FormDesignerPart.Model, ""); }
            set { SetPropertyValue("LeftTextTheme", value); }
        }

        [NodePropertyDefinition]
        [Description("Right Text Class")]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.Label)]
        [BaseDesignerNodeVisibleResolver("RightText")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType RightTextTheme
        {
            // Falls back to an empty ClassType in the same way as LeftTextTheme.
            get { return (ClassType)GetClassType(this, "RightTextTheme") ?? new ClassType(this.FormDesignerPart.Model, ""); }
            set { SetPropertyValue("RightTextTheme", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public bool AutoResize
        {
            // The default copies the referenced attribute's AutoResize, or is true when no
            // attribute is set. While true, Width and Height are hidden and are not emitted.
            get { return GetPropertyValue<bool>("AutoResize"); }
            set { SetPropertyValue("AutoResize", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public string Width
        {
            // The default is the attribute's GxWidth, or empty for a grid column or when no
            // attribute is set. It is emitted as GxWidth in a section and as ColWidth in a grid.
            get { return GetPropertyValue<String>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public string Height
        {
            // The default is the attribute's GxHeight, or empty in the same cases as Width. It is
            // emitted as GxHeight in a section and as Height in a grid.
            get { return GetPropertyValue<String>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            // The default is computed in GetDefaultValue from the grid's base transaction or from
            // the column's position. It is shown only for grid columns under the Bootstrap
            // generator.
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        public bool ShowInSmall
        {
            // The default follows ShowInMedium, which follows ShowInLarge. So when none of them is
            // set, Small, Medium and Large are all true.
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInMedium
        {
            // The default follows ShowInLarge, and ShowInSmall in turn defaults to this value.
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        public bool ShowInLarge
        {
            // This is the top of the default chain, and its own default is true.
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }

        #endregion

        #region Data Validation

        /// <summary>
        /// Validates the data.
        /// </summary>
        /// <param name="output">The dialog output.</param>
        /// <returns></returns>
        protected override bool InternalValidateData(OutputMessages output)
        {
            // An attribute inside the grid of a multiple selection node is rejected. The error is
            // positioned at this node, and validation stops there.
            if (this.IsMultirowGridData)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;

        }

        #endregion

        #region "Design"

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Acts as the default-value resolver for every property that names one. A true return
            // means a default was supplied, and a false return means there is none. Any property
            // name without a case throws WebPanelDesignerException.
            switch (propertyName)
            {
                case "ShowInExtraSmall":
                    // Example: if the base transaction's attribute with the same name is its
                    // description attribute, the column shows on extra-small screens. With no base
                    // transaction, only the parent's first child shows there, so among columns A,
                    // B and C only A is true.
                    BaseGridNode baseGridNode = GetParentBaseGridNode();
                    if (baseGridNode != null && baseGridNode.BaseTrn != null)
                    {
                        Transaction baseTrn = baseGridNode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
                        IEnumerable<TransactionAttribute> trnAttributes = baseTrn.Structure.GetAttributes().Where(tAtt => tAtt.Name == (string)Attribute.GetName(FormDesignerPart.Model));
                        value = trnAttributes != null && trnAttributes.Count() > 0 && trnAttributes.First().IsDescriptionAttribute;
                    }
                    else
                    {
                        // Compares references, so this is true only when this node is exactly the
                        // first child.
                        value = ((BaseDesignerNode)Parent).Children.Cast<BaseDesignerNode>().First() == this;
                    }
                    return true;
                case "ShowInSmall":
                    // Reads the sibling value from the same property bag, so a ShowInMedium value
                    // set by the user flows down to ShowInSmall.
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                case "DescriptionTheme":
                    value = GetDescriptionThemeDefaultValue();
                    return true;
                case "Description":
                    // With no attribute, Pluralizer.ToSingular is applied to the internal name.
                    // With an attribute, DescriptionHelper is passed false for a grid column and
                    // true elsewhere.
                    KBObjectReference descriptionAttRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
                    if (descriptionAttRef == null)
                    {
                        value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
                    }
                    else
                    {
                        Jalnora.Genexus.Common.Objects.Attribute descriptionAtt = descriptionAttRef.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        if (this.Parent.GetType() == typeof(GridColumnsNode))
                            value = DescriptionHelper.GetSingleAttributeDescription(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>(), descriptionAtt, false);
                        else
                            value = DescriptionHelper.GetSingleAttributeDescription(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>(), descriptionAtt, true);
                    }
                    return true;
                case "RightTextTheme":
                    // Both side-text themes use "SideLabel" under Bootstrap and a side-specific
                    // TextBlock class under any other generator.
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Bootstrap)
                        value = new ClassType(this.FormDesignerPart.Model, "TextBlock_RightText");
                    else
                        value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
                    return value != null;
                case "LeftTextTheme":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Bootstrap)
                        value = new ClassType(this.FormDesignerPart.Model, "TextBlock_LeftText");
                    else
                        value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
                    return value != null;
                case "AutoResize":
                    // With no attribute the default is true. Otherwise it copies the attribute's
                    // own AutoResize property.
                    var attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
                    if (attRef == null)
                    {
                        value = true;
                    }
                    else
                    {
                        var att = attRef.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        value = att.GetPropertyValue<bool>("AutoResize");
                    }
                    return true;
                case "Theme":
                    // Starts as null, so a grid column without an attribute gets no default and
                    // returns false.
                    value = null;
                    if (this.Parent.GetType() == typeof(GridColumnsNode))
                    {
                        var themeAttRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
                        if (themeAttRef != null)
                        {
                            // In a grid column, BITMAP attributes get the image grid class and
                            // every other type gets the plain grid class.
                            if ((themeAttRef.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type == eDBType.BITMAP)
                                value = new ClassType(this.FormDesignerPart.Model, "Attribute_Image_Grid");
                            else
                                value = new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
                        }
                    }
                    else
                        if (this.IsInsideParentType<FiltersNode>())
                            value = new ClassType(FormDesignerPart.Model, "Attribute_Filter");
                        else
                        {
                            AttributesNode attributesNode = GetParent<AttributesNode>();
                            if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                                value = new ClassType(FormDesignerPart.Model, "Attribute_Box");
                            else
                                value = new ClassType(FormDesignerPart.Model, "Attribute_Trn");
                        }
                    return value != null;
                case "Width":
                case "Height":
                    // Width and Height share this code. The requested property name picks the
                    // attribute's GxWidth or GxHeight, and an empty string is used when there is
                    // no attribute or the node is a grid column.
                    var sizeAttRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
                    if (sizeAttRef == null)
                    {
                        value = "";
                        return true;
                    }
                    var sizeAtt = sizeAttRef.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    if (sizeAtt == null || this.Parent is GridColumnsNode)
                        value = "";
                    else
                        value = sizeAtt.GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
                    return true;
                case "AlternateText":
                    value = null;
                    // Only image attributes get a default, which is their description. For all
                    // other attributes the value stays null and false is returned.
                    if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), FormDesignerPart.Model))
                        value = properties.GetPropertyValue<string>("description");
                    return value != null;
                case "SelectedKey":
                    // This is true only if the attribute is one of the grid's attributes and the
                    // base transaction's root level has a primary key attribute with the same
                    // name.
                    value = false;
                    BaseGridNode gridNode = GetParent<BaseGridNode>();
                    if (gridNode != null && gridNode.GridAttributes.Contains(this) && gridNode.BaseTrn != null)
                    {
                        Transaction gridTrn = gridNode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
                        if (gridTrn.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name) != null)
                            value = true;
                    }
                    return true;
                default:
                    // Reaching this point means a property declared a default resolver but has no
                    // case here. The message includes the property name and this node's path.
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        // Under Bootstrap the result is always "Label". Otherwise the prefix depends on where the
        // node sits, and "_Block" is appended when DescriptionLayout is "Top". For example, a
        // filter with Top layout gives TextBlock_FilterDesc_Block, and a transaction attribute
        // with Left layout gives TextBlock_TrnAttDesc.
        private ClassType GetDescriptionThemeDefaultValue()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap)
            {
                return new ClassType(this.FormDesignerPart.Model, "Label");
            }
            else
            {
                if (this.IsInsideParentType<FiltersNode>())
                {
                    return new ClassType(this.FormDesignerPart.Model, string.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
                }
                else
                {
                    var parent = GetParent<AttributesNode>();
                    if (parent != null && (parent.Parent is BaseGridNode || parent.Parent is MultipleSelectionNode))
                    {
                        return new ClassType(FormDesignerPart.Model, string.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
                    }
                    else
                    {
                        return new ClassType(FormDesignerPart.Model, string.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
                    }
                }
            }
        }

        // Walks up the tree starting from this node itself and returns the nearest BaseGridNode,
        // or null when the root is reached without finding one.
        private BaseGridNode GetParentBaseGridNode()
        {
            BaseDesignerNode parent = this;

            while (parent != null && !(parent is BaseGridNode))
            {
                parent = (BaseDesignerNode)parent.Parent;
            }

            return (BaseGridNode)parent;
        }

        // Acts as the designer visibility resolver. Some cases read sibling values from the bag
        // being edited, while others read this node's stored properties directly. Any name without
        // a case throws WebPanelDesignerException.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Width":
                case "Height":
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "AllowRuntimeColumnSelection":
                    // The grandparent is taken as a GridNode, and the column-level option is
                    // offered only while that grid has runtime column selection turned on.
                    return this.Parent is GridColumnsNode && (((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection;
                case "SelectedByDefault":
                    // Combines the grid-level flag with this column's own stored
                    // AllowRuntimeColumnSelection value.
                    return this.Parent is GridColumnsNode && (((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
                case "DescriptionTheme":
                    // Description themes apply only to section attributes that have a description
                    // to show.
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "NoSkip":
                    return this.Parent.GetType() != typeof(GridColumnsNode);
                case "ConditionalCellClasses":
                  return this.Parent is GridColumnsNode;
                case "LeftText":
                case "RightText":
                    // Side texts are tied to the stored Visible property, not to the bag's value,
                    // and are never offered for grid columns.
                    return Visible && this.Parent.GetType() != typeof(GridColumnsNode);
                case "LeftTextTheme":
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "RightTextTheme":
                    return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && this.Parent.GetType() != typeof(GridColumnsNode);
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // Responsive flags matter only for grid columns under the Bootstrap generator,
                    // because only GetResponsiveColumnClasses reads them.
                    return this.Parent is GridColumnsNode && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap;
                case "AlternateText":
                    var att = propertyBag.GetPropertyValue<KBObjectReference>("attribute");
                    return IsImageAttribute(att, FormDesignerPart.Model);
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        // Returns false for a null reference or for an object that is not an Attribute. Otherwise
        // it returns true only for the BITMAP type.
        private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
        {
            return kbObjectReference != null && kbObjectReference.GetKBObject(model) is Jalnora.Genexus.Common.Objects.Attribute attribute ? attribute.Type == eDBType.BITMAP : false;
        }
        #endregion

        #region IWebFormGenerator Members

        public string GenerateWebDescription
        {
            // The text block is named "TextBlock_att_" followed by the internal name and uses an
            // empty class when DescriptionTheme is null.
            get { return WebForm.TextBlock(string.Format("TextBlock_att_{0}", InternalName), DescriptionTheme == null ? string.Empty : this.DescriptionTheme.ToString(), Description); }
        }

        // Builds the properties for an attribute in a section. Keys added after the ControlInfo
        // child fills the dictionary use Add, so ControlInfo must not have set those keys already,
        // since Dictionary.Add throws on a duplicate key.
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            // Enum.GetValues returns values ordered by their underlying value, so GxFormat is the
            // format's position in that order. For example, the member with the smallest value
            // gives 0.
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

            ControlInfoNode child;
            // A ControlInfo child is optional. When one exists, it contributes its own control
            // properties before the fixed keys are added.
            if ((child = SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
            {
                child.GetControlInfoProperties(properties);
            }

            properties.Add("AutoResize", AutoResize);

            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }
            if (!string.IsNullOrEmpty(AlternateText)) //#15252: No debe depender de !AutoSize, tiene que ir siempre AlternateText
            {
                properties.Add("alt", AlternateText);
            }
            // An explicit size is emitted only when the attribute does not auto-resize, and each
            // dimension is emitted only if it is non-empty.
            if (!AutoResize) //#15252: Esta parte es distinta, si es converso, no pueden ir los width and height (no debio afectar a converso anteriormente)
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

        // Builds the properties for a grid column. It covers the same settings as the section
        // version but uses grid key names: ColAutoResize, ColWidth and Height. GxFormat is added
        // last here.
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();

            properties.Add("ReturnOnClick", ReturnOnClick);
            // A column that returns on click is also forced to be read-only.
            if (ReturnOnClick)
            {
                properties.Add("ColReadOnly", true);
            }

            ControlInfoNode child;
            if ((child = SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
            {
                child.GetControlInfoProperties(properties);
            }

            properties.Add("ColAutoResize", AutoResize);

            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }

            if (!string.IsNullOrEmpty(AlternateText)) //#15252: No debe depender de !AutoSize, tiene que ir siempre AlternateText
            {
                properties.Add("alt", AlternateText);
            }

            if (!AutoResize) //#15252: Esta parte es distinta, si es converso, no pueden ir los width and height (no debio afectar a converso anteriormente)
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

            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

            return properties;
        }

        // Grid columns become one GridAttribute entry. Section attributes become the attribute
        // control, preceded by a LeftText block and followed by a RightText block when those texts
        // are non-empty.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sbRetVal = new StringBuilder();

            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> gridProperties = GetPropertiesForGridAttribute();

                // Server-side header sorting classes are requested only when the grid has a simple
                // order on this attribute and the setting for generating column header sorting on
                // the server is on.
                gridProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(this.OrderExistsForAttribute() && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer).ToArray());

                sbRetVal.Append(WebForm.GridAttribute((string)Attribute.GetName(FormDesignerPart.Model), Theme == null ? string.Empty : this.Theme.ToString(), Description, Visible, null, gridProperties));
            }
            else
            {
                String attName = (string)Attribute.GetName(FormDesignerPart.Model);
                Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();

                if (!String.IsNullOrEmpty(LeftText))
                {
                    sbRetVal.Append(WebForm.TextBlock(string.Format("{0}_att_LeftText", InternalName), LeftTextTheme == null ? string.Empty : this.LeftTextTheme.ToString(), LeftText));
                }

                sbRetVal.Append(WebForm.Attribute(attName, Theme == null ? string.Empty : this.Theme.ToString(), null, properties));

                if (!String.IsNullOrEmpty(RightText))
                {
                    sbRetVal.Append(WebForm.TextBlock(string.Format("{0}_att_RightText", InternalName), RightTextTheme == null ? string.Empty : this.RightTextTheme.ToString(), RightText));
                }
            }

            return sbRetVal.ToString();
        }
        #endregion

        #region IAbstractWebFormGenerator Members

        // Uses the same split as GetWebForm: grid columns take the responsive grid path, and
        // everything else takes the section path.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is GridColumnsNode)
                return GetResponsiveWebFormGrid();
            else
                return GetResponsiveWebFormAttributesSection();
        }

        private string GetResponsiveWebFormAttributesSection()
        {
            Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();

            AppendAbstractSpecificProperties(properties);

            return WebLayoutHelper.Attribute((string)Attribute.GetName(FormDesignerPart.Model), Theme == null ? string.Empty : this.Theme.ToString(), Description, null, properties);
        }

        // The label is switched off when there is no description, or when WebFormHelper decides
        // the description is generated as a separate control, so it is not rendered twice.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
            {
                properties["labelPosition"] = "None";
            }
        }

        // Starts from the grid property set, then replaces ColumnClass with responsive classes
        // built from the four ShowIn flags and sets ColVisible from Visible.
        private string GetResponsiveWebFormGrid()
        {
            Dictionary<string, object> properties;
            properties = GetPropertiesForGridAttribute();

            properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(this.OrderExistsForAttribute() && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
            properties["ColVisible"] = Visible;
            return WebLayoutHelper.SimpleGridAttribute((string)Attribute.GetName(FormDesignerPart.Model), Theme == null ? string.Empty : this.Theme.ToString(), Description, null, properties);
        }
        #endregion

        // Expects a GridNode ancestor that has an OrdersNode child. It is true when the grid
        // generates its order-by control and one of its simple orders refers to the same attribute
        // entity key.
        private bool OrderExistsForAttribute()
        {
            GridNode grid = base.GetParent<GridNode>();

            return grid.ShouldGenerateOrderByUserControl() && grid.GetChildByType<OrdersNode>().GetChildrenByType<SimpleOrderNode>().Any(so => so.Attribute.EntityKey == this.Attribute.EntityKey);

        }
        #region IVariablesGenerator

        // This is an iterator, so each condition is evaluated only as the caller enumerates. Each
        // yielded variable carries the id of a VariableDef on this class, which supplies its name.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            if (SelectedKey)
            {
                // GridKey needs both SelectedKey and a grid that contains this attribute and asks
                // for a grid key. It is typed after the referenced attribute.
                if (NeedShowGridKey)
                {
                    yield return new FormVariable(new Variable(varParts) { AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute }, "GridKey");
                }
            }

            if (Visible)
            {
                // The Boolean IsVisible variable is added only for visible attributes in a grid
                // that allows runtime column selection and generates grid settings.
                if (NeedsIsVisibleVariable())
                {
                    yield return new FormVariable(new Variable(varParts) { Type = eDBType.BOOLEAN }, "IsVisibleVariable");
                }
            }

            if (GenerateRowSelectionVariable)
            {
                yield return new FormVariable(new Variable(varParts) { AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute }, "RowSelectionVariable");
            }

            BaseGridNode baseGrid = GetParent<BaseGridNode>();
            // A summary variable typed after the attribute is added when the enclosing grid
            // includes this item in its selection summary.
            if (baseGrid != null && baseGrid.ContainsGridItemInSummary(this))
            {
                yield return new FormVariable(new Variable(varParts) { AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute }, "SelectionSummaryVariable");
            }
        }

        // The nearest AttributesNode wins over a FiltersNode. With neither ancestor the layout is
        // "Left", so the "_Block" theme suffix is not used.
        public string DescriptionLayout
        {
            get
            {
                IDescriptionsLayout descriptionsLayout = CommonHelpers.GetParentType<AttributesNode>(this);
                if (descriptionsLayout == null)
                    descriptionsLayout = CommonHelpers.GetParentType<FiltersNode>(this);

                if (descriptionsLayout == null)
                    return "Left";
                return descriptionsLayout.DescriptionsLayout;
            }
        }

        // True only when the node belongs to the grid attributes of the grid directly under an
        // enclosing MultipleSelectionNode. InternalValidateData rejects that placement.
        private bool IsMultirowGridData
        {
            get
            {
                MultipleSelectionNode multipleSelection = CommonHelpers.GetParentType<MultipleSelectionNode>(this);
                if (multipleSelection != null)
                {
                    BaseGridNode gridNode = multipleSelection.GetChildByType<BaseGridNode>();
                    if (gridNode != null)
                        return gridNode.GridAttributes.Contains(this);
                }
                return false;
            }
        }

        // Defers to the grid's NeedGenerateGridKey, but only when this node is one of that grid's
        // attributes. Otherwise it is false.
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode gridNode = this.GetParent<BaseGridNode>();

                if (gridNode != null)
                {
                    bool inGridItemsSummary = gridNode.GridAttributes.Contains(this);
                    if (gridNode != null && inGridItemsSummary)
                        return gridNode.NeedGenerateGridKey;
                }
                return false;
            }
        }

        // The three name properties resolve the generated variable names from the VariableDef ids
        // declared on this class.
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

        // Exposes the grid column property set, the same dictionary GetWebForm starts from for a
        // grid column.
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return this.GetPropertiesForGridAttribute();
        }

        // True only for an attribute whose type supports selection, that is one of an enclosing
        // grid's attributes, and whose grid generates the new row selection and reports multirow
        // selection. The out values from HasMultirrow are not used here.
        public bool GenerateRowSelectionVariable
        {
            get
            {
                if (!EDBTypeHelper.IsSelectionUnsupportedDataType(Attribute, this.FormDesignerPart.Model))
                {
                    BaseGridNode baseGrid = GetParent<BaseGridNode>();
                    if (baseGrid != null && baseGrid.GridAttributes.Contains(this))
                    {
                        bool useCheckboxSelection;
                        bool useHighlight;
                        bool solElementsOnMask;
                        if (baseGrid.ShouldGenerateNewRowSelection())
                        {
                            return baseGrid.HasMultirrow(out useCheckboxSelection, out useHighlight, out solElementsOnMask);
                        }
                    }
                }
                return false;
            }
        }

        // Requires a GridNode ancestor with runtime column selection on and grid settings
        // generated.
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridNode = base.GetParent<GridNode>();

            return gridNode != null && gridNode.AllowRuntimeColumnSelection && gridNode.ShouldGenerateGridSettings();
        }

        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        #region initialization
        /// <summary>
        /// Appends initialization code for column headers.
        /// </summary>
        /// <param name="sb"></param>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            String attName = (string)Attribute.GetName(FormDesignerPart.Model);
            List<string> webColumnClasses;

            // Under Bootstrap, the sort flag passed on is just whether an order exists. Other
            // generators also require the server-side sorting setting.
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap)
            {
                webColumnClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.OrderExistsForAttribute(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            else
            {
                bool generateColumnHeaderSortingInServer;
                if (this.OrderExistsForAttribute())
                {
                    generateColumnHeaderSortingInServer = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer;
                }
                else
                {
                    generateColumnHeaderSortingInServer = false;
                }
                webColumnClasses = WebLayoutHelper.GetHTMLColumnClasses(generateColumnHeaderSortingInServer);
            }

            string webColumnClassesString = string.Join(" + !\" \" + ", webColumnClasses.Select((s) => "ThemeClass:" + s).ToArray());
            sb.AppendLine(attName + ".ColumnHeaderClass = " + webColumnClassesString);
        }

        // Without conditional classes, it writes one ColumnClass assignment that includes rowClass
        // when one is given. With conditional classes, it writes a Do Case block where each Case
        // adds its own class to the base classes, and only the Otherwise branch adds rowClass.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string attName = (string)Attribute.GetName(FormDesignerPart.Model);
            List<string> webColumnClasses;

            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap)
                webColumnClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.OrderExistsForAttribute(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            else
                webColumnClasses = WebLayoutHelper.GetHTMLColumnClasses(this.OrderExistsForAttribute() && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);

            // ConditionalCellClasses may be null or empty, and both cases take the
            // single-assignment path.
            if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                if (!string.IsNullOrEmpty(rowClass)) webColumnClasses.Add(rowClass);
                string webRowClassesString = string.Join(" + !\" \" + ", webColumnClasses.Select((s) => "ThemeClass:" + s).ToArray());
                sb.AppendLine($"{attName}.ColumnClass = {webRowClassesString}");
                return;
            }

            // The Case string is built before rowClass is added to the list, so conditional
            // branches never include the row class. Example: with base classes a and b, condition
            // C with class k, and row class r, Case C assigns a, b and k, while Otherwise assigns
            // a, b and r.
            string webColumnClassesString = string.Join(" + !\" \" + ", webColumnClasses.Select((s) => "ThemeClass:" + s).ToArray());

            sb.AppendLine("Do Case");
            foreach (ConditionalThemeClass cThemeClass in ConditionalCellClasses.ConditionalClasses)
            {
                sb.AppendLine($"Case {cThemeClass.Condition}");
                sb.AppendLine($"{attName}.ColumnClass = {webColumnClassesString} + !\" \" + ThemeClass:{cThemeClass.ClassName}");
            }
            sb.AppendLine("Otherwise");
            // Adding rowClass mutates webColumnClasses, so the string has to be rebuilt after the
            // Case loop for the Otherwise branch.
            if (!string.IsNullOrEmpty(rowClass)) webColumnClasses.Add(rowClass);
            webColumnClassesString = string.Join(" + !\" \" + ", webColumnClasses.Select((s) => "ThemeClass:" + s).ToArray());
            sb.AppendLine($"{attName}.ColumnClass = {webColumnClassesString}");
            sb.AppendLine("EndCase");
        }

        // Under the Standard generator, the attribute control itself is hidden. Under other
        // generators, the attribute is hidden when WebFormHelper says so, and the table container
        // control is hidden otherwise.
        private void HideAttribute(StringBuilder sb)
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Standard)
            {
                sb.AppendLine(string.Concat(Attribute.GetName(FormDesignerPart.Model), ".Visible = False"));
            }
            else
            {
                if (WebFormHelper.ShouldHideItem(this))
                    sb.AppendLine(string.Concat(Attribute.GetName(FormDesignerPart.Model), ".Visible = False"));
                else
                {
                    sb.AppendLine(string.Concat(GetTableContainerControlName(), ".Visible = False"));
                }
            }
        }

        // Hiding is emitted only for section attributes outside free-style grids. Grid columns and
        // free-style grid items are excluded here, and free-style items are handled by
        // AppendFreeStyleRefreshCode.
        public void AppendInitializationCode(StringBuilder sb)
        {
            if (!(base.Parent is GridColumnsNode) && !base.IsInsideParentType<FreeStyleGridNode>())
            {
                if (!Visible)
                {
                    HideAttribute(sb);
                }
            }

        }

        // Emits the hide line on refresh for any attribute that is not visible, without checking
        // where it sits.
        public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
            if (!Visible)
                HideAttribute(sb);
        }

        #endregion
        #endregion

        // Both DataType and ValueExpression resolve the referenced attribute in the model on every
        // read and return its type and name.
        public Jalnora.Genexus.Common.eDBType DataType
        {
            get { return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type; }
        }

        public string ValueExpression
        {
            get { return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name; }
        }

        // The effective name is the attribute's name, the same value as ValueExpression.
        public string EffectiveVarAttName
        {
            get { return this.ValueExpression; }
        }

        public bool Required
        {
            get { return false; }
        }

        // A separate description is forced when the stored description theme's text differs from
        // the default that GetDescriptionThemeDefaultValue would compute for this placement.
        public bool ForceGenerateSeparateDescription
        {
            get
            {
                return this.DescriptionTheme.ToString() != this.GetDescriptionThemeDefaultValue().ToString();
            }
        }

        public bool IsVariableControl { get { return true; } }


        #region Context-sensitive help support

        public string GetContextualHelpValue()
        {
            return string.Empty;
        }

        public string GetContextualHelpImageControlName()
        {
            return null;
        }

        // GetDescriptionTheme, GetLeftTextTheme and GetRightTextTheme return an empty string
        // instead of null when no theme is set.
        public string GetDescriptionTheme()
        {
            if (null == this.DescriptionTheme) return string.Empty;
            return this.DescriptionTheme.ToString();
        }

        // These getters map the ControlDef ids declared on the class to the generated control
        // names.
        public string GetTableContainerControlName()
        {
            return GetControlNameFromId("TableContainer");
        }
        
        public string GetLabelControlName()
        {
            return GetControlNameFromId("Label");
        }

        public string GetLeftTextControlName()
        {
            return GetControlNameFromId("LeftText");
        }

        public string GetRightTextControlName()
        {
            return GetControlNameFromId("RightText");
        }

        public string GetLeftTextTheme()
        {
            if (null == this.LeftTextTheme) return string.Empty;
            return this.LeftTextTheme.ToString();
        }

        public string GetRightTextTheme()
        {
            if (null == this.RightTextTheme) return string.Empty;
            return this.RightTextTheme.ToString();
        }

        // Splits the comma-separated setting and trims each entry. For example, "A, B" gives ["A",
        // "B"], while an empty setting gives one empty entry.
        public string[] GetAvailableClasses()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses
                .Split(',')
                .Select(s => s.Trim()).ToArray();
        }

        #endregion

        // Grid columns and attributes in other placements return different help page ids.
        public override int GetHelpPageId()
        {
            if (this.Parent is GridColumnsNode)
                return 20007;
            else
                return 19988;
        }

        #region IGridItem Members

        // The explicit IGridItem implementation forwards to the node's own InternalName.
        string IGridItem.InternalName
        {
            get { return this.InternalName; }
        }

        #endregion
    }
}

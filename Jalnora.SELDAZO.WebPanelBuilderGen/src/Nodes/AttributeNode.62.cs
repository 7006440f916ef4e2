/*
 * Represents one knowledge-base attribute placed in the web panel designer tree and turns it into
 * generated output. Designer properties live in a property bag. GetDefaultValue and
 * IsVisibleProperty resolve each property's default and visibility from where the node sits: grid
 * columns, filters, an attributes section under a grid or multiple selection, or elsewhere. They
 * also use the root WebFormNode's generator kind. The property dictionaries built here feed
 * classic markup (GetWebForm), abstract/responsive markup (GetAbstractWebForm), the variables from
 * GetVariables and the event-code lines for visibility, column header classes and conditional cell
 * classes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Exceptions;
using Artech.Common.Helpers.Language;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.QualifiedContent;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.FormDesigner;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common.Objects.Extensions;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Validations.Messages;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using Artech.Genexus.Common.Parts.WorkWith;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ids given first in these ControlDef and VariableDef entries are the keys that
    // GetControlNameFromId and GetVariableNameFromId use below. Examples are "GridKey",
    // "RowSelectionVariable", "TableContainer", "Label", "LeftText" and "RightText". The names are
    // produced from templates containing {InternalName}, so renaming the node renames its controls
    // and variables.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Text, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Text, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Text, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Ignored, "IsVisible_{InternalName}", true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Ignored, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Ignored, "S_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Text, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Text, "{InternalName}_var_RightText", true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Text, "Table_Container_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Ignored, "SelectionSummary_{InternalName}", true)]
    
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        // Reacts only to a change of the Attribute property; every other property name is ignored.
        // The candidate internal name is taken from the newly referenced attribute's name and
        // stored before the designer part is asked to assign a new internal name to this node.
        public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
        {
            if (e.Name == "Attribute")
            {
                string candidate = Attribute.GetName(this.FormDesignerPart.Model);
                this.CandidateInternalName = candidate;
                base.FormDesignerPart.SetNewInternalName(this);
            }
        }

        // NoSkip is passed as false for grid columns because IsVisibleProperty hides NoSkip there,
        // so a stored value must not change the icon.
        public override string ImageName
        {
            get { return IconHelper.GetIconNameFromProperties(true, Visible, Parent is GridColumnsNode ? false : NoSkip, false); }
        }

        // Falls back to the base caption while no attribute is referenced. Otherwise the caption
        // is the attribute's name in the current model.
        public override string InternalCaption
        {
            get { return Attribute ==null? base.InternalCaption: Attribute.GetName(this.FormDesignerPart.Model); }
        }

        // Every designer property in this class is stored in the property bag under a string key
        // equal to its name. GetDefaultValue, IsVisibleProperty and PropertyValueChangedHandler
        // switch on those same strings, so renaming a property requires updating them. This
        // reference must be set and must resolve to an existing attribute.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute { get { return GetPropertyValue<KBObjectReference>("Attribute"); } set { SetPropertyValue("Attribute", value); } }

        // The default comes from the "Description" case of GetDefaultValue: the attribute's
        // description or, without an attribute, the singular of the internal name.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string Description { get { return GetPropertyValue<string>("Description"); } set { SetPropertyValue("Description", value); } }
        
        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(true)]
        public bool Visible { get { return GetPropertyValue<bool>("Visible"); } set { SetPropertyValue("Visible", value); } }

        // Offered only when the parent is not a GridColumnsNode (see IsVisibleProperty).
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public bool NoSkip { get { return GetPropertyValue<bool>("NoSkip"); } set { SetPropertyValue("NoSkip", value); } }

        // Offered only while Visible is true in the property bag being edited.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        [Category("Form")]
        public string Tooltip { get { return GetPropertyValue<string>("Tooltip"); } set { SetPropertyValue("Tooltip", value); } }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        [Category("Form")]
        public string LeftText { get { return GetPropertyValue<string>("LeftText"); } set { SetPropertyValue("LeftText", value); } }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        [Category("Form")]
        public string RightText { get { return GetPropertyValue<string>("RightText"); } set { SetPropertyValue("RightText", value); } }
        
        // Emitted as "GxFormat", using the value's position among the Format_Enum values rather
        // than its numeric value.
        [NodePropertyDefinition]
        [Category("Form")]
        public Format_Enum Format { get { return GetPropertyValue<Format_Enum>("Format"); } set { SetPropertyValue("Format", value); } }

        // Offered only for image attributes. For those it defaults to the description text;
        // otherwise it has no default.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Attribute")]
        [Category("Form")]
        public string AlternateText { get { return GetPropertyValue<string>("AlternateText"); } set { SetPropertyValue("AlternateText", value); } }
        
        // Offered only for grid columns. AppendConditionalCellClassCode reads these classes to
        // emit a Do Case block.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public ConditionalThemeClasses ConditionalCellClasses { get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); } set { SetPropertyValue("ConditionalCellClasses", value); } }

        // When true, the grid column is also emitted as read-only ("ColReadOnly").
        [NodePropertyDefinition]
        [Category("Behaviour")]
        [DefaultValue(false)]
        public bool ReturnOnClick { get { return GetPropertyValue<bool>("ReturnOnClick"); } set { SetPropertyValue("ReturnOnClick", value); } }
        
        // Defaults to true only when the attribute is one of the grid's attributes and belongs to
        // the primary key of the grid's base transaction.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("Behaviour")]
        [Description("Include In Selection Key")]
        public bool SelectedKey { get { return GetPropertyValue<bool>("SelectedKey"); } set { SetPropertyValue("SelectedKey", value); } }

        // Offered only for grid columns whose owning GridNode itself allows runtime column
        // selection.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Behaviour")]
        [DefaultValue(true)]
        public bool AllowRuntimeColumnSelection { get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); } set { SetPropertyValue("AllowRuntimeColumnSelection", value); } }

        // Offered only when both the grid and this column allow runtime column selection.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
        [Category("Behaviour")]
        [DefaultValue(true)]
        public bool SelectedByDefault { get { return GetPropertyValue<bool>("SelectedByDefault"); } set { SetPropertyValue("SelectedByDefault", value); } }

        // The default class depends on placement; see the "Theme" case of GetDefaultValue, which
        // can also leave it without a default.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.GridColumn | BaseClassTypesEnum.GridDataRowColumn)]
        [Description("Class")]
        public ClassType Theme { get { return GetClassType(this, "Theme"); } set { SetPropertyValue("Theme", value); } }

        // The default depends on the generator kind, the placement and DescriptionLayout (see
        // GetDescriptionThemeDefaultValue).
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.AttributeTextBlockControl)]
        [Description("Description Class")]
        public ClassType DescriptionTheme { get { return GetClassType(this, "DescriptionTheme"); } set { SetPropertyValue("DescriptionTheme", value); } }

        // Offered only when LeftText is non-empty, Visible is true and the node is not a grid
        // column.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("LeftText")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.AttributeTextBlockControl)]
        [Description("Left Text Class")]
        public ClassType LeftTextTheme
        {
            get
            {
                // When the bag yields no class, an empty-named ClassType is returned instead, so
                // this getter never returns null.
                ClassType type = GetClassType(this, "LeftTextTheme");
                if (type == null)
                {
                    return new ClassType(this.FormDesignerPart.Model, "");
                }
                return type;
            }
            set { SetPropertyValue("LeftTextTheme", value); }
        }

        // Mirrors LeftTextTheme and is driven by RightText.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("RightText")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.AttributeTextBlockControl)]
        [Description("Right Text Class")]
        public ClassType RightTextTheme
        {
            get
            {
                // As for LeftTextTheme, a null class is replaced by an empty-named ClassType so
                // callers always get an object.
                ClassType type = GetClassType(this, "RightTextTheme");
                if (type == null)
                {
                    return new ClassType(this.FormDesignerPart.Model, "");
                }
                return type;
            }
            set { SetPropertyValue("RightTextTheme", value); }
        }

        // Defaults to the referenced attribute's own AutoResize property, or true when no
        // attribute is referenced.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [Category("Appearance")]
        public bool AutoResize { get { return GetPropertyValue<bool>("AutoResize"); } set { SetPropertyValue("AutoResize", value); } }

        // Offered only while AutoResize is false. The default is the attribute's GxWidth, or empty
        // for grid columns and unresolved attributes.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [Category("Appearance")]
        public string Width { get { return GetPropertyValue<string>("Width"); } set { SetPropertyValue("Width", value); } }

        // Same rules as Width, reading the attribute's GxHeight.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [Category("Appearance")]
        public string Height { get { return GetPropertyValue<string>("Height"); } set { SetPropertyValue("Height", value); } }

        // The ShowIn* flags are offered only for grid columns under the responsive generator. They
        // feed GetResponsiveColumnClasses. The defaults chain downward: Large defaults to true,
        // Medium copies Large, and Small copies Medium. So with nothing set, all three are true.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Responsive Design")]
        public bool ShowInExtraSmall { get { return GetPropertyValue<bool>("ShowInExtraSmall"); } set { SetPropertyValue("ShowInExtraSmall", value); } }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [Category("Responsive Design")]
        public bool ShowInSmall { get { return GetPropertyValue<bool>("ShowInSmall"); } set { SetPropertyValue("ShowInSmall", value); } }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [Category("Responsive Design")]
        public bool ShowInMedium { get { return GetPropertyValue<bool>("ShowInMedium"); } set { SetPropertyValue("ShowInMedium", value); } }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        [Category("Responsive Design")]
        public bool ShowInLarge { get { return GetPropertyValue<bool>("ShowInLarge"); } set { SetPropertyValue("ShowInLarge", value); } }

        // Rejects the node with a fatal message when it is one of the grid attributes of a grid
        // placed directly under a MultipleSelectionNode (see IsMultirowGridData). Any other
        // placement passes.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.IsMultirowGridData)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Fatal, new FormDesignerPosition(this)));
                return false;
            }

            return true;

        }

        // Computes the default for a property name from the pending property bag. It returns true
        // when `value` holds a default and false when there is none. Any name without a case
        // throws, so every property marked with BaseDesignerNodeDefaultValueResolver needs a case
        // here.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                // The placement checks run in a fixed order: grid column first, then filters, then
                // an attributes section under a grid or multiple selection, and finally the
                // general transaction-style class. The first match wins.
                case "Theme":
                    {
                        value = null;
                        // This is an exact type comparison, so a subclass of GridColumnsNode does
                        // not take this branch.
                        if (this.Parent.GetType() == typeof(GridColumnsNode))
                        {
                            KBObjectReference kbObjectReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
                            // A grid column without an attribute reference leaves value null, so
                            // the method reports no default.
                            if (kbObjectReference != null)
                            {
                                Attribute att = kbObjectReference.GetKBObject(this.FormDesignerPart.Model) as Attribute;
                                // Image attributes get a separate grid class from every other data
                                // type.
                                if (att.Type != eDBType.IMAGE)
                                {
                                    value = new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
                                }
                                else
                                {
                                    value = new ClassType(this.FormDesignerPart.Model, "Attribute_Image_Grid");
                                }
                            }
                            return value != null;
                        }

                        if (base.IsInsideParentType<FiltersNode>())
                        {
                            value = new ClassType(this.FormDesignerPart.Model, "Attribute_Filter");
                            return value != null;
                        }

                        // Only a nearest AttributesNode whose own parent is a grid or a multiple
                        // selection gets the box class; any other parent falls through to
                        // "Attribute_Trn".
                        AttributesNode attributesNode = base.GetParent<AttributesNode>();
                        if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                        {
                            value = new ClassType(this.FormDesignerPart.Model, "Attribute_Box");
                            return value != null;
                        }

                        value = new ClassType(this.FormDesignerPart.Model, "Attribute_Trn");
                        return value != null;
                    }
                // This case always reports a default. Without an attribute, the internal name is
                // singularised. With one, DescriptionHelper builds the text from the designer
                // settings; its last argument is true unless the parent is exactly a
                // GridColumnsNode.
                case "Description":
                    {
                        KBObjectReference kbObjectReference = properties.GetPropertyValue<KBObjectReference>("Attribute");

                        if (kbObjectReference == null)
                        {
                            value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
                        }
                        else
                        {
                            Attribute att = kbObjectReference.GetKBObject(this.FormDesignerPart.Model) as Attribute;
                            value = DescriptionHelper.GetSingleAttributeDescription(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>(), att, this.Parent.GetType() != typeof(GridColumnsNode));
                        }
                        return true;
                    }
                // Shares its logic with ForceGenerateSeparateDescription, which compares the
                // current class against this same default.
                case "DescriptionTheme":
                    {
                        value = GetDescriptionThemeDefaultValue();

                        return true;
                    }
                // A non-responsive form gets "TextBlock_LeftText" and a responsive form gets
                // "SideLabel".
                case "LeftTextTheme":
                    {
                        WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
                        if (webFormNode.WebFormGenerator != WebFormGenerators_Enum.Responsive)
                        {
                            value = new ClassType(this.FormDesignerPart.Model, "TextBlock_LeftText");
                            return value != null;
                        }

                        value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
                        return value != null;
                    }
                case "RightTextTheme":
                    {
                        WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
                        if (webFormNode.WebFormGenerator != WebFormGenerators_Enum.Responsive)
                        {
                            value = new ClassType(this.FormDesignerPart.Model, "TextBlock_RightText");
                            return value != null;
                        }
                        value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
                        return value != null;
                    }
                // The description is copied only for image attributes. For other attributes value
                // stays null and the method reports no default, which matches IsVisibleProperty
                // hiding AlternateText for them.
                case "AlternateText":
                    {
                        value = null;
                        if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model))
                        {
                            value = properties.GetPropertyValue<string>("description");
                        }
                        return value != null;
                    }
                // Returns true without an attribute. Otherwise it copies the attribute's own
                // AutoResize property.
                case "AutoResize":
                    {
                        KBObjectReference kbObjectReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
                        if (kbObjectReference == null)
                        {
                            value = true;
                            return true;
                        }
                        Attribute att = kbObjectReference.GetKBObject(this.FormDesignerPart.Model) as Attribute;
                        value = ((PropertiesObject)att).GetPropertyValue<bool>("AutoResize");
                        return true;
                    }
                // Width and Height share one branch. The property name selects the attribute's
                // GxWidth or GxHeight, and an empty string is the default when there is no
                // attribute, the attribute does not resolve, or the node is a grid column.
                case "Width":
                case "Height":
                    {
                        KBObjectReference kbObjectReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
                        if (kbObjectReference == null)
                        {
                            value = "";
                            return true;
                        }
                        Attribute att = kbObjectReference.GetKBObject(this.FormDesignerPart.Model) as Attribute;
                        if (att == null || this.Parent is GridColumnsNode)
                        {
                            value = "";
                            return true;
                        }
                        value = ((PropertiesObject)att).GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
                        return true;
                    }
                // false is a real default here, so this case always returns true. It becomes true
                // only when the node is among the grid's GridAttributes, the grid has a base
                // transaction, and an attribute of that name is in the primary key of the
                // structure root. The match is by name.
                case "SelectedKey":
                    {
                        value = false;
                        BaseGridNode gridParent = base.GetParent<BaseGridNode>();
                        if (gridParent != null && gridParent.GridAttributes.Contains(this) && gridParent.BaseTrn != null)
                        {
                            Transaction transaction = gridParent.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
                            if (transaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Name) != null)
                            {
                                value = true;
                            }
                        }
                        return true;
                    }
                // This path finds the grid through GetParentBaseGridNode, which walks Parent
                // links. With a base transaction, the column is shown on extra-small screens only
                // when the first structure attribute with the same name is a description
                // attribute.
                case "ShowInExtraSmall":
                    {
                        BaseGridNode gridParent = GetParentBaseGridNode();
                        if (gridParent != null && gridParent.BaseTrn != null)
                        {
                            Transaction transaction = gridParent.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
                            IEnumerable<TransactionAttribute> trnAttributes = transaction.Structure.GetAttributes().Where(tAtt => tAtt.Name == Attribute.GetName(this.FormDesignerPart.Model));
                            value = trnAttributes != null && trnAttributes.Count() > 0 && trnAttributes.First().IsDescriptionAttribute;
                            return true;
                        }
                        // Without a grid base transaction, only the parent's first child gets
                        // true. Example: sibling columns A, B and C give A true and B and C false.
                        value = this.Parent.Children.First() == this;
                        return true;
                    }
                // Reads the pending ShowInMedium, which itself defaults to ShowInLarge.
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
                default:
                    break;
            }

            // Reached for any property name without a case. The message carries the property name
            // and the node path.
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }
        
        // The responsive generator always gets "Label". Otherwise the base class name depends on
        // placement (filters, a grid/multiple-selection attributes section, or other), and
        // "_Block" is appended when DescriptionLayout is "Top". Example: a non-responsive filter
        // with layout "Top" gives "TextBlock_FilterDesc_Block", and with "Left" it gives
        // "TextBlock_FilterDesc".
        private ClassType GetDescriptionThemeDefaultValue()
        {
            WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
            if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                return new ClassType(this.FormDesignerPart.Model, "Label");
            }

            if (base.IsInsideParentType<FiltersNode>())
            {
                return new ClassType(this.FormDesignerPart.Model, string.Format("TextBlock_FilterDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
            }

            AttributesNode attributes = base.GetParent<AttributesNode>();

            if (attributes != null && (attributes.Parent is BaseGridNode || attributes.Parent is MultipleSelectionNode))
            {
                return new ClassType(this.FormDesignerPart.Model, string.Format("TextBlock_BoxTitle{0}", DescriptionLayout == "Top" ? "_Block" : ""));
            }

            return new ClassType(this.FormDesignerPart.Model, string.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
        }
        
        // Climbs Parent links until a BaseGridNode is found or the chain ends. Casting null yields
        // null, so no grid ancestor means a null result.
        private BaseGridNode GetParentBaseGridNode()
        {
            BaseDesignerNode parent = this.Parent;
            while (parent != null && !(parent is BaseGridNode))
            {
                parent = parent.Parent;
            }
            return (BaseGridNode)parent;
        }

        // Decides whether a designer property is offered for this node. Any name without a case
        // throws, so every property carrying BaseDesignerNodeVisibleResolver needs a case here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "NoSkip":
                    return this.Parent.GetType() != typeof(GridColumnsNode);
                // Reads Visible from the bag being edited, whereas the LeftText, RightText and
                // side-text theme cases read the node's current Visible.
                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "AllowRuntimeColumnSelection":
                    // The grandparent is used as a GridNode, so a GridColumnsNode is expected to
                    // sit directly under a GridNode.
                    if (!(this.Parent is GridColumnsNode))
                        return false;
                    return (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
                case "RightTextTheme":
                    {
                        // Hidden when the node is invisible or has no right text. Otherwise it is
                        // offered outside grid columns only.
                        if (!this.Visible || string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
                            return false;
                        return this.Parent.GetType() != typeof(GridColumnsNode);
                    }
                case "LeftTextTheme":
                    {
                        if (!this.Visible || string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
                            return false;
                        return this.Parent.GetType() != typeof(GridColumnsNode);
                    }
                case "DescriptionTheme":
                    {
                        // The description class matters only when a description exists, and it is
                        // not offered for grid columns.
                        if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
                            return false;
                        return this.Parent.GetType() != typeof(GridColumnsNode);
                    }
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    {
                        // Responsive visibility flags apply only to grid columns, and only when
                        // the root form uses the responsive generator.
                        if (!(this.Parent is GridColumnsNode))
                            return false;
                        WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
                        return webFormNode.WebFormGenerator == WebFormGenerators_Enum.Responsive;
                    }
                case "LeftText":
                case "RightText":
                    {
                        if (!Visible)
                            return false;
                        return this.Parent.GetType() != typeof(GridColumnsNode);
                    }
                case "AlternateText":
                    {
                        return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model);
                    }
                case "Width":
                case "Height":
                    // Size fields are offered only while the pending AutoResize is false.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "SelectedByDefault":
                    if (!(this.Parent is GridColumnsNode))
                        return false;
                    if (!(this.Parent.Parent as GridNode).AllowRuntimeColumnSelection)
                        return false;
                    // Requires the grid to allow runtime selection and this column's
                    // AllowRuntimeColumnSelection to be true.
                    return this.AllowRuntimeColumnSelection;
                case "ConditionalCellClasses":
                    return this.Parent is GridColumnsNode;
                default:
                    break;
            }

            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        // Returns false for a null reference or for an object that does not resolve to an
        // Attribute. Only an IMAGE data type returns true.
        private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
        {
            if (kbObjectReference != null)
            {
                Attribute att = kbObjectReference.GetKBObject(model) as Attribute;
                if (att != null)
                {
                    return att.Type == eDBType.IMAGE;
                }
            }
            return false;
        }

        #region IWebFormGeneratorNode Members

        // Builds a text block named TextBlock_att_{InternalName} that holds the description, using
        // the description class or an empty class name.
        public string GenerateWebDescription
        {
            get { return WebForm.TextBlock(string.Format("TextBlock_att_{0}", this.InternalName), (this.DescriptionTheme != null) ? this.DescriptionTheme.ToString() : string.Empty, Description); }
        }

        // Collects control properties for an attribute outside a grid. GxFormat comes first,
        // followed by any ControlInfo child's properties and AutoResize. "title" and "alt" are
        // added only when non-empty, and GxWidth and GxHeight only when AutoResize is off and the
        // value is non-empty.
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {

            Dictionary<string, object> properties = new Dictionary<string, object>();

            // Array.IndexOf over Enum.GetValues gives the value's position in the list ordered by
            // underlying value. Example: the third value in that order gives 2.
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

            ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }
            properties.Add("AutoResize", this.AutoResize);
            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                // Quotes in the tooltip are processed by ParseQuotesInText before the text becomes
                // the title attribute.
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }
            if (!string.IsNullOrEmpty(this.AlternateText))
            {
                properties.Add("alt", this.AlternateText);
            }
                if (!this.AutoResize)
                {
                if (!string.IsNullOrEmpty(this.Width))
                    properties.Add("GxWidth", this.Width);
                if (!string.IsNullOrEmpty(this.Height))
                    properties.Add("GxHeight", this.Height);
            }

            return properties;
        }

        // This is the grid-column counterpart of the attributes-section dictionary, with
        // column-specific keys: ColAutoResize, ColWidth and Height. ReturnOnClick adds ColReadOnly
        // = true. GxFormat is added last here rather than first.
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add("ReturnOnClick", this.ReturnOnClick);
            if (this.ReturnOnClick)
                properties.Add("ColReadOnly", true);

            ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (controlInfoNode != null)
            {
                controlInfoNode.GetControlInfoProperties(properties);
            }
            properties.Add("ColAutoResize", this.AutoResize);
            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }
            if (!string.IsNullOrEmpty(this.AlternateText))
            {
                properties.Add("alt", this.AlternateText);
            }
            if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                    properties.Add("ColWidth", this.Width);
                if (!string.IsNullOrEmpty(this.Height))
                    properties.Add("Height", this.Height);
            }

            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));
            return properties;
        }

        // A grid column produces a single GridAttribute element. Anywhere else, the output is an
        // optional left text block, then the attribute, then an optional right text block, in that
        // order.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> properties = GetPropertiesForGridAttribute();
                // The sorting column class is requested only when an order exists for this
                // attribute and the settings enable server-side header sorting. The indexer
                // overwrites any ColumnClass that ControlInfo may have supplied.
                properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(this.OrderExistsForAttribute() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer));
                sb.Append(WebForm.GridAttribute(Attribute.GetName(this.FormDesignerPart.Model), (this.Theme != null) ? this.Theme.ToString() : string.Empty, Description, Visible, null, properties));
            }
            else
            {
                string att = Attribute.GetName(this.FormDesignerPart.Model);
                Dictionary<string, object> propertiesForAttributesSectionAttribute = GetPropertiesForAttributesSectionAttribute();

                if (!string.IsNullOrEmpty(this.LeftText))
                {
                    // The text block name uses the "_att_" pattern and not the LeftText ControlDef
                    // template.
                    sb.Append(WebForm.TextBlock(string.Format("{0}_att_LeftText", this.InternalName), (this.LeftTextTheme != null) ? this.LeftTextTheme.ToString() : string.Empty, this.LeftText));
                }
                sb.Append(WebForm.Attribute(att, (this.Theme != null) ? this.Theme.ToString() : string.Empty, null, propertiesForAttributesSectionAttribute));
                if (!string.IsNullOrEmpty(this.RightText))
                {
                    sb.Append(WebForm.TextBlock(string.Format("{0}_att_RightText", this.InternalName), (this.RightTextTheme != null) ? this.RightTextTheme.ToString() : string.Empty, this.RightText));
                }

            }

            return sb.ToString();
        }

        // Grid columns get the responsive grid element and every other placement gets the
        // responsive attributes-section element.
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
            // Reuses the attributes-section dictionary and adds only the abstract-layout label
            // setting.
            Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();
            AppendAbstractSpecificProperties(properties);

            return WebLayoutHelper.Attribute(Attribute.GetName(this.FormDesignerPart.Model), (this.Theme != null) ? this.Theme.ToString() : string.Empty, Description, null, properties);
        }

        // Suppresses the built-in label when there is no description or when the description is
        // generated as a separate control. Without this, the label would be missing or would be
        // drawn twice.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            if (string.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
            {
                properties["labelPosition"] = "None";
            }
        }

        // Column classes combine the sorting flag with the four ShowIn* flags. ColVisible is set
        // from Visible because a hidden column is still emitted.
        private string GetResponsiveWebFormGrid()
        {
            Dictionary<string, object> properties;

            properties = GetPropertiesForGridAttribute();
            properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(this.OrderExistsForAttribute() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
            properties["ColVisible"] = this.Visible;
            return WebLayoutHelper.SimpleGridAttribute(Attribute.GetName(this.FormDesignerPart.Model), (this.Theme != null) ? this.Theme.ToString() : string.Empty, Description, null, properties);

        }

        // Expects a GridNode ancestor. It is true only when the grid generates its order-by user
        // control and one of the SimpleOrderNode children of its OrdersNode references the same
        // attribute, compared by EntityKey.
        private bool OrderExistsForAttribute()
        {
            GridNode gridNode = this.GetParent<GridNode>();
            return gridNode.ShouldGenerateOrderByUserControl() && gridNode.GetChildByType<OrdersNode>().GetChildrenByType<SimpleOrderNode>().Any(so => so.Attribute.EntityKey == Attribute.EntityKey);
        }
        #endregion

        #region

        // This is an iterator, so the conditions are evaluated only while the caller enumerates.
        // It yields at most four variables, each tagged with an id from the class-level
        // VariableDef entries. Three are based on the referenced attribute and the IsVisible one
        // is boolean.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            AttributeNode att = this;

            // The grid key variable is needed only when this column is part of the selection key
            // and the grid asks for a grid key.
            if (att.SelectedKey && att.NeedShowGridKey)
            {
                yield return new FormVariable(new Variable(varParts) { AttributeBasedOn = att.Attribute.GetKBObject(att.FormDesignerPart.Model) as Attribute }, "GridKey");
            }

            // The boolean visibility variable exists only for visible columns of a grid that
            // allows runtime column selection and generates grid settings.
            if (att.Visible && att.NeedsIsVisibleVariable())
            {
                Variable isVisible = new Variable(varParts) { Type = eDBType.BOOLEAN };
                yield return new FormVariable(isVisible, "IsVisibleVariable");
            }

            if (att.GenerateRowSelectionVariable)
            {
                yield return new FormVariable(new Variable(varParts) { AttributeBasedOn = att.Attribute.GetKBObject(att.FormDesignerPart.Model) as Attribute }, "RowSelectionVariable");
            }

            BaseGridNode gridParent = att.GetParent<BaseGridNode>();

            // Produced when the grid includes this item in its selection summary.
            if (gridParent != null && gridParent.ContainsGridItemInSummary(att))
            {
                yield return
                    new FormVariable(new Variable(varParts) { AttributeBasedOn = att.Attribute.GetKBObject(att.FormDesignerPart.Model) as Attribute }, "SelectionSummaryVariable");
            }
        }

        // Takes the layout from the nearest AttributesNode, or else from the nearest FiltersNode,
        // and otherwise uses "Left". Only "Top" changes class names, by adding the "_Block"
        // suffix.
        public string DescriptionLayout
        {
            get
            {
                IDescriptionsLayout layoutNode = CommonHelpers.GetParentType<AttributesNode>(this);
                if (layoutNode == null)
                {
                    layoutNode = CommonHelpers.GetParentType<FiltersNode>(this);
                }

                if (layoutNode != null)
                {
                    return layoutNode.DescriptionsLayout;
                }

                return "Left";
            }
        }

        // True only when the nearest MultipleSelectionNode has a BaseGridNode child whose
        // GridAttributes include this node. Validation uses it to reject that placement.
        private bool IsMultirowGridData
        {
            get
            {
                MultipleSelectionNode multiSelection = CommonHelpers.GetParentType<MultipleSelectionNode>(this);
                if (multiSelection != null)
                {
                    BaseGridNode grid = multiSelection.GetChildByType<BaseGridNode>();
                    if (grid != null)
                    {
                        return grid.GridAttributes.Contains(this);
                    }
                }
                return false;
            }
        }

        // False outside a grid or when the node is not one of the grid's attributes; otherwise it
        // follows the grid's NeedGenerateGridKey.
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode gridParent = this.GetParent<BaseGridNode>();

                if (gridParent != null && gridParent.GridAttributes.Contains(this))
                {
                    return gridParent.NeedGenerateGridKey;
                }
                return false;
            }
        }

        // The name is resolved from the "GridKey" VariableDef, so it follows the node's internal
        // name.
        public string GridKeyVariableName
        {
            get { return this.GetVariableNameFromId("GridKey"); }
        }
        
        public string GridRowSelectionVariableName
        {
            get { return this.GetVariableNameFromId("RowSelectionVariable"); }
        }
        
        public string SelectionSummaryVariableName
        {
            get { return this.GetVariableNameFromId("SelectionSummaryVariable"); }
        }
        
        // Exposes the same dictionary that GetWebForm uses for grid columns.
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return GetPropertiesForGridAttribute();
        }

        // Unsupported selection data types rule the variable out first. Otherwise it needs grid
        // membership, the grid's new row selection and multi-row support. The three output flags
        // of HasMultirrow are discarded.
        public bool GenerateRowSelectionVariable
        {
            get
            {
                if (EDBTypeHelper.IsSelectionUnsupportedDataType(Attribute, this.FormDesignerPart.Model))
                {
                    return false;
                }

                AttributeNode attribute = this;
                BaseGridNode gridNode = attribute.GetParent<BaseGridNode>();

                bool firstFlag, secondFlag, thirdFlag;
                // Short-circuit order matters: GridAttributes is read only when gridNode is not
                // null.
                return gridNode != null && gridNode.GridAttributes.Contains(this) && gridNode.ShouldGenerateNewRowSelection() && gridNode.HasMultirrow(out firstFlag, out secondFlag, out thirdFlag);
            }
        }
        
        private bool NeedsIsVisibleVariable()
        {
            GridNode parent = this.GetParent<GridNode>();
            return parent != null && parent.AllowRuntimeColumnSelection && parent.ShouldGenerateGridSettings();
        }
        
        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        // Emits one line of event code of the form `Name.ColumnHeaderClass = ThemeClass:a + !" " +
        // ThemeClass:b`, joining the classes with a literal space. Example: the classes ["x", "y"]
        // give `Name.ColumnHeaderClass = ThemeClass:x + !" " + ThemeClass:y`.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string controlName = Attribute.GetName(this.FormDesignerPart.Model);
            List<string> htmlClasses;
            string columnClasses;

            WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
            if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                // In the responsive branch the sorting flag is OrderExistsForAttribute alone; the
                // other branch also requires GenerateColumnHeaderSortingInServer.
                htmlClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.OrderExistsForAttribute(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            else
            {
                htmlClasses = WebLayoutHelper.GetHTMLColumnClasses(this.OrderExistsForAttribute() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
            }

            columnClasses = String.Join(" + !\" \" + ", htmlClasses.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine(string.Concat(controlName, ".ColumnHeaderClass = ", columnClasses));
        }

        // Without conditional classes, this emits one ColumnClass assignment that includes
        // rowClass when it is given. With them, it emits a Do Case block with one Case per
        // condition, each adding that condition's class to the base classes. The Otherwise branch
        // uses the base classes plus rowClass.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string controlName = Attribute.GetName(this.FormDesignerPart.Model);
            List<string> htmlClasses;
            string columnClasses;
            WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
            if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                htmlClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.OrderExistsForAttribute(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            else
            {
                htmlClasses = WebLayoutHelper.GetHTMLColumnClasses(this.OrderExistsForAttribute() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
            }

            if (this.ConditionalCellClasses == null || Jalnora.Common.Collections.Enumerable.IsEmpty<ConditionalThemeClass>(this.ConditionalCellClasses.ConditionalClasses))
            {
                if (!string.IsNullOrEmpty(rowClass))
                {
                    htmlClasses.Add(rowClass);
                }

                columnClasses = String.Join(" + !\" \" + ", htmlClasses.Select(s => "ThemeClass:" + s).ToArray());
                sb.AppendLine(string.Concat(controlName, ".ColumnClass = ", columnClasses));
            }
            else
            {
                // The base string is joined before rowClass is added, so the Case branches do not
                // carry the row class. Example: base ["c"] with the condition class "Red" gives
                // `ThemeClass:c + !" " + ThemeClass:Red`.
                columnClasses = String.Join(" + !\" \" + ", htmlClasses.Select(s => "ThemeClass:" + s).ToArray());

                sb.AppendLine("Do Case");
                foreach (ConditionalThemeClass className in this.ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine("Case " + className.Condition);

                    sb.AppendLine(string.Concat(controlName, ".ColumnClass = ", columnClasses + " + !\" \" + ThemeClass:" + className.ClassName));

                }

                sb.AppendLine("Otherwise");

                if (!string.IsNullOrEmpty(rowClass))
                {
                    htmlClasses.Add(rowClass);
                }
                columnClasses = String.Join(" + !\" \" + ", htmlClasses.Select(s => "ThemeClass:" + s).ToArray());
                sb.AppendLine(string.Concat(controlName, ".ColumnClass = ", columnClasses));

                sb.AppendLine("EndCase");
            }
        }

        // The ThemabilityForm generator, or a node that WebFormHelper says to hide directly, gets
        // its attribute control hidden. Any other case hides the table container control from the
        // TableContainer ControlDef instead.
        private void HideAttribute(StringBuilder sb)
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ThemabilityForm || WebFormHelper.ShouldHideItem(this))
                sb.AppendLine(Attribute.GetName(this.FormDesignerPart.Model) + ".Visible = False");
            else
                sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
        }
        
        // Hides invisible attributes at initialization, except grid columns and nodes inside a
        // free-style grid.
        public void AppendInitializationCode(StringBuilder sb)
        {
            if (!(this.Parent is GridColumnsNode) && !base.IsInsideParentType<FreeStyleGridNode>() && !this.Visible)
                HideAttribute(sb);
        }

        // Unlike AppendInitializationCode, there is no placement check here; any invisible node is
        // hidden.
        public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
            if (!Visible)
                HideAttribute(sb);
        }

        #endregion

        // Resolves the referenced attribute on every read and returns its data type.
        public eDBType DataType
        {
            get
            {
                return (Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Type;
            }
        }

        #region IGridItem

        string IGridItem.InternalName
        {
            get { return this.InternalName; }
        }

        // The attribute's name is used as both the value expression and the effective
        // variable/attribute name.
        public string ValueExpression
        {
            get
            {
                return (Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Name;
            }
        }

        public string EffectiveVarAttName
        {
            get { return this.ValueExpression; }
        }

        // Always false for attribute nodes.
        public bool Required
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region WebPanel

        #region H functions 
        // True when the current description class, compared as a string, differs from the default
        // that GetDescriptionThemeDefaultValue would compute now.
        public bool ForceGenerateSeparateDescription
        {
            get
            {
                return this.DescriptionTheme.ToString() != this.GetDescriptionThemeDefaultValue().ToString();
            }
        }
        
        #endregion

        #endregion

        #region IVariablesGenerator Members

        // Always true for this node type.
        public bool IsVariableControl
        {
            get { return true; }
        }

        #endregion

        #region ContectualHelp
        public string GetContextualHelpValue()
        {
            return string.Empty;
        }
        
        public string GetContextualHelpImageControlName()
        {
            return null;
        }

        #endregion

        // Returns an empty string when no description class is set.
        public string GetDescriptionTheme()
        {
            if (this.DescriptionTheme == null)
            {
                return String.Empty;
            }

            return this.DescriptionTheme.ToString();
        }

        // Each control name comes from the matching ControlDef id declared on the class.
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
        
        // LeftTextTheme never returns null, so an unset class gives the empty-named class's
        // string.
        public string GetLeftTextTheme()
        {
            if (this.LeftTextTheme == null)
            {
                return String.Empty;
            }

            return this.LeftTextTheme.ToString();
        }
        
        // Same behaviour as GetLeftTextTheme, for the right text class.
        public string GetRightTextTheme()
        {
            if (this.RightTextTheme == null)
            {
                return String.Empty;
            }

            return this.RightTextTheme.ToString();
        }
        
        // Splits the comma-separated setting and trims each entry. Example: "A, B" gives ["A",
        // "B"], and an empty setting gives a single empty entry.
        public string[] GetAvailableClasses()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
        }

        // Grid columns and other placements use different help pages.
        public override int GetHelpPageId()
        {
            if (this.Parent is GridColumnsNode)
                return 20007;
            else
                return 19988;
        }

    }
}

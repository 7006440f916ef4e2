/*
 * Defines the designer node that places one knowledge-base attribute on a generated web panel,
 * either as a field in an attributes or filters section or as a column under a GridColumnsNode.
 * Typed properties read and write a shared property bag by name. GetDefaultValue and
 * IsVisibleProperty compute, per property name, a default value and whether the designer shows
 * that property. GetWebForm and GetAbstractWebForm emit markup for the classic and abstract-layout
 * generators from two property-dictionary builders, and GetVariables yields the hidden variables
 * the class-level definitions name. The Append methods write event-code lines, and most branches
 * turn on whether the parent is a GridColumnsNode and which WebFormGenerator the root WebFormNode
 * uses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Language;
using Jalnora.Common.Location;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ids in these ControlDef and VariableDef attributes ("TableContainer", "Label",
    // "GridKey", "RowSelectionVariable" and so on) are the same strings the members below pass to
    // GetControlNameFromId, GetVariableNameFromId and FormVariable. Renaming an id here means
    // changing the matching literal there too. Every name template embeds the node's InternalName,
    // so each generated control or variable name is unique per node.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
    [ControlDefAttribute("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "Table_Container_{InternalName}", true)]
    [ControlDefAttribute("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_LeftText", true)]
    [ControlDefAttribute("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_RightText", true)]
    [ControlDefAttribute("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDefAttribute("RunTimeSelectionTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDefAttribute("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "TextBlock_var_{InternalName}", true)]
    [VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
    [VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
    [VariableDefAttribute("IsVisibleVariable", VariableVisibilityType_Enum.Hidden, "IsVisible_{InternalName}", true)]
    [VariableDefAttribute("GridKey", VariableVisibilityType_Enum.Hidden, "GridKey_{InternalName}", true)]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PropertyValueChangedHandler(Object sender, PropertyValueChangedArgs e)
        {
            if (e.Name == "Attribute")
            {
                string newValue = (string)this.Attribute.GetName(this.FormDesignerPart.Model);
                this.CandidateInternalName = newValue;
                this.FormDesignerPart.SetNewInternalName(this);
            }
        }

        // Under a grid column the NoSkip flag is always passed as false. This keeps the icon in
        // line with IsVisibleProperty, which hides NoSkip for grid columns, so a stale NoSkip
        // value cannot change a column's icon.
        public override string ImageName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (((BaseDesignerNode)this.Parent) is GridColumnsNode)
                {
                    return IconHelper.GetIconNameFromProperties(true, Visible, false, false);
                }
                else
                {
                    return IconHelper.GetIconNameFromProperties(true, Visible, this.NoSkip, false);
                }
            }
        }

        // With no attribute chosen yet, the caption falls back to the base node's caption.
        // Otherwise it shows the attribute's name, resolved against the designer part's model on
        // every read.
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (Attribute == null)
                {
                    return base.InternalCaption;
                }

                return Attribute.GetName(this.FormDesignerPart.Model);
            }
        }

        // Marked not-null, with no "none" choice and no missing object allowed, so a valid node
        // always refers to an existing attribute. Almost every generator method below resolves
        // this reference without checking it first.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Attribute", value); }
        }

        // Its default comes from the "Description" case of GetDefaultValue, which derives the text
        // from the referenced attribute, or from InternalName when there is none.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Description"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Description", value); }
        }

        // Defaults to true. When false, AppendInitializationCode and AppendFreeStyleRefreshCode
        // emit hide code, and IsVisibleProperty hides Tooltip, LeftText, RightText and their
        // themes.
        [Category("Form")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool Visible
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetPropertyValue<bool>("Visible");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetPropertyValue("Visible", value);
            }
        }

        // Hidden by IsVisibleProperty when the parent is a GridColumnsNode, and ignored by
        // ImageName in that position.
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool NoSkip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetPropertyValue<bool>("NoSkip");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetPropertyValue("NoSkip", value);
            }
        }

        // When non-empty, this is emitted under the "title" key after
        // WebLayoutHelper.ParseQuotesInText processes it, in both property builders.
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string Tooltip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetPropertyValue<string>("Tooltip");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetPropertyValue("Tooltip", value);
            }
        }

        // When non-empty, GetWebForm writes a text block named "{InternalName}_att_LeftText"
        // before the attribute control. It is never shown for grid columns.
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string LeftText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetPropertyValue<string>("LeftText");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetPropertyValue("LeftText", value);
            }
        }

        // When non-empty, GetWebForm writes a text block named "{InternalName}_att_RightText"
        // after the attribute control.
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string RightText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetPropertyValue<string>("RightText");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetPropertyValue("RightText", value);
            }
        }

        // Written as "GxFormat": the value's index in the array Enum.GetValues returns, which is
        // ordered by underlying value, not the enum value itself. For example, with underlying
        // values 0, 5 and 9, the value 9 is written as 2.
        [Category("Form")]
        [NodePropertyDefinition]
        public Format_Enum Format
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<Format_Enum>("Format"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("Format", value); }
        }

        // Shown only when the referenced attribute is a BLOB. Its default is then the node's
        // description; for any other type there is no default.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("Attribute")]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string AlternateText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetPropertyValue<string>("AlternateText");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetPropertyValue("AlternateText", value);
            }
        }
        // Shown only for grid columns. AppendConditionalCellClassCode turns its entries into a Do
        // Case block that sets the column class per condition.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public ConditionalThemeClasses ConditionalCellClasses
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("ConditionalCellClasses", value); }
        }

        // When true, the grid property builder also adds "ColReadOnly" = true.
        [Category("Behaviour")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool ReturnOnClick
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<bool>("ReturnOnClick"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("ReturnOnClick", value); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (IsMultirowGridData)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }
            return true;
        }

        #region INodeGetDefaultValue Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Starting from null is what makes a break path without an assignment, such as "Theme"
            // under a grid column with no attribute, end with a false result.
            value = null;

            switch (propertyName)
            {
                // With no attribute, the description is the singular form of InternalName from
                // Pluralizer.ToSingular. Otherwise DescriptionHelper builds it from the attribute,
                // passing true outside grid columns and false inside them.
                case "Description":
                    {
                        KBObjectReference attributeReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
                        if (attributeReference == null)
                        {
                            value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
                            return true;
                        }
                        Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = attributeReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        WebPanelDesignerSettings settings = (WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        // This is an exact type comparison, so a subclass of GridColumnsNode takes
                        // the first branch here. The `is` checks used elsewhere in the class would
                        // treat that subclass as a grid column.
                        if (this.Parent.GetType() != typeof(GridColumnsNode))
                            value = DescriptionHelper.GetSingleAttributeDescription(settings, descriptionAttribute, true);
                        else
                            value = DescriptionHelper.GetSingleAttributeDescription(settings, descriptionAttribute, false);
                        return true;
                    }
                case "DescriptionTheme":
                    value = GetDescriptionThemeDefaultValue();
                    return true;
                // The abstract-layout generator uses the "SideLabel" class for side texts. Every
                // other generator uses a left-text-specific class. RightTextTheme below mirrors
                // this choice.
                case "LeftTextTheme":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout)
                        value = new ClassType(this.FormDesignerPart.Model, "TextBlock_LeftText");
                    else
                        value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
                    break;
                case "RightTextTheme":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout)
                        value = new ClassType(this.FormDesignerPart.Model, "TextBlock_RightText");
                    else
                        value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
                    break;
                // Picks the attribute class by position. Grid columns get a grid class, or an
                // image grid class for BLOB attributes. Anything inside a FiltersNode gets the
                // filter class. Attributes sections whose parent is a grid or a
                // MultipleSelectionNode get the box class, and everything else gets the
                // transaction class.
                case "Theme":
                    if (this.Parent.GetType() == typeof(GridColumnsNode))
                    {
                        KBObjectReference attributeReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
                        if (attributeReference != null)
                        {
                            // BLOB attributes are the image case, the same test IsImageAttribute
                            // uses.
                            if ((attributeReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type != eDBType.BLOB)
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
                        // Only the AttributesNode's direct parent is tested, so a deeper grid
                        // ancestor does not select the box class.
                        AttributesNode attributesNode = GetParent<AttributesNode>();
                        if (attributesNode != null && (((BaseDesignerNode)attributesNode.Parent) is BaseGridNode || ((BaseDesignerNode)attributesNode.Parent) is MultipleSelectionNode))
                            value = new ClassType(this.FormDesignerPart.Model, "Attribute_Box");
                        else
                            value = new ClassType(this.FormDesignerPart.Model, "Attribute_Trn");
                    }
                    break;
                // Defaults to true only when the enclosing grid lists this node among its
                // GridAttributes, has a base transaction, and the attribute's name matches a
                // primary-key attribute of that transaction's root level. The case always reports
                // a default, false when any test fails.
                case "SelectedKey":
                    {
                        value = (object)false;
                        BaseGridNode parentGrid = GetParent<BaseGridNode>();
                        if (parentGrid != null && parentGrid.GridAttributes.Contains(this) && parentGrid.BaseTrn != null)
                        {
                            var parentTransaction = parentGrid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Transaction;
                            var keyAttribute = ((TransactionLevel)parentTransaction.Structure.Root).PrimaryKey
                                .Find(trnAtt => trnAtt.Name == (Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name);
                            if (keyAttribute != null)
                                value = true;
                        }
                        return true;
                    }
                // Copies the referenced attribute's own "AutoResize" property. With no attribute
                // the default is true, which in turn keeps Width and Height hidden.
                case "AutoResize":
                    {
                        KBObjectReference attributeReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
                        if (attributeReference == null)
                        {
                            value = true;
                            return true;
                        }
                        Jalnora.Genexus.Common.Objects.Attribute resizeAttribute = attributeReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        value = resizeAttribute.GetPropertyValue<bool>("AutoResize");
                        return true;
                    }
                // Height and Width share this case. The value is empty when there is no attribute,
                // the reference does not resolve, or the node is a grid column. Otherwise the
                // attribute's own size property is read, e.g. "Width" reads "GxWidth".
                case "Height":
                case "Width":
                    {
                        KBObjectReference attributeReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
                        if (attributeReference == null)
                        {
                            value = "";
                            return true;
                        }
                        Jalnora.Genexus.Common.Objects.Attribute sizeAttribute = attributeReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        if (sizeAttribute == null || ((BaseDesignerNode)this.Parent) is GridColumnsNode)
                        {
                            value = "";
                            return true;
                        }
                        value = sizeAttribute.GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
                        return true;
                    }
                // In a grid with a base transaction, the default is true only when the transaction
                // attribute with this name is the description attribute. Any other attribute, or
                // one missing from the structure, gives false.
                case "ShowInExtraSmall":
                    {
                        BaseGridNode parentGridNode = GetParentBaseGridNode();
                        if (parentGridNode != null && parentGridNode.BaseTrn != null)
                        {
                            var parentTransaction = parentGridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Transaction;
                            var trnDataAttributes = parentTransaction.Structure.GetAttributes()
                            .Where(tAtt => tAtt.Name == Attribute.GetName(this.FormDesignerPart.Model));
                            value = trnDataAttributes != null &&
                                    trnDataAttributes.Count() > 0 &&
                                    trnDataAttributes.First().IsDescriptionAttribute;
                        }
                        else
                        {
                            // Without a transaction-based grid ancestor, only the first child of
                            // this node's parent defaults to showing on extra-small screens. The
                            // check compares references.
                            value = (object)((IEnumerable<BaseDesignerNode>)((BaseDesignerNode)this.Parent).Children).First() == (object)this;
                        }
                        return true;
                    }
                // The screen-size defaults chain downwards: small copies medium, and medium copies
                // large, whose declared default is true. Clearing ShowInLarge while medium and
                // small are still unset therefore makes both of them default to false.
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                // For an image attribute, the default is the node's description. Otherwise value
                // stays null, so the method reports no default.
                case "AlternateText":
                    value = null;
                    if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model))
                        value = properties.GetPropertyValue<string>("description");
                    break;
                default:
                    {
                        // The exception carries the property name and the node path. A new
                        // property that declares a default resolver needs a case here, or reading
                        // its default will throw.
                        throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
                    }
            }

            return value != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ClassType GetDescriptionThemeDefaultValue()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout)
                return new ClassType(this.FormDesignerPart.Model, "Label");
            if (IsInsideParentType<FiltersNode>())
                return new ClassType(this.FormDesignerPart.Model, String.Format("TextBlock_FilterDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
            AttributesNode attributesNode = GetParent<AttributesNode>();
            if (attributesNode != null && (((BaseDesignerNode)attributesNode.Parent) is BaseGridNode || ((BaseDesignerNode)attributesNode.Parent) is MultipleSelectionNode))
                return new ClassType(this.FormDesignerPart.Model, String.Format("TextBlock_BoxTitle{0}", DescriptionLayout == "Top" ? "_Block" : ""));
            return new ClassType(this.FormDesignerPart.Model, String.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
        }

        #endregion

        #region INodeIsVisibleProperty
        [MethodImpl(MethodImplOptions.NoInlining)]
        private BaseGridNode GetParentBaseGridNode()
        {
            BaseDesignerNode grandParent = this as BaseDesignerNode;

            while ((grandParent = (grandParent.Parent as BaseDesignerNode)) != null)
            {
                if (grandParent is BaseGridNode)
                    break;
            }
            return grandParent as BaseGridNode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Width":
                case "Height":
                    // The size fields are shown only when AutoResize is off. This matches the
                    // property builders, which emit sizes only in that case.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // The four screen-size flags apply only to grid columns under the
                    // abstract-layout generator, the only path that passes them to
                    // GetResponsiveColumnClasses.
                    if (!(this.Parent is GridColumnsNode))
                    {
                        return false;
                    }
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout;
                case "AlternateText":
                    return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model);
                // Shown only for a grid column whose grandparent grid allows runtime column
                // selection and whose own AllowRuntimeColumnSelection is also on. The grandparent
                // is read as a GridNode.
                case "SelectedByDefault":
                    if (!(this.Parent is GridColumnsNode))
                    {
                        return false;
                    }
                    if (!(((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection)
                    {
                        return false;
                    }
                    return AllowRuntimeColumnSelection;
                case "RightText":
                case "LeftText":
                    if (!Visible)
                    {
                        return false;
                    }
                    return this.Parent.GetType() != typeof(GridColumnsNode);
                // A text theme is shown only when the node is visible, the matching text is
                // non-empty, and the node is not a grid column.
                case "RightTextTheme":
                    if (!Visible)
                    {
                        return false;
                    }
                    if (String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
                    {
                        return false;
                    }
                    return this.Parent.GetType() != typeof(GridColumnsNode);
                case "LeftTextTheme":
                    if (!Visible)
                    {
                        return false;
                    }
                    if (String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
                    {
                        return false;
                    }
                    return this.Parent.GetType() != typeof(GridColumnsNode);
                // The description theme is shown only when a description exists and the node is
                // not a grid column.
                case "DescriptionTheme":
                    if (String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
                    {
                        return false;
                    }
                    return this.Parent.GetType() != typeof(GridColumnsNode);
                // A column's own runtime-selection switch is shown only when its grid allows
                // runtime column selection.
                case "AllowRuntimeColumnSelection":
                    if (!(this.Parent is GridColumnsNode))
                    {
                        return false;
                    }
                    return (((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection;
                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "NoSkip":
                    return this.Parent.GetType() != typeof(GridColumnsNode);
                // Conditional cell classes exist only for grid columns.
                case "ConditionalCellClasses":
                    return this.Parent is GridColumnsNode;
            }

            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
        {
            if (kbObjectReference != null)
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

                if (attribute != null)
                    return attribute.Type == eDBType.BLOB;
            }
            return false;
        }

        #endregion

        // Builds a text block named "TextBlock_att_{InternalName}" that holds the description.
        // When DescriptionTheme is null, the class is an empty string.
        public string GenerateWebDescription
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return WebForm.TextBlock(String.Format("TextBlock_att_{0}", this.InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));
            ControlInfoNode childInfo = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (childInfo != null)
                childInfo.GetControlInfoProperties(properties);
            properties.Add("AutoResize", AutoResize);
            if (!String.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            if (!String.IsNullOrEmpty(AlternateText))
                properties.Add("alt", AlternateText);
            // Explicit sizes apply only when AutoResize is off. With AutoResize on, stored Width
            // and Height values are never emitted.
            if (!AutoResize)
            {
                if (!String.IsNullOrEmpty(Width))
                    properties.Add("GxWidth", Width);
                if (!String.IsNullOrEmpty(Height))
                    properties.Add("GxHeight", Height);
            }
            return properties;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add("ReturnOnClick", ReturnOnClick);
            if (ReturnOnClick) properties.Add("ColReadOnly", true);
            ControlInfoNode childInfo = this.SelectSingleElement("ControlInfo") as ControlInfoNode;
            if (childInfo != null)
                childInfo.GetControlInfoProperties(properties);
            properties.Add("ColAutoResize", AutoResize);
            if (!String.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            if (!String.IsNullOrEmpty(AlternateText))
                properties.Add("alt", AlternateText);
            if (!AutoResize)
            {
                if (!String.IsNullOrEmpty(Width))
                    properties.Add("ColWidth", Width);
                if (!String.IsNullOrEmpty(Height))
                    properties.Add("Height", Height);
            }
            properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));
            return properties;
        }

        #region IWebFormGenerator Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder wf = new StringBuilder();
            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> gridProperties = GetPropertiesForGridAttribute();
                // Server-side sorting classes are requested only when an order on this attribute
                // exists and the header-sorting-in-server setting is on. The class names are
                // joined with single spaces.
                gridProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(OrderExistsForAttribute() && ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).GenerateColumnHeaderSortingInServer).ToArray());
                wf.Append(WebForm.GridAttribute(Attribute.GetName(this.FormDesignerPart.Model), Theme != null ? Theme.ToString() : string.Empty, Description, Visible, null, gridProperties));

                return wf.ToString();
            }

            // The control is named after the attribute itself, so its name follows the chosen
            // attribute, not InternalName.
            string control = Attribute.GetName(this.FormDesignerPart.Model);
            Dictionary<string, object> AttributesProperties;
            AttributesProperties = GetPropertiesForAttributesSectionAttribute();

            if (!String.IsNullOrEmpty(LeftText))
            {
                wf.Append(WebForm.TextBlock(String.Format("{0}_att_LeftText", this.InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
            }

            wf.Append(WebForm.Attribute(control, Theme != null ? Theme.ToString() : string.Empty, null, AttributesProperties));

            if (!String.IsNullOrEmpty(RightText))
                wf.Append(WebForm.TextBlock(String.Format("{0}_att_RightText", this.InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));

            return wf.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (((BaseDesignerNode)this.Parent) is GridColumnsNode)
            {
                return GetResponsiveWebFormGrid();
            }
            else
            {
                return GetResponsiveWebFormAttributesSection();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetResponsiveWebFormAttributesSection()
        {
            Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();
            AppendAbstractSpecificProperties(properties);
            return WebLayoutHelper.Attribute(Attribute.GetName(this.FormDesignerPart.Model), Theme != null ? Theme.ToString() : string.Empty, Description, null, properties);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
                properties["labelPosition"] = "None";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetResponsiveWebFormGrid()
        {
            Dictionary<string, object> properties;

            properties = GetPropertiesForGridAttribute();

            // Responsive column classes also take the four screen-size flags. The indexer
            // assignments replace any "ColumnClass" or "ColVisible" entries the builder or
            // ControlInfo child may have written.
            properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(OrderExistsForAttribute() && ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).GenerateColumnHeaderSortingInServer, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
            properties["ColVisible"] = Visible;
            return WebLayoutHelper.SimpleGridAttribute(Attribute.GetName(this.FormDesignerPart.Model), Theme != null ? Theme.ToString() : string.Empty, Description, null, properties);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool OrderExistsForAttribute()
        {
            GridNode grid = this.GetParent<GridNode>();
            return grid.ShouldGenerateOrderByUserControl()
                   && grid.GetChildByType<OrdersNode>().GetChildrenByType<SimpleOrderNode>()
                       .Any(so => so.Attribute.EntityKey == Attribute.EntityKey);
        }
        #endregion

        #region IVariablesGenerator Members
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            AttributeNode attributeNode = this;

            // The grid-key variable has the attribute's type. It is created only when the node is
            // part of the selection key and the enclosing grid needs a grid key that includes this
            // node.
            if (attributeNode.SelectedKey && attributeNode.NeedShowGridKey)
            {
                Variable _var = new Variable(varParts) { AttributeBasedOn = attributeNode.Attribute.GetKBObject(attributeNode.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute };
                yield return new FormVariable(_var, "GridKey");
            }

            // A Boolean variable, produced only for visible nodes in a GridNode that allows
            // runtime column selection and generates grid settings.
            if (attributeNode.Visible && attributeNode.NeedsIsVisibleVariable())
            {
                Variable _var = new Variable(varParts) { Type = eDBType.BOOLEAN };
                yield return new FormVariable(_var, "IsVisibleVariable");
            }

            // The row-selection variable has the attribute's type; see
            // GenerateRowSelectionVariable for when it is created.
            if (attributeNode.GenerateRowSelectionVariable)
            {
                Variable _var = new Variable(varParts) { AttributeBasedOn = attributeNode.Attribute.GetKBObject(attributeNode.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute };
                yield return new FormVariable(_var, "RowSelectionVariable");
            }

            // The selection-summary variable is created only when the nearest BaseGridNode
            // ancestor lists this node in its summary.
            BaseGridNode insideGrid = attributeNode.GetParent<BaseGridNode>();
            if (insideGrid != null && insideGrid.ContainsGridItemInSummary(attributeNode))
            {
                Variable _var = new Variable(varParts) { AttributeBasedOn = attributeNode.Attribute.GetKBObject(attributeNode.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute };
                yield return new FormVariable(_var, "SelectionSummaryVariable");
            }

        }

        #endregion

        // True only when an enclosing MultipleSelectionNode has a BaseGridNode child whose
        // GridAttributes include this node. InternalValidateData rejects that placement.
        private bool IsMultirowGridData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                MultipleSelectionNode multipleSelection = this.GetParentType<MultipleSelectionNode>();
                if (multipleSelection == null)
                    return false;
                BaseGridNode grid = multipleSelection.GetChildByType<BaseGridNode>();
                if (grid == null)
                    return false;
                return grid.GridAttributes.Contains(this);
            }
        }

        // True only when the nearest BaseGridNode ancestor lists this node among its
        // GridAttributes and reports that it needs a grid key. With no grid ancestor the result is
        // false.
        internal bool NeedShowGridKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                bool result;

                var insideGrid = GetParent<BaseGridNode>();
                if (insideGrid == null)
                    return false;
                result = insideGrid.GridAttributes.Contains(this);
                return insideGrid != null && result && insideGrid.NeedGenerateGridKey;
            }
        }

        // Uses the layout of the nearest AttributesNode ancestor, else of the nearest FiltersNode,
        // and falls back to "Left". Only "Top" changes anything, by adding the "_Block" suffix in
        // GetDescriptionThemeDefaultValue.
        public string DescriptionLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                IDescriptionsLayout parentData = this.GetParentType<AttributesNode>();
                if (parentData == null)
                {
                    parentData = this.GetParentType<FiltersNode>();
                }
                if (parentData != null)
                {
                    return parentData.DescriptionsLayout;
                }
                return "Left";
            }
        }

        // These three names resolve through the VariableDef ids, so they follow the
        // "{InternalName}" templates on the class.
        public string GridKeyVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetVariableNameFromId("GridKey"); }
        }

        public string GridRowSelectionVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetVariableNameFromId("RowSelectionVariable"); }
        }

        public string SelectionSummaryVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetVariableNameFromId("SelectionSummaryVariable"); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return GetPropertiesForGridAttribute();
        }

        // Checks run in order: a data type that does not support selection, no grid ancestor, the
        // node not listed in GridAttributes, or the grid not generating new row selection each
        // give false. The final answer is HasMultirrow's return value, and its three out values
        // are discarded.
        public bool GenerateRowSelectionVariable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (EDBTypeHelper.IsSelectionUnsupportedDataType(Attribute, this.FormDesignerPart.Model))
                    return false;
                BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
                if (parentGrid == null)
                    return false;
                if (!parentGrid.GridAttributes.Contains(this))
                    return false;
                if (!parentGrid.ShouldGenerateNewRowSelection())
                    return false;
                bool multipleRows, multirow, enableCollection;
                return parentGrid.HasMultirrow(out multipleRows, out multirow, out enableCollection);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool NeedsIsVisibleVariable()
        {
            GridNode node = GetParent<GridNode>();
            if (node != null && node.AllowRuntimeColumnSelection)
            {
                return node.ShouldGenerateGridSettings();
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSelectedKey()
        {
            return SelectedKey;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string gridColumnId = Attribute.GetName(this.FormDesignerPart.Model);
            List<string> gridColumnClasses;
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout)
                gridColumnClasses = WebLayoutHelper.GetResponsiveColumnClasses(OrderExistsForAttribute(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            else
            {
                gridColumnClasses = WebLayoutHelper.GetHTMLColumnClasses(OrderExistsForAttribute() && ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).GenerateColumnHeaderSortingInServer);
            }

            var columnclasses = String.Join(" + !\" \" + ", gridColumnClasses.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine(gridColumnId + ".ColumnHeaderClass = " + columnclasses);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string attributeName = Attribute.GetName(this.FormDesignerPart.Model);
            List<string> classes;
            string initClasses;
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout)
                classes = WebLayoutHelper.GetResponsiveColumnClasses(OrderExistsForAttribute(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            else
                classes = WebLayoutHelper.GetHTMLColumnClasses(OrderExistsForAttribute() && ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).GenerateColumnHeaderSortingInServer);

            if (ConditionalCellClasses == null || Jalnora.Common.Collections.Enumerable.IsEmpty<ConditionalThemeClass>(ConditionalCellClasses.ConditionalClasses))
            {
                if (!String.IsNullOrEmpty(rowClass))
                    classes.Add(rowClass);
                initClasses = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
                sb.AppendLine(attributeName + ".ColumnClass = " + initClasses);
                return;
            }

            // initClasses is joined before rowClass is added to the list, so the Case branches
            // never include the row class. Only the Otherwise branch, rebuilt after the Add,
            // carries it.
            initClasses = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine("Do Case");

            foreach (ConditionalThemeClass classCondition in ConditionalCellClasses.ConditionalClasses)
            {
                sb.AppendLine("Case " + classCondition.Condition);
                sb.AppendLine(attributeName + ".ColumnClass = " + initClasses + " + !\" \" + ThemeClass:" + classCondition.ClassName);
            }

            sb.AppendLine("Otherwise");
            if (!String.IsNullOrEmpty(rowClass))
                classes.Add(rowClass);
            initClasses = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine(attributeName + ".ColumnClass = " + initClasses);
            sb.AppendLine("EndCase");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HideAttribute(StringBuilder sb)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML)
                sb.AppendLine(Attribute.GetName(this.FormDesignerPart.Model) + ".Visible = False");
            else if (WebFormHelper.ShouldHideItem(this))
                sb.AppendLine(Attribute.GetName(this.FormDesignerPart.Model) + ".Visible = False");
            else
                sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
        }

        #region IGridItem Members

        string IGridItem.InternalName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.InternalName; }
        }

        #endregion

        #region Form Designer Core

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendInitializationCode(System.Text.StringBuilder sb)
        {
            if (!(this.Parent is GridColumnsNode) && !this.IsInsideParentType<FreeStyleGridNode>() && !this.Visible)
            {
                HideAttribute(sb);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendFreeStyleRefreshCode(System.Text.StringBuilder sb)
        {
            if (!Visible)
            {
                HideAttribute(sb);
            }
        }
        #endregion


        #region Properties to KB Resolver

        // Resolves the attribute on every read. DataType gives its type, and ValueExpression and
        // EffectiveVarAttName both give its name.
        public eDBType DataType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
        }

        public string ValueExpression
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
            }
        }

        public string EffectiveVarAttName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ValueExpression;
            }
        }

        // Always false for this node.
        public bool Required
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return false;
            }
        }

        #endregion

        // True when the current description class differs from the computed default, compared as
        // strings, so an explicitly chosen class that matches the default counts as unchanged.
        public bool ForceGenerateSeparateDescription
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString();
            }
        }

        // These members have fixed results: the node always reports itself as a variable control,
        // with empty contextual help and no help image control.
        public bool IsVariableControl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return true; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetContextualHelpValue()
        {
            return String.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetContextualHelpImageControlName()
        {
            return null;
        }

        // Returns an empty string when no description class is set.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDescriptionTheme()
        {
            if (DescriptionTheme == null)
                return String.Empty;
            return DescriptionTheme.ToString();
        }

        // Each control-name getter looks up a ControlDef id declared on the class and fills in the
        // node's InternalName.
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

        // Returns an empty string when there is no class; RightTextTheme is handled the same way
        // below.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLeftTextTheme()
        {
            if (LeftTextTheme == null)
                return String.Empty;
            return LeftTextTheme.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetRightTextTheme()
        {
            if (RightTextTheme == null)
                return String.Empty;
            return RightTextTheme.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[] GetAvailableClasses()
        {
            return ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AvailableConditionalClasses.Split(new char[] { ',' })
                .Select(s => s.Trim())
                .ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            if (this.Parent is GridColumnsNode)
            {
                return 20007;
            }
            else
            {
                return 19988;
            }
        }

        // Its default comes from the referenced attribute's own AutoResize property, or true
        // without an attribute. When true, Width and Height are hidden and never emitted.
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public bool AutoResize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<bool>("AutoResize"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("AutoResize", value); }
        }

        // Shown only when AutoResize is off. Its default comes from the "Width" case of
        // GetDefaultValue, which reads the attribute's GxWidth.
        [Category("Appearance")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        public string Width
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<string>("Width"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("Width", value); }
        }

        // Shown only when AutoResize is off. Its default comes from the attribute's GxHeight
        // through GetDefaultValue.
        [Category("Appearance")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        public string Height
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetPropertyValue<string>("Height");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetPropertyValue("Height", value);
            }
        }

        #region Grid
        // Defaults to true, but it is shown and takes effect only when the grid itself allows
        // runtime column selection.
        [Category("Behaviour")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        public bool AllowRuntimeColumnSelection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        // Shown only for a grid column when both the grid and this column allow runtime selection.
        [Category("Behaviour")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
        [DefaultValue(true)]
        public bool SelectedByDefault
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<bool>("SelectedByDefault"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("SelectedByDefault", value); }
        }

        // Its default comes from the "SelectedKey" case, which is true for primary-key attributes
        // of the grid's base transaction. It drives creation of the GridKey variable.
        [Category("Behaviour")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Description("Include In Selection Key")]
        public bool SelectedKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<bool>("SelectedKey"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("SelectedKey", value); }
        }
        #endregion

        #region Responsive
        // Its default depends on whether the attribute is its transaction's description attribute,
        // or else on being the parent's first child.
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<bool>("ShowInExtraSmall"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("ShowInExtraSmall", value); }
        }


        // Defaults to ShowInMedium. Like the other size flags, it is shown only for grid columns
        // under the abstract layout.
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInSmall
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<bool>("ShowInSmall"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("ShowInSmall", value); }
        }

        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        public bool ShowInMedium
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<bool>("ShowInMedium"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("ShowInMedium", value); }
        }

        // Defaults to true and is the root of the ShowInMedium and ShowInSmall default chain.
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        public bool ShowInLarge
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<bool>("ShowInLarge"); }
            [MethodImpl(MethodImplOptions.NoInlining)] 
            set { this.SetPropertyValue("ShowInLarge", value); }
        }
        #endregion

        #region Appearance

        // Can be null, so the generators and GetDescriptionTheme substitute an empty string. Its
        // default comes from GetDescriptionThemeDefaultValue.
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        [Description("Description Class")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType DescriptionTheme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetClassType(this, "DescriptionTheme"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("DescriptionTheme", value); }
        }

        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        [Description("Left Text Class")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("LeftText")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType LeftTextTheme
        {
            // Substitutes a ClassType with an empty name when none is stored, so this getter never
            // returns null.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                ClassType leftTextTheme = GetClassType(this, "LeftTextTheme");
                if (leftTextTheme == null)
                    return new ClassType(this.FormDesignerPart.Model, String.Empty);
                return leftTextTheme;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] 
            set { this.SetPropertyValue("LeftTextTheme", value); }
        }

        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.TextBlock)]
        [Description("Right Text Class")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("RightText")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType RightTextTheme
        {
            // Same substitution as LeftTextTheme: an empty-named ClassType replaces a missing
            // value.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                ClassType rightTextTheme = GetClassType(this, "RightTextTheme");
                if (rightTextTheme == null)
                    return new ClassType(this.FormDesignerPart.Model, String.Empty);
                return rightTextTheme;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] 
            set { this.SetPropertyValue("RightTextTheme", value); }
        }

        // Can be null, for example for a grid column with no attribute, so callers pass an empty
        // string in that case.
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.Attribute)]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Description("Class")]
        public ClassType Theme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetClassType(this, "Theme");
            }
            [MethodImpl(MethodImplOptions.NoInlining)] 
            set { this.SetPropertyValue("Theme", value); }
        }
        #endregion
    }
}

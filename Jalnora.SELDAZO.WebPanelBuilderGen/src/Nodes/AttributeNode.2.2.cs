/*
 * Supplies the property storage, validation and default values for an attribute element in a web
 * panel designer tree. The class attributes declare the hidden variables, controls and icons that
 * belong to the node. The properties read and write a shared property bag by key, so a value set
 * through one name is what GetDefaultValue and validation later see. InternalValidateData stops at
 * the first rule that fails. GetDefaultValue switches on the property name and chooses a default
 * from where the node sits in the tree: under grid columns, under filters, or under an attributes
 * node in a grid or multiple selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef and ControlDef name is a template containing {InternalName}, so every
    // attribute node gets its own set of hidden variables and label controls; renaming a template
    // changes the generated names.
    [NodeDefinition("Attribute", false, "Attribute", InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Hidden, "IsVisible_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Hidden, "GridKey_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "Table_Container_{InternalName}", true)]
    [IconDef("InvisibleAtt")]
    [ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_RightText", true)]
    [ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "TextBlock_var_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Hidden, "Aggregation_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("AggregationsCollectionVariable", VariableVisibilityType_Enum.Hidden, "Aggregations_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
    [IconDef("NoSkipAtt")]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {

        #region Properties

        // Stored under the key taken from the property definition, so a definition that shares
        // that key also shares the stored value.
        [NodePropertyDefinition(
            Definition = typeof(PropertyDefinitions.AutoResizeProperty))]
        public bool AutoResize
        {
            get { return GetPropertyValue<bool>(PropertyDefinitions.AutoResizeProperty.DEFAULT_NAME); }
            set { SetPropertyValue(PropertyDefinitions.AutoResizeProperty.DEFAULT_NAME, value); }
        }

        // Width and Height use the web panel size definitions' keys and pass strings through
        // unchanged, with no parsing or range check here.
        public string Width
        {
            get { return GetPropertyValue<string>(PropertyDefinitions.WidthWebPanelProperty.DEFAULT_NAME); }
            set
            {
                SetPropertyValue(PropertyDefinitions.WidthWebPanelProperty.DEFAULT_NAME, value);
            }
        }

        public string Height
        {
            get { return GetPropertyValue<string>(PropertyDefinitions.HeightWebPanelProperty.DEFAULT_NAME); }
            set
            {
                SetPropertyValue(PropertyDefinitions.HeightWebPanelProperty.DEFAULT_NAME, value);
            }
        }

        // Like the other breakpoint flags below, this reads and writes the bag by a literal name,
        // so the names in the attributes and in GetDefaultValue's cases must match it exactly.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Responsive Design")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [Category("Responsive Design")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [Category("Responsive Design")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        // Only the large breakpoint has a fixed default, true; GetDefaultValue then copies Large
        // into Medium and Medium into Small, so by default an attribute shows on all three unless
        // one of them is set.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Responsive Design")]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }

        #endregion

        // Returns false on the first rule that fails, so at most one error from this method is
        // added per call; the base validation still runs first and may add its own messages.
        protected override bool InternalValidateData(OutputMessages output)
        {
            base.InternalValidateData(output);
            // Any attribute placed as data of a multirow grid is rejected before the control type
            // is looked at.
            if (IsMultirowGridData)
            {
                output.Add(new OutputError(Resources.Messages.InvalidAttWithinGridErr, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            // An Email or Url control child is rejected; a node with no ControlInfoNode child
            // passes this check.
            if (((this.GetChildByType<ControlInfoNode>() != null) && (this.GetChildByType<ControlInfoNode>().ControlType == ControlDef.ControlType_Enum.Email))
                || ((this.GetChildByType<ControlInfoNode>() != null) && (this.GetChildByType<ControlInfoNode>().ControlType == ControlDef.ControlType_Enum.Url)))
            {
                output.Add(new OutputError(Resources.Messages.InvalidEmailAttInMultiRowGridErr, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        // Returns true with a value when a default applies and false when none does, as with Theme
        // under grid columns when no attribute is set. A property name with no case here throws,
        // so every property that relies on this method needs a case.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Description":
                    // With an attribute set, the title comes from the attribute and its related
                    // transaction, and the third argument is false only when the parent's exact
                    // type is GridColumnsNode; a subclass of it takes the other branch. Without an
                    // attribute, the title is derived from InternalName.
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
                        if (this.GetParent().GetType() == typeof(GridColumnsNode))
                            value = TitleHelper.GetAttributeTitle(this.GetRelatedTransaction(), attribute, false, false);
                        else
                            value = TitleHelper.GetAttributeTitle(this.GetRelatedTransaction(), attribute, true, false);
                    }
                    else
                    {
                        value = TitleHelper.GetTitleFromName(properties.GetPropertyValue<string>("InternalName"));
                    }
                    return true;
                case "DescriptionTheme":
                    value = GetDescriptionThemeDefaultValue();
                    return true;
                case "Theme":
                    // The checks run in order: grid columns first, then any FiltersNode ancestor,
                    // then the attributes-node case. A node directly under GridColumnsNode
                    // therefore never gets the filter class, and with no attribute it gets no
                    // theme at all, so false is returned.
                    value = null;
                    if (this.GetParent().GetType() == typeof(GridColumnsNode))
                    {
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                        {
                            if (GetAttribute().Type == eDBType.BITMAP)
                                value = new ClassType(this.Model, "Attribute_Image_Grid");
                            else
                                value = new ClassType(this.Model, "Attribute_Grid");
                        }
                    }
                    else if (this.IsInsideParentType<FiltersNode>())
                    {
                        value = new ClassType(this.Model, "Attribute_Filter");
                    }
                    else
                    {
                        AttributesNode attsNodeParent = this.GetParent<AttributesNode>();
                        if (attsNodeParent != null && (attsNodeParent.GetParent() is BaseGridNode || attsNodeParent.GetParent() is MultipleSelectionNode))
                            value = new ClassType(this.Model, "Attribute_Box");
                        else
                            value = new ClassType(this.Model, "Attribute_Trn");
                    }
                    return value == null ? false : true;
                case "LeftTextTheme":
                    // Expects the root to be a WebFormNode, because the as-cast gives null
                    // otherwise and the property access throws. Both branches set a class, so this
                    // case and RightTextTheme always return true.
                    if ((this.Instance.Root as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
                        value = new ClassType(this.Model, "TextBlock_LeftText");
                    else
                        value = new ClassType(this.Model, "SideLabel");
                    return value == null ? false : true;
                case "RightTextTheme":
                    if ((this.Instance.Root as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
                        value = new ClassType(this.Model, "TextBlock_RightText");
                    else
                        value = new ClassType(this.Model, "SideLabel");
                    return value == null ? false : true;
                case "SelectedKey":
                    value = false;
                    // True only when the resolved attribute's name matches a primary key attribute
                    // at the transaction's root level. For example, with key attributes CustomerId
                    // and OrderId, an attribute named OrderId gives true and one named OrderDate
                    // gives false. With no related transaction the default stays false.
                    Jalnora.Genexus.Common.Objects.Transaction relatedTransaction = this.GetRelatedTransaction();
                    if (relatedTransaction != null && relatedTransaction.Structure.Root.PrimaryKey.Find((TransactionAttribute trnAtt) => trnAtt.Name == (this.Attribute?.Resolve(this.Model) as Jalnora.Genexus.Common.Objects.Attribute)?.Name) != null)
                        value = true;
                    return true;
                case "AlternateText":
                    value = null;
                    // Non-image attributes get no alternate text, and false is returned.
                    if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.Model))
                        value = ImageHelper.GetAttributeDescription(properties.GetPropertyValue<string>("description"), this.Model);
                    return value == null ? false : true;
                case "ShowInExtraSmall":
                    BaseGridNode baseGridParent = this.GetParentBaseGridNode();
                    // Outside a grid with a transaction, only the parent's first child shows on
                    // extra small screens. For children [A, B], A gets true and B false.
                    if (baseGridParent == null || baseGridParent.Transaction == null)
                    {
                        value = this.GetParent().Children.First() == this;
                    }
                    else
                    {
                        // Inside a grid, the attribute shows only if its first same-named
                        // attribute in the grid's transaction structure is a key; a name not found
                        // there gives false.
                        IEnumerable<TransactionAttribute> trnAtts = (baseGridParent.Transaction.Resolve(this.Model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.GetAttributes().Where((TransactionAttribute tAtt) => tAtt.Name == this.Attribute?.GetName(this.Model));
                        value = (trnAtts != null && trnAtts.Any() && trnAtts.First().IsKey);
                    }
                    return true;
                case "ShowInSmall":
                    // Chains Small to Medium, and Medium to Large below, so changing ShowInLarge
                    // changes both defaults unless they have been set.
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
            }
            // The message includes the property name and this node's InternalName, so the failing
            // node can be found.
            throw new WebPanelDesignerException(string.Format(Resources.Messages.UnhandledDefaultProperty, propertyName, this.InternalName));
        }

    } // End of Class AttributeNode
} // End of Namespace Artech.K2B.WebPanelBuilderGen.Nodes

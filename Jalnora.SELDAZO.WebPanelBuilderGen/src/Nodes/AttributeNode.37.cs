/*
 * Supplies the design-time behaviour of an attribute element in a web panel designer tree:
 * responsive visibility flags, a validation check and the default values of its properties.
 * GetDefaultValue picks each default by property name. It looks at where the node sits (directly
 * in grid columns, inside filters, or in an attributes group under a grid or multiple selection),
 * at the linked knowledge base attribute, at the grid's transaction and at the web form's view
 * mode. Two private helpers feed it: one finds the transaction of the enclosing grid, the other
 * picks the description text style. The visibility defaults cascade, so ShowInSmall falls back to
 * ShowInMedium, which falls back to ShowInLarge, which defaults to true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Toolbox;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Design;
using Artech.Common.Framework.MenuItems;
using Artech.Common.Properties;
using Artech.Core;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Attribute = Artech.Genexus.Common.Objects.Attribute;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Declares the node's icons and the named controls and variables it contributes; every name
    // pattern embeds the node's internal name through the {InternalName} placeholder.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), CaptionProperties = "Attribute",ImageProperties = "NoSkip: Visible:Required", InternalNameReadonly = true, InternalNameVisible = true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "{InternalName}_var_RightText", true)]
    [ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TextBlock_var_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_Container_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Public, "GridKey_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Public, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Public, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Public, "SelectionSummary_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Public, "IsVisible_{InternalName}", true)]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
    {

        // With no stored value, the default comes from ShowInLarge (see the ShowInMedium case in
        // GetDefaultValue), so clearing ShowInLarge also hides the node at medium size unless
        // ShowInMedium is set explicitly.
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }

        // Fails validation only for multirow grid data, adding an error positioned at this node;
        // every other configuration passes.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if(IsMultirowGridData)
            {
                output.Add(new OutputError(Resources.CannotCreateMultirowGridAttribute, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        // Returns true when a default was produced. Theme and AlternateText return false when
        // their value stays null. Any name not listed throws, so every property routed here by a
        // default resolver needs a case.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                // By default the node shows at extra small size when it is a key of the grid's
                // transaction; without a usable transaction, only the first sibling under the
                // parent shows.
                case "ShowInExtraSmall":
                    BaseGridNode gridNode = GetParentBaseGridNode();
                    if (gridNode == null || gridNode.Transaction == null)
                    {
                        // The object casts force a reference comparison, so only the very node
                        // listed first among the parent's children gets true.
                        value = (object)Parent.Children.First() == (object)this;
                        return true;
                    }
                    Transaction gridTransaction = gridNode.Transaction.GetObject(KBModel) as Transaction;
                    if (gridTransaction == null)
                    {
                        value = (object)Parent.Children.First() == (object)this;
                        return true;
                    }
                    // Matches transaction attributes by name against the linked attribute and uses
                    // only the first match's key flag; no match gives false.
                    IEnumerable<TransactionAttribute> transactionAttributes = gridTransaction.Structure.GetAttributes().Where(tAtt => tAtt.Name == Attribute.GetName(KBModel));
                    value = transactionAttributes != null && transactionAttributes.Count() > 0 && transactionAttributes.First().IsKey;
                    return true;
                // Sizes come from the attribute's GxWidth or GxHeight, except directly in grid
                // columns or without a linked attribute, where the default is an empty string.
                case "Height":
                case "Width":
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                    {
                        Attribute attribute = GetAttribute();
                        if (attribute != null && !(Parent is GridColumnsNode))
                        {
                            value = attribute.GetPropertyValue<string>(propertyName == "Width"? "GxWidth" : "GxHeight");
                            return true;
                        }
                    }
                    value = "";
                    return true;
                // For example, a bitmap attribute directly in grid columns gets
                // Attribute_Image_Grid. Directly in grid columns with no linked attribute, the
                // value stays null and the method returns false.
                case "Theme":
                    value = null;
                    // An exact type comparison, so a subclass of GridColumnsNode falls through to
                    // the filter and box checks below.
                    if (Parent.GetType() == typeof(GridColumnsNode))
                    {
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                        {
                            if (GetAttribute() != null && GetAttribute().Type == eDBType.BITMAP)
                                value = new ClassType(KBModel, "Attribute_Image_Grid");
                            else
                                value = new ClassType(KBModel, "Attribute_Grid");
                        }
                    }
                    else if (IsInsideParentType<FiltersNode>())
                        value = new ClassType(KBModel, "Attribute_Filter");
                    else
                    {
                        // Only the nearest attributes group counts, and only when it sits directly
                        // under a grid or a multiple selection node; anything else gets the
                        // transaction style.
                        AttributesNode attributesNode = GetParent<AttributesNode>();
                        if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                            value = new ClassType(KBModel, "Attribute_Box");
                        else
                            value = new ClassType(KBModel, "Attribute_Trn");
                    }
                    return value != null;
                case "DescriptionTheme":
                    value = GetDescriptionThemeDefaultValue();
                    return true;
                // Both side texts use SideLabel when the form has no view mode, and their own
                // TextBlock style otherwise.
                case "RightTextTheme":
                    WebFormNode webFormNode = GetDesignerNodePlain() as WebFormNode;
                    if (webFormNode.ViewMode != WebFormGenerators_Enum.Noviewmode)
                        value = new ClassType(KBModel, "TextBlock_RightText");
                    else
                        value = new ClassType(KBModel, "SideLabel");
                    return true;
                case "LeftTextTheme":
                    webFormNode = GetDesignerNodePlain() as WebFormNode;
                    if (webFormNode.ViewMode != WebFormGenerators_Enum.Noviewmode)
                        value = new ClassType(KBModel, "TextBlock_LeftText");
                    else
                        value = new ClassType(KBModel, "SideLabel");
                    return true;
                // Inherits the linked attribute's own AutoResize setting; with no attribute the
                // default is true.
                case "AutoResize":
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null && GetAttribute() != null)
                        value = GetAttribute().GetPropertyValue<bool>("AutoResize");
                    else
                        value = true;
                    return true;
                // With a linked attribute, the description comes from the attribute and the grid's
                // transaction, and the flag is true unless the node sits directly in grid columns.
                // Otherwise it is built from the internal name.
                case "Description":
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                    {
                        Attribute descriptionAttribute = GetAttribute();
                        value = GetAttributeDescription(GetRelatedTransaction(), descriptionAttribute, Parent.GetType() != typeof(GridColumnsNode));
                    }
                    else
                        value = GetDescriptionFromInternalName(properties.GetPropertyValue<string>("InternalName"));
                    return true;
                // Alternate text is derived from the description only for image attributes; for
                // any other attribute the value is null and the method returns false.
                case "AlternateText":
                    value = null;
                    if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), KBModel))
                        value = GetAlternateTextFromDescription(properties.GetPropertyValue<string>("description"), KBModel);
                    return value != null;
                // True only when this node is one of the enclosing grid's attributes and an
                // attribute of the same name is in the primary key of the transaction's root
                // level.
                case "SelectedKey":
                    value = false;
                    Transaction relatedTransaction = GetRelatedTransaction();
                    if (relatedTransaction != null && relatedTransaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute.GetObject(KBModel) as Attribute).Name) != null)
                        value = true;
                    return true;
            }

            // Reached only for property names with no case above; the message carries the name and
            // the node type.
            throw new WebPanelDesignerException(string.Format(Resources.UnknownPropertyName_Arg1_Arg2, propertyName, this.NodeType));
        }

        // Walks up to the nearest grid ancestor. It returns null when there is none, when this
        // node is not among that grid's attributes, or when the grid's transaction reference is
        // missing or does not resolve to a Transaction.
        private Transaction GetRelatedTransaction()
        {
            BaseGridNode gridNode = GetParent<BaseGridNode>();
            if(gridNode == null)
                return null;

            if(!gridNode.GridAttributes.Contains(this))
                return null;

            if(gridNode.Transaction != null) 
                return gridNode.Transaction.GetObject(KBModel) as Transaction;

            return null;
        }

        // Picks the first match in this order: form without view mode gives Label, inside filters
        // gives TextBlock_FilterDesc, an attributes group under a grid or multiple selection gives
        // TextBlock_BoxTitle, and anything else gives TextBlock_TrnAttDesc.
        private ClassType GetDescriptionThemeDefaultValue()
        {
            WebFormNode webFormNode = GetDesignerNodePlain() as WebFormNode;
            if (webFormNode.ViewMode == WebFormGenerators_Enum.Noviewmode)
            {
                return new ClassType(KBModel, "Label");
            }
            if(IsInsideParentType<FiltersNode>())
            {
                // A Top description layout adds the _Block suffix, so a filter attribute with a
                // Top layout gets TextBlock_FilterDesc_Block, while any other layout keeps
                // TextBlock_FilterDesc.
                return new ClassType(KBModel, string.Format("TextBlock_FilterDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
            }
            AttributesNode parent = GetParent<AttributesNode>();
            if (parent != null && (parent.Parent is BaseGridNode || parent.Parent is MultipleSelectionNode))
            {
                return new ClassType(KBModel, string.Format("TextBlock_BoxTitle{0}", DescriptionLayout == "Top" ? "_Block" : ""));
            }

            // The same _Block rule applies here, giving TextBlock_TrnAttDesc_Block for a Top
            // layout.
            return new ClassType(KBModel, string.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
        }
    }
}

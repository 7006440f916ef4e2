/*
 * Supplies default values for an attribute node's properties in a web panel designer, picking each
 * value by property name and by where the node sits in the designer tree. GetDefaultValue is the
 * single entry point: it switches on the name, reads sibling properties from the passed bag and
 * inspects parents such as grid column lists, filter sections, attribute groups and the root web
 * form. Three private helpers feed it: one gets the transaction behind an enclosing grid's data
 * source, one resolves the description theme, and one walks up to the nearest grid. Unknown
 * property names throw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Section;
using Jalnora.SELDAZO.ObjectDesigner.Section.Point;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The icons, controls and variables declared here get identifiers built from the node's
    // internal name through the {InternalName} placeholder; for an internal name CustomerId, the
    // Label control becomes TextBlock_var_CustomerId and the row selection variable becomes
    // S_CustomerId.
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [ControlDef("TableContainer", ControlType_Enum.TString, ControlVisibilityType_Enum.Identifier, "Table_Container_{InternalName}")]
    [ControlDef("RightText", ControlType_Enum.TString, ControlVisibilityType_Enum.Identifier, "{InternalName}_var_RightText")]
    [ControlDef("LeftText", ControlType_Enum.TString, ControlVisibilityType_Enum.Identifier, "{InternalName}_var_LeftText")]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TString, ControlVisibilityType_Enum.Identifier, "RunTimeSelection_TextBlock_{InternalName}")]
    [ControlDef("Label", ControlType_Enum.TString, ControlVisibilityType_Enum.Identifier, "TextBlock_var_{InternalName}")]
    [ControlDef("GridSettingsContainer", ControlType_Enum.TString, ControlVisibilityType_Enum.Identifier, "{InternalName}_GridSettingsContainer")]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TString, ControlVisibilityType_Enum.Identifier, "{InternalName}_ColumnsFilterSection")]
    [ControlDef("ContextHelpImage", ControlType_Enum.TString, ControlVisibilityType_Enum.Identifier, "{InternalName}_att_ContextHelpImage")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TString, ControlVisibilityType_Enum.Identifier, "TextBlock_var_Required_{InternalName}")]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Identifier, "Aggregation_{InternalName}")]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Identifier, "S_{InternalName}")]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Identifier, "GridKey_{InternalName}")]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Identifier, "IsVisible_{InternalName}")]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Identifier, "SelectionSummary_{InternalName}")]

    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
        InternalNameVisible = true, InternalNameReadonly = true,
        CaptionProperties = "Attribute",
        ImageProperties = "ElementRelativePosition: Visible:Required")]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        #region INodeGetDefaultValue Members

        // Returns true when value holds a usable default; AlternateText and Theme can return false
        // with value left null, which tells the caller there is no default for this node.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {

            switch (propertyName)
            {
                case "DescriptionTheme":
                    value = GetDescriptionThemeDefaultValue();
                    return true;
                // Only image attributes get an alternate text, taken from the caption of the
                // node's own description property; any other attribute yields null and false.
                case "AlternateText":
                    value = null;
                    if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), Model))
                    {
                        value = CDescriptionSupport.GetCaption(properties.GetPropertyValue<string>("description"), Model);
                    }
                    return value != null;
                case "Description":
                    // With no attribute bound yet, the description comes from the internal name
                    // instead of an attribute.
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
                    {
                        value = CAttributeDesignerNames.DesignerName(properties.GetPropertyValue<string>("InternalName"));
                        return true;
                    }
                    Jalnora.Genexus.Common.Objects.Attribute attDescription = GetAttribute();
                    // The check compares the exact runtime type, so a subclass of GridColumnsNode
                    // takes the first branch; the two branches differ only in the boolean passed
                    // to GetAttributeDescription.
                    if (ParentNode.GetType() != typeof(GridColumnsNode))
                    {
                        value = CDescriptionSupport.GetAttributeDescription(GetRelatedTransaction(), attDescription, true);
                    }
                    else
                    {
                        value = CDescriptionSupport.GetAttributeDescription(GetRelatedTransaction(), attDescription, false);
                    }
                    return true;
                case "ShowInExtraSmall":
                    // Inside a grid with a data source, the column is shown on extra-small screens
                    // only when its attribute is a key in the grid's transaction; otherwise only
                    // the first child of the parent shows there.
                    BaseGridNode parentGrid = GetParentBaseGridNode();
                    if (parentGrid != null && parentGrid.DataSource != null)
                    {
                        // The cast can yield null if the grid's data source is not a transaction,
                        // in which case no attribute matches and the field is not shown.
                        Transaction gridTransaction = parentGrid.DataSource.GetKBObject(Model) as Transaction;
                        IEnumerable<TransactionAttribute> matchingAttributes = gridTransaction?.Structure.GetAttributes()
                            .Where(tAtt => tAtt.Name == Attribute?.GetName(Model));
                        // Only the first attribute with a matching name decides; a null sequence
                        // (data source not a transaction) or no match gives false.
                        value = matchingAttributes != null && matchingAttributes.Any() && matchingAttributes.First().IsKey;
                    }
                    else
                    {
                        value = ((IEnumerable<BaseDesignerNode>)ParentNode.Nodes).First() == this;
                    }
                    return true;
                case "ShowInMedium":
                    // Each smaller breakpoint defaults to the next larger one, so ShowInLarge true
                    // with nothing set for medium or small makes ShowInMedium true and in turn
                    // ShowInSmall true.
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "SelectedKey":
                    // True only when the attribute's name appears in the root level primary key of
                    // the grid's transaction; outside a grid, or when the attribute does not
                    // resolve, it stays false.
                    value = false;
                    Transaction relatedTransaction = GetRelatedTransaction();
                    if (relatedTransaction != null
                        && relatedTransaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute?.Resolve(Model) as Jalnora.Genexus.Common.Objects.Attribute)?.Name) != null)
                    {
                        value = true;
                    }
                    return true;
                case "Theme":
                    value = null;
                    // The branch order sets priority: grid column lists first, then any filters
                    // section above the node, then attribute groups under a grid or multiple
                    // selection node, and Attribute_Trn for everything else.
                    if (ParentNode.GetType() == typeof(GridColumnsNode))
                    {
                        // In a grid column list with no attribute bound, value stays null and the
                        // method returns false.
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                        {
                            // Bitmap attributes get the image variant of the grid class.
                            value = GetAttribute().Type == eDBType.BITMAP
                                ? new ClassType(Model, "Attribute_Image_Grid")
                                : new ClassType(Model, "Attribute_Grid");
                        }
                    }
                    else if (IsInsideParentType<FiltersNode>())
                    {
                        value = new ClassType(Model, "Attribute_Filter");
                    }
                    else
                    {
                        AttributesNode attributesNode = GetParent<AttributesNode>();
                        if (attributesNode != null && (attributesNode.ParentNode is BaseGridNode || attributesNode.ParentNode is MultipleSelectionNode))
                        {
                            value = new ClassType(Model, "Attribute_Box");
                        }
                        else
                        {
                            value = new ClassType(Model, "Attribute_Trn");
                        }
                    }
                    return value != null;
                case "Width":
                case "Height":
                    // Width and Height default to an empty string when no attribute is bound, when
                    // it cannot be fetched, or when the node is a grid column; otherwise they copy
                    // the attribute's GxWidth or GxHeight property.
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
                    {
                        value = "";
                        return true;
                    }
                    Jalnora.Genexus.Common.Objects.Attribute attSize = GetAttribute();
                    if (attSize == null || ParentNode is GridColumnsNode)
                    {
                        value = "";
                        return true;
                    }
                    value = attSize.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                    return true;

                case "AutoResize":
                    // An unbound node defaults to auto resizing; a bound one copies the
                    // attribute's own AutoResize setting.
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
                    {
                        value = true;
                        return true;
                    }
                    value = GetAttribute().GetPropertyValue<bool>("AutoResize");
                    return true;
                case "LeftTextTheme":
                    // Any generator other than Abstract uses the text block class; the Abstract
                    // generator uses SideLabel for both left and right text.
                    if ((Instance.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Abstract)
                    {
                        value = new ClassType(Model, "TextBlock_LeftText");
                        return value != null;
                    }
                    value = new ClassType(Model, "SideLabel");
                    return value != null;
                case "RightTextTheme":
                    if ((Instance.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Abstract)
                    {
                        value = new ClassType(Model, "TextBlock_RightText");
                        return value != null;
                    }
                    value = new ClassType(Model, "SideLabel");
                    return value != null;
                default:
                    // The message is formatted with the unknown property name and this node's full
                    // type name.
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Strings.Util_GetDefaultValue_NotAContainedProperty, propertyName, FullTypeName));
            }
        }

        // Uses the nearest grid ancestor, and only when this node is one of that grid's
        // GridAttributes and the grid has a data source; the result is null in every other case,
        // including a data source that is not a transaction.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Transaction GetRelatedTransaction()
        {
            BaseGridNode grid = GetParent<BaseGridNode>();
            if (grid != null)
            {
                if (grid.GridAttributes.Contains(this) && grid.DataSource != null)
                {
                    return grid.DataSource.GetKBObject(Model) as Transaction;
                }
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ClassType GetDescriptionThemeDefaultValue()
        {
            // The class type is resolved by UDMHelper from this node; the cast throws if that
            // result is not a ClassType.
            return (ClassType)UDMHelper.GetClassType(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private BaseGridNode GetParentBaseGridNode()
        {
            // Climbs one parent at a time until a grid is found, returning null once a parent is
            // null; each step casts to BaseDesignerNode, so a parent of another type throws.
            BaseDesignerNode node = (BaseDesignerNode)ParentNode;
            while ((node != null) && !(node is BaseGridNode))
            {
                node = (BaseDesignerNode)node.ParentNode;
            }
            return (BaseGridNode)node;
        }

        #endregion
    }
}

/*
 * Works out the default value of each designer property of an attribute node, choosing theme
 * classes, descriptions, sizes and visibility flags from where the node sits in the designer tree
 * and from the attribute it references. GetDefaultValue dispatches on the property name. The
 * grid-related cases walk up the parent chain, through GetRelatedTransaction or
 * GetParentBaseGridNode, to find the owning grid and resolve its transaction. Cases that return
 * directly report true even when the value is null or empty. Cases that break report true only
 * when a value was set. An unknown property name raises a designer exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.UI;
using System.Drawing.Design;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Editors.PropertyEditorInfo;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Types;
using Jalnora.SELDAZO.Common.Report;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Reports;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each variable and control template is filled with the node's InternalName, so an
    // InternalName of Price yields IsVisible_Price and Price_var_LeftText.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
    InternalNameVisible = true,
    InternalNameReadonly = true,
    CaptionProperties = "Attribute",
    ImageProperties = "ElementRelativePosition: Visible:Required")]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Supported, "SelectionSummary_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Supported, "GridKey_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.NODE, ControlVisibilityType_Enum.Supported, "TextBlock_var_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.NODE, ControlVisibilityType_Enum.Supported, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Supported, "S_{InternalName}", true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [ControlDef("ContextHelpImage", ControlType_Enum.NODE, ControlVisibilityType_Enum.Supported, "{InternalName}_att_ContextHelpImage", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Supported, "IsVisible_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Supported, "Aggregation_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.NODE, ControlVisibilityType_Enum.Supported, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.NODE, ControlVisibilityType_Enum.Supported, "{InternalName}_var_RightText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.NODE, ControlVisibilityType_Enum.Supported, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.NODE, ControlVisibilityType_Enum.Supported, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.NODE, ControlVisibilityType_Enum.Supported, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.NODE, ControlVisibilityType_Enum.Supported, "{InternalName}_ColumnsFilterSection", true)]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
		// The out value is set on every path that returns. Cases ending in break fall through to
		// the final null check. For example, a Theme request for a grid column with no Attribute
		// reference leaves value null, so the method returns false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            Transaction transaction;

            switch (propertyName)
            {
                // The checks run in order: a direct GridColumnsNode parent, then any FiltersNode
                // ancestor, then an enclosing AttributesNode. The first check compares exact
                // types, so a subclass of GridColumnsNode falls through to the later checks.
                case "Theme":
                    value = null;

                    if (this.Parent.GetType() == typeof(GridColumnsNode))
                    {
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                        {
                            // A bitmap attribute in a grid column gets the image grid class, and
                            // every other type gets the plain grid class.
                            if (this.GetAttribute().Type == eDBType.BITMAP)
                                value = new ClassType(this.KBModel, "Attribute_Image_Grid");
                            else
                                value = new ClassType(this.KBModel, "Attribute_Grid");
                        }
                    }
                    else if (this.IsInsideParentType<FiltersNode>())
                    {
                        value = new ClassType(this.KBModel, "Attribute_Filter");
                    }
                    else
                    {
                        AttributesNode attNode = this.GetParent<AttributesNode>();

                        // Attribute_Box is used only when the AttributesNode's direct parent is a
                        // grid or a multiple-selection node. With no AttributesNode ancestor at
                        // all, the node gets Attribute_Trn.
                        if (attNode != null && (attNode.Parent is BaseGridNode || attNode.Parent is MultipleSelectionNode))
                            value = new ClassType(this.KBModel, "Attribute_Box");
                        else
                            value = new ClassType(this.KBModel, "Attribute_Trn");
                    }
                    break;
                case "Description":
                    // With an attribute reference, the description comes from the attribute and
                    // the related grid transaction, with the last argument false only for direct
                    // grid-column children. Without a reference, it is derived from the
                    // InternalName.
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = this.GetAttribute();

                        if (this.Parent.GetType() == typeof(GridColumnsNode))
                            value = GetAttributeDescription(this.GetRelatedTransaction(), descriptionAttribute, false);
                        else
                            value = GetAttributeDescription(this.GetRelatedTransaction(), descriptionAttribute, true);
                    }
                    else
                        value = GetDescriptionFromName(properties.GetPropertyValue<string>("InternalName"));
                    return true;
                case "AlternateText":
                    value = null;
                    // Only image attributes get alternate text. For any other attribute the value
                    // stays null and the method returns false.
                    if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.KBModel))
                        value = GetAlternateTextFromDescription(properties.GetPropertyValue<string>("description"), this.KBModel);
                    break;
                case "DescriptionTheme":
                    value = this.GetDescriptionThemeDefaultValue();
                    return true;
                case "RightTextTheme":
                    // Any generator other than the enum's default value gets the TextBlock class,
                    // and the default generator gets SideLabel. The same rule holds for
                    // LeftTextTheme below.
                    if ((this.Instance.WebForm as WebFormNode).Generator != default(WebFormGenerators_Enum))
                        value = new ClassType(this.KBModel, "TextBlock_RightText");
                    else
                        value = new ClassType(this.KBModel, "SideLabel");
                    break;
                case "LeftTextTheme":
                    if ((this.Instance.WebForm as WebFormNode).Generator != default(WebFormGenerators_Enum))
                        value = new ClassType(this.KBModel, "TextBlock_LeftText");
                    else
                        value = new ClassType(this.KBModel, "SideLabel");
                    break;
                // These defaults chain downward: ShowInSmall follows ShowInMedium, which follows
                // ShowInLarge. An untouched node therefore inherits ShowInLarge at every smaller
                // size.
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                case "ShowInExtraSmall":
                    // Inside a grid that has a transaction, the column shows at extra-small size
                    // only if its attribute is a key in that transaction's structure. Otherwise
                    // only the parent's first child shows. For example, columns A and B with no
                    // transaction give A true and B false.
                    BaseGridNode gridNode = this.GetParentBaseGridNode();

                    if (gridNode != null && gridNode.Transaction != null)
                    {
                        IEnumerable<TransactionAttribute> matchingAttributes = (gridNode.Transaction.ResolveReference(this.KBModel) as Transaction).Structure.GetAttributes()
                            .Where(tAtt => tAtt.Name == Attribute?.GetName(this.KBModel));
                        // Only the first structure attribute whose name matches is checked for
                        // IsKey.
                        value = matchingAttributes != null && matchingAttributes.Count() > 0 && matchingAttributes.First().IsKey;
                    }
                    else
                        value = this.Parent.Children.Cast<BaseDesignerNode>().First() == this;
                    return true;
                // Width and Height copy GxWidth or GxHeight from the referenced attribute. They
                // yield an empty string when there is no reference, when the attribute does not
                // resolve, or when the parent is any GridColumnsNode, since the type test here
                // also matches subclasses.
                case "Height":
                case "Width":
                    Jalnora.Genexus.Common.Objects.Attribute gxAttribute;

                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null &&
                        (gxAttribute = this.GetAttribute()) != null &&
                        !(this.Parent is GridColumnsNode))
                    {
                        value = gxAttribute.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                    }
                    else
                        value = "";
                    return true;
                case "AutoResize":
                    // Without an attribute reference, AutoResize defaults to true.
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                        value = this.GetAttribute().GetPropertyValue<bool>("AutoResize");
                    else
                        value = true;
                    return true;
                // True only when the attribute's name matches an attribute in the primary key of
                // the related transaction's root level. With no related transaction the result
                // stays false.
                case "SelectedKey":
                    value = false;
                    transaction = this.GetRelatedTransaction();
                    if (transaction != null &&
                        transaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name ==
                            (Attribute?.ResolveReference(this.KBModel) as Jalnora.Genexus.Common.Objects.Attribute)?.Name) != null)
                    {
                        value = true;
                    }
                    return true;
                default:
                    // Any property name not listed above is treated as an error rather than given
                    // a default.
                    throw new WebPanelDesignerException(BaseDesignerResources.Instance.GetUnhandledPropertyStr(propertyName, this.Name));
            }
            // Reached only by the cases that break, so a null value reports that no default
            // exists.
            return value != null;
        }

        // Uses the nearest BaseGridNode ancestor, but only when this node is one of that grid's
        // GridAttributes and the grid has a transaction. In all other cases it returns null, so
        // callers must handle a missing transaction.
        private Transaction GetRelatedTransaction()
        {
            BaseGridNode parentNode = this.GetParent<BaseGridNode>();

            if (parentNode != null && parentNode.GridAttributes.Contains(this) && parentNode.Transaction != null)
                return parentNode.Transaction.ResolveReference(this.KBModel) as Transaction;

            return null;
        }

        // Delegates to GetDescriptionThemeForThemeClassProperties. The DescriptionTheme case
        // returns true even when this gives null.
        private ClassType GetDescriptionThemeDefaultValue()
        {
            return GetDescriptionThemeForThemeClassProperties();
        }

       
        // Climbs one parent at a time and stops at the first BaseGridNode. It returns null when
        // the chain ends without one, and the ShowInExtraSmall case checks for that null.
        private BaseGridNode GetParentBaseGridNode()
        {
            BaseDesignerNode parentNode = (BaseDesignerNode)this.Parent;

            while (parentNode != null)
            {
                if (parentNode is BaseGridNode)
                    break;

                parentNode = (BaseDesignerNode)parentNode.Parent;
            }

            return (BaseGridNode)parentNode;
        }
    }
}

/*
 * Supplies default property values for an attribute node in a web panel designer tree. The
 * defaults depend on where the node sits (grid columns, filters or an attributes box) and on the
 * knowledge-base attribute it references. GetDefaultValue switches on the property name: each
 * branch sets the out value and returns whether a default exists, and unknown names throw. Private
 * helpers climb the parent chain to find an enclosing grid. They resolve the grid's related
 * transaction, which the description, selected-key and extra-small visibility defaults then read.
 * The ShowInMedium and ShowInSmall defaults copy the next larger screen size's setting, so one
 * choice cascades down.
 */
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Web.Resources;
using Jalnora.SELDAZO.Genexus.Common.Ide.Designer;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The image and caption property lists are built with nameof, so renaming a referenced
    // property keeps these strings in step with the class.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
        ImageProperties = $@"{nameof(AttributeNode.ElementRelativePosition)}: {nameof(AttributeNode.Visible)}:{nameof(AttributeNode.Required)}",
        CaptionProperties = nameof(AttributeNode.Attribute), InternalNameReadonly = true)]

    #region ControlDefAttribute

    [ControlDef(nameof(ContextHelpImage), ControlType_Enum.Variable, ControlVisibilityType_Enum.OnlyInForm, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef(nameof(TableContainer), ControlType_Enum.Variable, ControlVisibilityType_Enum.OnlyInForm, "Table_Container_{InternalName}", true)]
    [ControlDef(nameof(Label), ControlType_Enum.Variable, ControlVisibilityType_Enum.OnlyInForm, "TextBlock_var_{InternalName}", true)]
    [ControlDef(nameof(RequiredTextBlock), ControlType_Enum.Variable, ControlVisibilityType_Enum.OnlyInForm, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef(nameof(RunTimeSelectionTextBlock), ControlType_Enum.Variable, ControlVisibilityType_Enum.OnlyInForm, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef(nameof(GridSettingsContainer), ControlType_Enum.Variable, ControlVisibilityType_Enum.OnlyInForm, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef(nameof(LeftText), ControlType_Enum.Variable, ControlVisibilityType_Enum.OnlyInForm, "{InternalName}_var_LeftText", true)]
    [ControlDef(nameof(RightText), ControlType_Enum.Variable, ControlVisibilityType_Enum.OnlyInForm, "{InternalName}_var_RightText", true)]
    [ControlDef(nameof(ColumnsFilterSection), ControlType_Enum.Variable, ControlVisibilityType_Enum.OnlyInForm, "{InternalName}_ColumnsFilterSection", true)]

    #endregion

    #region VariableDefAttribute

    [VariableDef(nameof(IsVisibleVariable), VariableVisibilityType_Enum.UserVisible, "IsVisible_{InternalName}", true)]
    [VariableDef(nameof(RowSelectionVariable), VariableVisibilityType_Enum.UserVisible, "S_{InternalName}", true)]
    [VariableDef(nameof(GridKey), VariableVisibilityType_Enum.UserVisible, "GridKey_{InternalName}", true)]
    [VariableDef(nameof(SelectionSummaryVariable), VariableVisibilityType_Enum.UserVisible, "SelectionSummary_{InternalName}", true)]
    [VariableDef(nameof(AggregationVariable), VariableVisibilityType_Enum.UserVisible, "Aggregation_{InternalName}", true)]

    #endregion

    #region IconDef

    [IconDef(nameof(InvisibleAttribute), "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef(nameof(NoSkipAttribute), "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]

    #endregion

    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator,
                                 INodeIsVisibleProperty, INodeGetDefaultValue, IGridAttributeNode, IGridItem, IVariablesGenerator,
                                 IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        #region GetDefaultValue

        // Returns true when the out value holds a usable default. Theme and AlternateText return
        // false when no case applies, and any name not listed here throws instead of returning
        // false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Description":
                {
                    // With an attribute reference, the description comes from the attribute
                    // (through the related transaction, if any); without one, it is derived from
                    // the node's InternalName.
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
                        // This is an exact type comparison, so a parent that merely derives from
                        // GridColumnsNode takes the first branch and passes true.
                        if (this.Parent.GetType() != typeof(GridColumnsNode))
                            value = BuilderHelpers.GetAttributeDescription(this.GetRelatedTransaction(), attribute, true);
                        else
                            value = BuilderHelpers.GetAttributeDescription(this.GetRelatedTransaction(), attribute, false);
                    }
                    else
                    {
                        value = properties.GetPropertyValue<string>("InternalName").ToDescription();
                    }
                    return true;
                }
                case "Theme":
                {
                    value = null;
                    // This is also an exact type check. Under grid columns, a node with no
                    // attribute reference leaves value null, so Theme reports no default.
                    if (this.Parent.GetType() == typeof(GridColumnsNode))
                    {
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                        {
                            // Bitmap attributes get the image-specific grid class, and all other
                            // types get the plain grid class.
                            if (GetAttribute().Type == eDBType.BITMAP)
                                value = new ClassType(this.KBObject.Model, "Attribute_Image_Grid");
                            else
                                value = new ClassType(this.KBObject.Model, "Attribute_Grid");
                        }
                    }
                    else if (this.IsInsideParentType<FiltersNode>())
                    {
                        value = new ClassType(this.KBObject.Model, "Attribute_Filter");
                    }
                    else
                    {
                        // An AttributesNode ancestor whose own parent is a grid or a
                        // multiple-selection node yields the box class; every other placement
                        // falls back to the transaction class.
                        AttributesNode bColumns = this.GetParent<AttributesNode>();
                        if (bColumns != null && (bColumns.GetParent() is BaseGridNode || bColumns.GetParent() is MultipleSelectionNode))
                            value = new ClassType(this.KBObject.Model, "Attribute_Box");
                        else
                            value = new ClassType(this.KBObject.Model, "Attribute_Trn");
                    }
                    // Of the Theme branches, only the grid-columns case without an attribute
                    // leaves value null, so only that case returns false.
                    return value != null;
                }
                case "LeftTextTheme":
                {
                    // A non-default web form generator uses the dedicated left-text class, and the
                    // default generator uses the shared side-label class. Every path assigns a
                    // class, so the return below is always true.
                    if ((this.KBObject.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default)
                        value = new ClassType(this.KBObject.Model, "TextBlock_LeftText");
                    else
                        value = new ClassType(this.KBObject.Model, "SideLabel");
                    return value != null;
                }
                case "RightTextTheme":
                {
                    // This mirrors LeftTextTheme, swapping in the right-text class for non-default
                    // generators.
                    if ((this.KBObject.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default)
                        value = new ClassType(this.KBObject.Model, "TextBlock_RightText");
                    else
                        value = new ClassType(this.KBObject.Model, "SideLabel");
                    return value != null;
                }
                case "Height":
                case "Width":
                {
                    // Width reads the attribute's GxWidth property and Height reads GxHeight. Here
                    // `is` is used, so any GridColumnsNode subtype parent gets an empty string
                    // rather than the attribute's size.
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
                        if (attribute != null && !(this.Parent is GridColumnsNode))
                            value = attribute.GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
                        else
                            value = string.Empty;
                    }
                    else
                    {
                        value = string.Empty;
                    }
                    return true;
                }
                case "AutoResize":
                {
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
                        // The node inherits the referenced attribute's own AutoResize setting.
                        // With no reference, it defaults to true.
                        value = attribute.GetPropertyValue<bool>("AutoResize");
                        return true;
                    }
                    value = true;
                    return true;
                }
                case "SelectedKey":
                {
                    value = false;
                    Transaction relatedTransaction = this.GetRelatedTransaction();
                    // True only when the referenced attribute's name matches a primary-key
                    // attribute at the root level of the related transaction. With no related
                    // transaction, the default stays false.
                    if (relatedTransaction != null && relatedTransaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute?.Get(this.KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute)?.Name) != null)
                    {
                        value = true;
                    }
                    return true;
                }
                case "DescriptionTheme":
                {
                    // The choice of class is delegated to BuilderHelpers, which receives this
                    // node.
                    value = this.GetDescriptionThemeDefaultValue();
                    return true;
                }
                case "AlternateText":
                {
                    value = null;
                    // Alternate text is offered only for image attributes. It is the description
                    // made human-readable, and non-image attributes report no default.
                    if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.KBObject.Model))
                    {
                        value = properties.GetPropertyValue<string>("description").HumanReadable(this.KBObject.Model);
                    }
                    return value != null;
                }
                case "ShowInMedium":
                {
                    // Cascade example: if ShowInLarge is false and ShowInMedium is not set,
                    // ShowInMedium defaults to false. ShowInSmall then defaults from that value
                    // and is also false.
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                }
                case "ShowInSmall":
                {
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                }
                case "ShowInExtraSmall":
                {
                    // This uses GetParentBaseGridNode rather than GetRelatedTransaction, so the
                    // node need not be listed among the grid's attributes. Any grid ancestor with
                    // a relation is enough.
                    BaseGridNode parentBaseGrid = GetParentBaseGridNode();
                    if (parentBaseGrid != null && parentBaseGrid.Relation != null)
                    {
                        Transaction trn = parentBaseGrid.Relation.GetObject(this.KBObject.Model) as Transaction;
                        // The search covers the whole transaction structure as returned by
                        // GetAttributes, not just the root-level primary key used for SelectedKey.
                        IEnumerable<TransactionAttribute> attribute = trn.Structure.GetAttributes().Where(tAtt => tAtt.Name == Attribute?.GetName(this.KBObject.Model));
                        // Only the first attribute whose name matches is consulted, and the
                        // default is its IsKey flag. No match gives false.
                        value = attribute != null && attribute.Any() && attribute.First().IsKey;
                    }
                    else
                    {
                        // Without a grid relation, only the first child of this node's parent is
                        // shown on extra-small screens by default.
                        value = ((IEnumerable<BaseDesignerNode>)this.Parent.Nodes).First() == this;
                    }
                    return true;
                }

                default:
                    // The message includes the property name and this node's caption, so an
                    // unhandled property name surfaces as a designer error.
                    throw new WebPanelDesignerException(string.Format(WebPanelMessages.WebPanelGenerator_PropertyNoExists, propertyName, this.CalculateCaption()));
            }
        }

        #endregion

        #region Helpers
        // Returns the transaction only when the nearest grid ancestor lists this node among its
        // GridAttributes and has a relation. Otherwise it returns null, and the description and
        // SelectedKey defaults fall back accordingly.
        private Transaction GetRelatedTransaction()
        {
            BaseGridNode bGrid = this.GetParent<BaseGridNode>();
            if (bGrid != null && bGrid.GridAttributes.Contains(this) && bGrid.Relation != null)
            {
                return bGrid.Relation.GetObject(this.KBObject.Model) as Transaction;
            }
            return null;
        }

        private ClassType GetDescriptionThemeDefaultValue()
        {
            return BuilderHelpers.GetDescriptionThemeDefaultValue(this);
        }

        // Starts at the direct parent and walks upward until it reaches a BaseGridNode. It returns
        // null when the root is passed without finding one.
        private BaseGridNode GetParentBaseGridNode()
        {
            BaseDesignerNode node = (BaseDesignerNode)this.Parent;
            while (node != null && !(node is BaseGridNode))
                node = (BaseDesignerNode)node.GetParent();
            return (BaseGridNode)node;
        }
        #endregion
    }
}

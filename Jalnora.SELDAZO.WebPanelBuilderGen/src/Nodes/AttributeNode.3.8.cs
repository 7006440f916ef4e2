/*
 * Supplies the default value of each designer property of an attribute node, worked out from where
 * the node sits in the tree, from the knowledge-base attribute it references, or from the
 * transaction of the grid that holds it. GetDefaultValue picks a branch by property name and puts
 * the result in its out parameter. It returns true when it set a default, or whether the value is
 * non-null for the theme-style cases. Names it does not handle end in a WebPanelDesignerException.
 * GetRelatedTransaction gives SelectedKey and Description their transaction, and the description
 * theme is passed on to GetDefaultDescriptionTheme.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators.HTML;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every control and variable name pattern below contains the {InternalName} token, so each
    // node's generated names are tied to its own internal name.
    [ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Never, "TextBlock_var_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Never, "IsVisible_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Never, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Never, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Never, "Table_Container_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Never, "SelectionSummary_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Never, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Never, "S_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Never, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Never, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Never, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.Never, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Never, "{InternalName}_var_LeftText", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Never, "GridKey_{InternalName}", true)]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameReadonly=true, CaptionProperties="Attribute", ImageProperties="ElementRelativePosition: Visible:Required")]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        // The switch returns from inside every handled case, so reaching the end of the method
        // means the property name had no case.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                // The small size takes the medium size's current value, and medium takes large's,
                // so the visibility flags follow from larger to smaller breakpoints.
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
                // Inside a grid that has a transaction, the node shows at extra-small only when
                // its attribute is a key attribute of that transaction. Otherwise it shows only
                // when it is the first child of its parent.
                case "ShowInExtraSmall":
                    {
                        BaseGridNode gridNode = this.GetParentBaseGridNode();
                        if (gridNode != null && gridNode.Transaction != null)
                        {
                            Transaction gridTransaction = gridNode.Transaction.Resolve(this.Model) as Transaction;
                            IEnumerable<TransactionAttribute> trnAttributes = gridTransaction.Structure.GetAttributes().Where(tAtt => tAtt.Name == this.Attribute?.Resolve(this.Model)?.Name);
                            // Matching is by name alone, and only the first match's IsKey counts
                            // if the name occurs more than once.
                            value = trnAttributes != null && trnAttributes.Any() && trnAttributes.First().IsKey;
                            return true;
                        }

                        // Both sides are cast to object, so this is a reference check on this
                        // exact node and not an overloaded equality.
                        value = (object)this.GetParent().Children.First() == (object)this;
                        return true;
                    }
                // Defaults to false. It becomes true only when a related transaction exists and
                // its root level's primary key holds an attribute with the same name as the
                // referenced one.
                case "SelectedKey":
                    {
                        value = false;
                        Transaction t = this.GetRelatedTransaction();
                        if (t != null && t.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (this.Attribute?.Resolve(this.Model) as Jalnora.Genexus.Common.Objects.Attribute)?.Name) != null)
                        {
                            value = true;
                        }
                        return true;
                    }
                // With an attribute reference the node mirrors that attribute's own AutoResize
                // flag; without one it defaults to true.
                case "AutoResize":
                    {
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                        {
                            value = this.GetAttribute().GetPropertyValue<bool>("AutoResize");
                            return true;
                        }

                        value = true;
                        return true;
                    }
                // Width and Height share one path. "Width" reads GxWidth and "Height" reads
                // GxHeight from the attribute.
                case "Width":
                case "Height":
                    {
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
                        {
                            value = "";
                            return true;
                        }

                        var att = this.GetAttribute();
                        // Grid column cells get an empty size instead of the attribute's own width
                        // or height. This is an `is` test, so subclasses of GridColumnsNode count
                        // as well.
                        if (att == null || this.GetParent() is GridColumnsNode)
                        {
                            value = "";
                            return true;
                        }

                        value = att.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                        return true;
                    }
                // With no attribute reference, the capitalized internal name is used as the
                // description.
                case "Description":
                    {
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
                        {
                            value = this.SELDAZOCapitalize(properties.GetPropertyValue<string>("InternalName"));
                            return true;
                        }

                        var att = this.GetAttribute();
                        // This is an exact type comparison, unlike the `is` test used for sizes,
                        // so only a parent that is exactly GridColumnsNode passes false to
                        // GetRightDescription.
                        if (this.GetParent().GetType() == typeof(GridColumnsNode))
                            value = this.GetRelatedTransaction().GetRightDescription(att, false);
                        else
                            value = this.GetRelatedTransaction().GetRightDescription(att, true);
                        return true;
                    }
                // The checks run in a set order: grid column, then filter, then the attributes of
                // a grid or multiple selection, and finally the transaction-form class
                // Attribute_Trn.
                case "Theme":
                    {
                        value = null;
                        if (this.GetParent().GetType() == typeof(GridColumnsNode))
                        {
                            if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
                                return value != null;

                            // Bitmap attributes in grid columns get Attribute_Image_Grid; every
                            // other type gets Attribute_Grid.
                            if (this.GetAttribute().Type == eDBType.BITMAP)
                                value = new ClassType(this.Model, "Attribute_Image_Grid");
                            else
                                value = new ClassType(this.Model, "Attribute_Grid");
                            return value != null;
                        }

                        if (this.IsInsideParentType<FiltersNode>())
                        {
                            value = new ClassType(this.Model, "Attribute_Filter");
                            return value != null;
                        }

                        // Only the direct parent of the nearest AttributesNode is tested, so a
                        // grid or multiple selection higher up does not lead to Attribute_Box.
                        AttributesNode parent = base.GetParent<AttributesNode>();
                        if (parent != null && (parent.GetParent() is BaseGridNode || parent.GetParent() is MultipleSelectionNode))
                        {
                            value = new ClassType(this.Model, "Attribute_Box");
                            return value != null;
                        }

                        value = new ClassType(this.Model, "Attribute_Trn");
                        return value != null;
                    }
                case "DescriptionTheme":
                    {
                        value = this.GetDescriptionThemeDefaultValue();
                        return true;
                    }
                // Only image attributes get alternate text, built from the node's description. Any
                // other node reports no default.
                case "AlternateText":
                    {
                        value = null;
                        if (this.IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.Model))
                        {
                            value = ResolveDescription(properties.GetPropertyValue<string>("description"), this.Model);
                        }

                        return value != null;
                    }
                // When the owning web panel uses the SDPanel generator the left text gets
                // TextBlock_LeftText; every other generator gets SideLabel. The RightTextTheme
                // case below does the same with TextBlock_RightText.
                case "LeftTextTheme":
                    {
                        if ((this.GetParentWebPanel() as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SDPanel)
                            value = new ClassType(this.Model, "TextBlock_LeftText");
                        else
                            value = new ClassType(this.Model, "SideLabel");
                        return value != null;
                    }
                case "RightTextTheme":
                    {
                        if ((this.GetParentWebPanel() as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SDPanel)
                            value = new ClassType(this.Model, "TextBlock_RightText");
                        else
                            value = new ClassType(this.Model, "SideLabel");
                        return value != null;
                    }
                default:
                    break;
            }

            // Every property that needs a computed default must have a case above, or reading its
            // default throws with the property and node names.
            throw new WebPanelDesignerException(string.Format(Messages.NoDefaultValueForProperty, propertyName, this.Name));
        }

        // Gives the grid's transaction only when the node has a BaseGridNode ancestor that lists
        // it in GridAttributes and that grid has a transaction. It returns null in any other case,
        // including when the reference does not resolve to a Transaction.
        private Transaction GetRelatedTransaction()
        {
            BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
            if (baseGridNode == null || !baseGridNode.GridAttributes.Contains(this))
            {
                return null;
            }

            if (baseGridNode.Transaction != null)
            {
                return baseGridNode.Transaction.Resolve(this.Model) as Transaction;
            }

            return null;
        }

        // Exists so the DescriptionTheme case goes through one named member; it returns whatever
        // GetDefaultDescriptionTheme gives.
        private ClassType GetDescriptionThemeDefaultValue()
        {
            return this.GetDefaultDescriptionTheme();
        }

    }
}

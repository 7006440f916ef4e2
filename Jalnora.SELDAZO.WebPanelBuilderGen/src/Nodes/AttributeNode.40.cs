/*
 * Supplies the responsive-design flags, validation and property defaults for a designer node bound
 * to a knowledge-base attribute. GetDefaultValue is the hub: given a property name and a property
 * bag, it works out the value from the bound attribute, the kind of parent node, the transaction
 * of an enclosing grid, or the generator of the root web form. GetRelatedTransaction feeds the
 * Description and SelectedKey cases. It yields a transaction only when this node is listed among
 * an enclosing grid's attributes. The ShowIn flags chain their defaults: ShowInSmall copies
 * ShowInMedium, and ShowInMedium copies ShowInLarge.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.StaticClasses;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Common.Type;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Api;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef and VariableDef pairs a logical name with a name pattern built around
    // {InternalName}, so the controls and variables of one attribute node differ from another's by
    // the node's internal name.
    [ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Private, "Aggregation_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Private, "IsVisible_{InternalName}", true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, Jalnora.SELDAZO.Common.Report.IDataItem, ICustomizableColumn
    {
        /// <summary>
        /// Both the resolver attribute and the "ShowInMedium" case in GetDefaultValue take
        /// ShowInLarge, so until it is set explicitly this flag follows the large-screen setting.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        public bool ShowInMedium
        {
            // The string key must match the case label in GetDefaultValue, or a missing value ends
            // in the unknown-property exception.
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        /// <summary>
        /// Root of the default chain: with the declared default of true, ShowInMedium and then
        /// ShowInSmall also default to true unless one of them is set.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [DefaultValue(true)]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }

        /// <summary>
        /// A node flagged as multirow grid data is rejected with an error tied to this node's
        /// designer position, and false reports the node as invalid.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (IsMultirowGridData)
            {
                output.AddMessage(new OutputError(Resources.IS_MULTIROW_ERROR, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Cases that end in break report success only when the value is non-null. Cases that
        /// return directly report true regardless. Unknown property names throw instead of
        /// returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Description":
                    {
                        // With no attribute bound, the description is derived from the node's
                        // internal name.
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
                        {
                            value = GetDescriptionFromName(properties.GetPropertyValue<string>("InternalName"));
                        }
                        else
                        {
                            Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
                            // This is an exact type comparison, so a subclass of GridColumnsNode
                            // takes the first branch and passes true. The Width and Height case
                            // below uses "is", which also matches subclasses.
                            if (Parent.GetType() != typeof(GridColumnsNode))
                                value = GetAttributeDescription(GetRelatedTransaction(), attribute, true);
                            else
                                value = GetAttributeDescription(GetRelatedTransaction(), attribute, false);
                        }
                        return true;
                    }
                // Width and Height share one path and read the attribute's GxWidth or GxHeight
                // property respectively.
                case "Width":
                case "Height":
                    {
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
                        {
                            value = "";
                            return true;
                        }
                        Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
                        // Inside grid columns, or when the attribute cannot be resolved, the size
                        // is left empty rather than copied from the attribute.
                        if (attribute == null || Parent is GridColumnsNode)
                            value = "";
                        else
                            value = attribute.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                        return true;
                    }
                // A boxed bool is never null, so this case always returns true. The default is
                // true when no attribute is bound, otherwise it is the attribute's own AutoResize
                // setting.
                case "AutoResize":
                    {
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
                            value = true;
                        else
                            value = GetAttribute().GetPropertyValue<bool>("AutoResize");
                        break;
                    }
                // True only when the bound attribute's name matches a primary-key attribute at the
                // root level of the related transaction. For example, an attribute CustomerId in a
                // transaction keyed by CustomerId gives true. With no related transaction the
                // result stays false.
                case "SelectedKey":
                    {
                        value = false;
                        Jalnora.Genexus.Common.Objects.Transaction transaction = GetRelatedTransaction();
                        if (transaction != null)
                        {
                            value = transaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute.Resolve(KBModel) as Jalnora.Genexus.Common.Objects.Attribute).Name) != null;
                        }
                        return true;
                    }
                // The theme class depends on placement. In grid columns, BITMAP attributes get the
                // image grid class and others the grid class, and with no attribute bound the
                // value stays null, so false is returned. Below a filters node the filter class is
                // used. An attributes group whose parent is a grid or multiple selection uses the
                // box class, and anything else uses the transaction class.
                case "Theme":
                    {
                        value = null;
                        if (Parent.GetType() == typeof(GridColumnsNode))
                        {
                            if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                            {
                                if (GetAttribute().Type == eDBType.BITMAP)
                                    value = new ClassType(KBModel, "Attribute_Image_Grid");
                                else
                                    value = new ClassType(KBModel, "Attribute_Grid");
                            }
                        }
                        else if (IsInsideParentType<FiltersNode>())
                        {
                            value = new ClassType(KBModel, "Attribute_Filter");
                        }
                        else
                        {
                            AttributesNode attributesNode = GetParent<AttributesNode>();
                            if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                                value = new ClassType(KBModel, "Attribute_Box");
                            else
                                value = new ClassType(KBModel, "Attribute_Trn");
                        }
                        break;
                    }
                // The root is cast with "as", so this assumes the root node is a WebFormNode. The
                // abstract generator uses the shared side-label class instead of the left
                // text-block class.
                case "LeftTextTheme":
                    {
                        if ((RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Abstract)
                            value = new ClassType(KBModel, "TextBlock_LeftText");
                        else
                            value = new ClassType(KBModel, "SideLabel");
                        break;
                    }
                // This mirrors LeftTextTheme, with the right text-block class for non-abstract
                // generators.
                case "RightTextTheme":
                    {
                        if ((RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Abstract)
                            value = new ClassType(KBModel, "TextBlock_RightText");
                        else
                            value = new ClassType(KBModel, "SideLabel");
                        break;
                    }
                case "DescriptionTheme":
                    value = GetDescriptionThemeDefaultValue();
                    return true;
                // Alternate text is produced only for image attributes. For any other attribute
                // the value stays null and the method returns false.
                case "AlternateText":
                    {
                        value = null;
                        if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), KBModel))
                            value = GetAlternateText(properties.GetPropertyValue<string>("description"), KBModel);
                        break;
                    }
                // With no grid transaction, only the first child of the parent shows on
                // extra-small screens. For columns A and B, A gives true and B gives false.
                case "ShowInExtraSmall":
                    {
                        BaseGridNode baseGrid = GetParentBaseGridNode();
                        if (baseGrid == null || baseGrid.Transaction == null)
                        {
                            value = (object)((IEnumerable<BaseDesignerNode>)Parent.Children).First() == this;
                        }
                        else
                        {
                            // This searches every level of the transaction structure, not just the
                            // root key as SelectedKey does. The result is true only if the first
                            // attribute with a matching name is a key.
                            IEnumerable<TransactionAttribute> transactionAttributes = (baseGrid.Transaction.Resolve(KBModel) as Jalnora.Genexus.Common.Objects.Transaction).Structure.GetAttributes().Where(tAtt => tAtt.Name == Attribute.GetName(KBModel));
                            value = transactionAttributes != null && transactionAttributes.Count() > 0 && transactionAttributes.First().IsKey;
                        }
                        break;
                    }
                // The small-screen flag copies the medium one, continuing the chain from
                // ShowInLarge.
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    break;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    break;
                default:
                    // An unrecognised property name is treated as a programming error and reported
                    // with the node's log name.
                    throw new WebPanelDesignerException(string.Format(Resources.ERR_MSG_PROPERTY_WITH_UNKNOWN_DEFAULT_VALUE, propertyName, this.GetLogName()));
            }

            // Only the cases that break reach this line, so a null default here means "no default
            // available".
            return value != null;
        }

        /// <summary>
        /// Walks up to the nearest BaseGridNode and resolves its transaction from the model. The
        /// "as" cast yields null if the reference does not resolve to a transaction.
        /// </summary>
        private Jalnora.Genexus.Common.Objects.Transaction GetRelatedTransaction()
        {
            BaseGridNode baseGrid = GetParent<BaseGridNode>();

            // A node that sits beneath a grid but is not among the grid's own attributes gets no
            // transaction, just like a node with no grid or a grid without a transaction.
            if (baseGrid == null || !baseGrid.GridAttributes.Contains(this) || baseGrid.Transaction == null)
            {
                return null;
            }

            return baseGrid.Transaction.Resolve(KBModel) as Jalnora.Genexus.Common.Objects.Transaction;
        }
    }
}

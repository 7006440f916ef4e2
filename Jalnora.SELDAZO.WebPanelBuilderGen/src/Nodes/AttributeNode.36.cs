/*
 * AttributeNode is a designer node that places one knowledge-base attribute on a web form. Its
 * class attributes declare the controls, variables and icons that belong to the node. Its two
 * responsive-design properties are stored in the node's property bag. Data validation rejects the
 * node when it is used as multirow grid data. GetDefaultValue supplies each property's default by
 * inspecting where the node sits in the tree: the parent type, enclosing grids, filters or
 * attribute groups, and the transaction related to an enclosing grid, which GetRelatedTransaction
 * resolves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Architecture.Common.Deployment;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using Artech.Design.Misc;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.UI.Framework.DataExplorer;
using Artech.Architecture.UI.Framework.Services;
using Artech.Core.UI;
using Artech.Core.UI.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects.Wiki;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each control and variable name template includes the {InternalName} placeholder, which ties
    // the declared name to this node's internal name. The captions and images shown for the node
    // are driven by the Attribute, NoSkip, Visible and Required properties.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
		CaptionProperties="Attribute", ImageProperties="NoSkip: Visible:Required", InternalNameVisible=true, InternalNameReadonly=true)]
    [ControlDefAttribute("GridSettingsContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleToDesigner, "{InternalName}_GridSettingsContainer", true)]
    [ControlDefAttribute("ContextHelpImage", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleToDesigner, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDefAttribute("RunTimeSelectionTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleToDesigner, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleToDesigner, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDefAttribute("Label", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleToDesigner, "TextBlock_var_{InternalName}", true)]
    [VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.VisibleToDesigner, "S_{InternalName}", true)]
    [VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.VisibleToDesigner, "SelectionSummary_{InternalName}", true)]
    [VariableDefAttribute("AggregationVariable", VariableVisibilityType_Enum.VisibleToDesigner, "Aggregation_{InternalName}", true)]
    [VariableDefAttribute("GridKey", VariableVisibilityType_Enum.VisibleToDesigner, "GridKey_{InternalName}", true)]
    [VariableDefAttribute("IsVisibleVariable", VariableVisibilityType_Enum.VisibleToDesigner, "IsVisible_{InternalName}", true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [ControlDefAttribute("RequiredTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleToDesigner, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDefAttribute("TableContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleToDesigner, "Table_Container_{InternalName}", true)]
    [ControlDefAttribute("RightText", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleToDesigner, "{InternalName}_var_RightText", true)]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [ControlDefAttribute("LeftText", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleToDesigner, "{InternalName}_var_LeftText", true)]
    public partial class  AttributeNode : BaseDesignerNode, 
                     INoSkip,
                     IWebFormGenerator,
                     IAbstractWebFormGenerator,
                     INodeIsVisibleProperty,
                     INodeGetDefaultValue,
                     IVariablesGenerator,
                     IGridAttributeNode,
                     IGridItem,
                     IGetAvailableConditionalColumnClasses,
                     IGetCommands,
                     Jalnora.SELDAZO.Common.Report.IDataItem,
                     Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn
    {
        // Defaults cascade down the breakpoints: ShowInLarge defaults to true, ShowInMedium copies
        // ShowInLarge, and ShowInSmall copies ShowInMedium in GetDefaultValue. For example, if
        // only ShowInLarge is set to false, Medium and Small also default to false.
        // ShowInExtraSmall has its own rule.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [System.ComponentModel.Category("Responsive Design")]
        public bool ShowInMedium
        {
            get
            {
                // When the value was never set explicitly, it comes from the "ShowInMedium" case
                // of GetDefaultValue.
                return this.GetPropertyValue<bool>("ShowInMedium");
            }
            set
            {
                this.SetPropertyValue("ShowInMedium", value);
            }
        }

        // This is the top of the responsive cascade; the other breakpoints inherit from it,
        // directly or indirectly.
        [System.ComponentModel.Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.DefaultValue(true)]
        [NodePropertyDefinition]
        public bool ShowInLarge
        {
            get
            {
                return this.GetPropertyValue<bool>("ShowInLarge");
            }
            set
            {
                this.SetPropertyValue("ShowInLarge", value);
            }
        }

        // Validation fails only when the node is used as multirow grid data. The error is
        // positioned at this node so the designer can locate it.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.IsMultirowGridData)
            {
                output.Add(new OutputError(ObjectDesignerStringTable.GetString("NodeNotAllowedInProperty")
                        , MessageLevel.Error
                        , new FormDesignerPosition(this)
                    ));
                return false;
            }
      
            return true;
        }

        #region INodeGetDefaultValue
        // Cases that end in return true always report a default, even an empty string or false.
        // Cases that end in break fall through to the final check, so a null result there means no
        // default. Unknown names throw.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                // Width and Height come from the attribute's GxWidth or GxHeight only when an
                // attribute is referenced, it resolves, and the parent is not a GridColumnsNode.
                // Every other path yields an empty string, not null.
                case "Width":
                case "Height":

                    KBObjectReference idAttribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
                    if (idAttribute != null)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute attribute = this.GetAttribute();

                        if (attribute != null && !(this.Parent is GridColumnsNode))
                        {
                            if (propertyName == "Width")
                                value = attribute.GetPropertyValue<string>("GxWidth");
                            else
                                value = attribute.GetPropertyValue<string>("GxHeight");
                        }
                        else
                            value = "";
                    }
                    else
                        value = "";
                    return true;

                case "DescriptionTheme":
                    value = this.GetDescriptionThemeDefaultValue();
                    return true;

                // The grid branch tests the exact type with GetType(), so subclasses of
                // GridColumnsNode fall to the later branches. A grid column without an attribute
                // leaves value null, so no default is reported.
                case "Theme":
                    value = null;
                    if (this.Parent.GetType() == typeof(GridColumnsNode))
                    {
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                        {
                            // GetAttribute() is not null-checked here. The referenced attribute
                            // must resolve, or this line fails.
                            if (this.GetAttribute().Type == eDBType.BITMAP)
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
                        // Attributes grouped under a grid or a multiple-selection node get the box
                        // theme. Any other placement gets the transaction theme.
                        AttributesNode attributesNode = this.GetParent<AttributesNode>();
                        if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                            value = new ClassType(this.Model, "Attribute_Box");
                        else
                            value = new ClassType(this.Model, "Attribute_Trn");
                    }
                    break;

                // With an attribute, the description is built from the related transaction, which
                // may be null, and a flag that is false only when the parent is exactly
                // GridColumnsNode. Without an attribute, it is derived from the internal name.
                case "Description":
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = this.GetAttribute();
                        value = GetAttributeDescription(this.GetRelatedTransaction(), descriptionAttribute, this.Parent.GetType() != typeof(GridColumnsNode));
                    }
                    else
                    {
                        value = GetDefaultDescription(properties.GetPropertyValue<string>("InternalName"));
                    }
                    return true;

                case "LeftTextTheme":
                    // The root node is cast to WebFormNode without a null check, so it must be
                    // one. A generator other than the enum's default selects the TextBlock
                    // classes; the default generator uses SideLabel.
                    if ((this.Instance.RootNode as WebFormNode).Generator != default(WebFormGenerators_Enum))
                        value = new ClassType(this.Model, "TextBlock_LeftText");
                    else
                        value = new ClassType(this.Model, "SideLabel");
                    break;

                case "RightTextTheme":
                    if ((this.Instance.RootNode as WebFormNode).Generator != default(WebFormGenerators_Enum))
                        value = new ClassType(this.Model, "TextBlock_RightText");
                    else
                        value = new ClassType(this.Model, "SideLabel");
                    break;

                // Only image attributes get alternate text. For all others value stays null, so
                // the method reports no default.
                case "AlternateText":
                    value = null;
                    if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.Model))
                        value = GetAlternateText(properties.GetPropertyValue<string>("description"), this.Model);
                    break;

                // A referenced attribute contributes its own AutoResize setting. Without one, the
                // default is true.
                case "AutoResize":
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                        value = this.GetAttribute().GetPropertyValue<bool>("AutoResize");
                    else
                        value = true;
                    return true;

                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;

                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;

                // Inside a grid with a related object, the field defaults to visible on
                // extra-small screens only when the attribute is a key of that transaction.
                // Otherwise only the parent's first child is visible. For example, in a group of
                // three attributes, only the first shows.
                case "ShowInExtraSmall":
                    BaseGridNode parentGrid = this.GetParentBaseGridNode();
                    if (parentGrid != null && parentGrid.RelatedKBObject != null)
                    {
                        // The as-cast yields null if the related object is not a transaction, which
                        // leaves the field hidden; the Attribute lookup is not null-checked, so it
                        // must resolve for this case to work.
                        Transaction gridTransaction = KBObject.Get(this.Model, parentGrid.RelatedKBObject) as Transaction;
                        IEnumerable<TransactionAttribute> matchingAttributes = gridTransaction == null ? null : gridTransaction.Structure.GetAttributes()
                            .Where(tAtt => tAtt.Name == (KBObject.Get(this.Model, this.Attribute) as Jalnora.Genexus.Common.Objects.Attribute).Name);
                        // Attributes are matched by name, and the first match decides. No match,
                        // or a missing transaction, gives false.
                        value = matchingAttributes != null && matchingAttributes.Count() > 0 && matchingAttributes.First().IsKey;
                    }
                    else
                    {
                        value = object.ReferenceEquals(this.Parent.Children.Cast<BaseDesignerNode>().First(), this);
                    }
                    return true;

                // The result is true only when the attribute's name appears in the primary key of
                // the related transaction's root level. The result is false when there is no
                // related transaction.
                case "SelectedKey":
                    value = false;
                    Transaction relatedTransaction = this.GetRelatedTransaction();
                    if (relatedTransaction != null)
                        if (relatedTransaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (KBObject.Get(this.Model, this.Attribute) as Jalnora.Genexus.Common.Objects.Attribute).Name) != null)
                            value = true;
                    return true;

                // Every property name routed to this method needs a case. The exception message
                // includes the property name and the node's fully qualified name.
                default:
                    throw new WebPanelDesignerException(string.Format(MessageIds.String0013, propertyName, this.FullyQualifiedName));
            }
            // Only the break cases reach here, so Theme, the side-text themes and AlternateText
            // report a default only when they produced one.
            return value != null;
        }

        // The transaction comes from the nearest enclosing BaseGridNode. This node must be listed
        // in that grid's GridAttributes, and the grid must reference an object. A related object
        // that is not a Transaction gives null, just as a missing grid does.
        private Transaction GetRelatedTransaction()
        {
            BaseGridNode parent = this.GetParent<BaseGridNode>();

            if (parent != null && parent.GridAttributes.Contains(this) && parent.RelatedKBObject != null)
                return KBObject.Get(this.Model, parent.RelatedKBObject) as Transaction;
            return null;
        }
        #endregion
    	
    }
}

/*
 * Supplies part of the designer node for an attribute placed on a web panel form. The class
 * attributes register the node's controls, variables and icons under name templates built from its
 * internal name. The two responsive flags are stored in the node's property bag.
 * InternalValidateData rejects two placements. GetDefaultValue computes per-property defaults from
 * where the node sits in the tree (grid columns, filters, an attributes list under a grid or
 * multiple selection) and from the referenced attribute and its related transaction, so that
 * ShowInMedium follows ShowInLarge and ShowInSmall follows ShowInMedium.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Util;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.SELDAZOFlow;
using Jalnora.SELDAZO.Common.CommonGeneration.Model;
using Jalnora.Common.Location;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Common.Framework;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Util.Extensions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each control and variable name is a template in which the {InternalName} token marks where
    // the node's internal name goes, so every attribute node gets its own set of names for the
    // same control roles.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
    [ControlDef("ContextHelpImage", ControlType_Enum.AssuredHtml, ControlVisibilityType_Enum.AssuredVisible, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.AssuredHtml, ControlVisibilityType_Enum.AssuredVisible, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.AssuredHtml, ControlVisibilityType_Enum.AssuredVisible, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.AssuredHtml, ControlVisibilityType_Enum.AssuredVisible, "{InternalName}_var_LeftText", true)]
    [ControlDef("Label", ControlType_Enum.AssuredHtml, ControlVisibilityType_Enum.AssuredVisible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.AssuredHtml, ControlVisibilityType_Enum.AssuredVisible, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.AssuredHtml, ControlVisibilityType_Enum.AssuredVisible, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("TableContainer", ControlType_Enum.AssuredHtml, ControlVisibilityType_Enum.AssuredVisible, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.AssuredHtml, ControlVisibilityType_Enum.AssuredVisible, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.AssuredVisible, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.AssuredVisible, "S_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.AssuredVisible, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.AssuredVisible, "IsVisible_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.AssuredVisible, "SelectionSummary_{InternalName}", true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem,
        IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
    {
        // The default resolver names ShowInLarge, matching the ShowInMedium case in
        // GetDefaultValue, so an unset medium flag inherits whatever the large flag currently is.
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public bool ShowInMedium
        {
            // The property-bag key must stay identical to the case label in GetDefaultValue, or
            // the default lookup falls through to the throwing default branch.
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        // ShowInLarge heads the visibility cascade and has a fixed default of true, so with no
        // overrides large, medium and small all default to visible.
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }

        // Validation stops at the first failed check, so at most one error is added per call, and
        // the multirow grid check always runs before the control type check.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (IsMultirowGridData)
            {
                output.Add(new OutputError(ErrorMessages.FormDesigner_Error_AttributeNotAllowedInMultirowGrid, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            // A node without a ControlInfoNode child passes this check, and only a
            // provider-defined control type is refused.
            ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
            if ((controlInfoNode != null) && (controlInfoNode.ControlType == ControlType.ProviderDefined))
            {
                output.Add(new OutputError(ErrorMessages.FormDesigner_Error_GridMultirowColumnCannotUseImgControl, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        // Returns true when a default was produced. Unknown property names throw instead of
        // returning false, so every property routed here needs a case. Several cases return value
        // != null, which lets a null result mean that no default applies.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "LeftTextTheme":
                    {
                        // Flow designs get separate TextBlock_LeftText and TextBlock_RightText
                        // classes, while every other generator uses SideLabel for both sides.
                        if (((WebFormNode)GetWebFormNode()).GettingDesignFor() == WebFormGenerators_Enum.Flow)
                        {
                            value = new ClassType(KBModel, "TextBlock_LeftText");
                        }
                        else
                        {
                            value = new ClassType(KBModel, "SideLabel");
                        }
                        return value != null;
                    }
                case "RightTextTheme":
                    {
                        if (((WebFormNode)GetWebFormNode()).GettingDesignFor() == WebFormGenerators_Enum.Flow)
                        {
                            value = new ClassType(KBModel, "TextBlock_RightText");
                        }
                        else
                        {
                            value = new ClassType(KBModel, "SideLabel");
                        }
                        return value != null;
                    }
                case "Theme":
                    {
                        value = null;
                        // This is an exact type comparison, so a subclass of GridColumnsNode falls
                        // through to the filter and attribute-list branches. In grid columns with
                        // no Attribute reference the value stays null and the method returns
                        // false.
                        if (Parent.GetType() == typeof(GridColumnsNode))
                        {
                            if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                            {
                                // A bitmap attribute gets the image grid class. An unresolved
                                // attribute gives a null type and takes the plain Attribute_Grid
                                // class.
                                if (GetAttribute()?.Type == eDBType.BITMAP)
                                {
                                    value = new ClassType(KBModel, "Attribute_Image_Grid");
                                }
                                else
                                {
                                    value = new ClassType(KBModel, "Attribute_Grid");
                                }
                            }
                        }
                        else if (IsInsideParentType<FiltersNode>())
                        {
                            value = new ClassType(KBModel, "Attribute_Filter");
                        }
                        else
                        {
                            AttributesNode attributesNode = GetParent<AttributesNode>();
                            // Attribute_Box is used only when the nearest AttributesNode hangs
                            // directly under a BaseGridNode or MultipleSelectionNode. Every other
                            // case, including having no AttributesNode at all, gets Attribute_Trn.
                            if ((attributesNode != null) && ((attributesNode.Parent is BaseGridNode) || (attributesNode.Parent is MultipleSelectionNode)))
                            {
                                value = new ClassType(KBModel, "Attribute_Box");
                            }
                            else
                            {
                                value = new ClassType(KBModel, "Attribute_Trn");
                            }
                        }
                        return value != null;
                    }
                case "DescriptionTheme":
                    {
                        // The result is reported as a default even when the helper returns null.
                        value = GetDescriptionThemeDefaultValue();
                        return true;
                    }
                case "SelectedKey":
                    {
                        // The default is false unless a related transaction exists and its root
                        // level's primary key contains an attribute with the same name as the
                        // referenced attribute.
                        value = false;
                        Transaction transaction = GetRelatedTransaction();
                        if (transaction != null)
                        {
                            TransactionAttribute matchAttribute = transaction.Structure.Root.PrimaryKey.Find(delegate (TransactionAttribute trnAtt) { return trnAtt.Name == (Attribute?.Resolve(KBModel) as Genexus.Common.Objects.Attribute)?.Name; });
                            if (matchAttribute != null)
                            {
                                value = true;
                            }
                        }
                        return true;
                    }
                case "ShowInMedium":
                    {
                        // Cascade example: if ShowInLarge is false and nothing else is set,
                        // ShowInMedium defaults to false, and through the next case ShowInSmall
                        // also defaults to false.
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
                        // When the enclosing grid is bound to a transaction, only attributes whose
                        // first same-named structure attribute is a key default to visible on
                        // extra small screens.
                        BaseGridNode baseGridNode = GetParentBaseGridNode();
                        if ((baseGridNode != null) && (baseGridNode.TransactionReference != null))
                        {
                            IEnumerable<TransactionAttribute> transactionAttributes = (baseGridNode.TransactionReference.Resolve(KBModel) as Transaction).Structure.GetAttributes().Where(tAtt => tAtt.Name == Attribute?.ToString(KBModel));
                            value = transactionAttributes != null && transactionAttributes.Count() > 0 && transactionAttributes.First().IsKey;
                        }
                        else
                        {
                            // Without a bound transaction, only the parent's first child defaults
                            // to visible. With three columns, only the first one shows on extra
                            // small screens by default.
                            value = Parent.Children.First() == this;
                        }
                        return true;
                    }
                case "Description":
                    {
                        // With no attribute reference, the description is derived from the node's
                        // internal name through ToDescription.
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
                        {
                            value = properties.GetPropertyValue<string>("InternalName").ToDescription();
                        }
                        else
                        {
                            Jalnora.Genexus.Common.Objects.Attribute att = GetAttribute();
                            // Grid columns call GetAttributeDescription with false and every other
                            // placement passes true, so the same attribute can get different
                            // default captions depending on where it appears.
                            if (Parent.GetType() == typeof(GridColumnsNode))
                            {
                                value = GetRelatedTransaction().GetAttributeDescription(att, false);
                            }
                            else
                            {
                                value = GetRelatedTransaction().GetAttributeDescription(att, true);
                            }
                        }
                        return true;
                    }
                case "AlternateText":
                    {
                        value = null;
                        // Alternate text is given only to image attributes. It is built from the
                        // node's description through GetControlSafeName, and any other attribute
                        // gets no default.
                        if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), KBModel))
                        {
                            value = properties.GetPropertyValue<string>("description").GetControlSafeName(KBModel);
                        }
                        return value != null;
                    }
                case "Width":
                case "Height":
                    {
                        // Without an attribute reference, both dimensions default to an empty
                        // string.
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
                        {
                            value = "";
                            return true;
                        }
                        Jalnora.Genexus.Common.Objects.Attribute att = GetAttribute();
                        // Unlike the Theme case, this uses an is test, so any GridColumnsNode
                        // subclass also gets empty dimensions. Outside grid columns, the
                        // attribute's GxWidth or GxHeight property is copied.
                        if ((att != null) && !(Parent is GridColumnsNode))
                        {
                            value = att.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
                        }
                        else
                        {
                            value = "";
                        }
                        return true;
                    }
                case "AutoResize":
                    {
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute att = GetAttribute();
                            // An attribute reference that does not resolve falls back to true, the
                            // same as having no reference.
                            value = (att != null) ? att.GetPropertyValue<bool>("AutoResize") : true;
                        }
                        else
                        {
                            value = true;
                        }
                        return true;
                    }
                default:
                    {
                        // The message carries both the property name and the node's FQN, so a
                        // missing case can be traced to the property and the node that asked for
                        // it.
                        throw new WebPanelDesignerException(string.Format(MessagesGenerator.DesignerGenerator_Boundaries_NotImplementedProperty, propertyName, this.FQN));
                    }
            }
        }
    }
}

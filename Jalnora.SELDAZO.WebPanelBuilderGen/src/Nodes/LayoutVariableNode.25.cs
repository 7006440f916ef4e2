/*
 * Binds one named slot of a layout definition to a data source: a knowledge-base attribute, a
 * generated variable, or a field of an SDT. It then writes that binding into the layout XML and
 * the HTML form. Every property is kept in the node's property bag through GetPropertyValue and
 * SetPropertyValue. GetDefaultValue supplies defaults and IsVisibleProperty decides which property
 * group is shown for the chosen Source. LayoutSlotName is the shared key that links this node to a
 * LayoutDefinitionVariableNode among the parent LayoutContentNode's definition children, and that
 * definition's Optional flag combines with Include to decide removal. ValidateDataSource, the two
 * ApplyTransformation methods, AddControlsToTransformationMap and GetVariables all branch on
 * Source in the same way.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Language;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using LanviRa.Utils;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Variable = Artech.Genexus.Common.Variable;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The variable and control definitions below are looked up by their first argument through
    /// GetVariableNameFromId and GetControlNameFromId. The {InternalName} placeholder in each
    /// pattern is filled per node. The two NOT_INCLUDED icon ids are the names that ImageName
    /// returns for a slot that is excluded or unbound.
    /// </summary>
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof (LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
    
    [VariableDef("Variable", VariableVisibilityType_Enum.ServerVariable, "{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ServerVariable, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ServerVariable, "SelectionSummary_{InternalName}", true)]
    [ControlDef("SDTControlName", ControlType_Enum.Text, ControlVisibilityType_Enum.ServerControl, "SDTLayoutVariable_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.InvisibleControl, ControlVisibilityType_Enum.ServerControl, "{InternalName}_ColumnsFilterSection", true)]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem,
                                        IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        /// <summary>
        /// Builds the tree caption as the source label followed by the slot in parentheses. For
        /// example, SDT source with SDT named Orders and FieldSpecifier "Lines.Price" in slot
        /// Amount gives "Orders.Lines.Price (Amount)". An excluded node with no slot gives "Not
        /// Included (Invisible)".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string caption;

                if (Include)
                {
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.SDT:
                            {
                                // The SDT name and FieldSpecifier must both be non-empty;
                                // otherwise the caption falls back to the base caption.
                                if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
                                {
                                    caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                                }
                                else
                                {
                                    caption = base.InternalCaption;
                                }
                                break;
                            }
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            {
                                if (Attribute != null)
                                    caption = Attribute.GetName(FormDesignerPart.Model);
                                else
                                    caption = "Attribute";
                                break;
                            }
                        default:
                            {
                                // The Variable source, and any other value, uses the raw
                                // InternalName rather than the base caption.
                                caption = base.InternalName;
                                break;
                            }
                    }
                }
                else
                {
                    caption = "Not Included";
                }

                // An empty slot name means the node is not bound to any slot in the layout
                // definition.
                if (string.IsNullOrEmpty(LayoutSlotName))
                {
                    return caption + " (Invisible)";
                }
                return caption + " (" + LayoutSlotName + ")";
            }
        }

        /// <summary>
        /// SDT nodes always get the SDTVariable icon whatever their inclusion. Attribute and
        /// Variable nodes show a not-included icon when they have no slot or when WillBeIncluded is
        /// false.
        /// </summary>
        public override string ImageName
        {
            get
            {
                DynamicLayoutVariableSourceEnum dataSourceType = Source;
                if (dataSourceType == DynamicLayoutVariableSourceEnum.SDT)
                {
                    return "SDTVariable";
                }
                else if (dataSourceType == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    // The slot name is checked here too, because an unbound node counts as
                    // invisible even when it is included.
                    if (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
                        return "Attribute";
                    return "NOT_INCLUDED_ATT";
                }

                if (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
                    return "Variable";
                return "NOT_INCLUDED_VAR";
            }
        }

        /// <summary>
        /// Matched against the InternalName of the layout definition's children. Each
        /// transformation and mapping method returns early when it is empty.
        /// </summary>
        [NodePropertyDefinition]
        [ReadOnly(true), DefaultValue("")]
        public string LayoutSlotName
        {
            get
            {
                return GetPropertyValue<string>("LayoutSlotName");
            }
            set
            {
                SetPropertyValue("LayoutSlotName", value);
            }
        }


        /// <summary>
        /// Consulted only when the slot definition is Optional. A mandatory slot is validated and
        /// transformed whether this flag is set or not.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [DefaultValue(true)]
        public bool Include
        {
            get
            {
                return GetPropertyValue<bool>("Include");
            }
            set
            {
                SetPropertyValue("Include", value);
            }
        }


        /// <summary>
        /// Written as the labelCaption of the matched layout XML nodes. Its default comes from the
        /// attribute description or from the internal name, depending on Source.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get
            {
                return GetPropertyValue<string>("Description");
            }
            set
            {
                SetPropertyValue("Description", value);
            }
        }


        /// <summary>
        /// Chooses which property group applies: Attribute, Variable (BasedOn and Load flags) or
        /// SDT (SDT, Field, FieldSpecifier). The default is the parent LayoutContentNode's
        /// DefaultSource.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get
            {
                return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");
            }
            set
            {
                SetPropertyValue("Source", value);
            }
        }

        /// <summary>
        /// The default is computed in GetDefaultValue: true when the related attribute is part of
        /// the grid base transaction's primary key. IsSelectedKey exposes it to the grid.
        /// </summary>
        [NodePropertyDefinition(), BaseDesignerNodeDefaultValueResolver(""), Description("Include In Selection Key")]
        public bool SelectedKey
        {
            get
            {
                return GetPropertyValue<bool>("SelectedKey");
            }
            set
            {
                SetPropertyValue("SelectedKey", value);
            }
        }

        #region SDT

        /// <summary>
        /// Read-only because the value is inherited: GetParentSDTAndLevel supplies either the
        /// parent layout's BasedOnSDT or the enclosing grid's GridSDT.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [ReadOnly(true)]
        public KBObjectReference SDT
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("SDT");
            }
            set
            {
                SetPropertyValue("SDT", value);
            }
        }



        /// <summary>
        /// The bare item name. FieldSpecifier is derived from it by prefixing the grid's SDT level.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        public string Field
        {
            get
            {
                return GetPropertyValue<string>("Field");
            }
            set
            {
                SetPropertyValue("Field", value);
            }
        }

        /// <summary>
        /// Recomputed from Field. With grid level "Lines" and Field "Price" the default is
        /// "Lines.Price"; with no level it is just "Price".
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [ReadOnly(true)]
        public string FieldSpecifier
        {
            get
            {
                return GetPropertyValue<string>("FieldSpecifier");
            }
            set
            {
                SetPropertyValue("FieldSpecifier", value);
            }
        }
        #endregion

        #region Variable

        /// <summary>
        /// Types the generated variable. DefineVariableBasedOnBasedOnReference treats any kind
        /// other than Domain as an attribute key.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        public BasedOnReference BasedOn
        {
            get
            {
                return GetPropertyValue<BasedOnReference>("BasedOn");
            }
            set
            {
                SetPropertyValue("BasedOn", value);
            }
        }


        /// <summary>
        /// Takes effect only when BasedOn refers to an attribute; ShouldLoadFromAttribute and
        /// AppendLoadEventInitializationCode both check that.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool LoadFromAttribute
        {
            get
            {
                return GetPropertyValue<bool>("LoadFromAttribute");
            }
            set
            {
                SetPropertyValue("LoadFromAttribute", value);
            }
        }

        /// <summary>
        /// Read only by AppendLoadEventInitializationCode, and only for data-provider grids.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        public bool LoadFromDataProvider
        {
            get
            {
                return GetPropertyValue<bool>("LoadFromDataProvider");
            }
            set
            {
                SetPropertyValue("LoadFromDataProvider", value);
            }
        }
        #endregion

        #region Attribute

        /// <summary>
        /// The reference settings require an existing attribute and do not allow "none".
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Attribute), AllowMissingObject = false, AllowNone = false)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Attribute Definition")]
        public KBObjectReference Attribute
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("Attribute");
            }
            set
            {
                SetPropertyValue("Attribute", value);
            }
        }

        #endregion
        #region IGridVariableNode

        /// <summary>
        /// Always returns a new empty dictionary, so this node adds no extra properties to the grid
        /// control.
        /// </summary>
        public Dictionary<string, object>  GetPropertiesForGridControl()
        {
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// True only inside a BaseGridNode that asks for new row selection. The short-circuit means
        /// DataType, which resolves TypeInfo from the source, is evaluated only after a grid is
        /// found.
        /// </summary>
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode gridNode = GetParent<BaseGridNode>();
                if (gridNode != null && gridNode.ShouldGenerateNewRowSelection() && !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Resolved from the "S_{InternalName}" pattern declared for RowSelectionVariable.
        /// </summary>
        public string GridRowSelectionVariableName
        {
            get { return base.GetVariableNameFromId("RowSelectionVariable"); }
        }

        public string SelectionSummaryVariableName
        {
            get { return base.GetVariableNameFromId("SelectionSummaryVariable"); }
        }

        #endregion
        #region INodeIsVisibleProperty

        /// <summary>
        /// Each property group is visible only for its own Source. Any property not listed stays
        /// visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The grid lookup runs for every property but is used only for SelectedKey, which
            // needs a grid ancestor.
            BaseGridNode gridNode = GetParent<BaseGridNode>();
            switch (propertyName)
            {
                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;
                case "VariableName":
                case "BasedOn":
                case "LoadFromAttribute":
                case "LoadFromDataProvider":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;
                case "SDT":
                case "Field":
                case "FieldSpecifier":
                    return Source == DynamicLayoutVariableSourceEnum.SDT;
                case "SelectedKey":
                    {
                        return gridNode != null;
                    }
                case "Include":
                    {
                        // Include is shown only when the matching slot definition is Optional. If
                        // no definition matches the slot name, it stays visible.
                        LayoutDefinitionVariableNode variableDefinitionNode =
                            (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
                        if (variableDefinitionNode != null)
                            return variableDefinitionNode.Optional;
                        return true;
                    }
            }
            return true;
        }
        #endregion
        #region INodeGetDefaultValue

        /// <summary>
        /// Returns true with a value when a default applies. Returning false with value null means
        /// no default is supplied for that property.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "Source":
                {
                    // A null DefaultSource on the parent layout means no default Source is
                    // reported.
                    value = (Parent as LayoutContentNode).DefaultSource;
                    return value != null;
                }
                case "Description":
                {
                    // SDT sources get no description default: value stays null and false is
                    // returned.
                    DynamicLayoutVariableSourceEnum source = Source;
                    if (source == DynamicLayoutVariableSourceEnum.Attribute)
                        value = GetDefaultDescriptionForAttribute(properties);
                    else if (source == DynamicLayoutVariableSourceEnum.Variable)
                        value = GetDefaultDescriptionForVariable(properties);
                    return value != null;
                }
                case "SelectedKey":
                    {
                        // When the attribute is missing from the primary key, value stays null. No
                        // default is reported then, rather than false.
                        Attribute relatedAtt = GetRelatedAttribute();
                        Transaction relatedTrn = GetRelatedTransaction();
                        if (relatedAtt != null && relatedTrn != null
                            && ((TransactionLevel)relatedTrn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
                            value = true;
                        return value != null;
                    }
                case "SDT":
                {
                    string levelSDT;
                    // Only the SDT reference is used here; the level string is discarded.
                    value = GetParentSDTAndLevel(this, out levelSDT);
                    return value != null;
                }
                case "FieldSpecifier":
                    {
                        // If Field is null and there is no level, value is null and no default is
                        // reported.
                        string levelSDT = string.Empty;
                        GetParentSDTAndLevel(this, out levelSDT);
                        if (!string.IsNullOrEmpty(levelSDT))
                            value = levelSDT + "." + Field;
                        else
                            value = Field;
                        return value != null;
                    }
                // LoadFromAttribute defaults to true when the grid has a base transaction, and
                // LoadFromDataProvider when the grid has a data provider. The
                // value is a bool and never null, so a default is always reported.
                case "LoadFromAttribute":
                    {
                        BaseGridNode gridNode = GetParent<BaseGridNode>();
                        value = gridNode != null && gridNode.BaseTrn != null;
                        return value != null;

                    }
                case "LoadFromDataProvider":
                    {
                        BaseGridNode gridNode = GetParent<BaseGridNode>();
                        value = gridNode != null && gridNode.DataProvider != null;
                        return value != null;
                    }
                default:
                    break;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// The loop body returns on its first pass, so it acts as a single check. The result is
        /// null when there is no LayoutGridNode ancestor, no base transaction, or the object is not
        /// a Transaction.
        /// </summary>
        public Transaction GetRelatedTransaction()
        {
            LayoutGridNode gridNode = GetParent<LayoutGridNode>();
            while (gridNode != null && gridNode.BaseTrn != null)
            {
                return gridNode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
            }
            return null;
        }

        /// <summary>
        /// Attribute sources use the Attribute reference directly. Variable sources use BasedOn
        /// only when it is attribute-based. SDT sources return null.
        /// </summary>
        private Attribute GetRelatedAttribute()
        {
            if (Source == DynamicLayoutVariableSourceEnum.Attribute)
            {
                return Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
            }

            if (Source == DynamicLayoutVariableSourceEnum.Variable
                && BasedOn != null
                && BasedOn.BasedOn == BasedOnType.Attribute)
            {
                return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
            }
            return null;
        }

        /// <summary>
        /// Reads from the property bag passed in, not from the node's own getters. The default
        /// therefore reflects the values being edited. Without an attribute it falls back to the
        /// singular form of InternalName.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            KBObjectReference attReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
            if (attReference != null)
            {
                Attribute att = attReference.GetKBObject(FormDesignerPart.Model) as Attribute;
                var description= DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), att, true);
                return description;
            }

            return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
        }

        /// <summary>
        /// Attribute-based variables reuse the attribute description of the related transaction.
        /// Otherwise the singular internal name gets a space between a lowercase and an uppercase
        /// letter, so "CustomerName" becomes "Customer Name".
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
            {
                // A direct cast is used, so the BasedOn key must resolve to an Attribute.
                Attribute att = (Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
                return DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), att, true);
            }

            string internalName = properties.GetPropertyValue<string>("InternalName");
            if (!string.IsNullOrEmpty(internalName))
            {
                // An empty internal name falls through to string.Empty, which is non-null and is
                // still reported as a default.
                return Regex.Replace(Pluralizer.ToSingular(internalName), "([a-z])([A-Z])", "$1 $2");
            }
            return string.Empty;
        }

        #endregion

        #region IValidateNode Members

        /// <summary>
        /// Only the data source settings are checked; the result feeds the base validation.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            return ValidateDataSource(output);
        }

        bool IValidateNode.IsValid()
        {
            return IsValid();
        }

        /// <summary>
        /// An excluded node in an Optional slot skips every check. Otherwise the first missing
        /// setting adds one error at this node's designer position and returns false. The cast
        /// assumes a definition exists for the slot name.
        /// </summary>
        private bool ValidateDataSource(OutputMessages output)
        {
            bool mustBeValidated = true;
            if (!Include)
            {
                LayoutDefinitionVariableNode variableDefinitionNode = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                mustBeValidated = !variableDefinitionNode.Optional;
            }
            if (!mustBeValidated)
                return true;

            // Each source has one required setting: Attribute needs a reference, SDT needs a
            // FieldSpecifier, and Variable needs BasedOn plus a valid generated name.
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    {
                        if (Attribute == null)
                        {
                            output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        break;
                    }
                case DynamicLayoutVariableSourceEnum.SDT:
                    {
                        if (String.IsNullOrEmpty(FieldSpecifier))
                        {
                            output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        break;
                    }
                case DynamicLayoutVariableSourceEnum.Variable:
                    {
                        if (BasedOn == null)
                        {
                            output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        // VariableName comes from the "{InternalName}" pattern. An internal name
                        // such as "Unit Price" fails because of the space.
                        if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
                        {
                            output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        break;
                    }
            }
            return true;
        }

        #endregion

        #region ITransformableNode Members

        /// <summary>
        /// Rewrites the layout XML nodes that the slot's XPath selects. For an excluded Optional
        /// slot they are deleted. Otherwise each is pointed at this node's source, labelled with
        /// Description, and given SDT control details when needed.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (string.IsNullOrEmpty(LayoutSlotName))
                return;

            LayoutDefinitionVariableNode variableDefinitionNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            if (variableDefinitionNode.Optional && !Include)
            {
                //Remove the nodes of the variable when it is not included
                List<XmlNode> nodesToRemove = new List<XmlNode>();
                // Matches are collected before any are removed, so deleting nodes does not change
                // the list while it is being iterated.
                foreach (XmlNode node in xml.SelectNodes(variableDefinitionNode.VariableXpathSearchExpression))
                {
                    nodesToRemove.Add(node);
                }
                foreach (XmlNode node in nodesToRemove)
                {
                    node.ParentNode.RemoveChild(node);
                }
                return;
            }

            foreach (XmlNode variableNode in xml.SelectNodes(variableDefinitionNode.VariableXpathSearchExpression))
            {
                // Each matched node must already carry an "attribute" XML attribute. labelCaption
                // is created when it is missing.
                variableNode.Attributes["attribute"].Value = GetAttributeValue();
                if (variableNode.Attributes["labelCaption"] == null)
                {
                    XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
                    variableNode.Attributes.Append(labelCaption);
                }
                variableNode.Attributes["labelCaption"].Value = Description;

                // The grandparent is checked because this node sits inside a LayoutContentNode,
                // which itself sits under the grid. Grid cells are made read-only.
                if (Parent.Parent is BaseGridNode)
                {
                    WebLayoutHelper.SetProperty(variableNode, "readonly", true.ToString());
                }

                if (Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    WebLayoutHelper.SetProperty(variableNode, "controlName", GetControlNameFromId("SDTControlName"));
                    // Inside a grid the path is rewritten by GetFieldSpecifier with Item(0) for
                    // collection levels; outside a grid the raw FieldSpecifier is used.
                    if (Parent.Parent is BaseGridNode)
                    {
                        WebLayoutHelper.SetProperty(variableNode, "fieldSpecifier", GetFieldSpecifier());
                    }
                    else
                    {
                        WebLayoutHelper.SetProperty(variableNode, "fieldSpecifier", FieldSpecifier);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as ApplyTransformation, but against the HTML form. It uses the slot's HTML
        /// XPath, the AttID attribute and capitalised property names, and sets no label caption.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (string.IsNullOrEmpty(LayoutSlotName))
                return;

            LayoutDefinitionVariableNode variableDefinitionNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            if (variableDefinitionNode.Optional && !Include)
            {
                //Remove the html nodes of the variable when it is not included
                List<XmlNode> htmlNodestoRemove = new List<XmlNode>();
                foreach (XmlNode node in htmlForm.SelectNodes(variableDefinitionNode.VariableHTMLXpathSearchExpression))
                {
                    htmlNodestoRemove.Add(node);
                }
                foreach (XmlNode node in htmlNodestoRemove)
                {
                    node.ParentNode.RemoveChild(node);
                }
                return;
            }

            foreach (XmlNode variableNode in htmlForm.SelectNodes(variableDefinitionNode.VariableHTMLXpathSearchExpression))
            {
                variableNode.Attributes["AttID"].Value = GetAttributeValue();

                if (Parent.Parent is BaseGridNode)
                {
                    WebLayoutHelper.SetProperty(variableNode, "ReadOnly", "True");
                }

                if (Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    WebLayoutHelper.SetProperty(variableNode, "ControlName", GetControlNameFromId("SDTControlName"));
                    if (Parent.Parent is BaseGridNode)
                    {
                        WebLayoutHelper.SetProperty(variableNode, "FieldSpecifier", GetFieldSpecifier());
                    }
                    else
                    {
                        WebLayoutHelper.SetProperty(variableNode, "FieldSpecifier", FieldSpecifier);
                    }
                }
            }
        }

        /// <summary>
        /// Attribute source gives the attribute's name. Variable source gives "&amp;" plus the
        /// generated name, e.g. "&amp;Price". SDT source gives "&amp;" plus the SDT variable of the
        /// nearest SDT-owning ancestor. Any other Source throws.
        /// </summary>
        private string GetAttributeValue()
        {
            string attribute;
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    {
                        attribute = Attribute.GetName(FormDesignerPart.Model);
                        break;
                    }
                case DynamicLayoutVariableSourceEnum.Variable:
                    {
                        attribute = "&" + GetVariableNameFromId("Variable");
                        break;
                    }
                case DynamicLayoutVariableSourceEnum.SDT:
                    {
                        BaseDesignerNode parentSDTNode = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
                        String SDTName = GetVariableSDT(parentSDTNode);
                        attribute = "&" + SDTName;
                        break;
                    }
                default:
                    {
                        throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
                    }
            }

            return attribute;
        }

        /// <summary>
        /// A grid supplies its grid SDT variable name; any other node is treated as a
        /// LayoutContentNode.
        /// </summary>
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is BaseGridNode)
            {
                BaseGridNode gridNode = baseDesignerNode as BaseGridNode;
                return gridNode.GridSDTVariableName();
            }

            else
            {
                LayoutContentNode layoutNode = baseDesignerNode as LayoutContentNode;
                return layoutNode.GetSDTVariableName();
            }

        }

        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Keys are the slot definition's variable name prefixed with "&amp;", and values are what
        /// replaces it. Dictionary.Add throws on a duplicate key, so each slot may be mapped only
        /// once per map. Unbound or excluded Optional slots add nothing.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!String.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionVariableNode variableDefinitionNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                // The same inclusion rule as WillBeIncluded: the node is mapped when the slot is
                // mandatory or Include is set.
                if (variableDefinitionNode.Optional == false || this.Include == true)
                {
                    if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
                        variableNameMap.Add("&" + variableDefinitionNode.GetVariableNameFromId("Variable"), GetAttributeValue());
                    else if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        BaseDesignerNode SDTnode = CommonHelpers.GetParentSDTNode(this);
                        string SDTName = "&" + GetVariableSDT(SDTnode);
                        // With SDT variable "&Orders" and FieldSpecifier "Lines.Price", a grid
                        // yields "&Orders.CurrentItem.Lines.Price" and a free layout yields
                        // "&Orders.Lines.Price".
                        if (this.Parent.Parent is BaseGridNode)
                            variableNameMap.Add("&" + variableDefinitionNode.GetVariableNameFromId("Variable"),
                            SDTName + ".CurrentItem." + FieldSpecifier);
                        else
                            variableNameMap.Add("&" + variableDefinitionNode.GetVariableNameFromId("Variable"),
                            SDTName + "." + FieldSpecifier);
                        // SDT slots also map the slot variable to this node's SDT control name,
                        // from the "SDTLayoutVariable_{InternalName}" pattern.
                        varAsControlNameMap.Add("&" + variableDefinitionNode.GetVariableNameFromId("Variable"),
                            GetControlNameFromId("SDTControlName"));
                    }
                }
            }
        }

        /// <summary>
        /// The iterator yields up to three variables, each tagged with the id of its VariableDef:
        /// the main variable for Variable sources only, a row-selection copy, and a
        /// selection-summary copy. The copies are typed like the source. Nothing runs until the
        /// caller enumerates.
        /// </summary>
        public IEnumerable<ObjectDesigner.Generator.FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
            Variable variable;

            if (Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                variable = new Variable(varPart);
                DefineVariableBasedOnBasedOnReference(variable);
                yield return new ObjectDesigner.Generator.FormVariable(variable, "Variable");
            }

            if (GenerateRowSelectionVariable)
            {
                variable = new Variable(varPart);
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        // The attribute is loaded by the reference's EntityKey rather than by
                        // name.
                        variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Attribute;
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        DefineVariableBasedOnBasedOnReference(variable);
                        break;
                    case DynamicLayoutVariableSourceEnum.SDT:
                        DefineVariableBasedOnBasedOnSDTITem(variable);
                        break;
                }
                yield return new ObjectDesigner.Generator.FormVariable(variable, "RowSelectionVariable");
            }

            BaseGridNode gridNode = GetParent<BaseGridNode>();
            // The summary copy is created only when the enclosing grid lists this node among its
            // summary items.
            if (gridNode != null && gridNode.ContainsGridItemInSummary(this))
            {
                variable = new Variable(varPart);
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Attribute;
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        DefineVariableBasedOnBasedOnReference(variable);
                        break;
                    case DynamicLayoutVariableSourceEnum.SDT:
                        DefineVariableBasedOnBasedOnSDTITem(variable);
                        break;
                }
                yield return new ObjectDesigner.Generator.FormVariable(variable, "SelectionSummaryVariable");
            }
        }

        /// <summary>
        /// Expects BasedOn to be set. Domain keys set DomainBasedOn; any other kind sets
        /// AttributeBasedOn.
        /// </summary>
        public void DefineVariableBasedOnBasedOnReference(Variable var)
        {
            if (BasedOn.BasedOn == BasedOnType.Domain)
            {
                var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
            }
            else
            {
                var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
            }
        }

        /// <summary>
        /// Resolves the FieldSpecifier path inside the referenced SDT. The direct cast requires the
        /// path to end at an item, not a level.
        /// </summary>
        public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
        {
            SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
            EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
        }

        #endregion

        #region Serialization and Inference Support

        /// <summary>
        /// Lets the slot definition pick an attribute from the candidate lists, then copies it into
        /// whichever property the current Source uses. Source must therefore be set before this
        /// call. The grid flags are then set by the same rules as their defaults.
        /// </summary>
        internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute att;
            bool isSelectKeyObject;
            varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out att, out isSelectKeyObject);
            if (att != null)
            {
                CandidateInternalName = att.Name;
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        Field = att.Name;
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        BasedOn = att.BasedOn;
                        break;
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        // A new reference is built from the abstract attribute's BasedOn key.
                        Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                        break;
                }
                if(isSelectKeyObject == true)
                    SelectedKey = true;
            }

            BaseGridNode gridNode = GetParent<BaseGridNode>();
            if (gridNode != null)
            {

                // Flags are only ever set to true here, never cleared.
                if (gridNode.BaseTrn != null)
                {
                    LoadFromAttribute = true;

                }
                if (gridNode.DataProvider != null)
                {
                    LoadFromDataProvider = true;
                }

            }
        }

        /// <summary>
        /// Resolved from the "{InternalName}_ColumnsFilterSection" pattern.
        /// </summary>
        public string GetColumnFiltersSectionControlName()
        {
            return GetControlNameFromId("ColumnsFilterSection");
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Returns the same value as VariableName.
        /// </summary>
        public String GetEffectiveVariableName()
        {
            return this.VariableName;
        }

        /// <summary>
        /// Included when Include is set or the slot is not Optional. Unlike IsVisibleProperty, the
        /// cast here requires a matching definition to exist.
        /// </summary>
        private bool WillBeIncluded()
        {
            if (Include)
                return true;

            LayoutDefinitionVariableNode variableDefinitionNode = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            return !variableDefinitionNode.Optional;
        }

        #endregion


        /// <summary>
        /// The parent's BasedOnSDT takes precedence and has an empty level. Otherwise the
        /// grandparent grid's GridSDT and LevelGridSDT are returned. A root node yields null with
        /// an empty level.
        /// </summary>
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent == null)
            {
                levelSDT = String.Empty;
                return null;
            }

            LayoutContentNode layoutContentNode = node.Parent as LayoutContentNode;
            if (layoutContentNode.BasedOnSDT != null)
            {
                levelSDT = String.Empty;
                return (KBObjectReference)layoutContentNode.BasedOnSDT;
            }

            BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
            // The level is null, not empty, when no grid is found.
            levelSDT = gridNode?.LevelGridSDT;
            if (gridNode != null)
            {
                return gridNode.GridSDT;
            }
            return null;
        }

        #region related to fieldSpecifier property
        /// <summary>
        /// Returns null when the reference is null or resolves to something other than an SDT.
        /// </summary>
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref != null)
            {
                var sdt = objref.GetKBObject(FormDesignerPart.Model);
                if (sdt is SDT)
                {
                    return sdt as SDT;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks the SDT structure along the dot-separated FieldSpecifier, comparing names
        /// case-insensitively, and prefixes each segment in a collection level with "Item(0).".
        /// With a non-collection root and collection "Lines", "Lines.Price" becomes
        /// "Lines.Item(0).Price". An unknown segment throws.
        /// </summary>
        private string GetFieldSpecifier()
        {
            var sdt = GetSDTFromReference(SDT);
            var structurePart = sdt.Parts.Get<SDTStructurePart>();


            string[] items = FieldSpecifier.Split('.');

            StringBuilder sb = new StringBuilder();
            ISDTStructureItem item = (ISDTStructureItem)structurePart.Root;
            int lastIndex = 0;
            // The walk stops as soon as the current item is no longer a level, meaning a leaf item
            // was reached.
            for (int i = 0; i < items.Length && (item as SDTLevel) != null; i++)
            {
                SDTLevel level = item as SDTLevel;
                string field = items[i];

                if (i > 0)
                {
                    sb.Append(".");
                }

                if (level.IsCollection)
                {
                    sb.Append("Item(0)." + field);
                }
                else
                {
                    sb.Append(field);
                }

                IEnumerable<IStructureItem> matches = (level.Items).Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
                if (matches.Count() <= 0)
                {
                    throw new WebPanelDesignerException(String.Format(Messages.SDTItemIsNotDefined, field, sdt.Name));
                }
                item = (ISDTStructureItem)matches.ElementAt(0);
                lastIndex = i;
            }

            // Returns null when the path ends on a level or reaches a leaf early. For
            // "Price.Extra" where Price is a leaf, the loop stops with lastIndex 0 against a final
            // index of 1.
            if ((item as SDTLevel) != null || lastIndex != items.Length - 1)
            {
                return null;
            }
            return sb.ToString();
        }


        #endregion
        #region IGridItem Members

        string IGridItem.InternalName
        {
            get { return base.InternalName; }
        }

        public bool IsSelectedKey()
        {
            return SelectedKey;
        }

        /// <summary>
        /// Each read builds a new ClassType for the fixed "Attribute_Grid" class.
        /// </summary>
        public ClassType Theme
        {
            get
            {
                return new ClassType(FormDesignerPart.Model, "Attribute_Grid");
            }
        }

        /// <summary>
        /// This node is always visible at every screen size; it has no per-size settings.
        /// </summary>
        public bool Visible
        {
            get { return true; }
        }

        public bool ShowInExtraSmall
        {
            get { return true; }
        }

        public bool ShowInSmall
        {
            get { return true; }
        }

        public bool ShowInMedium
        {
            get { return true; }
        }

        public bool ShowInLarge
        {
            get { return true; }
        }

        /// <summary>
        /// These members report no selected-grid column and no selection or key variable names.
        /// </summary>
        public bool ShouldShowInSelectedGrid()
        {
            return false;
        }

        public string SelectedVariableName
        {
            get { return null; }
        }

        public string GridKeyVariableName
        {
            get { return null; }
        }

        /// <summary>
        /// Needs an attribute-based BasedOn with LoadFromAttribute set. Source itself is not
        /// checked here.
        /// </summary>
        public bool ShouldLoadFromAttribute()
        {
            return (this.BasedOn != null) && (this.BasedOn.BasedOn == BasedOnType.Attribute) && (this.LoadFromAttribute == true);
        }

        #endregion

        #region IGridAttributeNode Members
        /// <summary>
        /// Generated from the "{InternalName}" pattern. It is the name validated by the regex and
        /// used in ValueExpression.
        /// </summary>
        public string VariableName
        {
            get
            {
                return GetVariableNameFromId("Variable");
            }
        }


        /// <summary>
        /// For a data-provider grid with LoadFromDataProvider, the generated line copies the
        /// same-named member of the grid's DataProvider SDT item, e.g. "&amp;Price =
        /// &amp;Item.Price". Otherwise an attribute-based, non-SDT node with LoadFromAttribute gets
        /// "&amp;Price = &lt;attribute name&gt;". In all other cases nothing is appended.
        /// </summary>
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            KBObjectReference relatedAttribute;

            if ((grid_type == BaseGridNode.GridType_Enum.DataProviderGrid) && this.LoadFromDataProvider)
            {
                sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = &" + gridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + this.GetVariableNameFromId("Variable"));
            }
            else if ((Source != DynamicLayoutVariableSourceEnum.SDT) && (this.BasedOn != null) && (this.BasedOn.BasedOn == BasedOnType.Attribute) && this.LoadFromAttribute && (grid_type != BaseGridNode.GridType_Enum.DataProviderGrid))
            {
                relatedAttribute = new KBObjectReference(BasedOn.ObjKey);
                sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = " + relatedAttribute.GetName(FormDesignerPart.Model));
            }
        }



        #endregion

        #region IGridVariableNode Members

        /// <summary>
        /// Depends on TypeInfo, so it follows the current Source.
        /// </summary>
        public eDBType DataType
        {
            get { return this.TypeInfo.Type; }
        }

        /// <summary>
        /// Attribute sources give null if the reference is not an Attribute. Variable sources use
        /// BasedOn's typed object. SDT sources use the item at FieldSpecifier.
        /// </summary>
        public ITypedObject TypeInfo
        {
            get
            {
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                    return this.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
                else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    return (ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model);
                else
                    return (ITypedObject)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
            }
        }

        /// <summary>
        /// SDT sources use only the leaf item name under the grid's SDT variable, e.g.
        /// "&amp;Orders.CurrentItem.Price". Outside a grid they give an empty string.
        /// </summary>
        public string ValueExpression
        {
            get
            {
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                    return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Name;
                else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    return String.Concat("&", VariableName);
                else
                {
                    SDTItem attribute = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
                    BaseGridNode gridNode = GetParent<BaseGridNode>();
                    if (gridNode != null)
                        return String.Concat("&", gridNode.GetVariableNameFromId("SDTVariable"), ".CurrentItem.", attribute.Name);
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// SDT sources have no variable or attribute name of their own, so an empty string is
        /// returned.
        /// </summary>
        public String EffectiveVarAttName
        {
            get
            {
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                    return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Name;
                else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    return VariableName;
                else
                    return String.Empty;
            }
        }

        /// <summary>
        /// Grid columns from this node are always read-only and never aggregated.
        /// </summary>
        public bool Readonly
        {
            get { return true; }
        }

        public string AggregationVariableName
        {
            get { return null; }
        }

        public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            return IncludeAggregation_Enum.None;
        }

        #endregion

        #region implementation

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20899;
        }
        #endregion
    }
}

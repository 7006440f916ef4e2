/*
 * Represents one named slot of a layout inside the panel designer and fills it with a value from
 * one of three sources, chosen by Source: a private variable, an attribute, or a field of an SDT.
 * Every property reads and writes the base node's property bag by name, while IsVisibleProperty
 * and GetDefaultValue hide properties and compute defaults from Source and the nearest
 * BaseGridNode ancestor. At generation time, GetVariables declares the slot's variable and
 * AddControlsToTransformationMap maps the layout template's variable name to the real expression.
 * ApplyTransformation then rewrites or deletes the matching XML nodes of the layout. Most members
 * find the slot's LayoutDefinitionVariableNode by matching LayoutSlotName against the children of
 * the parent LayoutContentNode's layout definition, and that definition's Optional flag decides
 * what Include=false means.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.OutputLayout;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator.OutputLayout.OutputControls;
using Jalnora.SELDAZO.ObjectDesigner.Scripting.CodeGenerator;
using Jalnora.SELDAZO.ObjectDesigner.Scripting.CodeGenerator.Events;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Drawing.Design;
using Jalnora.SELDAZO.Common.ComponentModel;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Artech.Common.Location;
using Artech.Common.Properties;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Dialogs;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The icon keys NOT_INCLUDED_ATT and NOT_INCLUDED_VAR registered here are the ones ImageName
    /// returns for left-out slots. The "Variable" id given to VariableDef is the same id that
    /// GetVariables, VariableName and GetVariableNameFromId use to reach the slot's generated
    /// variable.
    /// </summary>
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
    [VariableDef("Variable", VariableVisibilityType_Enum.Private, "{InternalName}", true)]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode 
    {
        #region Visual Properties
        #region Layout properties
        /// <summary>
        /// Builds the tree caption in two steps: a source-dependent text, then the slot name in
        /// parentheses when one is set. For example, an attribute named CustomerName placed in slot
        /// Title shows as "CustomerName (Title)", and an excluded slot shows as "Not Included
        /// (Title)".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string preCaption;

                if (!Include)
                    preCaption = "Not Included";
                else
                {
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            // Until an attribute is picked, the generic word Attribute is shown
                            // instead of a name.
                            if (Attribute == null)
                                preCaption = "Attribute";
                            else
                                preCaption = Attribute.GetName(FormDesignerPart.Model);
                            break;
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // An SDT slot shows "SdtName.FieldSpecifier" only when both parts are
                            // non-empty; otherwise it falls back to the base caption.
                            if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
                                preCaption = base.InternalCaption;
                            else
                                preCaption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                            break;
                        // Variable-sourced slots, and any other source value, show the node's
                        // InternalName.
                        default:
                            preCaption = InternalName;
                            break;
                    }
                }

                if (!string.IsNullOrEmpty(this.LayoutSlotName))
                    return preCaption + " (" + this.LayoutSlotName + ")";
                else
                    return preCaption;
            }
        }

        /// <summary>
        /// SDT slots always use the SDTVariable icon, whatever their inclusion state. Attribute and
        /// variable slots switch to the not-included icons only when WillBeIncluded is false, so a
        /// required slot with Include off keeps its normal icon.
        /// </summary>
        public override string ImageName
        {
            get
            {
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return this.WillBeIncluded() ? "Attribute" : "NOT_INCLUDED_ATT";
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";
                    default:
                        return this.WillBeIncluded() ? "Variable" : "NOT_INCLUDED_VAR";
                }
            }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            // The slot name is the key every definition lookup in this class matches against a
            // definition child's InternalName. When it is empty, InternalCaption adds no
            // parenthesised suffix.
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Gets or sets whether the slot is included in the Dynamic Panel or not
        /// </summary>
        /// <value>True if it should appear, false otherwise</value>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [DefaultValue(true)]
        public bool Include
        {
            // Include=false removes the slot only when its definition is Optional. For a required
            // slot, WillBeIncluded, InternalValidateData and ApplyTransformation still treat the
            // slot as present.
            get { return GetPropertyValue<bool>("Include"); }
            set { this.SetPropertyValue("Include", value); }
        }
        #endregion


        #region DesignerProperties

        #region Common Properties
        /// <summary>
        /// Gets or sets the description of this node.
        /// </summary>
        /// <value>The description of the node.</value>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public string Description
        {
            // When the designer asks for a default, GetDefaultValue derives this text from the
            // attribute title or from InternalName; SDT slots get no default.
            get { return GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }

        #endregion

        #region Properties that define children nodes
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            // Source decides which group of properties matters: Attribute, or SDT with Field and
            // FieldSpecifier, or BasedOn with the load flags. IsVisibleProperty hides the other
            // groups, and the default comes from the parent LayoutContentNode's DefaultSource.
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { this.SetPropertyValue("Source", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [System.ComponentModel.Description("Include In Selection Key")]
        [DefaultValue(false)]
        public bool SelectedKey
        {
            // Shown only when the node sits somewhere under a BaseGridNode.
            // InferPropertiesFromDatasource sets it to true whenever the slot definition prefers
            // the primary key.
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { this.SetPropertyValue("SelectedKey", value); }
        }

        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [System.ComponentModel.Category("SDT Definition")]
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference SDT
        {
            // Read-only in the grid. Its default is the reference that
            // SDTHandlingHelper.GetSDTReference finds for this node.
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { this.SetPropertyValue("SDT", value); }
        }

        [NodePropertyDefinition(NotNull = true)]
        [System.ComponentModel.Category("SDT Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        public string Field
        {
            // The SDT field name. FieldSpecifier's default is built from it.
            get { return GetPropertyValue<string>("Field"); }
            set { this.SetPropertyValue("Field", value); }
        }

        [NodePropertyDefinition(NotNull = true)]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("SDT Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        public string FieldSpecifier
        {
            // Defaults to Field prefixed with the SDT variable name and a dot. For example,
            // variable name Items and Field Price give "Items.Price"; with no variable name, the
            // value is just Price.
            get { return GetPropertyValue<string>("FieldSpecifier"); }
            set { this.SetPropertyValue("FieldSpecifier", value); }
        }
        #endregion

        #region Variable Definition
        [System.ComponentModel.Category("Variable Definition")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        public BasedOnReference BasedOn
        {
            // Required for Variable slots by InternalValidateData. GetVariables types the
            // generated variable by a domain when BasedOn is a Domain reference, and by an
            // attribute otherwise.
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { this.SetPropertyValue("BasedOn", value); }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.Category("Variable Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool LoadFromAttribute
        {
            // Defaults to true when the enclosing grid has a BaseTrn. It is shown only for
            // variable slots based on an attribute inside a grid with no DataProvider, and it is
            // read by InitializeGridVariable for plain grids.
            get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { this.SetPropertyValue("LoadFromAttribute", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Variable Definition")]
        public bool LoadFromDataProvider
        {
            // Defaults to true when the enclosing grid has a DataProvider. InitializeGridVariable
            // reads it for DataProviderGrid grids.
            get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { this.SetPropertyValue("LoadFromDataProvider", value); }
        }

        #endregion
        #endregion

        [NodePropertyDefinition]
        [System.ComponentModel.Category("Attribute Definition")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [BaseDesignerNodeVisibleResolver("Source")]
        public KBObjectReference Attribute
        {
            // For Attribute slots, the attribute's name is written unprefixed into the layout XML
            // and into the variable map.
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { this.SetPropertyValue("Attribute", value); }
        }
        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Answers per property name whether the designer shows it. Most answers depend only on
        /// Source, the grid flags depend on the nearest BaseGridNode ancestor, and any name not
        /// listed is visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Looked up once for all cases. It is null when the node is not under a grid, which
            // hides SelectedKey and both load flags.
            BaseGridNode parent = this.GetParent<BaseGridNode>();
            switch (propertyName)
            {
                case "SDT":
                case "Field":
                    return this.Source == DynamicLayoutVariableSourceEnum.SDT;
                case "SelectedKey":
                    return parent != null;
                case "LoadFromDataProvider":
                    // Only variable slots in a grid that has a DataProvider offer this flag.
                    if (Source == DynamicLayoutVariableSourceEnum.Variable)
                        return parent != null && parent.DataProvider != null;
                    return false;
                case "VariableName":
                    return this.Source == DynamicLayoutVariableSourceEnum.Variable;
                case "BasedOn":
                    return this.Source == DynamicLayoutVariableSourceEnum.Variable;
                case "Attribute":
                    return this.Source == DynamicLayoutVariableSourceEnum.Attribute;
                case "FieldSpecifier":
                    return this.Source == DynamicLayoutVariableSourceEnum.SDT;
                case "Include":
                    {
                        // Include is editable only for Optional slots. If no definition matches
                        // LayoutSlotName, the property stays visible.
                        LayoutDefinitionVariableNode definitionNode = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                        if (definitionNode == null)
                            return true;

                        return definitionNode.Optional;
                    }
                case "LoadFromAttribute":
                    if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        // BasedOn is read from the supplied bag rather than from this node. This
                        // flag needs an attribute-based variable in a grid with no DataProvider,
                        // the opposite grid condition from LoadFromDataProvider, so the two flags
                        // are never shown together.
                        BasedOnReference refObj = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                        return refObj != null && refObj.BasedOn == BasedOnType.Attribute && parent != null && parent.DataProvider == null;
                    }
                    return false;
                default:
                    break;
            }

            return true;
        }

        #endregion

        #region IGetDefaultValue methods

        /// <summary>
        /// Returns true when it produced a default in value. For names without a case, value stays
        /// null and the result is false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "Description":
                    {
                        // Only Attribute and Variable slots get a description default; an SDT slot
                        // leaves value null and reports no default.
                        DynamicLayoutVariableSourceEnum source = this.Source;
                        if (source == DynamicLayoutVariableSourceEnum.Attribute)
                            value = GetDefaultDescriptionForAttribute(properties);
                        else if (source == DynamicLayoutVariableSourceEnum.Variable)
                            value = this.GetDefaultDescriptionForVariable(properties);
                        return value != null;
                    }
                case "Source":
                    // Copies the source the parent LayoutContentNode sets for its slots.
                    value = (this.Parent as LayoutContentNode).DefaultSource;
                    return value != null;
                case "SDT":
                    {
                        string varName;
                        KBObjectReference sdtRef;
                        // The helper returns both the SDT reference and the SDT variable name;
                        // only the reference is used here.
                        SDTHandlingHelper.GetSDTReference(this, out sdtRef, out varName);
                        value = sdtRef;
                        return value != null;
                    }
                case "FieldSpecifier":
                    {
                        string varName;
                        KBObjectReference sdtRef;
                        SDTHandlingHelper.GetSDTReference(this, out sdtRef, out varName);
                        // With no SDT variable name, the specifier is the bare Field; otherwise
                        // the variable name and Field are joined with a dot.
                        if (string.IsNullOrEmpty(varName))
                            value = this.Field;
                        else
                            value = varName + "." + this.Field;

                        return value != null;
                    }
                case "LoadFromDataProvider":
                    BaseGridNode parent = this.GetParent<BaseGridNode>();
                    // value holds a boxed bool and is never null, so this case and
                    // LoadFromAttribute always report a default, which is false outside a grid.
                    value = parent != null && parent.DataProvider != null;
                    return value != null;
                case "LoadFromAttribute":
                    parent = this.GetParent<BaseGridNode>();
                    value = parent != null && parent.BaseTrn != null;
                    return value != null;
                default:
                    break;
            }

            return value != null;
        }


        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            // Uses the Attribute value from the bag, so an attribute picked but not yet stored
            // still drives the description.
            KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
            if (attRef != null)
                return (attRef.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
            else
            {
                // With no attribute, the singular form of InternalName is used as is, without word
                // splitting.
                return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
            }
        }

        /// <summary>
        /// An attribute-based variable takes the attribute's ContextualTitleProperty. Otherwise the
        /// singular form of InternalName is split before each capital that follows a lowercase
        /// letter, so invoiceLine becomes "invoice Line", while URLPath has no such pair and stays
        /// unchanged.
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object value;
            BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
            {
                value = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey)).ContextualTitleProperty;
            }
            else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                value = Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
                //I'll split the words, to be more readeable (i.e eventName -> Event Name; EventName -> Event Name)
                value = Regex.Replace((string)value, "([a-z])([A-Z])", "$1 $2");
            }
            else
            {
                // The empty string is non-null, so GetDefaultValue still reports a Description
                // default when both BasedOn and InternalName are missing.
                value = string.Empty;
            }
            return value;
        }
        #endregion

        #region IValidatableNode Members
        /// <summary>
        /// Checks only the fields the chosen Source needs. It stops at the first problem, adds one
        /// error pointing at this node and naming the slot and the parent's caption, and returns
        /// false.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool mustValidate = true;
            if (!this.Include)
            {
                // An excluded slot is still checked when its definition exists and is not
                // Optional; when no definition matches, the slot is skipped.
                LayoutDefinitionVariableNode definitionNode = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                mustValidate = definitionNode != null && !definitionNode.Optional;
            }

            if (mustValidate)
            {
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.Variable:
                        //Is required to have based on
                        if (BasedOn == null)
                        {
                            output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                            return false;
                        }

                        // The generated name must be one or more letters, digits or underscores.
                        // For example, Order_2 passes and Order-2 fails.
                        if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$")) //Constraint imposed by GeneXus
                        {
                            output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                            return false;
                        }
                        break;
                    case DynamicLayoutVariableSourceEnum.SDT:
                        // An SDT slot needs a non-empty FieldSpecifier, which feeds the caption,
                        // the layout XML and the variable map.
                        if (string.IsNullOrEmpty(this.FieldSpecifier))
                        {
                            output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                            return false;
                        }
                        break;
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (this.Attribute == null)
                        {
                            output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                            return false;
                        }
                        break;
                    // Any other Source value passes without checks.
                    default:
                        break;
                }
            }

            return true;
        }

        #endregion

        #region IVariablesHelper

        /// <summary>
        /// Applies this slot to a layout XML tree. An Optional slot that is not included has every
        /// node matched by the definition's XPath removed. Otherwise each matched node is rewritten
        /// and also added to modifiedNodes, so the caller gets back the nodes it changed.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionVariableNode layout = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            if(layout.Optional && !this.Include)
            {
                //Remove Variable
                List<XmlNode> nodesToRemove = new List<XmlNode>();
                // Matches are collected first, so the deletions happen after the selection has
                // been fully enumerated.
                foreach (XmlNode varNode in xml.SelectNodes(layout.VariableXpathSearchExpression))
                {
                    nodesToRemove.Add(varNode);
                }
                foreach (XmlNode node in nodesToRemove)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }
            else
            {
                // This branch also runs for a required slot whose Include is off, so such slots
                // are written out like included ones.
                foreach (XmlNode varNode in xml.SelectNodes(layout.VariableXpathSearchExpression))
                {
                    // Each matched node must already have an XML attribute named attribute; its
                    // value becomes the variable reference or the attribute name from
                    // GetAttributeValue.
                    varNode.Attributes["attribute"].Value = this.GetAttributeValue();
                    //Set Caption Label
                    SDLayoutHelper.SetProperty(varNode, "labelCaption", this.Description);
                    if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                        SDLayoutHelper.SetProperty(varNode, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(base.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));

                    modifiedNodes.Add(varNode);
                }
            }
        }


        //this called just when Source == DynamicLayoutVariableSourceEnum.SDT
        public string GetSDTVariableName()
        {
            //Node that defines explicit variables
            BaseDesignerNode sdtNode = SDTHandlingHelper.GetSDTDefinerNode(this);
            // The slot must sit under a node that defines the SDT variable; otherwise generation
            // stops with an exception naming Field.
            if (sdtNode == null)
                throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));

            //Gets the SDTVariable
            string sdtVariableName = SDTHandlingHelper.GetSDTVariableName_recursive(sdtNode);
            return sdtVariableName;
        }

        /// <summary>
        /// Gives the value written to the layout. Variables and SDTs are referenced with an &amp;
        /// prefix, for example &amp;Customer, while an attribute is referenced by its bare name,
        /// for example CustomerId. Any other Source throws.
        /// </summary>
        private string GetAttributeValue()
        {
            string attributeValue;
            switch (this.Source)
            {
                case DynamicLayoutVariableSourceEnum.Variable:
                    attributeValue = "&" + this.GetVariableNameFromId("Variable");
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    attributeValue = "&" + this.GetSDTVariableName();
                    break;
                case DynamicLayoutVariableSourceEnum.Attribute:
                    attributeValue =   Attribute.GetName(this.FormDesignerPart.Model);
                    break;
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
                    
            }

            return attributeValue;
        }

        /// <summary>
        /// Fills variableNameMap with one entry keyed by the layout definition's own variable name
        /// with an &amp; prefix, and leaves controlNameMap untouched. The dictionary indexer
        /// overwrites any existing entry with the same key.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionVariableNode layout = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            // Optional slots that are left out produce no entry, matching ApplyTransformation's
            // deletion of their nodes.
            if (layout.Optional && !this.Include)
                return; //Node is optional and the current value in panel desinger is not include. So, that node doesn't have variables

            if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
            {
                variableNameMap["&" + layout.GetVariableNameFromId("Variable")] = this.GetAttributeValue();
            }
            else if (this.Parent.Parent is BaseGridNode) //is SDT and has parent grid
            {
                // Only a direct grandparent grid counts here, unlike GetParent<BaseGridNode>
                // elsewhere. In that case the helper builds the expression for the grid's current
                // item from the SDT variable and FieldSpecifier.
                SDT sdt = SDT.GetKBObject(this.Model) as SDT;
                variableNameMap["&" + layout.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(GetAttributeValue(), sdt, FieldSpecifier);
            }
            else //is SDT and has not parent grid
            {
                // Outside a grid, the value is the SDT variable and the specifier joined by a dot.
                // For example, &Data and Items.Price give "&Data.Items.Price".
                variableNameMap["&" + layout.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
            }
        }
        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// This method is called from DynamicLayoutContentNode in order to create the variables definitions of this node
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            LayoutVariableNode layoutVar = this;
            // Only variable slots declare a variable; attribute and SDT slots yield nothing.
            // BasedOn must be set here, which InternalValidateData checks.
            if (layoutVar.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Variable variable = new Variable(varPart);
                // A Domain reference sets DomainBasedOn. Every other BasedOn kind is loaded as an
                // attribute and set as AttributeBasedOn.
                if (layoutVar.BasedOn.BasedOn == BasedOnType.Domain)
                    variable.DomainBasedOn = KBObject.Get(layoutVar.FormDesignerPart.Model, layoutVar.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                else
                    variable.AttributeBasedOn = KBObject.Get(layoutVar.FormDesignerPart.Model, layoutVar.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

                yield return new FormVariable(variable, "Variable");
            }
        }
        #endregion

        #region Auxiliary Methods
        /// <summary>
        /// Picks the first attribute allowed by the slot definition's preferences, in this order:
        /// primary key, description attribute, image attribute, a candidate based directly on the
        /// preferred domain, then a candidate whose BasedOn object has that domain. The chosen
        /// attribute fills the naming and source properties.
        /// </summary>
        internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute bfield = null;
            if (varDefinition.PreferPrimaryKey)
            {
                bfield = pkAtt;
                // SelectedKey becomes true whenever the primary key is preferred, even if pkAtt is
                // null and a later preference supplies the attribute.
                this.SelectedKey = true;
            }

            if (bfield == null && varDefinition.PreferDescriptionAttribute)
            {
                bfield = datt;
            }

            if (bfield == null && varDefinition.PreferImageAttribute)
            {
                bfield = iatt;
            }


            if (bfield == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                // First domain pass: it compares each candidate's BasedOn key directly with the
                // preferred domain's key.
                bfield = candidateAttributes.FirstOrDefault(t => ((t.BasedOn == null ? null : t.BasedOn.ObjKey) == varDefinition.PreferAttributesBasedOnDomain.ObjKey));
            }

            if (bfield == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                //Will search in each attribute to see if has same domain
                bfield = candidateAttributes.FirstOrDefault(c =>
                    {
                        IDomainTypedObject typedObj;
                        if (c.BasedOn == null)
                            typedObj = null;
                        else
                            typedObj = KBObject.Get(this.FormDesignerPart.Model, c.BasedOn.ObjKey) as IDomainTypedObject;

                        if (typedObj == null || typedObj.DomainBasedOn == null)
                            return false;

                        return typedObj.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
                    });
            }

            if (bfield != null)
            {
                CandidateInternalName = bfield.Name;
                Field = bfield.Name;
                BasedOn = bfield.BasedOn;
                // The Attribute reference is built from the chosen attribute's BasedOn key, so
                // that BasedOn must be non-null whenever an attribute is chosen.
                Attribute = new KBObjectReference(bfield.BasedOn.ObjKey);
            }
            else
            {
                // With no match, the candidate name falls back to the Source name, for example
                // Variable.
                CandidateInternalName = this.Source.ToString();
            }

        }
        #endregion

        private bool WillBeIncluded()
        {
            // A slot is included when Include is on or its definition is not Optional. The
            // definition must exist for this cast and the Optional read to succeed.
            return this.Include || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName)).Optional;
        }

        #region IGridVariableNode Members

        /// <summary>
        /// The slot takes no part in grid selection: ShowInSelectedGrid is always false, and the
        /// selected and key variable names are always null.
        /// </summary>
        public bool ShowInSelectedGrid
        {
            get { return false; }
        }

        public string SelectedVariableName
        {
            get { return null; }
        }

        public string GridKeyVariableName
        {
            get { return null; }
        }

        public string VariableName
        {
            // Resolves the variable declared under the "Variable" id. InternalValidateData
            // requires the resolved name to be one or more letters, digits or underscores.
            get { return (string)this.GetVariableNameFromId("Variable"); }
        }

        /// <summary>
        /// Returns assignment lines that load the slot's variable for each grid row, or an empty
        /// string. A plain grid copies the base attribute, for example "&amp;Price = ProductPrice".
        /// A data-provider grid copies the same-named member of the grid's item variable, for
        /// example "&amp;Price = &amp;Item.Price".
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder str = new StringBuilder();
            if (GridType == GridType_Enum.Grid)
            {
                // BasedOn must be set for a plain grid, since its kind is read before
                // LoadFromAttribute.
                if (this.BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
                {
                    KBObjectReference attRef = new KBObjectReference(BasedOn.ObjKey);
                    str.AppendLine(String.Format("&{0} = {1}", this.VariableName, attRef.GetName(FormDesignerPart.Model)));
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
            {
                str.AppendLine(String.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
            }
            return str.ToString();
        }

        string IGridVariableNode.InternalName
        {
            get { return this.InternalName; }
        }

        #endregion

        public override int GetHelpPageId()
        {
            return 20899;
        }

        /// <summary>
        /// Validation through this interface delegates to the base node's IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return base.IsValid();
        }
    }
}

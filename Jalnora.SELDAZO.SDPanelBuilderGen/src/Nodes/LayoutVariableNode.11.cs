/*
 * Represents one variable slot of a dynamic layout in the panel designer, and applies that slot to
 * generated output. The Source property (Variable, Attribute or SDT) controls the caption, the
 * image, which properties are visible, property defaults, validation, and the expression that
 * fills the slot. Each slot is paired with the layout definition child whose InternalName equals
 * LayoutSlotName. That child supplies the Optional flag and the XPath used to find the slot's XML
 * nodes. ApplyTransformation rewrites or removes those nodes, AddControlsToTransformationMap
 * records the slot's replacement expression, GetVariables yields the variable to declare, and
 * InitializeGridVariable emits assignment lines for grids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Common.Helpers.Language;
using Artech.Udm.Framework;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Types;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The NOT_INCLUDED_ATT and NOT_INCLUDED_VAR keys registered here are what ImageName returns
    /// when the slot will be dropped from the output.
    /// </summary>
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
        CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",
        ImageProperties = "Source:Include",
        InternalNameVisible = true)]
    [VariableDef("Variable", VariableVisibilityType_Enum.Generated, "{InternalName}", true)]
    internal class LayoutVariableNode : K2B.ObjectDesigner.UDM.BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, IGridVariableNode, INodeGetDefaultValue, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        #region BaseDesignerNodeMembers
        /// <summary>
        /// Builds the tree caption from the source, then appends the slot name in parentheses. For
        /// example, an Attribute source referencing CustomerName in slot Title gives "CustomerName
        /// (Title)", and an excluded node in the same slot gives "Not Included (Title)".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string caption;
                DynamicLayoutVariableSourceEnum source = Source;
                if (Include)
                {
                    switch (source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            if (Attribute != null)
                                caption = Attribute.GetName(this.FormDesignerPart.Model);
                            else
                                caption = "Attribute";
                            break;
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // An SDT caption needs both a non-empty SDT name and a non-empty
                            // FieldSpecifier; if either is missing, the base caption is used
                            // instead.
                            if (SDT != null && !String.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)) && !String.IsNullOrEmpty(FieldSpecifier))
                                caption = string.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), FieldSpecifier);
                            else
                                caption = base.InternalCaption;
                            break;
                        case DynamicLayoutVariableSourceEnum.Variable:
                        // Any source not listed above falls through with Variable and is shown by
                        // its InternalName.
                        default:
                            caption = this.InternalName;
                            break;
                    }
                }
                else
                {
                    // Only Include is tested here. ImageName uses WillBeIncluded, which also
                    // treats a non-optional slot as included, so the caption and the icon can
                    // disagree.
                    caption = "Not Included";
                }

                // The parenthesised slot suffix is added only when LayoutSlotName is non-empty.
                if (!String.IsNullOrEmpty(LayoutSlotName))
                    return caption + " (" + LayoutSlotName + ")";
                else
                    return caption;
            }
        }

        /// <summary>
        /// The Attribute icon depends on WillBeIncluded. The SDT icon is the same whether or not
        /// the slot is included. Every other source uses the Variable or NOT_INCLUDED_VAR icon.
        /// </summary>
        public override string ImageName
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (WillBeIncluded())
                            return "Attribute";
                        else
                            return "NOT_INCLUDED_ATT";
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";
                    default:
                        break;
                }
                if (WillBeIncluded())
                    return "Variable";
                return "NOT_INCLUDED_VAR";
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Links this node to the layout definition child with the same InternalName. Include
        /// visibility, validation, the transformations and WillBeIncluded all find that child
        /// through this value.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DefaultValue("")]
        public string LayoutSlotName
        {
            get
            {
                return GetPropertyValue<String>("LayoutSlotName");
            }
            set
            {
                this.SetPropertyValue("LayoutSlotName", value);
            }
        }

        /// <summary>
        /// Defaults to true. When false on an optional slot, ApplyTransformation deletes the slot's
        /// XML nodes, and validation and the variable map skip the slot.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[System.ComponentModel.DefaultValue(true)]
		public bool Include
        {
            get
            {
                return GetPropertyValue<Boolean>("Include");
            }
            set
            {
                this.SetPropertyValue("Include", value);
            }
        }

        /// <summary>
        /// The default comes from GetDefaultValue. ApplyTransformation writes this value as the
        /// labelCaption property of each matched XML node.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get
            {
                return GetPropertyValue<String>("Description");
            }
            set
            {
                this.SetPropertyValue("Description", value);
            }
        }

        /// <summary>
        /// The default is the parent LayoutContentNode's DefaultSource. Every switch in this class
        /// branches on this value.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get
            {
                return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");
            }
            set
            {
                this.SetPropertyValue("Source", value);
            }
        }

        /// <summary>
        /// Shown only under a grid (see IsVisibleProperty). InferPropertiesFromDatasource sets it
        /// to true when the slot definition prefers the primary key.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.Description("Include In Selection Key")]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [System.ComponentModel.DefaultValue(false)]
        public bool SelectedKey
        {
            get
            {
                return GetPropertyValue<Boolean>("SelectedKey");
            }
            set
            {
                this.SetPropertyValue("SelectedKey", value);
            }
        }

        #region SDT

        /// <summary>
        /// The default reference is resolved by SDTHandlingHelper.GetSDTReference from this node's
        /// position.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [System.ComponentModel.Category("SDT Definition")]
        [System.ComponentModel.ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference SDT
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("SDT");
            }
            set
            {
                this.SetPropertyValue("SDT", value);
            }
        }

        /// <summary>
        /// InferPropertiesFromDatasource sets this to the chosen attribute's name. The default for
        /// FieldSpecifier is built from it, and GetSDTVariableName includes it in its error
        /// message.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.Category("SDT Definition")]
        public string Field
        {
            get
            {
                return GetPropertyValue<String>("Field");
            }
            set
            {
                this.SetPropertyValue("Field", value);
            }
        }

        /// <summary>
        /// The default is the SDT name and Field joined by a dot, or Field alone when no SDT name
        /// is found. For example, SDT name Item and Field Price give "Item.Price".
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.Category("SDT Definition")]
		[System.ComponentModel.ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        public string FieldSpecifier
        {
            get
            {
                return GetPropertyValue<String>("FieldSpecifier");
            }
            set
            {
                this.SetPropertyValue("FieldSpecifier", value);
            }
        }

        #endregion

        #region Variable

        /// <summary>
        /// Validation requires this for Variable sources. GetVariables and InitializeGridVariable
        /// read its BasedOn kind and ObjKey.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.Category("Variable Definition")]
        public BasedOnReference BasedOn
        {
            get
            {
                return GetPropertyValue<BasedOnReference>("BasedOn");
            }
            set
            {
                this.SetPropertyValue("BasedOn", value);
            }
        }

        /// <summary>
        /// Used only by InitializeGridVariable for transaction grids, to assign the variable from
        /// the attribute it is based on.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
		[System.ComponentModel.Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromAttribute
		{
			get
			{
				return GetPropertyValue<Boolean>("LoadFromAttribute");
			}
			set
			{
				this.SetPropertyValue("LoadFromAttribute", value);
			}
		}

		/// <summary>
		/// Used only by InitializeGridVariable for data provider grids, to copy the matching member
		/// of the current data provider item.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[System.ComponentModel.Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
            get
            {
				return GetPropertyValue<Boolean>("LoadFromDataProvider");
			}
            set
            {
				this.SetPropertyValue("LoadFromDataProvider", value);
			}
		}

		#endregion

		#region Attribute

		/// <summary>
		/// These reference settings allow neither an empty choice nor a reference to a missing
		/// object.
		/// </summary>
		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [System.ComponentModel.Category("Attribute Definition")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("Attribute");
            }
            set
            {
                this.SetPropertyValue("Attribute", value);
            }
        }

        #endregion

        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Answers the designer's per-property visibility query. Names not listed are visible. For
        /// LoadFromAttribute, BasedOn is read from the supplied propertyBag rather than from this
        /// node's own property.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method for node")]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Nearest BaseGridNode ancestor, or null outside a grid. A null value hides
            // SelectedKey and both LoadFrom options.
            BaseGridNode gridParent = base.GetParent<BaseGridNode>();
            switch (propertyName)
            {
                // A default label placed first still matches only unlisted names; those break out
                // to the final return true.
                default:
                    break;
                case "LoadFromDataProvider":
                    if (Source != DynamicLayoutVariableSourceEnum.Variable)
                        return false;
                    // LoadFromDataProvider requires a grid with a DataProvider, while
                    // LoadFromAttribute requires a grid without one. The two options are therefore
                    // never both visible.
                    return gridParent != null && gridParent.DataProvider != null;
                case "LoadFromAttribute":
					if (Source != DynamicLayoutVariableSourceEnum.Variable)
						return false;
					BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOn == null)
						return false;
					if (basedOn.BasedOn != BasedOnType.Attribute)
						return false;
					return gridParent != null && gridParent.DataProvider == null;
				// VariableName and BasedOn share the rule that they are shown only for Variable
				// sources.
				case "VariableName":
                case "BasedOn":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;

                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;

                case "SDT":
                case "FieldSpecifier":
                case "Field":
                    return Source == DynamicLayoutVariableSourceEnum.SDT;

                case "Include":
                    // Include is shown only when the matching definition slot is Optional, and
                    // also when no slot matches. The parent must be a LayoutContentNode, since the
                    // as cast otherwise gives null before GetLayoutDefinitionUIElements is called.
                    LayoutDefinitionVariableNode varNodeInclude = (LayoutDefinitionVariableNode)((IEnumerable<BaseDesignerNode>)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children).FirstOrDefault(n => n.InternalName == LayoutSlotName);
                    return (varNodeInclude != null) ? varNodeInclude.Optional : true;

                case "SelectedKey":
                    return gridParent != null;
            }

            return true;
        }

        #endregion

        #region INodeGetDefaultValue members

        /// <summary>
        /// Supplies default values for properties marked with a default resolver. Returns true and
        /// sets value when a default exists; otherwise returns false with value null.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method for node")]
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            string sdt_name;
            KBObjectReference sdt;
            BaseGridNode parent;
            value = null;
            switch (propertyName)
            {
                case "Description":
                    DynamicLayoutVariableSourceEnum source = Source;
                    if (source == DynamicLayoutVariableSourceEnum.Attribute)
                        value = GetDefaultDescriptionForAttribute(properties);
                    else if (source == DynamicLayoutVariableSourceEnum.Variable)
                        value = GetDefaultDescriptionForVariable(properties);
                    else
                        value = null;

                    // SDT sources get no default Description, because value stays null.
                    return value != null;

                case "Source":
                    value = (this.Parent as LayoutContentNode).DefaultSource;
                    return value != null;

                case "SDT":
                    // Only the reference is used here; the name output is ignored.
                    SDTHandlingHelper.GetSDTReference(this, out sdt, out sdt_name);
                    value = sdt;
                    return value != null;

                case "FieldSpecifier":
                    SDTHandlingHelper.GetSDTReference(this, out sdt, out sdt_name);
                    // With SDT name Item and Field Price the default is "Item.Price"; with no name
                    // it is just "Price".
                    if (!String.IsNullOrEmpty(sdt_name))
                    {
                        value = sdt_name + "." + this.Field;
                    }
                    else
                    {
                        value = this.Field;
                    }

                    return value != null;

                case "LoadFromDataProvider":
                    parent = this.GetParent<BaseGridNode>();
                    // The boxed bool is never null, so this case always returns true. Inside a
                    // grid with a DataProvider the default is true; otherwise it is false.
                    value = (parent != null) && (parent.DataProvider != null);
                    return value != null;

                case "LoadFromAttribute":
                    parent = this.GetParent<BaseGridNode>();
                    // The default is true only when the grid parent has a base transaction.
                    value = (parent != null) && (parent.BaseTrn != null);
                    return value != null;

            }

            // Reached only for property names not listed above, where value is still null, so the
            // result is false.
            return value != null;
        }

        /// <summary>
        /// Uses the referenced attribute's ContextualTitleProperty. When no attribute is set, it
        /// uses the singular form of InternalName as returned by Pluralizer.ToSingular.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(Jalnora.Common.Properties.IPropertyBag properties)
        {
            KBObjectReference attribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
            if (attribute != null)
            {
                Jalnora.Genexus.Common.Objects.Attribute attr = attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                return attr.ContextualTitleProperty;
            }
            else
            {
                return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
            }
        }

        private object GetDefaultDescriptionForVariable(Jalnora.Common.Properties.IPropertyBag properties)
        {
            object value = null;
            BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            // A variable based on an attribute takes that attribute's contextual title.
            // Domain-based variables, or variables with no BasedOn, derive the description from
            // their name.
            if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
            {
                value = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey)).ContextualTitleProperty;
            }
            else
            {
                if (!String.IsNullOrEmpty(properties.GetPropertyValue<String>("InternalName")))
                    value = System.Text.RegularExpressions.Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<String>("InternalName")), "([a-z])([A-Z])", "$1 $2");
                else
                    value = String.Empty;
            }
            return value;
        }

        #endregion

        /// <summary>
        /// Validates the node before generation. At most one error is added: the first failing
        /// check adds its message with this node's position and returns false.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method for nodes")]
        protected override bool InternalValidateData(OutputMessages output)
        {
            // Excluded slots skip validation when the definition slot is optional or when no slot
            // matches, because the ?? true makes a missing slot count as optional. An excluded
            // slot whose definition is not optional is still validated.
            if (!Include && (((LayoutDefinitionVariableNode)((IEnumerable<BaseDesignerNode>)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children).FirstOrDefault(n => n.InternalName == LayoutSlotName))?.Optional ?? true))
                return true;

            switch (Source)
            {
                default:
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    // BasedOn is checked before the name, so a node missing both reports only the
                    // BasedOn error.
                    if (BasedOn == null)
                    {
                        output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,
                            new FormDesignerPosition(this)));
                        return false;
                    }

                    // The variable name may contain only ASCII letters, digits and underscores.
                    // For example, "Total_2" passes and "Total-2" fails.
                    if (!System.Text.RegularExpressions.Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
                    {
                        output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,
                            new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.Attribute:
                    if (Attribute == null)
                    {
                        output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,
                            new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    // For SDT sources only a non-empty FieldSpecifier is required; the SDT
                    // reference itself is not checked here.
                    if (String.IsNullOrEmpty(FieldSpecifier))
                    {
                        output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,
                            new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
            }

            // Sources outside the three handled cases pass validation.
            return true;
        }

        #region ISDPanelEx members

        /// <summary>
        /// Finds the definition slot and applies this node to every XML node its XPath selects:
        /// removing them for an excluded optional slot, or otherwise filling in their attribute,
        /// caption and, for SDTs, field specifier.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method for node")]
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            // The slot must exist in layoutNode's children; nodeItem is used without a null check.
            LayoutDefinitionVariableNode nodeItem = (LayoutDefinitionVariableNode)((IEnumerable<BaseDesignerNode>)layoutNode.Children).FirstOrDefault(n => n.InternalName == LayoutSlotName);

            //Remove Optional variables
            if (nodeItem.Optional && !this.Include)
            {
                // Matches are gathered first and removed afterwards, so removal does not disturb
                // iteration over the node list returned by SelectNodes.
                List<XmlNode> toBeRemoved = new List<XmlNode>();
                foreach (XmlNode xmlItem in xml.SelectNodes(nodeItem.VariableXpathSearchExpression))
                {
                    toBeRemoved.Add(xmlItem);
                }
                foreach (XmlNode xmlItem in toBeRemoved)
                {
                    xmlItem.ParentNode.RemoveChild(xmlItem);
                }
            }
            else //else configure it
            {
                // Each matched node must already carry an "attribute" XML attribute, because its
                // Value is assigned directly. Every configured node is added to modifiedNodes for
                // the caller.
                foreach (XmlNode xmlItem in xml.SelectNodes(nodeItem.VariableXpathSearchExpression))
                {
                    xmlItem.Attributes["attribute"].Value = GetAttributeValue();
                    xmlItem.SetProperty("labelCaption", Description);

                    if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        // The fieldSpecifier value is computed by SDTHandlingHelper from the
                        // model, the SDT reference and FieldSpecifier.
                        xmlItem.SetProperty("fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(
                                             ((KBObjectPart)this.FormDesignerPart).Model, this.SDT, this.FieldSpecifier));
                    }
                    modifiedNodes.Add(xmlItem);
                }
            }
        }

        /// <summary>
        /// Resolves the name of the SDT variable this field belongs to, through the enclosing
        /// definer node. Throws SDPanelDesignerException naming Field when no definer node is
        /// found.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method for node")]
        public string GetSDTVariableName()
        {
            BaseDesignerNode sdtVariableDefiner = SDTHandlingHelper.GetSDTDefinerNode(this);
            if (sdtVariableDefiner == null)
                throw new Exception.SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.VariableNodeMustExistWithinSDTSection, Field));

            return SDTHandlingHelper.GetSDTVariableName_recursive(sdtVariableDefiner);
        }

        /// <summary>
        /// Produces the expression that fills the slot: "&amp;" plus the generated variable name
        /// for Variable (for example "&amp;Total"), the bare attribute name for Attribute, or
        /// "&amp;" plus the SDT variable name for SDT. Any other source throws.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method for node")]
        private string GetAttributeValue()
        {
            string value;
            switch (this.Source)
            {
                case DynamicLayoutVariableSourceEnum.Variable:
                    value = "&" + this.GetVariableNameFromId("Variable");
                    break;
                case DynamicLayoutVariableSourceEnum.Attribute:
                    value = Attribute.GetName((this.FormDesignerPart as KBObjectPart).Model);
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    value = "&" + this.GetSDTVariableName();
                    break;
                default:
                    throw new Exception.SDPanelDesignerException(String.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
            }
            return value;
        }

        /// <summary>
        /// Maps the definition slot's placeholder variable, keyed as "&amp;" plus that slot's
        /// generated name, to this node's expression. Excluded optional slots add no entry. An
        /// existing key is overwritten.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method for node")]
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionVariableNode nodeItem = (LayoutDefinitionVariableNode)((IEnumerable<BaseDesignerNode>)layoutNode.Children).FirstOrDefault(n => n.InternalName == LayoutSlotName);

            if (nodeItem.Optional && !this.Include)
                return;

            if (this.Source == DynamicLayoutVariableSourceEnum.Attribute || this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                // Variable and Attribute sources map directly, for example "&Var" to "&Total" or
                // to "CustomerName".
                variableNameMap["&" + nodeItem.GetVariableNameFromId("Variable")] = GetAttributeValue();
                return;
            }

            // When the grandparent is a grid, the SDT member is read through the expression for
            // the grid's current item, which SDTHandlingHelper builds.
            if (this.Parent.Parent is BaseGridNode)
            {
                SDT sdt = this.SDT.GetKBObject(base.Model) as SDT;
                variableNameMap["&" + nodeItem.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(GetAttributeValue(), sdt, FieldSpecifier); ;
                return;
            }

            {
                // Outside a grid the SDT member is addressed directly. For example, SDT variable
                // "&Order" and FieldSpecifier "Total" give "&Order.Total".
                variableNameMap["&" + nodeItem.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + this.FieldSpecifier;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA9999", Justification = "Reviewed by Alex Sample")]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            LayoutVariableNode varNode = this;
            if (varNode.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                var variable = new Variable(varPart);

                // Any BasedOn kind other than Domain is resolved as an attribute.
                if (varNode.BasedOn.BasedOn != BasedOnType.Domain)
                    variable.AttributeBasedOn = KBObject.Get(varNode.FormDesignerPart.Model, varNode.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                else
                    variable.DomainBasedOn = KBObject.Get(varNode.FormDesignerPart.Model, varNode.BasedOn.ObjKey) as Domain;

                yield return new FormVariable(variable, "Variable");
            }
        }

        #endregion

        #region IGridVariablesNode & IGridAttributeNode & IGridSDTVariableNode  members

        /// <summary>
        /// These grid members return fixed values for this node: it is not shown in a selected grid
        /// and has no selected or key variable name.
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

        string IGridVariableNode.InternalName
        {
            get { return this.InternalName; }
        }

        /// <summary>
        /// The generated name for the "Variable" id, without the "&amp;" prefix.
        /// </summary>
        public string VariableName
        {
            get { return (string)this.GetVariableNameFromId("Variable"); }
        }

        /// <summary>
        /// Returns code lines that load the grid variable for each row. For a data provider grid
        /// with variable Total and item variable Item, the line is "&amp;Total = &amp;Item.Total".
        /// For a transaction grid based on attribute OrderTotal, it is "&amp;Total = OrderTotal".
        /// Other cases return an empty string.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Method for node")]
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder sb = new StringBuilder();
            
            if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (LoadFromDataProvider)
                    sb.AppendLine(string.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
            }
            else if (GridType == GridType_Enum.TransactionGrid && this.BasedOn.BasedOn == BasedOnType.Attribute)
            {
                if (LoadFromAttribute)
                {
                    KBObjectReference reference = new KBObjectReference(this.BasedOn.ObjKey);
                    sb.AppendLine(String.Format("&{0} = {1}", VariableName, reference.GetName(this.FormDesignerPart.Model)));
                }
            }

            return sb.ToString();
        }

        #endregion

        #region HelpID
        /// <summary>
        /// Returns the same page id for every instance, whatever the node's properties.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20899;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Chooses an attribute for this slot in the definition's preference order: primary key,
        /// description attribute, image attribute, an attribute whose BasedOn key equals the
        /// preferred domain, then an attribute whose BasedOn object is itself based on that domain.
        /// Each later step runs only while no candidate has been found.
        /// </summary>
        internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute candidateAttribute = null;
            if (varDefinition.PreferPrimaryKey)
            {
                candidateAttribute = pkAtt;
                // SelectedKey is set as soon as the primary key is preferred, even when pkAtt is
                // null and a later preference supplies the candidate.
                this.SelectedKey = true;
            }
            if (candidateAttribute == null && varDefinition.PreferDescriptionAttribute)
                candidateAttribute = datt;
            if (candidateAttribute == null && varDefinition.PreferImageAttribute)
                candidateAttribute = iatt;
            if (candidateAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
                candidateAttribute = candidateAttributes.FirstOrDefault(t => t.BasedOn?.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
            if (candidateAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
                candidateAttribute = candidateAttributes.FirstOrDefault(t =>
                {
                    // In this second pass each attribute's BasedOn object is loaded and matched
                    // through its own DomainBasedOn key, which catches attributes whose domain is
                    // reached one level deeper.
                    IDomainTypedObject domainTyped = t.BasedOn != null ? KBObject.Get(((KBObjectPart)this.FormDesignerPart).Model, t.BasedOn.ObjKey) as IDomainTypedObject : null;
                    return domainTyped != null && domainTyped.DomainBasedOn != null && domainTyped.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
                });
            if (candidateAttribute != null)
            {
                this.CandidateInternalName = candidateAttribute.Name;
                this.Field = candidateAttribute.Name;
                this.BasedOn = candidateAttribute.BasedOn;
                // The Attribute reference is built from the candidate's BasedOn key, not from the
                // candidate itself, so the candidate must have a BasedOn.
                this.Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey);
            }
            else
                this.CandidateInternalName = this.Source.ToString();
        }

        #endregion

        /// <summary>
        /// A slot is included when Include is true or when its definition slot is not optional. For
        /// example, Include false on a required slot still counts as included. A missing definition
        /// slot counts as optional.
        /// </summary>
        private bool WillBeIncluded()
        {
            return this.Include || !(((LayoutDefinitionVariableNode)((IEnumerable<BaseDesignerNode>)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children).FirstOrDefault(n => n.InternalName == LayoutSlotName))?.Optional ?? true);
        }

        #region IValidateNode members

        /// <summary>
        /// The explicit interface member forwards to the base class IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return base.IsValid();
        }

        #endregion
    }
}

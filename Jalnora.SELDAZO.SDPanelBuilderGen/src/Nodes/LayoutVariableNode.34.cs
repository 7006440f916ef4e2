/*
 * Fills one variable slot of a layout definition with an attribute, a standalone variable or a
 * field of an SDT variable, chosen by Source. The property getters work with IsVisibleProperty and
 * GetDefaultValue to decide which properties the designer shows and what defaults they get. Those
 * decisions depend mostly on Source and on whether an ancestor grid node has a data provider or a
 * base transaction. During generation, AddControlsToTransformationMap maps the slot's definition
 * variable to this node's expression, and ApplyTransformation rewrites or removes the matching
 * controls in the layout XML. Both find the slot's definition by matching LayoutSlotName to the
 * InternalName of a child of the layout definition UI elements node.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.ComponentModel;
    using System.Text.RegularExpressions;
    using Artech.Udm.Framework;
    using Artech.Architecture.Common.Objects;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Artech.Common.Properties;
    using Artech.Common.Diagnostics;
    using Artech.Common.Location;
    using GarmeLin.WorkWithDevices.Engine;
    using GarmeLin.WorkWithDevices.Model;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.DynamicProperties;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    using LanviRa.Resources;
    using System.Xml;
    using System.Linq;

    [NodeDefinition("LayoutVariableNode", false,
                     "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
                     InternalNameVisible = true,
                     CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",
                     ImageProperties = "Source:Include")]
    [VariableDef("Variable", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}", existInSource: true)]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]

    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        /// <summary>
        /// Builds the tree caption from Source when Include is set, then appends the slot name in
        /// parentheses. For example, SDT "Customer" with FieldSpecifier "Name" in slot "Title"
        /// gives "Customer.Name (Title)", and an excluded node in that slot gives "Not Included
        /// (Title)".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string value = string.Empty;

                if (this.Include)
                {
                    switch (this.Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            if (this.Attribute != null)
                            {
                                // The attribute name is resolved against the model; before an
                                // attribute is picked, the caption falls back to the enum name
                                // "Attribute".
                                value = this.Attribute.GetName(this.FormDesignerPart.Model);
                            }
                            else
                            {
                                value = DynamicLayoutVariableSourceEnum.Attribute.ToString();
                            }
                            break;
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // An SDT reference without a resolvable name, or without a field
                            // specifier, falls back to the base caption rather than showing a
                            // partial "Name." string.
                            if (this.SDT == null || string.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model)))
                            {
                                value = base.InternalCaption;
                            }
                            else
                            {
                                value = (string.IsNullOrEmpty(this.FieldSpecifier)) ? base.InternalCaption : string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
                            }
                            break;
                        case DynamicLayoutVariableSourceEnum.Variable:
                            value = this.InternalName;
                            break;
                        default:
                            value = this.InternalName;
                            break;
                    }
                }
                else
                {
                    value = "Not Included";
                }

                return (string.IsNullOrEmpty(this.LayoutSlotName)) ? value : value + " (" + this.LayoutSlotName + ")";
            }
        }

        /// <summary>
        /// Icon keys come from the class attributes: the NOT_INCLUDED_* keys are declared by the
        /// IconDef attributes. SDT sources always use the SDT icon, whatever their inclusion state.
        /// Other sources use WillBeIncluded, so a mandatory slot keeps the normal icon even when
        /// Include is false.
        /// </summary>
        public override string ImageName
        {
            get
            {     
                DynamicLayoutVariableSourceEnum source = this.Source;
                switch(source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return (this.WillBeIncluded()) ? "Attribute" : "NOT_INCLUDED_ATT";
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return (this.WillBeIncluded()) ? "Variable" : "NOT_INCLUDED_VAR";
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";
                }
                return (this.WillBeIncluded()) ? "Variable" : "NOT_INCLUDED_VAR";
            }
        }

        /// <summary>
        /// Names the slot of the layout definition that this node fills. Every definition lookup in
        /// this class matches it against the InternalName of the definition's children, so changing
        /// it detaches the node from its slot.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("")]
        [ReadOnly(true)]

        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// IsVisibleProperty shows this flag only when the matching slot definition is Optional.
        /// For a mandatory slot, WillBeIncluded, validation and both transformation methods treat
        /// the node as included even when the flag is false.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [DefaultValue(true)]
        public bool Include
        {
            get { return GetPropertyValue<bool>("Include"); }
            set { SetPropertyValue("Include", value); }
        }

        /// <summary>
        /// The default comes from GetDefaultValue, using the attribute title or the variable name.
        /// ApplyTransformation writes this value as the labelCaption of every matching control.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Defaults to the parent content node's DefaultSource. It selects which property group is
        /// visible, how the caption and icon are built, which validation runs and which expression
        /// is generated.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { SetPropertyValue("Source", value); }
        }

        /// <summary>
        /// Shown only when the node sits under a grid. InferPropertiesFromDatasource sets it to
        /// true whenever the slot definition prefers the primary key.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Description("Include In Selection Key")]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { SetPropertyValue("SelectedKey", value); }
        }

        #region SDT Definition

        /// <summary>
        /// Read-only in the designer. Its default comes from SDTHandlingHelper.GetSDTReference,
        /// which resolves the reference from the node's position, so it is not chosen directly.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [DefaultValue(null)]
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("SDT Definition")]

        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        /// <summary>
        /// Holds the SDT member name. FieldSpecifier defaults from it, prefixed by the SDT path
        /// found for this node.
        /// </summary>
        [NodePropertyDefinition(NotNull=true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]

        public string Field
        {
            get { return GetPropertyValue<string>("Field"); }
            set 
            {
                SetPropertyValue("Field", value);

            }
        }

        /// <summary>
        /// Combines the SDT path and Field. For example, path "Items" and Field "Price" give
        /// "Items.Price", or just "Price" when there is no path. Validation requires it for SDT
        /// sources, and it is appended to the variable expression in the transformation map.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]


        public string FieldSpecifier
        {
            get { return GetPropertyValue<string>("FieldSpecifier"); }
            set { SetPropertyValue("FieldSpecifier", value); }
        }

        #endregion

        #region Variable Definition      

        /// <summary>
        /// Gives the type of the generated variable. A domain reference sets DomainBasedOn, and any
        /// other kind sets AttributeBasedOn. Validation requires it when Source is Variable.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]

        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        /// <summary>
        /// Defaults to true inside a grid that has a base transaction. InitializeGridVariable reads
        /// it only for transaction grids with an attribute-based variable.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { SetPropertyValue("LoadFromAttribute", value); }
        }

        /// <summary>
        /// Defaults to true inside a grid with a data provider. InitializeGridVariable reads it
        /// only for data provider grids.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]

        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { SetPropertyValue("LoadFromDataProvider", value); }
        }

        #endregion

        #region Attribute Definition

        /// <summary>
        /// Required by validation for Attribute sources. InferPropertiesFromDatasource also sets it
        /// from the chosen candidate's BasedOn key.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Attribute Definition")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]

        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// Decides designer visibility per property name; any name not listed is visible. Most
        /// groups are shown only for the matching Source, so switching Source hides the other
        /// groups' values without clearing them.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "VariableName":
                    return (this.Source != DynamicLayoutVariableSourceEnum.Variable) ? false : true;

                case "Include":

                    // Finds this node's slot definition among the parent content node's layout
                    // definition children. When no definition matches the slot name, Include stays
                    // visible.
                    LayoutDefinitionVariableNode defNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
                    if (defNode != null)
                    {
                        return defNode.Optional;
                    }

                    return true;

                case "BasedOn":
                    return (this.Source != DynamicLayoutVariableSourceEnum.Variable) ? false : true;

                case "LoadFromAttribute":

                    if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
                    {
                        return false;
                    }
                    // BasedOn is read from the property bag passed in, not from this node's
                    // property.
                    var basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                    if (basedOn == null)
                    {
                        return false;
                    }
                    if (basedOn.BasedOn != BasedOnType.Attribute)
                    {
                        return false;
                    }

                    var gridNode = this.GetParent<BaseGridNode>();
                    // Shown only for a variable based on an attribute inside a grid without a data
                    // provider. Together with the LoadFromDataProvider case, this means the two
                    // load flags are never visible at the same time.
                    return gridNode != null && gridNode.DataProvider == null;

                case "SelectedKey":

                    var parent = this.GetParent<BaseGridNode>();
                    return parent != null;

                case "LoadFromDataProvider":

                    if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
                    {
                        return false;
                    }
                    // Reuses the gridNode local declared in the LoadFromAttribute case; C# switch
                    // sections share one scope.
                    gridNode = this.GetParent<BaseGridNode>();
                    return gridNode != null && gridNode.DataProvider != null;

                case "Field":

                    return (this.Source != DynamicLayoutVariableSourceEnum.SDT) ? false : true;

                case "FieldSpecifier":

                    return (this.Source != DynamicLayoutVariableSourceEnum.SDT) ? false : true;

                case "SDT":
                    return (this.Source != DynamicLayoutVariableSourceEnum.SDT) ? false : true;

                case "Attribute":

                    return (this.Source != DynamicLayoutVariableSourceEnum.Attribute) ? false : true;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when a non-null default was produced. Boolean defaults are boxed, so a
        /// false default still counts as present, while a null description or a null SDT reference
        /// reports that there is no default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            KBObjectReference sdtReference;
            string sdtPath;

            switch (propertyName)
            {
                case "Description":

                    // Only Attribute and Variable sources get a default description; for SDT the
                    // default is null, so none is supplied.
                    DynamicLayoutVariableSourceEnum source = this.Source;

                    switch (source)
                    {

                        case DynamicLayoutVariableSourceEnum.Attribute:
                            value = this.GetDefaultDescriptionForAttribute(properties);
                            break;

                        case DynamicLayoutVariableSourceEnum.Variable:
                            value = this.GetDefaultDescriptionForVariable(properties);
                            break;
                        default:
                            value = null;
                            break;
                    }

                    break;

                case "LoadFromDataProvider":

                    BaseGridNode gridNode = this.GetParent<BaseGridNode>();
                    value = (gridNode != null && gridNode.DataProvider != null);

                    break;

                case "LoadFromAttribute":

                    gridNode = this.GetParent<BaseGridNode>();
                    value = (gridNode != null && gridNode.BaseTrn != null);

                    break;
                case "Source":

                    // Taken from the parent content node, so new slots under the same content
                    // start with that content's source.
                    value = ((LayoutContentNode)this.Parent).DefaultSource;

                    break;

                case "FieldSpecifier":

                    // The helper returns both the SDT reference and the path to this node's
                    // member. FieldSpecifier uses only the path, and the SDT case below uses only
                    // the reference.
                    SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtPath);

                    if (!string.IsNullOrEmpty(sdtPath))
                    {
                        value = sdtPath + "." + properties.GetPropertyValue<string>("Field");
                    }
                    else
                    {
                        value = properties.GetPropertyValue<string>("Field");
                    }
                break;

                case "SDT":

                    SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtPath);
                    value = sdtReference;

                    break;

                default:
                    value = null;
                    break;
            }

            return value != null;
        }

        /// <summary>
        /// With an attribute selected, uses that attribute's contextual title. Otherwise it falls
        /// back to the singular form of the node's InternalName.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            var att = properties.GetPropertyValue<KBObjectReference>("Attribute");

            if (att!=null)
            {
            return (att.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
            }

            
            return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
        }

        /// <summary>
        /// An attribute-based variable uses the attribute's contextual title. Otherwise the
        /// singularized InternalName is split at each lower-to-upper case change, so "OrderItem"
        /// becomes "Order Item" while "URLText" stays unchanged. An empty name yields an empty
        /// string, which is still a non-null default.
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object value;
            if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
            {
                value = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
            }
            else if (!String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                //Replace the variable name in camel case adding a space between word
                value = System.Text.RegularExpressions.Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            }
            else
            {
                value = string.Empty;
            }
            return value;
        }

        /// <summary>
        /// Slots that will not be generated pass without checks. Otherwise each source checks its
        /// required properties. The first failure adds a warning positioned at this node and
        /// returns false.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (!this.WillBeIncluded())
            {
                return true;
            }

            switch (this.Source)
            {
                case DynamicLayoutVariableSourceEnum.Variable:
                    if (this.BasedOn == null)
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, this.Parent.InternalCaption), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                    // Allows only ASCII letters, digits and underscore, with at least one
                    // character. For example, "Total_2" passes and "Total-2" fails.
                    if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
                    {
                        output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, this.Parent.InternalCaption), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                    return true;
                case DynamicLayoutVariableSourceEnum.Attribute:
                    if (this.Attribute == null)
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, this.Parent.InternalCaption), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                    return true;
                case DynamicLayoutVariableSourceEnum.SDT:
                    if (string.IsNullOrEmpty(this.FieldSpecifier))
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, this.Parent.InternalCaption), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                    return true;
            }

            return true;
        }
        #endregion

        #region  ApplyTransformation()

        /// <summary>
        /// When the slot is optional and excluded, every control matched by the slot's XPath is
        /// removed. Otherwise each match gets this node's expression in its "attribute" XML
        /// attribute, plus its label caption and, for SDT sources, its field specifier, and is
        /// recorded in modifiedNodes.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)

        {
            LayoutDefinitionVariableNode variableDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
            if (variableDefinition.Optional && !this.Include)
            {
                // Matches are collected first so that removing nodes does not disturb the
                // XmlNodeList being enumerated.
                List<XmlNode> controlNodesToBeRemoved = new List<XmlNode>();

                foreach (XmlNode n in xml.SelectNodes(variableDefinition.VariableXpathSearchExpression))
                {
                    controlNodesToBeRemoved.Add(n);
                }

                foreach (XmlNode n in controlNodesToBeRemoved)
                {
                    n.ParentNode.RemoveChild(n);
                }
            }
            else
            {
                foreach (XmlNode winControlNode in xml.SelectNodes(variableDefinition.VariableXpathSearchExpression))
                {
                    // Each matched control is expected to carry an "attribute" XML attribute. It
                    // receives the expression from GetAttributeValue, such as "&Total" or a bare
                    // attribute name.
                    winControlNode.Attributes["attribute"].Value = this.GetAttributeValue();
                    SDLayoutHelper.SetProperty(winControlNode, "labelCaption", this.Description);

                    if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        SDLayoutHelper.SetProperty(winControlNode, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, FieldSpecifier));
                    }

                    modifiedNodes.Add(winControlNode);
                }
            }

            
        }
        /// <summary>
        /// Gets the variable name of the SDT
        /// </summary>
        public string GetSDTVariableName()
        {
            // Locates the node that defines the SDT through the helper. If none is found, it
            // throws with the Field name in the message; otherwise the variable name is resolved
            // recursively from that node.
            BaseDesignerNode sdt = SDTHandlingHelper.GetSDTDefinerNode(this);

            if (sdt == null)
            {
                throw new SDPanelDesignerException(
                    string.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));
            }

            return SDTHandlingHelper.GetSDTVariableName_recursive(sdt);
        }

        /// <summary>
        /// Builds the control expression. An Attribute source gives the attribute name with no
        /// prefix, a Variable source gives "&amp;" plus this node's "Variable" name, and an SDT
        /// source gives "&amp;" plus the SDT variable name. Any other source throws.
        /// </summary>
        private string GetAttributeValue()
        {
            string attributeValue;
         
                switch (this.Source)
                {

                    case DynamicLayoutVariableSourceEnum.Attribute:
                        attributeValue = this.Attribute.GetName(this.FormDesignerPart.Model);
                        break;

                    case DynamicLayoutVariableSourceEnum.Variable:
                        attributeValue = "&" + GetVariableNameFromId("Variable");
                        break;

                    case DynamicLayoutVariableSourceEnum.SDT:
                        attributeValue = "&" + this.GetSDTVariableName();
                        break;

                    default:
                        throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
                }
            

            
            
            return attributeValue;
        }
        #endregion

        #region  AddControlsToTransformationMap()
        /// <summary>
        /// Uses the same inclusion rule as WillBeIncluded. Each map key is "&amp;" plus the
        /// variable name that the slot definition uses, and each value is this node's own
        /// expression. Those values replace the definition's variable references during
        /// transformation.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)

        {
            LayoutDefinitionVariableNode varDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;

            if (!varDefinition.Optional || this.Include)
            {
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                    case DynamicLayoutVariableSourceEnum.Variable:
                        {
                            variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = this.GetAttributeValue();
                        }
                        break;

                    case DynamicLayoutVariableSourceEnum.SDT:
                        {
                            // The grid test looks only at the grandparent node. Inside a grid, an
                            // SDT field reads through CurrentItem, for example
                            // "&Products.CurrentItem.Price"; elsewhere it reads directly, for
                            // example "&Product.Price".
                            if (this.Parent.Parent is BaseGridNode)
                            {
                                variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + ".CurrentItem." + this.FieldSpecifier;
                            }
                            else
                            {
                                variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + "." + this.FieldSpecifier;
                            }
                        }
                        break;
                }

            }
        }
        #endregion 

        /// <summary>
        /// Runs as a lazy iterator. It yields one FormVariable with id "Variable" for Variable
        /// sources and nothing for any other source. A null BasedOn produces a variable with
        /// neither an attribute nor a domain base.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            LayoutVariableNode node = this;
            if (node.Source != DynamicLayoutVariableSourceEnum.Variable)
            {
                yield break;
            }

            Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);

            if (node.BasedOn != null && node.BasedOn.BasedOn != BasedOnType.Domain)
            {
                variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, node.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
            else if (node.BasedOn != null)
            {
                variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, node.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            }

            yield return new FormVariable(variable, "Variable");
            yield break;
        }

        /// <summary>
        /// Picks an attribute from the data source in a fixed order of preference: primary key,
        /// description attribute, image attribute, then attributes tied to the preferred domain.
        /// Each step runs only while no candidate has been found. SelectedKey is set whenever the
        /// primary key is preferred, even if pkAtt is null.
        /// </summary>
        internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute candidate = null;
            if (varDefinition.PreferPrimaryKey)
            {
                candidate = pkAtt;
                this.SelectedKey = true;
            }
            if (candidate == null && varDefinition.PreferDescriptionAttribute)
            {
                candidate = datt;
            }

            if (candidate == null && varDefinition.PreferImageAttribute)
            {
                candidate = iatt;
            }

            if (candidate == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                // The first pass matches attributes whose BasedOn key equals the preferred
                // domain's key.
                candidate = candidateAttributes.FirstOrDefault(t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
            }

            if (candidate == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                // The second pass loads each attribute's BasedOn object and compares the key of
                // that object's own DomainBasedOn. Objects that are not domain-typed are skipped.
                candidate = candidateAttributes.FirstOrDefault(t =>
                {
                    var domOwner = KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject;

                    if (domOwner == null)
                    {
                        return false;
                    }

                    return domOwner.DomainBasedOn != null && domOwner.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
                });
            }

            // A found candidate fills the name, Field, BasedOn and Attribute together. Without
            // one, the candidate name becomes the Source name, for example "Attribute".
            if (candidate != null)
            {
                this.CandidateInternalName = candidate.Name;
                this.Field = candidate.Name;
                this.BasedOn = candidate.BasedOn;
                this.Attribute = new KBObjectReference(candidate.BasedOn.ObjKey);
            }
            else
            {
                this.CandidateInternalName = this.Source.ToString();
            }
        }

        /// <summary>
        /// True when Include is set or when the slot definition is not Optional. An excluded
        /// optional slot is the only case that returns false.
        /// </summary>
        private bool WillBeIncluded()
        {
            return this.Include || !((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode).Optional;
        }

        #region Grid GENERATE

        /// <summary>
        /// Indica si la variable se incluirá o no, en el renglón seleccionado del grid.
        /// </summary>
        public bool ShowInSelectedGrid
        {
            // These grid members return constants: the node never appears in the selected row and
            // supplies no selected or key variable name.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Retorna el nombre de la variable para la columna seleccionada.
        /// </summary>
        public string SelectedVariableName
        {
            get
            {
                return null;
            }
        }

        public string GridKeyVariableName
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the name registered under the id "Variable", the id declared by the class's
        /// VariableDef attribute and used by GetVariables.
        /// </summary>
        public string VariableName
        {
            get
            {
                return this.GetVariableNameFromId("Variable");
            }
        }

        /// <summary>
        /// Deuelve la inicialización del variable, en el panel.
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            // Emits one assignment line, or an empty string for other grid types and unset flags.
            // In a transaction grid, variable "Price" based on attribute "ProductPrice" gives
            // "&Price = ProductPrice". In a data provider grid with item variable "Item", it gives
            // "&Price = &Item.Price", which assumes the item has a member with the variable's
            // name.
            StringBuilder stb = new StringBuilder();
            if (GridType == GridType_Enum.TransactionGrid)
            {
                if (this.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    if (this.LoadFromAttribute)
                    {
                        Jalnora.Architecture.Common.Objects.KBObjectReference att = new Jalnora.Architecture.Common.Objects.KBObjectReference((this.BasedOn.ObjKey));

                        stb.AppendLine(string.Format("&{0} = {1}", this.VariableName, att.GetName(this.FormDesignerPart.Model)));
                    }
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (this.LoadFromDataProvider)
                    stb.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));

            }
            return stb.ToString();
        }

        #region IGridNode

        /// <summary>
        /// Exposes the node's InternalName through the grid variable interface.
        /// </summary>
        string IGridVariableNode.InternalName
        {
            get { return this.InternalName; }
        }

        #endregion

        #endregion

        #region HELP

        public override int GetHelpPageId()
        {
            return 20899;
        }

        #endregion

        /// <summary>
        /// Delegates interface validation to the node's IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return this.IsValid();
        }

    }
}

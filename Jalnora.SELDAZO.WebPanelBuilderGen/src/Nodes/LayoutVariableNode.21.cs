/*
 * Fills one variable slot of a dynamic layout with a value taken from a plain variable, an
 * attribute or a field of an SDT, as chosen by Source. Every property lives in the node's property
 * bag, and IsVisibleProperty and GetDefaultValue decide which properties the designer shows and
 * how they start out, mostly from the parent LayoutContentNode or the nearest BaseGridNode. At
 * generation time, AddControlsToTransformationMap and GetVariables supply name mappings and
 * variable definitions. ApplyTransformation and ApplyTransformationToHtmlForm then rewrite the
 * layout XML nodes that match the slot, or delete them when an optional slot is left out. The grid
 * interfaces expose type, value expression and load code, so an enclosing grid can treat the slot
 * as one of its columns.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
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
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.ContainerNodes;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// These ids are the keys that GetVariableNameFromId and GetControlNameFromId resolve further
    /// down. Each template builds its name from the node's internal name, so a node named Price
    /// gets variable Price, row selection variable S_Price, summary variable SelectionSummary_Price
    /// and SDT control SDTLayoutVariable_Price.
    /// </summary>
    [VariableDef("SelectionSummaryVariable", K2B.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
    [VariableDef("Variable", K2B.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "{InternalName}", true)]
    [ControlDef("SDTControlName", ControlType_Enum.Psuedo, ControlVisibilityType_Enum.Internal, "SDTLayoutVariable_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Filters, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("RowSelectionVariable", K2B.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include", InternalNameVisible=true)]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty,
                                       INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        /// <summary>
        /// Builds the designer caption in two stages: first a base text chosen by Source, then the
        /// slot name in parentheses. When the slot name is empty, "(Invisible)" is appended
        /// instead. For example, SDT Customer with FieldSpecifier Address.City in slot Main gives
        /// "Customer.Address.City (Main)", and an excluded node with no slot gives "Not Included
        /// (Invisible)".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string caption;
                DynamicLayoutVariableSourceEnum source;

                if (!Include)
                    caption = "Not Included";
                else
                {
                    source = Source;

                    switch (source)
                    {
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // Falls back to the base caption when the SDT reference, its resolved
                            // name or the field specifier is missing, so a half-configured node
                            // still shows a caption.
                            if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
                            {
                                caption = base.InternalCaption;
                            }
                            else
                            {
                                caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                            }
                            break;
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            if (Attribute == null)
                            {
                                caption = "Attribute";
                            }
                            else
                            {
                                caption = Attribute.GetName(FormDesignerPart.Model);
                            }
                            break;
                        case DynamicLayoutVariableSourceEnum.Variable:
                        // Variable shares the default branch, so any source value not listed above
                        // is captioned with the internal name.
                        default:
                            caption = InternalName;
                            break;
                    }
                }

                if (!string.IsNullOrEmpty(LayoutSlotName))
                    return caption + " (" + LayoutSlotName + ")";
                else
                    return caption + " (Invisible)";
            }
        }

        /// <summary>
        /// Picks the icon key. NOT_INCLUDED_ATT and NOT_INCLUDED_VAR are the keys registered by the
        /// IconDef attributes on the class. SDT sources get SDTVariable whatever their inclusion
        /// state. Attribute and variable sources switch to the grey key when the slot is excluded
        /// or has no name.
        /// </summary>
        public override string ImageName
        {
            get
            {
                DynamicLayoutVariableSourceEnum source = Source;

                switch (source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (WillBeIncluded())
                        {
                            if (!string.IsNullOrEmpty(LayoutSlotName))
                                return "Attribute";
                            else
                                return "NOT_INCLUDED_ATT";
                        }
                        else
                        {
                            return "NOT_INCLUDED_ATT";
                        }
                    case DynamicLayoutVariableSourceEnum.Variable:
                    default:
                        if (WillBeIncluded())
                        {
                            if (!string.IsNullOrEmpty(LayoutSlotName))
                                return "Variable";
                            else
                                return "NOT_INCLUDED_VAR";
                        }
                        else
                            return "NOT_INCLUDED_VAR";
                }
            }
        }

        /// <summary>
        /// Names the slot in the layout definition that this node fills. It is matched against the
        /// InternalName of the definition's children in every lookup below. When it is empty, both
        /// transformations and AddControlsToTransformationMap return without doing anything.
        /// </summary>
        [ReadOnly(true)]
        [DefaultValue("")]
        [NodePropertyDefinition]
        public String LayoutSlotName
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
        /// Only matters when the slot definition is optional: every inclusion check below treats a
        /// mandatory slot as included even when this is false.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public Boolean Include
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
        /// The default comes from GetDefaultValue and depends on Source. ApplyTransformation writes
        /// this value into the labelCaption attribute of each matched layout node.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public String Description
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
        /// Selects which of the SDT, Attribute and Variable property groups apply, and therefore
        /// how the slot's value, type and generated code are produced. The default is the parent
        /// LayoutContentNode's DefaultSource.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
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
        /// Marks the column as part of the grid's selection key. GetDefaultValue sets it to true
        /// when the related attribute belongs to the primary key of the related transaction, and
        /// IsVisibleProperty shows it only inside a grid.
        /// </summary>
        [System.ComponentModel.Description("Include In Selection Key")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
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

        /// <summary>
        /// The default comes from GetParentSDTAndLevel: the parent layout's BasedOnSDT if it has
        /// one, otherwise the SDT of the enclosing grid.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [Category("SDT Definition")]
        [ReadOnly(true)]
        [NodePropertyDefinition(NotNull = true)]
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
        /// Holds the bare item name. FieldSpecifier is derived from it, and
        /// InferPropertiesFromDatasource fills it for SDT sources.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        [NodePropertyDefinition(NotNull = true)]
        public String Field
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
        /// Holds the dotted path used to reach the item inside the SDT. Its default prefixes Field
        /// with the grid's level name: level Lines with Field Amount gives Lines.Amount, and with
        /// no level it is just Amount.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [ReadOnly(true)]
        [NodePropertyDefinition(NotNull = true)]
        public String FieldSpecifier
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

        /// <summary>
        /// Gives a Variable-source node its type, either a domain or an attribute.
        /// DefineVariableBasedOnBasedOnReference and TypeInfo read it without a null check.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        [NodePropertyDefinition]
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
        /// Together with an attribute-typed BasedOn, this makes AppendLoadEventInitializationCode
        /// emit a line that copies the attribute into the variable. It defaults to true when the
        /// enclosing grid has a base transaction.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        [NodePropertyDefinition]
        public Boolean LoadFromAttribute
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
        /// When the grid is a data provider grid, this makes AppendLoadEventInitializationCode copy
        /// the value from the provider's current item. It defaults to true when the enclosing grid
        /// has a data provider.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        [NodePropertyDefinition]
        public Boolean LoadFromDataProvider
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

        /// <summary>
        /// Names the attribute shown by an Attribute-source slot. GetAttributeValue, TypeInfo and
        /// ValueExpression resolve it directly, so it has to be set whenever Source is Attribute.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [NodePropertyDefinition]
        [Category("Attribute Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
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

        /// <summary>
        /// Creates a new empty dictionary on each call, so this node adds no extra grid control
        /// properties.
        /// </summary>
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return new Dictionary<string, object>();
        }

        #region IGridVariableNode

        /// <summary>
        /// True only when the nearest grid asks for a new row selection and the slot's data type
        /// can be selected. Reading DataType resolves TypeInfo, so the reference for the current
        /// source must already be set.
        /// </summary>
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode grid = GetParent<BaseGridNode>();

                if (grid != null && grid.ShouldGenerateNewRowSelection())
                    return !Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper.IsSelectionUnsupportedDataType(DataType);

                return false;
            }
        }

        /// <summary>
        /// Resolves through the S_{InternalName} template declared on the class.
        /// </summary>
        public string GridRowSelectionVariableName
        {
            get { return GetVariableNameFromId("RowSelectionVariable"); }
        }

        /// <summary>
        /// Resolves through the SelectionSummary_{InternalName} template declared on the class.
        /// </summary>
        public string SelectionSummaryVariableName
        {
            get { return GetVariableNameFromId("SelectionSummaryVariable"); }
        }

        #endregion

        #region INodeIsVisibleProperty Members


        /// <summary>
        /// Hides the properties that belong to the other sources, so the property grid only offers
        /// what the current Source uses. Any property not listed stays visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            BaseGridNode grid = GetParent<BaseGridNode>();

            switch (propertyName)
            {
                case "Field":
                case "SDT":
                case "FieldSpecifier":
                    return Source == DynamicLayoutVariableSourceEnum.SDT;
                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;
                case "BasedOn":
                case "LoadFromAttribute":
                case "LoadFromDataProvider":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;
                case "SelectedKey":
                    return grid != null;
                case "VariableName":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;
                case "Include":
                    // Include is only visible when the layout slot is optional
                    var variablesGroup = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                    // When no slot definition matches LayoutSlotName, Include is shown rather than
                    // hidden.
                    return (variablesGroup != null ? variablesGroup.Optional : true);
                default:
                    return true;
            }
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Returns true only when a value was produced. A false boolean still counts because it is
        /// a non-null object. For Description with an SDT source, or SelectedKey on a non-key
        /// attribute, value stays null and no default is applied.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            switch (propertyName)
            {
                case "Description":
                    // Source is read from this node, but InternalName, BasedOn and Attribute are
                    // read from the property bag that is passed in, which may hold values not yet
                    // stored on the node.
                    var prpSource = Source;
                    if (prpSource == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        value = GetDefaultDescriptionForVariable(properties);
                    }
                    else if (prpSource == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        value = GetDefaultDescriptionForAttribute(properties);
                    }
                    break;
                case "Source":
                    value = (this.Parent as LayoutContentNode).DefaultSource;
                    break;
                case "SelectedKey":
                    Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
                    Transaction relatedTrn = GetRelatedTransaction();
                    // Compares by attribute name against the primary key of the transaction's root
                    // level only, so key attributes of nested levels do not count.
                    if (relatedAtt != null && relatedTrn != null &&
                        ((TransactionLevel)relatedTrn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
                    {
                        value = true;
                    }
                    break;
                case "LoadFromAttribute":
                    BaseGridNode parentGrid = GetParent<BaseGridNode>();
                    // Yields false rather than null when there is no grid or base transaction, so
                    // a default of false is still reported.
                    value = parentGrid != null && parentGrid.BaseTrn != null;
                    break;
                case "LoadFromDataProvider":
                    parentGrid = GetParent<BaseGridNode>();
                    value = parentGrid != null && parentGrid.DataProvider != null;
                    break;
                case "SDT":
                    String levelSDT;
                    // The level output is discarded here. When neither the parent layout nor the
                    // grid has an SDT, value stays null and no default is set.
                    value = GetParentSDTAndLevel(this, out levelSDT);
                    break;
                case "FieldSpecifier":
                    string levelName;
                    // Field is read from the node, not from the bag. levelName comes back empty
                    // under an SDT-based layout, and null when there is no grid, and both cases
                    // fall to the plain Field branch.
                    GetParentSDTAndLevel(this, out levelName);
                    if (!string.IsNullOrEmpty(levelName))
                    {
                        value = levelName + "." + Field;
                    }
                    else
                    {
                        value = Field;
                    }
                    break;
            }

            return value != null;
        }

        #endregion

        /// <summary>
        /// Looks only for an enclosing LayoutGridNode. The result is null when there is no such
        /// grid, no base transaction, or the referenced object is not a Transaction.
        /// </summary>
        public Transaction GetRelatedTransaction()
        {
            BaseGridNode grid = GetParent<LayoutGridNode>();

            // Busco la trn relacionada a través del grid más cercano
            if (grid != null && grid.BaseTrn != null)
                return grid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;

            return null;
        }

        /// <summary>
        /// Attribute sources resolve their reference, and Variable sources count only when BasedOn
        /// points at an attribute. SDT sources and domain-based variables yield null, and
        /// GetDefaultValue then gives SelectedKey no default.
        /// </summary>
        private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
        {
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    return Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                case DynamicLayoutVariableSourceEnum.Variable:
                    if (BasedOn != null && BasedOn.BasedOn == Common.Types.BasedOnType.Attribute)
                        return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                    break;
            }

            return null;
        }

        /// <summary>
        /// With no attribute chosen yet, this falls back to the singular form of the internal name.
        /// Otherwise the description comes from the attribute, in the context of the related
        /// transaction, which may be null outside a grid.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            KBObjectReference attReference;
            Jalnora.Genexus.Common.Objects.Attribute att;

            attReference = properties.GetPropertyValue<KBObjectReference>("Attribute");

            if (attReference == null)
            {
                return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
            }
            else
            {
                att = attReference.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                return DynamicDescriptionResolver.GetAttributeDescription(this.GetRelatedTransaction(), att, true);
            }
        }

        /// <summary>
        /// An attribute-based variable takes the attribute's description. Any other variable
        /// derives its description from its internal name, and an empty internal name yields an
        /// empty string, which still counts as a default.
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            Jalnora.Genexus.Common.Objects.Attribute att;
            object value = string.Empty;

            if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
            {
                att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
                value = DynamicDescriptionResolver.GetAttributeDescription(this.GetRelatedTransaction(), att, true);
            }
            else
            {
                if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
                    value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            }

            return value;
        }

        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            // Node validation consists only of the data source check.
            return ValidateDataSource(output);
        }

        /// <summary>
        /// Reports the first problem it finds as an error positioned at this node and returns
        /// false. Excluded nodes skip validation only when their slot is optional, because a
        /// mandatory slot is generated regardless of Include.
        /// </summary>
        private bool ValidateDataSource(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            bool mustBeValidated;

            mustBeValidated = true;

            if (!Include)
                mustBeValidated = !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;

            if (!mustBeValidated)
                return true;

            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Variable:
                    if (BasedOn == null)
                    {
                        output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, this.Parent.InternalCaption), Jalnora.Common.Diagnostics.MessageLevel.Error, new K2B.ObjectDesigner.FormDesignerPosition(this)));
                        return false;
                    }

                    // The generated variable name may contain only ASCII letters, digits and
                    // underscores: Unit_Price passes, while Unit Price or Año fails.
                    if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
                    {
                        output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, this.Parent.InternalCaption), Jalnora.Common.Diagnostics.MessageLevel.Error, new K2B.ObjectDesigner.FormDesignerPosition(this)));
                        return false;
                    }
                    break;

                case DynamicLayoutVariableSourceEnum.Attribute:
                    if (Attribute == null)
                    {
                        output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, this.Parent.InternalCaption), Jalnora.Common.Diagnostics.MessageLevel.Error, new K2B.ObjectDesigner.FormDesignerPosition(this)));
                        return false;
                    }
                    break;

                case DynamicLayoutVariableSourceEnum.SDT:
                    // SDT sources are checked only for a field specifier here.
                    if (String.IsNullOrEmpty(FieldSpecifier))
                    {
                        output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, this.Parent.InternalCaption), Jalnora.Common.Diagnostics.MessageLevel.Error, new K2B.ObjectDesigner.FormDesignerPosition(this)));
                        return false;
                    }
                    break;
            }

            return true;
        }

        #region IDynamicLayoutContentNode Members

        /// <summary>
        /// Rewrites the layout XML nodes that the slot definition's XPath matches. A mandatory
        /// slot, or an included optional one, gets the value, caption, read-only flag and SDT
        /// control settings. An excluded optional slot has its nodes removed from the document.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionVariableNode varDefinition;
            List<XmlNode> parents;
            XmlNodeList attNodes;
            XmlAttribute labelCaption;

            if (String.IsNullOrEmpty(LayoutSlotName))
                return;

            // Expects the layout definition to contain a child whose InternalName equals
            // LayoutSlotName.
            varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            if (!varDefinition.Optional || Include)
            {
                attNodes = xml.SelectNodes(varDefinition.VariableXpathSearchExpression);

                foreach (XmlNode node in attNodes)
                {
                    // Each matched node is expected to carry an attribute named attribute already.
                    // It receives the attribute name, or an ampersand-prefixed variable name, from
                    // GetAttributeValue.
                    node.Attributes["attribute"].Value = GetAttributeValue();

                    // labelCaption is created when it is missing, so the assignment that follows
                    // always has an attribute to write to.
                    if (node.Attributes["labelCaption"] == null)
                    {
                        labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
                        node.Attributes.Append(labelCaption);
                    }

                    node.Attributes["labelCaption"].Value = Description;

                    // A grandparent grid means this slot is a grid column, and grid columns are
                    // rendered read-only.
                    if (this.Parent.Parent is BaseGridNode)
                    {
                        WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
                    }

                    if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("SDTControlName"));

                        // Inside a grid, the specifier is rebuilt by GetFieldSpecifier, which goes
                        // through collection levels via Item(0). Outside a grid the stored
                        // FieldSpecifier is used as it is.
                        if (this.Parent.Parent is BaseGridNode)
                        {
                            WebLayoutHelper.SetProperty(node, "fieldSpecifier", GetFieldSpecifier());
                        }
                        else
                        {
                            WebLayoutHelper.SetProperty(node, "fieldSpecifier", FieldSpecifier);
                        }
                    }
                }
            }
            else
            {
                // The matches are copied into a list before removal, so the node list being
                // enumerated is not changed while nodes are taken out of the tree.
                parents = new List<XmlNode>();
                attNodes = xml.SelectNodes(varDefinition.VariableXpathSearchExpression);

                foreach (XmlNode node in attNodes)
                {
                    parents.Add(node);
                }

                foreach (var attNode in parents)
                {
                    attNode.ParentNode.RemoveChild(attNode);
                }
            }
        }

        /// <summary>
        /// Mirrors ApplyTransformation for the HTML form, using the slot's HTML XPath, the AttID
        /// attribute and capitalised property names. The branches are reversed here, with removal
        /// first. No label caption is written.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionVariableNode varDefinition;
            List<XmlNode> parents;
            XmlNodeList attNodes;

            if (String.IsNullOrEmpty(LayoutSlotName))
                return;

            varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            if (!Include && varDefinition.Optional)
            {
                parents = new List<XmlNode>();
                attNodes = htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression);

                foreach (XmlNode node in attNodes)
                {
                    parents.Add(node);
                }

                foreach (var attNode in parents)
                {
                    attNode.ParentNode.RemoveChild(attNode);
                }
            }
            else
            {
                attNodes = htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression);

                foreach (XmlNode node in attNodes)
                {
                    node.Attributes["AttID"].Value = GetAttributeValue();

                    if (this.Parent.Parent is BaseGridNode)
                    {
                        WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
                    }

                    if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        WebLayoutHelper.SetProperty(node, "ControlName", GetControlNameFromId("SDTControlName"));

                        if (this.Parent.Parent is BaseGridNode)
                        {
                            WebLayoutHelper.SetProperty(node, "FieldSpecifier", GetFieldSpecifier());
                        }
                        else
                        {
                            WebLayoutHelper.SetProperty(node, "FieldSpecifier", FieldSpecifier);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Produces the expression that replaces the slot's placeholder. For an Attribute source it
        /// is the attribute name. For a Variable source it is the generated variable name with an
        /// ampersand, for example &amp;Price. For an SDT source it is the parent SDT node's
        /// collection variable with an ampersand. Any other source throws.
        /// </summary>
        private string GetAttributeValue()
        {
            string value;
            DynamicLayoutVariableSourceEnum variableSource;
            BaseDesignerNode parentSdtNode = null;

            variableSource = Source;
            switch (variableSource)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    value = Attribute.GetName(this.FormDesignerPart.Model);
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    value = "&" + GetVariableNameFromId("Variable");
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    parentSdtNode = CommonHelpers.GetParentSDTNode(this);
                    value = "&" + GetVariableSDT(parentSdtNode);
                    break;
                default:
                    throw new System.NotImplementedException(Messages.LayoutVariableSourceNotSupported);
            }

            return value;
        }

        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            // A grid supplies its grid SDT variable name. Any other node is treated as a
            // LayoutContentNode and asked for its SDT variable.
            return baseDesignerNode is BaseGridNode ? (baseDesignerNode as BaseGridNode).GridSDTVariableName() : (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
        }

        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Maps the placeholder variable of the layout definition, with an ampersand added, to the
        /// real expression for this node. SDT sources also map that placeholder to their SDT
        /// control name. Dictionary.Add throws if the placeholder is already mapped, so each slot
        /// can be added only once per map.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode,
                                                   Dictionary<string, string> controlNameMap,
                                                   Dictionary<string, string> variableNameMap,
                                                   Dictionary<string, string> varAsControlNameMap)
        {
            if (!String.IsNullOrEmpty(LayoutSlotName))
            {
                var varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

                if (!varDefinition.Optional || Include)
                {
                    if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetAttributeValue());
                    }
                    else if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        BaseDesignerNode parentSDTNode = CommonHelpers.GetParentSDTNode(this);
                        string parentSDTName = "&" + GetVariableSDT(parentSDTNode);

                        // Inside a grid, the expression points at the row being processed. With
                        // SDT variable Orders and FieldSpecifier Total, the grid form is
                        // &Orders.CurrentItem.Total and the plain form is &Orders.Total.
                        if (this.Parent.Parent is BaseGridNode)
                        {
                            variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), parentSDTName + ".CurrentItem." + FieldSpecifier);
                        }
                        else
                        {
                            variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), parentSDTName + "." + FieldSpecifier);
                        }

                        varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
                    }
                }
            }
        }

        /// <summary>
        /// Lazily yields up to three variables, each tagged with the id declared on the class. The
        /// main variable is yielded only for Variable sources, the row selection variable when
        /// GenerateRowSelectionVariable holds, and the summary variable when the grid includes this
        /// column in its selection summary.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
        {
            LayoutVariableNode thisNode = this;

            if (thisNode.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Variable variable = new Variable(varPart);
                DefineVariableBasedOnBasedOnReference(variable);
                yield return new FormVariable(variable, "Variable");
            }

            if (thisNode.GenerateRowSelectionVariable)
            {
                Variable rowSelectionVariable = new Variable(varPart);

                // The row selection variable is typed like the slot's value: from the attribute,
                // from BasedOn, or from the SDT item.
                if (thisNode.Source == DynamicLayoutVariableSourceEnum.Attribute)
                    rowSelectionVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, thisNode.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
                else if (thisNode.Source == DynamicLayoutVariableSourceEnum.Variable)
                    DefineVariableBasedOnBasedOnReference(rowSelectionVariable);
                else if (thisNode.Source == DynamicLayoutVariableSourceEnum.SDT)
                    thisNode.DefineVariableBasedOnBasedOnSDTITem(rowSelectionVariable);

                yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
            }

            // Only the nearest BaseGridNode decides whether this column takes part in the
            // selection summary.
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            if (grid != null && grid.ContainsGridItemInSummary(this))
            {
                Variable summaryVariable = new Variable(varPart);

                if (thisNode.Source == DynamicLayoutVariableSourceEnum.Attribute)
                    summaryVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, thisNode.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
                else if (thisNode.Source == DynamicLayoutVariableSourceEnum.Variable)
                    DefineVariableBasedOnBasedOnReference(summaryVariable);
                else if (thisNode.Source == DynamicLayoutVariableSourceEnum.SDT)
                    thisNode.DefineVariableBasedOnBasedOnSDTITem(summaryVariable);

                yield return new FormVariable(summaryVariable, "SelectionSummaryVariable");
            }
        }

        #endregion

        /// <summary>
        /// A Domain reference sets DomainBasedOn. Every other reference kind is resolved as an
        /// attribute, and the result is null if the object is not an attribute. BasedOn must be
        /// non-null.
        /// </summary>
        public void DefineVariableBasedOnBasedOnReference(Variable var)
        {
            if (BasedOn.BasedOn == BasedOnType.Domain)
            {
                var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
            }
            else
            {
                var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
        }

        public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
        {
            // Finds the SDT item by the stored FieldSpecifier path and copies its type onto the
            // variable.
            SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
            EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
        }

        #region Private Methods

        /// <summary>
        /// Lets the slot definition choose a candidate attribute from the data source, then fills
        /// the property that the current Source uses. SelectedKey and the two load flags are only
        /// ever switched on here, never cleared.
        /// </summary>
        internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute candidateAttribute;
            bool selectedKey;

            varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out candidateAttribute, out selectedKey);
            if (candidateAttribute != null)
            {
                CandidateInternalName = candidateAttribute.Name;
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        Field = candidateAttribute.Name;
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        BasedOn = candidateAttribute.BasedOn;
                        break;
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        // An Attribute source keeps a reference to the object behind the
                        // candidate's BasedOn.
                        Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey);
                        break;
                }
                if (selectedKey)
                    SelectedKey = true;
            }
            // The load flags follow the enclosing grid whether or not a candidate was found.
            BaseGridNode gridParent = GetParent<BaseGridNode>();
            if (gridParent != null)
            {
                if (gridParent.BaseTrn != null)
                    LoadFromAttribute = true;
                if (gridParent.DataProvider != null)
                    LoadFromDataProvider = true;
            }
        }

        public string GetColumnFiltersSectionControlName()
        {
            return GetControlNameFromId("ColumnsFilterSection");
        }

        public string GetEffectiveVariableName()
        {
            return VariableName;
        }

        /// <summary>
        /// Tells whether the variable will be included in the layout. A variable always gets included unless its
        /// layout slot is optional and Include is turned off
        /// </summary>
        /// <returns></returns>
        private bool WillBeIncluded()
        {
            return Include || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
        }

        /// <summary>
        /// The parent layout's BasedOnSDT comes first, with an empty level. Otherwise the
        /// grandparent grid supplies its GridSDT and its LevelGridSDT. When there is no parent or
        /// grid, the result is null. The level is empty with no parent, and null when the parent
        /// has no SDT and there is no grid.
        /// </summary>
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }

            // The parent is expected to be a LayoutContentNode.
            var parent = node.Parent as LayoutContentNode;
            if (parent.BasedOnSDT != null)
            {
                levelSDT = string.Empty;
                return (KBObjectReference)parent.BasedOnSDT;
            }

            BaseGridNode gridParent = node.Parent.Parent as BaseGridNode;
            levelSDT = gridParent?.LevelGridSDT;

            return gridParent != null ? gridParent.GridSDT : null;
        }

        /// <summary>
        /// Gets the SDT referenced by the given reference, or null when it doesn't reference an SDT.
        /// </summary>
        /// <param name="objref"></param>
        /// <returns></returns>
        public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref != null)
            {
                KBObject obj = objref.GetKBObject(FormDesignerPart.Model);
                if (obj is Jalnora.Genexus.Common.Objects.SDT)
                    return (Jalnora.Genexus.Common.Objects.SDT)obj;
            }

            return null;
        }

        /// <summary>
        /// Gets the field specifier of the selected SDT Item. This is the concatenation of all the levels
        /// in the path; collection levels are accessed through their first item.
        /// Returns null when the path doesn't end in an SDT item.
        /// </summary>
        /// <returns></returns>
        private String GetFieldSpecifier()
        {
            // An example trace: with a non-collection root and FieldSpecifier Lines.Amount, where
            // Lines is a collection level, step 0 appends Lines. Step 1 then appends
            // .Item(0).Amount, giving Lines.Item(0).Amount. Item names are matched without regard
            // to case, and an unknown name throws WebPanelDesignerException.
            Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(this.SDT);
            SDTStructurePart stPart = sdt.Parts.Get<SDTStructurePart>();
            string[] fieldSpecifierAsArray = FieldSpecifier.Split('.');
            StringBuilder sbFieldSpecifier = new StringBuilder();
            int lastIndex = 0;
            ISDTStructureItem sdtItem = (ISDTStructureItem)stPart.Root;

            // The walk stops as soon as the current item is not a level, so segments left after a
            // plain item are never read.
            for (int i = 0; i < fieldSpecifierAsArray.Length && sdtItem is SDTLevel; i++)
            {
                var level = sdtItem as SDTLevel;
                string field = fieldSpecifierAsArray[i];

                if (i > 0)
                {
                    sbFieldSpecifier.Append(".");
                }

                if (level.IsCollection)
                {
                    sbFieldSpecifier.Append("Item(0)." + field);
                }
                else
                {
                    sbFieldSpecifier.Append(field);
                }

                var anyElement = level.Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());

                if (anyElement.Count() <= 0)
                {
                    throw new WebPanelDesignerException(String.Format(Messages.SDTItemIsNotDefined, field, sdt.Name));
                }

                sdtItem = (ISDTStructureItem)anyElement.ElementAt(0);
                lastIndex = i;
            }

            if (sdtItem is SDTLevel)
            {
                return null;
            }

            // The result is kept only when the last segment was consumed. A path such as
            // Name.Extra, where Name is a plain item, stops at index 0 and returns null.
            if (lastIndex == fieldSpecifierAsArray.Length - 1)
            {
                return sbFieldSpecifier.ToString();
            }

            return null;
        }
        #endregion

        #region IGridAttributeNode Members
        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }
        #endregion

        #region IGridItem Members

        /// <summary>
        /// Builds a new class reference named Attribute_Grid on each read. The node's properties do
        /// not affect it.
        /// </summary>
        public ClassType Theme
        {
            get { return new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");}
        }

        /// <summary>
        /// This column and the four size flags below return constant true, so the column is visible
        /// at every screen size.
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
        /// Constant false: this column is never shown in a selected grid.
        /// </summary>
        public bool ShouldShowInSelectedGrid()
        {
            return false;
        }

        /// <summary>
        /// The explicit implementation hands the grid the node's own internal name.
        /// </summary>
        string IGridItem.InternalName
        {
            get
            {
                return InternalName;
            }
        }

        /// <summary>
        /// No selected or key variable comes from this node, so both names are null.
        /// </summary>
        public string SelectedVariableName
        {
            get { return null; }
        }

        public string GridKeyVariableName
        {
            get { return null; }
        }
        #endregion

        #region IGridAttributeNode Members

        /// <summary>
        /// Requires an attribute-typed BasedOn and the LoadFromAttribute flag. Source itself is not
        /// checked here.
        /// </summary>
        public bool ShouldLoadFromAttribute()
        {
            return BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute;
        }


        public string VariableName
        {
            get { return GetVariableNameFromId("Variable"); }
        }
        /// <summary>
        /// Appends generated load code. In a data provider grid with LoadFromDataProvider set, it
        /// emits for example &amp;Price = &amp;DPItem.Price, where DPItem stands for the grid's
        /// DataProviderSdtItem variable. It then returns, so no second line is added.
        /// </summary>
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
            {
                sb.AppendLine("&" + this.GetVariableNameFromId("Variable") + " = " + "&" + gridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + this.GetVariableNameFromId("Variable"));
                return;
            }

            if (this.Source != DynamicLayoutVariableSourceEnum.SDT)
            {
                // Slots without a BasedOn value, such as Attribute sources, generate no load code here.
                if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
                {
                    // Outside data provider grids, an attribute-based variable is loaded straight
                    // from the attribute, for example &Price = Price.
                    if (grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
                    {
                        Jalnora.Architecture.Common.Objects.KBObjectReference importedAttr = new KBObjectReference(BasedOn.ObjKey);
                        sb.AppendLine("&" + this.GetVariableNameFromId("Variable") + " = " + importedAttr.GetName(this.FormDesignerPart.Model));
                    }
                }
            }
        }

        public Jalnora.Genexus.Common.eDBType DataType
        {
            // The type is read through TypeInfo, so it follows the same per-source resolution.
            get { return TypeInfo.Type; }
        }

        /// <summary>
        /// Resolves the typed object for the current source: the attribute, the object behind
        /// BasedOn, or the SDT item reached by FieldSpecifier.
        /// </summary>
        public ITypedObject TypeInfo
        {
            get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return BasedOn.GetTypedObject(this.FormDesignerPart.Model);
                }
                else
                {
                    Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(SDT);
                    return (ITypedObject)CommonHelpers.GetSDTItem(sdt, FieldSpecifier);
                }
            }
        }

        /// <summary>
        /// Gives the expression that reads the column's value: the attribute name, or the variable
        /// with an ampersand. For an SDT source it is the grid's SDT variable followed by
        /// .CurrentItem. and the item's own name, not the full path. Outside a grid an SDT source
        /// gives an empty string.
        /// </summary>
        public string ValueExpression
        {
            get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return (Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return "&" + this.VariableName;
                }
                else
                {
                    SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);

                    BaseGridNode parentGrid = null;
                    parentGrid = this.GetParent<BaseGridNode>();

                    if (parentGrid != null)
                    {
                        return "&" + parentGrid.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
                    }

                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gives the attribute name or the variable name without an ampersand, and an empty string
        /// for SDT sources.
        /// </summary>
        public string EffectiveVarAttName
        {
            get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return (Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return VariableName;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        #endregion

        #region IGridVariableNode Members


        /// <summary>
        /// Constant true, matching the read-only flag that the transformations set on grid columns.
        /// </summary>
        public bool Readonly
        {
            get { return true; }
        }

        /// <summary>
        /// This column has no aggregation variable, and its effective aggregation is reported as
        /// False.
        /// </summary>
        public string AggregationVariableName
        {
            get { return null; }
        }

        public Jalnora.SELDAZO.Common.IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            return IncludeAggregation_Enum.False;
        }

        #endregion

        #region IValidateNode Members

        /// <summary>
        /// The explicit interface member forwards to the inherited IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return IsValid();
        }

        #endregion

        /// <summary>
        /// Returns a fixed help page id that no property changes.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20899;
        }
    }
}

/*
 * Fills one named slot of a layout definition with a value taken from one of three sources: an
 * attribute, a variable typed by a BasedOn reference, or a field of an SDT inherited from the
 * parent content node or the enclosing grid. Every property is stored in the node's property bag
 * under its own name, and IsVisibleProperty and GetDefaultValue decide, from Source and the parent
 * grid, which properties appear and what defaults they get. During generation the slot's
 * LayoutDefinitionVariableNode is found by matching its InternalName to LayoutSlotName.
 * ApplyTransformation and ApplyTransformationToHtmlForm then either delete the slot's XML nodes or
 * point them at the chosen source, and AddControlsToTransformationMap records the matching
 * renames. GetVariables yields the variables the node needs, and validation checks that the chosen
 * source has its required setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.ObjectDesignerDLL.ContextMenu;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ContextMenu;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Strings;
using Artech.Common.Helpers.Language;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Framework.Selection;
using Jalnora.SELDAZO.Common.Helpers.WebPanel;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Wrappers;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.ContextMenu;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.ObjectDesignerDLL.ContextMenu;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers.WebLayout;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Cache;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Helpers.Transformation;
using LanviRa.Utils.Tests;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.ContextMenu.Common;
using Jalnora.SELDAZO.Common.Categories;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The VariableDef and ControlDef templates embed InternalName, and GetVariableNameFromId and
    /// GetControlNameFromId look names up by these ids. For row selection, for example, the
    /// template is S_{InternalName}. The two IconDef keys are the values ImageName returns for
    /// slots that will be left out, and the caption is rebuilt from LayoutSlotName and
    /// InternalName.
    /// </summary>
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include", InternalNameVisible = true)]
    [VariableDef("Variable", VariableVisibilityType_Enum.Visible, "{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
    [ControlDef("SDTControlName", ControlType_Enum.CollectionControl, ControlVisibilityType_Enum.Visible, "SDTLayoutVariable_{InternalName}", true)]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        /// <summary>
        /// Combines the source text with the slot. For example, an attribute source named
        /// CustomerName in slot Title gives "CustomerName (Title)". An excluded node in that slot
        /// gives "Not Included (Title)", and an empty slot name gives a suffix of " (Invisible)".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string text;

                if (Include)
                {
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            // A missing attribute reference shows the literal word Attribute, so
                            // an unfinished node still has a readable caption.
                            if (Attribute == null)
                                text = "Attribute";
                            else
                                text = Attribute.GetName(FormDesignerPart.Model);
                            break;
                        case DynamicLayoutVariableSourceEnum.Variable:
                            text = InternalName;
                            break;
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // The SDT form is used only when both the SDT name and FieldSpecifier
                            // are non-empty. For example, SDT Order with FieldSpecifier
                            // Lines.Amount gives "Order.Lines.Amount"; otherwise the base caption
                            // is used.
                            if (SDT == null || String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || String.IsNullOrEmpty(FieldSpecifier))
                                text = base.InternalCaption;
                            else
                                text = String.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                            break;
                        default:
                            text = InternalName;
                            break;
                    }
                }
                else
                {
                    text = "Not Included";
                }

                if (String.IsNullOrEmpty(this.LayoutSlotName))
                    return text + " (Invisible)";
                else
                    return text + " (" + this.LayoutSlotName + ")";
            }
        }

        /// <summary>
        /// Returns an icon key. An SDT source gets SDTVariable whatever its inclusion state.
        /// Attribute and other sources switch to the NOT_INCLUDED icons declared on the class when
        /// the slot is empty or WillBeIncluded reports the slot will be dropped.
        /// </summary>
        public override string ImageName
        {
            get
            {
                DynamicLayoutVariableSourceEnum variableSourceEnum = Source;
                if (variableSourceEnum == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    // WillBeIncluded looks up the slot definition under the parent
                    // LayoutContentNode, so this getter needs that parent to be present.
                    if (!WillBeIncluded() || String.IsNullOrEmpty(this.LayoutSlotName))
                        return "NOT_INCLUDED_ATT";
                    return "Attribute";
                }
                else if (variableSourceEnum == DynamicLayoutVariableSourceEnum.SDT)
                    return "SDTVariable";

                if (!WillBeIncluded() || String.IsNullOrEmpty(this.LayoutSlotName))
                    return "NOT_INCLUDED_VAR";

                return "Variable";
            }
        }

        /// <summary>
        /// The string key passed to the property bag must match the property name used in
        /// IsVisibleProperty, GetDefaultValue and the class-level CaptionProperties. Renaming one
        /// without the others would stop visibility, defaults or captions from reacting.
        /// </summary>
        [ReadOnly(true)]
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get { return this.GetPropertyValue<string>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// The resolver is keyed on LayoutSlotName, but the actual decision is made in the Include
        /// case of IsVisibleProperty.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool Include
        {
            get { return this.GetPropertyValue<bool>("Include"); }
            set { this.SetPropertyValue("Include", value); }
        }

        /// <summary>
        /// Recomputed when the parent changes; GetDefaultValue derives it from the attribute title
        /// or from InternalName, depending on Source.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get { return this.GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// The default comes from the parent LayoutContentNode's DefaultSource. The other
        /// source-dependent properties resolve their visibility against this value.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition()]
        public DynamicLayoutVariableSourceEnum Source
        {
            get { return this.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { this.SetPropertyValue("Source", value); }
        }

        /// <summary>
        /// Shown only under a BaseGridNode. It defaults to true only when the related attribute is
        /// part of the grid transaction's primary key.
        /// </summary>
        [NodePropertyDefinition()]
        [Description("Include In Selection Key")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool SelectedKey
        {
            get { return this.GetPropertyValue<bool>("SelectedKey"); }
            set { this.SetPropertyValue("SelectedKey", value); }
        }

        /// <summary>
        /// Read-only. GetParentSDTAndLevel fills it from the parent content node's BasedOnSDT or
        /// from the grandparent grid's GridSDT.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [NodePropertyDefinition(NotNull = true)]
        [Category("SDT Definition")]
        [ReadOnly(true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        public KBObjectReference SDT
        {
            get { return this.GetPropertyValue<KBObjectReference>("SDT"); }
            set { this.SetPropertyValue("SDT", value); }
        }

        [BaseDesignerNodeVisibleResolver("Source")]
        [NodePropertyDefinition(NotNull = true)]
        [Category("SDT Definition")]
        public string Field
        {
            get { return this.GetPropertyValue<string>("Field"); }
            set { this.SetPropertyValue("Field", value); }
        }

        /// <summary>
        /// The default is recomputed from Field. Inside a grid the SDT level is prefixed, so level
        /// Lines with Field Amount gives Lines.Amount.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [NodePropertyDefinition(NotNull = true)]
        [Category("SDT Definition")]
        [ReadOnly(true)]
        public string FieldSpecifier
        {
            get { return this.GetPropertyValue<string>("FieldSpecifier"); }
            set { this.SetPropertyValue("FieldSpecifier", value); }
        }

        [BaseDesignerNodeVisibleResolver("Source")]
        [NodePropertyDefinition()]
        [Category("Variable Definition")]
        public BasedOnReference BasedOn
        {
            get { return this.GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { this.SetPropertyValue("BasedOn", value); }
        }

        /// <summary>
        /// Both load flags default, in GetDefaultValue, to whether the enclosing grid has a
        /// DataProvider. InferPropertiesFromDatasource instead sets LoadFromAttribute when the grid
        /// has a BaseTrn.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [Category("Variable Definition")]
        public bool LoadFromAttribute
        {
            get { return this.GetPropertyValue<bool>("LoadFromAttribute"); }
            set { this.SetPropertyValue("LoadFromAttribute", value); }
        }

        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [Category("Variable Definition")]
        public bool LoadFromDataProvider
        {
            get { return this.GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { this.SetPropertyValue("LoadFromDataProvider", value); }
        }

        /// <summary>
        /// Settings reject an empty choice and missing objects. ValidateDataSource still warns when
        /// the reference is null for an attribute source.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Source")]
        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [Category("Attribute Definition")]
        public KBObjectReference Attribute
        {
            get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
            set { this.SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// Returns a new empty dictionary on every call, so this node adds no extra grid-control
        /// properties.
        /// </summary>
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// True only when the node sits in a BaseGridNode that asks for new row selection, the data
        /// type supports selection, and HasMultirrow returns true. The three out flags are read and
        /// then discarded.
        /// </summary>
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode baseGridNode = GetParent<BaseGridNode>();
                if(baseGridNode != null && baseGridNode.ShouldGenerateNewRowSelection() 
                        && !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType))
                {
                    bool trn, dp, combo = false;
                    return baseGridNode.HasMultirrow(out trn, out dp, out combo);
                }

                return false;
            }
        }

        /// <summary>
        /// Resolves the name declared by the RowSelectionVariable template on the class, for
        /// example S_Customer when InternalName is Customer.
        /// </summary>
        public string GridRowSelectionVariableName
        {
            get
            {
                return GetVariableNameFromId("RowSelectionVariable");
            }
        }

        /// <summary>
        /// Resolves the SelectionSummary_{InternalName} template declared on the class.
        /// </summary>
        public string SelectionSummaryVariableName
        {
            get
            {
                return GetVariableNameFromId("SelectionSummaryVariable");
            }
        }

        /// <summary>
        /// Properties tied to a source are shown only when Source matches. Any property not listed
        /// here stays visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Attribute":
                    return this.Source == DynamicLayoutVariableSourceEnum.Attribute;
                case "LoadFromAttribute":
                case "LoadFromDataProvider":
                case "BasedOn":
                case "VariableName":
                    return this.Source == DynamicLayoutVariableSourceEnum.Variable;
                case "SDT":
                case "Field":
                case "FieldSpecifier":
                    return this.Source == DynamicLayoutVariableSourceEnum.SDT;
                case "Include":
                    // The slot definition is the sibling under the parent content node's layout
                    // definition whose InternalName equals LayoutSlotName. Include can be edited
                    // only for optional slots, and stays visible when no definition matches.
                    var parentVarDefinition = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(x => x.InternalName == LayoutSlotName);
                    if(parentVarDefinition == null)
                    {
                        return true;
                    }
                    return parentVarDefinition.Optional;
                case "SelectedKey":
                    // Selection keys only make sense inside a grid, so the property is hidden
                    // elsewhere.
                    BaseGridNode parentGrid = GetParent<BaseGridNode>();
                    return parentGrid != null;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Returns true only when a default was produced, with the value in the out parameter.
        /// Description for an SDT source leaves value null, so no default is supplied.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;
            Jalnora.Genexus.Common.Objects.Attribute relatedAtt;
            switch (propertyName)
            {
                case "Description":
                    DynamicLayoutVariableSourceEnum datasource = Source;
                    if (datasource == DynamicLayoutVariableSourceEnum.Attribute)
                        value = GetDefaultDescriptionForAttribute(properties);
                    else if (datasource == DynamicLayoutVariableSourceEnum.Variable)
                        value = GetDefaultDescriptionForVariable(properties);
                    break;
                case "Source":
                    // Source is inherited from the parent's DefaultSource; the parent is assumed
                    // to be a LayoutContentNode.
                    value = (Parent as LayoutContentNode).DefaultSource;
                    break;
                case "SDT":
                    {
                        string levelSDT;
                        // Only the SDT reference is used here; the level string is ignored.
                        value = GetParentSDTAndLevel(this, out levelSDT);
                        return value != null;
                    }
                case "FieldSpecifier":
                    {
                        string levelSDT = string.Empty;
                        // The grid's SDT level is joined to Field with a dot. For example, level
                        // Lines and Field Amount give Lines.Amount; with no level the value is
                        // just Field, which may itself be null and then yields no default.
                        GetParentSDTAndLevel(this, out levelSDT);
                        if (!String.IsNullOrEmpty(levelSDT))
                            value = levelSDT + "." + Field;
                        else
                            value = Field;
                        return value != null;
                    }
                case "LoadFromAttribute":
                    {
                        BaseGridNode baseGrid = GetParent<BaseGridNode>();
                        // The value is a boxed bool, so it is never null and a default is reported
                        // in every case. It is false when there is no grid or the grid has no
                        // DataProvider.
                        value = baseGrid != null && baseGrid.DataProvider != null;
                        return value != null;
                    }
                case "LoadFromDataProvider":
                    {
                        BaseGridNode baseGrid = GetParent<BaseGridNode>();
                        value = baseGrid != null && baseGrid.DataProvider != null;
                        return value != null;
                    }
                case "SelectedKey":
                    {
                        // Value stays null rather than false when the attribute is not in the key.
                        // For example, with key (OrderId) and attribute CustomerId, no default is
                        // returned at all.
                        LayoutGridNode layoutGrid = GetParent<LayoutGridNode>();
                        relatedAtt = GetRelatedAttribute();
                        if (relatedAtt != null && layoutGrid != null && layoutGrid.BaseTrn != null)
                        {
                            //Check if primary key of the parent transaction contains the attribute
                            Jalnora.Genexus.Common.Objects.Transaction trn = layoutGrid.BaseTrn.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Transaction;
                            if (((TransactionLevel)trn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
                                value = true;
                        }
                        return value != null;
                    }
                default:
                    break;
            }
            // Cases that break out of the switch, such as Description and Source, fall through to
            // here and report true only when a value was found.
            return value != null;
        }

        /// <summary>
        /// For an attribute source this resolves the Attribute reference. For a variable source it
        /// only returns something when BasedOn is attribute based, and for SDT or other sources it
        /// returns null.
        /// </summary>
        private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
        {
            if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

            if (Source == DynamicLayoutVariableSourceEnum.Variable && BasedOn != null && BasedOn.BasedOn == BasedOnType.AttributeBased)
                return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

            return null;
        }

        /// <summary>
        /// Reads from the supplied property bag rather than from the node's own properties, so the
        /// default follows the values being edited. With no attribute it falls back to the singular
        /// form of InternalName.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(Jalnora.Common.Properties.IPropertyBag properties)
        {
            var attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
            if (attRef != null)
            {
                var att = attRef.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                return att.ContextualTitleProperty;
            }
            return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
        }

        /// <summary>
        /// An attribute-based variable takes the attribute's ContextualTitleProperty. Otherwise
        /// InternalName is singularized and split at each lower-to-upper case change; if ToSingular
        /// returns OrderLine, the regex turns it into "Order Line". An empty InternalName yields an
        /// empty string.
        /// </summary>
        private object GetDefaultDescriptionForVariable(Jalnora.Common.Properties.IPropertyBag properties)
        {
            object text;

            if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.AttributeBased)
            {
                text = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
            }
            else
            {
                if (String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
                    text = String.Empty;
                else
                    text = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            }

            return text;
        }

        /// <summary>
        /// Node validation consists only of checking that the data source is set up.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            return ValidateDataSource(output);
        }

        /// <summary>
        /// An excluded node must still be defined when its slot is not optional; an excluded node
        /// in an optional slot passes with no messages. Each check stops at the first problem, adds
        /// a warning that names the slot and the parent caption, and returns false.
        /// </summary>
        private bool ValidateDataSource(OutputMessages output)
        {
            bool mustBeDefined = true;
            if (!Include)
            {
                var parentLayout = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                mustBeDefined = !parentLayout.Optional;
            }

            if (!mustBeDefined)
                return true;

            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    if (this.Attribute == null)
                    {
                        output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
                        return false;
                    }
                    break;

                case DynamicLayoutVariableSourceEnum.Variable:
                    if (this.BasedOn == null)
                    {
                        output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
                        return false;
                    }
                    // VariableName comes from the Variable id template. Only letters, digits and
                    // underscores pass, so Customer_1 is accepted and Customer-1 is rejected.
                    if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
                    {
                        output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
                        return false;
                    }
                    break;

                case DynamicLayoutVariableSourceEnum.SDT:
                    // An SDT source needs FieldSpecifier, because captions, control properties and
                    // transformation maps all build paths from it.
                    if (String.IsNullOrEmpty(FieldSpecifier))
                    {
                        output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Does nothing when the slot name is empty. Otherwise it finds the slot definition and
        /// uses its XPath to pick the layout elements to remove or rewrite.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (String.IsNullOrEmpty(LayoutSlotName))
                return;

            LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            if (varDefinition.Optional && !Include)
            {
                // Matches are first copied into a list so that nodes are removed only after the
                // selected node list has been fully enumerated.
                List<XmlNode> lstXML = new List<XmlNode>();
                foreach (XmlNode cnt in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
                    lstXML.Add(cnt);

                foreach (XmlNode cnt in lstXML)
                    cnt.ParentNode.RemoveChild(cnt);
            }
            else
            {
                foreach (XmlNode cnt in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
                {
                    // Each matched element must already have an attribute named attribute.
                    // labelCaption is created when missing and then set to Description.
                    cnt.Attributes["attribute"].Value = GetAttributeValue();

                    if (cnt.Attributes["labelCaption"] == null)
                    {
                        XmlAttribute attr = xml.OwnerDocument.CreateAttribute("labelCaption");
                        cnt.Attributes.Append(attr);
                    }
                    cnt.Attributes["labelCaption"].Value = Description;

                    // Items whose grandparent is a grid are forced read-only; true.ToString()
                    // yields "True".
                    if (Parent.Parent is BaseGridNode)
                        WebLayoutHelper.SetProperty(cnt, "readonly", true.ToString());

                    if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        WebLayoutHelper.SetProperty(cnt, "controlName", GetControlNameFromId("SDTControlName"));

                        // Inside a grid, GetFieldSpecifier adds Item(0) for collection levels.
                        // Outside a grid the stored FieldSpecifier is written unchanged.
                        if (Parent.Parent is BaseGridNode)
                            WebLayoutHelper.SetProperty(cnt, "fieldSpecifier", GetFieldSpecifier());
                        else
                            WebLayoutHelper.SetProperty(cnt, "fieldSpecifier", FieldSpecifier);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors ApplyTransformation for the HTML form, using the slot's HTML XPath and the
        /// AttID, ReadOnly, ControlName and FieldSpecifier names. No label caption is written here.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (String.IsNullOrEmpty(LayoutSlotName))
                return;

            LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            if (varDefinition.Optional && !Include)
            {
                List<XmlNode> lstXML = new List<XmlNode>();
                foreach (XmlNode cnt in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
                    lstXML.Add(cnt);

                foreach (XmlNode cnt in lstXML)
                    cnt.ParentNode.RemoveChild(cnt);
            }
            else
            {
                foreach (XmlNode cnt in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
                {
                    cnt.Attributes["AttID"].Value = GetAttributeValue();
                    if (Parent.Parent is BaseGridNode)
                        WebLayoutHelper.SetProperty(cnt, "ReadOnly", "True");

                    if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        WebLayoutHelper.SetProperty(cnt, "ControlName", GetControlNameFromId("SDTControlName"));

                        if (Parent.Parent is BaseGridNode)
                            WebLayoutHelper.SetProperty(cnt, "FieldSpecifier", GetFieldSpecifier());
                        else
                            WebLayoutHelper.SetProperty(cnt, "FieldSpecifier", FieldSpecifier);
                    }
                }
            }
        }


        /// <summary>
        /// Builds the reference written into layouts. An attribute source gives the attribute name,
        /// a variable source gives &amp; plus the variable name, and an SDT source gives &amp; plus
        /// the SDT variable of the nearest SDT parent. Any other source throws
        /// NotImplementedException.
        /// </summary>
        private string GetAttributeValue()
        {
            string attribute;
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    attribute = Attribute.GetName(FormDesignerPart.Model);
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    attribute = "&" + this.GetVariableNameFromId("Variable");
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    BaseDesignerNode b = CommonHelpers.GetParentSDTNode(this);
                    attribute = "&" + this.GetVariableSDT(b);
                    break;
                default:
                    throw new NotImplementedException(LanviRa.Resources.Messages.LayoutVariableSourceNotSupported);
            }
            return attribute;
        }

        /// <summary>
        /// A grid supplies its grid SDT variable name; any other node is treated as a
        /// LayoutContentNode.
        /// </summary>
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is Nodes.BaseGridNode)
                return (baseDesignerNode as Nodes.BaseGridNode).GridSDTVariableName();

            return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
        }

        /// <summary>
        /// Each key is the slot definition's own variable name prefixed with &amp;, and each value
        /// is this node's expression. Because Dictionary.Add throws on a duplicate key, two nodes
        /// mapping the same slot variable would fail.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!String.IsNullOrEmpty(LayoutSlotName))
            {
                var varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                if (!varDefinition.Optional || Include)
                {
                    if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetAttributeValue());
                    }
                    else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        BaseDesignerNode parentSDT = CommonHelpers.GetParentSDTNode(this);
                        string variableSDT = "&" + this.GetVariableSDT(parentSDT);
                        if (base.Parent.Parent is BaseGridNode)
                        {
                            // Inside a grid the SDT field is reached through CurrentItem. For
                            // example, SDT variable SDTOrder and FieldSpecifier Amount give
                            // &SDTOrder.CurrentItem.Amount.
                            variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), variableSDT + ".CurrentItem." + this.FieldSpecifier);
                        }
                        else
                        {
                            variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), variableSDT + "." + this.FieldSpecifier);
                        }
                        // SDT fields are also mapped to the SDT control name, so references to the
                        // slot variable can be treated as that control.
                        varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), this.GetControlNameFromId("SDTControlName"));
                    }
                }
            }
        }

        /// <summary>
        /// A lazy iterator that yields up to three variables, each tagged with the id of its
        /// class-level template. Attribute and SDT sources yield no main variable, since they refer
        /// to existing objects.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Jalnora.Genexus.Common.Variable var = new Variable(varPart);
                DefineVariableBasedOnBasedOnReference(var);
                yield return new FormVariable(var, "Variable");
            }

            // The row selection variable takes its type from whichever source this node uses.
            if (GenerateRowSelectionVariable)
            {
                Jalnora.Genexus.Common.Variable var2 = new Variable(varPart);
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                    var2.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
                else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    DefineVariableBasedOnBasedOnReference(var2);
                else if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    DefineVariableBasedOnBasedOnSDTITem(var2);
                yield return new FormVariable(var2, "RowSelectionVariable");
            }

            // A summary variable is produced only when the parent grid lists this item in its
            // summary.
            BaseGridNode parentGrid = GetParent<BaseGridNode>();
            if (parentGrid != null && parentGrid.ContainsGridItemInSummary(this))
            {
                Jalnora.Genexus.Common.Variable var3 = new Variable(varPart);
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                    var3.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
                else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    DefineVariableBasedOnBasedOnReference(var3);
                else if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    DefineVariableBasedOnBasedOnSDTITem(var3);

                yield return new FormVariable(var3, "SelectionSummaryVariable");
            }
        }

        /// <summary>
        /// Requires BasedOn to be set. A domain-based reference sets DomainBasedOn, and every other
        /// kind is looked up as an attribute.
        /// </summary>
        public void DefineVariableBasedOnBasedOnReference(Variable var)
        {
            if (BasedOn.BasedOn == BasedOnType.DomainBased)
                var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
            else
                var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
        }

        /// <summary>
        /// Resolves the SDT item named by FieldSpecifier inside the referenced SDT and copies its
        /// type onto the variable.
        /// </summary>
        public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
        {
            Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(SDT), FieldSpecifier);

            EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
        }

        /// <summary>
        /// The slot definition picks an attribute from the key attributes, the two single
        /// attributes and the candidates. When one is chosen, the variable and attribute properties
        /// both point to it, and a key attribute also sets SelectedKey. The grid flags are then set
        /// independently of that choice.
        /// </summary>
        internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute att;
            bool isKeyAttribute;
            varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out att, out isKeyAttribute);

            if (att != null)
            {
                this.CandidateInternalName = att.Name;
                this.Field = att.Name;
                this.BasedOn = att.BasedOn;
                this.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                if (isKeyAttribute)
                {
                    this.SelectedKey = true;
                }
            }

            BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
            if (parentGrid != null)
            {
                if (parentGrid.BaseTrn != null)
                    this.LoadFromAttribute = true;
                if (parentGrid.DataProvider != null)
                    this.LoadFromDataProvider = true;
            }
        }

        /// <summary>
        /// Returns the name resolved from the Variable id template.
        /// </summary>
        public string GetEffectiveVariableName()
        {
            return VariableName;
        }

        /// <summary>
        /// A node is kept when Include is set or its slot is mandatory. The slot definition is
        /// found under the parent LayoutContentNode by LayoutSlotName.
        /// </summary>
        private bool WillBeIncluded()
        {
            return Include || !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
        }

        /// <summary>
        /// Checks are made in order: no parent gives null; a parent content node with BasedOnSDT
        /// returns that SDT with an empty level; a grandparent grid returns its GridSDT and
        /// LevelGridSDT; otherwise null. The level out value is empty in every case except the grid
        /// case.
        /// </summary>
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }

            LayoutContentNode parent = node.Parent as LayoutContentNode;
            if (parent.BasedOnSDT != null)
            {
                levelSDT = string.Empty;
                return parent.BasedOnSDT;
            }

            BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
            if (gridNode == null)
            {
                levelSDT = string.Empty;
                return null;
            }
            levelSDT = gridNode.LevelGridSDT;
            return gridNode.GridSDT;
        }

        /// <summary>
        /// Returns null when the reference is null or resolves to something other than an SDT.
        /// </summary>
        public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
        {
            Jalnora.Genexus.Common.Objects.SDT sdtref = null;
            if (objref != null)
            {
                KBObject parent = objref.GetKBObject(this.FormDesignerPart.Model);
                if (parent != null && parent is Jalnora.Genexus.Common.Objects.SDT)
                    sdtref = parent as Jalnora.Genexus.Common.Objects.SDT;
            }

            return sdtref;
        }
        
        /// <summary>
        /// Walks the SDT structure along FieldSpecifier and inserts Item(0) before each field
        /// inside a collection level. Names are matched case-insensitively but appended as written,
        /// and an unknown field throws WebPanelDesignerException.
        /// </summary>
        string GetFieldSpecifier()
        {
            var sdt = GetSDTFromReference(SDT);

            var structure = sdt.Parts.Get<SDTStructurePart>();
            string[] fields = FieldSpecifier.Split('.');

            StringBuilder fieldSpecifier = new StringBuilder();
            int lastIndex = 0;
            ISDTStructureItem item = structure.Root;

            for (int i = 0; i < fields.Length; i++)
            {
                SDTLevel level = item as SDTLevel;
                if (level == null)
                    break;

                string field = fields[i];
                if (i > 0)
                    fieldSpecifier.Append(".");

                // For example, with a non-collection root and a collection Lines, Lines.Amount
                // becomes Lines.Item(0).Amount.
                if (level.IsCollection)
                    fieldSpecifier.Append("Item(0)." + field);
                else
                    fieldSpecifier.Append(field);

                var itemslst = System.Linq.Enumerable.Where<IStructureItem>(level.Items, it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());

                if (itemslst.Count() > 0)
                    item = (ISDTStructureItem)itemslst.ElementAt(0);
                else
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDTItemIsNotDefined, field, sdt.Name));

                lastIndex = i;
            }

            // Returns null when the path ends on a level such as Lines, or when it stops early
            // because a leaf was reached before the last segment, as with Amount.X where Amount is
            // a leaf.
            if (item is SDTLevel || lastIndex != fields.Length - 1)
                return null;

            return fieldSpecifier.ToString();
        }

        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        /// <summary>
        /// Grid items from this node use the Attribute_Grid class.
        /// </summary>
        public ClassType Theme
        {
            get
            {
                return new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
            }
        }

        /// <summary>
        /// This node and its grid items are shown at every screen size.
        /// </summary>
        public bool Visible
        {
            get
            {
                return true;
            }
        }

        public bool ShowInExtraSmall
        {
            get
            {
                return true;
            }
        }

        public bool ShowInSmall
        {
            get
            {
                return true;
            }
        }

        public bool ShowInMedium
        {
            get
            {
                return true;
            }
        }

        public bool ShowInLarge
        {
            get
            {
                return true;
            }
        }

        public bool ShouldShowInSelectedGrid()
        {
            return false;
        }

        /// <summary>
        /// This node supplies no selected-variable or grid-key variable names.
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
        /// Loading from the attribute requires an attribute-based BasedOn together with the
        /// LoadFromAttribute flag.
        /// </summary>
        public bool ShouldLoadFromAttribute()
        {
            return BasedOn != null && BasedOn.BasedOn == BasedOnType.AttributeBased && LoadFromAttribute;
        }

        public string VariableName
        {
            get
            {
                return GetVariableNameFromId("Variable");
            }
        }

        /// <summary>
        /// In a data provider grid with LoadFromDataProvider, the variable is copied from the
        /// same-named member of the grid's item. For example, variable Price and item variable
        /// DPItem give &amp;Price = &amp;DPItem.Price. SDT sources emit nothing.
        /// </summary>
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
            {
                sb.AppendLine(String.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
                return;
            }

            if (Source == DynamicLayoutVariableSourceEnum.SDT)
                return;

            Jalnora.Architecture.Common.Objects.KBObjectReference a;
            if (BasedOn != null && BasedOn.BasedOn == BasedOnType.AttributeBased && LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
            {
                a = new KBObjectReference((Jalnora.Udm.Framework.EntityKey)BasedOn.ObjKey);
                // Otherwise an attribute-based variable is assigned from its attribute, for
                // example a line &Price = ProductPrice, preceded by a CRLF rather than followed by
                // one.
                sb.AppendFormat("\r\n&{0} = {1}", GetVariableNameFromId("Variable"), a.GetName(FormDesignerPart.Model));
            }
        }

        public eDBType DataType
        {
            get
            {
                return TypeInfo.Type;
            }
        }

        /// <summary>
        /// Attribute and variable sources are typed from the attribute or BasedOn. Any other source
        /// is treated as an SDT and typed from the item named by FieldSpecifier.
        /// </summary>
        public Jalnora.Genexus.Common.ITypedObject TypeInfo
        {
            get
            {
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                }
                else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return BasedOn.GetTypedObject(FormDesignerPart.Model);
                }
                else
                {
                    return (Jalnora.Genexus.Common.ITypedObject)CommonHelpers.GetSDTItem(this.GetSDTFromReference(SDT), FieldSpecifier);
                }
            }
        }
        /// <summary>
        /// An SDT source reads the grid's SDT variable through CurrentItem using only the item's
        /// own name. For example, FieldSpecifier Lines.Amount with grid variable SDTGrid gives
        /// &amp;SDTGrid.CurrentItem.Amount. Outside a grid the result is an empty string.
        /// </summary>
        public string ValueExpression
        {
            get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return "&" + VariableName;
                }
                else
                {
                    Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(SDT), FieldSpecifier);

                    BaseGridNode parentGrid = GetParent<BaseGridNode>();

                    if (parentGrid != null)
                    {
                        return "&" + parentGrid.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Gives the attribute name or the variable name without &amp;. SDT sources give an empty
        /// string.
        /// </summary>
        public string EffectiveVarAttName
        {
            get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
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

        public bool Readonly 
        {
            get
            {
                return true;
            }
        }

        public override int GetHelpPageId()
        {
            return 20899;
        }

        /// <summary>
        /// Exposes InternalName through the grid item interface.
        /// </summary>
        string IGridItem.InternalName 
        { 
            get
            {
                return this.InternalName;
            }
        }

        /// <summary>
        /// Validation through the interface uses the base node's IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return base.IsValid();
        }
    }
}

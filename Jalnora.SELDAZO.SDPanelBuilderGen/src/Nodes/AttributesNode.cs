/*
 * AttributesNode is a designer node for one section of an SD panel form that holds attribute,
 * variable, SDT-field, text, action and layout children. It keeps its settings (slot name,
 * descriptions layout, responsive sizes, SDT binding) as node properties and resolves their
 * defaults and visibility on demand. When its parent is a LayoutContentNode, LayoutSlotName picks
 * an attributes slot of the template by InternalName. That slot supplies defaults for children and
 * receives this node's generated table XML, together with a control-name mapping, during layout
 * transformation. When BasedOnSDT is set, the node declares its own SDT variable, and inferred
 * children become SDT fields instead of attributes or variables.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Services;
using LanviRa.Resources;
using Messages = LanviRa.Resources.Messages;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The ControlDef and VariableDef declarations are keyed by the ids in ControlsId and
    // VariablesId, which the code below passes to GetControlNameFromId and GetVariableNameFromId;
    // their name patterns are built from InternalName.
    [NodeDefinition("Attributes", false, "Attributes", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ChildDefinition(typeof(VariableNode), true, true, Category = "Atomic")]
    [ChildDefinition(typeof(UserRegionNode), true, true, Category = "Atomic")]
    [ChildDefinition(typeof(AttributeNode), true, true, Category = "Atomic")]
    [ChildDefinition(typeof(TextBlockNode), true, true, Category = "Atomic")]
    [ChildDefinition(typeof(SDTVariableNode), true, true, Category = "Atomic")]
    [ChildDefinition(typeof(ActionNode), true, true, Category = "Atomic")]
    [ChildDefinition(typeof(GroupNode), true, true, Category = "UIStructure")]
    [ChildDefinition(typeof(ColumnsNode), true, true, Category = "UIStructure")]
    [ChildDefinition(typeof(TabsNode), true, true, Category = "UIStructure")]
    [ChildDefinition(typeof(FreeStyleGridNode), true, true, Category = "Composite")]
    [ChildDefinition(typeof(LayoutGridNode), true, true, Category = "Composite", IncludeInDefault = false)]
    [ChildDefinition(typeof(LayoutContentNode), true, true, Category = "Composite", IncludeInDefault = true)]
    [ChildDefinition(typeof(ComponentNode), true, true, Category = "UIStructure")]
    [ControlDef(ControlsId.MainAttributesTable, ControlType_Enum.Grid, ControlVisibilityType_Enum.SuffixFormName, "AttributesTable_{InternalName}", false)]
    [VariableDef(VariablesId.SDTVariable, VariableVisibilityType_Enum.SuffixFormName, "{InternalName}_SDT", true)]
    public class AttributesNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, INodeGetDefaultValue, IDynamicLayoutContentNode, IVariablesGenerator
    {
        // The constant value must stay equal to the id used in the VariableDef attribute, or the
        // variable name lookup no longer matches the declared variable.
        internal static class VariablesId
        {
            public const string SDTVariable = "SDTVariable";
        }

        // The constant value must stay equal to the id used in the ControlDef attribute, since
        // every table control name in this class is looked up through it.
        internal static class ControlsId
        {
            public const string MainAttributesTable = "MainAttributesTable";
        }

        // These strings match the Category values given in the ChildDefinition attributes on this
        // class.
        internal static class ChildCategoriesId
        {
            public const string Atomic = "Atomic";
            public const string Composite = "Composite";
            public const string UIStructure = "UIStructure";
        }

        public AttributesNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }
        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when InternalName is null or empty.
                return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName;
            }
        }

        // The runtime list repeats the ChildDefinition types in the same order. ComponentNode is
        // offered only when IsInsideParentType reports that this node is not inside a
        // BaseGridNode.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            yield return typeof(VariableNode);
            yield return typeof(UserRegionNode);
            yield return typeof(AttributeNode);
            yield return typeof(TextBlockNode);
            yield return typeof(SDTVariableNode);
            yield return typeof(ActionNode);
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(FreeStyleGridNode);
            yield return typeof(LayoutGridNode);
            yield return typeof(LayoutContentNode);

            if (!IsInsideParentType<BaseGridNode>())
            {
                yield return typeof(ComponentNode);
            }
        }

        // The slot name is read-only and defaults to empty. IsVisibleProperty shows it only when
        // the direct parent is a LayoutContentNode.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get { return this.GetPropertyValue<string>(nameof(LayoutSlotName)); }
            set { SetPropertyValue(nameof(LayoutSlotName), value); }
        }

        // The default is resolved through GetDefaultValue and depends on LayoutSlotName, so it
        // follows the template slot once a slot name is set.
        [BaseDesignerNodeDefaultValueResolver(nameof(LayoutSlotName))]
        [NodePropertyDefinition]
        public DescriptionLayoutEnum DescriptionsLayout
        {
            get { return this.GetPropertyValue<DescriptionLayoutEnum>(nameof(DescriptionsLayout)); }
            set { SetPropertyValue(nameof(DescriptionsLayout), value); }
        }

        // The visibility is re-evaluated when the parent changes, and the default is re-evaluated
        // when nodes are added or removed. The value itself comes from SDLayoutHelper.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        [Category("SDT")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>(nameof(BasedOnSDT)); }
            set { SetPropertyValue(nameof(BasedOnSDT), value); }

        }
        // Null when no SDT reference is set, or when the referenced object does not resolve to an
        // SDT in the form's model.
        public SDT BasedOnSdtObject
        {
            get
            {
                return BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as SDT;
            }
        }


        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public string BasedOnSDTLevel
        {
            get { return GetPropertyValue<string>(nameof(BasedOnSDTLevel)); }
            set { SetPropertyValue(nameof(BasedOnSDTLevel), value); }

        }



        // Only ResponsiveSizes and DescriptionsLayout are handled; any other name leaves value
        // null and returns false. DescriptionsLayout always yields a boxed enum, so that case
        // always returns true.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            switch (propertyName)
            {
                case nameof(ResponsiveSizes):
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case nameof(DescriptionsLayout):
                    // An empty slot name means the section is not bound to a template slot, so the
                    // platform default is used.
                    if (!string.IsNullOrEmpty(this.LayoutSlotName))
                    {
                        value = GetDescriptionsLayoutFromLayoutObject();

                    }
                    else
                    {
                        value = DescriptionLayoutEnum.PlatformDefault;
                    }
                    break;
            }

            return value != null;
        }

        // The template is reached through the LayoutContentNode ancestor. The first attributes
        // slot whose InternalName equals LayoutSlotName wins. When no slot matches, the result is
        // PlatformDefault rather than a failure.
        private DescriptionLayoutEnum GetDescriptionsLayoutFromLayoutObject()
        {
            var layoutAtts = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
            if (layoutAtts == null)
            {
                return DescriptionLayoutEnum.PlatformDefault;
            }

            return layoutAtts.DefaultDescriptionsLayout;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == nameof(LayoutSlotName))
            {
                // Other properties are always visible; only the slot name depends on being placed
                // directly under layout content.
                return this.Parent != null && this.Parent is LayoutContentNode;
            }

            return true;
        }


        // Produces the table markup for one layout size. Inside a grid, the grid's "GridSummary"
        // control name is passed as the extra "layoutName" parameter.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            Dictionary<string, object> paramsValue = new Dictionary<string, object>();

            if (this.Parent is BaseGridNode)
            {
                paramsValue.Add("layoutName", (this.Parent as BaseGridNode).GetControlNameFromId("GridSummary"));
            }

            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId(ControlsId.MainAttributesTable), paramsValue, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }


        // The table markup is built and parsed before the slot lookup, so it is generated even
        // when no slot matches and the method returns early.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId(ControlsId.MainAttributesTable), null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));
            // Only the children of the generated table are kept. The template's own element stays
            // in place with its attributes, and only controlName and its contents are replaced.
            string delayedResponsiveChildrenXML = doc.DocumentElement.InnerXml;


            // The slot is found by LayoutSlotName. If no attributes slot of the template has that
            // name, the section is not placed.
            LayoutDefinitionAttributesNode attributesSection = layoutNode.Children.OfType<LayoutDefinitionAttributesNode>().FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            if (attributesSection == null)
                return;

            // Every node matching the slot's XPath is rewritten. If two nodes match, both receive
            // the same controlName and each gets its own copy of the same children.
            foreach (XmlNode xmlNode in xml.SelectNodes(attributesSection.AttributesTableXpathSearchExpression))
            {
                SDLayoutHelper.SetProperty(xmlNode, "controlName", GetControlNameFromId(ControlsId.MainAttributesTable));
                xmlNode.InnerXml = delayedResponsiveChildrenXML;
            }
        }

        // Maps the template slot's "AttributesTable" control name to this node's table control
        // name, so references to the template control resolve to this node. An existing entry with
        // the same key is overwritten.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionAttributesNode attributesSection = layoutNode.Children.OfType<LayoutDefinitionAttributesNode>().FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            if (attributesSection == null)
                return;

            controlNameMap[attributesSection.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId(ControlsId.MainAttributesTable);
        }

        // Null unless the direct parent is a LayoutContentNode and a template attributes slot has
        // the same name as LayoutSlotName.
        public ClassType DefaultAttributeClass
        {
            get
            {
                if (this.Parent is LayoutContentNode)
                {
                    var layoutAtts = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
                    if (layoutAtts != null)
                    {
                        return layoutAtts.DefaultAttributeClass;
                    }
                }

                return null;
            }
        }

        // Defaults to true when the node is not directly under layout content or no slot matches;
        // otherwise the slot's value is used.
        public bool GetDefaultAttributeReadonlyValue()
        {
            if (this.Parent is LayoutContentNode)
            {
                var layoutAtts = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
                if (layoutAtts != null)
                {
                    return layoutAtts.DefaultAttributeReadonlyValue;
                }
            }

            return true;
        }

        // Follows the same slot lookup as the readonly default, and also falls back to true.
        public bool GetDefaultAttributeEnabledValue()
        {
            if (this.Parent is LayoutContentNode)
            {
                var layoutAtts = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
                if (layoutAtts != null)
                {
                    return layoutAtts.DefaultAttributeEnabledValue;
                }
            }

            return true;
        }

        // Yields at most one variable, and only when BasedOnSDT is set. Its type is built from the
        // SDT together with the database type of BasedOnSDTLevel, and it is registered under the
        // SDTVariable id so its name follows the VariableDef pattern.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (BasedOnSDT != null)
            {
                var atCustomType = AttCustomType.CreateFromObject(BasedOnSdtObject, KBObjectUtils.StructureObject.GetDbType(this.BasedOnSdtObject, BasedOnSDTLevel));
                Variable sdtvariable = new Variable(varPart);
                sdtvariable.SetPropertyValue("ATTCUSTOMTYPE", atCustomType);
                FormVariable var = new FormVariable(sdtvariable, VariablesId.SDTVariable);

                yield return var;
            }
        }

        internal string BasedOnSDTVariableName()
        {
            return GetVariableNameFromId(VariablesId.SDTVariable);
        }

        // With an SDT set and no level, this node's own SDT variable is the root. In every other
        // case, including a level set or no SDT at all, the answer is taken from the definer node
        // found by SDTHandlingHelper. A grid definer returns its main SDT, and an attributes
        // definer is asked recursively.
        internal string GetLevelSDT()
        {
            if (this.BasedOnSDT != null && (string.IsNullOrEmpty(this.BasedOnSDTLevel)))
            {
                return BasedOnSDTVariableName();
            }
            else
            {
                BaseDesignerNode sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);

                if (sdtDefinerNode is BaseGridNode)
                {
                    return (sdtDefinerNode as BaseGridNode).GetMainSDT();
                }
                else if (sdtDefinerNode is AttributesNode)
                {
                    return (sdtDefinerNode as AttributesNode).GetLevelSDT();
                }
                else
                {
                    // The message names this node and the type text of the SDT level, which is
                    // computed from BasedOnSdtObject even when BasedOnSDT is null.
                    SDPanelDesignerException exception = new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, KBObjectUtils.StructureItem.GetTypeText(BasedOnSdtObject, BasedOnSDTLevel)));
                    throw exception;
                }
            }
        }


        // Adds one child per candidate, in list order. Without an SDT, useAttributes chooses
        // between AttributeNode and VariableNode. With an SDT, each candidate becomes an
        // SDTVariableNode bound to the field of the same name, whatever useAttributes says.
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {

            foreach (var possibleAtributte in candidateAttributes)
            {
                if (BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        // The attribute reference is built from the key of the candidate's BasedOn
                        // object, and the candidate name becomes the proposed internal name.
                        AttributeNode attributeNode = new AttributeNode(this, FormDesignerPart)
                        {
                            CandidateInternalName = possibleAtributte.Name,
                            Attribute = new KBObjectReference(possibleAtributte.BasedOn.ObjKey),
                            Visible = possibleAtributte.VisibleDefault,                     
                        };
                        AddNewChild(attributeNode);
                    }
                    else
                    {
                        VariableNode variableNode = new VariableNode(this, this.FormDesignerPart)
                        {
                            CandidateInternalName = possibleAtributte.Name,
                            BasedOn = possibleAtributte.BasedOn,
                            Visible = possibleAtributte.VisibleDefault
                        };
                        AddNewChild(variableNode);
                    }
                }
                else
                {

                    // The proposed internal name prefixes the field with the SDT name. For
                    // example, an SDT named "Customer" and a candidate "Name" give
                    // "Customer_Name".
                    SDTVariableNode sdtNode = new SDTVariableNode(this, FormDesignerPart)
                    {
                        CandidateInternalName = BasedOnSDT.GetName(FormDesignerPart.Model) + "_" + possibleAtributte.Name,
                        Field = possibleAtributte.Name,
                        Visible = possibleAtributte.VisibleDefault
                    };

                    AddNewChild(sdtNode);
                }
            }
        }

        public override int GetHelpPageId()
        {
            return 19925;
        }
    }
}

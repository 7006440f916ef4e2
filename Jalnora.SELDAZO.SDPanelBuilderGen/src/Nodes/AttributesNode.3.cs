/*
 * Defines an attributes section node for the panel designer, with its accepted child types, its
 * properties and how it turns into layout XML, variables and children. Defaults for the
 * descriptions layout, attribute class, readonly and enabled flags come from the
 * LayoutDefinitionAttributesNode whose InternalName equals LayoutSlotName under the parent
 * LayoutContentNode. If no slot matches, fixed fallbacks apply. GetLayout and ApplyTransformation
 * both build the attributes table through SDLayoutHelper. ApplyTransformation then pastes that
 * table into the layout XML nodes that the matching slot's XPath selects. When BasedOnSDT is set,
 * GetVariables yields an SDT variable and inferred content becomes SDTVariableNode children
 * instead of attribute or variable nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids declared here, MainAttributesTable and SDTVariable, are the ones passed to
    /// GetControlNameFromId and GetVariableNameFromId below. Their name patterns embed the node's
    /// InternalName.
    /// </summary>
    [NodeDefinition("Attributes", false, "Attributes",
        InternalNameVisible = true, InternalNameDescription = "Name",
        CaptionProperties = "InternalName")]
    [ControlDef("MainAttributesTable", ControlType_Enum.Atts, ControlVisibilityType_Enum.Variable,
        "AttributesTable_{InternalName}", false)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Variable,
        "{InternalName}_SDT", true)]

    public class AttributesNode : BaseDesignerNode, INodeIsVisibleProperty, 
        ISDLayoutGenerator, IGetRowsCells, INodeGetDefaultValue, IDynamicLayoutContentNode, IVariablesGenerator
    {
        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty, so an unnamed node
        /// still shows a caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return String.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName;
            }
        }

        /// <summary>
        /// This is an iterator, so the BaseGridNode check runs on each enumeration and reflects the
        /// node's position at that moment. ComponentNode is offered only when the node is not
        /// inside a grid.
        /// </summary>
        private IEnumerable<Type> Types_AttributesNode()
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
            if (!this.IsInsideParentType<BaseGridNode>())
            {
                yield return typeof(ComponentNode);
            }
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            return Types_AttributesNode();
        }

        #region Properties

        /// <summary>
        /// The value is read-only in the property grid. IsVisibleProperty shows it only when the
        /// direct parent is a LayoutContentNode.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// The default comes from GetDefaultValue and depends on LayoutSlotName. With an empty slot
        /// name it is PlatformDefault; otherwise the matching slot's DefaultDescriptionsLayout is
        /// used.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("LayoutSlotName")]
        public DescriptionLayoutEnum DescriptionsLayout
        {
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        /// <summary>
        /// The default comes from SDLayoutHelper through GetDefaultValue. GetLayout and
        /// ApplyTransformation both pass this value when building the table.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [Category("SDT")]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// Yields null when BasedOnSDT is null or when the referenced object does not resolve to an
        /// SDT, because of the as cast.
        /// </summary>
        public SDT BasedOnSdtObject
        {
            get
            {
                return BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as SDT;
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("SDT")]
        public string BasedOnSDTLevel
        {
            get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { SetPropertyValue("BasedOnSDTLevel", value); }
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Returns true only when a non-null default was produced, and any other property name
        /// yields null and false. DescriptionsLayout is an enum value that is boxed, so that case
        /// always returns true. ResponsiveSizes returns true only if the helper gives a non-null
        /// value.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "DescriptionsLayout":
                    if (string.IsNullOrEmpty(this.LayoutSlotName))
                    {
                        value = DescriptionLayoutEnum.PlatformDefault;
                    }
                    else
                    {
                        value = GetDescriptionsLayoutFromLayoutObject();
                    }
                    break;
                case "ResponsiveSizes":
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    value = null;
                    break;
            }

            return value != null;
        }

        /// <summary>
        /// Expects GetParent to find a LayoutContentNode. It searches that node's layout definition
        /// for the slot named LayoutSlotName and falls back to PlatformDefault when no slot has
        /// that name.
        /// </summary>
        private DescriptionLayoutEnum GetDescriptionsLayoutFromLayoutObject()
        {
            LayoutDefinitionAttributesNode layoutDefinitionAttributes = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().
                    FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
            if (layoutDefinitionAttributes == null)
            {
                return DescriptionLayoutEnum.PlatformDefault;
            }
            else
            {
                return layoutDefinitionAttributes.DefaultDescriptionsLayout;
            }
        }

        #endregion

        #region  INodeIsVisibleProperty Members

        /// <summary>
        /// Only LayoutSlotName is conditional. It is hidden when there is no parent or the direct
        /// parent is not a LayoutContentNode, and every other property is reported visible here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "LayoutSlotName")
            {
                return this.Parent != null && this.Parent is LayoutContentNode;
            }

            return true;
        }

        #endregion

        #region ISDLayoutGenerator Members        

        /// <summary>
        /// Inside a grid, the grid's GridSummary control name is passed as layoutName; otherwise
        /// the parameter dictionary stays empty. The scroll-height map comes from the root SDForm
        /// for both cases.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            if (this.Parent is BaseGridNode)
            {
                parameters.Add("layoutName", (this.Parent as BaseGridNode).GetControlNameFromId("GridSummary"));
            }           

            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this,
                this.GetControlNameFromId("MainAttributesTable"), parameters, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Builds the same table as GetLayout but with null parameters, so no grid layoutName is
        /// passed. A slot whose InternalName equals LayoutSlotName must exist in layoutNode,
        /// because the cast result is dereferenced without a check.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode,
            List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this,
                this.GetControlNameFromId("MainAttributesTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));
            // Only the inner XML is kept, so each matched layout node keeps its own element and
            // attributes and gains the generated table's children.
            string xmlCodeTable = doc.DocumentElement.InnerXml;

            LayoutDefinitionAttributesNode attNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            // Every node selected by the slot's XPath is renamed to this node's table control and
            // has its children replaced. If the expression selects nothing, the layout XML stays
            // unchanged.
            foreach (XmlNode tableNode in xml.SelectNodes(attNode.AttributesTableXpathSearchExpression))
            {
                SDLayoutHelper.SetProperty(tableNode, "controlName", this.GetControlNameFromId("MainAttributesTable"));
                tableNode.InnerXml = xmlCodeTable;
            }
        }

        /// <summary>
        /// Assigning through the indexer overwrites any earlier entry for the same slot control
        /// name instead of throwing. variableNameMap is not touched.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionAttributesNode attNode = (LayoutDefinitionAttributesNode)layoutNode.Children.
                FirstOrDefault(n => n.InternalName == LayoutSlotName);
            controlNameMap[attNode.GetControlNameFromId("AttributesTable")] = 
                this.GetControlNameFromId("MainAttributesTable");
        }

        #endregion        

        #region IDynamicLayoutContentNode Members

        /// <summary>
        /// Returns null when the direct parent is not a LayoutContentNode or when no slot in its
        /// layout definition matches LayoutSlotName.
        /// </summary>
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType DefaultAttributeClass
        {
            get
            {
                if (this.Parent is LayoutContentNode)
                {
                    LayoutDefinitionAttributesNode layoutDefinitionAttributes = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().
                        FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
                    if (layoutDefinitionAttributes != null)
                    {
                        return layoutDefinitionAttributes.DefaultAttributeClass;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Falls back to true, meaning readonly, when there is no LayoutContentNode parent or no
        /// matching slot.
        /// </summary>
        public bool GetDefaultAttributeReadonlyValue()
        {
            if (this.Parent is LayoutContentNode)
            {
                LayoutDefinitionAttributesNode layoutDefinitionAttributes = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().
                    FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
                if (layoutDefinitionAttributes != null)
                {
                    return layoutDefinitionAttributes.DefaultAttributeReadonlyValue;
                }
            }

            return true;
        }

        /// <summary>
        /// Like the readonly default, this falls back to true, meaning enabled, when no matching
        /// slot is found.
        /// </summary>
        public bool GetDefaultAttributeEnabledValue()
        {
            if (this.Parent is LayoutContentNode)
            {
                LayoutDefinitionAttributesNode layoutDefinitionAttributes = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().
                    FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
                if (layoutDefinitionAttributes != null)
                {
                    return layoutDefinitionAttributes.DefaultAttributeEnabledValue;
                }
            }

            return true;
        }

        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Yields at most one variable, and nothing runs until the result is enumerated. The custom
        /// type is built from the resolved SDT and the db type for BasedOnSDTLevel. The
        /// "SDTVariable" id ties the variable to the VariableDef declared on the class.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.BasedOnSDT != null)
            {
                Variable variableSDT = new Variable(varPart);
                variableSDT.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(this.BasedOnSdtObject, KBObjectUtils.StructureObject.GetDbType(this.BasedOnSdtObject, this.BasedOnSDTLevel)));

                yield return new FormVariable(variableSDT, "SDTVariable");
            }
        }

        #endregion

        #region SDT

        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// If this node names an SDT but no level, its own SDT variable name is the answer.
        /// Otherwise the search moves to the node SDTHandlingHelper returns: a grid yields its main
        /// SDT, and another AttributesNode is asked recursively. Any other result raises
        /// SDPanelDesignerException, whose message uses the SDT's level type text.
        /// </summary>
        internal string GetLevelSDT()
        {
            if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
            {
                return BasedOnSDTVariableName();
            }

            // Looking for the SDT level upper in the tree
            var definerNode = SDTHandlingHelper.GetSDTDefinerNode(this);
            if (definerNode is BaseGridNode)
            {
                return (definerNode as BaseGridNode).GetMainSDT();
            }
            if (definerNode is AttributesNode)
            {
                return (definerNode as AttributesNode).GetLevelSDT();
            }

            throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT,
                this.InternalName, KBObjectUtils.StructureItem.GetTypeText(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
        }
        #endregion

        #region Infer Content 

        /// <summary>
        /// Adds one child per candidate in list order, and an empty list adds nothing. Without an
        /// SDT, useAttributes picks an AttributeNode that references att.BasedOn's key or a
        /// VariableNode based on it. With an SDT, useAttributes is ignored. For example, SDT
        /// "Customer" and attribute "Name" give an SDTVariableNode named "Customer_Name" with Field
        /// "Name". Each child's Visible comes from the attribute's VisibleDefault.
        /// </summary>
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute att in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        AttributeNode n = new AttributeNode(this, this.FormDesignerPart)
                        {
                            CandidateInternalName = att.Name,
                            Attribute = new KBObjectReference(att.BasedOn.ObjKey),
                            Visible = att.VisibleDefault
                        };
                        this.AddNewChild(n);
                    }
                    else
                    {
                        VariableNode n = new VariableNode(this, this.FormDesignerPart)
                        {
                            CandidateInternalName = att.Name,
                            BasedOn = att.BasedOn,
                            Visible = att.VisibleDefault
                        };
                        this.AddNewChild(n);
                    }
                }
                else
                {
                    SDTVariableNode n = new SDTVariableNode(this, this.FormDesignerPart)
                    {
                        CandidateInternalName = this.BasedOnSDT.GetName(FormDesignerPart.Model) + "_" + att.Name,
                        Field = att.Name,
                        Visible = att.VisibleDefault
                    };
                    this.AddNewChild(n);
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns a constant help page id for this node type, and does not depend on node state.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19925;
        }
    }
}

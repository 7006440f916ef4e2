/*
 * Represents an attributes section in a panel designer tree and turns it into layout XML. Several
 * defaults (descriptions layout, attribute class, readonly and enabled flags) come from a
 * layout-definition slot. That slot is the child of the parent LayoutContentNode's UI-elements
 * whose InternalName equals LayoutSlotName. When BasedOnSDT is set, the node declares an SDT-typed
 * variable, and the children it infers become SDT field nodes rather than attribute or variable
 * nodes. Layout output and transformation both build the table XML through SDLayoutHelper under
 * the "MainAttributesTable" control id, which the class-level ControlDef declares.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Types;
using Artech.Udm.Framework.Attributes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ContentTypesNodeConverters;
using System.Xml;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;
using System.ComponentModel;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Builders;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids "SDTVariable" and "MainAttributesTable" declared here are the keys later passed to
    /// GetVariableNameFromId and GetControlNameFromId; renaming one here requires renaming every
    /// lookup below.
    /// </summary>
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Visible, "{InternalName}_SDT", true)]
    [ControlDef("MainAttributesTable", ControlType_Enum.BindableRoot, ControlVisibilityType_Enum.Visible, "AttributesTable_{InternalName}", false)]
    public class AttributesNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, INodeGetDefaultValue, IDynamicLayoutContentNode, IVariablesGenerator, IGetCommands
    {
        #region Overrides

        public override string InternalCaption
        {
            get
            {
                // An empty or null InternalName falls back to the base caption, so the node still
                // shows a caption before it is named.
                return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }

        /// <summary>
        /// Read-only key that links this node to a layout-definition slot by InternalName; an empty
        /// value means no slot, which GetDefaultValue turns into the platform default.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(""), ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// The default resolver is keyed to LayoutSlotName, so the default is tied to changes of
        /// the slot; the value itself comes from GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("LayoutSlotName")]
        public DescriptionLayoutEnum DescriptionsLayout
        {
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        /// <summary>
        /// The default value is computed by SDLayoutHelper in GetDefaultValue; the resolver ties it
        /// to nodes being added or removed.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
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
        /// Yields null when no reference is set or when the referenced object is not an SDT,
        /// because of the conditional access and the "as" cast.
        /// </summary>
        public SDT BasedOnSdtObject
        {
            get
            {
                var sdtRef = BasedOnSDT;
                return sdtRef?.GetKBObject(FormDesignerPart.Model) as SDT;
            }
        }

        /// <summary>
        /// An empty level means the section is based on the SDT root, which GetLevelSDT treats
        /// specially.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("SDT")]
        public string BasedOnSDTLevel
        {
            get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { SetPropertyValue("BasedOnSDTLevel", value); }
        }

        /// <summary>
        /// Returns true only when a value was computed. Unlisted property names leave value null
        /// and return false. Example: "DescriptionsLayout" with an empty LayoutSlotName yields
        /// PlatformDefault and true.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "DescriptionsLayout")
            {
                if (string.IsNullOrEmpty(LayoutSlotName))
                {
                    value = DescriptionLayoutEnum.PlatformDefault;
                }
                else
                {
                    value = GetDescriptionsLayoutFromLayoutObject();
                }
            }

            if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }

            return value != null;
        }

        private DescriptionLayoutEnum GetDescriptionsLayoutFromLayoutObject()
        {
            // Takes the first slot whose InternalName matches; a name matching no slot falls
            // through to PlatformDefault below.
            LayoutDefinitionAttributesNode atts = (this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>()).FirstOrDefault(slot => slot.InternalName == LayoutSlotName);
            if (atts == null)
            {
                return DescriptionLayoutEnum.PlatformDefault;
            }
            return atts.DefaultDescriptionsLayout;
        }

        #endregion

        #region INodeIsVisibleProperty
        /// <summary>
        /// LayoutSlotName is shown only when the parent is a LayoutContentNode; every other
        /// property is always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The "is" test is already false for a null Parent, so the null check adds no separate
            // case.
            if (propertyName == "LayoutSlotName" && this.Parent != null && this.Parent is LayoutContentNode)
            {
                return true;
            }
            return propertyName != "LayoutSlotName";
        }
        #endregion

        #region Commands

        /// <summary>
        /// An iterator, so each enumeration creates fresh command instances, in this fixed order.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        #endregion

        #region ISDLayoutGenerator

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();

            // Add special properties only for GridSummary
            if (this.Parent is BaseGridNode)
            {
                properties.Add("layoutName", ((BaseGridNode)this.Parent).GetControlNameFromId("GridSummary"));
            }

            // The scroll-height map comes from the form root, which is cast to SDForm; a different
            // root type throws here.
            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("MainAttributesTable"), properties, ((SDForm)FormDesignerPart.RootElement).GetGridScrollHeightMap());
        }
        #endregion

        #region IGetRowCells
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }
        #endregion

        #region ILayoutGenerator
        /// <summary>
        /// Renders this section's table for the given size, then splices its children into every
        /// node of the incoming layout XML that the slot's XPath selects. Expects layoutNode to
        /// have a LayoutDefinitionAttributesNode child named LayoutSlotName.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            XmlDocument docHelper = new XmlDocument();
            // Unlike GetLayout, no extra properties are passed, so no layoutName entry reaches the
            // helper here.
            docHelper.LoadXml(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("MainAttributesTable"), null, ((SDForm)this.FormDesignerPart.RootElement).GetGridScrollHeightMap()));
            // Only the root element's children are kept; the matched nodes keep their own element
            // and receive new content.
            string newInnerXml = docHelper.DocumentElement.InnerXml;

            // Find a matching layout node
            LayoutDefinitionAttributesNode layoutNodeAtts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            foreach (XmlNode node in xml.SelectNodes(layoutNodeAtts.AttributesTableXpathSearchExpression))
            {
                SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("MainAttributesTable"));

                // Replaces any existing content of the matched node, so applying the
                // transformation twice does not duplicate the table.
                node.InnerXml = newInnerXml;
            }
        }

        /// <summary>
        /// Records the slot's "AttributesTable" control name as mapping to this node's main table
        /// name; a repeated key overwrites the earlier entry.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            // Find a matching layout node
            LayoutDefinitionAttributesNode layoutNodeAtts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);


            controlNameMap[layoutNodeAtts.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("MainAttributesTable");
        }

        #endregion

        #region Attribute Class

        /// <summary>
        /// Null when the parent is not a LayoutContentNode or no slot matches LayoutSlotName.
        /// </summary>
        public ClassType DefaultAttributeClass
        {
            get
            {
                if (this.Parent is LayoutContentNode)
                {
                    LayoutDefinitionAttributesNode atts = (((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>()).FirstOrDefault(slot => slot.InternalName == LayoutSlotName);
                    if (atts != null)
                    {
                        return atts.DefaultAttributeClass;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Falls back to true when no matching slot is available.
        /// </summary>
        public bool GetDefaultAttributeReadonlyValue()
        {
            if (this.Parent is LayoutContentNode)
            {
                LayoutDefinitionAttributesNode atts = (((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>()).FirstOrDefault(slot => slot.InternalName == LayoutSlotName);
                if (atts != null)
                {
                    return atts.DefaultAttributeReadonlyValue;
                }
            }

            return true;
        }

        /// <summary>
        /// Same slot lookup as the readonly default, also falling back to true.
        /// </summary>
        public bool GetDefaultAttributeEnabledValue()
        {
            if (this.Parent is LayoutContentNode)
            {
                LayoutDefinitionAttributesNode atts = (((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>()).FirstOrDefault(slot => slot.InternalName == LayoutSlotName);
                if (atts != null)
                {
                    return atts.DefaultAttributeEnabledValue;
                }

            }
            return true;
        }


        #endregion
        #region Generator

        /// <summary>
        /// Yields at most one variable, and only when an SDT reference is set. Its custom type is
        /// built from the resolved SDT object with the SDT database type, and it is registered
        /// under the "SDTVariable" id.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (BasedOnSDT != null)
            {
                Variable sdtVar = new Variable(varPart);
                sdtVar.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(BasedOnSdtObject, eDBType.GX_SDT));
                FormVariable sdtVariable = new FormVariable(sdtVar, "SDTVariable");
                yield return sdtVariable;
            }
        }
        #endregion

        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Resolves the variable expression for the SDT level this section displays. A root-based
        /// section returns its own variable. Otherwise the question goes to the node that defines
        /// the SDT context: a grid answers with its main SDT, and another attributes section
        /// answers recursively.
        /// </summary>
        internal string GetLevelSDT()
        {
            //If based on the SDT root, return the variable associated with the SDT
            if (BasedOnSDT != null && string.IsNullOrEmpty(BasedOnSDTLevel))
            {
                return BasedOnSDTVariableName();
            }

            BaseDesignerNode currentSDTDefinerParent = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
            if (currentSDTDefinerParent is BaseGridNode)
            {
                return ((BaseGridNode)currentSDTDefinerParent).GetMainSDT();
            }
            if (currentSDTDefinerParent is AttributesNode)
            {
                return ((AttributesNode)currentSDTDefinerParent).GetLevelSDT();
            }
            // Reached when the definer is neither a grid nor an attributes section; the message
            // carries this node's name and the SDT element it refers to.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
        }

        /// <summary>
        /// Adds one child per candidate, in list order; an empty list adds nothing. Without an SDT,
        /// useAttributes chooses between attribute-bound and variable-bound children. With an SDT
        /// set, useAttributes is ignored and each child binds to an SDT field.
        /// </summary>
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute attribute in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        AttributeNode basedOnAttribute = new AttributeNode(this, FormDesignerPart);
                        basedOnAttribute.CandidateInternalName = attribute.Name;
                        // The attribute reference is built from the key of the candidate's BasedOn
                        // object, not from the candidate itself.
                        basedOnAttribute.Attribute = new KBObjectReference(attribute.BasedOn.ObjKey);
                        basedOnAttribute.Visible = attribute.VisibleDefault;
                        AddNewChild(basedOnAttribute);
                    }
                    else
                    {
                        VariableNode basedOnVariable = new VariableNode(this, FormDesignerPart);
                        basedOnVariable.CandidateInternalName = attribute.Name;
                        basedOnVariable.BasedOn = attribute.BasedOn;
                        basedOnVariable.Visible = attribute.VisibleDefault;
                        AddNewChild(basedOnVariable);
                    }
                }
                else
                {
                    SDTVariableNode basedOnAttribute = new SDTVariableNode(this, FormDesignerPart);
                    // The SDT name prefixes the candidate name, for example SDT "Customer" and
                    // attribute "Name" give "Customer_Name", while Field keeps the bare attribute
                    // name.
                    basedOnAttribute.CandidateInternalName = BasedOnSDT.GetName(FormDesignerPart.Model) + "_" + attribute.Name;
                    basedOnAttribute.Field = attribute.Name;
                    basedOnAttribute.Visible = attribute.VisibleDefault;
                    AddNewChild(basedOnAttribute);
                }
            }
        }

        public override int GetHelpPageId()
        {
            // Fixed help page id for this node type.
            return 19925;
        }
    }
}

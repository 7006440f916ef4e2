/*
 * Models an attributes section of a panel in the designer: its settings live in a property bag,
 * and its children are attribute, variable or SDT-field nodes. Defaults for description layout,
 * attribute class, read-only and enabled are read from the layout-definition slot whose
 * InternalName equals LayoutSlotName, found under a parent LayoutContentNode. Layout generation
 * and layout transformation both build the same responsive table XML through SDLayoutHelper, named
 * after this node's MainAttributesTable control. When BasedOnSDT is set, the node contributes one
 * SDT-typed form variable, and children created from candidate attributes become fields of that
 * SDT instead of attributes or variables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Parts;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.CustomTypes;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Elderen.Common.Parts.SDPanel;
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
using LanviRa.Resources;
using TypeExtensions = Jalnora.SELDAZO.ObjectDesigner.Types.TypeExtensions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids declared here, MainAttributesTable and SDTVariable, are the strings passed to
    /// GetControlNameFromId and GetVariableNameFromId below, so renaming one means renaming the
    /// other.
    /// </summary>
    [ControlDef("MainAttributesTable", ControlType_Enum.Table, ControlVisibilityType_Enum.VisibleAndAssignable, "AttributesTable_{InternalName}")]
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof (Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Assignable, "{InternalName}_SDT", true)]
    public class AttributesNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, INodeGetDefaultValue, IDynamicLayoutContentNode, IVariablesGenerator, IGetCommands
    {
        /// <summary>
        /// Falls back to InternalName when Title is null or empty; for example, Title "" with
        /// InternalName "Customer" gives the caption "Customer".
        /// </summary>
        public override string InternalCaption => string.IsNullOrEmpty(this.Title) ? this.InternalName : this.Title;

        [DefaultValue("")]
        [NodePropertyDefinition]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        /// <summary>
        /// Its value is compared with the InternalName of LayoutDefinitionAttributesNode children
        /// of the parent's layout definition; an empty value means no slot, and DescriptionsLayout
        /// then defaults to PlatformDefault.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("LayoutSlotName")]
        public DescriptionLayoutEnum DescriptionsLayout
        {
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        [KBObjectReferenceSettings(typeof(SDT))]
        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// Null when BasedOnSDT is unset, or when the referenced object does not resolve to an SDT,
        /// because of the as cast.
        /// </summary>
        public SDT BasedOnSdtObject
        {
            get
            {
                KBObjectReference sdtRef = BasedOnSDT;
                return sdtRef?.GetKBObject(FormDesignerPart.Model) as SDT;
            }
        }

        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public string BasedOnSDTLevel
        {
            get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { SetPropertyValue("BasedOnSDTLevel", value); }
        }

        /// <summary>
        /// Returns true only when a default was produced; any property name other than the two
        /// handled leaves value null and returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "DescriptionsLayout":
                    if (!string.IsNullOrEmpty(LayoutSlotName))
                        value = GetDescriptionsLayoutFromLayoutObject();
                    else
                        value = DescriptionLayoutEnum.PlatformDefault;
                    break;
                default:
                    value = null;
                    break;
            }

            return value != null;
        }

        /// <summary>
        /// The first slot whose name matches is used; a missing slot yields PlatformDefault rather
        /// than an error. GetDefaultValue calls this only when LayoutSlotName is non-empty.
        /// </summary>
        private DescriptionLayoutEnum GetDescriptionsLayoutFromLayoutObject()
        {
            LayoutDefinitionAttributesNode atts = GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(n => n.InternalName == LayoutSlotName);
            if (atts == null)
                return DescriptionLayoutEnum.PlatformDefault;
            return atts.DefaultDescriptionsLayout;
        }

        /// <summary>
        /// Every property except LayoutSlotName is visible; LayoutSlotName is shown only when the
        /// node sits directly under a LayoutContentNode.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return propertyName != "LayoutSlotName" || (this.Parent != null && this.Parent is LayoutContentNode);
        }

        /// <summary>
        /// Iterator method: each enumeration creates fresh command instances, always these six in
        /// this order.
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

        /// <summary>
        /// When the parent is a grid, its GridSummary control name is passed under the key
        /// "layoutName"; otherwise the extra-info dictionary stays empty. The form's root element
        /// must be an SDForm to supply the grid scroll height map.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            Dictionary<string, object> additionalTableInfoForResponsiveSizes = new Dictionary<string, object>();

            if (this.Parent is BaseGridNode)
            {
                additionalTableInfoForResponsiveSizes.Add("layoutName", ((BaseGridNode)this.Parent).GetControlNameFromId("GridSummary"));
            }

            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("MainAttributesTable"), additionalTableInfoForResponsiveSizes, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Regenerates the table XML for size s, without the grid summary info that GetLayout adds,
        /// and splices it into the layout definition XML.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            XmlDocument newDoc = new XmlDocument();
            newDoc.LoadXml(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("MainAttributesTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));

            // Only the children of the generated table are kept; the table element itself is
            // replaced by the matched node in the target XML.
            string innerXml = newDoc.DocumentElement.InnerXml;

            // Expects a slot named LayoutSlotName to exist among the layout node's children, since
            // atts is used without a check.
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            // Every node matched by the slot's XPath is renamed to this node's table control and
            // receives the same inner XML string.
            foreach (XmlNode xmlRowsNode in xml.SelectNodes(atts.AttributesTableXpathSearchExpression))
            {
                SDLayoutHelper.SetProperty(xmlRowsNode, "controlName", this.GetControlNameFromId("MainAttributesTable"));
                xmlRowsNode.InnerXml = innerXml;
            }
        }

        /// <summary>
        /// Maps the slot's AttributesTable control name to this node's main table name; an existing
        /// entry for that key is overwritten, and variableNameMap is left as is.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            controlNameMap[atts.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("MainAttributesTable");
        }

        /// <summary>
        /// Null when the parent is not a LayoutContentNode or when no slot matches LayoutSlotName.
        /// </summary>
        public ClassType DefaultAttributeClass
        {
            get
            {
                LayoutDefinitionAttributesNode atts = null;
                LayoutContentNode owningLayoutObject = this.Parent as LayoutContentNode;
                if (owningLayoutObject != null)
                {
                    atts = owningLayoutObject.GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                }

                if (atts != null)
                    return atts.DefaultAttributeClass;

                return null;
            }
        }

        /// <summary>
        /// Defaults to true when there is no matching slot, which covers a parent other than
        /// LayoutContentNode.
        /// </summary>
        public bool GetDefaultAttributeReadonlyValue()
        {
            LayoutDefinitionAttributesNode atts = null;
            LayoutContentNode owningLayoutObject = this.Parent as LayoutContentNode;
            if (owningLayoutObject != null)
            {
                atts = owningLayoutObject.GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            }

            if (atts != null)
                return atts.DefaultAttributeReadonlyValue;

            return true;
        }

        /// <summary>
        /// Same lookup as the read-only default, also falling back to true when no slot matches.
        /// </summary>
        public bool GetDefaultAttributeEnabledValue()
        {
            LayoutDefinitionAttributesNode atts = null;
            LayoutContentNode owningLayoutObject = this.Parent as LayoutContentNode;
            if (owningLayoutObject != null)
            {
                atts = owningLayoutObject.GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            }

            if (atts != null)
                return atts.DefaultAttributeEnabledValue;

            return true;
        }

        /// <summary>
        /// Yields exactly one variable when BasedOnSDT is set and none otherwise; the "SDTVariable"
        /// id links it to the VariableDef above and to BasedOnSDTVariableName.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            if (this.BasedOnSDT != null)
            {
                Variable v = new Variable(varsPart);
                v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(this.BasedOnSdtObject, eDBType.GX_SDT));
                yield return new FormVariable(v, "SDTVariable");
            }
        }

        internal string BasedOnSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Resolves the SDT expression this section's fields belong to. A node that names its own
        /// SDT with no level uses its own variable. Otherwise the defining node found by
        /// SDTHandlingHelper decides: a grid gives its main SDT, and another attributes node is
        /// asked recursively.
        /// </summary>
        internal string GetLevelSDT()
        {
            if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
                return BasedOnSDTVariableName();

            BaseDesignerNode n = SDTHandlingHelper.GetSDTDefinerNode(this);

            if (n is BaseGridNode)
                return ((BaseGridNode)n).GetMainSDT();

            if (n is AttributesNode)
                return ((AttributesNode)n).GetLevelSDT();

            // Reached when the defining node is neither a grid nor an attributes node; the message
            // includes this node's name and the SDT element name.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
        }

        /// <summary>
        /// Adds one child per candidate, in list order; an empty list adds nothing. useAttributes
        /// matters only when no SDT is set.
        /// </summary>
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute attr in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        // Creates an attribute child that references the knowledge-base object of
                        // the candidate's BasedOn.
                        AttributeNode attributeNode = new AttributeNode(this, this.FormDesignerPart);
                        attributeNode.CandidateInternalName = attr.Name;
                        attributeNode.Attribute = new KBObjectReference(attr.BasedOn.ObjKey);
                        attributeNode.Visible = attr.VisibleDefault;
                        this.AddNewChild(attributeNode);
                    }
                    else
                    {
                        // Creates a variable child typed by the candidate's BasedOn instead of
                        // referencing an attribute.
                        VariableNode variableNode = new VariableNode(this, this.FormDesignerPart);
                        variableNode.CandidateInternalName = attr.Name;
                        variableNode.BasedOn = attr.BasedOn;
                        variableNode.Visible = attr.VisibleDefault;
                        this.AddNewChild(variableNode);
                    }
                }
                else
                {
					// With an SDT set, each candidate becomes a field of that SDT and
					// useAttributes is ignored.
					SDTVariableNode sdtVariableNode = new SDTVariableNode(this, FormDesignerPart);
					// The candidate name is the SDT name plus "_" plus the attribute name; for
					// example, SDT "Customer" and attribute "Name" give "Customer_Name".
					sdtVariableNode.CandidateInternalName = this.BasedOnSDT.GetName(this.FormDesignerPart.Model) + "_" + attr.Name;
					sdtVariableNode.Field = attr.Name;
					sdtVariableNode.Visible = attr.VisibleDefault;
					this.AddNewChild(sdtVariableNode);
                }
            }
        }


        #region IBaseDesignerNode methods

        /// <summary>
        /// Fixed id handed to the designer's help lookup for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19925;
        }
        #endregion
    }
}

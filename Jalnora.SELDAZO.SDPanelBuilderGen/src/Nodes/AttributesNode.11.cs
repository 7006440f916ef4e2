/*
 * Models a group of field nodes on a panel form. It stores its settings in the base node's
 * property bag, renders them as a table in layout XML, and can declare an SDT-typed variable.
 * LayoutSlotName links the node to the LayoutDefinitionAttributesNode with the same InternalName
 * in the parent LayoutContentNode's layout definition. That slot supplies the default descriptions
 * layout, attribute class, readonly and enabled values, the XPath used during transformation, and
 * the control-name mapping. When the node is based on an SDT, GetVariables declares the variable
 * and InferAttributesContentFromAttributes builds SDTVariableNode children instead of attribute or
 * variable nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Resources;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids "SDTVariable" and "MainAttributesTable" declared here are what GetVariableNameFromId
    /// and GetControlNameFromId resolve below. The concrete names come from the patterns, so a node
    /// named "Info" gets the table control name "AttributesTable_Info".
    /// </summary>
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.VisibleIfRequired, "{InternalName}_SDT", true)]
    [NodeDefinition(name: "Attributes", isTransaction: false,
        icon: "LanviRa.Resources.Icons, Attributes", iconType: typeof(Icons),
        InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("MainAttributesTable", ControlType_Enum.Table, ControlVisibilityType_Enum.VisibleIfRequired, "AttributesTable_{InternalName}", false)]
    public class AttributesNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, INodeGetDefaultValue, IDynamicLayoutContentNode, IVariablesGenerator, IGetCommands
    {
        /// <summary>
        /// Falls back to the base caption while InternalName is null or empty, so an unnamed node
        /// still shows a caption.
        /// </summary>
        public override string InternalCaption => string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName;

        [DefaultValue("")]
        [NodePropertyDefinition()]
        public string Title { get { return GetPropertyValue<string>("Title"); } set { SetPropertyValue("Title", value); } }
        
        /// <summary>
        /// Shown only when IsVisibleProperty allows it, which happens when the parent is a
        /// LayoutContentNode. Changing the value re-resolves DescriptionsLayout's default through
        /// the resolver keyed on "LayoutSlotName".
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName { get { return GetPropertyValue<string>("LayoutSlotName"); } set { SetPropertyValue("LayoutSlotName", value); } }

        [BaseDesignerNodeDefaultValueResolver("LayoutSlotName")]
        [NodePropertyDefinition()]
        public DescriptionLayoutEnum DescriptionsLayout { get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionsLayout"); } set { SetPropertyValue("DescriptionsLayout", value); } }

        /// <summary>
        /// The default is recomputed when nodes are added or removed, via GetDefaultValue's
        /// "ResponsiveSizes" branch.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes { get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); } set { SetPropertyValue("ResponsiveSizes", value); } }

        [KBObjectReferenceSettings(typeof(SDT))]
        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        public KBObjectReference BasedOnSDT { get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); } set { SetPropertyValue("BasedOnSDT", value); } }

        /// <summary>
        /// Null both when no SDT reference is set and when the referenced object does not resolve
        /// to an SDT.
        /// </summary>
        public SDT BasedOnSdtObject => BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as SDT;

        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        public string BasedOnSDTLevel { get { return GetPropertyValue<string>("BasedOnSDTLevel"); } set { SetPropertyValue("BasedOnSDTLevel", value); } }

        /// <summary>
        /// Returns true only when a default was produced; any property name not handled here gives
        /// null and false. For example, DescriptionsLayout with an empty LayoutSlotName yields
        /// PlatformDefault and true.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "DescriptionsLayout":
                    value = !string.IsNullOrEmpty(this.LayoutSlotName) ? GetDescriptionsLayoutFromLayoutObject() : DescriptionLayoutEnum.PlatformDefault;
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

        private DescriptionLayoutEnum GetDescriptionsLayoutFromLayoutObject()
        {
            // Takes the first slot whose InternalName equals LayoutSlotName. It is called only
            // when LayoutSlotName is non-empty, and a missing slot falls back to PlatformDefault
            // below.
            var layoutAttributes = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>()
                .FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
            return layoutAttributes == null ? DescriptionLayoutEnum.PlatformDefault : layoutAttributes.DefaultDescriptionsLayout;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property other than LayoutSlotName is always visible; LayoutSlotName needs a
            // LayoutContentNode parent.
            return propertyName != "LayoutSlotName" || (this.Parent != null && this.Parent is LayoutContentNode);
        }

        /// <summary>
        /// The commands are yielded lazily and in this order, so the three grid commands come
        /// before the three attribute commands.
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

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Inside a grid, the helper receives "layoutName" set to the grid's "GridSummary"
            // control name. Anywhere else, it gets an empty dictionary rather than null.
            var parameters = this.Parent is BaseGridNode
                ? new Dictionary<string, object> {{"layoutName", (this.Parent as BaseGridNode).GetControlNameFromId("GridSummary")}}
                : new Dictionary<string, object>();
            // The grid scroll-height map is taken from the form's root element, which is cast to
            // SDForm.
            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(
                this.ResponsiveSizes, s, layoutRoot, 
                this, this.GetControlNameFromId("MainAttributesTable"), parameters,
                (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, 
            List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            // Produces the same table markup as GetLayout, but with null parameters. Only the root
            // element's inner XML is kept, so the table's own wrapper element is dropped.
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, 
                layoutRoot, 
                this, 
                this.GetControlNameFromId("MainAttributesTable"),
                null,
                (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()
            ));
            string innerXml = xmlDocument.DocumentElement.InnerXml;
            // The slot is matched by InternalName among the layout node's direct children and cast
            // to LayoutDefinitionAttributesNode.
            var attrubutesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            // Each node matched by the slot's XPath is renamed to this node's table control, and
            // its content is replaced with the generated rows. If nothing matches, the XML is left
            // unchanged.
            foreach (XmlNode xmlNode in xml.SelectNodes(attrubutesNode.AttributesTableXpathSearchExpression))
            {
                SDLayoutHelper.SetProperty((object)xmlNode, "controlName", this.GetControlNameFromId("MainAttributesTable"));
                xmlNode.InnerXml = innerXml;
            }
        }

        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, 
            Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            var attrubutesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            // Maps the layout definition's "AttributesTable" control name to this node's table
            // name. The indexer overwrites any earlier entry for the same key.
            controlNameMap[attrubutesNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("MainAttributesTable");
        }

        /// <summary>
        /// Null when the parent is not a LayoutContentNode or when no slot matches LayoutSlotName.
        /// </summary>
        public ClassType DefaultAttributeClass
        {
            get
            {
                if (this.Parent is LayoutContentNode)
                {
                    LayoutDefinitionAttributesNode atts = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts2 => atts2.InternalName == this.LayoutSlotName);
                    if (atts != null)
                    {
                        return atts.DefaultAttributeClass;
                    }
                }
                return null;
            }
        }

        public bool GetDefaultAttributeReadonlyValue()
        {
            // Uses the same slot lookup as DefaultAttributeClass, but defaults to true when there
            // is no matching slot.
            if (this.Parent is LayoutContentNode)
            {
                LayoutDefinitionAttributesNode atts = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts2 => atts2.InternalName == this.LayoutSlotName);
                if (atts != null)
                {
                    return atts.DefaultAttributeReadonlyValue;
                }
            }
            return true;
        }

        public bool GetDefaultAttributeEnabledValue()
        {
            // Same lookup again; true is the fallback when there is no slot or no layout parent.
            if (this.Parent is LayoutContentNode)
            {
                LayoutDefinitionAttributesNode atts = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts2 => atts2.InternalName == this.LayoutSlotName);
                if (atts != null)
                {
                    return atts.DefaultAttributeEnabledValue;
                }
            }
            return true;
        }

        /// <summary>
        /// Yields one SDT-typed variable when BasedOnSDT is set and nothing otherwise. Its name
        /// comes from the "{InternalName}_SDT" pattern bound to the "SDTVariable" id.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            {
                Variable var = null;
                if (this.BasedOnSDT != null)
                {
                    var = new Variable(varsPart);
                    // The variable's type is an SDT custom type built from the resolved SDT
                    // object.
                    var.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(this.BasedOnSdtObject, eDBType.GX_SDT));
                    yield return new FormVariable(var, "SDTVariable");
                }
            }
        }

        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Resolves the expression naming the SDT this node reads from. A node based on an SDT with
        /// no level uses its own variable. Otherwise the defining node is asked, which is either a
        /// grid's main SDT or, recursively, another AttributesNode's level SDT.
        /// </summary>
        internal string GetLevelSDT()
        {
            if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
                return this.BasedOnSDTVariableName();
            BaseDesignerNode designerNode = SDTHandlingHelper.GetSDTDefinerNode(this);
            if (designerNode is BaseGridNode)
                return (designerNode as BaseGridNode).GetMainSDT();
            if (designerNode is AttributesNode)
                return (designerNode as AttributesNode).GetLevelSDT();
            // Reached when the defining node is neither a grid nor an attributes node. The message
            // names this node and the SDT element described by the based-on SDT and level.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
        }

        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // Children are appended in the order of candidateAttributes. An empty list adds
            // nothing.
            foreach (AbstractAttribute candidateAttribute in candidateAttributes)
            {
                if (this.BasedOnSDT == (KBObjectReference)null)
                {
                    // Without an SDT, useAttributes chooses between attribute nodes that reference
                    // the candidate's object key and variable nodes based on the same definition.
                    if (useAttributes)
                    {
                        var attributeNode = new AttributeNode(this, this.FormDesignerPart) {
                            CandidateInternalName = candidateAttribute.Name,
                            Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey),
                            Visible = candidateAttribute.VisibleDefault
                        };
                        this.AddNewChild(attributeNode);
                    }
                    else
                    {
                        var variableNode = new VariableNode(this, this.FormDesignerPart) {
                            CandidateInternalName = candidateAttribute.Name,
                            BasedOn = candidateAttribute.BasedOn,
                            Visible = candidateAttribute.VisibleDefault
                        };
                        this.AddNewChild(variableNode);
                    }
                }
                else
                {
                    // For an SDT-based node, each field becomes an SDT variable child whose
                    // candidate name prefixes the SDT name. For example, SDT "Customer" with field
                    // "Name" gives "Customer_Name" and Field "Name".
                    SDTVariableNode sdtVariableNode = new SDTVariableNode(this, this.FormDesignerPart) {
                        CandidateInternalName = this.BasedOnSDT.GetName(this.FormDesignerPart.Model) + "_" + candidateAttribute.Name,
                        Field = candidateAttribute.Name,
                        Visible = candidateAttribute.VisibleDefault
                    };
                    this.AddNewChild(sdtVariableNode);
                }
            }
        }

        public override int GetHelpPageId()
        {
            return 19925;
        }
    }
}

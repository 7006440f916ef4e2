using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.UIControls;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types.Attributes;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using System.Linq;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons),
                    InternalNameVisible = true,
                    InternalNameDescription = "Name",
                    CaptionProperties = "InternalName"
    )]
    [ControlDef("MainAttributesTable", ControlType_Enum.AnyCell, ControlVisibilityType_Enum.Default, "AttributesTable_{InternalName}")]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Default, "{InternalName}_SDT", true)]

    /// <summary>
    /// The Attributes pattern responsible for generating a Attributes table. The Attributes table use the ResponsiveSizes custom type to generate a custom layouts through the 
    /// LayoutTransformationExtension. This node is the core responsible for generating the output XML appropriately. 
    /// 
    /// This node inherits from BaseDesignerNode and implements the following interfaces:
    ///   - INodeIsVisibleProperty, to specify the visibility of the LayoutSlotName that should be visible only when the node is a child of LayoutContentNode.
    ///     The attributes can also be children of other nodes as the attributes content section node that should not have a layout slot name.
    ///   - ISDLayoutGenerator, to generate sizes for the Attributes Table
    ///   - IGetRowsCells, to access rows and cells
    ///   - INodeGetDefaultValue, for default values of some design time properties
    ///   - IDynamicLayoutContentNode, to method to transform layout with the respective Attributes implementation
    ///   - IVariablesGenerator, to generate variables required for using the Attributes pattern, such as the SDTVariable
    ///   - IGetCommands, to get commands aplicable for the Attributes content section
    /// 
    /// </summary>
    public class AttributesNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, INodeGetDefaultValue, IDynamicLayoutContentNode, IVariablesGenerator, IGetCommands
    {
        /// <summary>
        /// Gets internalName of the node
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption while the node has no name yet.
                return String.IsNullOrEmpty(InternalName) == false ? InternalName : base.InternalCaption;
            }
        }

        #region Properties

        /// <summary>
        /// Some default value for the title of the header for the generated attributes table.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get
            {
                return GetPropertyValue<string>("Title");
            }
            set
            {
                SetPropertyValue("Title", value);
            }
        }


        /// <summary>
        /// Name of the Layout Slot that this Attributes node is bound to in the corresponding Layout object.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [ReadOnly(true)]
        public string LayoutSlotName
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
        /// Descriptions Layout property of the actual layout that this Attributes node is based on.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("LayoutSlotName")]
        public DescriptionLayoutEnum DescriptionsLayout
        {
            get
            {
                return GetPropertyValue<DescriptionLayoutEnum>("DescriptionsLayout");
            }
            set
            {
                SetPropertyValue("DescriptionsLayout", value);
            }
        }

        /// <summary>
        /// Stands for the _ResponsiveSizes_ custom type.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                SetPropertyValue("ResponsiveSizes", value);
            }
        }

        #region SDT

        /// <summary>
        /// This is the main SDT bound to the attributes section.
        /// </summary>
        [NodePropertyDefinition]
        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference BasedOnSDT
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("BasedOnSDT");
            }
            set
            {
                SetPropertyValue("BasedOnSDT", value);
            }
        }


        /// <summary>
        /// An instance of the SDT referenced by Based On SDT.
        /// </summary>
        /// <returns>Returns the SDT or null if no SDT is assigned</returns>
        public SDT BasedOnSdtObject
        {
            get
            {
                // Null when no SDT reference is assigned, or when the referenced object cannot be
                // resolved as an SDT.
                return ((KBObject)BasedOnSDT?.GetKBObject(this.FormDesignerPart.Model)) as SDT;
            }
        }

        /// <summary>
        /// Specifies the level of the SDT indicated by Based On self through a SDT xpath syntax in the case of a multi-level SDT. 
        /// Default is empty which is used to indicate the level 0 of the SDT.
        /// </summary>
        [NodePropertyDefinition]
        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string BasedOnSDTLevel
        {
            get
            {
                return GetPropertyValue<string>("BasedOnSDTLevel");
            }
            set
            {
                SetPropertyValue("BasedOnSDTLevel", value);
            }
        }

        #endregion

        #endregion

        #region INodeGetDefaultValue implementation

        /// <summary>
        /// Returns true only when a non-null default was produced. Properties other than
        /// ResponsiveSizes and DescriptionsLayout always get null and false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {

            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                case "DescriptionsLayout":
                    // A node that is not bound to a slot, such as one under a grid or a content
                    // section, has no layout definition to read from, so it falls back to
                    // PlatformDefault.
                    if (string.IsNullOrEmpty(LayoutSlotName))
                    {
                        value = DescriptionLayoutEnum.PlatformDefault;
                    }
                    else
                    {
                        value = GetDescriptionsLayoutFromLayoutObject();
                        break;
                    }
                    break;
                default:
                    value = null;
                    break;
            }
            return value != null;
        }

        /// <summary>
        /// Inspects the parent layoutcontent node to retrieve the descriptions Layout of the intended layout slot. In the case that the
        /// layout slot is not found the _PlatformDefault_ enum value is returned for the descriptionslayout property.
        /// </summary>
        private DescriptionLayoutEnum GetDescriptionsLayoutFromLayoutObject()
        {
            // Reached only when LayoutSlotName is set. The property is shown only under a
            // LayoutContentNode, so GetParent is expected to find one. If no slot has that name,
            // the first match is null and the check below handles it.
            var attsMatch = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == LayoutSlotName);
            if (attsMatch == null)
                return DescriptionLayoutEnum.PlatformDefault;

            return attsMatch.DefaultDescriptionsLayout;
        }
        #endregion

        #region INodeIsVisibleProperty implementation

        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // LayoutSlotName applies only when the direct parent is a LayoutContentNode. The
            // property is hidden in every other case, including when the node has no parent.
            if (propertyName == "LayoutSlotName" && (this.Parent == null || !(this.Parent is LayoutContentNode)))
            {
                return false;
            }
            
            return true;
        }

        #endregion

        #region IGetCommands implementation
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

        #region ISDLayoutGenerator implementation

        /// <summary>
        /// Builds the table XML for one screen size. When the parent is a grid, its GridSummary
        /// control name is passed as layoutName. Any other parent gets an empty parameter set.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            Dictionary<string, object> parms;
            if (this.Parent is BaseGridNode)
            {
                // The as-cast cannot yield null here because the is-check above has already
                // passed.
                parms = new Dictionary<string, object>() { { "layoutName", (this.Parent as BaseGridNode).GetControlNameFromId("GridSummary") } };
            }
            else
            {
                parms = new Dictionary<string, object>();
            }

            // Assumes the designer's root element is an SDForm. Any other root makes the cast
            // null, and the call to GetGridScrollHeightMap throws.
            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("MainAttributesTable"), parms, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        #endregion

        #region IDynamicLayoutContentNode implementation

        /// <summary>
        /// Replaces the content of every node matching the slot's search expression with the table
        /// generated for this size. The generated table's root element is dropped and only its
        /// inner XML is copied, so the slot keeps its own element and gets the table's control
        /// name.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            // The parameter dictionary is null here, unlike GetLayout, so no layoutName is passed
            // even when the parent is a grid.
            XmlDocument generatedXML = new System.Xml.XmlDocument();
            generatedXML.LoadXml(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("MainAttributesTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));

            // Only the children of the generated root are kept, because the slot element found in
            // the layout already plays the root's role.
            string atts = generatedXML.DocumentElement.InnerXml;

            // Assumes a slot with the same internal name as LayoutSlotName exists among the layout
            // node's direct children and is a LayoutDefinitionAttributesNode. If the name matches
            // nothing, or matches a node of another type, attsCand is null and the next line
            // throws.
            var attsCand = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionAttributesNode;
            foreach (XmlNode node in xml.SelectNodes(attsCand.AttributesTableXpathSearchExpression))
            {
                SDLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("MainAttributesTable"));
                node.InnerXml = atts;
            }
        }

        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            // Same slot lookup as ApplyTransformation: there must be an attributes slot child
            // whose internal name equals LayoutSlotName, otherwise attsCand is null and the
            // indexer throws.
            var attsCand = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionAttributesNode;
            // Maps the slot's own table control name to this node's table control name, so
            // references to the template control resolve to the control generated here. An
            // existing entry for that key is overwritten.
            controlNameMap[attsCand.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("MainAttributesTable");
        }

        #endregion
        #region attributesnode enhamncements from the prototype
        /// <summary>
        /// Should expose the corresponding property from the layout definition of the intended slot 
        /// </summary>
        public ClassType DefaultAttributeClass
        {
            get
            {
                // Outside a LayoutContentNode there is no slot definition, so no class is
                // returned. A slot name that matches nothing also yields null through
                // FirstOrDefault.
                if (Parent is LayoutContentNode)
                {
                    return (from atts in (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>()
                            where atts.InternalName == LayoutSlotName
                            select atts.DefaultAttributeClass).FirstOrDefault();
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Should expose the corresponding property from the layout definition of the intended slot 
        /// </summary>
        public bool GetDefaultAttributeReadonlyValue()
        {
            // With no parent layout content node, or no slot with a matching name, the default is
            // true.
            if (Parent is LayoutContentNode)
            {
                LayoutDefinitionAttributesNode atts = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(it => it.InternalName == LayoutSlotName);
                if (atts != null)
                    return atts.DefaultAttributeReadonlyValue;
            }
            return true;
        }

        /// <summary>
        /// Should expose the corresponding property from the layout definition of the intended slot 
        /// </summary>
        public bool GetDefaultAttributeEnabledValue()
        {
            // Same fallback as the readonly default: true unless a matching slot supplies its own
            // value.
            if (Parent is LayoutContentNode)
            {
                LayoutDefinitionAttributesNode atts = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(it => it.InternalName == LayoutSlotName);
                if (atts != null)
                    return atts.DefaultAttributeEnabledValue;
            }
            return true;
        }
        #endregion

        #region GetVariables
        /// <summary>
        /// Gets variables relative to this designer node to be generated in the target language code
        /// </summary>
        /// <param name="varPart">The variables part the generated variables belong to</param>
        /// <returns>
        /// The mainSDT variable
        /// </returns>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // The SDT variable is produced only when BasedOnSDT is assigned. A nodes with no SDT
            // reference yields nothing.
            if (this.BasedOnSDT != null)
            {
                Jalnora.Genexus.Common.Variable sdtVar = new Jalnora.Genexus.Common.Variable(varPart);
                // The variable's type is built from the referenced SDT object. BasedOnSdtObject
                // resolves the reference against the designer part's model.
                sdtVar.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(BasedOnSdtObject, Jalnora.Genexus.Common.eDBType.GX_SDT));

                // "SDTVariable" matches the VariableDef id on this class, which gives the variable
                // the name "{InternalName}_SDT".
                yield return new FormVariable(sdtVar, "SDTVariable");
            }
        }

        /// <summary>
        /// Gets the name of the SDT variable of this node.
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        #endregion

        #region Utility

        /// <summary>
        /// Gets the name of the variable used to manipulate the SDT in the context of this AttributesNode.
        /// If the BasedOnSDT is assigned and no level is set, the SDT variable of this node is returned.
        /// Otherwise the node that defines the SDT is inspected: for a GridNode its main SDT variable is returned,
        /// for an AttributesNode its level SDT variable is returned.
        /// </summary>
        internal string GetLevelSDT()
        {
            // An empty level means level 0 of this node's own SDT, so this node's variable is used
            // directly. Any other case defers to the node that defines the SDT.
            if (BasedOnSDT != null && string.IsNullOrEmpty(BasedOnSDTLevel))
            {
                return BasedOnSDTVariableName();
            }

            BaseDesignerNode atts = SDTHandlingHelper.GetSDTDefinerNode(this);

            if (atts is BaseGridNode)
            {
                return (atts as BaseGridNode).GetMainSDT();
            }

            if (atts is AttributesNode)
            {
                // Recurses up to the defining attributes node. The recursion ends at a node that
                // has its own SDT and no level, at a grid, or at the exception below.
                return (atts as AttributesNode).GetLevelSDT();
            }

            // Raised when the defining node is neither a grid nor an attributes node, including
            // when the helper returns null.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, BasedOnSDTLevel)));
        }

        #endregion

        #region Attributes section handling
        /// <summary>
        /// Adds one child per candidate, in the order given. When an SDT is bound, SDT field nodes
        /// are always created and useAttributes is ignored.
        /// </summary>
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (var att in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {

                        AttributeNode attsAtt = new AttributeNode(this, FormDesignerPart);
                        // CandidateInternalName is only a proposed name. The same name added twice
                        // is left for the node system to resolve.
                        attsAtt.CandidateInternalName = att.Name;
                        attsAtt.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                        attsAtt.Visible = att.VisibleDefault;
                        this.AddNewChild(attsAtt);

                    }
                    else
                    {
                        VariableNode attsAtt = new VariableNode(this, FormDesignerPart);
                        attsAtt.CandidateInternalName = att.Name;
                        attsAtt.BasedOn = att.BasedOn;
                        attsAtt.Visible = att.VisibleDefault;
                        this.AddNewChild(attsAtt);
                    }
                }
                else
                {
                    var sdtAtt = new SDTVariableNode(this, FormDesignerPart);
                    // The candidate name is prefixed with the SDT name, for example SDT "Customer"
                    // and field "Name" give "Customer_Name".
                    sdtAtt.CandidateInternalName = this.BasedOnSDT.GetName(FormDesignerPart.Model) + "_" + att.Name;
                    // The field is the attribute name alone, without the SDT prefix, so it must
                    // match a member name at the SDT level in use.
                    sdtAtt.Field = att.Name;
                    sdtAtt.Visible = att.VisibleDefault;
                    this.AddNewChild(sdtAtt);
                }
            }
        }
        #endregion

        public override int GetHelpPageId()
        {
            return 19925;
        }
    }
}

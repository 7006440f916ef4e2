/*
 * Models one attributes section of a panel designer: it keeps its settings in the node's property
 * bag, supplies defaults for them, and produces layout XML, a variable and child nodes from those
 * settings. When the node sits under a LayoutContentNode, the layout definition child whose
 * InternalName equals LayoutSlotName supplies default description layout, attribute class,
 * readonly and enabled values. Layout output comes from SDLayoutHelper, either as a whole table or
 * spliced into an existing XML tree during a transformation. Setting BasedOnSDT changes three
 * things: GetVariables adds an SDT variable, GetLevelSDT can return that variable's name, and
 * inferred children become SDT field nodes instead of attribute or variable nodes.
 */
#region

using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Core.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.UI.Framework;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using GarmeLin.WorkWithDevices.TypesAndFactories;
#endregion

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids "MainAttributesTable" and "SDTVariable" declared here are the ones the methods below
    /// pass to GetControlNameFromId and GetVariableNameFromId, so renaming an id here means
    /// renaming it there too.
    /// </summary>
    [ControlDef("MainAttributesTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Optional,
        "AttributesTable_{InternalName}", false)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.RealAndDesigner, "{InternalName}_SDT", true)]

    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public class AttributesNode : BaseDesignerNode,
        INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, INodeGetDefaultValue, IDynamicLayoutContentNode,
        IVariablesGenerator, IGetCommands
    {
        /// <summary>
        /// Shows the node's name as its caption, and uses the base caption when InternalName is
        /// null or empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return string.IsNullOrEmpty((string)this.InternalName) ? base.InternalCaption : (string)this.InternalName;
            }
        }

        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue<string>("Title", value); }
        }

        /// <summary>
        /// Holds the key that every slot lookup in this class compares with the InternalName of a
        /// layout definition child, so changing it changes which slot supplies the defaults.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// The resolver names LayoutSlotName, and GetDefaultValue derives this property's default
        /// from that slot.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("LayoutSlotName")]
        [NodePropertyDefinition]
        public DescriptionLayoutEnum DescriptionsLayout
        {
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionsLayout"); }
            set { SetPropertyValue<DescriptionLayoutEnum>("DescriptionsLayout", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Whether this reference is null decides the branch taken in GetVariables, GetLevelSDT and
        /// InferAttributesContentFromAttributes.
        /// </summary>
        [NodePropertyDefinition]
        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("BasedOnSDT", value); }
        }

        /// <summary>
        /// Resolves the reference against the designer part's model; the "as" cast yields null both
        /// when no reference is set and when the resolved object is not an SDT.
        /// </summary>
        public SDT BasedOnSdtObject
        {
            get { return (BasedOnSDT != null ? BasedOnSDT.GetKBObject(FormDesignerPart.Model) : null) as SDT; }
        }

        [NodePropertyDefinition]
        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string BasedOnSDTLevel
        {
            get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { SetPropertyValue<string>("BasedOnSDTLevel", value); }
        }

        /// <summary>
        /// Reports defaults for exactly two properties; every other name gets null and false so the
        /// caller uses its own default. ResponsiveSizes counts as found only if the helper returns
        /// a non-null value, while DescriptionsLayout always returns true.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return value != null;
            }
            else if (propertyName == "DescriptionsLayout")
            {
                // With no slot name there is no layout definition to consult, so the platform
                // default is used.
                if (!string.IsNullOrEmpty(this.LayoutSlotName))
                {
                    value = this.GetDescriptionsLayoutFromLayoutObject();
                    return true;
                }
                else
                {
                    value = DescriptionLayoutEnum.PlatformDefault;
                    return true;
                }
            }
            else
            {
                value = null;
                return false;
            }
        }

        /// <summary>
        /// Searches the layout definition elements of the nearest LayoutContentNode ancestor for
        /// the first attributes slot whose name matches, and falls back to PlatformDefault when
        /// none matches.
        /// </summary>
        private DescriptionLayoutEnum GetDescriptionsLayoutFromLayoutObject()
        {
            LayoutDefinitionAttributesNode atts =
                ((this.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionAttributesNode>()
                .FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            if (atts == null)
            {
                return DescriptionLayoutEnum.PlatformDefault;
            }

            return atts.DefaultDescriptionsLayout;
        }

        /// <summary>
        /// Only LayoutSlotName is conditional: it is shown only when the direct parent is a
        /// LayoutContentNode, and every other property is always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return propertyName != "LayoutSlotName" || (this.Parent != null && (this.Parent is LayoutContentNode));
        }

        /// <summary>
        /// The iterator creates fresh command instances on each enumeration, six in all, in this
        /// order.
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

        #region ISDLayoutGenerator Members

        /// <summary>
        /// Builds the table for one layout size. Inside a grid, the map passes the grid's
        /// "GridSummary" control name under "layoutName"; elsewhere the map stays empty.
        /// </summary>
        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            Dictionary<string, object> layoutMap = new Dictionary<string, object>();

            if (this.Parent is BaseGridNode)
            {
                layoutMap.Add("layoutName", ((BaseGridNode)this.Parent).GetControlNameFromId("GridSummary"));
            }

            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(
                                    this.ResponsiveSizes,
                                    s,
                                    layoutRoot,
                                    this,
                                    GetControlNameFromId("MainAttributesTable"),
                                    layoutMap,
                                    ((SDForm)this.FormDesignerPart.RootElement).GetGridScrollHeightMap());
        }

        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Renders the same table that GetLayout builds, but passes a null map, so no grid-summary
        /// name is included. The rendered XML is then spliced into every node matched by the slot's
        /// XPath.
        /// </summary>
        public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<System.Xml.XmlNode> modifiedNodes, System.Xml.XmlNode layoutRoot, LayoutSize s)
        {
            System.Xml.XmlDocument auxXml = new System.Xml.XmlDocument();
            auxXml.LoadXml(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, base.GetControlNameFromId("MainAttributesTable"), null, ((SDForm)this.FormDesignerPart.RootElement).GetGridScrollHeightMap()));
            // Only the inner XML of the rendered root is kept, so each target node keeps its own
            // element and gains the table's contents.
            string layout = auxXml.DocumentElement.InnerXml;

            // Expects a child whose InternalName equals LayoutSlotName, and the cast assumes that
            // child is a LayoutDefinitionAttributesNode.
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName);

            foreach (System.Xml.XmlNode n in xml.SelectNodes(atts.AttributesTableXpathSearchExpression))
            {
                // Sets controlName before the contents are replaced, so each matched element is
                // renamed to this node's table control.
                SDLayoutHelper.SetProperty(n, "controlName", base.GetControlNameFromId("MainAttributesTable"));
                n.InnerXml = layout;
            }
        }

        /// <summary>
        /// Maps the slot's "AttributesTable" control name to this node's table control name,
        /// overwriting any earlier entry for that key.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName);
            controlNameMap[atts.GetControlNameFromId("AttributesTable")] = base.GetControlNameFromId("MainAttributesTable");
        }

        /// <summary>
        /// Returns null unless the direct parent is a LayoutContentNode and a slot with the same
        /// name exists.
        /// </summary>
        public ClassType DefaultAttributeClass
        {
            get
            {
                LayoutDefinitionAttributesNode atts = null;
                if (this.Parent is LayoutContentNode)
                {
                    atts = ((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements())
                        .GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                }
                if (atts != null)
                {
                    return atts.DefaultAttributeClass;
                }
                return null;
            }
        }

        /// <summary>
        /// Defaults to true when there is no LayoutContentNode parent or no matching slot;
        /// otherwise the slot's value is used.
        /// </summary>
        public bool GetDefaultAttributeReadonlyValue()
        {
            LayoutDefinitionAttributesNode atts = null;
            if (this.Parent is LayoutContentNode)
            {
                atts = ((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements())
                    .GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            }
            if (atts != null)
            {
                return atts.DefaultAttributeReadonlyValue;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Follows the same lookup and fallback as the readonly default, returning true when no
        /// slot is found.
        /// </summary>
        public bool GetDefaultAttributeEnabledValue()
        {
            LayoutDefinitionAttributesNode atts = null;
            if (this.Parent is LayoutContentNode)
            {
                atts = ((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements())
                    .GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            }
            if (atts != null)
            {
                return atts.DefaultAttributeEnabledValue;
            }
            else
            {
                return true;
            }
        }
        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Yields at most one variable. Its custom type is built from the resolved SDT, and it is
        /// tagged "SDTVariable" so that its name follows the template declared on the class.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.BasedOnSDT != null)
            {
                Variable auxiliarySDTVariable = new Variable(varPart);
                auxiliarySDTVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(this.BasedOnSdtObject, eDBType.GX_SDT));
                yield return new FormVariable(auxiliarySDTVariable, "SDTVariable");
            }
        }

        #endregion

        /// <summary>
        /// Resolves the generated name of the auxiliary SDT variable through its "SDTVariable" id.
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return (string)this.GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Returns the name of the SDT expression that this node's fields are read from.
        /// </summary>
        internal string GetLevelSDT()
        {
            // A node based on an SDT with no level uses its own variable directly.
            if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
            {
                return this.BasedOnSDTVariableName();
            }

            // Otherwise the helper picks the node that defines the SDT. A grid answers with its
            // main SDT, and an attributes node answers by applying this same method to itself. For
            // example, if the helper returns an outer AttributesNode based on an SDT with an empty
            // level, the result is that outer node's variable name.
            BaseDesignerNode curNode = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);

            if (curNode is BaseGridNode)
            {
                return ((BaseGridNode)curNode).GetMainSDT();
            }

            if (curNode is AttributesNode)
            {
                return ((AttributesNode)curNode).GetLevelSDT();
            }
            else
            {
                // Any other definer node is reported as an error that names this node and its SDT
                // element.
                throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
            }
        }

        /// <summary>
        /// Adds one child per candidate and copies each candidate's VisibleDefault. Without an SDT,
        /// useAttributes chooses between an AttributeNode that references the underlying
        /// attribute's key and a VariableNode based on that same attribute.
        /// </summary>
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute att in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        AttributeNode newAtt = new AttributeNode(this, this.FormDesignerPart);
                        newAtt.CandidateInternalName = att.Name;
                        newAtt.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(att.BasedOn.ObjKey);
                        newAtt.Visible = att.VisibleDefault;
                        this.AddNewChild(newAtt);
                    }
                    else
                    {
                        VariableNode newVar = new VariableNode(this, this.FormDesignerPart);
                        newVar.CandidateInternalName = att.Name;
                        newVar.BasedOn = att.BasedOn;
                        newVar.Visible = att.VisibleDefault;
                        this.AddNewChild(newVar);
                    }
                }
                else
                {
                    // With an SDT, each candidate becomes a field node whose Field is the
                    // candidate's name. Its candidate internal name is the SDT name, an underscore
                    // and the field name; for example, SDT "Customer" and attribute "Name" give
                    // "Customer_Name".
                    SDTVariableNode newVar = new SDTVariableNode(this, this.FormDesignerPart);
                    newVar.CandidateInternalName = this.BasedOnSDT.GetName(this.FormDesignerPart.Model) + "_" + att.Name;
                    newVar.Field = att.Name;
                    newVar.Visible = att.VisibleDefault;
                    this.AddNewChild(newVar);
                }
            }
        }

        /// <summary>
        /// Returns a constant help page id that does not depend on the node's state.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19925;
        }
    }
}

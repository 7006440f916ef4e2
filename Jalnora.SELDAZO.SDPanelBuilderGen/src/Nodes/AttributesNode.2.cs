/*
 * Models an attributes section of an SD panel in the designer: it declares which child node kinds
 * it may hold, keeps its settings in the node property bag, and emits the responsive table XML and
 * SDT variable that the generator uses. When the node sits in a layout, LayoutSlotName is matched
 * against the InternalName of a LayoutDefinitionAttributesNode in the parent layout. That slot
 * then supplies defaults for descriptions layout, attribute class, read-only and enabled, and
 * names the XML nodes that ApplyTransformation rewrites. Without a matching slot each lookup falls
 * back to a fixed default. GetVariables declares the "SDTVariable" variable, whose name
 * GetLevelSDT returns when the section is bound to a whole SDT.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDPanel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.XmlCodeGeneration;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using LanviRa.Utils.KBObjectUtils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Attributes", false, "Attributes", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName"),
    ControlDef("MainAttributesTable", ControlType_Enum.Grid_Responsive, ControlVisibilityType_Enum.VisibleOnlyIfMapped, "AttributesTable_{InternalName}"),
    VariableDef("SDTVariable", VariableVisibilityType_Enum.VisibleIfNoLayout, "{InternalName}_SDT", true)]
    public class AttributesNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, INodeGetDefaultValue, IDynamicLayoutContentNode, IVariablesGenerator
    {
        /// <summary>
        /// An empty or null InternalName makes the caption fall back to the base class caption.
        /// </summary>
        public override string InternalCaption => !string.IsNullOrEmpty(InternalName) ? (string)InternalName : (string)base.InternalCaption; 

        /// <summary>
        /// ComponentNode is offered only when IsInsideParentType&lt;BaseGridNode&gt; is false; the
        /// other twelve child types are always offered.
        /// </summary>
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
            if (!this.IsInsideParentType<BaseGridNode>())
                yield return typeof(ComponentNode);
        }

        /// <summary>
        /// Read-only in the property grid; holds the InternalName of the layout slot this section
        /// fills. IsVisibleProperty shows it only when the direct parent is a LayoutContentNode.
        /// </summary>
        [DefaultValue(""), ReadOnly(true), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Its default comes from GetDefaultValue: PlatformDefault outside a layout, otherwise the
        /// matching layout slot's DefaultDescriptionsLayout.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("LayoutSlotName")]
        public DescriptionLayoutEnum DescriptionsLayout
        {
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        [NodePropertyDefinition, Category("SDT"), KBObjectReferenceSettings(typeof(SDT)), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// Resolves the reference against the part's model; the result is null when BasedOnSDT is
        /// null or the resolved object is not an SDT.
        /// </summary>
        public SDT BasedOnSdtObject => BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as SDT;

        [NodePropertyDefinition, Category("SDT"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string BasedOnSDTLevel
        {
            get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { SetPropertyValue("BasedOnSDTLevel", value); }
        }

        /// <summary>
        /// Only "ResponsiveSizes" and "DescriptionsLayout" get defaults; any other name leaves
        /// value null and returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out  object value)
        {
            value = null;
            if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else if (propertyName == "DescriptionsLayout")
            {
                // An empty slot name means the section is not bound to a layout slot, so no layout
                // lookup is attempted.
                if (string.IsNullOrEmpty(LayoutSlotName))
                {
                    //This Attributes Section is NOT inside any layout
                    value = DescriptionLayoutEnum.PlatformDefault;
                }
                else
                {
                    //If we are in a Layout getting the value from the layout object.
                    value = this.GetDescriptionsLayoutFromLayoutObject();
                }
            }

            return (value != null);
        }

        private DescriptionLayoutEnum GetDescriptionsLayoutFromLayoutObject()
        {
            // Searches the nearest LayoutContentNode via GetParent, unlike the later members that
            // check only the direct Parent. If several slots share the name, the first one wins.
            LayoutDefinitionAttributesNode atts = ((this.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>()).FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            if (atts == null)
            {
                //This Attributes Section is NOT inside any layout design -> cannot inherit the description position from the layout.
                return DescriptionLayoutEnum.PlatformDefault;
            }
            else
            {
                return atts.DefaultDescriptionsLayout;
            }
        }

        /// <summary>
        /// Every property except LayoutSlotName is always visible; LayoutSlotName is shown only
        /// when the direct parent is a LayoutContentNode.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            //LayoutSlotName
            return (propertyName != "LayoutSlotName" || (this.Parent != null && this.Parent is LayoutContentNode));
        }
        
        /* ISDLayoutGenerator */
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            string GridSummary;
            var viewParameters = new Dictionary<string, object>();
            // Inside a grid, the grid's "GridSummary" control name is passed as the "layoutName"
            // view parameter; otherwise the parameter dictionary stays empty.
            if (this.Parent is BaseGridNode)
            {
                GridSummary = ((BaseGridNode)this.Parent).GetControlNameFromId("GridSummary");
                viewParameters.Add("layoutName", GridSummary);
            }
            // The table uses this node's ResponsiveSizes and its MainAttributesTable control name
            // for size s, plus the root SDForm's grid scroll height map.
            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("MainAttributesTable"), viewParameters, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            XmlDocument tableStructureXML = new XmlDocument();
            // Builds the same table as GetLayout but with null view parameters. It is built before
            // the slot check, so the work is done even when the method then returns early.
            tableStructureXML.LoadXml(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("MainAttributesTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));
           
            // Only the children of the generated root element are kept, so each target node in the
            // layout XML keeps its own element and gets new content.
            string newInnerXML = tableStructureXML.DocumentElement.InnerXml;

            LayoutDefinitionAttributesNode atts = layoutNode.Children.OfType<LayoutDefinitionAttributesNode>().FirstOrDefault(n => n.InternalName == LayoutSlotName);
            // No slot with this LayoutSlotName means the layout XML is left untouched.
            if (atts == null)
                return;

            // Each node matched by the slot's XPath gets this section's table name as controlName
            // and has its content replaced by the generated table.
            foreach (XmlNode include in xml.SelectNodes(atts.AttributesTableXpathSearchExpression))
            {
                include.SetProperty("controlName", this.GetControlNameFromId("MainAttributesTable"));
                include.InnerXml = newInnerXML;
            }
        }

        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionAttributesNode atts = layoutNode.Children.OfType<LayoutDefinitionAttributesNode>().FirstOrDefault(n => n.InternalName == LayoutSlotName);
            if (atts == null)
                return;

            // Renames the layout's AttributesTable control to this section's MainAttributesTable
            // name; an existing entry for the same key is overwritten.
            controlNameMap[atts.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("MainAttributesTable");
        }

        /* Layout Parent behaviour when no default class is set*/
        /*    - Attributes do not have class and are ReadOnly and enabled      */
        public ClassType DefaultAttributeClass
        {
            get
            {
                //Get reference to the Atts defined in the parent Layout
                LayoutDefinitionAttributesNode atts = null;
                // Unlike GetDescriptionsLayoutFromLayoutObject, only the direct parent is checked,
                // so a section nested deeper gets null here.
                if (this.Parent is LayoutContentNode)
                    atts = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

                if (atts == null)
                { return null; }
                else
                { return atts.DefaultAttributeClass; }
            }
        }

        /// <summary>
        /// Outside a matching layout slot, attributes default to read-only (true).
        /// </summary>
        public bool GetDefaultAttributeReadonlyValue()
        {
            //Get reference to the Atts defined in the parent Layout
            LayoutDefinitionAttributesNode atts = null;
            if (this.Parent is LayoutContentNode)
                atts = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            if (atts == null)
            { return true; }
            else
            { return atts.DefaultAttributeReadonlyValue; }
        }

        /// <summary>
        /// Outside a matching layout slot, attributes default to enabled (true).
        /// </summary>
        public bool GetDefaultAttributeEnabledValue()
        {
            //Get reference to the Atts defined in the parent Layout
            LayoutDefinitionAttributesNode atts = null;
            if (this.Parent is LayoutContentNode)
                atts = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            if (atts == null)
            { return true; }
            else
            { return atts.DefaultAttributeEnabledValue; }
        }

        /* IVariablesGenerator */
        public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
            // Yields at most one variable, and none when the section is not based on an SDT.
            if (this.BasedOnSDT != null)
            {
                Variable variable = new Variable(varPart);
                // The variable's custom type is built from the SDT object and the database type
                // that StructureObject.GetDbType derives for BasedOnSDTLevel.
                variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(this.BasedOnSdtObject, StructureObject.GetDbType(this.BasedOnSdtObject, this.BasedOnSDTLevel)));

                // The "SDTVariable" id matches the VariableDef on the class and the id used by
                // BasedOnSDTVariableName.
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "SDTVariable");
            }
        }
        /* End of IVariablesGenerator */
        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        internal string GetLevelSDT()
        {
            // A section bound to an SDT with no level uses its own generated variable; in every
            // other case the SDT expression comes from the node that SDTHandlingHelper reports as
            // the SDT definer.
            if (BasedOnSDT != null && string.IsNullOrEmpty(BasedOnSDTLevel))
            {
                return this.BasedOnSDTVariableName();
            }

            BaseDesignerNode p = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
            if (p is BaseGridNode)
            {
                // A grid definer supplies its main SDT, and an AttributesNode definer is resolved
                // recursively by the same rules.
                return ((BaseGridNode)p).GetMainSDT();
            }
            else if (p is AttributesNode)
            {
                return ((AttributesNode)p).GetLevelSDT();
            }

            // Reached when the definer is neither a grid nor an attributes section; the message
            // carries this node's InternalName and the SDT type text for its level.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, StructureItem.GetTypeText(BasedOnSdtObject, this.BasedOnSDTLevel)));
        }

        /// <summary>
        /// Adds one child per candidate, in list order; an empty list adds nothing. Without an SDT,
        /// useAttributes chooses attribute nodes over variable nodes. With an SDT, field nodes are
        /// created instead.
        /// </summary>
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute att in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        // The attribute reference is built from the candidate's BasedOn object
                        // key, and its default visibility is copied from VisibleDefault.
                        AttributeNode attribute = new AttributeNode(this, FormDesignerPart)
                        {
                            CandidateInternalName = att.Name,
                            Attribute = new KBObjectReference(att.BasedOn.ObjKey),
                            Visible = att.VisibleDefault
                        };

                        this.AddNewChild(attribute);
                    }
                    else
                    {
                        VariableNode var = new VariableNode(this, FormDesignerPart)
                        {
                            CandidateInternalName = att.Name,
                            BasedOn = att.BasedOn,
                            Visible = att.VisibleDefault
                        };

                        this.AddNewChild(var);
                    }

                }
                else
                {
                    // The candidate name joins the SDT name and the field name; for SDT "Customer"
                    // and attribute "Name" it is "Customer_Name". Field takes the bare attribute
                    // name.
                    SDTVariableNode sdtVar = new SDTVariableNode(this, FormDesignerPart)
                    {
                        CandidateInternalName = this.BasedOnSDT.GetName(this.FormDesignerPart.Model) + "_" + att.Name,
                        Field = att.Name,
                        Visible = att.VisibleDefault
                    };

                    this.AddNewChild(sdtVar);
                }
            }
        }

        /// <summary>
        /// Returns a fixed help page id for this node kind, overriding the base class value.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19925;
        }
    }
}

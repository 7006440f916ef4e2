/*
 * Models one attributes section of a panel design as a designer node whose settings live in a
 * property bag, read and written by string keys that match each property's name. When the node
 * sits under a LayoutContentNode, LayoutSlotName picks the LayoutDefinitionAttributesNode with the
 * same InternalName, and that node supplies defaults for descriptions layout, attribute class,
 * read-only and enabled values. Layout output is built by SDLayoutHelper from ResponsiveSizes and
 * the root SDForm's grid scroll height map, then either returned as a string or spliced into a
 * layout XML template. Setting BasedOnSDT adds an SDT variable and changes how children are
 * created from candidate attributes.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Resolvers;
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
using Jalnora.SELDAZO.SDPanelBuilderGen.SmartDevicesEntity;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The control id "MainAttributesTable" and the variable id "SDTVariable" declared here are the
    /// same ids later passed to GetControlNameFromId and GetVariableNameFromId, so renaming one
    /// means renaming every lookup.
    /// </summary>
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("MainAttributesTable", ControlType_Enum.Control, ControlVisibilityType_Enum.NotVisible, "AttributesTable_{InternalName}", false)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.NotVisible, "{InternalName}_SDT", true)]
    public class AttributesNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, INodeGetDefaultValue, IDynamicLayoutContentNode, IVariablesGenerator, IGetCommands
    {
        public override string InternalCaption
        {
            // Falls back to the base caption only when InternalName is null or empty.
            get { return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
        }
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        /// <summary>
        /// Read-only to the user; whether it is shown at all is decided in IsVisibleProperty, which
        /// hides it unless the direct parent is a LayoutContentNode.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [ReadOnly(true)]
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        #region Inherit properties from panel
        /// <summary>
        /// Its default comes from GetDefaultValue, which depends on LayoutSlotName, so a changed
        /// slot can change the inherited descriptions layout.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("LayoutSlotName")]
		public DescriptionLayoutEnum DescriptionsLayout
        {
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
        }

		/// <summary>
		/// Read by both GetLayout and ApplyTransformation; its default is computed by
		/// SDLayoutHelper for this section in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
        #endregion

        [NodePropertyDefinition]
        [Category("SDT")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        public SDT BasedOnSdtObject
        {
            // Null when no SDT is referenced, and also when the reference resolves in the model to
            // an object that is not an SDT, because of the "as" cast.
            get { return BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as SDT; }
        }

        [NodePropertyDefinition]
        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string BasedOnSDTLevel
        {
            get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { SetPropertyValue("BasedOnSDTLevel", value); }
        }

        /// <summary>
        /// Returns true only when it produced a value; any property name other than the two handled
        /// here leaves value null and returns false. For DescriptionsLayout an empty slot name
        /// gives PlatformDefault without consulting the layout definition.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else if (propertyName == "DescriptionsLayout")
            {
                if(String.IsNullOrEmpty(this.LayoutSlotName))
                    value = DescriptionLayoutEnum.PlatformDefault;
                else
                    value = this.GetDescriptionsLayoutFromLayoutObject();
            }
            return value != null;
        }

        private DescriptionLayoutEnum GetDescriptionsLayoutFromLayoutObject()
        {
            // Searches the layout-definition attributes nodes of the enclosing LayoutContentNode
            // for one whose InternalName equals LayoutSlotName; the first match wins and no match
            // yields PlatformDefault.
            LayoutDefinitionAttributesNode attributesNode = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault((LayoutDefinitionAttributesNode atts) => atts.InternalName == this.LayoutSlotName);

            return attributesNode == null ? DescriptionLayoutEnum.PlatformDefault : attributesNode.DefaultDescriptionsLayout;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "LayoutSlotName")
            {
                // LayoutSlotName only has meaning under a LayoutContentNode; every other property
                // is always visible.
                return this.Parent != null && this.Parent is LayoutContentNode;
            }
            return true;
        }

        /// <summary>
        /// Yielded lazily in this fixed order, a new command instance on each enumeration.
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
            Dictionary<string, object> parms;
            // Under a grid the parent's "GridSummary" control name is passed as "layoutName";
            // elsewhere the helper gets an empty parameter dictionary.
            if (this.Parent is BaseGridNode)
            {
                parms = new Dictionary<string, object>() { { "layoutName", (this.Parent as BaseGridNode).GetControlNameFromId("GridSummary") } };
            }
            else
            {
                parms = new Dictionary<string, object>();
            }

            // RootElement must be an SDForm here; the as-cast gives null for any other root type
            // before GetGridScrollHeightMap is called.
            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("MainAttributesTable"), parms, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Builds the same table XML as GetLayout but with null parameters, then keeps only the
        /// document element's inner XML. A child of layoutNode whose InternalName equals
        /// LayoutSlotName must exist and be a LayoutDefinitionAttributesNode, since its XPath
        /// expression is read without a null check.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, base.GetControlNameFromId("MainAttributesTable"), null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));
            string xmlToInsert = doc.DocumentElement.InnerXml;

            LayoutDefinitionAttributesNode attributesNode = layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == this.LayoutSlotName) as LayoutDefinitionAttributesNode;

            foreach (XmlNode atts in xml.SelectNodes(attributesNode.AttributesTableXpathSearchExpression))
            {
                // Every matching template node is renamed to this node's main table control and
                // has its whole inner content replaced, so anything already inside it is
                // discarded.
                SDLayoutHelper.SetProperty(atts, "controlName", base.GetControlNameFromId("MainAttributesTable"));
                atts.InnerXml = xmlToInsert;
            }
        }

        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionAttributesNode attributesNode = layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == this.LayoutSlotName) as LayoutDefinitionAttributesNode;
            // Maps the slot's "AttributesTable" control name to this node's table name; the
            // indexer overwrites any entry already stored under that key.
            controlNameMap[attributesNode.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("MainAttributesTable");
        }

        public ClassType DefaultAttributeClass
        {
            get
            {
                LayoutDefinitionAttributesNode attributesNode;
                // Only a direct LayoutContentNode parent is searched; any other parent, or no
                // matching slot, yields a null class.
                if(this.Parent is LayoutContentNode)
                    attributesNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault((LayoutDefinitionAttributesNode atts) => atts.InternalName == this.LayoutSlotName);
                else
                    attributesNode = null;

                return attributesNode == null ? null : attributesNode.DefaultAttributeClass;
            }
        }

        public bool GetDefaultAttributeReadonlyValue()
        {
            LayoutDefinitionAttributesNode attributesNode;
            if(this.Parent is LayoutContentNode)
                attributesNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault((LayoutDefinitionAttributesNode atts) => atts.InternalName == this.LayoutSlotName);
            else
                attributesNode = null;

            // Defaults to true when there is no LayoutContentNode parent or no slot with a
            // matching name.
            return attributesNode == null ? true : attributesNode.DefaultAttributeReadonlyValue;
        }

        public bool GetDefaultAttributeEnabledValue()
        {
            LayoutDefinitionAttributesNode attributesNode;
            if(this.Parent is LayoutContentNode)
                attributesNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault((LayoutDefinitionAttributesNode atts) => atts.InternalName == this.LayoutSlotName);
            else
                attributesNode = null;

            // Same lookup as the read-only default, also falling back to true.
            return attributesNode == null ? true : attributesNode.DefaultAttributeEnabledValue;
        }

        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            // At most one variable is produced, and only when an SDT is referenced; its custom
            // type is built from the resolved SDT object with eDBType.GX_SDT.
            if (this.BasedOnSDT != null)
            {
                Variable sdtVariable = new Variable(varsPart);
                sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(BasedOnSdtObject, eDBType.GX_SDT));
                yield return new FormVariable(sdtVariable, "SDTVariable");
            }
        }

        internal string BasedOnSDTVariableName()
        {
            return (string)GetVariableNameFromId("SDTVariable");
        }

        internal string GetLevelSDT()
        {
            // A node that names its own SDT without a level uses its own SDT variable. For
            // example, BasedOnSDT set and BasedOnSDTLevel "Items" skips this branch and asks
            // SDTHandlingHelper for the node that defines the SDT.
            if (this.BasedOnSDT != null && String.IsNullOrEmpty(this.BasedOnSDTLevel))
                return BasedOnSDTVariableName();

            BaseDesignerNode node = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
            // A grid definer answers with its main SDT, while an attributes definer is asked the
            // same question recursively; any other definer, or none, ends in the exception below.
            if (node is BaseGridNode)
                return (node as BaseGridNode).GetMainSDT();
            else if (node is AttributesNode)
                return (node as AttributesNode).GetLevelSDT();

            throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, BaseDesignerNode.GetBasedOnSdtElementName(BasedOnSdtObject, this.BasedOnSDTLevel)));
        }

        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // Each candidate adds one child, and an empty list adds none. Without an SDT,
            // useAttributes picks an AttributeNode that references the attribute's BasedOn object
            // key, or a VariableNode that copies BasedOn. With an SDT, useAttributes is ignored.
            foreach (AbstractAttribute a in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        AttributeNode n = new AttributeNode(this, this.FormDesignerPart);
                        n.CandidateInternalName = a.Name;
                        n.Attribute = new KBObjectReference(a.BasedOn.ObjKey);
                        n.Visible = a.VisibleDefault;
                        this.AddNewChild(n);
                    }
                    else
                    {
                        VariableNode n = new VariableNode(this, this.FormDesignerPart);
                        n.CandidateInternalName = a.Name;
                        n.BasedOn = a.BasedOn;
                        n.Visible = a.VisibleDefault;
                        this.AddNewChild(n);
                    }
                }
                else
                {
                    SDTVariableNode n = new SDTVariableNode(this, this.FormDesignerPart);
                    // The candidate name joins the SDT name and the field name, so SDT "Customer"
                    // with attribute "Name" gives "Customer_Name", while Field keeps just "Name".
                    n.CandidateInternalName = this.BasedOnSDT.GetName(this.FormDesignerPart.Model) + "_" + a.Name;
                    n.Field = a.Name;
                    n.Visible = a.VisibleDefault;
                    this.AddNewChild(n);
                }
            }
        }

        public override int GetHelpPageId()
        {
            // Returns a fixed help page id that does not depend on the node's state.
            return 19925;
        }
    }
}

/*
 * Describes a free-style section inside a grid in the web panel designer, keeping paging settings
 * and column counts in the node's property bag. Defaults and visibility for the four paging
 * properties are handed to ContentPagePropertiesBasicFunctions. The four size-specific column
 * counts default to Columns and are shown only when the root web form uses the Responsive
 * generator. InferGridContentFromAttributes adds one AttributesNode and fills it through
 * AddAttribute. AddAttribute reads the parent grid's SDT, transaction and data provider to choose
 * which kind of child node to build, so the section expects its parent to be a BaseGridNode.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.Web;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using System.ComponentModel;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof (Icons), InternalNameVisible = false)]
    public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties,
                                        INodeGetDefaultValue, INodeIsVisibleProperty
    {
        #region Paging Properties

        /// <summary>
        /// Default and visibility for this property come from GetDefaultValue and IsVisibleProperty
        /// below, which hand both to ContentPagePropertiesBasicFunctions.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [Description("Rows Per Page")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public int Page
        {
            get { return GetPropertyValue<int>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page")]
        [NodePropertyDefinition]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>("PagingMode"); }
            set { SetPropertyValue("PagingMode", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            set { SetPropertyValue("ScrollBar", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PageOptions
        {
            get { return GetPropertyValue<string>("PageOptions"); }
            set { SetPropertyValue("PageOptions", value); }
        }

        #endregion Paging Properties

        /// <summary>
        /// Besides setting the column count itself, this value supplies the default for
        /// ColumnsExtraSmall, ColumnsSmall, ColumnsMedium and ColumnsLarge.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(1)]
        public int Columns
        {
            get { return GetPropertyValue<int>("Columns"); }
            set { SetPropertyValue("Columns", value); }
        }

        /// <summary>
        /// Until set explicitly, this follows Columns through GetDefaultValue; with Columns at 3 it
        /// also reads 3.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue("ColumnsExtraSmall", value); }
        }
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }

        /// <summary>
        /// Yields null when the parent is not a BaseGridNode, because the "as" cast does not throw.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return this.Parent as BaseGridNode;
        }

        /// <summary>
        /// The iterator is lazy, so each enumeration creates fresh command instances, always in
        /// this fixed order.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddSDT();
            yield return new CommandAddMultipleSelection();
        }

        /// <summary>
        /// Reports true only when a default was produced; for any name not handled here, value
        /// stays null and the result is false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "PagingMode" || (propertyName == "Page") ||
                (propertyName == "PageOptions") || (propertyName == "ScrollBar"))
            {
                // The paging names return whatever the shared helper decides, including its own
                // success flag.
                return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
            }
            switch (propertyName)
            {
                case "ColumnsLarge":
                case "ColumnsExtraSmall":
                case "ColumnsMedium":
                case "ColumnsSmall":
                    // The int is boxed, so value is non-null and the method returns true even when
                    // Columns is 0.
                    value = GetPropertyValue<int>("Columns");
                    break;
            }
            return (value != null);
        }

        /// <summary>
        /// Every property name that declares a visibility resolver must be listed here, or the
        /// lookup falls through to the exception below.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "PageOptions":
                case "Page":
                case "PagingMode":
                case "ScrollBar":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                case "ColumnsLarge":
                case "ColumnsExtraSmall":
                case "ColumnsMedium":
                case "ColumnsSmall":
                    // The four size-specific counts show only for the Responsive generator; this
                    // depends on the root element being a WebFormNode.
                    return (base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
            }
            // Names with no case above raise an error carrying the property name and this node's
            // path.
            throw new WebPanelDesignerException(String.Format(
                Messages.PELRETECNoVisibleResolverImplemented,
                propertyName, this.Path));
        }

        /// <summary>
        /// A null or empty list adds nothing; otherwise exactly one AttributesNode is added, and it
        /// receives one child per candidate in list order.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode candidates = new AttributesNode(this, this.FormDesignerPart);
                this.AddNewChild(candidates);
                foreach (AbstractAttribute candidate in candidateAttributes)
                    AddAttribute(candidate, candidates, useAttributes);
            }
        }

        /// <summary>
        /// The parent grid decides the node type in priority order: a grid SDT gives SDT variables,
        /// then useAttributes gives attribute nodes, and otherwise variable nodes are built.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            // The SDT branch wins even when useAttributes is true, and it copies only the field
            // and internal name, not visibility.
            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode sdtVar = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdtVar.SDT = ((BaseGridNode)this.Parent).GridSDT;
                sdtVar.CandidateInternalName = att.CandidateInternalName;
                sdtVar.Field = att.Field;
                atts.AddNewChild(sdtVar);
                return;
            }
            if (useAttributes)
            {
                // In attribute mode, candidates whose BasedOn kind is not Attribute are skipped
                // without any node being added.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode attNode = new AttributeNode(atts, atts.FormDesignerPart);
                    attNode.CandidateInternalName = att.CandidateInternalName;
                    // The attribute is referenced by the object key taken from the candidate's
                    // BasedOn.
                    attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attNode.Visible = att.VisibleDefault;
                    atts.AddNewChild(attNode);
                }
                return;
            }
            VariableNode varNode = new VariableNode(atts, atts.FormDesignerPart);
            varNode.CandidateInternalName = att.CandidateInternalName;
            varNode.BasedOn = att.BasedOn;
            varNode.Visible = att.VisibleDefault;
            // The two load flags are independent; a grid with both a transaction and a data
            // provider sets both on the same variable.
            if (((BaseGridNode)this.Parent).BaseTrn != null)
            {
                varNode.LoadFromAttribute = true;
            }
            if (((BaseGridNode)this.Parent).DataProvider != null)
            {
                varNode.LoadFromDataProvider = true;
            }
            atts.AddNewChild(varNode);
        }

        /// <summary>
        /// A fixed identifier returned for every instance of this node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20120;
        }

        /// <summary>
        /// Implemented explicitly, so the interface member just returns the node's own designer
        /// part.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            get { return base.FormDesignerPart; }
        }
    }
}

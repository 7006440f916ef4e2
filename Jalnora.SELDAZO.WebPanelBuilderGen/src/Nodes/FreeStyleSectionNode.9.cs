/*
 * Designer node for a free-style section inside a grid node. It keeps paging settings and
 * per-device column counts in the node's property bag, and answers their defaults and visibility
 * itself. Paging properties go to ContentPagePropertiesBasicFunctions. The four device column
 * counts fall back to Columns and are shown only for the default web form generator. It also
 * supplies the grid and attribute commands. InferGridContentFromAttributes builds one
 * AttributesNode and lets AddAttribute pick an SDT variable, a variable or an attribute child for
 * each candidate, based on the parent grid's settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common;
using Artech.Common.Framework;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.Common.Events;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Layout.Devices;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// InternalNameVisible = false keeps this node's internal name out of view in the designer.
    /// </summary>
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        #region Modelo
        #region Properties

        /// <summary>
        /// Reads and writes the "Page" entry of the property bag. GetDefaultValue and
        /// IsVisibleProperty below pass this name, along with PagingMode, ScrollBar and
        /// PageOptions, to ContentPagePropertiesBasicFunctions.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        [Description("Rows Per Page")]
        [BaseDesignerNodeVisibleResolver("")]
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

        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        [NodePropertyDefinition]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            set { SetPropertyValue("ScrollBar", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        [NodePropertyDefinition]
        public string PageOptions
        {
            get { return GetPropertyValue<string>("PageOptions"); }
            set { SetPropertyValue("PageOptions", value); }
        }


        #region DeviceProperties

        /// <summary>
        /// Base column count, 1 by default. GetDefaultValue returns this value as the default of
        /// each per-device count below.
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
        /// Like the other three device counts, its default is read from Columns. It is visible only
        /// when the root web form uses the default generator.
        /// </summary>
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [Category("Appearance")]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }
        #endregion
        #endregion
        #endregion

        #region Funciones - Métodos
        /// <summary>
        /// Because of the 'as' cast, this is null when the parent is not a BaseGridNode.
        /// AddAttribute dereferences the result directly, so that method expects a grid parent.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return Parent as BaseGridNode;
        }
        #region Commands

        /// <summary>
        /// Iterator method: each enumeration builds eight new command objects, always in this fixed
        /// order.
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

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Returns true only when a default was found. The four paging names return the helper's
        /// own result and value. The four device counts copy the current Columns, so with Columns =
        /// 4, ColumnsMedium defaults to 4. Any other name yields null and false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Page":
                case "PagingMode":
                case "ScrollBar":
                case "PageOptions":
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);

                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    // A boxed int is never null, so the check at the end always reports success
                    // for these four names.
                    value = GetPropertyValue<int>("Columns");
                    break;

                default:
                    value = null;
                    break;
            }

            // Only the device-count and unknown-name cases reach here, because the paging case
            // returns early.
            return value != null;
        }
        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Decides whether a property is shown in the grid. Any name without a case here throws
        /// instead of returning false.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Page":
                case "PagingMode":
                case "PageOptions":
                case "ScrollBar":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this as IContentPageProperties);

                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    {
                        // Visibility depends on the generator of the designer's root web form, not
                        // on this node's own state. The comparison is against the enum's zero
                        // value.
                        WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;
                        return (webForm.WebFormGenerator == default(WebFormGenerators_Enum));
                    }
            }

            // The message includes the property name and this node's Path. A new property that
            // uses a visible resolver needs a case above, or showing it fails here.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }
        #endregion
        /// <summary>
        /// Does nothing on a null or empty list. Otherwise it adds exactly one AttributesNode under
        /// this section. Each candidate then adds at most one child, depending on the branch
        /// AddAttribute takes.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode atts = new AttributesNode(this, FormDesignerPart);
                AddNewChild(atts);

                foreach (AbstractAttribute att in candidateAttributes)
                    AddAttribute(att, atts, useAttributes);
            }
        }

        #region Métodos Redefinidos

        /// <summary>
        /// Retrieves the help page ID associated with the node
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20120;
        }
        /// <summary>
        /// Branches are checked in order. When the parent grid has an SDT, every candidate becomes
        /// an SDT variable, whatever useAttributes says. Without an SDT and with useAttributes
        /// false, it becomes a variable. With useAttributes true, a node is added only when the
        /// candidate is based on an attribute, so any other candidate adds nothing.
        /// </summary>
        void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            if (GetParentBaseGridNode().GridSDT != null)
            {
                SDTVariableNode sdtVar = new SDTVariableNode(atts, atts.FormDesignerPart);
                // Binds the new variable to the grid's SDT and to the candidate's field.
                sdtVar.SDT = GetParentBaseGridNode().GridSDT;
                sdtVar.CandidateInternalName = att.CandidateInternalName;
                sdtVar.Field = att.Field;
                atts.AddNewChild(sdtVar);
            }
            else if (!useAttributes)
            {
                VariableNode trnVar = new VariableNode(atts, atts.FormDesignerPart);
                trnVar.CandidateInternalName = att.CandidateInternalName;
                // The variable copies the candidate's BasedOn description and its default
                // visibility.
                trnVar.BasedOn = att.BasedOn;
                trnVar.Visible = att.VisibleDefault;
                // These two flags are set independently, so a grid with both a base transaction
                // and a data provider marks the variable as loading from both.
                if (GetParentBaseGridNode().BaseTrn != null)
                    trnVar.LoadFromAttribute = true;
                if (GetParentBaseGridNode().DataProvider != null)
                    trnVar.LoadFromDataProvider = true;
                atts.AddNewChild(trnVar);
            }
            else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
            {
                AttributeNode attNode = new AttributeNode(atts, atts.FormDesignerPart);
                attNode.CandidateInternalName = att.CandidateInternalName;
                // Builds the attribute reference from the object key carried in the candidate's
                // BasedOn.
                attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                attNode.Visible = att.VisibleDefault;
                atts.AddNewChild(attNode);
            }
        }
        #endregion


        #endregion

        #region Implementación de Interfaz

        #region IContentPageProperties Members

        /// <summary>
        /// Explicit interface member that exposes the inherited FormDesignerPart. IsVisibleProperty
        /// passes this node as IContentPageProperties to the shared helper, which reaches it
        /// through this member.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            get { return FormDesignerPart; }
        }

        #endregion
        #endregion
    }
}

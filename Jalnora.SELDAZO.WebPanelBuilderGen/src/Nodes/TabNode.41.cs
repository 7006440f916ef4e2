/*
 * Defines a container node in the web panel designer tree. It is registered as "Tab" and declares
 * two container controls. It keeps two properties in the base property bag and answers the
 * designer's questions about their defaults and visibility. It limits which add commands and child
 * node types are offered, depending on whether the node sits under a filters or attributes
 * section. It builds form text by passing itself to WebFormHelper: a plain attributes-section
 * form, or a responsive abstract form placed in its main responsive table control.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Container Nodes

    /// <summary>
    /// The two ControlDef entries declare container controls whose names embed {InternalName}.
    /// GetAbstractWebForm looks up the first one by its id, "MainTabResponsiveTable", so that id
    /// string must stay in step with the attribute.
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Description")]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Variable, "MaintabResponsiveTable_{InternalName}")]
    [ControlDef("TabControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Variable, "{InternalName}_TabControl")]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {

        #region Properties

        /// <summary>
        /// The resolver is tied to InternalName, and GetDefaultValue below copies InternalName from
        /// the property bag. An unset title therefore shows the node's internal name.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("InternalName")]
        [NodePropertyDefinition, System.ComponentModel.Description("Title")]
        public string Description
        {
            get
            {
                return base.GetPropertyValue<string>("Description");
            }

            set
            {
                base.SetPropertyValue("Description", value);
            }
        }
    
        /// <summary>
        /// The default is resolved again on "OnAddOrRemoveNode" and visibility on "OnParentChange".
        /// Both are answered by the GetDefaultValue and IsVisibleProperty switches in this class.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]            
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }

            set
            {
                base.SetPropertyValue("ResponsiveSizes", value);
            }
        }
    
        #endregion

        #region IIsVisibleProperty

        /// <summary>
        /// Only ResponsiveSizes has a visibility rule. Any other property name throws, so a
        /// visibility resolver added to another property needs its own branch here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
            {
                // If the designer part or its root is missing, or the root is not a WebFormNode,
                // control falls through to return true and the property stays visible. Otherwise
                // it is shown only for the GeneXusSD generator.
                WebFormNode webFormNode =  FormDesignerPart?.RootElement as WebFormNode;
                if (webFormNode != null)
                    return webFormNode.WebFormGenerator == WebFormGenerators_Enum.GeneXusSD;
            }
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));

            return true;
        }

        #endregion

        #region IGetDefaultValue
        /// <summary>
        /// Description reports success even when InternalName is null. ResponsiveSizes reports
        /// success only when the helper returns a non-null value, which is why its case breaks to
        /// the final check instead of returning. Unknown names throw.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Description":
                    value = properties.GetPropertyValue<string>("InternalName");
                    return true;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return value != null;
        }

        #endregion

        #region Nodecommands

        /// <summary>
        /// Lazy iterator. Under an AttributesNode or FiltersNode ancestor it yields nothing.
        /// Elsewhere it yields eight add commands, one new instance of each per enumeration.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands() 
        {
            if (this.IsInsideParentType<AttributesNode>())
                yield break;
            if (this.IsInsideParentType<FiltersNode>())
                yield break;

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

        #region IDesignerNode

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when the title is null or empty, so the tree
                // never shows a blank label.
                return string.IsNullOrEmpty(this.Description) ? base.InternalCaption : this.Description;
            }
        }

        public override int GetHelpPageId()
        {
            return 19978;
        }

        #endregion

        #region Generator

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sbContent = new StringBuilder();
            // The helper appends into the builder passed by reference. Only what it writes is
            // returned, so this node adds no wrapper markup of its own.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sbContent, webFormPart);

            return sbContent.ToString();
        }

        /// <summary>
        /// Method that Generate Abstract WebForm for a WebPanel
        /// </summary>
        /// <param name="webFormPart">WebFormPart</param>
        /// <returns>Abstract Form for a WebPanel without HTML structural tags</returns>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sbContent = new StringBuilder();
            // The id here matches the first ControlDef on the class. The resolved name becomes the
            // container for the responsive layout, and the current ResponsiveSizes value is handed
            // to the helper with it.
            string controlName = GetControlNameFromId("MainTabResponsiveTable");

            WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, ResponsiveSizes, this, ref sbContent, webFormPart);

            return sbContent.ToString();
        }

        #endregion

        /// <summary>
        /// The filters check comes first, so a tab under both a filters and an attributes ancestor
        /// gets only the four filter types plus the four common containers. Under attributes alone,
        /// field-level nodes are added before the general list. SDTVariableNode is offered only
        /// when the node is inside an SDT.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                if (this.IsInsideParentType<AttributesNode>())
                {
                    yield return typeof(VariableNode);
                    yield return typeof(AttributeNode);
                    yield return typeof(ActionNode);
                    yield return typeof(ComboNode);
                    yield return typeof(TextBlockNode);
                }

                yield return typeof(ActionsNode);
                yield return typeof(AttributesNode);
                yield return typeof(WebComponentNode);
                yield return typeof(EmbeddedPageNode);
                yield return typeof(ImageNode);
                yield return typeof(TextBlockNode);
                yield return typeof(GridNode);
                yield return typeof(LayoutGridNode);
                yield return typeof(LayoutContentNode);
                yield return typeof(FreeStyleGridNode);
                yield return typeof(MultipleSelectionNode);
                yield return typeof(UserRegionNode);
                yield return typeof(QueryViewerNode);
                yield return typeof(WizardMainNode);

                // Sdt inside attributes
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }

            // These four layout containers are yielded in every branch, so they can always be
            // added as children.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }
    }

    #endregion
}

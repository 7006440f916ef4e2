/*
 * Defines the designer node declared as "Tab" for a web panel tree, holding its Description and
 * ResponsiveSizes values in the node's property bag by name. The designer calls IsVisibleProperty
 * and GetDefaultValue with a property name to resolve those two properties. The node produces
 * either classic or responsive form markup by passing itself to WebFormHelper. Which child node
 * types and add commands it offers depends on whether it sits inside a FiltersNode or an
 * AttributesNode ancestor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Support;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using Artech.Architecture.Common.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Artech.Architecture.Common.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
		/// <summary>
		/// Declares the two table controls this node owns, with name templates built from the
		/// node's InternalName; GetAbstractWebForm looks up the second one by its id
		/// "MainTabResponsiveTable".
		/// </summary>
		[ControlDef("TabControl", ControlType_Enum.Table, ControlVisibilityType_Enum.AllWebForms, "{InternalName}_TabControl", true)]
		[ControlDef("MainTabResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.AllWebForms, "MaintabResponsiveTable_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Description")]
    public class TabNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetRowsCells
    {
        #region "Node properties"

        /// <summary>
        /// Stored under the key "Description"; when unset, GetDefaultValue supplies the node's
        /// InternalName, and InternalCaption shows this text in place of the base caption.
        /// </summary>
        [DescriptionAttribute("Title")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("InternalName")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Its default comes from WebFormHelper in GetDefaultValue, and IsVisibleProperty shows it
        /// only when the root form uses the abstract generator.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }


        #endregion

        #region "Node property overrides"

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only "ResponsiveSizes" is resolved here; any other name throws with the name and
            // this node's Path, so a visibility resolver added to another property needs its own
            // branch.
            if (propertyName == "ResponsiveSizes")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebForm;
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The out value must be set before every return, so it starts as null for the throwing
            // branch.
            value = null;

            if (propertyName == "ResponsiveSizes")
            {
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                // Returns false when the helper yields no value, so the designer is told no
                // default exists rather than given null.
                return value != null;
            }
            else if (propertyName == "Description")
            {
                // Reads InternalName from the bag passed in, not from this node, and reports
                // success even if that value is null.
                value = properties.GetPropertyValue<string>("InternalName");
                return true;
            }
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        #endregion

        #region "WebForm generators"

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder  wf = new StringBuilder();
            // The helper appends to the builder passed by reference, so the result is whatever it
            // wrote, empty if nothing.
            WebFormHelper.GenerateAttributesInFormSection(this, ref wf, webFormPart);
            return wf.ToString();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder wf = new StringBuilder();
            // Uses the resolved name of the "MainTabResponsiveTable" control and the current
            // ResponsiveSizes, which may be the resolved default.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref wf, webFormPart);

            return wf.ToString();
        }

        #endregion

        #region "Childs restrictions"

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // The FiltersNode check comes first, so a tab with both ancestors gets the filter
            // list. Inside filters the result is Variable, Action, Combo, TextBlock plus the four
            // shared types, eight in all.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside attributes, five field-level types come before the fourteen general ones.
                // Elsewhere only the fourteen general types plus the four shared ones are offered,
                // eighteen in all, or nineteen inside an SDT.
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
                // SDTVariableNode is offered only when this node lies within an SDT, as checked by
                // CommonHelpers.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // These four container and separator types are yielded on every path.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        #endregion

        #region "Commands"

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Inside an attributes or filters section the sequence is empty, so no add commands
            // appear there.
            if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
            {
                yield break;
            }
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddSDT();
            yield return new CommandAddMultipleSelection();
        }

        public override string InternalCaption
        {
            get
            {
                // A null or empty Description falls back to the base caption, so the tree never
                // shows a blank label.
                if (String.IsNullOrEmpty(Description))
                {
                    return base.InternalCaption;
                }
                else
                {
                    return Description;
                }
            }
           
        }

        #endregion

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {


            // Returns a fixed constant for every tab node, regardless of its properties or
            // position.
            return 19978;

        }


    }
}

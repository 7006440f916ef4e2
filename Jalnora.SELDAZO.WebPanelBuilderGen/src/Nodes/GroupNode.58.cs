/*
 * Describes a titled group container in a web panel designer tree and produces its layout markup
 * in two forms. The classic form is wrapped by WebForm begin/end group calls, and the responsive
 * form by WebLayoutHelper calls using control names from the class-level ControlDef entries.
 * Property values live in the base node's property bag. Defaults and visibility come from the
 * GetDefaultValue and IsVisibleProperty callbacks, which throw for any property name they do not
 * handle. The child node types and designer commands it offers change when a FiltersNode or
 * AttributesNode is an ancestor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using SELDAZO.Packages.Editors.UI.Serializer;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using System.Text.RegularExpressions;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The control ids "GroupControl" and "GroupMainTabResponsiveTable" declared here are the ones
    /// GetAbstractWebForm resolves through GetControlNameFromId, so renaming either id means
    /// changing both places.
    /// </summary>
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameDescription="ControlName", InternalNameVisible=true, CaptionProperties="Caption")]
    [ControlDef("GroupControl", ControlType_Enum.DIV, ControlVisibilityType_Enum.Optional_View_Popup, "{InternalName}", true)]
    [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.DIV, ControlVisibilityType_Enum.Optional_View_Popup, "MainGroupResponsiveTable_{InternalName}", true)]
    public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        [Description("Title")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")] 
        public string Caption
        {
            get { return base.GetPropertyValue<string>("Caption"); }
            set { this.SetPropertyValue("Caption", value); }
        }

        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.WebPanel)]
        [DefaultValue("Group_Tabular")]
        [Description("Class")]
        [Category("Appearance")]
        public ClassType Theme
        {
            // Read through GetClassType rather than GetPropertyValue; the generators still check
            // for null before calling ToString.
            get { return (ClassType)BaseDesignerNode.GetClassType(this, "Theme"); }
            set { this.SetPropertyValue("Theme", value); }
        }
        
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // ResponsiveSizes is shown only when the root WebFormNode uses the responsive
            // generator. Any other property name reaching this resolver throws, so a new property
            // marked with a visibility resolver needs its own branch here.
            if (propertyName == "ResponsiveSizes")
            {
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebForm_Responsive;
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    {
                        // Inserts a space wherever a lowercase letter is directly followed by an
                        // uppercase one. For example, "CustomerData" becomes "Customer Data",
                        // while "ABCDef" has no such pair and stays unchanged.
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2"); 
                        break;
                    }
                case "ResponsiveSizes":
                    {
                        value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                        break;
                    }
                default:
                    {
                        // The out parameter must be assigned before the throw for the method to
                        // compile.
                        value = null;
                        throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
                    }
            }
            // Reports success only when a non-null default was produced, so a null from the
            // ResponsiveSizes helper yields false.
            return (value != null ? true : false);
        }

        public string[][] GetRowsCells()
        {
            return (string[][])WebFormHelper.GetRowsCells(this);
        }

        public override string InternalCaption
        {
            get 
            {
                // An empty or null Caption falls back to the base caption, so the tree always
                // shows some label.
                if (string.IsNullOrEmpty(this.Caption))
                    return base.InternalCaption;
                else
                    return this.Caption; 
            }
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // The classic form names the group by InternalName directly, and a missing Theme
            // becomes an empty class string. The begin, body and end order must be kept so the
            // attribute content lands inside the group.
            sb.Append(WebForm.BeginGroup(this.InternalName, (null == this.Theme ? string.Empty : this.Theme.ToString()), this.Caption));
            // The builder is passed by reference so the helper appends the section's child markup
            // in place between the group markers.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append(WebForm.EndGroup());
            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // Unlike GetWebForm, the group name here is the control name resolved from the
            // "GroupControl" definition, which is built from the InternalName template.
            sb.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), (null == this.Theme ? string.Empty : this.Theme.ToString()), this.Caption));
            // The inner responsive table is named from its own ControlDef and laid out using this
            // node's ResponsiveSizes value.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), this.ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndGroup());
            return sb.ToString();
        }

        #region IGetCommands Members

        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
        {
            // Groups under an attributes or filters section offer no add commands; elsewhere the
            // eight grid, attribute, SDT and multiple-selection commands are yielded lazily in
            // this order.
            if (this.IsInsideParentType<AttributesNode>())
                yield break;
            if (this.IsInsideParentType<FiltersNode>())
                yield break;

            yield return new WebPanelBuilderGen.Commands.CommandAddGridFromTransaction();
            yield return new WebPanelBuilderGen.Commands.CommandAddGridFromDataProvider();
            yield return new WebPanelBuilderGen.Commands.CommandAddGridFromSDT();

            yield return new WebPanelBuilderGen.Commands.CommandAddAttributesFromTransaction();
            yield return new WebPanelBuilderGen.Commands.CommandAddAttributesFromDataProvider();
            yield return new WebPanelBuilderGen.Commands.CommandAddAttributesFromSDT();

            yield return new WebPanelBuilderGen.Commands.CommandAddSDT();
            yield return new WebPanelBuilderGen.Commands.CommandAddMultipleSelection();
        }

        #endregion

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Under a filters section only simple input and text children are allowed, plus the
            // four container types that every group accepts at the end.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes section, the field-level types are added on top of the
                // general list, so TextBlockNode is yielded twice in that case.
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
                // SDT variable children are offered only when the group sits inside an SDT, and
                // never under a filters section.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // These four layout container types are allowed in every context, which is why nested
            // groups are always possible.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        #region IBaseDesignerNode Members

        public override int GetHelpPageId()
        {
            return 19922;
        }

        #endregion
    }
}

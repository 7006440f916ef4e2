/*
 * Models a titled group container in a web panel designer tree and renders it as group markup that
 * wraps its contents. It exposes Caption, Theme and ResponsiveSizes, and supplies their default
 * values and visibility through the resolver callbacks that the property attributes name.
 * GetWebForm and GetAbstractWebForm share one shape: open a group, let WebFormHelper emit the
 * enclosed section into the same builder, then close the group. The child node types and designer
 * commands offered depend on whether the group sits under a FiltersNode or an AttributesNode.
 */
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using Genexus = Jalnora.Genexus.Common;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Group", false,
       typeof(LanviRa.Resources.Icons), "Group",
        CaptionProperties = new string[1] { "Caption" },
        InternalNameDescription = "ControlName",
        InternalNameVisible = true)
    ]
    [ControlDef("GroupControl", visibility: ControlVisibilityType_Enum.OnlyInDatailedTree, type: ControlType_Enum.Container)]
    [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.OnlyInDatailedTree, "MainGroupResponsiveTable_{InternalName}", true)]
    public class GroupNode : BaseDesignerNode,
        IWebFormGenerator,
        IAbstractWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
        INodeGetDefaultValue,
        INodeIsVisibleProperty,
        IGetRowsCells
    {

        #region Properties

        [NodePropertyDefinition]
        [Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        [Category("Appearance")]
        [Description("Class")]
        [BaseClassType(BaseClassTypesEnum.ControlClass)]
        [DefaultValue("Group_Tabular")]
        [NodePropertyDefinition]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion

        #region Designer Methods
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
            {
                // ResponsiveSizes is shown only when the root web form uses the v12 generator,
                // which is the generator whose output consumes it.
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.v12;
            }

            // Only ResponsiveSizes declares a visibility resolver, so any other name reaching here
            // is treated as a designer error.
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    // Inserts a space wherever a lowercase letter is followed by an uppercase one,
                    // so "CustomerGroup" becomes "Customer Group" and "customerID" becomes
                    // "customer ID".
                    value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));//Unexpected property       
            }
            // Reports a default only when one was produced; a null result tells the caller that no
            // default applies.
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        public override string InternalCaption
        {
            get
            {
                // An unset or empty Caption falls back to the base node caption, so the tree never
                // shows a blank label.
                if (string.IsNullOrEmpty(Caption))
                {
                    return base.InternalCaption;
                }
                else
                {
                    return this.Caption;
                }
            }
        }

        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sbWf = new StringBuilder();
            // A null Theme is written as an empty class name rather than failing.
            sbWf.Append(WebForm.BeginGroup(this.InternalName, (this.Theme != null ? this.Theme.ToString() : string.Empty), this.Caption));

            // The section content must be appended between BeginGroup and EndGroup so that it ends
            // up nested inside the group.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sbWf, webFormPart);

            sbWf.Append(WebForm.EndGroup());
            return sbWf.ToString();
        }

        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sbWf = new StringBuilder();


            sbWf.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), (this.Theme != null ? this.Theme.ToString() : string.Empty), this.Caption));

            // Unlike GetWebForm, the abstract layout wraps the contents in a named responsive
            // table sized by ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), this.ResponsiveSizes, this, ref sbWf, webFormPart);

            sbWf.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());

            return sbWf.ToString();
        }

        #endregion

        #region Abstract methods Implementation

        // Lists the node types allowed as children. Under a FiltersNode, only four input-style
        // types are allowed, plus the four container types at the end. Elsewhere, the full list of
        // content types is offered. Inside an AttributesNode, the field types are added before
        // that list, so TextBlockNode appears twice.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            GroupNode group = this;

            if (group.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                if (group.IsInsideParentType<AttributesNode>())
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

                // SDTVariableNode is offered only when the group lies inside an SDT, and never
                // under filters.
                if (CommonHelpers.IsInsideSDT(group))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // These container and separator types are allowed in every context.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            var group = this;
            // Inside attributes or filters sections, no commands are offered, so these grid and
            // attribute generators appear only for top-level groups.
            if (group.IsInsideParentType<AttributesNode>() ||
                group.IsInsideParentType<FiltersNode>())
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

        #region Generator command utils

        public override int GetHelpPageId()
        {
            // Fixed help page identifier for this node type.
            return 19922;
        }

        #endregion
    }
}

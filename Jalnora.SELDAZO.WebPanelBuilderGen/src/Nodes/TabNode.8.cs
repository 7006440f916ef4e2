/*
 * Represents a tab in the web panel designer tree and produces its web form markup by handing the
 * work to WebFormHelper. The children a tab accepts and the commands it offers depend on its
 * ancestors. Inside a Filters or Attributes section it takes only field-like children and offers
 * no commands; elsewhere it accepts layout, grid and component nodes. ResponsiveSizes is visible
 * only when the root web form uses the responsive generator, and GetAbstractWebForm writes those
 * sizes for the MainTabResponsiveTable control.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef attributes declare optional panel controls whose name templates are built
    /// around {InternalName}; GetAbstractWebForm looks up the second one by its id.
    /// </summary>
    [NodeDefinitionAttribute("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Description")]
    [ControlDefAttribute("TabControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Optional, "{InternalName}_TabControl", true)]
    [ControlDefAttribute("MainTabResponsiveTable", ControlType_Enum.Panel, ControlVisibilityType_Enum.Optional, "MaintabResponsiveTable_{InternalName}", true)]
    public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
    {
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [NodePropertyDefinition]
        [Description("Title")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only ResponsiveSizes has a visibility resolver here. Any other name throws, so a new
            // property marked with a visible resolver needs its own branch.
            if (propertyName == "ResponsiveSizes")
            {
                // Visibility follows the root web form's generator setting: the property is shown
                // only when that generator is Responsive.
                return (FormDesignerPart?.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
            }
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Description")
            {
                // Description defaults to the node's InternalName and reports success even when
                // that value is null.
                value = properties.GetPropertyValue<string>("InternalName");
                return true;
            }
            else if (propertyName == "ResponsiveSizes")
            {
                // This branch does not return at once; the helper's result counts as a default
                // only when it is non-null (see the final return).
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));

            // A null value means no default was found for ResponsiveSizes; Description has already
            // returned true above.
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sbReturn = new StringBuilder();
            // The builder is passed by ref so the helper appends the tab's attribute markup to it.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sbReturn, webFormPart);
            return sbReturn.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sbReturn = new StringBuilder();
            //Responsive design viewports
            string controlName = GetControlNameFromId("MainTabResponsiveTable");
            // The control id is first turned into the concrete control name from the class-level
            // ControlDef; the helper then appends the responsive attributes for that name using
            // the current ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, ResponsiveSizes, this, ref sbReturn, webFormPart);
            return sbReturn.ToString();
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // The Filters check runs first. Under Filters a tab gets only these four types plus
            // the four container types that are yielded at the end in every case.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Under Attributes, field-like types are added before the general list, so
                // TextBlockNode is yielded twice in this path.
                if (this.IsInsideParentType<AttributesNode>())
                {
                    yield return typeof(VariableNode);
                    yield return typeof(AttributeNode);
                    yield return typeof(ActionNode);
                    yield return typeof(ActionGroupNode);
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
                // SDTVariableNode is offered only when this tab sits inside an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                    yield return typeof(SDTVariableNode);
            }
            // These container types are allowed in every context, so tabs can nest groups, columns
            // and further tab sets.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Under Attributes or Filters the sequence ends empty, so none of the grid or
            // attribute generation commands appear there.
            if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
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

        public override string InternalCaption
        {
            get
            {
                // The tree caption shows Description when it is set and falls back to the base
                // caption when it is null or empty.
                if (string.IsNullOrEmpty(Description))
                    return base.InternalCaption;
                return Description;
            }
        }

        public override int GetHelpPageId()
        {
            // Returns a constant help page identifier for this node type.
            return 19978;
        }
    }
}

/*
 * Models a titled group container in the web panel designer. Its properties live in the node's
 * property bag, and their default values and visibility come from GetDefaultValue and
 * IsVisibleProperty. GetWebForm and GetAbstractWebForm each open a group, emit the attributes
 * section through WebFormHelper, and then close the group. Which child node types the group
 * accepts depends on whether it sits inside a filters or attributes section.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.ICInterfaces;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two control definitions give the ids that GetAbstractWebForm resolves through
    /// GetControlNameFromId; their name templates derive from the node's internal name.
    /// </summary>
    [NodeDefinition("Group", false, "Group",
        InternalNameDescription = "ControlName",
        InternalNameVisible = true,
        CaptionProperties = "Caption"),
        ControlDef("GroupControl", ControlType_Enum.Group, ControlVisibilityType_Enum.NotHidden, "{InternalName}", true),
        ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Group, ControlVisibilityType_Enum.NotHidden, "MainGroupResponsiveTable_{InternalName}", true)
    ]
    public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        [Description("Title")]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Group)]
        [Description("Class")]
        [Category("Appearance")]
        [DefaultValue("Group_Tabular")]
        public ClassType Theme
        {
            // The theme is read through GetClassType rather than straight from the property bag.
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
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
            // Only ResponsiveSizes has a visibility rule: it is shown when the root web form uses
            // the Bootstrap generator. Any other property name throws.
            if (propertyName == "ResponsiveSizes")
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap;
            else
                throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }


        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            if (propertyName == "Caption")
            {
                string valueInternalName;
                if ((valueInternalName = properties.GetPropertyValue<string>("InternalName")) != null)
                {
                    // Inserts a space wherever a lowercase letter is followed by an uppercase one,
                    // so "myGroupName" becomes "my Group Name"; runs of capitals such as "ABCDef"
                    // stay unchanged.
                    value = System.Text.RegularExpressions.Regex.Replace(valueInternalName, "([a-z])([A-Z])", "$1 $2");
                }
            }
            else if (propertyName == "ResponsiveSizes")
            {
                // The default comes from the helper's rule for attribute sections, evaluated
                // against this node.
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
                throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

            // Returns false when no default could be produced, for example a Caption request where
            // InternalName is null.
            return value != null;
        }

        public string[][] GetRowsCells()
        {
          return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Gets the internal caption shown for this node in the designer.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                // A null or empty caption falls back to the base caption, so the designer never
                // shows a blank label.
                if (string.IsNullOrEmpty(this.Caption))
                    return base.InternalCaption;

                return Caption;
            }
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder value = new StringBuilder();

                // A null theme is passed as an empty class name; the attributes output must come
                // after BeginGroup so that it lands inside the group.
                value.Append(WebForm.BeginGroup(this.InternalName, (this.Theme != null ? this.Theme.ToString() : string.Empty), this.Caption));
                WebFormHelper.GenerateAttributesInFormSection(this, value, webFormPart);

            // Closing last keeps the begin and end markers balanced around the attributes section.
            value.Append(WebForm.EndGroup());

            return value.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder value = new StringBuilder();
            
            // Control names come from the ControlDef ids declared on the class rather than from
            // InternalName directly.
            value.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), this.Theme!=null?this.Theme.ToString():string.Empty, this.Caption));

            // The responsive table gets its own control name and this node's ResponsiveSizes. The
            // builder is passed by ref so the helper can append to it.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), this.ResponsiveSizes, this, ref value, webFormPart);
            
            value.Append(WebLayoutHelper.EndGroup());

            return value.ToString();
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Inside a filters section, only these eight types are allowed, and yield break skips
            // the general list.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
                yield return typeof(GroupNode);
                yield return typeof(ColumnsNode);
                yield return typeof(TabsNode);
                yield return typeof(LineSeparatorNode);
                yield break;
            }

            // Inside an attributes section, these types are added and the general list follows, so
            // TextBlockNode is yielded twice there.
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

            // SDT variable children are offered only when the group is nested inside an SDT.
            if (SDTHandlingHelper.IsInsideSDT(this))
                yield return typeof(SDTVariableNode);

            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public override int GetHelpPageId()
        {
            return 19922;
        }
    }
   
}

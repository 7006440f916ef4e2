/*
 * A designer node for a captioned, themed group container in a web form layout tree. Its Caption,
 * Theme and ResponsiveSizes values are read from and written to the base node's property bag by
 * string key. The interface methods supply a default value and a visibility answer for particular
 * properties by name. It renders the group in two forms: classic web form markup and an abstract,
 * responsive layout. The child node types and the commands it offers depend on whether the group
 * sits inside a FiltersNode or an AttributesNode ancestor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Collections;
using System.Text.RegularExpressions;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Enums;

using Artech.Architecture.Common.Persistence;
using Artech.Framework.Library.Attributes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;
using Artech.Genexus.Common.Parts;
using Artech.Awt.Misc;
using Artech.UI.Framework.Forms;
using Artech.Common.Properties;
using Artech.Core.Persistence;
using Artech.Architecture.Common.Properties;
using Artech.Common.Expressions;
using Artech.Architecture.UI.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Imaging;
using Artech.Common.Exceptions;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Services;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Log;
using Artech.UI.Framework;
using Artech.Genexus.Common.Layout;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.UI.Framework.Selectors;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Two control definitions are registered. GetAbstractWebForm looks both up by their
    /// identifiers, "GroupControl" and "GroupMainTabResponsiveTable", through GetControlNameFromId.
    /// The second one's name pattern prefixes the internal name with MainGroupResponsiveTable_.
    /// </summary>
    [NodeDefinition(
        "Group",
        false,
        "LanviRa.Resources.Icons, Group",
        typeof(Icons),
        InternalNameDescription = "ControlName",
        InternalNameVisible = true,
        CaptionProperties = "Caption"
        )]
    [ControlDef("GroupControl", ControlType_Enum.Tabular, ControlVisibilityType_Enum.WebControl, "{InternalName}", true)]
    [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Tabular, ControlVisibilityType_Enum.WebControl, "MainGroupResponsiveTable_{InternalName}", true)]
    public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
        public string Caption
        {
            // The bag key must stay "Caption", because GetDefaultValue matches on that same
            // string.
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        [NodePropertyDefinition()]
        [Category("Appearance")]
        [DefaultValue("Group_Tabular")]
        [Description("Class")]
        [BaseClassType(BaseClassTypesEnum.WebTheme)]
        public ClassType Theme
        {
            // GetClassType can yield null, so both render methods fall back to an empty theme
            // string instead of calling ToString on it.
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

         /// <summary>
         /// IsVisibleProperty and GetDefaultValue both recognize this property by the literal name
         /// "ResponsiveSizes". Renaming it means updating those string checks too.
         /// </summary>
         [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
            {
                // The property is shown only when the root form's generator is WebDotNet. This
                // assumes the root element is a WebFormNode; any other root makes the cast yield
                // null before the comparison.
                return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebDotNet);
            }
            else
            {
                // Any other property name reaching this resolver is treated as a configuration
                // error and raises an exception rather than defaulting to visible.
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "ResponsiveSizes")
            {
                // The responsive default is computed from the node's current position by the
                // helper, so it can change as the node is moved.
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else if (propertyName == "Caption")
            {
                // A space is inserted between each lowercase letter and the uppercase letter after
                // it. For example, "CustomerInfo" becomes "Customer Info", and "aBcD" becomes "a
                // Bc D". A run of capitals such as "URLField" has no lowercase-to-uppercase pair
                // and stays unchanged.
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            // Returns true only when a non-null value was produced. A null from the
            // responsive-sizes helper therefore reports "no default" instead of storing null.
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
                // A null or empty Caption falls back to the base caption, so the tree never shows
                // a blank label.
                if (string.IsNullOrEmpty(Caption))
                    return base.InternalCaption;

                return Caption;
            }
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // The group is opened with the raw internal name, the theme string and the caption.
            // The helper then appends the child content into the same builder by reference, and
            // EndGroup closes it. Reordering these steps would leave children outside the group.
            sb.Append(
                WebForm.BeginGroup(InternalName, Theme != null ? Theme.ToString() : string.Empty, Caption));
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append(WebForm.EndGroup());
            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // Unlike GetWebForm, the abstract form uses the resolved control names rather than
            // InternalName. The inner responsive table receives this node's ResponsiveSizes so
            // that children are laid out in sized cells.
            sb.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, Caption));
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), this.ResponsiveSizes, this, ref sb, webFormPart);

            sb.Append(WebLayoutHelper.EndGroup());
            return sb.ToString();
        }

        /// <summary>
        /// To set which node can be child of this element
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Inside a filters section only input-style children are allowed, plus the shared
            // containers at the end. The general list is skipped.
            if (IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes section the attribute-oriented children are added, and the
                // general list below still follows.
                if (IsInsideParentType<AttributesNode>())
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
                // SDT variable children are offered only when this group lies within an SDT
                // context.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }
            // These layout containers, including nested groups, are allowed in every placement.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Groups inside attributes or filters sections offer no commands; the iterator ends
            // with an empty sequence.
            if (IsInsideParentType<AttributesNode>() || IsInsideParentType<FiltersNode>())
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

        public override int GetHelpPageId()
        {
            // A fixed help page identifier is returned, independent of the node's state or
            // placement.
            return 19922;
        }
    }
}

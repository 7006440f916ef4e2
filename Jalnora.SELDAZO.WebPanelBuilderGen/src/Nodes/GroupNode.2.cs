/*
 * Defines a designer node for a titled group section. The group wraps other layout nodes and
 * writes their markup for two generators: GetWebForm for the classic web form and
 * GetAbstractWebForm for the responsive layout. Each writer emits a begin-group marker, then the
 * section's contents through WebFormHelper, then an end-group marker. Property values live in the
 * node's property bag. GetDefaultValue and IsVisibleProperty answer the designer's default and
 * visibility resolvers by property name. GetSupportChildsTypes decides which child node types may
 * be added, based on the node's ancestors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Extensions;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Model;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// GetAbstractWebForm resolves the two control ids declared here, GroupControl and
    /// GroupMainTabResponsiveTable, through GetControlNameFromId. The responsive table's name is
    /// the internal name with a fixed prefix.
    /// </summary>
    [NodeDefinition("Group", false, "Group", InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
    [ControlDef("GroupControl", ControlType_Enum.PresentationControl, ControlVisibilityType_Enum.Normal, "{InternalName}", true)]
    [ControlDefAttribute("GroupMainTabResponsiveTable", ControlType_Enum.PresentationControl, ControlVisibilityType_Enum.Normal, "MainGroupResponsiveTable_{InternalName}", true)]
    public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// The default value for Caption comes from GetDefaultValue, which derives it from the
        /// node's InternalName.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [System.ComponentModel.Description("Title")]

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
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// The designer shows this property only when IsVisibleProperty finds that the root web
        /// form uses the Responsive generator. Its default comes from WebFormHelper.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        /// <summary>
        /// Only ResponsiveSizes has a visibility rule here. Any other property name routed to this
        /// resolver raises WebPanelDesignerException, so any new resolver attribute needs a
        /// matching branch.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
            {
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Returns true only when a value was produced. A Caption request with no InternalName sets
        /// value to null and returns false. Unknown property names throw instead of returning
        /// false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            if (propertyName == "ResponsiveSizes")
            {
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else if (propertyName == "Caption")
            {
                string internalName;

                if ((internalName = properties.GetPropertyValue<string>("InternalName")) != null)
                {
                    // Inserts a space wherever a lowercase letter is directly followed by an
                    // uppercase one. For example, "CustomerName" becomes "Customer Name", while
                    // "ABCdef" stays unchanged because it has no lower-to-upper boundary.
                    value = Regex.Replace(internalName, "([a-z])([A-Z])", "$1 $2");
                }
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return value != null;
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }


        /// <summary>
        /// Falls back to the base caption when Caption is null or empty, so a cleared title still
        /// shows a label in the designer.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.Caption))
                {
                    return base.InternalCaption;
                }
                else
                {
                    return this.Caption;
                }
            }
        }

        /// <summary>
        /// The order of the three appends matters: the section's contents must sit between
        /// BeginGroup and EndGroup. A null Theme is passed as an empty class string.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(this.InternalName, this.Theme != null ? this.Theme.ToString() : string.Empty, this.Caption));

            WebFormHelper.GenerateAttributesInFormSection(this, stringBuilder, webFormPart);

            stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());

            return stringBuilder.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder stringBuilder = new StringBuilder();

            // Unlike GetWebForm, this writer uses the resolved control name rather than the raw
            // InternalName.
            stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), this.Theme !=null ? this.Theme.ToString() : string.Empty, this.Caption));

            // The responsive table takes its name from the second control id and its column sizing
            // from ResponsiveSizes. The builder is passed by reference, and the helper appends
            // into it.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), this.ResponsiveSizes, this, ref stringBuilder, webFormPart);

            stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Returns the child types as a lazy iterator, so the ancestor checks run each time the
        /// sequence is enumerated. Inside a FiltersNode only the small filter-related set applies.
        /// Otherwise, attribute-related types are added when the group sits inside an
        /// AttributesNode, then the general layout set follows. SDTVariableNode is offered only
        /// inside an SDT.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            BaseDesignerNode node = this;
            if (node.IsInsideParentType<FiltersNode>())
            {
                yield return typeof( VariableNode );
                yield return typeof( ActionNode );
                yield return typeof( ActionGroupNode );
                yield return typeof( TextBlockNode );
            }
            else
            {
                if (node.IsInsideParentType<AttributesNode>())
                {
                    yield return typeof( VariableNode );
                    yield return typeof( AttributeNode );
                    yield return typeof( ActionNode );
                    yield return typeof( ActionGroupNode );
                    yield return typeof( TextBlockNode );
                }

                yield return typeof( ActionsNode );
                yield return typeof( AttributesNode );
                yield return typeof( WebComponentNode );
                yield return typeof( EmbeddedPageNode );
                yield return typeof( ImageNode );
                yield return typeof( TextBlockNode );
                yield return typeof( GridNode );
                yield return typeof( LayoutGridNode );
                yield return typeof( LayoutContentNode );
                yield return typeof( FreeStyleGridNode );
                yield return typeof( MultipleSelectionNode );
                yield return typeof( UserRegionNode );
                yield return typeof( QueryViewerNode );
                yield return typeof( WizardMainNode );

                if (SDTHandlingHelper.IsInsideSDT(node))
                {
                    yield return typeof( SDTVariableNode );
                }
            }

            // Every branch ends with these four container types, so groups, columns and tabs can
            // always be nested in a group.
            yield return typeof( GroupNode );
            yield return typeof( ColumnsNode );
            yield return typeof( TabsNode );
            yield return typeof( LineSeparatorNode );
        }

        /// <summary>
        /// Returns a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19922;
        }
    }
}

/*
 * Models a titled group in the web panel designer. Its Caption, Theme and ResponsiveSizes values
 * live in the node's property bag, and this class resolves their defaults and, for
 * ResponsiveSizes, their visibility. It emits group markup for the classic form and for the
 * abstract responsive form, wrapping the section's generated attributes between a begin and an end
 * group call. The children and commands it allows depend on whether the node sits inside a
 * FiltersNode or an AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// GetAbstractWebForm looks up the ids "GroupControl" and "GroupMainTabResponsiveTable" through
    /// GetControlNameFromId, so renaming either id here means changing those calls too.
    /// </summary>
    [ControlDef("GroupControl", ControlType_Enum.ComplexControlBase, ControlVisibilityType_Enum.Control, "{InternalName}", true)]
    [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.ComplexControlBase, ControlVisibilityType_Enum.Control, "MainGroupResponsiveTable_{InternalName}", true)]
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
    public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands,
                           INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        public override string InternalCaption
        {
            // A null or empty Caption falls back to the base caption, so the node always shows
            // some label in the designer.
            get { return String.IsNullOrEmpty(Caption) ? base.InternalCaption : Caption; }
        }

        /// <summary>
        /// The resolver attribute routes the Caption default to GetDefaultValue, which builds it
        /// from InternalName.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [@Description("Title")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        [NodePropertyDefinition]
        [@Description("Class")]
        [@DefaultValue("Group_Tabular")]
        [@BaseClassType(BaseClassTypesEnum.WebControlType)]
        [Category("Appearance")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Both the default and the visibility of this property are answered by GetDefaultValue and
        /// IsVisibleProperty in this class.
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
        /// Handles only "ResponsiveSizes", which is shown only when the root web form uses
        /// GridDefaultGenerator; any other property name throws rather than returning a default
        /// answer.
        /// </summary>
        public bool IsVisibleProperty(String propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ResponsiveSizes")
            {
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GridDefaultGenerator;
            }
            else
            {
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Returns true only when a non-null value was produced. Caption yields null, and so false,
        /// when the bag has no InternalName. Unknown property names throw.
        /// </summary>
        public bool GetDefaultValue(String propertyName, IPropertyBag properties, out object value)
        {
            string internalName;

            if (propertyName == "Caption")
            {
                internalName = properties.GetPropertyValue<string>("InternalName");

                if (internalName != null)
                {
                    // Inserts a space wherever a lowercase letter is followed by an uppercase one,
                    // for example "CustomerName" becomes "Customer Name" and "OrderID" becomes
                    // "Order ID", while "ABC" stays unchanged.
                    value = System.Text.RegularExpressions.Regex.Replace(internalName, "([a-z])([A-Z])", "$1 $2");
                }
                else
                {
                    value = null;
                }
            }
            else if (propertyName == "ResponsiveSizes")
            {
                // The responsive sizes default is computed by WebFormHelper from this node's
                // position, so it can differ between groups.
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
            {
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }

            return (value != null);
        }

        #region INodeWithRowsAndCell

        /// <summary>
        /// Row and cell layout is computed entirely by WebFormHelper for this node.
        /// </summary>
        public String[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// The order matters: child attribute markup is appended after BeginGroup and before
        /// EndGroup, so it ends up inside the group. A null Theme is passed as an empty string.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb;

            sb = new StringBuilder();
            sb.Append(global::Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(this.InternalName, Theme != null ? Theme.ToString() : string.Empty, Caption));

            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

            sb.Append(global::Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());

            return sb.ToString();                
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {            
            StringBuilder sb;

            sb = new StringBuilder();
            // Unlike the classic form, the group and its inner responsive table use the control
            // names declared by the ControlDef ids, and the section layout honours
            // ResponsiveSizes.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, Caption));
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());

            return sb.ToString();

        }

        #endregion
 
        /// <summary>
        /// The filters check comes first, so a group that is inside a FiltersNode gets the short
        /// filters list even if it is also inside an AttributesNode.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        { 
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an AttributesNode, the attribute-level children are offered in addition
                // to the general container children below.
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

                // SDT variables are allowed as children only when the group sits inside an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // Every branch ends with these four, so groups can always nest further groups,
            // columns, tabs and separators.
            yield return typeof(GroupNode); 
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }

        /// <summary>
        /// Commands are offered only when the group is neither inside an AttributesNode nor inside
        /// a FiltersNode; otherwise the sequence is empty.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (!this.IsInsideParentType<AttributesNode>())
            {
                if (!this.IsInsideParentType<FiltersNode>())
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
            }
        }

        /// <summary>
        /// Returns a constant help page id for every group node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19922;
        }
         
    }
}

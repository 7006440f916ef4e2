/*
 * Defines a designer node for a titled group of controls inside a web panel form. Its Caption,
 * Theme and ResponsiveSizes values live in the node's property bag, and the resolver attributes
 * route default and visibility questions to GetDefaultValue and IsVisibleProperty. GetWebForm and
 * GetAbstractWebForm each emit a begin/end group pair and let WebFormHelper append the child
 * section in between through the shared StringBuilder. Which child node types and commands are
 * offered depends on whether the group sits inside a FiltersNode or an AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Design;
using Artech.Common.Framework.Definitions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.V3;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Common.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Parts;
using System.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two ControlDef entries declare the ids "GroupControl" and "GroupMainTabResponsiveTable"
    /// that GetAbstractWebForm resolves with GetControlNameFromId; their name patterns contain the
    /// {InternalName} placeholder.
    /// </summary>
    [NodeDefinitionAttribute("Group", false,
        "LanviRa.Resources.Icons, Group",
        typeof(Icons),
        InternalNameDescription="ControlName",
        InternalNameVisible= true,
        CaptionProperties = "Caption")]
    [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Mandatory, ControlVisibilityType_Enum.Runtime, "MainGroupResponsiveTable_{InternalName}", true)]
    [ControlDef("GroupControl", ControlType_Enum.Mandatory, ControlVisibilityType_Enum.Runtime, "{InternalName}", true)]
    public class GroupNode : BaseDesignerNode,
                                IWebFormGenerator,
                                IAbstractWebFormGenerator,
                                IGetCommands,
                                INodeGetDefaultValue,
                                INodeIsVisibleProperty,
                                IGetRowsCells
    {
        #region IBaseDesignerNode Members

        public override int GetHelpPageId()
        {
            return 19922;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The default resolver points at InternalName, and GetDefaultValue derives the caption
        /// from it by splitting camel case.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }

            set { SetPropertyValue("Caption", value); }
        }

        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Transaction)]
        [Description("Class")]
        [Category("Appearance")]
        [DefaultValue("Group_Tabular")]
        public ClassType Theme
        {
            // Read through GetClassType rather than GetPropertyValue, so the stored value comes
            // back as a ClassType; the Theme checks below allow it to be null.
            get { return GetClassType(this, "Theme"); }

            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Visibility depends on the form generator (see IsVisibleProperty), and the default comes
        /// from GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { base.SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion

        #region Methods

        #region INodeIsVisibleProperty Members

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // ResponsiveSizes is shown only when the root WebFormNode uses the Responsive
            // generator, and the code assumes the root element is a WebFormNode. Any other
            // property name throws, so each property bound to this resolver needs a branch here.
            if (propertyName == "ResponsiveSizes")
            {
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
            }
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));

        }
        #endregion
        #region INodeGetDefaultValue Members

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            // Any property name other than Caption and ResponsiveSizes throws
            // WebPanelDesignerException instead of reporting no default.
            if (propertyName == "Caption")
            {
                // The regex inserts a space wherever a lowercase letter is followed by an
                // uppercase one, so "CustomerInfo" becomes "Customer Info". "myHTTPData" becomes
                // "my HTTPData", because no lowercase letter precedes the D.
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
            }
            else if(propertyName == "ResponsiveSizes")
            {
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
                        
            // Reports true only when a value was produced. If the responsive helper returns null,
            // the caller is told that no default exists.
            return (value != null);
        }
        #endregion
        #region IGetRowsCells Members

        public string[][] GetRowsCells()
        {
            // Row and cell layout comes entirely from WebFormHelper, based on this node.
            return WebFormHelper.GetRowsCells(this);
        }
        #endregion

        #region IWebFormGenerator Members
        public override string InternalCaption
        {
            get
            {
                // A null or empty Caption falls back to the base caption, so the node always shows
                // some label in the designer.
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

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder webForm = null;

            webForm = new StringBuilder();
            // A null Theme is passed as an empty class string. Between BeginGroup and EndGroup,
            // GenerateAttributesInFormSection appends the children into the same builder through
            // the ref parameter.
            webForm.Append(WebForm.BeginGroup(this.InternalName, this.Theme!=null?this.Theme.ToString():string.Empty,this.Caption));
            WebFormHelper.GenerateAttributesInFormSection(this, ref webForm, webFormPart);
            webForm.Append(WebForm.EndGroup());                                

            return webForm.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder webForm = null;

            webForm = new StringBuilder();
            // Unlike GetWebForm, the group and its inner table use control names resolved from the
            // ControlDef ids rather than the raw InternalName.
            webForm.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), this.Theme!=null?this.Theme.ToString():string.Empty, this.Caption));
            // The inner responsive table gets its own control name and this node's
            // ResponsiveSizes, so the layout follows the sizes the user set.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), this.ResponsiveSizes, this, ref webForm, webFormPart);
            webForm.Append(WebLayoutHelper.EndGroup());

            return webForm.ToString();
        }
        #endregion

        #region IGetChilds Members

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // The FiltersNode check comes first, so a group nested under both a FiltersNode and an
            // AttributesNode gets the filter set. Every branch ends with the four container types
            // at the bottom.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof (VariableNode);
                yield return typeof (ActionNode);
                yield return typeof (ActionGroupNode);
                yield return typeof (TextBlockNode);
            }
            else
            {
                // Inside an AttributesNode, attribute-level items are offered in addition to the
                // general list below.
                if (this.IsInsideParentType<AttributesNode>())
                {
                    yield return typeof (VariableNode);
                    yield return typeof (AttributeNode);
                    yield return typeof (ActionNode);
                    yield return typeof (ActionGroupNode);
                    yield return typeof (TextBlockNode);
                }
                yield return typeof (ActionsNode);
                yield return typeof (AttributesNode);
                yield return typeof (WebComponentNode);
                yield return typeof (EmbeddedPageNode);
                yield return typeof (ImageNode);
                yield return typeof (TextBlockNode);
                yield return typeof (GridNode);
                yield return typeof (LayoutGridNode);
                yield return typeof (LayoutContentNode);
                yield return typeof (FreeStyleGridNode);
                yield return typeof (MultipleSelectionNode);
                yield return typeof (UserRegionNode);
                yield return typeof (QueryViewerNode);
                yield return typeof (WizardMainNode);
                // SDTVariableNode is allowed only when the group is inside an SDT.
                if (CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof (SDTVariableNode);
                }
            }
            yield return typeof (GroupNode);
            yield return typeof (ColumnsNode);
            yield return typeof (TabsNode);
            yield return typeof (LineSeparatorNode);
        }
        #endregion

        #region IGetCommands Members

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Grid, attribute and SDT commands appear only when the group is outside both
            // AttributesNode and FiltersNode; otherwise the sequence is empty.
            if (!this.IsInsideParentType<AttributesNode>() && !this.IsInsideParentType<FiltersNode>())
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
            yield break;
        }
        #endregion
        #endregion
    }
}

/*
 * Defines a layout group node for the web panel designer. It exposes a caption, a style class and
 * responsive sizes, resolves their defaults and visibility, and lists which child node types and
 * commands apply based on its ancestors. GetWebForm and GetAbstractWebForm build markup in the
 * same order: open a group, let WebFormHelper append the section contents, then close the group.
 * The abstract variant takes its control names from the two ControlDef ids on the class and passes
 * the ResponsiveSizes value to the helper.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Architecture.UI.Framework.Clients;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.ComponentModel;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers.WebForm;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids "GroupControl" and "GroupMainTabResponsiveTable" are looked up by
    /// GetControlNameFromId in GetAbstractWebForm, so renaming one here means changing that call as
    /// well.
    /// </summary>
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Caption")]
    [ControlDef("GroupControl", ControlType_Enum.Control, ControlVisibilityType_Enum.IfAllChildrenAreVisible, "{InternalName}", true)]
       [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Control, ControlVisibilityType_Enum.IfAllChildrenAreVisible, "MainGroupResponsiveTable_{InternalName}", true)]
    public class GroupNode : BaseDesignerNode, IWebFormGenerator,IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        /// <summary>
        /// When unset, the caption is derived from InternalName through the "Caption" branch of
        /// GetDefaultValue.
        /// </summary>
        [Description("Title")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }        
  
        [Description("Class")]
        [DefaultValue("Group_Tabular")]
        [BaseClassType(BaseClassTypesEnum.Class), Category("Appearance")]
        [NodePropertyDefinition]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
        {
            // The class is read through GetClassType rather than GetPropertyValue. Without a
            // stored value it falls back to "Group_Tabular".
            get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        } 

        /// <summary>
        /// Visibility is decided by IsVisibleProperty and the default by the "ResponsiveSizes"
        /// branch of GetDefaultValue.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]                   
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]        
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // ResponsiveSizes is the only property with a visibility rule here. Any other name
            // throws, so a new property tagged with a visible resolver needs a branch added.
            if (propertyName == "ResponsiveSizes")
            {
                // Expects the designer root to be a WebFormNode. The sizes are shown only when
                // that form uses the Responsive generator.
                WebFormNode wt = this.FormDesignerPart.RootElement as WebFormNode;
                return (wt.WebFormGenerator == WebFormGenerators_Enum.Responsive);
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, base.Path));
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Caption")
            {
                // Inserts a space wherever a lowercase letter is followed by an uppercase one. For
                // example, "CustomerInfo" becomes "Customer Info" and "myHTMLPanel" becomes "my
                // HTMLPanel", since only the "yH" pair matches.
                value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
            }
            else if (propertyName == "ResponsiveSizes")
            {                           
                value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);               
            }
            else
            {
                // Each property that has a default resolver needs its own branch. Any other name
                // ends here with an exception.
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, base.Path));
            }
            // Reports success only when a non-null value was produced, for instance if the helper
            // returns no sizes.
            return (value != null);
        }

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);                     
        }         
        
        
        public override string InternalCaption
        {
            get
            {
                // An empty or null caption falls back to the base caption, so the node always
                // shows some label.
                if (string.IsNullOrEmpty(this.Caption))
                    return base.InternalCaption;
                else
                    return this.Caption;
            }
        }


        #region IWebFormGenerator Members

        public string GetWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
           
            // A missing theme is emitted as an empty class string instead of failing.
            sb.Append(WebForm.BeginGroup(base.InternalName, Theme != null ? Theme.ToString() : string.Empty, this.Caption));
              // Appends the child section markup into the same builder between the group's begin
              // and end markers. Moving it outside them would leave the contents outside the
              // group.
              WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append(WebForm.EndGroup());                  
            return sb.ToString();
        }
        #endregion
        
        #region IAbstractWebFormGenerator Members
        public string GetAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // Uses the resolved names of the ControlDef controls rather than InternalName, unlike
            // GetWebForm.
            sb.Append(WebLayoutHelper.BeginGroup(base.GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, this.Caption));

            // The inner responsive table gets its own control name, and the node's ResponsiveSizes
            // control how children are laid out.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(base.GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);

            sb.Append(WebLayoutHelper.EndGroup());

            return sb.ToString();
        }          
        

        #endregion

        #region BaseDesignerNode Members		

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Allowed children depend on ancestors. Inside a filters section only variables,
            // actions, action groups and text blocks are offered, plus the four container types at
            // the end.
            if (this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                // Inside an attributes section the attribute-level items are added on top of the
                // general list below.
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

                // SDT variables are offered only when the group sits inside an SDT context.
                if (CommonHelpers.IsInsideSDT(this))
                { 
                    yield return typeof(SDTVariableNode);
                }
            }

            // These container types are allowed in every context, so groups, columns and tabs can
            // nest within one another.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }
        #endregion

        public override int GetHelpPageId()
        {
            return 19922;
        }

        #region IGetCommands Members

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {      
            // The grid, attribute, SDT and multiple-selection commands appear only outside
            // attributes and filters sections. Inside those sections the sequence is empty.
            if (!this.IsInsideParentType<AttributesNode>() &&
                !this.IsInsideParentType<FiltersNode>())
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
        #endregion
    }
}

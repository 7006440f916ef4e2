/*
 * Defines the designer node for a titled group that wraps other controls in a web panel form. Two
 * generation paths build markup with a StringBuilder. GetWebForm wraps the form section between
 * WebForm.BeginGroup and EndGroup. GetAbstractWebForm builds a layout group plus a responsive
 * table named from the class's control definitions. Property values live in the node's property
 * bag, and GetDefaultValue and IsVisibleProperty resolve defaults and visibility by property name.
 * The allowed child types and offered commands change when the group sits inside a filters or
 * attributes node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{       
	/// <summary>
	/// The two ControlDef ids declared below are the ones GetAbstractWebForm passes to
	/// GetControlNameFromId, so renaming one here means renaming it there too.
	/// </summary>
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
    [ControlDef("GroupControl", ControlType_Enum.ExtendedControl, ControlVisibilityType_Enum.ConditionsGalaxyRules, "{InternalName}", true)]
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.ExtendedControl, ControlVisibilityType_Enum.ConditionsGalaxyRules, "MainGroupResponsiveTable_{InternalName}", true)]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
    {
        public override string InternalCaption
        {
            // Falls back to InternalName when Caption is null or empty, so the designer always
            // shows some label.
            get { return String.IsNullOrEmpty(Caption) ? InternalName : Caption; }
        }

        [NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolverAttribute("InternalName")]
        [Description("Title")]
        public string Caption
        {
            get { return this.GetPropertyValue<string>("Caption"); }
            set { this.SetPropertyValue("Caption", value); }
        }

		[Description("Class")]
        [BaseClassTypeAttribute(BaseClassTypesEnum.WebControl)]
        [Category("Appearance")]
        [DefaultValue("Group_Tabular")]
        [NodePropertyDefinitionAttribute]
        public ClassType Theme
        {
            get { return (ClassType)this.GetClassType("Theme"); }
            set { this.SetPropertyValue("Theme", value); }
        }


        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
			switch (propertyName)
			{
				case "ResponsiveSizes":
					// The property is shown only when the root form node is set to the Bootstrap3
					// generator.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap3;
				default:
					// Any other name throws, so every property given a visible resolver must have
					// a case here.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
        }

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
				{
					// The default is computed the same way as for an attributes section, from this
					// node's position.
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				}
				case "Caption":
				{
					string internalName = properties.GetPropertyValue<string>("InternalName");
					// Inserts a space between a lowercase letter and the next uppercase one, e.g.
					// "CustomerName" becomes "Customer Name", while "HTMLPage" stays unchanged
					// because no lowercase letter precedes an uppercase one.
					value = internalName == null ? null : Regex.Replace(internalName, "([a-z])([A-Z])", "$1 $2");
					break;
				}
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			// Reports false when no default was produced, for example when InternalName is null,
			// so the caller keeps the value unset.
			return value != null;
		}

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        public string GetWebForm(WebFormPart webFormPart)
		{
            StringBuilder sb;
            
			sb = new StringBuilder();			
            // A null Theme becomes an empty class string rather than "null".
            sb.Append(WebForm.BeginGroup(this.InternalName, this.Theme != null ? this.Theme.ToString() : string.Empty, this.Caption));
            // The builder is passed by ref so the helper appends the child markup between the
            // group's begin and end tags.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append(WebForm.EndGroup());
		
			
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;			
            
                sb = new StringBuilder();			
                sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), this.Theme != null ? this.Theme.ToString() : string.Empty, this.Caption));
                // Unlike the classic path, children go into a responsive table whose name comes
                // from the second ControlDef and whose column sizes come from ResponsiveSizes.
                WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);
                sb.Append(WebLayoutHelper.EndGroup());
			
			

			return sb.ToString();
		}

        #region Overriden methods

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Inside a filters node only filter-style fields are added on top of the common layout
            // types yielded at the end.
            if(this.IsInsideParentType<FiltersNode>())
            {
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(TextBlockNode);
            }
            else
            {
                //Atributos y text blocks
                if(this.IsInsideParentType<AttributesNode>())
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

                // SDT variables are offered only when the group lies within an SDT context.
                if(CommonHelpers.IsInsideSDT(this))
                {
                    yield return typeof(SDTVariableNode);
                }
            }

            // These layout containers are allowed as children in every context, including nested
            // groups.
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(LineSeparatorNode);
        }
        #endregion

        #region Commands
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Groups inside attributes or filters nodes offer no commands, and yield break returns
            // an empty sequence.
            if(this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
                yield break;

            // Outside those contexts, the add-grid and add-attributes commands for transactions,
            // data providers and SDTs are always offered, along with the SDT and
            // multiple-selection commands.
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

		public override int GetHelpPageId()
		{
			// Fixed help page identifier returned for every group node regardless of its context.
			return 19922;
		}
	}
}

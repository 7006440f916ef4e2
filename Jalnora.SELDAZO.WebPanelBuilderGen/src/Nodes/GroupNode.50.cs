/*
 * Defines a designer node for a titled group container in a web panel designer tree, with Caption,
 * Theme and ResponsiveSizes properties. It emits markup in two ways. GetWebForm wraps form-section
 * attributes between WebForm group begin/end calls. GetAbstractWebForm wraps responsive attributes
 * between WebLayoutHelper begin/end calls, using control names looked up by the ids declared in
 * the ControlDef attributes. The children and commands it offers depend on whether the node sits
 * inside a FiltersNode or an AttributesNode. Property defaults and visibility come from callbacks
 * keyed by property name, and these throw for any name they do not handle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.Properties.Converters;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common.Core.UI;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Interfaces;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.DataProviderCommon;
using Jalnora.SELDAZO.WebPanelBuilderGen.Handlers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Enums;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils.Responsive;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef ids "GroupControl" and "GroupMainTabResponsiveTable" are the keys
	/// GetAbstractWebForm passes to GetControlNameFromId, and each name template is filled from
	/// InternalName.
	/// </summary>
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
    [ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.HasControlCounter, "MainGroupResponsiveTable_{InternalName}", true)]
    [ControlDef("GroupControl", ControlType_Enum.Container, ControlVisibilityType_Enum.HasControlCounter, "{InternalName}", true)]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
        [NodePropertyDefinition]
        [Description("Title")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Caption { get { return GetPropertyValue<string>("Caption"); } set { SetPropertyValue("Caption", value); } }

        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Group)]
        [Category("Appearance")]
        [Description("Class")]
        [DefaultValue("Group_Tabular")]
        public ClassType Theme { get { return GetClassType(this, "Theme"); } set { SetPropertyValue("Theme", value); } }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes { get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); } set { SetPropertyValue("ResponsiveSizes", value); } }
        /// <summary>
        /// Called for properties marked with a visible resolver attribute; here only
        /// ResponsiveSizes carries one.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // ResponsiveSizes is shown only when the form's root WebFormNode uses the ResponsiveV2
            // generator, since only GetAbstractWebForm consumes it.
            if (propertyName == "ResponsiveSizes")
                return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveV2;

            // Any other property name reaching this resolver throws rather than defaulting to
            // visible.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        #region IGetDefaultValue Members

        /// <summary>
        /// Called for properties marked with a default value resolver: Caption and ResponsiveSizes.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    // Splits camel case by inserting a space between a lowercase letter and the
                    // uppercase letter after it, so "CustomerGroup" becomes "Customer Group",
                    // while "ABCGroup" stays unchanged because no lowercase letter precedes the G.
                    value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
                    break;
                case "ResponsiveSizes":
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
                    value = null;
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            // Returns true only when a non-null default was produced; unknown names never get here
            // because the default branch throws.
            return value != null;
        }

        #endregion

        #region IGetRowsCells Members

        public string[][] GetRowsCells()
        {
            return WebFormHelper.GetRowsCells(this);
        }

        #endregion

        public override string InternalCaption
        {
            get
            {
                // An unset or empty Caption falls back to the base caption, so the tree always
                // shows some label.
                if (string.IsNullOrEmpty(Caption))
                {
                    return base.InternalCaption;
                }
                return Caption;
            }
        }

		#region IWebFormGenerator Members

		/// <summary>
		/// Gets the web form.
		/// </summary>
		/// <param name="webFormPart">The web form part.</param>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

            // A null Theme is emitted as an empty class string instead of failing.
            sb.Append(WebForm.BeginGroup(this.InternalName, Theme != null ? Theme.ToString() : string.Empty, Caption));

			// The builder is passed by ref so the helper appends the section's attributes directly
			// between the begin and end markers; the call must stay between those two appends.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

            sb.Append(WebForm.EndGroup());

			return sb.ToString();
		}

		#endregion

        #region IAbstractWebFormGenerator Members

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // Uses the resolved "GroupControl" name rather than the raw InternalName, unlike
            // GetWebForm.
            sb.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, Caption));

            // The inner responsive table gets its own resolved control name and is laid out with
            // this node's ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(
                this.GetControlNameFromId("GroupMainTabResponsiveTable"),
                this.ResponsiveSizes, this, ref sb, webFormPart);

            sb.Append(WebLayoutHelper.EndGroup());

            return sb.ToString();
        }

        #endregion

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			#region Support childs

			// Inside a filters section only input-style children are allowed, plus the layout
			// nodes yielded at the end.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);

				yield return typeof(ActionNode);

				yield return typeof(ComboNode);

				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section, attribute-level children are added on top of the
				// general list that follows.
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

				// SDTVariableNode is offered only when the group lies inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}

			// These four layout containers are offered in every context, including filters.
			yield return typeof(GroupNode);

			yield return typeof(ColumnsNode);

			yield return typeof(TabsNode);

			yield return typeof(LineSeparatorNode);

            #endregion
        }

		#region IGetCommands Members

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Groups nested in attributes or filters sections offer no commands; everywhere else
			// the eight commands below are yielded in this fixed order.
			if (this.IsInsideParentType<AttributesNode>())
				yield break;

			if (this.IsInsideParentType<FiltersNode>())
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

        #region IHelpPage Members

        public override int GetHelpPageId()
        {
            // Returns a fixed help page id.
            return 19922;
        }

        #endregion
	}
}

/*
 * Models a titled group container in a web panel designer, keeping its caption, class and
 * responsive sizes in the node's property bag. Default and visibility questions about those
 * properties are answered by GetDefaultValue and IsVisibleProperty. Markup comes from one of two
 * paths: GetWebForm writes begin-group, the section contents from WebFormHelper, then end-group,
 * while GetAbstractWebForm does the same with control names taken from the ControlDef ids and the
 * responsive sizes. Which children and commands are offered depends on whether the group sits
 * inside a FiltersNode or AttributesNode ancestor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Text;

using Jalnora.Common.Helpers.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Generators;
using Genexus = Jalnora.Genexus.Common;
using SELDAZO = Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebPanel;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers.WorkWithPlus.ManagedWebForm;
using Jalnora.Genexus.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids "GroupControl" and "GroupMainTabResponsiveTable" declared here are the ones
    /// GetAbstractWebForm resolves into control names, so renaming an id or its name template
    /// changes that output.
    /// </summary>
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons),
						InternalNameVisible = true,
						InternalNameDescription = "ControlName",
                        CaptionProperties = "Caption")]
	[ControlDef("GroupControl", ControlType_Enum.Visual, ControlVisibilityType_Enum.Enable, "{InternalName}", true)]
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Visual, ControlVisibilityType_Enum.Enable, "MainGroupResponsiveTable_{InternalName}", true)]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Properties

		[Description("Title")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(nameof(InternalName))]
		public string Caption
		{
            get { return this.GetPropertyValue<string>(); }
			set { this.SetPropertyValue(nameof(Caption), value); }
		}

        [Category("Appearance")]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.GroupControlTabular)]
        [DefaultValue("Group_Tabular")]
        [NodePropertyDefinition]
		public ClassType Theme
		{
            get { return (ClassType)GetClassType(this, nameof(Theme)); }
			set { this.SetPropertyValue(nameof(Theme), value); }
		}

        /// <summary>
        /// The ResponsiveSizes cases in IsVisibleProperty and GetDefaultValue below answer for this
        /// property; in this class it is read only by GetAbstractWebForm.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(OnParentChange))]
        [BaseDesignerNodeDefaultValueResolver(nameof(OnAddOrRemoveNode))]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return this.GetPropertyValue<ResponsiveSizes>(); }
            set { SetPropertyValue(nameof(ResponsiveSizes), value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case nameof(ResponsiveSizes):
                    {
                        // The root element of the designer part is expected to be a WebFormNode;
                        // the property is shown only when that form uses the WorkWithPlus managed
                        // web form generator.
                        WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
                        return webFormNode.WebFormGenerator == WebFormGenerators_Enum.WorkWithPlus_ManagedWebForm;
                    }
                // Any other property name throws, so a new property given a visibility resolver
                // needs its own case here.
                default: throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case nameof(Caption):
					// Inserts a space at each lowercase-to-uppercase boundary of InternalName:
					// "CustomerData" becomes "Customer Data", while "HTMLView" has no such
					// boundary and stays unchanged.
					value = Regex.Replace(properties.GetPropertyValue<string>(nameof(InternalName)), @"([a-z])([A-Z])", "$1 $2");
					break;
                case nameof(ResponsiveSizes):
                    value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default: throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			// Reports a default only when one was produced, so a null from the responsive sizes
			// helper means no default.
			return value != null;
		}

        public string[][] GetRowsCells() => WebFormHelper.GetRowsCells(this);

        /// <summary>
        /// A null or empty caption falls back to the base caption, so the node still gets a display
        /// name.
        /// </summary>
        public override string InternalCaption => string.IsNullOrEmpty(this.Caption) ? base.InternalCaption : this.Caption;
		#endregion

		#region IWebFormGenerator Members

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder str = new StringBuilder();

			// A null Theme is written as an empty class string; the begin and end calls must
			// bracket the section contents appended in between.
			str.Append(Genexus.Common.Helpers.WebForm.BeginGroup(InternalName, (Theme != null) ? Theme.ToString() : string.Empty, Caption));

			// The builder is passed by ref so the helper appends the group's contents to the same
			// text, between the begin and end markup.
			WebFormHelper.GenerateAttributesInFormSection(this, ref str, webFormPart);

			str.Append(Genexus.Common.Helpers.WebForm.EndGroup());

			return str.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator Members

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder str = new StringBuilder();

            // Uses control names resolved from the ControlDef ids rather than the raw InternalName
            // used by GetWebForm.
            str.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(((BaseDesignerNode)this).GetControlNameFromId("GroupControl"), (Theme != null) ? Theme.ToString() : string.Empty, Caption));

            WebFormHelper.GenerateResponsiveAttributesInFormSection(((BaseDesignerNode)this).GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref str, webFormPart);

            str.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());

            return str.ToString();
        }
		#endregion

		/// <summary>
		/// Gets the supported childs.
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// The filters check comes first, so a group inside both a FiltersNode and an
			// AttributesNode gets the short filters list.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section, field-level children are offered in addition to
				// the general container list that follows.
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
				if (this.IsInsideSDT())
					yield return typeof(SDTVariableNode);
			}

			// These four container types are yielded in every case, including inside filters.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Groups inside attributes or filters offer no commands; yield break ends the sequence
            // empty.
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

        public override int GetHelpPageId()
        {
            return 19922;
        }
    }
}

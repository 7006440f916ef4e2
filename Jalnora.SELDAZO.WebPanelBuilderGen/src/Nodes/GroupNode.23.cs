/*
 * Defines the designer node for a titled group container in a web panel. Its properties are read
 * from and written to the base property bag. The "Caption" and "ResponsiveSizes" defaults, and the
 * visibility of "ResponsiveSizes", are resolved by GetDefaultValue and IsVisibleProperty. Both web
 * form generators open a group, let WebFormHelper append the child markup into the same builder,
 * and then close the group. The child types and commands it offers depend on whether the node sits
 * inside a FiltersNode, an AttributesNode or an SDT.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Framework.Delegates;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two ControlDef ids, "GroupControl" and "GroupMainTabResponsiveTable", are the keys that
	/// GetAbstractWebForm passes to GetControlNameFromId, and each suffix template embeds
	/// {InternalName}.
	/// </summary>
	[NodeDefinition(
		"Group",
		false,
		"LanviRa.Resources.Icons, Group", 
		typeof(LanviRa.Resources.Icons),
		InternalNameDescription = "ControlName",
		InternalNameVisible = true,
		CaptionProperties = "Caption")]
	[ControlDefAttribute(
	   "GroupMainTabResponsiveTable",
	   ControlType_Enum.Design,
	   visibleType: ControlVisibilityType_Enum.Visible,
	   suffix: "MainGroupResponsiveTable_{InternalName}",
	   optionalInternalName: true)]
	[ControlDefAttribute(
	   "GroupControl",
	   ControlType_Enum.Design,
	   visibleType: ControlVisibilityType_Enum.Visible,
	   suffix: "{InternalName}",
	   optionalInternalName: true)]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Properties

		[NodePropertyDefinition]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public String Caption { get { return GetPropertyValue<string>("Caption"); } set { SetPropertyValue("Caption", value); } }
		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.Tabular)]
		[DefaultValue("Group_Tabular")]
		public ClassType Theme { get { return (ClassType)GetClassType(this, "Theme"); } set { SetPropertyValue("Theme", value); } }
		/// <summary>
		/// Its default and visibility are answered by the "ResponsiveSizes" cases in
		/// GetDefaultValue and IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes { get => GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); set => SetPropertyValue("ResponsiveSizes", value); }

		#endregion

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
			switch (propertyName)
            {
				case "ResponsiveSizes":
					// The property is shown only when the root form node uses the
					// WebFormNodeGenerator, which is the path that consumes ResponsiveSizes in
					// GetAbstractWebForm.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebFormNodeGenerator;
				default:
					// Any other property name throws, so adding a visibility resolver attribute to
					// another property requires a matching case here.
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one:
					// "CustomerName" becomes "Customer Name", "myURLValue" becomes "my URLValue",
					// and "ABC" is unchanged.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			// Reports a default only when one was produced, so a null from the responsive sizes
			// helper means no default.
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
				// A null or empty Caption falls back to the base caption, so the node tree never
				// shows a blank label.
				if (string.IsNullOrEmpty(Caption))
					return base.InternalCaption;

				return Caption;
			}
		}

		#region Implementation of interfaces

		public string GetWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder html = new StringBuilder();

			// A null Theme is emitted as an empty class string rather than failing.
			html.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(InternalName,
				(Theme != null ? Theme.ToString() : string.Empty), Caption));
			// The builder is passed by ref so child controls are appended between BeginGroup and
			// EndGroup; reordering these three calls would put children outside the group.
			WebFormHelper.GenerateAttributesInFormSection(this, ref html, webFormPart);
			html.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());

			return html.ToString();
		}
		public string GetAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder html = new StringBuilder();

			html.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"),
				(Theme != null ? Theme.ToString() : string.Empty), Caption));
			// The responsive table takes its name from the "GroupMainTabResponsiveTable" control
			// definition and lays out children using this node's ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref html, webFormPart);
			html.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());

			return html.ToString();
		}

		#endregion

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside a FiltersNode, only these four types are offered, plus the four container
			// types yielded at the end.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an AttributesNode, attribute-level children are added before the general
				// list, so TextBlockNode is yielded twice in that case.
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

				// SDTVariableNode is offered only when the group lies within an SDT.
				if (this.IsInsideSDT())
					yield return typeof(SDTVariableNode);
			}

			// These four types are offered in every context, including nested groups.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		#region IGetCommands Members

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Groups inside an AttributesNode or a FiltersNode expose no commands at all.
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

		public override int GetHelpPageId()
		{
			return 19922;
		}
	}
}

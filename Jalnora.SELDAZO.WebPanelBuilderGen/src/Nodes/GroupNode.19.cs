/*
 * Defines a designer node for a titled group container in a web panel form. Its Caption, Theme and
 * ResponsiveSizes properties are stored in the node's property bag. It supplies their defaults and
 * visibility on request. It emits group markup in a classic or a responsive variant, and the child
 * nodes are written between the begin and end tags. The child types it accepts and the commands it
 * offers depend on whether the node sits under a FiltersNode or an AttributesNode.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two control ids declared here are the ones GetAbstractWebForm resolves with
	/// GetControlNameFromId, and their name templates are built from InternalName.
	/// </summary>
	[ControlDef("GroupControl", ControlType_Enum.DefaultControl, ControlVisibilityType_Enum.GridColumn, "{InternalName}", true)]
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.DefaultControl, ControlVisibilityType_Enum.GridColumn, "MainGroupResponsiveTable_{InternalName}", true)]
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{

		/// <summary>
		/// When unset, the value comes from the "Caption" case of GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition()]
		[Description("Title")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set
			{
				SetPropertyValue("Caption", value);
			}
		}

		/// <summary>
		/// GetClassType may yield null, so both form generators pass an empty string instead of
		/// calling ToString on it.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.WebBC)]
		[DefaultValue("Group_Tabular")]
		[Category("Appearance")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set
			{
				SetPropertyValue("Theme", value);
			}
		}

		/// <summary>
		/// Visibility comes from IsVisibleProperty and the default from GetDefaultValue, both keyed
		/// by the name "ResponsiveSizes".
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set
			{
				base.SetPropertyValue("ResponsiveSizes", value);
			}
		}


		/// <summary>
		/// Only ResponsiveSizes has a resolver here, and it is visible only when the root form uses
		/// the ResponsiveGeneratorSAT generator; any other property name throws.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes")
				return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveGeneratorSAT);

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "Caption":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one,
					// so "CustomerName" becomes "Customer Name", while "XMLData" stays unchanged
					// because no lowercase letter precedes an uppercase one.
					value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			// A null default is reported as false, telling the caller that no default was
			// produced.
			return value != null;
		}

        public string[][] GetRowsCells()
        {
			return WebFormHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Falls back to the base caption when Caption is null or empty, so the node is still
        /// labeled in the designer.
        /// </summary>
        public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.Caption))
					return base.InternalCaption;

				return this.Caption;
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder code = new StringBuilder();

			code.Append(WebForm.BeginGroup(this.InternalName, (this.Theme != null) ? this.Theme.ToString() : string.Empty, this.Caption));
			// The helper appends the children's markup to the same builder, so it must run between
			// BeginGroup and EndGroup to nest them inside the group.
			WebFormHelper.GenerateAttributesInFormSection(this, ref code, webFormPart);
			code.Append(WebForm.EndGroup());

			return code.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder code = new StringBuilder();

			code.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), (this.Theme != null) ? this.Theme.ToString() : string.Empty, this.Caption));
			// The inner responsive table gets its own control name and the node's ResponsiveSizes,
			// and the children are again written between the group's begin and end.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), this.ResponsiveSizes, this, ref code, webFormPart);
			code.Append(WebLayoutHelper.EndGroup());

			return code.ToString();
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// The FiltersNode check comes first, so a group under both a FiltersNode and an
			// AttributesNode gets the filter set.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				if (this.IsInsideParentType<AttributesNode>())
				{
					yield return typeof(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.VariableNode);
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

				// SDT variables are offered only when the group lies inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}

			// These four container types are yielded in every context, which lets groups nest in
			// each other and in columns and tabs.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Under attributes or filters the sequence is empty, so the add-grid and
			// add-attributes commands never appear there.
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
		}

		public override int GetHelpPageId()
		{
			return 19922;
		}
	}
}

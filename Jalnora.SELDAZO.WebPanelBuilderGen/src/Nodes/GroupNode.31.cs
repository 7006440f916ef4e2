/*
 * Defines the "Group" designer node, a titled container that lays out its children inside a web
 * panel. Caption and ResponsiveSizes get computed defaults through GetDefaultValue, and
 * ResponsiveSizes is shown only for the abstract generator. GetWebForm and GetAbstractWebForm wrap
 * the children's markup between begin and end group markers, each through its own helper. Which
 * children and commands are offered depends on whether the group sits under a FiltersNode or an
 * AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using System.Text.RegularExpressions;
using System.Text;
using Jalnora.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two ControlDef ids here are the ones GetAbstractWebForm resolves into control names; the
	/// responsive table name gets a "MainGroupResponsiveTable_" prefix before the internal name.
	/// </summary>
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Caption")]
	[ControlDef("GroupControl", ControlType_Enum.Table, visibilityType: ControlVisibilityType_Enum.Control, internalName: "{InternalName}")]
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Table, visibilityType: ControlVisibilityType_Enum.Control, internalName: "MainGroupResponsiveTable_{InternalName}")]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// The default resolver sends the empty-caption case to GetDefaultValue with "Caption",
		/// which derives a title from InternalName.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Class")]
		[DefaultValue("Group_Tabular")]
		[BaseClassType(BaseClassTypesEnum.Group)]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Both the default and the visibility of this property are resolved by this class, in
		/// GetDefaultValue and IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// ResponsiveSizes is used only by GetAbstractWebForm, so it is visible only when the
			// root form uses the Abstract generator.
			if (propertyName == "ResponsiveSizes")
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;

			// Any other property name throws, because ResponsiveSizes is the only property given a
			// visibility resolver.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// Inserts a space wherever a lowercase letter is followed by an uppercase one,
				// e.g. "CustomerInfoGroup" becomes "Customer Info Group".
				case "Caption":
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					// GetDefaultValue shouldn't be called with a property different than 'Caption' or 'ResponsiveSizes'
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			// Returns false only when the resolved value is null, for example when the responsive
			// sizes helper yields nothing.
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
				// Falls back to the base caption when no title is set, so the designer tree never
				// shows an empty label.
				if (string.IsNullOrEmpty(Caption))
					return base.InternalCaption;

				return Caption;
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sbWebForm = new StringBuilder();
			// A missing Theme becomes an empty class string rather than failing on null.
			sbWebForm.Append(WebForm.BeginGroup(InternalName, Theme != null ? Theme.ToString() : string.Empty, Caption));
			// Children are appended between the begin and end markers, so the order of these three
			// steps fixes the group's nesting.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sbWebForm, webFormPart);
			sbWebForm.Append(WebForm.EndGroup());
			return sbWebForm.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sbWebForm = new StringBuilder();
			// The abstract layout uses resolved control names instead of the raw InternalName, and
			// it puts the children in a responsive table sized by ResponsiveSizes.
			sbWebForm.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, Caption));
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref sbWebForm, webFormPart);
			sbWebForm.Append(WebLayoutHelper.EndGroup());

			return sbWebForm.ToString();
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// The filters check comes first, so a group under both a FiltersNode and an
			// AttributesNode gets only the filter set.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Under an AttributesNode the field-level types are added before the general
				// layout types.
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
				// SDT variables can be children only when the group lies inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These structural types are allowed in every context, including inside filters.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Groups under attributes or filters get no commands, because those commands add whole
			// grids and attribute sections.
			if (!this.IsInsideParentType<AttributesNode>() && !this.IsInsideParentType<FiltersNode>()) {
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

		/// <summary>
		/// Returns the same constant for every group node, whatever its context.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19922;
		}
	}
}

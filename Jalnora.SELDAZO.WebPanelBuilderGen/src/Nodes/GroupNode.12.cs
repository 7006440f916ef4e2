/*
 * A designer node that renders its child elements inside a titled group, for both the classic web
 * form and the responsive abstract layout. Property values live in the node's property bag. When a
 * value is missing, GetDefaultValue supplies it, and IsVisibleProperty decides whether the
 * property is shown. Whether the node sits under a FiltersNode or an AttributesNode ancestor
 * changes both the child types it accepts and the commands it offers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using System.Text.RegularExpressions;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// GetAbstractWebForm passes the two ControlDef ids to GetControlNameFromId; the second id
	/// builds a name that prefixes the internal name.
	/// </summary>
	[NodeDefinition("Group", false, typeof(LanviRa.Resources.Icons), "Group", InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
	[ControlDef("GroupControl", ControlType_Enum.Group, ControlVisibilityType_Enum.Unknown, "{InternalName}", true)]
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Unknown, "MainGroupResponsiveTable_{InternalName}", true)]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Properties

		[NodePropertyDefinition()]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition()]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.WorkWithAttributesExtendedEntity)]
		[Category("Appearance")]
		[DefaultValue("Group_Tabular")]
		public ClassType Theme
		{
			// GetClassType can yield null, so both generators fall back to an empty string for the
			// class.
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion //Properties

		#region Resolvers

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// ResponsiveSizes is the only property with a visibility rule; it is visible only when
			// the root web form uses the WorkWithForWeb generator.
			if (propertyName == "ResponsiveSizes")
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithForWeb;

			// Any other property name reaching this resolver is treated as a configuration error,
			// not as visible or hidden.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// The default caption splits camel case at each lowercase-to-uppercase boundary,
				// so "CustomerName" becomes "Customer Name", while "URLPath" stays unchanged
				// because its "LP" pair starts with an uppercase letter.
				case "Caption": value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2"); break;
				case "ResponsiveSizes": value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this); break;
				// Only Caption and ResponsiveSizes have default resolvers; any other name throws.
				default: value = null; throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			// Returns true only when a default was actually produced, so a null from the
			// responsive sizes helper reports no default.
			return value != null;
		}
		#endregion //Resolvers

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#region Overrides

		public override string InternalCaption
		{
			get
			{
				// A null or empty caption falls back to the base caption, so the node always shows
				// some label.
				if (String.IsNullOrEmpty(Caption))
					return base.InternalCaption;
				else
					return Caption;
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			// Child content must be appended between BeginGroup and EndGroup so that it ends up
			// inside the group markup.
			StringBuilder GetWebForm = new StringBuilder();
			GetWebForm.Append(WebForm.BeginGroup(this.InternalName, (Theme != null) ? Theme.ToString() : String.Empty, this.Caption));
			WebFormHelper.GenerateAttributesInFormSection(this, ref GetWebForm, webFormPart);
			GetWebForm.Append(WebForm.EndGroup());
			return GetWebForm.ToString();
		}
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder GetAbstractWebForm = new StringBuilder();
			GetAbstractWebForm.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), Theme != null?Theme.ToString():String.Empty, Caption));
			// Unlike GetWebForm, the abstract layout places the children in a responsive table
			// named from the second ControlDef and sized by ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref GetAbstractWebForm, webFormPart);
			GetAbstractWebForm.Append(WebLayoutHelper.EndGroup());
			return GetAbstractWebForm.ToString();
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Under a FiltersNode, only filter-style items and the shared containers below are
			// allowed.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				if (this.IsInsideParentType<AttributesNode>())
				{
					// Under an AttributesNode, attribute-level items are offered in addition to
					// the general list, so TextBlockNode is yielded twice on this path.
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

				// SDT variables are offered only when the node is inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}

			// These container types are accepted in every context, so groups, columns and tabs can
			// nest inside one another.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Groups under an AttributesNode or a FiltersNode offer no commands at all; elsewhere
			// they offer grid, attribute, SDT and multiple-selection commands.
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

		public override int GetHelpPageId()
		{
			return 19922;
		}

		#endregion //Overrides
	}
}

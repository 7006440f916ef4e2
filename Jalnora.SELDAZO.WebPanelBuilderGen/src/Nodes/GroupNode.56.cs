/*
 * Describes a titled group in a web panel's form tree and renders it as form markup, keeping
 * Caption, Theme and ResponsiveSizes in the node's property bag and supplying their defaults and
 * visibility on request. GetWebForm and GetAbstractWebForm both open a group, let WebFormHelper
 * write the child content into the same builder, then close the group, so the begin and end calls
 * must stay paired around the helper. The child types and commands offered depend on whether the
 * node sits under a FiltersNode or an AttributesNode ancestor.
 */
using System.ComponentModel;
using System.Text;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.UI.Framework.Forms;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Help;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using System.Drawing.Design;
using Jalnora.SELDAZO.ObjectDesigner.Interop.UITypeEditors;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here, GroupControl and GroupMainTabResponsiveTable, are the strings
	/// GetAbstractWebForm passes to GetControlNameFromId, so renaming one here requires the same
	/// change there.
	/// </summary>
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.VisibilityProperty, "MainGroupResponsiveTable_{InternalName}", true)]
	[ControlDef("GroupControl", ControlType_Enum.Table, ControlVisibilityType_Enum.VisibilityProperty, "{InternalName}", true)]
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// The default for Caption is produced by GetDefaultValue from InternalName.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.Theme)]
		[Category("Appearance")]
		[DefaultValue("Group_Tabular")]
		[NodePropertyDefinition]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Both the default and the visibility of this property come from GetDefaultValue and
		/// IsVisibleProperty below.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes")
			{
				// ResponsiveSizes is hidden only when the root form uses the GenexusEvolution
				// generator and is shown for every other generator.
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GenexusEvolution ? false : true;
			}
			// Only ResponsiveSizes has a visibility rule, so asking about any other property name
			// is treated as an error.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					// The pattern inserts a space wherever a lowercase letter is directly followed
					// by an uppercase one, so "CustomerData" becomes "Customer Data", while
					// "XMLData" has no such pair and stays unchanged.
					value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			// A null result from the responsive sizes helper leaves the property without a
			// default, and the method then reports false.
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
				// When Caption is null or empty, the tree shows the base caption instead of a
				// blank label.
				if (string.IsNullOrEmpty(Caption))
					return base.InternalCaption;
				return Caption;
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// A null Theme is passed as an empty class name rather than being left out of the
			// BeginGroup call.
			sb.Append(WebForm.BeginGroup(InternalName, Theme != null ? Theme.ToString() : string.Empty, Caption));
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append(WebForm.EndGroup());
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Unlike GetWebForm, the abstract layout names the group and its inner responsive
			// table through the ControlDef templates instead of using InternalName directly.
			sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, Caption));
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndGroup());
			return sb.ToString();
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside a filters section, only the four input-style children and the four layout
			// types at the end are allowed.
			if (IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section, the field-level children are added before the
				// general content types.
				if (IsInsideParentType<AttributesNode>())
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
				// SDTVariableNode is offered only when this group is nested inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			// The four layout containers are returned on every path, so groups can always nest
			// groups, columns, tabs and separators.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Groups inside attributes or filters sections offer no commands, because these
			// commands add whole grids or attribute sets.
			if (IsInsideParentType<AttributesNode>()) yield break;
			if (IsInsideParentType<FiltersNode>()) yield break;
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

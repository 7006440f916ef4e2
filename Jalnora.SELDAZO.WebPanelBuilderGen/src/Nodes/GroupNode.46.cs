/*
 * GroupNode is a designer node for a titled group section of a web panel, with its Caption, Theme
 * and ResponsiveSizes values kept in the node's property bag. Both form generators write a group
 * start, then let WebFormHelper write the child content, then close the group. The plain web form
 * uses InternalName as the group name. The abstract form takes its control names from the
 * ControlDef ids on the class. The child types allowed, and the commands offered, depend on
 * whether the node sits inside a FiltersNode or an AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// GetAbstractWebForm looks up these two ids through GetControlNameFromId, so renaming an id
	/// here means changing the string passed there.
	/// </summary>
	[ControlDef("GroupControl", ControlType_Enum.Group, ControlVisibilityType_Enum.Section, "{InternalName}", true)]
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Section, "MainGroupResponsiveTable_{InternalName}", true)]
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group",
		typeof(LanviRa.Resources.Icons),
		InternalNameDescription = "ControlName",
		InternalNameVisible = true,
		CaptionProperties = "Caption")]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Properties

		[Description("Title")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[DefaultValue("Group_Tabular")]
		[Category("Appearance")]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.Web)]
		[NodePropertyDefinition]
		public ClassType Theme
		{
			// GetClassType can return null, so both generators check Theme and pass an empty
			// string when it is null.
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		#region IAbstractWebFormGenerator Members
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Any other property name throws, so each property with a visible resolver attribute
			// must have a branch here.
			if (propertyName == "ResponsiveSizes")
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Grid;
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Caption")
			{
				// The regex puts a space between a lowercase letter and the uppercase letter after
				// it, so "CustomerData" becomes "Customer Data" and "CustomerID" becomes "Customer
				// ID".
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			else if (propertyName == "ResponsiveSizes")
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			// This returns false only when no value was set, which in practice means the
			// responsive sizes helper returned null.
			return (value != null);
		}



		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		#region Overrides

		public override string InternalCaption
		{
			get
			{
				// An empty Caption falls back to the base caption, so the node always has a label
				// shown in the tree.
				return (String.IsNullOrEmpty(Caption)) ? base.InternalCaption : Caption;
			}
		}

		#endregion

		#region IWebFormGenerator

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// BeginGroup must be appended before the child content and EndGroup after it, or the
			// group markup will not enclose its children.
			sb.Append(WebForm.BeginGroup(this.InternalName, (Theme != null ? Theme.ToString() : string.Empty), Caption));
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append(WebForm.EndGroup());
			return sb.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), (Theme != null ? Theme.ToString() : string.Empty), Caption));
			// The responsive variant uses the second control name and the node's ResponsiveSizes
			// in place of the plain section layout.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndGroup());

			return sb.ToString();
		}

		#endregion

		/// <summary>
		/// Gets the supported Child Types.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside filters only input-like children are allowed. Inside attributes, field
			// children are added to the general layout set. In every context, groups, columns,
			// tabs and separators are allowed, so groups can nest.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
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
				// SDTVariableNode is offered only when this node is somewhere inside an SDT
				// context.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// Gets the Commands.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Outside attributes and filters, the node offers commands that add grids, attribute
			// sets, SDTs and multiple selection. Inside either one, the enumeration yields
			// nothing.
			if (!base.IsInsideParentType<AttributesNode>() && !base.IsInsideParentType<FiltersNode>())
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


		#region Help

		public override int GetHelpPageId()
		{
			// A fixed help page id for group nodes.
			return 19922;
		}

		#endregion
	}
}

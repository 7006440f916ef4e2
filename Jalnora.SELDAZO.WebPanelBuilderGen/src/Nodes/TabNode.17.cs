/*
 * Defines the designer node for a single tab page, with a title and responsive sizes kept in the
 * base node's property bag. Defaults and visibility for those properties are resolved by name, and
 * unknown names throw a WebPanelDesignerException. Both form generators hand a StringBuilder to
 * WebFormHelper and return what it writes. The child types and commands it offers depend on
 * whether the tab sits inside a FiltersNode or AttributesNode ancestor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Wizards;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizards;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The MainTabResponsiveTable control declared here is the id that GetAbstractWebForm turns
	/// into a control name through GetControlNameFromId.
	/// </summary>
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Description")]
	[ControlDef("TabControl", ControlType_Enum.GxTable, ControlVisibilityType_Enum.Visible, "{InternalName}_TabControl", true)]
	[ControlDef("MainTabResponsiveTable", ControlType_Enum.GxTable, ControlVisibilityType_Enum.Visible, "MaintabResponsiveTable_{InternalName}", true)]
	public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Node Properties

		[NodePropertyDefinition]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Description
		{
			get { return base.GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Only ResponsiveSizes has a visibility rule: it shows only when the root WebFormNode uses
		/// the Responsive generator. Any other property name throws, so a property given a visible
		/// resolver attribute needs its own branch here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes")
			{
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
			}
			else
				throw new WebPanelDesignerException((string)string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Description falls back to the InternalName read from the given property bag and returns
		/// true even if that name is null. ResponsiveSizes returns true only when the helper yields
		/// a non-null value. Any other name throws.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else if (propertyName == "Description")
			{
				value = properties.GetPropertyValue<string>("InternalName");
				return true;
			}
			else
				throw new WebPanelDesignerException((string)string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

			return (value != null);
		}

		#endregion

		#region INodeGetRowsCells Members

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		#region IWebFormGenerator Members

		/// <summary>
		/// An empty or null Description falls back to the base caption, so a tab with no title
		/// still gets a label.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(Description))
					return base.InternalCaption;
				else
					return Description;
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder attrString = new StringBuilder();

			WebFormHelper.GenerateAttributesInFormSection(this, ref attrString, webFormPart);

			return attrString.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Unlike GetWebForm, this path passes the responsive table's control name and the
		/// ResponsiveSizes value to the helper.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder attrString = new StringBuilder();

			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref attrString, webFormPart);

			return attrString.ToString();
		}

		#endregion

		#region IGetCommands Members

		/// <summary>
		/// The FiltersNode check comes first, so a tab inside both a filters and an attributes
		/// section gets the shorter filter list. Inside an AttributesNode, the attribute-level
		/// types are yielded before the general list. As a result, VariableNode, ActionNode and
		/// TextBlockNode can each appear twice in the sequence.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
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
				// SDTVariableNode is offered only when this tab lies within an SDT context, as
				// CommonHelpers decides.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			// These four layout containers are yielded in every branch, so tabs can always hold
			// groups, columns, nested tab sets and separators.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// The commands that add grids, attributes, SDTs and multiple selection are offered only
		/// when the tab is outside both attribute and filter sections. Otherwise the sequence is
		/// empty.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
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

		#endregion

		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}

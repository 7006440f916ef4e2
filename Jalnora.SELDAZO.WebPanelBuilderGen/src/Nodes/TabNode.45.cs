/*
 * Models a tab-style node in the web panel designer. Its Description and ResponsiveSizes values
 * are kept in the node's property bag, and the designer asks this node for their defaults and
 * visibility through the resolver names in their attributes. The node limits which child node
 * types and commands it offers, based on whether it sits inside a FiltersNode or an
 * AttributesNode. It passes web form markup generation to WebFormHelper.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two ControlDef entries declare design-time tables whose names come from the node's
	/// InternalName. GetAbstractWebForm looks up the "MainTabResponsiveTable" id to get its
	/// generated name.
	/// </summary>
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Description")]
	[ControlDef("MainTabResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Design, "MaintabResponsiveTable_{InternalName}", true)]
	[ControlDef("TabControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Design, "{InternalName}_TabControl", true)]
	public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		[Description("Title"), NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}
		/// <summary>
		/// ResponsiveSizes is shown only when the root form uses the TableLess generator. Any other
		/// property name throws, so only properties that declare a visible resolver may be routed
		/// here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes")
			{
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.TableLess;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// The return value tells the caller whether a default was produced. For ResponsiveSizes it
		/// is true only when the helper returns a non-null value. For Description it is always
		/// true, even if InternalName is null. Any other property name throws.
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
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}

			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// The markup is appended into a fresh builder by reference, and its text is returned.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			return sb.ToString();
		}
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// The helper receives the generated control name of the responsive table, not the id.
			string internalTableName = GetControlNameFromId("MainTabResponsiveTable");
			WebFormHelper.GenerateResponsiveAttributesInFormSection(internalTableName, ResponsiveSizes, this, ref sb, webFormPart);
			return sb.ToString();
		}

		/// <summary>
		/// The FiltersNode check runs first, so a node nested under both a FiltersNode and an
		/// AttributesNode gets the filters list. The attributes-only types are added on top of the
		/// general list, not in place of it.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			var node = this;
			if (node.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				if (node.IsInsideParentType<AttributesNode>())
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
				// SDTVariableNode is offered only when the node lies within an SDT context.
				if (CommonHelpers.IsInsideSDT(node))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These four container types are allowed in every context.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			var node = this;
			// Inside an AttributesNode or a FiltersNode the node offers no commands, and the
			// enumeration is simply empty.
			if (node.IsInsideParentType<AttributesNode>())
			{
				yield break;
			}
			if (node.IsInsideParentType<FiltersNode>())
			{
				yield break;
			}
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();
		}

		public override string InternalCaption
		{
			get
			{
				// If Description is null or empty, the caption falls back to the base caption.
				if (String.IsNullOrEmpty(Description))
					return (string)base.InternalCaption;
				else
					return Description;
			}
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}

/*
 * A tab node in the web panel form designer keeps its title and responsive sizes in the node's
 * property bag and supplies their default values and visibility rules on request. Which child
 * nodes and commands it offers depends on its ancestors: a filters section narrows children to a
 * small set, an attributes section adds field-level children, and either section removes every
 * command. Its form markup is produced by WebFormHelper into a StringBuilder, with the abstract
 * form also using the resolved name of a responsive table control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Core.UIGenericControls.Taxonomy;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The resolver templates build control names from the node's internal name, so an internal
	/// name of Tab1 yields MaintabResponsiveTable_Tab1 and Tab1_TabControl.
	/// </summary>
	[ControlDef(Name = "MainTabResponsiveTable", Type = ControlType_Enum.Table, Parent = ControlVisibilityType_Enum.Form,
		Resolver = "MaintabResponsiveTable_{InternalName}", HtmlGeneration = true)]
	[ControlDef(Name = "TabControl", Type = ControlType_Enum.Table, Parent = ControlVisibilityType_Enum.Form, Resolver = "{InternalName}_TabControl", HtmlGeneration = true)]
	[NodeDefinition(typeof(LanviRa.Resources.Icons), "Tab", InternalNameVisible = false, CaptionProperties = DesignerNodeProperties.Description)]
	public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Properties

		/// <summary>
		/// The default title comes from GetDefaultValue, which copies the node's InternalName
		/// property.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(WebFormProperties.InternalName)]
		[NodePropertyDefinition]
		[System.ComponentModel.Description("Title")]
		public string Description
		{
			get => GetPropertyValue<string>(DesignerNodeProperties.Description);
			set => SetPropertyValue(DesignerNodeProperties.Description, value);
		}

		/// <summary>
		/// The default is resolved again when nodes are added or removed, and visibility is
		/// re-checked when the parent changes, both through the resolver methods below.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(WebFormProperties.OnAddOrRemoveNode)]
		[BaseDesignerNodeVisibleResolver(WebFormProperties.OnParentChange)]
		public ResponsiveSizes ResponsiveSizes
		{
			get => GetPropertyValue<ResponsiveSizes>(WebFormProperties.ResponsiveSizes);
			set => SetPropertyValue(WebFormProperties.ResponsiveSizes, value);
		}
		#endregion

		#region Resolvers
		/// <summary>
		/// ResponsiveSizes is the only property with a visibility rule here; it is shown only when
		/// the root form uses the K2BRules generator, and any other property name throws.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			//Responsive
			if (propertyName == WebFormProperties.ResponsiveSizes)
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.K2BRules;

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Description always reports success, even if InternalName is null; ResponsiveSizes
		/// reports success only when the helper returns a non-null value; any other name throws.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == WebFormProperties.Description)
			{
				value = properties.GetPropertyValue<string>(WebFormProperties.InternalName);
				return true;
			}
			//Responsive
			if (propertyName == WebFormProperties.ResponsiveSizes)
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

			return (value != null);
		}

		#endregion

		#region GetRowCells
		public string[][] GetRowsCells()
		{
			return (string[][])WebFormHelper.GetRowsCells(this);
		}
		#endregion

		#region WebForm

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder fsBld = new StringBuilder();
			WebFormHelper.GenerateAttributesInFormSection(this, ref fsBld, webFormPart);

			return fsBld.ToString();
		}

		/// <summary>
		/// The responsive table's control name is resolved first so the helper can attach the
		/// current ResponsiveSizes to that control.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder fsBld = new StringBuilder();
			var id = this.GetControlNameFromId(WebFormProperties.MainTabResponsiveTable);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(id, ResponsiveSizes, this, ref fsBld, webFormPart);

			return fsBld.ToString();
		}
		#endregion

		#region Supported Childs
		/// <summary>
		/// The filters check comes first, so a tab inside both a filters and an attributes section
		/// gets only the filter set; inside an attributes section TextBlockNode is yielded twice.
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
				// SDT variables can be added only when the tab sits inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			// The layout containers are offered in every context, including inside filters.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
		#endregion

		#region Commands
		/// <summary>
		/// Inside an attributes or filters section the sequence is empty, so no grid or attribute
		/// creation commands appear there.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			var currentNode = this;
			if (currentNode.IsInsideParentType<AttributesNode>() || currentNode.IsInsideParentType<FiltersNode>())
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

		#region ICaption

		/// <summary>
		/// The caption falls back to the base caption when the title is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(Description))
					return base.InternalCaption;
				return Description;
			}
		}
		#endregion

		#region Help
		public override int GetHelpPageId()
		{
			return 19978;
		}
		#endregion

	}
}

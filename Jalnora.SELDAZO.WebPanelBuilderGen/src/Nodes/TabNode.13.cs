/*
 * Represents one tab page in a web panel designer's layout tree. It holds a title (Description)
 * and responsive sizes, and resolves defaults and visibility for both. Which child node types and
 * add commands it offers depends on whether it sits inside a filters or attributes section. Form
 * markup is built by passing the node to WebFormHelper, which appends into a StringBuilder.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;

	using Artech.Architecture.Common.Objects;
	using Artech.Common.Framework.Commands;
	using Artech.Common.Helpers.Structure;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.CustomTypes;
	using Artech.Genexus.Common.Parts;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using LanviRa.Resources;

	 /// <summary>
	 /// Both ControlDef entries are layout-only controls whose names are built from InternalName.
	 /// GetAbstractWebForm looks up the MainTabResponsiveTable control by this id.
	 /// </summary>
	 [ControlDef("MainTabResponsiveTable", ControlType_Enum.PlainContentControl, ControlVisibilityType_Enum.OnlyLayout, "MaintabResponsiveTable_{InternalName}", true)]
	 [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Description")]
	 [ControlDef("TabControl", ControlType_Enum.PlainContentControl, ControlVisibilityType_Enum.OnlyLayout, "{InternalName}_TabControl", true)]
	public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Node Properties

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[System.ComponentModel.Description("Title")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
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

		#region BaseDesignerNode methods and properties

		/// <summary>
		/// Only ResponsiveSizes has a visibility rule: it shows only when the root WebFormNode uses
		/// the GxThemeless generator. Any other property name throws, so a new property carrying a
		/// visible resolver needs its own case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes")
				return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator) == WebFormGenerators_Enum.GxThemeless;
			else
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// ResponsiveSizes breaks out of the switch, so it reports true only when the helper
		/// produced a non-null value. Description returns true straight away with the InternalName
		/// value, so a tab named "Tab1" gets the title "Tab1". Unknown names throw.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
				{
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				}
				case "Description":
				{
					value = properties.GetPropertyValue<string>("InternalName");
					return true;
				}
				default:
				{
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
				}
			}
			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		#region IWebformGenerator Methods

		/// <summary>
		/// The helper writes the attributes-section markup into the builder passed by ref, and the
		/// finished text is returned.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			WebFormHelper.GenerateAttributesInFormSection(this, ref result, webFormPart);
			return result.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// The abstract form uses the resolved name of the MainTabResponsiveTable control
			// together with this tab's ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref sb, webFormPart);
			
			return sb.ToString();
		}

		#endregion

		#region IGetCommands Methods

		/// <summary>
		/// The filters check comes first, so a tab under a FiltersNode offers only the four input,
		/// action and text types plus the layout controls at the end. Under an AttributesNode, the
		/// attribute-section types come first and the full data-access list follows. Layout
		/// controls are yielded in every case.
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

				#region Actions

				yield return typeof(ActionsNode);

				#endregion Actions

				#region Data access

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
				// SDTVariableNode is offered only when this tab lies inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);

				#endregion Data access
			}

			#region Layout controls

			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);

			#endregion Layout controls
		}

		/// <summary>
		/// Tabs inside an attributes or filters section offer no commands; anywhere else they offer
		/// these eight add commands, in this order.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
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
		#endregion

		#region Public Methods
		/// <summary>
		/// Shows the title when one is set and falls back to the base caption when Description is
		/// null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.Description))
					return base.InternalCaption;
				else return this.Description;
			}
		}
		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19978;
		}
		#endregion
	}
}

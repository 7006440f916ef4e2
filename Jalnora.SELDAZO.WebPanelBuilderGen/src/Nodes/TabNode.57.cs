/*
 * Models one tab page in the web panel designer. It holds a title and responsive sizes, and it
 * decides which child node types and commands to offer based on whether it sits inside a filters
 * or attributes section. It emits form markup through WebFormHelper. Property defaults and
 * visibility are answered by GetDefaultValue and IsVisibleProperty, keyed by property name; both
 * throw WebPanelDesignerException for names they do not handle.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using SELDAZO.Packages.Editors;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Architecture.UI.Framework.Commands;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.GXplorer.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares two container controls whose names are templates built from InternalName;
	/// GetAbstractWebForm looks up the MainTabResponsiveTable one by its id.
	/// </summary>
	[ControlDef("TabControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Unknown, "{InternalName}_TabControl", true)]
	[ControlDef("MainTabResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Unknown, "MaintabResponsiveTable_{InternalName}", true)]
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Description")]
	public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Only ResponsiveSizes has a visibility rule: it is shown when the root web form uses the
		/// ResponsiveWebForm generator.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes")
			{
				WebFormNode baseObject = this.FormDesignerPart.RootElement as WebFormNode;
				return baseObject.WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebForm;
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Description defaults to the node's InternalName read from the property bag and reports
		/// true even if that value is null. ResponsiveSizes reports true only when the helper
		/// yields a non-null value.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Description")
			{
				value = properties.GetPropertyValue<string>("InternalName");
				return true;
			}
			else if (propertyName == "ResponsiveSizes")
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			else
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

			// The result tells the caller whether a default was found; a null from the responsive
			// sizes helper means none.
			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			return sb.ToString();
		}


		/// <summary>
		/// Responsive counterpart of GetWebForm: it passes the responsive table control name and
		/// this tab's ResponsiveSizes to the helper.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref sb, webFormPart);
			return sb.ToString();
		}

		/// <summary>
		/// The filters check comes first, so a tab under a FiltersNode gets only variable, action,
		/// combo and text block entries plus the layout types at the end.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Under an AttributesNode, field-level types are offered on top of the general
				// content list below.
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

				// SDTVariableNode is only offered when CommonHelpers reports the tab lies within
				// an SDT context.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}

			// These four layout containers are yielded in every case, so tabs can always nest
			// groups, columns and further tabs.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// Inside an attributes or filters section no commands are offered. Elsewhere the tab
		/// offers grid and attribute additions from each source (transaction, data provider, SDT),
		/// plus adding an SDT or a multiple selection.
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

		public override string InternalCaption
		{
			get
			{
				// A null or empty title falls back to the base caption, so a cleared Description
				// never shows a blank node.
				if (string.IsNullOrEmpty(this.Description))
					return base.InternalCaption;
				return this.Description;
			}
		}

		/// <summary>
		/// Fixed help page id for this node kind.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}

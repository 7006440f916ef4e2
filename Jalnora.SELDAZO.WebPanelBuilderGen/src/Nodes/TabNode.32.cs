/*
 * Represents one tab of a web panel form in the designer. Its Description and ResponsiveSizes
 * properties get their defaults from GetDefaultValue and their visibility from IsVisibleProperty.
 * Markup is produced by WebFormHelper: GetWebForm emits the plain form and GetAbstractWebForm
 * emits the responsive layout keyed by the MainTabResponsiveTable control name. Which child node
 * types and commands are offered depends on whether the tab sits under a FiltersNode or an
 * AttributesNode ancestor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Hooking;
using Artech.Architecture.UI.Framework.Controls.BehaviorInteraction;

using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The control name patterns embed the node's InternalName; for example, a tab named Tab1 gives
    /// Tab1_TabControl and MaintabResponsiveTable_Tab1.
    /// </summary>
    [NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Description")]
    [ControlDef("TabControl", ControlType_Enum.WEB_FORM, ControlVisibilityType_Enum.INFRA_AND_WEB, "{InternalName}_TabControl", true)]
    [ControlDef("MainTabResponsiveTable", ControlType_Enum.WEB_FORM, ControlVisibilityType_Enum.INFRA_AND_WEB, "MaintabResponsiveTable_{InternalName}", true)]
	
	public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// When no title is set, GetDefaultValue supplies it by copying InternalName.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition]
		[Description("Title")]
		public string Description
		{
			get { return base.GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// GetDefaultValue supplies the default and IsVisibleProperty decides whether the property
		/// is shown.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// Visible only when the form's root WebFormNode uses the RESPONSIVE generator; the
				// cast assumes the root element is a WebFormNode.
				case "ResponsiveSizes": return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.RESPONSIVE;
				// Any other property name throws, so each property with a visibility resolver
				// needs its own case here.
				default: throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				// The break falls through to the final return, which reports false when the helper
				// yields null.
				case "ResponsiveSizes": value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this); break;
				// Returns true even when InternalName is null, so the caller receives a null
				// default as valid.
				case "Description": value = properties.GetPropertyValue<string>("InternalName"); return true;
				default: throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return (value != null);
		}
		
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

			
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder output = new StringBuilder();
			WebFormHelper.GenerateAttributesInFormSection(this, ref output, webFormPart);

			return output.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder output = new StringBuilder();
			// The responsive variant resolves its table name from the MainTabResponsiveTable
			// control definition and lays out by ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection( this.GetControlNameFromId("MainTabResponsiveTable") , this.ResponsiveSizes, this, ref output, webFormPart);

			return output.ToString();
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside a filters section only input-style children are allowed, plus the four
			// containers yielded at the end.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Under an attributes section, attribute-level items are offered in addition to
				// the general layout list below.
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

				// SDTVariableNode is offered only when the tab lies inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}

			// These container types are yielded in every case, whatever the ancestor.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Tabs inside attributes or filters sections offer no commands; yield break produces
			// an empty sequence.
			if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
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
				// Falls back to the base caption when the title is null or empty.
				if (string.IsNullOrEmpty(Description))
				{
					return base.InternalCaption;
				}
				else
				{
					return this.Description;
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}

/*
 * Defines the designer node for one tab page of a web panel. It carries a title and responsive
 * sizes and builds its form markup through WebFormHelper: GetWebForm uses the plain attributes
 * layout, and GetAbstractWebForm uses the responsive one, keyed to this node's
 * MainTabResponsiveTable control. Whether the node sits under a FiltersNode or an AttributesNode
 * ancestor decides which child node types it accepts and which add-commands it offers. The caption
 * falls back to the base caption while the title is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Controls;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects.Actions;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Compilations;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Both ControlDef entries put the node's internal name into the generated control name, and
	/// GetAbstractWebForm finds the first one by its id.
	/// </summary>
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Description")]
	[ControlDef("MainTabResponsiveTable", ControlType_Enum.Layout, ControlVisibilityType_Enum.NotUsed, "MaintabResponsiveTable_{InternalName}")]
	[ControlDef("TabControl", ControlType_Enum.Layout, ControlVisibilityType_Enum.NotUsed, "{InternalName}_TabControl")]
	public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Properties

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		public string Description
		{
			get	{ return GetPropertyValue<string>("Description"); }
			set	{ SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Only shown when the root web form uses the abstract generator (see IsVisibleProperty),
		/// and its default comes from GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		#region IIsVisibleProperty
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// ResponsiveSizes is the only property with a visibility rule here, and any other name
			// throws, so a new property that gets a visibility resolver also needs a case in this
			// method.
			if (propertyName == "ResponsiveSizes")
			{
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebForm;
			}
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}
		#endregion

		#region INodeGetDefaultValue Members
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			// Description defaults to the node's InternalName and always reports success, even
			// when that name is null. ResponsiveSizes reports success only when the helper
			// returned a non-null value. Any other property name throws.
			switch (propertyName)
			{
				case "Description":
					value = properties.GetPropertyValue<string>("InternalName");
					return true;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			return value != null;
		}
		#endregion

		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			// The helper's result is cast here, so it must really be a string[][] at run time or
			// this call throws.
			return (string[][])WebFormHelper.GetRowsCells(this);
		}
		#endregion

		#region IWebFormGenerator Members

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder webForm = new StringBuilder();
			WebFormHelper.GenerateAttributesInFormSection(this, ref webForm, webFormPart);
			return webForm.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator Members

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder webForm = new StringBuilder();
			// The responsive markup is tied to the resolved MainTabResponsiveTable control name,
			// so renaming that ControlDef id breaks this lookup.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref webForm, webFormPart);
			return webForm.ToString();
		}
		#endregion

		#region Overrides

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside a filters section only these four field-level types are added, plus the four
			// containers at the end.
			if (IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section, attribute-level types come first, followed by the
				// full list of section and content types below.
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
				// SDT variables can only be added when this tab is somewhere inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These four layout containers are offered in every context, so tabs can nest groups,
			// columns and further tabs.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Inside attributes or filters sections the tab offers no commands, and elsewhere it
			// offers the eight add-commands below.
			if (IsInsideParentType<AttributesNode>())
			{
				yield break;
			}
			if (IsInsideParentType<FiltersNode>())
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
				return !String.IsNullOrEmpty(Description) ? Description : base.InternalCaption;
			}
		}

		public override int GetHelpPageId()
		{
			// Returns a constant, so every tab node opens the same help page.
			return 19978;
		}

		#endregion

	}
}

/*
 * A designer node that carries a title (Description) and a ResponsiveSizes setting, resolves their
 * defaults and visibility, and emits web form markup through WebFormHelper. GetWebForm writes the
 * plain attributes section, while GetAbstractWebForm writes the responsive variant around the
 * control named from the MainTabResponsiveTable definition. The child node types and add commands
 * it offers depend on whether it sits inside a FiltersNode or an AttributesNode ancestor. Its
 * caption falls back to the base caption while Description is empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.RelationResolvers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares two layout-table controls whose name templates contain the InternalName
	/// placeholder; GetAbstractWebForm looks up the second one by its id.
	/// </summary>
	[NodeDefinition("Tab", false, @"LanviRa.Resources.Icons, Tab", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Description")]
	[ControlDef("TabControl", ControlType_Enum.LayoutTable, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_TabControl", true)]
	[ControlDef("MainTabResponsiveTable", ControlType_Enum.LayoutTable, ControlVisibilityType_Enum.AlwaysVisible, "MaintabResponsiveTable_{InternalName}", true)]
	public class TabNode : BaseDesignerNode,
		IWebFormGenerator,
		IGetCommands,
		INodeGetDefaultValue,
		IAbstractWebFormGenerator,
		INodeIsVisibleProperty,
		IGetRowsCells
	{
		#region Public Properties

		/// <summary>
		/// Its default comes from GetDefaultValue, which copies InternalName, so a node with no
		/// title shows its internal name.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		[NodePropertyDefinition()]
		public string Description
		{
			get
			{
				return GetPropertyValue<string>("Description");
			}
			set
			{
				SetPropertyValue("Description", value);
			}
		}

		/// <summary>
		/// Its default comes from GetDefaultValue and its visibility from IsVisibleProperty.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				SetPropertyValue("ResponsiveSizes", value);
			}
		}

		#endregion

		#region INodeIsVisibleProperty Interface Implementation

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			WebFormNode obWebForm;
			// ResponsiveSizes is the only property with a visibility rule. It is shown only when
			// the root web form uses the Abstract generator, which is the only generator that
			// reads it. Any other property name throws.
			if (propertyName == "ResponsiveSizes")
			{
				// The `as` cast gives null if the root is not a WebFormNode, and the next line
				// would then fail on it.
				obWebForm = this.FormDesignerPart.RootElement as WebFormNode;
				return obWebForm.WebFormGenerator == WebFormGenerators_Enum.Abstract;
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		#endregion

		#region INodeGetDefaultValue Interface Implementation

		/// <summary>
		/// Returns true when a default was produced. Description always returns true, even if
		/// InternalName is null. ResponsiveSizes returns true only if the helper returned a
		/// non-null value. Any other name throws.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Description")
			{
				value = properties.GetPropertyValue<string>("InternalName");
				return true;
			}
			else if (propertyName == "ResponsiveSizes")
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			return (value != null) ? true : false;
		}

		#endregion

		#region IGetRowsCells Interface Implementation

		public string[][] GetRowsCells()
		{
			return (string[][])WebFormHelper.GetRowsCells(this);
		}

		#endregion

		#region IWebFormGenerator Interface Implementation

		public string GetWebForm(WebFormPart webFormPart)
		{
			var strBuilder = new System.Text.StringBuilder();
			// The builder is passed by ref so the helper appends this node's markup into it.
			WebFormHelper.GenerateAttributesInFormSection(this, ref strBuilder, webFormPart);
			return strBuilder.ToString();

		}
		#endregion

		#region IAbstractWebFormGenerator Interface Implementation

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			var strBuilder = new System.Text.StringBuilder();
			// The wrapping control name is resolved from the MainTabResponsiveTable control
			// definition declared on the class.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref strBuilder, webFormPart);
			return strBuilder.ToString();
		}
		#endregion

		#region BaseDesignerNode Overrides

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// The FiltersNode test runs first, so a node under both kinds of ancestor gets the
			// filters list. Example: under FiltersNode the result is Variable, Action, ActionGroup
			// and TextBlock, then the four layout types at the end.
			if (IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Under an AttributesNode the field-level types come before the general list, so
				// TextBlockNode is yielded twice.
				if (IsInsideParentType<AttributesNode>())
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
				// SDTVariableNode is offered only when the node lies inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			// These layout containers are offered in every context.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Inside an attributes or filters section no add commands are offered.
			if (IsInsideParentType<AttributesNode>())
				yield break;
			if (IsInsideParentType<FiltersNode>())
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

		public override string InternalCaption
		{
			get
			{
				// A null or empty title falls back to the base caption.
				if (string.IsNullOrEmpty(this.Description))
					return base.InternalCaption;
				return this.Description;
			}
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}

		#endregion
	}
}

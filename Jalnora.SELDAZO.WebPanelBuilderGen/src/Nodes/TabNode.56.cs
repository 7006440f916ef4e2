using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The TabNode.
	/// </summary>
	[ControlDef("TabControl", ControlType_Enum.WidgetContainer, ControlVisibilityType_Enum.Always, "{InternalName}_TabControl", true)]
	[ControlDef("MainTabResponsiveTable", ControlType_Enum.WidgetContainer, ControlVisibilityType_Enum.Always, "MaintabResponsiveTable_{InternalName}", true)]
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Description")]
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		#region overriden methods

		/// <summary>
		/// Gets the supported types of child node.
		/// </summary>
		/// <returns>The types of nodes supported as children.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// What a tab may hold depends on its outermost relevant ancestor. Under Filters it
			// holds only simple input elements and skips the general layout list. Group, Columns,
			// Tabs and LineSeparator are allowed wherever the tab is placed.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Under Attributes, AttributeNode is added along with the general list. Because of
				// this, VariableNode, ActionNode, ComboNode and TextBlockNode can come up twice
				// here, and TextBlockNode always comes up twice under Attributes.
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
				// SDT variables are offered only when the tab sits inside an SDT.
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

		#endregion

		#region Node Definition

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		[Description("Title")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<string>("Description");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Description", value);
			}
		}

		/// <summary>
		/// Gets or sets the responsive sizes.
		/// </summary>
		/// <value>The responsive sizes.</value>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ResponsiveSizes", value);
			}
		}

		#endregion

		#region IGetVisibility method

		/// <summary>
		/// Determines the visibility of the specified property result for the specified property name.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="propertyBag">The property bag.</param>
		/// <returns>
		/// true if the property should be visible, false otherwise.
		/// </returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					// The direct cast assumes the form designer's root element is a WebFormNode.
					// If it is another type, the result is null and reading WebFormGenerator
					// throws. The responsive sizes only show when the form uses the abstract theme
					// generator.
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractTheme);
				default:
					// Only ResponsiveSizes has a visibility resolver. Any other name means an
					// attribute was declared without a matching case here.
					throw new WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Gets the default value for the specified property.
		/// </summary>
		/// <param name="propertyName">Property name.</param>
		/// <param name="properties">The properties.</param>
		/// <param name="value">The default value.</param>
		/// <returns>True if default, false if not.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				// The break means the result depends on whether the helper returned a value. A
				// null result reports "no default" instead of returning a null as the default.
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "Description":
					// The title defaults to the node's internal name and is always reported as a
					// default, even when that name is null.
					value = properties.GetPropertyValue<string>("InternalName");
					return true;
				// Properties not handled here get their defaults from metadata, so being asked for
				// one is a wiring error and throws.
				default: //El resto de las propiedades que ya tienen default se sacan del metadata
					throw new WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return (value != null);
		}

		#endregion

		#region IGetRowsCells

		/// <summary>
		/// Gets the rows cells.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		#region HTML

		/// <summary>
		/// Gets the web form of this Tab. For each control in the form you have to call its GetWebForm() method
		/// to generate the tab.
		/// </summary>
		/// <param name="webFormPart">The web form part.</param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// The helper appends through the ref builder, so it may write to or replace the
			// instance passed in. That is why the result is read from sb afterwards.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			return sb.ToString();

		}

		/// <summary>
		/// Gets the web form of the abstact control.
		/// </summary>
		/// <param name="webFormPart">The web form part.</param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// The responsive markup is wrapped in the table declared by the MainTabResponsiveTable
			// ControlDef, whose name is built from the internal name. Renaming that id here
			// without changing the attribute would break the lookup.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("MainTabResponsiveTable"), this.ResponsiveSizes, this, ref sb, webFormPart);
			return sb.ToString();
		}

		#endregion

		#region IGetCommands Members

		/// <summary>
		/// Gets the commands.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.IsInsideParentType<AttributesNode>())
			{
				yield break;
			}

			// Inside an Attributes or Filters section a tab offers no commands, and the early
			// exits return an empty sequence, not null.
			if (this.IsInsideParentType<FiltersNode>())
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

		#endregion

		#region INofeDesigner Overrides

		/// <summary>
		/// Gets the node caption.
		/// </summary>
		/// <value>The node caption.</value>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// An empty title falls back to the base caption so the node never shows a blank
				// label.
				if (string.IsNullOrEmpty(Description))
					return base.InternalCaption;
				else
					return Description;
			}
		}

		/// <summary>
		/// Gets the help page id for this node.
		/// </summary>
		/// <returns>The help page id for this node.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// This fixed id selects the help page for tab nodes.
			return 19978;
		}
		#endregion
	}
}

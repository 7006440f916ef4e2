/*
 * Defines the designer node for a "Group" container in a web panel tree. Caption, Theme and
 * ResponsiveSizes are kept in the base node's property bag, and the node resolves their defaults
 * and visibility when asked. It renders its markup in two forms. GetWebForm wraps the section's
 * attributes in the WebForm helper's group tags, while GetAbstractWebForm uses the layout helper
 * together with ResponsiveSizes and the control names declared by the ControlDef attributes. The
 * child node types and designer commands it offers depend on whether the group sits under a
 * FiltersNode or an AttributesNode ancestor.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	using System.Collections.Generic;
	using System.Text;
	using System.Linq;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.Common.Properties;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.Genexus.Common.CustomTypes;
	using Jalnora.Genexus.Common.Helpers;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.Genexus.Common.Layout.Web;
	using LanviRa.Resources;

	/// <summary>
	/// The ids "GroupControl" and "GroupMainTabResponsiveTable" are the ones GetAbstractWebForm
	/// passes to GetControlNameFromId, so renaming either here means changing it there too.
	/// </summary>
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
	[ControlDef("GroupControl", ControlType_Enum.FinalControlWebForm, ControlVisibilityType_Enum.NodeVisiblePropertyIsTrue, "{InternalName}", true)]
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.FinalControlWebForm, ControlVisibilityType_Enum.NodeVisiblePropertyIsTrue, "MainGroupResponsiveTable_{InternalName}", true)]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// When unset, the default comes from GetDefaultValue, which derives it from InternalName.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(nameof(InternalName))]
		[System.ComponentModel.Description("Title")]
		public string Caption { get => GetPropertyValue<string>(nameof(Caption)); set => SetPropertyValue(nameof(Caption), value); }

		[System.ComponentModel.Description("Class")]
		[BaseClassTypeAttribute(BaseClassTypesEnum.Generic)]
		[System.ComponentModel.DefaultValue("Group_Tabular")]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Appearance")]
		public ClassType Theme { get => GetClassType(this, nameof(Theme)); set => SetPropertyValue(nameof(Theme), value); }

		/// <summary>
		/// Its default and its visibility are both resolved in this class, by GetDefaultValue and
		/// IsVisibleProperty.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes { get => GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes)); set => SetPropertyValue(nameof(ResponsiveSizes), value); }

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == nameof(ResponsiveSizes))
			{
				// The property is shown only when the root form node uses the Tabular generator.
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Tabular;
			}
			else
			{
				// Any other property name throws, so only ResponsiveSizes may carry a visibility
				// resolver on this node.
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == nameof(Caption))
			{
				// A space is inserted wherever a lowercase letter is directly followed by an
				// uppercase one, so "CustomerData" becomes "Customer Data", while "ABC" stays
				// unchanged.
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			else if (propertyName == nameof(ResponsiveSizes))
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
			{
				// An unknown property name throws instead of returning false, so every default
				// resolver attribute on this node must name a property handled above.
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}

			// The result is true only if a value was produced; a null from the responsive sizes
			// helper reports that no default exists.
			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		public override string InternalCaption
		{
			get
			{
				// A null or empty Caption falls back to the base caption, so the designer never
				// shows a blank label.
				if (string.IsNullOrEmpty(Caption))
				{
					return base.InternalCaption;
				}
				else
				{
					return Caption;
				}
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder responsiveWebTable = new StringBuilder();
			// A null Theme is passed as an empty class string rather than failing.
			responsiveWebTable.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(InternalName, Theme != null ? Theme.ToString() : string.Empty, this.Caption));
			// The builder is passed by ref so the helper appends the section's content between the
			// opening and closing group markup; this order keeps the output nested.
			WebFormHelper.GenerateAttributesInFormSection(this, ref responsiveWebTable, webFormPart);
			responsiveWebTable.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());
			return responsiveWebTable.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder _responsiveWebTable = new StringBuilder();
			_responsiveWebTable.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, this.Caption));
			// The inner responsive table gets its own control name, distinct from the group's own,
			// and uses this node's ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), this.ResponsiveSizes, this, ref _responsiveWebTable, webFormPart);
			_responsiveWebTable.Append(WebLayoutHelper.EndGroup());
			return _responsiveWebTable.ToString();
		}

		protected override IEnumerable<System.Type> GetSupportChildsTypes()
		{
			// Being inside a FiltersNode is tested first, so a group under both a filters and an
			// attributes ancestor gets only the filter-level children.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an AttributesNode the field-level types, including AttributeNode, are
				// added in front of the general container list.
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
				// SDTVariableNode is offered only when this node is inside an SDT, and never under
				// filters.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These four container types are allowed in every case, so groups can always be
			// nested.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Within attributes or filters sections the node offers no commands at all.
			if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
			{
				yield break;
			}

			yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromTransaction();
			yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromDataProvider();
			yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromSDT();
			yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromTransaction();
			yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromDataProvider();
			yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddAttributesFromSDT();
			yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddSDT();
			yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddMultipleSelection();
		}

		public override int GetHelpPageId()
		{
			return 19922;
		}
	}
}

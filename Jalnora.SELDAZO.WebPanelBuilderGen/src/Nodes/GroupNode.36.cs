/*
 * Models a titled group in the web panel designer. Its Caption, Theme and ResponsiveSizes values
 * are kept in the node's property bag. It renders itself in one of two ways: for a classic web
 * form, the section's attributes are wrapped between group begin and end markup; for an abstract
 * web form, the group uses the control names declared in its ControlDef attributes and the
 * responsive sizes. The child node types and designer commands it offers depend on whether the
 * group sits inside a FiltersNode or an AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structures;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Attributes;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Events;
using System.ComponentModel;
using Jalnora.Genexus.Common.CustomTypes;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.GenerationEventHandlers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Handlers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using SELDAZO.Packages.Editors;
using SELDAZO.Packages.Editors.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two ControlDef ids, GroupControl and GroupMainTabResponsiveTable, are the names that
	/// GetAbstractWebForm resolves through GetControlNameFromId.
	/// </summary>
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
	[ControlDef("GroupControl", ControlType_Enum.RegularControl, (ControlVisibilityType_Enum)ControlVisibilityType_EnumValues.SD_SHOWHIDE, "{InternalName}", true)]
	[ControlDef("GroupMainTabResponsiveTable", (ControlType_Enum) ControlType_EnumValues.RegularControl, (ControlVisibilityType_Enum) ControlVisibilityType_EnumValues.SD_SHOWHIDE, "MainGroupResponsiveTable_{InternalName}", true)]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// When no caption is set, the default comes from GetDefaultValue, which derives it from
		/// InternalName.
		/// </summary>
		[Description("Title")]
		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			get	{ return GetPropertyValue<string>("Caption"); }
			set	{ SetPropertyValue("Caption", value); }
		}

		[Category("Appearance")]
		[DefaultValue("Group_Tabular")]
		[Description("Class")]
		[NodePropertyDefinitionAttribute()]
		[BaseClassType(BaseClassTypesEnum.Group_Tabular)]
		public ClassType Theme
		{
			get	{ return GetClassType(this, "Theme"); }
			set	{ SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Both the default value and the visibility are computed in this class, by GetDefaultValue
		/// and IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get	{ return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set	{ SetPropertyValue("ResponsiveSizes", value); }
		}

		#region WebFormCtx handlers

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// ResponsiveSizes is the only property with a visibility resolver here, so any other
			// name throws. A new visible-resolver attribute therefore needs its own branch.
			if (propertyName == "ResponsiveSizes")
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebForm;

			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		#endregion

		#region OnAddNode / OnRemoveNode / OnChildAdded / OnChildRemoved / OnChildMoved

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The regex inserts a space wherever a lowercase letter is followed by an uppercase
			// one, so "CustomerData" becomes "Customer Data". "CData" stays as it is, because no
			// lowercase letter comes before the capital.
			if (propertyName == "Caption")
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			else if (propertyName == "ResponsiveSizes")
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			else
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));

			// The result is true only when a non-null value was produced; unknown property names
			// never reach this line because they throw above.
			return value != null;
		}

		#endregion

		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			// Row and cell layout comes entirely from the shared helper.
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		#region InternalCaption Members

		public override string InternalCaption
		{
			get
			{
				// Both null and empty captions fall back to InternalName, so the node always shows
				// some label.
				if (string.IsNullOrEmpty(Caption))
					return InternalName;
				else
					return Caption;
			}
		}

		#endregion

		#region Render

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();

			// A null Theme is passed on as an empty class string rather than as null.
			stringBuilder.Append(
				Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(this.InternalName, Theme != null ? Theme.ToString() : string.Empty, Caption));

			// The builder is passed by ref so that the helper appends the section content between
			// BeginGroup and EndGroup.
			WebFormHelper.GenerateAttributesInFormSection(this, ref stringBuilder, webFormPart);

			stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());

			return stringBuilder.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();

			// The name comes from the GroupControl definition, whose template is the bare
			// InternalName.
			stringBuilder.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, Caption));

			// The inner responsive table uses the "MainGroupResponsiveTable_{InternalName}"
			// control name, and its column sizing comes from ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref stringBuilder, webFormPart);

			stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());

			return stringBuilder.ToString();
		}

		#endregion

		#region Commands

		/// <summary>
		/// The FiltersNode check comes first, so a group nested in both a FiltersNode and an
		/// AttributesNode gets only the filter field types. Inside a filter, only the four
		/// field-like types and the four layout types at the end are allowed.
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
				// Inside an AttributesNode, field nodes such as AttributeNode are allowed in
				// addition to the general content types below.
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

				// SDTVariableNode is offered only when CommonHelpers.IsInsideSDT returns true for
				// this node.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}

			// These four layout types are yielded in every case, so groups, columns and tabs can
			// always be nested.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// Groups inside attribute or filter sections offer no commands. Elsewhere, eight commands
		/// are created anew on each enumeration.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.IsInsideParentType<AttributesNode>())
				yield break;

			if (this.IsInsideParentType<FiltersNode>())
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

		#region Help
		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19922;
		}
		#endregion
	}
}

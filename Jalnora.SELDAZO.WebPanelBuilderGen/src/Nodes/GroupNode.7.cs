/*
 * Defines a designer node for a titled group in a web panel. It exposes Caption, Theme and
 * ResponsiveSizes as node properties and resolves their defaults and visibility on request.
 * GetWebForm and GetAbstractWebForm each open a group, let a WebFormHelper method append the child
 * content into the same StringBuilder, and then close the group. The child node types and commands
 * it offers depend on whether the group sits inside a FiltersNode or an AttributesNode.
 */
using Artech.Common.Framework;
using Artech.Common.Properties;
using Artech.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids of the two ControlDef entries, GroupControl and GroupMainTabResponsiveTable, are the
	/// ones GetAbstractWebForm passes to GetControlNameFromId.
	/// </summary>
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
	[ControlDef("GroupControl", ControlType_Enum.ControlDesign, ControlVisibilityType_Enum.Hidden, "{InternalName}", true)]
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.ControlDesign, ControlVisibilityType_Enum.Hidden, "MainGroupResponsiveTable_{InternalName}", true)]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// When Caption has no value, GetDefaultValue derives one from InternalName.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("InternalName")]
		[Description("Title")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Control)]
		[DefaultValue("Group_Tabular")]
		[Category("Appearance")]
		[Description("Class")]
		public ClassType Theme
		{
			// Theme is read through GetClassType instead of GetPropertyValue and may be null, so
			// both generators check it before calling ToString.
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Visibility is decided by IsVisibleProperty and the default by GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// ResponsiveSizes is the only property with a visibility rule, and it is shown only
			// when the root WebFormNode uses the Bootstrap000 generator; any other property name
			// throws.
			if (string.Equals(propertyName, "ResponsiveSizes"))
				return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap000);
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
		{
			value = null;
			if (string.Equals(propertyName, "Caption"))
			{
				// The caption default is the internal name with a space inserted wherever a
				// lowercase letter is followed by an uppercase one, so "CustomerName" becomes
				// "Customer Name" while "XMLData" stays unchanged.
				string internalName = properties.GetPropertyValue<string>("InternalName");

				if (internalName != null)
					value = Regex.Replace(internalName, "([a-z])([A-Z])", "$1 $2");
			}
			else if (string.Equals(propertyName, "ResponsiveSizes"))
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

			// This returns false when no default could be produced, as when InternalName is null.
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
				// A null or empty Caption falls back to the base caption.
				if (string.IsNullOrEmpty(Caption))
					return base.InternalCaption;

				return Caption;
			}
		}

		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// A null Theme is passed as an empty class string.
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(this.InternalName, Theme != null ? Theme.ToString() : string.Empty, this.Caption));

			// The helper appends the child content into sb, which is passed by ref, so that
			// content lands between the begin-group and end-group markup.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());
			return sb.ToString();
		}

		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// Unlike GetWebForm, this variant names the group and its inner responsive table from
			// the ControlDef ids and passes ResponsiveSizes to the helper.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"),
				Theme != null ? Theme.ToString() : string.Empty, this.Caption));

			//Now, we'll include in the table all the other nodes
			WebFormHelper.GenerateResponsiveAttributesInFormSection(
				GetControlNameFromId("GroupMainTabResponsiveTable"),
				ResponsiveSizes, this, ref sb, webFormPart);

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());

			return sb.ToString();
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// The FiltersNode check comes first, so a group inside filters gets only these four
			// types plus the four shared ones at the end.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an AttributesNode, attribute-level types are offered in addition to the
				// general list below.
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

				// SDTVariableNode is offered only when the group is inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}

			// These four types are offered in every context, which allows groups, columns and tabs
			// to nest.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Inside an AttributesNode or a FiltersNode the sequence is empty, so no add-grid or
			// add-attributes commands appear there.
			if (!(this.IsInsideParentType<AttributesNode>()) &&
				!(this.IsInsideParentType<FiltersNode>()))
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

		public override int GetHelpPageId()
		{
			return 19922;
		}
	}
}

/*
 * Represents a group node in the web panel designer tree. It exposes the caption, theme class and
 * responsive sizes as node properties, resolves their defaults and their visibility, and writes
 * the group's markup. GetWebForm wraps the section content in group begin and end markup keyed by
 * the internal name. GetAbstractWebForm does the same through the control names declared on the
 * class and passes the responsive sizes along. The child node types and the designer commands it
 * offers depend on whether the group sits inside a filters or an attributes section.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using LanviRa.Resources;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using ResponsiveSizes = Artech.Genexus.Common.CustomTypes.ResponsiveSizes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two ControlDef entries declare the control IDs that GetAbstractWebForm resolves through
	/// GetControlNameFromId. The group control is named after the internal name, and the responsive
	/// table takes the same name with a prefix.
	/// </summary>
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
	[ControlDef("GroupControl", ControlType_Enum.Html, ControlVisibilityType_Enum.Default, "{InternalName}", true)]
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Html, ControlVisibilityType_Enum.Default, "MainGroupResponsiveTable_{InternalName}", true)]

	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Properties

		/// <summary>
		/// Caption of the Group
		/// </summary>
		[NodePropertyDefinition]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		/// <summary>
		/// Theme used on the Group
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Group_Tabular")]
		[Category("Appearance")]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.Group)]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// Responsive Sizes
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		#region Visibility
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only ResponsiveSizes has a visibility resolver. It is shown only when the root web
			// form uses the responsive generator, and any other property name throws.
			if (propertyName == "ResponsiveSizes")
			{
				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
				return webFormNode.WebFormGenerator == WebFormGenerators_Enum.Responsive;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		#endregion

		#region Defaults
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one,
					// so "CustomerName" becomes "Customer Name". "HTMLPage" stays unchanged
					// because no lowercase letter comes before an uppercase one.
					value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					{
						// The default comes from the helper for attribute sections.
						value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
						break;
					}
				default:
					value = null;
					// Properties without a default resolver are treated as a designer error rather
					// than as having no default.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			// Reports success only when a non-null value was resolved, so a null default from the
			// helper yields false.
			return value != null;
		}
		#endregion

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		public override string InternalCaption
		{
			get
			{
				// A null or empty caption falls back to the base caption.
				if (string.IsNullOrEmpty(Caption))
					return base.InternalCaption;
				else
					return Caption;
			}
		}

		#region GenerateWebForm
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder wfStr = new StringBuilder();

			// A missing theme produces an empty class string instead of failing.
			wfStr.Append(WebForm.BeginGroup(this.InternalName, Theme != null ? Theme.ToString() : string.Empty, Caption));
			// The helper appends the section's content into the same builder, which is why it must
			// run between BeginGroup and EndGroup.
			WebFormHelper.GenerateAttributesInFormSection(this, ref wfStr, webFormPart);
			wfStr.Append(WebForm.EndGroup());

			return wfStr.ToString();
		}
		#endregion

		#region GenerateAbstractWebForm
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder wfStr = new StringBuilder();

			// Uses the resolved control names from the ControlDef attributes rather than the raw
			// internal name.
			wfStr.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl")
									, Theme != null ? Theme.ToString() : string.Empty, Caption));
			// The helper receives the responsive table's control name and the current
			// ResponsiveSizes, and it writes the child layout inside the group.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref wfStr, webFormPart);
			wfStr.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());

			return wfStr.ToString();
		}
		#endregion

		#region Trees
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside a filters section, only variables, actions, action groups and text blocks are
			// allowed, plus the layout containers yielded at the end.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section, attribute-level children are offered first and are
				// then followed by the general content types.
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
				// SDT variable children are offered only when the group lies within an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}

			// These layout containers are offered in every context, so groups, columns and tabs
			// can always nest.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// No commands are offered inside attributes or filters sections. Everywhere else, the
			// eight add commands below are available.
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

		public override int GetHelpPageId()
		{
			return 19922;
		}
	}
}

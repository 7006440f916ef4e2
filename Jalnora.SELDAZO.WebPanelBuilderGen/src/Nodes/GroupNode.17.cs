/*
 * Represents a group in a web panel form designer, keeping its caption, class and responsive sizes
 * in the node's property bag and resolving their defaults and visibility by property name.
 * GetWebForm and GetAbstractWebForm each write the same begin-group, children, end-group sequence
 * into one builder. The first names the group by InternalName. The second names it by control ids
 * and wraps the children in a responsive table. Which child node types and commands are offered
 * depends on whether the group sits under a filters or attributes ancestor.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids passed to GetControlNameFromId in GetAbstractWebForm match the first arguments of
	/// the two ControlDef attributes, so renaming either side separately breaks the lookup.
	/// </summary>
	[NodeDefinitionAttribute("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
	[ControlDefAttribute("GroupMainTabResponsiveTable",  ControlType_Enum.GxStructuredControl, ControlVisibilityType_Enum.Design, "MainGroupResponsiveTable_{InternalName}", true)]
	[ControlDefAttribute("GroupControl",  ControlType_Enum.GxStructuredControl, ControlVisibilityType_Enum.Design, "{InternalName}", true)]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands
		, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
#region Properties

		/// <summary>
		/// When unset, the value comes from GetDefaultValue, which derives it from InternalName.
		/// </summary>
		[NodePropertyDefinitionAttribute()]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		/// <summary>
		/// Class
		/// </summary>
		[NodePropertyDefinitionAttribute()]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.Any)]
		[DefaultValue("Group_Tabular")]
		[Category("Appearance")]
		public ClassType Theme
		{
			// Read through GetClassType rather than GetPropertyValue; it can be null, which both
			// generators turn into an empty class string.
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Visibility is decided in IsVisibleProperty and the default in GetDefaultValue, both
		/// keyed by this property's name.
		/// </summary>
		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only ResponsiveSizes has a visibility rule: it is shown when the root form uses the
			// WorkWith generator. Any other name throws, so a new property given a visible
			// resolver needs its own branch here.
			if (propertyName == "ResponsiveSizes")
			{
				WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
				return webFormNode.WebFormGenerator == WebFormGenerators_Enum.WorkWith;
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

            if (propertyName == "Caption")
			{
				// Inserts a space wherever a lowercase letter is followed by an uppercase one,
				// e.g. "CustomerInfo" becomes "Customer Info", while "XMLData" stays unchanged
				// because no lowercase letter precedes an uppercase one.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				return value != null;
			}

            if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return value != null;
			}
			// Property names without a branch throw instead of returning false.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

#endregion Properties

		public override string InternalCaption
		{
			get
			{
				// A null or empty caption falls back to the base caption.
				if (string.IsNullOrEmpty(this.Caption))
					return base.InternalCaption;
				else
					return this.Caption;
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;

            sb = new StringBuilder();
			// The helper appends the children into the same builder, so it must run between the
			// begin and end calls to keep them inside the group.
			sb.Append(WebForm.BeginGroup(this.InternalName, (Theme != null ? Theme.ToString() : string.Empty), Caption));
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append(WebForm.EndGroup());
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;

			sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), (Theme != null ? Theme.ToString() : string.Empty), Caption));
			// Children are wrapped in a responsive table whose name comes from the
			// GroupMainTabResponsiveTable id and whose layout uses ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndGroup());
			return sb.ToString();
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Under a filters ancestor only these four types are added before the shared tail.
			// Otherwise an attributes ancestor adds its field-like types, and the layout types
			// follow in every non-filters case.
			if (IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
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
				// SDT variable children are offered only when the group is inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These four container and separator types are allowed in every context, including
			// nested groups.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Groups under an attributes or filters ancestor offer no commands at all.
			if (IsInsideParentType<AttributesNode>() || IsInsideParentType<FiltersNode>())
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

		public override int GetHelpPageId()
		{
			return 19922;
		}
	}
}

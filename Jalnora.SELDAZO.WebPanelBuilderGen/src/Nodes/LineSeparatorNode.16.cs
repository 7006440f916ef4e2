/*
 * Defines the designer node for a titled, collapsible separator on a web panel, with its settings
 * kept in the node's property bag. Theme, tooltip and layout properties get their defaults and
 * visibility by property name through GetDefaultValue and IsVisibleProperty, which change with the
 * form's generator and with whether the node has children. GetWebForm and GetAbstractWebForm
 * render a header section holding the title text block, followed by a content section that wraps
 * the children. GenerateTitleClickEvent and AppendLineSeparatorInitializtionCode emit statements
 * that switch the same content and header controls between open and closed classes. Those controls
 * are found by the ids declared in the ControlDef attributes.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System;
using Artech.Common.Properties;
using System.Xml.Serialization;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UITypeEditors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Proxy;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UITypeValidation;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Help;
using Artech.Common.Location;
using System.Linq;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Types.UI;
using Artech.Udm.Framework;
using Artech.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI;
using Artech.Common.Helpers.Text;
using Artech.Genexus.Common;
using System.Text.RegularExpressions;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each ControlDef names a generated control from a template built on InternalName, and the ids
	/// passed to GetControlNameFromId below are the first ControlDef arguments. The MethodDef ties
	/// TitleClick to the title text block's Click event, and GenerateTitleClickEvent supplies its
	/// body.
	/// </summary>
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
	[ControlDef("LineSeparatorContainer", ControlType_Enum.DataFields, ControlVisibilityType_Enum.Controller, "LineSeparatorContainer_{InternalName}", false)]
	[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.DataFields, ControlVisibilityType_Enum.Controller, "LineSeparatorTitle_{InternalName}", false)]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.DataFields, ControlVisibilityType_Enum.Controller, "LineSeparatorHeader_{InternalName}", false)]
	[ControlDef("LineSeparatorContent", ControlType_Enum.DataFields, ControlVisibilityType_Enum.Controller, "LineSeparatorContent_{InternalName}", false)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Controller, "LineSeparatorTitle_{InternalName}.Click", true)]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator,
		IGetRowsCells
	{
		/// <summary>
		/// The default comes from the "Label" case in GetDefaultValue, which derives it from
		/// InternalName. InternalCaption also falls back on this property.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		public string Label
		{
			get { return GetPropertyValue<string>("Label"); }
			set { SetPropertyValue("Label", value); }
		}

		/// <summary>
		/// Shown only when the form does not use the default generator. GetWebForm writes it as the
		/// header's title attribute.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Maximize/Minimize")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		/// <summary>
		/// Shown only when the node has children. When true, GetWebForm renders the closed header
		/// and content classes, and AppendLineSeparatorInitializtionCode emits the statements that
		/// hide the content at start.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		/// <summary>
		/// Shown only for the default generator. GetAbstractWebForm passes it on when it lays out
		/// the children.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Class of the title text block when there are no children. It is also the base text for
		/// LabelOpenTheme and LabelCloseTheme.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Label Class")]
		[Category("Theme")]
		[DefaultValue("TextBlock_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.Web)]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType LabelTheme
		{
			get { return GetClassType(this, "LabelTheme"); }
			set { SetPropertyValue("LabelTheme", value); }
		}

		/// <summary>
		/// Read-only and derived by GetDefaultValue as the LabelTheme text followed by "Close". For
		/// example, "TextBlock_LineSeparator" becomes "TextBlock_LineSeparatorClose".
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[Description("Label Closed Class")]
		[Category("Theme")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType LabelCloseTheme
		{
			get { return GetClassType(this, "LabelCloseTheme"); }
		}

		/// <summary>
		/// Derived from LabelTheme with "Open" appended, and used for the title when the separator
		/// starts expanded.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[Description("Label Opoen Class")]
		[Category("Theme")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType LabelOpenTheme
		{
			get { return GetClassType(this, "LabelOpenTheme"); }
			set { SetPropertyValue("LabelOpenTheme", value); }
		}

		/// <summary>
		/// Class of the whole separator when it has no children, and the base text for the open and
		/// closed header classes.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Section Class")]
		[Category("Theme")]
		[DefaultValue("Section_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.Panel)]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionTheme
		{
			get { return GetClassType(this, "SectionTheme"); }
			set { SetPropertyValue("SectionTheme", value); }
		}

		/// <summary>
		/// The header's class when it starts expanded. It is also the first class name passed to
		/// the onclick script.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[Description("Section Open Class")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		public ClassType SectionOpenTheme
		{
			get { return GetClassType(this, "SectionOpenTheme"); }
			set { SetPropertyValue("SectionOpenTheme", value); }
		}

		/// <summary>
		/// The header's class when it starts collapsed. It is also the second class name passed to
		/// the onclick script.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[Description("Section Closed Class")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		public ClassType SectionCloseTheme
		{
			get { return GetClassType(this, "SectionCloseTheme"); }
			set { SetPropertyValue("SectionCloseTheme", value); }
		}

		[NodePropertyDefinition]
		[Description("Section Content Class")]
		[Category("Theme")]
		[BaseClassType(BaseClassTypesEnum.Panel)]
		[DefaultValue("Section_LineSeparatorContent")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionContentTheme
		{
			get { return GetClassType(this, "SectionContentTheme"); }
			set { SetPropertyValue("SectionContentTheme", value); }
		}

		/// <summary>
		/// The content section's class when it starts expanded. It is also the third class name
		/// passed to the onclick script.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[Description("Section Content Open Class")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		public ClassType SectionContentOpenTheme
		{
			get { return GetClassType(this, "SectionContentOpenTheme"); }
			set { SetPropertyValue("SectionContentOpenTheme", value); }
		}

		/// <summary>
		/// The content section's class when it starts collapsed. It is also the fourth class name
		/// passed to the onclick script.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[Description("Section Content Closed Class")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		public ClassType SectionContentCloseTheme
		{
			get { return GetClassType(this, "SectionContentCloseTheme"); }
			set { SetPropertyValue("SectionContentCloseTheme", value); }
		}

        /// <summary>
        /// Answers by property name. Most answers depend on whether the root form uses the enum's
        /// default generator value, and some also depend on whether the node has children.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool isDefaultGenerator = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
			switch (propertyName)
			{
				case "LabelCloseTheme":
				case "LabelOpenTheme":
				case "SectionOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionContentCloseTheme":
					// The open and closed variants only matter when the separator can collapse,
					// and it collapses only when it has children.
					if (Children.Count <= 0)
						return false;
					return !isDefaultGenerator;

				case "LabelTheme":
				case "Tooltip":
				case "SectionTheme":
				case "SectionContentTheme":
					return !isDefaultGenerator;

				// Collapsing makes no sense without children, so this is independent of the
				// generator.
				case "StartCollapsed":
					return Children.Count > 0;

				case "ResponsiveSizes":
					return isDefaultGenerator;
			}
			// Any other name throws. A property added with a BaseDesignerNodeVisibleResolver
			// therefore needs a case here.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Each default is read from the passed property bag, not from this node's getters. Every
		/// derived class name is the base class text with a fixed suffix.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "SectionOpenTheme":
					// For example, SectionTheme "Section_LineSeparator" yields
					// "Section_LineSeparatorOpen".
					value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
					return value != null;

				case "LabelOpenTheme":
					value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
					return value != null;

				case "SectionCloseTheme":
					value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
					return value != null;

				case "LabelCloseTheme":
					value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
					return value != null;

				case "SectionContentOpenTheme":
					value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					return value != null;

				case "SectionContentCloseTheme":
					value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					return value != null;

				case "Label":
					// Inserts a space between a lowercase letter and the uppercase letter after
					// it. "CustomerInfo" becomes "Customer Info", "myHTTPCall" becomes "my
					// HTTPCall", and "ABCDef" stays unchanged.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return value != null;

				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
			}
			// Unlisted names throw, just as in IsVisibleProperty.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

		public string[][] GetRowsCells()
		{
			return (string[][])WebFormHelper.GetRowsCells(this);
		}

        /// <summary>
        /// An empty separator is an error only under the default generator. Other generators render
        /// it as a plain title.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
		{
			if (Children.Count == 0)
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
					return true;
				// The message carries both InternalName and Label, and the position points the
				// designer at this node.
				output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LineSeparatorMustContainChildren, InternalName, Label), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}
			return true;
		}

		/// <summary>
		/// The allowed child types depend on the ancestors. Inside filters only a small set is
		/// allowed. Elsewhere a wider set is allowed, with extra field types inside attributes. The
		/// nesting containers at the end are allowed in every case.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Adds field-level types on top of the general list below.
				if (this.IsInsideParentType<AttributesNode>())
				{
					yield return typeof(VariableNode);
					yield return typeof(AttributeNode);
					yield return typeof(ActionNode);
					yield return typeof(ActionGroupNode);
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

				// SDT variables are offered only when the node sits inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}

			// These are reached from both branches, so separators, groups, columns and tabs can
			// always be nested, including another LineSeparatorNode.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// Yields nothing inside attributes or filters. Elsewhere it offers the eight grid and
		/// attribute creation commands.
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

		/// <summary>
		/// Falls back to the base caption when Label is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(Label))
					return base.InternalCaption;
				return Label;
			}
		}

		/// <summary>
		/// Produces a nested layout: a container section whose first item holds the header section
		/// with the title, and whose second item holds the content section with the children.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// The content control name goes into the root form's NonDeletableTables on every call.
			string controlName = (string)GetControlNameFromId("LineSeparatorContent");
			((WebFormNode)FormDesignerPart.RootElement).NonDeletableTables.Add(controlName);
			{
				sb.Append(WebLayoutHelper.BeginSection((string)GetControlNameFromId("LineSeparatorContainer"), null));
				sb.Append(WebLayoutHelper.BeginSectionItem());
				// Uses the fixed open class names rather than the theme properties. These are the
				// same names the TitleClick code switches to when it expands.
				sb.Append(WebLayoutHelper.BeginSection((string)GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.TextBlock((string)GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.EndSection());
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.BeginSectionItem());
				// Lays out the children inside the content control using ResponsiveSizes.
				WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref sb, webFormPart);
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.EndSection());
			}

			return sb.ToString();
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();

			Dictionary<string, string> closeAttributes, openAttributes;

			// With children, the output is the header section, then a content section wrapping the
			// children. Without children, it is a single plain section.
			if (Children.Count > 0)
			{
				if (StartCollapsed)
				{
					closeAttributes = new Dictionary<string, string>();
					closeAttributes.Add("id", (string)GetControlNameFromId("LineSeparatorHeader"));
					closeAttributes.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
					closeAttributes.Add("title", Tooltip);
					// Both branches pass the same four arguments in this order: open header,
					// closed header, open content, closed content. The script can then toggle in
					// either direction. A null class becomes an empty string.
					closeAttributes.Add("onclick", string.Concat("ChangeDivClassAndColapseDiv(event, '", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty, "', '", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty, "', '", SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty, "', '", SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty, "')"));
					stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(closeAttributes, FormDesignerPart.Model));
					stringBuilder.Append(WebForm.TextBlock((string)GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, Label));
					stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					// The content section is left open here and closed only after the children are
					// written below.
					stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((string)GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
				}
				else
				{
					// Same header as the collapsed branch, but it uses the open classes for the
					// header, title and content.
					openAttributes = new Dictionary<string, string>();
					openAttributes.Add("onclick", string.Concat("ChangeDivClassAndColapseDiv(event, '", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty, "', '", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty, "', '", SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty, "', '", SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty, "')"));
					openAttributes.Add("id", (string)GetControlNameFromId("LineSeparatorHeader"));
					openAttributes.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
					openAttributes.Add("title", Tooltip);
					stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(openAttributes, FormDesignerPart.Model));
					stringBuilder.Append(WebForm.TextBlock((string)GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, Label));
					stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((string)GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
				}

				// Writes the children between the content section's begin and end.
				WebFormHelper.GenerateAttributesInFormSection(this, ref stringBuilder, webFormPart);
				stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			else
			{
				// No id, tooltip or onclick is written here. The separator is just SectionTheme
				// around a title in LabelTheme.
				stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
				stringBuilder.Append(WebForm.TextBlock((string)GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme != null ? LabelTheme.ToString() : string.Empty, Label));
				stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}

			return stringBuilder.ToString();
		}

		/// <summary>
		/// Fixed help page id for this node.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19917;
		}

        /// <summary>
        /// Appends lines only when StartCollapsed is true. They hide the content and set the same
        /// closed classes as the collapse branch of GenerateTitleClickEvent, so the first click
        /// expands the separator.
        /// </summary>
        internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
        {
            if (StartCollapsed)
            {
                sb.AppendLine((string)(GetControlNameFromId("LineSeparatorContent") + ".Visible = False"));
                sb.AppendLine((string)(GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose"));
                sb.AppendLine((string)(GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose"));
            }
        }

		/// <summary>
		/// Toggles on the content control's current Visible value. A visible content control is
		/// hidden and given the closed classes. Otherwise it is shown and given the open classes.
		/// Returns null when there are no children, because there is nothing to collapse.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			if (this.Children.Any())
			{
				StringBuilder builder = new StringBuilder();
				builder.AppendLine(string.Concat("If ", GetControlNameFromId("LineSeparatorContent"), ".Visible"));
				builder.AppendLine(string.Concat(GetControlNameFromId("LineSeparatorContent"), ".Visible = False"));
				builder.AppendLine(string.Concat(GetControlNameFromId("LineSeparatorContent"), ".Class = StyleClass:Section_LineSeparatorContentClose"));
				builder.AppendLine(string.Concat(GetControlNameFromId("LineSeparatorHeader"), ".Class = StyleClass:Section_LineSeparatorClose"));
				builder.AppendLine("Else");
				builder.AppendLine(string.Concat(GetControlNameFromId("LineSeparatorContent"), ".Visible = True"));
				builder.AppendLine(string.Concat(GetControlNameFromId("LineSeparatorContent"), ".Class = StyleClass:Section_LineSeparatorContentOpen"));
				builder.AppendLine(string.Concat(GetControlNameFromId("LineSeparatorHeader"), ".Class = StyleClass:Section_LineSeparatorOpen"));
				builder.AppendLine("EndIf");
				return builder.ToString();
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// TitleClick takes no parameters.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// User-edited parameters of the method are not kept.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
	}
}

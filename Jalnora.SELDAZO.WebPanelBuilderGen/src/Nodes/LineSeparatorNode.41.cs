/*
 * Defines a designer node for a line separator: a titled header section followed by a content
 * section that holds child controls. Properties are read from and written to the base node's
 * property bag. GetDefaultValue derives the caption and the open/close theme classes from base
 * values. IsVisibleProperty shows or hides them depending on the root form's generator and on
 * whether the node has children. GetAbstractWebForm writes responsive layout with fixed theme
 * class names, and GetWebForm writes markup with an inline onclick handler. For the responsive
 * path, GenerateTitleClickEvent and AppendLineSeparatorInitializtionCode emit event code that
 * toggles the content section's visibility and class.
 */
using System;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Linq;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each ControlDef name template contains {InternalName}, so every separator instance gets its
	/// own control names. The TitleClick method is bound to the Click event of the title control,
	/// and the event name matches the LineSeparatorTitleTextblock template.
	/// </summary>
	[ControlDef("LineSeparatorContainer", ControlType_Enum.Div, ControlVisibilityType_Enum.StaticControl, "LineSeparatorContainer_{InternalName}")]
	[ControlDef("LineSeparatorContent", ControlType_Enum.Div, ControlVisibilityType_Enum.StaticControl, "LineSeparatorContent_{InternalName}")]
	[NodeDefinition("LineSeparator", false,  "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
	[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Div, ControlVisibilityType_Enum.StaticControl, "LineSeparatorTitle_{InternalName}")]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.Div, ControlVisibilityType_Enum.StaticControl, "LineSeparatorHeader_{InternalName}")]
	[MethodDef("TitleClick", MethodType_Enum.WebPanel, MethodVisibilityType_Enum.NoUserDefined, "LineSeparatorTitle_{InternalName}.Click", true)]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		/// <summary>
		/// When unset, the default is computed in GetDefaultValue by splitting InternalName at
		/// camel-case boundaries. InternalCaption also uses this value.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		[NodePropertyDefinition]
		public string Label
		{
			get { return GetPropertyValue<string>("Label"); }
			set { SetPropertyValue("Label", value); }
		}

		/// <summary>
		/// Shown only when the form generator is not WebPanel. GetWebForm writes it as the header's
		/// title attribute.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue("Maximize/Minimize")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		/// <summary>
		/// Shown only when the node has children. It selects the collapsed branch in GetWebForm and
		/// makes AppendLineSeparatorInitializtionCode emit the code that hides the content.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		/// <summary>
		/// Shown only under the WebPanel generator, where GetAbstractWebForm passes it to the
		/// responsive layout helper. Its default comes from WebFormHelper.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue("TextBlock_LineSeparator")]
		[BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.TextBlock)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Label Class")]
		public ClassType LabelTheme
		{
			get { return GetClassType(this, "LabelTheme"); }
			set { SetPropertyValue("LabelTheme", value); }
		}

		/// <summary>
		/// There is no setter, so the value is always the default resolved from LabelTheme plus
		/// "Close". For example, a label theme rendered as TextBlock_LineSeparator gives
		/// TextBlock_LineSeparatorClose.
		/// </summary>
		[Description("Label Closed Class")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[ReadOnly(true)]
		[NodePropertyDefinition]
		public ClassType LabelCloseTheme
		{
			get { return GetClassType(this, "LabelCloseTheme"); }
		}

		[NodePropertyDefinition()]
		[ReadOnly(true)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[Description("Label Opoen Class")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType LabelOpenTheme
		{
			get { return GetClassType(this, "LabelOpenTheme"); }
			set { SetPropertyValue("LabelOpenTheme", value); }
		}
		/// <summary>
		/// GetWebForm uses this directly only for a separator without children. Otherwise it serves
		/// as the base that the Open and Close variants are derived from.
		/// </summary>
		[Description("Section Class")]
		[Category("Theme")]
		[NodePropertyDefinition()]
		[DefaultValue("Section_LineSeparator")]
		[BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.HtmlSection)]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionTheme
		{
			get { return GetClassType(this, "SectionTheme"); }
			set { SetPropertyValue("SectionTheme", value); }
		}

		[Description("Section Open Class")]
		[NodePropertyDefinition()]
		[Category("Theme")]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionOpenTheme
		{
			get { return GetClassType(this, "SectionOpenTheme"); }
			set { SetPropertyValue("SectionOpenTheme", value); }
		}

		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		[Description("Section Closed Class")]
		[NodePropertyDefinition()]
		[Category("Theme")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		public ClassType SectionCloseTheme
		{
			get { return GetClassType(this, "SectionCloseTheme"); }
			set { SetPropertyValue("SectionCloseTheme", value); }
		}

		/// <summary>
		/// GetWebForm never writes this class itself. It is only the base for
		/// SectionContentOpenTheme and SectionContentCloseTheme.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("Section_LineSeparatorContent")]
		[BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.HtmlSection)]
		[NodePropertyDefinition()]
		[Description("Section Content Class")]
		[Category("Theme")]
		public ClassType SectionContentTheme
		{
			get { return GetClassType(this, "SectionContentTheme"); }
			set { SetPropertyValue("SectionContentTheme", value); }
		}

		[Description("Section Content Open Class")]
		[ReadOnly(true)]
		[NodePropertyDefinition()]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		public ClassType SectionContentOpenTheme
		{
			get { return GetClassType(this, "SectionContentOpenTheme"); }
			set { SetPropertyValue("SectionContentOpenTheme", value); }
		}

		[Description("Section Content Closed Class")]
		[NodePropertyDefinition()]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[ReadOnly(true)]
		public ClassType SectionContentCloseTheme
		{
			get { return GetClassType(this, "SectionContentCloseTheme"); }
			set { SetPropertyValue("SectionContentCloseTheme", value); }
		}

		/// <summary>
		/// Visibility depends on two facts: whether the root form uses the WebPanel generator, and
		/// whether this node has children.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// This requires the root element to be a WebFormNode. Otherwise the as-cast yields
			// null and reading WebFormGenerator throws.
			bool isWebPanel = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel;

			switch (propertyName)
			{
				case "Tooltip":
				case "SectionTheme":
				case "LabelTheme":
				case "SectionContentTheme":
					return !isWebPanel;

				case "SectionOpenTheme":
				case "SectionCloseTheme":
				case "LabelOpenTheme":
				case "LabelCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionContentCloseTheme":
					// GetWebForm reads the derived open and close classes only when children
					// exist, so they are hidden for an empty separator.
					return this.Children.Count > 0 && !isWebPanel;

				case "StartCollapsed":
					return this.Children.Count > 0;

				case "ResponsiveSizes":
					return isWebPanel;

				default:
					// Any property with a visible resolver that is not listed above throws, so a
					// new property of that kind needs its own case here.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Returns true only when a non-null default was produced. Each derived theme appends a
		/// suffix to the current base theme, so changing a base theme changes the derived defaults.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Label":
					// Inserts a space between a lowercase letter and a following uppercase letter.
					// CustomerInfo becomes "Customer Info", while HTTPServer stays unchanged
					// because no lowercase letter precedes an uppercase one.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "SectionOpenTheme":
					// The ClassType is formatted through string.Format, so its string form plus
					// "Open" names the new class. With the default Section_LineSeparator this
					// gives Section_LineSeparatorOpen.
					value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "SectionCloseTheme":
					value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "LabelOpenTheme":
					value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "LabelCloseTheme":
					value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "SectionContentOpenTheme":
					value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				case "SectionContentCloseTheme":
					value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					// Properties without a default resolver case throw instead of returning false.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// An empty separator is an error only under the WebPanel generator. The error is reported
		/// at this node's position and validation fails. Under other generators GetWebForm renders
		/// an empty separator as a plain titled section.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.Children.Count == 0 && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel)
			{
				output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, Label),
											MessageLevel.Error,
											new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		/// <summary>
		/// The Filters check runs first, so a separator inside a FiltersNode gets only the four
		/// field types and the shared container types at the end. Inside an AttributesNode, the
		/// field types are added before the general list, so TextBlockNode is yielded twice there.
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

				// SDT variables are offered only when CommonHelpers reports that this node sits
				// inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}

			// These container types, including nested line separators, are offered in every
			// context.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// No commands are offered inside attributes or filters. Everywhere else the same eight
		/// grid, attribute, SDT and multiple-selection commands are returned.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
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

		/// <summary>
		/// A null or empty Label falls back to the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (!string.IsNullOrEmpty(Label))
				{
					return Label;
				}
				else
				{
					return base.InternalCaption;
				}
			}
		}

		/// <summary>
		/// Builds an outer container section with two items: a header section holding the title
		/// text block, and a content item filled by the responsive helper. It reads none of the
		/// theme properties. Instead it writes the Open class names that GenerateTitleClickEvent
		/// and AppendLineSeparatorInitializtionCode also switch between, so the layout starts open
		/// unless the initialization code closes it.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The content section's name is recorded in the root form's NonDeletableTables before
			// any layout is written.
			string containerName = GetControlNameFromId("LineSeparatorContent");
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(containerName);

			StringBuilder sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"),
														"TextBlock_LineSeparatorOpen",
														Label));
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.BeginSectionItem());

			// The builder is passed by ref so the helper appends the child controls' responsive
			// layout directly between this item's begin and end tags.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(containerName, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref sb, webFormPart);

			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());

			return sb.ToString();
		}

		/// <summary>
		/// Produces one of three shapes: collapsed header and content, expanded header and content,
		/// or, without children, a single section holding only the title.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (this.Children.Count > 0)
			{
				// In the collapsed branch the header uses the Close section class, the title uses
				// the Close label class and the content uses the Content Close class.
				if (StartCollapsed)
				{
					var cssClassCollapsedAttributes = new Dictionary<string, string>();

					cssClassCollapsedAttributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					cssClassCollapsedAttributes.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
					cssClassCollapsedAttributes.Add("title", Tooltip);
					// Passes four class names to the client script in this order: section open,
					// section close, content open, content close. A null theme becomes an empty
					// string. With all defaults the call reads ChangeDivClassAndColapseDiv(event,
					// 'Section_LineSeparatorOpen', 'Section_LineSeparatorClose',
					// 'Section_LineSeparatorContentOpen', 'Section_LineSeparatorContentClose').
					cssClassCollapsedAttributes.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty)
													+ "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty)
													+ "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty)
													+ "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(cssClassCollapsedAttributes, FormDesignerPart.Model));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"),
																(LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty),
																Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty)));
					WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
				else
				{
					// The expanded branch builds the same onclick call but uses the Open classes
					// for the header, the title and the content.
					var cssClassNormalAttributes = new Dictionary<string, string>();

					cssClassNormalAttributes.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty)
													+ "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty)
													+ "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty)
													+ "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
					cssClassNormalAttributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					cssClassNormalAttributes.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
					cssClassNormalAttributes.Add("title", Tooltip);

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(cssClassNormalAttributes, FormDesignerPart.Model));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"),
																(LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty),
																Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty)));
					WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
			}
			else
			{
				// Without children there is no id, no onclick and no content section; only the
				// base SectionTheme and LabelTheme are used.
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"),
															(LabelTheme != null ? LabelTheme.ToString() : string.Empty),
															Label));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}

			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19917;
		}

		/// <summary>
		/// Emits nothing unless StartCollapsed is set. Otherwise it hides the content and applies
		/// the same fixed Close classes as the hide branch of the TitleClick code, so the first
		/// click reopens the section.
		/// </summary>
		internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
		{
			if (StartCollapsed)
			{
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
				sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
			}
		}

		/// <summary>
		/// Implements the TitleClick method declared on the class. When children exist, the
		/// generated code checks the content's current visibility and flips it, swapping the
		/// content and header classes between the fixed Open and Close names. Without children it
		/// returns null.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			if (this.Children.Any())
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("If " + GetControlNameFromId("LineSeparatorContent") + ".Visible");
				//hide
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
				sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
				sb.AppendLine("Else");
				//show
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentOpen");
				sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorOpen");
				sb.AppendLine("EndIf");

				return sb.ToString();
			}

			return null;
		}

		/// <summary>
		/// Returns null for every method definition.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returns false for every method definition.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
	}
}

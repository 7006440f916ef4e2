/*
 * Defines the designer node for a titled, collapsible separator in a web panel form, together with
 * the form markup and event code generated for it. Every property is stored through
 * GetPropertyValue/SetPropertyValue. IsVisibleProperty and GetDefaultValue answer for the
 * properties whose attributes name a resolver: which ones show depends on whether the form uses
 * the Bootstrap generator and whether the node has children, and the open/close theme defaults are
 * built from their base theme. GetWebForm and GetAbstractWebForm build the markup from the ids
 * declared in the ControlDef attributes. GenerateTitleClickEvent and
 * AppendLineSeparatorInitializtionCode emit the code that shows or hides the content section and
 * swaps its classes.
 */
using System;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using System.ComponentModel;
using Jalnora.Common.Diagnostics;
using System.Collections.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.ObjectDesigner.Types;
using Jalnora.Common.Collections;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Genexus.Common;
using static Jalnora.Genexus.Common.Helpers.WebForm;
using Jalnora.Common.WinForms;
using Jalnora.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids in these ControlDef entries, and the control named in the MethodDef, are the same
	/// strings passed to GetControlNameFromId further down, so keep them in step when renaming any
	/// of them.
	/// </summary>
	[ControlDef("LineSeparatorContainer", ControlType_Enum.UserControl, visible: ControlVisibilityType_Enum.False, caption: "LineSeparatorContainer_{InternalName}")]
	[ControlDef("LineSeparatorContent", ControlType_Enum.UserControl, visible: ControlVisibilityType_Enum.False, caption: "LineSeparatorContent_{InternalName}")]
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties ="Label")]
	[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.UserControl, visible: ControlVisibilityType_Enum.False, caption: "LineSeparatorTitle_{InternalName}")]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.UserControl, visible: ControlVisibilityType_Enum.False, caption: "LineSeparatorHeader_{InternalName}")]
	[MethodDef("TitleClick", MethodType_Enum.Event, visible: MethodVisibilityType_Enum.False, methodName: "LineSeparatorTitle_{InternalName}.Click", implementerMethod: true)]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue,
								  INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Properties

		/// <summary>
		/// Its default comes from GetDefaultValue, which splits the camel-case InternalName; for
		/// example "CustomerData" becomes "Customer Data".
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Label
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Visibility is decided in IsVisibleProperty, which hides it when the form uses the
		/// Bootstrap generator. In GetWebForm it becomes the header's title attribute.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[DefaultValue("Maximize/Minimize")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Shown only when the node has children. It picks the initial classes in GetWebForm and,
		/// in AppendLineSeparatorInitializtionCode, whether the content starts hidden.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Visible only under the Bootstrap generator. Its default comes from
		/// WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection, and GetAbstractWebForm
		/// passes it on when laying out the content.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Base label class: LabelOpenTheme and LabelCloseTheme default to this class's text
		/// followed by "Open" or "Close".
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[Category("Theme")]
		[Description("Label Class")]
		[DefaultValue("TextBlock_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.ThemeClass)]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType LabelTheme
		{
			get { return GetClassType(this, "LabelTheme"); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// It has no setter, so its value is always the resolved default: the current LabelTheme
		/// followed by "Close".
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[ReadOnly(true)]
		[Category("Theme")]
		[Description("Label Closed Class")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		public ClassType LabelCloseTheme
		{
			get { return GetClassType(this, "LabelCloseTheme"); }
		}

		/// <summary>
		/// Defaults to the current LabelTheme followed by "Open"; GetWebForm uses it for the title
		/// when the section starts expanded.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[Category("Theme")]
		[Description("Label Opoen Class")]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		public ClassType LabelOpenTheme
		{
			get { return GetClassType(this, "LabelOpenTheme"); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Base section class. Without children, GetWebForm uses it for the plain title section,
		/// and it is the base of the header's Open/Close defaults.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[Category("Theme")]
		[Description("Section Class")]
		[DefaultValue("Section_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.ThemeClassSection)]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionTheme
		{
			get { return GetClassType(this, "SectionTheme"); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinitionAttribute]
		[ReadOnly(true)]
		[Category("Theme")]
		[Description("Section Open Class")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		public ClassType SectionOpenTheme
		{
			get { return GetClassType(this, "SectionOpenTheme"); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinitionAttribute]
		[ReadOnly(true)]
		[Category("Theme")]
		[Description("Section Closed Class")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		public ClassType SectionCloseTheme
		{
			get { return GetClassType(this, "SectionCloseTheme"); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Base class for the content section; the two content variants below default to it with an
		/// "Open" or "Close" suffix.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[Category("Theme")]
		[Description("Section Content Class")]
		[BaseClassType(BaseClassTypesEnum.ThemeClassSection)]
		[DefaultValue("Section_LineSeparatorContent")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionContentTheme
		{
			get { return GetClassType(this, "SectionContentTheme"); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinitionAttribute]
		[ReadOnly(true)]
		[Category("Theme")]
		[Description("Section Content Open Class")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		public ClassType SectionContentOpenTheme
		{
			get { return GetClassType(this, "SectionContentOpenTheme"); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinitionAttribute]
		[ReadOnly(true)]
		[Category("Theme")]
		[Description("Section Content Closed Class")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		public ClassType SectionContentCloseTheme
		{
			get { return GetClassType(this, "SectionContentCloseTheme"); }
			set { SetPropertyValue(value); }
		}
		#endregion

		/// <summary>
		/// The root element is cast with "as" to WebFormNode, so this expects a WebFormNode root;
		/// any other root yields null and the property access throws.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool isBootstrap = ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap);
			switch (propertyName)
			{
				// Collapsing only makes sense when there is content to hide, so the option appears
				// only once children exist.
				case nameof(StartCollapsed):
				{
					return (this.Children.Count > 0);
				}
				// The open/close variants matter only for the collapsible markup, which needs
				// children and the non-Bootstrap output.
				case nameof(SectionCloseTheme):
				case nameof(LabelOpenTheme):
				case nameof(LabelCloseTheme):
				case nameof(SectionOpenTheme):
				case nameof(SectionContentOpenTheme):
				case nameof(SectionContentCloseTheme):
				{
					return (this.Children.Count > 0) && !isBootstrap;
				}
				case nameof(SectionContentTheme):
				case nameof(SectionTheme):
				case nameof(LabelTheme):
				case nameof(Tooltip):
				{
					return !isBootstrap;
				}
				// Responsive sizing applies only to the Bootstrap generator, the reverse of the
				// theme properties above.
				case nameof(ResponsiveSizes):
				{
					return isBootstrap;
				}
				// Any property that names this resolver but has no case here throws, so adding
				// such a property needs a matching case.
				default:
				{
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
				}

			}

		}

		/// <summary>
		/// Returns true only when a non-null value was produced. An unknown property name throws
		/// instead of returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case nameof(Label):
				{
					// The pattern inserts a space wherever a lowercase letter is directly followed
					// by an uppercase one; "ABCName" gives "ABCName" unchanged, since no lowercase
					// letter precedes an uppercase one.
					value = Regex.Replace(properties.GetPropertyValue<String>(nameof(InternalName)), "([a-z])([A-Z])", "$1 $2");
					break;
				}
				case nameof(ResponsiveSizes):
				{
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				}
				case nameof(SectionCloseTheme):
				{
					// Built from the current SectionTheme value, so changing the base theme
					// changes the derived Close default too.
					value = (new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>(nameof(SectionTheme)))));
					break;
				}
				case nameof(SectionOpenTheme):
				{
					value = (new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>(nameof(SectionTheme)))));
					break;
				}
				case nameof(LabelCloseTheme):
				{
					value = (new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>(nameof(LabelTheme)))));
					break;
				}
				case nameof(LabelOpenTheme):
				{
					value = (new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>(nameof(LabelTheme)))));
					break;
				}
				case nameof(SectionContentCloseTheme):
				{
					value = (new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>(nameof(SectionContentTheme)))));
					break;
				}
				case nameof(SectionContentOpenTheme):
				{
					value = (new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>(nameof(SectionContentTheme)))));
					break;
				}
				default:
				{
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
				}
			}
			// A null result, for example when the responsive sizes helper returns null, reports
			// that no default exists.
			return (value != null);
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}


		/// <summary>
		/// An empty separator is an error only under Bootstrap. Under the other generator
		/// GetWebForm renders it as a plain title section.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if ((this.Children.Count == 0) && ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap))
			{
				output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LineSeparatorMustContainChildren, this.InternalName, Label),
						   MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Inside a FiltersNode only simple field-like children are offered. Inside an
		/// AttributesNode the field-like types, including AttributeNode, come first, followed by
		/// the general content list. Groups, columns, tabs and separators are accepted in every
		/// case, so separators can nest.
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
				// SDT variables are offered only when the node sits inside an SDT context.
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

		/// <summary>
		/// No generator commands are offered when the separator sits inside an attributes or
		/// filters container; elsewhere the grid, attribute, SDT and multiple-selection commands
		/// are listed.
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

		/// <summary>
		/// An empty or null Label falls back to the base caption, so the tree never shows a blank
		/// entry.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(Label))
					return base.InternalCaption;
				else
					return Label;
			}
		}

		/// <summary>
		/// Produces the layout-helper version of the markup. It registers the content id as
		/// non-deletable in the root WebFormNode, then nests a header section with the title and a
		/// content item whose attributes are laid out by ResponsiveSizes. It uses fixed open class
		/// names and ignores StartCollapsed and the theme properties.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			string attributesId;
			StringBuilder output;

			attributesId = this.GetControlNameFromId("LineSeparatorContent");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(attributesId);
			output = new StringBuilder();

			output.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContainer"), null));
			output.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
			output.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
			output.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
			output.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
			output.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
			output.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
			output.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
			output.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
			// Fills the content item using attributesId, the same id registered as non-deletable
			// above.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(attributesId, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref output, webFormPart);
			output.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
			output.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
			return output.ToString();

		}

		/// <summary>
		/// With children, it emits a clickable header section and then the content section holding
		/// the children; StartCollapsed only changes which open/close classes each gets at first.
		/// Without children, it emits a single section holding the title. A null theme becomes an
		/// empty class string.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder output;

			output = new StringBuilder();
			Dictionary<string, string> containerAttributes;
			if (this.Children.Count > 0)
			{
				if (StartCollapsed)
				{
					containerAttributes = new Dictionary<string, string>();
					containerAttributes.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
					containerAttributes.Add("class", SectionCloseTheme == null ? string.Empty : SectionCloseTheme.ToString());
					containerAttributes.Add("title", Tooltip);
					// The client handler receives the four classes in a fixed order: header open,
					// header close, content open, content close. The handler built in the expanded
					// branch passes the same order.
					containerAttributes.Add("onclick",
						string.Concat("ChangeDivClassAndColapseDiv(event, '", SectionOpenTheme == null ? string.Empty : SectionOpenTheme.ToString(),
													"', '", SectionCloseTheme == null ? string.Empty : SectionCloseTheme.ToString(),
													"', '", SectionContentOpenTheme == null ? string.Empty : SectionContentOpenTheme.ToString(),
													"', '", SectionContentCloseTheme == null ? string.Empty : SectionContentCloseTheme.ToString(), "')"));
					output.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(containerAttributes, FormDesignerPart.Model));
					output.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme == null ? string.Empty : LabelCloseTheme.ToString(), Label));
					output.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					// This content section stays open while GenerateAttributesInFormSection writes
					// the children into it; the EndSection after that call closes it.
					output.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme == null ? string.Empty : SectionContentCloseTheme.ToString()));
				}
				else
				{
					containerAttributes = new Dictionary<string, string>();
					containerAttributes.Add("onclick",
						string.Concat("ChangeDivClassAndColapseDiv(event, '", SectionOpenTheme == null ? string.Empty : SectionOpenTheme.ToString(),
													"', '", SectionCloseTheme == null ? string.Empty : SectionCloseTheme.ToString(),
													"', '", SectionContentOpenTheme == null ? string.Empty : SectionContentOpenTheme.ToString(),
													"', '", SectionContentCloseTheme == null ? string.Empty : SectionContentCloseTheme.ToString(), "')"));
					containerAttributes.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
					containerAttributes.Add("class", SectionOpenTheme == null ? string.Empty : SectionOpenTheme.ToString());
					containerAttributes.Add("title", Tooltip);
					output.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(containerAttributes, FormDesignerPart.Model));
					output.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme == null ? string.Empty : LabelOpenTheme.ToString(), Label));
					output.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					output.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme == null ? string.Empty : SectionContentOpenTheme.ToString()));
				}
				WebFormHelper.GenerateAttributesInFormSection(this, ref output, webFormPart);
				output.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			else
			{
				// A separator without children has no content to toggle, so no onclick handler, id
				// or tooltip is emitted.
				output.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme == null ? string.Empty : SectionTheme.ToString()));
				output.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme == null ? string.Empty : LabelTheme.ToString(), Label));
				output.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			return output.ToString();
		}

		/// <summary>
		/// Fixed help page id reported for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19917;
		}

		/// <summary>
		/// Appends startup code only when StartCollapsed is set: it hides the content and sets the
		/// fixed "Close" theme classes by name, not the configurable theme properties. Otherwise it
		/// appends nothing.
		/// </summary>
		internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
		{
			if (StartCollapsed)
			{
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
			}
		}
		/// <summary>
		/// Without children there is nothing to toggle, so it returns null. Otherwise it emits an
		/// If/Else that flips the content's Visible flag and swaps the content and header between
		/// the fixed Open and Close theme classes.
		/// </summary>
		[BaseDesignerNodeMethodImplementerAttribute("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			if(Children.Any())
			{
				StringBuilder sb = new StringBuilder();
				StringBuilder all = new StringBuilder();
				// The branch tests the content's current visibility, so each click inverts
				// whatever state the initialization code or the previous click left.
				sb.AppendLine("If " + this.GetControlNameFromId("LineSeparatorContent") + ".Visible");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
				sb.AppendLine("Else");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentOpen");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorOpen");
				sb.AppendLine("EndIf");
				all.Append(sb.ToString());
				return all.ToString();
			}
			return null;
		}

		/// <summary>
		/// The TitleClick event takes no parameters, so none are supplied.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returning false means user-edited parameters are not kept for this node's methods.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
	}
}

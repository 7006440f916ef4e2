/*
 * Models a collapsible titled separator in a web panel designer: its settings live in the node's
 * property bag and are read and written through the typed properties, while IsVisibleProperty and
 * GetDefaultValue decide which settings are shown and what they start as. Both resolvers depend on
 * whether the root WebFormNode uses the default generator and whether the separator has children.
 * GetAbstractWebForm and GetWebForm each render the header and content sections, and GetWebForm
 * adds a client-side onclick toggle. GenerateTitleClickEvent and
 * AppendLineSeparatorInitializtionCode emit event code that hides or shows the content at run time
 * by switching visibility and classes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Ide;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each ControlDef pairs an id with a name template built on {InternalName}, and the ids passed
	/// to GetControlNameFromId below match these ids; the TitleClick MethodDef ties
	/// GenerateTitleClickEvent to the Click event of the title textblock's template name.
	/// </summary>
	[NodeDefinition("LineSeparator", 
	false, 
	"LanviRa.Resources.Icons, LineSeparator", 
	typeof(LanviRa.Resources.Icons), 
	InternalNameVisible = true, 
	InternalNameDescription = "ControlName", 
	CaptionProperties = "Label"
	)]
	[ControlDef("LineSeparatorContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.ByAssignedValue, "LineSeparatorContainer_{InternalName}", false)]
	[ControlDef("LineSeparatorContent", ControlType_Enum.Container, ControlVisibilityType_Enum.ByAssignedValue, "LineSeparatorContent_{InternalName}", false)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.OnParametersChanged, "LineSeparatorTitle_{InternalName}.Click", true)]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.Container, ControlVisibilityType_Enum.ByAssignedValue, "LineSeparatorHeader_{InternalName}", false)]
	[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Container, ControlVisibilityType_Enum.ByAssignedValue, "LineSeparatorTitle_{InternalName}", false)]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells

	{


		/// <summary>
		/// Has no DefaultValue attribute, so its default comes from the "Label" case of
		/// GetDefaultValue, which derives it from InternalName; InternalCaption shows it in place
		/// of the base caption when it is not empty.
		/// </summary>
		[Description("Title")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Label
		{
			get { return GetPropertyValue<string>("Label"); }
			set { SetPropertyValue("Label", value); }
		}

		/// <summary>
		/// Shown only when the root form uses a non-default generator, and used only by GetWebForm,
		/// as the title attribute of the header section.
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
		/// Shown only when the node has children; it picks the closed or open classes in GetWebForm
		/// and makes AppendLineSeparatorInitializtionCode emit its hide statements.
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
		/// Shown only under the default generator; GetAbstractWebForm passes it to the responsive
		/// content layout, and its default comes from WebFormHelper.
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
		/// Base class for the title; the read-only LabelOpenTheme and LabelCloseTheme take their
		/// defaults from this value plus an "Open" or "Close" suffix.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("TextBlock_LineSeparator")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Label Class")]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		public ClassType LabelTheme
		{
			get { return GetClassType(this, "LabelTheme"); }
			set { SetPropertyValue("LabelTheme", value); }
		}

		/// <summary>
		/// Read-only and without a setter, so its value comes only from the default resolver:
		/// LabelTheme text followed by "Close".
		/// </summary>
		[NodePropertyDefinition]
		[Category("Theme")]
		[ReadOnly(true)]
		[Description("Label Closed Class")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType LabelCloseTheme
		{
			get { return GetClassType(this, "LabelCloseTheme"); }
		}

		[NodePropertyDefinition]
		[Category("Theme")]
		[ReadOnly(true)]
		[Description("Label Opoen Class")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType LabelOpenTheme
		{
			get { return GetClassType(this, "LabelOpenTheme"); }
			set { SetPropertyValue("LabelOpenTheme", value); }
		}

		/// <summary>
		/// Base class for the header section; SectionOpenTheme and SectionCloseTheme derive from
		/// it, and GetWebForm uses it alone when there are no children.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Section_LineSeparator")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Class")]
		[BaseClassType(BaseClassTypesEnum.Section)]
		public ClassType SectionTheme
		{
			get { return GetClassType(this, "SectionTheme"); }
			set { SetPropertyValue("SectionTheme", value); }
		}

		[NodePropertyDefinition]
		[Category("Theme")]
		[ReadOnly(true)]
		[Description("Section Open Class")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionOpenTheme
		{
			get { return GetClassType(this, "SectionOpenTheme"); }
			set { SetPropertyValue("SectionOpenTheme", value); }
		}

		[NodePropertyDefinition]
		[Category("Theme")]
		[ReadOnly(true)]
		[Description("Section Closed Class")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionCloseTheme
		{
			get { return GetClassType(this, "SectionCloseTheme"); }
			set { SetPropertyValue("SectionCloseTheme", value); }
		}

		/// <summary>
		/// Base class for the content section; its Open and Close variants are the classes
		/// GetWebForm puts on the content section and passes to the onclick script.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Section_LineSeparatorContent")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Content Class")]
		[BaseClassType(BaseClassTypesEnum.Section)]
		public ClassType SectionContentTheme
		{
			get { return GetClassType(this, "SectionContentTheme"); }
			set { SetPropertyValue("SectionContentTheme", value); }
		}

		[NodePropertyDefinition]
		[Category("Theme")]
		[ReadOnly(true)]
		[Description("Section Content Open Class")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionContentOpenTheme
		{
			get { return GetClassType(this, "SectionContentOpenTheme"); }
			set { SetPropertyValue("SectionContentOpenTheme", value); }
		}

		[NodePropertyDefinition]
		[Category("Theme")]
		[ReadOnly(true)]
		[Description("Section Content Closed Class")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionContentCloseTheme
		{
			get { return GetClassType(this, "SectionContentCloseTheme"); }
			set { SetPropertyValue("SectionContentCloseTheme", value); }
		}
		
		/// <summary>
		/// Answers the designer's visibility query for each property that has a visible resolver,
		/// using the generator kind and the child count.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The default generator is the enum's zero member. If the root is not a WebFormNode,
			// the as-cast yields null and reading WebFormGenerator throws NullReferenceException.
			bool isDefaultGenerator = (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);

			switch (propertyName)
			{
				case "ResponsiveSizes":
					return isDefaultGenerator;
				case "Tooltip":
				case "LabelTheme":
				case "SectionTheme":
				case "SectionContentTheme":
					return !isDefaultGenerator;
				// Without children there is nothing to collapse, so the option is hidden.
				case "StartCollapsed":
					return Children.Count > 0;
				case "LabelOpenTheme":
				case "LabelCloseTheme":
				case "SectionOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionContentCloseTheme":
					// The open and closed variants are hidden when there are no children, because
					// GetWebForm then renders only SectionTheme and LabelTheme.
					if (Children.Count <= 0)
						return false;
					return !isDefaultGenerator;
				// Any property name not listed here throws, so a new property with a visible
				// resolver needs its own case.
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Computes defaults for properties that have a default resolver, returning true only when
		/// a value was produced; unknown names throw instead of returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "Label":
				{
					// Inserts a space wherever a lowercase letter is directly followed by an
					// uppercase one: "CustomerName" becomes "Customer Name", while "XMLData" stays
					// unchanged because no lowercase letter precedes an uppercase one. A null
					// InternalName makes Regex.Replace throw ArgumentNullException.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				}

				case "LabelOpenTheme":
				{
					// Appends the suffix to the text of the base class: the default
					// "TextBlock_LineSeparator" yields "TextBlock_LineSeparatorOpen". A null
					// LabelTheme interpolates as an empty string, giving just "Open"; the five
					// cases below follow the same pattern.
					value = new ClassType(Model, $"{properties.GetPropertyValue<ClassType>("LabelTheme")}Open");
					break;
				}

				case "LabelCloseTheme":
				{
					value = new ClassType(Model, $"{properties.GetPropertyValue<ClassType>("LabelTheme")}Close");
					break;
				}

				case "SectionOpenTheme":
				{
					value = new ClassType(Model, $"{properties.GetPropertyValue<ClassType>("SectionTheme")}Open");
					break;
				}

				case "SectionCloseTheme":
				{
					value = new ClassType(Model, $"{properties.GetPropertyValue<ClassType>("SectionTheme")}Close");
					break;
				}

				case "SectionContentOpenTheme":
				{
					value = new ClassType(Model, $"{properties.GetPropertyValue<ClassType>("SectionContentTheme")}Open");
					break;
				}

				case "SectionContentCloseTheme":
				{
					value = new ClassType(Model, $"{properties.GetPropertyValue<ClassType>("SectionContentTheme")}Close");
					break;
				}

				case "ResponsiveSizes":
				{
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				}

				default:
				{
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
				}
			}

			// Every case except ResponsiveSizes always assigns a new object, so false can come
			// only from the helper returning null.
			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// An empty separator blocks saving only under the default generator; with children, or
		/// under any other generator, validation passes.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.Children.Count != 0)
			{
				return true;
			}

			// Other generators accept an empty separator because GetWebForm renders it as a plain
			// titled section.
			if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
			{
				return true;
			}

			// Reported as ErrorBlocking and positioned at this node, so the designer can point at
			// the separator.
			output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, Label),
				MessageLevel.ErrorBlocking,
				new FormDesignerPosition(this)));
			return false;
		}

		/// <summary>
		/// The allowed child types depend on the ancestor: the FiltersNode check runs first, so a
		/// separator that is inside both a FiltersNode and an AttributesNode gets the filter list.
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
				// Inside an AttributesNode, the field-level types are added ahead of the general
				// list, not in place of it.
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

				// SDT variables are allowed only when the node sits inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}

			// These containers, including nested separators, are allowed in every context.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// Offers no commands inside an AttributesNode or a FiltersNode; elsewhere it offers grid,
		/// attribute, SDT and multiple-selection generation commands.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.IsInsideParentType<AttributesNode>())
			{
				yield break;
			}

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

		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty(Label) ? base.InternalCaption : Label; }
		}

		/// <summary>
		/// Builds the layout for the abstract form: a container section holding a header item with
		/// the title textblock and a content item laid out by ResponsiveSizes. The open classes are
		/// hard-coded here, while the theme properties are not used.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The content control name is registered in the root's NonDeletableTables before any
			// markup is built.
			string contentItem = GetControlNameFromId("LineSeparatorContent");
			(((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).NonDeletableTables.Add(
				contentItem);

			StringBuilder sb = new StringBuilder();

			string rootItemName = GetControlNameFromId("LineSeparatorContainer");
			sb.Append(WebLayoutHelper.BeginSection(rootItemName, null));

			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));

			string textblock = GetControlNameFromId("LineSeparatorTitleTextblock");
			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(WebLayoutHelper.TextBlock(textblock, "TextBlock_LineSeparatorOpen", Label));
			sb.Append(WebLayoutHelper.EndSectionItem());

			sb.Append(WebLayoutHelper.EndSection());
			sb.Append(WebLayoutHelper.EndSectionItem());

			sb.Append(WebLayoutHelper.BeginSectionItem());
			// Appends the children's responsive layout straight into sb through the ref parameter,
			// between the section item markers.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(contentItem, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndSectionItem());

			sb.Append(WebLayoutHelper.EndSection());

			return sb.ToString();
		}

		/// <summary>
		/// Renders the separator for the other generators, using the theme properties as class
		/// names; each null class becomes an empty string.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// With no children, only a plain section with the title is emitted, with no toggle
			// script and no content section.
			if (Children.Count <= 0)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme?.ToString() ?? string.Empty));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme?.ToString() ?? string.Empty, Label));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				return sb.ToString();
			}

			// Passes the four open and closed class names as quoted arguments to the client-side
			// toggle. With the defaults the call is ChangeDivClassAndColapseDiv(event,
			// 'Section_LineSeparatorOpen', 'Section_LineSeparatorClose',
			// 'Section_LineSeparatorContentOpen', 'Section_LineSeparatorContentClose').
			string onClick = "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme?.ToString() ?? string.Empty)
				+ "', '" + (SectionCloseTheme?.ToString() ?? string.Empty)
				+ "', '" + (SectionContentOpenTheme?.ToString() ?? string.Empty)
				+ "', '" + (SectionContentCloseTheme?.ToString() ?? string.Empty) + "')";

			Dictionary<string, string> containerSectionAttributes = new Dictionary<string, string>();

			// The collapsed state starts the header, title and content with their Close classes;
			// the open branch uses the Open classes. The header section is closed before the
			// content section begins, so the two render as siblings.
			if (StartCollapsed)
			{
				containerSectionAttributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
				containerSectionAttributes.Add("class", SectionCloseTheme?.ToString() ?? string.Empty);
				containerSectionAttributes.Add("title", Tooltip);
				containerSectionAttributes.Add("onclick", onClick);

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(containerSectionAttributes, ((FormDesignerPart)FormDesignerPart).Model));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme?.ToString() ?? string.Empty, Label));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection()); // End container

				var contentNameCloseClass = SectionContentCloseTheme?.ToString() ?? string.Empty;
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), contentNameCloseClass));
			}
			else
			{
				containerSectionAttributes.Add("onclick", onClick);
				containerSectionAttributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
				containerSectionAttributes.Add("class", SectionOpenTheme?.ToString() ?? string.Empty);
				containerSectionAttributes.Add("title", Tooltip);

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(containerSectionAttributes, ((FormDesignerPart)FormDesignerPart).Model));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme?.ToString() ?? string.Empty, Label));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection()); // End container

				var contentNameOpenClass = SectionContentOpenTheme?.ToString() ?? string.Empty;
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), contentNameOpenClass));
			}

			// Children are rendered inside the content section that was opened in either branch;
			// the matching EndSection below closes it.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection()); // End content

			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19917;
		}

		/// <summary>
		/// Emits initialization statements only when StartCollapsed is set, hiding the content and
		/// applying the hard-coded closed classes; nothing is appended otherwise.
		/// </summary>
		internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
		{
			if (StartCollapsed)
			{
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
				sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
			}
		}

		/// <summary>
		/// Generates the body of the TitleClick event, or returns null when there are no children
		/// to toggle.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{

			if (Children.Count() > 0)
			{
				StringBuilder sb = new StringBuilder();
				// The emitted If/Else/EndIf reads the content's Visible value at run time: a
				// visible content is hidden and given the Close classes, and a hidden one is shown
				// and given the Open classes.
				sb.AppendLine("If " + GetControlNameFromId("LineSeparatorContent") + ".Visible");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") +".Class = StyleClass:Section_LineSeparatorContentClose");

				sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
				sb.AppendLine("Else");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") +".Class = StyleClass:Section_LineSeparatorContentOpen");
				sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorOpen");
				sb.AppendLine("EndIf");
				return sb.ToString();
			}

			return null;
		}

		/// <summary>
		/// Returns the parameters of the events.
		/// </summary>
		/// <param name="method">The method definition for those parameters.</param>
		/// <returns>The parameters.</returns>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returns true if it is necessary to keep the parameters of the event that were specified by the user. Returns false if the parameters defined are going to be replaced.
		/// </summary>
		/// <param name="methodDef">The method definition.</param>
		/// <returns>True or false.</returns>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
	}
}

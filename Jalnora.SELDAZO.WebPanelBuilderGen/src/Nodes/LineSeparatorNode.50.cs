/*
 * Defines the designer node for a titled line separator in a web form. When it has children it
 * renders as a collapsible header plus content section; without children it renders as a plain
 * titled section. Each property is read from and written to the node's property bag by name. Every
 * open and closed theme class defaults to its base theme with "Open" or "Close" appended. Which
 * properties are shown depends on whether the root WebFormNode uses the default generator and
 * whether the node has children. The code paths emit form markup, an abstract responsive form and
 * generated code that registers the separator in a list variable.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Directives;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Types = Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares three control ids: the title text block, the header section and the content
	/// section. GetControlNameFromId looks these ids up below, and each id carries a name pattern
	/// containing {InternalName}.
	/// </summary>
	[NodeDefinitionAttribute("LineSeparator",
		false,
		"LanviRa.Resources.Icons, LineSeparator",
		typeof(LanviRa.Resources.Icons),
		InternalNameDescription = "ControlName",
		InternalNameVisible = true,
		CaptionProperties = "Label")]
	[ControlDef("LineSeparatorTitleTextblock", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "LineSeparatorTitle_{InternalName}", false)]
	[ControlDef("LineSeparatorHeader", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "LineSeparatorHeader_{InternalName}", false)]
	[ControlDef("LineSeparatorContent", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "LineSeparatorContent_{InternalName}", false)]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Properties

		/// <summary>
		/// Has no fixed default. GetDefaultValue builds it from InternalName, so an unset title
		/// follows the control name.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolverAttribute("InternalName")]
		public string Label
		{
			get
			{
				return GetPropertyValue<string>("Label");
			}
			set
			{
				SetPropertyValue("Label", value);
			}
		}

		/// <summary>
		/// Emitted only as the header's title attribute, which exists only when the node has
		/// children.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[DefaultValue("Maximize/Minimize")]
		public string Tooltip
		{
			get
			{
				return GetPropertyValue<string>("Tooltip");
			}
			set
			{
				SetPropertyValue("Tooltip", value);
			}
		}

		/// <summary>
		/// Chooses whether GetWebForm renders the header and content with their closed or open
		/// classes. AppendUserControlLoadCode also writes it into the generated list item.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("OnAddOrRemoveNode")]
		[DefaultValue(false)]
		public bool StartCollapsed
		{
			get
			{
				return GetPropertyValue<bool>("StartCollapsed");
			}
			set
			{
				SetPropertyValue("StartCollapsed", value);
			}
		}

		/// <summary>
		/// Its default comes from WebFormHelper. GetAbstractWebForm reads it to lay out the content
		/// section responsively.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				SetPropertyValue("ResponsiveSizes", value);
			}
		}

		/// <summary>
		/// Used directly only for a separator without children. With children, the text block uses
		/// LabelOpenTheme or LabelCloseTheme, whose defaults are built from this value.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[Category("Theme")]
		[Description("Label Class")]
		[DefaultValue("TextBlock_LineSeparator")]
		[Types.Options.BaseClassType(Types.Options.BaseClassTypesEnum.TextBlock)]
		public Types.ClassType LabelTheme
		{
			get
			{
				return (Types.ClassType)GetClassType(this, "LabelTheme");
			}
			set
			{
				SetPropertyValue("LabelTheme", value);
			}
		}

		/// <summary>
		/// Has only a getter, so its value comes from the stored bag entry or from the "Close"
		/// default built from LabelTheme.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[BaseDesignerNodeDefaultValueResolverAttribute("LabelTheme")]
		[Category("Theme")]
		[Description("Label Closed Class")]
		[ReadOnly(true)]
		public Types.ClassType LabelCloseTheme
		{
			get
			{
				return (Types.ClassType)GetClassType(this, "LabelCloseTheme");
			}
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[BaseDesignerNodeDefaultValueResolverAttribute("LabelTheme")]
		[Category("Theme")]
		[Description("Label Opoen Class")]
		[ReadOnly(true)]
		public Types.ClassType LabelOpenTheme
		{
			get
			{
				return (Types.ClassType)GetClassType(this, "LabelOpenTheme");
			}
			set
			{
				SetPropertyValue("LabelOpenTheme", value);
			}
		}

		/// <summary>
		/// Applied only to the plain section drawn when there are no children. It is the base for
		/// the SectionOpenTheme and SectionCloseTheme defaults.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[Category("Theme")]
		[Description("Section Class")]
		[DefaultValue("Section_LineSeparator")]
		[Types.Options.BaseClassType(Types.Options.BaseClassTypesEnum.Section)]
		public Types.ClassType SectionTheme
		{
			get
			{
				return (Types.ClassType)GetClassType(this, "SectionTheme");
			}
			set
			{
				SetPropertyValue("SectionTheme", value);
			}
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[BaseDesignerNodeDefaultValueResolverAttribute("SectionTheme")]
		[Category("Theme")]
		[Description("Section Open Class")]
		[ReadOnly(true)]
		public Types.ClassType SectionOpenTheme
		{
			get
			{
				return (Types.ClassType)GetClassType(this, "SectionOpenTheme");
			}
			set
			{
				SetPropertyValue("SectionOpenTheme", value);
			}
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[BaseDesignerNodeDefaultValueResolverAttribute("SectionTheme")]
		[Category("Theme")]
		[Description("Section Closed Class")]
		[ReadOnly(true)]
		public Types.ClassType SectionCloseTheme
		{
			get
			{
				return (Types.ClassType)GetClassType(this, "SectionCloseTheme");
			}
			set
			{
				SetPropertyValue("SectionCloseTheme", value);
			}
		}

		/// <summary>
		/// GetWebForm never writes this class itself; only its derived SectionContentOpenTheme and
		/// SectionContentCloseTheme reach the markup.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[Category("Theme")]
		[Description("Section Content Class")]
		[DefaultValue("Section_LineSeparatorContent")]
		[Types.Options.BaseClassType(Types.Options.BaseClassTypesEnum.Section)]
		public Types.ClassType SectionContentTheme
		{
			get
			{
				return (Types.ClassType)GetClassType(this, "SectionContentTheme");
			}
			set
			{
				SetPropertyValue("SectionContentTheme", value);
			}
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[BaseDesignerNodeDefaultValueResolverAttribute("SectionContentTheme")]
		[Category("Theme")]
		[Description("Section Content Open Class")]
		[ReadOnly(true)]
		public Types.ClassType SectionContentOpenTheme
		{
			get
			{
				return (Types.ClassType)GetClassType(this, "SectionContentOpenTheme");
			}
			set
			{
				SetPropertyValue("SectionContentOpenTheme", value);
			}
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[BaseDesignerNodeDefaultValueResolverAttribute("SectionContentTheme")]
		[Category("Theme")]
		[Description("Section Content Closed Class")]
		[ReadOnly(true)]
		public Types.ClassType SectionContentCloseTheme
		{
			get
			{
				return (Types.ClassType)GetClassType(this, "SectionContentCloseTheme");
			}
			set
			{
				SetPropertyValue("SectionContentCloseTheme", value);
			}
		}
		#endregion

		#region Overrides

		/// <summary>
		/// Answers visibility by property name. Any name without a case throws, so each new
		/// property that names this resolver needs a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// The default generator is the enum's default value. Under it only responsive sizing
			// is offered, while the theme classes are offered only under other generators.
			bool isDefaultGenerator = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
			switch (propertyName)
			{
				case "ResponsiveSizes":
					return isDefaultGenerator;

				case "SectionCloseTheme":
				case "SectionContentCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionOpenTheme":
				case "LabelCloseTheme":
				case "LabelOpenTheme":
					// These classes reach the markup only in the collapsible layout, so they also
					// need at least one child.
					return Children.Count > 0 && !isDefaultGenerator;

				case "SectionTheme":
				case "SectionContentTheme":
				case "Tooltip":
				case "LabelTheme":
					return !isDefaultGenerator;

				case "StartCollapsed":
					// Depends only on children, under any generator, because a separator without
					// children never collapses.
					return Children.Count > 0;
			}

			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Returns true only when a non-null default was produced. Unknown names throw instead of
		/// returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Label":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one.
					// For example, "CustomerData" becomes "Customer Data", while "XMLData" is
					// unchanged because no lowercase letter precedes an uppercase one.
					// Regex.Replace throws on a null input, so InternalName must be set.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;

				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;

				case "LabelOpenTheme":
					// Formats the base theme and appends a suffix. If LabelTheme formats as
					// "TextBlock_LineSeparator", this yields "TextBlock_LineSeparatorOpen"; the
					// Close case below yields "TextBlock_LineSeparatorClose".
					value = new Types.ClassType(this.FormDesignerPart.Model, string.Format("{0}Open", properties.GetPropertyValue<Types.ClassType>("LabelTheme")));
					break;

				case "LabelCloseTheme":
					value = new Types.ClassType(this.FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<Types.ClassType>("LabelTheme")));
					break;

				case "SectionOpenTheme":
					value = new Types.ClassType(this.FormDesignerPart.Model, string.Format("{0}Open", properties.GetPropertyValue<Types.ClassType>("SectionTheme")));
					break;

				case "SectionCloseTheme":
					value = new Types.ClassType(this.FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<Types.ClassType>("SectionTheme")));
					break;

				case "SectionContentOpenTheme":
					value = new Types.ClassType(this.FormDesignerPart.Model, string.Format("{0}Open", properties.GetPropertyValue<Types.ClassType>("SectionContentTheme")));
					break;

				case "SectionContentCloseTheme":
					value = new Types.ClassType(this.FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<Types.ClassType>("SectionContentTheme")));
					break;

				// Properties such as Tooltip and StartCollapsed take their defaults from
				// DefaultValue attributes, so reaching this resolver for them throws.
				default:
					value = null;
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}

			// Each ClassType branch always produces an object, so only the Label or
			// ResponsiveSizes branches can make this false.
			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			// An empty separator is reported as a Warning-level message only under the default
			// generator. Returning false still marks the data as failing validation.
			if (Children.Count == 0 && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum))
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(LanviRa.Resources.Messages.LineSeparatorMustContainChildren, InternalName, Label), Jalnora.Common.Diagnostics.MessageLevel.Warning, new Jalnora.Common.Location.IPosition[]{new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this)}));
				return false;
			}

			return true;
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside a filters section only a few field-like types are allowed. Elsewhere the list
			// widens to layout and data controls, with extra field types inside an attributes
			// section. The four container types at the end are allowed in every case, including
			// nesting another separator.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof (VariableNode);
				yield return typeof (ActionNode);
				yield return typeof (ComboNode);
				yield return typeof (TextBlockNode);
			}
			else
			{
				if (this.IsInsideParentType<AttributesNode>())
				{
					yield return typeof (VariableNode);
					yield return typeof (AttributeNode);
					yield return typeof (ActionNode);
					yield return typeof (ComboNode);
					yield return typeof (TextBlockNode);
				}

				yield return typeof (ActionsNode);
				yield return typeof (AttributesNode);
				yield return typeof (WebComponentNode);
				yield return typeof (EmbeddedPageNode);
				yield return typeof (ImageNode);
				yield return typeof (TextBlockNode);
				yield return typeof (GridNode);
				yield return typeof (LayoutGridNode);
				yield return typeof (LayoutContentNode);
				yield return typeof (FreeStyleGridNode);
				yield return typeof (MultipleSelectionNode);
				yield return typeof (UserRegionNode);
				yield return typeof (QueryViewerNode);
				yield return typeof (WizardMainNode);

				// Variables from an SDT can be added only when this node sits inside an SDT
				// context.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof (SDTVariableNode);
			}

			yield return typeof (GroupNode);
			yield return typeof (ColumnsNode);
			yield return typeof (TabsNode);
			yield return typeof (LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Within attributes or filters no commands are offered, so data-driven grids and
			// attribute blocks cannot be inserted there.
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

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when the title is null or empty, so the designer
				// still shows some text.
				if (string.IsNullOrEmpty(Label))
					return base.InternalCaption;

				return Label;
			}
		}
		#endregion

		#region IAbstractWebFormGenerator implementation

		public string GetAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder webform = new StringBuilder();

			var webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
			// Resolves the content control's name once, so the entry added to NonDeletableTables
			// and the responsive section use the same name.
			string lineSeparatorContentResolved = GetControlNameFromId("LineSeparatorContent");

			webFormNode.NonDeletableTables.Add(lineSeparatorContentResolved);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(lineSeparatorContentResolved, this.ResponsiveSizes, this, ref webform, webFormPart);

			return webform.ToString();
		}

		#endregion

		#region IWebFormGenerator implementation

		public string GetWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder webform = new StringBuilder();
			Dictionary<string, string> sectionAttributes, dictionarySectionAttibutes;

			// The collapsible layout needs children. Without them only a plain titled section is
			// drawn, with no id, tooltip or click handler.
			if (Children.Count > 0)
			{
				// Both branches emit the same structure: a header section holding the title text
				// block, then a content section holding the children. They differ only in which
				// closed or open classes start applied.
				if (StartCollapsed)
				{
					// Label
					sectionAttributes = new Dictionary<string, string>();
					sectionAttributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					sectionAttributes.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
					sectionAttributes.Add("title", Tooltip);
					// Passes four class names in a fixed order: section open, section closed,
					// content open, content closed. A missing theme becomes an empty string, which
					// keeps all four argument positions in place.
					sectionAttributes.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" +
					                        (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" +
					                        (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" +
					                        (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
					webform.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(sectionAttributes, this.FormDesignerPart.Model));
					webform.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), (LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty), Label));
					webform.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

					// Section
					webform.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
					// Generates the children inside the content section, between its BeginSection
					// and EndSection.
					WebFormHelper.GenerateAttributesInFormSection(this, ref webform, webFormPart);
					webform.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
				else
				{
					// Label
					dictionarySectionAttibutes = new Dictionary<string, string>();
					dictionarySectionAttibutes.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" +
					                        (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" +
					                        (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" +
					                        (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
					dictionarySectionAttibutes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					// In the expanded start the header uses SectionOpenTheme, the mirror of the
					// collapsed branch's SectionCloseTheme.
					dictionarySectionAttibutes.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
					dictionarySectionAttibutes.Add("title", Tooltip);
					webform.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(dictionarySectionAttibutes, this.FormDesignerPart.Model));
					webform.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), (LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty), Label));
					webform.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

					// Section
					webform.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
					WebFormHelper.GenerateAttributesInFormSection(this, ref webform, webFormPart);
					webform.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
			}
			else
			{
				// Without children the section gets only a class, so no header or content control
				// is addressable by id.
				webform.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
				webform.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), (LabelTheme != null ? LabelTheme.ToString() : string.Empty), Label));
				webform.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}

			return webform.ToString();
		}
		#endregion

		#region INodeGetHelpPageId implementation
		public override int GetHelpPageId()
		{
			return 19917;
		}
		#endregion

		/// <summary>
		/// Emits generated code in a fixed order. It creates a new list item, sets the attached
		/// control, collapsed state and title, and only then adds the item to the list variable.
		/// Both variable names come from the root WebFormNode.
		/// </summary>
		internal void AppendUserControlLoadCode(StringBuilder sb)
		{
			string newVariable;
			WebFormNode wfNode = this.FormDesignerPart.RootElement as WebFormNode;

			newVariable = wfNode.GetVariableNameFromId("LineSeparatorControlsListItem");

			sb.AppendLine(string.Format("&{0} = new()", newVariable));
			// Links the item to the content section control, so collapsing acts on the children
			// rather than on the header.
			sb.AppendLine(string.Format("&{0}.AttachedControl = {1}.InternalName", newVariable, this.GetControlNameFromId("LineSeparatorContent")));
			// The bool is formatted with its .NET text, so the generated line reads True or False.
			sb.AppendLine(string.Format("&{0}.StartCollapsed = {1}", newVariable, this.StartCollapsed));
			// Label goes in between double quotes, with each double quote in the title doubled so
			// the literal stays whole.
			sb.AppendLine(string.Format("&{0}.Title = \"{1}\"", newVariable, (this.Label ?? string.Empty).Replace("\"", "\"\"")));
			sb.AppendLine(string.Format("&{1}.Add(&{0})", newVariable, wfNode.GetVariableNameFromId("LineSeparatorControlsList")));
		}
	}
}

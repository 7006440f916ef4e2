/*
 * Defines a collapsible, titled section node for a web panel designer. Its settings live in the
 * node's property bag, and IsVisibleProperty and GetDefaultValue decide by property name which
 * settings appear and what they default to. Each Open/Close theme default is built from a base
 * theme, so the base must resolve first. GetWebForm emits markup for a header with a click handler
 * and a content section that starts open or closed. GetAbstractWebForm emits a layout fed by
 * ResponsiveSizes. GenerateTitleClickEvent and AppendLineSeparatorInitializtionCode emit code that
 * toggles the same content and header controls, whose names come from the ControlDef ids below.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Views;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.DragAndDrop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.SDT;
using Jalnora.SELDAZO.ObjectDesigner.DataSources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids in these ControlDef attributes are what GetControlNameFromId is called with below.
	/// The TitleClick MethodDef is bound to the title's Click event, and its body comes from
	/// GenerateTitleClickEvent through the matching BaseDesignerNodeMethodImplementer name.
	/// </summary>
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
	[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "LineSeparatorTitle_{InternalName}", false)]
	[MethodDef("TitleClick", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.Public, "LineSeparatorTitle_{InternalName}.Click", true)]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "LineSeparatorHeader_{InternalName}", false)]
	[ControlDef("LineSeparatorContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "LineSeparatorContainer_{InternalName}", false)]
	[ControlDef("LineSeparatorContent", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "LineSeparatorContent_{InternalName}", false)]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Properties
		/// <summary>
		/// There is no fixed default: GetDefaultValue derives the label from InternalName by
		/// splitting camel case. InternalCaption falls back to the base caption when this is empty.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Label
		{
			get { return GetPropertyValue<string>("Label"); }
			set { this.SetPropertyValue("Label", value); }
		}

		/// <summary>
		/// Used as the header's title attribute in GetWebForm. IsVisibleProperty shows it only when
		/// the form generator is not Lizard.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Maximize/Minimize")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { this.SetPropertyValue("Tooltip", value); }
		}

		/// <summary>
		/// Visible only when the node has children. It picks the open or closed branch in
		/// GetWebForm and gates the statements emitted by AppendLineSeparatorInitializtionCode.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { this.SetPropertyValue("StartCollapsed", value); }
		}

		/// <summary>
		/// Shown only for the Lizard generator. Its default comes from WebFormHelper, and
		/// GetAbstractWebForm passes it on when laying out the content section.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		#region Theme properties

		/// <summary>
		/// Base text block class for the title. GetWebForm uses it directly only when there are no
		/// children; otherwise it only seeds the LabelOpen/LabelClose defaults.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Label Class")]
		[DefaultValue("TextBlock_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType LabelTheme
		{
			get { return (ClassType)GetClassType(this, "LabelTheme"); }
			set { this.SetPropertyValue("LabelTheme", value); }
		}

		/// <summary>
		/// Read-only, with a getter only. Its default is LabelTheme's string form with "Close"
		/// appended, so a LabelTheme formatting as "TextBlock_LineSeparator" gives
		/// "TextBlock_LineSeparatorClose".
		/// </summary>
		[NodePropertyDefinition]
		[Description("Label Closed Class")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		public ClassType LabelCloseTheme
		{
			get { return (ClassType)GetClassType(this, "LabelCloseTheme"); }
		}

		/// <summary>
		/// Defaults to LabelTheme's string form with "Open" appended. GetWebForm uses it for the
		/// title when the section starts expanded.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Label Opoen Class")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		public ClassType LabelOpenTheme
		{
			get { return (ClassType)GetClassType(this, "LabelOpenTheme"); }
			set { this.SetPropertyValue("LabelOpenTheme", value); }
		}

		/// <summary>
		/// Class of the single section that GetWebForm emits when the node has no children. It also
		/// seeds the SectionOpen/SectionClose defaults used for the header.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Section Class")]
		[DefaultValue("Section_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.Section)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionTheme
		{
			get { return (ClassType)GetClassType(this, "SectionTheme"); }
			set { this.SetPropertyValue("SectionTheme", value); }
		}

		/// <summary>
		/// Header class while expanded: SectionTheme plus "Open". It is also the first class name
		/// passed to the onclick handler.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Section Open Class")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		public ClassType SectionOpenTheme
		{
			get { return (ClassType)GetClassType(this, "SectionOpenTheme"); }
			set { this.SetPropertyValue("SectionOpenTheme", value); }
		}

		/// <summary>
		/// Header class while collapsed: SectionTheme plus "Close". It is the initial header class
		/// when StartCollapsed is set.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Section Closed Class")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		public ClassType SectionCloseTheme
		{
			get { return (ClassType)GetClassType(this, "SectionCloseTheme"); }
			set { this.SetPropertyValue("SectionCloseTheme", value); }
		}

		/// <summary>
		/// Base class for the content section. GetWebForm never emits it directly, only its derived
		/// Open/Close forms.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Section Content Class")]
		[DefaultValue("Section_LineSeparatorContent")]
		[BaseClassType(BaseClassTypesEnum.Section)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionContentTheme
		{
			get { return (ClassType)GetClassType(this, "SectionContentTheme"); }
			set { this.SetPropertyValue("SectionContentTheme", value); }
		}

		[NodePropertyDefinition]
		[Description("Section Content Open Class")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		public ClassType SectionContentOpenTheme
		{
			get { return (ClassType)GetClassType(this, "SectionContentOpenTheme"); }
			set { this.SetPropertyValue("SectionContentOpenTheme", value); }
		}

		[NodePropertyDefinition]
		[Description("Section Content Closed Class")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		public ClassType SectionContentCloseTheme
		{
			get { return (ClassType)GetClassType(this, "SectionContentCloseTheme"); }
			set { this.SetPropertyValue("SectionContentCloseTheme", value); }
		}



		#endregion
		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Reads the generator from the root WebFormNode and decides visibility by property name.
		/// Every property handled here is either generator-dependent, child-dependent or both.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			WebFormGenerators_Enum generator = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;


			switch (propertyName)
			{
				case "ResponsiveSizes":
					return generator == WebFormGenerators_Enum.Lizard;

				// Collapsing only applies when there is content to hide.
				case "StartCollapsed":

					return this.Children.Count > 0;
				// The open/closed variants need children and a non-Lizard generator. Without
				// children GetWebForm uses only the base themes.
				case "LabelCloseTheme":
				case "LabelOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionOpenTheme":

					return this.Children.Count > 0 && generator != WebFormGenerators_Enum.Lizard;

				// Base themes and tooltip are used by GetWebForm, which serves the non-Lizard
				// case.
				case "Tooltip":
				case "LabelTheme":
				case "SectionTheme":
				case "SectionContentTheme":

					return generator != WebFormGenerators_Enum.Lizard;
			}

			// Any name not listed above reaches this throw instead of defaulting to visible or
			// hidden.
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));


		}

		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Resolves from the property bag passed in, not from this node's stored values, so a
		/// derived theme reflects the base theme currently in that bag. The value is reset to null
		/// first, so the out parameter is set even on the throwing path.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "Label":
					{
						// Inserts a space between each lowercase-uppercase pair, e.g.
						// "CustomerOrderData" becomes "Customer Order Data". Runs of capitals such
						// as "ID" stay together.
						value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
						break;
					}

				case "LabelOpenTheme":
					{
						// Each derived theme formats its base ClassType with a suffix and wraps
						// the result in a new ClassType of this model.
						value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
						break;
					}
				case "LabelCloseTheme":
					{
						value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
						break;
					}
				case "SectionCloseTheme":
					{
						value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
						break;
					}
				case "SectionContentOpenTheme":
					{
						value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
						break;
					}
				case "SectionContentCloseTheme":
					{
						value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
						break;
					}
				case "SectionOpenTheme":
					{
						value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
						break;
					}
				case "ResponsiveSizes":
					{
						// Delegates to WebFormHelper, passing this node so the helper can inspect
						// its context.
						value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
						break;
					}

				// Tooltip, StartCollapsed and the base themes are declared with DefaultValue
				// attributes instead and never reach this resolver.
				default:
					{
						throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
					}
			}

			// Reports success only when a non-null default was produced.
			return value != null;

		}

		#endregion

		#region IGetRowsCells Members

		/// <summary>
		/// Row and cell layout is computed entirely by WebFormHelper from this node.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion
		/// <summary>
		/// Under the Lizard generator, a separator without children fails validation with an error
		/// positioned at this node. Other generators accept it and render a title-only section.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.Children.Count == 0 && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Lizard)
			{
				output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		/// <summary>
		/// The allowed child types depend on where the node sits. Inside FiltersNode only
		/// input-level controls are offered. Inside AttributesNode those controls are offered in
		/// addition to the general layout types. Elsewhere only the general layout types are
		/// offered.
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

				// SDT variables are allowed only when this node sits inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}

			// These containers are allowed in every scope, so separators can nest inside each
			// other.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// Shows the user's Label when set, otherwise whatever caption the base class computes.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (String.IsNullOrEmpty(this.Label))
				{
					return base.InternalCaption;
				}

				return this.Label;
			}
		}

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Registers the content control name in the root form's NonDeletableTables, then builds a
		/// container section with two items: a header section holding the title text block, and the
		/// content section. Header and title use fixed Open class names rather than the theme
		/// properties.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebFormNode parent = this.FormDesignerPart.RootElement as WebFormNode;
			string contentName = this.GetControlNameFromId("LineSeparatorContent");
			parent.NonDeletableTables.Add(contentName);

			StringBuilder abstractWebForm = new StringBuilder();
			// The outer container gets a null class, unlike the header and content sections.
			abstractWebForm.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContainer"), null));
			abstractWebForm.Append(WebLayoutHelper.BeginSectionItem());

			string headerName = this.GetControlNameFromId("LineSeparatorHeader");
			abstractWebForm.Append(WebLayoutHelper.BeginSection(headerName, "Section_LineSeparatorOpen"));
			abstractWebForm.Append(WebLayoutHelper.BeginSectionItem());
			string title = this.GetControlNameFromId("LineSeparatorTitleTextblock");
			abstractWebForm.Append(WebLayoutHelper.TextBlock(title, "TextBlock_LineSeparatorOpen", this.Label));
			abstractWebForm.Append(WebLayoutHelper.EndSectionItem());
			abstractWebForm.Append(WebLayoutHelper.EndSection());
			abstractWebForm.Append(WebLayoutHelper.EndSectionItem());

			abstractWebForm.Append(WebLayoutHelper.BeginSectionItem());
			// The helper appends the children's responsive layout into the same builder through
			// the ref parameter, sized by ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(contentName, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref abstractWebForm, webFormPart);
			abstractWebForm.Append(WebLayoutHelper.EndSectionItem());
			abstractWebForm.Append(WebLayoutHelper.EndSection());

			return abstractWebForm.ToString();
		}

		#endregion

		#region IWebFormGenerator Members

		/// <summary>
		/// Produces one of three shapes. With children, the output is a header with id, class,
		/// title and onclick, followed by a content section holding the children; StartCollapsed
		/// chooses Close or Open classes for header, title and content. Without children, the
		/// output is a plain section with the base themes and no click handler.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder generatedCode = new StringBuilder();

			if (this.Children.Count > 0)
			{
				Dictionary<string, string> attributesHeader = new Dictionary<string, string>();

				if (StartCollapsed)
				{
					attributesHeader.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
					attributesHeader.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
					attributesHeader.Add("title", this.Tooltip);
					// Passes four class names in a fixed order: header open, header close, content
					// open, content close. A null theme becomes '' in that slot.
					attributesHeader.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");

					generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributesHeader, this.FormDesignerPart.Model));
					generatedCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, this.Label));
					generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

					generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
					// Children are rendered into the same builder between the content section's
					// begin and end.
					WebFormHelper.GenerateAttributesInFormSection(this, ref generatedCode, webFormPart);
					generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
				else
				{
					// The handler is the same as in the collapsed branch; only the initial header,
					// title and content classes differ.
					attributesHeader.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
					attributesHeader.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
					attributesHeader.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
					attributesHeader.Add("title", this.Tooltip);

					generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributesHeader, this.FormDesignerPart.Model));
					generatedCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, this.Label));
					generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

					generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
					WebFormHelper.GenerateAttributesInFormSection(this, ref generatedCode, webFormPart);
					generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
			}
			else
			{
				// With no children there is nothing to collapse, so only the base SectionTheme and
				// LabelTheme are used, and no content section or handler is emitted.
				generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
				generatedCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelTheme != null ? LabelTheme.ToString() : string.Empty, this.Label));
				generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}

			return generatedCode.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19917;
		}


		/// <summary>
		/// When StartCollapsed is set, appends three statements, each ending with a line break:
		/// hide the content, then set the content and header to the Close theme classes. These are
		/// the same statements as the collapse branch of GenerateTitleClickEvent. When it is false,
		/// nothing is appended.
		/// </summary>
		internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
		{
			if (StartCollapsed)
			{
				sb.Append(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine();
				sb.Append(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
				sb.AppendLine();
				sb.Append(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
				sb.AppendLine();
			}

		}

		#endregion

		#region IMethodsGenerator members

		/// <summary>
		/// For content control C and header H, the generated code is: If C.Visible, hide C and set
		/// the Close classes on C and H; Else show C and set the Open classes; EndIf. The class
		/// names are fixed ThemeClass names, not the theme properties.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			if (this.Children.Any())
			{				
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("If " + this.GetControlNameFromId("LineSeparatorContent") + ".Visible");
				sb.Append(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine();
				sb.Append(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
				sb.AppendLine();
				sb.Append(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
				sb.AppendLine();
				sb.Append("Else");
				sb.AppendLine();
				sb.Append(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
				sb.AppendLine();
				sb.Append(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentOpen");
				sb.AppendLine();

				sb.Append(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorOpen");
				sb.AppendLine();
				sb.AppendLine("EndIf");

				return sb.ToString();
			}

			// A separator without children gets no event body, consistent with GetWebForm emitting
			// no handler or content section in that case.
			return null;
		}

		#region Methods members

		/// <summary>
		/// The TitleClick event takes no parameters.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returning false means the generated TitleClick event does not keep user-defined
		/// parameters.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion

		#endregion

		#region IGetCommands members

		/// <summary>
		/// Offers no commands when nested inside an AttributesNode or FiltersNode. Elsewhere it
		/// offers eight commands that add grids, attributes, an SDT or a multiple selection under
		/// this node.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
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
	}
}

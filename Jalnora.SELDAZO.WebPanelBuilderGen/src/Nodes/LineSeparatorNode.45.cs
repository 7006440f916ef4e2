/*
 * Defines the designer node for a titled separator that can wrap child controls in a section the
 * user can collapse, for a web panel builder. Its properties live in the node's property bag.
 * IsVisibleProperty and GetDefaultValue decide, by property name, whether a property is shown and
 * what value it has when unset. GetWebForm writes HTML for the classic layout and
 * GetAbstractWebForm writes markup for the responsive layout. AppendLineSeparatorInitializtionCode
 * and GenerateTitleClickEvent produce event code that shows or hides the content control and swaps
 * its classes. Two facts drive most branches: whether the node has children, and whether the root
 * form uses the grid-layout generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packaging;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.IO;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.AIGenerator;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using System.ComponentModel;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The four control ids declared here are the ids later passed to GetControlNameFromId. The
	/// TitleClick event is produced by GenerateTitleClickEvent, which carries the matching
	/// implementer attribute.
	/// </summary>
	[ControlDef("LineSeparatorContainer", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "LineSeparatorContainer_{InternalName}", false)]
	[ControlDef("LineSeparatorContent", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "LineSeparatorContent_{InternalName}", false)]
	[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "LineSeparatorTitle_{InternalName}", false)]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "LineSeparatorHeader_{InternalName}", false)]
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "LineSeparatorTitle_{InternalName}.Click", true)]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{

		#region Properties

		/// <summary>
		/// When unset, GetDefaultValue builds this from the internal name by putting a space
		/// between a lowercase letter and the uppercase letter after it. InternalCaption falls back
		/// to the base caption when this is empty.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition()]
		[Description("Title")]
		public string Label
		{
			get { return GetPropertyValue<string>("Label"); }
			set { this.SetPropertyValue("Label", value); }
		}

		/// <summary>
		/// Written as the header's title attribute only when the node has children.
		/// IsVisibleProperty hides it in the responsive layout.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("Maximize/Minimize")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { this.SetPropertyValue("Tooltip", value); }
		}

		/// <summary>
		/// Shown only while the node has children. When true, GetWebForm uses the closed classes
		/// and AppendLineSeparatorInitializtionCode emits code that hides the content.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition()]
		[DefaultValue(false)]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { this.SetPropertyValue("StartCollapsed", value); }
		}

		/// <summary>
		/// Shown only under the grid-layout generator, where GetAbstractWebForm passes it to the
		/// responsive section generator. Its default comes from WebFormHelper, and GetDefaultValue
		/// reports false if that helper returns null.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		#region "Theme"

		/// <summary>
		/// The title's base class. The Open and Close variants are derived from its string form by
		/// adding a suffix. It is used unchanged for the title when the node has no children.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("TextBlock_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.LayoutControl)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Label Class")]
		public ClassType LabelTheme
		{
			get { return GetClassType(this, "LabelTheme"); }
			set { this.SetPropertyValue("LabelTheme", value); }
		}

		/// <summary>
		/// Has no setter, so its value always comes from GetDefaultValue, which adds "Close" to
		/// LabelTheme's string form.
		/// </summary>
		[Description("Label Closed Class")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[NodePropertyDefinition()]
		public ClassType LabelCloseTheme
		{
			get { return GetClassType(this, "LabelCloseTheme"); }
		}

		/// <summary>
		/// Read-only in the grid; GetDefaultValue derives it by adding "Open" to LabelTheme's
		/// string form.
		/// </summary>
		[Description("Label Opoen Class")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[ReadOnly(true)]
		[NodePropertyDefinition()]
		public ClassType LabelOpenTheme
		{
			get { return GetClassType(this, "LabelOpenTheme"); }
			set { this.SetPropertyValue("LabelOpenTheme", value); }
		}

		/// <summary>
		/// Class of the single section written when there are no children. Its Open and Close
		/// variants style the clickable header when there are children.
		/// </summary>
		[Description("Section Class")]
		[NodePropertyDefinition()]
		[Category("Theme")]
		[DefaultValue("Section_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.PanelEmptyContainer)]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionTheme
		{
			get { return GetClassType(this, "SectionTheme"); }
			set { this.SetPropertyValue("SectionTheme", value); }
		}

		/// <summary>
		/// Derived as SectionTheme's string form plus "Open". It is the header class when the node
		/// starts expanded, and the first class argument of the onclick handler.
		/// </summary>
		[Description("Section Open Class")]
		[ReadOnly(true)]
		[NodePropertyDefinition()]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		public ClassType SectionOpenTheme
		{
			get { return GetClassType(this, "SectionOpenTheme"); }
			set { this.SetPropertyValue("SectionOpenTheme", value); }
		}

		/// <summary>
		/// Derived as SectionTheme's string form plus "Close". It is the header class when
		/// StartCollapsed is true.
		/// </summary>
		[Description("Section Closed Class")]
		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		[NodePropertyDefinition()]
		[Category("Theme")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		public ClassType SectionCloseTheme
		{
			get { return GetClassType(this, "SectionCloseTheme"); }
			set { this.SetPropertyValue("SectionCloseTheme", value); }
		}

		/// <summary>
		/// Base class of the content section that holds the children. With the default, the derived
		/// values would read Section_LineSeparatorContentOpen and
		/// Section_LineSeparatorContentClose, if the class prints as its name.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("Section_LineSeparatorContent")]
		[BaseClassType(BaseClassTypesEnum.PanelEmptyContainer)]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Content Class")]
		[Category("Theme")]
		public ClassType SectionContentTheme
		{
			get { return GetClassType(this, "SectionContentTheme"); }
			set { this.SetPropertyValue("SectionContentTheme", value); }
		}

		/// <summary>
		/// Content class when the node starts expanded, and the third onclick argument.
		/// </summary>
		[Description("Section Content Open Class")]
		[ReadOnly(true)]
		[NodePropertyDefinition()]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		public ClassType SectionContentOpenTheme
		{
			get { return GetClassType(this, "SectionContentOpenTheme"); }
			set { this.SetPropertyValue("SectionContentOpenTheme", value); }
		}

		/// <summary>
		/// Content class when the node starts collapsed, and the fourth onclick argument.
		/// </summary>
		[Description("Section Content Closed Class")]
		[NodePropertyDefinition()]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[ReadOnly(true)]
		public ClassType SectionContentCloseTheme
		{
			get { return GetClassType(this, "SectionContentCloseTheme"); }
			set { this.SetPropertyValue("SectionContentCloseTheme", value); }
		}

		#endregion
		/// <summary>
		/// The root element is expected to be a WebFormNode; the result of the as-cast is
		/// dereferenced directly. Names not listed in the switch throw instead of defaulting to
		/// visible, so each new property needs a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool responsiveLayout = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Artech_Genexus_Theme_PanelWithGridLayoutGenerator;
			switch (propertyName)
			{
				case "ResponsiveSizes":
					return responsiveLayout;
				case "StartCollapsed":
					return Children.Count > 0;
				case "LabelCloseTheme":
				case "LabelOpenTheme":
				case "SectionOpenTheme":
				case "SectionContentOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentCloseTheme":
					// Derived open and close classes only matter when there are children to
					// collapse, and they are hidden in the responsive layout, which uses fixed
					// class names instead.
					return Children.Count > 0 && !responsiveLayout;
				case "Tooltip":
				case "LabelTheme":
				case "SectionTheme":
				case "SectionContentTheme":
					return !responsiveLayout;
				default:
					{
						throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
					}
			}
		}

		/// <summary>
		/// Fills value for the named property and returns true only when the computed value is not
		/// null. An unknown name throws, like IsVisibleProperty.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Label":
					// Example: "OrderDetails" becomes "Order Details", while "URLField" stays
					// "URLField" because no lowercase letter comes before an uppercase one.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "SectionContentOpenTheme":
					// String.Format renders a null base class as an empty string, so a missing
					// SectionContentTheme yields a class named just "Open". The same applies to
					// the other derived themes below.
					value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				case "SectionContentCloseTheme":
					value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				case "LabelCloseTheme":
					value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "LabelOpenTheme":
					value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "SectionOpenTheme":
					value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "SectionCloseTheme":
					value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				default:
					{
						throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
					}
			}
			return value != null;
		}

		/// <summary>
		/// Delegates to WebFormHelper, passing this node.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Under the grid-layout generator an empty separator is reported as an error at this
		/// node's position, and validation fails. Other generators accept it and render it as a
		/// plain title.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (Children.Count == 0 && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Artech_Genexus_Theme_PanelWithGridLayoutGenerator)
			{
				output.Add(new OutputError(String.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Allowed children depend on where the node sits. Inside a FiltersNode only a few
		/// field-level types are allowed. Inside an AttributesNode the field-level types are added
		/// to the general list. Elsewhere only the general list is allowed. SDTVariableNode is
		/// allowed only when the node is inside an SDT.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (!this.IsInsideParentType<FiltersNode>())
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
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			else
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			// These container types, including another separator, are yielded in every context,
			// after whichever branch ran.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
			yield break;
		}

		#endregion

		#region IGetCommads Members

		/// <summary>
		/// Returns no commands inside an AttributesNode or FiltersNode. Elsewhere it returns the
		/// eight add-grid, add-attributes, add-SDT and multiple-selection commands in a fixed
		/// order.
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
			yield break;
		}


		#endregion

		/// <summary>
		/// Lets the designer tree show the title text instead of the base caption once a Label is
		/// set.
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

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Writes responsive markup: an outer container section with two items. The first is a
		/// header section holding the title text block, and the second is the content section for
		/// the children. The header and title always use the literal Open class names;
		/// StartCollapsed and the theme properties are not read here.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			string controlName = GetControlNameFromId("LineSeparatorContent");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);

			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				{
					sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"),
									   "Section_LineSeparatorOpen"));
					{
						sb.Append(WebLayoutHelper.BeginSectionItem());
						{
							sb.Append(
								WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"),
														  "TextBlock_LineSeparatorOpen",
														  this.Label));
						}
						sb.Append(WebLayoutHelper.EndSectionItem());
					}
					sb.Append(WebLayoutHelper.EndSection());
				}
				sb.Append(WebLayoutHelper.EndSectionItem());

				sb.Append(WebLayoutHelper.BeginSectionItem());
				{
					// The builder is passed by ref, so the children's responsive markup is
					// appended between this item's begin and end calls, inside a section named
					// after the content control.
					WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, "Section_LineSeparatorContentOpen",
													ResponsiveSizes, this, ref sb, webFormPart);
				}
				sb.Append(WebLayoutHelper.EndSectionItem());
			}
			sb.Append(WebLayoutHelper.EndSection());
			return sb.ToString();
		}

		#endregion
		#region IWebFormGenerator Members

		/// <summary>
		/// Writes classic HTML in one of three shapes. With children and StartCollapsed, it uses
		/// the closed header, title and content classes. With children and not collapsed, it uses
		/// the open classes. With no children, it writes a single plain section holding only the
		/// title. A null theme is written as an empty class.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, string> headerAttributes;

			if (this.Children.Count > 0)
			{
				if (StartCollapsed == true)
				{
					headerAttributes = new Dictionary<string, string>();
					headerAttributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					headerAttributes.Add("class", this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : String.Empty);
					headerAttributes.Add("title", Tooltip);
					// The handler receives the four classes in the order open section, closed
					// section, open content, closed content, in both branches. If SectionTheme
					// prints as Section_LineSeparator, the first two arguments are
					// 'Section_LineSeparatorOpen' and 'Section_LineSeparatorClose'.
					headerAttributes.Add("onclick", String.Concat("ChangeDivClassAndColapseDiv(event, '",
					this.SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty, "', '",
					this.SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty, "', '",
					this.SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty, "', '",
					this.SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty, "')"));

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(headerAttributes, this.FormDesignerPart.Model));
					{
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"),
									 LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, this.Label));
					}
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"),
					   SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
					{
						// Children are written inside the content section, which carries the
						// closed content class.
						WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
					}
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
				else
				{
					headerAttributes = new Dictionary<string, string>();
					headerAttributes.Add("onclick", String.Concat("ChangeDivClassAndColapseDiv(event, '",
					this.SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty, "', '",
					this.SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty, "', '",
					this.SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty, "', '",
					this.SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty, "')"));
					headerAttributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					headerAttributes.Add("class", this.SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
					headerAttributes.Add("title", Tooltip);

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(headerAttributes, this.FormDesignerPart.Model));
					{
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"),
									 LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, this.Label));
					}
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"),
					   SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
					{
						// Children are written inside the content section, which carries the open
						// content class.
						WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
					}
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
			}
			else
			{
				// With no children there is no header id, tooltip, onclick or content section;
				// only the base SectionTheme and LabelTheme are used.
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
				{
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"),
								 LabelTheme != null ? LabelTheme.ToString() : string.Empty, this.Label));
				}
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19917;
		}

		#endregion

		/// <summary>
		/// Appends three generated lines that hide the content control and apply the literal Close
		/// classes to content and header. It appends nothing when StartCollapsed is false.
		/// </summary>
		internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
		{
			if (this.StartCollapsed == true)
			{
				sb.AppendLine(String.Concat(GetControlNameFromId("LineSeparatorContent"), ".Visible = False"));
				sb.AppendLine(String.Concat(GetControlNameFromId("LineSeparatorContent"), ".Class = ThemeClass:Section_LineSeparatorContentClose"));
				sb.AppendLine(String.Concat(GetControlNameFromId("LineSeparatorHeader"), ".Class = ThemeClass:Section_LineSeparatorClose"));
			}
		}

		#region "Methods"

		/// <summary>
		/// Returns event code that toggles on the content control's Visible flag. When the content
		/// is visible, it hides it and sets the Close classes; otherwise it shows it and sets the
		/// Open classes. Fixed class names are used, not the theme properties. With no children it
		/// returns null.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			if (this.Children.Any())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(String.Concat("If ",GetControlNameFromId("LineSeparatorContent"),".Visible"));
				sb.AppendLine(String.Concat(GetControlNameFromId("LineSeparatorContent"), ".Visible = False"));
				sb.AppendLine(String.Concat(GetControlNameFromId("LineSeparatorContent"), ".Class = ThemeClass:Section_LineSeparatorContentClose"));
				sb.AppendLine(String.Concat(GetControlNameFromId("LineSeparatorHeader"), ".Class = ThemeClass:Section_LineSeparatorClose"));
				sb.AppendLine("Else");
				sb.AppendLine(String.Concat(GetControlNameFromId("LineSeparatorContent"), ".Visible = True"));
				sb.AppendLine(String.Concat(GetControlNameFromId("LineSeparatorContent"), ".Class = ThemeClass:Section_LineSeparatorContentOpen"));
				sb.AppendLine(String.Concat(GetControlNameFromId("LineSeparatorHeader"), ".Class = ThemeClass:Section_LineSeparatorOpen"));
				sb.AppendLine("EndIf");
				return sb.ToString();				
			}
			return null;
		}

		/// <summary>
		/// The title click event takes no parameters, so this returns null.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returns false for every method, so user-edited parameters are not kept.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion
	}
}

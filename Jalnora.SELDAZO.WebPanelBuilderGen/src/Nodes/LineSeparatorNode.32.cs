/*
 * Builds a form-designer node that emits a titled header section and, when the node has child
 * nodes, a collapsible content section around them. Theme class properties come in a base form
 * plus Open and Close variants, and GetDefaultValue derives each variant from its base by
 * appending a suffix. IsVisibleProperty shows those variants only when the node has children in a
 * non-responsive form. GetWebForm writes the classic markup, choosing open or closed classes from
 * StartCollapsed, while GetAbstractWebForm writes the responsive layout. GenerateTitleClickEvent
 * and AppendLineSeparatorInitializtionCode emit code that toggles the content control, using names
 * resolved from the ControlDef ids on the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// LineSeparator node.
	/// </summary>
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
	[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.HIDDEN_AS_TEMPLATE, "LineSeparatorTitle_{InternalName}", false)]
	[MethodDef("TitleClick", MethodType_Enum.INSERT, MethodVisibilityType_Enum.HIDDEN_GENERATED_METHOD, "LineSeparatorTitle_{InternalName}.Click", true)]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.HIDDEN_AS_TEMPLATE, "LineSeparatorHeader_{InternalName}", false)]
	[ControlDef("LineSeparatorContainer", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.HIDDEN_AS_TEMPLATE, "LineSeparatorContainer_{InternalName}", false)]
	[ControlDef("LineSeparatorContent", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.HIDDEN_AS_TEMPLATE, "LineSeparatorContent_{InternalName}", false)]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		/// <summary>
		/// Node Label
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		public string Label
		{
			// Stored in the node's property bag under "Label". When unset, GetDefaultValue builds
			// it from InternalName, and InternalCaption shows it in place of the base caption
			// whenever it is non-empty.
			get { return GetPropertyValue<string>("Label"); }
			set { SetPropertyValue("Label", value); }
		}

		/// <summary>
		/// Tooltip
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.DefaultValue("Maximize/Minimize")]
		public string Tooltip
		{
			// Written into the title attribute of the clickable header in GetWebForm.
			// IsVisibleProperty hides it in responsive forms, where GetAbstractWebForm does not
			// use it.
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		/// <summary>
		/// Start Collapsed
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[System.ComponentModel.DefaultValue(false)]
		public bool StartCollapsed
		{
			// Only matters when the node has children: GetWebForm then starts with the closed
			// classes, and AppendLineSeparatorInitializtionCode emits hide code. IsVisibleProperty
			// shows it only when Children is non-empty.
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		/// <summary>
		/// Responsive Properties
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes { get { return GetPropertyValue<Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); } set { SetPropertyValue("ResponsiveSizes", value); } }
		/// <summary>
		/// Label Class
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("TextBlock_LineSeparator")]
		[System.ComponentModel.Category("Theme")]
		[DescriptionAttribute("Label Class")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseClassType(BaseClassTypesEnum.TEXTBLOCK)]
		public ClassType LabelTheme
		{
			// Read through GetClassType rather than GetPropertyValue. It is the base name from
			// which GetDefaultValue derives LabelOpenTheme and LabelCloseTheme, and GetWebForm
			// uses it for the title when the node has no children.
			get { return (ClassType)GetClassType(this, "LabelTheme"); }
			set { SetPropertyValue("LabelTheme", value); }
		}
		/// <summary>
		/// Label Closed Class
		/// </summary>
		[NodePropertyDefinition, System.ComponentModel.Category("Theme")]
		[ReadOnly(true)]
		[DescriptionAttribute("Label Closed Class")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		public ClassType LabelCloseTheme
		{
			// Read-only and without a setter, so its value comes from the GetDefaultValue case
			// that appends "Close" to LabelTheme.
			get { return (ClassType)GetClassType(this, "LabelCloseTheme"); }
		}
		/// <summary>
		/// Label Open Class
		/// </summary>
		[NodePropertyDefinition, System.ComponentModel.Category("Theme")]
		[ReadOnly(true)]
		[DescriptionAttribute("Label Opoen Class")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		public ClassType LabelOpenTheme
		{

			// Read-only in the property grid; its default is LabelTheme's string form followed by
			// "Open". GetWebForm uses it for the title when the section starts expanded.
			get { return (ClassType)GetClassType(this, "LabelOpenTheme"); }
			set { SetPropertyValue("LabelOpenTheme", value); }
		}

		/// <summary>
		/// Section Class
		/// </summary>
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.COMPONENT)]
		[DefaultValue("Section_LineSeparator")]
		[System.ComponentModel.Category("Theme")]
		[DescriptionAttribute("Section Class")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionTheme
		{
			// Base class for the header section. With no children it is the only section class
			// GetWebForm uses; otherwise only its Open and Close variants are written.
			get { return (ClassType)GetClassType(this, "SectionTheme"); }
			set { SetPropertyValue("SectionTheme", value); }
		}
		/// <summary>
		/// Section Open Class
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[System.ComponentModel.Category("Theme")]
		[DescriptionAttribute("Section Open Class")]
		public ClassType SectionOpenTheme
		{
			// Default is SectionTheme's string form plus "Open". It is applied to the header when
			// expanded and passed as the first class argument of the generated onclick call.
			get { return (ClassType)GetClassType(this, "SectionOpenTheme"); }
			set { SetPropertyValue("SectionOpenTheme", value); }
		}

		/// <summary>
		/// Section Closed Class
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[System.ComponentModel.Category("Theme")]
		[DescriptionAttribute("Section Closed Class")]
		public ClassType SectionCloseTheme
		{
			// Default is SectionTheme's string form plus "Close". It is applied to the header when
			// StartCollapsed is set and passed as the second onclick argument.
			get { return (ClassType)GetClassType(this, "SectionCloseTheme"); }
			set { SetPropertyValue("SectionCloseTheme", value); }
		}
		/// <summary>
		/// Section Content Class
		/// </summary>
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.COMPONENT)]
		[DefaultValue("Section_LineSeparatorContent")]
		[System.ComponentModel.Category("Theme")]
		[DescriptionAttribute("Section Content Class")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionContentTheme
		{
			// Base class for the content section that wraps the children. Its Open and Close
			// variants derive from it by suffix.
			get { return (ClassType)GetClassType(this, "SectionContentTheme"); }
			set { SetPropertyValue("SectionContentTheme", value); }
		}
		/// <summary>
		/// Section Content Open Class
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[System.ComponentModel.Category("Theme")]
		[DescriptionAttribute("Section Content Open Class")]
		public ClassType SectionContentOpenTheme
		{
			// Default is SectionContentTheme's string form plus "Open". It is used on the content
			// section when expanded and is the third onclick argument.
			get { return (ClassType)GetClassType(this, "SectionContentOpenTheme"); }
			set { SetPropertyValue("SectionContentOpenTheme", value); }
		}
		/// <summary>
		/// Section Content Closed Class
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[System.ComponentModel.Category("Theme")]
		[DescriptionAttribute("Section Content Closed Class")]
		public ClassType SectionContentCloseTheme
		{
			// Default is SectionContentTheme's string form plus "Close". It is used on the content
			// section when collapsed and is the fourth onclick argument.
			get { return (ClassType)GetClassType(this, "SectionContentCloseTheme"); }
			set { SetPropertyValue("SectionContentCloseTheme", value); }
		}

		/// <summary>
		/// Determines if a property is visible or not.
		/// This function will be called once for each and every property in the Properties panel.
		/// </summary>
		/// <param name="propertyName">Name of the property</param>
		/// <param name="propertyBag">Provides access to the node's properties</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The generator kind is read from the form's root node on each call, so switching the
			// form to responsive changes which properties appear without touching this node.
			WebFormNode rootNode = (this.FormDesignerPart.RootElement as WebFormNode);
			bool isResponsive = rootNode.WebFormGenerator == WebFormGenerators_Enum.Responsive;

			switch (propertyName)
			{
				case "SectionOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionContentCloseTheme":
				case "LabelOpenTheme":
				case "LabelCloseTheme":
					// The Open and Close variants only take effect on a collapsible section, which
					// needs at least one child, and only the non-responsive markup in GetWebForm
					// writes them.
					return Children.Count > 0 && !isResponsive;

				case "SectionTheme":
				case "SectionContentTheme":
				case "LabelTheme":
				case "Tooltip":
					return !isResponsive;

				case "StartCollapsed":
					return Children.Count > 0;

				case "ResponsiveSizes":
					return isResponsive;
			}

			// Any property name without a case here raises an exception, so a new property that
			// uses a visible resolver needs a matching case.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}


		/// <summary>
		/// Gets the default value of a given property.
		/// </summary>
		/// <returns>true if the property has a value that should be shown in the UI, false otherwise.</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Starts as null, so the return value tells whether a default was produced;
			// ResponsiveSizes can yield false if the helper returns null.
			value = null;
			switch (propertyName)
			{
				//Section
				case "SectionOpenTheme":
					// The base class is formatted through its string form. For example, a
					// SectionTheme of Section_LineSeparator gives a new class named
					// Section_LineSeparatorOpen. The Close cases below work the same way with
					// "Close".
					value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;

				case "SectionCloseTheme":
					value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;

				//Section Content
				case "SectionContentOpenTheme":
					value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;

				case "SectionContentCloseTheme":
					value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;

				//Label
				case "LabelOpenTheme":
					value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;

				case "LabelCloseTheme":
					value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;

				//label
				case "Label":
					// Puts a space between each lowercase letter and the uppercase letter that
					// follows it. For example, InternalName "OrderDetails" gives "Order Details",
					// while runs of capitals such as "ABC" stay unchanged.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				//Responsive Sizes
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;

				default:
					// As in IsVisibleProperty, an unlisted property name throws rather than
					// returning false.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			// Every class-type case and the Label case always assign a non-null value here, so
			// only ResponsiveSizes can return false.
			return value != null;
		}

		/// <summary>
		/// Gets the rows and cells when editing properties of the node
		/// </summary>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string[][] GetRowsCells()
		{
			// Row and cell layout for the property editor is built entirely by the shared helper
			// from this node.
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Validate logic in the node, like required properties.
		/// </summary>
		/// <param name="output">list of messages</param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			// An empty separator is only an error in responsive forms. Non-responsive forms still
			// render it as a bare titled section, as GetWebForm shows.
			bool haschildren = Children.Count != 0;

			if (!haschildren)
			{
				WebFormNode rootNode = (this.FormDesignerPart.RootElement as WebFormNode);
				if (rootNode.WebFormGenerator == WebFormGenerators_Enum.Responsive)
				{
					// The error carries a FormDesignerPosition for this node, so the message
					// points to the separator in the designer.
					output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					// Returning false marks validation as failed, and the error has already been
					// added to output.
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the node types that can be added as children of this node.
		/// </summary>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// The filter check runs first, so a separator that is inside both a filters node and
			// an attributes node gets only the filter-safe child types.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes node, field-level child types are offered in addition to
				// the general layout types listed after this block.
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
				// Structured data type variables are offered only when the node sits inside such a
				// type.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These container types are offered in every context, including nesting another line
			// separator.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		#region IGetCommands Members

		/// <summary>
		/// Returns the commands for this node.
		/// </summary>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Inside an attributes or filters node the sequence is empty, so no add-grid or
			// add-attributes commands appear there.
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
		#endregion

		#region Overrides

		public override string InternalCaption
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// An empty or null Label falls back to the base caption, so the tree never shows a
				// blank caption.
				if (string.IsNullOrEmpty(this.Label))
				{
					return base.InternalCaption;
				}

				return this.Label;
			}
		}

		#endregion
		#region Codegen

		#region Get WebForm

		/// <summary>
		/// Returns a string representation of the object in the webform
		/// </summary>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
			// The root is read from the designer part, and the content control is registered as
			// non-deletable before the markup is built.
			WebFormNode rootNode = (this.FormDesignerPart.RootElement as WebFormNode);
			string generatedControl = GetControlNameFromId("LineSeparatorContent");
			rootNode.NonDeletableTables.Add(generatedControl);

			StringBuilder webForm = new StringBuilder();
			// The nesting is an outer container section with two items: the first holds the header
			// section and its title, the second holds the content. Each Begin call must be matched
			// by an End call in reverse order.
			webForm.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
			webForm.Append(WebLayoutHelper.BeginSectionItem());
			// The abstract layout always uses the fixed Open class names, whatever StartCollapsed
			// or the theme properties hold.
			webForm.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
			webForm.Append(WebLayoutHelper.BeginSectionItem());
			webForm.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
			webForm.Append(WebLayoutHelper.EndSectionItem());
			webForm.Append(WebLayoutHelper.EndSection());
			webForm.Append(WebLayoutHelper.EndSectionItem());
			webForm.Append(WebLayoutHelper.BeginSectionItem());
			// Appends the children's responsive layout into the same builder, wrapped in a content
			// section named after the LineSeparatorContent control and sized by ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(generatedControl, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref webForm, webFormPart);
			webForm.Append(WebLayoutHelper.EndSectionItem());
			webForm.Append(WebLayoutHelper.EndSection());
			return webForm.ToString();
		}

		/// <summary>
		/// Returns a string representation of the object in the webform
		/// </summary>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder webForm = new StringBuilder();
			// Only a node with children gets the clickable header and content section; a childless
			// node renders a plain titled section below.
			if (Children.Count > 0)
			{
				Dictionary<string, string> LayoutAttributes, ContentAttributes;

				// The collapsed branch differs from the expanded one only in the classes: the
				// header, title and content start with the Close variants instead of the Open
				// ones.
				if (this.StartCollapsed)
				{
					LayoutAttributes = new Dictionary<string, string>();
					LayoutAttributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					LayoutAttributes.Add("class", (this.SectionCloseTheme != null) ? this.SectionCloseTheme.ToString() : string.Empty);
					LayoutAttributes.Add("title", this.Tooltip);
					// Passes the four classes in a fixed order: section open, section close,
					// content open, content close. Each null theme is replaced by an empty string,
					// so the argument count stays the same.
					LayoutAttributes.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + ((this.SectionOpenTheme != null) ? this.SectionOpenTheme.ToString() : string.Empty) + "', '" + ((this.SectionCloseTheme != null) ? this.SectionCloseTheme.ToString() : string.Empty) + "', '" + ((this.SectionContentOpenTheme != null) ? this.SectionContentOpenTheme.ToString() : string.Empty) + "', '" + ((this.SectionContentCloseTheme != null) ? this.SectionContentCloseTheme.ToString() : string.Empty) + "')");

					webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(LayoutAttributes, this.FormDesignerPart.Model));
					webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), (this.LabelCloseTheme != null) ? this.LabelCloseTheme.ToString() : string.Empty, this.Label));
					webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					// The content section takes the LineSeparatorContent control name, which the
					// generated event code later hides or shows.
					webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), (this.SectionContentCloseTheme != null) ? this.SectionContentCloseTheme.ToString() : string.Empty));

					// The children's markup is appended inside the open content section, before it
					// is closed.
					WebFormHelper.GenerateAttributesInFormSection(this, ref webForm, webFormPart);

					webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
				else
				{
					ContentAttributes = new Dictionary<string, string>();
					ContentAttributes.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + ((this.SectionOpenTheme != null) ? this.SectionOpenTheme.ToString() : string.Empty) + "', '" + ((this.SectionCloseTheme != null) ? this.SectionCloseTheme.ToString() : string.Empty) + "', '" + ((this.SectionContentOpenTheme != null) ? this.SectionContentOpenTheme.ToString() : string.Empty) + "', '" + ((this.SectionContentCloseTheme != null) ? this.SectionContentCloseTheme.ToString() : string.Empty) + "')");
					ContentAttributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					// When starting expanded, the header carries the Open section class, and the
					// onclick call is identical to the collapsed branch.
					ContentAttributes.Add("class", (this.SectionOpenTheme != null) ? this.SectionOpenTheme.ToString() : string.Empty);
					ContentAttributes.Add("title", this.Tooltip);

					webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(ContentAttributes, this.FormDesignerPart.Model));
					webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), (this.LabelOpenTheme != null) ? this.LabelOpenTheme.ToString() : string.Empty, this.Label));
					webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), (this.SectionContentOpenTheme != null) ? this.SectionContentOpenTheme.ToString() : string.Empty));

					WebFormHelper.GenerateAttributesInFormSection(this, ref webForm, webFormPart);

					webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
			}
			else
			{
				// Without children, the node renders only its base section and label classes, with
				// no id, tooltip or click handler.
				webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((this.SectionTheme != null) ? this.SectionTheme.ToString() : string.Empty));
				webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), (this.LabelTheme != null) ? this.LabelTheme.ToString() : string.Empty, this.Label));
				webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}

			return webForm.ToString();
		}

		#endregion

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// Fixed help page identifier for this node type; it does not depend on node state.
			return 19917;
		}

		internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
		{
			// Emits nothing unless StartCollapsed is set. When it is set, it writes the same three
			// statements as the collapse branch of the title click event, so the runtime state
			// starts closed.
			if (this.StartCollapsed)
			{
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				// The fixed Close class names are used here, not the node's theme properties.
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
				sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
			}
		}

		#region IMethodsGenerator Members

		[BaseDesignerNodeMethodImplementer("TitleClick")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateTitleClickEvent()
		{
			// With no children there is nothing to toggle, so null is returned.
			if (this.Children.Any())
			{
				StringBuilder sb = new StringBuilder();
				// The content control's Visible flag decides the direction. If it is visible, the
				// content is hidden and the Close classes are applied; otherwise it is shown and
				// the Open classes are restored.
				sb.AppendLine("If " + GetControlNameFromId("LineSeparatorContent") + ".Visible");
				// miniaturizamos
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
				sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
				// The else branch mirrors the collapse branch with the fixed Open class names.
				sb.AppendLine("Else");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentOpen");
				sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorOpen");
				sb.AppendLine("EndIf");
				return sb.ToString();
			}
			// Null is the result both for a childless node and whenever no click code is
			// generated.
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No parameter text is produced for any method definition this node declares.
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			// Returns false for every method definition.
			return false;
		}
		#endregion
		#endregion

	}
}

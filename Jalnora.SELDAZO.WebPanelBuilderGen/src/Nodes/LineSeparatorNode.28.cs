/*
 * Defines a web panel designer node that renders a titled separator and, when it has children,
 * turns it into a collapsible header-and-content block. Its settings live in the node's property
 * bag, and IsVisibleProperty and GetDefaultValue act as the resolvers that the property attributes
 * name. The root WebFormNode's generator decides which settings apply: BasedOnGxThemes uses
 * ResponsiveSizes and the abstract layout in GetAbstractWebForm, while the other generators use
 * the theme classes in GetWebForm. The collapse behaviour is split between the initial markup, the
 * start-up code from AppendLineSeparatorInitializtionCode and the toggle code from
 * GenerateTitleClickEvent, which all use the same control names and Open/Close class pairs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Framework.Commands;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Common.Services.IO.Packaging;

using Jalnora.Core.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Patterns;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebGxml;
using Jalnora.Genexus.Common.Parts.WebGxml.HTML;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Managers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDM.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Services;

using Jalnora.SELDAZO.Common.CodeParseHelper;

using LanviRa.Resources;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Common.Helpers.Lists;
using System.Collections;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids passed to GetControlNameFromId below match the first argument of these ControlDef
	/// entries, and each name pattern includes {InternalName}. The MethodDef binds TitleClick to
	/// the title text block's Click event, and GenerateTitleClickEvent supplies its body through
	/// the matching implementer attribute.
	/// </summary>
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons),
					InternalNameVisible = true,
					InternalNameDescription = "ControlName",
					CaptionProperties = "Label")]
    [ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Protected, "LineSeparatorTitle_{InternalName}", false)]
    [ControlDef("LineSeparatorContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Protected, "LineSeparatorContainer_{InternalName}", false)]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Protected, "LineSeparatorHeader_{InternalName}", false)]
	[ControlDef("LineSeparatorContent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Protected, "LineSeparatorContent_{InternalName}", false)]
	[MethodDef("TitleClick", MethodType_Enum.Ignored, MethodVisibilityType_Enum.Protected, "LineSeparatorTitle_{InternalName}.Click", true)]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Designer Properties

		/// <summary>
		/// With no stored value, the title comes from the "Label" case of GetDefaultValue, which
		/// splits InternalName into words. InternalCaption falls back to the base caption when this
		/// is empty.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Label
		{
			get
			{
				return GetPropertyValue<string>("Label");
			}
			set
			{
				this.SetPropertyValue("Label", value);
			}
		}

        /// <summary>
        /// Becomes the header's title attribute in GetWebForm, and IsVisibleProperty hides it under
        /// the BasedOnGxThemes generator.
        /// </summary>
        [NodePropertyDefinition]
		[DefaultValue("Maximize/Minimize")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Tooltip
		{
			get
			{
				return GetPropertyValue<string>("Tooltip");
			}
			set
			{
				this.SetPropertyValue("Tooltip", value);
			}
		}
		/// <summary>
		/// Only shown when the node has children, because a childless separator renders as a plain
		/// section with nothing to collapse. GetWebForm, AppendLineSeparatorInitializtionCode and
		/// the initial classes all depend on it.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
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
		/// Only shown under BasedOnGxThemes, where GetAbstractWebForm passes it to the responsive
		/// layout of the content section. The default is computed by WebFormHelper for this node.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		#region Theme Properties

		/// <summary>
		/// Base class for the title text block. LabelOpenTheme and LabelCloseTheme default to this
		/// name plus "Open" or "Close", so the default TextBlock_LineSeparator yields
		/// TextBlock_LineSeparatorOpen and TextBlock_LineSeparatorClose.
		/// </summary>
		[Category("Theme")]
		[NodePropertyDefinition]
		[DefaultValue("TextBlock_LineSeparator")]
		[Description("Label Class")]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType LabelTheme
		{
			get
			{
				return GetClassType(this, "LabelTheme");
			}
			set
			{
				SetPropertyValue("LabelTheme", value);
			}
		}
		/// <summary>
		/// Has only a getter, so its value comes from the default resolver: LabelTheme's name with
		/// "Close" appended.
		/// </summary>
		[Category("Theme")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[Description("Label Closed Class")]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType LabelCloseTheme
		{
			get
			{
				return GetClassType(this, "LabelCloseTheme");
			}
		}
		[Category("Theme")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[Description("Label Opoen Class")]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType LabelOpenTheme
		{
			get
			{
				return GetClassType(this, "LabelOpenTheme");
			}
			set
			{
				SetPropertyValue("LabelOpenTheme", value);
			}
		}


		/// <summary>
		/// Used as the section class only when the node has no children. The header uses the
		/// derived SectionOpenTheme and SectionCloseTheme instead.
		/// </summary>
		[Category("Theme")]
		[NodePropertyDefinition]
		[DefaultValue("Section_LineSeparator")]
		[Description("Section Class")]
		[BaseClassType(BaseClassTypesEnum.Section)]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionTheme
		{
			get
			{
				return GetClassType(this, "SectionTheme");
			}
			set
			{
				SetPropertyValue("SectionTheme", value);
			}
		}
		[Category("Theme")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[Description("Section Open Class")]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionOpenTheme
		{
			get
			{
				return GetClassType(this, "SectionOpenTheme");
			}
			set
			{
				SetPropertyValue("SectionOpenTheme", value);
			}
		}
		[Category("Theme")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[Description("Section Closed Class")]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionCloseTheme
		{
			get
			{
				return GetClassType(this, "SectionCloseTheme");
			}
			set
			{
				SetPropertyValue("SectionCloseTheme", value);
			}
		}

		/// <summary>
		/// Base class for the content section of a collapsible separator. Its Open and Close
		/// variants are passed to the client-side toggle and chosen by StartCollapsed.
		/// </summary>
		[Category("Theme")]
		[NodePropertyDefinition]
		[DefaultValue("Section_LineSeparatorContent")]
		[Description("Section Content Class")]
		[BaseClassType(BaseClassTypesEnum.Section)]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionContentTheme
		{
			get
			{
				return GetClassType(this, "SectionContentTheme");
			}
			set
			{
				SetPropertyValue("SectionContentTheme", value);
			}
		}
		[Category("Theme")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[Description("Section Content Open Class")]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionContentOpenTheme
		{
			get
			{
				return GetClassType(this, "SectionContentOpenTheme");
			}
			set
			{
				SetPropertyValue("SectionContentOpenTheme", value);
			}
		}
		[Category("Theme")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[Description("Section Content Closed Class")]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionContentCloseTheme
		{
			get
			{
				return GetClassType(this, "SectionContentCloseTheme");
			}
			set
			{
				SetPropertyValue("SectionContentCloseTheme", value);
			}
		}
		#endregion


		#endregion
		#region IPropertySource Members

		/// <summary>
		/// Both the theme properties and the Open/Close variants are hidden under BasedOnGxThemes,
		/// because that generator takes the abstract layout path with fixed class names. The
		/// variants also need children, since only the collapsible form uses them. Any unlisted
		/// property name throws, so every property that names a visible resolver needs a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool basedOnGxThemes = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BasedOnGxThemes;
			switch (propertyName)
			{
				case "ResponsiveSizes":
					return basedOnGxThemes;
				case "StartCollapsed":
					return this.Children.Count > 0;
				case "SectionOpenTheme":
				case "SectionContentOpenTheme":
				case "LabelCloseTheme":
				case "LabelOpenTheme":
				case "SectionContentCloseTheme":
				case "SectionCloseTheme":
					return this.Children.Count > 0 && !basedOnGxThemes;
				case "SectionTheme":
				case "LabelTheme":
				case "SectionContentTheme":
				case "Tooltip":
					return !basedOnGxThemes;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Fills value for the named property and returns true only when it is non-null. The
		/// derived theme cases read their base theme from the same property bag, so they follow the
		/// current base class rather than a stored value. Unknown names throw.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
                case "Label":
                    // Inserts a space at each lowercase-to-uppercase boundary. "CustomerName"
                    // becomes "Customer Name" and "myHTTPCall" becomes "my HTTPCall", because runs
                    // of capitals are left joined.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2"); ;
					break;
				case "SectionOpenTheme":
					// Appends a suffix to the base theme's string form. The default
					// Section_LineSeparator gives Section_LineSeparatorOpen.
					value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "SectionCloseTheme":
					value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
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
				case "LabelOpenTheme":
					value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "LabelCloseTheme":
					value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return value != null;
		}

		#endregion

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Validaciones a nivel de datos
		/// </summary>
		/// <param name="output">The output.</param>
		/// <returns></returns>
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Under BasedOnGxThemes, a separator without children is reported as an error with its
			// name and label and fails validation. Other generators accept it and render it as a
			// plain titled section.
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BasedOnGxThemes && this.Children.Count == 0)
			{
				output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Three tiers of child types. Inside a filters section, only the four filter controls are
		/// allowed. Inside an attributes section, the field controls are added before the general
		/// list. Elsewhere, the general list is used and SDT variables are added only within an
		/// SDT. The container types at the end are allowed in every case, so separators can nest in
		/// each other and in groups, columns and tabs.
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

				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}

			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
		#region ICommands Members

		/// <summary>
		/// The grid, attribute, SDT and multiple-selection commands are offered only outside
		/// attributes and filters sections. Otherwise the sequence is empty.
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

			yield break;
		}

		#endregion

		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.Label))
				{
					return base.InternalCaption;
				}

				return this.Label;
			}
		}
	
        /// <summary>
        /// Builds the responsive layout used by BasedOnGxThemes: an outer container with one item
        /// holding a header section around the title, and a second item holding the content. The
        /// class names are fixed Open names, not the theme properties. The Close names appear only
        /// in the code emitted by AppendLineSeparatorInitializtionCode and GenerateTitleClickEvent.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebFormNode webFormNodeLocal = this.FormDesignerPart.RootElement as WebFormNode;
            string controlName = (string)GetControlNameFromId("LineSeparatorContent");
            // Adds the content section's control name to the root form's NonDeletableTables before
            // the markup is built.
            webFormNodeLocal.NonDeletableTables.Add(controlName);

            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", this.Label));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.BeginSectionItem());
            // Appends the children's responsive markup, sized by ResponsiveSizes, into the same
            // builder that is passed by reference.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref sb, webFormPart);
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            return sb.ToString();
        }

		/// <summary>
		/// With children, writes a clickable header section and a sibling content section. The
		/// header's onclick passes the four section classes to ChangeDivClassAndColapseDiv, and any
		/// null theme becomes ''. StartCollapsed picks the Close or Open class for the header,
		/// label and content. Without children, writes one section using SectionTheme around the
		/// title text block.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
            var sb = new StringBuilder();
            if (this.Children.Count > 0)
            {
			    Dictionary<string, string> dictionary2;
			    // The two attribute sets differ only in the header class: the Close class when
			    // collapsed and the Open class otherwise. Their key order also differs.
			    if (this.StartCollapsed)
                dictionary2 = new Dictionary<string, string>() {
			    {"id", (string) GetControlNameFromId("LineSeparatorHeader")},
			    {"class", (SectionCloseTheme != null ?SectionCloseTheme.ToString():string.Empty)},
			    {"title", Tooltip},
			    { "onclick", "ChangeDivClassAndColapseDiv(event, '"+(SectionOpenTheme != null ?SectionOpenTheme.ToString() : string.Empty)+"', '"+ (SectionCloseTheme != null ?SectionCloseTheme.ToString():string.Empty)+"', '"+(SectionContentOpenTheme != null ?SectionContentOpenTheme.ToString():string.Empty)+"', '"+(SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString():string.Empty) +"')"}
			    };
			    else
                dictionary2 = new Dictionary<string, string>() {
			    { "onclick", "ChangeDivClassAndColapseDiv(event, '" +(SectionOpenTheme != null ?SectionOpenTheme.ToString():string.Empty)+"', '"+ (SectionCloseTheme != null ?SectionCloseTheme.ToString():string.Empty)+"', '"+(SectionContentOpenTheme != null ?SectionContentOpenTheme.ToString():string.Empty)+"', '"+(SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString():string.Empty) +"')"},
			    {"id", (string) GetControlNameFromId("LineSeparatorHeader")},
			    {"class", (SectionOpenTheme != null ?SectionOpenTheme.ToString():string.Empty)},
			    {"title", Tooltip}
			    };
			    // The header section is ended right after the title, so the content section below
			    // is its sibling and not nested in it.
			    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(dictionary2, this.FormDesignerPart.Model));
			    if (this.StartCollapsed)
			    {
				    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, this.Label));
			    }
			    else
			    {
				    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, this.Label));
			    }
			    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), this.StartCollapsed ? (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) :(SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty)));
			    // The child controls are rendered inside the content section, which is the part
			    // hidden and shown by the toggle.
			    WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            else
            {
                // A childless separator has no header id, onclick handler or content section, just
                // the section class and the label.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.SectionTheme != null ? this.SectionTheme.ToString() : string.Empty));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelTheme!=null?this.LabelTheme.ToString():string.Empty, this.Label));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
			return sb.ToString();
		}
		public override int GetHelpPageId()
		{
			return 19917;
		}

		/// <summary>
		/// Emits start-up code only when StartCollapsed is set. The code hides the content section
		/// and applies the Close classes, matching the collapse branch of GenerateTitleClickEvent.
		/// It uses fixed theme class names, not the node's theme properties.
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

		#region Event Hanlders
		/// <summary>
		/// Toggles the content section. If it is visible, it is hidden and the content and header
		/// get the Close classes. Otherwise, it is shown again with the Open classes. Returns null
		/// when there are no children.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			if (this.Children.Any())//el Evento Click se genera solo si tiene un campo adentro
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("If " + this.GetControlNameFromId("LineSeparatorContent") + ".Visible");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
				sb.AppendLine("Else");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentOpen");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorOpen");
				sb.AppendLine("EndIf");
				return sb.ToString();
			}
			else
			{
				return null;
			}
		}
		/// <summary>
		/// Returns null for every method, so no parameter list is supplied for TitleClick.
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
		#endregion
	}
}

/*
 * Defines the designer node for a titled, collapsible separator in a web panel form, built on a
 * property bag read through GetPropertyValue/GetClassType and written through SetPropertyValue.
 * IsVisibleProperty and GetDefaultValue resolve the properties that carry resolver attributes.
 * Both depend on the child count and on whether the root WebFormNode uses
 * WebFormGenerators_Enum.GeneXus17_v1, which swaps the theme-class properties for ResponsiveSizes.
 * GetAbstractWebForm emits the responsive layout and GetWebForm the class-based markup, with a
 * client-side onclick toggle. AppendLineSeparatorInitializtionCode and GenerateTitleClickEvent
 * emit event code that shows or hides the same content control at run time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.XPathHelpers;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Helpers;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control ids declared here ("LineSeparatorHeader", "LineSeparatorContent" and the rest)
	/// are the ids passed to GetControlNameFromId throughout the class. Each name pattern embeds
	/// {InternalName}, so two separators on one form get distinct control names.
	/// </summary>
	[NodeDefinition("LineSeparator", false,
	"LineSeparator",
	InternalNameVisible = true,
	InternalNameDescription = "ControlName",
	CaptionProperties = "Label")]

	[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Normal, 
	ControlVisibilityType_Enum.Generate, "LineSeparatorTitle_{InternalName}", false)]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.Normal,
	ControlVisibilityType_Enum.Generate, "LineSeparatorHeader_{InternalName}", false)]
	[MethodDef("TitleClick", MethodType_Enum.Overrideable,
	MethodVisibilityType_Enum.Generate, "LineSeparatorTitle_{InternalName}.Click", true)]
	[ControlDef("LineSeparatorContainer", ControlType_Enum.Normal,
	ControlVisibilityType_Enum.Generate, "LineSeparatorContainer_{InternalName}", false)]
	[ControlDef("LineSeparatorContent", ControlType_Enum.Normal,
	ControlVisibilityType_Enum.Generate, "LineSeparatorContent_{InternalName}", false)]

	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IAbstractWebFormGenerator , IGetRowsCells
	{
		/// <summary>
		/// The default comes from the "Label" case of GetDefaultValue, which splits the
		/// InternalName into words. The result is the title text in every generated form and in
		/// InternalCaption.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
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
		/// Visible only when the generator is not GeneXus17_v1. It is written as the header's title
		/// attribute by GetWebForm whenever the node has children.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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
		/// Visible only when the node has children. It selects the collapsed branch of GetWebForm
		/// and makes AppendLineSeparatorInitializtionCode emit hide statements.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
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


		#region Responsive Sizes
		/// <summary>
		/// Visible only under GeneXus17_v1, and read only by GetAbstractWebForm when laying out the
		/// content section. Its default comes from
		/// WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection.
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


		#endregion
		#region Theme Props
		/// <summary>
		/// Base text-block class. GetWebForm uses it as is only when there are no children, and the
		/// Open/Close label classes default to this name with a suffix.
		/// </summary>
		[Description("Label Class")]
		[NodePropertyDefinition]
		[Category("Theme")]
		[DefaultValue("TextBlock_LineSeparator")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		public ClassType LabelTheme
		{
			get
			{
				return (ClassType)GetClassType(this, "LabelTheme");
			}
			set
			{
				SetPropertyValue("LabelTheme", value);
			}
		}

		/// <summary>
		/// Has no setter, so its value always comes from the property bag, defaulting to LabelTheme
		/// plus "Close".
		/// </summary>
		[Category("Theme")]
		[Description("Label Closed Class")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		public ClassType LabelCloseTheme
		{
			get
			{
				return (ClassType)GetClassType(this, "LabelCloseTheme");
			}
		}

		/// <summary>
		/// Defaults to LabelTheme plus "Open"; for example "TextBlock_LineSeparator" becomes
		/// "TextBlock_LineSeparatorOpen".
		/// </summary>
		[Category("Theme")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		[Description("Label Opoen Class")]
		public ClassType LabelOpenTheme
		{
			get
			{
				return (ClassType)GetClassType(this, "LabelOpenTheme");
			}
			set
			{
				SetPropertyValue("LabelOpenTheme", value);
			}
		}

		/// <summary>
		/// Header section class used by GetWebForm when the node has no children; also the base for
		/// SectionOpenTheme and SectionCloseTheme.
		/// </summary>
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.StyleClass)]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("Section_LineSeparator")]
		[Category("Theme")]
		[Description("Section Class")]
		public ClassType SectionTheme
		{
			get
			{
				return (ClassType)GetClassType(this, "SectionTheme");
			}
			set
			{
				SetPropertyValue("SectionTheme", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[ReadOnly(true)]
		[Description("Section Open Class")]
		[Category("Theme")]
		public ClassType SectionOpenTheme
		{
			get
			{
				return (ClassType)GetClassType(this, "SectionOpenTheme");
			}
			set
			{
				SetPropertyValue("SectionOpenTheme", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[ReadOnly(true)]
		[Description("Section Closed Class")]
		[Category("Theme")]
		public ClassType SectionCloseTheme
		{
			get
			{
				return (ClassType)GetClassType(this, "SectionCloseTheme");
			}
			set
			{
				SetPropertyValue("SectionCloseTheme", value);
			}
		}

		/// <summary>
		/// Base class for the content section, from which SectionContentOpenTheme and
		/// SectionContentCloseTheme derive their defaults.
		/// </summary>
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.StyleClass)]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("Section_LineSeparatorContent")]
		[Category("Theme")]
		[Description("Section Content Class")]
		public ClassType SectionContentTheme
		{
			get
			{
				return (ClassType)GetClassType(this, "SectionContentTheme");
			}
			set
			{
				SetPropertyValue("SectionContentTheme", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[ReadOnly(true)]
		[Description("Section Content Open Class")]
		[Category("Theme")]
		public ClassType SectionContentOpenTheme
		{
			get
			{
				return (ClassType)GetClassType(this, "SectionContentOpenTheme");
			}
			set
			{
				SetPropertyValue("SectionContentOpenTheme", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[ReadOnly(true)]
		[Description("Section Content Closed Class")]
		[Category("Theme")]
		public ClassType SectionContentCloseTheme
		{
			get
			{
				return (ClassType)GetClassType(this, "SectionContentCloseTheme");
			}
			set
			{
				SetPropertyValue("SectionContentCloseTheme", value);
			}
		}
		#endregion

		/// <summary>
		/// The generator check reads the root element of the form part, so the answer can change
		/// when the whole form switches generator, not only this node. Any property name not listed
		/// throws rather than defaulting to visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool isGeneXus17Generator = (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus17_v1;
			switch (propertyName)
            {
                case "ResponsiveSizes":
                    // Responsive sizing applies only to the GeneXus17_v1 generator; the
                    // class-based theme properties below apply only to the others.
                    return isGeneXus17Generator;
				case "LabelTheme":
				case "SectionTheme":
				case "SectionContentTheme":
				case "Tooltip":
					return !isGeneXus17Generator;
				case "LabelOpenTheme":
				case "LabelCloseTheme":
				case "SectionOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionContentCloseTheme":
					// Open/Close classes only matter when there is content to collapse, which
					// requires at least one child.
					return Children.Count > 0 && !isGeneXus17Generator;
				case "StartCollapsed":
					return Children.Count > 0;
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented,
                                                propertyName, Path));
		}
		
		#region INodeGetDefaultValue Members

		/// <summary>
		/// Each derived class name is built by formatting the base ClassType with a suffix and
		/// wrapping it in a new ClassType on the same KBModel. Unknown property names throw. The
		/// return value reports whether a non-null default was produced.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, 
																				out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "LabelOpenTheme":
					value = new ClassType(Model as KBModel, string.Format("{0}Open", 
						properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;

				case "LabelCloseTheme":
					value = new ClassType(Model as KBModel, string.Format("{0}Close",
						properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;

				case "Label":
					// Inserts a space between a lowercase letter and the uppercase letter after
					// it: "CustomerAddressData" becomes "Customer Address Data", while "ABCDef"
					// stays unchanged because it never has lowercase followed by uppercase.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"),
										  "([a-z])([A-Z])", "$1 $2");
					break;

				case "SectionOpenTheme":
					value = new ClassType(Model as KBModel, string.Format("{0}Open",
						properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;

				case "SectionCloseTheme":
					value = new ClassType(Model as KBModel, string.Format("{0}Close",
						properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;

				case "SectionContentOpenTheme":
					value = new ClassType(Model as KBModel, string.Format("{0}Open",
						properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;

				case "SectionContentCloseTheme":
					value = new ClassType(Model as KBModel, string.Format("{0}Close",
						properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;

				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented,
						propertyName, Path));
			}
			return value != null;
		}

		#endregion

		/// <summary>
		/// Delegates entirely to WebFormHelper.GetRowsCells with this node.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// An empty separator is an error only under GeneXus17_v1. Under other generators
		/// GetWebForm still renders the title alone, so validation passes.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (Children.Count == 0) {
				if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus17_v1) {
					output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren,
					InternalName, Label), MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The filters check runs first, so a separator nested under both a FiltersNode and an
		/// AttributesNode gets the filter list. The container types after the if/else are offered
		/// in every case, which lets separators, groups, columns and tabs nest inside one another.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Field-level nodes are allowed only inside an attributes section. They are added
				// to, not substituted for, the general list that follows.
				if (IsInsideParentType<AttributesNode>())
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
				if (SDTHandlingHelper.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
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
		/// Builds a container section with two items: a header section holding the title text
		/// block, then the content item whose children are laid out by
		/// GenerateResponsiveAttributesInFormSection using ResponsiveSizes. The classes are fixed
		/// Open names, whatever the theme properties or StartCollapsed hold.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			WebFormNode webFormNode;
			webFormNode = (WebFormNode)FormDesignerPart.RootElement;
			string lineSeparatorContentControl = GetControlNameFromId("LineSeparatorContent");
			// Registers the content control on the root node before any markup is written, so it
			// is already listed when the layout is produced.
			webFormNode.NonDeletableTables.Add(lineSeparatorContentControl);

			sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"),
			"TextBlock_LineSeparatorOpen", Label));
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.BeginSectionItem());
			// Appends the children's responsive layout directly to sb by reference, so the
			// surrounding Begin/End calls must stay balanced around it.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(lineSeparatorContentControl,
					"Section_LineSeparatorContentOpen",
					ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());

			return sb.ToString();
		}

		/// <summary>
		/// With children, the header gets an onclick that calls ChangeDivClassAndColapseDiv with
		/// four classes in a fixed order: section open, section close, content open, content close.
		/// Any null theme becomes an empty string. StartCollapsed only decides which of each pair
		/// is applied first. Without children, only a plain section with SectionTheme and the
		/// LabelTheme title is written.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			Dictionary<string, string> d;

			sb = new StringBuilder();
			if (Children.Count > 0)
			{
				// The collapsed branch starts the header and content with the Close classes; the
				// other branch uses the Open classes.
				if (StartCollapsed)
				{
					d = new Dictionary<string, string>();
					d.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					d.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
					d.Add("title", Tooltip);
					d.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" +
						(SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" +  (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" +
						(SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(d, (KBModel)((KBObjectPart)FormDesignerPart).Model));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"),
					LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty, Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"),
						SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
				}
				else
				{
					d = new Dictionary<string, string>();
					d.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" +
						(SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" +
						(SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" +
						(SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
					d.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					d.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
					d.Add("title", Tooltip);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(d, (KBModel)((KBObjectPart)FormDesignerPart).Model));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"),
					LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty, Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"),
						SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
				}
				// Children are rendered inside the content section left open by the branch above,
				// which the next line closes.
				WebFormHelper.GenerateAttributesInFormSection(this, sb, webFormPart);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				return sb.ToString();
			}
			// Childless separator: no onclick, tooltip or content section, just the title in the
			// base classes.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"),
			LabelTheme != null ? LabelTheme.ToString() : string.Empty, Label));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19917;
		}

		/// <summary>
		/// Emits statements that hide the content control and apply the fixed Close style classes,
		/// matching the Open names used by GetAbstractWebForm. When StartCollapsed is false nothing
		/// is appended. It does not check the child count.
		/// </summary>
		internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
		{
			if (StartCollapsed == true)
			{
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
				sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
			}
		}

		/// <summary>
		/// Supplies the body for the TitleClick method declared on the class. For a content control
		/// named C and header H, it emits an If on C.Visible that hides C and applies the Close
		/// classes, else shows C and applies the Open classes. It returns null when there are no
		/// children, since there is nothing to toggle.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			if (Children.Any())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("If " + GetControlNameFromId("LineSeparatorContent") + ".Visible");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
				sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
				sb.AppendLine("Else");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentOpen");
				sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorOpen");
				sb.AppendLine("EndIf");
				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// TitleClick takes no parameters, so no parameter list is supplied.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returning false means parameters the user may have written for generated methods are not
		/// kept.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
	}
}

/*
 * Models a titled line separator in a web panel designer: a header holding a title textblock, and
 * optionally a content section that holds the node's children. Properties live in the node's
 * property bag. GetDefaultValue fills the label and the read-only open and close theme classes,
 * and IsVisibleProperty shows each property based on whether the root form uses the abstract
 * generator and whether the node has children. GetAbstractWebForm and GetWebForm write the markup
 * for the two generators. GenerateTitleClickEvent and AppendLineSeparatorInitializtionCode emit
 * event code text that shows or hides the content control and switches its theme classes at run
 * time.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using LanviRa.Resources;
using Jalnora.Genexus.Common.Objects.Commands;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Help;
using Jalnora.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.CustomTypes;
using System.Text.RegularExpressions;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Four controls are declared, each named from a pattern on InternalName. The TitleClick event
	/// targets "LineSeparatorTitle_{InternalName}.Click", which matches the title textblock's name
	/// pattern, so renaming one pattern without the other detaches the event from the textblock.
	/// </summary>
	[ControlDef("LineSeparatorContainer", ControlType_Enum.Panel, ControlVisibilityType_Enum.InTopContainer, "LineSeparatorContainer_{InternalName}", false)]
	[ControlDef("LineSeparatorContent", ControlType_Enum.Panel, ControlVisibilityType_Enum.InTopContainer, "LineSeparatorContent_{InternalName}", false)]
	[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Panel, ControlVisibilityType_Enum.InTopContainer, "LineSeparatorTitle_{InternalName}", false)]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.Panel, ControlVisibilityType_Enum.InTopContainer, "LineSeparatorHeader_{InternalName}", false)]
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
	[MethodDef("TitleClick", MethodType_Enum.RootEvent, MethodVisibilityType_Enum.InWebPanelOnly, "LineSeparatorTitle_{InternalName}.Click", true)]	
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Properties

		/// <summary>
		/// The default is resolved through GetDefaultValue, which derives it from InternalName.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition]
		[Description("Title")]
		public string Label
		{
			get { return GetPropertyValue<string>("Label"); }
			set { this.SetPropertyValue("Label", value); }
		}

		/// <summary>
		/// Shown only outside the abstract layout, where GetWebForm writes it as the header's title
		/// attribute.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue("Maximize/Minimize")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { this.SetPropertyValue("Tooltip", value); }
		}

		/// <summary>
		/// Shown only when the node has children. It selects the collapsed branch of GetWebForm and
		/// triggers the collapse lines in AppendLineSeparatorInitializtionCode.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { this.SetPropertyValue("StartCollapsed", value); }
		}

		/// <summary>
		/// Shown only in the abstract layout, where GetAbstractWebForm passes it on to size the
		/// content section. The default comes from WebFormHelper through GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}		

		/// <summary>
		/// The base label class. The Open and Close variants below take their defaults from it.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("TextBlock_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.TextBlock_Content)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]		
		[Description("Label Class")]
		public ClassType LabelTheme
		{
			get { return (ClassType)GetClassType(this, "LabelTheme"); }
			set { this.SetPropertyValue("LabelTheme", value); }
		}

		/// <summary>
		/// The default is LabelTheme's string form with "Open" appended. If LabelTheme renders as
		/// TextBlock_LineSeparator, this becomes TextBlock_LineSeparatorOpen.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Theme")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Label Opoen Class")]
		[ReadOnly(true)]
		public ClassType LabelOpenTheme
		{
			get { return (ClassType)GetClassType(this, "LabelOpenTheme"); }
			set { this.SetPropertyValue("LabelOpenTheme", value); }
		}	

		/// <summary>
		/// There is no setter, so the value comes only from the property bag, either stored there
		/// or resolved by GetDefaultValue as LabelTheme plus "Close".
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]		
		[Description("Label Closed Class")]
		[ReadOnly(true)]
		[NodePropertyDefinition]
		public ClassType LabelCloseTheme
		{
			get { return (ClassType)GetClassType(this, "LabelCloseTheme"); }
		}

		/// <summary>
		/// The base section class. It is used alone when the node has no children, and it seeds
		/// SectionOpenTheme and SectionCloseTheme.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Section_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.Generic_Content)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Class")]
		public ClassType SectionTheme
		{
			get { return (ClassType)GetClassType(this, "SectionTheme"); }
			set { this.SetPropertyValue("SectionTheme", value); }
		}

		[Category("Theme")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Open Class")]
		[ReadOnly(true)]
		[NodePropertyDefinition]
		public ClassType SectionOpenTheme
		{
			get { return (ClassType)GetClassType(this, "SectionOpenTheme"); }
			set { this.SetPropertyValue("SectionOpenTheme", value); }
		}

		
		[Category("Theme")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Closed Class")]
		[ReadOnly(true)]
		[NodePropertyDefinition]
		public ClassType SectionCloseTheme
		{
			get { return (ClassType)GetClassType(this, "SectionCloseTheme"); }
			set { this.SetPropertyValue("SectionCloseTheme", value); }
		}

		/// <summary>
		/// Class of the content section that wraps the children. It seeds the content Open and
		/// Close variants.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Section_LineSeparatorContent")]
		[BaseClassType(BaseClassTypesEnum.Generic_Content)]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		[Description("Section Content Class")]
		public ClassType SectionContentTheme
		{
			get { return (ClassType)GetClassType(this, "SectionContentTheme"); }
			set { this.SetPropertyValue("SectionContentTheme", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		[Description("Section Content Open Class")]
		[ReadOnly(true)]
		public ClassType SectionContentOpenTheme
		{
			get { return (ClassType)GetClassType(this, "SectionContentOpenTheme"); }
			set { this.SetPropertyValue("SectionContentOpenTheme", value); }
		}	
		
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		[Description("Section Content Closed Class")]
		[ReadOnly(true)]
		public ClassType SectionContentCloseTheme
		{
			get { return (ClassType)GetClassType(this, "SectionContentCloseTheme"); }
			set { this.SetPropertyValue("SectionContentCloseTheme", value); }
		}

		#endregion

		#region Methods
		/// <summary>
		/// Any name not listed here throws. A new property that declares a visible resolver needs
		/// its own case. The root element is assumed to be a WebFormNode.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool isAbstractLayout = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
			switch (propertyName)
			{
				case "ResponsiveSizes":
					return isAbstractLayout;
				case "LabelTheme":
				case "SectionTheme":
				case "SectionContentTheme":
				case "Tooltip":
					return !isAbstractLayout;
				// The open and close variants only matter when there is a content section to
				// collapse, so they need children and the non-abstract layout.
				case "LabelCloseTheme":
				case "LabelOpenTheme":
				case "SectionCloseTheme":
				case "SectionOpenTheme":
				case "SectionContentCloseTheme":
				case "SectionContentOpenTheme":
					return Children.Count > 0 && !isAbstractLayout;
				// Collapsing applies to both generators, so only the presence of children counts
				// here.
				case "StartCollapsed":
					return Children.Count > 0;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Returns true only when a non-null value was produced. Unknown property names throw
		/// instead of returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Label":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one.
					// For example, "CustomerData" becomes "Customer Data", and "myHTTPValue"
					// becomes "my HTTPValue" because only the y-H boundary matches.
					value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				// Each open or close default is built from the current value of its base theme in
				// the same bag. Changing the base theme therefore moves the derived defaults with
				// it.
				case "LabelOpenTheme":
					value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "LabelCloseTheme":
					value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "SectionOpenTheme":
					value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "SectionCloseTheme":
					value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "SectionContentOpenTheme":
					value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				case "SectionContentCloseTheme":
					value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// In the abstract layout a separator with no children is reported as an error, located at
		/// this node, and validation fails. In the other layout an empty separator is accepted and
		/// renders as a plain titled section.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (Children.Count == 0 && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LineSeparatorMustContainChildren, this.InternalName, Label), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Inside a FiltersNode only simple field types are allowed. Otherwise, inside an
		/// AttributesNode the field types are added to the general container types, and SDT
		/// variables are allowed only inside an SDT. The four layout containers at the end,
		/// including this separator type, are allowed in every case.
		/// </summary>
		protected override IEnumerable<System.Type> GetSupportChildsTypes()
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
		/// Inside an AttributesNode or a FiltersNode the sequence is empty, so no add commands are
		/// offered there.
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
		/// Falls back to the base caption when Label is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(Label))
				{
					return base.InternalCaption;
				}
				else
				{
					return Label;
				}
			}
		}

		/// <summary>
		/// Builds an outer container section with two items: a header section holding the title
		/// textblock, and a content section filled from the children with ResponsiveSizes. The
		/// header and textblock classes are fixed to the Open names that the TitleClick and
		/// initialization code switch between. The collapsed start is applied only by the
		/// initialization code.
		/// </summary>
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
			string contentControlName = GetControlNameFromId("LineSeparatorContent");
			// The content control's name is recorded in the root form's NonDeletableTables before
			// any markup is produced.
			webFormNode.NonDeletableTables.Add(contentControlName);

			StringBuilder generatedHtml = new StringBuilder();
			generatedHtml.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
			generatedHtml.Append(WebLayoutHelper.BeginSectionItem());
			generatedHtml.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
			generatedHtml.Append(WebLayoutHelper.BeginSectionItem());
			generatedHtml.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
			generatedHtml.Append(WebLayoutHelper.EndSectionItem());
			generatedHtml.Append(WebLayoutHelper.EndSection());
			generatedHtml.Append(WebLayoutHelper.EndSectionItem());
			generatedHtml.Append(WebLayoutHelper.BeginSectionItem());
			WebFormHelper.GenerateResponsiveAttributesInFormSection(contentControlName, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref generatedHtml, webFormPart);
			generatedHtml.Append(WebLayoutHelper.EndSectionItem());
			generatedHtml.Append(WebLayoutHelper.EndSection());
			return generatedHtml.ToString();
		}

		/// <summary>
		/// Produces one of three shapes. With children, the header and content are collapsed or
		/// expanded depending on StartCollapsed. Without children, there is a plain section with
		/// only the title. A null theme becomes an empty class string.
		/// </summary>
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{	
			StringBuilder generatedWebForm = new StringBuilder();

			if (Children.Count > 0)
			{
				// The collapsed start uses the Close classes on the header, title and content, so
				// the page first renders folded.
				if (StartCollapsed)
				{
					Dictionary<string, string> closeSectionDictionary = new Dictionary<string, string>();
					closeSectionDictionary.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					closeSectionDictionary.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
					closeSectionDictionary.Add("title", Tooltip);
					// The client handler receives four class names in a fixed order: section open,
					// section close, content open, content close. The open branch builds the
					// identical string, so both states toggle with the same arguments.
					closeSectionDictionary.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");

					generatedWebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(closeSectionDictionary, FormDesignerPart.Model));
					generatedWebForm.Append(WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelCloseTheme != null ? this.LabelCloseTheme.ToString() : string.Empty, this.Label));
					generatedWebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

					generatedWebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
					WebFormHelper.GenerateAttributesInFormSection(this, ref generatedWebForm, webFormPart);
					generatedWebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
				else
				{
					// Same structure as the collapsed branch but with the Open classes. Only the
					// dictionary insertion order differs.
					Dictionary<string, string> openSectionDictionary = new Dictionary<string, string>();
					openSectionDictionary.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')");
					openSectionDictionary.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					openSectionDictionary.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
					openSectionDictionary.Add("title", Tooltip);

					generatedWebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(openSectionDictionary, FormDesignerPart.Model));
					generatedWebForm.Append(WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelOpenTheme != null ? this.LabelOpenTheme.ToString() : string.Empty, this.Label));	
					generatedWebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

					generatedWebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
					WebFormHelper.GenerateAttributesInFormSection(this, ref generatedWebForm, webFormPart);
					generatedWebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
			}
			else
			{
				// Without children there is no header id, no click handler and no content section,
				// just the base SectionTheme and LabelTheme around the title.
				generatedWebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
				generatedWebForm.Append(WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelTheme != null ? this.LabelTheme.ToString() : string.Empty, this.Label));
				generatedWebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}

			return generatedWebForm.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19917;
		}

		/// <summary>
		/// Writes nothing unless StartCollapsed is set. Otherwise it hides the content control and
		/// sets fixed Close class names, not the theme properties. If the content control is named
		/// LineSeparatorContent_Info, the first emitted line is "LineSeparatorContent_Info.Visible
		/// = False".
		/// </summary>
		internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
		{
			if(StartCollapsed)
			{
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
			}
		}

		/// <summary>
		/// Emits the body of the TitleClick event. It tests the content control's Visible flag,
		/// hides it and applies the Close classes when it is visible, and shows it with the Open
		/// classes otherwise. These are the same fixed class names used by the initialization code.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			if (this.Children.Any())
			{
				StringBuilder methodContent = new StringBuilder();
				methodContent.AppendLine("If " + this.GetControlNameFromId("LineSeparatorContent") + ".Visible");
				methodContent.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				methodContent.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
				methodContent.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
				methodContent.AppendLine("Else");
				methodContent.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
				methodContent.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentOpen");
				methodContent.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorOpen");
				methodContent.AppendLine("EndIf");
				return methodContent.ToString();
			}
			// With no children there is nothing to toggle, so null is returned in place of an
			// event body.
			return null;
		}

		/// <summary>
		/// Returns null for every method definition this node declares, so TitleClick is generated
		/// with no parameter text.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Always false, so user parameters are never kept for this node's methods.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion
	}
}

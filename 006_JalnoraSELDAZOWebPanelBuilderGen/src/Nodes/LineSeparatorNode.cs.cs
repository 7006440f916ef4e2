using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Windows.Forms;
using System.Text;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM.BeautificationStrategy;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.Common.Collections;
using Artech.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using System.Collections.Generic;
using CommonWebFormHelper = Jalnora.SELDAZO.Common.Helpers.WebFormHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("LineSeparatorContainer", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Private, "LineSeparatorContainer_{InternalName}", false)]
	[ControlDef("LineSeparatorContent", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Private, "LineSeparatorContent_{InternalName}", false)]
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = new[] { "Label" })]
	[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Private, "LineSeparatorTitle_{InternalName}", false)]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Private, "LineSeparatorHeader_{InternalName}", false)]
	[MethodDef("TitleClick", MethodType_Enum.Unknown, MethodVisibilityType_Enum.Private, "LineSeparatorTitle_{InternalName}.Click", true)]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Properties

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		public string Label
		{
			get { return GetPropertyValue<string>("Label"); }
			set { SetPropertyValue("Label", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("Maximize/Minimize")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}


		[NodePropertyDefinition]
		[DefaultValue(@"TextBlock_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Label Class")]
		public ClassType LabelTheme
		{
			get { return GetClassType(this, "LabelTheme"); }
			set { SetPropertyValue("LabelTheme", value); }
		}

		[NodePropertyDefinition]
		[ReadOnly(true)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[Description("Label Closed Class")]
		public ClassType LabelCloseTheme
		{
			get { return GetClassType(this, "LabelCloseTheme"); }
		}

		[NodePropertyDefinition]
		[ReadOnly(true)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[Description("Label Opoen Class")]
		public ClassType LabelOpenTheme
		{
			get { return GetClassType(this, "LabelOpenTheme"); }
			set { SetPropertyValue("LabelOpenTheme", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(@"Section_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.Section)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Class")]
		public ClassType SectionTheme
		{
			get { return GetClassType(this, "SectionTheme"); }
			set { SetPropertyValue("SectionTheme", value); }
		}

		[NodePropertyDefinition]
		[ReadOnly(true)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[Description("Section Open Class")]
		public ClassType SectionOpenTheme
		{
			get { return GetClassType(this, "SectionOpenTheme"); }
			set { SetPropertyValue("SectionOpenTheme", value); }
		}

		[NodePropertyDefinition]
		[ReadOnly(true)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[Description("Section Closed Class")]
		public ClassType SectionCloseTheme
		{
			get { return GetClassType(this, "SectionCloseTheme"); }
			set { SetPropertyValue("SectionCloseTheme", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(@"Section_LineSeparatorContent")]
		[BaseClassType(BaseClassTypesEnum.Section)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Content Class")]
		public ClassType SectionContentTheme
		{
			get { return GetClassType(this, "SectionContentTheme"); }
			set { SetPropertyValue("SectionContentTheme", value); }
		}

		[NodePropertyDefinition]
		[ReadOnly(true)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[Description("Section Content Open Class")]
		public ClassType SectionContentOpenTheme
		{
			get { return GetClassType(this, "SectionContentOpenTheme"); }
			set { SetPropertyValue("SectionContentOpenTheme", value); }
		}

		[NodePropertyDefinition]
		[ReadOnly(true)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[Description("Section Content Closed Class")]
		public ClassType SectionContentCloseTheme
		{
			get { return GetClassType(this, "SectionContentCloseTheme"); }
			set { SetPropertyValue("SectionContentCloseTheme", value); }
		}

		#endregion

		#region INodeIsVisibleProperty Members

		// Decides which properties the designer shows. It reads the root WebFormNode, so it
		// assumes this node sits under a form whose root is a WebFormNode. Any property name not
		// listed throws, so a new property carrying a visible resolver needs a case here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool isBS3 = (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BS3;
			switch (propertyName)
			{
				case "StartCollapsed":
					// Collapsing only makes sense when there is content to hide, so the option is
					// hidden while the node is empty.
					return this.Children.Count > 0;
				case "ResponsiveSizes":
					return isBS3;
				case "SectionOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionContentCloseTheme":
				case "LabelOpenTheme":
				case "LabelCloseTheme":
					// The open and closed variants are only used by the toggling markup GetWebForm
					// emits when children exist, and BS3 never uses them.
					return this.Children.Count > 0 && !isBS3;
				case "SectionContentTheme":
				case "SectionTheme":
				case "LabelTheme":
				case "Tooltip":
					// Under BS3 the section is produced by GetAbstractWebForm with fixed class
					// names, so these theme properties have no effect there and are hidden.
					return !isBS3;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		#region INodeGetDefaultValue Members

		// Supplies defaults for properties that carry a default-value resolver. Unknown names
		// throw, so each resolver attribute needs a matching case. Returns false only when the
		// computed value is null.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "SectionOpenTheme":
					// The open and closed classes are derived by suffixing the base class. For
					// example, SectionTheme "Section_LineSeparator" gives
					// "Section_LineSeparatorOpen" and "Section_LineSeparatorClose". Changing the
					// base class therefore changes the defaults of both.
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
				case "Label":
					// Splits camel case at each lower-to-upper boundary, so an InternalName of
					// "CustomerData" becomes the label "Customer Data". A run of capitals such as
					// "ABCd" is left unsplit.
					value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"),
						"([a-z])([A-Z])", "$1 $2");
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
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return value != null;
		}
		#endregion

		#region IGetRowsCells Members
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion

		#region Validation

		// Under BS3 an empty separator is rejected. The abstract form always opens a content
		// section, so without children it would render an empty block.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BS3 &&
			this.Children.Count == 0)
			{
				output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, InternalName, Label) ,
					MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}
			return true;
		}

		#endregion

		#region Evil stuff...

		// Child types allowed depend on the ancestor. Inside filters only simple field-like nodes
		// are allowed. Inside attributes, attribute nodes are added to the general set. Layout
		// containers, including nested separators, are allowed everywhere.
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
				{
					// SDT variable children are only offered when this node is inside an SDT.
					yield return typeof(SDTVariableNode);
				}
			}
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		#endregion

		#region IGetCommands Members

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Grid and attribute wizards would nest whole grids inside an attributes or filters
			// block, so no commands are offered there.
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
		#endregion

		#region BaseNode overrides

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption while Label is null or empty, so the tree never
				// shows a blank entry.
				if (string.IsNullOrEmpty(this.Label))
				{
					return base.InternalCaption;
				}
				else
				{
					return this.Label;
				}
			}
		}
		#endregion

		#region GeneratorInterfaces

		#region IAbstractWebFormGenerator Members

		// BS3 layout: a container holding a header section with the title, followed by a content
		// section. The open class names are fixed literals, and the runtime toggle in
		// GenerateTitleClickEvent swaps them.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder lineSeparatorCode = new StringBuilder();

			string contentId = (string)this.GetControlNameFromId("LineSeparatorContent");
			(((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).NonDeletableTables.Add(contentId);
			lineSeparatorCode.Append(WebLayoutHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorContainer"), null));
			lineSeparatorCode.Append(WebLayoutHelper.BeginSectionItem());
			lineSeparatorCode.Append(WebLayoutHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorHeader"),
				"Section_LineSeparatorOpen"));
			lineSeparatorCode.Append(WebLayoutHelper.BeginSectionItem());
			lineSeparatorCode.Append(WebLayoutHelper.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", this.Label));
			lineSeparatorCode.Append(WebLayoutHelper.EndSectionItem());
			lineSeparatorCode.Append(WebLayoutHelper.EndSection());
			lineSeparatorCode.Append(WebLayoutHelper.EndSectionItem());
			lineSeparatorCode.Append(WebLayoutHelper.BeginSectionItem());
			// Children are laid out inside the content section using ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(contentId, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref lineSeparatorCode, webFormPart);
			lineSeparatorCode.Append(WebLayoutHelper.EndSectionItem());
			lineSeparatorCode.Append(WebLayoutHelper.EndSection());
			return lineSeparatorCode.ToString();

		}
		#endregion

		#region IWebFormGenerator Members

		// Classic layout. With children, it builds a clickable header plus a content section whose
		// initial classes follow StartCollapsed. Without children, it emits only a plain titled
		// section with no toggle.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder lineSeparatorCode = new StringBuilder();
			Dictionary<string, string> attributesHeader = null;

			if (this.Children.Count > 0)
			{
				attributesHeader = new Dictionary<string, string>();
				// If NO start collapsed, then
				if (!this.StartCollapsed)
				{
					// Open
					// Se genera un Onclick, para que al hacer click en el título, colapse o expanda el linea separador...
					attributesHeader.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : String.Empty) + "', '" + (this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : String.Empty) + "', '" + (this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : String.Empty) + "', '" + (this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : String.Empty) + "')");
					// The header id must match the LineSeparatorHeader control name, because the
					// toggle code and initialization code address it by that name.
					attributesHeader.Add("id", (string)this.GetControlNameFromId("LineSeparatorHeader"));
					attributesHeader.Add("class", this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : String.Empty);
					attributesHeader.Add("title", this.Tooltip);
					lineSeparatorCode.Append(CommonWebFormHelper.BeginSection(attributesHeader, ((FormDesignerPart)this.FormDesignerPart).Model));
					// Each null theme becomes an empty string, both here and in the onclick
					// arguments, so the generated attributes are never null.
					lineSeparatorCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelOpenTheme != null ? this.LabelOpenTheme.ToString() : String.Empty, this.Label));
					lineSeparatorCode.Append(CommonWebFormHelper.EndSection());
					// This section is left open. It is closed at the shared EndSection after the
					// children are generated.
					lineSeparatorCode.Append(CommonWebFormHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : String.Empty));
				}
				// If start collapsed, then continue with the CLOSED attributes
				else
				{
					// The attributes are the same as in the open branch, but the closed classes
					// are used so the first render shows the section collapsed. The onclick
					// argument order stays the same (open before close) so the client script
					// receives the same contract.
					attributesHeader.Add("id", (string)this.GetControlNameFromId("LineSeparatorHeader"));
					attributesHeader.Add("class", this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : String.Empty);
					attributesHeader.Add("title", this.Tooltip);
					// Se genera un Onclick, para que al hacer click en el título, colapse o expanda el linea separador...
					attributesHeader.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : String.Empty) + "', '" + (this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : String.Empty) + "', '" + (this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : String.Empty) + "', '" + (this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : String.Empty) + "')");
					lineSeparatorCode.Append(CommonWebFormHelper.BeginSection(attributesHeader, ((FormDesignerPart)this.FormDesignerPart).Model));
					lineSeparatorCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelCloseTheme != null ? this.LabelCloseTheme.ToString() : String.Empty, this.Label));
					lineSeparatorCode.Append(CommonWebFormHelper.EndSection());
					lineSeparatorCode.Append(CommonWebFormHelper.BeginSection((string)this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : String.Empty));
				}
				// Children are generated between the content BeginSection and its EndSection, in
				// whichever branch opened it.
				WebFormHelper.GenerateAttributesInFormSection(this, ref lineSeparatorCode, webFormPart);
				lineSeparatorCode.Append(CommonWebFormHelper.EndSection());
			}
			else
			{
				// An empty separator uses only the base section and label classes, since it cannot
				// toggle.
				lineSeparatorCode.Append(CommonWebFormHelper.BeginSection(this.SectionTheme != null ? this.SectionTheme.ToString() : String.Empty));
				lineSeparatorCode.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock((string)this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelTheme != null ? this.LabelTheme.ToString() : String.Empty, this.Label));
				lineSeparatorCode.Append(CommonWebFormHelper.EndSection());
			}
			return lineSeparatorCode.ToString();
		}

		#endregion


		#region IHelpPageIdRetriever Members

		public override int GetHelpPageId()
		{
			return 19917; // LineSeparator Help Id
		}
		#endregion

		#region Cosas feas

		// Emits startup code only when StartCollapsed is set. The content is hidden and the closed
		// classes applied so the first render agrees with the toggle that GenerateTitleClickEvent
		// emits. The class names here are fixed literals and do not follow the theme properties.
		internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
		{
			if (this.StartCollapsed)
			{
				sb.AppendLine((string)this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine((string)this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
				sb.AppendLine((string)this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
			}
		}

		// Body of the TitleClick method declared on the class. It flips the content section
		// between hidden and visible, swapping the content and header between the fixed Open and
		// Close theme classes. The visibility test must come first, because each branch sets the
		// opposite state.
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			// With no children there is nothing to collapse, so null is returned and no event body
			// is produced.
			if (this.Children.Any())
			{
				StringBuilder code = new StringBuilder();
				code.AppendLine("If " + (string)this.GetControlNameFromId("LineSeparatorContent") + ".Visible");
				code.AppendLine((string)this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				code.AppendLine((string)this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
				code.AppendLine((string)this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
				code.AppendLine("Else");
				code.AppendLine((string)this.GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
				code.AppendLine((string)this.GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentOpen");
				code.AppendLine((string)this.GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorOpen");
				code.AppendLine("EndIf");
				return code.ToString();
			}
			return null;
		}
		#endregion

		#region IMethodsGenerator Members

		// The TitleClick event takes no parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// User-edited parameters are discarded on regeneration.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion
		#endregion
	}
}

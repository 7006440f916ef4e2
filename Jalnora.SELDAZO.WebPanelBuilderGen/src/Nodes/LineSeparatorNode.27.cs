/*
 * Defines a designer node for a titled separator that can group child controls and let the end
 * user collapse them. Its properties are read from and written to the node's property bag by name.
 * IsVisibleProperty and GetDefaultValue decide which properties show and what they default to,
 * based on two things: whether the root web form uses the Native generator, and whether the node
 * has children. GetWebForm and GetAbstractWebForm emit the form markup. GenerateTitleClickEvent
 * and AppendLineSeparatorInitializtionCode emit event code that toggles the content section's
 * visibility and theme classes, using the control ids declared by the ControlDef attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Artech.Common.Properties;
using Artech.Common.Diagnostics;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;

using Artech.UI.Framework.Explorer;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using System.ComponentModel;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef ids (LineSeparatorTitleTextblock, LineSeparatorContainer,
	/// LineSeparatorHeader, LineSeparatorContent) are the ids passed to GetControlNameFromId below,
	/// and the TitleClick method is bound to the title control's Click through its name pattern.
	/// </summary>
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties="Label")]


	[MethodDef("TitleClick", MethodType_Enum.Internal, MethodVisibilityType_Enum.CanDisableSync, "LineSeparatorTitle_{InternalName}.Click", true)]

	[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Code, ControlVisibilityType_Enum.Conditional, "LineSeparatorTitle_{InternalName}", false)]
	[ControlDef("LineSeparatorContainer", ControlType_Enum.Code, ControlVisibilityType_Enum.Conditional, "LineSeparatorContainer_{InternalName}", false)]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.Code, ControlVisibilityType_Enum.Conditional, "LineSeparatorHeader_{InternalName}", false)]
	[ControlDef("LineSeparatorContent", ControlType_Enum.Code, ControlVisibilityType_Enum.Conditional, "LineSeparatorContent_{InternalName}", false)]

	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Node Definition

		/// <summary>
		/// When unset, the caption comes from GetDefaultValue, which splits the camel-case
		/// InternalName, so an InternalName of CustomerData gives "Customer Data".
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition]
		[System.ComponentModel.Description("Title")]
		public string Label
		{
			get { return GetPropertyValue<string>("Label"); }
			set { SetPropertyValue("Label", value); }
		}

		/// <summary>
		/// Shown only when the root generator is Native; its default comes from WebFormHelper, and
		/// GetAbstractWebForm passes it on when laying out the content section.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Shown only when the node has children, and it decides both which classes GetWebForm
		/// starts with and whether AppendLineSeparatorInitializtionCode emits anything.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[DefaultValue(false)]
		[NodePropertyDefinition]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		[Category("Theme")]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("TextBlock_LineSeparator")]
		[Description("Label Class")]
		[NodePropertyDefinition]
		public ClassType LabelTheme
		{
			get { return GetClassType(this, "LabelTheme"); }
			set { SetPropertyValue("LabelTheme", value); }
		}

		/// <summary>
		/// Read-only in the property grid; its default is derived from LabelTheme with "Open"
		/// appended, so a LabelTheme formatting as TextBlock_LineSeparator yields
		/// TextBlock_LineSeparatorOpen.
		/// </summary>
		[Category("Theme")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Label Opoen Class")]
		[ReadOnly(true)]
		public ClassType LabelOpenTheme
		{
			get { return GetClassType(this, "LabelOpenTheme"); }
			set { SetPropertyValue("LabelOpenTheme", value); }
		}

		/// <summary>
		/// Has no setter, so its value always comes from the stored bag value or the default
		/// resolver, which appends "Close" to LabelTheme.
		/// </summary>
		[Category("Theme")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Label Closed Class")]
		[ReadOnly(true)]
		public ClassType LabelCloseTheme
		{
			get { return GetClassType(this, "LabelCloseTheme"); }
		}

		[Category("Theme")]
		[DefaultValue("Section_LineSeparator")]
		[BaseClassType(BaseClassTypesEnum.Section)]
		[NodePropertyDefinition]
		[Description("Section Class")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionTheme
		{
			get { return GetClassType(this, "SectionTheme"); }
			set { SetPropertyValue("SectionTheme", value); }
		}

		/// <summary>
		/// Derived from SectionTheme plus "Open"; GetWebForm puts it on the header when the node
		/// starts expanded and passes it as the first onclick argument.
		/// </summary>
		[Category("Theme")]
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Open Class")]
		public ClassType SectionOpenTheme
		{
			get { return GetClassType(this, "SectionOpenTheme"); }
			set { SetPropertyValue("SectionOpenTheme", value); }
		}

		/// <summary>
		/// Derived from SectionTheme plus "Close"; GetWebForm uses it for the header's class when
		/// StartCollapsed is set.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		[Description("Section Closed Class")]
		public ClassType SectionCloseTheme
		{
			get { return GetClassType(this, "SectionCloseTheme"); }
			set { SetPropertyValue("SectionCloseTheme", value); }
		}


		[DefaultValue("Section_LineSeparatorContent")]
		[BaseClassType(BaseClassTypesEnum.Section)]
		[NodePropertyDefinition]
		[Category("Theme")]
		[Description("Section Content Class")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionContentTheme
		{
			get { return GetClassType(this, "SectionContentTheme"); }
			set { SetPropertyValue("SectionContentTheme", value); }
		}

		/// <summary>
		/// Derived from SectionContentTheme plus "Open"; it is the content section's class in the
		/// expanded layout.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		[Description("Section Content Open Class")]
		public ClassType SectionContentOpenTheme
		{
			get { return GetClassType(this, "SectionContentOpenTheme"); }
			set { SetPropertyValue("SectionContentOpenTheme", value); }
		}

		/// <summary>
		/// Derived from SectionContentTheme plus "Close"; it is the content section's class in the
		/// collapsed layout and the last onclick argument.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Theme")]
		[Description("Section Content Closed Class")]
		public ClassType SectionContentCloseTheme
		{
			get { return GetClassType(this, "SectionContentCloseTheme"); }
			set { SetPropertyValue("SectionContentCloseTheme", value); }
		}

		/// <summary>
		/// Emitted as the header's title attribute, and only when the node has children, since the
		/// childless layout has no header.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.DefaultValue("Maximize/Minimize")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		} 

		#endregion

		#region IsVisibleProperty/DefaultValueImplementation

		/// <summary>
		/// Each property that carries a BaseDesignerNodeVisibleResolver attribute must have a case
		/// here. Plain theme properties and Tooltip show only for non-Native forms. The Open/Close
		/// variants also need at least one child. StartCollapsed needs only children, and
		/// ResponsiveSizes shows only for Native forms.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// isLevel1 is true exactly when the root WebFormNode's generator is Native; every case
			// below reads it.
			bool isLevel1 = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Native;

			switch (propertyName)
			{
				case "LabelTheme":
				case "Tooltip":
				case "SectionTheme":
				case "SectionContentTheme":
					return !isLevel1;
				
				case "LabelOpenTheme":
				case "LabelCloseTheme":
				case "SectionOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionContentCloseTheme":
					return this.Children.Count > 0 && !isLevel1;

				case "StartCollapsed":
					return this.Children.Count > 0;

				//Resposive
				case "ResponsiveSizes":
					return isLevel1;
				default:
					break;
			}

			// Any property name without a case reaches this throw, so adding a resolver attribute
			// to a new property without adding a case here fails at runtime.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Sets value and returns true when a default exists. The Open/Close themes are built by
		/// formatting the current base theme with a suffix, so they follow any change to
		/// LabelTheme, SectionTheme or SectionContentTheme.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Label":
					// Inserts a space only between a lowercase letter and the uppercase letter
					// that follows it: OrderLineItems becomes "Order Line Items", while an
					// all-caps run such as ABCode stays unchanged.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "LabelOpenTheme":
					// string.Format calls the ClassType's ToString, so the new class name is that
					// text with "Open" appended.
					value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
					return true;
				case "LabelCloseTheme":
					value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
					return true;
				case "SectionOpenTheme":
					value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
					return true;
				case "SectionCloseTheme":
					value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
					return true;
				case "SectionContentOpenTheme":
					value = new ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					return true;
				case "SectionContentCloseTheme":
					value = new ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					return true;
				//Responsive
				case "ResponsiveSizes":
					// The helper may give null; in that case the method returns false, which
					// reports that no default exists rather than a null default.
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
				default:
					break;
			}
			// Reached for names that have no default resolver; like the visibility check, this
			// forces every resolver attribute to have a matching case.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		#endregion

		#region GetRowCell
		/// <summary>
		/// Row and cell layout is worked out entirely by WebFormHelper from this node.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion



		#region Internal Methods
		/// <summary>
		/// Under the Native generator a separator with no children gets a warning naming its
		/// InternalName and Label, positioned on this node, and validation returns false; under
		/// other generators an empty separator passes.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.Children.Count == 0 && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Native)
			{
				output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LineSeparatorMustContainChildren, this.InternalName, Label), MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		/// <summary>
		/// The allowed child types depend on the nearest relevant ancestor. Inside a FiltersNode
		/// only the four field-like types plus the trailing layout types are offered. Inside an
		/// AttributesNode the field types, including AttributeNode, come first and the full general
		/// list follows. SDTVariableNode is added only when the node sits inside an SDT.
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
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These four layout types are yielded on every path, so separators, groups, columns
			// and tabs can always be nested.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
        #endregion

        #region GetCommands
		/// <summary>
		/// Commands that add grids, attribute sets, SDTs and multiple selection are offered only
		/// outside AttributesNode and FiltersNode; inside either one, the sequence is empty.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.IsInsideParentType<AttributesNode>() == false && this.IsInsideParentType<FiltersNode>() == false)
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

		#region Caption
		/// <summary>
		/// An empty or null Label falls back to the base caption, so the tree never shows a blank
		/// name.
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
		#endregion

		#region GenerateWebForm
		/// <summary>
		/// Builds the abstract layout: a container section with two items, the first a header
		/// section holding the title text block and the second the responsive content. The content
		/// name is first added to the root node's NonDeletableTables. Fixed open class names are
		/// used here rather than the theme properties, and the responsive helper appends the child
		/// layout directly into sb by reference.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
			string contentName = GetControlNameFromId("LineSeparatorContent");
			webFormNode.NonDeletableTables.Add(contentName);

			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.BeginSectionItem());
			WebFormHelper.GenerateResponsiveAttributesInFormSection(contentName, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());
			return sb.ToString();
		}

		/// <summary>
		/// With children, it emits a clickable header section followed by a content section that
		/// holds the child markup. Without children, it emits only a plain section with the title
		/// text and no ids, click handler or tooltip.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, string> props;

			if (this.Children.Count > 0)
			{
				// Builds the client call with four quoted class names in a fixed order: header
				// open, header close, content open, content close. A null theme becomes ''. With
				// SectionTheme formatting as Section_LineSeparator, the first argument is
				// 'Section_LineSeparatorOpen'.
				string onClick = "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty)
					+ "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty)
					+ "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty)
					+ "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')";

				// The two branches differ only in which classes they apply, Close variants here
				// and Open variants below, so the initial markup matches the StartCollapsed
				// setting.
				if (StartCollapsed)
				{
					props = new Dictionary<string, string>();
					props.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					props.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
					props.Add("title", Tooltip);
					props.Add("onclick", onClick);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(props, this.FormDesignerPart.Model));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), (LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty), Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty));
					// Child controls are generated inside the still-open content section, so this
					// call must come before its EndSection.
					WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
				else
				{
					props = new Dictionary<string, string>();
					props.Add("onclick", onClick);
					props.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					props.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
					props.Add("title", Tooltip);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(props, this.FormDesignerPart.Model));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), (LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty), Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty));
					WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
			}
			else
			{
				// With no children there is nothing to collapse, so only SectionTheme and
				// LabelTheme are used and the Open/Close variants are ignored.
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme != null ? SectionTheme.ToString() : string.Empty));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), (LabelTheme != null ? LabelTheme.ToString() : string.Empty), Label));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}

			return sb.ToString();

		}

		public override int GetHelpPageId()
		{
			return 19917;
		}
		#endregion
		#region GenerateCode

		/// <summary>
		/// Emits code only when StartCollapsed is set: it hides the content section and applies the
		/// fixed Close classes, the same state the If branch of GenerateTitleClickEvent produces.
		/// Otherwise it appends nothing.
		/// </summary>
		internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
		{
			if (this.StartCollapsed)
			{
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
				sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
			}
		}
		#endregion

		/// <summary>
		/// Produces the TitleClick body, which toggles state: a visible content section is hidden
		/// and gets the Close classes, and a hidden one is shown and gets the Open classes. With no
		/// children it returns null, so no body is generated.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
            if (this.Children.Any())
			{
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("If " + GetControlNameFromId("LineSeparatorContent") + ".Visible");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentClose");
                sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorClose");
                sb.AppendLine("Else");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
                sb.AppendLine(GetControlNameFromId("LineSeparatorContent") + ".Class = ThemeClass:Section_LineSeparatorContentOpen");
                sb.AppendLine(GetControlNameFromId("LineSeparatorHeader") + ".Class = ThemeClass:Section_LineSeparatorOpen");
                sb.AppendLine("EndIf");

                return sb.ToString();
			}

			return null;
		}


		/// <summary>
		/// The TitleClick method takes no parameters, so none are generated.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returning false means any parameters the user edited are not preserved for these
		/// methods.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

	}
}

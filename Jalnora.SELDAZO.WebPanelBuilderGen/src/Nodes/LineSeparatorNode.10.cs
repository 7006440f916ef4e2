/*
 * Defines the designer node for a titled line separator in a web panel form. It stores its title,
 * tooltip, collapse flag, responsive sizes and style classes as node properties. The open and
 * closed class variants default to the matching base class name with "Open" or "Close" appended.
 * It renders markup for two kinds of form: a grid-based abstract form, and a classic form in which
 * a clickable header toggles a content section. For the classic form, the StartCollapsed
 * initialization code and the TitleClick event handler work together to switch visibility and
 * classes on the header and content controls. The node also limits which child node types and
 * designer commands it offers, depending on its ancestors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Converters;
using Jalnora.SELDAZO.ObjectDesigner.Definitions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Controllers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UI.Design;
using Jalnora.SELDAZO.ObjectDesigner.UI.Structure.EditorModels;
using Jalnora.SELDAZO.ObjectDesigner.UI.Structure.Validators;
using Jalnora.SELDAZO.ObjectDesigner.UI.Structure.PostBuildActions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Converters;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helper;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each ControlDef template yields one control name per instance through GetControlNameFromId;
	/// for an InternalName of Details, the content control would be LineSeparatorContent_Details.
	/// The TitleClick method is bound to the Click event of the title text block.
	/// </summary>
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons),
		 InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
	[ControlDefAttribute("LineSeparatorTitleTextblock", ControlType_Enum.Container, ControlVisibilityType_Enum.UnNamed, "LineSeparatorTitle_{InternalName}")]
	[ControlDefAttribute("LineSeparatorHeader", ControlType_Enum.Container, ControlVisibilityType_Enum.UnNamed, "LineSeparatorHeader_{InternalName}")]
	[ControlDefAttribute("LineSeparatorContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.UnNamed, "LineSeparatorContainer_{InternalName}")]
	[ControlDefAttribute("LineSeparatorContent", ControlType_Enum.Container, ControlVisibilityType_Enum.UnNamed, "LineSeparatorContent_{InternalName}")]
	[MethodDef("TitleClick", MethodType_Enum.Web, MethodVisibilityType_Enum.UnNamed, "LineSeparatorTitle_{InternalName}.Click", true)]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
    {
		[NodePropertyDefinition]
		[System.ComponentModel.Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Label
        {
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("Maximize/Minimize")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>(); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>(); }
			set { SetPropertyValue(value); }
		}

		#region SectionTheme

		[NodePropertyDefinition]
		[BaseClassTypeAttribute(BaseClassTypesEnum.TextBlock)]
		[DefaultValue("TextBlock_LineSeparator")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[System.ComponentModel.Description("Label Class")]
		public ClassType LabelTheme
		{
			get { return GetClassType(this, "LabelTheme"); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[ReadOnly(true)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[System.ComponentModel.Description("Label Closed Class")]
		public ClassType LabelCloseTheme
		{
			get { return GetClassType(this, "LabelCloseTheme"); }
		}

		[NodePropertyDefinition]
		[ReadOnly(true)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[System.ComponentModel.Description("Label Opoen Class")]
		public ClassType LabelOpenTheme
		{
			get { return GetClassType(this, "LabelOpenTheme"); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[BaseClassTypeAttribute(BaseClassTypesEnum.Section)]
		[DefaultValue("Section_LineSeparator")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[System.ComponentModel.Description("Section Class")]
		public ClassType SectionTheme
		{
			get { return GetClassType(this, "SectionTheme"); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[ReadOnly(true)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[System.ComponentModel.Description("Section Open Class")]
		public ClassType SectionOpenTheme
		{
			get { return GetClassType(this, "SectionOpenTheme"); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[ReadOnly(true)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[System.ComponentModel.Description("Section Closed Class")]
		public ClassType SectionCloseTheme
		{
			get { return GetClassType(this, "SectionCloseTheme"); }
			set { SetPropertyValue(value); }
		}

		#endregion

		#region SectionContentTheme

		[NodePropertyDefinition]
		[BaseClassTypeAttribute(BaseClassTypesEnum.Section)]
		[DefaultValue("Section_LineSeparatorContent")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[System.ComponentModel.Description("Section Content Class")]
		public ClassType SectionContentTheme
		{
			get { return GetClassType(this, "SectionContentTheme"); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[ReadOnly(true)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[System.ComponentModel.Description("Section Content Open Class")]
		public ClassType SectionContentOpenTheme
		{
			get { return GetClassType(this, "SectionContentOpenTheme"); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[ReadOnly(true)]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[System.ComponentModel.Description("Section Content Closed Class")]
		public ClassType SectionContentCloseTheme
		{
			get { return GetClassType(this, "SectionContentCloseTheme"); }
			set { SetPropertyValue(value); }
		}

		#endregion

		#region INodeIsVisibleProperty methods

		/// <summary>
		/// Decides property-grid visibility from two facts: whether the root form uses the Grid
		/// generator, and whether this node has children. Any property name not listed falls
		/// through and throws, so every property that declares a visible resolver must have a case
		/// here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The cast assumes the root element is a WebFormNode; any other root makes this
			// expression fail.
			bool isGridGenerator = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Grid;

			switch (propertyName)
			{
				//Theme
				case "LabelTheme":
				case "SectionTheme":
				case "SectionContentTheme":
					return !isGridGenerator;

				case "Tooltip":
					return !isGridGenerator;

				//RO
				case "LabelOpenTheme":
				case "LabelCloseTheme":
				case "SectionOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionContentCloseTheme":
					// The derived open and close classes matter only for the collapsible markup,
					// which is produced for the classic generator when children exist.
					return Children.Count > 0 && !isGridGenerator;

				case "ResponsiveSizes":
					return isGridGenerator;

                case "StartCollapsed":
					return Children.Count > 0;
			}

			// Reached only for unhandled names, because every case above returns.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		#endregion

		#region INodeGetDefaultValue methods

		/// <summary>
		/// Computes defaults on demand from the supplied property bag rather than from this node's
		/// own fields. Derived classes therefore follow the current base class value. Unknown names
		/// throw, and the method returns false only when the computed value is null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Label":
					// Example: an InternalName of CustomerInfo becomes "Customer Info".
					// Consecutive capitals are not split, because the pattern needs a lowercase
					// letter first.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;

				case "LabelCloseTheme":
					// The base ClassType is formatted through string.Format. If LabelTheme formats
					// as TextBlock_LineSeparator, this produces TextBlock_LineSeparatorClose.
					value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;


				case "LabelOpenTheme":
					value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;

				case "SectionCloseTheme":
					value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;

				case "SectionOpenTheme":
					value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;

				case "SectionContentOpenTheme":
					value = new ClassType(Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;

				case "SectionContentCloseTheme":
					value = new ClassType(Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
                

				case "ResponsiveSizes":
					// Uses the same default helper as an attributes section.
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;

				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}

			return (value != null);
		}

		#endregion

		#region IGetRowsCells methods
		/// <summary>
		/// Delegates the row and cell layout entirely to WebFormHelper.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion

		/// <summary>
		/// Only one rule applies: under the Grid generator, a separator with no children is
		/// reported as an error at this node's position. Under the classic generator, a childless
		/// separator is valid and renders as a plain title.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool ret = true;

			if (Children.Count == 0 && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Grid)
			{
				output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, InternalName, Label), MessageLevel.Error, new FormDesignerPosition(this)));
				ret = false;
			}

			return ret;
		}

		/// <summary>
		/// Builds the allowed child types in three tiers. Inside a FiltersNode it offers only four
		/// input types. Inside an AttributesNode it offers four attribute-oriented types plus the
		/// general list. Otherwise it offers the general list, with SDTVariableNode added only
		/// inside an SDT.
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

				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}

			// These container types are yielded in every case, so separators, groups, columns and
			// tabs can always be nested.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		#region IGetCommands

		/// <summary>
		/// Offers the eight grid, attribute, SDT and multiple-selection commands only when the node
		/// is outside both attributes and filters sections. Otherwise the sequence is empty.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (!IsInsideParentType<AttributesNode>() && !IsInsideParentType<FiltersNode>())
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

		#region Implementation of Properties & Methods

		public override string InternalCaption
        {
			// Shows the title in the designer tree, and falls back to the base caption when the
			// title is null or empty.
			get { return String.IsNullOrEmpty(Label) ? base.InternalCaption : Label; }
		}

		/// <summary>
		/// Produces the grid-generator layout: a container section with two items. The first holds
		/// a header section with the title text block, and the second holds the responsive content
		/// section. The header and title use the fixed open class names rather than the theme
		/// properties, so the initial state is always expanded here.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			string lineSepContentControl = GetControlNameFromId("LineSeparatorContent");
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(lineSepContentControl);

			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorContainer"), null));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());

			// The helper appends the content section and the children's responsive layout straight
			// into sb, which is why sb is passed by reference.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(lineSepContentControl, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref sb, webFormPart);

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());

			return sb.ToString();
		}

		/// <summary>
		/// Produces classic-form markup. With children, it writes a clickable header holding the
		/// title, followed by a content section that wraps the children. Both carry open or closed
		/// classes according to StartCollapsed. Without children, it writes only a plain section
		/// with the title. Null theme properties are written as empty strings.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (Children.Count > 0)
			{
				Dictionary<string, string> sectionAttributes = new Dictionary<string, string>();
				// Builds the client-side onclick call. It passes four class names in a fixed
				// order: header open, header closed, content open, content closed. An unset class
				// becomes an empty quoted string.
				string onClick = "ChangeDivClassAndColapseDiv(event, '" + (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty) + "', '" + (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty) + "', '" + (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty) + "')";

				// Only the classes differ between the two branches: closed variants when
				// collapsed, open variants otherwise. The id, title and onclick attributes are the
				// same in both.
				if (StartCollapsed)
				{
					sectionAttributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					sectionAttributes.Add("class", (SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty));
					sectionAttributes.Add("title", Tooltip);
					sectionAttributes.Add("onclick", onClick);

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(sectionAttributes, FormDesignerPart.Model));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), (LabelCloseTheme != null ? LabelCloseTheme.ToString() : string.Empty), Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

					// This content section is left open here and is closed after the children are
					// generated.
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), (SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty)));
				}
				else
				{
					sectionAttributes.Add("onclick", onClick);
					sectionAttributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					sectionAttributes.Add("class", (SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty));
					sectionAttributes.Add("title", Tooltip);

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(sectionAttributes, FormDesignerPart.Model));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("LineSeparatorTitleTextblock"), (LabelOpenTheme != null ? LabelOpenTheme.ToString() : string.Empty), Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), (SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty)));
				}

				// Appends each child's markup inside the content section, before the closing
				// EndSection below.
				WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			else
			{
				// A childless separator gets no header id, onclick or content section, so nothing
				// can be toggled.
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection((SectionTheme != null ? SectionTheme.ToString() : string.Empty)));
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

        #region Methods

        #region Initialize

        /// <summary>
        /// Emits initialization statements only when StartCollapsed is set: it hides the content
        /// and applies the fixed closed classes. These are the same names that the TitleClick
        /// handler's collapse branch writes, so the first click expands correctly. When the flag is
        /// off, nothing is appended.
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
		#endregion

		#region Method Implementers

		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			// With no children there is no content to toggle, so the method returns null and no
			// handler body is produced.
			if (Children.Any())
			{
				StringBuilder sb = new StringBuilder();
				// The generated handler checks the content's current visibility. It then hides the
				// content and applies the Close classes, or shows it and applies the Open classes.
				// This keeps the header and content classes in step with the visibility.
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
		/// The TitleClick handler takes no parameters, so null is returned.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// Returning false means user-edited parameters are not kept for this node's methods.
			return false;
		}

		#endregion
		#endregion
	}
}

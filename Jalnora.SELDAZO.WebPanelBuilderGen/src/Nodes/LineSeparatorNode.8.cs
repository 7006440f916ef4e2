/*
 * Defines a collapsible line-separator node for a web panel designer: a titled header section
 * followed by a content section that holds child nodes. Property values are read and written
 * through GetPropertyValue and SetPropertyValue. IsVisibleProperty and GetDefaultValue decide
 * which properties are shown and what they default to, based on whether the root web form uses the
 * SmartDevices generator and whether the node has children. GetWebForm and GetAbstractWebForm
 * build markup in a StringBuilder, and the TitleClick event and the initialization code emit
 * procedural lines that switch the content section between open and closed classes. All of these
 * reach controls through the ids declared in the ControlDef attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Actions;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Common.Reflection;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Collections;
using System.Text.RegularExpressions;
using System.Linq.Expressions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Types;
using System.ComponentModel.Design;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common.Services;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.Common.Helpers.Actions.Collections;
using Jalnora.Packages.Common.Controls;
using Jalnora.Genexus.Common;
using Jalnora.Common.MacroTags;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Attribute
	/// <summary>
	/// The first argument of each ControlDef is the id that GetControlNameFromId is called with
	/// further down. The TitleClick MethodDef is filled in by GenerateTitleClickEvent, which is
	/// tagged with the same name.
	/// </summary>
	[ControlDef("LineSeparatorContent", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "LineSeparatorContent_{InternalName}")]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "LineSeparatorHeader_{InternalName}")]
	[ControlDef("LineSeparatorContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "LineSeparatorContainer_{InternalName}")]
	[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "LineSeparatorTitle_{InternalName}")]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "LineSeparatorTitle_{InternalName}.Click", true)]
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		/// <summary>
		/// The default comes from the "Label" case of GetDefaultValue, which splits the camel-case
		/// InternalName into words. InternalCaption falls back to the base caption when this is
		/// null or empty.
		/// </summary>
		[NodePropertyDefinition()]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Label
		{
			get { return GetPropertyValue<string>("Label"); }
			set { SetPropertyValue("Label", value); }
		}

		/// <summary>
		/// Shown only when the root form is not SmartDevices. GetWebForm writes it as the header's
		/// title attribute, and only when the node has children.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("Maximize/Minimize")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		/// <summary>
		/// Shown only when there are children. In GetWebForm it selects the closed branch, and in
		/// AppendLineSeparatorInitializtionCode it makes the emitted code hide the content at
		/// start.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		/// <summary>
		/// Shown only for SmartDevices forms. GetAbstractWebForm passes it to the responsive
		/// content generation, and its default comes from WebFormHelper in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#region Themes

		/// <summary>
		/// Base class for the title text block. It is used directly only when the node has no
		/// children; its Open and Close variants default to this value with a suffix appended.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseClassType(BaseClassTypesEnum.TextBlocks)]
		[DefaultValue("TextBlock_LineSeparator")]
		[Category("Theme")]
		[Description("Label Class")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType LabelTheme
		{
			get { return (ClassType)GetClassType(this, "LabelTheme"); }
			set { SetPropertyValue("LabelTheme", value); }
		}

		/// <summary>
		/// Has only a getter, so the value comes from the "LabelCloseTheme" case of
		/// GetDefaultValue: LabelTheme formatted with "Close" appended. For example, a LabelTheme
		/// whose text is TextBlock_LineSeparator gives TextBlock_LineSeparatorClose.
		/// </summary>
		[NodePropertyDefinition()]
		[ReadOnly(true)]
		[Description("Label Closed Class")]
		[Category("Theme")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType LabelCloseTheme
		{
			get { return (ClassType)GetClassType(this, "LabelCloseTheme"); }
		}

		/// <summary>
		/// Defaults to LabelTheme with "Open" appended. GetWebForm applies it to the title text
		/// block when the node has children and does not start collapsed.
		/// </summary>
		[NodePropertyDefinition()]
		[ReadOnly(true)]
		[Description("Label Opoen Class")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		public ClassType LabelOpenTheme
		{
			get { return (ClassType)GetClassType(this, "LabelOpenTheme"); }
			set { SetPropertyValue("LabelOpenTheme", value); }
		}

		/// <summary>
		/// Class of the single section emitted when the node has no children. It is also the base
		/// that SectionOpenTheme and SectionCloseTheme are derived from.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseClassType(BaseClassTypesEnum.Sections)]
		[DefaultValue("Section_LineSeparator")]
		[Category("Theme")]
		[Description("Section Class")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionTheme
		{
			get { return (ClassType)GetClassType(this, "SectionTheme"); }
			set { SetPropertyValue("SectionTheme", value); }
		}

		/// <summary>
		/// Used as the header class in the expanded branch of GetWebForm. It is also passed first
		/// to the client-side toggle call.
		/// </summary>
		[NodePropertyDefinition()]
		[ReadOnly(true)]
		[Description("Section Open Class")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		public ClassType SectionOpenTheme
		{
			get { return (ClassType)GetClassType(this, "SectionOpenTheme"); }
			set { SetPropertyValue("SectionOpenTheme", value); }
		}

		/// <summary>
		/// Used as the header class when StartCollapsed is set. It is the second argument of the
		/// toggle call.
		/// </summary>
		[NodePropertyDefinition()]
		[ReadOnly(true)]
		[Description("Section Closed Class")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		public ClassType SectionCloseTheme
		{
			get { return (ClassType)GetClassType(this, "SectionCloseTheme"); }
			set { SetPropertyValue("SectionCloseTheme", value); }
		}

		/// <summary>
		/// Base class for the content section. Only its Open and Close variants reach the generated
		/// markup.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseClassType(BaseClassTypesEnum.Sections)]
		[DefaultValue("Section_LineSeparatorContent")]
		[Category("Theme")]
		[Description("Section Content Class")]
		[BaseDesignerNodeVisibleResolver("")]
		public ClassType SectionContentTheme
		{
			get { return (ClassType)GetClassType(this, "SectionContentTheme"); }
			set { SetPropertyValue("SectionContentTheme", value); }
		}

		/// <summary>
		/// Class of the content section when it renders expanded. It is the third argument of the
		/// toggle call.
		/// </summary>
		[NodePropertyDefinition()]
		[ReadOnly(true)]
		[Description("Section Content Open Class")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		public ClassType SectionContentOpenTheme
		{
			get { return (ClassType)GetClassType(this, "SectionContentOpenTheme"); }
			set { SetPropertyValue("SectionContentOpenTheme", value); }
		}

		/// <summary>
		/// Class of the content section when it renders collapsed. It is the fourth argument of the
		/// toggle call.
		/// </summary>
		[NodePropertyDefinition()]
		[ReadOnly(true)]
		[Description("Section Content Closed Class")]
		[Category("Theme")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		public ClassType SectionContentCloseTheme
		{
			get { return (ClassType)GetClassType(this, "SectionContentCloseTheme"); }
			set { SetPropertyValue("SectionContentCloseTheme", value); }
		}

		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Each property that carries a visible resolver needs a case here, because any other name
		/// throws a WebPanelDesignerException.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Assumes the root element of the form designer part is a WebFormNode; the result of
			// the as-cast is dereferenced without a null check.
			bool isSmartDevices = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SmartDevices;

			switch (propertyName)
			{
				case "LabelTheme":
				case "SectionTheme":
				case "SectionContentTheme":
				case "Tooltip":
					return !isSmartDevices;
				case "ResponsiveSizes":
					return isSmartDevices;
				case "StartCollapsed":
					// StartCollapsed matters only when there is content to collapse; GetWebForm
					// ignores it when there are no children.
					return this.Children.Count > 0;
				case "SectionOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionContentCloseTheme":
				case "LabelOpenTheme":
				case "LabelCloseTheme":
					// The open and close variants are used only in the with-children branches of
					// GetWebForm, which non-SmartDevices forms use. They are hidden in every other
					// case.
					return this.Children.Count > 0 && !isSmartDevices;
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// The out value is set in every handled case before the switch ends. An unknown name
		/// throws instead of returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Label":
					// Inserts a space between a lowercase letter and a following uppercase letter.
					// For example, "CustomerInfo" becomes "Customer Info", while "ABCDef" stays
					// unchanged because no lowercase letter comes before an uppercase one.
					value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "SectionOpenTheme":
					// Each variant builds its name by formatting the base ClassType and appending
					// "Open" or "Close". A later change to the base theme therefore changes the
					// default of its variants.
					value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "SectionCloseTheme":
					value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "SectionContentOpenTheme":
					value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				case "SectionContentCloseTheme":
					value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				case "LabelOpenTheme":
					value = new ClassType(this.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "LabelCloseTheme":
					value = new ClassType(this.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
				case "ResponsiveSizes":
					// The default is computed from this node's position by WebFormHelper and may
					// be null.
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			// Reports false when the resolved value is null, for example when the responsive
			// helper returns nothing.
			return value != null;
		}

		#endregion

		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		/// <summary>
		/// A separator with no children is an error only under the SmartDevices generator. Other
		/// generators accept it and GetWebForm renders it as a plain titled section. Returning
		/// false marks the node as invalid after the error is added to output.
		/// </summary>
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			bool validContent = true;

			if (this.Children.Count == 0)
			{
				WebFormGenerators_Enum webFormGenerator = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;

				if (webFormGenerator == WebFormGenerators_Enum.SmartDevices)
				{
					output.Add(new OutputError(String.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					validContent = false;
				}
			}
			return validContent;
		}

		/// <summary>
		/// The yielded list depends on position. Inside FiltersNode only four field and action
		/// types are allowed; this check is made before the AttributesNode check, so it wins when
		/// both apply.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return (typeof(VariableNode));
				yield return (typeof(ActionNode));
				yield return (typeof(ActionGroupNode));
				yield return (typeof(TextBlockNode));
			}
			else
			{
				// Inside an AttributesNode the separator also accepts attribute-level items, in
				// addition to the general layout types below.
				if (this.IsInsideParentType<AttributesNode>())
				{
					yield return (typeof(VariableNode));
					yield return (typeof(AttributeNode));
					yield return (typeof(ActionNode));
					yield return (typeof(ActionGroupNode));
				}

				yield return (typeof(ActionsNode));
				yield return (typeof(AttributesNode));
				yield return (typeof(WebComponentNode));
				yield return (typeof(EmbeddedPageNode));
				yield return (typeof(ImageNode));
				yield return (typeof(TextBlockNode));
				yield return (typeof(GridNode));
				yield return (typeof(LayoutGridNode));
				yield return (typeof(LayoutContentNode));
				yield return (typeof(FreeStyleGridNode));
				yield return (typeof(MultipleSelectionNode));
				yield return (typeof(UserRegionNode));
				yield return (typeof(QueryViewerNode));
				yield return (typeof(WizardMainNode));

				// SDT variables can be children only when this node sits inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return (typeof(SDTVariableNode));
			}

			// These four container types are yielded in every context, so separators, groups,
			// columns and tabs can nest inside one another.
			yield return (typeof(GroupNode));
			yield return (typeof(ColumnsNode));
			yield return (typeof(TabsNode));
			yield return (typeof(LineSeparatorNode));
		}

		#region IGetCommands Members

		/// <summary>
		/// Inside an AttributesNode or FiltersNode the sequence is empty. Elsewhere it offers
		/// commands that add grids, attribute sets, SDTs and multiple selection.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (!this.IsInsideParentType<AttributesNode>() && !this.IsInsideParentType<FiltersNode>())
			{
				yield return (new CommandAddGridFromTransaction());
				yield return (new CommandAddGridFromDataProvider());
				yield return (new CommandAddGridFromSDT());
				yield return (new CommandAddAttributesFromTransaction());
				yield return (new CommandAddAttributesFromDataProvider());
				yield return (new CommandAddAttributesFromSDT());
				yield return (new CommandAddSDT());
				yield return (new CommandAddMultipleSelection());
			}
		}

		#endregion

		#region Overrides

		public override string InternalCaption
		{
			get
			{
				if (String.IsNullOrEmpty(this.Label))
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

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Nests the header and the content as two items of an outer container section; the
		/// container gets a null class. Unlike GetWebForm, it uses fixed open class names, not the
		/// theme properties, and it does not check the number of children.
		/// </summary>
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContainer"), null));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", this.Label));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());

			// Calling this method also adds the content control name to the root WebFormNode's
			// NonDeletableTables, so it changes the root node and does not just return text.
			string LineSeparatorContentControlName = this.GetControlNameFromId("LineSeparatorContent");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(LineSeparatorContentControlName);

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
			// The helper writes the children directly into sb through the ref parameter, laid out
			// with this node's ResponsiveSizes and the fixed content-open class.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(LineSeparatorContentControlName, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref sb, webFormPart);

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());

			return sb.ToString();
		}

		/// <summary>
		/// Produces one of three shapes: collapsed header plus content, expanded header plus
		/// content, or, with no children, a single section that has only the title.
		/// </summary>
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, string> headersCharacteristics;

			if (this.Children.Count > 0)
			{
				if (this.StartCollapsed)
				{
					//Container "closed"
					headersCharacteristics = new Dictionary<string, string>();
					headersCharacteristics.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
					// A null theme becomes an empty class rather than the text "null".
					headersCharacteristics.Add("class", this.SectionCloseTheme == null ? String.Empty : this.SectionCloseTheme.ToString());
					headersCharacteristics.Add("title", this.Tooltip);
					// Both branches pass the four classes in the same order (open, close, content
					// open, content close) to the client-side function, so it can toggle in either
					// direction. A null theme is concatenated as an empty string.
					headersCharacteristics.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + this.SectionOpenTheme + "', '" + this.SectionCloseTheme + "', '" + this.SectionContentOpenTheme + "', '" + this.SectionContentCloseTheme + "')");

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(headersCharacteristics, this.FormDesignerPart.Model));

					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelCloseTheme == null ? String.Empty : this.LabelCloseTheme.ToString(), this.Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

					// The content starts with the content-close class, which matches the closed
					// header above it.
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentCloseTheme == null ? String.Empty : this.SectionContentCloseTheme.ToString()));

					// Child nodes are rendered into sb through the ref parameter, between this
					// BeginSection and the EndSection that follows.
					WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
				else
				{
					//Container "opened"
					headersCharacteristics = new Dictionary<string, string>();
					// This is the same onclick text as in the collapsed branch; only the header,
					// title and content classes differ.
					headersCharacteristics.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + this.SectionOpenTheme + "', '" + this.SectionCloseTheme + "', '" + this.SectionContentOpenTheme + "', '" + this.SectionContentCloseTheme + "')");
					headersCharacteristics.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
					headersCharacteristics.Add("class", this.SectionOpenTheme == null ? String.Empty : this.SectionOpenTheme.ToString());
					headersCharacteristics.Add("title", this.Tooltip);

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(headersCharacteristics, this.FormDesignerPart.Model));

					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelOpenTheme == null ? String.Empty : this.LabelOpenTheme.ToString(), this.Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentOpenTheme == null ? String.Empty : this.SectionContentOpenTheme.ToString()));

					WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
			}
			else
			{
				// With no children there is no header id, no onclick and no content section, so
				// the title cannot be toggled.
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.SectionTheme == null ? String.Empty : this.SectionTheme.ToString()));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelTheme == null ? String.Empty : this.LabelTheme.ToString(), this.Label));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			return sb.ToString();
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 19917;
		}

		#region Set AppendInitilizationCode

		/// <summary>
		/// Appends nothing unless StartCollapsed is set. The class names are hard-coded and match
		/// the closed branch of the TitleClick event, so the first click after startup opens the
		/// content. It does not check for children.
		/// </summary>
		internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
		{
			if (StartCollapsed)
			{
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
			}
		}

		#region Events implementation

		/// <summary>
		/// Emits an If/Else block that checks the content's Visible property. If the content is
		/// visible, it hides it and applies the Close classes; otherwise it shows it and applies
		/// the Open classes. With no children it returns null and emits no event code.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			if (this.Children.Any())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("If " + this.GetControlNameFromId("LineSeparatorContent") + ".Visible");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
				sb.AppendLine("Else");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentOpen");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorOpen");
				sb.AppendLine("EndIf");
				return sb.ToString();
			}
			return null;
		}

		#endregion

		/// <summary>
		/// Returns null for every method definition, including TitleClick.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		//Indica si el metodo que maneja el evento de la opcion de menu
		//debe mantener los parametros que el usuario agrego en el method
		//editor. Por defecto es falso.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion
	}
	#endregion
}

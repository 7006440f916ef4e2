/*
 * Builds a titled separator section for a web form designer, whose content part can be opened and
 * closed when it has children. GetWebForm emits one of two layouts. A node without children gets a
 * plain labelled section. A node with children gets a clickable header section and a content
 * section that wraps the children's generated markup. Property visibility, validation and
 * GetAbstractWebForm all branch on whether the root WebFormNode uses the NATIVE generator, and
 * each method that reads it assumes the root element is a WebFormNode. The Open and Close theme
 * variants are not stored directly; GetDefaultValue derives them from their base theme.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Common.Diagnostics;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Location;
using System.Text;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Jalnora.Genexus.Common.CustomTypes;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two ControlDef names, LineSeparatorContent and LineSeparatorHeader, are the ids later
	/// passed to GetControlNameFromId for the content and header sections.
	/// </summary>
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
	[ControlDef("LineSeparatorContent", ControlType_Enum.GXUSERCONTROL, ControlVisibilityType_Enum.Visible, "LineSeparatorContent_{InternalName}", false)]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.GXUSERCONTROL, ControlVisibilityType_Enum.Visible, "LineSeparatorHeader_{InternalName}", false)]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		/// <summary>
		/// When unset, this is filled through GetDefaultValue's "Label" case from InternalName;
		/// InternalCaption also shows it when it is non-empty.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Label
		{
			get { return GetPropertyValue<string>("Label"); }
			set { SetPropertyValue("Label", value); }
		}

		/// <summary>
		/// Shown only for non-native generation; GetWebForm writes it as the header's title
		/// attribute.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("Maximize/Minimize")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		/// <summary>
		/// Shown only when the node has at least one child; it chooses between the closed and open
		/// class sets in GetWebForm and is also written out by AppendUserControlLoadCode.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[DefaultValue(false)]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		/// <summary>
		/// Shown only for native generation, where GetAbstractWebForm passes it to the responsive
		/// layout helper; its default comes from WebFormHelper.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#region ClassTypevalues

		/// <summary>
		/// Base label class; LabelOpenTheme and LabelCloseTheme are derived from it by appending
		/// "Open" or "Close".
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		[DefaultValue("TextBlock_LineSeparator")]
		[Description("Label Class")]
		[Category("Theme")]
		public ClassType LabelTheme
		{
			get { return GetClassType(this, "LabelTheme"); }
			set { SetPropertyValue("LabelTheme", value); }
		}

		/// <summary>
		/// Has a getter only, so its value always comes from the default resolver, for example a
		/// LabelTheme whose text is TextBlock_LineSeparator yields TextBlock_LineSeparatorClose.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[ReadOnly(true)]
		[Description("Label Closed Class")]
		[Category("Theme")]
		public ClassType LabelCloseTheme
		{
			get { return GetClassType(this, "LabelCloseTheme"); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[ReadOnly(true)]
		[Description("Label Opoen Class")]
		[Category("Theme")]
		public ClassType LabelOpenTheme
		{
			get { return GetClassType(this, "LabelOpenTheme"); }
			set { SetPropertyValue("LabelOpenTheme", value); }
		}

		/// <summary>
		/// Base class of the header section; GetWebForm uses it directly only for a childless node,
		/// and the Open and Close section classes are derived from it.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver]
		[BaseClassType(BaseClassTypesEnum.Section)]
		[DefaultValue("Section_LineSeparator")]
		[Description("Section Class")]
		[Category("Theme")]
		public ClassType SectionTheme
		{
			get { return GetClassType(this, "SectionTheme"); }
			set { SetPropertyValue("SectionTheme", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[ReadOnly(true)]
		[Description("Section Open Class")]
		[Category("Theme")]
		public ClassType SectionOpenTheme
		{
			get { return GetClassType(this, "SectionOpenTheme"); }
			set { SetPropertyValue("SectionOpenTheme", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[ReadOnly(true)]
		[Description("Section Closed Class")]
		[Category("Theme")]
		public ClassType SectionCloseTheme
		{
			get { return GetClassType(this, "SectionCloseTheme"); }
			set { SetPropertyValue("SectionCloseTheme", value); }
		}

		/// <summary>
		/// Base class of the content section that wraps the children; its Open and Close variants
		/// are the ones applied in GetWebForm.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver]
		[BaseClassType(BaseClassTypesEnum.Section)]
		[DefaultValue("Section_LineSeparatorContent")]
		[Description("Section Content Class")]
		[Category("Theme")]
		public ClassType SectionContentTheme
		{
			get { return GetClassType(this, "SectionContentTheme"); }
			set { SetPropertyValue("SectionContentTheme", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[ReadOnly(true)]
		[Description("Section Content Open Class")]
		[Category("Theme")]
		public ClassType SectionContentOpenTheme
		{
			get { return GetClassType(this, "SectionContentOpenTheme"); }
			set { SetPropertyValue("SectionContentOpenTheme", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[ReadOnly(true)]
		[Description("Section Content Closed Class")]
		[Category("Theme")]
		public ClassType SectionContentCloseTheme
		{
			get { return GetClassType(this, "SectionContentCloseTheme"); }
			set { SetPropertyValue("SectionContentCloseTheme", value); }
		}

		#endregion

		
		#region INodeIsVisibleProperty and INodeGetDefaultValue
		/// <summary>
		/// Any property name not listed here throws WebPanelDesignerException, so every property
		/// carrying BaseDesignerNodeVisibleResolver must have a case.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool isNative = ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.NATIVE);
			switch (propertyName)
			{
				case "Tooltip":
				case "LabelTheme":
				case "SectionTheme":
				case "SectionContentTheme":
					return !isNative;
				case "ResponsiveSizes":
					return isNative;
				case "StartCollapsed":
					// Collapsing only applies when there is content, so the flag is offered only
					// while at least one child exists.
					return this.Children.Count > 0;
				case "LabelOpenTheme":
				case "LabelCloseTheme":
				case "SectionOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionContentCloseTheme":
					// These variants are read only in GetWebForm's with-children branch, so they
					// stay hidden without children and, like the base themes, under native
					// generation.
					if (this.Children.Count <= 0)
						return false;
					return !isNative;
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Reads sibling values from the supplied property bag rather than from this node. It
		/// returns true when a non-null value was produced, and throws for any name it does not
		/// handle.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Label":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one,
					// so "CustomerName" becomes "Customer Name", while "ABCDef" has no such pair
					// and stays unchanged.
					value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "SectionOpenTheme":
					// Appends "Open" to the string form of SectionTheme, so a theme reading
					// Section_LineSeparator gives Section_LineSeparatorOpen; each case below
					// applies the same pattern to its base theme.
					value = new ClassType(this.FormDesignerPart.Model, string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "SectionCloseTheme":
					value = new ClassType(this.FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
					break;
				case "LabelOpenTheme":
					value = new ClassType(this.FormDesignerPart.Model,string.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
					break;
                case "LabelCloseTheme":
                    value = new ClassType(this.FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
                    break;
                case "SectionContentOpenTheme":
					value = new ClassType(this.FormDesignerPart.Model,string.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				case "SectionContentCloseTheme":
					value = new ClassType(this.FormDesignerPart.Model, string.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
					break;
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			// Every handled case assigns a new object or the result of a call, and unknown names
			// throw first; so false is returned only if a helper or Regex result is null.
			return value != null;
		}
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[][] GetRowsCells()
		{
			// Delegates the row and cell layout entirely to WebFormHelper, passing this node.
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// The error carries the node's position so the designer can point at it; returning false
		/// marks this node's data as invalid.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			//Must contain children when generated natively
			if (this.Children.Count == 0 &&
				(this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.NATIVE)
			{
				output.Add(new OutputError(String.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Inside a FiltersNode, only four field-level types are allowed besides the shared layout
		/// containers. Inside an AttributesNode, field-level types are added on top of the general
		/// list, not instead of it. The last four container types are yielded in every case, which
		/// allows separators to nest.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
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
				// SDT variable nodes are accepted only when this node sits inside an SDT context.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}

			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		/// <summary>
		/// Yields nothing inside an AttributesNode or FiltersNode. Elsewhere it offers eight add
		/// commands in the order listed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.IsInsideParentType<AttributesNode>() ||
				this.IsInsideParentType<FiltersNode>())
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

		#region Properties
		
		/// <summary>
		/// Falls back to the base caption when Label is null or empty, so the designer tree never
		/// shows a blank caption for an unlabelled separator.
		/// </summary>
		override public string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (String.IsNullOrEmpty(Label))
					return base.InternalCaption;
				else
					return Label;
			}
		}
		#endregion

		#region IAbstractWebFormGenerator members
		/// <summary>
		/// Registers the content section's control name in the root's NonDeletableTables on every
		/// call, then lets the helper write the responsive layout of the children into the builder.
		/// The same content name is used as the section id in GetWebForm.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			string BeginSection = string.Empty;

			BeginSection = this.GetControlNameFromId("LineSeparatorContent");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(BeginSection);

			StringBuilder sb = new StringBuilder();

			WebFormHelper.GenerateResponsiveAttributesInFormSection(BeginSection, this.ResponsiveSizes, this, ref sb, webFormPart);

			return sb.ToString();
		}
		

		#endregion
		#region IWebFormGenerator members
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, string> divSectionAtributes;

			// A childless node gets a single section holding only the label text block, with no
			// id, tooltip or click handler.
			if (this.Children.Count <= 0)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.SectionTheme != null ? this.SectionTheme.ToString() : string.Empty));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, this.LabelTheme != null ? this.LabelTheme.ToString() : string.Empty, this.Label));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			else
			{
				// The script receives four class names in a fixed order: section open, section
				// close, content open, content close. A null theme is passed as an empty string
				// inside its quotes.
				string onClickScript = string.Format("ChangeDivClassAndColapseDiv(event, '{0}', '{1}', '{2}', '{3}')", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty
																												   , SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty
																												   , SectionContentOpenTheme != null ? SectionContentOpenTheme.ToString() : string.Empty
																												   , SectionContentCloseTheme != null ? SectionContentCloseTheme.ToString() : string.Empty);

				divSectionAtributes = new Dictionary<string, string>();

				// The two branches build the same header and content sections and differ only in
				// which classes they start with. Collapsed uses the Close classes for header,
				// label and content; otherwise the Open classes are used.
				if (this.StartCollapsed)
				{
					divSectionAtributes.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
					divSectionAtributes.Add("class", SectionCloseTheme != null ? SectionCloseTheme.ToString() : string.Empty);
					divSectionAtributes.Add("title", Tooltip);
					divSectionAtributes.Add("onclick", onClickScript);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(divSectionAtributes, this.FormDesignerPart.Model));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, this.LabelCloseTheme != null ? this.LabelCloseTheme.ToString() : string.Empty, this.Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty));
					// Children's markup is written between BeginSection and EndSection, so it ends
					// up inside the content section that the click script toggles.
					WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
				else
				{
					divSectionAtributes.Add("onclick", onClickScript);
					divSectionAtributes.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
					divSectionAtributes.Add("class", SectionOpenTheme != null ? SectionOpenTheme.ToString() : string.Empty);
					divSectionAtributes.Add("title", Tooltip);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(divSectionAtributes, this.FormDesignerPart.Model));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, this.LabelOpenTheme != null ? this.LabelOpenTheme.ToString() : string.Empty, this.Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty));
					WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
			}

			return sb.ToString();
		}

		#endregion

		#region IHelpable
		/// <summary>
		/// Returns a fixed page identifier, shared by every instance of this node type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 19917;
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// Appends five lines of generated code. They create a list item variable, attach it to the
		/// content control's InternalName, copy StartCollapsed and Label, and add the item to the
		/// list variable. Both variable names come from the root WebFormNode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendUserControlLoadCode(StringBuilder sb)
		{
			var webFormNode = (this.FormDesignerPart.RootElement as WebFormNode);
			var varName = (string)webFormNode.GetVariableNameFromId("LineSeparatorControlsListItem");

			sb.AppendLine(string.Format("&{0} = new()", varName));
			sb.AppendLine(string.Format("&{0}.AttachedControl = {1}.InternalName", varName, this.GetControlNameFromId("LineSeparatorContent")));
			// string.Format renders the bool as "True" or "False".
			sb.AppendLine(string.Format("&{0}.StartCollapsed = {1}", varName, this.StartCollapsed));
			// Label is placed between quotes unchanged, so any quote characters inside it reach
			// the generated code as they are.
			sb.AppendLine(string.Format("&{0}.Title = \"{1}\"", varName, this.Label));
			sb.AppendLine(string.Format("&{1}.Add(&{0})", varName, webFormNode.GetVariableNameFromId("LineSeparatorControlsList")));
		}


		#endregion

	}
}

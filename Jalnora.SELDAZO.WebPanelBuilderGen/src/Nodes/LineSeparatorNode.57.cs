/*
 * Defines the designer node for a titled line separator and turns its settings into web form
 * markup or into control load code. Every property is kept in the node's property bag, and the
 * designer asks this node by property name which properties to show (IsVisibleProperty) and how to
 * fill their defaults (GetDefaultValue). The Open and Close theme defaults are built from their
 * base theme by adding a suffix. When the node has children, GetWebForm writes a clickable header
 * section and a content section that start open or closed. Without children it writes only a plain
 * titled section. The root WebFormNode's generator decides which properties are visible and
 * whether an empty separator passes validation.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two ControlDef ids are the ones passed to GetControlNameFromId below: the header id is
	/// used only by GetWebForm, and the content id by GetWebForm, GetAbstractWebForm and
	/// AppendUserControlLoadCode.
	/// </summary>
	[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Label")]
	[ControlDef("LineSeparatorContent", ControlType_Enum.NotResolved, ControlVisibilityType_Enum.Hidden, "LineSeparatorContent_{InternalName}")]
	[ControlDef("LineSeparatorHeader", ControlType_Enum.NotResolved, ControlVisibilityType_Enum.Hidden, "LineSeparatorHeader_{InternalName}")]
	public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		/// <summary>
		/// When Label is empty, InternalCaption falls back to the base caption; its default comes
		/// from InternalName through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver(nameof(InternalName))]
		public string Label
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>(nameof(Label)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(Label), value); }
		}

		/// <summary>
		/// Shown only when the generator is not BootstrapResponsive, and written as the header's
		/// title attribute when the separator has children.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("Maximize/Minimize")]
		[NodePropertyDefinition]
		public string Tooltip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>(nameof(Tooltip)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(Tooltip), value); }
		}

		/// <summary>
		/// Shown only when the node has children; it picks closed or open classes in GetWebForm and
		/// is written into the load code by AppendUserControlLoadCode.
		/// </summary>
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public bool StartCollapsed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>(nameof(StartCollapsed)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(StartCollapsed), value); }
		}

		/// <summary>
		/// Shown only under BootstrapResponsive; its default comes from WebFormHelper, and
		/// GetAbstractWebForm is its only reader here.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(ResponsiveSizes), value); }
		}

		/// <summary>
		/// Base class for the title text block; LabelOpenTheme and LabelCloseTheme default to this
		/// value's text with "Open" or "Close" appended.
		/// </summary>
		[BaseClassType(BaseClassTypesEnum.StyleObjectBaseClass_TextBlock)]
		[DefaultValue("TextBlock_LineSeparator")]
		[Description("Label Class")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[Category("Theme")]
		public ClassType LabelTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)(GetClassType(this, nameof(LabelTheme))); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(LabelTheme), value); }
		}

		/// <summary>
		/// Has a getter only, so its value always comes from the bag, where the default resolver
		/// builds it from LabelTheme plus "Close".
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(nameof(LabelTheme))]
		[ReadOnly(true)]
		[Description("Label Closed Class")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[Category("Theme")]
		public ClassType LabelCloseTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)(GetClassType(this, nameof(LabelCloseTheme))); }
		}

		/// <summary>
		/// Marked read-only for the designer but still has a setter; its default is LabelTheme plus
		/// "Open".
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(nameof(LabelTheme))]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Label Opoen Class")]
		[NodePropertyDefinition]
		[Category("Theme")]
		public ClassType LabelOpenTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)(GetClassType(this, nameof(LabelOpenTheme))); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(LabelOpenTheme), value); }
		}

		/// <summary>
		/// Base class for the header section; SectionOpenTheme and SectionCloseTheme derive from
		/// it, and it is used directly only when there are no children.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[BaseClassType(BaseClassTypesEnum.StyleObjectBaseClass_Section)]
		[DefaultValue("Section_LineSeparator")]
		[Description("Section Class")]
		[NodePropertyDefinition]
		[Category("Theme")]
		public ClassType SectionTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)(GetClassType(this, nameof(SectionTheme))); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(SectionTheme), value); }
		}

		/// <summary>
		/// Defaults to SectionTheme plus "Open"; it is the header's starting class when
		/// StartCollapsed is false.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(nameof(SectionTheme))]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Open Class")]
		[NodePropertyDefinition]
		[Category("Theme")]
		public ClassType SectionOpenTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)(GetClassType(this, nameof(SectionOpenTheme))); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(SectionOpenTheme), value); }
		}

		/// <summary>
		/// Defaults to SectionTheme plus "Close"; it is the header's starting class when
		/// StartCollapsed is true.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(nameof(SectionTheme))]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Closed Class")]
		[NodePropertyDefinition]
		[Category("Theme")]
		public ClassType SectionCloseTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)(GetClassType(this, nameof(SectionCloseTheme))); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(SectionCloseTheme), value); }
		}

		/// <summary>
		/// Base class for the content section wrapping the children; its Open and Close variants
		/// are the ones actually emitted.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[BaseClassType(BaseClassTypesEnum.StyleObjectBaseClass_Section)]
		[DefaultValue("Section_LineSeparatorContent")]
		[Description("Section Content Class")]
		[NodePropertyDefinition]
		[Category("Theme")]
		public ClassType SectionContentTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)(GetClassType(this, nameof(SectionContentTheme))); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(SectionContentTheme), value); }
		}

		/// <summary>
		/// Defaults to SectionContentTheme plus "Open".
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(nameof(SectionContentTheme))]
		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		[Description("Section Content Open Class")]
		[NodePropertyDefinition]
		[Category("Theme")]
		public ClassType SectionContentOpenTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)(GetClassType(this, nameof(SectionContentOpenTheme))); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(SectionContentOpenTheme), value); }
		}

		/// <summary>
		/// Defaults to SectionContentTheme plus "Close".
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(nameof(SectionContentTheme))]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Section Content Closed Class")]
		[NodePropertyDefinition]
		[Category("Theme")]
		[ReadOnly(true)]
		public ClassType SectionContentCloseTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)(GetClassType(this, nameof(SectionContentCloseTheme))); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(SectionContentCloseTheme), value); }
		}

		#region INodeIsVisibleProperty
		/// <summary>
		/// Visibility depends on two facts only: whether the root generator is BootstrapResponsive
		/// and whether this node has children.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The root element is expected to be a WebFormNode; result is true under the
			// responsive generator.
			bool result = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BootstrapResponsive;
			switch (propertyName)
			{
				case nameof(ResponsiveSizes):
					return result;
				case nameof(LabelTheme):
				case nameof(SectionTheme):
				case nameof(SectionContentTheme):
				case nameof(Tooltip):
					return !result;
				case nameof(StartCollapsed):
					// Collapsing applies only when there is content to hide, whatever the
					// generator.
					return this.Children.Count > 0;
				case nameof(LabelOpenTheme):
				case nameof(LabelCloseTheme):
				case nameof(SectionOpenTheme):
				case nameof(SectionCloseTheme):
				case nameof(SectionContentOpenTheme):
				case nameof(SectionContentCloseTheme):
					// The derived open and closed classes are shown only when a collapsible header
					// is generated and the generator is not responsive.
					return this.Children.Count > 0 && !result;
			}
			// Any property not listed above, Label for example, has no visibility rule and raises
			// an exception.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		#endregion

		#region INodeGetDefaultValue
		/// <summary>
		/// Defaults are read from the supplied bag rather than from this node, so a derived theme
		/// follows the base theme value held in that bag.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case nameof(LabelOpenTheme):
					// The base ClassType is formatted into the string and "Open" is appended; the
					// Close and section cases below follow the same pattern.
					value = new ClassType(this.FormDesignerPart.Model, $"{properties.GetPropertyValue<ClassType>(nameof(LabelTheme))}Open");
					break;
				case nameof(ResponsiveSizes):
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case nameof(LabelCloseTheme):
					value = new ClassType(this.FormDesignerPart.Model, $"{properties.GetPropertyValue<ClassType>(nameof(LabelTheme))}Close");
					break;
				case nameof(Label):
					// Inserts a space wherever a lowercase letter is followed by an uppercase one:
					// "CustomerData" becomes "Customer Data", "myHTMLPage" becomes "my HTMLPage",
					// and "ABC" stays unchanged.
					value = Regex.Replace(properties.GetPropertyValue<string>(nameof(InternalName)), "([a-z])([A-Z])", "$1 $2");
					break;
				case nameof(SectionContentCloseTheme):
					value = new ClassType(this.FormDesignerPart.Model, $"{properties.GetPropertyValue<ClassType>(nameof(SectionContentTheme))}Close");
					break;
				case nameof(SectionOpenTheme):
					value = new ClassType(this.FormDesignerPart.Model, $"{properties.GetPropertyValue<ClassType>(nameof(SectionTheme))}Open");
					break;
				case nameof(SectionCloseTheme):
					value = new ClassType(this.FormDesignerPart.Model, $"{properties.GetPropertyValue<ClassType>(nameof(SectionTheme))}Close");
					break;
				case nameof(SectionContentOpenTheme):
					value = new ClassType(this.FormDesignerPart.Model, $"{properties.GetPropertyValue<ClassType>(nameof(SectionContentTheme))}Open");
					break;
				// Tooltip, StartCollapsed and the three base themes take their defaults from
				// DefaultValue attributes, so asking here for them, or for any other name, throws.
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			// Returns false only when the chosen resolver produced null.
			return value != null;
		}
		#endregion

		#region IGetRowsCells
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[][] GetRowsCells()
		{
			// The row and cell layout is computed entirely by the shared helper for this node.
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion

		#region UDMDecorator
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Under the responsive generator a separator with no children is an error; other
			// generators accept it and render a plain titled section.
			if (this.Children.Count == 0 && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BootstrapResponsive)
			{
				// The message carries both InternalName and Label, and the position points the
				// designer at this node.
				output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Error, new IPosition[] { new FormDesignerPosition((BaseDesignerNode)this) }));
				return false;
			}
			return true;
		}

		/// <summary>
		/// The allowed children depend on context; a Filters ancestor is checked first, so a node
		/// under both a Filters and an Attributes ancestor gets the Filters list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.IsInsideParentType<FiltersNode>())
			{
				// Inside filters only these field-level controls are added to the container types
				// that every context allows.
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				if (this.IsInsideParentType<AttributesNode>())
				{
					// Inside an attributes section the field-level controls, including
					// AttributeNode, come before the general content types that follow.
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
				// SDT variables are offered only when the node sits inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}

			// These containers are allowed in every context, including LineSeparatorNode itself,
			// so separators can nest.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
		#endregion

		#region IGetCommands
		/// <summary>
		/// Inside an attributes or filters section no commands are offered; everywhere else the
		/// same eight add commands are returned in this order.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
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
		#endregion

		#region BaseDesignerNodeAttributes

		/// <summary>
		/// An empty or null Label falls back to the base caption, so the tree never shows an empty
		/// name.
		/// </summary>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (string.IsNullOrEmpty(this.Label))
					return base.InternalCaption;
				else
					return this.Label;
			}
		}

		/// <summary>
		/// The content control name is added to the root's NonDeletableTables before the responsive
		/// markup is produced from ResponsiveSizes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			var abstractWebForm = new StringBuilder();
			WebFormNode node = (this.FormDesignerPart.RootElement as WebFormNode);
			string idClass = GetControlNameFromId("LineSeparatorContent");
			node.NonDeletableTables.Add(idClass);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(idClass, ResponsiveSizes, this, ref abstractWebForm, webFormPart);

			return abstractWebForm.ToString();
		}

		/// <summary>
		/// The header's onclick passes four classes in a fixed order (section open, section close,
		/// content open, content close) in both branches; only the header, text block and content
		/// classes used at first differ with StartCollapsed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			var webForm = new StringBuilder();
			Dictionary<string, string> attributes;
			if (this.Children.Count > 0)
			{
				attributes = new Dictionary<string, string>();
				// In the collapsed start the header, text block and content use their Close
				// classes, and the content section gets the LineSeparatorContent control name.
				if (StartCollapsed)
				{
					//section header
					attributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					// A missing theme becomes an empty string, so the class attribute and the
					// script arguments are always present.
					attributes.Add("class", SectionCloseTheme?.ToString() ?? string.Empty);
					attributes.Add("title", Tooltip);
					attributes.Add("onclick", string.Format("ChangeDivClassAndColapseDiv(event, '{0}', '{1}', '{2}', '{3}')", SectionOpenTheme?.ToString() ?? string.Empty, SectionCloseTheme?.ToString() ?? string.Empty, SectionContentOpenTheme?.ToString() ?? string.Empty, SectionContentCloseTheme?.ToString() ?? string.Empty));
					webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributes, this.FormDesignerPart.Model));

					//TextBlock
					webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, LabelCloseTheme?.ToString() ?? string.Empty, this.Label));
					// Closing the header here makes the content section its sibling, not its
					// child.
					webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

					//section content
					webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentCloseTheme?.ToString() ?? string.Empty));
				}
				else
				{
					//section header
					attributes.Add("onclick", string.Format("ChangeDivClassAndColapseDiv(event, '{0}', '{1}', '{2}', '{3}')", SectionOpenTheme?.ToString() ?? string.Empty, SectionCloseTheme?.ToString() ?? string.Empty, SectionContentOpenTheme?.ToString() ?? string.Empty, SectionContentCloseTheme?.ToString() ?? string.Empty));
					// Same header as the collapsed branch, but it starts with the Open classes.
					attributes.Add("id", GetControlNameFromId("LineSeparatorHeader"));
					attributes.Add("class", SectionOpenTheme?.ToString() ?? string.Empty);
					attributes.Add("title", Tooltip);
					webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(attributes, this.FormDesignerPart.Model));

					//TextBlock
					webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, LabelOpenTheme?.ToString() ?? string.Empty, this.Label));
					webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

					//section content
					webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(GetControlNameFromId("LineSeparatorContent"), SectionContentOpenTheme?.ToString() ?? string.Empty));
				}

				//attributes
				WebFormHelper.GenerateAttributesInFormSection(this, ref webForm, webFormPart);
				// Closes the content section opened in either branch after the children have been
				// written inside it.
				webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			else
			{
				// With no children there is no id, tooltip or click handler, only the base section
				// and label classes.
				webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(SectionTheme?.ToString() ?? string.Empty));

				//TextBlock
				webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Empty, LabelTheme?.ToString() ?? string.Empty, this.Label));
				webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			return webForm.ToString();
		}

		/// <summary>
		/// A fixed help page id, not derived from node state.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 19917;
		}

		#endregion

		#region WebFormHelper

		/// <summary>
		/// Writes five load statements that create a list item, link it to the content control's
		/// InternalName, set its collapsed state and title, and add it to the root's list variable.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
			string tempVar = webFormNode.GetVariableNameFromId("LineSeparatorControlsListItem");
			sb.AppendLine($"&{tempVar} = new()");
			sb.AppendLine($"&{tempVar}.AttachedControl = {GetControlNameFromId("LineSeparatorContent")}.InternalName");
			// A bool interpolates as "True" or "False", so the emitted line reads, for example,
			// "StartCollapsed = False".
			sb.AppendLine($"&{tempVar}.StartCollapsed = {StartCollapsed}");
			// The label is placed between double quotes exactly as stored.
			sb.AppendLine($"&{tempVar}.Title = \"{Label}\"");
			sb.AppendLine($"&{webFormNode.GetVariableNameFromId("LineSeparatorControlsList")}.Add(&{tempVar})");
		}

		#endregion
	}
}

/*
 * Models a collapsible titled separator in the web panel designer: a header section holding a
 * title text block, and a content section that holds the node's children. The theme properties get
 * their defaults from GetDefaultValue, which derives each Open and Close class from a base class.
 * IsVisibleProperty shows or hides each property by the root form's generator and by whether the
 * node has children. GetWebForm writes markup whose header carries a client-side onclick toggle.
 * GetAbstractWebForm writes a section layout with no handler and relies on the code from
 * AppendLineSeparatorInitializtionCode and GenerateTitleClickEvent for the collapsed start and the
 * toggle.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.Common;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common.Csharp;
using System.Text.RegularExpressions;
using System.Collections.Generic;

using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Diagnostics;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Resources;

using Jalnora.SELDAZO.Resources;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Def;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;

using Jalnora.SELDAZO.WebPanelBuilderGen.Def;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Exception;
using Artech.Common.Framework.Storage;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Common.Location;
using System.Linq;
using Artech.Common.Model.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
		/// <summary>
		/// Each ControlDef declares a template control whose name ends in the node's InternalName.
		/// The ids passed to GetControlNameFromId below are the first arguments here. The
		/// TitleClick MethodDef binds the title text block's Click event, and
		/// GenerateTitleClickEvent fills its body.
		/// </summary>
		[ControlDef("LineSeparatorContent", ControlType_Enum.Template, ControlVisibilityType_Enum.ReadWrite, "LineSeparatorContent_{InternalName}", false)]
		[ControlDef("LineSeparatorHeader", ControlType_Enum.Template, ControlVisibilityType_Enum.ReadWrite, "LineSeparatorHeader_{InternalName}", false)]
		[ControlDef("LineSeparatorTitleTextblock", ControlType_Enum.Template, ControlVisibilityType_Enum.ReadWrite, "LineSeparatorTitle_{InternalName}", false)]
		[ControlDef("LineSeparatorContainer", ControlType_Enum.Template, ControlVisibilityType_Enum.ReadWrite, "LineSeparatorContainer_{InternalName}", false)]
		[MethodDef("TitleClick", MethodType_Enum.EventTemplate, MethodVisibilityType_Enum.ReadWrite, "LineSeparatorTitle_{InternalName}.Click", true)]
		[NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
		public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{

		#region Properties

		/// <summary>
		/// The default resolver routes to the Label branch of GetDefaultValue, which builds a
		/// readable title from InternalName. InternalCaption also falls back to the base caption
		/// when this value is null or empty.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		public String Label
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<String>("Label");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Label", value);
			}
		}

		/// <summary>
		/// The default string is used as the header's title attribute in GetWebForm.
		/// IsVisibleProperty shows it only when the generator is not GeneXus.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("Maximize/Minimize")]
		public String Tooltip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<String>("Tooltip");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Tooltip", value);
			}
		}

		/// <summary>
		/// Selects the closed classes in GetWebForm and emits the hide lines in
		/// AppendLineSeparatorInitializtionCode. IsVisibleProperty hides it while the node has no
		/// children, because nothing can collapse then.
		/// </summary>
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public bool StartCollapsed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<Boolean>("StartCollapsed");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("StartCollapsed", value);
			}
		}

		/// <summary>
		/// Consumed only by GetAbstractWebForm, which passes it to the responsive section
		/// generator. IsVisibleProperty shows it only for the GeneXus generator, and its default
		/// comes from WebFormHelper.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ResponsiveSizes", value);
			}
		}

		/// <summary>
		/// Base class for the title text block. A separator with no children uses it as is, and the
		/// derived LabelOpenTheme and LabelCloseTheme defaults append Open or Close to its text.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseClassType(BaseClassTypesEnum.LineSeparatorLabel)]
		[DefaultValue("TextBlock_LineSeparator")]
		[Category("Theme")]
		[Description("Label Class")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType LabelTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetClassType(this, "LabelTheme");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("LabelTheme", value);
			}
		}

		/// <summary>
		/// Read-only with no setter, so its value always comes from the default resolver or
		/// whatever GetClassType returns. With LabelTheme text TextBlock_LineSeparator, the default
		/// is TextBlock_LineSeparatorClose.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		[Category("Theme")]
		[Description("Label Closed Class")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType LabelCloseTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetClassType(this, "LabelCloseTheme");
			}
		}

		/// <summary>
		/// Marked read-only for the property grid but still settable in code. Its default appends
		/// Open to the LabelTheme text, giving TextBlock_LineSeparatorOpen from the stated default.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		[Category("Theme")]
		[Description("Label Opoen Class")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType LabelOpenTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetClassType(this, "LabelOpenTheme");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("LabelOpenTheme", value);
			}
		}

		/// <summary>
		/// Header section class used only when the node has no children. The Open and Close header
		/// classes used for collapsible output derive from it.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseClassType(BaseClassTypesEnum.Section)]
		[DefaultValue("Section_LineSeparator")]
		[Category("Theme")]
		[Description("Section Class")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetClassType(this, "SectionTheme");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("SectionTheme", value);
			}
		}

		/// <summary>
		/// Default is the SectionTheme text with Open appended, for example
		/// Section_LineSeparatorOpen. It is the header class when the separator starts expanded,
		/// and the first class argument of the onclick call.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		[Category("Theme")]
		[Description("Section Open Class")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionOpenTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetClassType(this, "SectionOpenTheme");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("SectionOpenTheme", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		[Category("Theme")]
		[Description("Section Closed Class")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionCloseTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetClassType(this, "SectionCloseTheme");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("SectionCloseTheme", value);
			}
		}

		/// <summary>
		/// Base class for the content section around the children. SectionContentOpenTheme and
		/// SectionContentCloseTheme derive from it by appending Open or Close.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseClassType(BaseClassTypesEnum.Section)]
		[DefaultValue("Section_LineSeparatorContent")]
		[Category("Theme")]
		[Description("Section Content Class")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionContentTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetClassType(this, "SectionContentTheme");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("SectionContentTheme", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		[Category("Theme")]
		[Description("Section Content Open Class")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionContentOpenTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetClassType(this, "SectionContentOpenTheme");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("SectionContentOpenTheme", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[BaseDesignerNodeVisibleResolver("")]
		[ReadOnly(true)]
		[Category("Theme")]
		[Description("Section Content Closed Class")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionContentCloseTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetClassType(this, "SectionContentCloseTheme");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("SectionContentCloseTheme", value);
			}
		}
		#endregion

		#region INodeIsVisibleProperty implementation
		/// <summary>
		/// Answers every property that carries a visible resolver attribute in this class. Any
		/// other name throws WebPanelDesignerException rather than returning false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(String propertyName, IPropertyBag propertyBag)
		{
			// The generator is read from the designer root on every call, so switching generators
			// changes visibility without changing this node.
			bool isGeneXusGenerator = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus;
			switch (propertyName)
			{
				case "LabelTheme":
				case "Tooltip":
				case "SectionTheme":
				case "SectionContentTheme":
					return !isGeneXusGenerator;
				// Collapsing only makes sense once there is content to hide.
				case "StartCollapsed":
					return this.Children.Count > 0;
				case "ResponsiveSizes":
					return isGeneXusGenerator;
				// The derived state classes are shown only when they would be used: collapsible
				// output, which needs children, under the non-GeneXus generator.
				case "LabelCloseTheme":
				case "LabelOpenTheme":
				case "SectionOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionContentCloseTheme":
					return this.Children.Count > 0 && !isGeneXusGenerator;
				default:
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion

		#region INodeGetDefaultValue implementation
		/// <summary>
		/// Returns true with the computed value for each property that has a default resolver
		/// attribute here. Unknown names throw instead of returning false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(String propertyName, IPropertyBag properties, out Object value)
		{
			#region Label
			if (propertyName == "Label")
			{
				// Inserts a space at each lower-to-upper case boundary, so an InternalName of
				// CustomerOrders becomes the title Customer Orders.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", @"$1 $2");
				return value != null;
			}
			#endregion
			#region LabelCloseTheme
			else if (propertyName == "LabelCloseTheme")
			{
				// string.Format turns the LabelTheme ClassType into text and appends Close, and
				// the result is wrapped in a new ClassType bound to this model. The five branches
				// below follow the same pattern with their own base class and suffix.
				value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("LabelTheme")));
				return value != null;
			}
			#endregion
			#region LabelOpenTheme
			else if (propertyName == "LabelOpenTheme")
			{
				value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("LabelTheme")));
				return value != null;
			}
			#endregion
			#region SectionOpenTheme
			else if (propertyName == "SectionOpenTheme")
			{
				value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("SectionTheme")));
				return value != null;
			}
			#endregion
			#region SectionCloseTheme
			else if (propertyName == "SectionCloseTheme")
			{
				value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("SectionTheme")));
				return value != null;
			}
			#endregion
			#region SectionContentOpenTheme
			else if (propertyName == "SectionContentOpenTheme")
			{
				value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.Model, string.Format("{0}Open", properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("SectionContentTheme")));
				return value != null;
			}
			#endregion
			#region SectionContentCloseTheme
			else if (propertyName == "SectionContentCloseTheme")
			{
				value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.Model, string.Format("{0}Close", properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("SectionContentTheme")));
				return value != null;
			}
			#endregion
			#region ResponsiveSizes
			else if (propertyName == "ResponsiveSizes")
			{
				// The responsive sizes default is computed by the helper from this node.
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				return value != null;
			}
			#endregion
			else
			{
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion

		#region IGetRowsCells implementation
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion

		#region Validation and children
		/// <summary>
		/// Under the GeneXus generator a separator must have children. The error names both the
		/// internal name and the label and points at this node, and validation fails. Other
		/// generators accept an empty separator, which GetWebForm renders as a plain titled
		/// section.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.Children.Count == 0 && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus)
			{
				output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		/// <summary>
		/// The allowed child types depend on the nearest relevant ancestor. The filters check comes
		/// first, so a separator under a filters node gets the short list even if it is also under
		/// attributes. The four container types at the end are allowed in every case, so separators
		/// can nest.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes node, the field-level types are added before the general
				// list.
				if (this.IsInsideParentType<AttributesNode>())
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
		#endregion

		#region Commands
		/// <summary>
		/// The add-from-source commands are offered only outside attributes and filters. Inside
		/// either of them the sequence is empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
				yield break;

			// The eight commands are yielded in a fixed order: three grid sources, three attribute
			// sources, then SDT and multiple selection. The order presumably sets the order the
			// designer shows them in.
			yield return new Commands.CommandAddGridFromTransaction();

			yield return new Commands.CommandAddGridFromDataProvider();

			yield return new Commands.CommandAddGridFromSDT();

			yield return new Commands.CommandAddAttributesFromTransaction();

			yield return new Commands.CommandAddAttributesFromDataProvider();

			yield return new Commands.CommandAddAttributesFromSDT();

			yield return new Commands.CommandAddSDT();

			yield return new Commands.CommandAddMultipleSelection();
		}
		#endregion

		#region Caption
		/// <summary>
		/// Shows the user title in the designer tree, and falls back to the base caption when no
		/// label is set.
		/// </summary>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return String.IsNullOrEmpty(this.Label) ? base.InternalCaption : this.Label;
			}
		}
		#endregion

		#region IAbstractWebFormGenerator implementation

		/// <summary>
		/// Builds the layout as a container section with two items: a header section holding the
		/// title, and an item filled by the responsive generator for the children. The open classes
		/// are always written here; a collapsed start comes from the lines
		/// AppendLineSeparatorInitializtionCode emits.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			WebFormNode wf = this.FormDesignerPart.RootElement as WebFormNode;
			// The content section's name is registered as non-deletable on the root form before
			// any layout is written. It is also the name passed to the responsive generator, which
			// ties the two together.
			string section = this.GetControlNameFromId("LineSeparatorContent");
			wf.NonDeletableTables.Add(section);

			sb = new StringBuilder();
			// Each Begin call must be matched by its End call in reverse order. Dropping one
			// unbalances the nesting of the container, item and header sections.
			sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContainer"), null));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", this.Label));
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.BeginSectionItem());
			// The helper appends the content section itself, with the children laid out by
			// ResponsiveSizes, through the shared builder passed by ref.
			WebFormHelper.GenerateResponsiveAttributesInFormSection
				(section, "Section_LineSeparatorContentOpen", this.ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());

			return sb.ToString();
		}
		#endregion

		#region IWebFormGenerator implementation

		/// <summary>
		/// Produces the markup directly. With children, the header section carries an onclick
		/// toggle and the content section uses the Open or Close classes that StartCollapsed
		/// selects. Without children, only a themed section with the title text block is written,
		/// with no content or handler.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			Dictionary<string,string> sectionParams1, sectionParams2;

			sb = new StringBuilder();
			if (this.Children.Count > 0)
			{
				// Passes the four state classes to the client script in the order header open,
				// header close, content open, content close. A missing class becomes an empty
				// quoted string, giving for example ChangeDivClassAndColapseDiv(event,
				// 'Section_LineSeparatorOpen', '', ...).
				string onClick = "ChangeDivClassAndColapseDiv(event, '" + (this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty) + "', '" + (this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty) + "', '" + (this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty) + "', '" + (this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty) + "')";

				// The two branches differ only in using the Close or Open classes for the header,
				// title and content, so the initial render matches the requested state.
				if (this.StartCollapsed)
				{
					sectionParams1 = new Dictionary<string, string>();
					sectionParams1.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
					sectionParams1.Add("class", this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty);
					sectionParams1.Add("title", this.Tooltip);
					sectionParams1.Add("onclick", onClick);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(sectionParams1, this.FormDesignerPart.Model));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelCloseTheme != null ? this.LabelCloseTheme.ToString() : string.Empty, this.Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty));
					// Children are rendered into the content section between its Begin and End
					// calls, so the toggle hides or shows all of them together.
					WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
				else
				{
					sectionParams2 = new Dictionary<string, string>();
					sectionParams2.Add("onclick", onClick);
					sectionParams2.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
					sectionParams2.Add("class", this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty);
					sectionParams2.Add("title", this.Tooltip);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(sectionParams2, this.FormDesignerPart.Model));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelOpenTheme != null ? this.LabelOpenTheme.ToString() : string.Empty, this.Label));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty));
					WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
			}
			else
			{
				// Without children there is nothing to collapse, so the base SectionTheme and
				// LabelTheme classes are used and the header gets no id, tooltip or handler.
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.SectionTheme != null ? this.SectionTheme.ToString() : string.Empty));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelTheme != null ? this.LabelTheme.ToString() : string.Empty, this.Label));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}

			return sb.ToString();
		}
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 19917;
		}

		#region Generation
		/// <summary>
		/// Writes startup statements only when StartCollapsed is set. They hide the content control
		/// and give it and the header the Close style classes, matching the Else-free half of
		/// GenerateTitleClickEvent. When the flag is false, nothing is appended.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
		{
			if (this.StartCollapsed)
			{
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
			}
		}

		/// <summary>
		/// Builds the TitleClick event body as an If/Else that inverts the content's Visible flag
		/// and swaps the content and header between the Close and Open style classes. With no
		/// children it returns null, matching the collapsible output that only exists when there
		/// are children.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateTitleClickEvent()
		{
			if (this.Children.Any())
			{
				StringBuilder sb = new StringBuilder();
				// The current visibility of the content control decides the branch, so repeated
				// clicks alternate between the closed and open states.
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
			else
				return null;
		}

		/// <summary>
		/// The TitleClick method takes no parameters, so null is returned for any method
		/// definition.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returns false for every method, so user-edited parameters are not preserved.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion
	}
}

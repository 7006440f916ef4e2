/*
 * Defines a designer node for a titled separator that can fold its child controls away. It keeps
 * its title, collapse flag, responsive sizes and style classes in the node's property bag.
 * IsVisibleProperty and GetDefaultValue answer the property grid by property name, and derive each
 * Open and Close class by adding a suffix to a base class. GetWebForm and GetAbstractWebForm write
 * a header section with the title and a content section with the children. GenerateTitleClickEvent
 * and AppendLineSeparatorInitializtionCode write code lines that show or hide that content section
 * at run time.
 */
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using System.ComponentModel;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics.Extensibility;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.ComponentModel.Design;
using Jalnora.SELDAZO.Common.Descriptors;
using Jalnora.Common.Drawing.Action;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using LanviRa.Resources;
using Jalnora.Common.Events;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Features;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Descriptors;
using Jalnora.Genexus.Common.Parts;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription="ControlName", CaptionProperties="Label")]
	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LineSeparatorContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Static, "LineSeparatorContainer_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LineSeparatorTitleTextblock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Static, "LineSeparatorTitle_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LineSeparatorHeader", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Static, "LineSeparatorHeader_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LineSeparatorContent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Static, "LineSeparatorContent_{InternalName}", false)]
	
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("TitleClick", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Static, "LineSeparatorTitle_{InternalName}.Click", true)]
	public class LineSeparatorNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IMethodsGenerator, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Properties
		
		// Title shown in the header and used as the caption. Its default comes from
		// GetDefaultValue, which splits the InternalName at lower-to-upper case changes.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
        public string Label
        {
            get { return GetPropertyValue<string>("Label"); }
            set { SetPropertyValue("Label", value); }
        }

        // Sent as the header's title attribute in GetWebForm. IsVisibleProperty shows it only when
        // the root form uses a generator other than the one it tests.
        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("Maximize/Minimize")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }

		// Read by GetWebForm and AppendLineSeparatorInitializtionCode to pick the closed layout.
		// It is shown only while the node has children, because without children there is nothing
		// to fold.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

		// Passed to the responsive content builder in GetAbstractWebForm. Its default is computed
		// by a WebFormHelper call in GetDefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }


		#region Theme

		// Base class for the title. The Open and Close label classes take their defaults from it,
		// so changing it moves both derived classes.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.TextBlock)]
		[Description("Label Class")]
		[DefaultValue("TextBlock_LineSeparator")]
		[Category("Theme")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType LabelTheme
		{
			get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "LabelTheme"); }
			set { SetPropertyValue("LabelTheme", value); }
		}

		// Has no setter and is marked ReadOnly. Its value comes only from the default resolver, as
		// LabelTheme plus "Close".
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[Description("Label Closed Class")]
		[Category("Theme")]
		[ReadOnly(true)]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType LabelCloseTheme
		{
			get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "LabelCloseTheme"); }
		}

		// Defaults to LabelTheme plus "Open". It is used for the title when children exist and the
		// node starts expanded.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("LabelTheme")]
		[Description("Label Opoen Class")]
		[Category("Theme")]
		[ReadOnly(true)]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType LabelOpenTheme
		{
			get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "LabelOpenTheme"); }
			set { SetPropertyValue("LabelOpenTheme", value); }
		}

		// Base class for the header section. Its value alone is used when the node has no
		// children, and it is the root of the Open and Close section classes.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.Section)]
		[Description("Section Class")]
		[DefaultValue("Section_LineSeparator")]
		[Category("Theme")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionTheme
		{
			get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "SectionTheme"); }
			set { SetPropertyValue("SectionTheme", value); }
		}

		// Class of the header section while expanded. It is also the first argument of the client
		// onclick call in GetWebForm.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[Description("Section Open Class")]
		[Category("Theme")]
		[ReadOnly(true)]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionOpenTheme
		{
			get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "SectionOpenTheme"); }
			set { SetPropertyValue("SectionOpenTheme", value); }
		}

		// Class of the header section while collapsed. GetWebForm writes it as the header class
		// when StartCollapsed is true.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionTheme")]
		[Description("Section Closed Class")]
		[Category("Theme")]
		[ReadOnly(true)]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionCloseTheme
		{
			get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "SectionCloseTheme"); }
			set { SetPropertyValue("SectionCloseTheme", value); }
		}

		// Base class for the section that wraps the children. Its Open and Close variants are the
		// two classes the content section switches between.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.Section)]
		[Description("Section Content Class")]
		[DefaultValue("Section_LineSeparatorContent")]
		[Category("Theme")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionContentTheme
		{
			get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "SectionContentTheme"); }
			set { SetPropertyValue("SectionContentTheme", value); }
		}

		// Defaults to SectionContentTheme plus "Open". It is the content class in the expanded
		// layout and the third onclick argument.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[Description("Section Content Open Class")]
		[Category("Theme")]
		[ReadOnly(true)]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionContentOpenTheme
        {
            get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "SectionContentOpenTheme"); }
            set { SetPropertyValue("SectionContentOpenTheme", value); }
        }

		// Defaults to SectionContentTheme plus "Close". It is the content class in the collapsed
		// layout and the last onclick argument.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
		[Description("Section Content Closed Class")]
		[Category("Theme")]
		[ReadOnly(true)]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionContentCloseTheme
		{
			get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "SectionContentCloseTheme"); }
			set { SetPropertyValue("SectionContentCloseTheme", value); }
		}
		


		#endregion
		#endregion
		
		#region Interfaces
		
		#region INodeIsVisibleProperty Members
        // Decides grid visibility from the child count and from the root form's generator. Any
        // property name not listed in the switch throws instead of returning false, so each
        // property carrying a visible resolver needs a case here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
			// Reads the root WebFormNode's generator once. The ordinary theme properties are
			// hidden when it matches, and ResponsiveSizes is shown only when it matches.
			bool isGenerated = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXusEnergy;

            switch (propertyName)
            {
                case "StartCollapsed":
                    return (this.Children.Count > 0);

                case "Tooltip":
                case "LabelTheme":
                case "SectionTheme":
				case "SectionContentTheme":
					return !isGenerated;

				case "ResponsiveSizes":
					return isGenerated;

				case "SectionOpenTheme":
				case "SectionCloseTheme":
				case "SectionContentOpenTheme":
				case "SectionContentCloseTheme":
				case "LabelOpenTheme":
				case "LabelCloseTheme":
					// The derived Open and Close classes only matter for the collapsible layout,
					// so they need children as well as the non-matching generator.
					return (this.Children.Count > 0) && !isGenerated;
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }
        #endregion

		#region INodeGetDefaultValue Members
        // Returns true only when it produced a non-null value. Every ClassType case builds a new
        // object and so returns true; only the ResponsiveSizes result can make it false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Label":
                    // Puts a space between a lowercase letter and the uppercase letter after it.
                    // For example, "CustomerInfo" becomes "Customer Info", while "myXMLData"
                    // becomes "my XMLData" because only the y-X boundary matches.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    break;                  
				case "LabelOpenTheme":
                    // Formats the base class with a suffix. For example, "TextBlock_LineSeparator"
                    // gives "TextBlock_LineSeparatorOpen". If the base is null, string.Format
                    // writes it as empty and the result is just "Open".
                    value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType((KBModel)Model, string.Format("{0}Open", (object)properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("LabelTheme")));
                    break;
                case "LabelCloseTheme":
                    value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType((KBModel)Model, string.Format("{0}Close", (object)properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("LabelTheme")));
					break;
				case "SectionOpenTheme":
					value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType((KBModel)Model, string.Format("{0}Open", (object)properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("SectionTheme")));
					break;
				case "SectionCloseTheme":
					value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType((KBModel)Model, string.Format("{0}Close", (object)properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("SectionTheme")));
					break;
                case "SectionContentOpenTheme":
                    value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType((KBModel)Model, string.Format("{0}Open", (object)properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("SectionContentTheme")));
                    break;
                case "SectionContentCloseTheme":
                    value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType((KBModel)Model, string.Format("{0}Close", (object)properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("SectionContentTheme")));
                    break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;

				default:
                    value = null;
                    // Unknown names are reported as a designer exception. The out value is set
                    // first because C# requires it to be assigned on every path.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

			return value != null;
        }        
		#endregion

		#region IGetRowsCells Members

		// Delegates the row and cell layout of this node entirely to WebFormHelper.
		public string[][] GetRowsCells()
        {
			return WebFormHelper.GetRowsCells(this);
        }        
		#endregion
		#endregion
		
		#region Validations
		// Under the generator tested in IsVisibleProperty, a separator with no children is an
		// error. The message carries the internal name and label, and the position points back to
		// this node.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.Children.Count == 0 && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXusEnergy)	
			{
				output.Add(new OutputError(string.Format(Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}
		#endregion		

		#region Childs Definition
        // Yields child types lazily, so the parent checks run again on each enumeration. The four
        // container types at the end are allowed in every context, so separators, groups, columns
        // and tabs can nest inside one another.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
			// Inside a filters container only these four leaf types and the four containers below
			// are offered.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes container, attribute-level leaves come first, and the full
				// list of page-level types still follows.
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
				// SDT variable nodes are offered only when this node sits within an SDT, as
				// CommonHelpers reports.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
        }        
		#endregion
		
		#region Commands Definition
		// Yields no commands inside attributes or filters containers, so the grid and attribute
		// creation commands appear only at page level.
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
		
		#region Caption
        // Shows the Label in the designer tree, and falls back to the base caption when the label
        // is null or empty.
        public override string InternalCaption
        {
            get 
            {
                if (String.IsNullOrEmpty(Label))
                    return base.InternalCaption;

                return Label;
            }
        }
        #endregion

		#region IWebFormGenerator Members

		// Builds the abstract layout as an outer container section with two items: the header
		// section holding the title, and the content item holding the children. The classes
		// written here are always the Open variants. Collapsing is left to the code lines from
		// AppendLineSeparatorInitializtionCode.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The content name is added to the root form's NonDeletableTables before any markup is
			// written.
			string contentName = base.GetControlNameFromId("LineSeparatorContent");
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(contentName);

			StringBuilder wfSB = new StringBuilder();

			#region Header

			wfSB.Append(WebLayoutHelper.BeginSection(base.GetControlNameFromId("LineSeparatorContainer"), null));
			wfSB.Append(WebLayoutHelper.BeginSectionItem());
			wfSB.Append(WebLayoutHelper.BeginSection(base.GetControlNameFromId("LineSeparatorHeader"), "Section_LineSeparatorOpen"));
			wfSB.Append(WebLayoutHelper.BeginSectionItem());
			wfSB.Append(WebLayoutHelper.TextBlock(base.GetControlNameFromId("LineSeparatorTitleTextblock"), "TextBlock_LineSeparatorOpen", Label));				
			wfSB.Append(WebLayoutHelper.EndSectionItem());
			wfSB.Append(WebLayoutHelper.EndSection());
			// This closes only the header item. The container section opened first stays open
			// until the content item is added.
			wfSB.Append(WebLayoutHelper.EndSectionItem());

			#endregion

			#region Content

			wfSB.Append(WebLayoutHelper.BeginSectionItem());
			// Child controls are written into the content section through the responsive helper,
			// which gets the sizes and appends directly to wfSB.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(contentName, "Section_LineSeparatorContentOpen", ResponsiveSizes, this, ref wfSB, webFormPart);
			wfSB.Append(WebLayoutHelper.EndSectionItem());				
			// Closes the outer container section opened at the start of the header block.
			wfSB.Append(WebLayoutHelper.EndSection());

			#endregion

			return wfSB.ToString();
		}        

        // Writes one of three shapes. With children it writes a clickable header plus a content
        // section, using the Close classes when StartCollapsed is true and the Open classes
        // otherwise. With no children it writes a plain section holding the title. Each null theme
        // becomes an empty class string.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder wfSB = new StringBuilder();
			Dictionary<string, string> labelAttributes;

			if (this.Children.Count > 0)
			{
				if (StartCollapsed)
				{
					labelAttributes = new Dictionary<string, string>();
					labelAttributes.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
					labelAttributes.Add("class", this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty);
					labelAttributes.Add("title", this.Tooltip);
					// The header's onclick passes four classes in a fixed order: section open,
					// section close, content open, content close. With the default themes this is
					// 'Section_LineSeparatorOpen', 'Section_LineSeparatorClose',
					// 'Section_LineSeparatorContentOpen', 'Section_LineSeparatorContentClose'.
					labelAttributes.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty) + "', '" + 
						(this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty) + "', '" + 
						(this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty) + "', '" + 
						(this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty) + "')");
					wfSB.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(labelAttributes, (KBModel)this.FormDesignerPart.Model));
					wfSB.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelCloseTheme != null ? this.LabelCloseTheme.ToString() : string.Empty, this.Label));
					wfSB.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					// The content section takes the LineSeparatorContent name, and child controls
					// are appended inside it before it closes.
					wfSB.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty));
					WebFormHelper.GenerateAttributesInFormSection(this, ref wfSB, webFormPart);
					wfSB.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
				else
				{
					labelAttributes = new Dictionary<string, string>();
					// Same onclick argument order as the collapsed branch. Only the header, title
					// and content classes differ between the two branches.
					labelAttributes.Add("onclick", "ChangeDivClassAndColapseDiv(event, '" + (this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty) + "', '" + 
						(this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty) + "', '" + 
						(this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty) + "', '" + 
						(this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty) + "')");
					labelAttributes.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
					labelAttributes.Add("class", this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty);
					labelAttributes.Add("title", this.Tooltip);
					wfSB.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(labelAttributes, (KBModel)this.FormDesignerPart.Model));
					wfSB.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelOpenTheme != null ? this.LabelOpenTheme.ToString() : string.Empty, this.Label));
					wfSB.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
					wfSB.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty));
					WebFormHelper.GenerateAttributesInFormSection(this, ref wfSB, webFormPart);
					wfSB.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}
			}
			else
			{
				// With no children there is no header id, tooltip or click handler. Only the base
				// section and label classes are used.
				wfSB.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.SectionTheme != null ? this.SectionTheme.ToString() : string.Empty));
				wfSB.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("LineSeparatorTitleTextblock"), this.LabelTheme != null ? this.LabelTheme.ToString() : string.Empty, this.Label));
				wfSB.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}

            return wfSB.ToString();
        }

		#endregion

		#region UserHelp FEnrichment

		public override int GetHelpPageId()
		{
			return 19917;
		}
		#endregion

		// Adds start-up code only when StartCollapsed is true. It hides the content and switches
		// the content and header to their Close classes, matching the first branch of the title
		// click event.
		internal void AppendLineSeparatorInitializtionCode(StringBuilder sb)
		{
			if (this.StartCollapsed)
			{
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
				sb.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
			}
		}

		#region Method Implementers

		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("TitleClick")]
        public string GenerateTitleClickEvent()
        {
			// With no children nothing can be folded, so no event code is produced and null is
			// returned.
			if (this.Children.Any())
			{
				StringBuilder title = new StringBuilder();

				// Toggles on the content section's current Visible value. Each branch sets
				// visibility and then both classes, so the header and content always switch
				// together.
				title.AppendLine("If " + this.GetControlNameFromId("LineSeparatorContent") + ".Visible");
				title.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = False");
				title.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentClose");
				title.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorClose");
				title.AppendLine("Else");
				title.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Visible = True");
				title.AppendLine(this.GetControlNameFromId("LineSeparatorContent") + ".Class = StyleClass:Section_LineSeparatorContentOpen");
				title.AppendLine(this.GetControlNameFromId("LineSeparatorHeader") + ".Class = StyleClass:Section_LineSeparatorOpen");
				title.AppendLine("EndIf");

				return title.ToString();
			}
			return null;
        }
		#endregion

		#region Method Parameters

		// The title click event takes no parameters, so none are supplied.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;			
		}

		// Returning false means parameters that a user edited on these methods are not kept.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion		
	}
}

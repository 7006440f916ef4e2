/*
 * Designer node for an attributes section of a web panel: it holds attributes, variables, grids
 * and other controls, and emits their form markup and events. The class-level definition
 * attributes use {InternalName} templates to declare the controls, methods and SDT variable whose
 * ids the Control*, EventToggleSubroutine and GetVariableNameFromId calls below resolve. Property
 * values live in the node's property bag. IsVisibleProperty and GetDefaultValue decide visibility
 * and defaults from the form's generator, the parent node, the designer settings and the layout
 * slot. Output is either a legacy HTML table from GetWebForm or a responsive abstract form built
 * through CardComponentGeneratorHelper. The ApplyTransformation methods place that output into
 * matching cells of a layout definition.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Events;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Packages.Editors.UI.Utils;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Common.Helpers.Xml;
using System.Xml.Serialization;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Forms;
using System.ComponentModel;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Title")]
	[MethodDef("TitleClick", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "TextBlock_Attributes_{InternalName}.Click", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.External, "'U_LoadSDT({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "TitleCell_Attributes_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "AttributesContainerTable_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	[ControlDef("Icon", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}", true)]

	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		// Lists the child types the designer accepts. Because this is an iterator, it is
		// re-evaluated on each enumeration, so the SDT-related entries follow the current
		// BasedOnSDT. An SDT-based section also accepts SDT variables and nested attributes
		// sections.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			yield return typeof(VariableNode);
			yield return typeof(AttributeNode);
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
			yield return typeof(ActionNode);
			yield return typeof(ComboNode);
			yield return typeof(TextBlockNode);
			yield return typeof(FreeStyleGridNode);
			yield return typeof(GridNode);
			yield return typeof(LayoutGridNode);
			yield return typeof(LayoutContentNode);
			yield return typeof(WebComponentNode);
			yield return typeof(ActionsNode);
			yield return typeof(EmbeddedPageNode);
			yield return typeof(ImageNode);
			yield return typeof(MultipleSelectionNode);
			yield return typeof(UserRegionNode);
			yield return typeof(QueryViewerNode);

			if (this.BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else
			{
				// A section without its own SDT still accepts SDT variables when its grandparent
				// is a FreeStyleGridNode that has a GridSDT.
				BaseDesignerNode parentNode = this.Parent as BaseDesignerNode;

				if (parentNode != null && parentNode.Parent is FreeStyleGridNode && (parentNode.Parent as FreeStyleGridNode).GridSDT != null)
				{
					yield return typeof(SDTVariableNode);
				}
			}
		}

		#region Overriden Properties

		public override string InternalCaption
		{
			get
			{
				// Inside a grid or multiple-selection node, the section is captioned "Summary"
				// instead of the base caption.
				if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
					return "Summary";
				else
					return base.InternalCaption;
			}
		}

		#endregion

		// Commands offered on this node for filling it from transactions, data providers or SDTs,
		// or for adding a multiple selection.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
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

		#region Properties

		#region Appearance

		// Defaults to an empty string. An empty title hides IconImage, Collapsible and
		// StartCollapsed in IsVisibleProperty, and it selects the without-title default for
		// SectionClass.
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get
			{
				return GetPropertyValue<string>("Title");
			}
			set
			{
				SetPropertyValue("Title", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[Description("Icon")]
		public KBObjectReference IconImage
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("IconImage");
			}
			set
			{
				SetPropertyValue("IconImage", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
		[DefaultValue(false)]
		public bool Collapsible
		{
			get
			{
				return GetPropertyValue<bool>("Collapsible");
			}
			set
			{
				SetPropertyValue("Collapsible", value);
			}
		}


		// Shown only when Title is set and Collapsible is true, matching the "Title:Collapsible"
		// resolver and the check in IsVisibleProperty.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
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

		// Read-only in the property grid. When set, it holds the InternalName of the
		// LayoutDefinitionAttributesNode slot this section fills. It also switches the
		// DescriptionsLayout default to that slot's setting and drives the lookups in the
		// transformation methods.
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get
			{
				return GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				SetPropertyValue("LayoutSlotName", value);
			}
		}

		// Limited to Left or Top; the default is supplied by GetDefaultValue.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
      [NodePropertyDefinition(Values = "{Left;Top}")]
      public string DescriptionsLayout
		{
			get
			{
				return GetPropertyValue<string>("DescriptionsLayout");
			}
			set
			{
				SetPropertyValue("DescriptionsLayout", value);
			}
		}
		#endregion
      
	   // Used by the table output in GetWebForm and visible only for Generator_12. It defaults to
	   // Right under a grid or multiple selection and to Left otherwise.
	   [ BaseDesignerNodeVisibleResolver("OnParentChange")]
      [NodePropertyDefinition]
      public AlignEnum Align
      {
         get { return GetPropertyValue<AlignEnum>("Align"); }
         set { SetPropertyValue("Align", value); }
      }

		// The default from GetDefaultValue switches with Title between the with-title and
		// without-title attributes section classes in the designer settings.
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		public ClassType SectionClass
		{
			get
			{
				return GetClassType(this, "SectionClass");
			}
			set
			{
				SetPropertyValue("SectionClass", value);
			}
		}


		#region SDT

		// When set, the section works on a collection variable of this SDT (see GetVariables) and
		// accepts SDT variable and nested attributes children.
		[Category("SDT")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		public KBObjectReference BasedOnSDT
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("BasedOnSDT");
			}
			set
			{
				SetPropertyValue("BasedOnSDT", value);
			}
		}

		// Together with BasedOnSDT, a non-empty level makes GetLevelSDT return this section's own
		// variable, and it stops GenerateLoadSDTHelperCode from emitting its load placeholder.
		[Category("SDT")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string BasedOnSDTLevel
		{
			get
			{
				return GetPropertyValue<string>("BasedOnSDTLevel");
			}
			set
			{
				SetPropertyValue("BasedOnSDTLevel", value);
			}
		}
		#endregion

		#region Responsive properties
		// Passed to the responsive generation in GetAbstractWebForm. The default comes from
		// WebFormHelper's value for attributes sections.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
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
		#endregion

		// Visibility depends on the generator of the root WebFormNode. Icon, collapsing, section
		// class and responsive sizes apply only to Generator_15, and Align applies only to
		// Generator_12. For example, under Generator_15 with Title "Customer" and Collapsible
		// false, IconImage and Collapsible are shown but StartCollapsed is not.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "IconImage":
				case "Collapsible":
					return (((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Generator_15) && !String.IsNullOrEmpty(this.Title));
				case "StartCollapsed":
					return (((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Generator_15) && !String.IsNullOrEmpty(this.Title) && this.Collapsible);
				case "SectionClass":
				case "ResponsiveSizes":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Generator_15);
				case "Align":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Generator_12);
				case "BasedOnSDT":
				case "BasedOnSDTLevel":

					// The SDT properties are hidden inside a FreeStyleSectionNode unless an SDT is
					// already set, so an existing value stays visible.
					return (!(this.Parent is FreeStyleSectionNode) || this.BasedOnSDT != null);

				default:
					return true;

			}
		}

		// Returns true only when a default was produced. A property with no case here throws
		// WebPanelDesignerException, naming the property and the node path.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "Align":
					if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
						value = AlignEnum.Right;
					else
						value = AlignEnum.Left;
					break;
				case "DescriptionsLayout":
					// Outside a layout slot the designer settings decide; inside a slot, that
					// slot's own default applies.
					if (String.IsNullOrEmpty(this.LayoutSlotName))
						value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout;
					else
						value = GetDescriptionsLayoutFromLayoutObject();
					break;
				case "SectionClass":
					if (String.IsNullOrEmpty(this.Title))
						value = new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
					else
						value = new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
					break;
				default:
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			return (value != null);
		}

		// Looks through the layout definition elements of the nearest LayoutContentNode ancestor
		// for the attributes slot whose InternalName equals LayoutSlotName. Falls back to "Top"
		// when no slot matches.
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			LayoutDefinitionAttributesNode layoutDefAttsNode = GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);

			if (layoutDefAttsNode == null)
			{
				return "Top";
			}

			return layoutDefAttsNode.DefaultDescriptionsLayout;
		}

		#region Events

		// The toggle subroutine, initialization code and title click event are all produced by
		// CardComponentGeneratorHelper from this node and its designer part.
		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
		}

		public void AppendInitializationCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
		}

		// One generated event serves both the TitleClick and CollapsibleImageClick methods, so
		// clicking the title or the image behaves the same.
		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
		}

		#endregion

		#region SDT Support

		internal string BasedOnSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}

		// Resolves the SDT variable name that child SDT variables refer to. With both an SDT and a
		// level, it is this section's own variable. Otherwise it comes from the nearest SDT
		// parent: the main SDT for a grid, or, for an attributes section, that section's own
		// answer, recursing upward. It throws when neither case applies.
		internal string GetLevelSDT()
		{
			if (this.BasedOnSDT != null && !String.IsNullOrEmpty(this.BasedOnSDTLevel))
			{
				return BasedOnSDTVariableName();
			}

			BaseDesignerNode varParent = CommonHelpers.GetParentSDTNode(this) as BaseDesignerNode;

			if (varParent is BaseGridNode)
			{
				return (varParent as BaseGridNode).GetMainSDT();
			}
			else if (varParent is AttributesNode)
			{
				return (varParent as AttributesNode).GetLevelSDT();
			}

			throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));
		}
		#endregion

		#region Helpers

		public override int GetHelpPageId()
		{
			if (this.Parent is BaseGridNode)
				return 20003;
			else
				return 19925;
		}
      
      // Adds one child per candidate, in list order. An SDT-based section gets an SDTVariableNode
      // whose Field is the candidate's name. Otherwise the child is an AttributeNode referencing
      // the candidate's BasedOn object when useAttributes is true, or a VariableNode based on it
      // when false. Each child copies the candidate's VisibleDefault.
      public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
      {
         foreach (AbstractAttribute candidateAttribute in candidateAttributes)
         {
            if (this.BasedOnSDT == null)
            {
               if (useAttributes)
               {
                  AttributeNode attributeChild = new AttributeNode(this, this.FormDesignerPart);

                  attributeChild.Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey);
                  attributeChild.Visible = candidateAttribute.VisibleDefault;

                  this.AddNewChild(attributeChild);
               }
               else
               {
                  VariableNode variableChild = new VariableNode(this, this.FormDesignerPart);

                  variableChild.BasedOn = candidateAttribute.BasedOn;
                  variableChild.Visible = candidateAttribute.VisibleDefault;

                  this.AddNewChild(variableChild);
               }
            }
            else
            {
               SDTVariableNode sdtVarNode = new SDTVariableNode(this, this.FormDesignerPart);

               sdtVarNode.Field = candidateAttribute.Name;
               sdtVarNode.Visible = candidateAttribute.VisibleDefault;

               this.AddNewChild(sdtVarNode);
            }

         }
      }
      #endregion
		
		#region IVariablesGenerator Members

		// Declares at most one variable: when BasedOnSDT is set, a collection of that SDT bound to
		// the "SDTVariable" definition, whose name template is {InternalName}_SDT.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			if (BasedOnSDT != null)
			{
				Variable varSDT = new Variable(varsPart);
				Jalnora.Genexus.Common.Objects.SDT sdt = BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				varSDT.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(sdt, Jalnora.Genexus.Common.eDBType.SDT_COLLECTION));

				yield return new FormVariable(varSDT, "SDTVariable");
			}
		}

		#endregion

		#region IMethodsGenerator Members

		// For a section with an SDT but no level, emits only a comment line naming the SDT
		// variable; otherwise returns null.
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if (BasedOnSDT != null && String.IsNullOrEmpty(this.BasedOnSDTLevel))
			{
            return String.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
			}

			return null;
		}

		// Generated methods get no parameters from this node, and user-written parameters are not
		// kept.
		public string GetMethodParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		// Builds the legacy table output: an align option for Center or Right (Left adds none), a
		// title row when Title is set, then one row holding the section content from
		// WebFormHelper.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> options = new Dictionary<string, object>();

			if (this.Align == AttributesNode.AlignEnum.Center)
				options.Add("align", "center");
			else if (this.Align == AttributesNode.AlignEnum.Right)
				options.Add("align", "right");

			sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, options));

			if (!String.IsNullOrEmpty(this.Title))
			{
				string structurestart = WebForm.TextBlock(this.ControlTitleTextBlock(), "TextBlock_Subtitle", this.Title);

				sb.Append("<TR><TD>");
				sb.Append(structurestart);
				sb.Append("</TD></TR>");
			}

			sb.Append("<TR><TD>");

			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndTable());

			return sb.ToString();
		}

		// Builds the responsive output wrapped in the card start and end markup. The container
		// table name is added to the root form's NonDeletableTables before the content is
		// generated inside it.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

			string containerTableName = this.ControlAttributesContainerTable();

			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(containerTableName);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(containerTableName, "LanviRaTable_TabularContentContainer",
																	ResponsiveSizes, this, ref sb, webFormPart);

			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

			return sb.ToString();
		}

		public string ControlResponsiveTable_ContainerNode()
		{
			return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		public string ControlTitleCell()
		{
			return this.GetControlNameFromId("TitleCell");
		}

		public string ControlTitleContainerTable()
		{
			return this.GetControlNameFromId("TitleContainerTable");
		}

		public string ControlIcon()
		{
			return this.GetControlNameFromId("Icon");
		}

		public string ControlTitleTextBlock()
		{
			return this.GetControlNameFromId("TitleTextblock");
		}

		public string ControlCollapsibleImageContainer()
		{
			return this.GetControlNameFromId("CollapsibleImageContainer");
		}

		public string ControlCollapsibleImage()
		{
			return this.GetControlNameFromId("CollapsibleImage");
		}

		public string ControlAttributesContainerTable()
		{
			return this.GetControlNameFromId("AttributesContainerTable");
		}

		public string EventToggleSubroutine()
		{
			return this.GetEventNameFromId("ToggleSubroutine");
		}

		// These getters read images and theme classes from the web panel designer settings.
		// GetComponentThemeClass is the exception and uses SectionClass.
		public KBObjectReference GetCollapsibleOpenImage()
		{
			return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage;
		}

		public KBObjectReference GetCollapsibleCollapsedImage()
		{
			return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedImage;
		}

		public string GetIconThemeClass()
		{
			return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesNodeIconClass;
		}

		public string GetCollapsedContainerThemeClass()
		{
			return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedClass;
		}

		public string GetComponentThemeClass()
		{
			return this.SectionClass.ToString();
		}

		// Generates the abstract form and takes the inner XML of its root element. That XML goes
		// into every cell selected by AttributesTableXpathSearchExpression of the slot whose
		// InternalName equals LayoutSlotName, and each cell's controlName is set to the responsive
		// container table name.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			XmlDocument xmlWeb = new XmlDocument();

			xmlWeb.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));

			string controlname = xmlWeb.DocumentElement.InnerXml;

			LayoutDefinitionAttributesNode layoutDefAttsNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => (n as BaseDesignerNode).InternalName == this.LayoutSlotName);
			XmlNodeList xmlNodeList = xml.SelectNodes(layoutDefAttsNode.AttributesTableXpathSearchExpression);
			foreach (XmlNode cell in xmlNodeList)
			{
				WebLayoutHelper.SetProperty(cell, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				cell.InnerXml = controlname;
			}
		}

		// Does the same placement for the HTML form, using GetWebForm, the slot's HTML XPath
		// expression and the "id" property instead of controlName.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			XmlDocument xmlWeb = new XmlDocument();

			xmlWeb.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));

			string controlname = xmlWeb.DocumentElement.InnerXml;

			LayoutDefinitionAttributesNode layoutDefAttsNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => (n as BaseDesignerNode).InternalName == this.LayoutSlotName);
			XmlNodeList xmlNodeList = htmlForm.SelectNodes(layoutDefAttsNode.AttributesTableHTMLXpathSearchExpression);
			foreach (XmlNode cell in xmlNodeList)
			{
				WebLayoutHelper.SetProperty(cell, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				cell.InnerXml = controlname;
			}
		}

		// Maps the slot's "Action" control name to this section's responsive container table name
		// in controlNameMap, replacing any earlier entry. The variable maps are left unchanged.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode layoutDefAttsNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => (n as BaseDesignerNode).InternalName == this.LayoutSlotName);
			controlNameMap[(layoutDefAttsNode as LayoutDefinitionAttributesNode).GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}
	}
}

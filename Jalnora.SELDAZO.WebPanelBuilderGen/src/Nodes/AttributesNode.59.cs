/*
 * Models an attributes section of a web panel form and turns its settings into generated form
 * markup, variables and event code. Its properties are read from and written to the node's
 * property bag. IsVisibleProperty and GetDefaultValue decide which properties are shown and what
 * they default to, based on the root WebFormNode's generator, the Title, the parent node and the
 * layout slot. GetWebForm builds a plain HTML table, while GetAbstractWebForm builds the
 * responsive card form. The ApplyTransformation methods paste those results into the layout
 * definition's slot named by LayoutSlotName. When BasedOnSDT is set, the section also adds an SDT
 * variable and limits its extra children to SDT fields and nested sections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml;
using System.Text;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Properties;
using Jalnora.Common.Util.Xml;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Editor.GXPL.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using ImageNode = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ImageNode;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlNodes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the ids used by the Control*, Event* and variable-name helpers
	// further down, each with a name template that includes the node's InternalName, so two
	// sections with different internal names get distinct control, variable and event names.
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "Title")]
	[ControlDef("CollapsibleImage", ControlType_Enum.Generic, ControlVisibilityType_Enum.Method, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Generic, ControlVisibilityType_Enum.Method, "CollapsibleImageContainer_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Method, "{InternalName}_SDT", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.PrivateSubroutine, MethodVisibilityType_Enum.Method, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.PrivateSubroutine, MethodVisibilityType_Enum.Default, "'U_LoadSDT({InternalName})'", true)]
	[ControlDef("Icon", ControlType_Enum.Generic, ControlVisibilityType_Enum.Method, "Icon_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Tablecell, ControlVisibilityType_Enum.Method, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Tablecell, ControlVisibilityType_Enum.Method, "AttributesContainerTable_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Generic, ControlVisibilityType_Enum.Method, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Generic, ControlVisibilityType_Enum.Method, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Generic, ControlVisibilityType_Enum.Method, "TitleCell_Attributes_{InternalName}", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Method, "TextBlock_Attributes_{InternalName}.Click", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Method, "CollapsibleImage_{InternalName}.Click", true)]
	public class AttributesNode : BaseDesignerNode, IDescriptionsLayout,
		IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells,
		IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		// Lists the node types the designer accepts as children. The SDT-related types come last
		// and are returned only in the two SDT cases checked below.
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

			// A section based on an SDT may hold SDT field nodes and nested AttributesNode
			// sections, which can then map a sub-level through BasedOnSDTLevel.
			if (this.BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (this.Parent != null && this.Parent.Parent != null && this.Parent.Parent is FreeStyleGridNode && (this.Parent.Parent as FreeStyleGridNode).GridSDT != null)
			{
				// If this section sits inside a free-style grid built from an SDT, it may hold SDT
				// field nodes but not nested sections.
				yield return typeof(SDTVariableNode);
			}
		}

		// Inside a grid or a multiple-selection node this section is captioned "Summary";
		// everywhere else it uses the base caption.
		public override string InternalCaption
		{
			get
			{
				if ((this.Parent is BaseGridNode) || (this.Parent is MultipleSelectionNode))
				{
					return "Summary";
				}
				else
				{
					return base.InternalCaption;
				}
			}
		}

		// The designer commands offered on this node add grids, attribute sets, an SDT or a
		// multiple selection, each taken from a transaction, a data provider or an SDT.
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

		// Many other properties depend on Title: IconImage, Collapsible and StartCollapsed are
		// shown only when it is non-empty, and SectionClass takes its default from it.
		[DefaultValue("")]
		[NodePropertyDefinition()]
		public string Title
		{
			get { return (string)this.GetPropertyValue("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}

		// Shown only under the bootstrap grid generator and only when Title is non-empty, as
		// IsVisibleProperty decides.
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Title")]
		[KBObjectReferenceSettings(typeof(Image))]
		[Description("Icon")]
		public KBObjectReference IconImage
		{
			get { return (KBObjectReference)GetPropertyValue("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Title")]
		[DefaultValue(false)]
		public bool Collapsible
		{
			get { return (bool)this.GetPropertyValue("Collapsible"); }
			set { this.SetPropertyValue("Collapsible", value); }
		}

		// Shown only when Title is non-empty and Collapsible is true, and only under the bootstrap
		// grid generator.
		[NodePropertyDefinition()]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		public bool StartCollapsed
		{
			get { return (bool)this.GetPropertyValue("StartCollapsed"); }
			set { this.SetPropertyValue("StartCollapsed", value); }
		}

		// Read-only in the designer. It names the LayoutDefinitionAttributesNode slot that
		// supplies the default DescriptionsLayout and receives this section's markup in the
		// ApplyTransformation methods.
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return (string)this.GetPropertyValue("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		// Takes the value Left or Top. GetDefaultValue resolves it from the designer settings, or
		// from the layout slot when LayoutSlotName is set.
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return (string)this.GetPropertyValue("DescriptionsLayout"); }
			set { this.SetPropertyValue("DescriptionsLayout", value); }
		}

		public enum AlignEnum { Left, Center, Right };

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public AlignEnum Align
		{
			get { return (AlignEnum)this.GetPropertyValue("Align"); }
			set { this.SetPropertyValue("Align", value); }
		}

		// Its default is recomputed from Title, picking the settings class for sections with or
		// without a title.
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ClassType SectionClass
		{
			get { return (ClassType)GetClassType(this, "SectionClass"); }
			set
			{
				this.SetPropertyValue("SectionClass", value);
			}
		}

		// Setting this turns the section into an SDT-based section. It changes the allowed child
		// types, makes GetVariables emit the SDT variable and makes
		// InferAttributesContentFromAttributes create SDTVariableNode children.
		[NodePropertyDefinition()]
		[Category("SDT")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			get { return (KBObjectReference)GetPropertyValue("BasedOnSDT"); }
			set
			{
				SetPropertyValue("BasedOnSDT", value);
			}
		}

		[NodePropertyDefinition()]
		[Category("SDT")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string BasedOnSDTLevel
		{
			get { return (string)GetPropertyValue("BasedOnSDTLevel"); }
			set
			{
				SetPropertyValue("BasedOnSDTLevel", value);
			}
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return (ResponsiveSizes)this.GetPropertyValue("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		// Returns true for any property not listed here. The generator-dependent cases read the
		// root WebFormNode of the designer part.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BasedOnSDT":
				case "BasedOnSDTLevel":
					// Inside a free-style section the SDT properties stay hidden until BasedOnSDT
					// has a value; elsewhere they are always shown.
					if ((this.Parent is FreeStyleSectionNode))
						return (this.BasedOnSDT != null);
					else
						return true;
				case "ResponsiveSizes":
				case "SectionClass":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BootstrapGridLayout);
				case "Align":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.StylesLayout);
				case "IconImage":
				case "Collapsible":
					// For example, under BootstrapGridLayout with Title "Customer" both properties
					// show; with an empty Title, or under any other generator, they are hidden.
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BootstrapGridLayout)
						return !string.IsNullOrEmpty(this.Title);
					else
						return false;
				case "StartCollapsed":
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.BootstrapGridLayout)
						return false;
					return !string.IsNullOrEmpty(Title) && Collapsible;

				default:
					return true;
			}
		}

		// Fills value for the four properties it resolves and reports whether that value is
		// non-null; any other property name throws.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "DescriptionsLayout":
					// Without a layout slot the designer-wide setting is used; with one, the
					// slot's own default wins.
					if (string.IsNullOrEmpty(this.LayoutSlotName))
					{
						WebPanelDesignerSettings properties2 = this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>();
						value = properties2.DescriptionsLayout;
					}
					else
					{
						value = this.GetDescriptionsLayoutFromLayoutObject();
					}
					break;
				// Inside grids and multiple selections the section is right-aligned by default,
				// matching its "Summary" caption there.
				case "Align":
					if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
					{
						value = AlignEnum.Right;
					}
					else
					{
						value = AlignEnum.Left;
					}
					break;
				// Each call builds a new ClassType from the settings class name, chosen by whether
				// Title is empty.
				case "SectionClass":
					if (string.IsNullOrEmpty(this.Title))
					{
						WebPanelDesignerSettings properties2 = this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>();
						value = new ClassType(this.FormDesignerPart.Model, properties2.AttributesSectionWithoutTitleDefaultClass);
					}
					else
					{
						WebPanelDesignerSettings properties2 = this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>();
						value = new ClassType(this.FormDesignerPart.Model, properties2.AttributesSectionWithTitleDefaultClass);
					}
					break;

				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return (value != null);
		}

		// Searches the layout definition of the nearest LayoutContentNode ancestor for the
		// attributes slot whose InternalName equals LayoutSlotName, and falls back to "Top" when
		// no slot matches.
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			LayoutDefinitionAttributesNode layout = ((LayoutContentNode)this.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => (atts.InternalName == this.LayoutSlotName));
			if (layout == null)
				return "Top";
			else
				return layout.DefaultDescriptionsLayout;
		}

		#region IAttributesContentGenerator Members

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		// Builds a one-column HTML table. For example, with Align Center and Title "Data" you get
		// a table with align="center", a title row holding the text block, and a row with the
		// generated attributes. Align Left adds no align entry.
		public String GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> dicTable = new Dictionary<string, object>();
			if (Align == AlignEnum.Right)
			{
				dicTable.Add("align", "right");
			}
			else
				if (Align == AlignEnum.Center)
				{
					dicTable.Add("align", "center");
				}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, string.Empty, null, null, dicTable));

			// The title row is emitted only for a non-empty Title, and its text block uses the
			// TitleTextblock control name.
			if (!(string.IsNullOrEmpty(this.Title)))
			{
				string titleHtmlId = this.ControlTitleTextBlock();
				string titleHtmlPrefix = "TextBlock_Subtitle";
				string controlText = Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(titleHtmlId, titleHtmlPrefix, this.Title);
				sb.Append("<TR><TD>");
				sb.Append(controlText);
				sb.Append("</TD></TR>");
			}

			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			return sb.ToString();
		}

		// Wraps the responsive attributes table in the card start and end markup that
		// CardComponentGeneratorHelper produces, using the section's ResponsiveSizes.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

			// The container table id is added to the root form's NonDeletableTables before the
			// responsive table is generated with that same id.
			string htmlID = this.ControlAttributesContainerTable();
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(htmlID);
			WebFormHelper.GenerateResponsiveAttributesInFormSection(htmlID, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes, this, ref sb, webFormPart);

			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

			return sb.ToString();
		}

		// These Control* methods turn the ids declared in the class attributes into the concrete
		// control names for this node instance.
		public string ControlResponsiveTable_ContainerNode()
		{
			return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}
		#endregion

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

		public String ControlAttributesContainerTable()
		{
			return this.GetControlNameFromId("AttributesContainerTable");
		}

		public string EventToggleSubroutine()
		{
			return this.GetEventNameFromId("ToggleSubroutine");
		}

		// These getters read theme images and classes from the web panel designer settings on each
		// call, so changes to those settings are seen right away.
		public KBObjectReference GetCollapsibleOpenImage()
		{
			return (this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>()).AttributesOpenImage;
		}

		public KBObjectReference GetCollapsibleCollapsedImage()
		{
			return (this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>()).AttributesCollapsedImage;
		}

		public string GetIconThemeClass()
		{
			return (this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>()).AttributesNodeIconClass;
		}

		public string GetCollapsedContainerThemeClass()
		{
			return (this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>()).AttributesCollapsedClass;
		}

		// The card's theme class is the resolved SectionClass, so it follows the Title-based
		// default unless it is set explicitly.
		public string GetComponentThemeClass()
		{
			return this.SectionClass.ToString();
		}

		#region IDynamicLayoutContentNode Members

		// Parses the abstract web form as XML and keeps only the inner XML of its root element.
		// That content replaces the inner XML of every node the slot's XPath matches, and each of
		// those nodes also gets this section's container control name.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			string bagNameValue = xmlDoc.DocumentElement.InnerXml;

			// The slot is found by matching LayoutSlotName against the InternalName of the layout
			// node's direct children.
			LayoutDefinitionAttributesNode layout = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => (n.InternalName == this.LayoutSlotName));
			foreach (XmlNode node in xml.SelectNodes(layout.AttributesTableXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				node.InnerXml = bagNameValue;
			}
		}

		// Same steps as ApplyTransformation, but it uses the plain HTML web form, the slot's HTML
		// XPath, and sets the "id" property instead of "controlName".
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			string bagNameValue = xmlDoc.DocumentElement.InnerXml;

			LayoutDefinitionAttributesNode layout = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => (n.InternalName == this.LayoutSlotName));
			foreach (XmlNode node in htmlForm.SelectNodes(layout.AttributesTableHTMLXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(node, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				node.InnerXml = bagNameValue;
			}
		}

		// Maps the slot's "Action" control name to this section's container control name, so
		// references to the layout placeholder are renamed to this instance.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode layout = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => (n.InternalName == this.LayoutSlotName));
			controlNameMap[layout.GetControlNameFromId("Action")] = base.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		#endregion

		#region IVariablesGenerator Members
		// Yields exactly one variable, typed with the custom type created from the referenced SDT
		// object and tied to the "SDTVariable" id, when BasedOnSDT is set; otherwise it yields
		// nothing.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			if (this.BasedOnSDT != null)
			{
				Variable var = new Variable(varsPart);
				Jalnora.Genexus.Common.Objects.SDT sdtObject = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				var.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(sdtObject));

				yield return new FormVariable(var, "SDTVariable");
			}
		}
		#endregion

		#region IMethodsGenerator Members

		// Produces only a comment line naming the SDT variable, and only for a top-level SDT
		// section (BasedOnSDT set and BasedOnSDTLevel empty). Returns null otherwise.
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
				return string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
			else
				return null;
		}

		// No parameters are generated for this node's methods, and user-edited parameters are not
		// kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// The toggle subroutine code is delegated to the shared card helper, which receives this
		// node and its designer part.
		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
		}

		public void AppendInitializationCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
		}

		// The title click and the collapse image click share one generated event body.
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		public string GenerateTitleClickEvent()
		{
			return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
		}
		#endregion

		// Resolves the concrete variable name declared by the "SDTVariable" definition for this
		// node.
		internal string BasedOnSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}

		// Finds the SDT expression that this section's fields belong to. A top-level SDT section
		// returns its own variable. Otherwise it asks the parent SDT node: a grid returns its main
		// SDT, and an AttributesNode recurses the same way. For example, a nested section with
		// BasedOnSDTLevel set, inside a section with BasedOnSDT set and no level, returns the
		// outer section's SDT variable. When no such ancestor is found, it throws.
		internal string GetLevelSDT()
		{
			if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
			{
				return this.BasedOnSDTVariableName();
			}

			BaseDesignerNode sdtNode = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
			if (sdtNode != null)
			{
				if (sdtNode is BaseGridNode)
				{
					return (sdtNode as BaseGridNode).GetMainSDT();
				}
				if (sdtNode is AttributesNode)
				{
					return (sdtNode as AttributesNode).GetLevelSDT();
				}
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));
		}

		// The help page depends only on whether the parent is a grid.
		public override int GetHelpPageId()
		{
			if (this.Parent is BaseGridNode)
				return 20003;   // (Summary node)
			else
				return 19925;
		}

		// Adds one child per candidate, in list order, so an empty list adds nothing. An SDT-based
		// section adds SDTVariableNode fields matched by attribute name. Otherwise it adds
		// AttributeNode children when useAttributes is true and VariableNode children when it is
		// false, each copying the candidate's VisibleDefault.
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach (AbstractAttribute attribute in candidateAttributes)
			{
				if (this.BasedOnSDT == null)
				{
					if (useAttributes)
					{
						AttributeNode node = new AttributeNode(this, this.FormDesignerPart);
						// The child refers to the underlying attribute through the object key of
						// BasedOn.
						node.Attribute = new KBObjectReference(attribute.BasedOn.ObjKey);
						node.Visible = attribute.VisibleDefault;
						this.AddNewChild(node);
					}
					else
					{
						VariableNode node = new VariableNode(this, this.FormDesignerPart);
						node.BasedOn = attribute.BasedOn;
						node.Visible = attribute.VisibleDefault;
						this.AddNewChild(node);
					}
				}
				else
				{
					SDTVariableNode node = new SDTVariableNode(this, this.FormDesignerPart);
					node.Field = attribute.Name;
					node.Visible = attribute.VisibleDefault;
					this.AddNewChild(node);
				}
			}
		}

	}


}

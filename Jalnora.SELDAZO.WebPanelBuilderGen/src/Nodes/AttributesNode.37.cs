/*
 * Models one section of fields in the web panel designer tree and turns it into form markup. It
 * declares which child nodes it accepts, keeps its settings in the base property bag, and decides
 * which properties are visible and what their defaults are from the root form's generator, the
 * parent node and the designer settings. GetWebForm builds a plain HTML table, and
 * GetAbstractWebForm builds a responsive card through the card helpers. The layout transformation
 * methods parse that markup and paste its inner XML into every table that the slot's XPath
 * matches. When BasedOnSDT is set, the node adds an SDT-typed variable, accepts SDT field
 * children, and GetLevelSDT works out which SDT expression the section reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;

using System.Collections;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ids in these Def attributes ("TitleTextblock", "SDTVariable", "ToggleSubroutine", and so
	// on) are the keys that GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId
	// take below. The templates embed {InternalName}, so each node instance gets its own names.
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.WhenFormContains, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.WhenFormContains, "TextBlock_Attributes_{InternalName}.Click", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WhenFormContains, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WhenFormIsNull, "'U_LoadSDT({InternalName})'", true)]

	[VariableDef("SDTVariable", VariableVisibilityType_Enum.WhenFormContains, "{InternalName}_SDT", true)]

	[ControlDef("TitleContainerTable", ControlType_Enum.Html, ControlVisibilityType_Enum.WhenFormContains, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.WhenFormContains, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Html, ControlVisibilityType_Enum.WhenFormContains, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Html, ControlVisibilityType_Enum.WhenFormContains, "Icon_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Html, ControlVisibilityType_Enum.WhenFormContains, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Html, ControlVisibilityType_Enum.WhenFormContains, "TitleCell_Attributes_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.WhenFormContains, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.WhenFormContains, "AttributesContainerTable_{InternalName}", true)]

	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Title")]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator,
		IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		/// <summary>
		/// Get the list of children allowed for this node
		/// </summary>
		/// <returns>List of types</returns>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// These child types are accepted on every section, whatever it is based on.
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

			// A section bound to an SDT also takes SDT field nodes and nested AttributesNode
			// children, so sub-levels of the SDT can get their own sections.
			if (BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if ((Parent != null) && (Parent.Parent is FreeStyleGridNode) && (((FreeStyleGridNode)Parent.Parent).GridSDT != null))
			{
				// Inside a free-style grid based on an SDT, only SDT field nodes are added; nested
				// AttributesNode children are not.
				yield return typeof(SDTVariableNode);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// Under a grid or a multiple selection node, the section is shown in the tree as
				// "Summary" instead of its normal caption.
				if ((this.Parent is BaseGridNode) || (this.Parent is MultipleSelectionNode))
				{
					return ("Summary");
				}
				return base.InternalCaption;
			}
		}
	
		#region Commands management

		// The commands are yielded lazily in this order: grid creation commands first, then
		// attribute, SDT and multiple selection commands.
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
		#endregion

		#region Node properties management

		/// <summary>
		/// Title Property
		/// <summary>
		/// Gets/sets the title
		/// </summary>
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Title
		{
			// An empty Title hides IconImage, Collapsible and StartCollapsed in IsVisibleProperty.
			// It also picks the without-title default class for SectionClass.
			get { return base.GetPropertyValue<string>("Title"); }
			set { base.SetPropertyValue("Title", value); }
		}

		/// <summary>
		/// IconImage Property
		/// <summary>
		/// Gets/sets the IconImage
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Title")]
		[NodePropertyDefinition]
		[Description("Icon")]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference IconImage
		{
			get { return base.GetPropertyValue<KBObjectReference>("IconImage"); }
			set { base.SetPropertyValue("IconImage", value); }
		}

		/// <summary>
		/// Collapsible Property
		/// <summary>
		/// Gets/sets the Collapsible
		/// </summary>
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title")]
		[NodePropertyDefinition]
		public bool Collapsible
		{
			get { return base.GetPropertyValue<bool>("Collapsible"); }
			set { base.SetPropertyValue("Collapsible", value); }
		}

		/// <summary>
		/// StartCollapsed Property
		/// <summary>
		/// Gets/sets the StartCollapsed
		/// </summary>
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		[NodePropertyDefinition]
		public bool StartCollapsed
		{
			get { return base.GetPropertyValue<bool>("StartCollapsed"); }
			set { base.SetPropertyValue("StartCollapsed", value); }
		}

		// A non-empty slot name means the section fills a slot of a layout definition.
		// GetDefaultValue and the transformation methods find that slot as the
		// LayoutDefinitionAttributesNode whose InternalName equals this value.
		[DefaultValue("")]
		[NodePropertyDefinition]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return base.GetPropertyValue<string>("LayoutSlotName"); }
			set { base.SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// DescriptionsLayout Property
		/// <summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return base.GetPropertyValue<string>("DescriptionsLayout"); }
			set { base.SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// Align Property
		/// <summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public AlignEnum Align
		{
			get { return base.GetPropertyValue<AlignEnum>("Align"); }
			set { base.SetPropertyValue("Align", value); }
		}

		/// <summary>
		/// SectionClass Property
		/// <summary>
		/// Gets/sets the SectionClass
		/// </summary>
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ClassType SectionClass
		{
			// The value is read through GetClassType, not GetPropertyValue. The default resolver
			// keyed on "Title" sends an unset value to the SectionClass case of GetDefaultValue.
			get { return (ClassType)GetClassType(this, "SectionClass"); }
			set { base.SetPropertyValue("SectionClass", value); }
		}

		[Category("SDT")]
		[NodePropertyDefinition]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			get { return this.GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { this.SetPropertyValue("BasedOnSDT", value); }
		}

		public Jalnora.Genexus.Common.Objects.SDT BasedOnSdtObject
		{
			get
			{
				KBObjectReference kbReferenceBasedOnSDT = this.BasedOnSDT;
				// This is null when no SDT is referenced, and also when the referenced object does
				// not resolve to an SDT, because of the as cast.
				return kbReferenceBasedOnSDT == null ? null : kbReferenceBasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
			}
		}

		[Category("SDT")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string BasedOnSDTLevel
		{
			// When this is empty on an SDT-bound section, the section owns its own SDT variable.
			// When it is set, GetLevelSDT and GenerateLoadSDTHelperCode defer to a parent SDT
			// node.
			get { return base.GetPropertyValue<string>("BasedOnSDTLevel"); }
			set { base.SetPropertyValue("BasedOnSDTLevel", value); }
		}

		/// <summary>
		/// ResponsiveSizes Property
		/// <summary>
		/// Gets/sets the ResponsiveSizes
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			// The default is recomputed whenever nodes are added or removed, through
			// WebFormHelper's attributes-section sizing rule.
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { base.SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		#region Nodeproperties visibility and default management

		// Visibility depends on the root WebFormNode's generator. Any property not listed here,
		// and the SDT properties outside a FreeStyleSectionNode, fall through to true.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Filter properties depending on the generator
			switch (propertyName)
			{
				case "SectionClass":
				case "ResponsiveSizes":
					// Class and responsive sizes only apply when the Responsive generator renders
					// the form.
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive);

				case "BasedOnSDT":
				case "BasedOnSDTLevel":
					// Under a free-style section, the SDT binding properties are shown only after
					// a binding exists. For example, with BasedOnSDT null they stay hidden.
					if (this.Parent is FreeStyleSectionNode)
					{
						return (BasedOnSDT != null);
					}
					break;

				case "Align":
					// Alignment is only offered for the LayoutPanel generator.
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.LayoutPanel);

				case "IconImage":
				case "Collapsible":
					// The icon and collapsing need the responsive card and a title bar.
					// Non-responsive generators, or an empty Title, hide both.
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
					{
						return (false);
					}
					return (!String.IsNullOrEmpty(Title));

				case "StartCollapsed":
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
					{
						return (false);
					}
					// This matches the "Title:Collapsible" resolver: StartCollapsed only matters
					// when there is a title and collapsing is on.
					return (!String.IsNullOrEmpty(Title) && Collapsible);
			}

			return (true);
		}

		// Returns true and sets value for each supported property. Any other name throws, so every
		// property whose default resolver points here needs a case.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Align":
					// Sections under a grid or a multiple selection node default to right
					// alignment. Every other parent gives Left.
					if (this.Parent is BaseGridNode)
					{
						value = AlignEnum.Right;
					}
					else if (this.Parent is MultipleSelectionNode)
					{
						value = AlignEnum.Right;
					}
					else
					{
						value = AlignEnum.Left;
					}
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "DescriptionsLayout":
					// A slot-bound section takes the description layout declared on its layout
					// slot. Otherwise the designer-wide DescriptionsLayout setting applies.
					if (!String.IsNullOrEmpty(LayoutSlotName))
					{
						value = GetDescriptionsLayoutFromLayoutObject();
					}
					else
					{
						value = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).DescriptionsLayout;
					}
					break;
				case "SectionClass":
					// The default class comes from one of two designer settings, chosen by whether
					// a title is shown, and is wrapped in a ClassType for the current model.
					if (!String.IsNullOrEmpty(Title))
					{
						value = new ClassType(this.FormDesignerPart.Model, ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesSectionWithTitleDefaultClass);
					}
					else
					{
						value = new ClassType(this.FormDesignerPart.Model, ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AttributesSectionWithoutTitleDefaultClass);
					}
					break;
				default:
					// The message is built from the property name and this node's Path.
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			// False is returned only when a helper or setting produced null, so the caller gets no
			// default.
			return value != null;
		}

		private string GetDescriptionsLayoutFromLayoutObject()
		{
			// Looks in the closest LayoutContentNode ancestor's layout definition for the
			// attributes slot whose InternalName matches LayoutSlotName.
			LayoutDefinitionAttributesNode att = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault((atts) => atts.InternalName == this.LayoutSlotName);
			// If no slot matches, "Top" is used.
			return att != null ?  att.DefaultDescriptionsLayout : "Top";
		}
		#endregion

		#region IGetRowsCells Implementation

		/// <summary>
		/// Try to get up to 4 rows, cells to generate html with left and right controls
		/// </summary>
		/// <returns></returns>
		public string[][] GetRowsCells()
		{
			// Builds the row and cell layout through WebFormHelper, passing this node.
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		#region IWebFormGenerator Implementation

		// Builds a single-column HTML table: an optional title row, then one row whose cell holds
		// the generated child fields.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder resultBuilder = new StringBuilder();

            Dictionary<string, object> properties = new Dictionary<string, object>();

            // Left alignment adds no align property, so the table keeps the helper's default.
            if (this.Align == AlignEnum.Center)
            {
                properties.Add("align", "center");
            }
            else if (this.Align == AlignEnum.Right)
            {
                properties.Add("align", "right");
            }

            // Generate attributes //
            resultBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(String.Empty, String.Empty, null, null, properties));

                    // Title 
                    if (!String.IsNullOrEmpty(this.Title))
                    {
                        resultBuilder.Append("<TR><TD>");
                        // The title text block uses this node's TitleTextblock control name and
                        // the "TextBlock_Subtitle" class.
                        resultBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.ControlTitleTextBlock(), "TextBlock_Subtitle", this.Title));
                        resultBuilder.Append("</TD></TR>");
                    }

                    // Every child field is written into this one cell. WebFormHelper appends to
                    // the same builder through the ref parameter.
                    resultBuilder.Append("<TR><TD>");

                // Generate attributes
                WebFormHelper.GenerateAttributesInFormSection(this, ref resultBuilder, webFormPart);

                resultBuilder.Append("</TD></TR>");
            resultBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

			return resultBuilder.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator implementation
		// The responsive card output is built between the helper's start and end markup, with the
		// fields inside a named container table.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder resultBuilder = new StringBuilder();

			// The card start markup comes from the helper and is built from this node's settings.
			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(resultBuilder, this);

			// The container name is added to the root form's NonDeletableTables before the fields
			// are generated inside that container.
			String controlName = this.ControlAttributesContainerTable();
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);

			// The fields are laid out with this node's ResponsiveSizes inside a table of class
			// "LanviRaTable_TabularContentContainer".
			WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes, this, ref resultBuilder, webFormPart);
			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(resultBuilder);

			return resultBuilder.ToString();
		}
		#endregion

		#region Control name/id and event methods

		// Each of these accessors returns the unique name from the matching ControlDef id on the
		// class, so generated code and markup use the same names.
		public string ControlResponsiveTable_ContainerNode()
		{
			return (this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
		}

		public string ControlTitleCell()
		{
			return (this.GetControlNameFromId("TitleCell"));
		}

		public string ControlTitleContainerTable()
		{
			return (this.GetControlNameFromId("TitleContainerTable"));
		}

		public string ControlIcon()
		{
			return (this.GetControlNameFromId("Icon"));
		}

		public string ControlTitleTextBlock()
		{
			return (this.GetControlNameFromId("TitleTextblock"));
		}

		public string ControlCollapsibleImageContainer()
		{
			return (this.GetControlNameFromId("CollapsibleImageContainer"));
		}

		public string ControlCollapsibleImage()
		{
			return (this.GetControlNameFromId("CollapsibleImage"));
		}

		public string ControlAttributesContainerTable()
		{
			return (this.GetControlNameFromId("AttributesContainerTable"));
		}

		public string EventToggleSubroutine()
		{
			return (this.GetEventNameFromId("ToggleSubroutine"));
		}

		// The collapse images and theme classes come from the designer settings and are shared by
		// every attributes section in the part.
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
		#endregion

		#region ICardComponent

		// The card theme class is the text form of SectionClass, so an unset value falls back to
		// the default from GetDefaultValue.
		public string GetComponentThemeClass()
		{
			return this.SectionClass.ToString();
		}

		// Renders the abstract form and keeps only the inner XML of its root element. That content
		// then replaces the inside of every table the slot's XPath finds in the layout XML.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Transforms the Xml
			{
				XmlDocument inputXML = new XmlDocument();
				// LoadXml needs the generated markup to be one well-formed root element; otherwise
				// it throws XmlException.
				inputXML.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				string replacementXml = inputXML.DocumentElement.InnerXml;

				// The slot is matched by InternalName against LayoutSlotName, the same way
				// GetDescriptionsLayoutFromLayoutObject matches it.
				LayoutDefinitionAttributesNode attributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault((n) => n.InternalName == this.LayoutSlotName);
				String tableSearchXpath = attributesNode.AttributesTableXpathSearchExpression;

				// Each matching table gets the same replacement content and the same controlName,
				// in the order SelectNodes returns them.
				foreach (XmlNode tableNode in xml.SelectNodes(tableSearchXpath))
				{
					// Set controlName attribute
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(tableNode, "controlName", this.ControlResponsiveTable_ContainerNode());

					// Transform attibutes table to have the correct structure
					tableNode.InnerXml = replacementXml;
				}
			}
		}

		// Mirrors ApplyTransformation for the HTML form. It uses GetWebForm instead of the
		// abstract form, the slot's HTML XPath, and an id attribute instead of controlName.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Based on the design web form
			XmlDocument inputXML = new XmlDocument();
			inputXML.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			string replacementXml = inputXML.DocumentElement.InnerXml;

			LayoutDefinitionAttributesNode attributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault((n) => n.InternalName == this.LayoutSlotName);
			String tableSearchXpath = attributesNode.AttributesTableHTMLXpathSearchExpression;

			foreach (XmlNode tableNode in htmlForm.SelectNodes(tableSearchXpath))
			{
				// Set id attribute
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(tableNode, "id", this.ControlResponsiveTable_ContainerNode());

				// Transform attibutes table to have the correct structure
				tableNode.InnerXml = replacementXml;
			}
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<String, String> controlNameMap, Dictionary<String, String> variableNameMap, Dictionary<String, String> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode attributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault((n) => n.InternalName == this.LayoutSlotName);
			// Maps the slot's "Action" control name to this node's container table name. Any
			// existing entry for that key is overwritten.
			controlNameMap[attributesNode.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}
		#endregion

		#region IVariablesGenerator implementation
		// Yields at most one variable, and only when BasedOnSDT is set. The variable's type is the
		// referenced SDT, and its "SDTVariable" id links it to the VariableDef name on the class.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			Genexus.Common.Variable varAUX;

			// SDT Variable
			if (this.BasedOnSDT != null)
			{
				varAUX = new Genexus.Common.Variable(varsPart);

				Genexus.Common.Objects.SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				// The custom type is built from the resolved SDT with the GX_SDT database type.
				varAUX.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(sdt, Jalnora.Genexus.Common.eDBType.GX_SDT));
				FormVariable item = new FormVariable(varAUX, "SDTVariable");
				yield return item;
			}
		}
		#endregion

		#region IMethodsGenerator implementations

		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			// Only a section bound to a whole SDT, with no level, gets this routine. Level
			// sections and unbound sections return null.
			if (this.BasedOnSDT == null || !String.IsNullOrEmpty(this.BasedOnSDTLevel))
			{
				return null;
			}
			System.Text.StringBuilder result = new StringBuilder();
			// The routine body is only a comment naming the variable. For example, with an SDT
			// variable named X it yields "// Load content in SDT X".
			result.AppendFormat("// Load content in SDT {0}", BasedOnSDTVariableName());

			return result.ToString();
		}

		public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			// This node adds no method parameters and keeps no user-written parameters.
			return null;
		}

		public Boolean KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return false;
		}

		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			// The toggle routine that expands and collapses the card is built by the card helper.
			return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
		}

		public void AppendInitializationCode(StringBuilder sb)
		{
			Helpers.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
		}

		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			// Both the collapse image click and the title click produce the same event code, as
			// the two implementer attributes show.
			return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
		}
		#endregion

		#region Form generation and rendering helper methods
		internal string BasedOnSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}

		internal string GetLevelSDT()
		{
			// An SDT-bound section with no level reads its own variable.
			if (this.BasedOnSDT != null && String.IsNullOrEmpty(this.BasedOnSDTLevel))
			{
				return BasedOnSDTVariableName();
			}

			// Otherwise the nearest SDT-holding ancestor decides. A grid supplies its main SDT,
			// and an attributes section recurses, so a chain of nested levels resolves upward
			// until a section owning a variable or a grid is found.
			BaseDesignerNode parentBaseDesignerNode = CommonHelpers.GetParentSDTNode(this);
			if (parentBaseDesignerNode is BaseGridNode)
			{
				return ((BaseGridNode)parentBaseDesignerNode).GetMainSDT();
			}
			else if (parentBaseDesignerNode is AttributesNode)
			{
				return ((AttributesNode)parentBaseDesignerNode).GetLevelSDT();
			}

			// When neither kind of ancestor is found, this throws, naming this node and its SDT
			// element.
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, this.BasedOnSDTLevel)));
		}

		/// <summary>
		/// Get the help page Id in case the user request the node help
		/// </summary>
		public override int GetHelpPageId()
		{
			// A section under a grid gets a different help page than a standalone one.
			if (this.Parent is BaseGridNode)
			{
				return 20003;
			}
			return 19925;
		}
		#endregion

		#region Infer attributes from sdt or table methods
		// Adds one child per candidate, in list order; an empty list adds nothing. SDT binding
		// decides the child type, and useAttributes only matters for unbound sections.
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach (AbstractAttribute candidateAttribute in candidateAttributes)
			{
				if (this.BasedOnSDT == null)
				{
					// Plain web panel.
					if (useAttributes)
					{
						AttributeNode newAttr = new AttributeNode(this, this.FormDesignerPart);
						// The attribute child references the KB object that the candidate is based
						// on, by its key.
						newAttr.Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey);
						newAttr.Visible = candidateAttribute.VisibleDefault;
						this.AddNewChild(newAttr);
					}
					else
					{
						VariableNode newVar = new VariableNode(this, this.FormDesignerPart);
						// The variable child copies the candidate's BasedOn and its default
						// visibility.
						newVar.BasedOn = candidateAttribute.BasedOn;
						newVar.Visible = candidateAttribute.VisibleDefault;
						this.AddNewChild(newVar);
					}
				}
				else
				{
					// WebPanel with associated SDT
					SDTVariableNode newAttr = new SDTVariableNode(this, this.FormDesignerPart);
					// For SDT sections the candidate's Name becomes the field name, and
					// useAttributes is ignored.
					newAttr.Field = candidateAttribute.Name;
					newAttr.Visible = candidateAttribute.VisibleDefault;
					this.AddNewChild(newAttr);
				}
			}
		}
		#endregion
	}
}

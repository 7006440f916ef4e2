/*
 * Defines the designer node for a section of attributes on a web panel form. Its settings live in
 * a property bag, read and written by name. Whether a property is visible, and what its default
 * is, depends on the root WebFormNode's generator, on the node's parent and on the designer
 * settings. GetWebForm and GetAbstractWebForm render the section as markup. ApplyTransformation
 * and ApplyTransformationToHtmlForm parse that markup and paste it into the rows of the layout
 * slot matched by LayoutSlotName. When BasedOnSDT is set, the node also contributes an SDT-typed
 * variable, SDT field children and a load helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Command;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.UI.Framework.Services;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Objects.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.IO;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using IDynamicLayoutContentNode = Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IDynamicLayoutContentNode;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The names in these definitions are templates containing {InternalName}. The Control, Event
	// and variable-name accessors further down look each one up by its first argument, its id, so
	// those ids must match exactly.
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "Name",
		CaptionProperties = "Title")]
    [ControlDef("TitleTextblock", ControlType_Enum.Textbox, ControlVisibilityType_Enum.CodeAndDesign, "TextBlock_Attributes_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.Textbox, ControlVisibilityType_Enum.CodeAndDesign, "TitleCell_Attributes_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.Textbox, ControlVisibilityType_Enum.CodeAndDesign, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.CodeAndDesign, "AttributesContainerTable_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.CodeAndDesign, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.CodeAndDesign, "{InternalName}_SDT", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.Private, "'U_LoadSDT({InternalName})'", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.CodeAndDesign, "TextBlock_Attributes_{InternalName}.Click", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.CodeAndDesign, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.NonEvent, MethodVisibilityType_Enum.CodeAndDesign, "'ToggleCollapsibleSection({InternalName})'", true)]
    [ControlDef("Icon", ControlType_Enum.Textbox, ControlVisibilityType_Enum.CodeAndDesign, "Icon_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.Textbox, ControlVisibilityType_Enum.CodeAndDesign, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.Textbox, ControlVisibilityType_Enum.CodeAndDesign, "CollapsibleImage_{InternalName}", true)]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator,
		INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells,
		IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		#region Properties

		// An empty Title acts as a switch: IsVisibleProperty hides IconImage, Collapsible and
		// StartCollapsed, GetDefaultValue picks the without-title section class, and GetWebForm
		// leaves out the title row.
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

		// The resolver names Title because IsVisibleProperty shows this property only when Title
		// is non-empty and the Advanced generator is used.
		[NodePropertyDefinition]
		[DescriptionAttribute("Icon")]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeVisibleResolver("Title")]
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
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title")]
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

		// Shown only under the Advanced generator with a non-empty Title and Collapsible true. The
		// resolver lists Title and Collapsible, the two properties that test reads.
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

		// Names the slot in the enclosing layout's definition that this section fills. It is
		// compared with LayoutDefinitionAttributesNode.InternalName when resolving
		// DescriptionsLayout and in both transformation methods. When empty, DescriptionsLayout
		// falls back to the designer settings.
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

		// Limited to Left or Top. Its default comes from GetDefaultValue, from either the layout
		// slot or the settings.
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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public AlignEnum Align
		{
			get
			{
				return GetPropertyValue<AlignEnum>("Align");
			}
			set
			{
				SetPropertyValue("Align", value);
			}
		}

		// The getter goes through GetClassType rather than GetPropertyValue. The default resolver
		// is keyed on Title because the default class differs for sections with and without a
		// title.
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ClassType SectionClass
		{
			get
			{
				return (ClassType)GetClassType(this, "SectionClass");
			}
			set
			{
				SetPropertyValue("SectionClass", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[NodePropertyDefinition]
		[Category("SDT")]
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

        // Resolves the reference against the form's model. The result is null when no SDT is
        // referenced or the object is not an SDT, since both ?. and as yield null.
        public Jalnora.Genexus.Common.Objects.SDT BasedOnSdtObject
        {
            get
            {
                KBObjectReference sdtReference = this.BasedOnSDT;
                return sdtReference?.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
            }
        }

		// A non-empty level makes GetLevelSDT use this node's own SDT variable, and it stops
		// GenerateLoadSDTHelperCode from emitting its placeholder.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("SDT")]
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

		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		#region INodeIsVisibleProperty

		// Any property not listed in the switch is visible. The generator checks read the root
		// element as a WebFormNode.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
            WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
			switch (propertyName)
			{
				case "SectionClass":
				case "ResponsiveSizes":
					return webFormNode.WebFormGenerator == WebFormGenerators_Enum.Advanced;

				case "BasedOnSDT":
				case "BasedOnSDTLevel":
					// Under a FreeStyleSectionNode parent, both SDT properties are shown only
					// while BasedOnSDT already has a value. Under any other parent they are shown.
					if (this.Parent is FreeStyleSectionNode)
						return this.BasedOnSDT != null;
					return true;

				case "Align":
					// Align is offered only with the ResponsiveCss generator, while SectionClass
					// and ResponsiveSizes are offered only with Advanced.
					return webFormNode.WebFormGenerator == WebFormGenerators_Enum.ResponsiveCss;

				case "IconImage":
				case "Collapsible":
					// The icon and collapsing options need both the Advanced generator and a
					// non-empty Title.
					if (webFormNode.WebFormGenerator != WebFormGenerators_Enum.Advanced)
						return false;
					return !string.IsNullOrEmpty(this.Title);

				case "StartCollapsed":
					if (webFormNode.WebFormGenerator != WebFormGenerators_Enum.Advanced)
						return false;
					if (string.IsNullOrEmpty(this.Title))
						return false;
					return this.Collapsible;
			}
			return true;
		}

		#endregion

		#region IDefaultValue implementation

		// Handles SectionClass, ResponsiveSizes, DescriptionsLayout and Align. Any other name
		// throws WebPanelDesignerException with the property name and node path. Returns true only
		// when a non-null value was produced, so a null from the responsive-sizes helper yields
		// false.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "SectionClass":
					// Both branches read the same settings object and differ only in which default
					// class name they take.
					if (string.IsNullOrEmpty(this.Title))
					{
						Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settingsProperties =
							this.FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
						value = new ClassType(this.FormDesignerPart.Model,
							settingsProperties.AttributesSectionWithoutTitleDefaultClass);
					}
					else
					{
						Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settingsProperties =
							this.FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
						value = new ClassType(this.FormDesignerPart.Model,
							settingsProperties.AttributesSectionWithTitleDefaultClass);
					}
					break;

				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;

				case "DescriptionsLayout":
					// A section placed in a layout slot takes that slot's default layout.
					// Otherwise the designer-wide DescriptionsLayout setting applies.
					if (!string.IsNullOrEmpty(this.LayoutSlotName))
					{
						value = GetDescriptionsLayoutFromLayoutObject();
						break;
					}
					value = this.FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().DescriptionsLayout;
					break;

				case "Align":
					// Inside a grid or a multiple selection the section defaults to Right. Every
					// other parent gives Left.
					if (this.Parent is BaseGridNode)
					{
						value = AlignEnum.Right;
						break;
					}
					if (this.Parent is MultipleSelectionNode)
					{
						value = AlignEnum.Right;
						break;
					}
					value = AlignEnum.Left;
					break;

				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return (value != null);
		}

		// Finds the nearest LayoutContentNode ancestor, then the first attributes definition whose
		// internal name equals LayoutSlotName. If none matches, "Top" is returned, so the property
		// still gets one of its allowed values.
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			LayoutDefinitionAttributesNode layoutDefinition = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
			if (layoutDefinition == null) return "Top";
			return layoutDefinition.DefaultDescriptionsLayout;
		}

		#endregion

		#region IGetRowsCells implementation

		public string[][] GetRowsCells()
		{
            return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		#region IWebFormGenerator implementation

		// Builds a one-column table: an optional title row styled TextBlock_Subtitle, then a row
		// whose cell WebFormHelper fills with the attributes. Center and Right add an align
		// attribute, and any other value adds none. ApplyTransformationToHtmlForm loads the result
		// with XmlDocument.LoadXml, so the output must stay well-formed XML with a single root.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder stb = new StringBuilder();
			Dictionary<string, object> tableAlignAttributes = new Dictionary<string, object>();
			if (this.Align == AttributesNode.AlignEnum.Center)
			{
				tableAlignAttributes.Add("align", "center");
            }
            else
            {
                if (this.Align == AttributesNode.AlignEnum.Right)
                {
                    tableAlignAttributes.Add("align", "right");
                }
            }
			stb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(String.Empty, String.Empty, null, null, tableAlignAttributes));
            if (!string.IsNullOrEmpty(this.Title))
			{
				stb.Append("<TR><TD>");
				stb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.ControlTitleTextBlock(), "TextBlock_Subtitle", this.Title));
				stb.Append("</TD></TR>");
			}
            stb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref stb, webFormPart);
			stb.Append("</TD></TR>");
			stb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			return stb.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator implementation

		// Wraps the content in the card start and end markup from CardComponentGeneratorHelper. As
		// a side effect, every call adds the container table name to the root WebFormNode's
		// NonDeletableTables, including calls made through ApplyTransformation.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder stb = new StringBuilder();
			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(stb, this);

			string attributesContainerTable = this.ControlAttributesContainerTable();
            // We add the control of the AttributesContainerTable control to the AbstractWebForm
			((WebFormNode)this.FormDesignerPart.RootElement).NonDeletableTables.Add(attributesContainerTable);

			// The attributes are generated inside the container table with the
			// LanviRaTable_TabularContentContainer class, and this node's ResponsiveSizes is
			// passed along.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(attributesContainerTable, "LanviRaTable_TabularContentContainer", ResponsiveSizes, this, ref stb, webFormPart);
			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(stb);
            return stb.ToString();
		}

		#endregion

		#region Controls
		// Each accessor maps an id from a ControlDef attribute on the class to its control name.
		// The strings must match those ids exactly; for example, the title text block uses
		// "TitleTextblock" with a lowercase b.
		public string ControlResponsiveTable_ContainerNode()
		{
			return GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		public string ControlTitleCell()
		{
			return GetControlNameFromId("TitleCell");
		}

		public string ControlTitleContainerTable()
		{
			return GetControlNameFromId("TitleContainerTable");
		}

		public string ControlIcon()
		{
			return GetControlNameFromId("Icon");
		}

		public string ControlTitleTextBlock()
		{
			return GetControlNameFromId("TitleTextblock");
		}

		public string ControlCollapsibleImageContainer()
		{
			return GetControlNameFromId("CollapsibleImageContainer");
		}

		public string ControlCollapsibleImage()
		{
			return GetControlNameFromId("CollapsibleImage");
		}

		public string ControlAttributesContainerTable()
		{
			return GetControlNameFromId("AttributesContainerTable");
		}

		// Looks up the generated subroutine name from the ToggleSubroutine MethodDef id.
		public string EventToggleSubroutine()
		{
			return GetEventNameFromId("ToggleSubroutine");
		}

		// The collapsible images, icon class and collapsed class are read from the designer
		// settings on every call rather than stored on the node.
		public KBObjectReference GetCollapsibleOpenImage()
		{
			return this.FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().AttributesOpenImage;
		}

		public KBObjectReference GetCollapsibleCollapsedImage()
		{
			return this.FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().AttributesCollapsedImage;
		}

		public string GetIconThemeClass()
		{
			return this.FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().AttributesNodeIconClass;
		}

		public string GetCollapsedContainerThemeClass()
		{
			return this.FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().AttributesCollapsedClass;
		}

		// The card's theme class is the resolved SectionClass, which falls back to the
		// title-dependent default from GetDefaultValue.
		public string GetComponentThemeClass()
		{
			return this.SectionClass.ToString();
		}

		// Renders the abstract web form and keeps only the inner XML of its root element, dropping
		// the wrapper. Each row selected by the slot's AttributesTableXpathSearchExpression gets
		// controlName set to the responsive container name, and its content replaced by that
		// markup.
		public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
            XmlDocument abstractWebDocument = new XmlDocument();
			abstractWebDocument.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			string abstractWebContainerSection = abstractWebDocument.DocumentElement.InnerXml;

            // The slot is searched only among the layout node's direct children, by
            // LayoutSlotName.
            LayoutDefinitionAttributesNode attsNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            foreach (XmlNode row in xml.SelectNodes(attsNode.AttributesTableXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(row, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				// Assigning InnerXml parses the string again for each row, so every matched row
				// receives its own copy of the section.
				row.InnerXml = abstractWebContainerSection;
			}
		}

		// Mirrors ApplyTransformation for the HTML form. It uses GetWebForm, the slot's HTML XPath
		// and the id attribute instead of controlName.
		public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
            XmlDocument webFormDocument = new XmlDocument();
			webFormDocument.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			string webFormContainerSection = webFormDocument.DocumentElement.InnerXml;

            LayoutDefinitionAttributesNode attsNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            foreach (XmlNode row in htmlForm.SelectNodes(attsNode.AttributesTableHTMLXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(row, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				row.InnerXml = webFormContainerSection;
			}
		}
        #endregion

		#region IDynamicLayoutControl implementation

		// Records that the slot definition's "Action" control corresponds to this node's
		// responsive container table. The indexer overwrites any earlier entry for that key. The
		// variable maps are left untouched.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
            var attsNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			controlNameMap[attsNode.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}
		#endregion

		#region GetVariables

		// Yields at most one variable. When BasedOnSDT is set, it builds a variable typed by the
		// referenced SDT as a user-defined type and tags it with the SDTVariable id from the
		// VariableDef attribute. Without an SDT, nothing is yielded.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			if (this.BasedOnSDT != null)
			{
				Jalnora.Genexus.Common.Variable sdtVariable = new Jalnora.Genexus.Common.Variable(varsPart);
				Jalnora.Genexus.Common.Objects.SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(sdt, eDBType.GX_USRDEFTYP));
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(sdtVariable, "SDTVariable");
			}
		}

		#endregion

        #region GenerateMethod

        // Emits only a comment line naming the SDT variable, and only when an SDT is set with no
        // level. In every other case it returns null.
        [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if ((this.BasedOnSDT == null) || !string.IsNullOrEmpty(this.BasedOnSDTLevel))
				return null;
			return string.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
		}

		// Generated methods take no parameters, and KeepUserParameters below reports that
		// user-edited parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// The toggle subroutine, initialization code and click handler all come from
		// CardComponentGeneratorHelper, given this node and its form part.
		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
		}

		public void AppendInitializationCode(StringBuilder sb)
		{
			Helpers.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
		}

		// Title clicks and collapsible-image clicks share the same generated handler code.
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		public string GenerateTitleClickEvent()
		{
			return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
		}
		#endregion

		#region Utils

		internal string BasedOnSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}

		// Resolves the SDT expression that child SDT fields are read from. With both an SDT and a
		// level, it returns this node's own variable. With an SDT but no level, or no SDT at all,
		// it asks the nearest SDT-bearing ancestor. For example, a nested section without an SDT
		// inside a section with an SDT and a level returns the outer section's variable name.
		internal string GetLevelSDT()
		{
			if (this.BasedOnSDT != null)
			{
				if (!string.IsNullOrEmpty(this.BasedOnSDTLevel))
					return this.BasedOnSDTVariableName();
			}

			// If no such ancestor exists, or it is neither a grid nor an AttributesNode, both type
			// checks fail and the exception below is thrown.
			BaseDesignerNode parent = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);

			if (parent is BaseGridNode)
			{
				return ((BaseGridNode)parent).GetMainSDT();
			}

			if (parent is AttributesNode)
			{
				return ((AttributesNode)parent).GetLevelSDT();
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
		}

		#endregion

		#region GetHelpPageId

		// Sections nested in a grid point to a different help page from standalone sections.
		public override int GetHelpPageId()
		{
			if (this.Parent is BaseGridNode)
				return 20003;
			return 19925;
		}

		#endregion

		#region Inferencer

		// Adds one child per candidate, in list order, and an empty list adds nothing. BasedOnSDT
		// is checked for each candidate. Without an SDT, useAttributes chooses between an
		// AttributeNode keyed by the attribute's object key and a VariableNode based on it. With
		// an SDT, an SDTVariableNode is bound by field name. Each child copies VisibleDefault.
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
            foreach (AbstractAttribute ab in candidateAttributes)
			{
				if (this.BasedOnSDT == null)
				{
					if (useAttributes)
					{
						AttributeNode attr = new AttributeNode(this, this.FormDesignerPart);
						attr.Attribute = new KBObjectReference(ab.BasedOn.ObjKey);
						attr.Visible = ab.VisibleDefault;
						this.AddNewChild(attr);
						continue;
					}
					else
					{
						VariableNode attr = new VariableNode(this, this.FormDesignerPart);
						attr.BasedOn = ab.BasedOn;
						attr.Visible = ab.VisibleDefault;
						this.AddNewChild(attr);
						continue;
					}
				}
				else
				{
					SDTVariableNode attr = new SDTVariableNode(this, this.FormDesignerPart);
					attr.Field = ab.Name;
					attr.Visible = ab.VisibleDefault;
					this.AddNewChild(attr);
				}
			}
		}

		#endregion

		#region GetChildrenTypes

		// Twenty child types are always allowed. SDT field nodes and nested AttributesNodes are
		// added only when this node has an SDT. Without one, SDT field nodes are still allowed
		// when the grandparent is a FreeStyleGridNode whose GridSDT is set.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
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
				if (this.Parent != null && this.Parent.Parent is FreeStyleGridNode && ((FreeStyleGridNode)this.Parent.Parent).GridSDT != null)
				{
					yield return typeof(SDTVariableNode);
				}
			}
		}

		#endregion

		#region IGetCommands implementation

        // Always offers the same eight commands, created as new instances on each enumeration
        // whatever the node's state.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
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

		#region InternalCaption

        // Inside a grid or a multiple selection, the section is captioned "Summary" instead of the
        // base caption.
        public override string InternalCaption
        {
            get
            {
                if ((this.Parent is BaseGridNode) || (this.Parent is MultipleSelectionNode))
                    return  "Summary";
                return base.InternalCaption;
            }
        }

        #endregion
	}
}

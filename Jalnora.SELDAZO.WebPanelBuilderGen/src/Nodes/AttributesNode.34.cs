using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Strings;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Builders;
using Artech.Genexus.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner.Commands;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// This class adds a new GxAttribute Web C# node
	/// </summary>
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name",
		CaptionProperties = "Title")]
	[MethodDef("UserSDTLoad", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_LoadSDT({InternalName})'", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "TextBlock_Attributes_{InternalName}.Click", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "TitleCell_Attributes_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "AttributesContainerTable_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "CollapsibleImage_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator,
		INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		#region Methods

		/// <summary>
		/// Returns the node types that can be added as children of this node
		/// </summary>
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
			// SDT field children, and nested Attributes sections, are offered only while this
			// section is based on an SDT, so clearing BasedOnSDT removes them from the choices for
			// new children.
			if (BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (Parent != null && Parent.Parent != null && Parent.Parent is FreeStyleGridNode
				&& (Parent.Parent as FreeStyleGridNode).GridSDT != null)
			{
				yield return typeof(SDTVariableNode);
			}
		}

		/// <summary>
		/// Returns the internal caption of this node
		/// </summary>
		public override string InternalCaption
		{
			// A section placed under a grid or a multiple selection node acts as its summary, so
			// the caption reflects that role instead of the node name.
			get
			{
				// If the attribute node belong to a Summary or to a selection menu label, return "Summary"
				if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
					return "Summary";

				return base.InternalCaption;
			}
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Commands are listed in this order, with the grid commands before the attribute, SDT
			// and multiple selection commands.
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

		#region Properties

		/// <summary>
		/// Gets or Sets the Attributes section title.
		/// </summary>
		[NodePropertyDefinition(), DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		/// <summary>
		/// Gets or Sets the Attributes' section icon.
		/// </summary>
		[NodePropertyDefinition()]
		[Description("Icon")]
		[BaseDesignerNodeVisibleResolver("Title")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}

		/// <summary>
		/// Gets or Sets whether the Attributes section is collapsible.
		/// </summary>
		[NodePropertyDefinition(), DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title")]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}

		/// <summary>
		/// Gets or Sets whether the Attributes section starts collapsed.
		/// </summary>
		[NodePropertyDefinition(), DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		/// <summary>
		/// Gets or Sets the Attributes node's layout slot name.
		/// </summary>
		[NodePropertyDefinition(), ReadOnly(true), DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Gets or Sets whether the description layout (Left or Top).
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// Gets or sets the alignment of attributes
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public AlignEnum Align
		{
			get { return GetPropertyValue<AlignEnum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}

		/// <summary>
		/// Gets or Sets the Attributes section class.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[Category("Appearance")]
		public ClassType SectionClass
		{
			get { return (ClassType)GetClassType(this, "SectionClass"); }
			set { SetPropertyValue("SectionClass", value); }
		}

		/// <summary>
		/// Gets or Sets the base SDT object. If set, the result is the automatic generation of one level
		/// of this SDT.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[Category("SDT")]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}

		public SDT BasedOnSdtObject
		{
			// This is null when no SDT is referenced or when the reference does not resolve to an
			// SDT in the current model.
			get { return BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as SDT; }
		}

		/// <summary>
		/// If a SDT is set, contains the SDT node which must be shown for autogeneration.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
		public string BasedOnSDTLevel
		{
			get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
			set { SetPropertyValue("BasedOnSDTLevel", value); }
		}

		/// <summary>
		/// Gets or Sets the list of custom responsive sizes
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Returns true if a property is visible. False otherwise.
		/// </summary>
		/// <param name="propertyName"></param>
		/// <param name="propertyBag"></param>
		/// <returns></returns>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Collapsible":
				case "IconImage":
					// Visibility depends on the root WebFormNode's generator, so Collapsible and
					// IconImage show only for the FreeStyle generator and only once a Title has
					// been entered.
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.FreeStyle) ? !string.IsNullOrEmpty(Title) : false;
				case "Align":
					// Align is shown only for the Grid generator, since the FreeStyle output
					// places content through responsive sizes and section classes instead.
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Grid) ? true : false;
				case "StartCollapsed":
					// StartCollapsed follows Collapsible, and only under the same
					// FreeStyle-and-Title condition, because starting collapsed means nothing for
					// a section that cannot collapse.
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.FreeStyle &&
						!string.IsNullOrEmpty(Title)) ? Collapsible : false;
				case "SectionClass":
				case "ResponsiveSizes":
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.FreeStyle) ? true : false;
				case "BasedOnSDT":
				case "BasedOnSDTLevel":
					// Under a FreeStyleSectionNode the SDT properties appear only when BasedOnSDT
					// is already set, so no new SDT can be chosen there; under any other parent
					// they are always shown.
					return (Parent is FreeStyleSectionNode) ? null != BasedOnSDT : true;
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns a PropertyBag's default value
		/// </summary>
		/// <param name="propertyName">A property name.</param>
		/// <param name="properties">A PropertyBag where the value is contained.</param>
		/// <param name="value">A value.</param>
		/// <returns>true, if a value is returned. false, otherwise.</returns>
		/// <exception cref="WebPanelDesignerException">Throws an exception if the requested
		/// default value resolver is not implemented for a particular property</exception>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "DescriptionsLayout":
					// With no layout slot the default comes from the designer settings. With a
					// slot it comes from the matching layout definition, which yields "Top" when
					// no definition matches.
					if (string.IsNullOrEmpty(LayoutSlotName))
					{
						value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout;
					}
					else value = GetDescriptionsLayoutFromLayoutObject();
					break;
				case "SectionClass":
					// The default class depends on whether a Title exists, and the resolver is
					// tied to "Title", so editing the title can change the default section class.
					if (string.IsNullOrEmpty(Title))
					{
						value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
					}
					else value = new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
					break;
				case "Align":
					// In a grid or multiple selection summary the default alignment is Right;
					// anywhere else it is Left.
					if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
						value = AlignEnum.Right;
					else value = AlignEnum.Left;
					break;
				default:
					// Any property declared with a default value resolver must have a case here,
					// or reading its default throws.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			// False is returned only when the resolved value is null.
			return (value != null);
		}

        /// <summary>
        /// Returns a string with DescriptionsLayoutValue in order to be used
        /// by HTML.Form or WebForm output
        /// </summary>
        /// <returns></returns>
        private string GetDescriptionsLayoutFromLayoutObject()
        {
            // This assumes a LayoutContentNode ancestor. The slot is matched on InternalName ==
            // LayoutSlotName, and the first match wins if names repeat.
            LayoutDefinitionAttributesNode att = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == LayoutSlotName);
            if (att == null) //- No DescriptionsLayout defined on layout object!
                return "Top"; //- Default if not specified on Layout
            else
                return att.DefaultDescriptionsLayout;
        }

		#endregion

		#region IGeneratorHTML MEMBERS

		/// <summary>
		/// Returns the Control Matrix for this Node
		/// </summary>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Return the HTML code for this node.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder gxHtml = new StringBuilder();
			Dictionary<string, object> tableProperties = new Dictionary<string, object>();

			// Left alignment adds no "align" attribute and relies on the table's natural left
			// placement.
			if (this.Align == AlignEnum.Center)
			{
				tableProperties.Add("align", "center");
			}
			else if (this.Align == AlignEnum.Right)
			{
				tableProperties.Add("align", "right");
			}

			gxHtml.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, tableProperties));

			// The title row is emitted only when Title is non-empty, so an untitled section starts
			// directly with its content row.
			if (!string.IsNullOrEmpty(this.Title))
			{
				gxHtml.Append("<TR><TD>");
				gxHtml.Append(WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title));
				gxHtml.Append("</TD></TR>");
			}

			gxHtml.Append("<TR><TD>");

			// Child controls are written into the same builder between the opening and closing
			// cell tags, so this call must stay between those two appends.
			WebFormHelper.GenerateAttributesInFormSection(this, ref gxHtml, webFormPart);

			gxHtml.Append("</TD></TR>");

			gxHtml.Append(WebForm.EndTable());

			return gxHtml.ToString();
		}

		/// <summary>
		/// Return the HTML code for this node.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder gxHtml = new StringBuilder();

			// The start and end helper calls must bracket the content so the card wrapper stays
			// balanced.
			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(gxHtml, this);

			// Save the name of the container table, it must not be deleted by optimization process
			string containerTable = GetControlNameFromId("AttributesContainerTable");
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(containerTable);

			// The container table name passed here is the one registered above as non-deletable,
			// so both must come from the same control id.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(containerTable, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes, this, ref gxHtml, webFormPart);

            Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(gxHtml);

			return gxHtml.ToString();
		}

		/// <summary>
		/// Returns the control name for a ContainerTable control
		/// in order to apply desired ResponsiveSize
		/// </summary>
		/// <returns></returns>
		public string ControlResponsiveTable_ContainerNode()
		{
			return GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		/// <summary>
		/// Returns the control name for a TitleCell control
		/// </summary>
		/// <returns></returns>
		public string ControlTitleCell()
		{
			return GetControlNameFromId("TitleCell");
		}

		/// <summary>
		/// Returns the control name for a ContainerTable control
		/// </summary>
		/// <returns></returns>
		public string ControlTitleContainerTable()
		{
			return GetControlNameFromId("TitleContainerTable");
		}

		/// <summary>
		/// Returns the control name for a Subtitle. This Subtitle could be
		/// a text or an encoded image.
		/// </summary>
		/// <returns></returns>
		public string ControlIcon()
		{
			return GetControlNameFromId("Icon");
		}

		/// <summary>
		/// Returns the control name for a TestBlock Subtitle.
		/// </summary>
		/// <returns></returns>
		public string ControlTitleTextBlock()
		{
			return GetControlNameFromId("TitleTextblock");
		}

		/// <summary>
		/// Returns the control name for the CollapsibleImageContainer control
		/// </summary>
		/// <returns></returns>
		public string ControlCollapsibleImageContainer()
		{
			return GetControlNameFromId("CollapsibleImageContainer");
		}

		/// <summary>
		/// Returns the control name for the CollapsibleImage control
		/// </summary>
		/// <returns></returns>
		public string ControlCollapsibleImage()
		{
			return GetControlNameFromId("CollapsibleImage");
		}

		/// <summary>
		/// Returns the control name for the AttributesContainerTable control
		/// This table is added to the html; but not generated in the WebPanel.Design.cs.
		/// </summary>
		/// <returns></returns>
		public string ControlAttributesContainerTable()
		{
			return GetControlNameFromId("AttributesContainerTable");
		}

		/// <summary>
		/// Returns the event name for the internal event ToggleSubroutine.
		/// </summary>
		/// <returns></returns>
		public string EventToggleSubroutine()
		{
			return GetEventNameFromId("ToggleSubroutine");
		}

		/// <summary>
		/// Returns a Collapsible open image
		/// </summary>
		public KBObjectReference GetCollapsibleOpenImage()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage;
		}

		/// <summary>
		/// Returns a Collapsible collapsed image
		/// </summary>
		public KBObjectReference GetCollapsibleCollapsedImage()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedImage;
		}

		/// <summary>
		/// Returns icon's theme class
		/// </summary>
		public string GetIconThemeClass()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesNodeIconClass;
		}

		/// <summary>
		/// Returns collapsed container's theme class
		/// </summary>
		public string GetCollapsedContainerThemeClass()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedClass;
		}

		/// <summary>
		/// Returns component's theme class
		/// </summary>
		public string GetComponentThemeClass()
		{
			// This returns the current class, which is the Title-dependent default while no
			// explicit class has been set.
			return SectionClass.ToString();
		}
		#endregion

		#region IGeneratorLayout MEMBERS

		/// <summary>
		/// Apply the transformation.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			XmlDocument abstractWebForm = new XmlDocument();
			// The abstract form must parse as XML with a single root element. Only the root's
			// inner XML is kept, which drops the card wrapper element.
			abstractWebForm.LoadXml(GetAbstractWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			string gxHtml = abstractWebForm.DocumentElement.InnerXml;

			// Get the ContainerNode in the UIElements that my name matches with 'LayoutSlotName'
			LayoutDefinitionAttributesNode layoutAttributes = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n 
				=> n.InternalName == this.LayoutSlotName);

			// Every node the XPath matches gets the same controlName and the same content, so more
			// than one match produces duplicated control names.
			XmlNodeList xmlNodes = xml.SelectNodes(layoutAttributes.AttributesTableXpathSearchExpression);

			foreach (XmlNode x in xmlNodes)
			{
				// Modify the controlName
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(x, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));

				// Add the generated child controls
				x.InnerXml = gxHtml;
			}
		}

		/// <summary>
		/// Apply the transformation to HTML.Form
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Get the ContainerNode in the UIElements that my name matches with 'LayoutSlotName'
			LayoutDefinitionAttributesNode layoutAttributes = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n
				=> n.InternalName == this.LayoutSlotName);

			// The HTML.Form variant sets "id" rather than "controlName" and injects the classic
			// GetWebForm output instead of the abstract one.
			XmlNodeList xmlNodes = htmlForm.SelectNodes(layoutAttributes.AttributesTableHTMLXpathSearchExpression);

            XmlDocument htmlFormContent = new XmlDocument();
            // GetWebForm output must also be well-formed XML with one root; its outer table is
            // dropped and only the inner rows are injected.
            htmlFormContent.LoadXml(GetWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string gxHtml = htmlFormContent.DocumentElement.InnerXml;

            foreach (XmlNode x in xmlNodes)
            {
                // Modify the controlName
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(x, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));

                // Add the generated child controls
                x.InnerXml = gxHtml;
            }
		}

		/// <summary>
		/// Appends the mapping
		/// </summary>
		/// <param name="layoutNode"></param>
		/// <param name="controlNameMap"></param>
		/// <param name="variableNameMap"></param>
		/// <param name="varAsControlNameMap"></param>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode,
			Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap,
			Dictionary<string, string> varAsControlNameMap)
		{
			// Get the ContainerNode in the UIElements that my name matches with 'LayoutSlotName'
			LayoutDefinitionAttributesNode layoutAttributes = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n
				=> n.InternalName == this.LayoutSlotName);
			//  'Action' is the name of the ContainerNode Control in Web Form
			controlNameMap[layoutAttributes.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}
		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Returns a list of Variable associated to this node
		/// </summary>
		/// <param name="varsPart"></param>
		/// <returns></returns>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// Exactly one variable is declared, and only when BasedOnSDT is set. Its id
			// "SDTVariable" resolves to the VariableDef name "{InternalName}_SDT", typed as the
			// referenced SDT.
			if (BasedOnSDT != null)
			{
				Variable v = new Variable(varsPart);
				v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(BasedOnSdtObject, eDBType.EXTERNAL_OBJECT));
				yield return new FormVariable(v, "SDTVariable");
			}
		}

		/// <summary>
		/// Generates the a helper code associated to the Node. The code declared
		/// in optional, if you do not want to return all, return null.
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			// The load placeholder is produced only for a section showing the SDT root, which
			// means BasedOnSDT is set and BasedOnSDTLevel is empty. Returning null generates no
			// body.
			if (BasedOnSDT == null || !String.IsNullOrEmpty(BasedOnSDTLevel))
				return null;
			else
				return String.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
		}

		#endregion

		#region Code Generation

		/// <summary>
		/// Get the parameter passed to a method.
		/// </summary>
		/// <param name="method"></param>
		/// <returns></returns>
		public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			// Null means the declared methods take no generated parameters.
			return null;
		}

		/// <summary>
		/// Checks if the method's parameter list must be keeped.
		/// </summary>
		/// <param name="method"></param>
		/// <returns></returns>
		public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			// False means user-edited parameter lists are not preserved on regeneration.
			return false;
		}

		/// <summary>
		/// Generates a method's body.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
		}

		/// <summary>
		/// Appens the node's runtime code to the StringBuilder.
		/// </summary>
		/// <param name="sb"></param>
		public void AppendInitializationCode(StringBuilder sb)
		{            
			Helpers.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
		}

		/// <summary>
		/// Generates the 'TitleClick' event body. If you dont want to return an event
		/// don't catch the corresponding MethodType.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		public string GenerateTitleClickEvent()
		{
			return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
		}

		/// <summary>
		/// Returns the variable name associated to the SDT level being
		/// shown on this node.
		/// </summary>
		/// <returns></returns>
		internal string BasedOnSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}

		/// <summary>
		/// Returns the complete name of the SDT structure that holds this level data at runtime
		/// </summary>
		/// <returns></returns>
		internal string GetLevelSDT()
		{
			// Resolution order: this section's own variable when it shows the SDT root; otherwise
			// the nearest SDT ancestor, where a grid supplies its main SDT and an Attributes
			// section resolves recursively.
			if (BasedOnSDT != null && String.IsNullOrEmpty(BasedOnSDTLevel))
				return BasedOnSDTVariableName();

			BaseDesignerNode parent = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
			//-- Searching it in bgrids partition in the definition!
			if (parent is BaseGridNode)
				return (parent as BaseGridNode).GetMainSDT();

			else if (parent is AttributesNode) // Attributes nodes should never been used again if they already have a SDT, but just in case
				return (parent as AttributesNode).GetLevelSDT();

			// Reached when no SDT source exists, for example when a level is set without an SDT
			// ancestor. The message names this node and the SDT element it expected.
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName,
				GetBasedOnSdtElementName(BasedOnSdtObject, BasedOnSDTLevel)));
		}
		#endregion

		#region Help Pages

		/// <summary>
		/// Returns the help page Id
		/// </summary>
		/// <returns></returns>
		public override int GetHelpPageId()
		{
			if (Parent is BaseGridNode)
				return 20003;

			return 19925;
		}
		#endregion

		#region Infer from Attributes
		public void InferAttributesContentFromAttributes(List<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach (Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute attribute in candidateAttributes)
			{
				// BasedOnSDT is checked for every candidate. In an SDT section each candidate
				// becomes an SDT field bound by its Name, and its BasedOn is ignored.
				if (this.BasedOnSDT == null)
				{
					// useAttributes chooses between attribute nodes, which reference the KB
					// attribute by key, and variable nodes based on the same definition.
					if (useAttributes)
					{
						AttributeNode attributeNode = new AttributeNode(this, this.FormDesignerPart);
						attributeNode.Attribute = new KBObjectReference(attribute.BasedOn.ObjKey);
						// Each new child copies the candidate's default visibility. Children are
						// added in list order, so the list order becomes the field order.
						attributeNode.Visible = attribute.VisibleDefault;
						this.AddNewChild(attributeNode);
					}
					else
					{
						VariableNode variableNode = new VariableNode(this, this.FormDesignerPart);
						variableNode.BasedOn = attribute.BasedOn;
						variableNode.Visible = attribute.VisibleDefault;
						this.AddNewChild(variableNode);
					}
				}
				else
				{
					SDTVariableNode sdtVariableNode = new SDTVariableNode(this, this.FormDesignerPart);
					sdtVariableNode.Field = attribute.Name;
					sdtVariableNode.Visible = attribute.VisibleDefault;
					this.AddNewChild(sdtVariableNode);
				}
			}
		}
		#endregion
    }
}

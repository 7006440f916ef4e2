/*
 * Models an attributes section in a web panel designer and generates its form markup and its code.
 * The node decides which child nodes it accepts, and it adds SDT field children when it is based
 * on an SDT or sits inside a free-style grid that has an SDT. Property visibility and defaults
 * depend on the parent node, on the root form's generator and on the Title. GetWebForm builds a
 * table layout and GetAbstractWebForm builds a responsive one. The ApplyTransformation methods
 * parse that markup and write it into the matching layout slot. Variables, subroutines and events
 * come from the BasedOnSDT setting and from CardComponentGeneratorHelper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Injection;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.LayoutElements;
using Artech.Genexus.Common.Objects.Themes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebLayout;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Argument;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Activators;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands.Args;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Hash = Artech.Common.Helpers.Hash;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Attributes control definitions for users

	// The first argument of each MethodDef, ControlDef and VariableDef attribute is the id that
	// the Control*, Event* and BasedOnSDTVariableName accessors below pass to
	// GetControlNameFromId, GetEventNameFromId and GetVariableNameFromId, so renaming an id here
	// breaks those lookups.
	[MethodDefAttribute("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateDeveloper, "TextBlock_Attributes_{InternalName}.Click", true)]
	[MethodDefAttribute("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateDeveloper, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDefAttribute("UserSDTLoad", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicDeveloper, "'U_LoadSDT({InternalName})'", true)]
	[MethodDefAttribute("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateDeveloper, "'ToggleCollapsibleSection({InternalName})'", true)]
	[ControlDefAttribute("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.PrivateDeveloper, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDefAttribute("TitleCell", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.PrivateDeveloper, "TitleCell_Attributes_{InternalName}", true)]	
	[ControlDefAttribute("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.PrivateDeveloper, "AttributesContainerTable_{InternalName}", true)]
	[ControlDefAttribute("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.PrivateDeveloper, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDefAttribute("TitleContainerTable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.PrivateDeveloper, "TitleContainerTable_{InternalName}", true)]
	[ControlDefAttribute("CollapsibleImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.PrivateDeveloper, "CollapsibleImage_{InternalName}", true)]	
	[VariableDefAttribute("SDTVariable", VariableVisibilityType_Enum.PrivateDeveloper, "{InternalName}_SDT", true)]
	[ControlDefAttribute("Icon", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.PrivateDeveloper, "Icon_{InternalName}", true)]
	[ControlDefAttribute("CollapsibleImageContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.PrivateDeveloper, "CollapsibleImageContainer_{InternalName}", true)]
	
	#endregion
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Title")]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		// Child types

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// These child types are accepted in every case; the SDT-related types added below
			// depend on the current property values.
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

			// A section based on an SDT also accepts SDT field nodes and nested AttributesNode
			// sections; GetLevelSDT can resolve a nested section through its parent section.
			if (BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (Parent != null && Parent.Parent != null && Parent.Parent is FreeStyleGridNode && (Parent.Parent as FreeStyleGridNode).GridSDT != null)
			{
				// Inside a free-style grid that has GridSDT set, SDT field nodes are allowed, but
				// nested AttributesNode sections are not, unlike the BasedOnSDT branch.
				yield return typeof(SDTVariableNode);
			}
		}

		// Override Caption property

		public override string InternalCaption
		{
			get
			{
				// Inside a grid or a multiple selection, the caption is the fixed text "Summary"
				// and the base caption is ignored.
				if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
				{
					return "Summary";
				}

				return base.InternalCaption;
			}
		}

		// Particular commands

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// These commands are offered on this node in the designer, in this order.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();
		}

		// Attributes

		#region Title
		/// <summary>
		/// Section title
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			// Values live in the node's property bag under string keys, and these keys must match
			// the names used by IsVisibleProperty and GetDefaultValue.
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}
		#endregion
		#region IconImage
		// Shown only for WebTop3Form and only when Title is not empty; see IsVisibleProperty.
		[Description("Icon")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}
		#endregion
		#region Collapsible
		/// <summary>
		/// Attributes section will be collapsible
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title")]
		public bool Collapsible
		{
			// Visible only for WebTop3Form with a non-empty Title; the collapse behaviour itself
			// is produced through CardComponentGeneratorHelper.
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}
		#endregion
		#region StartCollapsed
		/// <summary>
		/// Attributes section will be start collapsed
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		public bool StartCollapsed
		{
			// Visible only when Collapsible is also true, besides the conditions that Collapsible
			// has.
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}
		#endregion
		#region LayoutSlotName
		/// <summary>
		/// Layout Slot Name
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			// Read-only in the designer; when it is empty, the section is not bound to a layout
			// slot, and DescriptionsLayout then falls back to the designer settings.
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}
		#endregion
		#region DescriptionsLayout

		// The values are limited to Left and Top; when nothing is set, GetDefaultValue supplies
		// the value.
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}
		#endregion
		#region Align

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public AlignEnum Align
		{
			get { return GetPropertyValue<AlignEnum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}
		#endregion
		#region SectionClass

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[Category("Appearance")]
		public ClassType SectionClass
		{
			// The getter reads through BaseDesignerNode.GetClassType instead of GetPropertyValue;
			// the default class depends on whether Title is empty (see GetDefaultValue).
			get { return (ClassType)BaseDesignerNode.GetClassType(this, "SectionClass"); }
			set { SetPropertyValue("SectionClass", value); }
		}
		#endregion

		#region BasedOnSDT

		[KBObjectReferenceSettings(typeof(SDT))]
		[Category("SDT")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}
		#endregion
		#region BasedOnSDTLevel

		[Category("SDT")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string BasedOnSDTLevel
		{
			get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
			set { SetPropertyValue("BasedOnSDTLevel", value); }
		}
		#endregion
		#region ResponsiveSizes

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		// Decides which properties the designer shows; any property not listed in the switch is
		// always visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			WebFormGenerators_Enum generator;

			switch (propertyName)
			{
				case "BasedOnSDT":
				case "BasedOnSDTLevel":
					// Under a FreeStyleSectionNode, the SDT properties appear only once BasedOnSDT
					// has a value, so a new section there cannot start from an SDT through these
					// properties.
					if (Parent is FreeStyleSectionNode)
					{
						return BasedOnSDT != null;
					}
					return true;

				case "SectionClass":
				case "ResponsiveSizes":
					// SectionClass and ResponsiveSizes apply only to WebTop3Form, and Align only
					// to WebTop2Form, so for either generator just one of these groups is visible.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebTop3Form;

				case "Align":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebTop2Form;

				case "IconImage":
				case "Collapsible":
					// Icon and Collapsible need both WebTop3Form and a non-empty Title.
					generator = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;
					if (generator != WebFormGenerators_Enum.WebTop3Form)
					{
						return false;
					}
					return !string.IsNullOrEmpty(this.Title);

				case "StartCollapsed":
					generator = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;
					// Example: WebTop3Form, Title "Data", Collapsible false gives false; setting
					// Collapsible to true makes StartCollapsed visible.
					if (generator != WebFormGenerators_Enum.WebTop3Form || string.IsNullOrEmpty(this.Title))
					{
						return false;
					}
					return this.Collapsible;
			}

			return true;
		}

		// Computes defaults for the properties that declare a default resolver. It returns true
		// when a non-null value was produced and throws for any other property name.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "DescriptionsLayout":

					// A section outside a layout slot takes the layout from the designer settings;
					// a slotted section takes it from the slot definition.
					if ( string.IsNullOrEmpty(LayoutSlotName) )
					{
						WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.DescriptionsLayout;
					}
					else
					{
						value = GetDescriptionsLayoutFromLayoutObject();
					}

					break;

				case "Align":

					// Grid and multiple-selection parents both default to Right; any other parent
					// defaults to Left.
					if (this.Parent is BaseGridNode)
					{
						value = AlignEnum.Right;
					}
					else if (Parent is MultipleSelectionNode)
					{
						value = AlignEnum.Right;
					}
					else
					{
						value = AlignEnum.Left;
					}

					break;

				case "SectionClass":

					// A non-empty Title selects the settings class for sections with a title;
					// otherwise the class for sections without one is used. Both are wrapped in a
					// ClassType for the current model.
					if ( !string.IsNullOrEmpty(this.Title) )
					{
						WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = new ClassType((KBModel)this.FormDesignerPart.Model, settings.AttributesSectionWithTitleDefaultClass);
					}
					else
					{
						WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = new ClassType((KBModel)this.FormDesignerPart.Model, settings.AttributesSectionWithoutTitleDefaultClass);
					}

					break;

				case "ResponsiveSizes":

					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;

				default:

					// Reaching this branch means a property declared a default resolver that this
					// switch does not handle.
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			// Every branch that does not throw assigns value, so the result only tells whether
			// that value is non-null.
			return value != null;
		}

		// Finds the nearest LayoutContentNode ancestor and takes the first attributes slot
		// definition whose InternalName equals LayoutSlotName. When no slot matches, it returns
		// "Top".
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			LayoutDefinitionAttributesNode aux = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);

			if ( aux == null )
			{
				return "Top";
			}

			return aux.DefaultDescriptionsLayout;
		}
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		// Builds a table with an optional title row and then a row holding the section contents.
		// Left alignment adds no align parameter, because the switch has no Left case.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> tableParams = new Dictionary<string, object>();
			
			switch (Align)
			{
				case AlignEnum.Center:
					tableParams.Add("align", "center");
					break;

				case AlignEnum.Right:
					tableParams.Add("align", "right");
					break;
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, string.Empty, null, null, tableParams));

			// The title row is emitted only when Title is non-empty, as a text block named by the
			// TitleTextblock control id with the TextBlock_Subtitle class.
			if (!string.IsNullOrEmpty(Title))
			{
				sb.Append("<TR><TD>");
				string title = Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", Title);
				sb.Append(title);
				sb.Append("</TD></TR>");
			}

			sb.Append("<TR><TD>");

			// The helper appends the child controls into the same builder, which is passed by ref.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			sb.Append("</TD></TR>");
			
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

			return sb.ToString();
		}

        // Builds the responsive form between the card start and end markup. The container table's
        // generated name is added to the root form's NonDeletableTables on every call, before the
        // contents are generated.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

            string tableName = (string)this.GetControlNameFromId("AttributesContainerTable");

            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableName);

            // The contents are laid out inside the container table according to this node's
            // ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes, this, ref sb, webFormPart);

            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

            return sb.ToString();
        }


        public string ControlResponsiveTable_ContainerNode()
        {
            // Each Control* accessor resolves one control id declared in the class attributes to
            // the control name generated for this node.
            return (string)this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        public string ControlTitleCell()
        {
            return (string)this.GetControlNameFromId("TitleCell");
        }

        public string ControlTitleContainerTable()
        {
            return (string)this.GetControlNameFromId("TitleContainerTable");
        }

		public string ControlIcon()
		{
			return (string)this.GetControlNameFromId("Icon");
		}

        public string ControlTitleTextBlock()
        {
            return (string)this.GetControlNameFromId("TitleTextblock");
        }

        public string ControlCollapsibleImageContainer()
        {
            return (string)this.GetControlNameFromId("CollapsibleImageContainer");
        }

        public string ControlCollapsibleImage()
        {
            return (string)this.GetControlNameFromId("CollapsibleImage");
        }

        public string ControlAttributesContainerTable()
        {
            return (string)this.GetControlNameFromId("AttributesContainerTable");
        }

        public string EventToggleSubroutine()
        {
            // Resolves the ToggleSubroutine method id declared in the class attributes to its
            // generated event name.
            return (string)GetEventNameFromId("ToggleSubroutine");
        }

        public KBObjectReference GetCollapsibleOpenImage()
        {
            // The collapsible images and theme classes come from the designer-wide settings, not
            // from properties of this node.
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesOpenImage;
        }

        public KBObjectReference GetCollapsibleCollapsedImage()
        {
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedImage;
        }

		public string GetIconThemeClass()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesNodeIconClass;
		}

		public string GetCollapsedContainerThemeClass()
        {
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesCollapsedClass;
        }

        public string GetComponentThemeClass()
        {
            // The section's class is used as the card component's theme class through its string
            // form.
            return ((object)SectionClass).ToString();
        }

		#region IDynamicLayoutContentNode Implementation

		// Renders the abstract form, parses it as XML and keeps only the root element's inner XML.
		// Each node matched by the slot's XPath is renamed to the container control and its
		// content is replaced. LoadXml needs the generated markup to be well-formed with a single
		// root.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            string webFormCode;

			XmlDocument sampleDoc = new XmlDocument();
			sampleDoc.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));

			// Taking InnerXml drops the wrapping root element, so only its children are inserted
			// into each slot.
			webFormCode = sampleDoc.DocumentElement.InnerXml;

			LayoutDefinitionAttributesNode slotNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            foreach (XmlNode nodeSlot in xml.SelectNodes(slotNode.AttributesTableXpathSearchExpression))
			{
				// Every matched slot gets the same controlName, the ResponsiveTable_ContainerNode
				// name.
				WebLayoutHelper.SetProperty(nodeSlot, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				nodeSlot.InnerXml = webFormCode;
			}
		}

		// Counterpart for the HTML form. It renders with GetWebForm, matches with the slot's HTML
		// XPath and sets the id attribute instead of controlName.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
            LayoutDefinitionAttributesNode slotNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			string webFormCode;

			XmlDocument sampleDoc = new XmlDocument();
			sampleDoc.LoadXml( this.GetWebForm( this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>() ) );

			webFormCode = sampleDoc.DocumentElement.InnerXml;

			foreach ( XmlNode nodeSlot in htmlForm.SelectNodes( slotNode.AttributesTableHTMLXpathSearchExpression ) )
			{
				WebLayoutHelper.SetProperty( nodeSlot, "id", this.GetControlNameFromId( "ResponsiveTable_ContainerNode" ) );
				nodeSlot.InnerXml = webFormCode;
			}
		}

		// Maps the slot's "Action" control name to this node's container table name. The indexer
		// overwrites any existing entry for that key.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode slotNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			controlNameMap[slotNode.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}
		#endregion

		#region IVariablesGenerator Members

		// Yields at most one variable: when BasedOnSDT is set, a variable typed as a collection of
		// that SDT, registered under the SDTVariable id whose name pattern is declared above.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			if ( BasedOnSDT != null )
			{
				Variable sdtVariable = new Variable(varsPart);
                SDT baseSDT = BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;

				sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(baseSDT, eDBType.GX_SDT_COLLECTION));

				yield return new FormVariable(sdtVariable, "SDTVariable");
			}
		}

		#endregion

		#region IMethodsGenerator Members
		// Produces code only for a top-level SDT section. Example: BasedOnSDT set and
		// BasedOnSDTLevel "Items" gives null, while an empty level gives a comment line naming the
		// SDT variable.
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if( BasedOnSDT == null || !String.IsNullOrEmpty(BasedOnSDTLevel) )
			{
				return null;
			}

			return String.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No parameters are generated for any declared method, and user-edited parameters are
			// not kept.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;			
		}
		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
            // The toggle subroutine, initialization code and click events are all produced by
            // CardComponentGeneratorHelper from this node and its designer part.
            return CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, this.FormDesignerPart);
		}

		#endregion

		public void AppendInitializationCode(StringBuilder sb)
		{
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
		}

		// The title click and the collapsible-image click share one generated body.
		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
            return CardComponentGeneratorHelper.GenerateTitleClickEvent(this, this.FormDesignerPart);
        }

        internal string BasedOnSDTVariableName()
        {
           return (string)this.GetVariableNameFromId("SDTVariable");
        }

		#region Private Methods

		// Returns the SDT expression that feeds this section. A top-level SDT section uses its own
		// variable; otherwise the nearest SDT parent decides, with a grid giving its main SDT and
		// a parent section recursing. Any other result throws.
		internal string GetLevelSDT()
		{
			if ( BasedOnSDT != null && String.IsNullOrEmpty(BasedOnSDTLevel) )
			{
				return this.BasedOnSDTVariableName();
			}

			BaseDesignerNode node = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);

			if (node is BaseGridNode)
			{
				return (string)((BaseGridNode)node).GetMainSDT();
			}

			if (node is AttributesNode)
			{
				return ((AttributesNode)node).GetLevelSDT();
			}

			throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));
		}
		#endregion
		
		#region Help
		// Grid children open a different help page from standalone sections.
		public override int GetHelpPageId()
		{
			if (this.Parent is BaseGridNode)
			{
				return 20003;
			}

			return 19925;
		}
		#endregion	


		#region Helpers

		// Adds one child per candidate, in list order, without checking existing children, so
		// repeated candidates produce repeated children. When BasedOnSDT is set, SDTVariableNode
		// children are bound by field name and useAttributes is ignored. Otherwise AttributeNode
		// or VariableNode children are created. Visibility always comes from VisibleDefault.
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach ( AbstractAttribute aux in candidateAttributes )
			{
				if ( this.BasedOnSDT == null )
				{
					if ( useAttributes )
					{
						AttributeNode node = new AttributeNode(this, this.FormDesignerPart);
						// The attribute node refers to the candidate's BasedOn object by its key,
						// while the variable branch below assigns BasedOn directly.
						node.Attribute = new KBObjectReference(aux.BasedOn.ObjKey);
						node.Visible = aux.VisibleDefault;

						this.AddNewChild(node);
					}
					else
					{
						VariableNode node = new VariableNode(this, this.FormDesignerPart);
						node.BasedOn = aux.BasedOn;
						node.Visible = aux.VisibleDefault;

						this.AddNewChild(node);
					}
				}
				else 
				{
					SDTVariableNode node = new SDTVariableNode(this, this.FormDesignerPart);
					node.Field = aux.Name;
					node.Visible = aux.VisibleDefault;

					this.AddNewChild(node);
				}
			}
		}

		#endregion
	}
}

/*
 * Defines a designer node for a form section that holds attributes, variables and other child
 * nodes, and that can optionally be bound to an SDT or business component at a chosen level. Its
 * settings are typed properties read and written by name, and IsVisibleProperty and
 * GetDefaultValue decide which ones the property grid shows and what they default to. The decision
 * depends on the form's generator, the title, the component user control and any enclosing free
 * style grid. GetWebForm builds table HTML and GetAbstractWebForm builds responsive markup,
 * wrapping the content in a card component when a component user control is chosen. The
 * ApplyTransformation methods copy that markup into layout XML elements matched through
 * LayoutSlotName. The SDT binding also drives the generated variable, the load method stub,
 * validation and the nodes created by InferAttributesContentFromAttributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using System.Xml;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Location;
using Artech.Architecture.Common.Services;
using LanviRa.Utils;
using static LanviRa.Utils.KBObjectUtils;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
using OutputError = Artech.Common.Diagnostics.OutputError;
using Messages = LanviRa.Resources.Messages;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;
using MethodDefAttribute = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	// The ids in these declarations ("SDTVariable", "TitleTextblock", "AttributesContainerTable",
	// "ResponsiveTable_ContainerNode", "UserSDTLoad") match the constants in ControlsId and
	// EventsInternalId, and the name patterns embed {InternalName}.
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Local, "{InternalName}_SDT", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Dynamic, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Dynamic, "AttributesContainerTable_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Dynamic, "{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("UserSDTLoad", MethodType_Enum.WebFormLoadMethod, MethodVisibilityType_Enum.Private, "'U_LoadSDT({InternalName})'", true)]
	[ChildDefinition(typeof(VariableNode), true, true)]
	[ChildDefinition(typeof(AttributeNode), true, true)]
	[ChildDefinition(typeof(SDTVariableNode), true, true)]
	[ChildDefinition(typeof(GroupNode), true, true)]
	[ChildDefinition(typeof(ColumnsNode), true, true)]
	[ChildDefinition(typeof(TabsNode), true, true)]
	[ChildDefinition(typeof(LineSeparatorNode), true, true)]
	[ChildDefinition(typeof(AttributesNode), true, true)]
	[ChildDefinition(typeof(ActionsNode), true, true)]
	[ChildDefinition(typeof(ActionNode), true, true)]
	[ChildDefinition(typeof(ActionGroupNode), true, true)]
	[ChildDefinition(typeof(ImageNode), true, true)]
	[ChildDefinition(typeof(TextBlockNode), true, true)]
	[ChildDefinition(typeof(GridNode), true, true)]
	[ChildDefinition(typeof(FreeStyleGridNode), true, true)]
	[ChildDefinition(typeof(LayoutGridNode), true, true)]
	[ChildDefinition(typeof(LayoutContentNode), true, true)]	
	[ChildDefinition(typeof(MultipleSelectionNode), true, true)]
	[ChildDefinition(typeof(UserRegionNode), true, true)]
	[ChildDefinition(typeof(WebComponentNode), true, true)]
	[ChildDefinition(typeof(EmbeddedPageNode), true, true)]
	[ChildDefinition(typeof(QueryViewerNode), true, true)]
	[ChildDefinition(typeof(CollectionViewNode), true, true)]
	[NodeDefinition("Attributes", false, "Attributes", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "OnParentChange:InternalName:BasedOnSDT:BasedOnSDTLevel")]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IDynamicLayoutContentNode, ICardComponent
	{
		// Alignment of the whole section; IsVisibleProperty shows it only for the Mobile
		// generator, and GetWebForm maps Center and Right to an align attribute while Left adds
		// none.
		public enum AlignEnum
		{
			Left,
			Center,
			Right
		}

		// These names are used both as property keys and as case labels in IsVisibleProperty and
		// GetDefaultValue, so a rename keeps all three in step.
		public const string SdtOrBcPropertyName = "BasedOnSDT";
		public const string SdtOrBcLevelPropertyName = "BasedOnSDTLevel";
		
		#region Constructor

		public AttributesNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		#endregion

		#region Overrides
		// The fixed list is yielded on every call; SDTVariableNode is appended last, and only
		// under one of the two conditions below.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			yield return typeof(VariableNode);
			yield return typeof(AttributeNode);
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
			yield return typeof(ActionNode);
			yield return typeof(ActionGroupNode);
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
			yield return typeof(AttributesNode);
			
			if (BasedOnSDT != null)
			{
				// If there's a SDT / BC only allow the insertion of a SDTVariableNode, attributes should be added there from the view/refs properties
				yield return typeof(SDTVariableNode);
			}
	        else if (Parent!=null &&
	                Parent.Parent!=null &&
	                Parent.Parent is FreeStyleGridNode &&
	                (Parent.Parent as FreeStyleGridNode).SdtOrBC!=null)
	        {
	            // Reached when this section has no SDT of its own but its grandparent is a free
	            // style grid bound to an SDT or BC, so fields of that grid's structure can still
	            // be placed here.
	            yield return typeof(SDTVariableNode);
	        }
		}

		// Chooses a base label and then appends the bound structure; for example, InternalName
		// "Customer", SDT "Client" and level "Addresses" give "Customer (Client.Addresses)", while
		// the same section under a grid gives "Summary (Client.Addresses)".
		public override string InternalCaption 
		{
			get
			{
				string value;
				if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
				{
					value = "Summary";
				}
				else if (!string.IsNullOrEmpty(InternalName))
				{
					value = InternalName;
				}
				else
				{
					value = base.InternalCaption;
				}

				if (SdtOrBcObject != null)
				{
					value = value + " (" + SdtOrBcObject.Name;
					// An empty or whitespace level means the root of the structure, so no ".level"
					// suffix is added, e.g. "Customer (Client)".
					if (!string.IsNullOrWhiteSpace(BasedOnSDTLevel))
					{
						value = value + "." + BasedOnSDTLevel;
					}
					value = value + ")";
				}

				return value;
			}
		}

		#endregion

		#region Properties		

		// The value is kept through the property definition's instance on the node's attributes
		// rather than by property name; when it is non-null, the abstract form is wrapped in a
		// card component.
		[NodePropertyDefinition(Definition = typeof(AttributesComponentUserControlProperty))]
		public KBObjectReference ComponentUserControl
		{
			get
			{
				return AttributesComponentUserControlProperty.Instance.GetValue(Attributes);
			}
			set
			{
				AttributesComponentUserControlProperty.Instance.SetValue(Attributes, value);
			}
		}

		// The visible resolver re-evaluates this property when ComponentUserControl changes; on
		// the Web generator the title shows only when a component user control is set.
		[NodePropertyDefinition]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver(propertiesDependencies: "ComponentUserControl")]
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

		// Only Image objects can be referenced; together with Title, this decides whether
		// ApplyTransformation wraps the content as a card.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Artech.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeVisibleResolver(propertiesDependencies: "Title")]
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
		
		// Visible only on Web when a Title and a component user control are both set; it also
		// gates StartCollapsed.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver(propertiesDependencies: "Title:ComponentUserControl")]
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
		
		// Depends on Collapsible: IsVisibleProperty hides it unless Title is non-empty and
		// Collapsible is true.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver(propertiesDependencies: "Title:Collapsible")]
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

		// Shown only on Web when a component user control is chosen.
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver(propertiesDependencies: "ComponentUserControl")]
		public bool ShowBorders
		{
			get
			{
				return GetPropertyValue<bool>("ShowBorders");
			}
			set
			{
				SetPropertyValue("ShowBorders", value);
			}
		}

		// Read-only in the grid; holds the InternalName of a LayoutDefinitionAttributesNode, and a
		// non-empty value makes DescriptionsLayout default from the layout object.
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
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
		
		#region IDescriptionsLayout Members

		// Limited to Left or Top; the default is recomputed by GetDefaultValue when the parent
		// changes.
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver(propertiesDependencies: "OnParentChange")]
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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(propertiesDependencies: "OnParentChange")]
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

		// Read through GetClassType rather than GetPropertyValue; TableSectionClass appends it
		// after the fixed container class.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(propertiesDependencies: "OnParentChange")]
		[Category("Appearance")]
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

		private string TableSectionClass
		{
			// The fixed class always comes first and any user class is appended after a space. For
			// example, with SectionClass "Highlight" the result is
			// "LanviRaTable_TabularContentContainer Highlight".
			get
			{
				if (!String.IsNullOrEmpty(SectionClass.ToString()))
				{
					return String.Format("LanviRaTable_TabularContentContainer {0}", SectionClass);
				}
				return "LanviRaTable_TabularContentContainer";
			}
		}

		// Accepts either an SDT or a Transaction; InternalValidateData later requires a
		// Transaction to be a business component.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(new Type[] { typeof(Artech.Genexus.Common.Objects.SDT), typeof(Artech.Genexus.Common.Objects.Transaction) }),
		BaseDesignerNodeVisibleResolver(propertiesDependencies: "OnParentChange"),
		BaseDesignerNodeDefaultValueResolver(propertiesDependencies: "OnParentChange")]		
		[Description("SDT or BC")]
		public KBObjectReference BasedOnSDT
		{
			get
			{
				return GetPropertyValue<KBObjectReference>(SdtOrBcPropertyName);
			}
			set
			{
				SetPropertyValue(SdtOrBcPropertyName, value);
			}
		}

		// Resolves the reference against the model on every access, with no caching; it is null
		// when BasedOnSDT is null.
		public KBObject SdtOrBcObject
		{
			get
			{
				return BasedOnSDT?.GetKBObject(FormDesignerPart.Model);
			}
		}

		// Visible only once BasedOnSDT is set; an empty level binds the section to the root of the
		// structure, which GenerateLoadSDTHelperCode and GetLevelSDT depend on.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(propertiesDependencies: SdtOrBcPropertyName)]
		[BaseDesignerNodeDefaultValueResolver(propertiesDependencies: "OnParentChange")]
		[Description("SDT or BC Level")]
		public string BasedOnSDTLevel
		{
			get
			{
				return GetPropertyValue<string>(SdtOrBcLevelPropertyName);
			}
			set
			{
				SetPropertyValue(SdtOrBcLevelPropertyName, value);
			}
		}	

		// This is the name given to the variable created in GetVariables and returned by
		// GetLevelSDT for a root-level binding.
		[NodePropertyDefinition(Definition = typeof(BasedOnSdtOrBcVariableNameProperty))]
		public string SdtOrBcVariableName
		{
			
			get
			{
				return BasedOnSdtOrBcVariableNameProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				BasedOnSdtOrBcVariableNameProperty.Instance.SetValue(this.Attributes, value);
			}
		}	
						
		// The default is recomputed by GetDefaultValue whenever a node is added or removed.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(propertiesDependencies: "OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver(propertiesDependencies: "OnAddOrRemoveNode")]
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

		#region INodeIsVisibleProperty Members

		// Names without a case are always visible; every generator-based case casts the root
		// element to WebFormNode and reads its WebFormGenerator.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case SdtOrBcPropertyName:
					// The SDT picker is hidden when the parent forces the section to inherit its
					// SDT.
					return !SDTHandlingHelper.MustInheritedSDT(Parent);

				case SdtOrBcLevelPropertyName:
					// The level is offered only once an SDT is chosen, and not when that SDT must
					// come from the parent.
					return BasedOnSDT != null && !SDTHandlingHelper.MustInheritedSDT(Parent, BasedOnSDT);

				case "ResponsiveSizes":
				case "SectionClass":
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Web);

				case "ShowBorders":
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Web &&
							ComponentUserControl != null);

				case "Align":
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Mobile);

				case "Collapsible":
				case "IconImage":
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Web &&
					        !String.IsNullOrEmpty(Title) &&
							ComponentUserControl != null);

				case "StartCollapsed":
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Web &&
					        !String.IsNullOrEmpty(Title) &&
							Collapsible == true);

				case "Title":
					// On non-Web generators the title is always offered; on Web it needs a
					// component user control, e.g. Web with no control hides it.
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Web) ||
						   ComponentUserControl != null;
			}

			return true;
		}

		#endregion

		#region INodeGetDefaultValue Members

		// Returns true only when a value was produced; no owner node, or a null value such as no
		// enclosing free style grid, yields false, and any name outside the cases throws.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			AttributesNode node = ObjectDesignerResolverHelper.GetOwnerNode(properties) as AttributesNode;

			if (node == null)
			{
				return false;
			}

			switch (propertyName)
			{
				case SdtOrBcPropertyName:
					FreeStyleGridNode fsGrid;
					// The SDT or BC and its level default to those of the enclosing free style
					// grid; outside such a grid the value stays null and the method returns false.
					if (node.IsChildOf<FreeStyleGridNode>(out fsGrid))
					{
						value = fsGrid.SdtOrBC;
					}
					break;

				case SdtOrBcLevelPropertyName:
					FreeStyleGridNode fsGrid2;
					if (node.IsChildOf<FreeStyleGridNode>(out fsGrid2))
					{
						value = fsGrid2.SdtOrBcLevel;
					}
					break;

				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "Align":
					// Summaries inside a grid or multiple selection default to Right, e.g. a grid
					// footer section; all other sections default to Left.
					if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
					{
                        value = AlignEnum.Right;
					}
					else
					{
						value = AlignEnum.Left;
					}
					break;
				case "DescriptionsLayout":
					// A section placed in a layout slot takes the layout's descriptions layout;
					// otherwise it uses the web panel designer settings.
					if (!string.IsNullOrEmpty(LayoutSlotName))
					{
						value = GetDescriptionsLayoutFromLayoutObject();
					}
					else
					{
						WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.DescriptionsLayout;
					}
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}

			return value != null;
		}

		// Searches the enclosing LayoutContentNode's layout definition for the first attributes
		// slot whose InternalName equals LayoutSlotName, and falls back to "Top" when none
		// matches.
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			LayoutDefinitionAttributesNode node;
			node = GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(
				atts => atts.InternalName == LayoutSlotName);
			if (node == null)
			{
				return "Top";
			}
			return node.DefaultDescriptionsLayout;
		}

		#endregion

		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		#region IWebFormGenerator Members

		// Builds an outer table carrying the alignment, a first row with the title text block when
		// Title is non-empty, and a second row with the generated attributes; with Align Left and
		// no title it is one table with one row.
		public string GetWebForm(WebFormPart webFormPart)
		{
			//Generate the HTML code for the section. 
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties = new Dictionary<string, object>();
			//Generate the section container.
			if (Align == AlignEnum.Center)
			{
				properties.Add("align", "center");
			}
			else if (Align == AlignEnum.Right)
			{
				properties.Add("align", "right");
			}

			sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, properties));
			//Generate the section title.
			if (!string.IsNullOrEmpty(Title))
			{
				sb.Append("<TR><TD>");
				// The title text block takes its control name from the TitleTextblock id and uses
				// the fixed class "TextBlock_Subtitle".
				string titleResult = WebForm.TextBlock(GetControlNameFromId(ControlsId.TitleTextblock), "TextBlock_Subtitle", Title);
				sb.Append(titleResult);
				sb.Append("</TD></TR>");
			}
			//Generate the attributes.
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, sb, webFormPart);
			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndTable());
			return sb.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator

		// On the Web generator the component user control is validated first; on failure, its
		// errors are copied to the output and an exception is thrown before any markup is built.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Web)
			{
				OutputMessages outputMessages = new OutputMessages();
				if (!Jalnora.SELDAZO.Common.PropertyDefinitions.GeneralSettings.ComponentUserControlProperty.ValidateSelectedUserControl(ComponentUserControl, base.Model, outputMessages,
					new FormDesignerPosition(this)))
				{
					foreach (OutputError e in outputMessages.OfType<OutputError>())
					{
						CommonServices.Output.Add(e);
					}
					throw new WebPanelDesignerException("Validation of the Component User Control Property failed");
				}
			}

			StringBuilder sb = new StringBuilder();
			if (ComponentUserControl != null)
			{
				// With a component user control, the content is placed between the card start and
				// end, in its own AttributesContainerTable table.
				CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this, ComponentUserControl.GetFullQualifiedName(base.Model), base.Model);
				
				GetAttributesComponentContentWebForm(webFormPart, sb);

				CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
			}
			else
			{
				// Without a component user control, the responsive table uses the Component
				// control name directly, with no card wrapper.
				WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId(ControlsId.Component), TableSectionClass, ResponsiveSizes, this, ref sb, webFormPart);
			}

			return sb.ToString();
		}

		// Registers the content table as non-deletable on the root form node before generating it;
		// it is shared by the card branch of GetAbstractWebForm and by ApplyTransformation.
		private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
		{
			string tableId = GetControlNameFromId(ControlsId.AttributesContainerTable);
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableId);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(tableId, TableSectionClass, ResponsiveSizes, this, ref sb, webFormPart);
		}

		// Gives the container control name from the "ResponsiveTable_ContainerNode" id that the
		// ControlDef attribute declares.
		public string ControlResponsiveTable_ContainerNode()
		{
			return GetControlNameFromId(ControlsId.Component);
		}

		// True when any descendant Variable node is editable; attribute nodes are not counted.
		bool ICardComponent.ContainsEditableForm
		{
			get
			{
				return SelectElements<VariableNode>(".//Variable")
					.Any(v => v.Readonly == false);
			}
		}

		// Builds a responsive table with one row and one cell around the content, optionally
		// inside a card, and parses it as XML. The parsed rows replace the contents of every
		// layout element matched by this slot's search expression.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			StringBuilder sb = new StringBuilder();
			var responsiveTableControlNodeName = GetControlNameFromId(ControlsId.Component);
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, ControlResponsiveTable_ContainerNode()));
			

			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			// Unlike GetAbstractWebForm, a card here also needs a Title or an IconImage besides
			// the component user control.
			var isCard = ComponentUserControl != null && (!string.IsNullOrWhiteSpace(Title) || IconImage != null);
			if (isCard)
			{
				// With a card, the layout element is named after the card container, e.g. control
				// "Attributes1" becomes "Attributes1Container".
				responsiveTableControlNodeName = GetControlNameFromId(ControlsId.Component) + "Container";
				CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this, ComponentUserControl.GetFullQualifiedName(base.Model), base.Model);
			}

			GetAttributesComponentContentWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>(), sb);

			if (isCard)
			{
				CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
			}
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			XmlDocument doc = new XmlDocument();
			// LoadXml needs well-formed markup with a single root element, so each helper output
			// above must close what it opens.
			doc.LoadXml(sb.ToString());
			// Taking the root's inner XML drops the outer responsive table, so the matched layout
			// element itself plays the role of that table.
			string htmlContent = doc.DocumentElement.InnerXml;
			// Requires a layout child whose InternalName equals LayoutSlotName, and the cast
			// expects it to be a LayoutDefinitionAttributesNode.
			LayoutDefinitionAttributesNode conditionNode = ((LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName));
			foreach (XmlNode conditionTable in xml.SelectNodes(conditionNode.AttributesTableXpathSearchExpression))
			{
				conditionTable.SetXmlProperty("controlName", responsiveTableControlNodeName);
				conditionTable.InnerXml = htmlContent;
			}
		}

		// Same replacement as ApplyTransformation, but for the classic HTML form: the content
		// comes from GetWebForm, and matched elements get an id attribute instead of a
		// controlName.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			string htmlContent = doc.DocumentElement.InnerXml;
			LayoutDefinitionAttributesNode conditionNode = ((LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName));
			foreach (XmlNode conditionTable in htmlForm.SelectNodes(conditionNode.AttributesTableHTMLXpathSearchExpression))
			{
				conditionTable.SetXmlProperty("id", GetControlNameFromId(ControlsId.Component));
				conditionTable.InnerXml = htmlContent;
			}
		}

		// Maps the layout slot's "Action" control name to this section's container control name;
		// the variable maps are left unchanged.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode attributesNode = ((LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName));
			controlNameMap[attributesNode.GetControlNameFromId("Action")] = GetControlNameFromId(ControlsId.Component);
		}
		#endregion

		#region IVariablesGenerator Members

		// Yields at most one variable; nothing is produced without an SDT, or when the parent's
		// SDT must be used, since the parent's variable serves then.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Generate the variable with the sdt name.
			BaseDesignerNode parentSDTNode;
			if (BasedOnSDT != null && !SDTHandlingHelper.MustUseParentSDT(this, BasedOnSDT, out parentSDTNode))
			{
				var sdtVariable = new Variable(varPart);
				sdtVariable.Name = SdtOrBcVariableName;
				// The variable's type is built from the SDT or BC at BasedOnSDTLevel, so a level
				// such as "Lines" types it as that level, not as the root.
				sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(SdtOrBcObject, StructureObject.GetDbType(SdtOrBcObject, BasedOnSDTLevel)));
				yield return new FormVariable(sdtVariable);
			}
		}

		#endregion

		#region IMethodsGenerator Members

		// Produces a stub only for a root-level binding, e.g. variable "Order_SDT" gives "// Load
		// content in SDT Order_SDT"; with no SDT or with a level set, it returns null.
		[BaseDesignerNodeMethodImplementer(methodInternalId: EventsInternalId.UserSDTLoad)]
		public string GenerateLoadSDTHelperCode()
		{
			if (BasedOnSDT == null || !String.IsNullOrEmpty(BasedOnSDTLevel))
			{
				return null;
			}
			return String.Format("// Load content in SDT {0}", SdtOrBcVariableName);
		}

		// The generated load method takes no parameters, and any parameters the user adds are not
		// kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		// Card-related initialization is left entirely to the card component helper.
		public void AppendInitializationCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
		}

		/// <summary>
		/// Esta funcion devuelve el SDT de mayor nivel.
		/// La funcion es recursiva
		/// </summary>
		/// <param name="nodeName">Nombre de nodo desde la que se llama a la actualizacion del SDT</param>
		/// <returns>Nombre del SDT Mas nivelado</returns>
		internal string GetLevelSDT(string nodeName)
		{
			string result;
			// A root-level binding answers directly with this section's own variable; otherwise
			// the search moves to the nearest node that supplies an SDT.
			if (BasedOnSDT != null && string.IsNullOrEmpty(BasedOnSDTLevel))
			{
				result = SdtOrBcVariableName;
				return result;
			}
			BaseDesignerNode node = SDTHandlingHelper.GetParentSDTNode(this);
			// A grid ancestor answers with its main SDT; an AttributesNode ancestor recurses, so a
			// "Lines" section under a root-bound "Order_SDT" section returns "Order_SDT".
			if (node is BaseGridNode)
			{
				result = ((BaseGridNode)node).GetMainSDT();
				return result;
			}
			// Any other ancestor, or none, throws with the calling node's name and the level's
			// type text.
			if (!(node is AttributesNode))
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT,
					nodeName,
					KBObjectUtils.StructureItem.GetTypeText(SdtOrBcObject, BasedOnSDTLevel)));
			}
			result = ((AttributesNode)node).GetLevelSDT(nodeName);
			return result;
		}

		#region IBaseDesignerObject Members

		// Returns one help page id for a summary inside a grid and another for every other
		// section.
		public override int GetHelpPageId()
		{
			if (Parent is BaseGridNode)
			{
				return 20003;
			}
			return 19925;
		}

		#endregion

		#region Validation
		// Errors accumulate rather than stopping at the first one, so a non-BC transaction missing
		// the level reports both problems.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = base.InternalValidateData(output);

			if (BasedOnSDT != null)
			{
				var sdt = SdtOrBcObject as Artech.Genexus.Common.Objects.SDT;
				if (sdt != null)
				{
					// The chosen level must exist in the SDT; an unknown level name gives an error
					// at this node's position.
					if (sdt.GetLevel(BasedOnSDTLevel) == null)
					{
						output.Add(new OutputError(string.Format(Messages.SDTUsedInVariableDoestNotContainItem, sdt.QualifiedNameString, BasedOnSDTLevel), MessageLevel.Hand, new FormDesignerPosition(this)));
						isValid = false;
					}
				}
				else
				{
					var transaction = SdtOrBcObject as Artech.Genexus.Common.Objects.Transaction;
					if (transaction != null)
					{
						if (!transaction.IsBusinessComponent)
						{
							output.Add(new OutputError(string.Format(Messages.TransactionMustBeBusinessComponent, transaction.QualifiedNameString), MessageLevel.Hand, new FormDesignerPosition(this)));
							isValid = false;
						}

						if (transaction.GetLevel(BasedOnSDTLevel) == null)
						{
							output.Add(new OutputError(string.Format(Messages.SDTUsedInVariableDoestNotContainItem, transaction.QualifiedNameString, BasedOnSDTLevel), MessageLevel.Hand, new FormDesignerPosition(this)));
							isValid = false;
						}
					}
					else
					{
						// Reached when the reference resolves to neither an SDT nor a Transaction.
						output.Add(new OutputError(string.Format(Messages.SDTObjectDoesNotExist, BasedOnSDT.GetName(this.Model)), MessageLevel.Hand, new FormDesignerPosition(this)));
						isValid = false;
					}
				}
			}

			return isValid;
		}

		#endregion

		#region Advisor

		// A null list adds nothing; children are appended in candidate order, each taking its
		// visibility from the candidate's default.
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, GridFieldsType fieldsType)
		{
			if (candidateAttributes != null)
			{				
				foreach (AbstractAttribute candidate in candidateAttributes)
				{
					// Without an SDT, fieldsType decides the child: Attribute makes an
					// AttributeNode from the object key, StructItem makes an SDTVariableNode by
					// name, and anything else makes a VariableNode based on the candidate.
					if (BasedOnSDT == null)
					{
						if (fieldsType == GridFieldsType.Attribute)
						{
							AttributeNode attribute = new AttributeNode(this, FormDesignerPart);
							attribute.Attribute = new KBObjectReference(candidate.BasedOn.ObjKey);
							attribute.Visible = candidate.VisibleDefault;
							AddNewChild(attribute);
						}
						else if (fieldsType == GridFieldsType.StructItem)
						{
							SDTVariableNode sdtVariable = new SDTVariableNode(this, FormDesignerPart);							
							sdtVariable.Field = candidate.Name;
							sdtVariable.Visible = candidate.VisibleDefault;							
							AddNewChild(sdtVariable);
						}
						else
						{
							VariableNode variable = new VariableNode(this, FormDesignerPart);
							variable.BasedOn = candidate.BasedOn;
							variable.Visible = candidate.VisibleDefault;
							AddNewChild(variable);
						}
					}
					else
					{
						// Add a variable node if there's an SDT / BC
						SDTVariableNode sdtVariable = new SDTVariableNode(this, FormDesignerPart);
						sdtVariable.Field = candidate.Name;
						sdtVariable.Visible = candidate.VisibleDefault;
						AddNewChild(sdtVariable);
					}

				}
			}
		}
		#endregion
		// Must match the id in the MethodDef attribute so BaseDesignerNodeMethodImplementer links
		// GenerateLoadSDTHelperCode to that method.
		internal static class EventsInternalId
		{
			public const string UserSDTLoad = @"UserSDTLoad";
		}

		// These values must match the ControlDef ids declared on the class, since
		// GetControlNameFromId is called with them.
		internal static class ControlsId
		{
			public const string Component = "ResponsiveTable_ContainerNode";
			public const string AttributesContainerTable = "AttributesContainerTable";
			public const string TitleTextblock = "TitleTextblock";
		}

	}
}

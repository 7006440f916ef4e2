/*
 * Defines the designer node for an attributes section of a web panel, and turns its child nodes
 * into form markup. The class-level ControlDef, VariableDef and MethodDef attributes pair ids with
 * name templates. The GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId calls
 * below look names up by those ids. Properties live in the node's property bag, and the root
 * WebFormNode's generator decides which of them are shown and how some defaults resolve.
 * GetWebForm builds a classic HTML table and GetAbstractWebForm builds a responsive card. The
 * ApplyTransformation methods splice that output into layout tables found through LayoutSlotName.
 * Setting BasedOnSDT adds an SDT variable, permits SDT field children and enables the load helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Text;

using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Parser;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ids used in the control, variable and method templates here must match the strings
	// passed to the name lookup calls further down, such as "TitleTextblock" and "SDTVariable",
	// for those calls to resolve.
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Title")]        
	[ControlDef("TitleTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "TextBlock_Attributes_{InternalName}")]
	[ControlDef("TitleCell", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "TitleCell_Attributes_{InternalName}")]
	[ControlDef("TitleContainerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "TitleContainerTable_{InternalName}")]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Protected, "AttributesContainerTable_{InternalName}")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Protected, "ResponsiveTable_MainAttributes_{InternalName}")]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Protected, "{InternalName}_SDT")]
	[MethodDef("UserSDTLoad", MethodType_Enum.Helper, MethodVisibilityType_Enum.Private, "'U_LoadSDT({InternalName})'")]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "TextBlock_Attributes_{InternalName}.Click")]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Helper, MethodVisibilityType_Enum.Protected, "'ToggleCollapsibleSection({InternalName})'")]
	[ControlDef("Icon", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "Icon_{InternalName}")]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "CollapsibleImageContainer_{InternalName}")]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "CollapsibleImage_{InternalName}.Click")]
	[ControlDef("CollapsibleImage", ControlType_Enum.Static, ControlVisibilityType_Enum.Protected, "CollapsibleImage_{InternalName}")]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue,
		IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		// Lists the node types the designer accepts as children. The first block is offered in
		// every case, and SDT-related types are appended only when an SDT is in play.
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

			// A section bound to an SDT can hold SDT field nodes and nested attributes sections;
			// without BasedOnSDT, nested AttributesNode children are never offered.
			if (this.BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (this.Parent != null)
			{
				// Looks two levels up, and requires Parent to be a BaseDesignerNode or the cast
				// throws. If the grandparent is a free-style grid with GridSDT set, SDT field
				// children are allowed even though this section has no SDT of its own.
				FreeStyleGridNode gridNode = ((BaseDesignerNode)this.Parent).Parent as FreeStyleGridNode;
				if ((gridNode != null) && (gridNode.GridSDT != null))
				{
					yield return typeof(SDTVariableNode);
				}
			}
		}

		// Under a grid or multiple-selection node the section is captioned "Summary" instead of
		// the inherited caption.
		public override string InternalCaption
		{
			get
			{
				if ((this.Parent is BaseGridNode) || (this.Parent is MultipleSelectionNode))
				{
					return "Summary";
				}
				return base.InternalCaption;
			}
		}
		
		// Supplies the designer commands shown for this node, in this fixed order.
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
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
		
		// Title drives the visibility of IconImage, Collapsible and StartCollapsed, the default of
		// SectionClass, and whether GetWebForm emits a title row.
		[DefaultValue("")]
		[NodePropertyDefinition]	
		public string Title
		{
			get	{ return GetPropertyValue<string>("Title");	}
			set	{ SetPropertyValue("Title", value);	}
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image))]
		[Description("Icon")]
		[BaseDesignerNodeVisibleResolver("Title")]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}
		
		[DefaultValue(false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}

		// StartCollapsed only matters when Title is set and Collapsible is true; IsVisibleProperty
		// enforces both conditions.
		[DefaultValue(false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		// When not empty, names the slot of the enclosing layout that this section fills.
		// GetDefaultValue and the transformation methods match it against the InternalName of a
		// LayoutDefinitionAttributesNode.
		[DefaultValue("")]
		[ReadOnly(true)]
		[NodePropertyDefinition]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}
				
		// Restricted to Left or Top; when unset, the value comes from GetDefaultValue.
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public AlignEnum Align
		{
			get	{ return GetPropertyValue<AlignEnum>("Align");}
			set	{ SetPropertyValue("Align", value); }			
		}

		[Category("Appearance")]
		[NodePropertyDefinition]		
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		public ClassType SectionClass
		{
            // Read through GetClassType rather than the raw bag, so the Title-dependent default
            // from GetDefaultValue can apply.
            get { return GetClassType(this, "SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }		
		}

		[Category("SDT")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference BasedOnSDT
		{
			get	{ return GetPropertyValue<KBObjectReference>("BasedOnSDT");	}
			set	{ SetPropertyValue("BasedOnSDT", value); }
		}
		// Null when no SDT is referenced, and also null when the referenced object is not an SDT,
		// because of the as cast.
		public SDT BasedOnSdtObject
		{
			get
			{
				KBObjectReference reference = BasedOnSDT;
				return reference?.GetKBObject(FormDesignerPart.Model) as SDT;
			}
		}

		// Empty means this node is the SDT root and owns the SDT variable; a non-empty level makes
		// GetLevelSDT defer to an ancestor.
		[Category("SDT")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string BasedOnSDTLevel
		{
			get	{ return GetPropertyValue<string>("BasedOnSDTLevel");}
			set	{ SetPropertyValue("BasedOnSDTLevel", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get {return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");}
			set {SetPropertyValue("ResponsiveSizes", value);}
		}

		// Assumes the form's root element is a WebFormNode; any property not listed falls through
		// to visible. Example: generator Attributes, Title "Customer", Collapsible false shows
		// Collapsible and IconImage but hides StartCollapsed.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BasedOnSDTLevel":
				case "BasedOnSDT":
					// Inside a free-style section the SDT properties stay visible only once
					// BasedOnSDT is already set; elsewhere they reach the final return true.
					if (this.Parent is FreeStyleSectionNode)
					{
						return this.BasedOnSDT != null;
					}
					break;
				case "StartCollapsed":
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Attributes)
					{
						return false;
					}
					if (string.IsNullOrEmpty(Title))
					{
						return false;
					}
					return Collapsible;
				case "Collapsible":
				case "IconImage":
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Attributes)
					{
						return false;
					}
					return !string.IsNullOrEmpty(Title);
				case "Align":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus;
				case "ResponsiveSizes":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Attributes);
				case "SectionClass":
					WebFormNode rootNode = (this.FormDesignerPart.RootElement as WebFormNode);
					return rootNode.WebFormGenerator == WebFormGenerators_Enum.Attributes;
			}
			return true;
		}

		#endregion

		#region Default Value Resolver

		// Returns true only when a non-null default was produced. A property with no case here
		// throws WebPanelDesignerException naming the property and the node path.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settingsProperties;
			switch (propertyName)
			{
				case "DescriptionsLayout":
					// A section placed in a layout slot takes the layout's own description layout;
					// otherwise the designer-wide setting applies.
					if (!string.IsNullOrEmpty(LayoutSlotName))
					{
						value = GetDescriptionsLayoutFromLayoutObject();
					}
					else
					{
						settingsProperties = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settingsProperties.DescriptionsLayout;
					}
					break;
				case "Align":
					// Summary sections inside grids or multiple selections default to right
					// alignment, and all other sections default to left.
					if ((this.Parent is BaseGridNode) || (this.Parent is MultipleSelectionNode))
					{
						value = AlignEnum.Right;
					}
					else
					{
						value = AlignEnum.Left;
					}
					break;
				case "SectionClass":		
						// Example: Title "Details" yields the settings' with-title class, while an
						// empty Title yields the without-title class, both built against the
						// part's model.
						if (!string.IsNullOrEmpty(this.Title))							
						{
							value = new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass);
						}
						else
						{
							value = new ClassType(this.FormDesignerPart.Model, this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass);
						}					
					break;
				case "ResponsiveSizes":
					// The computation is left to WebFormHelper, which receives this node.
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			return value != null;
		}

		private string GetDescriptionsLayoutFromLayoutObject()
		{
			// Requires a LayoutContentNode ancestor. It searches that layout's UI elements for the
			// attributes slot whose InternalName equals LayoutSlotName and falls back to "Top"
			// when none matches.
			LayoutDefinitionAttributesNode atts = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault<LayoutDefinitionAttributesNode>(node => node.InternalName == LayoutSlotName);
            if (atts == null) return "Top";
            return atts.DefaultDescriptionsLayout;
		}
		#endregion

		#region IGetRowsCells

		public string[][] GetRowsCells()
		{
            // Delegates entirely to WebFormHelper with this node as input.
            return WebFormHelper.GetRowsCells(this);
		}		

		#endregion

		#region IWebFormGenerator

		// Builds the classic form as one outer table. Center or Right alignment adds an align
		// attribute, and Left adds none. A title row comes first when Title is set, then one row
		// holding the children's markup. Example: Align Right with Title "Orders" gives a
		// right-aligned table with two rows.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			Dictionary<string, object> attributes;
			sb = new StringBuilder();
			attributes = new Dictionary<string, object>();
			if (this.Align == AlignEnum.Center)
			{
				attributes.Add("align", "center");
			}
			else
			{
				if (this.Align == AlignEnum.Right)
				{
					attributes.Add("align", "right");
				}
			}
			sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, attributes));
			if (!string.IsNullOrEmpty(Title))
			{
				sb.Append("<TR><TD>");
				string txblackTitle = this.GetControlNameFromId("TitleTextblock");
				// The TextBlock_Subtitle class is applied to the title text block.
				string test = WebForm.TextBlock(txblackTitle, "TextBlock_Subtitle", Title);
				sb.Append(test);
				sb.Append("</TD></TR>");
			}			
			sb.Append("<TR><TD>");
			// The helper appends the child content directly into sb through the ref parameter, so
			// it lands between the surrounding TR/TD tags.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);			
			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndTable());
			return sb.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator

		// Wraps a responsive table of the children between the card start and end markup produced
		// by CardComponentGeneratorHelper.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
            string childrenTable;
			sb = new StringBuilder();
			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
            // The container table name is added to the root form's NonDeletableTables collection
            // before the table itself is generated.
            childrenTable = this.GetControlNameFromId("AttributesContainerTable");
			((this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables).Add(childrenTable);

			// ResponsiveSizes and the fixed LanviRaTable_TabularContentContainer class are passed
			// to the responsive table generator along with the container name.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(childrenTable, "LanviRaTable_TabularContentContainer", this.ResponsiveSizes ,this, ref sb, webFormPart);
			Helpers.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

			return sb.ToString();
		}
		#endregion

		#region IDynamicLayoutContentNode

		public string ControlResponsiveTable_ContainerNode()
		{
			// Names the table that ApplyTransformation stamps onto each matched layout table.
			return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		#endregion

		#region ICardComponent

		// Controls
		public string ControlTitleCell()
		{
			// The ICardComponent members expose this node's control names, images and classes;
			// CardComponentGeneratorHelper receives this node in the calls further down.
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

		// Event Name toggle collapsible
		public string EventToggleSubroutine()
		{
			return GetEventNameFromId("ToggleSubroutine");
		}

		// Open and collapsed images come from the designer settings, so every attributes section
		// in the form shares them.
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
			// Uses the resolved SectionClass, which may be the Title-dependent default.
			return SectionClass.ToString();
		}

		#endregion		

		#region IDynamicControlGeneratorExtension

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Generates the abstract form for the object's WebFormPart and keeps only the inner
			// XML of its root element, dropping the outer wrapper.
			string innerXml = GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>());
			
			XmlDocument doc = new XmlDocument();
			// LoadXml needs well-formed markup with a single root element and throws XmlException
			// otherwise.
			doc.LoadXml(innerXml);
            innerXml = doc.DocumentElement.InnerXml;
			
            // Finds the layout slot by LayoutSlotName. If no child matches, atts is null and the
            // next line throws.
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName);
            XmlNodeList tableList = xml.SelectNodes(atts.AttributesTableXpathSearchExpression);
			// Every table matched by the slot's XPath receives the same controlName and the same
			// content. Example: two matches both become copies named after
			// ResponsiveTable_ContainerNode.
			foreach(XmlNode table in tableList)
			{
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(table, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                table.InnerXml = innerXml;
			}
        }

        // HTML counterpart of ApplyTransformation. It uses GetWebForm and the slot's HTML XPath,
        // and sets "id" instead of "controlName" on each matched table.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
	        XmlDocument doc = new XmlDocument();
	        doc.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
	        string innerXml = doc.DocumentElement.InnerXml;

	        LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName);
	        XmlNodeList tableList = htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression);
	        foreach (XmlNode table in tableList)
	        {
		        Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(table, "id",
			        this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
		        table.InnerXml = innerXml;
	        }
        }

		// Records that the slot's Action control corresponds to this node's container table. The
		// indexer overwrites any earlier entry for the same key, and the variable maps are left
		// untouched.
		public void AddControlsToTransformationMap(Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, System.Collections.Generic.Dictionary<string, string> controlNameMap, System.Collections.Generic.Dictionary<string, string> variableNameMap, System.Collections.Generic.Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName);
			controlNameMap[atts.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}
		#endregion

		#region IVariablesGenerator

		// Yields at most one variable, under the SDTVariable id, typed as the referenced SDT
		// through ATTCUSTOMTYPE. Without BasedOnSDT it yields nothing.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			if (this.BasedOnSDT != null)                     
			{
				SDT sdt = this.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				Variable sdtAttVariable = new Variable(varsPart);
				sdtAttVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.SDT));
				yield return new FormVariable(sdtAttVariable, "SDTVariable");
			}
		}
		#endregion

		#region Internal Methods

		internal string BasedOnSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}


		// Resolves the SDT expression that child SDT fields read from. A root SDT section returns
		// its own variable. Otherwise the nearest SDT-bearing ancestor answers: a grid returns its
		// main SDT, and an attributes section recurses. Example: a nested section with level
		// "Items" under a root section named Customer returns the root's variable name.
		internal string GetLevelSDT()
		{	
			if ((this.BasedOnSDT != null) && string.IsNullOrEmpty(this.BasedOnSDTLevel))
			{
				return this.BasedOnSDTVariableName();
			}

			BaseDesignerNode node = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
			if (node is BaseGridNode)
			{
				return ((BaseGridNode)node).GetMainSDT();
			}			
			if (node is AttributesNode)
			{
				return ((AttributesNode)node).GetLevelSDT();
			}

			// Reached when the ancestor is neither a grid nor an attributes section, including
			// when none is found.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
		}
		#endregion

		#region Help
		public override int GetHelpPageId()
		{
			// Sections inside grids use a different help page from standalone sections.
			if (this.Parent is BaseGridNode) return 20003;
			return 19925;
		}
		#endregion	

		#region Content Inference

		// Adds one child per candidate, in list order, and an empty list adds nothing. An
		// SDT-bound section adds SDT field nodes keyed by name. Otherwise useAttributes chooses
		// attribute nodes referencing the candidate's object key, or variable nodes based on the
		// same definition. Each copies VisibleDefault.
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach (AbstractAttribute candidateAttribute in candidateAttributes)
			{
				if (this.BasedOnSDT == null)
				{
					if (useAttributes)
					{
						AttributeNode node = new AttributeNode(this, this.FormDesignerPart);
						node.Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey);
						node.Visible = candidateAttribute.VisibleDefault;
						this.AddNewChild(node);
					}
					else
					{
						VariableNode node = new VariableNode(this, this.FormDesignerPart);
						node.BasedOn = candidateAttribute.BasedOn;
						node.Visible = candidateAttribute.VisibleDefault;
						this.AddNewChild(node);
					}
				}
				else
				{
					SDTVariableNode node = new SDTVariableNode(this, this.FormDesignerPart);
					node.Field = candidateAttribute.Name;
					node.Visible = candidateAttribute.VisibleDefault;
					this.AddNewChild(node);					
				}
			}
		}

		#endregion

		#region Methods Generation

		// Only the SDT root section, with BasedOnSDT set and an empty level, emits a placeholder
		// comment naming its SDT variable. The null returned in other cases means no code from
		// this method.
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if ((BasedOnSDT == null) || !string.IsNullOrEmpty(this.BasedOnSDTLevel))
				return null;
			return string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
		}

		// No parameters are generated for any declared method.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Parameters a user may have edited are not preserved.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		#region Subroutine
	
		// The toggle body is produced by CardComponentGeneratorHelper from this node and its part.
		[BaseDesignerNodeMethodImplementer("ToggleSubroutine")]
		public string GenerateToggleSubroutineCode()
		{
			return Helpers.CardComponentGeneratorHelper.GenerateToggleSubroutineCode(this, FormDesignerPart);
		}
		
		// Appends this node's card initialization code to the caller's builder.
		public void AppendInitializationCode(StringBuilder sb)
		{
			Helpers.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
		}
		#endregion

		#region Title OnLoad/OnClick
		// The title text block click and the collapsible image click share one generated handler.
		[BaseDesignerNodeMethodImplementer("CollapsibleImageClick")]
		[BaseDesignerNodeMethodImplementer("TitleClick")]
		public string GenerateTitleClickEvent()
		{
			return Helpers.CardComponentGeneratorHelper.GenerateTitleClickEvent(this, FormDesignerPart);	
		}

		#endregion
	}
}

/*
 * Defines the designer node for an attributes section of a web panel form. The class attributes
 * declare its controls, an SDT variable and a load method, each named from the node's
 * InternalName. Its properties are kept in the node's property bag and read back through typed
 * getters, and the property defaults and visibility are worked out from the parent node and the
 * active web form generator. It builds either a classic table form (GetWebForm) or a responsive
 * card form (GetAbstractWebForm) through shared helpers. When placed in a layout, it uses
 * LayoutSlotName to find the matching layout slot and writes its generated markup into that slot's
 * XML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.DynamicContainer, ControlVisibilityType_Enum.Fixed, "{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Fixed, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.DynamicContainer, ControlVisibilityType_Enum.Fixed, "AttributesContainerTable_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Fixed, "{InternalName}_SDT", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.Load, MethodVisibilityType_Enum.Public, "'U_LoadSDT({InternalName})'", true)]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, 
		INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, 
		IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		/// <summary>
		/// The list of child types is built fresh on each enumeration. SDTVariableNode and nested
		/// AttributesNode children are allowed only when this section is based on an SDT. Without
		/// that, SDTVariableNode is still allowed when the grandparent is a FreeStyleGridNode with
		/// a GridSDT set. The BasedOnSDT check comes first, so a nested AttributesNode is never
		/// offered under the grid case alone.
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
			if (BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (Parent != null && Parent.Parent != null && Parent.Parent is FreeStyleGridNode && ((FreeStyleGridNode)Parent.Parent).GridSDT != null)
			{
				yield return typeof(SDTVariableNode);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// Under a grid or multiple-selection parent the caption is always "Summary",
				// whatever the name. Otherwise it is the InternalName, or the base caption when
				// the name is null or empty.
				return (((Parent is BaseGridNode) || (Parent is MultipleSelectionNode)) ? "Summary" :
					String.IsNullOrEmpty(InternalName) ? base.InternalCaption : (string) InternalName);
			}
		}

		/// <summary>
		/// Each enumeration yields new command instances, so callers never share command state
		/// between calls.
		/// </summary>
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
		/// <summary>
		/// Each property below reads and writes the node's property bag under a key equal to its
		/// own name. Title also controls whether the title row is emitted and whether the collapse
		/// and icon settings are visible.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
		[Description("Icon")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
		[DefaultValue(false)]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}

		/// <summary>
		/// The resolver names both Title and Collapsible, matching IsVisibleProperty, where
		/// StartCollapsed needs a non-empty Title and Collapsible set to true.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		[DefaultValue(false)]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue(true)]
		public bool ShowBorders
		{
			get { return GetPropertyValue<bool>("ShowBorders"); }
			set { SetPropertyValue("ShowBorders", value); }
		}

		/// <summary>
		/// This property is read-only in the designer. It is the key compared with each layout
		/// slot's InternalName in the layout transformation methods and in the DescriptionsLayout
		/// default.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// The value is limited to Left or Top. Its default comes from GetDefaultValue: the layout
		/// slot when LayoutSlotName is set, otherwise the web panel settings.
		/// </summary>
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
			get
			{
				return GetPropertyValue<AlignEnum>("Align");
			}
			set { SetPropertyValue("Align", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public ClassType SectionClass
		{
			get { return GetClassType(this, "SectionClass"); }
			set { SetPropertyValue("SectionClass", value); }
		}

		#region SDTProperties

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}

		/// <summary>
		/// Resolves the reference against the form's model. This gives null when no SDT is
		/// referenced, or when the resolved object is not an SDT, because of the "as" cast.
		/// </summary>
		public SDT BasedOnSdtObject
		{
			get
			{
				KBObjectReference sdtReference = BasedOnSDT;
				return ((sdtReference == null) ? null : sdtReference.GetKBObject(this.FormDesignerPart.Model)) as SDT;
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
		public string BasedOnSDTLevel
		{
			get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
			set { SetPropertyValue("BasedOnSDTLevel", value); }
		}

		#endregion

		#region ResponsiveSizes
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion
		#endregion

		#region IsVisibleProperty
		/// <summary>
		/// Visibility depends on the root WebFormNode's generator. The collapse and icon settings
		/// need FreeStyle and a non-empty Title. Align appears only under WebTable. Sizes, borders
		/// and class appear only under FreeStyle. Names not listed here are always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Collapsible":
				case "IconImage":
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.FreeStyle) && !String.IsNullOrEmpty(Title);
				case "StartCollapsed":
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.FreeStyle) && !String.IsNullOrEmpty(Title) && Collapsible;
				case "Title":
					return true;
				case "ResponsiveSizes":
				case "ShowBorders":
				case "SectionClass":
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.FreeStyle);
				case "Align":
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebTable);

				case "BasedOnSDT":
				case "BasedOnSDTLevel":

					// Inside a FreeStyleSectionNode the SDT settings are hidden, unless a
					// BasedOnSDT is already set, so an existing value can still be seen and
					// changed.
					return !(Parent is FreeStyleSectionNode) || BasedOnSDT != null;
			}
			return true;
		}
		#endregion

		#region WebForm generator
		/// <summary>
		/// Returns true only when a non-null default was produced. A property name without a case
		/// here throws, naming the property and this node's path.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "Align":
					// Sections shown as a grid or multiple-selection summary default to right
					// alignment; every other section defaults to left.
					if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
						value = AlignEnum.Right;
					else
						value = AlignEnum.Left;
					break;
				case "DescriptionsLayout":
					// A layout slot takes precedence over the panel-wide setting. For example,
					// with LayoutSlotName "Main" the slot's default layout is used, and with an
					// empty name the WebPanelDesignerSettings value is used.
					if (!String.IsNullOrEmpty(LayoutSlotName))
					{
						value = GetDescriptionsLayoutFromLayoutObject();
						break;
					}
					FormDesignerPart fPart = (FormDesignerPart)this.FormDesignerPart;
					WebPanelDesignerSettings webPanelSettings = fPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = webPanelSettings.DescriptionsLayout;
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			return (value != null);
		}

		/// <summary>
		/// Looks up, under the nearest LayoutContentNode ancestor, the first layout attributes slot
		/// whose InternalName equals LayoutSlotName. If no slot matches, it falls back to "Top".
		/// </summary>
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			LayoutDefinitionAttributesNode attsNode = ((LayoutContentNode)this.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>()
				.FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);

			return attsNode == null ? "Top" : attsNode.DefaultDescriptionsLayout;
		}

		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		/// <summary>
		/// Builds a one-column HTML table. The align attribute is added only for Center or Right,
		/// so Left relies on the table's default. The title row appears only when Title is
		/// non-empty, followed by one row holding the generated attributes.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> tableProperties = new Dictionary<string, object>();
			if (Align == AlignEnum.Center)
				tableProperties.Add("align", "center");
			else if (Align == AlignEnum.Right)
				tableProperties.Add("align", "right");

			sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, tableProperties));

			if (!String.IsNullOrEmpty(Title))
			{
				sb.Append("<TR><TD>");

				// The control name comes from the "TitleTextblock" ControlDef, so it follows the
				// "TextBlock_Attributes_{InternalName}" pattern.
				string titleHTML = WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", Title);

				sb.Append(titleHTML);

				sb.Append("</TD></TR>");
			}

			sb.Append("<TR><TD>");

			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			sb.Append("</TD></TR>");

			sb.Append(WebForm.EndTable());

			return sb.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// The card start and end markup is written around the responsive content. The calls must
		/// stay in this order so the content lands inside the card wrapper.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);

			GetAttributesComponentContentWebForm(webFormPart, sb);

			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

			return sb.ToString();
		}

		#endregion

		#region Responsive Display

		public string ControlResponsiveTable_ContainerNode()
		{
			return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		/// <summary>
		/// Registers the container table name in the root form's NonDeletableTables on every call,
		/// before generating the responsive content into the caller's builder.
		/// </summary>
		private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
		{
			WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
			string tableName = this.GetControlNameFromId("AttributesContainerTable");
			webFormNode.NonDeletableTables.Add(tableName);

			// Example: with SectionClass "Box" the classes are
			// "LanviRaTable_TabularContentContainer Box". With an empty class, only the base
			// class is used.
			string containerClasses = string.IsNullOrEmpty(SectionClass.ToString()) ? "LanviRaTable_TabularContentContainer" : "LanviRaTable_TabularContentContainer " + SectionClass.ToString();

			// ResponsiveSizes and the computed class list are passed through, so the column sizes
			// set on this node shape the generated container table.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, containerClasses, ResponsiveSizes, this, ref sb, webFormPart);
		}

		/// <summary>
		/// Wraps the responsive content in a one-cell responsive table and parses it as XML. It
		/// then keeps only the inner XML of the document element, so the outer wrapper is dropped.
		/// The markup must be well-formed, or LoadXml throws an XmlException.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionAttributesNode node = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			StringBuilder sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.ControlResponsiveTable_ContainerNode(), null));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());

			GetAttributesComponentContentWebForm(((WebFormPart)((KBPartCollection<KBObject, KBObjectPart>)this.FormDesignerPart.KBObject.Parts)
					.Get<WebFormPart>()), sb);

			sb.Append(WebLayout.EndTableCell());
			sb.Append(WebLayout.EndTableRow());
			sb.Append(WebLayout.EndTable());

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(sb.ToString());
			string newXML = doc.DocumentElement.InnerXml;

			// Every node matched by the slot's XPath gets the same content, and its controlName is
			// set to this node's container control.
			foreach (XmlNode attsNode in xml.SelectNodes(node.AttributesTableXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(attsNode, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				attsNode.InnerXml = newXML;
			}
		}

		/// <summary>
		/// The classic table markup from GetWebForm goes into the HTML form the same way. It is
		/// matched by the slot's HTML XPath, and the container name is set as the "id".
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(GetWebForm(((KBPartCollection<KBObject, KBObjectPart>)this.FormDesignerPart.KBObject.Parts)
				.Get<WebFormPart>()));
			string newXML = doc.DocumentElement.InnerXml;

			LayoutDefinitionAttributesNode node = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			
			foreach (XmlNode attsNode in htmlForm.SelectNodes(node.AttributesTableHTMLXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(attsNode, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				attsNode.InnerXml = newXML;
			}
		}

		/// <summary>
		/// Maps the layout slot's "Action" control name to this node's container control. The
		/// indexer overwrites any earlier mapping for that key rather than throwing.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap,
			 Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode node = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			controlNameMap[node.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Yields at most one variable: an SDT-typed variable bound to the "SDTVariable"
		/// definition, and only when BasedOnSDT is set. Otherwise it yields nothing.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.BasedOnSDT != null)
			{
				Variable v = new Variable(varPart);
				v.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT, eDBType.GX_SDT));
				yield return new FormVariable(v, "SDTVariable");
			}
		}

		#endregion

		#region IMethodsGenerator Helper Methods
		/// <summary>
		/// Returns null, meaning no helper body, when there is no SDT, or when a level is set
		/// because the data then comes from a parent. Otherwise it returns a single placeholder
		/// comment line naming the SDT variable.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if ((BasedOnSDT == null || !String.IsNullOrEmpty(BasedOnSDTLevel)))
				return null;

			return string.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
		}

		#endregion

		#region IMethodsGenerator Members

		/// <summary>
		/// Load methods for this node take no generated parameters, and any parameters the user
		/// added are not kept.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		#region IInitializationGenerator Members

		public void AppendInitializationCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
		}

		#endregion

		/// <summary>
		/// Resolves the variable declared under the "SDTVariable" id in the class attributes.
		/// </summary>
		internal string BasedOnSDTVariableName()
		{
			return base.GetVariableNameFromId("SDTVariable");
		}

		/// <summary>
		/// Finds the SDT expression that supplies this section's data. A root SDT section with no
		/// level uses its own variable. Otherwise it asks the nearest SDT-providing ancestor: a
		/// grid returns its main SDT, and an attributes section recurses. For example, a nested
		/// section with level "Items" under an SDT-based section returns that parent's variable
		/// name. Any other ancestor throws.
		/// </summary>
		internal string GetLevelSDT()
		{
			if (this.BasedOnSDT != null && String.IsNullOrEmpty(this.BasedOnSDTLevel))
				return BasedOnSDTVariableName();

			BaseDesignerNode node = CommonHelpers.GetParentSDTNode(this);

			if (node is BaseGridNode)
			{
				BaseGridNode sdtGrid = node as BaseGridNode;
				return sdtGrid.GetMainSDT();
			}

			if (node is AttributesNode)
				return (node as AttributesNode).GetLevelSDT();

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, 
				this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, BasedOnSDTLevel)));
		}

		#region IHelpNode Members

		/// <summary>
		/// The help page depends only on whether the section sits directly under a grid.
		/// </summary>
		public override int GetHelpPageId()
		{
			if (Parent is BaseGridNode)
				return 20003;
			else
				return 19925;
		}

		#endregion

		/// <summary>
		/// Adds one child per candidate, in list order, and an empty list adds nothing. Visibility
		/// is copied from each candidate's VisibleDefault. BasedOnSDT is checked on each iteration.
		/// </summary>
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach (AbstractAttribute att in candidateAttributes)
			{
				if (this.BasedOnSDT == null)
				{
					// Without an SDT, useAttributes chooses between an AttributeNode that
					// references the candidate's BasedOn key and a VariableNode based on the same
					// definition.
					if (useAttributes)
					{
						AttributeNode newAtt = new AttributeNode(this, this.FormDesignerPart);
						newAtt.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
						newAtt.Visible = att.VisibleDefault;
						this.AddNewChild(newAtt);
					}
					else
					{
						VariableNode var = new VariableNode(this, this.FormDesignerPart);
						var.BasedOn = att.BasedOn;
						var.Visible = att.VisibleDefault;
						this.AddNewChild(var);
					}
				}
				else
				{
					// With an SDT, useAttributes is ignored and each candidate becomes an SDT
					// field bound by its Name.
					SDTVariableNode sdtVar = new SDTVariableNode(this, this.FormDesignerPart);
					sdtVar.Field = att.Name;
					sdtVar.Visible = att.VisibleDefault;
					this.AddNewChild(sdtVar);
				}
			}
		}
	}
}

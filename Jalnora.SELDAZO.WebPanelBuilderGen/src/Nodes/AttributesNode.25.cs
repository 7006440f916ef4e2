/*
 * Models an attributes section in a web panel designer and turns it into form markup. It declares
 * which child nodes the section may hold, its designer properties, and the rules that hide
 * properties or supply their defaults. Markup comes out in several ways: a classic HTML table
 * (GetWebForm), a card-style responsive form (GetAbstractWebForm), or content placed into the
 * matching slot of a layout object's XML (the ApplyTransformation methods). When BasedOnSDT is
 * set, the node also emits an SDT variable and a load-method stub. Nested sections resolve their
 * SDT through GetLevelSDT. InferAttributesContentFromAttributes fills the section from an
 * attribute list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using System.Text;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Manager;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebComponents;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.UI.Interfaces;
using Jalnora.SELDAZO.Common.Helpers.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers1;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers2;
using Jalnora.SELDAZO.ObjectDesigner.Controls.DynamicLayout.KBObjectTypeConverters;
using Jalnora.SELDAZO.ObjectDesigner.Controls.DynamicLayout.KBObjectTypeEditors;
using Artech.Genexus.Common.Layouts;
using Jalnora.SELDAZO.Common.Controls.InfoStatus;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("TitleTextblock", ControlType_Enum.TextBlock, visibility: ControlVisibilityType_Enum.Internal, controlName: "TextBlock_Attributes_{InternalName}")]
	[MethodDef("UserSDTLoad", MethodType_Enum.UserFunction, MethodVisibilityType_Enum.Private, "'U_LoadSDT({InternalName})'")]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Table, visibility: ControlVisibilityType_Enum.Internal, controlName: "AttributesContainerTable_{InternalName}")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, visibility: ControlVisibilityType_Enum.Internal, controlName: "{InternalName}")]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Internal, variableName: "{InternalName}_SDT")]
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		/// <summary>
		/// The result is an iterator, so BasedOnSDT and the parent chain are read when the designer
		/// enumerates the list, not when the node is built. The base list is always offered.
		/// Setting BasedOnSDT adds SDT fields and nested sections. Without it, SDT fields are
		/// allowed only when the grandparent is a FreeStyleGridNode with a GridSDT, and nested
		/// sections are not.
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
			else if (Parent != null && Parent.Parent is FreeStyleGridNode && ((FreeStyleGridNode)Parent.Parent).GridSDT != null)
			{
				yield return typeof(SDTVariableNode);
			}
		}

		/// <summary>
		/// Inside a grid or a multiple selection the caption is always "Summary", whatever the
		/// internal name. Elsewhere it is the internal name, or the base caption when no name is
		/// set.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (Parent is MultipleSelectionNode || Parent is BaseGridNode)
					return "Summary";

				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;

				return InternalName;
			}
		}

		/// <summary>
		/// Offers eight add commands in this fixed order: grids, then attribute sets, each from a
		/// transaction, a data provider or an SDT, then a plain SDT and a multiple selection.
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

		#region Visual Properties
		/// <summary>
		/// A non-empty Title turns on the title row in GetWebForm. It also makes IconImage,
		/// Collapsible and StartCollapsed visible, but only under the AWD generator.
		/// </summary>
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[BaseDesignerNodeVisibleResolver("Title")]
		[NodePropertyDefinition]
		[Description("Icon")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title")]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}
		/// <summary>
		/// The resolver key names both Title and Collapsible because IsVisibleProperty shows this
		/// property only when the title is non-empty and Collapsible is true.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("")]
		public bool ShowBorders
		{
			get { return GetPropertyValue<bool>("ShowBorders"); }
			set { SetPropertyValue("ShowBorders", value); }
		}
		#endregion

		#region Layout Properties
		/// <summary>
		/// Read-only. Its value must equal the InternalName of a LayoutDefinitionAttributesNode in
		/// the layout. When it is non-empty, the DescriptionsLayout default is read from that slot
		/// instead of from the designer settings.
		/// </summary>
		[DefaultValue("")]
		[ReadOnly(true)]
		[NodePropertyDefinition]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Limited to Left or Top. The default is recomputed when the parent changes, through
		/// GetDefaultValue.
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
			get { return GetPropertyValue<AlignEnum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}
		#endregion

		#region Appearance Properties
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ClassType SectionClass
		{
			get { return GetClassType(this, "SectionClass"); }
			set { SetPropertyValue("SectionClass", value); }
		}
		#endregion

		#region Data Properties
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[NodePropertyDefinition]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}

		/// <summary>
		/// Resolves the reference against the designer part's model. Gives null when no reference
		/// is set or when the object is not an SDT.
		/// </summary>
		public SDT BasedOnSdtObject
		{
			get { return BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as SDT; }
		}

		/// <summary>
		/// When empty while BasedOnSDT is set, the section is a top-level SDT section: GetLevelSDT
		/// returns its own variable, and a load stub is generated. A non-empty level suppresses the
		/// stub.
		/// </summary>
		[Category("SDT")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string BasedOnSDTLevel
		{
			get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
			set { SetPropertyValue("BasedOnSDTLevel", value); }
		}
		#endregion

		#region Responsive Properties
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		/// <summary>
		/// Properties that depend on the generator compare it with the root WebFormNode. IconImage
		/// and Collapsible need AWD and a title; StartCollapsed also needs Collapsible. Align shows
		/// only for HTML; SectionClass, ShowBorders and ResponsiveSizes only for AWD. Under a
		/// FreeStyleSectionNode the SDT properties stay visible only once BasedOnSDT is set, and
		/// every other property is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "IconImage":
				case "Collapsible":
					if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AWD)
					{
						return false;
					}
					return !string.IsNullOrEmpty(Title);
				case "StartCollapsed":
					if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AWD)
					{
						return false;
					}
					if (string.IsNullOrEmpty(Title))
					{
						return false;
					}
					return (Collapsible);
				case "Align":
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML);
				case "SectionClass":
				case "ShowBorders":
				case "ResponsiveSizes":
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AWD);
				case "BasedOnSDT":
				case "BasedOnSDTLevel":
					if (this.Parent is FreeStyleSectionNode)
					{
						return BasedOnSDT != null;
					}

					return true;
			}

			return true;
		}

		/// <summary>
		/// Returns true only when a non-null default was produced. Any property without a case here
		/// throws WebPanelDesignerException, so each property marked with a default resolver needs
		/// a case. For example, Align under a grid or multiple selection defaults to Right,
		/// otherwise Left.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "DescriptionsLayout":
					if (!string.IsNullOrEmpty(LayoutSlotName))
						value = GetDescriptionsLayoutFromLayoutObject();
					else
						value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout;
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "Align":
					if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
						value = AlignEnum.Right;
					else
						value = AlignEnum.Left;
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return value != null;
		}

		/// <summary>
		/// Looks up the slot by LayoutSlotName among the layout definition elements of the
		/// enclosing LayoutContentNode. When no slot matches, it falls back to "Top".
		/// </summary>
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			LayoutDefinitionAttributesNode attsNode = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == LayoutSlotName);

			if (attsNode == null)
				return "Top"; //Default Value

			return attsNode.DefaultDescriptionsLayout;
		}


		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}


		/// <summary>
		/// Wraps the section in a one-column table. Left alignment adds no attribute, so only
		/// Center and Right write an align value.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder htmlBuilder = new StringBuilder();

			string titleContent = null;
			Dictionary<string,object> layoutPropertyValues = new Dictionary<string, object>();

			if (this.Align == AlignEnum.Center)
				layoutPropertyValues.Add("align", "center");
			else if (this.Align == AlignEnum.Right)
				layoutPropertyValues.Add("align", "right");

			htmlBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, string.Empty, null, null, layoutPropertyValues));

			// The title row uses the TextBlock_Subtitle class. Its control name comes from the
			// TitleTextblock ControlDef, "TextBlock_Attributes_{InternalName}".
			if (!string.IsNullOrEmpty(this.Title))
			{
				htmlBuilder.Append("<TR><TD>");
				titleContent = Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title);
				htmlBuilder.Append(titleContent);
				htmlBuilder.Append("</TD></TR>");
			}

			// The attributes always go in their own row after the optional title row, and the
			// table closes after them.
			htmlBuilder.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref htmlBuilder, webFormPart);
			htmlBuilder.Append("</TD></TR>");
			htmlBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());


			return htmlBuilder.ToString();
		}

		/// <summary>
		/// The section content is placed between the card start and end markup from
		/// CardComponentGeneratorHelper. The start and end calls must stay balanced around it.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder htmlContent = new StringBuilder();
			CardComponentGeneratorHelper.AppendAbstractWebFormStart(htmlContent, this);
			this.GetAttributesComponentContentWebForm(webFormPart, htmlContent);
			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(htmlContent);

			return htmlContent.ToString();
		}

		/// <summary>
		/// Called both by GetAbstractWebForm and by ApplyTransformation, so both produce the same
		/// inner container table.
		/// </summary>
		private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
		{
			string tableNameId = this.GetControlNameFromId("AttributesContainerTable");

			//Adds the attributes container table to the list of tables that should not be deleted (cleanup)
			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableNameId);

			string htmlTableCssClass;
			// The base container class is always kept. A SectionClass is appended after a space,
			// for example "LanviRaTable_TabularContentContainer MyClass".
			if (string.IsNullOrEmpty(SectionClass.ToString()))
				htmlTableCssClass = "LanviRaTable_TabularContentContainer";
			else
				htmlTableCssClass = "LanviRaTable_TabularContentContainer " + this.SectionClass.ToString();

			// The container table name, the CSS class string and the ResponsiveSizes property go
			// to the helper, which appends the responsive rows to sb.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(tableNameId, htmlTableCssClass, this.ResponsiveSizes, this, ref sb, webFormPart);
		}

		public string ControlResponsiveTable_ContainerNode()
		{
			return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		/// <summary>
		/// Builds a one-cell responsive table named after the ResponsiveTable_ContainerNode control
		/// and wraps the card content in it. The result is then injected into each XML node
		/// selected by the slot whose InternalName equals LayoutSlotName.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			StringBuilder transfBodyCode = new StringBuilder();

			transfBodyCode.Append(WebLayoutHelper.BeginResponsiveTable(null, this.ControlResponsiveTable_ContainerNode(), null));
			transfBodyCode.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
			transfBodyCode.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());

			GetAttributesComponentContentWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>(), transfBodyCode);

			transfBodyCode.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableCell());
			transfBodyCode.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableRow());
			transfBodyCode.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTable());

			XmlDocument doc = new XmlDocument();
			// The generated markup must be well-formed XML, because LoadXml throws XmlException
			// otherwise. Only the root element's inner XML is kept, so the outer table wrapper
			// itself is not copied.
			doc.LoadXml(transfBodyCode.ToString());
			string cellContent = doc.DocumentElement.InnerXml;

			// The first layout child whose InternalName matches LayoutSlotName supplies the XPath.
			// The cast assumes that child is an attributes slot.
			LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			{
				XmlNodeList xmlNodes = xml.SelectNodes(atts.AttributesTableXpathSearchExpression);
				// Each matched node is renamed to this section's container control, and its
				// previous content is replaced, not merged.
				foreach (XmlNode xmlNode in xmlNodes)
				{
					WebLayoutHelper.SetProperty(xmlNode, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
					xmlNode.InnerXml = cellContent;
				}
			}
		}

		/// <summary>
		/// The HTML counterpart of ApplyTransformation. It parses the classic GetWebForm output,
		/// keeps its root's inner XML, and writes it into every node the slot's HTML XPath selects,
		/// setting the id to the container control name.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			string htmlStringDoc = doc.DocumentElement.InnerXml;

			{
				LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

				XmlNodeList xmlNodes = htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression);
				foreach (XmlNode xmlNode in xmlNodes)
				{
					WebLayoutHelper.SetProperty(xmlNode, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
					xmlNode.InnerXml = htmlStringDoc;
				}
			}
		}

		/// <summary>
		/// The slot's "Action" control name is mapped to this section's container control. The
		/// indexer overwrites any earlier entry for the same key.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			controlNameMap[atts.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		#region IVariablesGenerator Members
		/// <summary>
		/// Yields at most one variable. With BasedOnSDT set, the variable is typed as the SDT, and
		/// the "SDTVariable" id gives it the name "{InternalName}_SDT". With no SDT, nothing is
		/// yielded.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			if (BasedOnSDT != null)
			{
				Variable variable = new Variable(varsPart);
				variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(BasedOnSdtObject, eDBType.GX_SDT));
				yield return new FormVariable(variable, "SDTVariable");
			}
		}
		#endregion

		#region IMethodsGenerator members

		/// <summary>
		/// Returns null, meaning no code, unless this is a top-level SDT section: BasedOnSDT set
		/// and no level. For InternalName "Customer", the returned line reads "// Load content in
		/// SDT Customer_SDT".
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if (BasedOnSDT == null || 
				!String.IsNullOrEmpty(this.BasedOnSDTLevel))
			{
				return null;
			}

			return string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
		}

		/// <summary>
		/// The load method takes no parameters.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Parameters the user has added to the method are not kept.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Delegates card initialization code to the shared helper, passing this node and its
		/// designer part.
		/// </summary>
		public void AppendInitializationCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// The variable name follows the SDTVariable definition, "{InternalName}_SDT".
		/// </summary>
		internal string BasedOnSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Resolves the SDT expression for this level by walking up. A top-level SDT section
		/// returns its own variable; otherwise the nearest SDT parent answers. A grid gives its
		/// main SDT, and a section recurses. For example, a nested section with a level, under a
		/// section "Customer" with no level, returns "Customer_SDT". Any other parent, including
		/// none, throws.
		/// </summary>
		internal string GetLevelSDT()
		{
			if (BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
			{
				return this.BasedOnSDTVariableName();
			}

			BaseDesignerNode parentNode = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);

			if (parentNode is BaseGridNode)
			{
				return ((BaseGridNode)parentNode).GetMainSDT();
			}
			else if (parentNode is AttributesNode)
			{
				return ((AttributesNode)parentNode).GetLevelSDT();
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
			}

		}
		#endregion

		/// <summary>
		/// Sections inside a grid use a different help page from standalone sections.
		/// </summary>
		public override int GetHelpPageId()
		{
			if (this.Parent is BaseGridNode)
				return 20003;
			else
				return 19925;
		}

		#region Infer Content from Attributes
		/// <summary>
		/// Adds one child per candidate, in list order; an empty list adds nothing. Each child
		/// copies the candidate's VisibleDefault. With no BasedOnSDT, useAttributes picks an
		/// AttributeNode that references the attribute, or a VariableNode based on it. With
		/// BasedOnSDT set, an SDTVariableNode is added whose Field is the candidate's name, and
		/// useAttributes is ignored.
		/// </summary>
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach (AbstractAttribute currentAttribute in candidateAttributes)
			{
				if (BasedOnSDT == null)
				{
					if (useAttributes)
					{
						AttributeNode selectedAttribute = new AttributeNode(this, this.FormDesignerPart);
						selectedAttribute.Attribute = new KBObjectReference(currentAttribute.BasedOn.ObjKey);
						selectedAttribute.Visible = currentAttribute.VisibleDefault;
						AddNewChild(selectedAttribute);
					}
					else
					{
						VariableNode selectedAttribute = new VariableNode(this, this.FormDesignerPart);
						selectedAttribute.BasedOn = currentAttribute.BasedOn;
						selectedAttribute.Visible = currentAttribute.VisibleDefault;
						AddNewChild(selectedAttribute);
					}
				}
				else
				{
					SDTVariableNode selectedAttribute = new SDTVariableNode(this, this.FormDesignerPart);
					selectedAttribute.Field = currentAttribute.Name;
					selectedAttribute.Visible = currentAttribute.VisibleDefault;
					AddNewChild(selectedAttribute);
				}
			}
		}
		#endregion
	}
}

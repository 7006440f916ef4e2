/*
 * Defines a web-panel designer section that holds attributes, variables and other controls,
 * optionally bound to an SDT or a business-component Transaction at a given level. Designer
 * properties get their visibility from the root form's generator (Html or Layout) and their
 * defaults from parent nodes, an enclosing FreeStyleGridNode, the designer settings or a layout
 * definition slot. Generation produces either a plain HTML table, or a responsive container
 * wrapped as a card component. That markup is then spliced into the layout definition XML nodes
 * matched through LayoutSlotName. The section also declares its own SDT variable when it does not
 * reuse a parent's, validates the SDT/BC reference, and can build its children from a list of
 * candidate attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils;
using LanviRa.Utils.KBObjectUtils;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common;
using System.Xml;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// These attributes declare the node's controls, variable and load method through name
	/// templates. For an InternalName of "Customer" the templates read
	/// "AttributesContainerTable_Customer", "Customer_SDT" and "TextBlock_Attributes_Customer".
	/// </summary>
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Serialize, "{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Serialize, "AttributesContainerTable_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Serialize, "{InternalName}_SDT", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserSDTLoad", MethodType_Enum.Private, MethodVisibilityType_Enum.Visible, "'U_LoadSDT({InternalName})'", true)]
	[NodeDefinition("Attributes", false, "Attributes", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "OnParentChange:InternalName:BasedOnSDT:BasedOnSDTLevel")]
	[ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Serialize, "TextBlock_Attributes_{InternalName}", true)]
	public class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IDynamicLayoutContentNode, ICardComponent
	{
		/// <summary>
		/// SDTVariableNode children are offered only when this section has its own SDT/BC, or when
		/// its grandparent is a FreeStyleGridNode with an SdtOrBC. Nested AttributesNode sections
		/// are allowed only in the first case.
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

			if (this.BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (this.Parent != null && this.Parent.Parent is FreeStyleGridNode grid && grid.SdtOrBC != null)
			{
				yield return typeof(SDTVariableNode);
			}
		}

		/// <summary>
		/// Under a grid or a multiple selection the caption is always "Summary". Otherwise it is
		/// the name, falling back to the base caption. A bound SDT adds its name and optional
		/// level, e.g. "Customer (CustomerSDT.Addresses)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string internalCaption;

				if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
					internalCaption = "Summary";
				else if (string.IsNullOrEmpty(InternalName))
					internalCaption = base.InternalCaption;
				else
					internalCaption = InternalName;

				if (this.SdtOrBcObject != null)
				{
					internalCaption = internalCaption + " (" + this.SdtOrBcObject.Name;
					if (!string.IsNullOrWhiteSpace(BasedOnSDTLevel))
						internalCaption = internalCaption + "." + BasedOnSDTLevel;
					internalCaption = internalCaption + ")";
				}

				return internalCaption;
			}
		}
        #region Component User Control property Handling

        /// <summary>
        /// Kept in the Attributes bag through its property instance rather than GetPropertyValue.
        /// Its value names the user control used for the card-component wrapper in
        /// GetAbstractWebForm and ApplyTransformation.
        /// </summary>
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

        #endregion

        #region Node properties definition

        [DefaultValue("")]
		[NodePropertyDefinition]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows the icon only under the Layout generator when Title is
		/// non-empty.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Title")]
		[NodePropertyDefinition]
		[Description("Icon")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}

		[BaseDesignerNodeVisibleResolver("Title")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}

		/// <summary>
		/// Shown only under the Layout generator when Title is non-empty and Collapsible is true.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool ShowBorders
		{
			get { return GetPropertyValue<bool>("ShowBorders"); }
			set { SetPropertyValue("ShowBorders", value); }
		}

		/// <summary>
		/// Names the slot in the layout definition that this section fills. The slot is matched
		/// against the definition nodes' InternalName when reading DescriptionsLayout defaults and
		/// when applying transformations.
		/// </summary>
		[DefaultValue("")]
		[NodePropertyDefinition]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// When no value is set, the default is resolved by GetDefaultValue from the designer
		/// settings or from the layout slot.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		public enum AlignEnum
		{
			Left,
			Center,
			Right
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public AlignEnum Align
		{
			get { return GetPropertyValue<AlignEnum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public ClassType SectionClass
		{
			// Read through GetClassType rather than GetPropertyValue. An empty value leaves only
			// the base container class in GetAttributesComponentContentWebForm.
			get { return (ClassType)BaseDesignerNode.GetClassType(this, "SectionClass"); }
			set { SetPropertyValue("SectionClass", value); }
		}

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDT), typeof(Transaction))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Description("SDT or BC")]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>(SdtOrBcPropertyName); }
            set { SetPropertyValue(SdtOrBcPropertyName, value); }
        }

        /// <summary>
        /// Resolves the reference against the form's model on every access and returns null when no
        /// SDT/BC is set. Validation treats anything other than an SDT or a Transaction as a
        /// missing object.
        /// </summary>
        public KBObject SdtOrBcObject
        {
            get
            {
                KBObjectReference sdtReference = this.BasedOnSDT;
                if (sdtReference == null)
                    return null;

                return sdtReference.GetKBObject(((BaseDesignerNode)this).FormDesignerPart.Model);
            }
        }

        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("BasedOnSDT")]
        [NodePropertyDefinition]
        [Description("SDT or BC Level")]
        public string BasedOnSDTLevel
        {
            get { return GetPropertyValue<string>(SdtOrBcLevelPropertyName); }
            set { SetPropertyValue(SdtOrBcLevelPropertyName, value); }
        }

        /// <summary>
        /// Name of the internal SDT variable declared by GetVariables, kept in the Attributes bag.
        /// GetLevelSDT and the load-method comment also read it.
        /// </summary>
        public string SdtOrBcVariableName
        {
			get
			{
				return BasedOnSdtOrBcVariableNameProperty.Instance.GetValue(Attributes);
			}
			set
			{
				BasedOnSdtOrBcVariableNameProperty.Instance.SetValue(Attributes, value);
			}
        }

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		#region INodeIsVisibleProperty Members
		/// <summary>
		/// The SDT property is hidden when the parent forces an inherited SDT. The level is shown
		/// only when an SDT is set and the parent does not force it. Align is shown only under the
		/// Html generator. The remaining listed properties appear only under Layout, some also
		/// needing a Title. Unlisted names are always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case SdtOrBcPropertyName:
					return !SDTHandlingHelper.MustInheritedSDT(this.Parent);
				case SdtOrBcLevelPropertyName:
					return (this.BasedOnSDT != null && !SDTHandlingHelper.MustInheritedSDT(this.Parent, this.BasedOnSDT));
				case "Align":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Html;
				case "ShowBorders":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Layout;
				case "ResponsiveSizes":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Layout;
				case "SectionClass":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Layout;
				case "IconImage":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Layout && !string.IsNullOrEmpty(this.Title);
				case "Collapsible":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Layout && !string.IsNullOrEmpty(this.Title);
				case "StartCollapsed":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Layout && !string.IsNullOrEmpty(this.Title) && this.Collapsible;
			}

			return true;
		}

		#endregion

		#region INodeGetDefaultValue members
		/// <summary>
		/// The owner node comes from the property bag; the SDT and level defaults are copied from
		/// an enclosing FreeStyleGridNode when there is one. Returns true only when a non-null
		/// value was produced, and throws for any property without a resolver.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			AttributesNode node = ObjectDesignerResolverHelper.GetOwnerNode(properties) as AttributesNode;
			if (node == null)
				return false;

			switch (propertyName)
			{
				case SdtOrBcPropertyName:
					if (node.IsChildOf(out FreeStyleGridNode grid))
						value = grid.SdtOrBC;
					break;
				case SdtOrBcLevelPropertyName:
					if (node.IsChildOf(out FreeStyleGridNode levelGrid))
						value = levelGrid.SdtOrBcLevel;
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "Align":
					// Sections that act as a grid or selection summary align right by default; all
					// others align left.
					if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
						value = AlignEnum.Right;
					else
						value = AlignEnum.Left;
					break;
				case "DescriptionsLayout":
					// Without a layout slot the designer-wide setting applies; with one, the
					// slot's own default from the layout definition is used.
					if (string.IsNullOrEmpty(LayoutSlotName))
						value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout;
					else
						value = GetDescriptionsLayoutFromLayoutObject();
					break;

				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented,
						propertyName, this.Path));
			}

			return value != null;
		}

		/// <summary>
		/// Finds the LayoutContentNode ancestor and looks in its layout definition for the
		/// attributes slot whose InternalName equals LayoutSlotName. If no slot matches, "Top" is
		/// returned.
		/// </summary>
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			var layoutNode = GetParent<LayoutContentNode>();

			LayoutDefinitionAttributesNode lastNode = layoutNode.GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == LayoutSlotName);
			if (lastNode == null)
				return "Top";
			return lastNode.DefaultDescriptionsLayout;
		}
		#endregion

		#region IGetRowsCells members
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion

		#region Generate WEB Form
		/// <summary>
		/// Html-generator output is an outer table holding an optional title row and one row with
		/// the generated fields. Left alignment adds no align attribute, since only Center and
		/// Right add one.
		/// </summary>
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<String, Object> attributes = new Dictionary<string, object>();
			if (this.Align == AlignEnum.Center)
				attributes.Add("align", "center");
			else
			{
				if (this.Align == AlignEnum.Right)
					attributes.Add("align", "right");
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, string.Empty, null, null, attributes));

			if (!string.IsNullOrEmpty(this.Title))
			{
				sb.Append(@"<TR><TD>");
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title));
				sb.Append(@"</TD></TR>");
			}

			sb.Append(@"<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, sb, webFormPart);
			sb.Append(@"</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

			return sb.ToString();
		}
		#endregion

		#region Generate Abstrac Web Form

		/// <summary>
		/// Under the Layout generator the chosen component user control is validated first. Its
		/// errors are copied to the shared output, and generation stops with an exception. The
		/// section content is then placed between the card component's start and end markup.
		/// </summary>
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Layout)
			{
				OutputMessages outputMessages = new OutputMessages();

				if (!GeneralSettingsComponentUserControlProperty.ValidateSelectedUserControl(this.ComponentUserControl, this.Model, outputMessages, new FormDesignerPosition(this)))
				{
					foreach (OutputError error in outputMessages.OfType<OutputError>())
					{
						CommonServices.Output.Add(error);
					}

					throw new WebPanelDesignerException("Validation of the Component User Control Property failed");
				}
			}

			StringBuilder sb = new StringBuilder();
			string fullControlName = this.ComponentUserControl.GetFullQualifiedName(this.Model);
			CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this, fullControlName, this.Model);
			GetAttributesComponentContentWebForm(webFormPart, sb);

			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
			
			return sb.ToString();
		}

		/// <summary>
		/// The container table is registered as non-deletable before the responsive section markup
		/// is generated into it.
		/// </summary>
		private void GetAttributesComponentContentWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, StringBuilder sb)
		{
			string attributesTableName = this.GetControlNameFromId("AttributesContainerTable");

			(this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(attributesTableName);

			string sectionClassName;
			// An unset SectionClass gives just the base container class; otherwise the custom
			// class is appended after a space, e.g. "LanviRaTable_TabularContentContainer
			// MyClass".
			if (string.IsNullOrEmpty(SectionClass.ToString()))
				sectionClassName = "LanviRaTable_TabularContentContainer";
			else
				sectionClassName = string.Format("LanviRaTable_TabularContentContainer {0}", this.SectionClass);

			WebFormHelper.GenerateResponsiveAttributesInFormSection(attributesTableName, sectionClassName, this.ResponsiveSizes, this, ref sb, webFormPart);
		}
		
		#endregion

		#region Generate Web Controls

		public string ControlResponsiveTable_ContainerNode()
		{
			return GetControlNameFromId("ResponsiveTable_ContainerNode");
		}
		
		#endregion

		/// <summary>
		/// True when any Variable element under this node (XPath ".//Variable") is not read-only.
		/// </summary>
		bool ICardComponent.ContainsEditableForm
		{
			get 
			{  
				return base.SelectElements<VariableNode>(@".//Variable").Any(v => !v.Readonly); 
			}
		}

		#region Apply Transformation
        /// <summary>
        /// Builds a one-cell responsive table around the section content, and splices it into every
        /// XML node that the matching slot's XPath expression selects. A card wrapper is added only
        /// when Title is not blank or an icon is set; the control name written to the target then
        /// gains a "Container" suffix.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			StringBuilder sb = new StringBuilder();
			string controlName = GetControlNameFromId("ResponsiveTable_ContainerNode");

			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, ControlResponsiveTable_ContainerNode(), null));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			bool isCardComponent = !string.IsNullOrWhiteSpace(this.Title) || this.IconImage != null;
			if (isCardComponent)
			{
				controlName = GetControlNameFromId("ResponsiveTable_ContainerNode") + "Container";
				CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this, ComponentUserControl.GetFullQualifiedName(Model), this.Model);
			}

			GetAttributesComponentContentWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>(), sb);

			if (isCardComponent)
				CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			// The built markup must be well-formed XML with a single root. Only the children of
			// the outer responsive table are copied, so each matched node takes the place of that
			// table and receives its control name.
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(sb.ToString());
			string transformation = xmlDoc.DocumentElement.InnerXml;

			LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			foreach (XmlNode xnd in xml.SelectNodes(atts.AttributesTableXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(xnd, "controlName", controlName);

				xnd.InnerXml = transformation;
			}
		}
        /// <summary>
        /// Html-generator counterpart of ApplyTransformation, using GetWebForm output. The
        /// container name is written as the "id" of each node selected by the slot's HTML XPath
        /// expression.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
			string webForm = GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>());
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(webForm);
			string transformation = xmlDoc.DocumentElement.InnerXml;

            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			foreach (XmlNode xnd in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(xnd, "id", GetControlNameFromId("ResponsiveTable_ContainerNode"));
				
				xnd.InnerXml = transformation;
			}
        }

		#endregion
		
		#region Import from definition

		/// <summary>
		/// Maps the layout definition's "Action" control name for the matching slot to this
		/// section's container control name.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			controlNameMap[atts.GetControlNameFromId("Action")] = base.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}
		
		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Yields at most one variable: the SDT/BC variable, typed from the object and
		/// BasedOnSDTLevel. Nothing is yielded when there is no SDT or when a parent's SDT must be
		/// reused.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
			// If the node is based on an SDT structure not inherited from a parent, an internal variable is declared
			if (BasedOnSDT != null && !SDTHandlingHelper.MustUseParentSDT(this, this.BasedOnSDT, out BaseDesignerNode parentNode))
			{
				Variable sdtVariable = new Variable(varPart) { Name = this.SdtOrBcVariableName };
				sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(this.SdtOrBcObject, this.SdtOrBcObject.GetDbType(this.BasedOnSDTLevel)));
				yield return new FormVariable(sdtVariable);
			}
        }
		#endregion

		#region IMethodsGenerator members

		/// <summary>
		/// Produces code only for a section bound at the SDT's top level (empty level). It is a
		/// single comment line, e.g. "// Load content in SDT Customer_SDT"; otherwise it returns
		/// null.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if (BasedOnSDT == null || !string.IsNullOrEmpty(BasedOnSDTLevel))
				return null;

			return string.Format("// Load content in SDT {0}", SdtOrBcVariableName);
		}

		public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return false;
		}

		public void AppendInitializationCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
		}
		#endregion

		#region Internal members

		/// <summary>
		/// A top-level SDT binding answers with its own variable. Otherwise the question goes to
		/// the parent SDT node: a grid returns its main SDT, and an AttributesNode recurses upward.
		/// Any other result throws.
		/// </summary>
		internal string GetLevelSDT()
		{
			if (this.BasedOnSDT != null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
				return this.SdtOrBcVariableName;

			BaseDesignerNode node = SDTHandlingHelper.GetParentSDTNode(this);

			if (node is BaseGridNode grid)
				return grid.GetMainSDT();

			if (node is AttributesNode attributesNode)
				return attributesNode.GetLevelSDT();

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, this.SdtOrBcObject.GetTypeText(this.BasedOnSDTLevel)));
		}

        #endregion

        #region Check methods

        /// <summary>
        /// Grid summaries point to a different help page from sections inside a free-style grid.
        /// </summary>
        public override int GetHelpPageId()
		{
			if (this.Parent is BaseGridNode)
				return (int)HelpPage_Enum.AttributesAsSummaryForGrid;
			else
				return (int)HelpPage_Enum.AttributesInFreeStyleGrid;
		}

		/// <summary>
		/// Keeps the base result and turns it false on any SDT/BC error. An SDT must contain the
		/// level, and a Transaction must be a business component and contain the level. Any other
		/// resolved object reports that the SDT does not exist.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool result = base.InternalValidateData(output);
			if (this.BasedOnSDT != null)
			{
				if (this.SdtOrBcObject is SDT sdt)
				{
					if (sdt.GetLevel(this.BasedOnSDTLevel) == null)
					{
						output.Add(new OutputError(string.Format(Messages.SDTUsedInVariableDoestNotContainItem, sdt.QualifiedNameString, this.BasedOnSDTLevel), MessageLevel.Error, new FormDesignerPosition(this)));
						result = false;
					}
				}
				else
				{
					if (this.SdtOrBcObject is Transaction transaction)
					{
						if (!transaction.IsBusinessComponent)
						{
							output.Add(new OutputError(string.Format(Messages.TransactionMustBeBusinessComponent, transaction.QualifiedNameString), MessageLevel.Error, new FormDesignerPosition(this)));
							result = false;

							//This node should also be checked for the level.
						}

						if (transaction.GetLevel(this.BasedOnSDTLevel) == null)
						{
							output.Add(new OutputError(string.Format(Messages.SDTUsedInVariableDoestNotContainItem, transaction.QualifiedNameString, this.BasedOnSDTLevel), MessageLevel.Error, new FormDesignerPosition(this)));
							result = false;
						}
					}
					else
					{
						output.Add(new OutputError(string.Format(Messages.SDTObjectDoesNotExist, this.BasedOnSDT.GetName(this.Model)), MessageLevel.Error, new FormDesignerPosition(this)));
						result = false;
					}
				}
			}
			
			return result;
		}

		#endregion


		#region Generate Infered Attributes content

		/// <summary>
		/// Adds one child per candidate, in list order; a null list adds nothing. With an SDT/BC
		/// set, every child is an SDTVariableNode. Otherwise fieldsType picks attribute nodes
		/// (Default), SDT item nodes (StructItem) or variable nodes (any other value), each taking
		/// the candidate's default visibility.
		/// </summary>
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, GridFieldsType fieldsType)
		{
			if (candidateAttributes != null)
			{
				foreach (AbstractAttribute candidateAttribute in candidateAttributes)
				{
					if (this.BasedOnSDT == null)
					{
						if (fieldsType == GridFieldsType.Default)
						{
							AttributeNode atributeNode = new AttributeNode(this, this.FormDesignerPart);
							atributeNode.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference((candidateAttribute as AbstractAttribute).BasedOn.ObjKey);
							atributeNode.Visible = (candidateAttribute as AbstractAttribute).VisibleDefault;
							this.AddNewChild(atributeNode);
						}
						else if (fieldsType == GridFieldsType.StructItem)
						{
							SDTVariableNode sdtNode = new SDTVariableNode(this, this.FormDesignerPart);
							sdtNode.Field = candidateAttribute.Name;
							sdtNode.Visible = (candidateAttribute as AbstractAttribute).VisibleDefault;
							this.AddNewChild(sdtNode);
						}
						else
						{
							VariableNode variableNode = new VariableNode(this, this.FormDesignerPart);
							variableNode.BasedOn = candidateAttribute.BasedOn;
							variableNode.Visible = (candidateAttribute as AbstractAttribute).VisibleDefault;
							this.AddNewChild(variableNode);
						}
					}
					else
					{
						SDTVariableNode sdtdesignerNode = new SDTVariableNode(this, this.FormDesignerPart);
						sdtdesignerNode.Field = candidateAttribute.Name;
						sdtdesignerNode.Visible = (candidateAttribute as AbstractAttribute).VisibleDefault;
						this.AddNewChild(sdtdesignerNode);
					}
				}
			}
		}
		#endregion
	}
}

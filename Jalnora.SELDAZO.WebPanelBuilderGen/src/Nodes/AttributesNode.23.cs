/*
 * Defines a designer node for a section of attributes, variables and other child elements, and
 * produces the web form markup, variables and method code for that section. Each property is kept
 * in the node's property bag. IsVisibleProperty and GetDefaultValue decide visibility and defaults
 * from the root WebFormNode's generator kind, the parent node and the layout slot. GetWebForm
 * builds a plain table, while GetAbstractWebForm and ApplyTransformation share
 * GetAttributesComponentContentWebForm for the responsive container. When BasedOnSDT is set, the
 * node adds an SDT variable and accepts SDT child nodes. Otherwise GetLevelSDT walks up to a
 * parent grid or section to find the SDT its fields read from.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using P = Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LocalizationMessages = LanviRa.Resources.Messages;
using CommonHelpers = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers.CommonHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region AttributesNode
	/// <summary>
	/// A node that represents the Attributes item.
	/// </summary>
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal
							 , "TextBlock_Attributes_{InternalName}", true)]
    [MethodDef("UserSDTLoad", MethodType_Enum.Statement, MethodVisibilityType_Enum.Private
						 , "'U_LoadSDT({InternalName})'", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Template, ControlVisibilityType_Enum.Internal
							 , "AttributesContainerTable_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Template, ControlVisibilityType_Enum.Internal
							 , "{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Internal, "{InternalName}_SDT", true)]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		/// <summary>
		/// Lists the node types allowed as children. The first block is fixed, and SDT-related
		/// types are added only in the two cases checked below.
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

			// With its own SDT, the section may hold SDT field nodes and nested AttributesNode
			// sections, which can then resolve their SDT through GetLevelSDT.
			if (this.BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (this.Parent != null && this.Parent.Parent is FreeStyleGridNode && (this.Parent.Parent as FreeStyleGridNode).GridSDT != null)
			{
				// Without its own SDT, SDT field nodes are still allowed when the grandparent is a
				// FreeStyleGridNode with GridSDT set. Nested AttributesNode sections are not
				// offered in that case.
				yield return typeof(SDTVariableNode);
			}
		}

		/// <summary>
		/// Gets Attributes's inner caption
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				// Inside a grid or multiple-selection node the caption is always "Summary",
				// whatever InternalName holds. Otherwise a non-empty InternalName is shown, with
				// the base caption as the fallback.
				if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
                {
                    return "Summary";
                }

				if (!String.IsNullOrEmpty(this.InternalName))
					return this.InternalName;
				else
					return base.InternalCaption;
			}
		}

        /// <summary>
        /// Commands offered for this node, returned to the caller in the order yielded.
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

		#region Node properties

		/// <summary>
		/// Text that describes the Attributes element.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			// An empty Title hides IconImage, Collapsible and StartCollapsed in IsVisibleProperty.
			// A non-empty Title adds a title row in GetWebForm.
			get { return this.GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}

        /// <summary>
        /// Unique image associated with the component to display next to the caption.
        /// </summary>
        [Description("Icon")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [BaseDesignerNodeVisibleResolver("Title")]
        public KBObjectReference IconImage
        {
            get { return this.GetPropertyValue<KBObjectReference>("IconImage"); }
            set { this.SetPropertyValue("IconImage", value); }
        }

		/// <summary>
		/// Indicates whether the granular level elements such as group, columns, grids, etc., can be collapsed.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title")]
		public bool Collapsible
		{
			// Visible only with the Helpers generator and a non-empty Title. StartCollapsed also
			// depends on it.
			get { return this.GetPropertyValue<bool>("Collapsible"); }
			set { this.SetPropertyValue("Collapsible", value); }
		}

		/// <summary>
		/// Indicates whether the granular level elements such as group, columns, grids, etc., should be collapsed upon first page load.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		public bool StartCollapsed
		{
			// Shown only when the Helpers generator is used, Title is non-empty and Collapsible is
			// true.
			get { return this.GetPropertyValue<bool>("StartCollapsed"); }
			set { this.SetPropertyValue("StartCollapsed", value); }
		}

		/// <summary>
		/// Indicates whether to show a border around the component. 
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("")]
		public bool ShowBorders
		{
			// Shown only with the Helpers web form generator (see IsVisibleProperty).
			get { return this.GetPropertyValue<bool>("ShowBorders"); }
			set { this.SetPropertyValue("ShowBorders", value); }
		}

		/// <summary>
		/// Read-only in the designer. When non-empty, it names the LayoutDefinitionAttributesNode
		/// this section fills, matched by InternalName in the layout lookups below.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return this.GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Limited to Left or Top. The default comes from GetDefaultValue, read from the designer
		/// settings or from the layout slot.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return (string)this.GetPropertyValue<string>("DescriptionsLayout"); }
			set { this.SetPropertyValue("DescriptionsLayout", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public AlignEnum Align
		{
			// Defaults to Right under grid and multiple-selection parents, and to Left elsewhere.
			// GetWebForm turns Center and Right into an align attribute.
			get { return (AlignEnum)this.GetPropertyValue<AlignEnum>("Align"); }
			set { this.SetPropertyValue("Align", value); }
		}

        /// <summary>
        /// CSS class to apply to the component
        /// </summary>
        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        public ClassType SectionClass
        {
            // Read through GetClassType instead of GetPropertyValue. Its string form is appended
            // to the container class in GetAttributesComponentContentWebForm.
            get { return (ClassType)GetClassType(this, "SectionClass"); }
            set { this.SetPropertyValue("SectionClass", value); }
        }

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
        [Category("SDT")]
		public KBObjectReference BasedOnSDT
		{
			// When set, GetVariables adds the SDT variable, the child types include SDT nodes, and
			// InferAttributesContentFromAttributes creates SDTVariableNode children.
			get { return this.GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { this.SetPropertyValue("BasedOnSDT", value); }
		}

        public SDT BasedOnSdtObject
        {
            // Resolves the reference against the designer model. It is null when no SDT is set or
            // when the resolved object is not an SDT, because of the as-cast.
            get { return BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as SDT; }
        }

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
		public string BasedOnSDTLevel
		{
			// A non-empty level means the section does not own the SDT variable. GetLevelSDT then
			// looks at parents, and GenerateLoadSDTHelperCode returns null.
			get { return this.GetPropertyValue<string>("BasedOnSDTLevel"); }
			set { this.SetPropertyValue("BasedOnSDTLevel", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition()]
		public ResponsiveSizes ResponsiveSizes
		{
			// The default is computed by GetDefaultValue through WebFormHelper. It is resolved
			// again when child nodes are added or removed.
			get { return (ResponsiveSizes)this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion
		#region Methods (IPropertiesBase)

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Any property name not listed below is always visible.
            switch (propertyName)
            {
                case "BasedOnSDT":
                case "BasedOnSDTLevel":
					// Inside a FreeStyleSectionNode the SDT properties show only once an SDT is
					// set. Under any other parent they are always shown.
					if (this.Parent is FreeStyleSectionNode)
					{
						return this.BasedOnSDT != null;
					}
					return true;
				case "ResponsiveSizes":
				case "ShowBorders":
                case "SectionClass":
                    // These apply only to the Helpers generator, which uses them in the responsive
                    // container output.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Helpers;
				case "Align":
                    // Align is used only by the Classic generator, matching its use in GetWebForm.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic;
				case "IconImage":
				case "Collapsible":
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Helpers)
					{
						return false;
					}
					//Only show the property if the Title is set
					return !String.IsNullOrEmpty(this.Title);
				case "StartCollapsed":
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Helpers)
					{
						return false;
					}
                    // A Title is required before collapsing can be configured, and then only if
                    // Collapsible is already on.
                    if (String.IsNullOrEmpty(this.Title))
                    {
                        return false;
                    }
                    return this.Collapsible;
                default:
					return true;
			}
		}

		/// <summary>
		/// Returns true only when a non-null default was produced. An unsupported property name
		/// throws instead of returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "ResponsiveSizes":
				//Initialize the responsive sizes of the attributes section
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
				break;
			case "Align":
				// Grid and multiple-selection parents default to right alignment, the same parents
				// that get the "Summary" caption.
				if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
                {
					value = AlignEnum.Right;
				}
                else
                {
					value = AlignEnum.Left;
                }
				break;
			case "DescriptionsLayout":
				// Outside a layout slot, the default is the DescriptionsLayout from
				// WebPanelDesignerSettings. Inside a slot, it comes from the slot's layout
				// definition.
				if (String.IsNullOrEmpty(this.LayoutSlotName))
				{
					var layoutGeneratorSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = layoutGeneratorSettings.DescriptionsLayout;
				}
                else
                {
					value = GetDescriptionsLayoutFromLayoutObject();
				}

				break;
			default:
                throw new WebPanelDesignerException(string.Format(LocalizationMessages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			return (value != null) ? true : false;
		}

		/// <summary>
		/// Finds the nearest LayoutContentNode ancestor, then the first
		/// LayoutDefinitionAttributesNode in its layout definition whose InternalName equals
		/// LayoutSlotName.
		/// </summary>
		private string GetDescriptionsLayoutFromLayoutObject()
        {
			var layoutAtts = this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>()
				.FirstOrDefault(
					(atts) =>
					{
						return (atts.InternalName == this.LayoutSlotName);
					}
				   );
			if(layoutAtts == null)
            {
				// With no matching slot, the layout falls back to "Top".
				return "Top";
            }

		   return layoutAtts.DefaultDescriptionsLayout;
		}
        #endregion 
        #region IGetRowsCells
        public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion
		#region IWebFormGenerator

        public string GetWebForm(P.WebFormPart webFormPart)
        {
            // ApplyTransformationToHtmlForm loads this output with XmlDocument.LoadXml, so the
            // generated markup has to stay well-formed XML with a single root table.
            StringBuilder sb = new StringBuilder();
            //SDT container table
            Dictionary<string, object> attrs = new Dictionary<string, object>();
            //Alignment
            if(Align == AlignEnum.Center)
            {
                // Left alignment adds no attribute, so attrs stays empty in that case.
                attrs.Add("align", "center");
            }
            else if(Align == AlignEnum.Right)
            {
                attrs.Add("align", "right");
            }

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, string.Empty, null, null, attrs));

            if (!String.IsNullOrEmpty(this.Title))
			{
                sb.Append("<TR><TD>");
                // The title uses the control name bound to TitleTextblock, built from the
                // TextBlock_Attributes_{InternalName} template, with the class TextBlock_Subtitle.
                string child = Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title);
                sb.Append(child);
                sb.Append("</TD></TR>");
            }

            sb.Append("<TR><TD>");
            // The section content goes into its own row, appended to the same builder through ref.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
            sb.Append("</TD></TR>");

            // Closes the table opened by BeginTable above, so the title and content rows sit
            // inside one root element.
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            return sb.ToString();
        }
        #endregion

        #region IGetAbstractWebForm

        public string GetAbstractWebForm(P.WebFormPart webFormPart)
        {
            // The card start and end markup from CardComponentGeneratorHelper must stay paired
            // around the content written between them.
            StringBuilder sb = new StringBuilder();
            Helpers1.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
            GetAttributesComponentContentWebForm(webFormPart, sb);
            Helpers1.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
            return sb.ToString();
        }

        private void GetAttributesComponentContentWebForm(P.WebFormPart webFormPart, StringBuilder sb)
        {
            // The container name comes from the AttributesContainerTable_{InternalName} template.
            // It is added to the root WebFormNode's NonDeletableTables before any markup is
            // written.
            string containerTableName = this.GetControlNameFromId("AttributesContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(containerTableName);

            string containerClass;
            // The base container class is always applied; a non-empty SectionClass is appended
            // after a space, e.g. "LanviRaTable_TabularContentContainer MyClass".
            if (String.IsNullOrEmpty(this.SectionClass.ToString()))
            {
                containerClass = "LanviRaTable_TabularContentContainer";
            }
            else
            {
                containerClass = "LanviRaTable_TabularContentContainer " + this.SectionClass.ToString();
            }

            // Writes the responsive content using the container name, class and ResponsiveSizes,
            // appending into the caller's builder through ref.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(containerTableName, containerClass, this.ResponsiveSizes, this, ref sb, webFormPart);
        }

        #endregion

        #region IVariablesGenerator

		/// <summary>
		/// Yields at most one variable, and only when BasedOnSDT is set. The FormVariable is bound
		/// to the "SDTVariable" id, whose name template is {InternalName}_SDT.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(P.VariablesPart varsPart)
		{
			if (this.BasedOnSDT != null)
			{
				var sdtVar = new Variable(varsPart);
				SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				// The variable's type is taken from the referenced SDT through the ATTCUSTOMTYPE
				// property.
				sdtVar.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.NULL));
				yield return new FormVariable(sdtVar, "SDTVariable");
			}
		}
		#endregion
		#region IMethodsGenerator

		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
            // Only a section that owns the top-level SDT gets code for UserSDTLoad. No SDT, or a
            // non-empty level, yields null.
            if (BasedOnSDT == null || !string.IsNullOrEmpty(BasedOnSDTLevel))
                return null;

			// The generated body is a single comment line naming the section's SDT variable.
			return string.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
		}

		public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			// The generated methods take no parameters, and any parameters the user added are not
			// kept.
			return null;
		}

		public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		#region IInitializationCode

		public void AppendInitializationCode(StringBuilder sb)
		{
			Helpers1.CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
		}

		#endregion 

		#region Private methods

		internal string BasedOnSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}

		/// <summary>
		/// Returns the SDT variable the section's fields read from. This is its own variable when
		/// it has an SDT without a level; otherwise the nearest SDT-bearing parent decides.
		/// </summary>
		internal string GetLevelSDT()
		{
			if (this.BasedOnSDT != null && String.IsNullOrEmpty(this.BasedOnSDTLevel))
			{
				return BasedOnSDTVariableName();
			}

			var node = CommonHelpers.GetParentSDTNode(this);
			if (node is BaseGridNode)
			{
				// A grid parent supplies its main SDT, and an AttributesNode parent resolves
				// recursively up the tree.
				return ((BaseGridNode)node).GetMainSDT();
			}
			else if (node is AttributesNode)
			{
				return ((AttributesNode)node).GetLevelSDT();
			}

			// Any other result from GetParentSDTNode, including null, ends in an exception naming
			// the section and its SDT element.
			throw new WebPanelDesignerException(string.Format(LocalizationMessages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
		}

		#endregion

		/// <summary>
		/// Returns the help page identifier for the current node.
		/// </summary>
		public override int GetHelpPageId()
		{
			// Sections under a grid point to a different help page than sections elsewhere.
			if (this.Parent is BaseGridNode)
			{
				return 20003;
			}
			else
			{
				return 19925;
			}
		}

		#region methods

		/// <summary>
		/// Adds one child per candidate, in list order. When BasedOnSDT is set, useAttributes is
		/// ignored and every candidate becomes an SDTVariableNode.
		/// </summary>
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach (AbstractAttribute candidateAttribute in candidateAttributes)
			{
				//If no sdt, insert attribute node
				if (BasedOnSDT == null)
				{
					if (useAttributes)
                    {
						var attNode = new AttributeNode(this, FormDesignerPart);
						// The attribute reference is built from the key of the candidate's BasedOn
						// object, and visibility follows the candidate's VisibleDefault.
						attNode.Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey);
						attNode.Visible = candidateAttribute.VisibleDefault;
						AddNewChild(attNode);
					}
                    else
                    {
						var varNode = new VariableNode(this, FormDesignerPart);
						// The variable takes the candidate's BasedOn directly instead of
						// referencing it by key.
						varNode.BasedOn = candidateAttribute.BasedOn;
						varNode.Visible = candidateAttribute.VisibleDefault;
						AddNewChild(varNode);
                    }
					
				}
				//Else, insert sdtvar
				else
				{
					var sdtVarNode = new SDTVariableNode(this, FormDesignerPart);
					// The SDT field is matched by the candidate's Name.
					sdtVarNode.Field = candidateAttribute.Name;
					sdtVarNode.Visible = candidateAttribute.VisibleDefault;
					AddNewChild(sdtVarNode);
				}
                
			}
        }
        #endregion


        public string ControlResponsiveTable_ContainerNode()
        {
            // Under the ControlDef template this name equals the node's InternalName.
            return GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        #region IDynamicLayoutGenerator

        /// <summary>
        /// Wraps the section content in a responsive table with one cell, and uses it to replace
        /// the contents of every node the slot's XPath expression matches in the layout XML.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            StringBuilder sb = new StringBuilder();

            //Append responsive table
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.ControlResponsiveTable_ContainerNode(), null));
            sb.Append(WebLayout.BeginTableRow());
            sb.Append(WebLayout.BeginTableCell());

            var generatorPart = this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>();
            this.GetAttributesComponentContentWebForm(generatorPart, sb);

            sb.Append(WebLayout.EndTableCell());
            sb.Append(WebLayout.EndTableRow());
            sb.Append(WebLayout.EndTable());

            //Set HTML file
            System.Xml.XmlDocument transformationDoc = new System.Xml.XmlDocument();
            transformationDoc.LoadXml(sb.ToString());
            // Only the inner XML is kept, so the outer responsive table element is dropped. Each
            // matched node takes its place and receives the container name as controlName.
            string transform = (string)transformationDoc.DocumentElement.InnerXml;

            // Picks the slot in the layout definition whose InternalName equals LayoutSlotName,
            // the same rule as GetDescriptionsLayoutFromLayoutObject.
            var attsNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault((n) =>
            {
                return (n.InternalName == this.LayoutSlotName);
            });

            foreach (XmlNode node in xml.SelectNodes(attsNode.AttributesTableXpathSearchExpression))
            {
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                // Every matched node receives the same generated markup, which replaces its
                // previous content.
                node.InnerXml = transform;
            }
        }

        /// <summary>
        /// Same approach for the HTML form, but the content is the classic GetWebForm table.
        /// Matched nodes get their id set instead of controlName.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            System.Xml.XmlDocument transformationDoc = new System.Xml.XmlDocument();
            transformationDoc.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            // Drops the outer table element from GetWebForm and keeps its rows for insertion into
            // each matched node.
            string transform = (string)transformationDoc.DocumentElement.InnerXml;

            //Retrieve the layout definition attributes node
            var layoutAtts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault((n) =>
            {
                return (n.InternalName == this.LayoutSlotName);
            });

            foreach (XmlNode node in htmlForm.SelectNodes(layoutAtts.AttributesTableHTMLXpathSearchExpression))
            {
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
                node.InnerXml = transform;
            }
        }

        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            var layoutAtts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault((n) =>
            {
                return (n.InternalName == this.LayoutSlotName);
            });
            // Maps the slot's own Action control name to this section's container control name,
            // replacing any earlier entry for that key. The variable maps are left unchanged.
            controlNameMap[layoutAtts.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");

        }

        #endregion
    }
    #endregion
}

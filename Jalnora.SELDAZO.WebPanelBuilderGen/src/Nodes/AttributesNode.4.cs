/*
 * Models an attributes section in a web panel designer: it declares which child node kinds,
 * commands and properties the section has, with property visibility and defaults that depend on
 * the root form's generator and on the parent node. It produces markup in three ways: a plain HTML
 * table from GetWebForm, a card-component abstract form from GetAbstractWebForm, and layout
 * transformations that fill the layout slot named by LayoutSlotName. The abstract form and the
 * layout transformation both build their body through GetAttributesComponentContentWebForm. When
 * BasedOnSDT is set, the section adds an SDT-typed variable, a load-method stub and SDT child
 * nodes. GetLevelSDT walks up the tree to find the SDT expression that those children bind to.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.NodeExtensions;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Xml;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "AttributesContainerTable_{InternalName}", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Protected, "'U_LoadSDT({InternalName})'", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	[NodeDefinition("Attributes",
			 false,
			 "LanviRa.Resources.Icons, Attributes",
			 typeof(Icons),
			 InternalNameVisible = true,
			 InternalNameDescription = "Name",
             CaptionProperties = "InternalName")]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		/// <summary>
		/// The fixed list applies in every case. SDTVariableNode and nested AttributesNode are
		/// added only when this section has BasedOnSDT. Without BasedOnSDT, SDTVariableNode is
		/// still allowed when the grandparent is a FreeStyleGridNode that has GridSDT set. The
		/// method is an iterator, so these checks run only when enumeration reaches them and use
		/// the property values at that moment.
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
			else if (this.Parent != null && this.Parent.Parent is FreeStyleGridNode && ((FreeStyleGridNode)this.Parent.Parent).GridSDT != null)
			{
				yield return typeof(SDTVariableNode);
			}
		}

		/// <summary>
		/// Under a grid or a multiple selection node the caption is always "Summary", whatever the
		/// InternalName. Elsewhere the name is used, and the base caption is the fallback when the
		/// name is empty.
		/// </summary>
		public override string InternalCaption
		{
			get { 
				if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
				{
					return "Summary";
				}
				else
				{
					return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : this.InternalName;
				}
			}
		}

		/// <summary>
		/// Each enumeration creates new command instances, so callers never share command objects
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
		/// Not a NodePropertyDefinition: the value is read and written through
		/// AttributesComponentUserControlProperty on the Attributes bag. GetAbstractWebForm
		/// validates it and passes its qualified name to the card helper.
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

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			// A non-empty Title has two effects: GetWebForm adds a title row, and
			// IsVisibleProperty shows IconImage, Collapsible and StartCollapsed.
			get { return GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}

		[BaseDesignerNodeVisibleResolver("Title")]
		[NodePropertyDefinition]
		[Description("Icon")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { this.SetPropertyValue("IconImage", value); }
		}

		[BaseDesignerNodeVisibleResolver("Title")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { this.SetPropertyValue("Collapsible", value); }
		}

		/// <summary>
		/// The resolver names both Title and Collapsible because IsVisibleProperty shows
		/// StartCollapsed only when the generator is ResponsiveTemplate, Title is non-empty and
		/// Collapsible is true.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { this.SetPropertyValue("StartCollapsed", value); }
		}

		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool ShowBorders
		{
			get { return GetPropertyValue<bool>("ShowBorders"); }
			set { this.SetPropertyValue("ShowBorders", value); }
		}

		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			// LayoutSlotName is read-only here. The layout methods match it against the
			// InternalName of the layout definition's child nodes. While it is empty, the
			// DescriptionsLayout default comes from the designer settings and not from a layout.
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}



		/// <summary>
		/// The default is computed in GetDefaultValue; the allowed values are Left and Top.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(Values = "{Left;Top}")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { this.SetPropertyValue("DescriptionsLayout", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public AlignEnum Align
		{
			get { return GetPropertyValue<AlignEnum>("Align"); }
			set { this.SetPropertyValue("Align", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
        [Category("Appearance")]
		public ClassType SectionClass
		{
            // Unlike the other properties, the getter goes through GetClassType instead of
            // GetPropertyValue.
            get { return BaseDesignerNode.GetClassType(this, "SectionClass"); }
			set { this.SetPropertyValue("SectionClass", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("SDT")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { this.SetPropertyValue("BasedOnSDT", value); }
		}

		/// <summary>
		/// Returns null when there is no reference, and also when the reference resolves to an
		/// object that is not an SDT, because of the "as" cast.
		/// </summary>
		public SDT BasedOnSdtObject
		{
			get
			{
				KBObjectReference bosdt = this.BasedOnSDT;
				if (bosdt == null)
					return null;

				return bosdt.GetKBObject(this.FormDesignerPart.Model) as SDT;
			}
		}

		[NodePropertyDefinition]
		[Category("SDT")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string BasedOnSDTLevel
		{
			// An empty level means the section binds straight to its own SDT variable; both
			// GetLevelSDT and GenerateLoadSDTHelperCode branch on this.
			get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
			set { this.SetPropertyValue("BasedOnSDTLevel", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}


		#endregion

		#region Visibility of Custom Properties

		
	
		/// <summary>
		/// Visibility depends on the generator chosen on the root WebFormNode, so the same section
		/// shows different properties under ResponsiveTemplate and under WebBlaiz.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
			case "BasedOnSDT":
			case "BasedOnSDTLevel":
				// Inside a FreeStyleSectionNode the two SDT properties appear only once BasedOnSDT
				// already has a value; in all other parents they are always shown.
				if (this.Parent is FreeStyleSectionNode)
				{
					return this.BasedOnSDT != null;
				}
				return true;

			case "ResponsiveSizes":
			case "SectionClass":
			case "ShowBorders":
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveTemplate;
			case "IconImage":
			case "Collapsible":
				// Example: under ResponsiveTemplate with Title "Orders", IconImage and Collapsible
				// are visible. With an empty Title both are hidden, even under ResponsiveTemplate.
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveTemplate && !string.IsNullOrEmpty(this.Title);
			case "StartCollapsed":
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveTemplate && !string.IsNullOrEmpty(this.Title) && this.Collapsible;
            
			case "Align":
				// Align is shown only under the WebBlaiz generator, which matches its use in the
				// table-based GetWebForm.
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebBlaiz;
			default:
				return true;
			}
		}
		#endregion



        #region IDefaultValueResolver
        /// <summary>
        /// Returns true only when a non-null value was produced. A property name without a case
        /// here throws WebPanelDesignerException instead of returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
			case "DescriptionsLayout":
				if (string.IsNullOrEmpty(LayoutSlotName))
				{
					// Without a layout slot, the default comes from the web panel designer
					// settings of the form part.
					WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.DescriptionsLayout;
				}
				else
				{
					value = GetDescriptionsLayoutFromLayoutObject();
				}
				break;

			case "Align":
				// Example: a section placed in a grid defaults to Right alignment; a section
				// placed directly in a form defaults to Left.
				if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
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

			default:
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			return value != null;
		}

		/// <summary>
		/// Finds the enclosing LayoutContentNode, gets its layout definition elements, and takes
		/// the first LayoutDefinitionAttributesNode whose InternalName equals LayoutSlotName.
		/// String.Equals is ordinal here, so the match is case-sensitive. When no node matches, the
		/// result is "Top".
		/// </summary>
		private string GetDescriptionsLayoutFromLayoutObject()
		{
            IEnumerable<LayoutDefinitionAttributesNode> nodes = GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>();
            LayoutDefinitionAttributesNode atts = (from n in nodes
				where String.Equals(n.InternalName, LayoutSlotName)
				select n).FirstOrDefault();

			if (atts == null)
				return "Top";
			
			return atts.DefaultDescriptionsLayout;
		}
        #endregion

		#region IGetRowsCells
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion

        #region IWebFormGenerator
		/// <summary>
		/// Builds a two-row table: an optional title row and then a row with the section's
		/// attributes. Example: Align Right with Title "Customer" gives a table with align="right",
		/// a row with a TextBlock_Subtitle text block, and then the content row. Left alignment
		/// adds no align attribute at all.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> attr = new Dictionary<string, object>();

			// Only Center and Right add an attribute; every other value leaves the table without
			// an align entry.
			if (Align == AlignEnum.Center)
			{
				attr.Add("align", "center");
			}
			else if (Align == AlignEnum.Right)
			{
				attr.Add("align", "right");
			}
			sb.Append(WebForm.BeginTable("", "", null, null, attr));

			if (!string.IsNullOrEmpty(Title))
			{
				sb.Append("<TR><TD>");
				string div = WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", Title);
				sb.Append(div);
				sb.Append("</TD></TR>");
			}

			sb.Append("<TR><TD>");
            // The helper appends straight into the same builder through ref, so the closing cell
            // and row tags must come after this call.
            WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndTable());
            
			return sb.ToString();
		}

		/// <summary>
		/// Under ResponsiveTemplate the component user control is validated first. Its errors are
		/// copied to the general output before the exception, so the user can see why generation
		/// stopped.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveTemplate)
            {
                OutputMessages messages = new OutputMessages();
                if (!GeneralSettingsComponentUserControlProperty.ValidateSelectedUserControl(this.ComponentUserControl, this.Model, messages, new FormDesignerPosition(this)))
                {
                    foreach (OutputError error in messages.OfType<OutputError>())
                        CommonServices.Output.Add(error);

                    throw new WebPanelDesignerException("Validation of the Component User Control Property failed");
                }
            }

            StringBuilder sb = new StringBuilder();
            // The card start, the content and the card end must be appended in this order so that
            // the content sits inside the component wrapper.
            CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this, this.ComponentUserControl.GetFullQualifiedName(this.Model), this.Model);

            GetAttributesComponentContentWebForm(webFormPart, sb);

            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
			return sb.ToString();
		}

        /// <summary>
        /// generate the attributes content
        /// </summary>
        private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
        {
            // The table name is added to the root's NonDeletableTables every time content is
            // generated, from both the abstract form and the layout transformation.
            string tableName = this.GetControlNameFromId("AttributesContainerTable");
            (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(tableName);
            // With an empty SectionClass only the base class is used, so a trailing space never
            // appears in the class list; otherwise both are joined, e.g.
            // "LanviRaTable_TabularContentContainer MyClass".
            string sectionClass = string.IsNullOrEmpty(SectionClass.ToString()) ? "LanviRaTable_TabularContentContainer" : "LanviRaTable_TabularContentContainer " + SectionClass.ToString();
            // ResponsiveSizes and the combined class string control how the helper lays out the
            // attributes inside the named table.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, sectionClass, ResponsiveSizes, this, ref sb, webFormPart);
        }


        
        #endregion IWebFormGenerator


        #region Card

        /// <summary>
        /// Returns the container table control name
        /// </summary>
        public string ControlResponsiveTable_ContainerNode()
        {
            // This name is used both as the container control name in ApplyTransformation and as
            // the target value in AddControlsToTransformationMap, so the two stay in step.
            return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
        }

        
        bool ICardComponent.ContainsEditableForm
        {
            // The form counts as editable when any VariableNode matched by ".//Variable" below
            // this node is not read-only. Attribute nodes and other child kinds are not checked.
            get { return this.SelectElements<VariableNode>(".//Variable").Any<VariableNode>(v=>!v.Readonly); }
        }
        
        #endregion


		#region Layout
		/// <summary>
		/// Replaces the attributes table of the layout with the generated content
		/// </summary>
		/// <param name="xml"></param>
        /// <param name="layoutNode"></param>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Find the AttributesNode which defines our controls
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode) layoutNode.Children.FirstOrDefault(n => String.Equals(n.InternalName, LayoutSlotName));
			
			// The responsive container wraps the generated content, and the result is parsed so
			// that only the inner XML of its root element is kept. Each matching layout element
			// keeps its own tag, gets the container's control name, and has its children replaced.
			// The generated markup must be well-formed XML, or LoadXml throws an XmlException.
			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, ControlResponsiveTable_ContainerNode(), null));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());

            // The WebFormPart is taken from the parts of the designed KB object, so the content is
            // generated against the real web form part.
            GetAttributesComponentContentWebForm(((Jalnora.Architecture.Common.Collections.KBPartCollection<Jalnora.Architecture.Common.Objects.KBObject, KBObjectPart>)this.FormDesignerPart.KBObject.Parts).Get<WebFormPart>(), sb);

            sb.Append(WebLayout.EndTableCell());
			sb.Append(WebLayout.EndTableRow());
            
            sb.Append(WebLayout.EndTable());
            XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml(sb.ToString());
            // DocumentElement is the outer table that wraps the cell. Taking its InnerXml keeps
            // the rows, because the table itself is represented by the matched layout element.
            string xmlString = doc.DocumentElement.InnerXml;

            // look for the attributes table
            foreach (XmlNode result in xml.SelectNodes(atts.AttributesTableXpathSearchExpression))
			{
				// Set the Id
                WebLayoutHelper.SetProperty(result, "controlName", ControlResponsiveTable_ContainerNode());
                // Every element that the XPath expression matches gets the same content. If
                // nothing matches, the layout stays unchanged.
                result.InnerXml = (xmlString);
            }
		}

        /// <summary>
        /// Applies the transformation to the Html for showing in the layout preview
        /// </summary>
        /// <param name="htmlForm"></param>
        /// <param name="layoutNode"></param>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
            // Find the AttributesNode which defines our controls
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode) layoutNode.Children.FirstOrDefault(n => String.Equals(n.InternalName, LayoutSlotName));

            XmlDocument doc = new System.Xml.XmlDocument();
            
            
            // The preview uses the HTML table from GetWebForm instead of the responsive content,
            // and the loop below sets "id" instead of "controlName".
            doc.LoadXml(GetWebForm(((Jalnora.Architecture.Common.Collections.KBPartCollection<Jalnora.Architecture.Common.Objects.KBObject, KBObjectPart>)this.FormDesignerPart.KBObject.Parts).Get<WebFormPart>()));
            string xmlString = doc.DocumentElement.InnerXml;

            // look for the attributes table
            foreach (XmlNode result in htmlForm.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
            {
                // Set the Id
                WebLayoutHelper.SetProperty(result, "id", ControlResponsiveTable_ContainerNode());
                // As in ApplyTransformation, all matches receive identical content, taken from
                // inside the root table of the generated HTML.
                result.InnerXml = (xmlString);
            }
		}

        /// <summary>
        /// Adds the target Controls to the transformation Map 
        /// </summary>
        /// <param name="layoutNode"></param>
        /// <param name="controlNameMap"></param>
        /// <param name="variableNameMap"></param>
        /// <param name="varAsControlNameMap"></param>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode) layoutNode.Children.FirstOrDefault(n => String.Equals(n.InternalName, LayoutSlotName));

            // Maps the layout slot's "Action" control name to this section's container table name.
            // The indexer overwrites any entry already present for that key.
            controlNameMap[atts.GetControlNameFromId("Action")] = base.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Yields exactly one variable when BasedOnSDT is set, and an empty sequence otherwise. The
		/// variable's type is the referenced SDT, set through ATTCUSTOMTYPE, and it is registered
		/// under the "SDTVariable" id declared in VariableDef.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.BasedOnSDT != null)
			{
				Variable variable = new Variable(varPart);
				SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
				yield return new FormVariable(variable, "SDTVariable");
			}
		}

		#endregion

		#region IMethodsGenerator

		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
            // A stub is produced only for a section that owns its SDT, meaning BasedOnSDT is set
            // and the level is empty. Null means no code is generated for UserSDTLoad.
            if (this.BasedOnSDT == null || !String.IsNullOrEmpty(this.BasedOnSDTLevel))
				return null;
			else
                return string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
		}

		/// <summary>
		/// No parameters are declared for the generated method.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returning false means the generator does not keep parameters a user may have added to
		/// the method.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion




        public void AppendInitializationCode(StringBuilder sb)
        {
            // Initialization code is produced entirely by the card component helper, using this
            // node and its form part.
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
        }

        /// <summary>
        /// Resolves the name through the VariableDef id "SDTVariable", the same id that
        /// GetVariables uses.
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }


        /// <summary>
        /// Resolution order: first the section's own SDT variable when it has no level; then the
        /// main SDT of a grid ancestor; then, recursively, an AttributesNode ancestor. Example: a
        /// section with a level set, inside an AttributesNode whose SDT has no level, returns that
        /// parent's variable name. When none of these applies, the method throws with the node name
        /// and the SDT element name.
        /// </summary>
        internal string GetLevelSDT()
        {

            BaseDesignerNode parentSDTItem = CommonHelpers.GetParentSDTNode(this);
            if (this.BasedOnSDT != null && String.IsNullOrEmpty(this.BasedOnSDTLevel))
            {
                return BasedOnSDTVariableName();
            }
            else if (parentSDTItem is BaseGridNode)
            {
                return ((BaseGridNode)parentSDTItem).GetMainSDT();
            }
            else if (parentSDTItem is AttributesNode)
            {
                return ((AttributesNode)parentSDTItem).GetLevelSDT();
            }
            else
            { 
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
            }
        }

        /// <summary>
        /// Returns the Id of the HelpPage to use for this node.
        /// </summary>
        public override int GetHelpPageId()
        {
            // A section directly inside a grid uses a different help page from a standalone
            // section.
            if (this.Parent is BaseGridNode)
                return 20003;
            return 19925;
        }

        /// <summary>
        /// Creates the child structure needed based on a attribute set
        /// </summary>
        public void InferAttributesContentFromAttributes(List<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null list adds nothing. Children are appended in the order of the candidate list.
            if (candidateAttributes != null)
            {
                foreach (AbstractAttribute curatt in candidateAttributes)
                {
                    // BasedOnSDT is checked for each attribute. When it is set, useAttributes is
                    // ignored and every candidate becomes an SDTVariableNode bound by the
                    // attribute's name.
                    if (this.BasedOnSDT != null)
                    {
						//Agregar var o sdt
						SDTVariableNode curSDT = new SDTVariableNode(this, this.FormDesignerPart);
						curSDT.Field = curatt.Name;
						curSDT.Visible = curatt.VisibleDefault;	
						this.AddNewChild(curSDT);

                    }
                    else
                    {
                        if (useAttributes)
                        {
                            AttributeNode curGridAtt = new AttributeNode(this, this.FormDesignerPart);
                            // The attribute reference is built from the key of the candidate's
                            // BasedOn object; the visibility default comes from the candidate.
                            curGridAtt.Attribute = new KBObjectReference(curatt.BasedOn.ObjKey);
                            curGridAtt.Visible = curatt.VisibleDefault;
                            this.AddNewChild(curGridAtt);
                        }
                        else
                        {
                            VariableNode curGridAtt = new VariableNode(this, this.FormDesignerPart);
                            // The variable reuses the candidate's BasedOn directly, so its type
                            // follows that object instead of a copied reference.
                            curGridAtt.BasedOn = curatt.BasedOn;
                            curGridAtt.Visible = curatt.VisibleDefault;
                            this.AddNewChild(curGridAtt);
                        }
                    }
                }
            }
        }
    }
}

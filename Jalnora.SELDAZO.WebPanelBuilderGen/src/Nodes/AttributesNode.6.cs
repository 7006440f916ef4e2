/*
 * Acts as a designer node for an attributes section of a web panel form. It declares which child
 * nodes the section may hold and keeps its settings in the node property store. It also decides
 * whether each property is visible and what its default is, based on the root form's generator and
 * on the parent node. It emits markup in one of two forms: an HTML table (GetWebForm) or a
 * responsive card for the abstract generator (GetAbstractWebForm). When BasedOnSDT is set, it also
 * declares an SDT variable and a load-method body, and the card methods splice the rendered
 * content into layout XML at the slot named by LayoutSlotName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings; 
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Form, "{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Form, "{InternalName}_SDT", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Form, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Form, "AttributesContainerTable_{InternalName}", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_LoadSDT({InternalName})'", true)]
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue,
		IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		/// <summary>
		/// The allowed child types are recomputed on every enumeration, so changing BasedOnSDT, or
		/// moving the node under another grid, changes which children the designer accepts.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			yield return	typeof(VariableNode);
			yield return	typeof(AttributeNode);
			yield return 	typeof(GroupNode);
			yield return	typeof(ColumnsNode);
			yield return 	typeof(TabsNode);
			yield return	typeof(LineSeparatorNode);
			yield return	typeof(ActionNode);
			yield return 	typeof(ActionGroupNode);
			yield return 	typeof(TextBlockNode);
			yield return 	typeof(FreeStyleGridNode);
			yield return 	typeof(GridNode);
			yield return 	typeof(LayoutGridNode);
			yield return 	typeof(LayoutContentNode);
			yield return	typeof(WebComponentNode);
			yield return 	typeof(ActionsNode);
			yield return 	typeof(EmbeddedPageNode);	
			yield return 	typeof(ImageNode);
			yield return 	typeof(MultipleSelectionNode);
			yield return 	typeof(UserRegionNode);
			yield return 	typeof(QueryViewerNode);	

			// Only a section bound to its own SDT accepts SDT field nodes and nested attributes
			// sections on top of the fixed list above.
			if (this.BasedOnSDT != null)
			{
				yield return	typeof(SDTVariableNode);
				yield return	typeof(AttributesNode);
			}
			else if (Parent != null && Parent.Parent is FreeStyleGridNode && (Parent.Parent as FreeStyleGridNode).GridSDT != null)
			{
				// Reached when this section has no SDT of its own but its grandparent is a
				// free-style grid with a GridSDT; SDT field nodes are offered, but nested sections
				// are not.
				yield return	typeof(SDTVariableNode);
			}
		}

		/// <summary>
		/// Under a grid or multiple-selection parent the caption is the fixed text "Summary";
		/// otherwise it is InternalName, falling back to the base caption when that is empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
					return "Summary";

				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;

				return InternalName;
			}
		}

		/// <summary>
		/// New command instances are yielded each time the list is enumerated, so callers never
		/// share command objects between enumerations.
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

		/// <summary>
		/// Stored in the node's Attributes bag through the property-definition singleton rather
		/// than through GetPropertyValue/SetPropertyValue like the properties below;
		/// GetAbstractWebForm validates it and uses its qualified name.
		/// </summary>
		public KBObjectReference ComponentUserControl
		{
			get
			{
				return AttributesComponentUserControlProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				AttributesComponentUserControlProperty.Instance.SetValue(this.Attributes, value);
			}
		}

		#region [C]NodePropertyDefinition

		[NodePropertyDefinition]
		[DefaultValue("")]		
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		/// <summary>
		/// Shown only when the abstract generator is active and Title is non-empty, as decided in
		/// IsVisibleProperty.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Title")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition, Description("Icon")]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}

		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title")]
		[NodePropertyDefinition]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}

		/// <summary>
		/// Depends on both Title and Collapsible: IsVisibleProperty shows it only with the abstract
		/// generator, a non-empty Title and Collapsible set to true.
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
		/// Read-only in the designer; it selects the layout-definition slot used by
		/// GetDescriptionsLayoutFromLayoutObject and by the ICardComponent methods.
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
		/// When no value is stored, GetDefaultValue takes the default from the designer settings or
		/// from the layout slot.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(Values = "{Left;Top}")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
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
			get { return GetClassType(this, "SectionClass"); }
			set { SetPropertyValue("SectionClass", value); }
		}


		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("SDT")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}

		/// <summary>
		/// Resolves the BasedOnSDT reference against the designer model; it yields null when no
		/// reference is set or when the object it points to is not an SDT.
		/// </summary>
		public SDT BasedOnSdtObject
		{
			get
			{
				return BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as SDT;
			}
		}

		/// <summary>
		/// An empty level means the section is bound directly to its own SDT variable; GetLevelSDT
		/// and GenerateLoadSDTHelperCode both test this case.
		/// </summary>
		[NodePropertyDefinition]
		[Category("SDT")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]		
		public string BasedOnSDTLevel
		{
			get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
			set { SetPropertyValue("BasedOnSDTLevel", value); }
		}
		#endregion

		/// <summary>
		/// The default is recomputed by WebFormHelper when child nodes are added or removed.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{ 
			get { return GetPropertyValue< ResponsiveSizes >("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}


		#region [C]INodeIsVisibleProperty

		/// <summary>
		/// Visibility depends on the root form's generator: Align is shown only for GX_HTML, while
		/// the card-style properties are shown only for GX_ABSTRACT. Any property name not tested
		/// here is visible. The cast assumes the root element is a WebFormNode.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Align")
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GX_HTML;

			if (propertyName == "SectionClass" || propertyName == "ShowBorders" || propertyName == "ResponsiveSizes")
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GX_ABSTRACT;

			// Example: with GX_ABSTRACT and Title "Customer", both properties are shown; with an
			// empty Title they are hidden.
			if (propertyName == "IconImage" || propertyName == "Collapsible")
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GX_ABSTRACT)
					return false;
				return !string.IsNullOrEmpty(this.Title);
			}

			if (propertyName == "StartCollapsed")
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GX_ABSTRACT)
					return false;
				if (string.IsNullOrEmpty(this.Title))
					return false;
				return this.Collapsible;
			}

			// Under a free-style section the SDT properties appear only once BasedOnSDT is already
			// set, so an existing binding stays editable there; in every other parent they are
			// always shown.
			if (propertyName == "BasedOnSDT" || propertyName == "BasedOnSDTLevel")
			{
				if (Parent is FreeStyleSectionNode)
					return this.BasedOnSDT != null;
				return true;
			}

			return true;
		}

		#endregion

		#region INodeGetDefaultValue

		/// <summary>
		/// Returns true when a default was produced. Only ResponsiveSizes, Align and
		/// DescriptionsLayout are resolved here; any other name throws instead of returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else if (propertyName == "Align")
			{
				// Sections inside grids or multiple selections default to right alignment; all
				// other sections default to left.
				if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
					value = AlignEnum.Right;
				else
					value = AlignEnum.Left;
			}
			else if (propertyName == "DescriptionsLayout")
			{
				// Without a layout slot the designer-wide DescriptionsLayout setting applies; with
				// a slot, the layout definition's default for that slot applies.
				if (string.IsNullOrEmpty(this.LayoutSlotName))
				{
					var webFormSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = webFormSettings.DescriptionsLayout ;
				}
				else
				{
					value = GetDescriptionsLayoutFromLayoutObject();
				}
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return (value != null);
		}
		
		/// <summary>
		/// Searches the attributes slots of the enclosing LayoutContentNode's layout definition for
		/// one whose InternalName equals LayoutSlotName, and returns "Top" when none matches. The
		/// cast expects such an ancestor to exist.
		/// </summary>
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			LayoutDefinitionAttributesNode attributesSectionNode = ((LayoutContentNode)this.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == this.LayoutSlotName);
			if (attributesSectionNode != null)
				return attributesSectionNode.DefaultDescriptionsLayout;
			return "Top";
		}

		#endregion

		#region [C]IGetRowsCells
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		#endregion

		#region [C]IWebFormGenerator
		/// <summary>
		/// Builds one table: an optional first row holds Title as a TextBlock_Subtitle textblock,
		/// and the next row holds the attributes generated by WebFormHelper. Left alignment adds no
		/// align property to the table.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> properties = new Dictionary<string, object>();

			#region [C]Align
			if (this.Align == AlignEnum.Center)
			{
				properties.Add("align", "center");
			}
			else if (this.Align == AlignEnum.Right)
			{
				properties.Add("align", "right");
			}
			#endregion

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, string.Empty, null, null, properties));

			#region [C]Title

			if (!string.IsNullOrEmpty(this.Title))
			{
				sb.Append("<TR><TD>");
				string titleHTML;
				titleHTML = Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title);
				sb.Append(titleHTML);
				sb.Append("</TD></TR>");
			}

			#endregion

			#region [C]Attributes content

			sb.Append("<TR><TD>");
			// The builder is passed by reference so the helper appends the child content between
			// the row tags written around it.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append("</TD></TR>");
		
			#endregion

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

			return sb.ToString();
		}

		#endregion

		#region [C]IAbstractWebFormGenerator
		/// <summary>
		/// The component user control is validated only when the root generator is GX_ABSTRACT.
		/// Each validation error is copied to the output service before throwing, so the reasons
		/// reach the user. The card start, content and end must be appended in this order because
		/// the start and end wrap the content.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			OutputMessages outputMessages;

			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GX_ABSTRACT)
			{
				outputMessages = new OutputMessages();
				if (!GeneralSettingsComponentUserControlProperty.ValidateSelectedUserControl(this.ComponentUserControl, this.Model, outputMessages, new FormDesignerPosition(this)))
				{
					foreach (OutputError msg in outputMessages.OfType<OutputError>())
					{
						CommonServices.Output.Add(msg);
					}
					throw new WebPanelDesignerException("Validation of the Component User Control Property failed");
				}
			}

			sb = new StringBuilder();
			CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this, this.ComponentUserControl.GetFullQualifiedName(this.Model), this.Model);
			GetAttributesComponentContentWebForm(webFormPart, sb);
			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
			return sb.ToString();
		}

		#endregion

		/// <summary>
		/// Registers the container table's name in the root form's NonDeletableTables before
		/// generating, then builds its CSS class list. The same content is used by both
		/// GetAbstractWebForm and ApplyTransformation.
		/// </summary>
		private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
		{
			string tbName = this.GetControlNameFromId("AttributesContainerTable");
			((WebFormNode)this.FormDesignerPart.RootElement).NonDeletableTables.Add(tbName);
			string tableClass;
			// An empty SectionClass yields only the base class; otherwise the base class comes
			// first, e.g. "LanviRaTable_TabularContentContainer MyClass".
			if (String.IsNullOrEmpty(this.SectionClass.ToString()))
			{
				tableClass = "LanviRaTable_TabularContentContainer";
			}
			else
			{
				tableClass = "LanviRaTable_TabularContentContainer " + this.SectionClass.ToString();
			}
			WebFormHelper.GenerateResponsiveAttributesInFormSection(tbName, tableClass, this.ResponsiveSizes, this, ref sb, webFormPart);
		}

		#region [C]Controls

		/// <summary>
		/// Returns the generated control name for the ResponsiveTable_ContainerNode id declared in
		/// the ControlDef attribute on this class.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string ControlResponsiveTable_ContainerNode()
		{
			return (string)this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		#endregion

		#region [C]Variables

		/// <summary>
		/// Yields one variable, typed by the referenced SDT, for the SDTVariable id of the
		/// VariableDef attribute when BasedOnSDT is set; otherwise it yields nothing.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.BasedOnSDT != null)
			{
				Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart); 
				SDT sdt = this.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				variable.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(sdt, Jalnora.Genexus.Common.eDBType.NULL));
				yield return new FormVariable(variable, "SDTVariable");
			}
		}

		#endregion


		#region [C]NodeMethodImplementer

		/// <summary>
		/// Supplies the body of the UserSDTLoad method declared in MethodDef. A placeholder comment
		/// naming the SDT variable is produced only for a section bound to its own SDT (BasedOnSDT
		/// set, level empty); otherwise the result is null.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if (this.BasedOnSDT != null && String.IsNullOrEmpty(this.BasedOnSDTLevel))
			{
				return string.Format("// Load content in SDT {0}", this.BasedOnSDTVariableName());
			}
			return null;
		}

		/// <summary>
		/// The generated method takes no parameters, and KeepUserParameters reports that
		/// user-entered parameters are not kept.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		public void AppendInitializationCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, this.FormDesignerPart);
		}

		#endregion

		#region [C]Public methods

		internal string BasedOnSDTVariableName()
		{
			return (string)this.GetVariableNameFromId("SDTVariable");
		}

		/// <summary>
		/// Finds the SDT expression that child fields are read from. A section bound at root level
		/// uses its own variable. Otherwise the nearest SDT-bearing ancestor is used: a grid
		/// supplies its main SDT, while a parent section recurses through this same method. When no
		/// such ancestor is found, the method throws.
		/// </summary>
		internal string GetLevelSDT()
		{
			BaseDesignerNode node;
			if (this.BasedOnSDT != null && String.IsNullOrEmpty(this.BasedOnSDTLevel))
			{
				return this.BasedOnSDTVariableName();
			}
			node = CommonHelpers.GetParentSDTNode(this);
			if ((node is BaseGridNode))
			{
				return (node as BaseGridNode).GetMainSDT();
			}
			else if ((node is AttributesNode))
			{
				return (node as AttributesNode).GetLevelSDT();
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, this.BasedOnSDTLevel)));
			}
		}
		#endregion

		/// <summary>
		/// Sections under a grid use a different help page from standalone sections.
		/// </summary>
		public override int GetHelpPageId()
		{
			if ((Parent is BaseGridNode))
			{
				return 20003;
			}
			return 19925;
		}

		/// <summary>
		/// Adds one child per candidate, in list order, and copies each candidate's VisibleDefault.
		/// An SDT-bound section gets field nodes matched by name; otherwise useAttributes selects
		/// attribute nodes (by object key) or variable nodes (by BasedOn). A null list adds
		/// nothing.
		/// </summary>
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			
			if (candidateAttributes != null)
			{
				foreach (AbstractAttribute aa in candidateAttributes)
				{

					if (this.BasedOnSDT == null)
					{
						if(useAttributes){
							AttributeNode attributeNode = new AttributeNode(this, FormDesignerPart);
							attributeNode.Attribute = new KBObjectReference(aa.BasedOn.ObjKey);
							attributeNode.Visible = aa.VisibleDefault;
							this.AddNewChild(attributeNode);
						}
						else{
							VariableNode variableNode = new VariableNode(this, FormDesignerPart);
							variableNode.BasedOn = aa.BasedOn;
							variableNode.Visible = aa.VisibleDefault;
							this.AddNewChild(variableNode);
						}
					}
					else {
						SDTVariableNode fieldNode = new SDTVariableNode(this, FormDesignerPart);
						fieldNode.Field = aa.Name;						
						fieldNode.Visible = aa.VisibleDefault;
						this.AddNewChild(fieldNode);
					}
				}
			}
		}

		/// <summary>
		/// The card counts as editable when any descendant Variable element, matched by the XPath
		/// .//Variable, is not read-only.
		/// </summary>
		bool ICardComponent.ContainsEditableForm
		{
			get
			{
				return this.SelectElements<VariableNode>(".//Variable").Any(v => v.Readonly == false);
			}
		}

		#region ICardComponent 
		/// <summary>
		/// Renders the content inside a responsive container table, parses it, and keeps only the
		/// root's inner XML, so the outer table element is dropped. That fragment replaces the
		/// contents of each layout node matched by the slot's XPath, and each such node gets
		/// controlName set to the container's name. A layout child whose InternalName equals
		/// LayoutSlotName must exist.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.ControlResponsiveTable_ContainerNode(), null));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());
			this.GetAttributesComponentContentWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>(), sb);
			sb.Append(WebLayout.EndTableCell());
			sb.Append(WebLayout.EndTableRow());
			sb.Append(WebLayout.EndTable());
			
			XmlDocument xDoc = new XmlDocument();
			// Parsing requires the generated markup to be well-formed XML with a single root
			// element.
			xDoc.LoadXml(sb.ToString());
			string webFormXML = xDoc.DocumentElement.InnerXml;
			
            LayoutDefinitionAttributesNode layoutDefinitionAttributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			foreach (XmlNode item in xml.SelectNodes(layoutDefinitionAttributesNode.AttributesTableXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(item, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				item.InnerXml = webFormXML;
			}
		}

		/// <summary>
		/// HTML-form counterpart of ApplyTransformation: it splices GetWebForm output using the
		/// slot's HTML XPath and sets the id property instead of controlName.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			string webFormXML;
			webFormXML = this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>());
			XmlDocument xDoc = new XmlDocument();
			xDoc.LoadXml(webFormXML);
			webFormXML = xDoc.DocumentElement.InnerXml;
			LayoutDefinitionAttributesNode layoutDefinitionAttributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			foreach (XmlNode item in htmlForm.SelectNodes(layoutDefinitionAttributesNode.AttributesTableHTMLXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(item, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				item.InnerXml = webFormXML;
			}
		}

		/// <summary>
		/// Maps the layout slot's Action control name to this node's container table name,
		/// overwriting any entry already stored under that key.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode layoutDefinitionAttributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			controlNameMap[layoutDefinitionAttributesNode.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}
		#endregion
	}
}

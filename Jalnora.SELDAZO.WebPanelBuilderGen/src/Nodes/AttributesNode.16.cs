/*
 * Defines a designer section node that groups attributes, variables and other child nodes and
 * turns them into form markup. Its settings live in the node's property bag through
 * GetPropertyValue and SetPropertyValue, while IsVisibleProperty and GetDefaultValue decide which
 * settings are shown and what they default to. GetWebForm builds a plain table with an optional
 * title row, and GetAbstractWebForm wraps responsive content between card start and end markup.
 * The two ApplyTransformation methods render that content, parse it as XML, and inject the inner
 * markup into every node that matches the XPath of the layout slot named by LayoutSlotName. When
 * BasedOnSDT is set, the node adds an SDT variable, accepts SDT field children, and resolves which
 * SDT variable its fields belong to through GetLevelSDT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.Helpers;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using System.ComponentModel;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers1;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof (Icons), InternalNameVisible = true,
		InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Optional, "{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Optional, "{InternalName}_SDT", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Optional, "TextBlock_Attributes_{InternalName}", true)]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Optional, "AttributesContainerTable_{InternalName}", true)]
	[MethodDef("UserSDTLoad", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'U_LoadSDT({InternalName})'", true)]
	public partial class AttributesNode: BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		/// <summary>
		/// Lists the child node types allowed under this section. Because this is an iterator, the
		/// SDT conditions at the end are read only when enumeration reaches them, so they reflect
		/// the node's state at that moment.
		/// </summary>
		protected  override IEnumerable<Type> GetSupportChildsTypes()
		{
			yield return typeof (VariableNode);
			yield return typeof (AttributeNode);
			yield return typeof (GroupNode);
			yield return typeof (ColumnsNode);
			yield return typeof (TabsNode);
			yield return typeof (LineSeparatorNode);
			yield return typeof (ActionNode);
			yield return typeof(ActionGroupNode);
			yield return typeof (TextBlockNode);
			yield return typeof (FreeStyleGridNode);
			yield return typeof (GridNode);
			yield return typeof (LayoutGridNode);
			yield return typeof (LayoutContentNode);
			yield return typeof (WebComponentNode);
			yield return typeof (ActionsNode);
			yield return typeof (EmbeddedPageNode);
			yield return typeof (ImageNode);
			yield return typeof(MultipleSelectionNode);
			yield return typeof (UserRegionNode);
			yield return typeof (QueryViewerNode);
			// With an SDT of its own, the section accepts SDT field nodes and nested sections.
			// Without one, SDT field nodes are still allowed when the grandparent is a free-style
			// grid that has a GridSDT.
			if (BasedOnSDT != null)
			{
				yield return typeof (SDTVariableNode);
				yield return typeof (AttributesNode);
			}
			else if (Parent != null && Parent.Parent != null && Parent.Parent is FreeStyleGridNode && (Parent.Parent as FreeStyleGridNode).GridSDT != null)
			{
				yield return typeof (SDTVariableNode);
			}
		}

		/// <summary>
		/// Under a grid or a multiple selection the caption is always "Summary", whatever the name.
		/// Elsewhere it is the internal name, or the base caption when that name is empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (Parent is BaseGridNode)
					return "Summary";
				if (Parent is MultipleSelectionNode)
					return "Summary";
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}

		/// <summary>
		/// Each enumeration creates new command instances.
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
	
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}
		
		/// <summary>
		/// Visibility is tied to Title, and IsVisibleProperty hides this property while Title is
		/// empty.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Icon")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeVisibleResolver("Title")]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { this.SetPropertyValue("IconImage", value); }
		}

		[DefaultValue(false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { this.SetPropertyValue("Collapsible", value); }
		}
		
		/// <summary>
		/// Depends on both Title and Collapsible; IsVisibleProperty shows it only when Title is
		/// non-empty and Collapsible is true.
		/// </summary>
		[DefaultValue(false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { this.SetPropertyValue("StartCollapsed", value); }
		}
		
		[DefaultValue(true)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public bool ShowBorders
		{
			get { return GetPropertyValue<bool>("ShowBorders"); }
			set { this.SetPropertyValue("ShowBorders", value); }
		}

		/// <summary>
		/// An empty value means the section is not placed in a layout content slot. A non-empty
		/// value selects the layout definition child with the same InternalName in the
		/// transformation methods below.
		/// </summary>
		[DefaultValue("")]
		[NodePropertyDefinition]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return this.GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// The default depends on LayoutSlotName; see GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { this.SetPropertyValue("DescriptionsLayout", value); }
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public AlignEnum Align
		{
			get { return GetPropertyValue<AlignEnum>("Align"); }
			set { this.SetPropertyValue("Align", value); }
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public ClassType SectionClass
		{
			get { return (ClassType)GetClassType(this, "SectionClass"); }
			set { this.SetPropertyValue("SectionClass", value); }
		}
				
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof (SDT))]
		[Category("SDT")]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { this.SetPropertyValue("BasedOnSDT", value); }
		}

		/// <summary>
		/// Resolves the reference against the model. The `as` cast yields null both when there is
		/// no reference and when the referenced object is not an SDT.
		/// </summary>
		public SDT BasedOnSdtObject
		{
			get
			{
				KBObjectReference sdt = BasedOnSDT as KBObjectReference;
				return (sdt == null ? null : sdt.GetKBObject(FormDesignerPart.Model)) as SDT;
			}
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("SDT")]
		public string BasedOnSDTLevel
		{
			get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
			set { this.SetPropertyValue("BasedOnSDTLevel", value); }
		}
		
		/// <summary>
		/// The default comes from WebFormHelper through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}
		
		/// <summary>
		/// Most appearance properties are shown only when the root form uses the Abstract
		/// generator, while Align is shown only under Type1. The SDT properties are hidden inside a
		/// FreeStyleSectionNode unless already set, so an existing value stays visible. Any name
		/// not listed is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Align":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Type1;
				case "BasedOnSDTLevel":
					return !(Parent is FreeStyleSectionNode) || BasedOnSDT != null;
				case "BasedOnSDT":
					return !(Parent is FreeStyleSectionNode) || BasedOnSDT != null;
				case "IconImage":
				case "Collapsible":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract && !string.IsNullOrEmpty(Title);
				case "SectionClass":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
				case "ResponsiveSizes":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
				case "ShowBorders":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
				case "StartCollapsed":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract && !string.IsNullOrEmpty(Title) && this.Collapsible;
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true when a non-null default was produced. Any property name not handled here
		/// throws WebPanelDesignerException, so each property that declares a default resolver must
		/// have a case in this switch.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings webPanelSettings;
			switch(propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "DescriptionsLayout":
					// A section outside a slot takes the designer-wide setting; one inside a slot
					// takes the slot's own default.
					if (string.IsNullOrEmpty(LayoutSlotName))
					{
						//It only receives the WebPanelDesignerSettings when it's not a content slot.
						webPanelSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = webPanelSettings.DescriptionsLayout;
					}
					else
						value = GetDescriptionsLayoutFromLayoutObject();
					break;
				case "Align":
					{
						// Left by default, Right when the section sits under a grid or a multiple
						// selection.
						value = AlignEnum.Left;
						if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
							value = AlignEnum.Right;
						break;
					}
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return (value != null);
		}
		
		/// <summary>
		/// Searches the UI elements of the enclosing LayoutContentNode for the attributes slot
		/// whose InternalName equals LayoutSlotName. When no slot matches, it falls back to "Top".
		/// </summary>
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			LayoutDefinitionAttributesNode attributesAssociatedWithLayoutAttributesObject = ((BaseDesignerNode)GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(atts => atts.InternalName == LayoutSlotName);
			if (attributesAssociatedWithLayoutAttributesObject == null)
				return "Top";
			
			return attributesAssociatedWithLayoutAttributesObject.DefaultDescriptionsLayout;
		}
		
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		/// <summary>
		/// Builds the plain table form. Only Center and Right add an align option, so Left produces
		/// a table with no alignment option.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			var sb = new StringBuilder();
			var options = new Dictionary<string, object>();
			if (Align == AlignEnum.Center)
			{
				options.Add("align", "center");
			}
			else if (Align == AlignEnum.Right)
			{
				options.Add("align", "right");
			}
			sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, options));

			// The title row is emitted only for a non-empty Title, using the control name declared
			// for "TitleTextblock".
			if(!string.IsNullOrEmpty(Title))
			{
				sb.Append("<TR><TD>");
				var titleControlName = (this.GetControlNameFromId("TitleTextblock"));
				sb.Append(WebForm.TextBlock(titleControlName,
													"TextBlock_Subtitle",
													Title));
				sb.Append("</TD></TR>");
			}

			// All child content goes into a single row and cell, generated by WebFormHelper.
			sb.Append("<TR><TD>");
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndTable());

			return sb.ToString();
		}

		/// <summary>
		/// Start markup, content and end markup must be appended in this order to produce a
		/// complete card.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			var sb = new StringBuilder();
			Helpers1.CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
			GetAttributesComponentContentWebForm(webFormPart, sb);
			Helpers1.CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
			return sb.ToString();
		}

		private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
		{
			// The container table name comes from the "AttributesContainerTable" control
			// definition. It is added to the root form's NonDeletableTables on every call, both
			// from GetAbstractWebForm and from ApplyTransformation.
			var controlName = (string)this.GetControlNameFromId("AttributesContainerTable");
			(FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlName);
			// An empty SectionClass leaves only the base class; otherwise the custom class follows
			// it after a space, e.g. "LanviRaTable_TabularContentContainer Card".
			string tableClass = (SectionClass.ToString().Length > 0) ? "LanviRaTable_TabularContentContainer " + SectionClass.ToString() : "LanviRaTable_TabularContentContainer";
			WebFormHelper.GenerateResponsiveAttributesInFormSection(controlName, tableClass, ResponsiveSizes, this, ref sb, webFormPart);
		}

		public string ControlResponsiveTable_ContainerNode()
		{
			return (string)this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		/// <summary>
		/// Wraps the responsive content in a container table with one row and one cell, then parses
		/// it with XmlDocument. The built string must be well-formed XML, or LoadXml throws
		/// XmlException.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			StringBuilder sb;
			string contentInResponisveTagFormatHTML;
			sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.ControlResponsiveTable_ContainerNode(), null));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());

			// The content is generated against the KB object's own WebFormPart, not a part passed
			// in by the caller.
			GetAttributesComponentContentWebForm((this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()), sb);

			sb.Append(WebLayout.EndTableCell());
			sb.Append(WebLayout.EndTableRow());
			sb.Append(WebLayout.EndTable());
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(sb.ToString());
			// Taking InnerXml of the root element drops the outer container table and keeps only
			// its rows. The matched layout node then stands in for that table and receives the
			// container control name.
			contentInResponisveTagFormatHTML = doc.DocumentElement.InnerXml;

			// The slot is looked up by name among the layout node's direct children. Each node
			// matched by its XPath gets the same content and control name.
			LayoutDefinitionAttributesNode layoutAttributes = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			foreach (XmlNode node in xml.SelectNodes(layoutAttributes.AttributesTableXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(node, "controlName", (string)this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				node.InnerXml = contentInResponisveTagFormatHTML;
			}
		}

		/// <summary>
		/// The HTML counterpart of ApplyTransformation. It reuses the non-responsive GetWebForm
		/// output and sets an "id" attribute instead of "controlName".
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			string contentInResponisveTagFormatHTML;
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(GetWebForm((this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>())));
			contentInResponisveTagFormatHTML = doc.DocumentElement.InnerXml;

			LayoutDefinitionAttributesNode layoutAttributes = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			foreach (XmlNode node in htmlForm.SelectNodes(layoutAttributes.AttributesTableHTMLXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(node, "id", (string)this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				node.InnerXml = contentInResponisveTagFormatHTML;
			}
		}

		/// <summary>
		/// Maps the slot's "Action" control name to this section's container control name. The
		/// indexer assignment overwrites any earlier entry under that key.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionAttributesNode layoutAttributes = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			controlNameMap[layoutAttributes.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		/// <summary>
		/// Yields a single variable under the "SDTVariable" id, typed with the referenced SDT, only
		/// when BasedOnSDT is set; otherwise the sequence is empty.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varsPart)
		{
			if (BasedOnSDT != null)
			{
				Jalnora.Genexus.Common.Variable wVariable = new Jalnora.Genexus.Common.Variable(varsPart);
				var sdt = BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				wVariable.SetPropertyValue("ATTCUSTOMTYPE", Jalnora.Genexus.Common.CustomTypes.AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
				yield return new FormVariable(wVariable, "SDTVariable");
			}
		}

		/// <summary>
		/// Supplies the body of the UserSDTLoad method. It applies only to a section based on an
		/// SDT at its top level, meaning BasedOnSDTLevel is empty. The result is a single
		/// placeholder comment line naming the SDT variable, or null otherwise.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if (BasedOnSDT == null || !string.IsNullOrEmpty(BasedOnSDTLevel))
				return null;

			return string.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
		}
		
		/// <summary>
		/// No parameters are generated for any method definition of this node.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		
		/// <summary>
		/// Parameters the user may have written are not preserved for any method.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		
		public void AppendInitializationCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
		}

		internal string BasedOnSDTVariableName()
		{
			return (string)this.GetVariableNameFromId("SDTVariable");
		}

		/// <summary>
		/// Resolves the SDT variable whose fields this section's children read. A section based on
		/// an SDT with no level returns its own variable. Otherwise the nearest SDT-bearing
		/// ancestor decides: a grid returns its main SDT, and a section recurses. For example, a
		/// section with level "Items" nested inside a section based on an SDT with an empty level
		/// returns the outer section's variable name. Any other case throws.
		/// </summary>
		internal string GetLevelSDT()
		{
			if (BasedOnSDT != null && string.IsNullOrEmpty(BasedOnSDTLevel))
				return BasedOnSDTVariableName();
			
			BaseDesignerNode parentNode =(BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
			if (parentNode is BaseGridNode)
				return ((BaseGridNode)parentNode).GetMainSDT();
			if (parentNode is AttributesNode)
				return ((AttributesNode)parentNode).GetLevelSDT();
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, BasedOnSDTLevel)));
		}

		/// <summary>
		/// Returns one help page id when the section sits under a grid and another in every other
		/// case.
		/// </summary>
		public override int GetHelpPageId()
		{
			if (Parent is BaseGridNode)
				return 20003;
			else
				return 19925;
		}
		
		/// <summary>
		/// Adds one child per candidate attribute, in list order, and an empty list adds nothing.
		/// Without an SDT, useAttributes chooses between an AttributeNode that references the
		/// attribute's BasedOn key and a VariableNode based on it. Each child's Visible flag is
		/// copied from VisibleDefault.
		/// </summary>
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			foreach(var att in candidateAttributes)
			{	
				if(BasedOnSDT == null)			
				{
					if(useAttributes)
					{
						var attNode = new AttributeNode(this, FormDesignerPart);
						attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
						attNode.Visible = att.VisibleDefault;
						this.AddNewChild(attNode);
					}
					else
					{
						var varNode = new VariableNode(this, FormDesignerPart);
						varNode.BasedOn = att.BasedOn;
						varNode.Visible = att.VisibleDefault;
						this.AddNewChild(varNode);
					}
				}
				else
				{
					// Under an SDT, the child is bound by the candidate's Name as the SDT field
					// rather than by its BasedOn reference.
					var sdtVarNode = new SDTVariableNode(this, FormDesignerPart);
					sdtVarNode.Field = att.Name;
					sdtVarNode.Visible = att.VisibleDefault;
					this.AddNewChild(sdtVarNode);
				}
			}
		}
	}
}

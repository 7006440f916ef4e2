/*
 * Models an attributes section in the web panel designer. It declares which child nodes the
 * section may hold and keeps its settings in a property bag. Whether each setting is shown, and
 * its default, depend on the root form's generator and on the parent node. From its children it
 * produces either classic HTML markup or responsive card markup, and it can inject that content
 * into layout XML slots matched by LayoutSlotName. When BasedOnSDT is set, the section also
 * produces an SDT variable, a load-method stub and SDT field children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing.Design;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using System.ComponentModel;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts;
using System.IO;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Diagnostics.CodeAnalysis;
using LanviRa.Resources;
using System.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control, variable and method definitions embed {InternalName} in their name templates,
	/// so renaming the node changes every generated name that GetControlNameFromId and
	/// GetVariableNameFromId return for these ids.
	/// </summary>
	[SuppressMessage("GeneXus.DynamicCode", "GX0350:GeneXus rule violation found", Justification = "Web ObjectDesigners are not built with CodeDom.")]
	[NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name",
 		CaptionProperties = "InternalName")]
	[ControlDef("AttributesContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.OnlyControlName, "AttributesContainerTable_{InternalName}")]
	[ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.OnlyControlName,"TextBlock_Attributes_{InternalName}")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.OnlyControlName, "{InternalName}")]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.OnlyVariableName, "{InternalName}_SDT")]
	[MethodDef("UserSDTLoad", MethodType_Enum.Load, MethodVisibilityType_Enum.Internal, "'U_LoadSDT({InternalName})'")]
	public class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IGetCommands, IDynamicLayoutContentNode, ICardComponent
	{
		/// <summary>
		/// Lazily yields the child node types the designer accepts under this section; the list is
		/// re-evaluated on each enumeration, so the conditional entries follow the current
		/// BasedOnSDT and parent state.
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
			// An SDT-based section accepts SDT field children and nested sections; nested
			// AttributesNode children are only allowed here, so a plain section cannot contain
			// another section.
			if (this.BasedOnSDT != null)
			{
				yield return typeof(SDTVariableNode);
				yield return typeof(AttributesNode);
			}
			else if (this.Parent != null && this.Parent.Parent is FreeStyleGridNode && (this.Parent.Parent as FreeStyleGridNode).GridSDT != null)
			{
				yield return typeof(SDTVariableNode);
			}
		}
		public override string InternalCaption
		{
			get
			{
				// Under a grid or multiple-selection parent the caption is always "Summary", even
				// when InternalName is set; elsewhere an empty name falls back to the base
				// caption.
				if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
					return "Summary";
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				else
					return this.InternalName;
			}
		}

		#region Commands
		[SuppressMessage("GeneXus.ObjectDesigner.Rules", "R007:XXXX.GetCommands must have Node Internal Flavor", Justification = "We must return an Enumerated item that makes referece to a Commands class unknown.")]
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
		#endregion

		#region Properties

		/// <summary>
		/// Each property below reads and writes the node's property bag under a key equal to its
		/// own name; a mismatched key would store the value under a different setting.
		/// </summary>
		[NodePropertyDefinition, DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		/// <summary>
		/// Shown only when the root form uses the DotNet generator and Title is non-empty, as
		/// decided in IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition,
		Description("Icon"),
		 KBObjectReferenceSettings(typeof(Image)),
		 BaseDesignerNodeVisibleResolver("Title")]
		public KBObjectReference IconImage
		{
			get	{ return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Title"), DefaultValue(false)]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}

		/// <summary>
		/// Visibility is stricter than Collapsible: it also requires Collapsible to be true.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Title:Collapsible"), DefaultValue(false)]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver(""), DefaultValue(true)]
		public bool ShowBorders
		{
			get { return GetPropertyValue<bool>("ShowBorders"); }
			set { SetPropertyValue("ShowBorders", value); }
		}

		/// <summary>
		/// Read-only in the grid; when non-empty it ties this section to a layout slot, changing
		/// the DescriptionsLayout default and selecting the slot used by the transformation
		/// methods.
		/// </summary>
		[NodePropertyDefinition, ReadOnly(true), DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Only "Left" or "Top"; the default is computed in GetDefaultValue from either designer
		/// settings or the layout slot.
		/// </summary>
		[NodePropertyDefinition( Values = "{Left;Top}"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		public enum AlignEnum { Left, Right, Center }

		/// <summary>
		/// Only shown for the Html generator; defaults to Right under grid or multiple-selection
		/// parents and Left elsewhere.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
		public AlignEnum Align
		{
			get	{ return GetPropertyValue<AlignEnum>("Align"); }
			set { SetPropertyValue("Align", value); }
		}

		/// <summary>
		/// Appended after the fixed container class when generating responsive content.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), Category("Appearance")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionClass
		{
			get { return GetClassType(this, "SectionClass"); }
			set { SetPropertyValue("SectionClass", value); }
		}


		/// <summary>
		/// Get/Set Based on SDT property
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), Category("SDT")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set
			{
				SetPropertyValue("BasedOnSDT", value);
			}
		}
		/// <summary>
		/// Gets the SDT object related to BasedOnSDT property.
		/// </summary>
		public SDT BasedOnSdtObject
		{
			// Null both when no SDT is referenced and when the reference resolves to something
			// other than an SDT.
			get { return BasedOnSDT?.GetKBObject(this.FormDesignerPart.Model) as SDT; }
		}

		/// <summary>
		/// Get/Set Based on SDT Level property
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), Category("SDT")]
		public string BasedOnSDTLevel
		{
			get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
			set
			{
				SetPropertyValue("BasedOnSDTLevel", value);
			}
		}
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion // Properties

		#region ValueResolvers
		/// <summary>
		/// Visibility depends on the generator of the root element cast to WebFormNode; Align is
		/// the only generator-specific property shown for Html.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "SectionClass":
				case "ResponsiveSizes":
				case "ShowBorders":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.DotNet);
				case "IconImage":
				case "Collapsible":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.DotNet && !string.IsNullOrEmpty(this.Title));
				case "StartCollapsed":
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator
						== WebFormGenerators_Enum.DotNet && !string.IsNullOrEmpty(this.Title) && this.Collapsible);
				case "Align":
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator
						== WebFormGenerators_Enum.Html);
				case "BasedOnSDT":
				case "BasedOnSDTLevel":
					// Inside a FreeStyleSectionNode the SDT properties appear only once BasedOnSDT
					// is already set; under any other parent they are always visible.
					return this.Parent is FreeStyleSectionNode ? this.BasedOnSDT != null : true;
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true only when a default was produced; any property name without a case here
		/// throws, so every property using a default-value resolver must be handled.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "ResponsiveSizes":
					// The helper may yield null, in which case no default is reported.
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
				case "Align":
					if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode )
						value = AlignEnum.Right;
					else
						value = AlignEnum.Left;
					return true;
				case "DescriptionsLayout":
					// Sections not bound to a layout slot take the designer-wide setting;
					// slot-bound sections take the slot's own default.
					if (string.IsNullOrEmpty(LayoutSlotName))
						value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout;
					else
						value = GetDescriptionsLayoutFromLayoutObject();
					return value != null;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Requires a LayoutContentNode ancestor; takes the first layout attributes slot whose
		/// InternalName equals LayoutSlotName and returns its default layout, or "Top" when no slot
		/// matches.
		/// </summary>
		private string GetDescriptionsLayoutFromLayoutObject()
		{
			string AttributesSlotDefaultLayout = null;
			var layoutUIElements = (GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements();
			var atts = layoutUIElements.GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(slot => slot.InternalName == LayoutSlotName);
			if (atts == null)
			{
				AttributesSlotDefaultLayout = "Top"; ;
			}else
			   AttributesSlotDefaultLayout = atts.DefaultDescriptionsLayout;

			return AttributesSlotDefaultLayout;
		}



		#endregion //ValueResolvers

		#region IGetRowsCells Members
		/// <summary>
		/// Cell layout is computed entirely by the shared helper from this node.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}


		#endregion

		#region IWebFormGenerator Members

		/// <summary>
		/// Builds the classic HTML form: an outer table whose align attribute is emitted only for
		/// Right or Center (Left adds none), an optional title row, then one row holding the
		/// children's markup. Example: Align Center and Title "Data" give a centered table with a
		/// title text block row followed by the content row.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> sAttributes = new Dictionary<string, object>();
			if (Align == AlignEnum.Right)
			{
				sAttributes.Add("align", "right");
			}
			else if (Align == AlignEnum.Center)
			{
				sAttributes.Add("align", "center");
			}

			sb.Append(WebForm.BeginTable(string.Empty, string.Empty, null, null, sAttributes));
			if (!string.IsNullOrEmpty(this.Title))
			{
				sb.Append("<TR><TD>");
				string html;
				html = WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title);
				sb.Append(html);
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
		/// The card start and end helpers wrap the section content, so they must be called in this
		/// order around it.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
			GetAttributesComponentContentWebForm(webFormPart, sb);
			CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
			
			return sb.ToString();
		}

		/// <summary>
		/// The container table name is registered as non-deletable on the root form before its
		/// markup is produced. The class always starts with the fixed container class; for example
		/// SectionClass "Highlight" yields "LanviRaTable_TabularContentContainer Highlight".
		/// </summary>
		private void GetAttributesComponentContentWebForm(WebFormPart webFormPart, StringBuilder sb)
		{
			string tableName = this.GetControlNameFromId("AttributesContainerTable");
			var webform = this.FormDesignerPart.RootElement as WebFormNode;
			webform.NonDeletableTables.Add(tableName);

			string sectionClass = (this.SectionClass.ToString() != string.Empty ? @"LanviRaTable_TabularContentContainer " + this.SectionClass.ToString() : @"LanviRaTable_TabularContentContainer");
			WebFormHelper.GenerateResponsiveAttributesInFormSection(tableName, sectionClass, this.ResponsiveSizes, this, ref sb, webFormPart);
		}

		/// <summary>
		/// Name built from the "{InternalName}" template, used as the container id in layout
		/// transformations.
		/// </summary>
		public string ControlResponsiveTable_ContainerNode()
		{
			return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}

		/// <summary>
		/// Wraps the responsive content in a one-cell table and parses it as XML, so the generated
		/// markup must be well-formed. Only the root's inner XML is kept, dropping the wrapper
		/// table. Every node matched by the slot's XPath gets this section's container name as
		/// controlName and that content as its children.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, ControlResponsiveTable_ContainerNode(), null));

			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());
			GetAttributesComponentContentWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>(), sb);
			sb.Append(WebLayout.EndTableCell());
			sb.Append(WebLayout.EndTableRow());
			sb.Append(WebLayout.EndTable());
			XmlDocument xmlContent = new XmlDocument();
			xmlContent.LoadXml(sb.ToString());
			string attsContentXml = xmlContent.DocumentElement.InnerXml;
			// Finds the layout slot whose InternalName equals LayoutSlotName; its XPath expression
			// decides which nodes of the layout are replaced.
			var attsNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName));
			System.Collections.IEnumerator nodesToSetXmlCollection = xml.SelectNodes(attsNode.AttributesTableXpathSearchExpression).GetEnumerator();
			while (nodesToSetXmlCollection.MoveNext())
			{
				XmlNode nodeToSetXml = (nodesToSetXmlCollection.Current as XmlNode);

				WebLayoutHelper.SetProperty(nodeToSetXml, "controlName", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				nodeToSetXml.InnerXml = attsContentXml;
			}
		}

		/// <summary>
		/// HTML counterpart of ApplyTransformation: parses GetWebForm output, keeps the outer
		/// table's inner XML and writes it, with this section's container name as id, into every
		/// node matched by the slot's HTML XPath.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			XmlDocument xmlHtml = new XmlDocument();
			xmlHtml.LoadXml(GetWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
			string attsHTMLContentXml = xmlHtml.DocumentElement.InnerXml;

			var attsNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName));
			System.Collections.IEnumerator nodesToSetHtmlEnumerator = htmlForm.SelectNodes(attsNode.AttributesTableHTMLXpathSearchExpression).GetEnumerator();

			while (nodesToSetHtmlEnumerator.MoveNext())
			{
				XmlNode nodeToSetHtml = (nodesToSetHtmlEnumerator.Current as XmlNode);

				WebLayoutHelper.SetProperty(nodeToSetHtml, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
				nodeToSetHtml.InnerXml = attsHTMLContentXml;
			}

		}
		

		/// <summary>
		/// Maps the slot's "Action" control name to this section's container control, so references
		/// to the slot control in the layout are renamed to this section.
		/// </summary>
		[SuppressMessage("GeneXus.ObjectDesigner.Rules", "GXR0008:XXXX.AddControlsToTransformationMap must have CardControlTransformation", Justification = "returned attributes.AddControlsToTransformationMap is decorated")]
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			var attsNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName));
			controlNameMap[attsNode.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
		}


		#endregion //IAbstractWebFormGenerator Members

		#region IVariablesGenerator Members

		/// <summary>
		/// Yields at most one variable: when BasedOnSDT is set, a variable typed as that SDT, bound
		/// to the "SDTVariable" definition; otherwise nothing.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (BasedOnSDT != null)
			{
				Variable sdtGridVariable = new Variable(varPart);
				sdtGridVariable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(BasedOnSdtObject, eDBType.GX_SDT));
				yield return new FormVariable(sdtGridVariable, "SDTVariable");
			}
			yield break;
		}

		#endregion

		#region IMethodsGenerator Members

		/// <summary>
		/// Produces the load-method body only for a section with its own SDT and no level; the
		/// result is a comment naming the SDT variable, e.g. "// Load content in SDT " followed by
		/// that name.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserSDTLoad")]
		public string GenerateLoadSDTHelperCode()
		{
			if ((this.BasedOnSDT == null) || (!string.IsNullOrEmpty(this.BasedOnSDTLevel)))
				return null;

			return string.Format("// Load content in SDT {0}", BasedOnSDTVariableName());
		}
		/// <summary>
		/// No parameters are generated for this node's methods.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// User-edited parameters are not preserved on regeneration.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		#region IGenerator Method Overridables

		/// <summary>
		/// Initialization code comes entirely from the card component helper.
		/// </summary>
		public void AppendInitializationCode(StringBuilder sb)
		{
			CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
		}

		#endregion

		#region Auxiliary Members

		internal string BasedOnSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}

		/// <summary>
		/// Returns the SDT expression this section reads from. It uses its own variable when
		/// BasedOnSDT is set with an empty level; otherwise it asks the nearest SDT ancestor (a
		/// grid's main SDT, or recursively an enclosing section). Any other ancestor throws.
		/// </summary>
		internal string GetLevelSDT()
		{
			if (BasedOnSDT != null)
			{
				if (string.IsNullOrEmpty(BasedOnSDTLevel))
					return BasedOnSDTVariableName();
			}

			BaseDesignerNode node = CommonHelpers.GetParentSDTNode(this);

			if (node is BaseGridNode)
				return (node as BaseGridNode).GetMainSDT();

			if (node is AttributesNode)
				return (node as AttributesNode).GetLevelSDT();
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, BasedOnSDTLevel)));
		}


		/// <summary>
		/// A grid parent selects a different help page than other parents.
		/// </summary>
		public override int GetHelpPageId()
		{
			if (this.Parent is BaseGridNode)
				return 20003;
			return 19925;
		}


		#endregion

		#region Attribute Suggestion

		/// <summary>
		/// Infiere di los atributos de caracter√≠sticas de las secciones de atributos
		/// </summary>
		/// <param name="candidateAttributes">Lista de atributos candidatos</param>
		/// <param name="useAttributes">Determina si se usan atributos o variables, si en false se usan variables</param>
		public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// Appends one child per candidate, in list order, to this section.
			foreach (AbstractAttribute att in candidateAttributes)
			{
				// Without an SDT, useAttributes chooses an attribute child (referenced by the
				// candidate's BasedOn key) or a variable child (copying BasedOn).
				if (this.BasedOnSDT == null)
				{
					if (useAttributes)
					{
						AttributeNode track = new AttributeNode(this, base.FormDesignerPart);
						track.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
						track.Visible = att.VisibleDefault;
						base.AddNewChild(track);
					}
					else
					{
						VariableNode track = new VariableNode(this, base.FormDesignerPart);
						track.BasedOn = att.BasedOn;
						track.Visible = att.VisibleDefault;
						base.AddNewChild(track);
					}
				}
				// Si tengo SDT, necesito setear el campo y la visibilidad
				else
				{
					// useAttributes is ignored here; each candidate becomes an SDT field child
					// named after the candidate.
					SDTVariableNode node = new SDTVariableNode(this, base.FormDesignerPart);
					node.Field = att.Name;
					node.Visible = att.VisibleDefault;
					base.AddNewChild(node);
				}
			}
		}


		#endregion
	}
}

/*
 * Builds and manages a form-designer section that groups fields and other UI nodes. The section
 * can be bound to an SDT or business-component transaction, and optionally to a level inside it.
 * Node properties are read and written through the node's property bag. IsVisibleProperty and
 * GetDefaultValue decide which properties are shown and what they default to, mostly from the
 * parent node and the root WebFormNode's generator. Markup comes from GetWebForm (plain table),
 * GetAbstractWebForm (card wrapping the shared GetAttributesComponentContentWebForm output) or the
 * ApplyTransformation methods, which splice it into the layout slot named by LayoutSlotName.
 * GetVariables, GenerateLoadSDTHelperCode, GetLevelSDT and InternalValidateData all work from the
 * same SDT/BC binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.KBObjectUtils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
 {
   [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.TABLE, ControlVisibilityType_Enum.ALWAYS, "{InternalName}", true)]
   [ControlDef("AttributesContainerTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.ALWAYS, "AttributesContainerTable_{InternalName}", true)]
   [ControlDef("TitleTextblock", ControlType_Enum.LABEL, ControlVisibilityType_Enum.ALWAYS, "TextBlock_Attributes_{InternalName}", true)]
   [VariableDef("SDTVariable", VariableVisibilityType_Enum.ALWAYS, "{InternalName}_SDT", true)]
   [NodeDefinition("Attributes", false, "Attributes", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "OnParentChange:InternalName:BasedOnSDT:BasedOnSDTLevel")]
   [MethodDef("UserSDTLoad", MethodType_Enum.CODE, MethodVisibilityType_Enum.ALWAYS, "'U_LoadSDT({InternalName})'", true)]
   [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
   public partial class AttributesNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IGetRowsCells, IDynamicLayoutContentNode, ICardComponent
   {
     /// <summary>
     /// Lists the child node types the section accepts. SDTVariableNode and nested AttributesNode
     /// are added only when BasedOnSDT is set. An unbound section still accepts SDTVariableNode
     /// when its grandparent is a FreeStyleGridNode with SdtOrBC set. Because this is an iterator,
     /// the conditions are checked when the sequence is enumerated, not when the method is called.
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
       if (this.BasedOnSDT != (Jalnora.Architecture.Common.Objects.KBObjectReference) null)
       {
         yield return typeof(SDTVariableNode);
         yield return typeof(AttributesNode);
       }
       else if (this.Parent != null && this.Parent.Parent is FreeStyleGridNode && ((FreeStyleGridNode) this.Parent.Parent).SdtOrBC != (Jalnora.Architecture.Common.Objects.KBObjectReference) null)
       {
         yield return typeof(SDTVariableNode);
       }
     }

     /// <summary>
     /// Inside a grid or multiple-selection parent the caption is always "Summary". Otherwise it is
     /// the InternalName, or the base caption when that is empty. The bound object is then
     /// appended: name "Customer", SDT "CustomerSDT" and level "Address" give "Customer
     /// (CustomerSDT.Address)"; an empty level gives "Customer (CustomerSDT)".
     /// </summary>
     public override string InternalCaption
     {
       get
       {
         string internalCaption;

         if (Parent is BaseGridNode || Parent is MultipleSelectionNode)
           internalCaption = "Summary";
         else if (string.IsNullOrEmpty(this.InternalName))
           internalCaption = base.InternalCaption;
         else
           internalCaption = this.InternalName;

         if (SdtOrBcObject != null)
         {
           internalCaption = internalCaption + " (" + SdtOrBcObject.Name;
           if (!string.IsNullOrWhiteSpace(BasedOnSDTLevel))
             internalCaption = internalCaption + "." + BasedOnSDTLevel;
           internalCaption = internalCaption + ")";
         }
         return internalCaption;
       }
     }

     /// <summary>
     /// Stored through its property object on Attributes rather than by name. GetAbstractWebForm
     /// and ApplyTransformation read its qualified name to start the card wrapper.
     /// </summary>
     public Jalnora.Architecture.Common.Objects.KBObjectReference ComponentUserControl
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

     [NodePropertyDefinition]
     [DefaultValue("")]
     public string Title
     {
       get
       {
         return base.GetPropertyValue<string>("Title");
       }
       set
       {
         this.SetPropertyValue("Title", (object) value);
       }
     }

     /// <summary>
     /// Visibility is decided in IsVisibleProperty: the property is shown only under the Vanilla
     /// generator and only while Title is non-empty.
     /// </summary>
     [NodePropertyDefinition]
     [Description("Icon")]
     [KBObjectReferenceSettings(typeof (Image))]
     [BaseDesignerNodeVisibleResolver("Title")]
     public Jalnora.Architecture.Common.Objects.KBObjectReference IconImage
     {
       get
       {
         return base.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("IconImage");
       }
       set
       {
         this.SetPropertyValue("IconImage", (object) value);
       }
     }

     [NodePropertyDefinition]
     [BaseDesignerNodeVisibleResolver("Title")]
     [DefaultValue(false)]
     public bool Collapsible
     {
       get
       {
         return base.GetPropertyValue<bool>("Collapsible");
       }
       set
       {
         this.SetPropertyValue("Collapsible", (object) value);
       }
     }

     /// <summary>
     /// Shown only under the Vanilla generator with a non-empty Title and Collapsible set to true.
     /// </summary>
     [NodePropertyDefinition]
     [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
     [DefaultValue(false)]
     public bool StartCollapsed
     {
       get
       {
         return base.GetPropertyValue<bool>("StartCollapsed");
       }
       set
       {
         this.SetPropertyValue("StartCollapsed", (object) value);
       }
     }

     /// <summary>
     /// Defaults to true and is shown only under the Vanilla generator.
     /// </summary>
     [NodePropertyDefinition]
     [BaseDesignerNodeVisibleResolver("")]
     [DefaultValue(true)]
     public bool ShowBorders
     {
       get
       {
         return base.GetPropertyValue<bool>("ShowBorders");
       }
       set
       {
         this.SetPropertyValue("ShowBorders", (object) value);
       }
     }

     /// <summary>
     /// Names the slot of the layout object that this section fills. When it is non-empty,
     /// DescriptionsLayout defaults from the layout definition. The ApplyTransformation methods and
     /// AddControlsToTransformationMap find their slot by comparing it with InternalName.
     /// </summary>
     [NodePropertyDefinition]
     [ReadOnly(true)]
     [DefaultValue("")]
     public string LayoutSlotName
     {
       get
       {
         return base.GetPropertyValue<string>("LayoutSlotName");
       }
       set
       {
         this.SetPropertyValue("LayoutSlotName", (object) value);
       }
     }

     /// <summary>
     /// Restricted to Left or Top. The default comes from GetDefaultValue, which uses the designer
     /// settings or the layout slot.
     /// </summary>
     [NodePropertyDefinition(Values = "{Left;Top}")]
     [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
     public string DescriptionsLayout
     {
       get
       {
         return base.GetPropertyValue<string>("DescriptionsLayout");
       }
       set
       {
         this.SetPropertyValue("DescriptionsLayout", (object) value);
       }
     }

     /// <summary>
     /// Shown only when the generator is not Vanilla. GetWebForm writes an align attribute for
     /// Center and Right; Left adds nothing.
     /// </summary>
     [BaseDesignerNodeVisibleResolver("OnParentChange")]
     [NodePropertyDefinition]
     public AttributesNode.AlignEnum Align
     {
       get
       {
         return base.GetPropertyValue<AttributesNode.AlignEnum>("Align");
       }
       set
       {
         this.SetPropertyValue("Align", (object) value);
       }
     }

     /// <summary>
     /// GetAttributesComponentContentWebForm appends this class after the fixed base table class
     /// when it is non-empty.
     /// </summary>
     [BaseDesignerNodeVisibleResolver("OnParentChange")]
     [NodePropertyDefinition]
     [Category("Appearance")]
     public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionClass
     {
       get
       {
         return BaseDesignerNode.GetClassType(this, "SectionClass");
       }
       set
       {
         this.SetPropertyValue("SectionClass", (object) value);
       }
     }

     /// <summary>
     /// The storage key comes from SdtOrBcPropertyName instead of a literal, so IsVisibleProperty
     /// and GetDefaultValue compare against the same name. A null reference means the section is
     /// unbound, which switches off SDT children, the variable, the load code and SDT validation.
     /// </summary>
     [Description("SDT or BC")]
     [NodePropertyDefinition]
     [BaseDesignerNodeVisibleResolver("OnParentChange")]
     [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
     [KBObjectReferenceSettings(typeof (SDT), typeof (Transaction))]
     public Jalnora.Architecture.Common.Objects.KBObjectReference BasedOnSDT
     {
       get
       {
         return base.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>(this.SdtOrBcPropertyName);
       }
       set
       {
         this.SetPropertyValue(this.SdtOrBcPropertyName, (object) value);
       }
     }

     /// <summary>
     /// Resolves the reference against the designer part's model. It returns null when no reference
     /// is set.
     /// </summary>
     public Jalnora.Architecture.Common.Objects.KBObject SdtOrBcObject
     {
       get
       {
         Jalnora.Architecture.Common.Objects.KBObjectReference basedOnSdt = this.BasedOnSDT;
         if ((object) basedOnSdt == null)
           return (Jalnora.Architecture.Common.Objects.KBObject) null;
         return basedOnSdt.GetKBObject(this.FormDesignerPart.Model);
       }
     }

     /// <summary>
     /// An empty level means the top of the bound object. With a level set,
     /// GenerateLoadSDTHelperCode returns null, and GetLevelSDT defers to the parent SDT node
     /// instead of returning this node's variable.
     /// </summary>
     [Description("SDT or BC Level")]
     [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
     [BaseDesignerNodeVisibleResolver("BasedOnSDT")]
     [NodePropertyDefinition]
     public string BasedOnSDTLevel
     {
       get
       {
         return base.GetPropertyValue<string>(this.SdtOrBcLevelPropertyName);
       }
       set
       {
         this.SetPropertyValue(this.SdtOrBcLevelPropertyName, (object) value);
       }
     }

     /// <summary>
     /// Holds the name of the variable declared by GetVariables and returned by GetLevelSDT for
     /// top-level bindings.
     /// </summary>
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

     /// <summary>
     /// Its default comes from WebFormHelper. The value is passed to the responsive table
     /// generation in GetAttributesComponentContentWebForm.
     /// </summary>
     [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
     [NodePropertyDefinition]
     [BaseDesignerNodeVisibleResolver("OnParentChange")]
     public ResponsiveSizes ResponsiveSizes
     {
       get
       {
         return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
       }
       set
       {
         this.SetPropertyValue("ResponsiveSizes", (object) value);
       }
     }

     /// <summary>
     /// The SDT/BC property names are checked before the switch because they are not fixed strings.
     /// The SDT property is hidden when the parent forces an inherited SDT. The level is hidden
     /// when the section is unbound or the parent forces inheritance of that same SDT. Names not
     /// listed in the switch are always visible.
     /// </summary>
     public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
     {
       if (propertyName == this.SdtOrBcPropertyName)
         return !SDTHandlingHelper.MustInheritedSDT(this.Parent);
       if (propertyName == this.SdtOrBcLevelPropertyName)
       {
         if (this.BasedOnSDT == (Jalnora.Architecture.Common.Objects.KBObjectReference) null)
           return false;
         return !SDTHandlingHelper.MustInheritedSDT(this.Parent, this.BasedOnSDT);
       }
       switch (propertyName)
       {
         case "Align":
           // Align and the three properties below it are complementary: Align appears only when
           // the generator is not Vanilla, while ShowBorders, SectionClass and ResponsiveSizes
           // appear only under Vanilla.
           return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Vanilla;
         case "IconImage":
         case "Collapsible":
           if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Vanilla)
             return false;
           return !string.IsNullOrEmpty(this.Title);
         case "StartCollapsed":
           if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Vanilla || string.IsNullOrEmpty(this.Title))
             return false;
           return this.Collapsible;
         case "ShowBorders":
         case "SectionClass":
         case "ResponsiveSizes":
           return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Vanilla;
         default:
           return true;
       }
     }

     /// <summary>
     /// The owner node comes from the property bag, and the method returns false when it is not an
     /// AttributesNode. SDT and level defaults are copied from the owner's enclosing
     /// FreeStyleGridNode. The other branches read this node. The result is true only when a
     /// non-null value was produced: for example, an SDT default outside any FreeStyleGridNode
     /// leaves value null and returns false.
     /// </summary>
     public bool GetDefaultValue(
       string propertyName,
       IPropertyBag properties,
       out object value)
     {
       value = (object) null;
       AttributesNode attributesNode1 = ObjectDesignerResolverHelper.GetOwnerNode(properties) as AttributesNode;
       if (attributesNode1 == null)
         return false;
       if (propertyName == this.SdtOrBcPropertyName)
       {
         FreeStyleGridNode parent1;
         if (attributesNode1.IsChildOf<FreeStyleGridNode>(out parent1))
           value = (object) parent1.SdtOrBC;
       }
       else if (propertyName == this.SdtOrBcLevelPropertyName)
       {
         FreeStyleGridNode parent2;
         if (attributesNode1.IsChildOf<FreeStyleGridNode>(out parent2))
           value = (object) parent2.SdtOrBcLevel;
       }
       else if (propertyName == "ResponsiveSizes")
       {
         value = (object) WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection((object) this);
       }
       else if (propertyName == "Align")
       {
         // A section inside a grid or multiple-selection parent defaults to Right; every other
         // section defaults to Left.
         if (this.Parent is BaseGridNode || this.Parent is MultipleSelectionNode)
           value = (object) AttributesNode.AlignEnum.Right;
         else
           value = (object) AttributesNode.AlignEnum.Left;
       }
       else if (propertyName == "DescriptionsLayout")
       {
         // Without a layout slot, the designer-wide setting applies; with a slot, the layout
         // definition's own default is used.
         if (string.IsNullOrEmpty(this.LayoutSlotName))
           value = (object) this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DescriptionsLayout;
         else
           value = (object) this.GetDescriptionsLayoutFromLayoutObject();
       }
       else
       {
         // Property names with no branch above throw, with the property name and node path in the
         // message.
         throw new WebPanelDesignerException(string.Format((IFormatProvider) CultureInfo.CurrentCulture, Messages.PELRETECNoDefaultResolverImplemented, new object[2]
         {
           (object) propertyName,
           (object) this.Path
         }));
       }
       return value != null;
     }

     /// <summary>
     /// Searches the enclosing LayoutContentNode's layout definition for the first attributes slot
     /// whose InternalName equals LayoutSlotName. It falls back to "Top" when no slot matches.
     /// </summary>
     private string GetDescriptionsLayoutFromLayoutObject()
     {
       LayoutDefinitionAttributesNode definitionAttributesNode = ((IEnumerable<LayoutDefinitionAttributesNode>) this.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>()).FirstOrDefault<LayoutDefinitionAttributesNode>((Func<LayoutDefinitionAttributesNode, bool>) (atts => atts.InternalName == this.LayoutSlotName));
       if (definitionAttributesNode == null)
         return "Top";
       return definitionAttributesNode.DefaultDescriptionsLayout;
     }

     public string[][] GetRowsCells()
     {
       return WebFormHelper.GetRowsCells((object) this);
     }

     /// <summary>
     /// Builds an outer table, aligned only for Center or Right. A title row with a text block
     /// named from TitleTextblock is added only when Title is non-empty. One row then holds the
     /// generated fields. ApplyTransformationToHtmlForm parses this output with LoadXml, so it must
     /// stay well-formed XML.
     /// </summary>
     public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
     {
       StringBuilder stringBuilder = new StringBuilder();
       Dictionary<string, object> dictionary = new Dictionary<string, object>();

       if (Align == AttributesNode.AlignEnum.Center)
         dictionary.Add("align", "center");
       else if (Align == AttributesNode.AlignEnum.Right)
         dictionary.Add("align", "right");

       stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, string.Empty, null, null, dictionary));

       if (!string.IsNullOrEmpty(this.Title))
       {
         stringBuilder.Append("<TR><TD>");
         string str = Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("TitleTextblock"), "TextBlock_Subtitle", this.Title);
         stringBuilder.Append(str);
         stringBuilder.Append("</TD></TR>");
       }

       stringBuilder.Append("<TR><TD>");
       WebFormHelper.GenerateAttributesInFormSection((object) this, (object) stringBuilder, (object) webFormPart);
       stringBuilder.Append("</TD></TR>");

       stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

       return stringBuilder.ToString();
     }

     /// <summary>
     /// Under Vanilla, the component user control is validated first. Its errors are copied to the
     /// shared output before throwing, so no markup is returned on failure. The start and end
     /// helper calls bracket the content and must stay paired.
     /// </summary>
     public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
     {
       if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Vanilla)
       {
         OutputMessages output = new OutputMessages();
         if (!GeneralSettingsComponentUserControlProperty.ValidateSelectedUserControl(this.ComponentUserControl, this.Model, output, (IPosition) new FormDesignerPosition((BaseDesignerNode) this)))
         {
           foreach (OutputError outputError in output.OfType<OutputError>())
             CommonServices.Output.Add(outputError);
           throw new WebPanelDesignerException("Validation of the Component User Control Property failed");
         }
       }
       StringBuilder stringBuilder = new StringBuilder();
       CardComponentGeneratorHelper.AppendAbstractWebFormStart(stringBuilder, (ICardComponent) this, this.ComponentUserControl.GetFullQualifiedName(this.Model), this.Model);
       this.GetAttributesComponentContentWebForm(webFormPart, stringBuilder);
       CardComponentGeneratorHelper.AppendAbstractWebFormEnd(stringBuilder);
       return stringBuilder.ToString();
     }

     /// <summary>
     /// Adds the container table name to the root WebFormNode's NonDeletableTables before
     /// generating the responsive table that uses that name.
     /// </summary>
     private void GetAttributesComponentContentWebForm(
       Jalnora.Genexus.Common.Parts.WebFormPart webFormPart,
       StringBuilder sb)
     {
       string controlNameFromId = this.GetControlNameFromId("AttributesContainerTable");
       (this.FormDesignerPart.RootElement as WebFormNode).NonDeletableTables.Add(controlNameFromId);
       // The base class is always present, and the user class is appended after a space. For
       // example, SectionClass "Wide" gives "LanviRaTable_TabularContentContainer Wide".
       string tableClass = string.IsNullOrEmpty(((object) this.SectionClass).ToString()) ? "LanviRaTable_TabularContentContainer" : string.Format("LanviRaTable_TabularContentContainer {0}", (object) this.SectionClass);
       // The builder is passed by reference so the helper appends into the caller's markup.
       WebFormHelper.GenerateResponsiveAttributesInFormSection((object) controlNameFromId, (object) tableClass, (object) this.ResponsiveSizes, (object) this, ref sb, (object) webFormPart);
     }

     /// <summary>
     /// Resolves the control named by the ResponsiveTable_ContainerNode ControlDef, whose template
     /// is the InternalName.
     /// </summary>
     public string ControlResponsiveTable_ContainerNode()
     {
       return this.GetControlNameFromId("ResponsiveTable_ContainerNode");
     }

     /// <summary>
     /// True when at least one descendant Variable node is not read-only. It is false when there
     /// are no Variable nodes or all of them are read-only.
     /// </summary>
     bool ICardComponent.ContainsEditableForm
     {
       get
       {
         return this.SelectElements<VariableNode>(".//Variable").Any<VariableNode>((Func<VariableNode, bool>) (v => !v.Readonly));
       }
     }

     /// <summary>
     /// Builds a one-row, one-cell responsive table. The content is wrapped in a card only when
     /// Title is non-blank or IconImage is set. In that case the slot's controlName gets the suffix
     /// "Container": a container named "Data" yields "DataContainer".
     /// </summary>
     public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
     {
       StringBuilder sb1 = new StringBuilder();
       string arg = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
       sb1.Append(WebLayoutHelper.BeginResponsiveTable((ResponsiveSizes) null, this.ControlResponsiveTable_ContainerNode(), (string) null));
       sb1.Append(WebLayoutHelper.BeginTableRow());
       sb1.Append(WebLayoutHelper.BeginTableCell());
       bool flag = !string.IsNullOrWhiteSpace(this.Title) || this.IconImage != (Jalnora.Architecture.Common.Objects.KBObjectReference) null;
       if (flag)
       {
         arg = this.GetControlNameFromId("ResponsiveTable_ContainerNode") + "Container";
         CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb1, (ICardComponent) this, this.ComponentUserControl.GetFullQualifiedName(this.Model), this.Model);
       }
       // Takes the WebFormPart from the designer's KB object, because this method has no part
       // parameter.
       this.GetAttributesComponentContentWebForm(this.FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>(), sb1);
       if (flag)
         CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb1);
       sb1.Append(WebLayoutHelper.EndTableCell());
       sb1.Append(WebLayoutHelper.EndTableRow());
       sb1.Append(WebLayoutHelper.EndTable());
       // The outer table element is parsed and then dropped. Only its inner markup is copied into
       // each matched node, which keeps its own element and receives the controlName.
       XmlDocument xmlDocument = new XmlDocument();
       xmlDocument.LoadXml(sb1.ToString());
       string innerXml = xmlDocument.DocumentElement.InnerXml;
       // The slot is matched by InternalName equal to LayoutSlotName. Every node the slot's XPath
       // selects gets the same content.
       LayoutDefinitionAttributesNode definitionAttributesNode = (LayoutDefinitionAttributesNode) layoutNode.Children.FirstOrDefault<BaseDesignerNode>((Func<BaseDesignerNode, bool>) (n => n.InternalName == this.LayoutSlotName));
       foreach (XmlNode node in xml.SelectNodes(definitionAttributesNode.AttributesTableXpathSearchExpression))
       {
         WebLayoutHelper.SetProperty(node, "controlName", arg);
         node.InnerXml = innerXml;
       }
     }

     /// <summary>
     /// Does the same splice for the HTML form using GetWebForm output. Here the matched nodes
     /// receive an id instead of a controlName.
     /// </summary>
     public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
     {
       LayoutDefinitionAttributesNode definitionAttributesNode = (LayoutDefinitionAttributesNode) layoutNode.Children.FirstOrDefault<BaseDesignerNode>((Func<BaseDesignerNode, bool>) (n => n.InternalName == this.LayoutSlotName));
       XmlNodeList selectNodes = htmlForm.SelectNodes(definitionAttributesNode.AttributesTableHTMLXpathSearchExpression);
       XmlDocument xmlDocument = new XmlDocument();
       xmlDocument.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>()));
       string innerXml = xmlDocument.DocumentElement.InnerXml;
       foreach (XmlNode selectNode in selectNodes)
       {
         WebLayoutHelper.SetProperty(selectNode, "id", this.GetControlNameFromId("ResponsiveTable_ContainerNode"));
         selectNode.InnerXml = innerXml;
       }
     }

     /// <summary>
     /// Maps the slot's "Action" control name to this section's container name. The indexer
     /// overwrites any earlier entry for the same key.
     /// </summary>
     public void AddControlsToTransformationMap(
       LayoutDefinitionUIElementsNode layoutNode,
       Dictionary<string, string> controlNameMap,
       Dictionary<string, string> variableNameMap,
       Dictionary<string, string> varAsControlNameMap)
     {
       LayoutDefinitionAttributesNode definitionAttributesNode = (LayoutDefinitionAttributesNode) layoutNode.Children.FirstOrDefault<BaseDesignerNode>((Func<BaseDesignerNode, bool>) (n => n.InternalName == this.LayoutSlotName));
       controlNameMap[definitionAttributesNode.GetControlNameFromId("Action")] = this.GetControlNameFromId("ResponsiveTable_ContainerNode");
     }

     /// <summary>
     /// Yields at most one variable, and only for a bound section that does not reuse a parent's
     /// SDT. The variable's custom type combines the bound object with the data type of the chosen
     /// level.
     /// </summary>
     public IEnumerable<FormVariable> GetVariables(
       Jalnora.Genexus.Common.Parts.VariablesPart varPart)
     {
       if (this.BasedOnSDT != (Jalnora.Architecture.Common.Objects.KBObjectReference) null)
       {
         BaseDesignerNode parentNode;
         if (!SDTHandlingHelper.MustUseParentSDT(this, this.BasedOnSDT, out parentNode))
         {
           Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart)
           {
             Name = this.SdtOrBcVariableName
           };
           variable.SetPropertyValue("ATTCUSTOMTYPE", (object) AttCustomType.CreateFromObject(this.SdtOrBcObject, StructureObject.GetDbType(this.SdtOrBcObject, this.BasedOnSDTLevel)));
           yield return new FormVariable(variable);
         }
       }
     }

     /// <summary>
     /// Returns null for unbound sections or level bindings. Otherwise it returns one comment line:
     /// a variable named "Data_SDT" gives "// Load content in SDT Data_SDT".
     /// </summary>
     [BaseDesignerNodeMethodImplementer("UserSDTLoad")]
     public string GenerateLoadSDTHelperCode()
     {
       if (this.BasedOnSDT == (Jalnora.Architecture.Common.Objects.KBObjectReference) null || !string.IsNullOrEmpty(this.BasedOnSDTLevel))
         return (string) null;
       return string.Format((IFormatProvider) CultureInfo.CurrentCulture, "// Load content in SDT {0}", (object) this.SdtOrBcVariableName);
     }

     /// <summary>
     /// Supplies no parameters for generated methods.
     /// </summary>
     public string GetMethodParameters(MethodDefAttribute method)
     {
       return (string) null;
     }

     /// <summary>
     /// User-edited parameters are never kept.
     /// </summary>
     public bool KeepUserParameters(MethodDefAttribute method)
     {
       return false;
     }

     [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
     public void AppendInitializationCode(StringBuilder sb)
     {
       CardComponentGeneratorHelper.AppendInitializationCode(sb, (ICardComponent) this, this.FormDesignerPart);
     }

     /// <summary>
     /// A top-level binding returns this node's own variable. Otherwise the nearest SDT parent
     /// decides: a grid gives its main SDT, and an AttributesNode recurses upward. Any other parent
     /// throws, naming this node and the type text of its binding.
     /// </summary>
     internal string GetLevelSDT()
     {
       if (this.BasedOnSDT != (Jalnora.Architecture.Common.Objects.KBObjectReference) null && string.IsNullOrEmpty(this.BasedOnSDTLevel))
         return this.SdtOrBcVariableName;
       BaseDesignerNode parent = (BaseDesignerNode) SDTHandlingHelper.GetParentSDTNode(this);
       if (parent is BaseGridNode)
         return ((BaseGridNode) parent).GetMainSDT();
       if (parent is AttributesNode)
         return (parent as AttributesNode).GetLevelSDT();
       throw new WebPanelDesignerException(string.Format((IFormatProvider) CultureInfo.CurrentCulture, Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, new object[2]
       {
         (object) this.InternalName,
         (object) StructureItem.GetTypeText(this.SdtOrBcObject, this.BasedOnSDTLevel)
       }));
     }

     /// <summary>
     /// A grid parent selects a different help page from every other placement.
     /// </summary>
     public override int GetHelpPageId()
     {
       if (this.Parent is BaseGridNode)
         return 20003;
       return 19925;
     }

     /// <summary>
     /// Starts from the base result and only lowers it. An SDT must contain the level. A
     /// transaction must be a business component and contain the level, and both errors can be
     /// reported together. Any other resolution, including a missing object, reports that the
     /// object does not exist. Unbound sections return the base result unchanged.
     /// </summary>
     protected override bool InternalValidateData(OutputMessages output)
     {
       bool flag = base.InternalValidateData(output);
       if (this.BasedOnSDT != (Jalnora.Architecture.Common.Objects.KBObjectReference) null)
       {
         SDT kbObject1 = this.SdtOrBcObject as SDT;
         if (kbObject1 != null)
         {
           if (SdtStructure.GetLevel(kbObject1, this.BasedOnSDTLevel) == null)
           {
             output.Add((BaseMessage) new OutputError(string.Format((IFormatProvider) CultureInfo.CurrentCulture, Messages.SDTUsedInVariableDoestNotContainItem, new object[2]
             {
               (object) kbObject1.QualifiedNameString,
               (object) this.BasedOnSDTLevel
             }), MessageLevel.Error, new IPosition[] { (IPosition) new FormDesignerPosition((BaseDesignerNode) this) }));
             flag = false;
           }
         }
         else
         {
           Transaction kbObject2 = this.SdtOrBcObject as Transaction;
           if (kbObject2 != null)
           {
             if (!kbObject2.IsBusinessComponent)
             {
               output.Add((BaseMessage) new OutputError(string.Format((IFormatProvider) CultureInfo.CurrentCulture, Messages.TransactionMustBeBusinessComponent, new object[1]
               {
                 (object) kbObject2.QualifiedNameString
               }), MessageLevel.Error, new IPosition[] { (IPosition) new FormDesignerPosition((BaseDesignerNode) this) }));
               flag = false;
             }
             if (TransactionStructure.GetLevel(kbObject2, this.BasedOnSDTLevel) == null)
             {
               output.Add((BaseMessage) new OutputError(string.Format((IFormatProvider) CultureInfo.CurrentCulture, Messages.SDTUsedInVariableDoestNotContainItem, new object[2]
               {
                 (object) kbObject2.QualifiedNameString,
                 (object) this.BasedOnSDTLevel
               }), MessageLevel.Error, new IPosition[] { (IPosition) new FormDesignerPosition((BaseDesignerNode) this) }));
               flag = false;
             }
           }
           else
           {
             output.Add((BaseMessage) new OutputError(string.Format((IFormatProvider) CultureInfo.CurrentCulture, Messages.SDTObjectDoesNotExist, new object[1]
             {
               (object) this.BasedOnSDT.GetName(this.Model)
             }), MessageLevel.Error, new IPosition[] { (IPosition) new FormDesignerPosition((BaseDesignerNode) this) }));
             flag = false;
           }
         }
       }
       return flag;
     }

     /// <summary>
     /// A null list adds nothing, and children are added in list order with their default
     /// visibility. Unbound sections pick the node type from fieldsType: attributes, structure
     /// items, or variables for any other value. Bound sections always add SDTVariableNode by field
     /// name, whatever fieldsType is.
     /// </summary>
     public void InferAttributesContentFromAttributes(
       List<AbstractAttribute> candidateAttributes,
       GridFieldsType fieldsType)
     {
       if (candidateAttributes == null)
         return;
       foreach (AbstractAttribute candidateAttribute in candidateAttributes)
       {
         if (this.BasedOnSDT == (Jalnora.Architecture.Common.Objects.KBObjectReference) null)
         {
           if (fieldsType == GridFieldsType.Attribute)
           {
             AttributeNode newChild = new AttributeNode((BaseDesignerNode) this, this.FormDesignerPart)
             {
               Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(candidateAttribute.BasedOn.ObjKey),
               Visible = candidateAttribute.VisibleDefault
             };
             this.AddNewChild((BaseDesignerNode) newChild);
           }
           else if (fieldsType == GridFieldsType.StructItem)
           {
             SDTVariableNode newChild = new SDTVariableNode((BaseDesignerNode) this, this.FormDesignerPart)
             {
               Field = candidateAttribute.Name,
               Visible = candidateAttribute.VisibleDefault
             };
             this.AddNewChild((BaseDesignerNode) newChild);
           }
           else
           {
             VariableNode newChild = new VariableNode((BaseDesignerNode) this, this.FormDesignerPart)
             {
               BasedOn = candidateAttribute.BasedOn,
               Visible = candidateAttribute.VisibleDefault
             };
             this.AddNewChild((BaseDesignerNode) newChild);
           }
         }
         else
         {
           SDTVariableNode newChild = new SDTVariableNode((BaseDesignerNode) this, this.FormDesignerPart)
           {
             Field = candidateAttribute.Name,
             Visible = candidateAttribute.VisibleDefault
           };
           this.AddNewChild((BaseDesignerNode) newChild);
         }
       }
     }
   }
 }

/*
 * VariableNode is a form-designer node for one panel variable. It keeps its settings in a property
 * bag and decides which properties are shown and what their defaults are, based on its parent (an
 * AttributesNode or a grid) and on what the variable is based on (an attribute or a domain). From
 * these settings it builds three outputs. GetLayout deep-copies the "FieldDefinitionTable"
 * template and fills or prunes its text, field and image parts, then trims columnsStyle to match.
 * InitializeGridVariable writes one assignment line for grid loading, and GetVariables declares
 * the variable typed from its domain or attribute.
 */
using System.Xml;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;

using Jalnora.Architecture.Common.Objects;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;

using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.Types;

using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
  /// <summary>
  /// The first argument of each ControlDef and of the VariableDef ("Variable", "DescriptiveImage",
  /// "LeftText", "RightText", "FieldContainer") is the id this class later passes to
  /// GetControlNameFromId and GetVariableNameFromId.
  /// </summary>
  [NodeDefinition("Variable", false, "Variable",
    InternalNameVisible = true, 
    InternalNameDescription = "Name",
    CaptionProperties = "InternalName", 
    ImageProperties = "ElementRelativePosition:Visible:Required")]
  [IconDef("NoSkipVar")]
  [IconDef("InvisibleVar")]
  [IconDef("Variable")]
  [VariableDef("Variable", VariableVisibilityType_Enum.Private, "{InternalName}", true)]
  [ControlDef("Variable", default(ControlType_Enum), 
    ControlVisibilityType_Enum.InVisible, 
    "Var_{InternalName}", 
    false)]
  [ControlDef("DescriptiveImage", default(ControlType_Enum), 
    ControlVisibilityType_Enum.InVisible, 
    "DescriptiveImage_{InternalName}", 
    false)]
  [ControlDef("LeftText", default(ControlType_Enum), 
    ControlVisibilityType_Enum.InVisible, 
    "LeftText_{InternalName}", 
    false)]
  [ControlDef("RightText", default(ControlType_Enum), 
    ControlVisibilityType_Enum.InVisible, 
    "RightText_{InternalName}", 
    false)]
  [ControlDef("FieldContainer", default(ControlType_Enum), 
    ControlVisibilityType_Enum.InVisible, 
    "FieldContainer_{InternalName}", 
    false)]
  public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, INoSkip, ISDLayoutGenerator, IGridVariableNode, IDescriptiveImageNode
  {
    #region Properties
        
    public override int GetHelpPageId()
    {
      return 19986;
    }
    
    public override string ImageName
    { 
      get
      {
        // The icon depends only on Visible and NoSkip; the other two flags are always passed as
        // false.
        return IconHelper.GetIconNameFromProperties(false, this.Visible, 
          this.NoSkip, false);
      } 
    }
    
    public override string InternalCaption
    {
      get
      {
        // Until the node has a name, the caption falls back to the base caption.
        if (string.IsNullOrEmpty(this.InternalName))
          return base.InternalCaption;
        return this.InternalName;
      }
    }
    
    public override string CandidateInternalName
    {
      get
      {
        // A name is suggested from the attribute only when no candidate name was set explicitly
        // and BasedOn refers to an attribute. For example, a variable based on attribute
        // CustomerName gets the candidate name CustomerName.
        if (this.IsCandidateInternalNameSet || (this.BasedOn == null || this.BasedOn.BasedOn != BasedOnType.Attribute))
          return base.CandidateInternalName;
        
        return KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey).Name;
      }
    }
    
    /// <summary>
    /// InitializeGridVariable and GetVariables read BasedOn.BasedOn without a null check, so they
    /// rely on this property being set.
    /// </summary>
    [NodePropertyDefinition(NotNull = true)]
    public BasedOnReference BasedOn
    {
      get { return base.GetPropertyValue<BasedOnReference>("BasedOn"); }
      set { this.SetPropertyValue("BasedOn", value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the variable value is loaded from the related attribute.
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
    [NodePropertyDefinition]
    [System.ComponentModel.DefaultValue(true)]
    public bool LoadFromAttribute
    {
      get { return base.GetPropertyValue<bool>("LoadFromAttribute"); }
      set { this.SetPropertyValue("LoadFromAttribute", value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the variable value is loaded from the grid data provider.
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
    [NodePropertyDefinition]
    [System.ComponentModel.DefaultValue(true)]
    public bool LoadFromDataProvider
    {
      get { return base.GetPropertyValue<bool>("LoadFromDataProvider"); }
      set { this.SetPropertyValue("LoadFromDataProvider", value); }
    }

    /// <summary>
    /// Gets or sets the node description.
    /// </summary>
    [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
    [NodePropertyDefinition]
    public string Description
    {
      get { return base.GetPropertyValue<string>("Description"); }
      set { this.SetPropertyValue("Description", value); }
    }

    /// <summary>
    /// Gets or sets the node descriptive image.
    /// </summary>
    [KBObjectReferenceSettings(typeof(Image))]
    [NodePropertyDefinition]
    public KBObjectReference DescriptiveImage
    {
      get { return base.GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
      set { this.SetPropertyValue("DescriptiveImage", value); }
    }
    
    /// <summary>
    /// The default comes from GetDefaultValue, which copies DescriptionsLayout from an enclosing
    /// AttributesNode.
    /// </summary>
    [Category("Form")]
    [BaseDesignerNodeDefaultValueResolver((string)null)]
    [NodePropertyDefinition]
    public DescriptionLayoutEnum DescriptionLayout
    {
      get { return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
      set { this.SetPropertyValue("DescriptionLayout", value); }
    }
    
    [NodePropertyDefinition]
    [System.ComponentModel.DefaultValue(true)]
    [Category("Form")]
    public bool Visible
    {
      get { return base.GetPropertyValue<bool>("Visible"); }
      set { this.SetPropertyValue("Visible", value); }
    }
    
    [NodePropertyDefinition]
    [System.ComponentModel.DefaultValue(false)]
    [Category("Form")]
    public bool NoSkip
    {
      get { return base.GetPropertyValue<bool>("NoSkip"); }
      set { this.SetPropertyValue("NoSkip", value); }
    }

    /// <summary>
    /// The default depends on the parent (AttributesNode or grid), so it is recomputed when the
    /// node is added or removed.
    /// </summary>
    [Category("Form")]
    [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
    [NodePropertyDefinition]
    public bool Readonly
    {
      get { return base.GetPropertyValue<bool>("Readonly"); }
      set { this.SetPropertyValue("Readonly", value); }
    }

    [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
    [NodePropertyDefinition]
    [Category("Form")]
    public bool Enabled
    {
      get { return base.GetPropertyValue<bool>("Enabled"); }
      set { this.SetPropertyValue("Enabled", value); }
    }

    /// <summary>
    /// Hidden when DescriptionLayout is InviteMessage, because then Description itself is used as
    /// the invite message (see GetInviteMessage).
    /// </summary>
    [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
    [NodePropertyDefinition]
    [System.ComponentModel.DefaultValue("")]
    [Category("Form")]
    public string InviteMessage
    {
      get { return base.GetPropertyValue<string>("InviteMessage"); }
      set { this.SetPropertyValue("InviteMessage", value); }
    }

    [Category("Form")]
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("OnParentChange")] 
    public string LeftText
    {
      get { return base.GetPropertyValue<string>("LeftText"); }
      set { this.SetPropertyValue("LeftText", value); }
    }

    [Category("Form")]
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("OnParentChange")] 
    public string RightText
    {
      get { return base.GetPropertyValue<string>("RightText"); }
      set { this.SetPropertyValue("RightText", value); }
    }

    [Category("Appearance")]
    [NodePropertyDefinition]
    [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
    public ClassType Class
    {
      get { return base.GetPropertyValue<ClassType>("Class"); }
      set { this.SetPropertyValue("Class", value); }
    }

    [NodePropertyDefinition]
    [System.ComponentModel.DefaultValue(InvisibleModeEnum.KeepSpace)]
    [Category("Appearance")]
    public InvisibleModeEnum InvisibleMode
    {
      get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
      set { this.SetPropertyValue("InvisibleMode", value); }
    }
    #endregion

    public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
    {
      // When there is no grid parent, both load options below are hidden.
      BaseGridNode grid = base.GetParent<BaseGridNode>();
      if (propertyName == "LoadFromAttribute")
      {
        BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
        // Because a grid either has a DataProvider or not, at most one of LoadFromAttribute and
        // LoadFromDataProvider is visible at a time.
        if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute)
            return false;
        
        return grid != null ? grid.DataProvider == null : false; 
      }
      else if (propertyName == "LoadFromDataProvider")
      {
        return grid != null ? grid.DataProvider != null : false;
      }
      else if (propertyName == "InviteMessage")
      {
        return this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
      }
      return true;
    }
    
    /// <summary>
    /// Gets the default value associated with a specified property.
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    /// <param name="properties">Other property values of the node.</param>
    /// <param name="value">Value of the default value associated with the property.</param>
    /// <returns>
    ///   <list type="bullet">
    ///       <item>
    ///           <term><see langword="true"/></term>
    ///           <description>if a default value was associated with the specified property and was successfully assigned to <paramref name="value"/>.</description>
    ///       </item>
    ///       <item>
    ///           <term><see langword="false"/></term>
    ///           <description>if a default value could not be assigned to <paramref name="value"/>, or if there is no default value associated with the specified property.</description>
    ///       </item>
    ///   </list>
    /// </returns>
    public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
    {
      // For DescriptionLayout and Class no branch returns early, so the final check reports true
      // only when the parent supplied a non-null value.
      value = null;
      if (propertyName == "Description")
      {
        BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
        // A variable with no BasedOn gets an empty description, and this still counts as a
        // default.
        if (basedOn == null)
        {
          value = "";
          return true;
        }
        if (basedOn.BasedOn == BasedOnType.Attribute)
        {
          // The cast assumes the key refers to an Attribute; its contextual title becomes the
          // description.
          Attribute attribute = (Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
          value = attribute.ContextualTitleProperty;
          return true;
        }
        if (basedOn.BasedOn == BasedOnType.Domain)
        {
          // The name is made singular, then a space is put between each lowercase letter and the
          // uppercase letter after it. For example, if ToSingular yields "CustomerName", the
          // result is "Customer Name".
          value = Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
          return true;
        }
        // Any other BasedOn type has no description default.
        return false;
      }
      else if (propertyName == "DescriptionLayout")
      {
        // The DescriptionLayout default looks up an AttributesNode through GetParent, whereas
        // Class, Enabled and Readonly below test only the direct Parent.
        AttributesNode node = base.GetParent<AttributesNode>();
        if (node != null)
          value = node.DescriptionsLayout;
      }
      else if (propertyName == "Class")
      {
        if (this.Parent is AttributesNode)
          value = ((AttributesNode)this.Parent).DefaultAttributeClass;
      }
      else if (propertyName == "Enabled")
      {
        // Outside an AttributesNode, Enabled always defaults to true.
        if (this.Parent is AttributesNode)
          value = ((AttributesNode)this.Parent).GetDefaultAttributeEnabledValue();
        else
          value = true;
        return true;
      }
      else if (propertyName == "Readonly")
      {
        // Outside an AttributesNode, Readonly defaults to true when the grandparent is a grid.
        // This reads Parent.Parent, so the node must have a parent.
        if (this.Parent is AttributesNode)
          value = ((AttributesNode)this.Parent).GetDefaultAttributeReadonlyValue();
        else
          value = this.Parent.Parent is BaseGridNode;
        return true;
      }

      // This also returns false for any property name not handled above.
      return (value != null);
    }
    
    /// <summary>
    /// Builds the layout of the variable field from the layout template.  
    /// </summary>
    /// <param name="s">Size of the layout.</param>
    /// <param name="layoutRoot">Root of the layout template.</param>
    /// <returns>Layout information as a string, it will be transformed in a new Xml node.</returns>
    public string GetLayout(LayoutSize s, XmlNode layoutRoot)
    {
      // The template must contain a table whose controlName is FieldDefinitionTable; otherwise an
      // SDPanelDesignerException is thrown.
      XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
      if (tableNode == null)
        throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
    
      // ImportNode into a fresh document makes a deep copy, so the edits below never change the
      // shared template.
      tableNode = new XmlDocument().ImportNode(tableNode, true);
      // The side-text and image steps remove columns from the copied table. UpdateColumnsProperty
      // then drops the matching columnsStyle entries using the same conditions, so it must run
      // after them.
      UpdateSideTextContent(tableNode, "LeftText", this.LeftText, this.GetControlNameFromId("LeftText"));
      UpdateSideTextContent(tableNode, "RightText", this.RightText, this.GetControlNameFromId("RightText"));
      UpdateFieldContent(tableNode);
      UpdateDescriptiveImage(tableNode);
      UpdateColumnsProperty(tableNode);
      // The table's controlName is renamed last, after the inner elements have been found by their
      // template names.
      SDLayoutHelper.SetProperty(tableNode, "controlName", this.GetControlNameFromId("FieldContainer"));
      
      return tableNode.OuterXml;
    }
    
    /// <remarks>
    /// columnsStyle="X;Y;Z;W", being:
    /// X Descriptive image column width, kept only if this node or a sibling has an image.
    /// Y Left side text column width, kept only if there is a left text.
    /// Z Field column width, always kept.
    /// W Right side text column width, kept only if there is a right text.
    /// </remarks>
    private void UpdateColumnsProperty(XmlNode tableNode)
    {
      // A missing columnsStyle leaves the table unchanged. When present, it needs at least four
      // ';'-separated entries, or indexing throws.
      if (tableNode.Attributes["columnsStyle"] == null)
        return;

      // Example: "10%;20%;50%;20%" with a left text, no right text and no images in the parent
      // becomes "20%;50%".
      string[] currentCols = tableNode.Attributes["columnsStyle"].Value.Split(';');
      
      List<string> newCols = new List<string>();
      if (this.AnySiblingContainsImage())
        newCols.Add(currentCols[0]);

      if (!string.IsNullOrEmpty(this.LeftText))
        newCols.Add(currentCols[1]);

      newCols.Add(currentCols[2]);

      if (!string.IsNullOrEmpty(this.RightText))
        newCols.Add(currentCols[3]);

      tableNode.Attributes["columnsStyle"].Value = string.Join(";", newCols.ToArray());
    }
    
    private void UpdateDescriptiveImage(XmlNode tableNode)
    {
      // The template image element is found by its controlName DescriptiveImage.
      XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

      // When an image is set, the template must provide the image element; it gets the image and
      // this node's DescriptiveImage control name.
      if (DescriptiveImage != null)
      {
        if (imageNode == null)
          throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

        SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
        SDLayoutHelper.SetProperty(imageNode, "controlName", this.GetControlNameFromId("DescriptiveImage"));
      }
      else if (imageNode != null)
      {
        // Without an image, the image element is removed. Its parent column is kept as an empty
        // column when any child of this node's parent has an image, so fields stay aligned;
        // otherwise the column goes as well.
        XmlNode columnsNode = imageNode.ParentNode;
        columnsNode.RemoveChild(imageNode);

        if (this.AnySiblingContainsImage())
          return;

        columnsNode.ParentNode.RemoveChild(columnsNode);
      }
    }
    
    private bool AnySiblingContainsImage()
    {
      // Parent.Children includes this node, so its own DescriptiveImage counts. Parent must be
      // non-null.
      return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
    }
    
    private void UpdateFieldContent(XmlNode tableNode)
    {
      // The properties are collected first and written to the data element only after it is found.
      Dictionary<string, object> props = new Dictionary<string, object>();
      
      // Control-info properties are added to the dictionary before the fixed properties below are
      // set.
      this.AddControlInfoToProperties(props);

      // The template placeholder "&Variable" is replaced with "&" plus this node's resolved
      // variable name.
      SDLayoutHelper.SetProperty(ref props, "attribute", "&" + this.GetVariableNameFromId("Variable"));
      SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
      SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
      SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);
      
      // Class is written only when set, so the template's own class, if any, stays otherwise.
      if (this.Class != null)
        SDLayoutHelper.SetProperty(ref props, "class", this.Class);
        
      SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
      SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
      SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
      SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

      // The template must hold a data element bound to "&Variable"; otherwise an exception is
      // thrown.
      XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
      if (dataNode == null)
        throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
      
      foreach (KeyValuePair<string, object> prop in props)
        SDLayoutHelper.SetProperty(dataNode, prop.Key, prop.Value);
    }

    private void AddControlInfoToProperties(Dictionary<string, object> props)
    {
      // The ControlInfoNode child is optional; without it, only the fixed properties are applied.
      ControlInfoNode child = this.GetChildByType<ControlInfoNode>();
      
      if (child != null)
        child.SetControlInfoProperties(props);
    }
    
    private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
    {
      // The textblock is found by its template id ("LeftText" or "RightText"), not by the final
      // control name.
      XmlNode textnode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
      
      // With content, the template must provide the textblock; it gets the caption and the final
      // control name.
      if (!string.IsNullOrEmpty(content))
      {
        if (textnode == null)
          throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTextblockWithControlNameExists, textblockControlName));

        SDLayoutHelper.SetProperty(textnode, "caption", content);
        SDLayoutHelper.SetProperty(textnode, "controlName", controlName);
      }
      else if (textnode != null)
      {
        // Without content, both the textblock and its parent column are removed, so the column is
        // expected to hold only this textblock.
        XmlNode colnode = textnode.ParentNode;
        colnode.RemoveChild(textnode);
        colnode.ParentNode.RemoveChild(colnode);
      }
    }

    public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
    {
      StringBuilder sb = new StringBuilder();

      // For the default grid type, an attribute-based variable with LoadFromAttribute set is
      // assigned from the attribute. For example, variable Price based on attribute ProductPrice
      // gives "&Price = ProductPrice".
      if (GridType == default(GridType_Enum))
      {
        if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
        {
          KBObjectReference reference = new KBObjectReference(this.BasedOn.ObjKey);
          sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), reference.GetName(this.FormDesignerPart.Model)));
        }
      }
      else if (GridType == GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
      {
        // For a data-provider grid, {0} appears twice, so the SDT item field must have the same
        // name as the variable. For example, with item variable Item this gives "&Price =
        // &Item.Price".
        sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
      }
      // Returns an empty string when no case applies, for example when the load flag is off.
      return sb.ToString();
    }

    public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
    {
      // A domain-based variable is typed from the domain; every other BasedOn type is typed from
      // an attribute. The as-casts yield null when the object is not of that type.
      Variable v = new Variable(varPart);
      if (this.BasedOn.BasedOn == BasedOnType.Domain)
        v.DomainBasedOn = (KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain);
      else
        v.AttributeBasedOn = (KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute);
      // The id "Variable" matches the VariableDef on the class.
      yield return new FormVariable(v, "Variable");
    }
    
    /// <summary>
    /// Exposes the base InternalName through the IGridVariableNode interface.
    /// </summary>
    string IGridVariableNode.InternalName
    {
      get { return this.InternalName; }
    }

    private string GetInviteMessage()
    {
      // Example: with DescriptionLayout InviteMessage and Description "Customer Name", the invite
      // message is "Customer Name"; with any other layout, InviteMessage is used.
      return this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage ? this.InviteMessage : this.Description;
    }

    private LabelPositionEnum GetLabelPosition()
    {
      // Both InviteMessage and None map to no label, since in the InviteMessage case the
      // description is shown as the invite message instead.
      switch (this.DescriptionLayout)
      {
        case DescriptionLayoutEnum.Left:
          return LabelPositionEnum.Left;
        case DescriptionLayoutEnum.InviteMessage:
        case DescriptionLayoutEnum.None:
          return LabelPositionEnum.None;
        case DescriptionLayoutEnum.Bottom:
          return LabelPositionEnum.Bottom;
        case DescriptionLayoutEnum.Right:
          return LabelPositionEnum.Right;
        case DescriptionLayoutEnum.Top:
          return LabelPositionEnum.Top;
        case DescriptionLayoutEnum.PlatformDefault:
          return LabelPositionEnum.PlatformDefault;
        default:
          // Any layout value not listed above throws an exception naming the layout and the node.
          throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
      }
    }
  }
}

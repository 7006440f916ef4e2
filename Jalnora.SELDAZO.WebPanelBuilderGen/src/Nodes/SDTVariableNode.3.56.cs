/*
 * Builds web form and abstract web form markup for a designer node bound to one field of a
 * structured data type, and lists the form variables that the node needs. Each output path first
 * checks whether the node's parent is a GridColumnsNode. That choice decides whether grid column
 * properties or attributes-section properties are collected into a fresh dictionary.
 * Output-specific appenders then add or overwrite entries, and the dictionary is passed to WebForm
 * or WebLayoutHelper together with the variable name from GetVariableSDT. Themes and the bound SDT
 * item are resolved through the instance model with GetSDTFromReference.
 */
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Collections;
using Jalnora.Common.Classes;
using Jalnora.Common.Helpers.IO;
using Jalnora.Common.Helpers.Types;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.Genexus.Common.Parts.SDT.Layout;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  // Each ControlDef and VariableDef entry gives a name template. The Label template
  // TextBlock_var_{InternalName} matches the name that GenerateWebDescription builds from
  // InternalName, and the LeftText and RightText templates match the names used in GetWebForm.
  [ControlDef("ContextHelpImage", ControlType_Enum.Table, ControlVisibilityType_Enum.IfPropertyEnabledOrHaveEvents, "{InternalName}_var_ContextHelpImage", true)]
  [ControlDef("RightText", ControlType_Enum.Table, ControlVisibilityType_Enum.IfPropertyEnabledOrHaveEvents, "{InternalName}_var_RightText", true)]
  [ControlDef("LeftText", ControlType_Enum.Table, ControlVisibilityType_Enum.IfPropertyEnabledOrHaveEvents, "{InternalName}_var_LeftText", true)]
  [ControlDef("RequiredTextBlock", ControlType_Enum.Table, ControlVisibilityType_Enum.IfPropertyEnabledOrHaveEvents, "TextBlock_var_Required_{InternalName}", true)]
  [VariableDef("GridKeySDT", VariableVisibilityType_Enum.DoNotDefine, "GridKey_{InternalName}", true)]
  [ControlDef("TableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.IfPropertyEnabledOrHaveEvents, "Table_Container_{InternalName}", true)]
  [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
  [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.DoNotDefine, "IsVisibleSDTVar_{InternalName}", true)]
  [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Table, ControlVisibilityType_Enum.IfPropertyEnabledOrHaveEvents, "RunTimeSelector_TextBlock_{InternalName}", true)]
  [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.DoNotDefine, "S_{InternalName}", true)]
  [ControlDef("Label", ControlType_Enum.Table, ControlVisibilityType_Enum.IfPropertyEnabledOrHaveEvents, "TextBlock_var_{InternalName}", true)]
  [ControlDef("Variable", ControlType_Enum.Table, ControlVisibilityType_Enum.IfPropertyEnabledOrHaveEvents, "SDTVar_{InternalName}", true)]
  [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.DoNotDefine, "SelectionSummary_{InternalName}", true)]
  public partial class SDTVariableNode : BaseDesignerNode, INoSkip,
    IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
  {
    // Checks the field's DB type before the control kind, so a date field shown as a checkbox
    // still gets dateTheme. Checkbox and radio button share checkBoxTheme. Special cases return a
    // ClassType, but the fallback returns the defaultTheme string itself, which is why the return
    // type is object.
    internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
    {
      // This is a direct cast, so a property value of another type raises InvalidCastException
      // here.
      SDTItem sdtItem = (SDTItem)this.GetSDTFromReference(SDT).GetPropertyValue(FieldSpecifier);
      if (sdtItem.DBType == eDBType.DATE)
        return new ClassType(model, dateTheme);
      if (sdtItem.DBType == eDBType.DATETIME)
        return new ClassType(model, dateTimeTheme);
      if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.CheckBox))
        return new ClassType(model, checkBoxTheme);
      if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.RadioButton))
        return new ClassType(model, checkBoxTheme);
      return defaultTheme;
    }

    // The checks run in priority order: an abstract web form root, then a FiltersNode ancestor,
    // then an AttributesNode under a grid or multiple selection node, and finally the transaction
    // description class. In the last three cases the suffix _Block is appended when
    // DescriptionLayout is "Top". For example, a node inside a filter with Top layout gets
    // TextBlock_FilterDesc_Block.
    private ClassType GetDefaultDescriptionThemeValue()
    {
      if ((this.Instance.Root as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebForm)
        return new ClassType((KBModel) this.Instance.Model, "Label");
      if (this.IsInsideParentType<FiltersNode>())
        return new ClassType((KBModel) this.Instance.Model, "TextBlock_FilterDesc{0}".Format((object) (this.DescriptionLayout == "Top" ? "_Block" : "")));
      AttributesNode parent = this.GetParent<AttributesNode>();
      if (parent != null && (parent.Parent is BaseGridNode || parent.Parent is MultipleSelectionNode))
        return new ClassType((KBModel) this.Instance.Model, "TextBlock_BoxTitle{0}".Format((object) (this.DescriptionLayout == "Top" ? "_Block" : "")));
      return new ClassType((KBModel) this.Instance.Model, "TextBlock_TrnAttDesc{0}".Format((object) (this.DescriptionLayout == "Top" ? "_Block" : "")));
    }

    public string GenerateWebDescription
    {
        get
        {
            // Emits the label text block, followed by the required marker only when the node is
            // both editable and required. A null theme becomes an empty class string.
            return WebForm.TextBlock("TextBlock_var_{0}".Format(this.InternalName), (object) this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty, this.Description)
                + (!this.Readonly && this.Required ? WebForm.TextBlock("TextBlock_var_Required_{0}".Format(this.InternalName), (object) this.RequiredSymbolTheme != null ? this.RequiredSymbolTheme.ToString() : string.Empty, this.RequiredSymbol) : string.Empty);
        }
    }

    // Inside grid columns this returns a single grid variable. Its caption is Description plus "
    // *" when editable and required, so "Amount" becomes "Amount *". Elsewhere it returns the
    // optional left text, the variable and the optional right text, each on its own line.
    public string GetWebForm(WebFormPart webFormPart)
    {
      if (this.GetParent() is GridColumnsNode)
      {
        Dictionary<string, object> properties;
        string theme;
        this.GetPropertiesForGridVariable(out properties, out theme);
        // Runs after the base properties are collected, so that its indexer assignments replace
        // any earlier values under the same keys.
        this.AppendWebFormSpecificProperties(properties);

        return WebForm.GridVariable(this.GetVariableSDT(), theme, "{0}{1}".Format((object) this.Description, (object) (!this.Readonly && this.Required ? " *" : "")), new bool?(this.Visible), (ControlInfo) null, properties);
      }
      StringBuilder stringBuilder = new StringBuilder();
      Dictionary<string, object> properties2;
      string theme2;
      this.GetPropertiesForAttributesSectionVariable(out properties2, out theme2);
      this.AppendWebFormSpecificProperties(properties2);
      // The left and right text blocks are emitted only when their text is non-empty. Their names
      // match the LeftText and RightText control templates.
      if (!String.IsNullOrEmpty(LeftText))
        stringBuilder.AppendLine(WebForm.TextBlock("{0}_var_LeftText".Format(this.InternalName), (object) this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty, this.LeftText));

      stringBuilder.AppendLine(WebForm.Variable(this.GetVariableSDT(), theme2, (ControlInfo) null, properties2));

      if (!String.IsNullOrEmpty(RightText))
        stringBuilder.AppendLine(WebForm.TextBlock("{0}_var_RightText".Format(this.InternalName), (object) this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty, this.RightText));
      return stringBuilder.ToString();
    }

    // The invite message and the line limit are applied only to editable variables. A
    // MaxNumbersOfLines of zero or less adds nothing. Quotes in the invite message and tooltip are
    // escaped through ParseQuotesInText.
    private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
    {
        if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
            properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
        if (!Readonly && MaxNumbersOfLines > 0)
            properties["MaxTextNumberLines"] = MaxNumbersOfLines;
        // This uses Add rather than the indexer, so an existing "title" entry, for example one
        // supplied by ControlInfo properties, raises ArgumentException.
        if (!string.IsNullOrEmpty(Tooltip))
            properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
    }

    // Collects the non-grid property set. Width and height go in only when AutoResize is off and
    // the value is non-empty. Format is turned into its string form through the enum's
    // TypeDescriptor converter.
    private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
    {
        ControlInfoNode controlInfoNode;
        properties = new Dictionary<string, object>();
        properties.Add("ReadOnly", (object) this.Readonly);
        properties.Add("AutoResize", (object) this.AutoResize);
        properties.Add("FieldSpecifier", (object) this.FieldSpecifier);
        properties.Add("ControlName", (object) this.GetChild("Variable"));
        if (!this.AutoResize)
        {
          if (!String.IsNullOrEmpty(this.Width))
            properties.Add("GxWidth", (object) this.Width);
          if (!String.IsNullOrEmpty(this.Height))
            properties.Add("GxHeight", (object) this.Height);
        }
        properties.Add("GxFormat", (object) TypeDescriptor.GetConverter(typeof(SDTVariableNode.Format_Enum)).ConvertToString((object) this.Format));
        // The ControlInfo properties are merged last, into the same dictionary that is already
        // filled.
        if ((controlInfoNode = this.GetProperty("ControlInfo") as ControlInfoNode) != null)
            controlInfoNode.GetControlInfoProperties(properties);

        themeStr = (object) this.Theme != null ? this.Theme.ToString() : string.Empty;
    }

    // This is the grid counterpart. It uses the Col-prefixed keys ColReadOnly, ColAutoResize and
    // ColWidth, while Height keeps its plain key. FieldSpecifier comes from GetFieldSpecifier()
    // rather than the property, and it adds ReturnOnClick, which the attributes-section set lacks.
    private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
    {
      ControlInfoNode controlInfoNode;
      properties = new Dictionary<string, object>();
      properties.Add("ColReadOnly", (object) this.Readonly);
      properties.Add("ColAutoResize", (object) this.AutoResize);
      properties.Add("FieldSpecifier", (object) this.GetFieldSpecifier());
      properties.Add("ControlName", (object) this.GetChild("Variable"));
      if (!this.AutoResize)
      {
        if (!String.IsNullOrEmpty(this.Width))
          properties.Add("ColWidth", (object) this.Width);
        if (!String.IsNullOrEmpty(this.Height))
          properties.Add("Height", (object) this.Height);
      }
      // The theme is read before ReturnOnClick and the ControlInfo properties are added. Those
      // later steps only touch the dictionary, so they cannot change it.
      themeStr = (object) this.Theme != null ? this.Theme.ToString() : string.Empty;
      properties.Add("ReturnOnClick", (object) this.ReturnOnClick);
      if ((controlInfoNode = this.GetProperty("ControlInfo") as ControlInfoNode) != null)
            controlInfoNode.GetControlInfoProperties(properties);
    }

    // Uses the same parent test as GetWebForm to choose between grid and attributes-section
    // output.
    public string GetAbstractWebForm(WebFormPart webFormPart)
    {
      if (this.GetParent() is GridColumnsNode)
        return this.GetAbstractWebFormForGrid();
      return this.GetAbstractWebFormForAttributesSection();
    }

    private string GetAbstractWebFormForAttributesSection()
    {
      Dictionary<string, object> properties;
      string theme;

      this.GetPropertiesForAttributesSectionVariable(out properties, out theme);
      this.AppendAbstractSpecificProperties(properties);
      // A required variable gets an extra class, so a theme of "Attribute" becomes "Attribute
      // Attribute_Required".
      string themeClass = this.Required ? theme + " Attribute_Required" : theme;
      string description = this.Description;
      return WebLayoutHelper.Variable(this.GetVariableSDT(), themeClass, description, (ControlInfo) null, properties);
    }

    // The abstract form uses the key inviteMessage with unescaped text, where the web form uses
    // invitemsg with escaped text. labelPosition is set to "None" when there is no description or
    // when WebFormHelper reports that a separate description is generated.
    private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
    {
        if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
            properties["inviteMessage"] = InviteMessage;
        if (!Readonly && MaxNumbersOfLines > 0)
            properties["MaxTextNumberLines"] = MaxNumbersOfLines;
        if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
            properties["labelPosition"] = "None";
        if (!string.IsNullOrEmpty(Tooltip))
            properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
        if (!string.IsNullOrEmpty(AlternateText))
            properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
    }

    private string GetAbstractWebFormForGrid()
    {
      Dictionary<string, object> properties;
      string theme;
      this.GetPropertiesForGridVariable(out properties, out theme);
      // The leading space keeps the responsive classes separate from any text that precedes
      // ColumnClass when it is combined.
      properties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
      properties["ColVisible"] = Visible;
      // Unlike the web form grid path, this path adds no MaxTextNumberLines entry. It does add alt
      // text from AlternateText.
      if (!String.IsNullOrEmpty(InviteMessage) && !Readonly)
        properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
      if (!String.IsNullOrEmpty(Tooltip))
        properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
      if (!String.IsNullOrEmpty(AlternateText))
        properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
      return WebLayoutHelper.SimpleGridVariable(this.GetVariableSDT(), theme, "{0}{1}".Format((object) this.Description, (object) (!this.Readonly && this.Required ? " *" : "")), (ControlInfo) null, properties);
    }

    // Assigns to the variable the SDT item that FieldSpecifier resolves to in the referenced SDT.
    // It uses the same cast as GetDefaultThemeForItem.
    public void DefineVariableBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
    {
      SDTItem sdtItem = (SDTItem) this.GetSDTFromReference(this.SDT).GetPropertyValue(this.FieldSpecifier);
      var.BasedOnSDTItem = sdtItem;
    }

    // This is an iterator, so nothing runs until enumeration starts, including the check for the
    // is-visible variable. It yields between one and three variables. The main SDT variable always
    // comes first. The selection variable follows when ReturnOnClick or multi-row selection is on,
    // and the is-visible variable follows when the grid needs it.
    public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
    {
      bool needsIsVisibleVariable = this.NeedsIsVisibleVariable();

      yield return new FormVariable(this.VariableSDT, this.GetVariableSDT(), true, this.SDT);

      if (this.ReturnOnClick || this.SupportsMultiRowSelection)
        yield return new FormVariable(this.SelectedVariable);

      if (needsIsVisibleVariable)
        yield return new FormVariable(this.IsVisibleSDTVariable);
    }

    // Applies only when the nearest GridNode ancestor has runtime column selection, and in that
    // case the grid's own flag decides. Without such an ancestor the result is false.
    private bool NeedsIsVisibleVariable()
    {
      GridNode nextParent = this.GetParent<GridNode>();
      if (nextParent != null && nextParent.RuntimeColumnSelection)
        return nextParent.NeedsIsVisibleVariable;
      return false;
    }

    // Returns the enclosing grid only when that grid lists this node among its GridSDTVariables. A
    // node nested in a grid without being registered there gets null.
    public BaseGridNode GetBaseGridNodeIfInsideGrid()
    {
      BaseGridNode parent = this.GetParent<BaseGridNode>();
      if (parent != null && parent.GridSDTVariables.Contains((IGridSDTVariableNode) this))
        return parent;
      return (BaseGridNode) null;
    }

    // A null reference, an object that does not resolve, or an object that is not an SDT all give
    // null. The is test alone already excludes null.
    public SDT GetSDTFromReference(KBObjectReference objref)
    {
      if (objref != null)
      {
        KBObject kbObject = objref.GetKBObject((KBModel) this.Instance.Model);
        if (kbObject != null && kbObject is SDT)
          return (SDT) kbObject;
      }
      return (SDT) null;
    }

    // Finds the "Variable" child and delegates to the overload that takes that child to produce
    // the name. A missing child raises WebPanelDesignerException, and its message names Field
    // rather than InternalName.
    public string GetVariableSDT()
    {
      BaseDesignerNode child = (BaseDesignerNode) this.GetChild("Variable");
      if (child == null)
        throw new WebPanelDesignerException("Node {0} does not exist".Format((object) Field));
      return this.GetVariableSDT(child);
    }
  }
}

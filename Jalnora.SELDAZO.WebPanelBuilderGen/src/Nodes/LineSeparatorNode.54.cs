/*
 * Defines the designer node for a labelled line separator in a web panel form. When the node has
 * children, the separator can be collapsed. Each property is kept in the base node's property bag
 * under its own name. GetDefaultValue builds each Open/Close theme class from its base class and
 * turns InternalName into a readable Label. IsVisibleProperty shows or hides properties depending
 * on whether the root form uses the Default generator and whether the node has children.
 * GetWebForm, GetAbstractWebForm and AppendUserControlLoadCode turn the node into form markup,
 * responsive attributes and load code, and InternalValidateData requires children under the
 * Default generator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Factories;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects.Remote;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.CustomTypes;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  /// <summary>
  /// The two control ids declared here, LineSeparatorContent and LineSeparatorHeader, are the ids
  /// that GetWebForm, GetAbstractWebForm and AppendUserControlLoadCode pass to
  /// GetControlNameFromId. The visible name pattern of each one embeds the node's InternalName.
  /// </summary>
  [NodeDefinition("LineSeparator", false, "LanviRa.Resources.Icons, LineSeparator", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "Label")]
  [ControlDef("LineSeparatorContent", ControlType_Enum.Panel, ControlVisibilityType_Enum.NonVisible, "LineSeparatorContent_{InternalName}", false)]
  [ControlDef("LineSeparatorHeader", ControlType_Enum.Panel, ControlVisibilityType_Enum.NonVisible, "LineSeparatorHeader_{InternalName}", false)]
  public class LineSeparatorNode : BaseDesignerNode, IWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetCommands, IAbstractWebFormGenerator, IGetRowsCells
  {
    #region "Node Properties..."


    /// <summary>
    /// The default comes from the "Label" case of GetDefaultValue, which splits InternalName at its
    /// camel-case joins. InternalCaption shows this value unless it is null or empty.
    /// </summary>
    [NodePropertyDefinition]
    [Description("Title")]
    [BaseDesignerNodeDefaultValueResolver("InternalName")]
    public string Label
    {
      get { return GetPropertyValue<string>("Label"); }
      set { SetPropertyValue("Label", value); }
    }

    /// <summary>
    /// GetWebForm writes this text as the header's title attribute. IsVisibleProperty shows it only
    /// when the root form does not use the Default generator.
    /// </summary>
    [NodePropertyDefinition]
    [DefaultValue("Maximize/Minimize")]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    public string Tooltip
    {
      get { return GetPropertyValue<string>("Tooltip"); }
      set { SetPropertyValue("Tooltip", value); }
    }

    /// <summary>
    /// In GetWebForm this chooses between the closed and open class sets, and
    /// AppendUserControlLoadCode writes it into the load code. It is shown only while the node has
    /// children.
    /// </summary>
    [NodePropertyDefinition]
    [DefaultValue(false)]
    [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
    public Boolean StartCollapsed
    {
      get { return GetPropertyValue<Boolean>("StartCollapsed"); }
      set { SetPropertyValue("StartCollapsed", value); }
    }

    /// <summary>
    /// Shown only under the Default generator. The default comes from WebFormHelper in
    /// GetDefaultValue, and GetAbstractWebForm passes the value on when it writes the responsive
    /// attributes.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
    public ResponsiveSizes ResponsiveSizes
    {
      get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
      set { SetPropertyValue("ResponsiveSizes", value); }
    }

    /// <summary>
    /// This is the base class for the label text block. It is used as is when the node has no
    /// children, and the LabelOpenTheme and LabelCloseTheme defaults are built from it.
    /// </summary>
    [Category("Theme")]
    [NodePropertyDefinition]
    [Description("Label Class")]
    [BaseDesignerNodeVisibleResolver("")]
    [BaseClassType(BaseClassTypesEnum.TextBlock)]
    [DefaultValue("TextBlock_LineSeparator")]
    public ClassType LabelTheme
    {
      get { return (ClassType)GetClassType(this, "LabelTheme"); }
      set { SetPropertyValue("LabelTheme", value); }
    }

    /// <summary>
    /// Read-only with no setter, so its value comes from GetDefaultValue: the text of LabelTheme
    /// with "Close" appended.
    /// </summary>
    [Category("Theme")]
    [NodePropertyDefinition]
    [Description("Label Closed Class")]
    [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
    [BaseDesignerNodeVisibleResolver("")]
    [ReadOnly(true)]
    public ClassType LabelCloseTheme
    {
      get { return (ClassType)GetClassType(this, "LabelCloseTheme"); }
    }

    /// <summary>
    /// Defaults to the text of LabelTheme with "Open" appended. If LabelTheme renders as
    /// TextBlock_LineSeparator, this becomes TextBlock_LineSeparatorOpen.
    /// </summary>
    [Category("Theme")]
    [NodePropertyDefinition]
    [Description("Label Opoen Class")]
    [BaseDesignerNodeDefaultValueResolver("LabelTheme")]
    [BaseDesignerNodeVisibleResolver("")]
    [ReadOnly(true)]
    public ClassType LabelOpenTheme
    {
      get { return (ClassType)GetClassType(this, "LabelOpenTheme"); }
      set { SetPropertyValue("LabelOpenTheme", value); }
    }

    /// <summary>
    /// Used for the single wrapping section when the node has no children. Otherwise it only serves
    /// as the base for SectionOpenTheme and SectionCloseTheme, which style the clickable header.
    /// </summary>
    [Category("Theme")]
    [NodePropertyDefinition]
    [Description("Section Class")]
    [BaseDesignerNodeVisibleResolver("")]
    [BaseClassType(BaseClassTypesEnum.Section)]
    [DefaultValue("Section_LineSeparator")]
    public ClassType SectionTheme
    {
      get { return (ClassType)GetClassType(this, "SectionTheme"); }
      set { SetPropertyValue("SectionTheme", value); }
    }

    /// <summary>
    /// Class of the header section while it is expanded: the text of SectionTheme with "Open"
    /// appended.
    /// </summary>
    [Category("Theme")]
    [NodePropertyDefinition]
    [Description("Section Open Class")]
    [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
    [BaseDesignerNodeVisibleResolver("")]
    [ReadOnly(true)]
    public ClassType SectionOpenTheme
    {
      get { return (ClassType)GetClassType(this, "SectionOpenTheme"); }
      set { SetPropertyValue("SectionOpenTheme", value); }
    }

    /// <summary>
    /// Class of the header section while it is collapsed: the text of SectionTheme with "Close"
    /// appended.
    /// </summary>
    [Category("Theme")]
    [NodePropertyDefinition]
    [Description("Section Closed Class")]
    [BaseDesignerNodeDefaultValueResolver("SectionTheme")]
    [BaseDesignerNodeVisibleResolver("")]
    [ReadOnly(true)]
    public ClassType SectionCloseTheme
    {
      get { return (ClassType)GetClassType(this, "SectionCloseTheme"); }
      set { SetPropertyValue("SectionCloseTheme", value); }
    }

    /// <summary>
    /// This is the base class for the content section that holds the children. The content section
    /// itself always gets the Open or Close variant.
    /// </summary>
    [Category("Theme")]
    [NodePropertyDefinition]
    [Description("Section Content Class")]
    [BaseDesignerNodeVisibleResolver("")]
    [BaseClassType(BaseClassTypesEnum.Section)]
    [DefaultValue("Section_LineSeparatorContent")]
    public ClassType SectionContentTheme
    {
      get { return (ClassType)GetClassType(this, "SectionContentTheme"); }
      set { SetPropertyValue("SectionContentTheme", value); }
    }

    /// <summary>
    /// Class of the content section when it starts expanded; also passed to the click handler.
    /// </summary>
    [Category("Theme")]
    [NodePropertyDefinition]
    [Description("Section Content Open Class")]
    [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
    [BaseDesignerNodeVisibleResolver("")]
    [ReadOnly(true)]
    public ClassType SectionContentOpenTheme
    {
      get { return (ClassType)GetClassType(this, "SectionContentOpenTheme"); }
      set { SetPropertyValue("SectionContentOpenTheme", value); }
    }

    /// <summary>
    /// Class of the content section when it starts collapsed; also passed to the click handler.
    /// </summary>
    [Category("Theme")]
    [NodePropertyDefinition]
    [Description("Section Content Closed Class")]
    [BaseDesignerNodeDefaultValueResolver("SectionContentTheme")]
    [BaseDesignerNodeVisibleResolver("")]
    [ReadOnly(true)]
    public ClassType SectionContentCloseTheme
    {
      get { return (ClassType)GetClassType(this, "SectionContentCloseTheme"); }
      set { SetPropertyValue("SectionContentCloseTheme", value); }
    }

    #endregion

    #region Overrides Methods...

    /// <summary>
    /// Any property name not listed here throws WebPanelDesignerException, so every new property
    /// with a visible resolver needs a case in this switch.
    /// </summary>
    public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
    {
      // isSO is true when the root form uses the Default generator. The root element must be a
      // WebFormNode; with any other root type the cast yields null and reading WebFormGenerator
      // throws.
      bool isSO = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default;

      switch (propertyName)
      {
        case "Tooltip":
        case "SectionTheme":
        case "LabelTheme":
        case "SectionContentTheme":
          return !isSO;

        // The open and closed variants matter only when there is content to collapse, so they need
        // children and a non-Default generator.
        case "SectionOpenTheme":
        case "SectionContentOpenTheme":
        case "LabelOpenTheme":
        case "LabelCloseTheme":
        case "SectionCloseTheme":
        case "SectionContentCloseTheme":
          return Children.Count > 0 && !isSO;

        // ResponsiveSizes is the only property shown exclusively under the Default generator.
        case "ResponsiveSizes":
          return isSO;

        case "StartCollapsed":
          return Children.Count > 0;

        default:
          throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
      }
    }

    /// <summary>
    /// Fills value for the named property from the other values in the given bag and returns
    /// whether a value was produced. Unknown names throw, so a new default resolver needs a case
    /// here.
    /// </summary>
    public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
    {
      switch (propertyName)
      {
        case "ResponsiveSizes":
          // Of all the cases, only this one can leave value null and so make the method return
          // false. The others always build a new string or ClassType.
          value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
          break;
        case "Label":
          // Inserts a space wherever a lowercase letter is followed by an uppercase one.
          // "CustomerInfo" becomes "Customer Info", while "URLField" stays unchanged because no
          // lowercase letter comes before an uppercase one. A null InternalName makes
          // Regex.Replace throw.
          value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
          break;
        case "LabelOpenTheme":
          // String.Format renders a null ClassType as empty, so a missing LabelTheme gives the
          // class name "Open" alone. The same holds for every Open and Close case below.
          value = new ClassType(this.FormDesignerPart.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("LabelTheme")));
          break;
        case "LabelCloseTheme":
          value = new ClassType(this.FormDesignerPart.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("LabelTheme")));
          break;
        case "SectionOpenTheme":
          value = new ClassType(this.FormDesignerPart.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionTheme")));
          break;
        case "SectionCloseTheme":
          value = new ClassType(this.FormDesignerPart.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionTheme")));
          break;
        case "SectionContentOpenTheme":
          value = new ClassType(this.FormDesignerPart.Model, String.Format("{0}Open", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
          break;
        case "SectionContentCloseTheme":
          value = new ClassType(this.FormDesignerPart.Model, String.Format("{0}Close", properties.GetPropertyValue<ClassType>("SectionContentTheme")));
          break;
        default:
          throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
      }
      return value != null;
    }

    /// <summary>
    /// Row and cell layout is taken entirely from WebFormHelper for this node.
    /// </summary>
    public string[][] GetRowsCells()
    {
      return WebFormHelper.GetRowsCells(this);
    }

    /// <summary>
    /// Under the Default generator, a separator with no children is reported as an error that names
    /// InternalName and Label, and validation fails. Under any other generator, an empty separator
    /// is accepted.
    /// </summary>
    protected override bool InternalValidateData(OutputMessages output)
    {
      if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default && Children.Count == 0)
      {
        output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LineSeparatorMustContainChildren, this.InternalName, this.Label), MessageLevel.Error, new FormDesignerPosition(this)));
        return false;
      }

      return true;
    }

    /// <summary>
    /// The allowed child types depend on the ancestors. Inside a FiltersNode, only four
    /// filter-style types are allowed. Inside an AttributesNode, field-level types come first,
    /// followed by the general list. SDTVariableNode is added only inside an SDT. The four
    /// container types at the end are yielded in every case, and LineSeparatorNode is one of them,
    /// so separators can nest.
    /// </summary>
    protected override IEnumerable<Type> GetSupportChildsTypes()
    {
      if (IsInsideParentType<FiltersNode>())
      {
        yield return typeof(VariableNode);
        yield return typeof(ActionNode);
        yield return typeof(ComboNode);
        yield return typeof(TextBlockNode);
      }
      else
      {
        if (IsInsideParentType<AttributesNode>())
        {
          yield return typeof(VariableNode);
          yield return typeof(AttributeNode);
          yield return typeof(ActionNode);
          yield return typeof(ComboNode);
          yield return typeof(TextBlockNode);
        }
        yield return typeof(ActionsNode);
        yield return typeof(AttributesNode);
        yield return typeof(WebComponentNode);
        yield return typeof(EmbeddedPageNode);
        yield return typeof(ImageNode);
        yield return typeof(TextBlockNode);
        yield return typeof(GridNode);
        yield return typeof(LayoutGridNode);
        yield return typeof(LayoutContentNode);
        yield return typeof(FreeStyleGridNode);
        yield return typeof(MultipleSelectionNode);
        yield return typeof(UserRegionNode);
        yield return typeof(QueryViewerNode);
        yield return typeof(WizardMainNode);
        if (CommonHelpers.IsInsideSDT(this))
          yield return typeof(SDTVariableNode);
      }

      yield return typeof(GroupNode);
      yield return typeof(ColumnsNode);
      yield return typeof(TabsNode);
      yield return typeof(LineSeparatorNode);
    }

    public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
    {
      // Inside an AttributesNode or a FiltersNode, no commands are offered, because the yield
      // break ends the sequence before any of them.
      if (IsInsideParentType<AttributesNode>() || IsInsideParentType<FiltersNode>())
        yield break;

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
    /// Falls back to the base caption only when Label is null or empty, so a cleared Label still
    /// leaves a visible caption in the tree.
    /// </summary>
    public override string InternalCaption
    {
      get
      {
        if (string.IsNullOrEmpty(Label))
          return base.InternalCaption;
        else
          return Label;
      }
    }

    /// <summary>
    /// Registers the content control's name in the root's NonDeletableTables, then writes the
    /// responsive attributes for that control from ResponsiveSizes. The builder is passed by ref so
    /// the helper can append to it.
    /// </summary>
    public string GetAbstractWebForm(WebFormPart webFormPart)
    {
      string controlName;
      StringBuilder sb;

      WebFormNode rootElement = FormDesignerPart.RootElement as WebFormNode;

      controlName = GetControlNameFromId("LineSeparatorContent");
      rootElement.NonDeletableTables.Add(controlName);

      sb = new StringBuilder();
      WebFormHelper.GenerateResponsiveAttributesInFormSection((object)controlName, (object)ResponsiveSizes, (object)this, ref sb, webFormPart);

      return sb.ToString();

    }

    /// <summary>
    /// A node with no children becomes one plain section that holds its label, with no header,
    /// toggle or content. A node with children becomes a header section and a content section. The
    /// header is closed before the content starts, and the content section stays open until the
    /// children are written.
    /// </summary>
    public string GetWebForm(WebFormPart webFormPart)
    {
      StringBuilder sb = new StringBuilder();

      if (Children.Count <= 0)
      {
        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.SectionTheme != null ? this.SectionTheme.ToString() : string.Empty));
        sb.Append(WebForm.TextBlock(string.Empty, this.LabelTheme != null ? this.LabelTheme.ToString() : string.Empty, this.Label));
        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
        return sb.ToString();
      }

      // The handler gets four class names in this order: section open, section close, content
      // open, content close. A null class becomes an empty string.
      string onClick = string.Format("ChangeDivClassAndColapseDiv(event, '{0}', '{1}', '{2}', '{3}')",
        this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty,
        this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty,
        this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty,
        this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty);

      Dictionary<string, string> headerAttributes = new Dictionary<string, string>();

      // When collapsed, the header, its label and the content section all start with their Close
      // classes. The else branch uses the Open classes. Both branches give the header the same id,
      // title and onclick.
      if (StartCollapsed)
      {
        headerAttributes.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
        headerAttributes.Add("class", this.SectionCloseTheme != null ? this.SectionCloseTheme.ToString() : string.Empty);
        headerAttributes.Add("title", this.Tooltip);
        headerAttributes.Add("onclick", onClick);

        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(headerAttributes, this.FormDesignerPart.Model));
        sb.Append(WebForm.TextBlock(string.Empty, this.LabelCloseTheme != null ? this.LabelCloseTheme.ToString() : string.Empty, this.Label));
        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentCloseTheme != null ? this.SectionContentCloseTheme.ToString() : string.Empty));
      }
      else
      {
        headerAttributes.Add("onclick", onClick);
        headerAttributes.Add("id", this.GetControlNameFromId("LineSeparatorHeader"));
        headerAttributes.Add("class", this.SectionOpenTheme != null ? this.SectionOpenTheme.ToString() : string.Empty);
        headerAttributes.Add("title", this.Tooltip);

        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(headerAttributes, this.FormDesignerPart.Model));
        sb.Append(WebForm.TextBlock(string.Empty, this.LabelOpenTheme != null ? this.LabelOpenTheme.ToString() : string.Empty, this.Label));
        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection(this.GetControlNameFromId("LineSeparatorContent"), this.SectionContentOpenTheme != null ? this.SectionContentOpenTheme.ToString() : string.Empty));
      }

      // Writes the children into the content section that was opened in either branch above. The
      // EndSection that follows closes that content section.
      WebFormHelper.GenerateAttributesInFormSection((object)this, ref sb, webFormPart);

      sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

      return sb.ToString();
    }

    #endregion

    #region HelpPageId

    public override int GetHelpPageId()
    {
      return 19917;
    }
    #endregion

    /// <summary>
    /// Appends five lines of generated code that create a list item, set its attached control,
    /// StartCollapsed and Title, and add it to the root's LineSeparatorControlsList variable. Each
    /// separator reuses the same item variable, and the "= new()" line resets it before filling.
    /// </summary>
    internal void AppendUserControlLoadCode(StringBuilder sb)
    {
      WebFormNode rootElement = FormDesignerPart.RootElement as WebFormNode;

      string controlVariable = rootElement.GetVariableNameFromId("LineSeparatorControlsListItem");
      sb.AppendLine($"&{controlVariable} = new()");
      sb.AppendLine($"&{controlVariable}.AttachedControl = {GetControlNameFromId("LineSeparatorContent")}.InternalName");
      // A C# bool turns into "True" or "False" here.
      sb.AppendLine($"&{controlVariable}.StartCollapsed = {StartCollapsed}");
      // Label is inserted between double quotes exactly as it stands.
      sb.AppendLine($"&{controlVariable}.Title = \"{Label}\"");
      sb.AppendLine($"&{rootElement.GetVariableNameFromId("LineSeparatorControlsList")}.Add(&{controlVariable})");
    }

  }
}

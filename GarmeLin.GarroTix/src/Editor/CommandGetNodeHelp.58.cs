/*
 * Adds an editor command that opens the help page for the selected pattern node. The help page is
 * chosen by the node's type. Query and Exec both map the command's BaseElement to a numeric page
 * id through GetNodePageId, which uses -1 to mean that the node has no help page. Query uses that
 * id to enable or disable the command. Exec turns the id into a link and hands it to
 * Process.Start.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using System.Diagnostics;
using System.Drawing;

#nullable disable
namespace GarmeLin.GarroTix.Editor
{
  internal class CommandGetNodeHelp : PatternEditorCommand
  {
    public override string Text
    {
      get
      {
        return Messages.CmdGetNodeHelp;
      }
    }

    public override Image Image
    {
      get
      {
        return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
      }
    }

    /// <summary>
    /// The command is enabled only when the current element's type maps to a page id. Any type that
    /// yields -1 leaves it disabled, so the UI never offers help for an unmapped node.
    /// </summary>
    public override void Query(CommandData cmdData, CommandStatus status)
    {
      status.State = this.GetNodePageId(this.BaseElement) == -1 ? CommandState.Disabled : CommandState.Enabled;
    }

    public override void Exec(CommandData cmdData)
    {
      int nodePageId = this.GetNodePageId(this.BaseElement);
      // This check stops Exec from building a link from the -1 value if it is called for an
      // unmapped type, for example without a preceding Query.
      if (nodePageId == -1)
        return;
      // WikiLinks.GetLinkForPageId turns the numeric id into a link string, and Process.Start
      // opens it.
      Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
    }

    /// <summary>
    /// Maps the element's Type string to a page id with an exact, case-sensitive match. Several
    /// related types share one page: for example, "Action" and "ActionInCombo" both return 20556,
    /// and "Tab" and "TabFilter" both return 19978. The result depends only on the type, except for
    /// "Attribute", which also looks at its parent.
    /// </summary>
    private int GetNodePageId(PatternInstanceElement baseElement)
    {
      string type = baseElement.Type;
      switch (type)
      {
        case "Instance":
          return 20477;
        case "Arguments":
          return 20414;
        case "Argument":
          return 20430;
        case "Action":
        case "ActionInCombo":
          return 20556;
        case "ComboAction":
          return 20557;
        case "Actions":
          return 20544;
        case "Attribute":
          // This case reads this.BaseElement.Parent rather than the parameter; both callers pass
          // BaseElement, so they are the same node. An attribute under an "Attributes" parent gets
          // 20007, and one under any other parent gets 19988.
          if (this.BaseElement.Parent.Type == "Attributes")
            return 20007;
          return 19988;
        case "Attributes":
          return 20551;
        case "ControlInfo":
          return 20028;
        case "ControlInfoValues":
        case "ControlInfoValue":
          // These types are listed explicitly but return -1 like the default, so the command stays
          // disabled on them.
          return -1;
        case "Filter":
          return 20000;
        case "FilterAttribute":
          return 20008;
        case "PromptInItem":
          return 20481;
        case "Group":
        case "GroupFilters":
          return 19922;
        case "Tabs":
        case "TabsFilters":
          return 19924;
        case "Tab":
        case "TabFilter":
          return 19978;
        case "Columns":
        case "ColumnsFilters":
          return 19923;
        case "Column":
        case "ColumnFilter":
          return 19990;
        case "FixedData":
          return 20485;
        case "Link":
          return 20492;
        case "Modes":
          return 20496;
        case "TabularModes":
          return 20500;
        case "Order":
          return 20011;
        case "Orders":
          return 20002;
        case "OrderAttribute":
          return 20056;
        case "Parameter":
          return 20506;
        case "Parameters":
          return 20505;
        case "VariablesDefinition":
          return 20520;
        case "SDTItemDefinition":
          return 20526;
        case "BusinessComponentDefinition":
          return 20524;
        case "VariableDefinition":
          return 20522;
        case "SDTDefinition":
          return 20525;
        case "WorkWith":
          return 20446;
        case "SubWorkWith":
          return 20479;
        case "DataSelector":
          return 20507;
        case "General":
          return 20480;
        case "ParalelTransaction":
          return 20501;
        case "UserDefined":
          return 20541;
        case "Components":
          return 20540;
        case "Transaction":
          return 20435;
        case "EntityManager":
          return 20448;
        case "Variable":
          return 20006;
        case "Rule":
          return 20511;
        case "Rules":
          return 20510;
        case "Event":
          return 20516;
        case "Events":
          return 20513;
        case "FormSection":
          return 20527;
        case "WebComponent":
          return 20530;
        case "AttributesSection":
          return 20582;
        case "AttributesInFormSection":
        case "LayoutAttributes":
          return 19925;
        case "VariableInFormSection":
          return 19986;
        case "LineSeparator":
        case "LineSeparatorFilters":
          return 19917;
        case "GeneXus90ErrorToFixInConversion":
        case "GeneXus90WaringInConversion":
          return 20504;
        case "AdvancedFilters":
          return 20593;
        case "SimpleOrder":
          return 21037;
        case "LayoutContent":
          return 20896;
        case "LayoutVariable":
          return 20899;
        case "BusinessAnalysisView":
          return 21393;
        case "QueryObject":
          return 21394;
        // Any type not listed above, including a null Type, falls through to -1.
        default:
          return -1;
      }
    }
  }
}

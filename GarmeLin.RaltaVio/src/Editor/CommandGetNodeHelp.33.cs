/*
 * Adds a pattern editor command that opens a page linked to the selected node. Query and Exec both
 * pass the element to GetNodePageId, which maps its specification name to a numeric page id. A
 * result of -1 disables the command and makes Exec do nothing. Otherwise Exec turns the id into a
 * link and hands it to Process.Start. No state is kept between calls, so the id is worked out
 * again on each Query and Exec.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Descriptors;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Helpers;
using static LanviRa.Utils.Common.Functions.Funtions;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Services;

namespace GarmeLin.RaltaVio.Editor
{
  class CommandGetNodeHelp : PatternEditorCommand
  {
    public override string Text
    {
      get
      {
        return Resources.Messages.CmdGetNodeHelp;
      }
    }

    public override System.Drawing.Image Image
    {
      get
      {
        return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
      }
    }

    public override void Query(CommandData cmdData, CommandStatus status)
    {
      int pageId = this.GetNodePageId(this.BaseElement);
      // The command is enabled for every specification name that maps to a real id. It is disabled
      // for ControlInfoValues, ControlInfoValue and any name not listed in the switch.
      status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
    }

    public override void Exec(CommandData cmdData)
    {
      // Exec works the id out again and repeats the -1 check rather than relying on Query having
      // run, so calling it on an unmapped node does nothing.
      int BaseElementPageId = this.GetNodePageId(this.BaseElement);
      if (BaseElementPageId != -1)
      {
        System.Diagnostics.Process.Start(Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(BaseElementPageId));
      }
    }

    /// <summary>
    /// The lookup is a case-sensitive string switch on the specification name. Several names share
    /// one id: for example, "Tabs" and "TabsFilter" both return 19924. To support a new node kind,
    /// add its name here; otherwise it falls through to -1.
    /// </summary>
    int GetNodePageId(PatternInstanceElement baseElement)
    {
      string type = (string)baseElement.Specification.Name;
      switch (type)
      {
        case "Instance":
          return 20569;
        case "Transaction":
          return 20570;
        case "Prompt":
          return 20487;
        case "Modes":
          return 20576;
        case "FixedData":
          return 20485;
        case "AttributesInFormSection":
          return 19925;
        case "VariableInFormSection":
          return 19986;
        case "LineSeparatorFilters":
        case "LineSeparator":
          return 19917;
        case "GroupFilters":
        case "Group":
          return 19922;
        case "ColumnsFilters":
        case "Columns":
          return 19923;
        case "ColumnFilters":
        case "Column":
          return 19990;
        case "Tabs":
        case "TabsFilter":
          return 19924;
        case "Tab":
        case "TabFilter":
          return 19978;
        case "Link":
          return 20492;
        case "PromptInItem":
          return 20481;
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
        case "Parameter":
        case "InOutParameter":
          return 20506;
        case "InOutParameters":
        case "Parameters":
          return 20505;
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
        case "Attributes":
          return 20551;
        case "Attribute":
          {
            // This case checks the parent of this.BaseElement, not of the baseElement parameter.
            // The two are the same in both current callers. An Attribute under a node named
            // "Attributes" gets 20007, and under any other parent it gets 19988.
            if ((string)this.BaseElement.Parent.Specification.Name == "Attributes")
            {
              return 20007;
            }

            return 19988;
          }
        case "Variable":
          return 20006;
        case "Filter":
          return 20000;
        case "FilterAttribute":
          return 20008;
        case "ControlInfo":
          return 20028;
        case "ControlInfoValues":
        case "ControlInfoValue":
          // These names return -1 on purpose, the same as the default, so the command is disabled
          // for them.
          return -1;
        case "Order":
          return 20011;
        case "Orders":
          return 20002;
        case "OrderAttribute":
          return 20056;
        case "Action":
        case "ActionInCombo":
          return 20556;
        case "ComboAction":
          return 20557;
        case "Actions":
          return 20544;
        case "Arguments":
          return 20414;
        case "Argument":
          return 20430;
        case "DataSelector":
          return 20507;
        case "AdvancedFilters":
          return 20593;
        case "SimpleOrder":
          return 21037;
        case "PopOver":
          return 21604;
      }
      // Any name not matched above ends here. The -1 sentinel is what Query and Exec test for.
      return -1;
    }
  }
}

/*
 * Supplies an editor command that opens a help page for the selected pattern node. Query and Exec
 * both pass the command's BaseElement to GetNodePageId, which maps the node's specification name
 * to a page id and uses -1 for no page. Query disables the command when the id is -1. Exec starts
 * a process on the link that LanviRaPatternsConstants.WikiLinks.GetLinkForPageId builds from any
 * other id.
 */
using System;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Selection;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Rules;
using Jalnora.Packages.Patterns.Specification;
using Jalnora.SELDAZO.Common.Helpers;
using System.Diagnostics;
using GarmeLin.RaltaVio.Resources;

namespace GarmeLin.RaltaVio.Editor
{
  class CommandGetNodeHelp : PatternEditorCommand
  {
    /// <summary>
    /// Menu caption, taken from the Messages resources.
    /// </summary>
    public override string Text
    {
      get { return Messages.CmdGetNodeHelp; }
    }

    public override System.Drawing.Image Image
    {
      // Built from the shared help icon each time the property is read.
      get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
    }

    public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
    {
      int pageId = GetNodePageId(this.BaseElement as PatternInstanceElement);
      // Any name that maps to -1 leaves the command disabled, and Exec repeats the check rather
      // than relying on this state.
      status.State = (pageId == -1) ? CommandState.Disabled : CommandState.Enabled;
    }

    public override void Exec(CommandData cmdData)
    {
      IModelElement selection = this.BaseElement;

      int pageId = GetNodePageId(selection as PatternInstanceElement);

      // Repeats Query's test, so an Exec call on an unmapped node opens nothing.
      if (pageId != -1)
        Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
    }

    /// <summary>
    /// Matches the exact, case-sensitive specification name. Several pairs share one page id, such
    /// as Group and GroupFilters or Tab and TabFilter. Any name not listed falls to default and
    /// returns -1.
    /// </summary>
    private int GetNodePageId(PatternInstanceElement baseElement)
    {
      string nodeName = baseElement.Specification.Name;
      switch (nodeName)
      {
        case ("Prompt"):
          return 20487;
        case ("Instance"):
          return 20569;
        case ("Transaction"):
          return 20570;
        case ("Attribute"):
          // The same name gives two pages depending on the parent. An Attribute whose parent
          // specification is named Attributes gets 20007, and any other parent gives 19988.
          if (((PatternInstanceElement)this.BaseElement).Parent.Specification.Name == "Attributes")
            return 20007;
          return 19988;
        case ("Attributes"):
          return 20551;
        case ("AttributesSection"):
          return 20582;
        case ("GroupFilters"):
          return 19922;
        case ("Group"):
          return 19922;
        case ("ColumnsFilters"):
          return 19923;
        case ("Columns"):
          return 19923;
        case ("ColumnFilters"):
          return 19990;
        case ("Column"):
          return 19990;
        case ("LineSeparatorFilters"):
          return 19917;
        case ("LineSeparator"):
          return 19917;
        case ("TabsFilter"):
          return 19924;
        case ("Tabs"):
          return 19924;
        case ("Tab"):
          return 19978;
        case ("TabFilter"):
          return 19978;
        case ("Filter"):
          return 20000;
        case ("Variable"):
          return 20006;
        case ("FilterAttribute"):
          return 20008;
        case ("Link"):
          return 20492;
        case ("AdvancedFilters"):
          return 20593;
        case ("WebComponent"):
          return 20530;
        case ("Event"):
          return 20516;
        case ("Events"):
          return 20513;
        case ("Order"):
          return 20011;
        case ("SimpleOrder"):
          return 21037;
        case ("Orders"):
          return 20002;
        case ("OrderAttribute"):
          return 20056;
        case ("Action"):
          return 20556;
        case ("ActionInCombo"):
          return 20556;
        case ("ComboAction"):
          return 20557;
        case ("Actions"):
          return 20544;
        case ("Arguments"):
          return 20414;
        case ("Argument"):
          return 20430;
        case ("DataSelector"):
          return 20507;
        case ("AttributesInFormSection"):
          return 19925;
        case ("VariableInFormSection"):
          return 19986;
        case ("FormSection"):
          return 20527;
        case ("PromptInItem"):
          return 20481;
        case ("ControlInfo"):
          return 20028;
        case ("ControlInfoValues"):
          // ControlInfoValues and ControlInfoValue are listed but return -1, the same as default,
          // so the command stays disabled for them while ControlInfo itself has a page.
          return -1;
        case ("ControlInfoValue"):
          return -1;
        case ("PopOver"):
          return 21604;
        case ("VariablesDefinition"):
          return 20520;
        case ("VariableDefinition"):
          return 20522;
        case ("SDTDefinition"):
          return 20525;
        case ("BusinessComponentDefinition"):
          return 20524;
        case ("Rules"):
          return 20510;
        case ("Rule"):
          return 20511;
        case ("Parameters"):
          return 20505;
        case ("Parameter"):
          return 20506;
        // In-out parameters reuse the page ids of Parameters and Parameter.
        case ("InOutParameters"):
          return 20505;
        case ("InOutParameter"):
          return 20506;
        case ("Modes"):
          return 20576;
        case ("FixedData"):
          return 20485;
        case ("SDTItemDefinition"):
          return 20526;
        default:
          return -1;
      }
    }
  }
}

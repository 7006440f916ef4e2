/*
 * Adds a help command to the pattern editor that maps the selected node's specification name to a
 * page id. Query enables the command only when an id is found. Exec turns that id into a link and
 * starts it with Process.Start.
 */
using System.Drawing;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Commands;
using SELDAZO.Patterns.FendaVio.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace SELDAZO.Patterns.FendaVio.Editor
{
  class CommandGetNodeHelp : PatternEditorCommand
  {
    public override string Text
    {
      get { return Messages.CmdGetNodeHelp; }
    }

    public override Image Image
    {
      get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
    }

    /// <summary>
    /// Query and Exec compute the id the same way, so the command is disabled exactly when Exec
    /// would do nothing.
    /// </summary>
    public override void Query(CommandData cmdData, CommandStatus status)
    {
      int pageId = this.GetNodePageId(this.BaseElement);
      if (pageId != -1)
        status.State = CommandState.Enabled;
      else
        status.State = CommandState.Disabled;
    }

    public override void Exec(CommandData cmdData)
    {
      int pageId = this.GetNodePageId(this.BaseElement);
      if (pageId != -1)
      {
        System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
      }
    }

    /// <summary>
    /// The switch matches the exact, case-sensitive specification name, so a name such as "Menus"
    /// falls to the default. That default of -1 is the value both callers read as no help page.
    /// </summary>
    private int GetNodePageId(PatternInstanceElement baseElement)
    {
      string specificationType = baseElement.Specification.Name;
      switch (specificationType)
      {
        case "Menu":
          return 20411;
        case "SubMenu":
          return 20405;
        case "WebObject":
          return 20406;
        case "Argument":
          return 20430;
        case "Arguments":
          return 20414;
        case "IncludedMenu":
          return 20804;
        default:
          return -1;
      }
    }
  }
}

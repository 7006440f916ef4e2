/*
 * Decides how pattern instance nodes behave in the editor: which commands each node offers, what
 * caption and icon it shows, and how a new node is set up. GetCommands yields commands for the
 * node's type first, then the help and preview commands that every node gets. CustomShowElement
 * runs the base logic first. It then replaces the icon for data nodes with one read from their
 * properties, or rewrites the caption for prompt and control info nodes.
 */
namespace GarmeLin.RaltaVio.Editor {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.IO;

  using Artech.Packages.Patterns.Custom;
  using Artech.Packages.Patterns.Objects;
  using System.Drawing;
  using Artech.Genexus.Common.Objects;
  using Artech.Genexus.Common.Objects.Translations;
  using GarmeLin.SELDAZO.Common;
  using Artech.Architecture.Common.Objects;
  using GarmeLin.SELDAZO.Common.PropertyDefinitions;
  using GarmeLin.SELDAZO.Common.Helpers;
  using LanviRa.Utils.UI.Icons;

  internal class RaltaVioEditorHelper : PatternEditorHelper {

    public override IEnumerable<IPatternEditorCommand> GetCommands(PatternInstanceElement onElement) {
      switch (onElement.Type) {
        case "Filter":
          yield return new CommandAddFilterVariable(onElement);
          break;
        case "Order":
          yield return new CommandAddOrder(onElement);
          break;
        case "Attribute":
          yield return new CommandAddOrderForAttribute(onElement);
          yield return new CommandAddFilterForAttribute(onElement);
          yield return new CommandAddColumnFilterForAttribute(onElement);
          break;
        default:
          break;
      }

      // The breaks above only leave the switch, so these two commands are yielded for every
      // element type.
      yield return new CommandGetNodeHelp(onElement);
      yield return new CommandShowPreview(onElement);
    }

    /// <summary>
    /// Track changes in the properties and update the representation of the node in the pattern editor
    /// </summary>
    public override bool CustomShowElement(PatternInstanceElement element, ref string caption, ref Icon icon) {
      // The base call runs first so its changes to caption and icon are kept; its return value is
      // used only when no icon comes from properties.
      bool baseReturn = base.CustomShowElement(element, ref caption, ref icon);
      // we have custom icon loaded from the model in the properties
      string iconFromProperties;
      switch (element.Type) {
        case "Attribute":
          // Icon names read from the properties are looked up relative to the directory holding
          // the pattern definition file.
          iconFromProperties = IconHelper.GetIconFromProperties(System.IO.Path.GetDirectoryName(RaltaVioPattern.Definition.DefinitionFile), element, true, false, "visible", "");
          break;
        case "FilterAttribute":
          // A filter attribute directly under AdvancedFilters is resolved with different flags and
          // no "visible" property name.
          iconFromProperties = (element.Parent.Type == "AdvancedFilters") ?
            IconHelper.GetIconFromProperties(System.IO.Path.GetDirectoryName(RaltaVioPattern.Definition.DefinitionFile), element, false, false, "", "") :
          IconHelper.GetIconFromProperties(System.IO.Path.GetDirectoryName(RaltaVioPattern.Definition.DefinitionFile), element, false, true, "visible", "");
          break;

        case "Variable":
          iconFromProperties = IconHelper.GetIconFromProperties(System.IO.Path.GetDirectoryName(RaltaVioPattern.Definition.DefinitionFile), element, false, true, "visible", "");
          break;

        case "VariableInFormSection":
          iconFromProperties = IconHelper.GetIconFromProperties(System.IO.Path.GetDirectoryName(RaltaVioPattern.Definition.DefinitionFile), element, false, true, "visible", "");
          break;

        default:
          iconFromProperties = null;
          // Translate prompt caption
          if (element.Type == "Prompt") {
            var description = TranslationCache.GetTranslationFor(element.Instance.KB, element.Attributes.GetPropertyValue<string>("description"));
            // Falls back to the untranslated description when the translation cache returns null
            // or empty.
            if (string.IsNullOrEmpty(description))
              description = element.Attributes.GetPropertyValue<string>("description");
            // For example, a description "Select %1" whose instance parent is described as
            // "Customer" gives the caption "Prompt (Select Customer)".
            caption = "Prompt (" + description.Replace("%1", element.Instance.Parent.Description) + ")";
          }
          else if (element.Type == "ControlInfo") {
            caption = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.GetControlTypeDescription(ControlTypeProperty.Instance.GetValue(element.Attributes));
          }
          break;
      }

      // A resolved icon forces a true result, even when the base call returned false.
      if (iconFromProperties != null) {
        icon = IconResolver.GetIcon(iconFromProperties);
        return true;
      }

      return baseReturn;
    }

    /// <summary>
    /// The base implementation is not called; the only setup is giving the element a control name
    /// when it has none.
    /// </summary>
    public override void InitializeElement(PatternInstanceElement element, KBObject sourceObject) {
      PatternInstanceInitializationHelper.AssignControlNameIfEmpty(element);
    }
  }
}

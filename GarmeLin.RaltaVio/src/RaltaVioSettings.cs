/*
 * Holds the configuration of one pattern as a tree of named sections under a root "Config"
 * element, and moves it between that tree and a PatternInstanceElement. A static per-model cache
 * hands out one instance per model, built from the pattern settings of the KB's design model
 * through the constructor that loads them. LoadFrom resets every section with Initialize and then
 * replaces or fills sections from the element's children; SaveTo reinitialises the target element
 * and writes each section into a child of the same name. GetElement walks an element's internal
 * path, one segment at a time, down through the sections to the object behind it. Every section
 * keeps this object as its Parent, and the section setters restore that link on each assignment.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Events;
using Jalnora.SELDAZO.Common;
using System.Linq;

using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using LanviRa.Utils;

namespace GarmeLin.RaltaVio
{
  public partial class RaltaVioSettings : ISavePatternSettings, IRaltaVioSettingsElement
  {
    /// <summary>
    /// Fixed at construction; the loading constructor takes it from the PatternSettings and Clone
    /// passes it on unchanged.
    /// </summary>
    private readonly KBModel m_Model;
    /// <summary>
    /// A single cache is shared by the whole process, so Get, ResetCache and Save for every model
    /// go through it.
    /// </summary>
    private static readonly RaltaVioSettingsCache m_instance = new RaltaVioSettingsCache();
    /// <summary>
    /// Instances are cached per model by a static cache, so callers share one object per model
    /// until ResetCache is called.
    /// </summary>
    public static RaltaVioSettings Get(KBModel model)
    {
      return m_instance.Get(model);
    }

    public static void ResetCache(KBModel model)
    {
      m_instance.ResetCache(model);
    }

    /// <summary>
    /// Delegates to the shared cache with the given model; the instance this is called on is not
    /// passed along.
    /// </summary>
    public void Save(KBModel model)
    {
      m_instance.Save(model);
    }

    private class RaltaVioSettingsCache : PatternSettingsCache<RaltaVioSettings>
    {
      /// <summary>
      /// Key under which the cache stores the instance, built from the pattern definition name as
      /// "Model::&lt;name&gt;::Settings".
      /// </summary>
      public override String MODEL_CACHE_PROPERTY
      {
        get { return string.Format("Model::{0}::Settings", RaltaVioPattern.Definition.Name); }
      }

      /// <summary>
      /// The settings are always read from the KB's design model, whatever model is passed in.
      /// </summary>
      public override PatternSettings GetPatternSettings(KBModel model)
      {
        return K2BPattern.Prompt.Instance.Get(model.KB.DesignModel);
      }

      /// <summary>
      /// Goes through the loading constructor, so the cached instance already holds the contents of
      /// the pattern settings.
      /// </summary>
      public override RaltaVioSettings CreatePatternSettingsInstance(PatternSettings patternSettings)
      {
        return new RaltaVioSettings(patternSettings);
      }

    }
  }

  partial class RaltaVioSettings
  {
    /// <summary>
    /// Stays "&lt;Unknown&gt;" until LoadFrom copies the name of the element it reads.
    /// </summary>
    protected string m_ElementName;

    /// <summary>
    /// Builds default sections only; nothing is loaded from the model.
    /// </summary>
    public RaltaVioSettings(KBModel model)
    {
      m_Model = model;
      Initialize();
    }

    /// <summary>
    /// Initialize runs in the chained constructor and again inside LoadFrom, so loading always
    /// starts from default sections.
    /// </summary>
    public RaltaVioSettings(PatternSettings settings)
      : this(settings.Model)
    {
      LoadFrom(settings);
    }

    /// <summary>
    /// Each child gets this object as Parent before use; the context collection in particular
    /// throws on Add without it.
    /// </summary>
    public void Initialize()
    {
      m_ElementName = "<Unknown>";
      // Validate starts false and marked as default, so SaveTo leaves it out until it is assigned
      // or loaded with an explicit value.
      m_Validate = false;
      m_IsValidateDefault = true;
      m_Template = new SettingsTemplateElement();
      m_Template.Parent = this;
      m_Transaction = new SettingsTransactionElement();
      m_Transaction.Parent = this;
      m_Objects = new SettingsObjectsElement();
      m_Objects.Parent = this;
      m_Theme = new SettingsThemeElement();
      m_Theme.Parent = this;
      m_Labels = new SettingsLabelsElement();
      m_Labels.Parent = this;
      m_Grid = new SettingsGridElement();
      m_Grid.Parent = this;
      m_StandardActions = new SettingsStandardActionsElement();
      m_StandardActions.Parent = this;
      m_Context = new SettingsContextElement();
      m_Context.Parent = this;
      // Context is the only section given an explicit element name here.
      m_Context.ElementName = "Context";
      m_Layout = new SettingsLayoutElement
      {
        Parent = this
      };
    }


    public KBModel Model
    {
      get { return m_Model; }
    }

    /// <summary>
    /// As the root of the element tree, this object is its own Settings and has no Parent.
    /// </summary>
    RaltaVioSettings IRaltaVioSettingsElement.Settings
    {
      get { return this; }
    }

    IRaltaVioSettingsElement IRaltaVioSettingsElement.Parent
    {
      get { return null; }
    }


    internal String ElementName
    {
      get { return m_ElementName; }
    }

    private bool m_Validate;
    private bool m_IsValidateDefault;
    /// <summary>
    /// Any assignment, even of false, clears the default flag, so the value is written on the next
    /// SaveTo.
    /// </summary>
    public bool Validate
    {
      get { return m_Validate; }
      set { m_Validate = value; m_IsValidateDefault = false; }
    }

    private SettingsTemplateElement m_Template;
    /// <summary>
    /// Each section setter rejects null and reparents the new value; the section object it replaces
    /// is left with whatever Parent it had.
    /// </summary>
    public SettingsTemplateElement Template
    {
      get { return m_Template; }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        m_Template = value;
        m_Template.Parent = this;
      }
    }

    private SettingsTransactionElement m_Transaction;
    public SettingsTransactionElement Transaction
    {
      get { return m_Transaction; }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        m_Transaction = value;
        m_Transaction.Parent = this;
      }
    }


    private SettingsObjectsElement m_Objects;
    public SettingsObjectsElement Objects
    {
      get { return m_Objects; }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        m_Objects = value;
        m_Objects.Parent = this;
      }
    }

    private SettingsThemeElement m_Theme;
    public SettingsThemeElement Theme
    {
      get { return m_Theme; }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        m_Theme = value;
        m_Theme.Parent = this;
      }
    }


    private SettingsLabelsElement m_Labels;
    public SettingsLabelsElement Labels
    {
      get { return m_Labels; }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        m_Labels = value;
        m_Labels.Parent = this;
      }
    }

    private SettingsGridElement m_Grid;
    public SettingsGridElement Grid
    {
      get { return m_Grid; }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        m_Grid = value;
        m_Grid.Parent = this;
      }
    }

    private SettingsStandardActionsElement m_StandardActions;
    public SettingsStandardActionsElement StandardActions
    {
      get { return m_StandardActions; }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        m_StandardActions = value;
        m_StandardActions.Parent = this;
      }
    }

    /// <summary>
    /// Read-only, so loading and cloning fill the existing collection instead of replacing it.
    /// </summary>
    private SettingsContextElement m_Context;
    public SettingsContextElement Context
    {
      get { return m_Context; }
    }


    private SettingsLayoutElement m_Layout;
    public SettingsLayoutElement Layout
    {
      get { return m_Layout; }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        m_Layout = value;
        m_Layout.Parent = this;
      }
    }

    /// <summary>
    /// Returns the same instance that was added, so the caller fills it in place after it is
    /// already part of Context.
    /// </summary>
    public SettingsContextVariableElement AddContextVariable()
    {
      SettingsContextVariableElement newVariable = new SettingsContextVariableElement();
      m_Context.Add(newVariable);
      return newVariable;
    }

    #region Serialization

    /// <summary>
    /// Resets all sections before reading the root element of the pattern part.
    /// </summary>
    private void LoadFrom(PatternSettings settings)
    {
      Initialize();
      LoadFrom(settings.PatternPart.RootElement);
    }

    /// <summary>
    /// Writes into the root element of the pattern part, which must be of type "Config" or the
    /// inner SaveTo throws.
    /// </summary>
    public void SaveTo(PatternSettings settings)
    {
      SaveTo(settings.PatternPart.RootElement);
    }

    /// <summary>
    /// Set by both LoadFrom and SaveTo to the internal path of the element last read or written.
    /// </summary>
    public String InternalPath { get; internal set; }

    /// <summary>
    /// Child elements with unknown names are ignored; a repeated name replaces the earlier child,
    /// except Context, whose variables are appended.
    /// </summary>
    internal void LoadFrom(PatternInstanceElement element)
    {
      InternalPath = element.InternalPath;
      if (element == null) { throw new ArgumentNullException("element"); }
      // Only "Config" elements are accepted; anything else throws before any section is reset.
      if (element.Type != "Config") { throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Config")); }

      Initialize();

      m_ElementName = element.Name;
      // The default flag is copied from the element, so a value that was default when read stays
      // unwritten on the next save.
      m_Validate = element.Attributes.GetPropertyValue<bool>("Validate");
      m_IsValidateDefault = element.Attributes.IsPropertyDefault("Validate");

      foreach (PatternInstanceElement child in element.Children)
      {
        switch (child.Name)
        {
          case "Template":
            // Each child is loaded into a fresh object and then assigned through the setter, which
            // relinks Parent to this settings object.
            var templateElement = new SettingsTemplateElement();
            templateElement.LoadFrom(child);
            Template = templateElement;
            break;
          case "Transaction":
            var transactionElement = new SettingsTransactionElement();
            transactionElement.LoadFrom(child);
            Transaction = transactionElement;
            break;
          case "Objects":
            var objectsElement = new SettingsObjectsElement();
            objectsElement.LoadFrom(child);
            Objects = objectsElement;
            break;
          case "Theme":
            var themeElement = new SettingsThemeElement();
            themeElement.LoadFrom(child);
            Theme = themeElement;
            break;
          case "Labels":
            var labelsElement = new SettingsLabelsElement();
            labelsElement.LoadFrom(child);
            Labels = labelsElement;
            break;
          case "Grid":
            var gridElement = new SettingsGridElement();
            gridElement.LoadFrom(child);
            Grid = gridElement;
            break;
          case "StandardActions":
            var stdActionsElement = new SettingsStandardActionsElement();
            stdActionsElement.LoadFrom(child);
            StandardActions = stdActionsElement;
            break;
          case "Context":
            // Every grandchild is loaded as a context variable, whatever its own name.
            foreach (PatternInstanceElement subChild in child.Children)
            {
              var contextVariable = new SettingsContextVariableElement();
              contextVariable.LoadFrom(subChild);
              Context.Add(contextVariable);
            }
            break;
          case "Layout":
            var layoutElement = new SettingsLayoutElement();
            layoutElement.LoadFrom(child);
            Layout = layoutElement;
            break;
        }
      }
    }

    internal void SaveTo(PatternInstanceElement element)
    {
      if (element == null) { throw new ArgumentNullException("element"); }
      if (element.Type != "Config") { throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Config")); }

      // Children are written through named lookups into the freshly initialised element, so each
      // section maps onto a child of that name.
      element.Initialize();

      // The serializing flag is set silently for the whole write and reset silently at the end.
      element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

      // Written only when explicit; otherwise the attribute stays absent from the freshly
      // initialised element.
      SaveAttribute(element, "Validate", m_Validate, m_IsValidateDefault);

      if (m_Template != null)
      {
        PatternInstanceElement templateChild = element.Children["Template"];
        m_Template.SaveTo(templateChild);
      }

      if (m_Transaction != null)
      {
        PatternInstanceElement transactionChild = element.Children["Transaction"];
        m_Transaction.SaveTo(transactionChild);
      }

      if (m_Objects != null)
      {
        PatternInstanceElement objectsChild = element.Children["Objects"];
        m_Objects.SaveTo(objectsChild);
      }

      if (m_Theme != null)
      {
        PatternInstanceElement themeChild = element.Children["Theme"];
        m_Theme.SaveTo(themeChild);
      }

      if (m_Labels != null)
      {
        PatternInstanceElement labelsChild = element.Children["Labels"];
        m_Labels.SaveTo(labelsChild);
      }

      if (m_Grid != null)
      {
        PatternInstanceElement gridChild = element.Children["Grid"];
        m_Grid.SaveTo(gridChild);
      }

      if (m_StandardActions != null)
      {
        PatternInstanceElement actionsChild = element.Children["StandardActions"];
        m_StandardActions.SaveTo(actionsChild);
      }

      // Variables are appended under Context in collection order; GetElement relies on this order
      // for its one-based indexes.
      if (m_Context != null)
      {
        foreach (SettingsContextVariableElement var in this.Context)
        {
          // Each variable gets its own new ContextVariable child, added under the Context child
          // that is looked up by name.
          PatternInstanceElement contextChild = element.Children["Context"].Children.AddNewElement("ContextVariable");
          var.SaveTo(contextChild);
        } 
      }

      if (m_Layout != null)
      {
        PatternInstanceElement layoutChild = element.Children["Layout"];
        m_Layout.SaveTo(layoutChild);
      }

      // Captured after writing, so it reflects the element that now holds these settings.
      InternalPath = element.InternalPath;
      element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
    }


    /// <summary>
    /// Null values are never written, even when marked as explicit.
    /// </summary>
    private void SaveAttribute(PatternInstanceElement element, String attName, Object attValue, bool isAttDefault)
    {
      if (!isAttDefault && attValue != null)
      {
        element.Attributes.SilentSetPropertyValue(attName, attValue);
      }
    }
    #endregion

    #region Operations

    /// <summary>
    /// Children are cloned deeply; the casts return null if a Clone returns another type, and the
    /// Layout setter then throws.
    /// </summary>
    public RaltaVioSettings Clone()
    {
      // The new instance starts from Initialize defaults, and each section is then replaced by a
      // copy.
      RaltaVioSettings newSettings = new RaltaVioSettings(Model);
      // Going through the setter marks Validate as explicit in the copy, so the copy's SaveTo
      // writes it even where the source held the default.
      newSettings.Validate = Validate;
      newSettings.Template = Template.Clone();
      newSettings.Transaction = Transaction.Clone();
      newSettings.Objects = Objects.Clone();
      newSettings.Theme = Theme.Clone();
      newSettings.Labels = Labels.Clone();
      newSettings.Grid = Grid.Clone();
      newSettings.StandardActions = StandardActions.Clone();

      // Context has no setter, so copies are added to the collection the new instance created in
      // Initialize.
      foreach (SettingsContextVariableElement var in this.Context)
      {
        newSettings.Context.Add(var.Clone());
      }

      newSettings.Layout = Layout.Clone();
      return newSettings;
    }

    IRaltaVioSettingsElement IRaltaVioSettingsElement.Clone()
    {
      return Clone();
    }

    #endregion

    #region GetElement
    /// <summary>
    /// Splits a segment such as "ContextVariable[2]" into name "ContextVariable" and index "2"; the
    /// index part is optional.
    /// </summary>
    private static Regex ms_Regex = new Regex(@"(?<name>\w*)(\[(?<index>[0-9]+)\])?");

    /// <summary>
    /// Example: an element with internal path "/Config/Grid/X" gives the list ["Grid", "X"], which
    /// GetElement hands on to the Grid section with ["X"] left.
    /// </summary>
    public TElement GetElement<TElement>(PatternInstanceElement element)
      where TElement : class
    {
      if (element == null) { throw new ArgumentNullException("element"); }

      String internalPath = element.InternalPath;
      // Empty segments are dropped, so "/Config//Grid/" becomes ["Config", "Grid"]; the first
      // segment must be the root "Config".
      List<String> path = new List<string>(internalPath.Split(new Char[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
      // An empty path or one rooted elsewhere throws; "/Config" alone leaves an empty list and
      // resolves to this object.
      if (path.Count < 1 || path[0] != "Config")
      {
        throw new PatternInstanceException(String.Format("Element with path {0} not found in settings", element.Path));
      }
      path.RemoveAt(0);

      object foundElement = GetElement(path);

      // A null result means a known child whose target was absent; it is returned as null rather
      // than reported as a type mismatch.
      if (foundElement != null && !(foundElement is TElement))
      {
        throw new PatternInstanceException(String.Format("Element with path {0} is not of type {1}", internalPath, typeof(TElement).FullName));
      }

      // Only null or a TElement reaches this cast.
      return (TElement)foundElement;
    }

    /// <summary>
    /// Converts the one-based index in the path to zero-based: "X[3]" gives 2. Without an index, or
    /// with "[0]", the result is 0 and -1 respectively.
    /// </summary>
    internal static void ParseChildPath(String childPath, out String childName, out int childIndex)
    {
      var match = ms_Regex.Match(childPath);
      childName = childPath;
      // If the name group is empty the whole segment is kept as the name, so an unmatched segment
      // fails in the name switch.
      if (match.Groups["name"].Length > 0)
      {
        childName = match.Groups["name"].Value;
      }
      childIndex = 0;
      // An index too large for Int32 makes TryParse fail and leave 0, so the segment then reads as
      // unindexed.
      if (match.Groups["index"].Length > 0 &&
        Int32.TryParse(match.Groups["index"].Value, out childIndex))
      {
        childIndex -= 1;
      }
    }

    /// <summary>
    /// Each level strips its own segment and passes the rest down; an empty list means the target
    /// is this object itself.
    /// </summary>
    internal object GetElement(List<String> path)
    {
      if (path.Count == 0) { return this; }

      String childPath;
      int childIndex;

      // Only Context uses the parsed index; for the other sections "Grid[3]" resolves the same as
      // "Grid".
      ParseChildPath(path[0], out childPath, out childIndex);
      // The path list is consumed in place, so callers must not rely on its contents afterwards.
      path.RemoveAt(0);

      switch (childPath)
      {
        case "Template":
          if (Template != null)
          {
            return Template.GetElement(path);
          }
          break;
        case "Transaction":
          if (Transaction != null)
          {
            return Transaction.GetElement(path);
          }
          break;
        case "Objects":
          if (Objects != null)
          {
            return Objects.GetElement(path);
          }
          break;
        case "Theme":
          if (Theme != null)
          {
            return Theme.GetElement(path);
          }
          break;
        case "Labels":
          if (Labels != null)
          {
            return Labels.GetElement(path);
          }
          break;
        case "Grid":
          if (Grid != null)
          {
            return Grid.GetElement(path);
          }
          break;
        case "StandardActions":
          if (StandardActions != null)
          {
            return StandardActions.GetElement(path);
          }
          break;
        case "Context":
          // A path that ends at Context returns the collection itself rather than a variable.
          if (path.Count == 0) { return Context; }

          String infoPath;
          int infoIndex;

          // Example: with ["ContextVariable[2]", "X"] left, the index becomes 1, the segment is
          // removed and the second variable is asked for ["X"].
          ParseChildPath(path[0], out infoPath, out infoIndex);
          if (infoPath != "ContextVariable")
          {
            throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", childPath + "/" + infoPath, GetType()));
          }
          path.RemoveAt(0);

          // Out-of-range indexes, including -1 from "[0]", fall through to a null result instead
          // of throwing.
          if (Context != null && infoIndex >= 0 && infoIndex < Context.Count)
          {
            return Context[infoIndex].GetElement(path);
          }
          break;
        case "Layout":
          if (Layout != null)
          {
            return Layout.GetElement(path);
          }
          break;
        default:
          // Unknown names throw, while known names whose target is missing yield null.
          throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", childPath, GetType()));
      }
      // Reached only for a known section that is null or a context index outside the collection.
      return null; // Not Found
    }
    #endregion

    #region Object member overrides

    public override String ToString()
    {
      // A fixed label that does not depend on the settings' contents.
      return "Prompt Configuration";
    }

    #endregion
  }
}

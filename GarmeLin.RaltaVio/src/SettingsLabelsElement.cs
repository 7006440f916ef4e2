/*
 * Holds two pagination label strings and a deprecated-translation flag, each paired with an "is
 * default" flag so that only values set explicitly are written back. LoadFrom reads the values and
 * their default flags from a "Labels" pattern instance element. SaveTo writes to such an element
 * only the values that are not default and not null. Each setter clears the matching default flag,
 * and Clone copies the values into a new instance.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.SettingInterfaces;


namespace GarmeLin.RaltaVio
{
  public class SettingsLabelsElement : IPaginationLabelsSettings, IRaltaVioSettingsElement
  {
    protected string m_ElementName;

    public SettingsLabelsElement()
    {
      Initialize();
    }

    /// <summary>
    /// Marks every value as default, so a new instance saves none of them until a setter or
    /// LoadFrom changes the flags.
    /// </summary>
    public void Initialize()
    {
      m_ElementName = "<Unknown>";
      m_UseDeprecatedTranslationScheme = false;
      m_IsUseDeprecatedTranslationSchemeDefault = true;
      m_Page = "K2BT_Page";
      m_IsPageDefault = true;
      m_Of = "K2BT_Of";
      m_IsOfDefault = true;
    }

    /// <summary>
    /// Reads Settings through the parent's interface implementation; while Parent is null, this
    /// access throws a NullReferenceException.
    /// </summary>
    public RaltaVioSettings Settings
    {
      get { return ((IRaltaVioSettingsElement)Parent).Settings; }
    }

    private RaltaVioSettings m_Parent;
    public RaltaVioSettings Parent
    {
      get { return m_Parent; }
      internal set { m_Parent = value; }
    }
    IRaltaVioSettingsElement IRaltaVioSettingsElement.Parent
    {
      get { return Parent; }
    }

    internal string ElementName
    {
      get { return m_ElementName; }
    }

    private bool m_UseDeprecatedTranslationScheme;
    private bool m_IsUseDeprecatedTranslationSchemeDefault;
    public bool UseDeprecatedTranslationScheme
    {
      get { return m_UseDeprecatedTranslationScheme; }
      // Assigning any value, even the one already held, clears the default flag so that SaveTo
      // writes it.
      set { m_UseDeprecatedTranslationScheme = value; m_IsUseDeprecatedTranslationSchemeDefault = false; }
    }

    private string m_Page;
    private bool m_IsPageDefault;
    public string Page
    {
      get { return m_Page; }
      set { m_Page = value; m_IsPageDefault = false; }
    }

    private string m_Of;
    private bool m_IsOfDefault;
    public string Of
    {
      get { return m_Of; }
      set { m_Of = value; m_IsOfDefault = false; }
    }

    internal void LoadFrom(PatternInstanceElement element)
    {
      InternalPath = element.InternalPath;
      if (element == null) { throw new ArgumentNullException("element"); }
      if (element.Type != "Labels") { throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Labels")); }

      // Initialize runs first, and then every value and its default flag is overwritten from the
      // element's attributes.
      Initialize();

      m_ElementName = element.Name;
      m_UseDeprecatedTranslationScheme = element.Attributes.GetPropertyValue<bool>("UseDeprecatedTranslationScheme");
      // The default flags come from the element, so a value that is still default when loaded is
      // not written again by SaveTo.
      m_IsUseDeprecatedTranslationSchemeDefault = element.Attributes.IsPropertyDefault("UseDeprecatedTranslationScheme");
      m_Page = element.Attributes.GetPropertyValue<string>("Page");
      m_IsPageDefault = element.Attributes.IsPropertyDefault("Page");
      m_Of = element.Attributes.GetPropertyValue<string>("Of");
      m_IsOfDefault = element.Attributes.IsPropertyDefault("Of");
    }

    internal void SaveTo(PatternInstanceElement element)
    {
      if (element == null) { throw new ArgumentNullException("element"); }
      if (element.Type != "Labels") { throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Labels")); }

      element.Initialize();

      // The serializing marker stays set while the attributes are written and is reset after the
      // last one.
      element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

      SaveAttribute(element, "UseDeprecatedTranslationScheme", m_UseDeprecatedTranslationScheme, m_IsUseDeprecatedTranslationSchemeDefault);
      SaveAttribute(element, "Page", m_Page, m_IsPageDefault);
      SaveAttribute(element, "Of", m_Of, m_IsOfDefault);
      InternalPath = element.InternalPath;
      element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
    }

    /// <summary>
    /// Skips a value that is flagged default or is null; for example, setting Page to null clears
    /// its default flag, but nothing is written for it.
    /// </summary>
    private void SaveAttribute(PatternInstanceElement element, String attName, Object attValue, bool isAttDefault)
    {
      if (!isAttDefault && attValue != null)
      {
        element.Attributes.SilentSetPropertyValue(attName, attValue);
      }
    }

    /// <summary>
    /// The copy is filled through the setters, so all three of its values are flagged non-default
    /// even when they were default in the source. Parent, ElementName and InternalPath are not
    /// copied, and ElementName stays "&lt;Unknown&gt;".
    /// </summary>
    public SettingsLabelsElement Clone()
    {
      return new SettingsLabelsElement
      {
        UseDeprecatedTranslationScheme = UseDeprecatedTranslationScheme,
        Page = Page,
        Of = Of
      };
    }
    IRaltaVioSettingsElement IRaltaVioSettingsElement.Clone()
    {
      return Clone();
    }

    #region GetElement

    /// <summary>
    /// An empty path resolves to this element. Because it has no children, any non-empty path
    /// throws and names its first segment.
    /// </summary>
    internal object GetElement(List<String> path)
    {
      if (path.Count == 0) { return this; }

      String childPath = path[0];
      throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", childPath, GetType()));
    }

    #endregion

    #region Object member overrides

    public override string ToString()
    {
      return "Labels";
    }

    #endregion
    public string InternalPath { get; internal set; }
  }
}

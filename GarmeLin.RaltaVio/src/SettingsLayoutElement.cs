/*
 * Adds a row number source setting to the layout element; assigning it clears
 * m_IsRowNumberSourceDefault, so the value counts as explicitly set.
 */
namespace GarmeLin.RaltaVio
{
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Objects;

  using GarmeLin.K2B.Common.Enums;

  partial class SettingsLayoutElement
  {
    private RowNumberSource m_RowNumberSource;

    public RowNumberSource RowNumberSource
    {
      get { return m_RowNumberSource; }
      set
      {
        m_RowNumberSource = value;
        m_IsRowNumberSourceDefault = false;
      }
    }
  }
}

/*
 * Holds a collection of context variable elements and passes variable definition and load-code
 * generation on to each item in collection order. Each item added is given the collection's parent
 * settings, and adding throws if Parent is still null. Parent must therefore be assigned before
 * any items are added.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Artech.Common.Collections;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common.SettingInterfaces;

namespace GarmeLin.RaltaVio
{
  public partial class SettingsContextElement : BaseCollection<SettingsContextVariableElement>, ISettingsContext
  {
    protected string m_ElementName;
    private RaltaVioSettings m_Parent;

    /// <summary>
    /// Passes the same dictionary to every variable in collection order, so a later variable sees
    /// any entries an earlier one added.
    /// </summary>
    public void DefineVariables(IDictionary<string, string> varDefinitionList)
    {
      foreach (SettingsContextVariableElement var in this)
      {
        var.DefineVariable(varDefinitionList);
      }
    }

    /// <summary>
    /// Each variable appends to the shared builder, so the generated code follows item order in the
    /// collection.
    /// </summary>
    public void AppendContextLoadCode(StringBuilder sb)
    {
      foreach (SettingsContextVariableElement var in this)
      {
        var.LoadCode(sb);
      }
    }

  }

  partial class SettingsContextElement
  {
    internal SettingsContextElement()
      : base()
    {
      Initialize();
    }

    private void Initialize()
    {
      m_ElementName = "<Unknown>";
      // Subscribing here, on the constructor path, routes every item added afterwards through
      // Collection_ItemAdded.
      ItemAdded += new System.EventHandler<CollectionItemEventArgs<SettingsContextVariableElement>>(Collection_ItemAdded);
    }


    internal string ElementName
    {
      get { return m_ElementName; }
      set { m_ElementName = value; }
    }

    public RaltaVioSettings Parent
    {
      get { return m_Parent; }
      internal set { m_Parent = value; }
    }

    /// <summary>
    /// Copies this collection's Parent onto the incoming item, so all items share the collection's
    /// settings root.
    /// </summary>
    private void Collection_ItemAdded(object sender, CollectionItemEventArgs<SettingsContextVariableElement> e)
    {
      if (Parent == null)
      {
        throw new PatternInstanceException("Parent of SettingsContextElement must be set before adding elements.");
      }

      e.Data.Parent = Parent;
    }

    #region Object member overrides

    public override string ToString()
    {
      return "Context";
    }

    #endregion

  }
}

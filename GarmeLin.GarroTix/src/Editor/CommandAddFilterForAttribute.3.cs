/*
 * Adds a filter entry to a pattern instance for the attribute this editor command runs on, and
 * decides when the command is shown and enabled. Query shows it only for elements under an
 * Attributes node of a WorkWith or SubWorkWith parent, and disables it once a query-displayed
 * filter already refers to the same object. Exec finds or creates the sibling Filter node, adds a
 * filterAttribute child, and lets subclasses adjust it through ConfigureFilter before type-based
 * defaults are set.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Artech.Udm.Framework;

using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix.Editor
{
  internal class CommandAddFilterForAttribute : PatternEditorCommand
  {
    public override string Text
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return Messages.CmdAddFilterForAttribute; }
    }

    #region CreateFilter
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Exec(CommandData cmdData)
    {
      // Takes the first Filter child of the grandparent; the null-conditional chain yields null if
      // any level is missing.
      PatternInstanceElement filters = BaseElement.Parent?.Parent?.Children?.OfType<PatternInstanceElement>().FirstOrDefault(c => c.Type == "Filter");
      if (filters == null && BaseElement.Parent.Type == "Attributes"
        && (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
      {
        // Creates the Filter node only in the same WorkWith/SubWorkWith context that Query
        // requires.
        filters = BaseElement.Parent.Parent.Children.AddNewElement("filter");
      }

      if (filters == null)
      {
        return;
      }

      //BaseElement is not necessarily an attribute but, if it is, we give support for hidden filters
      if (BaseElement.Attributes["attribute"] is Attribute attribute)
      {
        PatternInstanceElement filter = filters.Children.AddNewElement("filterAttribute");
        // An attribute named CustomerId gives a filter named CustomerId_Filter.
        filter.Attributes["name"] = attribute.Name + "_Filter";
        filter.Attributes["basedOn"] = attribute;

        // Runs after name and basedOn are set, so overrides can read them; the allValue and
        // filterType settings below replace any values an override gives those keys.
        ConfigureFilter(filter);

        if (attribute.GetPropertyValue<int>("ControlType") == 0)
        {
          filter.Attributes["allValue"] = true;
        }

        if (attribute.Type == (eDBType)6 || attribute.Type == (eDBType)12)
        {
          filter.Attributes["filterType"] = "DateRange";
        }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
    {

    }
    #endregion

    #region QueryStatus
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Query(CommandData cmdData, CommandStatus status)
    {
      base.Query(cmdData, status);

      if (BaseElement.Parent.Type == "Attributes"
        && (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
      {
        status.Visible(true);
        status.Enable(!FilterExistsForAttribute());
      }
      else
      {
        status.Visible(false);
        status.Enable(false);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual bool FilterExistsForAttribute()
    {
      var filters = BaseElement.Parent.Parent.Children.OfType<PatternInstanceElement>().FirstOrDefault(c => c.Type == "Filter");
      var att = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;
      if (filters != null)
      {
        // Only filterAttribute elements displayed in Query count, and a match needs both entity
        // key id and type to equal this element's attributeReference.
        return filters.SelectElements("//filterAttribute").Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Query)
          .Select(f => (f.Attributes["basedOnReference"] as KBObjectReference))
          .Any(k => k.EntityKey.Id == att.EntityKey.Id && k.EntityKey.Type == att.EntityKey.Type);
      }
      // With no Filter node nothing can match, so the command stays enabled.
      return false;
    }

    #endregion
  }

}

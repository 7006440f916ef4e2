/*
 * Adds a filter entry for an attribute element of a prompt in a pattern editor. Exec finds or
 * creates the prompt's filter element, appends a filterAttribute based on the selected attribute,
 * and then applies defaults. Query shows the command only for attributes under a prompt. It
 * disables the command when FilterExistsForAttribute finds a prompt-displayed filter on the same
 * attribute.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using GarmeLin.RaltaVio.Resources;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
  public override string Text => Messages.CmdAddFilterForAttribute;

  public override Image Image => LanviRa.Resources.Icons.Filters.ToBitmap();

  public override void Exec(CommandData cmdData)
  {
   PatternInstanceElement addFilter = null;
   var children = this.BaseElement.Parent?.Parent?.Children;
   if (children != null)
   {
    addFilter = ((IEnumerable<PatternInstanceElement>)children).FirstOrDefault<PatternInstanceElement>(c => c.Type == "Filter");
   }

   // A new filter element is created only when the selected element sits in the Attributes list of
   // a Prompt. In any other place, no filter is found or created and the command does nothing.
   if (addFilter == null)
   {
    if (this.BaseElement.Parent.Type == "Attributes" && this.BaseElement.Parent.Parent.Type == "Prompt")
    {
     addFilter = this.BaseElement.Parent.Parent.Children.AddNewElement("filter");
    }
   }

   if (addFilter == null)
   {
    return;
   }

   Jalnora.Genexus.Common.Objects.Attribute attribute = this.BaseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;
   if (attribute == null)
   {
    return;
   }

   PatternInstanceElement filterAttribute = addFilter.Children.AddNewElement("filterAttribute");
   filterAttribute.Attributes["name"] = attribute.Name;
   filterAttribute.Attributes["basedOn"] = attribute;
   // The hook runs after name and basedOn are set but before allValue and filterType. Those two
   // later assignments therefore override anything an override sets for them.
   this.ConfigureFilter(filterAttribute);

   // A ControlType of zero turns on the allValue option.
   if (attribute.GetPropertyValue<int>("ControlType") == 0)
   {
    filterAttribute.Attributes["allValue"] = true;
   }

   // Date and datetime attributes get a range filter instead of a single value.
   if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
   {
    filterAttribute.Attributes["filterType"] = "DateRange";
   }
  }

 protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
 { }

 public override void Query(CommandData cmdData, CommandStatus status)
 {
  base.Query(cmdData, status);

  if (this.BaseElement.Parent.Type == "Attributes" && this.BaseElement.Parent.Parent.Type == "Prompt")
  {
   status.Visible(true);
   // The command stays visible in a prompt but is disabled once a matching filter exists.
   status.Enable(!this.FilterExistsForAttribute());
   return;
  }

  status.Visible(false);
  status.Enable(false);
 }

 protected virtual bool FilterExistsForAttribute()
 {
  PatternInstanceElement filters = ((IEnumerable<PatternInstanceElement>)this.BaseElement.Parent.Parent.Children).FirstOrDefault<PatternInstanceElement>(c => c.Type == "Filter");

  if (filters == null)
  {
   return false;
  }

  KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;

  // Only filterAttribute elements whose displayIn is Prompt count. A match needs both the entity
  // key id and the type to equal those of the selected element's attributeReference.
  return filters.SelectElements("//filterAttribute").Where<PatternInstanceElement>(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Prompt)
.Select<PatternInstanceElement, KBObjectReference>(f => f.Attributes["basedOnReference"] as KBObjectReference)
  .Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
 }
};
}

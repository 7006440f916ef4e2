/*
 * Captures what a menu option needs from a work-with pattern element: the element's own name,
 * qualified name and description, plus the name, description and security settings of the
 * transaction held by its parent element.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Utils;
using System;
using System.Collections.Concurrent;
using System.Text;

namespace Jalnora.SELDAZO.Common.Metadata
{
  public class WorkWithMenuOption
  {
    public string ObjectName { get; }

    public string Description { get; }

    public string TransactionName { get; }

    public string TransactionDescription { get;  }

    public string EntitySecurityName { get;  }

    public bool HasSecurity { get; }

    public string QualifiedName { get; }

    public WorkWithMenuOption(PatternInstanceElement workWithElement)
    {
      // On any exception the error is logged and the object keeps the values set so far, with the
      // rest left null or false.
      try
      {
        Transaction trn = workWithElement.Parent.Attributes.GetPropertyValue<Transaction>("transaction");
        this.TransactionName = trn.Name;
        this.TransactionDescription = trn.Description;
        this.EntitySecurityName = EntitySecurityNameTrnProperty.Instance.GetValue(trn);
        this.HasSecurity = SecurityTrnProperty.Instance.GetValue(trn);
        this.ObjectName = workWithElement.Attributes.GetPropertyValue<string>("name");
        this.QualifiedName = ModuleHelper.GetQualifiedName(workWithElement.Instance.Parent, ObjectName);
        this.Description = workWithElement.Attributes.GetPropertyValue<string>("description");
      }
      catch (Exception ex)
      {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("Error creating metadata for work with element");
        sb.AppendLine("Instance: " + (workWithElement?.Instance?.QualifiedNameString ?? string.Empty));
        sb.AppendLine("Element path: " + (workWithElement?.InternalPath ?? string.Empty));
        // Each lookup in this message uses null-conditional access with an empty-string fallback,
        // so building the log text does not itself throw.
        sb.AppendLine("Transaction: " + (workWithElement?.Parent?.Attributes?.GetPropertyValue<Transaction>("transaction")?.QualifiedNameString ?? string.Empty));
        sb.AppendLine();
        LanviRa.Utils.ErrorHandler.ExceptionToAllLogs(sb.ToString(), ex, workWithElement.Instance.Model);
      }
    }
  }
}

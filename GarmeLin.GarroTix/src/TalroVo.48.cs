/*
 * Converts a legacy pattern instance, read as XML, into the current pattern's terms. It finds the
 * instance's main transaction, then walks the instance's levels, selections, views and tabs to
 * build a list of mappings between old and new names for the generated web panels, export and
 * report procedures, and multirow SDTs. Each name comes either from the old config file or from
 * the new PatternSettings. GetParentObject resolves the main transaction and stores it in
 * _mainTransactionObject before GetPatternInstanceToAppend reads it. Conversion messages go to a
 * date-keyed log or are attached as attributes on child elements of the instance XML.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Collections;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Udm.Framework;
using System.Xml;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using System.IO;
using System.Globalization;
using System.Reflection;
using GarmeLin.GarroTix.Properties;
using Artech.Common.Diagnostics;
using Artech.Architecture.UI.Framework.Packages;
using LanviRa.FileOperations;

namespace GarmeLin.GarroTix
{
  /// <summary>
  /// Keeps the model, the main transaction and the pattern instance to append to in fields that
  /// GetParentObject sets, so later calls rely on that call having run for the same instance.
  /// </summary>
  internal class TalroVo : PatternImportHelper
  {
    #region Methods Override

    public override Version InstanceVersion
    {
      get
      {
        // Reports 10.80 as the version of instances produced by this import.
        return new Version(10, 80);
      }
    }

    /// <summary>
    /// Returns null when the old instance has no /instance/transaction element or its name
    /// attribute is empty. Otherwise it returns the key of that transaction in the given model.
    /// </summary>
    public override Jalnora.Architecture.Common.Objects.KBObjectNameKey GetParentObject(Jalnora.Architecture.Common.Objects.KBModel model, Jalnora.Architecture.Common.Objects.Module baseModeule, OldInstanceFile oldInstanceFile)
    {
      #region Legacy instances

      XmlElement transactionElement;
      string mainTransactionName;

      transactionElement = (XmlElement)oldInstanceFile.Document.SelectSingleNode("/instance/transaction");
      // Runs before the early returns, so every call starts with an empty collection, even one
      // that ends up returning null.
      _autoLinkTransactionAttribute = new BaseCollection<AutoLinkTransactionAttribute>();
      currentModel = model;

      if (transactionElement == null)
      {
        return null;
      }

      mainTransactionName = transactionElement.GetAttributeValue("name"); ;

      if (string.IsNullOrEmpty(mainTransactionName))
      {
        return null;
      }

      // The reference is turned into a plain name before lookup, and the converted name is what
      // gets stored and used for the returned key.
      mainTransactionName = ConvertReferenceToName(mainTransactionName);
      this.mainTransactionName = mainTransactionName;

      this._mainTransactionObject = GetTransactionObject(mainTransactionName);
      // GetPatternInstanceToAppend works from _mainTransactionObject, so it must come after the
      // assignment above.
      patternInstanceToAppend = GetPatternInstanceToAppend(mainTransactionName);

      return new KBObjectNameKey(model, ObjClass.Transaction, new QualifiedName(mainTransactionName));

      #endregion
    }

    /// <summary>
    /// Builds the whole old-to-new name mapping list in document order. Unlike GetParentObject, it
    /// re-reads the main transaction node without a null check, so the node and its name attribute
    /// must exist or a NullReferenceException is raised.
    /// </summary>
    public Common.Collections.BaseCollection<ObjectTransformation> GetObjectsTransformationFromOldInstance(XmlDocument oldSettingsFile, PatternSettings newSettingsFile, OldInstanceFile oldInstanceFile)
    {
      Jalnora.Common.Collections.BaseCollection<ObjectTransformation> transformationList = new Jalnora.Common.Collections.BaseCollection<ObjectTransformation>();

      //Main transaction
      string transactionName = this.ConvertReferenceToName(oldInstanceFile.Document.SelectSingleNode("/instance/transaction").Attributes["name"].Value);
      Transaction transaction = this.GetTransactionObject(transactionName);

      // "//level" matches level elements at any depth, so the main level and subordinate levels
      // are handled by the same loop.
      foreach (XmlNode levelNode in oldInstanceFile.Document.SelectNodes("//level"))
      {
        string transactionNameFromInstance = levelNode.Attributes["name"].Value;

        foreach (XmlNode selectionNode in levelNode.SelectNodes("selection"))
        {
          string oldWorkWithName;

          // On the main transaction's own level the resolved name comes from the new settings; on
          // other levels it is "H" plus the selection name from the old config, so a config value
          // of "SelX" gives "HSelX".
          if (transactionName == transactionNameFromInstance)
          {
            oldWorkWithName = GeneXus90ConversionHelper.GetWorkWithNameFromNewSettings(newSettingsFile, transaction.Name);
          }
          else
          {
            oldWorkWithName = "H" + GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, transactionNameFromInstance);
          }

          // The name passed first to ObjectTransformation is always the old config name with "H"
          // added, whatever branch set oldWorkWithName.
          string newWorkWithName = GeneXus90ConversionHelper.GetSelectionNameFromConfig(oldSettingsFile, transactionNameFromInstance);
          ObjectTransformation workWihtTransformation = new ObjectTransformation("H" + newWorkWithName, ObjClass.WebPanel, 
                                                                                 oldWorkWithName, 
                                                                                 ObjectTransformation.K2BESGeneratedObjectType.WorkWith);
          transformationList.Add(workWihtTransformation);

          // Passes the unprefixed config name and the resolved name; isWorkWith is true, so any
          // Excel or Print mapping is keyed on the main transaction name.
          AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, selectionNode, newWorkWithName, oldWorkWithName, transactionName, true);
        }

        // A level gets an entity manager mapping only when it has a view, and tabs are parsed only
        // inside that view.
        XmlNode viewNode = levelNode.SelectSingleNode("view");
        if (viewNode != null)
        {
          string oldManagerName;

          if (transactionName == transactionNameFromInstance)
          {
            oldManagerName = GeneXus90ConversionHelper.GetEntityManagerNameFromNewSettings(newSettingsFile, transaction.Name);
          }
          else
          {
            oldManagerName = "H" + GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, transactionNameFromInstance);
          }

          string newManagerName = GeneXus90ConversionHelper.GetViewNameFromConfig(oldSettingsFile, transactionNameFromInstance);

          ObjectTransformation workWihtTransformation2 = new ObjectTransformation("H" + newManagerName,
                                                                                  ObjClass.WebPanel, oldManagerName, 
                                                                                  ObjectTransformation.K2BESGeneratedObjectType.EntityManager);
          transformationList.Add(workWihtTransformation2);

          

          #region Tabs Parsing
          // Only the types "Grid", "DefaultGrid" and "Tabular" add mappings; other types are
          // skipped. A tab without a type attribute raises a NullReferenceException.
          foreach (XmlNode tabNode in viewNode.SelectNodes("tabs/tab"))
          {
            if (tabNode.Attributes["type"].Value == "Grid" || tabNode.Attributes["type"].Value == "DefaultGrid")
            {
              XmlNode innerTransactionNode = tabNode.SelectSingleNode("transaction");
              // A DefaultGrid tab takes its transaction from a separate base instance file instead
              // of from its own child node.
              if (tabNode.Attributes["type"].Value == "DefaultGrid")
              {
                XmlDocument newInstance = new XmlDocument();
                // The base instance is expected next to the old instance, as
                // "<baseinstance>.GarroTix". A missing file aborts the whole conversion.
                string newInstanceFilePath = Path.Combine(instanceBasePath, tabNode.Attributes["baseinstance"].Value) +
                ".GarroTix";

                if (File.Exists(newInstanceFilePath))
                {
                  newInstance.Load(newInstanceFilePath);
                }
                else
                {
                  throw new ApplicationException("Default Grid instance " + newInstanceFilePath + "not found");
                }
                // If the base instance has no Pattern/instance/transaction node, this yields null
                // and the main transaction is used below.
                innerTransactionNode = newInstance.SelectSingleNode("Pattern/instance/transaction");
              }

              string gridTransactionName = String.Empty;
              Transaction gridTransaction = null;

              if (innerTransactionNode != null)
              {
                gridTransactionName = this.ConvertReferenceToName(innerTransactionNode.Attributes["name"].Value);
                gridTransaction = this.GetTransactionObject(gridTransactionName);
              }
              else
              {
                //If no transaction is configured at the tab, Main transaction is used.
                gridTransactionName = transactionName;
                gridTransaction = transaction;
              }

              string wcName = String.Empty;
              // When the tab's wcname equals the default name the old config would give, the name
              // from the new settings is used. A customised wcname keeps its own name with "H"
              // added.
              if (GeneXus90ConversionHelper.GetSubWorkWithNameFromConfig(oldSettingsFile, transactionName, gridTransactionName) == tabNode.Attributes["wcname"].Value)
              {
                wcName = GeneXus90ConversionHelper.GetSubWorkWithNameFromNewSettings(newSettingsFile, transaction.Name, gridTransaction.Name);
              }
              else
              {
                wcName = "H" + tabNode.Attributes["wcname"].Value;
              }

              ObjectTransformation workWihtTransformation3 = new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value,
                                                                                      ObjClass.WebPanel, wcName, ObjectTransformation.K2BESGeneratedObjectType.SubordinatedWorkWith);

              transformationList.Add(workWihtTransformation3);

              // isWorkWith is false, so export and report mappings are keyed on the tab's wcname,
              // not on the main transaction.
              AddGridObjectTransformation(transformationList, oldSettingsFile, newSettingsFile, tabNode, tabNode.Attributes["wcname"].Value, wcName, transactionName, false);
            }
            else if (tabNode.Attributes["type"].Value == "Tabular")
            {
              XmlNode innerTransactionNode = tabNode.SelectSingleNode("transaction");
              if (innerTransactionNode != null)
              {
                string paralelTrnName = this.ConvertReferenceToName(innerTransactionNode.Attributes["name"].Value);
                Transaction paralelTransaction = this.GetTransactionObject(paralelTrnName);

                // A Tabular tab pointing to another transaction becomes a parallel component. One
                // pointing to the main transaction, or with no transaction node, becomes a general
                // component.
                if (paralelTrnName != transactionName)
                {
                  string newParalelName = String.Empty;
                  string oldParalelName = GeneXus90ConversionHelper.GetParalelNameFromConfig(transactionName, paralelTrnName);

                  // The default parallel name is built from the two transaction names alone,
                  // without the config file, and a match switches to the new settings name.
                  if (tabNode.Attributes["wcname"].Value == oldParalelName)
                  {
                    newParalelName = GeneXus90ConversionHelper.GetParalelNameFromNewSettings(newSettingsFile, transaction.Name, paralelTransaction.Name);
                  }
                  else
                  {
                    newParalelName = "H" + tabNode.Attributes["wcname"].Value;
                  }

                  transformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, newParalelName, 
                                                                  ObjectTransformation.K2BESGeneratedObjectType.ParalelComponent));
                }
                else
                {
                  string wcName = String.Empty;
                  // This branch compares against the general name for the level's transaction,
                  // while the branch with no transaction node compares against the main
                  // transaction.
                  if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, transactionNameFromInstance) == tabNode.Attributes["wcname"].Value)
                  {
                    wcName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, transaction.Name);
                  }
                  else
                  {
                    wcName = "H" + tabNode.Attributes["wcname"].Value;
                  }

                  transformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, wcName,
                                                                  ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
                }
              }
              else
              {
                string wcName = String.Empty;
                if (GeneXus90ConversionHelper.GetGeneralNameFromConfig(oldSettingsFile, transactionName) == tabNode.Attributes["wcname"].Value)
                {
                  wcName = GeneXus90ConversionHelper.GetGeneralNameFromNewSettings(newSettingsFile, transaction.Name);
                }
                else
                {
                  wcName = "H" + tabNode.Attributes["wcname"].Value;
                }

                transformationList.Add(new ObjectTransformation("H" + tabNode.Attributes["wcname"].Value, ObjClass.WebPanel, wcName, 
                                                                ObjectTransformation.K2BESGeneratedObjectType.GeneralComponent));
              }
            }
          }
          #endregion
        }
      }

      return transformationList;
    }

    /// <summary>
    /// Adds up to three mappings for one grid: an Excel export procedure with a "P" prefix, a Print
    /// report procedure with an "R" prefix, and a multirow SDT. Each is added only when the grid
    /// node has the matching action.
    /// </summary>
    public void AddGridObjectTransformation(Common.Collections.BaseCollection<ObjectTransformation> transformationList, XmlDocument oldSettingsFile, PatternSettings newSettingsFile, XmlNode gridNode, string oldGridName, string newGridName, string mainTransactionName, bool isWorkWith)
    {
      if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Excel"))
      {
        // For a work-with grid the old export name is looked up from the main transaction. For a
        // subordinated grid it is looked up from oldGridName.
        if (isWorkWith)
        {
          transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName),
                                                  ObjectTransformation.K2BESGeneratedObjectType.Export));
        }
        else
        {
          transformationList.Add(new ObjectTransformation("P" + GeneXus90ConversionHelper.GetExcelReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetExportNameFromNewSettings(newSettingsFile, newGridName),
                                                  ObjectTransformation.K2BESGeneratedObjectType.Export));
        }
      }

      if (GeneXus90ConversionHelper.HasStandardReportAction(gridNode, "Print"))
      {
        if (isWorkWith)
        {
          transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, mainTransactionName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName),
                                              ObjectTransformation.K2BESGeneratedObjectType.Report));
        }
        else
        {
          transformationList.Add(new ObjectTransformation("R" + GeneXus90ConversionHelper.GetReportNameFromConfig(oldSettingsFile, oldGridName), ObjClass.Procedure, GeneXus90ConversionHelper.GetReportNameFromNewSettings(newSettingsFile, newGridName),
                                                ObjectTransformation.K2BESGeneratedObjectType.Report));
        }
      }

      if (GeneXus90ConversionHelper.HasSDTMultirowAction(gridNode))
      {
        // The SDT mapping links oldGridName plus "SDT" to newGridName, stripped of its web panel
        // prefix, plus "SDT".
        transformationList.Add(new ObjectTransformation(oldGridName + "SDT", ObjClass.SDT, GeneXus90ConversionHelper.Remove90WebPanelPrefix(newGridName) + "SDT", 
                                                        ObjectTransformation.K2BESGeneratedObjectType.MultiRowSDT));
      }
    }

    /// <summary>
    /// Always returns null, whatever arguments are given.
    /// </summary>
    public static Common.Collections.BaseCollection<ObjectTransformation> GetObjectsTransformationFromNewInstance(object oldSetttingsFile, object newSettingsFile, object oldInstanceFile)
    {
        return null;
    }
        #endregion

        #region Private Methods

    /// <summary>
    /// Uses the main transaction stored in _mainTransactionObject, so GetParentObject must have set
    /// it. The cast fails if that object is not a Transaction.
    /// </summary>
    public PatternInstance GetPatternInstanceToAppend(string trnName)
    {
      Transaction trn = (Transaction)_mainTransactionObject;
      return K2BPattern.EntityServices.Instance.GetModelInstanceFromEntity(trn);
    }

    /// <summary>
    /// Expects "garrotix.config" in instanceBasePath and throws ApplicationException when it is
    /// absent. GetBaseImagePath depends on this having loaded oldSettingsFile.
    /// </summary>
    protected void FindOldSettingsFile()
    {
      string configFileName = string.Empty;

      configFileName = Path.Combine(instanceBasePath, "garrotix.config");
      
      if (!File.Exists(configFileName))
      {
        throw new ApplicationException("Could not find old settings file, please place old settings file in " + instanceBasePath);
      }

      oldSettingsFile = new XmlDocument();
      oldSettingsFile.Load(configFileName);
    }

    protected string GetBaseImagePath()
    {
      // Raises a NullReferenceException if the config has no Config/ImagePath element below its
      // root.
      return oldSettingsFile.DocumentElement.SelectSingleNode("Config/ImagePath").InnerText;
    }

    //In 10.0 version LogManager is deprecated so we added this ugly hack to use it is certain platforms
    private void CreateLog()
    {
      // Logs are keyed by source and by today's date in the current UI culture's short date
      // pattern, so calls on different days, or under another culture, reach different logs.
      LoggingService.GetLog(this._logSource, DateTime.Now.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern));
    }

    private void ReleaseLog()
    {
      LoggingService.ReleaseLog(this._logSource, DateTime.Now.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern), true);
    }

    private void Log(string message)
    {
      // Each message fetches the log again by the same date key instead of keeping a reference.
      LoggingService.GetLog(this._logSource, DateTime.Now.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern)).Log(message);
    }

    private void LogWarning(string message)
    {
      LoggingService.GetLog(this._logSource, DateTime.Now.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern)).LogWarning(message);
    }

    /// <summary>
    /// Errors and warnings differ only in the child element name they write under the node.
    /// </summary>
    private void LogInstanceError(XmlNode node, string message)
    {
      LogInstance(node, message, "GeneXus90ErrorToFixInConversion");
    }

    private void LogInstanceWarning(XmlNode node, string message)
    {
      LogInstance(node, message, "GeneXus90WaringInConversion");
    }

    /// <summary>
    /// Creates the named child element with an empty errorMessage attribute the first time, then
    /// reuses it, so a node holds at most one element per kind with every message joined inside.
    /// </summary>
    private void LogInstance(XmlNode node, string message, string nodeName)
    {
      XmlNode errorMessageNode;

      errorMessageNode = node.SelectSingleNode(nodeName);

      if (errorMessageNode == null)
      {
        errorMessageNode = node.OwnerDocument.CreateElement(nodeName);
        errorMessageNode.Attributes.Append(node.OwnerDocument.CreateAttribute("errorMessage"));
        node.AppendChild(errorMessageNode);
      }

      // The first message replaces the empty value, and later ones are appended after a newline,
      // so "A" then "B" gives "A", a newline, then "B".
      if (errorMessageNode.Attributes["errorMessage"].Value == null || errorMessageNode.Attributes["errorMessage"].Value == string.Empty)
      {
        errorMessageNode.Attributes["errorMessage"].Value = message;
      }
      else
      {
        errorMessageNode.Attributes["errorMessage"].Value = errorMessageNode.Attributes["errorMessage"].Value + Environment.NewLine + message;
      }
    }

    #endregion
  }
}

/*
 * Builds, caches and renders per-instance security activities for Entity Services pattern
 * instances. RefreshCacheForInstance collects activities from custom actions and business analysis
 * views, and a work-with menu query, into two static dictionaries keyed by instance. The getters
 * take cacheLock and fill a missing entry on demand. RebuildInstanceCache clears the cache and
 * recomputes every instance of the model on a background worker.
 * K2BESActivity.AppendActivityLoadCode then writes each activity as generated-code lines that add
 * it to &ActivityList.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.Common.Metadata
{
  /// <summary>
  /// Immutable description of one security activity; PgmName is the only value normalized, so it is
  /// never null.
  /// </summary>
  public class K2BESActivity
  {
    public string EntityName { get; }
    public string TransactionName { get;  }
    public string TransactionDescription { get; }
    public string StandardActivityType { get;  }
    public string UserActivityType { get; }
    public string PgmName { get; }
    public string Caption { get;  }

    public K2BESActivity(string entityName, string transactionName,  string caption, string standardActivityType, string userActivityType, string pgmName)
    {
      this.EntityName = entityName;
      this.TransactionName = transactionName;
      this.StandardActivityType = standardActivityType;
      this.UserActivityType = userActivityType;
      this.PgmName = pgmName ?? string.Empty;
      this.Caption = caption;
    }

    /// <summary>
    /// Emits one item per call, appending lines to sb in a fixed order and ending with the Add to
    /// &amp;ActivityList. StandardActivityType is written unquoted, while names and
    /// UserActivityType are written as quoted strings with a leading "!". For example, a
    /// StandardActivityType of "K2BStandardActivityType.None" yields the line
    /// "&amp;ActivityItem.Activity.StandardActivityType =K2BStandardActivityType.None".
    /// </summary>
    public void AppendActivityLoadCode(StringBuilder sb, bool ignorePgmName)
    {
      sb.AppendLine("&ActivityItem = new K2BActivityList.K2BActivityListItem()");
      sb.AppendLine($"&ActivityItem.Activity.EntityName = !\"{EntityName}\"");
      sb.AppendLine($"&ActivityItem.Activity.TransactionName = !\"{TransactionName}\"");

      if (!string.IsNullOrEmpty(StandardActivityType))
      {
        sb.AppendLine($"&ActivityItem.Activity.StandardActivityType ={StandardActivityType}");
      }

      if (!string.IsNullOrEmpty(UserActivityType))
      {
        sb.AppendLine($"&ActivityItem.Activity.UserActivityType =!\"{UserActivityType}\"");
      }

      // ignorePgmName suppresses the program name even when one is set. An empty PgmName,
      // including one built from null, never emits this line.
      if (!string.IsNullOrEmpty(PgmName) && !ignorePgmName)
      {
        sb.AppendLine($"&ActivityItem.Activity.PgmName = !\"{PgmName}\"");
      }

      sb.AppendLine($"&ActivityItem.Activity.Description = {Strings.DelimitText(Caption)}");

      sb.AppendLine("&ActivityList.Add(&ActivityItem)");
    }
  }

  /// <summary>
  /// These dictionaries are guarded by cacheLock, since RebuildInstanceCache fills them on a background
  /// thread while callers may read them.
  /// </summary>
  public static class K2BESMetadataCache
  {
    /// <summary>
    /// Per-instance activity lists; readers receive copies through GetInstanceActivities.
    /// </summary>
    private readonly static Dictionary<EntityKey, List<K2BESActivity>> activitiesCache = new Dictionary<EntityKey, List<K2BESActivity>>();
    /// <summary>
    /// Per-instance deferred queries, not materialized lists.
    /// </summary>
    private readonly static Dictionary<EntityKey, IEnumerable<WorkWithMenuOption>> workWithActivityCache = new Dictionary<EntityKey, IEnumerable<WorkWithMenuOption>>();
    private readonly static object cacheLock = new object();

    public static void RefreshCacheForInstance(PatternInstance ins, bool force)
    {
      // The getters call this method while they already hold cacheLock; the C# lock is reentrant,
      // so the nested acquisition does not block.
      lock (cacheLock)
      {
      // An instance is computed once and reused until force is set or the cache is cleared.
      if (force || !activitiesCache.ContainsKey(ins.Key))
      {
        List<K2BESActivity> result = new List<K2BESActivity>();

        // User-action activities are added before business analysis views, which fixes their order
        // in the cached list.
        GenerateActivityForUserActions(result, ins, ins.Model);
        foreach (PatternInstanceElement businessAnalysisView in ins.PatternPart.SelectElements("//businessAnalysisView"))
        {
          AddBusinessAnalysisActivity(result, businessAnalysisView);
        }

        // With force set, this assignment replaces the earlier list rather than merging into it.
        activitiesCache[ins.Key] = result;
      }

      if (force || !workWithActivityCache.ContainsKey(ins.Key))
      {
        // The query is deferred, so each enumeration re-reads the pattern part and builds new
        // WorkWithMenuOption objects; only the query is cached.
        workWithActivityCache[ins.Key] = ins.PatternPart.SelectElements("//workWith[@includeInMenu='True']")
                            .Where(ww => ww.Children.All(c => c.Type != @"Parameters" || c.Children.Count == 0))
                            .Select(ww => new WorkWithMenuOption(ww));
      }
      }
    }

    public static void RebuildInstanceCache(KBModel model)
    {
      // RebuildInstanceCache returns before the rebuild runs, and no completion handler is
      // attached.
      System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker();
      backgroundWorker.DoWork += RebuildInstanceCache_DoWork;
      backgroundWorker.RunWorkerAsync(model);
    }

    /// <summary>
    /// A closed or missing KB leaves the current cache untouched.
    /// </summary>
    private static void RebuildInstanceCache_DoWork(object sender, DoWorkEventArgs e)
    {
      KBModel model = e.Argument as KBModel;
      if (model?.KB != null && model.KB.IsOpen)
      {
        // The cache is cleared before it is refilled, so readers can find an instance missing for
        // a while and compute it themselves.
        ClearCache();
        foreach (PatternInstance ins in PatternInstance.GetInstances(model, K2BPattern.EntityServices.Instance.Definition, PatternInstance.OpenOptions.Complete))
        {
          // Each call takes cacheLock separately, so readers can run between instances during a
          // rebuild.
          RefreshCacheForInstance(ins, true);
        }
      }
    }

    public static void ClearCache()
    {
      lock (cacheLock)
      {
        activitiesCache.Clear();
        workWithActivityCache.Clear();
      }
    }

    public static IEnumerable<WorkWithMenuOption> GetInstanceWWFormMenu(PatternInstance ins)
    {
      lock (cacheLock)
      {
        RefreshCacheForInstance(ins, false);

        // The indexer cannot miss here, because the refresh just above ran inside the same lock
        // and filled this key.
        return workWithActivityCache[ins.Key];
      }
    }

    public static List<K2BESActivity> GetInstanceActivities(PatternInstance ins)
    {
      lock (cacheLock)
      {
        RefreshCacheForInstance(ins, false);

        // Returns a copy so callers can change the list without touching the cache.
        return new List<K2BESActivity>(activitiesCache[ins.Key]);
      }
    }

    private static void AddBusinessAnalysisActivity(List<K2BESActivity> result, PatternInstanceElement businessAnalysisView)
    {
      bool hasSecurity = SecurityTrnProperty.Instance.GetValue(businessAnalysisView.Attributes);
      // A view without the security flag contributes no activity.
      if (hasSecurity)
      {
        var transactionName = TransactionNameProperty.Instance.GetValue(businessAnalysisView.Attributes);
        var activityName = ActivityNameProperty.Instance.GetValue(businessAnalysisView.Attributes);
        // The value is later prefixed with "K2BStandardActivityType.", so a value X becomes
        // K2BStandardActivityType.X, which AppendActivityLoadCode writes unquoted.
        var standardActivityType = StandardActivityTypeProperty.Instance.GetValue(businessAnalysisView.Attributes);
        var securityNameProperty = EntitySecurityNameTrnProperty.Instance.GetValue(businessAnalysisView.Attributes);
        var caption = businessAnalysisView.Attributes.GetPropertyValue<string>("objectName");

        // The caption is passed as both the caption and the program name.
        result.Add(new K2BESActivity(securityNameProperty, transactionName, caption, $@"K2BStandardActivityType.{standardActivityType}", activityName, caption));
      }
    }

    private static void GenerateActivityForUserActions(List<K2BESActivity> result, PatternInstance ins, KBModel model)
    {
      try
      {
        foreach (PatternInstanceElement action in ins.PatternPart.SelectElements("//action"))
        {
          string activityName = ActivityNameProperty.Instance.GetValue(action.Attributes);
          // Only custom actions with an activity name and no standard type get their own activity.
          if (!string.IsNullOrEmpty(activityName) && StandardActivityTypeProperty.Instance.GetValue(action.Attributes) == StandardActivityType.None)
          {
            // When the action has no gxobject, the program name is null, and the constructor turns
            // it into an empty string, so no PgmName line is generated.
            result.Add(new K2BESActivity(EntitySecurityNameTrnProperty.Instance.GetValue(action.Attributes),
                                         TransactionNameProperty.Instance.GetValue(action.Attributes),
                                         action.Attributes.GetPropertyValue<string>("caption"),
                                         "K2BStandardActivityType.None",
                                         activityName,
                                         action.Attributes.GetPropertyValue<KBObject>("gxobject")?.QualifiedName.ToString()));
          }
        }
      }
      catch (Exception e)
      {
        // The error is logged with the instance and parent transaction names before the exception
        // propagates to the refresh and its caller.
        LanviRa.Utils.ErrorHandler.ExceptionToAllLogs($@"There is an error when searching for user actions in {ins.Name} of trn {ins.Parent.Name}", e, model);
        // Rethrowing with throw e resets the stack trace to this line.
        throw e;
      }
    }
  }
}

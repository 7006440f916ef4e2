/*
 * Keeps a per-model cache of pattern-instance metadata: each instance's creation time and, per
 * transaction element, the transaction key, description attribute name, summary panel key and
 * entity managers with parameters. MetadataManager reads the cached Metadata through
 * MetadataModelProperty after checking the current model, and forwards instance add, delete and
 * transaction updates to it. Metadata fills itself lazily: lookups by transaction, attribute or
 * instance key load the missing instance on a miss and search again. Entries are keyed by instance
 * EntityKey in a ConcurrentDictionary.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Common.Metadata
{
  public static class MetadataManager
  {
    public static Metadata GetConsistentMetadataInstance(KBModel model)
    {
      // Called before every cached read, so each public operation of MetadataManager passes
      // through it.
      EventsHandlers.CheckCurrentModel(model);
      return new MetadataModelProperty().GetValue(model);
    }

    /// <summary>
    /// Any exception from construction is logged together with the model and turned into a null
    /// result instead of propagating.
    /// </summary>
    internal static Metadata SilentCreateMetadata(KBModel model)
    {
      try
      {
        return new Metadata(model);
      }
      catch (Exception ex)
      {
        LanviRa.Utils.ErrorHandler.ExceptionToAllLogs(ex, model);
      }
      return null;
    }

    public static void UpdateInstanceMetadata(PatternInstance patternInstance)
    {
      GetConsistentMetadataInstance(patternInstance.Model).AddInstance(patternInstance);
    }

    public static void DeleteInstanceMetadata(PatternInstance patternInstance)
    {
      GetConsistentMetadataInstance(patternInstance.Model).DeleteInstance(patternInstance);
    }

    public static void UpdateTransactionMetadata(Transaction transaction)
    {
      GetConsistentMetadataInstance(transaction.Model).UpdateTransactionDescriptionAttribute(transaction);
    }
  }

  public class InstanceMetadata
  {
    public DateTime CreationDate { get; set; }

    public List<TransactionMetadata> Transactions = new List<TransactionMetadata>();

  }

  public class TransactionMetadata
  {
    public EntityKey Key { get; set; }

    public string DescriptionAttributeName;

    //Used in Summarypanel
    public EntityKey EntitySummaryPanel;

    public List<EntityManagerMetadata> EntityManagers = new List<EntityManagerMetadata>();
  }

  public class EntityManagerMetadata
  {
    public string Name { get; set; }

    public List<EMParameterMetadata> Parameters = new List<EMParameterMetadata>();
  }

  public class EMParameterMetadata
  {
    public string Name { get; set; }

    public string BasedOnName { get; set; }
  }

  public class Metadata
  {
    private readonly KBModel currentModel;
    /// <summary>
    /// Keyed by PatternInstance.Key; AddInstance overwrites an entry, DeleteInstance removes one,
    /// and the lookup methods may add entries on a miss.
    /// </summary>
    private readonly System.Collections.Concurrent.ConcurrentDictionary<EntityKey, InstanceMetadata> Instances;

    internal Metadata(KBModel model)
    {
      currentModel = model;
      Instances = new ConcurrentDictionary<EntityKey, InstanceMetadata>();
    }

    public void DeleteInstance(PatternInstance instance)
    {
      InstanceMetadata instanceMetadata;
      // TryRemove makes deleting an instance that was never loaded a no-op.
      Instances.TryRemove(instance.Key, out instanceMetadata);
    }

    public void AddInstance(PatternInstance instance)
    {
      if (instance != null)
      {
        InstanceMetadata instanceMetadata = new InstanceMetadata();

        // The timestamp of the last Create entry in the instance's history for this model, or
        // DateTime.MinValue when there is none.
        instanceMetadata.CreationDate = instance.Model.KB.GetEntityHistoryByKeyModel(instance.Key, instance.Model).Where(i => i.Operation == Artech.Udm.Architecture.Common.HistoryOperation.Create).LastOrDefault()?.Timestamp ?? DateTime.MinValue;

        // Stored before its transactions are added and replacing any earlier entry, so re-adding
        // an instance rebuilds its metadata from scratch rather than merging.
        Instances[instance.Key] = instanceMetadata;
        // The // path selects transaction elements at any depth below the root, not only direct
        // children.
        foreach (PatternInstanceElement transactionElement in instance.PatternPart.RootElement.SelectElements("//transaction"))
        {
          AddTransactionToInstance(instanceMetadata, transactionElement);
        }
      }
    }

    public void AddTransactionToInstance(InstanceMetadata instanceMetadata, PatternInstanceElement transactionElement)
    {
      KBObjectReference transactionReference = transactionElement.Attributes.GetPropertyValue<KBObjectReference>("transactionReference");
      // A transaction element without a reference is skipped together with its entity managers.
      if (transactionReference != null)
      {
        TransactionMetadata transactionMetadata = new TransactionMetadata();
        transactionMetadata.Key = transactionReference.EntityKey;
        // Null when the root level has no description attribute.
        transactionMetadata.DescriptionAttributeName = (transactionReference.GetKBObject(currentModel) as Transaction).Structure.Root.DescriptionAttribute?.Name;
        // Null when the element has no entitySummary child.
        transactionMetadata.EntitySummaryPanel = transactionElement.SelectSingleElement("entitySummary")?.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference").EntityKey;
        instanceMetadata.Transactions.Add(transactionMetadata);
        foreach (PatternInstanceElement entityManagerElement in transactionElement.SelectElements("entityManager"))
        {
          AddEntityManagerInTransaction(transactionMetadata, entityManagerElement);
        }
      }
    }

    internal void UpdateTransactionDescriptionAttribute(Transaction transaction)
    {
      TransactionMetadata trnMetadata = GetTransactionMetadata(transaction);
      if (trnMetadata != null)
        trnMetadata.DescriptionAttributeName = transaction.Structure.Root.DescriptionAttribute?.Name;
    }

    public TransactionMetadata GetTransactionMetadata(Transaction trn)
    {
      // On a miss, the instance owning the transaction is loaded through the entity services and
      // the search repeated; a transaction with no owning instance yields null.
      if (Instances.Values.SelectMany(i => i.Transactions).FirstOrDefault(t => t.Key == trn.Key) == null)
      {
        PatternInstance instance = K2BPattern.EntityServices.Instance.GetInstance(trn);
        if (instance != null)
          AddInstance(instance);
      }

      return Instances.Values.SelectMany(i => i.Transactions).FirstOrDefault(t => t.Key == trn.Key);
    }

    public InstanceMetadata FindAttributeInMetadata(Artech.Genexus.Common.Objects.Attribute attribute)
    {
      // On a miss, transactions referencing the attribute that are not yet cached are loaded, then
      // the search runs again; if no instance matches, the result is null.
      if (Instances.Values.FirstOrDefault(i => i.Transactions.Any(t => t.DescriptionAttributeName == attribute.Name)) == null)
      {
        // Only direct references (depth 1) from the transaction class are followed, and the Where
        // drops keys already in the cache so known transactions are not reloaded.
        foreach (Transaction t in currentModel.GetReferencesTo(attribute.Key, 1, new Guid[] { Artech.Genexus.Common.ObjClass.Transaction })
                                              .Select((t) => t.From)
                                              .Where((k) => Instances.Values.SelectMany(i => i.Transactions).All((key) => key.Key != k))
                                              .Select((k) => Artech.Architecture.Common.Objects.KBObject.Get(currentModel, k) as Transaction))
        {
          GetTransactionMetadata(t);
        }
      }

      return Instances.Values.FirstOrDefault(i => i.Transactions.Any(t => t.DescriptionAttributeName == attribute.Name));
    }

    /// <summary>
    /// The transaction whose description attribute is named attributeName, or null when no
    /// instance holds such a transaction. Used by part 008 (GarmeLin.SELDAZO.Common).
    /// </summary>
    public Transaction GetTransactionFromDA(string attributeName, KBModel model)
    {
      Artech.Genexus.Common.Objects.Attribute attribute = Artech.Genexus.Common.Objects.Attribute.Get(model, attributeName);
      // An unknown attribute name returns null without touching the cache.
      if (attribute == null)
        return null;
      // The name is matched again inside the found instance because one instance can hold several
      // transactions.
      TransactionMetadata trnMetadata = FindAttributeInMetadata(attribute)?.Transactions.FirstOrDefault(t => t.DescriptionAttributeName == attribute.Name);
      return trnMetadata == null ? null : Artech.Architecture.Common.Objects.KBObject.Get(model, trnMetadata.Key) as Transaction;
    }

    public InstanceMetadata GetInstanceMetadata(EntityKey i)
    {
      // A missing key is loaded from the model; if it does not resolve to a PatternInstance,
      // AddInstance ignores the null and the indexer below throws KeyNotFoundException.
      if (!Instances.ContainsKey(i))
      {
        PatternInstance instance = Artech.Architecture.Common.Objects.KBObject.Get(currentModel, i) as PatternInstance;
        AddInstance(instance);
      }
      return Instances[i];
    }

    public void AddEntityManagerInTransaction(TransactionMetadata trnMetadata, PatternInstanceElement entityManagerElement)
    {
      EntityManagerMetadata emMetadata = new EntityManagerMetadata();
      emMetadata.Name = entityManagerElement.Attributes.GetPropertyValue<string>("name");
      trnMetadata.EntityManagers.Add(emMetadata);
      // A parameter whose basedOnReference cannot be resolved is reported as two error lines and
      // left out of Parameters, while the entity manager itself stays added.
      foreach (PatternInstanceElement emParameter in entityManagerElement.SelectElements("parameters/parameter"))
      {
        EMParameterMetadata emParameterMetadata = new EMParameterMetadata();
        emParameterMetadata.Name = emParameter.Attributes.GetPropertyValue<string>("name");
        try
        {
          emParameterMetadata.BasedOnName = emParameter.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference").GetName(currentModel);
          emMetadata.Parameters.Add(emParameterMetadata);
        }
        catch (Exception ex)
        {
          Artech.Architecture.Common.Services.CommonServices.Output.AddErrorLine(string.Format(LanviRa.Resources.Messages.ErrorBasedOnNotSetForEMParameter, emParameterMetadata.Name));
          Artech.Architecture.Common.Services.CommonServices.Output.AddErrorLine(string.Format(LanviRa.Resources.Messages.EntityServicesInstanceCannotBeLoadedAdditionalInformation, ex.Message));
        }
      }
    }
  }
}

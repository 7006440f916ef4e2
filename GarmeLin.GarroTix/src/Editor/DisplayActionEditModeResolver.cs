/*
 * Base for resolvers that default a display-action flag. Subclasses decide from the transaction
 * settings whether the flag is always true. Otherwise, the default is false for a work-with
 * element whose parent also holds an entity manager. For any other element, the default depends on
 * whether the related transaction's metadata lists entity managers.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using System.Linq;
using Jalnora.SELDAZO.Common.Metadata;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using GarmeLin.SELDAZO.Common.Resolvers;

namespace GarmeLin.GarroTix.Editor
{
	public abstract class DisplayActionEditModeResolver : IDefaultResolver
	{
		public abstract bool DisplayActionInEditModeIsAlwaysTrue(SettingsTransactionElement transactionElement); 

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PatternInstanceElementAttributes currentPatternElementAttributesInstance = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			PatternInstanceElement parent = currentPatternElementAttributesInstance.Element.Parent;
			KBModel model = (currentPatternElementAttributesInstance.Element.Instance as PatternInstance).Model;
			SettingsTransactionElement transaction = GarroTixSettings.Get(model).Transaction;

			// Starts as true, so the early returns below keep true unless it is changed first.
			value = true;
			if (DisplayActionInEditModeIsAlwaysTrue(transaction))
			{
				return true;
			}
			
			if (parent.Name == ElementTypes.WorkWith)
			{
				// For example, a work-with with an entity manager beside it defaults to false, and
				// a lone work-with defaults to true.
				if (parent.Parent.SelectElements(ElementTypes.EntityManager).Count > 0)
				{
					value = false;
					return true;
				}
				return true;
			}

			Transaction transactionParent = GarmeLin.SELDAZO.Common.Resolvers.ResolversBasicFunctions.FindRelatedTransaction(parent);
			if (transactionParent == null)
			{
				// With no related transaction, no default is reported.
				return false;
			}

			TransactionMetadata metadata = MetadataManager.GetConsistentMetadataInstance(model).GetTransactionMetadata(transactionParent);
			// True when metadata is missing or lists no entity managers. A transaction with at
			// least one entity manager gets false.
			value = metadata == null || !(metadata.EntityManagers.Any());
			return true;
		}

		public string[] GetDependencies()
		{
			// Edit mode is the declared dependency.
			return new string[] { PropertiesNames.EDIT_MODE };
		}
	}
}

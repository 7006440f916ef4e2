/*
 * Checks a pattern instance's references and settings, such as attribute references, ignored rule
 * templates, object visibility, popup after-actions and part names, before it is accepted. Each
 * check selects instance elements with XPath-like queries and adds errors or warnings to the
 * shared OutputMessages, positioned at the offending element. Every method except the searchable
 * warning returns whether its check passed, so a caller can combine the results.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Artech.Common;
using Artech.Common.Exceptions;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Objects;
using Artech.Common.Helpers.Types;
using Artech.Common.Name;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Helpers.PatternInstance;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Helpers.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Language.Handlers;
using Artech.Architecture.Language.Helpers.Expressions;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.Language.Parser.Grammar;
using Artech.Architecture.UI.Framework.Services;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Layout;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;

using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Objects;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Helpers.Transactions;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Parts.WWP;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Procedures;

using LanviRa.Utils;

using KBManager = Artech.Architecture.Common.Services.ServiceManager;

namespace GarmeLin.K2BESVal
{
	internal partial class K2BESInstanceValidator : PatternInstanceValidator
	{
		/// <summary>
		/// One cache is shared across all element kinds, so each attribute key is loaded and
		/// checked once per call even when many elements reference it. Problems with filter
		/// attributes are only warnings, and their results are discarded, so they never make the
		/// instance invalid.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ValidateAttributesReferencedByTables(PatternInstance instance, OutputMessages output)
		{
			bool isValid = true;
			Dictionary<EntityKey, bool> cache = new Dictionary<EntityKey, bool>();
			foreach (PatternInstanceElement filterAttElement in instance.SelectElements("//filterAttribute"))
			{
				ValidateAttributeReferencedByTable(cache, filterAttElement.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference"), filterAttElement, output, MessageLevel.Warning);
			}

			foreach (PatternInstanceElement simpleOrderElement in instance.SelectElements("//simpleOrder"))
			{
				// The call comes before "&& isValid" so every element is still checked and
				// reported after the first failure; the reverse order would short-circuit and skip
				// later calls.
				isValid = ValidateAttributeReferencedByTable(cache, simpleOrderElement.Attributes.GetPropertyValue<KBObjectReference>("attributeReference"), simpleOrderElement, output, MessageLevel.Error) && isValid;
			}

			foreach (PatternInstanceElement attElement in instance.SelectElements("//attribute"))
			{
				isValid = ValidateAttributeReferencedByTable(cache, attElement.Attributes.GetPropertyValue<KBObjectReference>("attributeReference"), attElement, output, MessageLevel.Error) && isValid;
			}

			foreach (PatternInstanceElement orderAttElement in instance.SelectElements("//order/attribute"))
			{
				isValid = ValidateAttributeReferencedByTable(cache, orderAttElement.Attributes.GetPropertyValue<KBObjectReference>("attributeReference"), orderAttElement, output, MessageLevel.Error) && isValid;
			}

			foreach (PatternInstanceElement controlInfoElement in instance.SelectElements("//controlInfo"))
			{
				// A controlInfo element carries two references, the attribute and the data type.
				// Each is converted from its EntityKey, and a null one is passed through, which
				// the check accepts.
				BasedOnReference attributeRef = AttributeProperty.PROPERTY_REFERENCE.GetValue(controlInfoElement.Attributes);
				BasedOnReference dataTypeRef = AttributeProperty.PROPERTY_DATA_TYPE_REFERENCE.GetValue(controlInfoElement.Attributes);
				isValid = ValidateAttributeReferencedByTable(cache, attributeRef != null ? new KBObjectReference(attributeRef.EntityKey) : null, controlInfoElement, output, MessageLevel.Error) && isValid;
				isValid = ValidateAttributeReferencedByTable(cache, dataTypeRef != null ? new KBObjectReference(dataTypeRef.EntityKey) : null, controlInfoElement, output, MessageLevel.Error) && isValid;
			}

			return isValid;
		}

		/// <summary>
		/// Returns true for a null reference or one that is not an Attribute, so only attribute
		/// references are ever rejected. The result per key is cached: false when the key does not
		/// load as an attribute, otherwise whether a table references it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ValidateAttributeReferencedByTable(Dictionary<EntityKey, bool> cache, KBObjectReference reference, PatternInstanceElement el, OutputMessages output, MessageLevel level)
		{
			if (reference != null && reference.Type == ObjClass.Attribute)
			{
				EntityKey key = reference.EntityKey;
				if (!cache.ContainsKey(key))
				{
					// The "as" cast gives null when the key loads as some other object or not at
					// all, and that key is then cached as failing.
					Jalnora.Genexus.Common.Objects.Attribute att = KBObject.Get(el.Instance.Model, key) as Jalnora.Genexus.Common.Objects.Attribute;
					if (att == null)
					{
						cache.Add(key, false);
					}
					else
					{
						cache.Add(key, KBObjectUtils.IsAttributeReferencedByTable(att));
					}
				}

				// Only the boolean is cached, so every element referencing a failing key gets its
				// own message. The object is loaded again for its name, and the key's string form
				// is used when nothing loads.
				if (!cache[key])
				{
					KBObject referencedObject = KBObject.Get(el.Instance.Model, key);
					output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.AttributeNotFoundInTable, referencedObject != null ? referencedObject.Name : key.ToString()), level, new PatternElementPosition(el)));
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Each transaction's ignoredRuleTemplates value is a comma-separated list; entries are
		/// trimmed and blanks dropped, so " A, ,B" yields "A" and "B". Every template that
		/// RuleTemplateManager does not know is reported, not just the first.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ValidateIgnoredRuleTemplates(PatternInstance instance, OutputMessages output)
		{
			bool isValid = true;
			foreach (PatternInstanceElement groupElement in instance.SelectElements("//transaction"))
			{
				foreach (string ruleTemplate in groupElement.Attributes.GetPropertyValue<string>("ignoredRuleTemplates").Split(',').Select(t => t.Trim()).Where(n => !string.IsNullOrEmpty(n)))
				{
					if (!RuleTemplateManager.TemplateExists(ruleTemplate))
					{
						output.Add(new OutputError(string.Format("Rule template for event {0} doesn't exist", ruleTemplate), MessageLevel.Error, new PatternElementPosition(groupElement)));
						isValid = false;
					}
				}
			}
			return isValid;
		}


		/// <summary>
		/// Two checks: a workWith part shown in the menu needs its generated object to be public,
		/// and a searchable transaction needs the instance's parent object to be public.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ValidateInvalidConfigurationForPrivateObjects(PatternInstance instance, OutputMessages output)
		{
			bool isValid = true;
			foreach (PatternInstanceElement workWithElement in instance.SelectElements("//workWith[@includeInMenu='True']"))
			{
				// Takes the first generated object whose type matches the part's based-on object;
				// a part based on a BusinessProcess also matches a generated Transaction. With no
				// match, the part is not checked.
				Jalnora.Architecture.Common.Objects.KBObject generatedObject = instance.GeneratedObjects.FirstOrDefault(obj => obj.Type == workWithElement.Part.BasedOnObject || (workWithElement.Part.BasedOnObject == ObjClass.BusinessProcess && obj.Type == ObjClass.Transaction));
				if (generatedObject != null && 
                    generatedObject.GetPropertyValue<Jalnora.Architecture.Common.ObjectVisibility>("ObjectVisibility") != Jalnora.Architecture.Common.ObjectVisibility.Public)
					{
					 output.Add(new OutputError(Messages.WorkWithPropertyContradiction, MessageLevel.Error, new PatternElementPosition(workWithElement)));
					 isValid = false;
					}
				}
			
			foreach (PatternInstanceElement transactionElement in instance.SelectElements("//transaction[@searchable='True']"))
			{
				Jalnora.Architecture.Common.Objects.KBObject generatedObject = instance.ParentObject;
				if (generatedObject != null &&
					generatedObject.GetPropertyValue<Jalnora.Architecture.Common.ObjectVisibility>("ObjectVisibility") != Jalnora.Architecture.Common.ObjectVisibility.Public)
				{
					output.Add(new OutputError("The transaction should be public when generating a Search web panel", MessageLevel.Error, new PatternElementPosition(transactionElement)));
					isValid = false;
				}
			}

			return isValid;
			}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ValidateAfterTrnActionForPopup(PatternInstance instance, OutputMessages output)
		{
			// Returns false at the first popup part whose afterInsert or afterUpdate is
			// "EntityManager", so at most one such error is reported per call. String.Equals is
			// false when the value is null, so a missing option passes.
			foreach (PatternInstanceElement workWithElement in instance.SelectElements("//workWith[@EditMode='PopUp'] | //subWorkWith[@EditMode='PopUp']"))
				{
					PatternInstanceElement modesElement = (PatternInstanceElement)workWithElement.SelectSingleElement("modes");
					string afterActionOption = (string)modesElement.Attributes.GetPropertyValue("afterInsert");
					if ((String.Equals(afterActionOption, "EntityManager")) == true)
					{
						output.Add(new OutputError(Messages.AfterTrnActionForPopup, MessageLevel.Error, new PatternElementPosition(modesElement)));
						return false;
					}
					
					// afterUpdate is reached only when afterInsert passed for this part.
					if((String.Equals((string)modesElement.Attributes.GetPropertyValue("afterUpdate"), "EntityManager")) == true)
						{
							output.Add(new OutputError(Messages.AfterTrnActionForPopup, MessageLevel.Error, new PatternElementPosition(modesElement)));
							return false;
						}
				}

				return true;
			}
			

		/// <summary>
		/// Part names must be unique across workWith, subWorkWith, general, paralelTransaction and
		/// entityManager elements together. The first element with a name is stored, and each later
		/// one is reported with both positions; three parts named "X" give two errors, each
		/// pointing back at the first.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ValidateUniqueGeneratedObjectNames(PatternInstance instance, OutputMessages output)
		{
			var isValid = true;

			var parts = instance.SelectElements("//workWith | //subWorkWith | //general | //paralelTransaction | //entityManager");
			var instanceNames = new Dictionary<string, PatternInstanceElement>();

			foreach (var p in parts)
			{
				var name = p.Attributes.GetPropertyValue<string>("name");

				if (instanceNames.ContainsKey(name))
				{
					isValid = false;
					output.Add(new OutputError(string.Format("There are more than one part with the same name '{0}'", name), MessageLevel.Error, new PatternElementPosition(instanceNames[name]), new PatternElementPosition(p)));
				}
				else
				{
					instanceNames.Add(name, p);
				}
			}

			return isValid;
		}
		/// <summary>
		/// Adds a warning only, and only when a searchable transaction exists and
		/// settings.AllowSearch is true; it does not change validity. Only the first matching
		/// transaction is reported.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void WarnIfSearchableSetAndNotAvailable(PatternInstance instance, GarroTixSettings settings, OutputMessages output)
		{
			var transaction = instance.SelectSingleElement("//transaction[@searchable='True']");
			if (transaction == null || !settings.AllowSearch)
			{
				return;
			}

			output.Add(new OutputError(Messages.SearchableUseOnlyForEntityManagerAvailableGx16, MessageLevel.Warning, new PatternElementPosition(transaction)));
		}

	}
}

/*
 * Each private check here scans the pattern instance's part with XPath-style selections, adds
 * OutputError entries to the shared OutputMessages and returns false when its rule is broken. Some
 * checks return at the first offending element, so only one error appears per run. Others keep
 * scanning and report every offender. ValidateAttributesReferencedByTables sends all attribute
 * references through ValidateAttributeReferencedByTable with one cache keyed by EntityKey, so each
 * attribute is resolved in the model once per call. WarnIfSearchableSetAndNotAvailable only adds a
 * warning and returns nothing.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Linq;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;

namespace GarmeLin.GarroTix {
	internal partial class K2BESInstanceValidator : PatternInstanceValidator {

		#region Private Methods
		/// <summary>
		/// Requires every variable that has a popOver child to be read-only. Only the first
		/// offending variable is reported, and the method returns false at once.
		/// </summary>
		private bool ValidatePopOverReadonly(PatternInstance instance, OutputMessages output) {
			foreach (PatternInstanceElement variable in instance.PatternPart.SelectElements("//variable/popOver")) {
				if (!variable.Parent.Attributes.GetPropertyValue<bool>("readOnly")) {
					// The message names the variable with a leading ampersand and points at the
					// variable element rather than its popOver child.
					output.Add(new OutputError(string.Format(Messages.PopOverReadonly, "&" + variable.Parent.Attributes["name"]), 
						MessageLevel.Error, 
						new PatternElementPosition(variable.Parent)));

					return false;
				}
			}

			return true;
		}
		/// <summary>
		/// Rejects TwoPane work-with or sub-work-with elements that have both an attributes section
		/// and a layoutContent section anywhere beneath them. The first such element ends the scan.
		/// </summary>
		private bool ValidateSecondaryView(PatternInstance instance, OutputMessages output) {
			foreach (PatternInstanceElement element in instance.PatternPart.SelectElements("//workWith[@EditMode='TwoPane'] | //subWorkWith[@EditMode='TwoPane']")) {
				PatternInstanceElement attribsWW = element.SelectSingleElement(".//attributes");
				PatternInstanceElement attribsLay = element.SelectSingleElement(".//layoutContent");

				// Having only one of the two sections is accepted; the error is raised only when
				// both are present.
				if (attribsWW != null && attribsLay != null) {
					output.Add(new OutputError(string.Format(Messages.SecondaryViewNotAvailableInTwoPane, element.Type, element.Attributes.GetPropertyValue<string>("name")),
							MessageLevel.Error,
							new PatternElementPosition(element)));

					return false;
				}
			}

			return true;
		}
		/// <summary>
		/// When an element has both an attributes section and a layoutContent section, their code
		/// values must differ. Both coded "Grid" fails, while "Grid" and "Cards" passes.
		/// </summary>
		private bool ValidateGridContentUniqueNames(PatternInstance instance, OutputMessages output) {
			foreach (PatternInstanceElement element in instance.PatternPart.SelectElements("//workWith | // subWorkWith")) {
				PatternInstanceElement attribsWW = element.SelectSingleElement(".//attributes");
				PatternInstanceElement attribsLay = element.SelectSingleElement(".//layoutContent");

				if (attribsWW != null && attribsLay != null && attribsWW.Attributes.GetPropertyValue<string>("code") == attribsLay.Attributes.GetPropertyValue<string>("code")) {
					output.Add(new OutputError(string.Format(Messages.ContentViewCodesMustBeDifferent,
							attribsWW.Attributes.GetPropertyValue<string>("code"), 
							element.Type, 
							element.Attributes.GetPropertyValue<string>("name")),
							MessageLevel.Error,
							new PatternElementPosition(element)));

					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Runs the table-reference check over each element kind that carries an attribute
		/// reference. All kinds share one cache, so an attribute used in several places is looked
		/// up once.
		/// </summary>
		private bool ValidateAttributesReferencedByTables(PatternInstance instance, OutputMessages output) {
			bool isValid = true;
			Dictionary<EntityKey, bool> cache = new Dictionary<EntityKey, bool>();
			foreach (PatternInstanceElement variable in instance.PatternPart.SelectElements("//filterAttribute")) {
				KBObjectReference attRef = variable.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference");
				// Filter attributes are reported only as warnings, and their outcome is not folded
				// into isValid, so they never make this method return false.
				ValidateAttributeReferencedByTable(cache, attRef, variable, output, MessageLevel.Warning);
			}
          
			foreach (PatternInstanceElement variable in instance.PatternPart.SelectElements("//simpleOrder")) {
				KBObjectReference attRef = variable.Attributes.GetPropertyValue<KBObjectReference>("attributeReference");
				isValid &= ValidateAttributeReferencedByTable(cache, attRef, variable, output, MessageLevel.Error);
			}

			foreach (PatternInstanceElement variable in instance.PatternPart.SelectElements("//attribute")) {
				KBObjectReference attRef = variable.Attributes.GetPropertyValue<KBObjectReference>("attributeReference");
				isValid &= ValidateAttributeReferencedByTable(cache, attRef, variable, output, MessageLevel.Error);
			}

			foreach (PatternInstanceElement variable in instance.PatternPart.SelectElements("//order/attribute")) {
				KBObjectReference attRef = variable.Attributes.GetPropertyValue<KBObjectReference>("attributeReference");
				isValid &= ValidateAttributeReferencedByTable(cache, attRef, variable, output, MessageLevel.Error);
			}

			// Each controlInfo has an item values property and an item descriptions property. When
			// set, each one is turned into a reference from its ObjKey and checked separately; an
			// unset property becomes a null reference, which passes.
			foreach (PatternInstanceElement controlInfo in instance.PatternPart.SelectElements("//controlInfo")) {
				var itemValues = GarmeLin.SELDAZO.Common.PropertyDefinitions.ItemValuesProperty.Instance.GetValue(controlInfo.Attributes);
				var itemDescriptions = GarmeLin.SELDAZO.Common.PropertyDefinitions.ItemDescriptionsProperty.Instance.GetValue(controlInfo.Attributes);

				isValid &= ValidateAttributeReferencedByTable(cache, itemValues != null ? new KBObjectReference(itemValues.ObjKey) : null, controlInfo, output, MessageLevel.Error);
				isValid &= ValidateAttributeReferencedByTable(cache, itemDescriptions != null ? new KBObjectReference(itemDescriptions.ObjKey) : null, controlInfo, output, MessageLevel.Error);
			}

			return isValid;
		}

		/// <summary>
		/// Returns true for a null reference or one that is not an attribute, so only attribute
		/// references are checked. The cache maps each key to whether the attribute exists and is
		/// referenced by a table; a key that does not resolve to an Attribute is cached as false.
		/// </summary>
		private bool ValidateAttributeReferencedByTable(Dictionary<EntityKey, bool> cache, KBObjectReference reference, PatternInstanceElement el, OutputMessages output, MessageLevel level) {
			if (reference != null && reference.Type == ObjClass.Attribute) {
				EntityKey key = reference.EntityKey;
				if (!cache.ContainsKey(key)) {
					Attribute att = KBObject.Get(el.Instance.Model, key) as Attribute;
					if (att == null) {
						cache.Add(key, false);
					}
					else {
						cache.Add(key, KBObjectUtils.IsAttributeReferencedByTable(att));
					}
				}

				// A false entry, whether cached earlier or just computed, adds one message at the
				// caller's level for this element.
				if (!cache[key]) {
					// The object is fetched again only for its name; if it is not found, the key's
					// string form is shown instead.
					output.Add(new OutputError(string.Format(Messages.AttributeNotFoundInTable, KBObject.Get(el.Instance.Model, key)?.Name ?? key.ToString()),
							level,
							new PatternElementPosition(el)));
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Checks every transaction's comma-separated ignoredRuleTemplates list. Entries are
		/// trimmed and blanks are dropped, so "a, ,b" yields "a" and "b". Each invalid name gets
		/// its own error, positioned at the transaction.
		/// </summary>
		private bool ValidateIgnoredRuleTemplates(PatternInstance instance, OutputMessages output) {
			bool valid = true;
			foreach (var ele in instance.PatternPart.SelectElements("//transaction")) {
				foreach (string rule in ele.Attributes.GetPropertyValue<string>("ignoredRuleTemplates").Split(',').Select(n => n.Trim()).Where(n => !string.IsNullOrEmpty(n))) {
					if (!GarmeLin.SELDAZO.Common.Helper.RuleNameIsValid(rule)) {
						output.Add(new OutputError(string.Format(Messages.IgnoredRuleNameIsNotValid, rule), 
							MessageLevel.Error, 
							new PatternElementPosition(ele)));
						valid = false;
					}
				}
			}

			return valid;
		}

		/// <summary>
		/// Applies two visibility rules and reports every violation: a work-with included in the
		/// menu must generate a public object, and a searchable transaction needs a public parent
		/// object.
		/// </summary>
		private bool ValidateInvalidConfigurationForPrivateObjects(PatternInstance instance, OutputMessages output) {
			bool valid = true;
			foreach (PatternInstanceElement ww in instance.PatternPart.SelectElements("//workWith[@includeInMenu='True']")) {
				// The generated object is matched by the work-with's name attribute; if no
				// generated object has that name, the rule is skipped.
				KBObject generated = instance.GeneratedObjects.FirstOrDefault(obj => obj.Name == ww.Attributes.GetPropertyValue<string>("name"));
				if (generated != null && generated.GetPropertyValue<ObjectVisibility>("ObjectVisibility") != ObjectVisibility.Public) {
					output.Add(new OutputError(Messages.IncludeInMenuOnlyForPublicObjects, 
						MessageLevel.Error, 
						new PatternElementPosition(ww)));
					valid = false;
				}
			}

			// The check reads instance.Parent rather than the transaction element, so every
			// searchable transaction element gets the same outcome.
			foreach (PatternInstanceElement search in instance.PatternPart.SelectElements("//transaction[@searchable='True']")) {
				KBObject parent = instance.Parent;
				if (parent != null && parent.GetPropertyValue<ObjectVisibility>("ObjectVisibility") != ObjectVisibility.Public) {
					output.Add(new OutputError(Messages.SearchableOnlyForPublicObjects,
						MessageLevel.Error,
						new PatternElementPosition(search)));
					valid = false;
				}
			}

			return valid;
		}

		/// <summary>
		/// In PopUp edit mode, navigating to the entity manager after an insert or an update is
		/// rejected. The first hit returns false, and the error points at the modes element.
		/// </summary>
		private bool ValidateAfterTrnActionForPopup(PatternInstance instance, OutputMessages output) {
			foreach (PatternInstanceElement element in instance.PatternPart.SelectElements("//workWith[@EditMode='PopUp'] | //subWorkWith[@EditMode='PopUp']")) {
				PatternInstanceElement attribsWW = element.SelectSingleElement("modes");
				if ((string) attribsWW.Attributes["afterInsert"] == "EntityManager") {
					output.Add(new OutputError(Messages.EntityManagerNavigationNotAvailableInPopupEditMode,
							MessageLevel.Error,
							new PatternElementPosition(attribsWW)));

					return false;
				}

				if ((string)attribsWW.Attributes["afterUpdate"] == "EntityManager") {
					output.Add(new OutputError(Messages.EntityManagerNavigationNotAvailableInPopupEditMode,
							MessageLevel.Error,
							new PatternElementPosition(attribsWW)));

					return false;
				}
			}

			return true;
		}
		/// <summary>
		/// Names of the listed object-producing elements must be unique within the instance. The
		/// first element with a name is kept, and each later duplicate reports both positions.
		/// Three elements named "A" therefore give two errors, each citing the first.
		/// </summary>
		private bool ValidateUniqueGeneratedObjectNames(PatternInstance instance, OutputMessages output) {
			bool valid = true;
			Dictionary<string, PatternInstanceElement> names = new Dictionary<string, PatternInstanceElement>();
			foreach (PatternInstanceElement objectElement in instance.PatternPart.SelectElements("//workWith | //subWorkWith | //general | //paralelTransaction | //entityManager")) {
				string objectName = objectElement.Attributes.GetPropertyValue<string>("name");

				if (names.ContainsKey(objectName)) {
					output.Add(new OutputError(string.Format(Resources.Messages.ObjectNameDuplicatedInInstance, objectName), 
						MessageLevel.Error, 
						new PatternElementPosition(names[objectName]),
						new PatternElementPosition(objectElement)));
					valid = false;
				}
				else {
					names.Add(objectName, objectElement);
				}
			}

			return valid;
		}

		/// <summary>
		/// When universal search is disabled in the settings, flags the first transaction marked
		/// searchable. This is a warning only and does not affect validity.
		/// </summary>
		private void WarnIfSearchableSetAndNotAvailable(PatternInstance instance, GarroTixSettings settings, OutputMessages output) {
			if (!settings.Transaction.EnableUniversalSearch) {
				PatternInstanceElement search = instance.PatternPart.SelectSingleElement("//transaction[@searchable='True']");
				if (search != null) {
					output.Add(new OutputError(Messages.SearchableNotEnabledInSettings, 
						MessageLevel.Warning, 
						new PatternElementPosition(search)));
				}
			}
		}

		/// <summary>
		/// Fails when the parent is a Transaction that also has an instance of the pattern
		/// identified by WorkWithGUID. The error's position is a help page link rather than an
		/// element. Parents that are not transactions pass.
		/// </summary>
		private bool ValidateWorkWithNotApplied(PatternInstance instance, OutputMessages output) {
			Transaction parent = instance.Parent as Transaction;
			if (parent != null && PatternInstance.Get(parent, LanviRaPatternsConstants.PatternsGuids.WorkWithGUID) != null) {
				output.Add(new OutputError(string.Format(Messages.EntityServicesCannotBeAppliedWhenWWApplied, parent.Name),
					MessageLevel.Error,
					new UrlPosition(@"http://wiki.example/docs/servlet/hwikibypageid?20199", "How to convert instances")));

				return false;
			}

			return true;
		}

		/// <summary>
		/// Within each work-with or sub-work-with, an attribute may not appear both as a filter
		/// attribute and among the layoutContent attributes. The names resolved from layout
		/// references are compared with each filter attribute's name, and every clash is reported.
		/// </summary>
		private bool ValidateDynamicLayoutAttrbiutesSectionAttributeNames(PatternInstance instance, OutputMessages output) {
			bool valid = true;
			foreach (PatternInstanceElement element in instance.PatternPart.SelectElements("//workWith | //subWorkWith")) {
				// The query is deferred, so the names are resolved again for each filter attribute
				// compared against them.
				IEnumerable<string> dynamicLayoutAttributes = element.SelectElements("./layoutContent/layoutAttributes/attribute").Select(e => e.Attributes.GetPropertyValue<KBObjectReference>("attributeReference").GetName(instance.Model));

				foreach (PatternInstanceElement filterAttribute in element.SelectElements("./filter/filterAttribute")) {
					string attName = filterAttribute.Attributes.GetPropertyValue<string>("name");
					if (dynamicLayoutAttributes.Contains(attName)) {
						output.Add(new OutputError(string.Format(Messages.AttributeCannotBeIncludedInAttributesBecauseAFilterExists, attName),
							new PatternElementPosition(filterAttribute)));
						valid = false;
					}
				}
			}

			return valid;
		}

		/// <summary>
		/// Hands each queryObject's additional-conditions text to the shared business-analysis
		/// validator, which writes its own messages. An unset property passes null on.
		/// </summary>
		private bool ValidateQueryAdditionalConditions(PatternInstance instance, OutputMessages output) {
			var isValid = true;
			foreach (PatternInstanceElement element in instance.PatternPart.SelectElements("//queryObject")) {
				isValid &= Jalnora.SELDAZO.Common.BusinessAnalysisView.Validate.AdditionalConditions(QueryAdditionalConditionsProperty.Instance.GetValue(element.Attributes)?.StrCode, output,
					new PatternElementPosition(element));
			}

			return isValid;
		}

		/// <summary>
		/// Validates each queryObject's referenced query object with the same shared validator. The
		/// results are ANDed, so every element is still validated after a failure.
		/// </summary>
		private bool ValidateQueryObjectNotNull(PatternInstance instance, OutputMessages output) {
			var isValid = true;
			foreach (PatternInstanceElement element in instance.PatternPart.SelectElements("//queryObject")) {
				isValid &= Jalnora.SELDAZO.Common.BusinessAnalysisView.Validate.QueryObject((KBObjectReference)QueryObjectProperty.Instance.GetValue(element.Attributes), output,
					new PatternElementPosition(element));
			}

			return isValid;
		}

		/// <summary>
		/// Included layout variables must have their source reference filled: an Attribute source
		/// needs an attributeReference, and a Variable source needs a basedOnReference. Variables
		/// that are not included, or that have any other source value, are not checked. Every
		/// failure is reported.
		/// </summary>
		private bool ValidateLayoutVariables(PatternInstance instance, OutputMessages output) {
			var isValid = true;
			foreach (PatternInstanceElement variable in instance.PatternPart.SelectElements("//layoutVariable")) {
				switch (variable.Attributes.GetPropertyValue<string>("source")) {
					case "Attribute":
						if (variable.Attributes.GetPropertyValue<KBObjectReference>("attributeReference") == null && variable.Attributes.GetPropertyValue<bool>("include")) {
							output.Add(new OutputError(Messages.AttributeCannotBeEmpty,
									MessageLevel.Error,
									new PatternElementPosition(variable)));

							isValid = false;
						}
						break;

					case "Variable":
						if (variable.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference") == null && variable.Attributes.GetPropertyValue<bool>("include")) {
							output.Add(new OutputError(Messages.BasedOnCannotBeEmpty,
									MessageLevel.Error,
									new PatternElementPosition(variable)));
							isValid = false;
						}
						break;
				}
			}

			return isValid;
		}
		#endregion

	}
}

/*
 * Static helpers for building GeneXus knowledge-base objects: reading control properties of typed
 * objects, classifying data types, turning reference strings into KB objects, and composing title
 * expressions for attributes. Item reads ControlType, EditAutocomplete, InputType and
 * ControlValues from a PropertiesObject and hands them to the outer classification methods. The
 * GetAttributeDescriptionExpression overloads chain from transaction and attribute to the
 * transaction attribute, pick a title type, and through RequiresItemDescriptions may swap in the
 * attribute named by ItemDescriptions before building the expression. Beyond the two read-only
 * control arrays no state is shared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.IO;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils;
using ATT = Artech.Genexus.Common.Properties.ATT;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using CustomTypes = Artech.Genexus.Common.CustomTypes;
using TransactionAttribute = Artech.Genexus.Common.Parts.TransactionAttribute;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static partial class Helpers
	{
		/// <summary>
		/// Dynamic combo, dynamic list and suggest controls of the LanviRa kind, grouped for
		/// add-item handling.
		/// </summary>
		public static readonly LanviRaControlType_Enum[] ControlsWithAddItem = new[] { LanviRaControlType_Enum.DynamicComboBoxLanviRa, LanviRaControlType_Enum.DynamicListBoxLanviRa, LanviRaControlType_Enum.SuggestLanviRa };
		/// <summary>
		/// Same group without SuggestLanviRa, used for search handling.
		/// </summary>
		public static readonly LanviRaControlType_Enum[] ControlsWithSearch = new[] { LanviRaControlType_Enum.DynamicComboBoxLanviRa, LanviRaControlType_Enum.DynamicListBoxLanviRa };

		public static class Item
		{
			/// <summary>
			/// Casts to PropertiesObject, so another ITypedObject kind throws InvalidCastException;
			/// the three integers are reinterpreted as enums and classified by the outer
			/// IsDynamicControlInfo.
			/// </summary>
			public static bool IsDynamicControlInfo(ITypedObject typedObject)
			{
				PropertiesObject propertiesObject = (PropertiesObject)typedObject;

				int controlType = propertiesObject.GetPropertyValue<int>("ControlType");
				int suggest = propertiesObject.GetPropertyValue<int>("EditAutocomplete");
				int inputType = propertiesObject.GetPropertyValue<int>("InputType");

				return Helpers.IsDynamicControlInfo((LanviRaControlType_Enum)controlType, (ATT.Suggest_Enum)suggest, (ATT.InputType_Enum)inputType);
			}

			public static int TypedObjectControlType(ITypedObject typedObject)
			{
				return ((PropertiesObject) typedObject).GetPropertyValue<int>("ControlType");
			}

			public static CustomTypes.CT_GXTXVAL_type TypedObjectValues(ITypedObject typedObject)
			{
				return ((PropertiesObject)typedObject).GetPropertyValue<CustomTypes.CT_GXTXVAL_type>("ControlValues");
			}

			/// <summary>
			/// Succeeds only when ControlValues holds exactly two entries whose values are "true"
			/// and "false" in any casing; keys become descriptions. E.g. {Yes:"True", No:"false"}
			/// gives Yes and No, while three entries or two "true" values return false.
			/// </summary>
			public static bool HasTrueAndFalseValue(ITypedObject typedObject, out string trueDescription, out string falseDescription)
			{
				trueDescription = string.Empty;
				falseDescription = string.Empty;

				CustomTypes.CT_GXTXVAL_type control = TypedObjectValues(typedObject);
				if (control != null)
				{
					if (control.Data != null && control.Data.Count == 2)
					{
						foreach (KeyValuePair<string, string> keyValuePair in control.Data)
						{
							if (keyValuePair.Value.ToLowerInvariant() == "true")
								trueDescription = keyValuePair.Key;
							else if (keyValuePair.Value.ToLowerInvariant() == "false")
								falseDescription = keyValuePair.Key;
						}
					}
				}

				// An empty key counts as missing, so an entry with an empty description makes the
				// result false.
				if (!string.IsNullOrEmpty(trueDescription) && !string.IsNullOrEmpty(falseDescription))
					return true;
				else
					return false;
			}

			public static bool IsControlInfo(ITypedObject typedObject, int ControlType_Value)
			{
				return TypedObjectControlType(typedObject) == ControlType_Value;
			}
		}

		/// <summary>
		/// The literal "&lt;default&gt;" (case-sensitive here) picks the fallback; anything else
		/// must parse with bool.TryParse, which ignores case, or ApplicationException is thrown.
		/// </summary>
		public static bool ValidValue(string localValue, bool defaultValue)
		{
			if (localValue == "<default>")
				return defaultValue;

			bool ret;
			if (bool.TryParse(localValue, out ret))
				return ret;

			throw new ApplicationException("Type conversion error.");
		}

		/// <summary>
		/// Unlike the bool overload, matches "&lt;default&gt;" ignoring case, and returns any other
		/// string unchanged.
		/// </summary>
		public static string ValidValue(this string localValue, string defaultValue)
		{
			return LanviRa.Utils.Helpers.Strings.EqualsIgnoreCase(localValue, "<default>") ? defaultValue : localValue;
		}

		/// <summary>
		/// Null or unparsable key strings give null; a parsed key returns whatever KBObject.Get
		/// finds in the model.
		/// </summary>
		public static KBObject GetKBObjectFromEntityKeyString(string entityKeyString, KBModel model)
		{
			EntityKey entityKey;
			if (entityKeyString != null && EntityKey.TryParse(entityKeyString, out entityKey))
				return KBObject.Get(model, entityKey);

			return null;
		}

		/// <summary>
		/// Shows the prompt text both when there is no reference and when it resolves to no object.
		/// </summary>
		public static string GetQueryNodeDescription(KBObjectReference queryObjectReference, KBModel model)
		{
			if (queryObjectReference != null)
			{
				KBObject queryObject = queryObjectReference.GetKBObject(model);
				if (queryObject != null)
					return queryObject.Name + " - " + queryObject.Description;
			}

			return "Select a query object";
		}

		/// <summary>
		/// bool.ToString writes True or False with a capital letter.
		/// </summary>
		public static string GetPropertyObjectString(string propertyName, bool propertyValue)
		{
			return GetPropertyObjectString(propertyName, propertyValue.ToString());
		}

		/// <summary>
		/// Only the value is escaped with SecurityElement.Escape; the name is inserted as given.
		/// E.g. ("Width", 10) gives
		/// &lt;Property&gt;&lt;Name&gt;Width&lt;/Name&gt;&lt;Value&gt;10&lt;/Value&gt;
		/// &lt;/Property&gt;.
		/// </summary>
		public static string GetPropertyObjectString(string propertyName, string propertyValue)
		{
			string result = "<Property><Name>" + propertyName + "</Name><Value>" + SecurityElement.Escape(propertyValue) + "</Value> </Property>";
			return result;
		}

		public static string GetPropertyObjectString(string propertyName, int propertyValue)
		{
			return GetPropertyObjectString(propertyName, propertyValue.ToString());
		}

		public static bool IsStringITypedObject(this ITypedObject iTyped)
		{
			return IsStringDataType(iTyped.Type);
		}

		public static bool IsTimeBasedTypedObject(ITypedObject iTyped)
		{
			return IsTimeBasedDataType(iTyped.Type);
		}

		/// <summary>
		/// CHARACTER, VARCHAR and LONGVARCHAR form the string family.
		/// </summary>
		public static bool IsStringDataType(eDBType type)
		{
			switch (type)
			{
				case eDBType.CHARACTER:
				case eDBType.VARCHAR:
					return true;
			}
			return type == eDBType.LONGVARCHAR;
		}

		public static bool IsTimeBasedDataType(eDBType dataType)
		{
			return dataType == eDBType.DATE || dataType == eDBType.DATETIME;
		}

		/// <summary>
		/// Types must be equal; NUMERIC must also agree on length, sign and decimals, strings on
		/// length only, and other types match on type alone. E.g. NUMERIC length 10 with 2 decimals
		/// against 0 decimals fails.
		/// </summary>
		public static bool MatchExactDataType(ITypedObject typedObject, ITypedObject typeToMatch)
		{
			if (typedObject.Type != typeToMatch.Type)
				return false;

			if (typedObject.Type == eDBType.NUMERIC)
				return typedObject.Length == typeToMatch.Length &&
						typedObject.Signed == typeToMatch.Signed &&
						typedObject.Decimals == typeToMatch.Decimals;

			if (IsStringDataType(typedObject.Type))
				return typedObject.Length == typeToMatch.Length;

			return true;
		}

		public static bool SupportsFamilyDataType(ITypedObject typedObject)
		{
			return IsStringDataType(typedObject.Type) || IsTimeBasedDataType(typedObject.Type);
		}

		/// <summary>
		/// Looser than MatchExactDataType: equal types, both strings, or both DATE/DATETIME. E.g.
		/// CHARACTER against LONGVARCHAR matches, DATE against NUMERIC does not.
		/// </summary>
		public static bool MatchFamilyDataType(ITypedObject typedObject, ITypedObject typeToMatch)
		{
			if (typedObject.Type == typeToMatch.Type ||
				(IsStringDataType(typedObject.Type) && IsStringDataType(typeToMatch.Type)) ||
				(IsTimeBasedDataType(typedObject.Type) && IsTimeBasedDataType(typeToMatch.Type)))
				return true;

			return false;
		}

		/// <summary>
		/// Rejects null, empty and any value containing a space; tabs and other whitespace pass.
		/// </summary>
		public static bool ValidatePermissionPrefix(string value)
		{
			return !string.IsNullOrEmpty(value) && !value.Contains(" ");
		}

		/// <summary>
		/// Reads the Template attribute of the WebForm part under the Transaction entry of
		/// GenexusTemplates.xml in the packages path; any exception, such as a missing file or
		/// node, yields an empty string.
		/// </summary>
		public static string GetGeneXusWebFormProviderData()
		{
			try
			{
				string packagesPath = PathHelper.PackagesPath;
				string targetPath = Path.Combine(packagesPath, "GenexusTemplates.xml");

				XmlDocument doc = new XmlDocument();
				doc.Load(targetPath);

				string templateName = doc.SelectSingleNode("Defaults")
										.SelectSingleNode(@"KBObject[@Type=""Transaction""]")
										.SelectSingleNode(@"KBObjectPart[@Type=""WebForm""]")
										.Attributes["Template"].Value.ToString();

				return templateName;
			}
			catch (Exception)
			{
				return string.Empty;
			}
		}
		/// <summary>
		/// Accepts a value containing a double quote or plus sign before any lookup; otherwise it
		/// must name an attribute in the model.
		/// </summary>
		public static bool ValidateStringValue(string value, KBModel model)
		{
			return value.Contains("\"") || value.Contains("+") || KBObject.Get(model, ObjClass.Attribute, new QualifiedName(value)) != null;
		}
		public static string GetAttributeDescriptionExpression(TransactionAttribute trnAtt, bool isTitle, bool forceEdit)
		{
			DynamicDescriptionResolver.AttributeTitleTypes titleType = DynamicDescriptionResolver.GetAttributeTitleType(trnAtt, isTitle);
			return GetAttributeDescriptionExpression(titleType, trnAtt, forceEdit);
		}
		/// <summary>
		/// Prefers the transaction's own entry for the attribute so its title settings and item
		/// descriptions apply; without a transaction, or when its structure lacks the attribute,
		/// the bare attribute is used unchanged. A null attribute gives an empty string.
		/// </summary>
		public static string GetAttributeDescriptionExpression(Transaction trn, Attribute att, bool isTitle, bool forceEdit)
		{
			if (att != null)
			{
				if (trn != null)
				{
					TransactionAttribute trnAtt = trn.Structure.GetAttribute(att);
					if (trnAtt != null)
						return GetAttributeDescriptionExpression(trnAtt, isTitle, forceEdit);
				}
				return GetAttributeDescriptionExpression(DynamicDescriptionResolver.GetAttributeTitleType(att, isTitle), att);
			}
			return string.Empty;
		}
		public static string GetAttributeDescriptionExpression(DynamicDescriptionResolver.AttributeTitleTypes titleType, TransactionAttribute trnAtt, bool forceEdit)
		{
			Attribute att;
			// Only the out attribute matters here; the returned flag is discarded.
			RequiresItemDescriptions(trnAtt, forceEdit, out att);
			return GetAttributeDescriptionExpression(titleType, att);
		}
		/// <summary>
		/// Gives e.g. =CustomerName.Title; title types other than the three listed yield an empty
		/// string.
		/// </summary>
		public static string GetAttributeDescriptionExpression(DynamicDescriptionResolver.AttributeTitleTypes titleType, Attribute att)
		{
			switch (titleType)
			{
				case DynamicDescriptionResolver.AttributeTitleTypes.Title:
					return "=" + att.Name + ".Title";

				case DynamicDescriptionResolver.AttributeTitleTypes.ContextualTitle:
					return "=" + att.Name + ".ContextualTitle";

				case DynamicDescriptionResolver.AttributeTitleTypes.ColumnTitle:
					return "=" + att.Name + ".ColumnTitle";
			}
			return string.Empty;
		}
		/// <summary>
		/// Dynamic when the control shows item descriptions, or when a plain Edit has any
		/// autocomplete setting other than 0.
		/// </summary>
		public static bool IsDynamicControlInfo(LanviRaControlType_Enum controlType, ATT.Suggest_Enum suggest, ATT.InputType_Enum inputType)
		{
			return HasItemDescriptions(controlType, inputType) || (controlType == LanviRaControlType_Enum.Edit && suggest != 0);
		}

		/// <summary>
		/// forceEdit or a local attribute keep the attribute itself, so the result is false;
		/// otherwise item descriptions decide.
		/// </summary>
		public static bool RequiresItemDescriptions(TransactionAttribute trnAtt, bool forceEdit, out Attribute att)
		{
			if (forceEdit || trnAtt.IsLocal)
				att = trnAtt.Attribute;
			else
				return HasItemDescriptions(trnAtt, out att);

			return att != trnAtt.Attribute;
		}

		/// <summary>
		/// The six dynamic, toggle and suggest kinds show descriptions; Edit only with InputType
		/// Descriptions; any other kind none.
		/// </summary>
		public static bool HasItemDescriptions(LanviRaControlType_Enum controlType, ATT.InputType_Enum inputType)
		{
			switch (controlType)
			{
				case LanviRaControlType_Enum.DynamicComboBox:
				case LanviRaControlType_Enum.DynamicListBox:
				case LanviRaControlType_Enum.DynamicComboBoxLanviRa:
				case LanviRaControlType_Enum.ToggleLanviRa:
				case LanviRaControlType_Enum.SuggestLanviRa:
				case LanviRaControlType_Enum.DynamicListBoxLanviRa:
					return true;
				case LanviRaControlType_Enum.Edit:
					return inputType == ATT.InputType_Enum.Descriptions;
				default:
					return false;
			}
		}
		public static bool HasItemDescriptions(TransactionAttribute trnAtt, out Attribute att)
		{
			att = trnAtt.Attribute;

			// ControlType_Enum is cast to the LanviRa enum by its numeric value.
			ATT.ControlType_Enum controlType = LanviRa.Utils.PropertiesDefinition.ControlTypeProperty.Instance.GetValue(att);
			ATT.InputType_Enum inputType = LanviRa.Utils.PropertiesDefinition.InputTypeProperty.Instance.GetValue(att);
			if (HasItemDescriptions((LanviRaControlType_Enum)controlType, inputType))
			{
				CustomTypes.AttributeVariableReference itemDescriptionsType = LanviRa.Utils.PropertiesDefinition.ItemDescriptionsProperty.Instance.GetValue(att);
				Attribute itemDescription = itemDescriptionsType?.TypedObject as Attribute;
				// Keeps the attribute itself when ItemDescriptions is unset or points to something
				// that is not an attribute, so the result is true only when a different attribute
				// was found.
				att = itemDescription ?? att;
			}

			return att != trnAtt.Attribute;
		}
		/// <summary>
		/// Only attribute-based variables get an expression; anything else, including null, returns
		/// null.
		/// </summary>
		public static string GetVariableDescription(Transaction trn, KBObject basedOn, bool isTitle)
		{
			if (!(basedOn is Attribute))
				return null;

			return GetAttributeDescriptionExpression(trn, basedOn as Attribute, isTitle, false);
		}
		/// <summary>
		/// The converter parses the string in the invariant culture with the model as context; an
		/// unparsable reference, a missing object or an object of another type all give null.
		/// </summary>
		public static Transaction ConvertReferenceToTransaction(string transactionReference, KBModel currentModel)
		{
			KBObjectReferenceConverter converter = new KBObjectReferenceConverter();
			TypeDescriptorContext context = new TypeDescriptorContext(null, currentModel);

			KBObjectReference reference = converter.ConvertFrom(context, CultureInfo.InvariantCulture, new StringStorage(transactionReference)) as KBObjectReference;
			if (reference == null)
				return null;

			KBObject obj = reference.GetKBObject(currentModel);
			if (obj == null)
				return null;

			return obj as Transaction;
		}
		/// <summary>
		/// Same steps as ConvertReferenceToTransaction, with Procedure as the target type.
		/// </summary>
		public static Procedure ConvertReferenceToProcedure(string procedureReference, KBModel currentModel)
		{
			KBObjectReferenceConverter converter = new KBObjectReferenceConverter();
			TypeDescriptorContext context = new TypeDescriptorContext(null, currentModel);

			KBObjectReference reference = converter.ConvertFrom(context, CultureInfo.InvariantCulture, new StringStorage(procedureReference)) as KBObjectReference;
			if (reference == null)
				return null;

			KBObject obj = reference.GetKBObject(currentModel);
			if (obj == null)
				return null;

			return obj as Procedure;
		}
		/// <summary>
		/// Same steps again, targeting WebPanel.
		/// </summary>
		public static WebPanel ConvertReferenceToWebPanel(string webPanelReference, KBModel currentModel)
		{
			KBObjectReferenceConverter converter = new KBObjectReferenceConverter();
			TypeDescriptorContext context = new TypeDescriptorContext(null, currentModel);

			KBObjectReference reference = converter.ConvertFrom(context, CultureInfo.InvariantCulture, new StringStorage(webPanelReference)) as KBObjectReference;
			if (reference == null)
				return null;

			KBObject obj = reference.GetKBObject(currentModel);
			if (obj == null)
				return null;

			return obj as WebPanel;
		}
		/// <summary>
		/// Checks for null before parsing and returns the reference itself without resolving it.
		/// </summary>
		public static KBObjectReference GetKBObjectReference(string referenceString, KBModel currentModel)
		{
			if (referenceString == null)
				return null;

			KBObjectReferenceConverter converter = new KBObjectReferenceConverter();
			TypeDescriptorContext context = new TypeDescriptorContext(null, currentModel);

			return converter.ConvertFrom(context, CultureInfo.InvariantCulture, new StringStorage(referenceString)) as KBObjectReference;
		}
		/// <summary>
		/// Returns only the Name of the referenced object, without its module.
		/// </summary>
		public static string ConvertBasedOnReferenceToString(string referenceOnProperty, KBModel currentModel)
		{
			KBObjectReferenceConverter converter = new KBObjectReferenceConverter();
			TypeDescriptorContext context = new TypeDescriptorContext(null, currentModel);

			KBObjectReference reference = converter.ConvertFrom(context, CultureInfo.InvariantCulture, new StringStorage(referenceOnProperty)) as KBObjectReference;
			KBObject obj = reference.GetKBObject(currentModel);
			return obj.Name;
		}
		/// <summary>
		/// Counts every instance of the pattern in the model, ignoring redirections.
		/// </summary>
		public static int GetPatternInstanceQuantity(Guid patternGUID, KBModel model)
		{
			PatternDefinition patternDefinition = PatternEngine.GetPatternDefinition(patternGUID);
			IEnumerable<PatternInstance> patternInstances = PatternInstance.GetInstances(model, patternDefinition, PatternInstance.OpenOptions.IgnoreRedirections);

			return patternInstances.Count();
		}
		/// <summary>
		/// Counts the same instances and adds one when validateInstance is not among them. E.g. 3
		/// stored instances and an unstored one give 4; if it is stored, 3.
		/// </summary>
		public static int GetPatternInstanceQuantity(Guid patternGUID, KBModel model, PatternInstance validateInstance)
		{
			PatternDefinition patternDefinition = PatternEngine.GetPatternDefinition(patternGUID);
			IEnumerable<PatternInstance> patternInstances = PatternInstance.GetInstances(model, patternDefinition, PatternInstance.OpenOptions.IgnoreRedirections);

			int patternInstanceQuantity = 0;
			bool instanceFound = false;

			foreach (PatternInstance patternInstance in patternInstances)
			{
				if (patternInstance.Id == validateInstance.Id)
					instanceFound = true;
				patternInstanceQuantity++;
			}
			if (!instanceFound)
				patternInstanceQuantity++;

			return patternInstanceQuantity;
		}
	}
}

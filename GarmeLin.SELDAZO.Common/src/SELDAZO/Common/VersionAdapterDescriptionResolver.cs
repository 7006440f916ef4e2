/*
 * Rewrites default descriptions on a pattern instance's attribute, variable and filterAttribute
 * elements. For each element whose description is still default, GetOldDescription computes a
 * transaction-aware text through GetAttributeDescription. That text comes from the attribute's own
 * title, a transaction, or a group. The element is written only when the text differs from what
 * the dynamic resolver currently yields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework.References;
using GarmeLin.SELDAZO.Common.Resolvers;
using Artech.Udm.Framework;
using LanviRa.Utils;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.SELDAZO.Common
{
	public static class VersionAdapterDescriptionResolver
	{
		private const string DESCRIPTION = "description";
		private const string VARIABLEINFORMSECTION = "VariableInFormSection";

		public static void ConvertDefaultDescriptions(PatternInstance instance)
		{
			IEnumerable<PatternInstanceElement> nodesWithDescription = instance.PatternPart.SelectElements("//attribute | //variable | //filterAttribute");

			foreach (PatternInstanceElement nodeWithDescription in nodesWithDescription)
			{
				// Only descriptions still at their default are considered, so explicitly set
				// values are left as they are.
				if (nodeWithDescription.Attributes.GetProperty(DESCRIPTION) != null && nodeWithDescription.Attributes.GetProperty(DESCRIPTION).IsDefault)
				{
					string oldDescription = GetOldDescription(nodeWithDescription, instance.Model);

					// Equal text leaves the property untouched at its default.
					if (oldDescription != DynamicDescriptionResolver.GetDescriptionValue(nodeWithDescription.Attributes.GetPropertyValue<string>(DESCRIPTION), instance.Model))
					{
						nodeWithDescription.Attributes[DESCRIPTION] = oldDescription;
					}
				}
			}
		}

		private static string GetOldDescription(PatternInstanceElement nodeWithDescription, KBModel model)
		{
			// Stays empty for other element names, for VariableInFormSection elements, and when
			// basedOn is not an Attribute.
			string oldDescription = string.Empty;
			Transaction rTrn = ResolversBasicFunctions.FindRelatedTransaction(nodeWithDescription);

			if (nodeWithDescription.Name == "attribute")
			{
				Attribute att = nodeWithDescription.Attributes.GetPropertyValue<Attribute>("attribute");
				bool isTitle = ResolversBasicFunctions.IsTitle(nodeWithDescription);
				oldDescription = GetAttributeDescription(rTrn, att, model, isTitle);
			}
			else if (nodeWithDescription.Name == "filterAttribute" || nodeWithDescription.Name == "variable")
			{
				if (nodeWithDescription.Type != VARIABLEINFORMSECTION)
				{
					// True for filterAttribute and false for variable, and it is passed as the
					// isTitle flag. With contextual titles off, filterAttribute gets Title and
					// variable gets ColumnTitle.
					bool isVariable = (nodeWithDescription.Name != "variable") ? true : false;
					KBObject basedOn = nodeWithDescription.Attributes.GetPropertyValue<KBObject>("basedOn");

					if (basedOn is Attribute)
					{
						oldDescription = GetAttributeDescription(rTrn, basedOn as Attribute, model, isVariable);
					}
				}
			}

			return oldDescription;
		}

		public static string GetAttributeDescription(TransactionAttribute trnAtt, KBModel model, bool isTitle)
		{
			return GetAttributeDescription(trnAtt.Transaction, trnAtt.Attribute, model, isTitle);
		}

		public static string GetSingleAttributeDescription(Attribute att, KBModel model, bool isTitle)
		{
			string description = null;
			try
			{
				// When the model setting UseContextualTitleForDescriptions is on, the contextual
				// title is used and isTitle is ignored.
				bool contextualTitle = SELDAZOGeneralSettings.Get(model).GetPropertyValue<bool>("UseContextualTitleForDescriptions");

				if (contextualTitle)
				{
					description = att.ContextualTitleProperty;
				}
				else
				{
					description = isTitle ? att.Title : att.ColumnTitle;
				}
			}
			catch (Exception e)
			{
				// Details of the attribute and model go to the event viewer and to all logs before
				// the exception is thrown again to the caller.
				System.Text.StringBuilder sb = new StringBuilder();
				sb.AppendLine("Error in version adapter VersionAdapterDescriptionResolver.GetSingleAttributeDescription()");
				sb.AppendLine("Attribute: " + att.Name);
				sb.AppendLine("Model Name: " + model.Name);
				sb.AppendLine(String.Format("Model Id: {0}", model.Id));
				sb.AppendLine(String.Format("Model Type: {0}", model.Type));
				sb.AppendLine(String.Format("Model AllowSave: {0}", model.AllowSave));
				sb.AppendLine(String.Format("Model IsReadOnly: {0}", model.IsReadOnly));
				sb.AppendLine(String.Format("Model IsValid: {0}", model.IsValid));

				ErrorHandler.ErrorToEventViewer(sb.ToString(), null, model);
				ErrorHandler.ExceptionToAllLogs(e, model);
				throw e;
			}
			return description;
		}

		/// <summary>
		/// A null attribute gives an empty string; otherwise trn must be non-null. An attribute
		/// missing from trn's structure, or not inferred there, uses its own title. An inferred
		/// attribute without a supertype takes the Description of a transaction that uses it as its
		/// root description attribute. One with a supertype takes a group's description, but only
		/// if some transaction uses the supertype as its description attribute. Every missing link
		/// falls back to the attribute's own title.
		/// </summary>
		public static string GetAttributeDescription(Transaction trn, Attribute att, KBModel model, bool isTitle)
		{
			if (att == null)
			{
				return string.Empty;
			}

			TransactionAttribute tAtt = trn.Structure.GetAttribute(att);

			if (tAtt == null)
			{
				return GetSingleAttributeDescription(att, model, isTitle);
			}

			if (!tAtt.IsInferred)
			{
				return GetSingleAttributeDescription(att, model, isTitle);
			}

			if (att.SuperType == null)
			{
				Transaction descriptionTrn = GetTransactionWithAttAsDescriptionAttribute(att);
				if (descriptionTrn == null)
				{
					return GetSingleAttributeDescription(att, model, isTitle);
				}
				return descriptionTrn.Description;
			}


			if (GetTransactionWithAttAsDescriptionAttribute(att.SuperType) == null)
			{
				return GetSingleAttributeDescription(att, model, isTitle);
			}

			return GroupDescription(att);
		}

		private static Transaction GetTransactionWithAttAsDescriptionAttribute(Attribute att)
		{
			// Walks the objects that reference the attribute and keeps only transactions, loading
			// each one. It returns the first whose root description attribute is att, or null when
			// none is.
			IEnumerable<EntityReference> referencesTo = att.GetReferencesTo();
			IEnumerable<EntityReference> refsToTransactions = referencesTo.Where(r => r.From.Type == ObjClass.Transaction);
			IEnumerable<Transaction> transactions = refsToTransactions.Select(r => Transaction.Get(att.Model, r.From.Id));
			IEnumerable<Transaction> withDescriptionAttribute = transactions.Where(t => t.Structure.Root.DescriptionAttribute?.Attribute == att);
			Transaction descriptionTrn = withDescriptionAttribute.FirstOrDefault();
			return descriptionTrn;
		}

		private static Transaction GetInferredRelatedTableMainTransaction(TransactionAttribute tAtt, int inCount)
		{
			TransactionAttribute inheritedTAtt = tAtt.InferredIn.RelatedTransaction.Structure.Root.GetAttribute(tAtt.Attribute.Name);

			if (inheritedTAtt == null || !inheritedTAtt.IsInferred || inheritedTAtt.InferredIn == null)
			{
				return tAtt.InferredIn.RelatedTransaction;
			}

			if (inCount > 6)
			{
				return tAtt.Transaction; // To prevent infinite loops due to recursivity in transactions
			}

			return GetInferredRelatedTableMainTransaction(inheritedTAtt, ++inCount);
		}

		/// <summary>
		/// Returns the description of the first group, in enumeration order, that holds both att
		/// and its supertype, or an empty string when none does.
		/// </summary>
		private static string GroupDescription(Attribute att)
		{
			IEnumerable<Group> groups = Group.GetWithAttribute(att);

			foreach (Group group in groups)
			{
				if (group.GetAttributes().Contains(att.SuperType))
					return group.Description;
			}

			return "";
		}

	}
}

/*
 * Builds the default instance for a transaction. It rejects any other base object, fills a new
 * ValriRexInstance from the transaction structure, saves it into the pattern instance and times
 * the run. The structure is scanned level by level: each run of consecutive attributes becomes an
 * attributes section, a level without sublevels becomes a grid, and a level with sublevels becomes
 * a free-style level scanned the same way recursively. Attributes are kept only if shown in the
 * default form and not serving as another attribute's item description. Section attributes may
 * also get a control info, an autolink override with link arguments, and a required flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Messages = LanviRa.Resources.Messages;

namespace GarmeLin.ValriRex
{
	internal class ValriRexInstanceGenerator : DefaultInstanceGenerator
	{
		public override void Generate(KBObject baseObject, PatternInstance instance)
		{
			PerformanceHelper performanceHelper = new PerformanceHelper(instance, "Default Instance Generator");

			if (!(baseObject is Transaction parent))
			{
				throw new PatternApplicationException(Messages.ParentMustBeATransaction);
			}

			ValriRexInstance trnFormInstance = new ValriRexInstance(instance);
			Generate(parent, trnFormInstance);
			trnFormInstance.SaveTo(instance);

			performanceHelper.End();
		}

		public override bool GetDependencies(IList<KBObjectDescriptor> dependencies)
		{
			// Reports success without adding any dependency.
			return true;
		}

		#region Metodos privados

		private void Generate(Transaction parentObject, ValriRexInstance trnFormInstance)
		{
			GenerateTrnRoot(parentObject.Structure.Root, trnFormInstance);
		}

		/// <summary>
		/// Items are scanned once: a run of consecutive attributes is gathered into one section,
		/// while each level item advances i by one. After the first level, every later attribute
		/// run is named after the most recent level plus "Summary". Example: with items A, B,
		/// Lines, C and Lines having no sublevels, the result is a section named after the root
		/// holding A and B, a grid for Lines, and a section "LinesSummary" holding C.
		/// </summary>
		private void GenerateTrnRoot(TransactionLevel level, ValriRexInstance trnFormInstance)
		{
			int n = level.Items.Count;
			bool hasSummaryTab = false;
			int i = 0;
			TransactionLevel summaryLevel = null;
			while (i < n)
			{
				IStructureItem item = level.Items[i];
				if (item is TransactionAttribute)
				{
					IBaseCollection<TransactionAttribute> trnAttributes = new BaseCollection<TransactionAttribute>();
					while (i < n && level.Items[i] is TransactionAttribute)
					{
						trnAttributes.Add(level.Items[i] as TransactionAttribute);
						i++;
					}

					AttributesInFormSectionElement tabularAttributesInFormSectionElement = trnFormInstance.TrnForm.AddAttributesInFormSection();	
					if (hasSummaryTab)
					{
						tabularAttributesInFormSectionElement.Name = summaryLevel.Name + "Summary";
						AddSumaryTabularAttributes(trnAttributes, tabularAttributesInFormSectionElement);
					}
					else
					{
						tabularAttributesInFormSectionElement.Name = level.Name;
						AddTabularAttributes(trnAttributes, tabularAttributesInFormSectionElement);
					}
				}
				else
				{
					summaryLevel = item as TransactionLevel;

					// A level with no sublevels is shown as a grid; a level with sublevels becomes
					// a free-style container filled by AddFreeStyleLevel.
					if (summaryLevel.Levels.Count == 0)
					{
						LevelGridElement levelGridElement = trnFormInstance.TrnForm.AddLevelGrid();
						this.AddGridLevel(summaryLevel, levelGridElement);
					}
					else
					{
						LevelFreeStyleElement levelFreeStyleElement = trnFormInstance.TrnForm.AddLevelFreeStyle();
						this.AddFreeStyleLevel(summaryLevel, levelFreeStyleElement);
					}

					hasSummaryTab = true;
					i++;
				}
			}
		}

		/// <summary>
		/// Repeats the GenerateTrnRoot scan but adds to this free-style level, recursing for nested
		/// levels so the nesting depth follows the transaction structure.
		/// </summary>
		private void AddFreeStyleLevel(TransactionLevel level, LevelFreeStyleElement levelFreeStyle)
		{
			levelFreeStyle.Name = level.Name;
			levelFreeStyle.Description = level.Description;

			TransactionLevel summaryLevel = null;
			int n = level.Items.Count;
			bool hasSummaryTab = false;
			int i = 0;
			while (i < n)
			{
				IStructureItem item = level.Items[i];
				if (item is TransactionAttribute)
				{
					IBaseCollection<TransactionAttribute> trnAttributes = new BaseCollection<TransactionAttribute>();
					while (i < n && level.Items[i] is TransactionAttribute)
					{
						trnAttributes.Add(level.Items[i] as TransactionAttribute);
						i++;
					}

					AttributesInFormSectionElement tabularAttributesInFormSectionElement = levelFreeStyle.AddAttributesInFormSection();
					if (hasSummaryTab)
					{
						tabularAttributesInFormSectionElement.Name = summaryLevel.Name + "Summary";
						this.AddSumaryTabularAttributes(trnAttributes, tabularAttributesInFormSectionElement);
					}
					else
					{
						tabularAttributesInFormSectionElement.Name = level.Name;
						this.AddTabularAttributes(trnAttributes, tabularAttributesInFormSectionElement);
					}

				}
				else
				{
					summaryLevel = item as TransactionLevel;

					if (summaryLevel.Levels.Count == 0)
					{
						LevelGridElement levelGridElement = levelFreeStyle.AddLevelGrid();
						this.AddGridLevel(summaryLevel, levelGridElement);
					}
					else
					{
						LevelFreeStyleElement levelFreeStyleElement = levelFreeStyle.AddLevelFreeStyle();
						this.AddFreeStyleLevel(summaryLevel, levelFreeStyleElement);
					}
					
					hasSummaryTab = true;
					i++;
				}
			}
		}

		private IEnumerable<TransactionAttribute> VisibleAttributes(IEnumerable<TransactionAttribute> transactionAttributes)
		{
			// Gathers the description attributes that attributes in the set require as item
			// descriptions. These are then excluded, so if X requires D and D is also in the set,
			// D is left out.
			List<Attribute> itemDescriptions = new List<Attribute>();
			Attribute descriptionAttribute;

			foreach (TransactionAttribute att in transactionAttributes)
			{
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.RequiresItemDescriptions(att, false, out descriptionAttribute))
				{
					itemDescriptions.Add(descriptionAttribute);
				}
			}

			// Where is deferred, so the ShowInDefaultForm filter runs only when the caller
			// enumerates the result.
			return transactionAttributes.Where(x => ShowInDefaultFormProperty.Instance.GetValue(x) && !itemDescriptions.Contains(x.Attribute));
		}

		private void AddGridLevel(TransactionLevel level, LevelGridElement levelGrid)
		{
			levelGrid.Name = level.Name;
			levelGrid.Description = level.Description;

			// The grid takes the level's Attributes collection rather than the item scan, and sets
			// no autolink, link or required flag.
			foreach (TransactionAttribute trnAttribute in VisibleAttributes(level.Attributes))
			{
				AttributeElement attElement = levelGrid.Attributes.AddAttribute(trnAttribute.Attribute);
				SetControlTypeToEdit(trnAttribute, attElement);
			}
		}

		private void AddTabularAttributes(IBaseCollection<TransactionAttribute> levelAttributes, AttributesInFormSectionElement attributesInFormSectionElement)
		{
			foreach (TransactionAttribute trnAttribute in VisibleAttributes(levelAttributes))
			{
				AttributeElement attElement = attributesInFormSectionElement.AddAttribute(trnAttribute.Attribute);
				SetDefaultAutolinkProperty(trnAttribute, attElement);
				SetControlTypeToEdit(trnAttribute, attElement);

				// Description attributes become required only when the model's template setting
				// DescriptionAttributeRequiredByDefault is on.
				if (trnAttribute.IsDescriptionAttribute &&
					ValriRexSettings.Get(trnAttribute.Model).Template.DescriptionAttributeRequiredByDefault)
				{
					attElement.Required = true;
				}
			}
		}

		private static void SetControlTypeToEdit(TransactionAttribute trnAttribute, AttributeElement attElement)
		{
			// Only key attributes that are not also foreign keys, and whose element ItemHelper
			// judges dynamic, get a fresh ControlInfoElement.
			if (trnAttribute.IsKey && !trnAttribute.IsForeignKey && GarmeLin.SELDAZO.Common.Helper.ItemHelper.IsDynamicControlInfo(attElement))
				attElement.ControlInfo = new ControlInfoElement();
		}
		public void  SetDefaultAutolinkProperty(TransactionAttribute trnAttribute, AttributeElement attElement)
		{
			// Only an AutoLink value whose text is "false" in any casing turns autolink off and
			// allows a link to be added.
			if (trnAttribute.Properties.GetProperty("AutoLink").Value.ToString().ToLower() == "false")
			{
				attElement.Autolink = false;
				//agrego link
				KBObjectReference linkTransactionName = (KBObjectReference)trnAttribute.Properties.GetProperty("LinkTo").Value;
				// Without a LinkTo reference, autolink stays off and no link is attached.
				if (linkTransactionName != null)
				{
					LinkElement linkElement = new LinkElement();
					KBObject webPanel = linkTransactionName.GetKBObject(trnAttribute.Model);
					linkElement.Webpanel = webPanel;

					string param = trnAttribute.Properties.GetPropertyValue<string>("LinkToParameters");
					if (!string.IsNullOrEmpty(param))
					{
						// Parameters are split on commas without trimming; for example, "A, B"
						// gives the arguments "A" and " B", each stored as an explicit value.
						string[] parameters = param.Split(',');
						ArgumentsElement arguments = new ArgumentsElement();
						foreach (string par in parameters)
						{
							arguments.AddArgument().Value = par;
						}
						linkElement.Arguments= arguments;
					}
					attElement.Link = linkElement;
				}
			}
		}

		private void AddSumaryTabularAttributes(IBaseCollection<TransactionAttribute> levelAttributes, AttributesInFormSectionElement attributesInFormSectionElement)
		{
			// Summary sections are filled exactly like regular ones by delegating to
			// AddTabularAttributes.
			AddTabularAttributes(levelAttributes, attributesInFormSectionElement);
		}
		#endregion
	}
}

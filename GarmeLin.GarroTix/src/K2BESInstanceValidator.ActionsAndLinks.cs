/*
 * Holds the link and action checks and the description check used by the instance validator. Each
 * one walks pattern instance elements, adds an OutputError to the shared OutputMessages for every
 * problem found, and returns whether the instance passed. The link and action checks are static
 * and query the instance's root element by XPath, while the description check takes a collection
 * from the caller and only emits warnings.
 */
using System;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common.CommonElements;
using Artech.Packages.Patterns.Objects;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;
using ElementRelativePositionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty;

namespace GarmeLin.GarroTix
{
	internal partial class K2BESInstanceValidator : PatternInstanceValidator
	{
		/// <summary>
		/// Returns false if any link lacks a webpanel attribute, but keeps scanning so every
		/// offending link gets its own error, not just the first.
		/// </summary>
		private static bool ValidateLinks(PatternInstance instance, OutputMessages output)
		{
			bool ret = true;

			// The "//link" path selects link elements at any depth under the root, not only direct
			// children.
			foreach (PatternInstanceElement elem in instance.PatternPart.RootElement.SelectElements("//link"))
			{
				// Check that every link has its webpanel property filled
				if (elem.Attributes["webpanel"] == null)
				{
					output.Add(new OutputError(Messages.WebPanelPropertyCannotBeNull, MessageLevel.Error, new PatternElementPosition(elem)));
					ret = false;
				}
			}

			return ret;
		}

		/// <summary>
		/// When isGeneratingResponsive is true nothing is checked and the result stays true.
		/// Otherwise two layout values are rejected, and an element can match at most one rule
		/// because they test different layout strings.
		/// </summary>
		private static bool ValidateActions(PatternInstance instance, OutputMessages output, bool isGeneratingResponsive)
		{
			bool ret = true;

			// The union path picks up both actionGroup and action elements, so the Grid-Associated
			// rule applies to both kinds, while the InGrid rule also filters on Type.
			foreach (PatternInstanceElement elem in instance.PatternPart.RootElement.SelectElements("//actionGroup | //action"))
			{
				//If we are not generating a responsive instance
				if(!isGeneratingResponsive)
				{
					//Actions position Grid - Associated is Invalid
					if (elem.Attributes["layout"].ToString() == "Grid-Associated (Left)" || elem.Attributes["layout"].ToString() == "Grid-Associated (Right)")
					{
						output.Add(new OutputError(Messages.GridAssociatedOnlyInRWD, MessageLevel.Error, new PatternElementPosition(elem)));
						ret = false;
					}
					//ActionGroup positioned in Grid is Ivalid
					if (elem.Attributes["layout"].ToString() == "InGrid" && elem.Type == "ActionGroup")
					{
						// Only elements whose Type is exactly "ActionGroup" are rejected for
						// InGrid, so plain actions placed in the grid pass in non-responsive
						// generation.
						output.Add(new OutputError(Messages.ActionGroupInGridOnlyInRWD, MessageLevel.Error, new PatternElementPosition(elem)));
						ret = false;
					}
				}

			}

			return ret;
		}

		/// <summary>
		/// Only the space character counts, so a name containing just a tab or line break returns
		/// false. A null name throws, because Contains is called on it.
		/// </summary>
		bool HasWhiteSpaces(string actionName)
		{
			if (actionName.Contains(" "))
				return true;

			return false;
		}		

		/// <summary>
		/// Validate that visible elements in filters and view have a description.
		/// </summary>
		private bool ValidateDescriptions(IBaseCollection<PatternInstanceElement> collection, string type, OutputMessages output)
		{
			bool ret = true;

			// Each element is checked on its own. A missing description yields a Warning, not an
			// Error, and the type argument only fills in the message text.
			foreach (PatternInstanceElement elem in collection)
			{
				// Skip description validation for SDTGrid or BAViewSDT filters
				if (elem.Type == "FilterAttribute" &&
					(elem.Attributes.GetProperty(ElementRelativePositionProperty.Instance.Name) != null && 
					(ElementRelativePositionProperty.Instance.GetValue(elem.Attributes) == ElementRelativePositionEnum.FromSDT || ElementRelativePositionProperty.Instance.GetValue(elem.Attributes) == ElementRelativePositionEnum.FromBAViewSDT)))
					continue;

				// Elements with no visible property are skipped, and so are those with visible set
				// to false, so only explicitly visible elements need a description.
				if (elem.Attributes.GetPropertyValue("visible") != null && elem.Attributes.GetPropertyValue<bool>("visible"))
				{
					// Both null and the empty string count as unset, but a description made only
					// of spaces passes.
					if (elem.Attributes.GetPropertyValue<string>("description") == null || elem.Attributes.GetPropertyValue<string>("description") == String.Empty)
					{
						output.Add(new OutputError(String.Format(Messages.DescriptionNotSet, type), MessageLevel.Warning, new PatternElementPosition(elem)));
					}
				}
			}

			return ret;
		}
	}
}

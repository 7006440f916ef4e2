/*
 * Validation checks for a pattern instance, each adding errors or warnings to the shared
 * OutputMessages at the position of the element that failed. The suggest and stepper checks scan
 * the same flagged controlInfo elements and report per element, recording failure while still
 * continuing. The stepper check, though, stops at the first missing required attribute. The
 * scrolling check returns on the first work-with or sub-work-with using infinite scrolling. The
 * grid-state check only warns and returns nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Objects;
using Artech.Packages.Patterns.CombinedModel;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Events;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.GarroTix;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.K2BESVal
{
	internal partial class K2BESInstanceValidator : PatternInstanceValidator
	{
		/// <summary>
		/// Returns false if any flagged element breaks any rule; with no flagged elements nothing
		/// is reported and it returns true.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ValidateSuggestLanviRa(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
		{
			bool isValid = true;

			// Only controlInfo elements with the SuggestLanviRaServices property set are checked.
			// Every rule is applied to each of them, so one element can add several errors.
			using (IEnumerator<PatternInstanceElement> suggestLanviRaIterator = instance.AsPart().RootElement.SelectElements("//controlInfo").Where(
			x =>
			{
				return ((PatternInstanceElement)x).GetPropertyValue<bool>(Packages.Patterns.K2BESV2.PatternDesignerElementsHelper.SuggestLanviRaServicesPropertyName);
			}).GetEnumerator())
			{
				while (suggestLanviRaIterator.MoveNext())
				{
					var ctrlInfoElement = suggestLanviRaIterator.Current;

					// Non-responsive generation is rejected for every flagged element, so with
					// classic generation each one adds its own error.
					if (!isGeneratingResponsive)
					{
						output.Add(new OutputError(K2BESMsgKb.CANNOT_GENERATE_CLASSIC, MessageLevel.Error, new PatternElementPosition(ctrlInfoElement)));
						isValid = false;
					}

					// Climbs from the element through its ancestors, testing each parent's name,
					// until a parent named Attributes or LayoutContent is found or the chain ends.
					// For example, controlInfo under an attribute under Attributes stops on the
					// second pass; a parent that is not a PatternInstanceElement becomes null and
					// ends the loop.
					bool foundLayoutContent = false;
					PatternInstanceElement parentElement = ctrlInfoElement;
					while (!foundLayoutContent && parentElement != null)
					{
						PatternInstanceElement containerElement = parentElement.ParentElement as PatternInstanceElement;
						if (containerElement != null && (containerElement.LocalName == "Attributes" || containerElement.LocalName == "LayoutContent"))
						{
							foundLayoutContent = true;
						}
						else
						{
							parentElement = containerElement;
						}
					}

					// Being anywhere inside such a container reports that version 2 is required.
					if (foundLayoutContent)
					{
						output.Add(new OutputError(K2BESMsgKb.LANVIRA_VERSION_2_IS_REQUIRED, MessageLevel.Error, new PatternElementPosition(ctrlInfoElement)));
						isValid = false;
					}

					// The LR entities flag and a set SQL helper entity reference conflict; either
					// one alone passes.
					if (ctrlInfoElement.GetPropertyValue<bool>(Packages.Patterns.K2BESV2.PatternDesignerElementsHelper.SuggestLanviRaLREntitiesPropertyName) && ctrlInfoElement.GetPropertyValue<KBObjectReference>(Packages.Patterns.K2BESV2.PatternDesignerElementsHelper.SQLHelperEntityPropertyName) != null)
					{
						output.Add(new OutputError(K2BESMsgKb.CANNOT_GENERATE_SQL_HELPER, MessageLevel.Error, new PatternElementPosition(ctrlInfoElement)));
						isValid = false;
					}
				}
			}
			return isValid;
		}


		/// <summary>
		/// Issues only warnings, one per matching element, and adds nothing when save-grid-state
		/// integration is enabled in the settings.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void WarnIfGridViewsWithoutSaveGridState(PatternInstance instance, GarroTixSettings settings, OutputMessages output)
		{
			if (!settings.IsSaveGridStateLogicIntegrationEnabled)
			{
				// The XPath compares the attribute to the string 'True' exactly, so other
				// spellings of the value do not match.
				foreach (PatternInstanceElement workWith in instance.AsPart().SelectElements("//workWith[@allowGridViewPersistence='True']"))
				{
					output.Add(new OutputError(K2BESMsgKb.GENERATE_GRIDVIEW_PERSISTENCE_INTEGRATION_WARNING,
						MessageLevel.Warning, new PatternElementPosition(workWith)));
				}
			}
			// SubWorkWith elements with persistence are gated by the same setting.
			// Both loops can warn in the same run.
			if (!settings.IsSaveGridStateLogicIntegrationEnabled)
			{
				foreach (PatternInstanceElement subWorkWith in instance.AsPart().SelectElements("//subWorkWith[@allowGridViewPersistence='True']"))
				{
					output.Add(new OutputError(K2BESMsgKb.GENERATE_GRIDVIEW_PERSISTENCE_INTEGRATION_WARNING,
						MessageLevel.Warning, new PatternElementPosition(subWorkWith)));
				}
			}
		}



		/// <summary>
		/// Work-withs are checked before sub-work-withs, and the first element found ends the
		/// method with a single error, so other offending elements go unreported in that run. All
		/// three conditions must hold: control info present, the mode text equals
		/// "InfiniteScrolling", and the enable flag set.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ValidateAggregationAndScroll(PatternInstance instance, GarroTixInstance esInstance, OutputMessages output)
		{
			foreach (WorkWithElement workwith in esInstance.AllWorkWiths())
			{
				if ((workwith.GXCtrInfo != null) && (workwith.GXCtrInfo.InfiniteScrolling == "InfiniteScrolling") && workwith.GXCtrInfo.EnableInfiniteScrolling)
				{
					// The position is found by selecting the element at the model's Path from the
					// root element.
					output.Add(new OutputError(K2BESMsgKb.LANVIRA_VERSION_2_IS_REQUIRED, MessageLevel.Error,
																		new PatternElementPosition((PatternInstanceElement)instance.AsPart().RootElement.SelectElement(workwith.Path))));
					return false;
				}
			}
			foreach (SubWorkWithElement subworkwith in esInstance.AllSubWorkWiths())
			{
				if ((subworkwith.GXCtrInfo != null) && (subworkwith.GXCtrInfo.InfiniteScrolling == "InfiniteScrolling") && subworkwith.GXCtrInfo.EnableInfiniteScrolling)
				{
					output.Add(new OutputError(K2BESMsgKb.LANVIRA_VERSION_2_IS_REQUIRED, MessageLevel.Error,
										new PatternElementPosition((PatternInstanceElement)instance.AsPart().RootElement.SelectElement(subworkwith.Path))));
					return false;
				}
			}
			return true;
		}


		/// <summary>
		/// Selects the same controlInfo elements as ValidateSuggestLanviRa, filtering on the
		/// suggest services property. It collects the first three rules per element but returns at
		/// once on the first missing attribute.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ValidateSteppers(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
		{
			bool isValid = true;
			using (IEnumerator<PatternInstanceElement> suggestLanviRaIterator = instance.AsPart().RootElement.SelectElements("//controlInfo").Where(
			x =>
			{
				return ((PatternInstanceElement)x).GetPropertyValue<bool>(Packages.Patterns.K2BESV2.PatternDesignerElementsHelper.SuggestLanviRaServicesPropertyName);
			}).GetEnumerator())
			{
				while (suggestLanviRaIterator.MoveNext())
				{
					PatternInstanceElement current = suggestLanviRaIterator.Current;

					if (!isGeneratingResponsive)
					{
						output.Add(new OutputError(Packages.Patterns.K2BESV2.PatternDesignerElementsHelper.STEPPER_NEEDS_RESPONSIVE_MSG, MessageLevel.Error, new PatternElementPosition(current)));
						isValid = false;
					}
					// The read-only flag is read from the attributes of the controlInfo's parent,
					// which is cast to PatternInstanceElement.
					if (((PatternInstanceElement)current.ParentElement).Attributes.GetPropertyValue<bool>("readOnly"))
					{
						output.Add(new OutputError(Packages.Patterns.K2BESV2.PatternDesignerElementsHelper.STEPPER_CANTBE_READONLY_MSG, MessageLevel.Error, new PatternElementPosition(current)));
						isValid = false;
					}
					// The K2BT_Stepper lookup runs again for each element, so a missing control
					// adds one error per flagged element.
					if (instance.RootElement.FindObjectByLocation(new QualifiedName("K2BT_Stepper")) == null)
					{
						output.Add(new OutputError(Packages.Patterns.K2BESV2.PatternDesignerElementsHelper.STEPPER_CONTROL_NOT_FOUND_MSG, MessageLevel.Error, new PatternElementPosition(current)));
						isValid = false;
					}

					// Items, orientation and field specification are required in that order. The
					// first empty one returns false immediately, so later attributes and later
					// elements are not checked, and at most one of these three errors appears.
					if (string.IsNullOrEmpty(Packages.Patterns.K2BESV2.PatternDesignerElementsHelper.ItemsptionsProperty.GetValue(current.Attributes)))
					{
						output.Add(new OutputError(string.Format(Packages.Patterns.K2BESV2.PatternDesignerElementsHelper.STEPPER_NEEDS_ItemsptionS_MSG, new object[0]), MessageLevel.Error, new PatternElementPosition(current)));
						return false;
					}
					if (string.IsNullOrEmpty(Packages.Patterns.K2BESV2.PatternDesignerElementsHelper.OrientationProperty.GetValue(current.Attributes)))
					{
						output.Add(new OutputError(string.Format(Packages.Patterns.K2BESV2.PatternDesignerElementsHelper.STEPPER_NEEDS_ORIENTATION_MSG, new object[0]), MessageLevel.Error, new PatternElementPosition(current)));
						return false;
					}
					if (string.IsNullOrEmpty(Packages.Patterns.K2BESV2.PatternDesignerElementsHelper.FieldSpecificationProperty.GetValue(current.Attributes)))
					{
						output.Add(new OutputError(string.Format(Packages.Patterns.K2BESV2.PatternDesignerElementsHelper.STEPPER_NEEDS_FIELD_SPECIFICATION_MSG, new object[0]), MessageLevel.Error, new PatternElementPosition(current)));
						return false;
					}
				}
			}
			// Reached only when no required attribute was missing; false here means one of the
			// first three rules failed.
			return isValid;
		}
	}
}

/*
 * Checks a pattern instance by selecting its elements with XPath queries and adding errors or
 * warnings to the caller's OutputMessages. Each bool method returns false if it found at least one
 * error. Most keep going after a failure so that every problem is reported in one pass.
 * ValidateGenerateGridSettings is the exception: it stops at its first failure. Several checks
 * depend on the isGeneratingResponsive flag, and WarnIfElementRelativePositionSameCell only adds
 * warnings and returns nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Linq;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Engine;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Exceptions;
using Artech.Packages.Patterns;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.UI_Preferences;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Properties;
using Artech.Common;
using Artech.Common.Services;
using Artech.Common.Framework.Refactor;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Types;
using Artech.Common.Localization;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Net;
using Artech.Common.Properties.Core;
using Artech.Common.Helpers.Reflection;
using LanviRa.Utils;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.WorkUnits;
using Artech.Genexus.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.GarroTix;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Refactoring;
using Artech.Packages.Patterns.UI.WinForms.Controls.DataView;
using Artech.Packages.Patterns.UI.WinForms.Controls;
using Artech.Packages.Patterns.UI.WinForms;
using Artech.Common.Helpers.Build;
using Artech.Packages.Patterns.UI;
using Artech.Architecture.Common.Collections;

namespace GarmeLin.K2BESVal
{
	#region Public Classes
	
	
	
	internal partial class K2BESInstanceValidator : PatternInstanceValidator
	{
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateFilterTypes(PatternInstance instance, OutputMessages output)
		{
			// Starts true and is only ever cleared, so one failing filter makes the whole result
			// false while the other filters are still checked.
			bool isValid = true;

			foreach (PatternInstanceElement filterBase in instance.SelectElements("//filterAttribute"))
			{
				// Each filterAttribute is checked by its name and basedOn type against the
				// instance's KB object, and any message points at that element.
				if (!ValidateFilterType(filterBase.GetPropertyValue<string>("name"), filterBase.GetPropertyValue<ITypedObject>("basedOn"), instance.KBObject, new PatternElementPosition(filterBase), output))
				{
					isValid = false;
				}

			}				
			return isValid;

			
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WarnIfElementRelativePositionSameCell(PatternInstance instance, OutputMessages output)
		{
			string[] types = new string[] { "filterAttribute", "attribute", "variable" };
			// Builds one union query so a single selection covers all three element kinds, e.g.
			// "//filterAttribute[@ElementRelativePosition='SameCell'] | //attribute[...] |
			// //variable[...]".
			string xPath = string.Join(" | ", types.Select((type) => "//" + type + "[@ElementRelativePosition='SameCell']"));
			foreach (PatternInstanceElement el in instance.SelectElements(xPath))
			{
				// The XPath only filters on the raw attribute text, so the typed property value is
				// checked again before warning.
				if (el.GetPropertyValue<ElementRelativePositionEnum>(PROP_ELEMENT_RELATIVE_POSITION.Name) == ElementRelativePositionEnum.SameCell)
				{
                    // SameCell places an element beside the one before it, so a first child has no
                    // previous sibling to share a cell with; this only warns and does not make the
                    // instance invalid.
                    if (el.Parent.Children[0] == el)
                    {
                        output.Add(new OutputError(Resources.WarningInvalidElementPositionSameCell, MessageLevel.Warning,
                            new PatternElementPosition(el),
                            new UrlPosition(Resources.Help_Elements, Hyperlinks.PatternElements)));
                    }
				}
			}			
			
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateCSVImports(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
		{
			bool isValid = true;

			foreach (PatternInstanceElement element in instance.SelectElements("//workWith | //subWorkWith"))
			{
				PatternInstanceElement modes = SelectSingleElement(element, ".//modes");
				// When the element has no responsive layout reference, null is passed as the name
				// to ResolveResponsiveLayoutObject.
				KBObjectReference responsiveLayoutReference = element.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference");
				// Each workWith and subWorkWith is checked on its own, together with its nested
				// modes element, and any message points at that element.
				if (!ValidateCSVImport(WEB_PROPERTIES.USE_CSV_TO_IMPORT_EXPORT, ResolveResponsiveLayoutObject(responsiveLayoutReference != null ? responsiveLayoutReference.Name : null, instance.KBObject), modes, isGeneratingResponsive, output, new PatternElementPosition(element)))
				{
					isValid = false;
				}

			}				
			return isValid;

			
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateImageRegionSelectorLanviRa(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
		{
			bool isValid = true;

			// Only controlInfo elements whose K2BImageRegions property is true are checked.
			foreach (PatternInstanceElement element in instance.SelectElements("//controlInfo").Where((el) => (bool)el.GetPropertyValue("K2BImageRegions")))
			{
                // A missing responsive setting is reported but does not skip the media check, so
                // one element can produce both errors.
                if (!isGeneratingResponsive)
                {
                    isValid = false;
                    output.Add(new OutputError(Resources.GenerateForResponsiveRequired, MessageLevel.Error, new PatternElementPosition(element)));
                }                
                // Valid media moves on to the next element; any other outcome falls through and
                // clears isValid.
                if (ValidateTableMedia(instance.KBObject, PROP_TABLE_MEDIA_PROPERTY.GetValue(element), output, new PatternElementPosition(element)))
				{
					continue;
				}

                isValid = false;
            }
            return isValid;

			
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateGenerateGridSettings(PatternInstance instance, GarroTixInstance esInstance, bool isGeneratingResponsive, OutputMessages output)
		{
			// Grid settings are only checked when generating for responsive, so otherwise the
			// method always succeeds.
			if (!isGeneratingResponsive)
            {
                return true;
            }
			// Work-with and sub-work-with grids are merged into one sequence; Union also drops any
			// grid that appears in both.
			foreach (IGridElement gridElement in esInstance.AllWorkWiths().Cast<IGridElement>().Union(esInstance.AllSubWorkWiths().Cast<IGridElement>()))
			{
				if (!IsGenerateGridSettingsEnabled(gridElement))
				{
					// With grid settings generation off, a Manual freeze-column-titles setting is
					// an error; any other value is allowed.
					if (GetFreezeColumnTitles(gridElement) == FreezeColumnTitlesEnum.Manual)
					{
						// The error position is found by querying from the single /root element
						// with the grid's own XPath; Single throws unless exactly one element
						// matches.
						output.Add(new OutputError(Resources.ErrorFreezeColumnTitlesNotEnabled, MessageLevel.Error, new PatternElementPosition(instance.SelectElements("/root").Single().SelectElements(GetElementXPath(gridElement)).Single())));
						// Returns at the first failing grid, so later grids are not checked or
						// reported.
						return false;
					}

					continue;
				}

				// With generation on, the grid must also have a grid settings value defined.
				if (!IsGridSettingsValueDefined(gridElement))
				{
					output.Add(new OutputError(Resources.ErrorGenerateGridSettingsNoValueDefined, MessageLevel.Error, new PatternElementPosition(instance.SelectElements("/root").Single().SelectElements(GetElementXPath(gridElement)).Single()), new UrlPosition(Resources.Help_Elements, Hyperlinks.PatternElements)));
                    return false;
				}

			}				
			return true;

			
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateK2BDynamicCombo(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
		{
			bool isValid = true;

			// Only controlInfo elements whose K2BDynamicCombo property is true are checked.
			foreach (PatternInstanceElement element in instance.SelectElements("//controlInfo").Where((el) => (bool)el.GetPropertyValue("K2BDynamicCombo")))
			{
                if (!isGeneratingResponsive)
                {
                    isValid = false;
                    output.Add(new OutputError(Resources.K2BDynamicCombo_ResponsiveRequired, MessageLevel.Error, new PatternElementPosition(element)));
                }                
				bool hasAttribute = false;
                // Walks up the element's ancestors looking for one that sits directly under an
                // "Attributes" or "LayoutContent" part.
                PatternInstanceElement attributeElement = element;

				while (!hasAttribute && attributeElement != null)
				{
					if (attributeElement.Parent != null && (attributeElement.Parent.PartType == "Attributes" || attributeElement.Parent.PartType == "LayoutContent"))
					{
						hasAttribute = true;
					}
					else
					{
						// When the root is reached, Parent is null, so attributeElement becomes
						// null and the loop ends with hasAttribute still false.
						attributeElement = attributeElement.Parent;
					}
				}

				// For example, a controlInfo nested under an attribute in the Attributes part is
				// reported, because the dynamic combo may not be used in that context.
				if (hasAttribute)
				{
					isValid = false;
					output.Add(new OutputError(Resources.K2BDynamicCombo_AttributeContext, MessageLevel.Error, new PatternElementPosition(element)));
				}

				// A control marked as having a parent control must actually name one.
				if (PROP_HAS_PARENT_CONTROL.GetValue(element) && PROP_PARENT_CONTROL.GetValue(element) == null)
				{
                    isValid = false;
                    output.Add(new OutputError(Resources.K2BDynamicCombo_ParentControlRequired, MessageLevel.Error, new PatternElementPosition(element)));
                }
				
			}
			return isValid;

			
		}

		#endregion
	}
}

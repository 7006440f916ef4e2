/*
 * Runs validation checks over the grid, controlInfo, general, paralelTransaction and entityManager
 * elements of a pattern instance. Each check reports problems as OutputError entries, mostly
 * positioned on the offending element, and returns false when any check on it fails. Most checks
 * find elements with path queries on instance.PatternPart and then look at child element types or
 * attribute values. Some checks stop at the first failure while others keep scanning and collect
 * every error, so how many messages a user sees depends on the check.
 * GetLayoutObjectFromGridElement is shared by the two layout checks, and
 * ValidateThatSDTFieldExists serves the data provider check.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using BusinessAnalysisViewValidate = Jalnora.SELDAZO.Common.BusinessAnalysisView.Validate;
using InputType_Enum = Artech.Genexus.Common.Properties.ATT.InputType_Enum;
namespace GarmeLin.GarroTix
{
	internal partial class K2BESInstanceValidator : PatternInstanceValidator
	{
		/// <summary>
		/// Looks only at grids that render through a LayoutContent child, have no Attributes child,
		/// and whose layout has no LayoutActions region. For those grids it gathers the in-grid
		/// actions that would have nowhere to appear. Every grid is checked and errors accumulate
		/// rather than stopping at the first one.
		/// </summary>
		private bool ValidateInGridActions(PatternInstance instance, GarroTixSettings settings, OutputMessages output)
		{
			bool isValid = true;
			foreach (PatternInstanceElement item in instance.PatternPart.SelectElements("//workWith|//subWorkWith"))
			{
				PatternInstanceElement layoutRegionElement = item.Children.FirstOrDefault((PatternInstanceElement c) => c.Type == "LayoutContent");
				PatternInstanceElement attributesElement = item.Children.FirstOrDefault((PatternInstanceElement c) => c.Type == "Attributes");
				// LayoutActions is looked for only among the direct children of the LayoutContent
				// element, not at deeper levels.
				if (!(layoutRegionElement == null) && attributesElement == null && layoutRegionElement.Children.All((PatternInstanceElement e) => e.Type != "LayoutActions"))
				{
					// The descendant query matches actions at any depth under the grid element,
					// not only its direct children.
					List<string> inGridActionNames = new List<string>(from a in item.SelectElements(".//action")
						where a.Attributes.GetPropertyValue<string>("layout") == "InGrid"
						select a.Attributes.GetPropertyValue<string>("name"));
					PatternInstanceElement modesElement = item.Children.FirstOrDefault((PatternInstanceElement e) => e.Type == "Modes");
					if (modesElement != null)
					{
						// Standard actions are added under their fixed names. For example, with
						// Update enabled and its layout set to InGrid, plus a custom action
						// "Approve" marked InGrid, the message lists "Approve, Update".
						if (modesElement.Attributes.GetPropertyValue<bool>("Update") && settings.StandardActions.Update.Layout == "InGrid")
						{
							inGridActionNames.Add("Update");
						}
						if (modesElement.Attributes.GetPropertyValue<bool>("Delete") && settings.StandardActions.Delete.Layout == "InGrid")
						{
							inGridActionNames.Add("Delete");
						}
					}
					if (!inGridActionNames.IsEmpty())
					{
						output.Add(new OutputError(string.Format(Messages.DynamicLayoutDoesNotContainInGridActionsRegion, item.Type, item.Attributes.GetPropertyValue<string>("description"), string.Join(", ", inGridActionNames)), MessageLevel.Error, new IPosition[1]
						{
							new PatternElementPosition(item)
						}));
						isValid = false;
					}
				}
			}
			return isValid;
		}
		/// <summary>
		/// Checks controlInfo elements whose control and input types show item descriptions and
		/// whose data source is DataProvider. It resolves the provider and its output SDT, then
		/// checks that the result is a collection and that each configured field name exists. All
		/// elements are scanned and failures accumulate in result.
		/// </summary>
		private bool ValidateDataProviderControlInfo(PatternInstance instance, OutputMessages output)
		{
			bool result = true;
			foreach (PatternInstanceElement item in instance.PatternPart.SelectElements("//controlInfo"))
			{
				LanviRaControlType_Enum controlType = GarmeLin.SELDAZO.Common.PropertyDefinitions.ControlTypeProperty.Instance.GetValue(item.Attributes);
				InputType_Enum inputType = item.Attributes.GetPropertyValue<InputType_Enum>("InputType");
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.HasItemDescriptions(controlType, inputType) && GarmeLin.SELDAZO.Common.PropertyDefinitions.DatasourceFromProperty.Instance.GetValue(item.Attributes) == ControlDataSourceFrom_Enum.DataProvider)
				{
					DataProvider dataProvider = GarmeLin.SELDAZO.Common.PropertyDefinitions.DatasourceDataProviderProperty.Instance.GetValue(item.Attributes)?.GetKBObject(instance.Model) as DataProvider;
					// A missing provider or output SDT moves on to the next element with continue,
					// because every later step dereferences them.
					if (dataProvider == null)
					{
						output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new IPosition[1]
						{
							new PatternElementPosition(item)
						}));
						result = false;
						continue;
					}
					SDT dataProviderSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as SDT;
					if (dataProviderSDT == null)
					{
						output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new IPosition[1]
						{
							new PatternElementPosition(item)
						}));
						result = false;
						continue;
					}
					// It is enough for either the provider's OutputCollection property or the SDT
					// root to be a collection; the error is raised only when both are false. There
					// is no continue here, so the field checks below still run.
					if (!dataProvider.GetPropertyValue<bool>("OutputCollection") && !dataProviderSDT.SDTStructure.Root.IsCollection)
					{
						output.Add(new OutputError(Messages.TheSDTReturnedByDataproviderMustBeCollection, MessageLevel.Error, new IPosition[1]
						{
							new PatternElementPosition(item)
						}));
						result = false;
					}
					// The field-name checks run only when the helper decides they apply to this
					// control type and SDT.
					if (ControlInfoPropertiesHelper.ItemFieldSpecifierPropertiesShouldBeValidated(controlType, dataProviderSDT))
					{
						string dpItemValue = GarmeLin.SELDAZO.Common.PropertyDefinitions.DataProviderItemValuesProperty.Instance.GetValue(item.Attributes);
						if (string.IsNullOrEmpty(dpItemValue))
						{
							output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new IPosition[1]
							{
								new PatternElementPosition(item)
							}));
							result = false;
						}
						else if (!(dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault((IStructureItem i) => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
						{
							output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error, new IPosition[1]
							{
								new PatternElementPosition(item)
							}));
							result = false;
						}
						string dpItemDescription = GarmeLin.SELDAZO.Common.PropertyDefinitions.DataProviderItemDescriptionsProperty.Instance.GetValue(item.Attributes);
						if (string.IsNullOrEmpty(dpItemDescription))
						{
							output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new IPosition[1]
							{
								new PatternElementPosition(item)
							}));
							result = false;
						}
						else
						{
							SDTItem descriptionItem = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault((IStructureItem i) => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
							if (descriptionItem == null)
							{
								output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.Error, new IPosition[1]
								{
									new PatternElementPosition(item)
								}));
								result = false;
							}
							else if (descriptionItem.Type != eDBType.CHARACTER && descriptionItem.Type != eDBType.VARCHAR && descriptionItem.Type != eDBType.LONGVARCHAR)
							{
								output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new IPosition[1]
								{
									new PatternElementPosition(item)
								}));
								result = false;
							}
						}
						// The image, detail and trailing-text fields are optional, because the
						// helper passes on an empty name. The call sits before "&& result" so that
						// it always runs and reports its own error even after earlier failures.
						// Written as "result && call", it would short-circuit and those messages
						// would be lost.
						result = (ValidateThatSDTFieldExists(output, item, dataProvider, dataProviderSDT, GarmeLin.SELDAZO.Common.PropertyDefinitions.DataproviderItemImagesProperty.Instance.GetValue(item.Attributes)) && result);
						result = (ValidateThatSDTFieldExists(output, item, dataProvider, dataProviderSDT, GarmeLin.SELDAZO.Common.PropertyDefinitions.DataproviderItemDetailsProperty.Instance.GetValue(item.Attributes)) && result);
						result = (ValidateThatSDTFieldExists(output, item, dataProvider, dataProviderSDT, GarmeLin.SELDAZO.Common.PropertyDefinitions.DataproviderItemTrailingTextProperty.Instance.GetValue(item.Attributes)) && result);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Returns true when fieldName is null or empty, or when it names an SDTItem among the SDT
		/// root's direct items, compared case-insensitively. Otherwise it adds one error on the
		/// controlInfo element and returns false.
		/// </summary>
		private static bool ValidateThatSDTFieldExists(OutputMessages output, PatternInstanceElement controlInfo, DataProvider dp, SDT dataProviderSDT, string fieldName)
		{
			if (!string.IsNullOrEmpty(fieldName) && !(dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault((IStructureItem i) => i.Name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
			{
				output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, fieldName, dp.Name), MessageLevel.Error, new IPosition[1]
				{
					new PatternElementPosition(controlInfo)
				}));
				return false;
			}
			return true;
		}
		/// <summary>
		/// The reference is taken from MasterDetailResponsiveLayoutObjectReference when EditMode is
		/// "Master Detail", and from ResponsiveLayoutObjectReference otherwise. The method returns
		/// null when the chosen reference is absent; callers must handle a null result.
		/// </summary>
		private LayoutObject GetLayoutObjectFromGridElement(KBModel model, PatternInstanceElement gridElem)
		{
			KBObjectReference layoutReference;
			if (gridElem.Attributes.GetPropertyValue<string>("EditMode") == "Master Detail")
			{
				layoutReference = gridElem.Attributes.GetPropertyValue<KBObjectReference>("MasterDetailResponsiveLayoutObjectReference");
			}
			else
			{
				layoutReference = gridElem.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference");
			}
			LayoutObject result = null;
			if (layoutReference != null)
			{
				result = LayoutObjectCache.GetLayoutObject(layoutReference.EntityKey, model);
			}
			return result;
		}
		/// <summary>
		/// With Responsive Web Design defaults, a grid that has more than one of LayoutContent,
		/// Attributes or BusinessAnalysisView needs a layout that supports content views. The first
		/// grid that fails ends the check. In any other mode, every layoutContent and
		/// businessAnalysisView element is reported as an error.
		/// </summary>
		private bool ValidateGridViewsLayoutSupport(PatternInstance instance, OutputMessages output)
		{
			if (instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
			{
				foreach (PatternInstanceElement item in instance.PatternPart.SelectElements("//workWith|//subWorkWith"))
				{
					// The check counts children, not distinct types. A grid with an Attributes
					// child and a LayoutContent child gives a count of 2 and is checked, and so
					// would two Attributes children.
					if (item.Children.Where((PatternInstanceElement e) => e.Type == "LayoutContent" || e.Type == "Attributes" || e.Type == "BusinessAnalysisView").Count() > 1)
					{
						LayoutObject layoutObjectFromGridElement = GetLayoutObjectFromGridElement(instance.Model, item);
						// When the grid has no layout reference, the helper returns null and the
						// grid passes.
						if (layoutObjectFromGridElement != null && !layoutObjectFromGridElement.SupportsContentViews)
						{
							// This error is positioned on a help link rather than on the grid
							// element.
							output.Add(new OutputError(string.Format(Messages.LayoutDoesNotSupportContentViews, layoutObjectFromGridElement.Layout.Name), MessageLevel.Error, new IPosition[1]
							{
								new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?21391", Messages.MoreInformation)
							}));
							return false;
						}
					}
				}
			}
			else
			{
				// Outside responsive mode there is no early return, so each offending element gets
				// its own message.
				bool result = true;
				foreach (PatternInstanceElement layoutContent in instance.PatternPart.SelectElements("//layoutContent"))
				{
					output.Add(new OutputError(Messages.LayoutContentOnlySupportedInRWD, MessageLevel.Error, new IPosition[1]
					{
						new PatternElementPosition(layoutContent)
					}));
					result = false;
				}
				foreach (PatternInstanceElement businessAnalysisView in instance.PatternPart.SelectElements("//businessAnalysisView"))
				{
					output.Add(new OutputError(Messages.BusinessAnalysisViewOnlySupportedInRWD, MessageLevel.Error, new IPosition[1]
					{
						new PatternElementPosition(businessAnalysisView)
					}));
					result = false;
				}
				return result;
			}
			return true;
		}
		/// <summary>
		/// Validation of the layout and its error reporting are left to
		/// BusinessAnalysisViewValidate.LayoutSupported, which receives output. The layout may be
		/// null when the grid has no reference, and it is passed through as is. The first grid that
		/// fails ends the loop.
		/// </summary>
		private bool ValidateBusinessAnalysisLayoutSupport(PatternInstance instance, OutputMessages output)
		{
			foreach (PatternInstanceElement item in instance.PatternPart.SelectElements("//workWith|//subWorkWith"))
			{
				if (item.Children.Any((PatternInstanceElement e) => e.Type == "BusinessAnalysisView")
					&& !BusinessAnalysisViewValidate.LayoutSupported(GetLayoutObjectFromGridElement(instance.Model, item), output))
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Each grid needs at least one LayoutContent or Attributes child. Only the first grid
		/// without either is reported before returning false.
		/// </summary>
		private bool ValidateAtLeastOneGrid(PatternInstance instance, OutputMessages output)
		{
			foreach (PatternInstanceElement item in instance.PatternPart.SelectElements("//workWith|//subWorkWith"))
			{
				if (!item.Children.Any((PatternInstanceElement c) => c.Type == "LayoutContent" || c.Type == "Attributes"))
				{
					output.Add(new OutputError(string.Format(Messages.ElementMustContainLayoutContentOrGridColumns, item.Type), MessageLevel.Error, new IPosition[1]
					{
						new PatternElementPosition(item)
					}));
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// For general and paralelTransaction elements, checks that the content modes chosen for
		/// edit and display have matching content. The checks run in a fixed order and return at
		/// the first failure, so at most one message is produced per call.
		/// </summary>
		private bool ValidateTabularDisplayContent(PatternInstance instance, OutputMessages output)
		{
			foreach (PatternInstanceElement item in instance.PatternPart.SelectElements("//general|//paralelTransaction"))
			{
				// A web component counts as present whenever the attribute value is not null; the
				// reference is not resolved.
				bool hasWebComponent = item.Attributes.GetPropertyValue("contentWebComponentReference") != null;
				// Attributes count only when an AttributesInFormSection child exists and has at
				// least one child. First runs only after Any succeeded, so it cannot fail for lack
				// of a match.
				bool hasAttributes = item.Children.Any((PatternInstanceElement c) => c.Type == "AttributesInFormSection") && !item.Children.First((PatternInstanceElement c) => c.Type == "AttributesInFormSection").Children.IsEmpty();
				string contentInEditModes = item.Attributes.GetPropertyValue<string>("contentInEditModes");
				string contentInDisplayMode = item.Attributes.GetPropertyValue<string>("contentInDisplayMode");
				if (contentInEditModes == "Attributes" && !hasAttributes)
				{
					output.Add(new OutputError(string.Format(Messages.ContentInEditModesAttributesMustContainAttributesNode, item.Type), MessageLevel.Error, new IPosition[1]
					{
						new PatternElementPosition(item)
					}));
					return false;
				}
				if (contentInDisplayMode == "Attributes" && !hasAttributes)
				{
					output.Add(new OutputError(string.Format(Messages.ContentInDisplayModesAttributesMustContainAttributesNode, item.Type), MessageLevel.Error, new IPosition[1]
					{
						new PatternElementPosition(item)
					}));
					return false;
				}
				if (contentInEditModes == "WebComponent" && !hasWebComponent)
				{
					output.Add(new OutputError(string.Format(Messages.ContentInEditModesWCMustContainWCProperty, item.Type), MessageLevel.Error, new IPosition[1]
					{
						new PatternElementPosition(item)
					}));
					return false;
				}
				if (contentInDisplayMode == "WebComponent" && !hasWebComponent)
				{
					output.Add(new OutputError(string.Format(Messages.ContentInDisplayModesWCMustContainWCProperty, item.Type), MessageLevel.Error, new IPosition[1]
					{
						new PatternElementPosition(item)
					}));
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Applies only when generating responsive output, and only to entityManager elements whose
		/// componentsUIGeneration is DefinedInComponents. Within them, a components element
		/// distributed as LinkList must not contain further components at any depth. The first
		/// offending link list ends the check.
		/// </summary>
		private bool ValidateLinkListContent(PatternInstance instance, bool isGeneratingResponsive, OutputMessages output)
		{
			if (isGeneratingResponsive)
			{
				foreach (PatternInstanceElement item in instance.PatternPart.SelectElements("//entityManager[@componentsUIGeneration='DefinedInComponents']"))
				{
					foreach (PatternInstanceElement linkList in item.SelectElements(".//components[@componentDistribution='LinkList']"))
					{
						if (!linkList.SelectElements(".//components").IsEmpty())
						{
							output.Add(new OutputError(Messages.LinkListCannotContainGroups, MessageLevel.Error, new IPosition[1]
							{
								new PatternElementPosition(linkList)
							}));
							return false;
						}
					}
				}
			}
			return true;
		}
	}
}

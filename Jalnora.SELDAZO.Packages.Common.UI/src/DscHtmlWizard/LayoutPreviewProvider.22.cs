/*
 * Builds an HTML preview of a layout by wrapping a sample object in a throwaway web panel and a
 * pattern instance that owns a dummy transaction, then handing it to a preview helper chosen by
 * layout type. GetSampleContent chooses what to build from the object's layout property: a
 * work-with grid, an entity manager header, a general form with sample attributes, or a sub
 * work-with grid. AddGridElements and GetTmpDomain fill in the sample columns, filters, actions
 * and variables. GetSampleHtml renders the main sample, then renders each sample component on its
 * own and splices it into the main form XML. Temporary domains are saved to the model on first use
 * and removed by DropTmpDomains, and the grid action set is static, so every instance shares it.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;
using Artech.Udm.Framework;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.K2B.Common.CommonElements;
using LanviRa.Utils.Preview;
using LayoutType_Enum = LanviRa.Utils.Constants.LayoutType_Enum;

#pragma warning disable S1134

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class LayoutPreviewProvider : LanviRaPreviewProvider
	{
		/// <summary>
		/// Returns the preview HTML body, or an inline red error body if the merged form cannot be
		/// read back. previewPanel comes from rendering the sample itself. Each non-null entry of
		/// SampleComponents whose placeholder node exists is rendered separately and merged in. A
		/// component with no placeholder, or with no MainTable, is skipped without any message.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName,
			bool wwWithFixedData)
		{
			KBModel model = sampleObject.Model;
			var xmlDocument = new XmlDocument();
			// Holds the main preview XML, and previewPanel's web form already holds the same
			// content.
			xmlDocument.LoadXml(GetSampleContent(sampleObject, wwWithFixedData, model, out WebPanel previewPanel));

			foreach ((string controlName, WebPanel samplePanel) in SampleComponents)
			{
				if (samplePanel == null)
				{
					continue;
				}

				// The placeholder is the "component" node whose controlName is the name
				// ControlNames.ComponentWebComponent builds from the component's key.
				XmlNode componentTableXml = xmlDocument.SelectSingleNode($"//component[@controlName='{ControlNames.ComponentWebComponent(controlName)}']");

				if (componentTableXml != null)
				{
					var componentXml = new XmlDocument();
					string componentPreviewContent =
						GetSampleContent(samplePanel, false, model, out WebPanel wpInstance);
					componentXml.LoadXml(componentPreviewContent);

					XmlNode headerXml = componentXml.SelectSingleNode("//table[@controlName='MainTable']");

					if (headerXml != null)
					{
						// The layout type is read from the component panel, not from the main
						// sample, so a free-layout component is unwrapped even when it sits inside
						// a grid layout.
						FixWebComponentXml(
							samplePanel.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"),
							headerXml);

						// ImportNode with deep set to true copies the component subtree into
						// xmlDocument's ownership. ReplaceChild needs that, because it rejects a
						// node that belongs to another document.
						componentTableXml.ParentNode.ReplaceChild(
							xmlDocument.ImportNode(headerXml, true),
							componentTableXml);

						// The component's variables are copied into previewPanel so the spliced
						// controls refer to variables the panel defines.
						Variables
							.Copy(wpInstance.Parts.Get<VariablesPart>(),
								previewPanel.Variables);

						// The whole merged XML is written back after each component. Later
						// components are spliced into the same xmlDocument, so the panel ends up
						// holding every splice made so far.
						previewPanel.WebForm.EditableContent =
							xmlDocument.InnerXml;

						try
						{
							// Reading the content back is only a check. If it throws, the
							// exception message is escaped with SecurityElement.Escape and
							// returned as the error body, and any remaining components are not
							// processed.
							_ = previewPanel.WebForm.EditableContent;
						}
						catch (Exception ex)
						{
							return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " +
							       SecurityElement.Escape(ex.Message) + "</div></body>";
						}
					}
				}
			}

			// Reached when every component merged without error, or when no component applied;
			// previewPanel is rendered with the given theme.
			return GetHtmlBody(previewPanel, theme, themeName, null, wwWithFixedData);
		}

		/// <summary>
		/// Trims a component's MainTable before it is imported. For free layout it moves a local
		/// cursor down a leading row, then a leading cell, then the first child of any name; for
		/// example, table &gt; row &gt; cell &gt; table lands on the inner table. For every layout,
		/// a first child row with an errorviewer anywhere beneath it is removed. Reassigning the
		/// parameter only moves the cursor, but the removal changes the component document that the
		/// caller imports next.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
		{
			if (layoutType == LayoutType_Enum.FreeLayout)
			{
				if (webComponentXml.ChildNodes.Count > 0
				    && webComponentXml.ChildNodes[0].Name == "row")
				{
					webComponentXml = webComponentXml.ChildNodes[0];
				}

				if (webComponentXml.ChildNodes.Count > 0
				    && webComponentXml.ChildNodes[0].Name == "cell")
				{
					webComponentXml = webComponentXml.ChildNodes[0];
				}

				if (webComponentXml.ChildNodes.Count > 0)
				{
					webComponentXml = webComponentXml.ChildNodes[0];
				}
			}

			// Remove the leading row when it holds an error viewer
			if (webComponentXml.ChildNodes.Count > 0
			    && webComponentXml.ChildNodes[0].Name == "row"
			    && webComponentXml.ChildNodes[0].SelectSingleNode(".//errorviewer") != null)
			{
				webComponentXml.ChildNodes[0].ParentNode.RemoveChild(webComponentXml.ChildNodes[0]);
			}
		}

		/// <summary>
		/// Copies the sample's module, name, variables and web form into a new WebPanel and builds
		/// a pattern instance around it. The parameters are typed object and cast, so an argument
		/// that is not a KBObject, Entity or PropertiesObject throws InvalidCastException. It
		/// returns the generated HTML and also stores it in the out panel's web form.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string GetSampleContent(object sampleObject, bool wwWithFixedData, object model,
			out WebPanel webPanel)
		{
			webPanel = new WebPanel((KBModel)model);
			webPanel.Module = ((KBObject)sampleObject).Module;
			webPanel.Name = ((Entity)sampleObject).Name;
			Variables.Copy(((KBObject)sampleObject).Parts.Get<VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = ((KBObject)sampleObject).Parts.Get<WebFormPart>().EditableContent;

			LayoutType_Enum layoutType =
				((PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

			// The instance is named after the panel plus "Preview" and parented to it; every
			// element built below hangs off esInstance.
			var patternInstance = new PatternInstance((KBModel)model, K2BPattern.EntityServices.Guid);
			patternInstance.Name = webPanel.Name + "Preview";
			patternInstance.Parent = webPanel;
			var esInstance = new GarroTixInstance(patternInstance);

			// A dummy transaction gives the entity manager and work-with elements an owner, with
			// event subscription and user comments turned on.
			TransactionElement transactionElement = esInstance.AddTransaction();
			transactionElement.Transaction = new Transaction((KBModel)model);
			transactionElement.Transaction.Name = "DummyPreviewTransaction";
			transactionElement.AllowEventSubscription = true;
			transactionElement.AllowUserComments = true;

			string html;

			// These sample fields are used only by the FreeLayout case; the bool becomes each
			// field's NoSkip value.
			IEnumerable<(string fieldName, string fieldDescription, bool isVisible, Domain domain)> attributes =
				new List<(string, string, bool, Domain)>
				{
					("CustomerId", "Id", false, GetTmpDomain(DomainTypes.Numeric)),
					("CustomerFirstName", "First Name", true, GetTmpDomain(DomainTypes.Character)),
					("CustomerLastName", "Last Name", false, GetTmpDomain(DomainTypes.Varchar)),
					("CustomerBirthDate", "BirthDate", true, GetTmpDomain(DomainTypes.Date)),
					("CustomerAddedDate", "Added", false, GetTmpDomain(DomainTypes.DateTime)),
					("CustomerIsLocal", "Is Local", true, GetTmpDomain(DomainTypes.Boolean)),
					("CustomerComments", "Comments", false, GetTmpDomain(DomainTypes.LongVarchar))
				};

			// The entity manager and its table-distributed components are built for every layout
			// type, including Grid1N, which never reads them.
			EntityManagerElement entityManager = transactionElement.AddEntityManager();
			entityManager.CaptionValue = "\"Valor\"";
			entityManager.ComponentsUIGeneration = "DefinedInComponents";
			entityManager.Components.ComponentDistribution = "Table";
			ComponentsElement componentsElement = entityManager.Components;
			componentsElement.Code = "Components";
			componentsElement.ComponentDistribution = "Table";

			switch (layoutType)
			{
				// Grid1N imports the panel's definition from the design system configuration
				// export into a separate panel, which becomes PreviewLayoutObject. If the export
				// has no such object, the error is reported and the red message body becomes the
				// html; break skips the rest of the case.
				case LayoutType_Enum.Grid1N:
				{
					var workWithElement = transactionElement.AddWorkWith();
					workWithElement.Description = "Object description";
					workWithElement.NoResultsLabel = "There are no objects to show.";
					// The page count is taken from the instance's work-with grid settings.
					workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
					var layoutPanel = new WebPanel((KBModel)model);
					XmlNode exportedXml = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					if (exportedXml == null)
					{
						string message = "Object " + webPanel.QualifiedNameString +
						                 " not found in Design System Configuration export file.";
						K2BOutput.InternalError(message);
						html = "<body><div style=\"color:red; border: red 1px solid\">" + message + "</div></body>";
						break;
					}
					ImportExport.ImportInObject(exportedXml.OuterXml, layoutPanel);
					workWithElement.PreviewLayoutObject = new LayoutObject(layoutPanel);
					workWithElement.Attributes = new AttributesElement((KBModel)model);
					AddGridElements(webPanel, esInstance, workWithElement);
					var workWithObject = new WorkWithObject((KBModel)model, workWithElement);
					html = new WorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(workWithObject, esInstance);
					break;
				}
				// MasterLayout with fixed data adds a sub work-with grid before the general
				// header, so both end up among the components.
				case LayoutType_Enum.MasterLayout:
				{
					if (wwWithFixedData)
					{
						AddSubWorkWithHeader(entityManager, model);
					}

					AddGeneralHeader(componentsElement);
					var entityManagerObject = new EntityManagerObject((KBModel)model, entityManager);
					html = new EntityManagerPreviewHelper(webPanel, wwWithFixedData).ApplyWebFormTransformations(entityManagerObject, esInstance);
					break;
				}
				// FreeLayout builds a general form with update and delete modes and the standard
				// actions, and shows attributes in display and edit modes. Each sample field also
				// gets a panel variable on the same domain.
				case LayoutType_Enum.FreeLayout:
				{
					GeneralElement generalElement = AddGeneralHeader(componentsElement);
					generalElement.Modes.Update = true;
					generalElement.Modes.Delete = true;
					esInstance.AddStandardActions(generalElement, true);
					generalElement.ContentInDisplayMode = "Attributes";
					generalElement.ContentInEditModes = "Attributes";
					generalElement.Attributes = new AttributesInFormSectionElement();
					foreach ((string fieldName, string fieldDescription, bool isVisible, Domain domain) in attributes)
					{
						var variableElement = generalElement.Attributes.AddVariableInFormSection(fieldName);
						variableElement.Description = fieldDescription;
						variableElement.BasedOn = domain;
						variableElement.NoSkip = isVisible;
						Variables.GetOrCreate(fieldName, webPanel.Variables).DomainBasedOn = domain;
					}

					var generalObject = new GeneralObject((KBModel)model, generalElement);
					html = new GeneralPreviewHelper(webPanel).ApplyWebFormTransformations(generalObject, esInstance);
					break;
				}
				// Master2Grids always adds a sub work-with grid. It does the same export lookup as
				// Grid1N, and also copies the layout panel's variables into webPanel.
				case LayoutType_Enum.Master2Grids:
				{
					SubWorkWithElement subWorkWithElement = AddSubWorkWithHeader(entityManager, model);
					var layoutPanel = new WebPanel((KBModel)model);
					XmlNode exportedXml = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					if (exportedXml != null)
					{
						ImportExport.ImportInObject(exportedXml.OuterXml, layoutPanel);
						subWorkWithElement.PreviewLayoutObject = new LayoutObject(layoutPanel);
						subWorkWithElement.Attributes = new AttributesElement();
						Variables.Copy(layoutPanel.Variables, webPanel.Variables);
						AddGridElements(webPanel, esInstance, subWorkWithElement);
						// Every variable is renumbered from 100 in enumeration order, so three
						// variables get Ids 100, 101 and 102. This gives each variable a distinct
						// id after variables from two sources are merged.
						int variableId = 100;
						foreach (Variable variable in webPanel.Variables.Variables)
						{
							variable.Id = variableId++;
						}

						var subWorkWithObject = new SubWorkWithObject((KBModel)model, subWorkWithElement);
						html = new SubWorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(subWorkWithObject, esInstance);
					}
					else
					{
						string message = "Object " + webPanel.QualifiedNameString +
						                 " not found in Design System Configuration export file.";
						K2BOutput.InternalError(message);
						html = "<body><div style=\"color:red; border: red 1px solid\">" + message + "</div></body>";
					}
					break;
				}
				default:
					// Any other layout type throws, and GetSampleHtml does not catch it.
					throw new Exception($"Unexpected component layout object type '{layoutType}'.");
			}

			webPanel.WebForm.EditableContent = html;

			return html;
		}

		/// <summary>
		/// Adds a general component keyed "Preview", with code General and description Form, and
		/// returns it for the caller to configure.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static GeneralElement AddGeneralHeader(object componentsElement)
		{
			object previewElement = ((ComponentsElement)componentsElement).AddGeneral("Preview");
			((GeneralElement)previewElement).Code = "General";
			((GeneralElement)previewElement).Description = "Form";

			return (GeneralElement)previewElement;
		}

		/// <summary>
		/// Adds a sub work-with grid to the entity manager's components with code SubWW, a page
		/// count taken from the settings, and a new dummy related transaction.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, object model)
		{
			object subWorkWithElement =
				((ComponentsElement)((EntityManagerElement)entityManagerElement).Components).AddSubWorkWith();
			((SubWorkWithElement)subWorkWithElement).Description = "Grid";
			((SubWorkWithElement)subWorkWithElement).NoResultsLabel = "There are no objects to show.";
			((SubWorkWithElement)subWorkWithElement).PageCount = ((SubWorkWithElement)subWorkWithElement).Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
			((SubWorkWithElement)subWorkWithElement).RelatedTransaction =
				new Transaction((KBModel)model);
			((Entity)((SubWorkWithElement)subWorkWithElement).RelatedTransaction).Name = "DummyRelatedTransaction";
			((SubWorkWithElement)subWorkWithElement).Code = "SubWW";

			return (SubWorkWithElement)subWorkWithElement;
		}

		/// <summary>
		/// Fills a grid element with actions, five sample columns, a selection checkbox, paging
		/// settings and two filters. Each backing variable is created in webPanel through
		/// Variables.GetOrCreate, so a repeated name reuses the existing variable. gridElement must
		/// implement IGridElement, IK2BESComponent and IGarroTixInstanceElement.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void AddGridElements(object webPanel, object esInstance, object gridElement)
		{
			Variable variable;
			VariablesPart variablesPart = ((WebPanel)webPanel).Variables;
			var grid = (IGridElement)gridElement;

			((IK2BESComponent)gridElement).Actions = new ActionsElement();
			foreach (string action in availableActions)
			{
				ActionElement actionElement = ((IK2BESComponent)gridElement).Actions.AddAction(action);
				((GarroTixInstance)esInstance).CopyPropertiesFromSettings(actionElement, grid);
				variable = Variables.GetOrCreate(action, variablesPart);
				if (action == "Insert")
				{
					variable.Type = eDBType.CHARACTER;
				}
				else
				{
					variable.Type = eDBType.BITMAP;
				}
			}

			// Each column gets a variable on its domain plus a boolean visibility variable named
			// by CommonVariable.GetIsVisibleVariableNameForVariable.
			IEnumerable<(string variableName, string description, Domain domain)> columns =
				new List<(string, string, Domain)>
				{
					("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
					("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
					("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
					("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
					("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
				};

			foreach ((string variableName, string description, Domain domain) in columns)
			{
				var column = grid.Attributes.AddVariable(variableName);
				column.Description = description;
				column.UseInWorkWith = true;
				column.BasedOn = domain;
				column.AllowRuntimeColumnSelection = true;

				variable = Variables.GetOrCreate(variableName, variablesPart);
				variable.DomainBasedOn = domain;

				variable = Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(variableName), variablesPart);
				variable.Type = eDBType.BOOLEAN;
			}

			// The "Selected" variable is a boolean shown as a check box.
			variable = Variables.GetOrCreate("Selected", variablesPart);
			variable.Type = eDBType.BOOLEAN;
			variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.Check_Box);

			var gridSettings = ((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid;
			grid.Attributes.AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
			grid.Attributes.PageOptions = gridSettings.PageDefaultOptions;
			grid.Attributes.Page = gridSettings.WorkWithGrid.Page;

			// A rows-per-page combo variable is added only when PageDefaultOptions is not blank;
			// its values come from GetRowsPerPageVariableValues.
			if (!string.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
			{
				variable = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", variablesPart);
				variable.Type = eDBType.NUMERIC;
				variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.Combo_Box);
				variable.SetPropertyValue("ControlValues",
					CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions));
			}

			grid.Filter = new FilterElement();
			grid.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

			// The standard "Name" filter uses a character domain, takes its description from
			// SplitCamelCase, and has a condition that references &FirstColumn.
			FilterAttributeElement filterAttribute = grid.Filter.AddFilterAttribute("Name");
			filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Character);
			filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.FilterType = "Standard";
			filterAttribute.Condition = "&FirstColumn like '%';";
			filterAttribute.NoSkip = false;
			variable = Variables.GetOrCreate(filterAttribute.Name, variablesPart);
			variable.DomainBasedOn = filterAttribute.BasedOn as Domain;

			// The numeric range filter needs two variables, whose names come from
			// Conditions.GetFromVariable and Conditions.GetToVariable.
			FilterAttributeElement rangeAttribute = grid.Filter.AddFilterAttribute("Age");
			rangeAttribute.BasedOn = GetTmpDomain(DomainTypes.Numeric);
			rangeAttribute.Description = Strings.SplitCamelCase(rangeAttribute.Name);
			rangeAttribute.FilterType = "NumericRange";
			rangeAttribute.NoSkip = true;
			variable = Variables.GetOrCreate(Conditions.GetFromVariable(rangeAttribute.Name), variablesPart);
			variable.DomainBasedOn = rangeAttribute.BasedOn as Domain;
			variable = Variables.GetOrCreate(Conditions.GetToVariable(rangeAttribute.Name), variablesPart);
			variable.DomainBasedOn = rangeAttribute.BasedOn as Domain;
		}

		/// <summary>
		/// The name is a fixed prefix plus the enum member's name, so each DomainTypes value maps
		/// to one domain name that GetTmpDomain and DropTmpDomains share.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string TmpDomainName(LayoutPreviewProvider.DomainTypes type)
		{
			return "K2BT_tmp" + type;
		}

		/// <summary>
		/// Looks the domain up by name in Context.Model, not in the sample's model. If it is
		/// missing, the method creates and saves it, so the first call for each type writes to the
		/// model and later calls reuse it until DropTmpDomains runs. A value outside the listed
		/// cases returns null without saving anything.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static Domain GetTmpDomain(LayoutPreviewProvider.DomainTypes type)
		{
			Domain domain =
				Domain.Get((KBModel)Context.Model,
					new QualifiedName(TmpDomainName(type)));
			if (domain != null)
			{
				return domain;
			}

			domain = new Domain((KBModel)Context.Model);
			domain.Name = TmpDomainName(type);
			switch (type)
			{
				case DomainTypes.Numeric:
					domain.Type = eDBType.NUMERIC;
					domain.Length = 10;
					break;
				case DomainTypes.Varchar:
					domain.Type = eDBType.VARCHAR;
					domain.Length = 20;
					break;
				case DomainTypes.Character:
					domain.Type = eDBType.CHARACTER;
					domain.Length = 20;
					break;
				case DomainTypes.LongVarchar:
					domain.Type = eDBType.LONGVARCHAR;
					domain.Length = 239;
					break;
				case DomainTypes.Date:
					domain.Type = eDBType.DATE;
					domain.Length = 10;
					break;
				case DomainTypes.DateTime:
					domain.Type = eDBType.DATETIME;
					domain.Length = 10;
					// The DateTime domain gets length 10 with 2 decimals.
					domain.Decimals = 2;
					break;
				case DomainTypes.Boolean:
					domain.Type = eDBType.BOOLEAN;
					break;
				default:
					return null;
			}

			domain.Save();

			return domain;
		}

		/// <summary>
		/// Deletes the domain name for every DomainTypes value, whether or not GetTmpDomain ever
		/// created it.
		/// </summary>
		public void DropTmpDomains()
		{
			foreach (DomainTypes type in (DomainTypes[])Enum.GetValues(typeof(DomainTypes)))
			{
				KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type));
			}
		}

		/// <summary>
		/// Both methods change the static set, so the change reaches every provider instance and
		/// every later preview. HashSet ignores a duplicate add and the removal of a missing name.
		/// </summary>
		public void AddAction(string actionName) { availableActions.Add(actionName); }
		public void RemoveAction(string actionName) { availableActions.Remove(actionName); }

		/// <summary>
		/// Starts with Insert, Update and Delete; AddGridElements creates one grid action for each
		/// entry.
		/// </summary>
		private static readonly HashSet<string> availableActions = new HashSet<string> { "Insert", "Update", "Delete" };
	}
}

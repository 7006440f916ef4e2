/*
 * Builds an HTML preview of a layout sample. It copies the sample object into a fresh web panel,
 * attaches a generated pattern instance with a dummy transaction and sample data, and runs the
 * preview helper for the layout type. GetSampleHtml drives the process: it renders the main sample
 * through GetSampleContent, then renders each listed component web panel the same way and splices
 * that panel's main table into the matching component node of the main form. Sample domains are
 * looked up by a fixed name prefix, created and saved only when missing, and removed again by
 * DropTmpDomains. The action set is static, so every provider instance shares it.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using LanviRa.Utils.Preview;
using GarmeLin.GarroTix;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.Constants;
using LanviRa.Utils.DesignSystemCfg;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security;
using System.Xml;
using Domain=Artech.Genexus.Common.Objects.Domain;
using QualifiedName=Artech.Architecture.Common.Objects.QualifiedName;
#pragma warning disable 1591

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class LayoutPreviewProvider : LanviRaPreviewProvider
	{
		/// <summary>
		/// Static, so AddAction and RemoveAction change the grid actions for every provider
		/// instance and every later preview. HashSet enumeration order is not specified, so the
		/// order of the actions added in AddGridElements follows the set's own ordering.
		/// </summary>
		private static readonly HashSet<string> availableActions = new HashSet<string> { "Insert", "Update", "Delete" };

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName, bool wwWithFixedData)
		{
			KBModel model = sampleObject.Model;

			XmlDocument xmlDocument = new XmlDocument();
			// The out parameter returns the newly built web panel. Each spliced component's form
			// and variables are written into that panel, and it is what gets rendered at the end.
			xmlDocument.LoadXml(GetSampleContent(sampleObject, wwWithFixedData, model, out WebPanel webPanel));
			foreach ((string, WebPanel) sampleComponent in SampleComponents)
			{
				string item = sampleComponent.Item1;
				WebPanel item2 = sampleComponent.Item2;
				if (item2 == null)
				{
					continue;
				}
				// The component placeholder is found by the control name derived from the
				// component's name; when no such node exists, that component is skipped.
				XmlNode xmlNode = xmlDocument.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(item) + "']");
				if (xmlNode != null)
				{
					XmlDocument xmlDocument2 = new XmlDocument();
					// Components are always rendered with wwWithFixedData false, whatever the
					// caller passed for the main sample.
					string xmlStr = GetSampleContent(item2, false, model, out WebPanel componentWebPanel);
					xmlDocument2.LoadXml(xmlStr);
					XmlNode xmlNode2 = xmlDocument2.SelectSingleNode("//table[@controlName='MainTable']");
					if (xmlNode2 != null)
					{
						// The layout type comes from the component's own web panel, not from the
						// main sample, so each component is trimmed according to its own layout.
						FixWebComponentXml(((PropertiesObject)item2).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), xmlNode2);
						// ImportNode is required because the table belongs to the component's
						// document. Inserting a node from another document fails, so it must be
						// copied into xmlDocument before it replaces the placeholder.
						xmlNode.ParentNode.ReplaceChild(xmlDocument.ImportNode(xmlNode2, deep: true), xmlNode);
						// Without the component's variables, controls in the imported table would
						// reference variables the main panel does not define.
						Variables.Copy(componentWebPanel.Parts.Get<VariablesPart>(), webPanel.Variables);
						// The whole merged document is written back after every component. Later
						// components are therefore spliced into a form that already contains the
						// earlier ones.
						webPanel.WebForm.EditableContent = xmlDocument.InnerXml;
						try
						{
							// Only this read-back is inside the try. Any exception it raises
							// becomes an inline red error body with the message XML-escaped, and
							// the rest of the preview is abandoned.
							_ = webPanel.WebForm.EditableContent;
						}
						catch (Exception ex)
						{
							return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " + SecurityElement.Escape(ex.Message) + "</div></body>";
						}
					}
				}
			}
			return GetHtmlBody(webPanel, theme, themeName, null, wwWithFixedData);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
		{
			if (layoutType == LayoutType_Enum.General)
			{
				// For General layouts the cursor descends up to three levels: into a leading
				// "row", then a leading "cell", then whatever first child remains. Each step
				// happens only if the expected child is present.
				if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
				{
					webComponentXml = webComponentXml.ChildNodes[0];
				}
				if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "cell")
				{
					webComponentXml = webComponentXml.ChildNodes[0];
				}
				if (webComponentXml.ChildNodes.Count > 0)
				{
					webComponentXml = webComponentXml.ChildNodes[0];
				}
			}
			// The XPath starts with //, so it searches the whole document that owns the node, not
			// only the row's subtree.
			if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row" && webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null)
			{
				// Removes that first row from the node it sits under, which is the current cursor
				// node.
				webComponentXml.ChildNodes[0].ParentNode.RemoveChild(webComponentXml.ChildNodes[0]);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetSampleContent(object sampleObject, bool wwWithFixedData, object model, out WebPanel webPanel)
		{
			KBModel kbModel = (KBModel)model;
			webPanel = new WebPanel(kbModel);
			// The preview panel takes the sample's name and module, and its variables and form
			// content are copied. The SubWorkWith and WorkWith branches rely on that name to find
			// the layout in the export file.
			webPanel.Module = ((KBObject)sampleObject).Module;
			webPanel.Name = ((KBObject)sampleObject).Name;
			Variables.Copy(((KBObject)sampleObject).Parts.Get<VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = ((KBObject)sampleObject).Parts.Get<WebFormPart>().EditableContent;
			// The sample object must expose the LanviRa_LayoutType property; any value outside
			// the four handled cases throws below.
			LayoutType_Enum layoutType = ((PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

			// The pattern instance is named after the panel plus "Preview" and parented to it;
			// GarroTixInstance wraps it so components can be added.
			PatternInstance patternInstance = new PatternInstance(kbModel, K2BPattern.EntityServices.Guid);
			patternInstance.Name = webPanel.Name + "Preview";
			patternInstance.Parent = webPanel;
			GarroTixInstance instance = new GarroTixInstance(patternInstance);

			TransactionElement transactionElement = instance.AddTransaction();
			transactionElement.Transaction = new Transaction(kbModel);
			transactionElement.Transaction.Name = "DummyPreviewTransaction";
			transactionElement.AllowEventSubscription = true;
			transactionElement.AllowUserComments = true;

			// Used only by the General branch, where each entry becomes a form field and a
			// matching panel variable with the same domain.
			List<(string Name, string Description, bool NoSkip, Domain Domain)> sampleAttributes = new List<(string Name, string Description, bool NoSkip, Domain Domain)>
			{
				("CustomerId", "Id", false, GetTmpDomain(DomainTypes.Numeric)),
				("CustomerFirstName", "First Name", true, GetTmpDomain(DomainTypes.Character)),
				("CustomerLastName", "Last Name", false, GetTmpDomain(DomainTypes.Varchar)),
				("CustomerBirthDate", "BirthDate", true, GetTmpDomain(DomainTypes.Date)),
				("CustomerAddedDate", "Added", false, GetTmpDomain(DomainTypes.DateTime)),
				("CustomerIsLocal", "Is Local", true, GetTmpDomain(DomainTypes.Boolean)),
				("CustomerComments", "Comments", false, GetTmpDomain(DomainTypes.LongVarchar))
			};

			EntityManagerElement entityManagerElement = transactionElement.AddEntityManager();
			// The inner quotes are part of the value, so the caption is the quoted literal rather
			// than a plain word.
			entityManagerElement.CaptionValue = "\"Valor\"";
			entityManagerElement.ComponentsUIGeneration = "DefinedInComponents";
			entityManagerElement.Components.ComponentDistribution = "Table";
			ComponentsElement componentElement = entityManagerElement.Components;
			componentElement.Code = "Components";
			componentElement.ComponentDistribution = "Table";

			string content;
			switch (layoutType)
			{
				case LayoutType_Enum.SubWorkWith:
					{
						SubWorkWithElement subWorkWithElement = AddSubWorkWithHeader(entityManagerElement, model);
						WebPanel layoutWebPanel = new WebPanel(kbModel);
						// When the export file has no object with this panel's qualified name and
						// type, the branch returns an error body instead of a form. That body is
						// still stored on the panel at the end of the method.
						XmlNode layoutXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
						if (layoutXml == null)
						{
							content = GetObjectNotFoundContent(webPanel);
							break;
						}
						ImportExport.ImportInObject(layoutXml.OuterXml, layoutWebPanel);
						subWorkWithElement.PreviewLayoutObject = new LayoutObject(layoutWebPanel);
						subWorkWithElement.Attributes = new AttributesElement();
						// Layout variables are merged into the preview panel before the grid
						// variables, so both sets exist when the transformation runs.
						Variables.Copy(layoutWebPanel.Variables, webPanel.Variables);
						AddGridElements(webPanel, instance, subWorkWithElement);
						// After the merge, every panel variable is renumbered sequentially from
						// 100. For example, three variables become 100, 101 and 102, whatever ids
						// they carried from their sources.
						int variableId = 100;
						foreach (Variable variable in webPanel.Variables.Variables)
						{
							variable.Id = variableId++;
						}
						content = new SubWorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(new SubWorkWithObject(kbModel, subWorkWithElement), instance);
						break;
					}

				case LayoutType_Enum.WorkWith:
					{
						// Unlike the SubWorkWith branch, the work-with element is added directly
						// to the transaction, and panel variables are not renumbered.
						WorkWithElement workWithElement = transactionElement.AddWorkWith();
						workWithElement.Description = "Object description";
						workWithElement.NoResultsLabel = "There are no objects to show.";
						workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
						WebPanel layoutWebPanel = new WebPanel(kbModel);
						XmlNode layoutXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
						if (layoutXml == null)
						{
							content = GetObjectNotFoundContent(webPanel);
							break;
						}
						ImportExport.ImportInObject(layoutXml.OuterXml, layoutWebPanel);
						workWithElement.PreviewLayoutObject = new LayoutObject(layoutWebPanel);
						workWithElement.Attributes = new AttributesElement(kbModel);
						AddGridElements(webPanel, instance, workWithElement);
						WorkWithObject workWith = new WorkWithObject(kbModel, workWithElement);
						content = new WorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(workWith, instance);
						break;
					}

				case LayoutType_Enum.General:
					{
						GeneralElement generalElement = AddGeneralHeader(componentElement);
						// Update and Delete modes are turned on before AddStandardActions runs.
						generalElement.Modes.Update = true;
						generalElement.Modes.Delete = true;
						instance.AddStandardActions(generalElement, true);
						generalElement.ContentInDisplayMode = "Attributes";
						generalElement.ContentInEditModes = "Attributes";
						generalElement.Attributes = new AttributesInFormSectionElement();
						foreach ((string Name, string Description, bool NoSkip, Domain Domain) sampleAttribute in sampleAttributes)
						{
							VariableInFormSectionElement formVariable = generalElement.Attributes.AddVariableInFormSection(sampleAttribute.Name);
							formVariable.Description = sampleAttribute.Description;
							formVariable.BasedOn = sampleAttribute.Domain;
							formVariable.NoSkip = sampleAttribute.NoSkip;
							Variables.GetOrCreate(sampleAttribute.Name, webPanel.Variables).DomainBasedOn = sampleAttribute.Domain;
						}
						content = new GeneralPreviewHelper(webPanel).ApplyWebFormTransformations(new GeneralObject(kbModel, generalElement), instance);
						break;
					}

				case LayoutType_Enum.EntityManager:
					{
						// With fixed data, an entity manager preview also gets a grid component,
						// but no columns, actions or filters are added to it here.
						if (wwWithFixedData)
						{
							AddSubWorkWithHeader(entityManagerElement, model);
						}
						AddGeneralHeader(componentElement);
						content = new EntityManagerPreviewHelper(webPanel, wwWithFixedData).ApplyWebFormTransformations(new EntityManagerObject(kbModel, entityManagerElement), instance);
						break;
					}
				default:
					// Any layout type outside the four handled cases ends the preview with an
					// exception rather than an error body.
					throw new Exception(string.Format("Unexpected component layout object type '{0}'.", layoutType));
			}
			// The result is both stored on the panel and returned; GetSampleHtml parses the
			// returned string again as XML.
			webPanel.WebForm.EditableContent = content;
			return content;
		}

		private static string GetObjectNotFoundContent(WebPanel webPanel)
		{
			// Reports the missing object through K2BOutput and returns the same message as a red
			// HTML body, so the preview shows the error in place of a form.
			K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
			return "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static GeneralElement AddGeneralHeader(object componentsElement)
		{
			// Adds a general component with the fixed title "Preview", code "General" and
			// description "Form", and returns it for further setup.
			GeneralElement obj = ((ComponentsElement)componentsElement).AddGeneral("Preview");
			obj.Code = "General";
			obj.Description = "Form";
			return obj;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, object model)
		{
			// The grid component gets a dummy related transaction and takes its page count from
			// the instance's work-with grid settings.
			SubWorkWithElement obj = ((EntityManagerElement)entityManagerElement).Components.AddSubWorkWith();
			obj.Description = "Grid";
			obj.NoResultsLabel = "There are no objects to show.";
			obj.PageCount = obj.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
			obj.RelatedTransaction = new Transaction((KBModel)model);
			obj.RelatedTransaction.Name = "DummyRelatedTransaction";
			obj.Code = "SubWW";
			return obj;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AddGridElements(object webPanel, object esInstance, object gridElement)
		{
			WebPanel panel = (WebPanel)webPanel;
			IGridElement grid = (IGridElement)gridElement;

			((IK2BESComponent)gridElement).Actions = new ActionsElement();
			foreach (string availableAction in availableActions)
			{
				ActionElement actionElement = ((IK2BESComponent)gridElement).Actions.AddAction(availableAction);
				((GarroTixInstance)esInstance).CopyPropertiesFromSettings(actionElement, grid);
				Variable actionVariable = Variables.GetOrCreate(availableAction, panel.Variables);
				actionVariable.Type = (availableAction == "Insert") ? eDBType.CHARACTER : eDBType.BITMAP;
			}

			// Each sample column becomes a grid variable and a panel variable with the same
			// domain. Each also gets a Boolean companion variable, named by CommonVariable, that
			// stores its visibility.
			foreach ((string Name, string Description, Domain Domain) availableColumn in new List<(string Name, string Description, Domain Domain)>
			{
				("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
				("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
				("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
				("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
				("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
			})
			{
				VariableElement columnElement = grid.Attributes.AddVariable(availableColumn.Name);
				columnElement.Description = availableColumn.Description;
				columnElement.UseInWorkWith = true;
				columnElement.BasedOn = availableColumn.Domain;
				columnElement.AllowRuntimeColumnSelection = true;
				Variable columnVariable = Variables.GetOrCreate(availableColumn.Name, panel.Variables);
				columnVariable.DomainBasedOn = availableColumn.Domain;
				columnVariable = Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(availableColumn.Name), panel.Variables);
				columnVariable.Type = eDBType.Boolean;
			}

			// The "Selected" variable is shown as a checkbox, giving the preview a row-selection
			// column.
			Variable variable = Variables.GetOrCreate("Selected", panel.Variables);
			variable.Type = eDBType.Boolean;
			variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);

			SettingsGridElement gridSettings = ((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid;
			grid.Attributes.AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
			grid.Attributes.PageOptions = gridSettings.PageDefaultOptions;
			grid.Attributes.Page = gridSettings.WorkWithGrid.Page;
			// The rows-per-page combo box variable is created only when the grid settings define
			// non-blank page options; its values are derived from those options.
			if (!string.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
			{
				variable = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", panel.Variables);
				variable.Type = eDBType.NUMERIC;
				variable.SetPropertyValue("ControlType", ATT.ControlType_Enum.ComboBox);
				variable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions));
			}

			grid.Filter = new FilterElement();
			grid.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

			// The "Name" filter is a standard text filter whose description is its name split on
			// camel case.
			FilterAttributeElement filterAttribute = grid.Filter.AddFilterAttribute("Name");
			filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Character);
			filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.FilterType = "Standard";
			filterAttribute.Condition = "&FirstColumn like '%';";
			filterAttribute.NoSkip = false;
			variable = Variables.GetOrCreate(filterAttribute.Name, panel.Variables);
			variable.DomainBasedOn = filterAttribute.BasedOn as Domain;

			filterAttribute = grid.Filter.AddFilterAttribute("Age");
			filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Numeric);
			filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.FilterType = "NumericRange";
			filterAttribute.NoSkip = true;
			// A NumericRange filter needs a from variable and a to variable, both named by
			// Conditions and typed with the filter's numeric domain.
			variable = Variables.GetOrCreate(Conditions.GetFromVariable(filterAttribute.Name), panel.Variables);
			variable.DomainBasedOn = filterAttribute.BasedOn as Domain;
			variable = Variables.GetOrCreate(Conditions.GetToVariable(filterAttribute.Name), panel.Variables);
			variable.DomainBasedOn = filterAttribute.BasedOn as Domain;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string TmpDomainName(DomainTypes type)
		{
			// The enum member name is appended to the prefix. For example, DomainTypes.Date gives
			// "K2BT_tmpDate", the name DropTmpDomains deletes later.
			return "K2BT_tmp" + type.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Domain GetTmpDomain(DomainTypes type)
		{
			// Uses Context.Model rather than the model passed to the callers; a domain already
			// saved under the name is reused unchanged.
			Domain domain = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
			if (domain != null)
			{
				return domain;
			}
			domain = new Domain(Context.Model);
			domain.Name = TmpDomainName(type);
			switch (type)
			{
				case DomainTypes.Date:
					domain.Type = eDBType.DATE;
					domain.Length = 10;
					break;
				case DomainTypes.Numeric:
					domain.Type = eDBType.NUMERIC;
					domain.Length = 10;
					break;
				case DomainTypes.LongVarchar:
					domain.Type = eDBType.LONGVARCHAR;
					domain.Length = 239;
					break;
				case DomainTypes.Boolean:
					domain.Type = eDBType.Boolean;
					break;
				case DomainTypes.Varchar:
					domain.Type = eDBType.VARCHAR;
					domain.Length = 20;
					break;
				case DomainTypes.Character:
					domain.Type = eDBType.CHARACTER;
					domain.Length = 20;
					break;
				case DomainTypes.DateTime:
					domain.Type = eDBType.DATETIME;
					domain.Length = 10;
					domain.Decimals = 2;
					break;
				default:
					// Enum values without a case return null without creating or saving anything,
					// so the caller's BasedOn or DomainBasedOn receives null.
					return null;
			}
			// Saving persists the domain in the model, so the next call for the same type finds it
			// through Domain.Get instead of creating a copy.
			domain.Save();
			return domain;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DropTmpDomains()
		{
			// Deletes by name for every enum value, including types that were never created or
			// that have no case in GetTmpDomain.
			foreach (DomainTypes item in Enum.GetValues(typeof(DomainTypes)))
			{
				KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(item));
			}
		}

		public void AddAction(string actionName)
		{
			// Adding an existing name changes nothing; the new action appears in every later grid
			// preview of any provider instance.
			if (!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}

		public void RemoveAction(string actionName)
		{
			// Removing a name that is not present changes nothing; once removed, that action
			// disappears from every later grid preview.
			if (availableActions.Contains(actionName))
			{
				availableActions.Remove(actionName);
			}
		}
	}
}

/*
 * Builds an HTML preview of a layout by creating a throwaway web panel, filling a dummy pattern
 * instance with sample attributes, actions and filters, and letting a preview helper specific to
 * the layout type produce its form. GetSampleHtml calls GetSampleContent for the sample object. It
 * then builds each sample component's content the same way, splices the component's main table
 * into its placeholder node, merges the component's variables, and passes the combined panel to
 * the base renderer. GetTmpDomain looks up or creates temporary domains by name, and
 * DropTmpDomains deletes them. The static action set edited by AddAction and RemoveAction is
 * shared by all instances and decides which grid actions AddGridElements creates.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.Constants;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class LayoutPreviewProvider : LanviRaPreviewProvider{

		/// <summary>
		/// Returns the preview body HTML. It returns an error block instead if reading back any
		/// merged component form throws. The webPanel produced for the sample object is the one all
		/// components are merged into, and the one rendered at the end.
		/// </summary>
		[MethodImpl(methodImplOptions: MethodImplOptions.NoInlining)]
		public override string GetSampleHtml(KBObject sampleObject,
			Theme theme,
			string themeName,
			bool wwWithFixedData)
		{
			// The same model is passed to every GetSampleContent call, so the main panel and the
			// component panels live in one model.
			var model = (KBModel)sampleObject.Model;

			/* XML OPERATIONS TO REPLACE DUMMY OBJECT PLACEHOLDERS WITH REAL OBJECTS */
			XmlDocument sampleObjectXml = new XmlDocument();
			// The out webPanel is already filled with the generated form and the copied variables.
			// If the component loop adds nothing, it is rendered as is.
			sampleObjectXml.LoadXml(xml: GetSampleContent(sampleObject: sampleObject, wwWithFixedData: wwWithFixedData, model: model, webPanel: out WebPanel webPanel));

			/*Aggregate variables defined in the components in the pattern sample object*/
			foreach ((string controlName, WebPanel panel) component in base.SampleComponents)
			{
				// Components without a panel, without a placeholder in the main form, or without a
				// MainTable in their own form are skipped, and they leave the placeholder
				// untouched.
				if (component.panel == null)
					continue;

				// Finds the placeholder node whose controlName attribute is the web-component
				// control name derived from the component's control name.
				XmlNode componentXml = sampleObjectXml.SelectSingleNode(xpath: "//component[@controlName='" + ControlNames.ComponentWebComponent(component.controlName) + "']");
				if (componentXml == null)
					continue;

				var componentXmlDoc = new XmlDocument();
				// Each component is generated with wwWithFixedData false, whatever value the outer
				// call received.
				string componentXmlAsStr = GetSampleContent(sampleObject: component.panel, wwWithFixedData: false, model: model, webPanel: out WebPanel componentWebPanel);
				componentXmlDoc.LoadXml(xml: componentXmlAsStr);
				XmlNode tableXml = componentXmlDoc.SelectSingleNode(xpath: "//table[@controlName='MainTable']");
				if (tableXml == null)
					continue;

				// The layout type is read from the component panel, not from the main sample, so a
				// Tabular component gets unwrapped even when the main sample uses another layout.
				var layoutType = ((PropertiesObject)component.panel).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
				// Edits the subtree under tableXml in place. Because the import below copies
				// tableXml deeply, any errorviewer row removed here is missing from the spliced
				// copy.
				FixWebComponentXml(layoutType, tableXml);

				// The node must be imported into sampleObjectXml before ReplaceChild can use it,
				// because the table belongs to componentXmlDoc.
				componentXml.ParentNode.ReplaceChild(
					newChild: sampleObjectXml.ImportNode(node: tableXml, deep: true),
					oldChild: componentXml);

				var panelVariables = componentWebPanel.Parts.Get<VariablesPart>();

				// Gives the merged form's component controls matching variable definitions in the
				// main panel.
				Variables.Copy(panelVariables, webPanel.Variables);

				// Reassigned on every iteration, so the panel always holds the form with every
				// component spliced in so far.
				webPanel.WebForm.EditableContent = sampleObjectXml.InnerXml;

				try
				{
					// The value read back is discarded. The read exists so that an exception
					// thrown by the getter for the content just assigned is caught here. That
					// exception turns into an escaped error block and stops the processing of any
					// remaining components.
					_ = webPanel.WebForm.EditableContent;
				}
				catch(System.Exception ex)
				{
					return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " + System.Security.SecurityElement.Escape(ex.Message) + "</div></body>";
				}
			}

			return base.GetHtmlBody(webPanel,
				theme,
				themeName,
				null,
				wwWithFixedData);
		}

		/// <summary>
		/// The parameter is reassigned only to walk down the tree. The caller's node reference is
		/// unchanged, but the RemoveChild below changes the shared tree.
		/// </summary>
		[MethodImpl(methodImplOptions: MethodImplOptions.NoInlining)]
		void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
		{
			// Unwrap webComponentXml generated for Tabular
			if (layoutType == LayoutType_Enum.Tabular)
			{
				// For Tabular, each step descends only when the expected child is first. For
				// example, table>row>cell>X moves to X's first child. table>cell>X skips the row
				// step, and the final step descends without checking the name.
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

			// Remove the <errorviewer> tag (is a div we must remove)
			if (webComponentXml.ChildNodes.Count > 0
				&& webComponentXml.ChildNodes[0].Name == "row"
				&& webComponentXml.ChildNodes[0].SelectSingleNode(xpath: ".//errorviewer") != null)
			{
				// Only the first child is examined and removed. An errorviewer in a later row
				// stays.
				webComponentXml.RemoveChild(oldChild: webComponentXml.ChildNodes[0]);
			}
		}

		/// <summary>
		/// Creates a new WebPanel copy of the sample's module, name, variables and form, so the
		/// sample object itself is never changed. It then builds the preview elements for the
		/// sample's layout type, writes the helper's output into the copy and returns it. Unknown
		/// layout types throw.
		/// </summary>
		[MethodImpl(methodImplOptions: MethodImplOptions.NoInlining)]
		static string GetSampleContent(KBObject sampleObject, bool wwWithFixedData, KBModel model, out WebPanel webPanel)
		{
			webPanel = new WebPanel(model);
			webPanel.Module = sampleObject.Module;
			webPanel.Name = sampleObject.Name;
			Variables.Copy(sampleObject.Parts.Get<VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = sampleObject.Parts.Get<WebFormPart>().EditableContent;

			// This layout type picks the switch branch below.
			var type = ((PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

			// The instance is named after the panel with a "Preview" suffix, so "Customer" becomes
			// "CustomerPreview". It is parented to the panel copy.
			var patternInstance = new PatternInstance(model, K2BPattern.EntityServices.Guid);
			patternInstance.Name = webPanel.Name + "Preview";
			patternInstance.Parent = webPanel;
			var esInstance = new GarroTixInstance(patternInstance);

			TransactionElement transactionElement = esInstance.AddTransaction();
			transactionElement.Transaction = new Transaction(model);
			transactionElement.Transaction.Name = "DummyPreviewTransaction";
			transactionElement.AllowEventSubscription = true;
			transactionElement.AllowUserComments = true;

			// Only the Tabular branch reads these entries. Each entry pairs a control with its
			// caption, its NoSkip flag and a temporary domain.
			var formVariables = new List<(
				string controlName,
				string description,
				bool noSkip,
				Domain domain)>()
			{
				(controlName: "CustomerId", description: "Id", noSkip: false, domain: GetTmpDomain(LayoutPreviewProvider.DomainTypes.Numeric)),
				(controlName: "CustomerFirstName", description: "First Name", noSkip: true, domain: GetTmpDomain(LayoutPreviewProvider.DomainTypes.Character)),
				(controlName: "CustomerLastName", description: "Last Name", noSkip: false, domain: GetTmpDomain(LayoutPreviewProvider.DomainTypes.Varchar)),
				(controlName: "CustomerBirthDate", description: "BirthDate", noSkip: true, domain: GetTmpDomain(LayoutPreviewProvider.DomainTypes.Date)),
				(controlName: "CustomerAddedDate", description: "Added", noSkip: false, domain: GetTmpDomain(LayoutPreviewProvider.DomainTypes.DateTime)),
				(controlName: "CustomerIsLocal", description: "Is Local", noSkip: true, domain: GetTmpDomain(LayoutPreviewProvider.DomainTypes.Boolean)),
				(controlName: "CustomerComments", description: "Comments", noSkip: false, domain: GetTmpDomain(LayoutPreviewProvider.DomainTypes.LongVarchar))
			};

			EntityManagerElement entityManager = transactionElement.AddEntityManager();
			entityManager.CaptionValue = "\"Valor\"";
			entityManager.ComponentsUIGeneration = "DefinedInComponents";
			entityManager.Components.ComponentDistribution = "Table";
			ComponentsElement components = entityManager.Components;
			components.Code = "Components";
			components.ComponentDistribution = "Table";

			string styleEditModes;
			// Every branch that completes sets styleEditModes before the break. The WorkWith and
			// Grid error paths set it to error HTML, which is then stored and returned like a
			// normal form.
			switch (type)
			{
				case LayoutType_Enum.WorkWith:
				{
					WorkWithElement workWith = transactionElement.AddWorkWith();
					workWith.Description = "Object description";
					workWith.NoResultsLabel = "There are no objects to show.";
					// The page count comes from the instance's grid settings, not from a fixed
					// number.
					workWith.PageCount = workWith.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
					var layoutPanel = new WebPanel(model);
					// The Work With layout is imported from the design-system export. When the
					// object is missing, the error HTML becomes the returned content, as in the Grid branch.
					XmlNode objectXml = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					if (objectXml == null)
					{
						K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
						styleEditModes = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
						break;
					}
					// The imported layout panel supplies the layout object. In this branch its
					// variables are not copied into webPanel, unlike in the Grid branch.
					ImportExport.ImportInObject(objectXml.OuterXml, layoutPanel);
					workWith.PreviewLayoutObject = new LayoutObject(layoutPanel);
					workWith.Attributes = new AttributesElement(model);
					AddGridElements(webPanel, esInstance, workWith);
					styleEditModes = new WorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(
						new WorkWithObject(model, workWith), esInstance);
					break;
				}
				case LayoutType_Enum.Freestyle:
				{
					// The Freestyle layout gets a grid section only when fixed data is requested.
					// The form header is always added.
					if (wwWithFixedData)
						AddSubWorkWithHeader(entityManager, model);
					AddGeneralHeader(components);
					styleEditModes = new EntityManagerPreviewHelper(webPanel, wwWithFixedData).ApplyWebFormTransformations(
						new EntityManagerObject(model, entityManager), esInstance);
					break;
				}
				case LayoutType_Enum.Tabular:
				{
					GeneralElement general = AddGeneralHeader(components);
					general.Modes.Update = true;
					general.Modes.Delete = true;
					esInstance.AddStandardActions((ITabularElement)general, true);
					general.ContentInDisplayMode = "Attributes";
					general.ContentInEditModes = "Attributes";
					general.Attributes = new AttributesInFormSectionElement();
					// Each entry becomes a form-section variable and a panel variable with the
					// same domain, so the control and its variable agree on type.
					foreach (var input in formVariables)
					{
						var formVariable = general.Attributes.AddVariableInFormSection(input.controlName);
						formVariable.Description = input.description;
						formVariable.BasedOn = input.domain;
						formVariable.NoSkip = input.noSkip;
						Variables.GetOrCreate(input.controlName, webPanel.Variables).DomainBasedOn = input.domain;
					}
					styleEditModes = new GeneralPreviewHelper(webPanel).ApplyWebFormTransformations(
						new GeneralObject(model, (ITabularElement)general), esInstance);
					break;
				}
				case LayoutType_Enum.Grid:
				{
					SubWorkWithElement targetGrid = AddSubWorkWithHeader(entityManager, model);
					var layoutPanel = new WebPanel(model);
					XmlNode objectXml = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					if (objectXml == null)
					{
						K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
						styleEditModes = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
						break;
					}
					ImportExport.ImportInObject(objectXml.OuterXml, layoutPanel);
					targetGrid.PreviewLayoutObject = new LayoutObject(layoutPanel);
					targetGrid.Attributes = new AttributesElement();
					// The layout variables are copied before the grid elements are added, so the
					// lookups by name in AddGridElements can reach them.
					Variables.Copy(layoutPanel.Variables, webPanel.Variables);
					AddGridElements(webPanel, esInstance, targetGrid);
					// Every panel variable gets a new Id in order: the first gets 100, the next
					// 101, and so on, whatever Id it had before.
					int index = 100; //This prevents id conflicts in the layout generation.
					foreach (Variable variable in webPanel.Variables.Variables)
						variable.Id = index++;

					styleEditModes = new SubWorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(
						new SubWorkWithObject(model, targetGrid), esInstance);
					break;
				}
				default:
					throw new System.Exception(string.Format("Unexpected component layout object type '{0}'.", type));
			}

			// The out panel ends up holding exactly the string returned, error HTML included.
			webPanel.WebForm.EditableContent = styleEditModes;
			return styleEditModes;
		}

		[MethodImpl(methodImplOptions: MethodImplOptions.NoInlining)]
		static GeneralElement AddGeneralHeader(ComponentsElement componentsElement)
		{
			// The section is created under "Preview" and then gets the codes that the preview
			// helpers see.
			var element = componentsElement.AddGeneral("Preview");
			element.Code = "General";
			element.Description = "Form";
			return element;
		}

		[MethodImpl(methodImplOptions: MethodImplOptions.NoInlining)]
		static SubWorkWithElement AddSubWorkWithHeader(EntityManagerElement entityManagerElement, KBModel model)
		{
			// The sub-grid is tied to a new dummy transaction, so the preview needs no existing
			// related transaction.
			var element = entityManagerElement.Components.AddSubWorkWith();
			element.Description = "Grid";
			element.NoResultsLabel = "There are no objects to show.";
			element.PageCount = element.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
			element.RelatedTransaction = new Transaction(model);
			((Transaction)element.RelatedTransaction).Name = "DummyRelatedTransaction";
			element.Code = "SubWW";
			return element;
		}

		/// <summary>
		/// Fills a grid element with actions, columns, paging and filters, and creates in the panel
		/// every variable those controls reference.
		/// </summary>
		[MethodImpl(methodImplOptions: MethodImplOptions.NoInlining)]
		static void AddGridElements(WebPanel webPanel, GarroTixInstance esInstance, IGridElement gridElement)
		{
			((IK2BESComponent)gridElement).Actions = new ActionsElement();

			Jalnora.Genexus.Common.Variable variable;
			// Reads the shared static set, so actions added or removed on any instance change
			// every later preview. The "Insert" action gets a CHARACTER variable, and every other
			// action gets a BITMAP variable.
			foreach (var value in availableActions)
			{
				ActionElement action = ((IK2BESComponent)gridElement).Actions.AddAction(value);
				esInstance.CopyPropertiesFromSettings(action, gridElement);
				variable = Variables.GetOrCreate(value, webPanel.Variables);
				if (value == "Insert")
					variable.Type = eDBType.CHARACTER;
				else
					variable.Type = eDBType.BITMAP;
			}
			foreach (var input in new List<(
				    string controlName,
				    string description,
				    Domain domain)>()
			    {
				(controlName: "FirstColumn", description: "Id", domain: GetTmpDomain(LayoutPreviewProvider.DomainTypes.Numeric)),
				(controlName: "SecondColumn", description: "Last Name", domain: GetTmpDomain(LayoutPreviewProvider.DomainTypes.Varchar)),
				(controlName: "ThirdColumn", description: "BirthDate", domain: GetTmpDomain(LayoutPreviewProvider.DomainTypes.Date)),
				(controlName: "CustomerIsLocal", description: "Is Local", domain: GetTmpDomain(LayoutPreviewProvider.DomainTypes.Boolean)),
				(controlName: "CustomerAddedDate", description: "Added", domain: GetTmpDomain(LayoutPreviewProvider.DomainTypes.DateTime))
			    })
			{
				// Each column also gets a companion Boolean visibility variable, whose name comes
				// from the column's name.
				var attrVariable = gridElement.Attributes.AddVariable(input.controlName);
				attrVariable.Description = input.description;
				attrVariable.UseInWorkWith = true;
				attrVariable.BasedOn = input.domain;
				attrVariable.AllowRuntimeColumnSelection = true;
				variable = Variables.GetOrCreate(input.controlName, webPanel.Variables);
				variable.DomainBasedOn = input.domain;
				variable = Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(input.controlName), webPanel.Variables);
				variable.Type = eDBType.Boolean;
			}

			// Creates the checkbox variable named "Selected".
			variable = Variables.GetOrCreate("Selected", webPanel.Variables);
			variable.Type = eDBType.Boolean;
			variable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.CheckBox);

			var gridSettings = ((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid;
			gridElement.Attributes.AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
			gridElement.Attributes.PageOptions = gridSettings.PageDefaultOptions;
			gridElement.Attributes.Page = gridSettings.WorkWithGrid.Page;

			// A rows-per-page combo variable is created only when default page options are set.
			// Its values are taken from that option string.
			if (!string.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
			{
				variable = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", webPanel.Variables);
				variable.Type = eDBType.NUMERIC;
				variable.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.ComboBox);
				variable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions));
			}

			// Filters
			gridElement.Filter = new FilterElement();
			// The filter section is replaced rather than extended, so filters already on the
			// element are dropped.
			gridElement.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;
			var filterAttribute = gridElement.Filter.AddFilterAttribute("Name");
			filterAttribute.BasedOn = GetTmpDomain(LayoutPreviewProvider.DomainTypes.Character);
			// Because the name is already a single word, the description stays "Name".
			filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.FilterType = "Standard";
			filterAttribute.Condition = "&FirstColumn like '%';";
			filterAttribute.NoSkip = false;
			variable = Variables.GetOrCreate(filterAttribute.Name, webPanel.Variables);
			variable.DomainBasedOn = filterAttribute.BasedOn as Domain;

			filterAttribute = gridElement.Filter.AddFilterAttribute("Age");
			filterAttribute.BasedOn = GetTmpDomain(LayoutPreviewProvider.DomainTypes.Numeric);
			filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.FilterType = "NumericRange";
			filterAttribute.NoSkip = true;

			// A NumericRange filter uses a from variable and a to variable, both derived from the
			// attribute name, instead of a single variable named after it.
			variable = Variables.GetOrCreate(Conditions.GetFromVariable(filterAttribute.Name), webPanel.Variables);
			variable.DomainBasedOn = filterAttribute.BasedOn as Domain;
			variable = Variables.GetOrCreate(Conditions.GetToVariable(filterAttribute.Name), webPanel.Variables);
			variable.DomainBasedOn = filterAttribute.BasedOn as Domain;
		}

		/// <summary>
		/// Builds the temporary domain name from the enum member name. For example, Numeric gives
		/// "K2BT_tmpNumeric". DropTmpDomains relies on this same naming.
		/// </summary>
		[MethodImpl(methodImplOptions: MethodImplOptions.NoInlining)]
		static string TmpDomainName(LayoutPreviewProvider.DomainTypes type)
		{
			return "K2BT_tmp" + type.ToString();
		}

		/// <summary>
		/// Returns the existing domain of that name from Context.Model, or creates one, sets its
		/// type and size, and saves it, so later calls reuse it. Boolean sets no length. An enum
		/// value with no case returns null and saves nothing.
		/// </summary>
		[MethodImpl(methodImplOptions: MethodImplOptions.NoInlining)]
		static Domain GetTmpDomain(LayoutPreviewProvider.DomainTypes type)
		{
			Domain domain = (Domain)Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type: type)));
			if (domain != null)
				return domain;

			domain = new Domain(Context.Model);
			domain.Name = TmpDomainName(type: type);
			switch (type)
			{
				case LayoutPreviewProvider.DomainTypes.Numeric:
					domain.Type = eDBType.NUMERIC;
					domain.Length = 10;
					break;
				case LayoutPreviewProvider.DomainTypes.Character:
					domain.Type = eDBType.CHARACTER;
					domain.Length = 20;
					break;
				case LayoutPreviewProvider.DomainTypes.Varchar:
					domain.Type = eDBType.VARCHAR;
					domain.Length = 20;
					break;
				case LayoutPreviewProvider.DomainTypes.Date:
					domain.Type = eDBType.DATE;
					domain.Length = 10;
					break;
				case LayoutPreviewProvider.DomainTypes.DateTime:
					domain.Type = eDBType.DATETIME;
					domain.Length = 10;
					domain.Decimals = 2;
					break;
				case LayoutPreviewProvider.DomainTypes.Boolean:
					domain.Type = eDBType.Boolean;
					break;
				case LayoutPreviewProvider.DomainTypes.LongVarchar:
					domain.Type = eDBType.LONGVARCHAR;
					domain.Length = 239;
					break;
				default:
					return null;
			}
			domain.Save();

			return domain;
		}

		/// <summary>
		/// Deletes the temporary domain name of every DomainTypes value, including any that
		/// GetTmpDomain never created.
		/// </summary>
		public void DropTmpDomains()
		{
			foreach (var type in Enum.GetValues(typeof(DomainTypes)))
			{
				KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type: (DomainTypes)type));
			}
		}

		/// <summary>
		/// A static field shared by every instance. As a HashSet, it keeps each action name once.
		/// </summary>
		static HashSet<string> availableActions = new HashSet<string> { "Insert", "Update", "Delete" };

		/// <summary>
		/// Names already present are left as they are, so the set never holds duplicates.
		/// </summary>
		public void AddAction(string actionName)
		{
			if (!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}

		/// <summary>
		/// Removing a name that isn't present does nothing.
		/// </summary>
		public void RemoveAction(string actionName)
		{
			if (availableActions.Contains(actionName))
			{
				availableActions.Remove(actionName);
			}
		}
	}
}

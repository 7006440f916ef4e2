/*
 * Builds preview HTML for a layout sample object. GetSampleHtml asks GetSampleContent to rebuild
 * the sample as a throwaway WebPanel, backed by a dummy pattern instance and transaction, and then
 * splices each sample component's main table into that form in place of its placeholder.
 * GetSampleContent chooses the element tree by the object's LanviRa_LayoutType property and runs
 * the matching preview helper to produce the form XML. AddGridElements and GetTmpDomain supply
 * grid actions, columns, filters, variables and placeholder domains; the domains are saved in the
 * model and DropTmpDomains deletes them. The static availableActions set is read by
 * AddGridElements and edited by AddAction and RemoveAction.
 */
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Entities;
	using Jalnora.SELDAZO.Common.Helpers;
	using Artech.Packages.Patterns.Objects;
	using GarmeLin.K2B.Common.CommonElements;
	using GarmeLin.GarroTix;
	using LanviRa.Utils;
	using LanviRa.Utils.Constants;
	using LanviRa.Utils.DesignSystemCfg;
	using LanviRa.Utils.Preview;
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Xml;

	public class LayoutPreviewProvider : LanviRaPreviewProvider
	{
		/// <summary>
		/// Kinds of placeholder domain. Each value's name becomes part of a saved domain name, and
		/// DropTmpDomains walks every value, so a new member also needs its own case in
		/// GetTmpDomain, which otherwise returns null.
		/// </summary>
		private enum DomainTypes
		{
			Character,
			Varchar,
			Numeric,
			Date,
			Boolean,
			DateTime,
			LongVarchar
		}

		/// <summary>
		/// Action names put on every WorkWith and SubWorkWith preview grid. The set is static, so
		/// AddAction or RemoveAction on any instance changes what all later previews show.
		/// </summary>
		private static readonly HashSet<string> availableActions;

		[MethodImpl(MethodImplOptions.NoInlining)]
		static LayoutPreviewProvider()
		{
			availableActions = new HashSet<string> { "Insert", "Update", "Delete" };
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName, bool wwWithFixedData)
		{
			KBModel model = sampleObject.Model;
			XmlDocument placeholderTransactionXml = new XmlDocument();
			WebPanel webPanel;

			// webPanel receives the host panel; its variables and form are merged with component
			// content below and rendered at the end.
			string sampleContent = GetSampleContent(sampleObject, wwWithFixedData, model, out webPanel);
			placeholderTransactionXml.LoadXml(sampleContent);

			foreach (var sampleComponentPair in SampleComponents)
			{
				// Pairs without a sample object leave their placeholder in the form unchanged.
				if (sampleComponentPair.Item2 == null) continue;

				var componentXmlNode = placeholderTransactionXml.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(sampleComponentPair.Item1) + "']");
				if (componentXmlNode != null)
				{
					var sampleComponentXml = new XmlDocument();
					// The component is rendered on its own against the host's model, always with
					// wwWithFixedData false.
					var sampleComponentContents = GetSampleContent(sampleComponentPair.Item2, false, model, out WebPanel sampleWebPanel);
					sampleComponentXml.LoadXml(sampleComponentContents);

					// Only the component's MainTable is kept; if it has none, the placeholder
					// stays.
					var tableElementXml = sampleComponentXml.SelectSingleNode("//table[@controlName='MainTable']");
					if (tableElementXml != null)
					{
						// Trimming happens in sampleComponentXml before import, so the imported
						// copy already lacks the removed row.
						FixWebComponentXml(
							((PropertiesObject)sampleComponentPair.Item2).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"),
							tableElementXml);

						// ImportNode is required because the table belongs to another XmlDocument;
						// the deep import copies its whole subtree.
						componentXmlNode.ParentNode.ReplaceChild(
							placeholderTransactionXml.ImportNode(tableElementXml, true),
							componentXmlNode);

						// The component's variables are copied into the host so the spliced
						// controls can find them there.
						Variables.Copy(sampleWebPanel.Parts.Get<VariablesPart>(), webPanel.Variables);
						// placeholderTransactionXml accumulates every splice so far, so each write
						// holds all components replaced up to this point.
						webPanel.WebForm.EditableContent = placeholderTransactionXml.InnerXml;

						try
						{
							var generatedWwContent = webPanel.WebForm.EditableContent;
						}
						catch (Exception ex)
						{
							// An exception while reading the form back ends the whole preview with
							// this red message; later components are not processed. The message is
							// escaped so its text cannot break the markup.
							var errorMessage = string.Format(
								@"<body><div style=""color:red; border: red 1px solid"">The generated form preview has errors. The error message is: {0}</div></body>",
								System.Security.SecurityElement.Escape(ex.Message));

							return errorMessage;
						}
					}
				}
			}

			// Rendered only after every component has been spliced in without error.
			return GetHtmlBody(webPanel, theme, themeName, null, wwWithFixedData);
		}

		/// <summary>
		/// For a General layout it first descends from the table through its first row, that row's
		/// first cell and the cell's first child, stopping early where a level is missing. Then, if
		/// the reached node's first child is a row containing an errorviewer anywhere inside, that
		/// row is removed in place. Example: table &gt; row &gt; cell &gt; table &gt;
		/// row(errorviewer) loses that inner row; other layouts check the table's own first row.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
		{
			if (layoutType == LayoutType_Enum.General)
			{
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

			if (webComponentXml.ChildNodes.Count > 0
				&& webComponentXml.ChildNodes[0].Name == "row"
				&& webComponentXml.ChildNodes[0].SelectSingleNode(".//errorviewer") != null)
			{
				webComponentXml.ChildNodes[0].ParentNode.RemoveChild(webComponentXml.ChildNodes[0]);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetSampleContent(
			object sampleObject,
			bool wwWithFixedData,
			object model,
			out WebPanel webPanel)
		{
			// The host panel copies module, name, variables and form from the sample, so the
			// transformations work on a copy and leave the sample unchanged.
			webPanel = new WebPanel((KBModel)model);
			webPanel.Module = ((KBObject)sampleObject).Module;
			webPanel.Name = ((KBObject)sampleObject).Name;
			Variables.Copy(((KBObject)sampleObject).Parts.Get<VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = ((KBObject)sampleObject).Parts.Get<WebFormPart>().EditableContent;

			LayoutType_Enum layoutType = ((PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

			// The pattern instance hangs off the host panel; a sample named Customer yields an
			// instance named CustomerPreview.
			var patternInstance = new PatternInstance((KBModel)model, K2BPattern.EntityServices.Guid);
			patternInstance.Name = webPanel.Name + "Preview";
			patternInstance.Parent = webPanel;
			var esInstance = new GarroTixInstance(patternInstance);

			var transactionElement = (TransactionElement)esInstance.AddTransaction();
			transactionElement.Transaction = new Transaction((KBModel)model);
			transactionElement.Transaction.Name = "DummyPreviewTransaction";
			transactionElement.AllowEventSubscription = true;
			transactionElement.AllowUserComments = true;

			// Only the General case uses this list, but building it calls GetTmpDomain for all
			// seven domain kinds, so any call ensures each placeholder domain exists in the model.
			var formAttributes = new List<(string Name, string Description, bool NoSkip, Domain Domain)>
			{
				("CustomerId", "Id", false, GetTmpDomain(DomainTypes.Numeric)),
				("CustomerFirstName", "First Name", true, GetTmpDomain(DomainTypes.Character)),
				("CustomerLastName", "Last Name", false, GetTmpDomain(DomainTypes.Varchar)),
				("CustomerBirthDate", "BirthDate", true, GetTmpDomain(DomainTypes.Date)),
				("CustomerAddedDate", "Added", false, GetTmpDomain(DomainTypes.DateTime)),
				("CustomerIsLocal", "Is Local", true, GetTmpDomain(DomainTypes.Boolean)),
				("CustomerComments", "Comments", false, GetTmpDomain(DomainTypes.LongVarchar)),
			};

			// An entity manager with table distribution is always added; EntityManager, General
			// and SubWorkWith hang their components under it.
			var entityManagerElement = (EntityManagerElement)transactionElement.AddEntityManager();
			entityManagerElement.CaptionValue = "\"Valor\"";
			entityManagerElement.ComponentsUIGeneration = "DefinedInComponents";
			entityManagerElement.Components.ComponentDistribution = "Table";
			var componentsElement = (ComponentsElement)entityManagerElement.Components;
			componentsElement.Code = "Components";
			componentsElement.ComponentDistribution = "Table";

			string wweContent;
			switch (layoutType)
			{
				case LayoutType_Enum.WorkWith:
				{
					var workWithElement = (WorkWithElement)transactionElement.AddWorkWith();
					workWithElement.Description = "Object description";
					workWithElement.NoResultsLabel = "There are no objects to show.";
					workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

					var layoutWebPanel = new WebPanel((KBModel)model);
					// The layout object is found in the Design System Configuration export by the
					// host panel's qualified name and type.
					XmlNode layoutXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					// A missing layout logs an internal error, and the red HTML becomes the
					// content that is stored and returned.
					if (layoutXml == null)
					{
						K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
						wweContent = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
						break;
					}

					ImportExport.ImportInObject(layoutXml.OuterXml, layoutWebPanel);
					workWithElement.PreviewLayoutObject = new LayoutObject(layoutWebPanel);
					workWithElement.Attributes = new AttributesElement((KBModel)model);
					AddGridElements(webPanel, esInstance, workWithElement);

					var layoutHelper = new WorkWithPreviewHelper(webPanel);
					wweContent = layoutHelper.ApplyWebFormTransformations(new WorkWithObject((KBModel)model, workWithElement), esInstance);
					break;
				}
				case LayoutType_Enum.EntityManager:
				{
					if (wwWithFixedData)
					{
						// The sub work with component is added before the general one, so it comes
						// first in Components.
						AddSubWorkWithHeader(entityManagerElement, model);
					}

					AddGeneralHeader(componentsElement);
					var entityManagerHelper = new EntityManagerPreviewHelper(webPanel, wwWithFixedData);
					wweContent = entityManagerHelper.ApplyWebFormTransformations(new EntityManagerObject((KBModel)model, entityManagerElement), esInstance);
					break;
				}
				case LayoutType_Enum.General:
				{
					var generalElement = AddGeneralHeader(componentsElement);
					// Update and Delete modes are switched on before AddStandardActions receives
					// the element.
					generalElement.Modes.Update = true;
					generalElement.Modes.Delete = true;
					esInstance.AddStandardActions(generalElement, true);
					generalElement.ContentInDisplayMode = "Attributes";
					generalElement.ContentInEditModes = "Attributes";
					generalElement.Attributes = new AttributesInFormSectionElement();

					foreach (var formAttribute in formAttributes)
					{
						var formVariable = (VariableInFormSectionElement)generalElement.Attributes.AddVariableInFormSection(formAttribute.Name);
						formVariable.Description = formAttribute.Description;
						formVariable.BasedOn = formAttribute.Domain;
						formVariable.NoSkip = formAttribute.NoSkip;

						// Each form attribute is mirrored as a host variable with the same
						// placeholder domain.
						Variables.GetOrCreate(formAttribute.Name, webPanel.Variables).DomainBasedOn = formAttribute.Domain;
					}

					var webPanelHelper = new GeneralPreviewHelper(webPanel);
					wweContent = webPanelHelper.ApplyWebFormTransformations(new GeneralObject((KBModel)model, generalElement), esInstance);
					break;
				}
				case LayoutType_Enum.SubWorkWith:
				{
					var subWorkWithElement = AddSubWorkWithHeader(entityManagerElement, model);
					var layoutWebPanel = new WebPanel((KBModel)model);
					XmlNode layoutXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					if (layoutXml == null)
					{
						K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
						wweContent = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
						break;
					}

					ImportExport.ImportInObject(layoutXml.OuterXml, layoutWebPanel);
					subWorkWithElement.PreviewLayoutObject = new LayoutObject(layoutWebPanel);
					subWorkWithElement.Attributes = new AttributesElement();
					// The layout's variables are copied into the host before the grid variables
					// are added.
					Variables.Copy(layoutWebPanel.Variables, webPanel.Variables);
					AddGridElements(webPanel, esInstance, subWorkWithElement);

					// After copying, every host variable gets a distinct sequential id: the first
					// 100, the next 101, and so on.
					int variableId = 100;
					foreach (Variable variable in webPanel.Variables.Variables)
					{
						variable.Id = variableId++;
					}

					var subWorkWithHelper = new SubWorkWithPreviewHelper(webPanel);
					wweContent = subWorkWithHelper.ApplyWebFormTransformations(new SubWorkWithObject((KBModel)model, subWorkWithElement), esInstance);
					break;
				}
				default:
					// Any other layout type stops the preview with an exception.
					throw new Exception(string.Format("Unexpected component layout object type '{0}'.", layoutType));
			}

			// Stored on the out panel too, so the caller's webPanel carries the same form that is
			// returned.
			webPanel.WebForm.EditableContent = wweContent;
			return wweContent;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static GeneralElement AddGeneralHeader(object componentsElement)
		{
			// The general component is coded "General" and described "Form".
			var generalElement = (GeneralElement)((ComponentsElement)componentsElement).AddGeneral("Preview");
			generalElement.Code = "General";
			generalElement.Description = "Form";
			return generalElement;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, object model)
		{
			// The sub work with component points at a new unsaved related transaction named
			// DummyRelatedTransaction.
			var subWorkWithElement = (SubWorkWithElement)((EntityManagerElement)entityManagerElement).Components.AddSubWorkWith();
			subWorkWithElement.Description = "Grid";
			subWorkWithElement.NoResultsLabel = "There are no objects to show.";
			subWorkWithElement.PageCount = subWorkWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
			subWorkWithElement.RelatedTransaction = new Transaction((KBModel)model);
			subWorkWithElement.RelatedTransaction.Name = "DummyRelatedTransaction";
			subWorkWithElement.Code = "SubWW";
			return subWorkWithElement;
		}

		/// <summary>
		/// Fills a grid element: one action per availableActions entry, five columns with
		/// visibility variables, a Selected checkbox, page settings and two filters. Each matching
		/// host variable is obtained through Variables.GetOrCreate.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AddGridElements(WebPanel webPanel, GarroTixInstance esInstance, IGridElement gridElement)
		{
			Variable tmpVariable;
			FilterAttributeElement filterElement;

			((IK2BESComponent)gridElement).Actions = new ActionsElement();
			foreach (string actionName in availableActions)
			{
				var action = (ActionElement)((IK2BESComponent)gridElement).Actions.AddAction(actionName);
				esInstance.CopyPropertiesFromSettings(action, gridElement);

				// Insert gets a character variable; Update, Delete and any name added through
				// AddAction get a bitmap variable.
				tmpVariable = Variables.GetOrCreate(actionName, webPanel.Variables);
				if (actionName == "Insert")
				{
					tmpVariable.Type = eDBType.CHARACTER;
				}
				else
				{
					tmpVariable.Type = eDBType.BITMAP;
				}
			}

			var availableFilterAttributeNames = new[]
			{
				new { Name = "FirstColumn", Description = "Id", Domain = GetTmpDomain(DomainTypes.Numeric) },
				new { Name = "SecondColumn", Description = "Last Name", Domain = GetTmpDomain(DomainTypes.Varchar) },
				new { Name = "ThirdColumn", Description = "BirthDate", Domain = GetTmpDomain(DomainTypes.Date) },
				new { Name = "CustomerIsLocal", Description = "Is Local", Domain = GetTmpDomain(DomainTypes.Boolean) },
				new { Name = "CustomerAddedDate", Description = "Added", Domain = GetTmpDomain(DomainTypes.DateTime) },
			};

			foreach (var attValues in availableFilterAttributeNames)
			{
				// Each column is used in the work with grid, allows runtime column selection and
				// takes its placeholder domain.
				var newVariable = (VariableElement)gridElement.Attributes.AddVariable(attValues.Name);
				newVariable.Description = attValues.Description;
				newVariable.UseInWorkWith = true;
				newVariable.BasedOn = attValues.Domain;
				newVariable.AllowRuntimeColumnSelection = true;

				tmpVariable = Variables.GetOrCreate(attValues.Name, webPanel.Variables);
				tmpVariable.DomainBasedOn = attValues.Domain;

				// Each column also gets a boolean variable, named by CommonVariable, that holds
				// its visibility.
				tmpVariable = Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(attValues.Name), webPanel.Variables);
				tmpVariable.Type = eDBType.Boolean;
			}

			tmpVariable = Variables.GetOrCreate("Selected", webPanel.Variables);
			tmpVariable.Type = eDBType.Boolean;
			tmpVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);

			gridElement.Attributes.AllowRuntimeColumnSelection = ((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid.AllowRuntimeColumnSelection;
			gridElement.Attributes.PageOptions = ((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid.PageDefaultOptions;
			gridElement.Attributes.Page = ((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid.WorkWithGrid.Page;

			// The rows-per-page combo variable is created only when page default options are not
			// blank; its values come from those options.
			if (!string.IsNullOrWhiteSpace(((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid.PageDefaultOptions))
			{
				tmpVariable = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", webPanel.Variables);
				tmpVariable.Type = eDBType.NUMERIC;
				tmpVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.ComboBox);
				tmpVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid.PageDefaultOptions));
			}

			gridElement.Filter = new FilterElement();
			gridElement.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

			filterElement = (FilterAttributeElement)gridElement.Filter.AddFilterAttribute("Name");
			filterElement.BasedOn = GetTmpDomain(DomainTypes.Character);
			filterElement.Description = Strings.SplitCamelCase(filterElement.Name);
			filterElement.FilterType = "Standard";
			// The Name filter's condition refers to the FirstColumn variable.
			filterElement.Condition = "&FirstColumn like '%';";
			filterElement.NoSkip = false;
			tmpVariable = Variables.GetOrCreate(filterElement.Name, webPanel.Variables);
			tmpVariable.DomainBasedOn = filterElement.BasedOn as Domain;

			filterElement = (FilterAttributeElement)gridElement.Filter.AddFilterAttribute("Age");
			filterElement.BasedOn = GetTmpDomain(DomainTypes.Numeric);
			filterElement.Description = Strings.SplitCamelCase(filterElement.Name);
			filterElement.FilterType = "NumericRange";
			filterElement.NoSkip = true;
			// A NumericRange filter needs a from variable and a to variable, both named by
			// Conditions and based on the numeric domain.
			tmpVariable = Variables.GetOrCreate(Conditions.GetFromVariable(filterElement.Name), webPanel.Variables);
			tmpVariable.DomainBasedOn = filterElement.BasedOn as Domain;
			tmpVariable = Variables.GetOrCreate(Conditions.GetToVariable(filterElement.Name), webPanel.Variables);
			tmpVariable.DomainBasedOn = filterElement.BasedOn as Domain;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string TmpDomainName(DomainTypes type)
		{
			// The domain name is a fixed prefix plus the enum name, e.g. DomainTypes.Date gives
			// "K2BT_tmpDate".
			return "K2BT_tmp" + type.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Domain GetTmpDomain(DomainTypes type)
		{
			// Lookup and creation use Context.Model, not the model passed to GetSampleContent. An
			// existing domain is returned as is, without its type or length being checked.
			Domain tmpDomain = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
			if (tmpDomain != null)
			{
				return tmpDomain;
			}

			// A missing domain is created with the type and length below and saved before it is
			// returned.
			tmpDomain = new Domain(Context.Model);
			tmpDomain.Name = TmpDomainName(type);
			switch (type)
			{
				case DomainTypes.Character:
					tmpDomain.Type = eDBType.CHARACTER;
					tmpDomain.Length = 20;
					break;

				case DomainTypes.Varchar:
					tmpDomain.Type = eDBType.VARCHAR;
					tmpDomain.Length = 20;
					break;

				case DomainTypes.Numeric:
					tmpDomain.Type = eDBType.NUMERIC;
					tmpDomain.Length = 10;
					break;

				case DomainTypes.Date:
					tmpDomain.Type = eDBType.DATE;
					tmpDomain.Length = 10;
					break;

				case DomainTypes.Boolean:
					tmpDomain.Type = eDBType.Boolean;
					break;

				case DomainTypes.DateTime:
					tmpDomain.Type = eDBType.DATETIME;
					tmpDomain.Length = 10;
					tmpDomain.Decimals = 2;
					break;

				case DomainTypes.LongVarchar:
					tmpDomain.Type = eDBType.LONGVARCHAR;
					tmpDomain.Length = 239;
					break;

				default:
					// Reached only for values outside the enum; nothing is saved and null is
					// returned.
					return null;
			}

			tmpDomain.Save();

			return tmpDomain;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DropTmpDomains()
		{
			// Deletes the saved placeholder domain for each enum value by its name.
			foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
			{
				KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddAction(string actionName)
		{
			// Adding a name that is already present does nothing.
			if (!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveAction(string actionName)
		{
			// Removing a name that is not present does nothing.
			if (availableActions.Contains(actionName))
			{
				availableActions.Remove(actionName);
			}
		}
	}
}

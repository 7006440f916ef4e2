/*
 * Builds an HTML preview of a design-system layout sample from objects made only for the preview.
 * A new web panel takes the sample's variables and form. A pattern instance under it gets a dummy
 * transaction and a work-with element with actions, three sample columns and two filters. The
 * work-with's web form is then regenerated through LayoutPreviewHelper and rendered with the given
 * theme. The actions come from availableActions, which AddAction and RemoveAction edit, so those
 * calls change what later GetSampleHtml calls show.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.GarroTix;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.DesignSystemConfiguration;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers;
using LanviRa.Utils;
using LanviRa.Utils.Preview;


namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public class LayoutPreviewProvider : LanviRaPreviewProvider
	{


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetSampleHtml(KBObject sampleObject, Genexus.Common.Objects.Theme theme, string themeName)
		{
			#region Object Definition

			var model = sampleObject.Model;

			var webPanel = new WebPanel(model);
			webPanel.Name = sampleObject.Name;

			// The sample's own variables are copied first so that the form copied next can find
			// the variables it refers to.
			LanviRa.Utils.Variables.Copy(sampleObject.Parts.Get<Genexus.Common.Parts.VariablesPart>(), webPanel.Variables);

			webPanel.WebForm.EditableContent = sampleObject.Parts.Get<Genexus.Common.Parts.WebFormPart>().EditableContent;

			// The helper is bound to this panel; its transformation output later replaces the
			// editable content just copied.
			var layoutPreviewHelper = new LayoutPreviewHelper(webPanel);

			var pattern = new PatternInstance(model, K2BPattern.EntityServices.Guid);
			// A sample named "Home", for example, gives a pattern instance named "HomePreview".
			pattern.Name = webPanel.Name + "Preview";
			pattern.Parent = webPanel;

			var k2bInstance = new GarroTixInstance(pattern);

			var transaction = k2bInstance.AddTransaction();
			transaction.Transaction = new Transaction(model);
			transaction.Transaction.Name = "DummyPreviewTransaction";

			var workWith = (WorkWithElement)transaction.AddWorkWith();
			workWith.Description = "Object description";
			workWith.Caption = "This is the caption";
			workWith.NoResultsLabel = "There are no objects to show.";

			var settings = ((GarroTixInstance)workWith.Instance).Settings;
			// The page count comes from the grid settings read from the instance, not from the
			// sample object.
			workWith.PageCount = settings.Grid.WorkWithGrid.DisplayPageCount;

			var layoutWebPanel = new WebPanel(model);
			// A second web panel is filled from the stored XML for the sample's qualified name and
			// type, and it becomes the layout the work-with is previewed in.
			ImportExport.ImportInObject(DesignSystemCfg.Xpz.GetObjectXml(sampleObject.QualifiedName.ToString(), sampleObject.Type).OuterXml, layoutWebPanel);
			workWith.PreviewLayoutObject = new LayoutObject(layoutWebPanel);

			#endregion

			#region WorkWith level

			var selectedVariable = webPanel.Variables.Add("Selected");
			selectedVariable.Type = Genexus.Common.eDBType.BOOLEAN;
			selectedVariable.SetPropertyValue("ControlType", Genexus.Common.Properties.ATT.ControlType_Enum.Radio);

			workWith.Actions = new ActionsElement();
			foreach (var action in availableActions)
			{
				var actionElement = (ActionElement)workWith.Actions.AddAction(action);
				k2bInstance.CopyPropertiesFromSettings(actionElement, workWith);
				// Every action except "Insert" also gets a VARCHAR panel variable of the same
				// name.
				if (action != "Insert")
					webPanel.Variables.Add(action).Type = Genexus.Common.eDBType.VARCHAR;
			}

			// This one domain is reused as the base for all three columns and both filters.
			var domain = Domain.Get(model, new QualifiedName("GeneXus.Phone"));

			workWith.Attributes = new AttributesElement(model);
			workWith.Attributes.AllowRuntimeColumnSelection = settings.Grid.AllowRuntimeColumnSelection;
			workWith.Attributes.PageOptions = settings.Grid.PageDefaultOptions;
			workWith.Attributes.Page = settings.Grid.WorkWithGrid.Page;

			// The rows-per-page combobox is added only when the default page options are not
			// blank, and its values are built from those options.
			if (!string.IsNullOrWhiteSpace(settings.Grid.PageDefaultOptions))
			{
				var rowsPerPageVariable = webPanel.Variables.Add("GridSettingsRowsPerPageVariable");
				rowsPerPageVariable.Type = Genexus.Common.eDBType.NUMERIC;
				rowsPerPageVariable.SetPropertyValue("ControlType", Genexus.Common.Properties.ATT.ControlType_Enum.Combobox);
				rowsPerPageVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(settings.Grid.PageDefaultOptions));
			}

			#endregion

			#region Columns

			var columns = new string[] { "FirstColumn", "SecondColumn", "ThirdColumn" };
			foreach (var column in columns)
			{
				var layoutAttributes = workWith.Attributes.AddVariable(column);
				layoutAttributes.Description = LanviRa.Utils.Strings.SplitCamelCase(column);
				layoutAttributes.UseInWorkWith = true;
				layoutAttributes.BasedOn = domain;
				layoutAttributes.AllowRuntimeColumnSelection = true;

				webPanel.Variables.Add(column).Type = Genexus.Common.eDBType.CHARACTER;

				var showHideColumnVariableName = CommonAttributes.GetIsVisibleVariableNameForVariable(column);
				// Substring(1) drops the first character of the returned visibility variable name
				// before adding it as a boolean variable, and it throws if that name is empty.
				webPanel.Variables.Add(showHideColumnVariableName.Substring(1)).Type = Genexus.Common.eDBType.BOOLEAN;
			}

			#endregion

			#region FilterLevel

			workWith.Filter = new FilterElement();
			workWith.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

			var filter = (FilterAttributeElement)workWith.Filter.AddFilterAttribute("Name");
			filter.BasedOn = domain;
			filter.Description = LanviRa.Utils.Strings.SplitCamelCase(filter.Name);
			filter.FilterType = "Standard";
			// The condition uses the FirstColumn variable added in the column loop, so that loop
			// must run first.
			filter.Condition = "&FirstColumn like '%';";
			filter.NoSkip = false;
			webPanel.Variables.Add(filter.Name).Type = Genexus.Common.eDBType.CHARACTER;

			filter = (FilterAttributeElement)workWith.Filter.AddFilterAttribute("Age");
			filter.BasedOn = domain;
			filter.Description = LanviRa.Utils.Strings.SplitCamelCase(filter.Name);
			filter.FilterType = "NumericRange";
			filter.NoSkip = true;
			// A numeric range filter uses a from-variable and a to-variable rather than one
			// variable named after the filter, so both are added as numeric.
			webPanel.Variables.Add(ConditionsHelper.GetFromVariable(filter.Name)).Type = Genexus.Common.eDBType.NUMERIC;
			webPanel.Variables.Add(ConditionsHelper.GetToVariable(filter.Name)).Type = Genexus.Common.eDBType.NUMERIC;

			#endregion

			var workWithObject = new WorkWithObject(model, workWith);
			// The work-with is wrapped with the model so the helper can rewrite the form; the
			// result replaces the form content set at the start.
			string webFormContent = layoutPreviewHelper.ApplyWebFormTransformations(workWithObject, k2bInstance);
			webPanel.WebForm.EditableContent = webFormContent;

			return GetHtmlBody(webPanel, theme, themeName, null);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddAction(string actionName)
		{
			// Duplicates are ignored, so each action is added to the preview once however often it
			// is requested.
			if (!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RemoveAction(string actionName)
		{
			// Removing an absent action does nothing.
			if (availableActions.Contains(actionName))
			{
				availableActions.Remove(actionName);
			}
		}
	}
}

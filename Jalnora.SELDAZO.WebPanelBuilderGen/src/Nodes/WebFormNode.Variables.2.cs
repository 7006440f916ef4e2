/*
 * Declares the client-side variables the page script needs and supplies default values for
 * property variables. The definition section adds Ajax-only globals for grids, pop-overs and the
 * last clicked user control, and the grid search filter value when the page has a grid search
 * filter. The exportable section adds a similar set with the search filter always present.
 * layoutVariables records the names added through the initialized and promise helpers, so
 * HasLayoutVariable can answer for them. GetDefaultValue and GetSDTDefaultValue map specific names
 * to constructor or built-in calls and fall back to the formatted name or an empty string.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Entities.DataAccess;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Forms;
using Artech.Genexus.Common.Objects.SDT;
using Artech.Genexus.Common.Outputs.Deployment;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Entities.SmartDevice;
using Jalnora.SELDAZO.Common.Entities.PELRETEC;
using Jalnora.SELDAZO.Common.Entities.PELRETEC.Parameters;
using Jalnora.SELDAZO.Common.Entities.PELRETEC.Parameters.GridParameter;
using Jalnora.SELDAZO.Common.Entities.PELRETEC.Parameters.SearchSelect;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.GridColumns;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.SearchSelect;
using Jalnora.SELDAZO.Common.Helpers.WebPanelHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Packages.Editors.UI;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	partial class WebFormNode
	{
		/// <summary>
		/// Filled by AddGlobalPromise and AddGlobalVariableInitialized. Plain AddGlobalVariable
		/// calls do not record names here. A name added twice keeps one entry.
		/// </summary>
		private HashSet<string> layoutVariables = new HashSet<string>();

		#region IVariablesGenerator Members

		public void GenerateGridStateVariable()
		{
			this.AddGlobalVariable("GridStateFilterValue");
			this.AddGlobalVariable("GridStateKey");
		}

		public void GenerateVariables()
		{
			WebPanelHelper.GenerateVariables(this);
		}

		/// <summary>
		/// Unlike the exportable section, this one adds GridInfoPromise,
		/// GridsOriginalDataStructureInfoPromise and gridsToLoad. It adds the search filter value
		/// only through DynamicAjaxVariables.
		/// </summary>
		public void GenerateVariablesDefinitionSection()
		{
			this.AddGlobalVariable("popOverControls", Constants.InDynamicAjaxOnly);
			this.AddGlobalVariable("GridInfo", Constants.InDynamicAjaxOnly);
			this.AddGlobalVariable("GridInfoPromise", Constants.InDynamicAjaxOnly);
			this.AddGlobalVariable("GridsOriginalDataStructureInfo", Constants.InDynamicAjaxOnly);
			this.AddGlobalVariable("GridsOriginalDataStructureInfoPromise", Constants.InDynamicAjaxOnly);
			this.AddGlobalVariable("gridsWithOriginalVars", Constants.InDynamicAjaxOnly);
			this.AddGlobalVariable("gridsToLoad", Constants.InDynamicAjaxOnly);
			// The suffix is joined to the name itself. DefinitionVariables builds its entry from
			// Constants.GridStateLists with the same suffix.
			this.AddGlobalVariable("GridStateLists" + Constants.VariableDeclarationStandardEnd, Constants.InDynamicAjaxOnly);
			this.AddGlobalVariable("popOverWC", Constants.InDynamicAjaxOnly);
			this.AddGlobalVariable("popOverUC", Constants.InDynamicAjaxOnly);
			this.AddGlobalVariable(Jalnora.SELDAZO.Common.Helpers.UCConstants.LAST_CLICKED_USERCONTROL_NO_SUFIX_NO_CONTAINER, Constants.InDynamicAjaxOnly);

			DynamicAjaxVariables(true);
		}

		/// <summary>
		/// Does nothing without a grid search filter. With onlyDefinition true, it declares the
		/// filter global as an empty string and records it as a layout variable. With false, it
		/// adds the method variables and writes the line below.
		/// </summary>
		public void DynamicAjaxVariables(bool onlyDefinition)
		{

			if (this.HasGridSearchFilter)
			{
				if (onlyDefinition)
				{
					this.AddGlobalVariableInitialized(Jalnora.SELDAZO.Common.Entities.EntityConstants.GridSearchFilterControlValue, "''", Constants.InDynamicAjaxOnly);
				}
				else
				{
					this.AddMethodVariableLoop(Constants.GridSearchFilterControlValue, EntityConstants.SDTNAME_GridSearchFilterControlValue, Constants.InDynamicAjaxOnly);
					this.AddMethodVariableWithValue(Jalnora.SELDAZO.Common.Entities.EntityConstants.GridSearchFilterControlValue, Jalnora.SELDAZO.Common.Entities.EntityConstants.SDTNAME_GridSearchFilterControlValue + "(context)", Constants.InDynamicAjaxOnly);
					// The emitted line reads X plus the end suffix = ':'+X plus the end suffix,
					// then .ToJavascriptSource(). It prefixes the value's JavaScript source with a
					// colon.
					this.OutWriteLine(Jalnora.SELDAZO.Common.Entities.EntityConstants.GridSearchFilterControlValue + Constants.VariableDeclarationStandardEnd + " = ':'+" + Jalnora.SELDAZO.Common.Entities.EntityConstants.GridSearchFilterControlValue + Constants.VariableDeclarationStandardEnd + ".ToJavascriptSource();");
				}
			}
		}

		/// <summary>
		/// Generates the Exportable Variables
		/// </summary>
		public void GenerateExportableVariablesDefinitionSection()
		{
			// The initial value is the SDT name applied to an empty string, which takes the form
			// Name('').
			this.AddGlobalVariable(Jalnora.SELDAZO.Common.Entities.EntityConstants.GridSearchFilterControlValue, String.Format("{0}('')", EntityConstants.SDTNAME_GridSearchFilterControlValue), Constants.InDynamicAjaxOnly);
			this.AddGlobalVariable("popOverControls", Constants.InDynamicAjaxOnly);
			this.AddGlobalVariable("GridInfo", Constants.InDynamicAjaxOnly);
			this.AddGlobalVariable("GridsOriginalDataStructureInfo", Constants.InDynamicAjaxOnly);
			this.AddGlobalVariable("gridsWithOriginalVars", Constants.InDynamicAjaxOnly);
			this.AddGlobalVariable("GridStateLists" + Constants.VariableDeclarationStandardEnd, Constants.InDynamicAjaxOnly);
			this.AddGlobalVariable("popOverWC", Constants.InDynamicAjaxOnly);
			this.AddGlobalVariable("popOverUC", Constants.InDynamicAjaxOnly);
			this.AddGlobalVariable(Jalnora.SELDAZO.Common.Helpers.UCConstants.LAST_CLICKED_USERCONTROL_NO_SUFIX_NO_CONTAINER, Constants.InDynamicAjaxOnly);
		}

		public HashSet<string> LayoutVariables
		{
			get
			{
				return this.layoutVariables;
			}
		}

		/// <summary>
		/// Answers only for names recorded through the initialized and promise helpers.
		/// </summary>
		public bool HasLayoutVariable(string varName)
		{
			return layoutVariables.Contains(varName);
		}

		/// <summary>
		/// The global holds a Promise whose resolver is stored in variableName_resolve. For
		/// GridInfoPromise the script gets GridInfoPromise_resolve, and calling it settles the
		/// promise. Both names are recorded.
		/// </summary>
		private void AddGlobalPromise(string variableName)
		{
			this.AddGlobalVariable(variableName, "new Promise(function(resolve, reject) { " + variableName + "_resolve = resolve; });", Constants.InDynamicAjaxOnly);
			this.layoutVariables.Add(variableName);
			this.layoutVariables.Add(variableName + "_resolve");
		}

		private void AddGlobalVariableInitialized(string variableName, string initValue, string compatibilityEnum = "")
		{
			this.AddGlobalVariable(variableName, initValue, compatibilityEnum);
			this.layoutVariables.Add(variableName);
		}

		/// <summary>
		/// Gets the value for a specified variable on this node.
		/// </summary>
		/// <param name="variable">Variable for which value will be obtained.</param>
		/// <returns>The value for the specified variable.</returns>
		public string GetDefaultValue(IPropertyVariable variable)
		{
			// Each match below ignores case. A variable that matches none of them gets its own
			// name formatted by FormatLikeGx.
			string variableName = variable.Name;

			if (variableName.CompareIgnoreCase(Constants.ServerDateVariable))
			{
				return Constants.GXCallBuiltin + "today();";
			}
			else if (variableName.CompareIgnoreCase(Constants.ServerNowVariable))
			{
				return Constants.GXCallBuiltin + "now(null,null,true);";
			}
			else if (variableName.CompareIgnoreCase(Constants.GridStateFilterValue))
			{
				return "new " + EntityConstants.SDTNAME_GridSearchFilterInfos + "(context)";
			}
			else if (variableName.CompareIgnoreCase(Constants.GridStateKey))
			{
				return Constants.GXCallBuiltin + "Space(1000)";
			}
			else if (variableName.CompareIgnoreCase(Constants.WizardDataVariable))
			{
				return "new " + Jalnora.SELDAZO.Common.Entities.EntityConstants.SDTNAME_WIZARD + "(context)";
			}

			return ParseHelpers.FormatLikeGx(variableName);
		}

		/// <summary>
		/// Only the grid search filter infos SDT gets a value: a Parsemode call on
		/// GridStateKey.value and GridStateFilterValue followed by GT_Sign, whose Item is taken.
		/// Every other name, including null, yields an empty string.
		/// </summary>
		public string GetSDTDefaultValue(string relatedOrExportedBC)
		{
			string defaultValue = "";

			switch (relatedOrExportedBC)
			{
				case EntityConstants.SDTNAME_GridSearchFilterInfos:

					StringBuilder sb = new StringBuilder("new ");

					sb.AppendFormat("SELDAZOWebToolsHelperParse{0}(context).", EntityConstants.SDTNAME_GridSearchFilterInfos);

					sb.AppendFormat("Parsemode(GridStateKey.value,GridStateFilterValue{0}).Item",
						Constants.GT_Sign);

					defaultValue = sb.ToString();
					break;
				default:
					break;
			}

			return defaultValue;
		}

		#endregion

		#region IVariablesDefinitionGenerator Members

		/// <summary>
		/// Built anew on every read, so changes to a returned list do not carry into later reads.
		/// The search filter value is listed here unconditionally.
		/// </summary>
		public List<IPropertyVariable> DefinitionVariables
		{
			get
			{
				var definitionVars = new List<IPropertyVariable>();
				definitionVars.Add(new FakePropertyVariable("GridInfo", Constants.InDynamicAjaxOnly));
				definitionVars.Add(new FakePropertyVariable("GridInfoPromise", Constants.InDynamicAjaxOnly));
				definitionVars.Add(new FakePropertyVariable("GridsOriginalDataStructureInfo", Constants.InDynamicAjaxOnly));
				definitionVars.Add(new FakePropertyVariable("GridsOriginalDataStructureInfoPromise", Constants.InDynamicAjaxOnly));
				definitionVars.Add(new FakePropertyVariable("gridsWithOriginalVars", Constants.InDynamicAjaxOnly));
				definitionVars.Add(new FakePropertyVariable("gridsToLoad", Constants.InDynamicAjaxOnly));
				definitionVars.Add(new FakePropertyVariable(Constants.GridStateLists + Constants.VariableDeclarationStandardEnd, Constants.InDynamicAjaxOnly));
				definitionVars.Add(new FakePropertyVariable("popOverControls", Constants.InDynamicAjaxOnly));
				definitionVars.Add(new FakePropertyVariable("popOverWC", Constants.InDynamicAjaxOnly));
				definitionVars.Add(new FakePropertyVariable("popOverUC", Constants.InDynamicAjaxOnly));
				definitionVars.Add(new FakePropertyVariable(Jalnora.SELDAZO.Common.Helpers.UCConstants.LAST_CLICKED_USERCONTROL_NO_SUFIX_NO_CONTAINER, Constants.InDynamicAjaxOnly));

				definitionVars.Add(new FakePropertyVariable(EntityConstants.GridSearchFilterControlValue, Constants.InDynamicAjaxOnly));

				definitionVars.Add(new FakePropertyVariable(Jalnora.SELDAZO.Common.CodeParseHelper.ParseHelpers.FormatLikeGx(Constants.GridStateFilterValue), Constants.InDynamicAjaxOnly));

				return definitionVars;
			}

		}

		#endregion

		#region IDynamicVariablesGenerator Members

		/// <summary>
		/// Only the names Session and Output act. Output adds the outfile variable only when the
		/// node references a DataProvider in the named module. No name matches both tests.
		/// </summary>
		public void GenerateDynamicVariableSession(string name)
		{
			if (name == "Session")
			{
				this.AddMethodVariableWithValue(Constants.VariableSession, Constants.VariableSessionCode, Constants.VariableSession_CompatibilityEnum);
			}

			if (name == "Output")
			{
				if (this.HasObjectReferenced(ModulesInformationConstants.LanviRaCSharp, eObjectType.DataProvider))
				{
					this.AddMethodVariableWithValue(Constants.VariableOutfile, Constants.VariableOutfileCode, Constants.VariableOutfile_CompatibilityEnum);
				}
			}
		}

		#endregion
	}
}

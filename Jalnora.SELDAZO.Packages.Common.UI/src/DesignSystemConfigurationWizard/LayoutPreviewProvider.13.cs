/*
 * Builds an HTML preview of a sample layout object by filling a throwaway web panel and pattern
 * instance with a dummy transaction and sample data, then rendering them through a preview helper.
 * GetSampleContent reads the object's LanviRa_LayoutType property and sets up one of three cases:
 * a work-with grid, an entity-manager view, or a general form. GetSampleHtml renders the sample
 * this way. When SampleComponent is set, it renders that too and puts its content in place of the
 * General component placeholder. Temporary domains are created and saved in Context.Model on
 * demand and removed by DropTmpDomains. The grid action list is static, so every provider instance
 * shares it.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.DesignSystemCfg;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;

using LanviRa.Utils.Preview;
using LanviRa.Utils.Constants;
using LanviRa.Utils;

using Jalnora.SELDAZO.ObjectDesigner.UI.Helpers;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public class LayoutPreviewProvider : LanviRaPreviewProvider
	{
		public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
		{
			KBModel m = sampleObject.Model;

			// The outer panel receives the final merged markup and variables and is the panel
			// actually rendered.
			WebPanel component = new WebPanel(m);

			string html = GetSampleContent(sampleObject, m, component);

			if (SampleComponent != null)
			{
				WebPanel layout = new WebPanel(m);
				string componentHtml = GetSampleContent(SampleComponent, m, layout);

				XmlDocument doc = new XmlDocument();
				XmlNode row, cell;

				doc.LoadXml(componentHtml);
				// The component's markup is searched for its MainTable so that only its inner
				// content gets spliced into the main preview.
				cell = doc.SelectSingleNode("//table[@controlName='MainTable']");

				if (cell != null)
				{
					// Descends at most one row, then one cell, then one child. For MainTable > row
					// > cell > X the result is X. If the first child is not a row, the matching
					// steps are skipped and the walk continues from the current node.
					if (cell.ChildNodes.Count > 0 && cell.ChildNodes[0].Name == "row")
						cell = cell.ChildNodes[0];

					if (cell.ChildNodes.Count > 0 && cell.ChildNodes[0].Name == "cell")
						cell = cell.ChildNodes[0];

					if (cell.ChildNodes.Count > 0)
						cell = cell.ChildNodes[0];

					// Reloading the same XmlDocument keeps cell's owner document equal to doc,
					// which ReplaceChild requires for a node coming from elsewhere.
					doc.LoadXml(html);
					// The placeholder name is built from "General", the same code the VIEW and
					// FORM cases give their general component.
					row = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent("General") + "']");

					if (row != null)
					{
						row.ParentNode.ReplaceChild(cell, row);
						html = doc.InnerXml;

						// The spliced markup refers to variables created on the inner panel, so
						// they are copied into the panel that will be rendered.
						LanviRa.Utils.Variables.Copy(layout.Parts.Get<VariablesPart>(), component.Variables);
					}
				}
			}

			component.WebForm.EditableContent = html;

			return GetHtmlBody(component, theme, themeName, null);
		}

		/// <summary>
		/// The parameters are typed as object but cast at once, so arguments of any other type
		/// throw InvalidCastException.
		/// </summary>
		private static string GetSampleContent(object sampleObject, object model, object webPanel)
		{
			KBObject sample = (KBObject) sampleObject;
			WebPanel panel = (WebPanel) webPanel;

			panel.Name = sample.Name;
			LanviRa.Utils.Variables.Copy(sample.Parts.Get<VariablesPart>(), panel.Variables);
			// The panel starts from the sample's own variables and form; each case below then adds
			// the variables its generated controls reference.
			panel.WebForm.EditableContent = sample.Parts.Get<WebFormPart>().EditableContent;

			PatternInstance instance = new PatternInstance((KBModel) model, K2BPattern.EntityServices.Guid);
			instance.Name = panel.Name + "Preview";
			instance.Parent = panel;

			GarroTixInstance K2B = new GarroTixInstance(instance);
			TransactionElement trx = K2B.AddTransaction();
			trx.Transaction = new Transaction((KBModel) model);
			trx.Transaction.Name = "DummyPreviewTransaction";
			trx.AllowEventSubscription = true;
			trx.AllowUserComments = true;

			// Only GRID, VIEW and FORM are handled; any other layout type reaches the throw at the
			// end.
			LayoutType_Enum layoutType = ((PropertiesObject) sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

			var eM = trx.AddEntityManager();

			if (layoutType == LayoutType_Enum.GRID)
			{
				WorkWithElement workWith = trx.AddWorkWith();

				workWith.Description = "Object description";
				workWith.Caption = "This is the caption";
				workWith.NoResultsLabel = "There are no objects to show.";
				workWith.PageCount = workWith.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

				WebPanel layoutPanel = new WebPanel((KBModel) model);
				// The grid layout is taken from the sample's XML stored in DesignSystemCfg.Xpz,
				// imported into a separate panel, and not from the live object.
				ImportExport.ImportInObject(DesignSystemCfg.Xpz.GetObjectXml(sample.QualifiedName.ToString(), sample.Type).OuterXml, layoutPanel);
				workWith.PreviewLayoutObject = new LayoutObject(layoutPanel);

				Variable selected = panel.Variables.Add("Selected");
				selected.Type = eDBType.BOOLEAN;
				selected.SetPropertyValue("ControlType", ATT.ControlType_Enum.CHECKBOX);

				workWith.Actions = new ActionsElement();

				// HashSet enumeration order is not specified, so the order of preview actions is
				// not fixed by this loop.
				foreach (string availableAction in availableActions)
				{
					ActionElement action = workWith.Actions.AddAction(availableAction);
					K2B.CopyPropertiesFromSettings(action, workWith);

					// Every action except Insert also gets a bitmap variable with the action's
					// name, used for per-row controls.
					if (availableAction != "Insert")
						panel.Variables.Add(availableAction).Type = eDBType.BITMAP;
				}

				Domain phoneDomain = Domain.Get((KBModel) model, new QualifiedName("GeneXus.Phone"));

				workWith.Attributes = new AttributesElement((KBModel) model);
				workWith.Attributes.AllowRuntimeColumnSelection = workWith.Instance.Settings.Grid.AllowRuntimeColumnSelection;
				workWith.Attributes.PageOptions = workWith.Instance.Settings.Grid.PageDefaultOptions;
				workWith.Attributes.Page = workWith.Instance.Settings.Grid.WorkWithGrid.Page;

				// The rows-per-page combo is added only when default page options are configured.
				// A blank setting leaves the grid without it.
				if (!string.IsNullOrWhiteSpace(workWith.Instance.Settings.Grid.PageDefaultOptions))
				{
					Variable options = panel.Variables.Add("GridSettingsRowsPerPageVariable");
					options.Type = eDBType.NUMERIC;

					options.SetPropertyValue("ControlType", ATT.ControlType_Enum.COMBO_BOX_REFRESH);
					options.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(workWith.Instance.Settings.Grid.PageDefaultOptions));
				}

				// Each sample column yields a work-with variable plus two panel variables: the
				// value, based on a temporary domain, and a boolean visibility flag.
				foreach (var item in new List<(string, string, Domain)>() { ("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
													 ("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
													 ("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
													 ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
													 ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))})
				{
					var var = workWith.Attributes.AddVariable(item.Item1);
					var.Description = item.Item2;
					var.UseInWorkWith = true;
					var.BasedOn = item.Item3;
					var.AllowRuntimeColumnSelection = true;

					panel.Variables.Add(item.Item1).DomainBasedOn = item.Item3;
					panel.Variables.Add(CommonAttributes.GetIsVisibleVariableNameForVariable(item.Item1).Substring(1)).Type = eDBType.BOOLEAN;
				}

				workWith.Filter = new FilterElement();
				workWith.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

				var sName = workWith.Filter.AddFilterAttribute("Name");

				sName.BasedOn = phoneDomain;
				sName.Description = Strings.SplitCamelCase(sName.Name);
				sName.FilterType = "Standard";
				// The standard filter's condition points at the FirstColumn variable defined
				// above.
				sName.Condition = "&FirstColumn like '%';";
				sName.NoSkip = false;

				panel.Variables.Add(sName.Name).Type = eDBType.CHARACTER;

				var sAge = workWith.Filter.AddFilterAttribute("Age");

				sAge.BasedOn = phoneDomain;
				sAge.Description = Strings.SplitCamelCase(sAge.Name);
				sAge.FilterType = "NumericRange";
				sAge.NoSkip = true;

				// A NumericRange filter needs two numeric variables, the from and to bounds
				// derived from the filter name.
				panel.Variables.Add(Conditions.GetFromVariable(sAge.Name)).Type = eDBType.NUMERIC;
				panel.Variables.Add(Conditions.GetToVariable(sAge.Name)).Type = eDBType.NUMERIC;

				WorkWithObject wwObj = new WorkWithObject((KBModel) model, workWith);

				string html = new LayoutPreviewHelper(panel).ApplyWebFormTransformations(wwObj, K2B);
				return html;
			}
			else if (layoutType == LayoutType_Enum.VIEW)
			{
				// The caption is an expression, so the literal is passed with its quotes.
				eM.CaptionValue = "\"Valor\"";
				eM.ComponentsUIGeneration = "DefinedInComponents";

				var eG = eM.Components.AddComponents().AddGeneral("Preview");
				eG.Code = "General";
				eG.TitleValue = "Component title";

				string html = new EntityManagerPreviewHelper(panel).ApplyWebFormTransformations(new EntityManagerObject((KBModel) model, eM), K2B);
				return html;
			}
			else if (layoutType == LayoutType_Enum.FORM)
			{
				var components = eM.Components.AddComponents();
				components.ComponentDistribution = "Table";

				var eG = components.AddGeneral("Preview");
				eG.Code = "General";
				eG.TitleValue = "Component title";
				eG.Modes.Update = true;
				eG.Modes.Delete = true;
				K2B.AddStandardActions(eG, true);

				// The form shows the same attribute list in display and edit modes. Update and
				// Delete modes are on, so standard actions for them are added.
				eG.ContentInDisplayMode = "Attributes";
				eG.ContentInEditModes = "Attributes";
				eG.Attributes = new AttributesInFormSectionElement();

				foreach (var item in new List<(string, string, Domain)>() { ("CustomerId", "Id", GetTmpDomain(DomainTypes.Numeric)),
													 ("CustomerFirstName", "First Name", GetTmpDomain(DomainTypes.Character)),
													 ("CustomerLastName", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
													 ("CustomerBirthDate", "BirthDate", GetTmpDomain(DomainTypes.Date)),
													 ("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
													 ("CustomerComments", "Comments", GetTmpDomain(DomainTypes.LongVarchar)),
													 ("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))})
				{
					var v = eG.Attributes.AddVariableInFormSection(item.Item1);
					v.Description = item.Item2;
					v.BasedOn = item.Item3;

					var variable = panel.Variables.Add(item.Item1);
					variable.DomainBasedOn = item.Item3;
				}

				string html = new GeneralPreviewHelper(panel).ApplyWebFormTransformations(new GeneralObject((KBModel) model, eG), K2B);
				return html;
			}
			else
			{
				throw new Exception("Hay macana!!");
			}
		}

		public enum DomainTypes
		{
			Numeric,
			Boolean,
			Date,
			Character,
			Varchar,
			DateTime,
			LongVarchar
		}

		private static string TmpDomainName(DomainTypes type)
		{
			return "K2BT_tmp" + type.ToString();
		}

		private static Domain GetTmpDomain(DomainTypes type)
		{
			// Domains live in Context.Model, not in the sample's model passed to GetSampleContent.
			KBModel model = Context.Model;

			// A domain already present under the temp name is reused as is. For example, a second
			// Varchar request finds "K2BT_tmpVarchar" and returns before any save.
			Domain domain = Domain.Get(model, new QualifiedName(TmpDomainName(type)));

			if (domain != null)
				return domain;

			domain = new Domain(model);
			domain.Name = TmpDomainName(type);

			// Each type gets fixed sizes: Numeric 10, Date 10, DateTime 10 with 2 decimals,
			// Character and Varchar 20, LongVarchar 239, Boolean none.
			switch (type)
			{
				case DomainTypes.Numeric:
					domain.Type = eDBType.NUMERIC;
					domain.Length = 10;
					break;

				case DomainTypes.DateTime:
					domain.Type = eDBType.DATETIME;
					domain.Length = 10;
					domain.Decimals = 2;
					break;

				case DomainTypes.Date:
					domain.Type = eDBType.DATE;
					domain.Length = 10;
					break;

				case DomainTypes.Character:
					domain.Type = eDBType.CHARACTER;
					domain.Length = 20;
					break;

				case DomainTypes.LongVarchar:
					domain.Type = eDBType.LONGVARCHAR;
					domain.Length = 239;
					break;

				case DomainTypes.Varchar:
					domain.Type = eDBType.VARCHAR;
					domain.Length = 20;
					break;

				case DomainTypes.Boolean:
					domain.Type = eDBType.BOOLEAN;
					break;

				default:
					return null;
			}

			// Saving makes the domain findable by name on later calls and deletable by
			// DropTmpDomains.
			domain.Save();

			return domain;
		}

		public void DropTmpDomains()
		{
			// Deletes by name for all seven types, whether or not a given domain was ever created.
			foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
			{
				KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type));
			}
		}

		public void AddAction(string actionName)
		{
			// Duplicate names are ignored, so the set holds each action at most once.
			if (availableActions.Contains(actionName))
				return;

			availableActions.Add(actionName);
		}

		public void RemoveAction(string actionName)
		{
			// Removing a name that is absent does nothing.
			if (!availableActions.Contains(actionName))
				return;

			availableActions.Remove(actionName);
		}

		/// <summary>
		/// Static, so additions and removals through any instance change the actions of every later
		/// grid preview. It starts with Insert, Update and Delete.
		/// </summary>
		private static HashSet<string> availableActions = new HashSet<string>() { "Insert", "Update", "Delete" };
	}
}

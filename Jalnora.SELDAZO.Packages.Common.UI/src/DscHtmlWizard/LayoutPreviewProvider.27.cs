/*
 * Builds an HTML preview of a layout object by generating a throwaway web panel from a pattern
 * instance filled with fixed sample attributes, grid columns, actions and filters. GetSampleHtml
 * runs GetSampleContent for the sample object, then for each sample component that carries an
 * object it generates that component's content too and splices the component's MainTable over the
 * matching placeholder node, merging the component's variables into the main panel. GetTmpDomain
 * creates and saves helper domains in the model on first use, and DropTmpDomains deletes them. The
 * static action set is shared by every instance, so AddAction and RemoveAction change all later
 * grid previews.
 */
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
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Security;
using LayoutType_Enum = LanviRa.Utils.Constants.LayoutType_Enum;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class LayoutPreviewProvider : LanviRaPreviewProvider
	{
		/// <summary>
		/// Static, so the set is shared across instances; AddGridElements adds one grid action and
		/// one same-named variable per entry.
		/// </summary>
		private static HashSet<string> availableActions = new HashSet<string>() { "Insert", "Update", "Delete" };

		public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName, bool wwWithFixedData)
		{
			KBModel model = sampleObject.Model;

			XmlDocument document = new XmlDocument();
			// GetSampleContent also fills webPanel with the variables and form content that the
			// components below are merged into.
			document.LoadXml(GetSampleContent(sampleObject, wwWithFixedData, model, out WebPanel webPanel));

			foreach (var comp in SampleComponents)
			{
				if (comp.Item2 != null)
				{
					// The placeholder is found by the control name derived from the component's
					// first tuple item; if no node matches, the component is skipped.
					var node = document.SelectSingleNode(string.Format("//component[@controlName='{0}']", ControlNames.ComponentWebComponent(comp.Item1)));

					if (node != null)
					{
						XmlDocument doc = new XmlDocument();

						// The component gets its own web panel, so its variables must be copied
						// across to the main panel below.
						string content = GetSampleContent(comp.Item2, false, model, out WebPanel componentWebPanel);
						doc.LoadXml(content);

						// Only the component's MainTable is spliced in; a component whose content
						// has no MainTable leaves its placeholder untouched.
						var mainTable = doc.SelectSingleNode("//table[@controlName='MainTable']");

						if (mainTable != null)
						{
							// The trimming depends on the component's own layout type, not on that
							// of the sample object, and it runs before the import, so the removal
							// is carried into the copy.
							FixWebComponentXml(((PropertiesObject)comp.Item2).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType"), mainTable);
							// ImportNode is required because mainTable belongs to a different
							// XmlDocument, and ReplaceChild accepts only nodes owned by the target
							// document.
							node.ParentNode.ReplaceChild(document.ImportNode(mainTable, true), node);
							Variables.Copy(componentWebPanel.Parts.Get<VariablesPart>(), webPanel.Variables);
							// Writing back inside the loop means the panel's form grows by one
							// merged component per iteration.
							webPanel.WebForm.EditableContent = document.InnerXml;

							try
							{
								// Reading the property back inside the try means any exception
								// raised by the getter on the merged XML is shown as an inline
								// error page instead of propagating.
								string validatedContent = webPanel.WebForm.EditableContent;
							}
							catch (Exception e)
							{
								// Escape turns characters such as < and & in the message into
								// entities so they cannot break the returned markup.
								return $@"<body><div style=""color:red; border: red 1px solid"">The generated form preview has errors. The error message is: {SecurityElement.Escape(e.Message)}</div></body>";
							}
						}
					}
				}
			}

			// When no component is merged, the panel still holds the content that GetSampleContent
			// stored in it.
			return base.GetHtmlBody(webPanel, theme, themeName, null, wwWithFixedData);
		}

		/// <summary>
		/// The parameter is only reassigned to walk down the tree; the caller still imports the
		/// whole MainTable, and the walk decides only where a row is removed.
		/// </summary>
		private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
		{
			// For a main page the walk steps past a leading row, then a leading cell, then the
			// first child of any name. For example, MainTable > row > cell > X ends at X, where
			// the row check below applies.
			if (layoutType == LayoutType_Enum.MainPage)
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
			if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row")
			{
				// A path starting with // searches the whole owning document rather than just this
				// row, so the first row is removed whenever that document contains any errorviewer
				// element.
				if (webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null)
				{
					webComponentXml.RemoveChild(webComponentXml.ChildNodes[0]);
				}
			}
		}

		/// <summary>
		/// The parameters are typed object and cast inside, so sampleObject must be a KBObject and
		/// PropertiesObject and model a KBModel, or the casts throw. The content produced is stored
		/// in webPanel's form before it is returned.
		/// </summary>
		private static string GetSampleContent(object sampleObject, bool wwWithFixedData, object model, out WebPanel webPanel)
		{
			GarroTixInstance esInstance;
			TransactionElement se;
			EntityManagerElement entityManagerElement;
			ComponentsElement componentsElement;
			string content;

			webPanel = new WebPanel((KBModel)model);
			webPanel.Module = ((KBObject)sampleObject).Module;
			webPanel.Name = ((KBObject)sampleObject).Name;
			Variables.Copy(((KBObject)sampleObject).Parts.Get<VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = ((KBObject)sampleObject).Parts.Get<WebFormPart>().EditableContent;

			// This property selects the switch branch below; any value other than the four handled
			// ones throws.
			LayoutType_Enum layoutType = ((PropertiesObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

			// The instance is parented to the new panel and named after it with a Preview suffix,
			// so the generated elements attach to the preview panel rather than to the sample
			// object.
			PatternInstance p = new PatternInstance((KBModel)model, SELDAZOPattern.EntityServices.Guid);
			p.Name = webPanel.Name + "Preview";
			p.Parent = webPanel;
			esInstance = new GarroTixInstance(p);
			se = esInstance.AddTransaction();
			se.Transaction = new Transaction((KBModel)model);
			se.Transaction.Name = "DummyPreviewTransaction";
			se.AllowEventSubscription = true;
			se.AllowUserComments = true;

			// Each tuple is name, description, NoSkip flag and domain; only the main page branch
			// uses this list.
			var sampleAttributes = new List<(string, string, bool, Domain)>()
			{
				("CustomerId", "Id", false, GetTmpDomain(DomainTypes.Numeric)),
				("CustomerFirstName", "First Name", true, GetTmpDomain(DomainTypes.Character)),
				("CustomerLastName", "Last Name", false, GetTmpDomain(DomainTypes.Varchar)),
				("CustomerBirthDate", "BirthDate", true, GetTmpDomain(DomainTypes.Date)),
				("CustomerAddedDate", "Added", false, GetTmpDomain(DomainTypes.DateTime)),
				("CustomerIsLocal", "Is Local", true, GetTmpDomain(DomainTypes.Boolean)),
				("CustomerComments", "Comments", false, GetTmpDomain(DomainTypes.LongVarchar))
			};

			entityManagerElement = se.AddEntityManager();
			// The embedded quotes make the caption a string literal rather than an expression.
			entityManagerElement.CaptionValue = "\"Valor\"";
			entityManagerElement.ComponentsUIGeneration = "DefinedInComponents";
			entityManagerElement.Components.ComponentDistribution = "Table";

			componentsElement = entityManagerElement.Components;
			componentsElement.Code = "Components";
			componentsElement.ComponentDistribution = "Table";

			switch (layoutType)
			{
				default:
					throw new Exception($"Unexpected component layout object type '{layoutType}'.");
				case LayoutType_Enum.MainPage:
					{
						// A main page preview is a general form in update and delete modes that
						// shows every sample attribute in both display and edit modes.
						GeneralElement generalElement = AddGeneralHeader(componentsElement);
						generalElement.Modes.Update = true;
						generalElement.Modes.Delete = true;
						esInstance.AddStandardActions(generalElement, true);
						generalElement.ContentInDisplayMode = "Attributes";
						generalElement.ContentInEditModes = "Attributes";
						generalElement.Attributes = new AttributesInFormSectionElement();

						foreach (var attribute in sampleAttributes)
						{
							var r = generalElement.Attributes.AddVariableInFormSection(attribute.Item1);
							r.Description = attribute.Item2;
							r.BasedOn = attribute.Item4;
							r.NoSkip = attribute.Item3;
							// Each form attribute gets a variable of the same name and domain on
							// the panel, so the generated controls have something to bind to.
							Variables.GetOrCreate(attribute.Item1, webPanel.Variables).DomainBasedOn = attribute.Item4;
						}

						var baseObjectLayoutHelper = new GeneralPreviewHelper(webPanel);
						var objLayoutObject = new GeneralObject((KBModel)model, generalElement);
						content = baseObjectLayoutHelper.ApplyWebFormTransformations(objLayoutObject, esInstance);
						break;
					}
				case LayoutType_Enum.MasterPage:
					{
						// The grid section is added above the form only when the preview uses
						// fixed data; otherwise the master page shows just the general form.
						if (wwWithFixedData)
						{
							AddSubWorkWithHeader(entityManagerElement, model);
						}
						AddGeneralHeader(componentsElement);

						var baseObjectLayoutHelper = new EntityManagerPreviewHelper(webPanel, wwWithFixedData);
						var objLayoutObject = new EntityManagerObject((KBModel)model, entityManagerElement);
						content = baseObjectLayoutHelper.ApplyWebFormTransformations(objLayoutObject, esInstance);
						break;
					}
				case LayoutType_Enum.Grid:
					{
						SubWorkWithElement subWorkWith = AddSubWorkWithHeader(entityManagerElement, model);
						WebPanel layoutWebPanel = new WebPanel((KBModel)model);

						// The layout comes from the design system configuration export, keyed by
						// the panel's qualified name and type. When it is missing, the error is
						// logged and the error page becomes the content that is stored and
						// returned.
						XmlNode objectXml = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
						if (objectXml == null)
						{
							SELDAZOOutput.InternalError($"Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.");
							content = $@"<body><div style=""color:red; border: red 1px solid"">Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.</div></body>";
							break;
						}

						ImportExport.ImportInObject(objectXml.OuterXml, layoutWebPanel);
						subWorkWith.PreviewLayoutObject = new LayoutObject(layoutWebPanel);
						subWorkWith.Attributes = new AttributesElement();
						// Variables defined by the imported layout are copied in before the grid
						// variables are created, so layout controls resolve against the preview
						// panel.
						Variables.Copy(layoutWebPanel.Variables, webPanel.Variables);

						AddGridElements(webPanel, esInstance, subWorkWith);

						// Renumbering gives every panel variable a distinct sequential id; three
						// variables get 100, 101 and 102.
						int variableId = 100;
						foreach (Variable variable in webPanel.Variables.Variables)
						{
							variable.Id = variableId++;
						}

						var baseObjectLayoutHelper = new SubWorkWithPreviewHelper(webPanel);
						var objLayoutObject = new SubWorkWithObject((KBModel)model, subWorkWith);
						content = baseObjectLayoutHelper.ApplyWebFormTransformations(objLayoutObject, esInstance);
						break;
					}
				case LayoutType_Enum.Table:
					{
						// Unlike the grid case, this work-with hangs off the transaction itself,
						// and the imported layout's variables are neither copied nor renumbered.
						WorkWithElement workWith = se.AddWorkWith();
						workWith.Description = "Object description";
						workWith.NoResultsLabel = "There are no objects to show.";
						workWith.PageCount = workWith.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

						WebPanel layoutWebPanel = new WebPanel((KBModel)model);

						XmlNode objectXml = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
						if (objectXml == null)
						{
							SELDAZOOutput.InternalError($"Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.");
							content = $@"<body><div style=""color:red; border: red 1px solid"">Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.</div></body>";
							break;
						}

						ImportExport.ImportInObject(objectXml.OuterXml, layoutWebPanel);
						workWith.PreviewLayoutObject = new LayoutObject(layoutWebPanel);
						workWith.Attributes = new AttributesElement((KBModel)model);

						AddGridElements(webPanel, esInstance, workWith);

						var objLayoutObject = new WorkWithObject((KBModel)model, workWith);
						var baseObjectLayoutHelper = new WorkWithPreviewHelper(webPanel);
						content = baseObjectLayoutHelper.ApplyWebFormTransformations(objLayoutObject, esInstance);
						break;
					}
			}

			webPanel.WebForm.EditableContent = content;
			return content;
		}

		/// <summary>
		/// Adds a general element coded General to the components and returns it so callers can set
		/// modes and attributes.
		/// </summary>
		private static GeneralElement AddGeneralHeader(object componentsElement)
		{
			var general = ((ComponentsElement)componentsElement).AddGeneral("Preview");
			general.Code = "General";
			general.Description = "Form";
			return general;
		}

		/// <summary>
		/// The sub work-with is tied to an unsaved dummy related transaction and takes its page
		/// count from the instance's grid settings.
		/// </summary>
		private static SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, object model)
		{
			var subWorkWith = ((EntityManagerElement)entityManagerElement).Components.AddSubWorkWith();
			subWorkWith.Description = "Grid";
			subWorkWith.NoResultsLabel = "There are no objects to show.";
			subWorkWith.PageCount = subWorkWith.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
			subWorkWith.RelatedTransaction = new Transaction((KBModel)model);
			subWorkWith.RelatedTransaction.Name = "DummyRelatedTransaction";
			subWorkWith.Code = "SubWW";

			return subWorkWith;
		}

		/// <summary>
		/// The casts assume the grid element also implements the pattern element and component
		/// interfaces and that its Attributes is an AttributesElement; otherwise a null reference
		/// is dereferenced.
		/// </summary>
		private static void AddGridElements(WebPanel webPanel, GarroTixInstance esInstance, IGridElement gridElement)
		{
			Variable v;
			var gridSettings = (gridElement as IGarroTixInstanceElement).Instance.Settings.Grid;

			(gridElement as IK2BESComponent).Actions = new ActionsElement();

			foreach (var action in availableActions)
			{
				var actionElement = ((gridElement as IK2BESComponent).Actions as ActionsElement).AddAction(action);
				esInstance.CopyPropertiesFromSettings(actionElement, gridElement);

				v = Variables.GetOrCreate(action, webPanel.Variables);
				// Insert gets a character variable and every other action a bitmap variable.
				if (action == "Insert")
				{
					v.Type = eDBType.CHARACTER;
				}
				else
				{
					v.Type = eDBType.BITMAP;
				}
			}

			// Every column gets a variable with the column's domain plus a boolean visibility
			// variable whose name is derived from the column name.
			foreach (var col in new List<(string, string, Domain)>()
			{
				("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
				("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
				("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
				("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
				("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
			})
			{
				var r = (gridElement.Attributes as AttributesElement).AddVariable(col.Item1);
				r.Description = col.Item2;
				r.UseInWorkWith = true;
				r.BasedOn = col.Item3;
				r.AllowRuntimeColumnSelection = true;

				v = Variables.GetOrCreate(col.Item1, webPanel.Variables);
				v.DomainBasedOn = col.Item3;

				v = Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(col.Item1), webPanel.Variables);
				v.Type = eDBType.Boolean;
			}

			// Selected is a boolean checkbox variable, present whatever the columns are.
			v = Variables.GetOrCreate("Selected", webPanel.Variables);
			v.Type = eDBType.Boolean;
			v.SetPropertyValue("ControlType", ATT.ControlType_Enum.CheckBox);

			(gridElement.Attributes as AttributesElement).AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
			(gridElement.Attributes as AttributesElement).PageOptions = gridSettings.PageDefaultOptions;
			(gridElement.Attributes as AttributesElement).Page = gridSettings.WorkWithGrid.Page;

			// The rows-per-page combo exists only when the settings give non-blank page options,
			// and its values are derived from those options.
			if (!string.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
			{
				v = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", webPanel.Variables);
				v.Type = eDBType.NUMERIC;
				v.SetPropertyValue("ControlType", ATT.ControlType_Enum.ComboBox);
				v.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions));
			}

			gridElement.Filter = new FilterElement();
			gridElement.Filter.IncludeGenericFilter = SELDAZOGeneralSettings.IncludeGenericFilter;

			var filterAttribute = gridElement.Filter.AddFilterAttribute("Name");
			filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Character);
			filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.FilterType = "Standard";
			// The sample condition refers to the FirstColumn variable created above.
			filterAttribute.Condition = "&FirstColumn like '%';";
			filterAttribute.NoSkip = false;

			v = Variables.GetOrCreate(filterAttribute.Name, webPanel.Variables);
			v.DomainBasedOn = filterAttribute.BasedOn as Domain;

			filterAttribute = gridElement.Filter.AddFilterAttribute("Age");
			filterAttribute.BasedOn = GetTmpDomain(DomainTypes.Numeric);
			filterAttribute.Description = Strings.SplitCamelCase(filterAttribute.Name);
			filterAttribute.FilterType = "NumericRange";
			filterAttribute.NoSkip = true;

			// A numeric range filter is backed by two variables, one for each bound, both sharing
			// the filter's domain.
			v = Variables.GetOrCreate(Conditions.GetFromVariable(filterAttribute.Name), webPanel.Variables);
			v.DomainBasedOn = filterAttribute.BasedOn as Domain;

			v = Variables.GetOrCreate(Conditions.GetToVariable(filterAttribute.Name), webPanel.Variables);
			v.DomainBasedOn = filterAttribute.BasedOn as Domain;
		}

		/// <summary>
		/// Each value's name forms a domain name, and DropTmpDomains walks every value, so a new
		/// value needs a matching case in GetTmpDomain or that method returns null for it.
		/// </summary>
		enum DomainTypes
		{
			Varchar,
			DateTime,
			Character,
			Date,
			LongVarchar,
			Boolean,
			Numeric,
		}

		/// <summary>
		/// Numeric, for example, gives K2BT_tmpNumeric.
		/// </summary>
		private static string TmpDomainName(DomainTypes type) => "K2BT_tmp" + type.ToString();

		/// <summary>
		/// An existing domain is returned as found; a new one is configured and saved only when the
		/// lookup misses, so later calls reuse it without reapplying these settings.
		/// </summary>
		private static Domain GetTmpDomain(DomainTypes type)
		{
			Domain domain = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
			if (domain == null)
			{
				domain = new Domain(Context.Model);
				domain.Name = TmpDomainName(type);
				switch (type)
				{
					// Reached only for a value with no case below; the domain is then neither
					// saved nor returned.
					default:
						return null;
					case DomainTypes.Varchar:
						domain.Type = eDBType.VARCHAR;
						domain.Length = 20;
						break;
					case DomainTypes.DateTime:
						domain.Type = eDBType.DATETIME;
						domain.Length = 10;
						domain.Decimals = 2;
						break;
					case DomainTypes.Character:
						domain.Type = eDBType.CHARACTER;
						domain.Length = 20;
						break;
					case DomainTypes.Date:
						domain.Type = eDBType.DATE;
						domain.Length = 10;
						break;
					case DomainTypes.LongVarchar:
						domain.Type = eDBType.LONGVARCHAR;
						domain.Length = 239;
						break;
					case DomainTypes.Boolean:
						domain.Type = eDBType.Boolean;
						break;
					case DomainTypes.Numeric:
						domain.Type = eDBType.NUMERIC;
						domain.Length = 10;
						break;
				}

				domain.Save();
			}
			return domain;
		}

		/// <summary>
		/// Deletes the helper domain for every enum value by name, including any that were never
		/// created.
		/// </summary>
		public void DropTmpDomains()
		{
			foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
			{
				KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type));
			}
		}

		/// <summary>
		/// Changes the shared static set, so the new action appears in every later grid preview
		/// from any instance.
		/// </summary>
		public void AddAction(string actionName)
		{
			if (!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}
		/// <summary>
		/// Also changes the shared set; a name that is not present leaves it unchanged.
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

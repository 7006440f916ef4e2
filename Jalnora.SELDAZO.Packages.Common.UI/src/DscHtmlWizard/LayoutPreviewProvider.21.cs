/*
 * Builds the HTML preview of a design-system layout sample by turning the sample object into a
 * throwaway web panel and a pattern instance holding one transaction and an entity manager. The
 * layout type read from the sample's "LanviRa_LayoutType" property picks which element is built
 * (work-with, entity manager, general form or grid), and a matching preview helper turns it into
 * web form XML. GetSampleHtml then swaps each web component placeholder for the component's own
 * generated main table and renders the merged form. Grid-based layouts take their actions from the
 * static availableActions set, and sample variables are typed through temporary domains that are
 * created and saved in the model when first needed.
 */
using Artech.Architecture.Common.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class LayoutPreviewProvider : LanviRa.Utils.Preview.LanviRaPreviewProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetSampleHtml(KBObject sampleObject, Jalnora.Genexus.Common.Objects.Theme theme, string themeName, bool wwWithFixedData)
		{
			// The model is passed down so every dummy panel, transaction and component built below
			// belongs to the same model as the sample.
			KBModel model = (KBModel)sampleObject.Model;

			XmlDocument xml = null;
			Jalnora.Genexus.Common.Objects.WebPanel webPanel;
			xml = new XmlDocument();
			// GetSampleContent also returns, through webPanel, the panel whose form and variables
			// are later merged and rendered.
			xml.LoadXml(GetSampleContent(sampleObject, wwWithFixedData, model, out webPanel));

			// Pairs with null contents are skipped, so only components that have a sample object
			// get expanded in the host form.
			foreach ((string controlName, Jalnora.Genexus.Common.Objects.WebPanel contents) in base.SampleComponents)
			{
				if (contents != null)
				{

					// Only the first placeholder whose controlName matches the name built by
					// ComponentWebComponent is replaced; if none matches, this component is
					// ignored.
					XmlNode node = xml.SelectSingleNode($"//component[@controlName='{LanviRa.Utils.ControlNames.ComponentWebComponent(controlName)}']");
					if (node != null)
					{
						var componentXml = new XmlDocument();
						// The component is always generated with wwWithFixedData set to false,
						// whatever the host was asked for.
						string content = GetSampleContent(contents, false, model, out Jalnora.Genexus.Common.Objects.WebPanel componentPanel);
						componentXml.LoadXml(content);
						// Only the component's MainTable is imported; a component form without one
						// leaves the placeholder as it is.
						var webComponentXml = componentXml.SelectSingleNode("//table[@controlName='MainTable']");
						if (webComponentXml != null)
						{

							var layoutType = ((Jalnora.Common.Properties.PropertiesObject)contents).GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType");
							FixWebComponentXml(layoutType, webComponentXml);
							// ImportNode copies the table into the host document, since a node
							// from componentXml cannot be inserted directly into xml.
							node.ParentNode.ReplaceChild(xml.ImportNode(webComponentXml, true), node);
							// The component panel's variables are copied into the host panel so
							// that the host also holds the variables the imported controls work
							// with.
							LanviRa.Utils.Variables.Copy(componentPanel.Parts.Get<Jalnora.Genexus.Common.Parts.VariablesPart>(), webPanel.Variables);
							// The whole merged XML is written back after every replacement, so the
							// panel passed to GetHtmlBody holds every component merged so far.
							webPanel.WebForm.EditableContent = xml.InnerXml;
							try
							{
								// The read-back sits inside the try so that if reading the content
								// throws, the message is escaped and returned as an inline red
								// error box instead of a preview.
								_ = webPanel.WebForm.EditableContent;
							}
							catch (Exception e)
							{
								return $"<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: {System.Security.SecurityElement.Escape(e.Message)}</div></body>";
							}
						}
					}
				}
			}

			// When no component was replaced, webPanel still holds the form set at the end of
			// GetSampleContent.
			return GetHtmlBody(webPanel, theme, themeName, null, wwWithFixedData);
		}

		/// <summary>
		/// Drills into a component's main table for General layouts: it steps into a leading row,
		/// then a leading cell, then that cell's first child, and then drops that node's first
		/// child when it is a row and an errorviewer node exists. Reassigning the parameter only
		/// changes which node the final check inspects.
		/// </summary>
		private void FixWebComponentXml(LanviRa.Utils.Constants.LayoutType_Enum layoutType, XmlNode webComponentXml)
		{
			if (layoutType == LanviRa.Utils.Constants.LayoutType_Enum.General)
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
			// The XPath starts with //, so the errorviewer lookup searches the whole document that
			// owns the row, not just the row itself.
			if (webComponentXml.ChildNodes.Count > 0 && webComponentXml.ChildNodes[0].Name == "row" && webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null)
			{
				webComponentXml.ChildNodes[0].ParentNode.RemoveChild(webComponentXml.ChildNodes[0]);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetSampleContent(KBObject sampleObject, bool wwWithFixedData, KBModel model, out Jalnora.Genexus.Common.Objects.WebPanel webPanel)
		{
			// A new panel is built instead of editing the sample, so the transformations below
			// never touch the sample object itself.
			webPanel = new Jalnora.Genexus.Common.Objects.WebPanel(model);
			webPanel.Module = sampleObject.Module;
			webPanel.Name = sampleObject.Name;
			LanviRa.Utils.Variables.Copy(sampleObject.Parts.Get<Jalnora.Genexus.Common.Parts.VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = sampleObject.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>().EditableContent;
			// Read before any element is built because it picks the switch branch further down; a
			// value outside the four handled cases throws.
			var sampleLayoutType = ((Jalnora.Common.Properties.PropertiesObject)sampleObject).GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType");

			//Create ES entity to add protoype layout in design time
			var esc = new GarmeLin.GarroTix.GarroTixInstance(new Jalnora.Packages.Patterns.Objects.PatternInstance(model, Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Guid) { Name = webPanel.Name + "Preview", Parent = webPanel });
			// The transaction is a named placeholder held only in memory here, giving the entity
			// manager the parent it needs.
			var transactionElement = (GarmeLin.GarroTix.TransactionElement)esc.AddTransaction();
			transactionElement.Transaction = new Jalnora.Genexus.Common.Objects.Transaction(model);
			transactionElement.Transaction.Name = "DummyPreviewTransaction";
			transactionElement.AllowEventSubscription = true;
			transactionElement.AllowUserComments = true;

			// Only the General branch reads these tuples; each becomes a form-section variable
			// plus a panel variable on the same temporary domain.
			var sampleVariables = new List<(string name, string description, bool noSkip, Jalnora.Genexus.Common.Objects.Domain domain)>
			{
				("CustomerId", "Id", false, Types(DomainTypes.Numeric)),
				("CustomerFirstName", "First Name", true, Types(DomainTypes.Character)),
				("CustomerLastName", "Last Name", false, Types(DomainTypes.Varchar)),
				("CustomerBirthDate", "BirthDate", true, Types(DomainTypes.Date)),
				("CustomerAddedDate", "Added", false, Types(DomainTypes.DateTime)),
				("CustomerIsLocal", "Is Local", true, Types(DomainTypes.Boolean)),
				("CustomerComments", "Comments", false, Types(DomainTypes.LongVarchar))
			};

			var entityManager = (GarmeLin.GarroTix.EntityManagerElement)transactionElement.AddEntityManager();
			// The escaped quotes make the caption a quoted literal rather than a name.
			entityManager.CaptionValue = "\"Valor\"";
			entityManager.ComponentsUIGeneration = "DefinedInComponents";
			((GarmeLin.GarroTix.ComponentsElement)entityManager.Components).ComponentDistribution = "Table";
			var components = (GarmeLin.GarroTix.ComponentsElement)entityManager.Components;
			components.Code = "Components";
			components.ComponentDistribution = "Table";

			string formResult;
			switch (sampleLayoutType)
			{
				// WorkWith and Grid both need a layout panel imported from the Design System
				// Configuration export, found by the sample's qualified name and type.
				case LanviRa.Utils.Constants.LayoutType_Enum.WorkWith:
					//WorkWith
					var workWithElement = (GarmeLin.GarroTix.WorkWithElement)transactionElement.AddWorkWith();
					workWithElement.Description = "Object description";
					workWithElement.NoResultsLabel = "There are no objects to show.";
					workWithElement.PageCount = workWithElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
					var layoutPanel = new Jalnora.Genexus.Common.Objects.WebPanel(model);
					XmlNode layoutXml = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					if (layoutXml == null)
					{
						LanviRa.Utils.K2BOutput.InternalError($"Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.");
						formResult = $"<body><div style=\"color:red; border: red 1px solid\">Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.</div></body>";
						break;
					}
					LanviRa.Utils.ImportExport.ImportInObject(layoutXml.OuterXml, layoutPanel);
					workWithElement.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(layoutPanel);
					workWithElement.Attributes = new GarmeLin.GarroTix.AttributesElement(model);
					// Grid actions, columns, filters and their panel variables are added before
					// the WorkWithObject is built from the element.
					AddGridElements(webPanel, esc, workWithElement);
					var wwInstance = new GarmeLin.GarroTix.WorkWithObject(model, workWithElement);
					formResult = new WorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(wwInstance, esc);
					break;
				case LanviRa.Utils.Constants.LayoutType_Enum.EntityManager:
					// With fixed data the components hold a sub work-with ahead of the general
					// form, so the preview shows both.
					if (wwWithFixedData)
					{
						AddSubWorkWithHeader(entityManager, model);
					}
					AddGeneralHeader(components);
					formResult = new EntityManagerPreviewHelper(webPanel, wwWithFixedData).ApplyWebFormTransformations(new GarmeLin.GarroTix.EntityManagerObject(model, entityManager), esc);
					break;
				case LanviRa.Utils.Constants.LayoutType_Enum.General:
					//General
					GarmeLin.GarroTix.GeneralElement generalElement = AddGeneralHeader(components);
					generalElement.Modes.Update = true;
					generalElement.Modes.Delete = true;
					// Standard actions are added after the Update and Delete modes are enabled.
					esc.AddStandardActions(generalElement, true);
					generalElement.ContentInDisplayMode = "Attributes";
					generalElement.ContentInEditModes = "Attributes";
					//Attributes
					generalElement.Attributes = new GarmeLin.GarroTix.AttributesInFormSectionElement();
					foreach ((string name, string description, bool noSkip, Jalnora.Genexus.Common.Objects.Domain domain) in sampleVariables)
					{
						var variableElement = (GarmeLin.GarroTix.VariableInFormSectionElement)generalElement.Attributes.AddVariableInFormSection(name);
						variableElement.Description = description;
						variableElement.BasedOn = domain;
						variableElement.NoSkip = noSkip;
						((Jalnora.Genexus.Common.Variable)LanviRa.Utils.Variables.GetOrCreate(name, webPanel.Variables)).DomainBasedOn = domain;
					}
					formResult = new GeneralPreviewHelper(webPanel).ApplyWebFormTransformations(new GarmeLin.GarroTix.GeneralObject(model, (GarmeLin.GarroTix.ITabularElement)generalElement), esc);
					break;
				case LanviRa.Utils.Constants.LayoutType_Enum.Grid:
					var subwwElement = AddSubWorkWithHeader(entityManager, model);
					var gridLayoutPanel = new Jalnora.Genexus.Common.Objects.WebPanel(model);
					XmlNode gridLayoutXml = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					if (gridLayoutXml == null)
					{
						LanviRa.Utils.K2BOutput.InternalError($"Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.");
						formResult = $"<body><div style=\"color:red; border: red 1px solid\">Object {webPanel.QualifiedNameString} not found in Design System Configuration export file.</div></body>";
						break;
					}
					LanviRa.Utils.ImportExport.ImportInObject(gridLayoutXml.OuterXml, gridLayoutPanel);
					subwwElement.PreviewLayoutObject = new Jalnora.SELDAZO.Common.LayoutObject(gridLayoutPanel);
					subwwElement.Attributes = new GarmeLin.GarroTix.AttributesElement();
					// The layout panel's variables are copied in before AddGridElements, which
					// then reuses any name that already exists.
					LanviRa.Utils.Variables.Copy(gridLayoutPanel.Variables, webPanel.Variables);
					AddGridElements(webPanel, esc, subwwElement);
					// Ids are renumbered upward from 100 in list order; for example three
					// variables get 100, 101 and 102.
					int variableId = 100;
					foreach (Jalnora.Genexus.Common.Variable variable in webPanel.Variables.Variables)
					{
						variable.Id = variableId++;
					}
					formResult = new SubWorkWithPreviewHelper(webPanel).ApplyWebFormTransformations(new GarmeLin.GarroTix.SubWorkWithObject(model, subwwElement), esc);
					break;
				default:
					throw new Exception($"Unexpected component layout object type '{sampleLayoutType}'.");
			}

			// Every branch that does not throw ends here, so the out panel always carries what is
			// returned, error box included.
			webPanel.WebForm.EditableContent = formResult;
			return formResult;
		}

		#region Actions
		/// <summary>
		/// Static, so it is shared by every provider instance; AddAction and RemoveAction on any
		/// instance change the actions of every later grid preview.
		/// </summary>
		public static HashSet<string> availableActions = new HashSet<string>() { "Insert", "Update", "Delete" };
		public void AddAction(string actionName)
		{
			if (!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}

		public void RemoveAction(string actionName)
		{
			if (availableActions.Contains(actionName))
			{
				availableActions.Remove(actionName);
			}
		}
		#endregion
		#region "Temporary domains"
		/// <summary>
		/// Deletes one temporary domain per DomainTypes value, which is seven names built by
		/// TmpDomainName, from the current context model.
		/// </summary>
		public void DropTmpDomains()
		{
			foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
			{
				LanviRa.Utils.KBObjectUtils.Delete(LanviRa.Utils.Context.Model, typeof(Genexus.Common.Objects.Domain).GUID, TmpDomainName(type));
			}
		}

		private static string TmpDomainName(DomainTypes type) { return "K2BT_tmp" + type.ToString(); }

		/// <summary>
		/// Looks the domain up by name in the context model and creates and saves it only if
		/// absent, so later calls return the saved object.
		/// </summary>
		private static Genexus.Common.Objects.Domain GetTmpDomain(DomainTypes type)
		{
			Genexus.Common.Objects.Domain d = Genexus.Common.Objects.Domain.Get(LanviRa.Utils.Context.Model, new QualifiedName(TmpDomainName(type)));

			if (d == null)
			{
				d = new Genexus.Common.Objects.Domain(LanviRa.Utils.Context.Model);
				d.Name = TmpDomainName(type);

				switch (type)
				{
					// Numeric and Date use length 10, Character and Varchar 20, DateTime 10 with 2
					// decimals, LongVarchar 239, and Boolean gets no length.
					case DomainTypes.Numeric:
						d.Type = Genexus.Common.eDBType.NUMERIC;
						d.Length = 10;
						break;
					case DomainTypes.Character:
						d.Type = Genexus.Common.eDBType.CHARACTER;
						d.Length = 20;
						break;
					case DomainTypes.Varchar:
						d.Type = Genexus.Common.eDBType.VARCHAR;
						d.Length = 20;
						break;
					case DomainTypes.Date:
						d.Type = Genexus.Common.eDBType.DATE;
						d.Length = 10;
						break;
					case DomainTypes.DateTime:
						d.Type = Genexus.Common.eDBType.DATETIME;
						d.Length = 10;
						d.Decimals = 2;
						break;
					case DomainTypes.Boolean:
						d.Type = Genexus.Common.eDBType.BOOLEAN;
						break;
					case DomainTypes.LongVarchar:
						d.Type = Genexus.Common.eDBType.LONGVARCHAR;
						d.Length = 239;
						break;
					default:
						// An unhandled type returns null without saving anything, so callers would
						// set a null domain.
						return null;
				}

				d.Save();
			}

			return d;
		}

		/// <summary>
		/// Adds a general element coded "General" with the caption "Form" under the given
		/// components; its first argument is "Preview".
		/// </summary>
		private static GarmeLin.GarroTix.GeneralElement AddGeneralHeader(GarmeLin.GarroTix.ComponentsElement componentsElement)
		{
			var element = (GarmeLin.GarroTix.GeneralElement)componentsElement.AddGeneral("Preview");
			element.Code = "General";
			element.Description = "Form";
			return element;
		}
		/// <summary>
		/// The model parameter is typed object and cast to KBModel, so passing anything else fails
		/// at run time.
		/// </summary>
		private static GarmeLin.GarroTix.SubWorkWithElement AddSubWorkWithHeader(GarmeLin.GarroTix.EntityManagerElement entityManagerElement, object model)
		{
			var element = (GarmeLin.GarroTix.SubWorkWithElement)((GarmeLin.GarroTix.ComponentsElement)entityManagerElement.Components).AddSubWorkWith();
			element.Description = "Grid";
			element.NoResultsLabel = "There are no objects to show.";
			// The page count comes from the instance's work-with grid settings, as in the WorkWith
			// branch.
			element.PageCount = element.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
			element.RelatedTransaction = new Jalnora.Genexus.Common.Objects.Transaction((KBModel)model);
			element.RelatedTransaction.Name = "DummyRelatedTransaction";
			element.Code = "SubWW";
			return element;
		}
		/// <summary>
		/// Fills a grid element with actions, columns, a selection checkbox, paging and two
		/// filters, creating or reusing a matching panel variable for each.
		/// </summary>
		private static void AddGridElements(Genexus.Common.Objects.WebPanel webPanel, GarmeLin.GarroTix.GarroTixInstance esInstance, GarmeLin.GarroTix.IGridElement gridElement)
		{
			//Add actions
			((GarmeLin.GarroTix.IK2BESComponent)gridElement).Actions = new GarmeLin.GarroTix.ActionsElement();
			// The set is read at call time, so its current contents decide which actions appear.
			foreach (string action in availableActions)
			{
				var actionElement = (GarmeLin.GarroTix.ActionElement)((GarmeLin.GarroTix.IK2BESComponent)gridElement).Actions.AddAction(action);
				esInstance.CopyPropertiesFromSettings(actionElement, gridElement);
				var actionVar = (Genexus.Common.Variable)LanviRa.Utils.Variables.GetOrCreate(action, webPanel.Variables);
				// Insert gets a character variable and every other action a bitmap variable.
				if (action == "Insert")
				{
					actionVar.Type = Genexus.Common.eDBType.CHARACTER;
				}
				else
				{
					actionVar.Type = Genexus.Common.eDBType.BITMAP;
				}
			}

			//Add variables
			foreach ((string name, string description, Genexus.Common.Objects.Domain domain) in new[] {
					("FirstColumn", "Id",Types(DomainTypes.Numeric)),
					("SecondColumn", "Last Name",Types(DomainTypes.Varchar)),
					("ThirdColumn", "BirthDate",Types(DomainTypes.Date)),
					("CustomerIsLocal", "Is Local", Types(DomainTypes.Boolean)),
					("CustomerAddedDate", "Added",Types(DomainTypes.DateTime))})
			{
				var newAttr = (GarmeLin.GarroTix.VariableElement)gridElement.Attributes.AddVariable(name);
				newAttr.Description = description;
				newAttr.UseInWorkWith = true;
				newAttr.BasedOn = domain;
				newAttr.AllowRuntimeColumnSelection = true;

				Genexus.Common.Variable s;
				s = (Genexus.Common.Variable)LanviRa.Utils.Variables.GetOrCreate(name, webPanel.Variables);
				s.DomainBasedOn = domain;
				// Each column also gets a boolean visibility variable, whose name comes from
				// GetIsVisibleVariableNameForVariable.
				s = (Genexus.Common.Variable)LanviRa.Utils.Variables.GetOrCreate(GarmeLin.K2B.Common.CommonElements.CommonVariable.GetIsVisibleVariableNameForVariable(name), webPanel.Variables);
				s.Type = Genexus.Common.eDBType.BOOLEAN;
			}
			var vr = (Genexus.Common.Variable)LanviRa.Utils.Variables.GetOrCreate("Selected", webPanel.Variables);
			vr.Type = Genexus.Common.eDBType.BOOLEAN;
			vr.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.CheckBox);

			//Other settings needed
			var gridSettings = ((GarmeLin.GarroTix.IGarroTixInstanceElement)gridElement).Instance.Settings.Grid;
			gridElement.Attributes.AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
			gridElement.Attributes.PageOptions = gridSettings.PageDefaultOptions;
			gridElement.Attributes.Page = gridSettings.WorkWithGrid.Page;
			// The rows-per-page combo box exists only when the settings define non-blank page
			// options, which also feed its values.
			if (!string.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
			{
				vr = (Genexus.Common.Variable)LanviRa.Utils.Variables.GetOrCreate("GridSettingsRowsPerPageVariable", webPanel.Variables);
				vr.Type = Genexus.Common.eDBType.NUMERIC;
				vr.SetPropertyValue("ControlType", Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.ComboBox);
				vr.SetPropertyValue("ControlValues", GarmeLin.K2B.Common.CommonElements.CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions));
			}
			// Filter replaces any filter element the grid already had.
			gridElement.Filter = new GarmeLin.GarroTix.FilterElement
			{
				IncludeGenericFilter = Jalnora.SELDAZO.Common.Entities.K2BGeneralSettings.IncludeGenericFilter
			};

			//Add filters
			//--Character
			var fil = (GarmeLin.GarroTix.FilterAttributeElement)gridElement.Filter.AddFilterAttribute("Name");
			fil.BasedOn = Types(DomainTypes.Character);
			fil.Description = LanviRa.Utils.Strings.SplitCamelCase(fil.Name);
			fil.FilterType = "Standard";
			// The character filter's condition is tied to the FirstColumn variable added above.
			fil.Condition = "&FirstColumn like '%';";
			fil.NoSkip = false;
			vr = (Genexus.Common.Variable)LanviRa.Utils.Variables.GetOrCreate(fil.Name, webPanel.Variables);
			vr.DomainBasedOn = fil.BasedOn as Genexus.Common.Objects.Domain;
			//--Numeric
			fil = (GarmeLin.GarroTix.FilterAttributeElement)gridElement.Filter.AddFilterAttribute("Age");
			fil.BasedOn = Types(DomainTypes.Numeric);
			fil.Description = LanviRa.Utils.Strings.SplitCamelCase(fil.Name);
			// A NumericRange filter needs a from and a to variable, both built from the filter
			// name by the Conditions helpers and both using the numeric domain.
			fil.FilterType = "NumericRange";
			fil.NoSkip = true;
			vr = (Genexus.Common.Variable)LanviRa.Utils.Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetFromVariable(fil.Name), webPanel.Variables);
			vr.DomainBasedOn = fil.BasedOn as Genexus.Common.Objects.Domain;
			vr = (Genexus.Common.Variable)LanviRa.Utils.Variables.GetOrCreate(Jalnora.SELDAZO.Common.Helpers.Conditions.GetToVariable(fil.Name), webPanel.Variables);
			vr.DomainBasedOn = fil.BasedOn as Genexus.Common.Objects.Domain;
		}


		#endregion
		#region Auxiliars
		internal enum DomainTypes
		{
			Numeric,
			Character,
			Varchar,
			Date,
			DateTime,
			Boolean,
			LongVarchar
		}
		/// <summary>
		/// Delegates to GetTmpDomain, so a temporary domain is created and saved the first time
		/// each type is requested.
		/// </summary>
		private static Genexus.Common.Objects.Domain Types(DomainTypes type)
		{
			return GetTmpDomain(type);
		}
		#endregion
	}
}

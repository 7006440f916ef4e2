/*
 * Builds an HTML preview of a sample web panel's layout by wrapping a copy of the panel in a
 * throwaway pattern instance and letting the preview helper for its layout type rewrite its web
 * form. GetSampleHtml generates the main form, then generates each embedded component separately
 * and swaps its placeholder for the component's trimmed MainTable. GetSampleContent fills the
 * pattern instance with a dummy transaction, entity manager and sample attributes, columns,
 * actions and filters, typed through temporary domains that GetTmpDomain saves and DropTmpDomains
 * deletes. The static action set edited by AddAction and RemoveAction decides which actions every
 * instance puts on preview grids.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.CommonElements;
using GarmeLin.K2B.Common.Helpers.Form;
using GarmeLin.K2B.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Code;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.Constants;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Security;
using System.Runtime.CompilerServices;


namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class LayoutPreviewProvider : LanviRaPreviewProvider
	{
		/// <summary>
		/// Returns the preview markup for sampleObject, or a red error box if the merged form
		/// cannot be read back. Components with a null panel or no matching placeholder in the main
		/// XML are skipped. The remaining components are inlined in enumeration order, and
		/// webPanel's form is rewritten after each merge.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetSampleHtml(KBObject sampleObject, Theme theme, string themeName)
		{
			KBModel model = sampleObject.Model;

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(GetSampleContent(sampleObject, this.SampleComponents, model, out WebPanel webPanel));

			foreach ((string contentName, WebPanel content) in this.SampleComponents)
			{
				if (content != null)
				{
					XmlNode componentXml = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(contentName) + "']");
					if (componentXml != null)
					{
						XmlDocument contentXmlDoc = new XmlDocument();

						// Components are generated with no nested components, so inlining goes one
						// level deep; p is the component's scratch panel, used below only for its
						// variables.
						string sampleContent = GetSampleContent(content, null, model, out WebPanel p);
						contentXmlDoc.LoadXml(sampleContent);
						// Only the component's MainTable is inlined; if the generated content has
						// none, the placeholder stays.
						XmlNode mainTableXmlContent = contentXmlDoc.SelectSingleNode("//table[@controlName='MainTable']");

						if (mainTableXmlContent != null)
						{
							LayoutType_Enum componentLayout = content.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");
							FixWebComponentXml(componentLayout, mainTableXmlContent);
							// ImportNode with deep true copies the already trimmed subtree into
							// doc, which is needed because a node owned by another XmlDocument
							// cannot be inserted directly.
							componentXml.ParentNode.ReplaceChild(doc.ImportNode(mainTableXmlContent, true), componentXml);

							// Copying the component's variables into the main panel gives the
							// inlined controls variables to refer to.
							Variables.Copy(p.Parts.Get<VariablesPart>(), webPanel.Variables);
							webPanel.WebForm.EditableContent = doc.InnerXml;
							// Reading EditableContent back is the only step guarded here; any
							// exception it raises replaces the whole preview, with the message
							// passed through SecurityElement.Escape before it goes into the HTML.
							try
							{
								string test = webPanel.WebForm.EditableContent;
							}
							catch (Exception ex)
							{
								return "<body><div style=\"color:red; border: red 1px solid\">The generated form preview has errors. The error message is: " + SecurityElement.Escape(ex.Message) + "</div></body>";
							}
						}
					}
				}
			}

			return GetHtmlBody(webPanel, theme, themeName, null);
		}
		
		/// <summary>
		/// Trims a component's MainTable before it is inlined. For a Form layout it walks down
		/// through a leading row, then a leading cell, then any first child, so table &gt; row &gt;
		/// cell &gt; table stops on the inner table. Reassigning the parameter only moves a local
		/// cursor, but RemoveChild edits the shared tree, so the caller sees the removal.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixWebComponentXml(LayoutType_Enum layoutType, XmlNode webComponentXml)
		{
			if (layoutType == LayoutType_Enum.Form)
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

			// Remove the first row when the document holds an error viewer
			if (webComponentXml.ChildNodes.Count > 0
				&& webComponentXml.ChildNodes[0].Name == "row"
				&& webComponentXml.ChildNodes[0].SelectSingleNode("//errorviewer") != null)
			{
				webComponentXml.RemoveChild(webComponentXml.ChildNodes[0]);
			}
		}

		/// <summary>
		/// Builds a fresh WebPanel mirroring sampleObject's module, name, variables and form, wraps
		/// it in a preview pattern instance and returns the form the helper produces for
		/// LanviRa_LayoutType. sampleObject must be a KBObject that is also an Entity, and model
		/// must be a KBModel, or the casts throw; any layout type not handled below throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetSampleContent(object sampleObject, IEnumerable<(string, WebPanel)> sampleComponents, object model, out WebPanel webPanel)
		{
			webPanel = new WebPanel((KBModel)model);
			webPanel.Module = ((KBObject)sampleObject).Module;
			webPanel.Name = ((Entity)sampleObject).Name;
			Variables.Copy(((KBObject)sampleObject).Parts.Get<VariablesPart>(), webPanel.Variables);
			webPanel.WebForm.EditableContent = ((KBObject)sampleObject).Parts.Get<WebFormPart>().EditableContent;

			LayoutType_Enum layoutType = ((KBObject)sampleObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType");

			// Pattern instance
			PatternInstance esPatternInstance = new PatternInstance((KBModel)model, K2BPattern.EntityServices.Guid);
			esPatternInstance.Name = webPanel.Name + "Preview";
			esPatternInstance.Parent = webPanel;

			GarroTixInstance s_esInstance = new GarroTixInstance(esPatternInstance);

			// transaction mock
			TransactionElement transaction = s_esInstance.AddTransaction();
			transaction.Transaction = new Transaction((KBModel)model);
			transaction.Transaction.Name = "DummyPreviewTransaction";

			transaction.AllowEventSubscription = true;
			transaction.AllowUserComments = true;

			// Only the Form branch uses these; each becomes a form-section field plus a same-named
			// webPanel variable.
			List<(string Name, string Description, bool NoSkip, Domain BasedOn, string ThemeClass)> attributes = new List<(string, string, bool, Domain, string)>()
			{
				( "CustomerId", "Id", false, GetTmpDomain(DomainTypes.Numeric), "Attribute_Trn"),
				("CustomerFirstName", "First Name", true, GetTmpDomain(DomainTypes.Character), "Attribute_Trn"),
				("CustomerLastName", "Last Name", false, GetTmpDomain(DomainTypes.Varchar), "Attribute_Trn"),
				("CustomerBirthDate", "BirthDate", true, GetTmpDomain(DomainTypes.Date), "Attribute_TrnDate"),
				("CustomerAddedDate", "Added", false, GetTmpDomain(DomainTypes.DateTime), "Attribute_TrnDateTime"),
				("CustomerIsLocal", "Is Local", true, GetTmpDomain(DomainTypes.Boolean), "Attribute_Trn"),
				("CustomerComments", "Comments", false, GetTmpDomain(DomainTypes.LongVarchar), "Attribute_Trn")
			};

			// entity manager instance
			EntityManagerElement entityManagerElement = transaction.AddEntityManager();
			entityManagerElement.CaptionValue = "\"Valor\"";
			entityManagerElement.ComponentsUIGeneration = "DefinedInComponents";
			entityManagerElement.Components.ComponentDistribution = "Cards";

			// components element
			ComponentsElement components = entityManagerElement.Components;
			components.Code = "Components";
			components.ComponentDistribution = "Cards";

			string webFormContent;
			switch (layoutType)
			{
				case LayoutType_Enum.WorkWith:
					// workwith element
					WorkWithElement wwElement = transaction.AddWorkWith();
					wwElement.Description = "Object description";
					wwElement.NoResultsLabel = "There are no objects to show.";
					wwElement.PageCount = wwElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;

					// fetches webPanel model xml
					WebPanel wwSampleWebPanel = new WebPanel((KBModel)model);
					// The sample layout is fetched from the Design System Configuration export by
					// webPanel's qualified name, which comes from the sample's name and module,
					// and is imported into a separate panel that serves only as
					// PreviewLayoutObject.
					XmlNode wwSampleXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					ImportExport.ImportInObject(wwSampleXml.OuterXml, wwSampleWebPanel);

					wwElement.PreviewLayoutObject = new LayoutObject(wwSampleWebPanel);
					wwElement.Attributes = new AttributesElement((KBModel)model);

					AddGridElements(webPanel, s_esInstance, wwElement);

					WorkWithObject workWithObject = new WorkWithObject((KBModel)model, wwElement);
					WorkWithPreviewHelper helper = new WorkWithPreviewHelper(webPanel);
					webFormContent = helper.ApplyWebFormTransformations(workWithObject, s_esInstance);
					break;

				case LayoutType_Enum.SubWorkWith:
					SubWorkWithElement subWWElement = AddSubWorkWithHeader(entityManagerElement, model);

					// fetches webPanel model xml
					WebPanel subWWSampleWebPanel = new WebPanel((KBModel)model);
					XmlNode subWWSampleXml = DesignSystemCfg.Xpz.GetObjectXml(webPanel.QualifiedNameString, webPanel.Type);
					// A missing export entry does not throw; the error is logged and an inline
					// error message becomes the returned form content.
					if (subWWSampleXml == null)
					{
						K2BOutput.InternalError("Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.");
						webFormContent = "<body><div style=\"color:red; border: red 1px solid\">Object " + webPanel.QualifiedNameString + " not found in Design System Configuration export file.</div></body>";
					}
					else
					{
						ImportExport.ImportInObject(subWWSampleXml.OuterXml, subWWSampleWebPanel);
						subWWElement.PreviewLayoutObject = new LayoutObject(subWWSampleWebPanel);
						subWWElement.Attributes = new AttributesElement();
						Variables.Copy(subWWSampleWebPanel.Variables, webPanel.Variables);

						AddGridElements(webPanel, s_esInstance, subWWElement);

						// Renumbers every webPanel variable from 100 after all copies and
						// additions, so three variables end up with Ids 100, 101 and 102.
						int variableId = 100;
						foreach (Variable variable in webPanel.Variables.Variables)
						{
							variable.Id = variableId++;
						}

						SubWorkWithObject subWorkWithObject = new SubWorkWithObject((KBModel)model, subWWElement);
						SubWorkWithPreviewHelper subWorkWithPreviewHelper = new SubWorkWithPreviewHelper(webPanel);
						webFormContent = subWorkWithPreviewHelper.ApplyWebFormTransformations(subWorkWithObject, s_esInstance);
					}
					break;

				case LayoutType_Enum.Form:
					// general
					GeneralElement generalElement = AddGeneralHeader(components);
					generalElement.Modes.Update = true;
					generalElement.Modes.Delete = true;
					s_esInstance.AddStandardActions(generalElement, true);

					generalElement.ContentInDisplayMode = "Attributes";
					generalElement.ContentInEditModes = "Attributes";

					generalElement.Attributes = new AttributesInFormSectionElement();

					foreach (var attribute in attributes)
					{
						VariableInFormSectionElement attrElement =
							generalElement.Attributes.AddVariableInFormSection(attribute.Name);
						attrElement.Description = attribute.Description;
						attrElement.BasedOn = attribute.BasedOn;
						attrElement.NoSkip = attribute.NoSkip;
						attrElement.ThemeClass = attribute.ThemeClass;

						// attributes
						Variables.GetOrCreate(attribute.Name, webPanel.Variables).DomainBasedOn = attribute.BasedOn;
					}


					// The default sizes value is turned into a string and parsed back by
					// K2BESResponsiveSizesConverter into the K2BESResponsiveSizes type the section
					// expects.
					string defaultResponsiveSizesValue = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(generalElement.Attributes.Items, (KBModel)model).ToString();
					generalElement.Attributes.ResponsiveSizes = (K2BESResponsiveSizes)new K2BESResponsiveSizesConverter().ConvertFrom(defaultResponsiveSizesValue);

					GeneralObject generalObject = new GeneralObject((KBModel)model, generalElement);
					GeneralPreviewHelper generalPreviewHelper = new GeneralPreviewHelper(webPanel);
					webFormContent = generalPreviewHelper.ApplyWebFormTransformations(generalObject, s_esInstance);
					break;

				case LayoutType_Enum.Gx_BC:
					(string, WebPanel) subWWComponent = default;
					// The sub work-with header is added only when HasComponentByCode reports a
					// SubWW component, and the same flag goes to EntityManagerPreviewHelper.
					bool existsSubWW = HasComponentByCode(sampleComponents, "SubWW", ref subWWComponent);
					if (existsSubWW)
					{
						AddSubWorkWithHeader(entityManagerElement, model);
					}

					AddGeneralHeader(components);

					EntityManagerObject entityManagerObject = new EntityManagerObject((KBModel)model, entityManagerElement);
					EntityManagerPreviewHelper entityManagerPreviewHelper = new EntityManagerPreviewHelper(webPanel, existsSubWW);
					webFormContent = entityManagerPreviewHelper.ApplyWebFormTransformations(entityManagerObject, s_esInstance);
					break;

				default:
					throw new Exception($"Unexpected component layout object type '{layoutType}'.");
			}

			webPanel.WebForm.EditableContent = webFormContent;
			return webFormContent;
		}

		/// <summary>
		/// Adds a general component named Preview with code General; callers set its modes and
		/// attributes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static GeneralElement AddGeneralHeader(object componentsElement)
		{
			GeneralElement generalElement = ((ComponentsElement)componentsElement).AddGeneral("Preview");
			generalElement.Code = "General";
			generalElement.Description = "Form";
			return generalElement;
		}

		/// <summary>
		/// Adds a sub work-with component whose code SubWW matches the code the Gx_BC branch checks
		/// for. It is bound to a dummy related transaction that is not saved here, and it takes its
		/// page count from the instance's work-with grid settings.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static SubWorkWithElement AddSubWorkWithHeader(object entityManagerElement, object model)
		{
			SubWorkWithElement subWWElement =
				((EntityManagerElement)entityManagerElement).Components.AddSubWorkWith();
			subWWElement.Description = "Grid";
			subWWElement.NoResultsLabel = "There are no objects to show.";
			subWWElement.PageCount = subWWElement.Instance.Settings.Grid.WorkWithGrid.DisplayPageCount;
			subWWElement.RelatedTransaction = new Transaction((KBModel)model);
			subWWElement.RelatedTransaction.Name = "DummyRelatedTransaction";
			subWWElement.Code = "SubWW";
			return subWWElement;
		}

		/// <summary>
		/// Fills a grid element with sample actions, five columns, a selection checkbox, paging and
		/// two filters, and adds a webPanel variable for each. gridElement must implement
		/// IGridElement, IK2BESComponent and IGarroTixInstanceElement, and esInstance must be a
		/// GarroTixInstance, or the casts throw.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AddGridElements(object webPanel, object esInstance, object gridElement)
		{
			VariablesPart variables = ((WebPanel)webPanel).Variables;
			IGridElement grid = (IGridElement)gridElement;

			// actions
			((IK2BESComponent)gridElement).Actions = new ActionsElement();
			// There is one action per entry in the static availableActions set, so earlier
			// AddAction and RemoveAction calls change the preview. Insert gets a CHARACTER
			// variable and every other action a BITMAP one.
			foreach (string action in availableActions)
			{
				ActionElement actionElement = (ActionElement)((IK2BESComponent)gridElement).Actions.AddAction(action);
				((GarroTixInstance)esInstance).CopyPropertiesFromSettings(actionElement, grid);

				Variable actionVariable = Variables.GetOrCreate(action, variables);
				if (action == "Insert")
				{
					actionVariable.Type = eDBType.CHARACTER;
				}
				else
				{
					actionVariable.Type = eDBType.BITMAP;
				}
			}

			// grid columns
			List<(string Name, string Description, Domain BasedOn)> columns = new List<(string, string, Domain)>()
			{
				("FirstColumn", "Id", GetTmpDomain(DomainTypes.Numeric)),
				("SecondColumn", "Last Name", GetTmpDomain(DomainTypes.Varchar)),
				("ThirdColumn", "BirthDate", GetTmpDomain(DomainTypes.Date)),
				("CustomerIsLocal", "Is Local", GetTmpDomain(DomainTypes.Boolean)),
				("CustomerAddedDate", "Added", GetTmpDomain(DomainTypes.DateTime))
			};

			foreach (var column in columns)
			{
				VariableElement columnElement = grid.Attributes.AddVariable(column.Name);
				columnElement.Description = column.Description;
				columnElement.UseInWorkWith = true;
				columnElement.BasedOn = column.BasedOn;
				columnElement.AllowRuntimeColumnSelection = true;

				Variables.GetOrCreate(column.Name, variables).DomainBasedOn = column.BasedOn;
				// Besides its value variable, each column gets a Boolean visibility variable named
				// by CommonVariable.GetIsVisibleVariableNameForVariable.
				Variables.GetOrCreate(CommonVariable.GetIsVisibleVariableNameForVariable(column.Name), variables).Type = eDBType.Boolean;
			}

			// selection variable
			Variable gridSelectedVariable = Variables.GetOrCreate("Selected", variables);
			gridSelectedVariable.Type = eDBType.Boolean;
			gridSelectedVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.Check_Box);

			// paging
			SettingsGridElement gridSettings = ((IGarroTixInstanceElement)gridElement).Instance.Settings.Grid;
			grid.Attributes.AllowRuntimeColumnSelection = gridSettings.AllowRuntimeColumnSelection;
			grid.Attributes.PageOptions = gridSettings.PageDefaultOptions;
			grid.Attributes.Page = gridSettings.WorkWithGrid.Page;

			// The rows-per-page variable exists only when the settings define page options, and
			// its control values are derived from those options.
			if (!string.IsNullOrWhiteSpace(gridSettings.PageDefaultOptions))
			{
				Variable gridPageVariable = Variables.GetOrCreate("GridSettingsRowsPerPageVariable", variables);
				gridPageVariable.Type = eDBType.NUMERIC;
				gridPageVariable.SetPropertyValue("ControlType", ATT.ControlType_Enum.Edit);
				gridPageVariable.SetPropertyValue("ControlValues", CommonGridGenerationHelper.GetRowsPerPageVariableValues(gridSettings.PageDefaultOptions));
			}

			// filters
			grid.Filter = new FilterElement();
			grid.Filter.IncludeGenericFilter = K2BGeneralSettings.IncludeGenericFilter;

			FilterAttributeElement f = grid.Filter.AddFilterAttribute("Name");
			f.BasedOn = GetTmpDomain(DomainTypes.Character);
			f.Description = Strings.SplitCamelCase(f.Name);
			f.FilterType = "Standard";
			f.Condition = "&FirstColumn like '%';";
			f.NoSkip = false;
			Variables.GetOrCreate(f.Name, variables).DomainBasedOn = f.BasedOn as Domain;

			// range
			f = grid.Filter.AddFilterAttribute("Age");
			f.BasedOn = GetTmpDomain(DomainTypes.Numeric);
			f.Description = Strings.SplitCamelCase(f.Name);
			f.FilterType = "NumericRange";
			f.NoSkip = true;
			// A numeric range filter uses two variables, the from and to names built by
			// Conditions, both typed by the numeric domain, instead of one named after the filter.
			Variables.GetOrCreate(Conditions.GetFromVariable(f.Name), variables).DomainBasedOn = f.BasedOn as Domain;
			Variables.GetOrCreate(Conditions.GetToVariable(f.Name), variables).DomainBasedOn = f.BasedOn as Domain;
		}

		/// <summary>
		/// Appends the enum member name, so DomainTypes.Date gives K2BT_tmpDate; GetTmpDomain and
		/// DropTmpDomains both rely on this name.
		/// </summary>
		private static string TmpDomainName(DomainTypes type)
		{
			return "K2BT_tmp" + type;
		}

		/// <summary>
		/// Looks the domain up by name in Context.Model first, so repeated calls share one saved
		/// domain. If it is missing, the domain is created with the type and sizes below and saved,
		/// so later lookups find it. Every DomainTypes member has a case, so the null default is
		/// reached only for values outside the enum.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Domain GetTmpDomain(DomainTypes type)
		{
			Domain d = Domain.Get(Context.Model, new QualifiedName(TmpDomainName(type)));
			if (d != null)
			{
				return d;
			}

			d = new Domain(Context.Model);
			d.Name = TmpDomainName(type);

			switch (type)
			{
				case DomainTypes.Numeric:
					d.Type = eDBType.NUMERIC;
					d.Length = 10;
					break;
				case DomainTypes.Character:
					d.Type = eDBType.CHARACTER;
					d.Length = 20;
					break;
				case DomainTypes.Varchar:
					d.Type = eDBType.VARCHAR;
					d.Length = 20;
					break;
				case DomainTypes.LongVarchar:
					d.Type = eDBType.LONGVARCHAR;
					d.Length = 239;
					break;
				case DomainTypes.DateTime:
					d.Type = eDBType.DATETIME;
					d.Length = 10;
					d.Decimals = 2;
					break;
				case DomainTypes.Boolean:
					d.Type = eDBType.Boolean;
					break;
				case DomainTypes.Date:
					d.Type = eDBType.DATE;
					d.Length = 10;
					break;
				default:
					return null;
			}
			
			d.Save();

			return d;
		}

		/// <summary>
		/// Deletes the temporary domain for every DomainTypes member by name, not only the ones
		/// this instance created.
		/// </summary>
		public void DropTmpDomains()
		{
			foreach (DomainTypes type in Enum.GetValues(typeof(DomainTypes)))
			{
				KBObjectUtils.Delete(Context.Model, typeof(Domain).GUID, TmpDomainName(type));
			}
		}

		/// <summary>
		/// Each member name becomes part of a domain name through TmpDomainName, so renaming a
		/// member changes which domain is looked up and dropped.
		/// </summary>
		private enum DomainTypes
		{
			Numeric,
			Character,
			Varchar,
			LongVarchar,
			DateTime,
			Date,
			Boolean,
		}

		/// <summary>
		/// The set is static, so an added action appears on grids built afterwards by any instance;
		/// a duplicate name is ignored.
		/// </summary>
		public void AddAction(string actionName)
		{
			if (!availableActions.Contains(actionName))
			{
				availableActions.Add(actionName);
			}
		}
		/// <summary>
		/// Removal also affects every instance's later previews; a name that is not present is
		/// ignored.
		/// </summary>
		public void RemoveAction(string actionName)
		{
			if (availableActions.Contains(actionName))
			{
				availableActions.Remove(actionName);
			}
		}

		/// <summary>
		/// Starts with Insert, Update and Delete; of these, only Insert gets a CHARACTER variable
		/// in AddGridElements.
		/// </summary>
		private static HashSet<string> availableActions = new HashSet<string> { "Insert", "Update", "Delete" };
	}
}

/*
 * Connects the web panel designer to the object designer host. It reports the generator's
 * identity, its node types and a version adapter, and supplies hooks that run around import,
 * generation and save. Before import, global events are refreshed and the model's default design
 * style drives language, theme and module updates. Before generation, modules are checked and
 * business analysis queries and calendar parameters are refreshed. After generation, the chosen
 * theme and master page are written onto the object; after save, wizard step panels are brought in
 * line with this panel and modules are checked again. It also emits activity-list source code for
 * security procedures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.Language;
using Jalnora.SELDAZO.Common.LanguageHandling;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using ModulesManager = Jalnora.SELDAZO.Common.ModulesManager;
using GlobalEventsHelper = Artech.Architecture.Common.Objects.GlobalEventsHelper;
using Jalnora.SELDAZO.Common.ThemesManagment;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers.Calendar;
using System.Linq;


using Artech.Common.Diagnostics;





using System.ComponentModel;
using System.Globalization;






using Artech.Genexus.Common.Parts.SDT;


using static LanviRa.Utils.Services.CommonServices;
using Artech.Common.Location;
using PropertiesDefinition = LanviRa.Utils.PropertiesDefinition;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class WebPanelDesignerEntryPoint : BaseGeneratorEntryPoint
	{
		/// <summary>
		/// Name of a boolean object property that ValidatePart reads and then clears, so the
		/// control renaming it triggers runs once per setting of the flag.
		/// </summary>
		public const string UpdateWebFormControlNamesOnImport = "UpdateWebFormControlNamesOnImport";

		public override IMetadataTypesInfo GetMetadataTypes()
		{
			return new WebPanelDesignerMetadataInfo();
		}

		public override string Icon
		{
			get { return "WebPanel"; }
		}

		/// <summary>
		/// Holds the same GUID that the Id property returns.
		/// </summary>
		public static readonly Guid _Id = Constants.WebPanelDesignerGeneratorGUID;
		/// <summary>
		/// Returned by GetInstanceVersion as the version of the data this generator writes.
		/// </summary>
		private static readonly Version CurrentVersion = new Version(14, 5);

		#region IObjectGeneratorEntryPoint Members

		public override Guid Id
		{
			get { return Constants.WebPanelDesignerGeneratorGUID; }
		}

		public override Guid GetGeneratedObjectGuid()
		{
			return ObjClass.WebPanel;
		}

		public override Guid LayoutObjectsClass
		{
			get { return ObjClass.WebPanel; }
		}

		public override ObjectDesignerGeneratorType GeneratorType
		{
			get { return ObjectDesignerGeneratorType.ObjectGenerator; }
		}

		public override string GeneratorLogo
		{
			get
			{
				return "WebPanelDesignerLogo";
			}
		}

		public override string GeneratorRulesSlotName
		{
			get
			{
				return "PELRETEC";
			}
		}

		public override string GeneratorDescription
		{
			get
			{
				return "Web Panel Designer";
			}
		}

		public override string GeneratorName
		{
			get
			{
				return "WebPanelDesigner";
			}
		}

		public override void BeforeImportGeneratorResources(FormDesignerPart part)
		{
			// The value is discarded, so only the getter's own work runs, and it runs before
			// global events and resources are updated.
			_ = part.RootElement;
			Jalnora.SELDAZO.Common.Helpers.GlobalEventsHelper.Instance.UpdateGlobalEvents(part.Model);
			BeforeImportResources(part.Model);
		}

		/// <summary>
		/// Static so it can be called with just a model; it looks up the model's default design
		/// style type and name and passes both on to CheckAndUpdateResources.
		/// </summary>
		public static void BeforeImportResources(KBModel model)
		{
					

			StyleTypes styleType;
			string styleName;
			DSCService.GetDefaultDesignStyle(model, out styleType, out styleName);

			CheckAndUpdateResources(model, styleType, styleName);
		}

		/// <summary>
		/// Runs in a fixed order: language versions, then themes, then modules. The module calls
		/// come last because a theme update can change the design system family they read.
		/// </summary>
		public static void CheckAndUpdateResources(KBModel model, StyleTypes styleType, string styleName)
		{
					

			LanguageImportHelper.Instance.CheckActiveLanguagesVersions(model);

			string newTheme = ThemeImportHelper.UpdateThemes(model, styleType, styleName);
			// A null result means no new theme was chosen, so the design system family in general
			// settings is left as it is.
			if (newTheme != null)
			{
				ThemeImportHelper.SetDesignSystemFamilyToGeneralSettings(model, newTheme);
			}

			// Settings are read again here, not cached earlier, so both module calls see any
			// family written just above.
			ModulesManager.CheckForModuleAutomaticUpdates(model, SELDAZOGeneralSettings.Get(model).DesignSystemFamily);
			ModulesManager.UpgradeModuleMinorVersions(model, SELDAZOGeneralSettings.Get(model).DesignSystemFamily);
		}

		/// <summary>
		/// Checks modules against the current design system family, then refreshes dependent data
		/// in every business analysis view and calendar node of the root before generation.
		/// </summary>
		public override void BeforeGenerateObject(FormDesignerPart formDesignerPart)
		{
			LanviRa.Utils.PropertiesDefinition.DesignSystemFamily dsFamily = SELDAZOGeneralSettings.Get(formDesignerPart.Model).DesignSystemFamily;
			ModulesManager.CheckForModuleAutomaticUpdates(formDesignerPart.Model, dsFamily);

			// Along with business Analysisviews there can be queries inserted that need to be updated.
			foreach (BusinessAnalysisViewNode node in formDesignerPart.RootElement.GetNodesByType<BusinessAnalysisViewNode>())
			{
				node.BusinessAnalysisViewGenerator.BusinessAnalysisView.UpdateQueries(formDesignerPart.Model);
			}

			foreach (CalendarNode calendar in formDesignerPart.RootElement.GetNodesByType<CalendarNode>())
			{
				CalendarHelper.CheckAndUpdateDataProviderParameters(calendar, formDesignerPart.Model);
			}
		}

		/// <summary>
		/// Copies the designer settings onto the generated object: the theme when SetObjectTheme is
		/// on, and the master page unless the root web form opts out.
		/// </summary>
		public override void AfterGenerateObject(FormDesignerPart formDesignerPart)
		{			
			WebPanelDesignerSettings properties = formDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			if (properties.SetObjectTheme)
			{
				// A root that selects the WebFactory generator takes the responsive theme; any
				// other root, including one that is not an ISelectWebFormGenerator, takes the
				// plain theme.
				EntityKey themeEntityKey = formDesignerPart.RootElement is ISelectWebFormGenerator && (formDesignerPart.RootElement as ISelectWebFormGenerator).WebFormGenerator == WebFormGenerators_Enum.WebFactory ?
					properties.ResponsiveTheme?.EntityKey :
					properties.Theme?.EntityKey;

				// With no theme reference chosen, the object's existing Theme property is not
				// touched.
				if (themeEntityKey != null)
				{
					formDesignerPart.KBObject.SetPropertyValue("Theme", new ThemeWebReference(themeEntityKey));
				}
			}

			// When the root is not a WebFormNode the expression falls back to true, so the master
			// page is still applied.
			if ((formDesignerPart.RootElement as WebFormNode)?.SetMasterPage ?? true)
			{
				// An empty setting is written explicitly as no master page instead of leaving the
				// old value in place.
				if (properties.MasterPage == null)
				{
					PropertiesDefinition.MasterPageObjectProperty.Instance.SetValue(formDesignerPart.KBObject, WebPanelReference.None);
				}
				else
				{
					KBObject masterPage = properties.MasterPage.GetKBObject(formDesignerPart.Model);
					// The referenced object must be a web panel whose WEB_COMP property is exactly
					// "Master"; anything else stops generation with a designer exception naming
					// it.
					if ((masterPage is WebPanel) && (masterPage.GetPropertyValue<string>("WEB_COMP") == "Master"))
						PropertiesDefinition.MasterPageObjectProperty.Instance.SetValue(formDesignerPart.KBObject, new WebPanelReference(masterPage as Artech.Genexus.Common.Objects.WebPanel));
					else
						throw new WebPanelDesignerException(string.Format(Messages.PELRETECObjectIsNotMasterPage, masterPage.Name));
				}
			}
		}

		public override void AfterSaveObject(FormDesignerPart formDesignerPart)
		{
			// Wizard references are fixed first; the module warning is then written to the common
			// output.
			UpdateAndCheckWizardReferences(formDesignerPart);

			ModulesManager.WarnInfModueIsNotUpToDate(formDesignerPart.Model,
				SELDAZOGeneralSettings.Get(formDesignerPart.Model).DesignSystemFamily, CommonServices.Output);
		}

		/// <summary>
		/// For each step panel linked to this wizard main panel, makes the step point back to this
		/// panel and marks it as a web component. A step that changes is saved. A step without a
		/// designer part or generator manager is treated as hand-built and checked for warnings
		/// instead.
		/// </summary>
		public void UpdateAndCheckWizardReferences(FormDesignerPart formDesignerPart)
		{
			WizardMainNode wizardMain = (formDesignerPart.RootElement as WebFormNode).GetWizardMainNode();
			if (wizardMain != null)
			{
				foreach (WebPanel relatedPanel in wizardMain.GetWizardRelatedPanels())
				{
					// Tracks whether any change was made, so each step is saved at most once and
					// only when needed.
					bool shouldUpdatePanel = false;
					// A null entry yields a null part, which takes the warning branch; the warning
					// method and the WEB_COMP check both skip null panels.
					FormDesignerPart panelPart = relatedPanel?.Parts.Get<FormDesignerPart>();

					if (panelPart != null && panelPart.GeneratorManager != null)
					{
						if (panelPart.RootElement is WebFormNode)
						{
							WebFormNode relatedWebForm = panelPart.RootElement as WebFormNode;

							//Step has wrong WizardMainPanel as its related wizard.
							if (relatedWebForm.WizardMainPanel == null || (relatedWebForm.WizardMainPanel.GetKBObject(formDesignerPart.Model).QualifiedName).ToString() != formDesignerPart.KBObject.QualifiedName.ToString())
							{
								// Reached when the step has no main panel, or when its main
								// panel's qualified name, compared as a string, differs from this
								// object's.
								relatedWebForm.WizardMainPanel = new KBObjectReference(formDesignerPart.KBObject);
								// Marks the part changed so the new reference is written when the
								// panel is saved below.
								panelPart.Dirty = true;
								shouldUpdatePanel = true;
							}
						}
					}
					else
					{
						ShowWarningStepManuallyMantained(relatedPanel);
					}

					//Step is not defined as web component (WEB_COMP = Yes)
					if (relatedPanel != null && relatedPanel.GetPropertyValue<string>("WEB_COMP") != "Yes")
					{
						// Any value other than "Yes", including a missing one, is overwritten.
						relatedPanel.SetPropertyValue("WEB_COMP", "Yes");
						shouldUpdatePanel = true;
					}

					if (shouldUpdatePanel)
					{
						KBObjectUtils.Save(relatedPanel);
					}
				}
				
			}
		}

		/// <summary>
		/// Runs three checks on a hand-built step and collects their messages. Only when at least
		/// one fails does it open a General output section named after the panel's full name, list
		/// each warning and end with an info line pointing to more information.
		/// </summary>
		private void ShowWarningStepManuallyMantained(WebPanel panel)
		{
			if (panel != null)
			{
				List<string> warningMessages = new List<string>();

				ManualStepValidateRule(panel, warningMessages);
				ManualStepGlobalEventDefined(panel, warningMessages);
				ManualStepGlobalEventCalled(panel, warningMessages);

				// No section is opened when all checks pass, so clean steps leave the output
				// untouched.
				if (warningMessages.Count() > 0)
				{
					CommonServices.Output.SelectOutput("General");
					string sessionGUID = string.Format(Messages.WizardSteps_ManuallyDefinedSectionFormat, panel.GetFullName());
					CommonServices.Output.StartSection(sessionGUID);
					CommonServices.Output.Show();
					foreach (string warningMessage in warningMessages)
					{
						CommonServices.Output.AddWarningLine(warningMessage);
					}
					CommonServices.Output.Add(new OutputError("", MessageLevel.Info, new IPosition[] { new UrlPosition("http://wiki.tools.example/tools/servlet/wiki?21516", Messages.MoreInformation) }));
					// Closes the section opened above, using the same name as its key.
					CommonServices.Output.EndSection(sessionGUID, true);
				}
			}
		}
		
		/// <summary>
		/// Looks for an event whose name is the model's global events qualified name followed by
		/// ".SELDAZO_WizardConfirm", and warns if the step does not define it.
		/// </summary>
		private void ManualStepGlobalEventCalled(WebPanel panel, List<string> warningMessages)
		{
			if (!CodeFragment.HasEvent(panel.Events.Source, string.Format("{0}.SELDAZO_WizardConfirm", GlobalEventsHelper.GetGlobalEventsQualifiedName(panel.Model))))
			{
				warningMessages.Add(Messages.WizardStep_NoWizardConfirmEvent);
			}
		}

		private void ManualStepGlobalEventDefined(WebPanel panel, List<string> warningMessages)
		{
			// A substring search over the event source with commented lines removed. Any remaining
			// mention of the name counts, not only a call statement.
			if (!CodeFragment.RemoveCommentedLines(panel.Events.Source).ToLower(CultureInfo.InvariantCulture).Contains(string.Format("{0}.{1}",GlobalEventsHelper.GetGlobalEventsQualifiedName(panel.Model),"SELDAZO_WizardNext")))
			{
				warningMessages.Add(Messages.WizardStep_NotCallingWizardNext);
			}
		}

		/// <summary>
		/// Only the first failing rule adds a message. The step needs exactly one parm signature
		/// with exactly one parameter whose object exists and is of UDT type. For example, two
		/// signatures give the no-parm-rule message, and one signature with zero parameters gives
		/// the no-parameters message.
		/// </summary>
		private void ManualStepValidateRule(WebPanel panel, List<string> warningMessages)
		{
			if (panel.Rules.Signatures.Count() != 1)
			{
				warningMessages.Add(Messages.WizardStep_NoParmRule + " " + Messages.WizardStep_ParmRule_Suggestion);
			}
			else if (panel.Rules.Signatures[0].ParametersCount > 1)
			{
				warningMessages.Add(Messages.WizardStep_ParmRule_TooManyParameters + " " + Messages.WizardStep_ParmRule_Suggestion);
			}
			else if (panel.Rules.Signatures[0].ParametersCount < 1)
			{
				warningMessages.Add(Messages.WizardStep_ParmRule_NoParameters + " " + Messages.WizardStep_ParmRule_Suggestion);
			}
			else if (panel.Rules.Signatures[0].Parameters.First().Object == null || panel.Rules.Signatures[0].Parameters.First().Object.Type != eDBType.UDT)
			{
				warningMessages.Add(Messages.WizardStep_ParmRule_WrongDataType + " " + Messages.WizardStep_ParmRule_Suggestion);
			}
		}

		/// <summary>
		/// If the rename flag is set, renames the web form's controls and clears the flag silently.
		/// This method never rejects the part and always returns true.
		/// </summary>
		public override bool ValidatePart(FormDesignerPart formDesignerPart)
		{
			if (formDesignerPart.KBObject.GetPropertyValue<bool>(UpdateWebFormControlNamesOnImport))
			{
				WebPanelDesignerVersionAdapter.UpdateControlNamesInWebFormPart(formDesignerPart);
				formDesignerPart.KBObject.SilentSetPropertyValue(UpdateWebFormControlNamesOnImport, false);
			}
			return true;
		}

		public override IFormDesignerVersionAdapter GetDataVersionAdapter()
		{
			return new WebPanelDesignerVersionAdapter();
		}

		/// <summary>
		/// Builds activity-list source for this panel: one block for the root when Security is on,
		/// then one for each action with a non-empty ActivityName, TransactionName or EntityName.
		/// Each block is followed by a blank line. A root that is not a WebFormNode yields an empty
		/// string.
		/// </summary>
		public override string GenerateSecurityProcPart(FormDesignerPart part)
		{
			// Refuses to build code for a part managed by a different generator.
			if (this.Id != part.GeneratorManager.Id)
			{
				throw new WebPanelDesignerException(Messages.PELRETECGeneratorManagerIdDoesNotMatch);
			}
			StringBuilder sb = new StringBuilder();

			//If the RootNode have Security = true we need to ADD Standard Activity
			if (part.RootElement is WebFormNode)
			{
				WebFormNode rootNode = part.RootElement as WebFormNode;
				if (rootNode.Security)
				{
					// The root passes the object name as program name and an empty caption;
					// actions below pass an empty program name and their internal name as caption.
					sb.AppendLine(AddActivityItem(rootNode.EntityName, rootNode.TransactionName,
						rootNode.StandardActivityType, rootNode.ActivityName, part.KBObject.Name, string.Empty, part.Model.GetDesignModel()));
					sb.AppendLine();
				}

				//For all actions with ActivityName or TransactionName or EntityName not empty we need to Add UserActivity
				foreach (ActionNode action in (rootNode as BaseDesignerNode).SelectElements<ActionNode>("//Action[@ActivityName != \"\" or @TransactionName!=\"\" or @EntityName!=\"\" ]"))
				{
					sb.AppendLine(AddActivityItem(action.EntityName, action.TransactionName,
						action.StandardActivityType, action.ActivityName, "", action.InternalName, part.Model.GetDesignModel()));
					sb.AppendLine();
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Returns source lines that create an activity item, set its fields from the arguments and
		/// add it to the activity list. Entity, transaction, user activity and program names are
		/// written inside the generated code's quotes.
		/// </summary>
		protected string AddActivityItem(string entityName, string transactionName, StandardActivityType standardActivityType, string userActivityType, string pgmName, string caption, KBModel model)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("&ActivityItem = new SELDAZOActivityList.SELDAZOActivityListItem()");
			sb.AppendLine(string.Format("&ActivityItem.Activity.EntityName = !\"{0}\"", entityName));
			sb.AppendLine(string.Format("&ActivityItem.Activity.TransactionName = !\"{0}\"", transactionName));
			sb.AppendLine(string.Format("&ActivityItem.Activity.StandardActivityType = SELDAZOStandardActivityType.{0}", standardActivityType));
			sb.AppendLine(string.Format("&ActivityItem.Activity.UserActivityType = !\"{0}\"", userActivityType));
			sb.AppendLine(string.Format("&ActivityItem.Activity.PgmName = !\"{0}\"", pgmName));

			//For NOT Custom Activity Type
			if (standardActivityType != StandardActivityType.Custom)
			{
				// For non-custom types the description comes from the named transaction. If no
				// transaction is found, no Description line is written at all.
				Transaction tran = Transaction.Get(model, new QualifiedName(transactionName));
				if (tran != null)
				{
					sb.AppendLine("&ActivityItem.Activity.Description = " + tran.Description.DelimitText());
				}
			}
			else
			{
				//For Custom Activities need to be used caption
				sb.AppendLine("&ActivityItem.Activity.Description = " + caption.DelimitText());
			}
			
			// Every item ends by being added to the list, whichever description branch ran.
			sb.AppendLine("&ActivityList.Add(&ActivityItem)");

			return sb.ToString();
		}

		/// <summary>
		/// Refreshes the object's dynamic layout sections, marks the designer part dirty so the
		/// change is kept, and saves the object.
		/// </summary>
		public override void UpdatePanelRelatedToLayout(KBObject o)
		{
			FormDesignerPart part = o.Parts.Get<FormDesignerPart>();

			UpdateDynamicLayoutSections(part);

			part.Dirty = true;

			o.Save();
		}
		
		public override void UpdateDynamicLayoutSections(FormDesignerPart formDesignerPart)
		{
						

			// OfType skips any selected LayoutContent element that is not a LayoutContentNode;
			// each match recomputes its content through OnDynamicLayoutChanged.
			foreach (LayoutContentNode content in formDesignerPart.SelectElements("//LayoutContent").OfType<LayoutContentNode>())
			{
				content.OnDynamicLayoutChanged();
			}
		}

		public override void SetDefaultWebGenerationProperties(KBModel model,string dsFamily, KBObjectReference themeRef, KBObjectReference masterPageReference, bool isResponsive)
		{
			ThemeConfigurationHelper.SetDefaultProperties(model,dsFamily, themeRef, masterPageReference,isResponsive);
		}

		/// <summary>
		/// Returns true only for an exact, case-sensitive match of the object's qualified name
		/// against this fixed list, which holds both dotted and undotted forms of names.
		/// </summary>
		public override bool IgnoreForLicenseCount(KBObject kbo)
		{
						
			var kboName=kbo.QualifiedName.ToString();
			return
				kboName == "K2BFSG.ApplicationMenuWC" ||
				kboName == "K2BFSG.ChangePassword" ||
				kboName == "K2BFSG.EmailSent" ||
				kboName == "K2BFSG.EntryApplication" ||
				kboName == "K2BFSG.EntryApplicationPermission" ||
				kboName == "K2BFSG.EntryAuthenticationType" ||
				kboName == "K2BFSG.EntryConnection" ||
				kboName == "K2BFSG.EntryMenu" ||
				kboName == "K2BFSG.EntryMenuOption" ||
				kboName == "K2BFSG.EntryRole" ||
				kboName == "K2BFSG.EntrySecurityPolicy" ||
				kboName == "K2BFSG.EntryUser" ||
				kboName == "K2BFSG.ForceChangePassword" ||
				kboName == "K2BFSG.RecoverPasswordStep1" ||
				kboName == "K2BFSG.RecoverPasswordStep2" ||
				kboName == "K2BFSG.RegisterUser" ||
				kboName == "K2BFSG.RepositoryConfiguration" ||
				kboName == "K2BFSG.RoleAddPermission" ||
				kboName == "K2BFSG.RoleSelectChildren" ||
				kboName == "K2BFSG.RoleSelectPermission" ||
				kboName == "K2BFSG.SetPassword" ||
				kboName == "K2BFSG.SSOLogin" ||
				kboName == "K2BFSG.TestAuthenticationType" ||
				kboName == "K2BFSG.UserAddRole" ||
				kboName == "K2BFSG.WCAuthenticationTypeEntryGeneral" ||
				kboName == "K2BFSG.WCAuthenticationTypeEntryOauth20" ||
				kboName == "K2BFSG.WCAuthenticationTypeEntrySaml20" ||
				kboName == "K2BFSG.WWApplication" ||
				kboName == "K2BFSG.WWApplicationPermission" ||
				kboName == "K2BFSG.WWAuthType" ||
				kboName == "K2BFSG.WWConnections" ||
				kboName == "K2BFSG.WWMenu" ||
				kboName == "K2BFSG.WWMenuOptions" ||
				kboName == "K2BFSG.WWRole" ||
				kboName == "K2BFSG.WWSecurityPolicy" ||
				kboName == "K2BFSG.WWUser" ||
				kboName == "K2BFSG.WWUserRole" ||
				kboName == "K2BFSGAppPermission" ||
				kboName == "K2BFSGChangePassword" ||
				kboName == "K2BFSGEmailSent" ||
				kboName == "K2BFSGEntryApplication" ||
				kboName == "K2BFSGEntryAuthenticationType" ||
				kboName == "K2BFSGEntryConnection" ||
				kboName == "K2BFSGEntryRole" ||
				kboName == "K2BFSGEntrySecurityPolicy" ||
				kboName == "K2BFSGEntryUser" ||
				kboName == "K2BFSGLogin" ||
				kboName == "K2BFSGRecoverPasswordStep1" ||
				kboName == "K2BFSGRecoverPasswordStep2" ||
				kboName == "K2BFSGRepositoryConfiguration" ||
				kboName == "K2BFSGRoleAddPermission" ||
				kboName == "K2BFSGRoleSelectChildren" ||
				kboName == "K2BFSGRoleSelectPermission" ||
				kboName == "K2BFSGSetPassword" ||
				kboName == "K2BFSGWWApplication" ||
				kboName == "K2BFSGWWApplicationPermission" ||
				kboName == "K2BFSGWWAuthType" ||
				kboName == "K2BFSGWWConnections" ||
				kboName == "K2BFSGWWRole" ||
				kboName == "K2BFSGWWSecurityPolicy" ||
				kboName == "K2BFSGWWUser" ||
				kboName == "K2BFSGWWUserRole";
		}

		public override Version GetInstanceVersion()
		{
			return CurrentVersion;
		}

		#endregion
	}

	/// <summary>
	/// Tells the host which node types to build: WebFormNode as the root of the design tree and
	/// WebPanelDesignerSettings for settings.
	/// </summary>
	public class WebPanelDesignerMetadataInfo : IMetadataTypesInfo
	{

		#region IMetadataTypesInfo Members

		public Type GetRootNode()
		{
			return typeof(WebFormNode);
		}

		public Type GetSettingsNode()
		{
			return typeof(WebPanelDesignerSettings);
		}

		#endregion
	}
}

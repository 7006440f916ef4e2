/*
 * Connects the package to the IDE. Initialize registers a command target, hooks the pre-save
 * event, installs WindowsIDEUIService as the IDE UI service, gives two reference types
 * autocomplete in property editors, and registers a pattern editor with its instance wizard.
 * Before an object is saved, the save hook compares its parts with their generated defaults and
 * lets the user cancel. After a knowledge base opens, and only if its install status is Active,
 * the package offers to delete themes reported as unused. The preferences tree gets one root node,
 * and the shared context is told before the knowledge base closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Artech.Architecture.BL.Framework.Packages;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.FrameworkDE;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.ThemesManagment;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using LanviRa.Resources.UI;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using LanviRa.Utils.Services;
using LanviRa.Utils.UI.Icons;
using Microsoft.Practices.CompositeUI.EventBroker;
using Jalnora.SELDAZO.ObjectDesigner.UI.Settings;
using Artech.Architecture.UI.Framework;
using Artech.Common.Properties;
using GarmeLin.GarroTix.Editor;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.Packages.Common.UI
{
	/// <summary>
	/// The static Guid field below reads this attribute back through Type.GUID, so the two values
	/// always match.
	/// </summary>
	[Guid("EAC2F8AA-8590-11E2-9EA1-176D6188709B")]
	public class LanviRaCommonUIPackage : AbstractPackageUI, IGxPackageBL
	{
		public static readonly Guid Guid = typeof(LanviRaCommonUIPackage).GUID;

		public override string Name
		{
			get { return "LanviRaCommonUI"; }
		}

        public override void Initialize(IGxServiceProvider services)
        {
            base.Initialize(services);
            AddCommandTarget(new CommandManager());
            UIServices.DocumentManager.BeforeSaveDocument += OnBeforeSaveDocument;

            //Service for getting IDE info on all registered modules
            LanviRa.Utils.Services.CommonServices.SetIDEUIService(new WindowsIDEUIService());
            
            // TypeDescriptor.AddAttributes works at type level, so every instance of
            // BasedOnReference and SELDAZOObjectReference shown in a property grid gets
            // suggestions from a custom autocomplete source.
            TypeDescriptor.AddAttributes(typeof(BasedOnReference), new CustomPropertyFeelAttribute { Suggest = true, AutoCompleteSource = AutoCompleteSource.CustomSource });
            TypeDescriptor.AddAttributes(typeof(SELDAZOObjectReference), new CustomPropertyFeelAttribute { Suggest = true, AutoCompleteSource = AutoCompleteSource.CustomSource });

            //Register the custom EntityServices Designer :  
            K2BESEditorHelper.RegisterPatternEditor(() => { return new EntityServices.InstanceGeneratorWizard.LanviRaEditor(); }
                                                    , (element) => { 
                                                                        // The first factory builds the editor and the second
                                                                        // builds a wizard form for the pattern element it
                                                                        // receives; each call of either lambda creates a new
                                                                        // instance.
                                                                        return new EntityServices.InstanceGeneratorWizard.InstanceGeneratorWizardForm(element);
                                                                    }
                                                   );
            
        }

        public override void PostInitialize()
        {
            base.PostInitialize();
            // This runs in PostInitialize, which comes after Initialize, and replaces the icon on
            // the shared "BasicLayoutWeb" descriptor for all objects of that type.
            KBObjectDescriptor.Get("BasicLayoutWeb").Icon = global::LanviRa.Resources.UI.Icons.BasicLayout;
        }

        private void OnBeforeSaveDocument(object sender, DocumentCancelEventArgs e)
        {
            KBObject o = e.Document.Object;

            // The type test short-circuits before the cast, so only objects whose parent is a
            // PatternInstance from a pattern accepted by IsGeneratedByPattern are checked; other
            // objects save with no prompt.
            if (o.Parent is PatternInstance && LanviRaPatternsConstants.PatternsGuids.IsGeneratedByPattern(((PatternInstance)o.Parent).PatternPart.Definition.Id))
            {
                List<string> nonDefaultParts = KBObjectPartDefaultsHelper.GetNonDefaultParts(o);
			
                // An empty list means every part still matches its default, so the save goes ahead
                // silently.
                if (nonDefaultParts.Any())
                {
                    // {0} is a line break and {1} is the comma-joined part names; for example,
                    // parts Form and Events give "Modified parts: Form, Events". Only a No answer
                    // cancels the save, and Yes leaves e.Cancel as it was.
                    if (MessageBox.Show(string.Format("This object was generated using LanviRa, but some parts were modified after being generated. These parts will no longer be generated by the pattern.{0}{0}Modified parts: {1}{0}{0}You can restore the pattern default version using the \"Apply Default\" option in the Edit Menu.{0}{0}Are you sure you want to save the object with modified parts?",Environment.NewLine, string.Join(", ", nonDefaultParts)),
                                        "Warning", MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// One node is made per package instance, so every enumeration of GetPreferencesNodes
        /// yields the same object, and its children are rebuilt by its own ReloadNodes.
        /// </summary>
        private readonly IModelTreeNode LanviRaNode = new LanviRaNode();

        public override IEnumerable<IModelTreeNode> GetPreferencesNodes()
        {
            yield return LanviRaNode;
        }

        /// <summary>
        /// Validate for removal of unused themes
        /// </summary>
        public override void OnAfterOpenKB(object sender, KBEventArgs e)
        {
            base.OnAfterOpenKB(sender, e);
            KBModel model = e.KB.DesignModel;

            // Any status other than Active returns before the theme scan, so knowledge bases
            // without an active install are not analysed.
            if (LanviRaInstallationStatusProperty.Instance.GetValue(model) != LanviRaStatus.Active)
                return;

            List<Theme> notUsedThemes = ThemeImportHelper.CheckNotUsedThemes(model);

            string message = string.Empty;
            string title = string.Empty;

            if (notUsedThemes.Count > 0)
            {
                // The wording depends on the count: two or more names go on their own lines
                // between blank lines, and exactly one name goes inline; the else-if test is
                // always true when reached.
                if (notUsedThemes.Count > 1)
                {
                    message = "It appears that the themes: " + Environment.NewLine + Environment.NewLine +
                                             RemoveThemesString(notUsedThemes) + Environment.NewLine + Environment.NewLine +
                                             "Are not used in your Knowledge Base. Do you want to remove them?";
                    title = "Remove unused themes?";
                }
                else if (notUsedThemes.Count == 1)
                {
                    message = "It appears that the theme " + RemoveThemesString(notUsedThemes) + " is not used in your Knowledge Base. Do you want to remove it?";
                    title = "Remove unused theme?";
                }
              
                // The performance sentence is added in both cases, after two line breaks.
                message = message + Environment.NewLine + Environment.NewLine + "Removing unused themes will improve LanviRa' performance.";

                // Removal happens only on Yes; the General output pane is shown and the removal is
                // wrapped in a named section that is ended with true.
                if (MessageBox.Show(message, title, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    Artech.Architecture.Common.Services.CommonServices.Output.Show("General");
                    Artech.Architecture.Common.Services.CommonServices.Output.StartSection(Messages.LanviRaRemoveUnusedThemesSection);

                    ThemeImportHelper.RemoveNotUsedThemes(notUsedThemes);

                    Artech.Architecture.Common.Services.CommonServices.Output.EndSection(Messages.LanviRaRemoveUnusedThemesSection, true);
                }
            }
        }

        /// <summary>
        /// Despite its name, this only formats names: themes A and B give "A" and "B" joined by a
        /// line break, and nothing is removed.
        /// </summary>
        private string RemoveThemesString(List<Theme> notUsedThemes)
        {
            return string.Join(Environment.NewLine, notUsedThemes.Select(t => t.Name));
        }

        /// <summary>
        /// The CompositeUI event broker calls this for the BeforeCloseKB topic, so the shared
        /// context can drop its knowledge base state before the close.
        /// </summary>
        [EventSubscription("event://KnowledgeBase/BeforeCloseKB")]
        public void BeforeCloseKB(object sender, EventArgs args)
        {
            LanviRa.Utils.Context.KBClosed();
        }
	}
}

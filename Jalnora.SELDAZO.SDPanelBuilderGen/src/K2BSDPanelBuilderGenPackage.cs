/*
 * Registers the SDPanelBuilderGen pattern package with the IDE. It exposes two GUIDs parsed from
 * fixed hex strings and lists two dialog include files from the common folder. It registers one
 * generator descriptor under the pattern generator's object type and one tool-window editor under
 * its editor GUID. It builds the template dependency sections again on each call. No part types
 * are reported for source control.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using Jalnora.SELDAZO.SDPanelBuilderGen.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Resources;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.SDPanelBuilderGen
{
    [Export(typeof(IPackage))]
    [WinFormsUI]
    class K2BSDPanelBuilderGenPackage : PackageWithDependency
    {
        /// <summary>
        /// Returned as 32 hex digits without hyphens, a format the Guid(string) constructor
        /// accepts; the matching Guid property parses it again on every read and yields a new value
        /// each time.
        /// </summary>
        public static string WebSDPanelGUIDString
        {
            get { return "BCC91B3DB75D41ABA3FF5F8FE2DA8AD1"; }
        }

        public static Guid WebSDPanelGUID
        {
            get { return new Guid(WebSDPanelGUIDString); }
        }

        public static string NetSDPanelGUIDString
        {
            get { return "784D507C49CE432CBEE63ED9248BB0FB"; }
        }

        public static Guid NetSDPanelGUID
        {
            get { return new Guid(NetSDPanelGUIDString); }
        }

        /// <summary>
        /// Include files for the mappings editor and the preferences dialog, each joined to the
        /// shared common folder with a backslash and handed to the base class through FormFiles.
        /// </summary>
        List<string> _forms = new List<string>()
        {
            SELDAZOObjectDesignerGlobals.COMMON_FOLDER + @"\" + "SDPanelBuilderGen_EditMappings.inc",
            SELDAZOObjectDesignerGlobals.COMMON_FOLDER + @"\" + "SDPanelBuilderGen_PreferencesDialog.inc",
        };

        protected override IEnumerable<string> FormFiles
        {
            get { return _forms; }
        }

        protected override void RegisterGenerators(IDictionary<string, IBaseGeneratorDescriptor> dictionary)
        {
            // IDictionary.Add throws if the key is already present, so this object type can be
            // registered only once per dictionary.
            dictionary.Add(K2BSDPanelBuilderGenPatternGenerator.OBJECT_TYPE, new K2BSDPanelContextPanelGeneratorDescriptor());
        }

        protected override IEnumerable<IDependencySection<IPattern, PatternPart>> GetDependencySections()
        {
            PatternDependencyCollection sections = new PatternDependencyCollection();

            // The old-template section is added only when the KB preference asks for it and, when
            // present, comes before the two current sections.
            if (KBPreference.IncludeOldTemplates)
            {
                sections.Add(new OldPELRETECStdTemplateDependencySection());
            }
            sections.Add(new PELRETECStdTemplateDependencySection());
            sections.Add(new WPDPTTemplateDependencySection());

            return sections;
        }

        protected override void RegisterEditors(IDictionary<System.Guid, Type> dictionary)
        {
            dictionary.Add(BuilderViewToolWindow.EditorGuid, typeof(BuilderViewToolWindow));
        }

        protected override IEnumerable<Type> PartsForSourceControl
        {
            get { return Enumerable.Empty<Type>(); }
        }
    }
}

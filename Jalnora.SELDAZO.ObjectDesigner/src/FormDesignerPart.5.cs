/*
 * Holds part of the designer part's behaviour. It reports how a regeneration changed variables and
 * methods by writing grouped lines to the shared output service. It gives designer nodes unique
 * internal names, cleaning invalid names and adding numeric suffixes. It imports serialized
 * designer data, converting it first when it was stored by an older generator version. It also
 * finds the designer objects that suit a generator and adds node references to the part's
 * references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.AppAreas;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.GeneratedCode;
using Jalnora.SELDAZO.ObjectDesigner.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Webpanel;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using System.Runtime.InteropServices;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Framework;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Common.Location;
using Artech.Genexus.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.Architecture;
using LanviRa.UI.Controls;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common;
using System.Xml;
using System.Xml.XPath;


namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        
        /// <summary>
        /// Hands this part to the current generator manager, which does all the updating of the
        /// dynamic layout sections.
        /// </summary>
        public void UpdateDynamicLayoutSections()
        {
            GeneratorManager.UpdateDynamicLayoutSections(this);
        }
        /// <summary>
        /// Writes a success line, then up to seven groups in a fixed order: new, deleted and
        /// renamed variables, then new, deleted and renamed methods, then user methods to
        /// customize. A group is written only when it has entries, as a count heading, its entries,
        /// and a blank line. Every collection must be non-null because Count is read
        /// unconditionally.
        /// </summary>
        private void ShowMessages(BaseCollection<FormVariable> newVariables, BaseCollection<FormVariable> deleteVariables, BaseCollection<FormVariable> sameVariables,
        BaseCollection<MethodCode> newMethods, BaseCollection<MethodCode> deleteMethods, BaseCollection<ReplaceMethod> sameMethods)
        {
            CommonServices.Output.AddLine(Messages.Success);

            // Names are comma-joined: the first is appended bare and the rest with a ", " prefix,
            // so A, B, C becomes "A, B, C"; an empty collection leaves the builder empty.
            StringBuilder sbNewVariables = new StringBuilder();
            if (newVariables.Count > 0)
            {
                newVariables.FindAll(formVariable => true);
                sbNewVariables.Append(newVariables[0].Variable.Name);
            }

            for (int i = 1; i < newVariables.Count; i++)
            {
                sbNewVariables.AppendFormat(", {0}", newVariables[i].Variable.Name);
            }

            StringBuilder sbDeleteVariables = new StringBuilder();
            if (deleteVariables.Count > 0)
            {
                sbDeleteVariables.Append(deleteVariables[0].Variable.Name);
            }

            for (int i = 1; i < deleteVariables.Count; i++)
            {
                sbDeleteVariables.AppendFormat(", {0}", deleteVariables[i].Variable.Name);
            }

            // Renamed variables
            OutputMessages outMessagesRenamedVariables = new OutputMessages();
            // A kept variable counts as renamed only when its replaced counterpart's name differs
            // by ordinal, case-sensitive comparison, so "Count" against "count" is reported.
            // ReplacedFormVariable must be set on every entry.
            foreach (FormVariable formVariable in sameVariables)
            {
                if (formVariable.ReplacedFormVariable.Variable.Name != formVariable.Variable.Name)
                {
                    outMessagesRenamedVariables.Add(new OutputError(string.Format(Messages.VariableRenamedLine, formVariable.ReplacedFormVariable.Variable.Name,
                        formVariable.Variable.Name), MessageLevel.Error));
                }
            }

            OutputMessages outMessagesCreatedUserMethods = new OutputMessages();

            // May be null, and then each user-method message is added without a position;
            // otherwise it carries an event or subroutine position in this part so the message can
            // point into it.
            EventsPart eventsPart = KBObject.Parts.Get<EventsPart>();

            StringBuilder sbNewMethods = new StringBuilder();
            if (newMethods.Count > 0)
            {
                // Only methods with User visibility are listed for customization. Any method type
                // other than Event is reported as a subroutine.
                if (newMethods[0].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
                {
                    if (newMethods[0].MethodDefAttribute.MethodType == MethodType_Enum.Event)
                        if (eventsPart != null)
                            outMessagesCreatedUserMethods.Add(new OutputError(string.Format(Messages.FormDesignerNewUserEvent, newMethods[0].Name), MessageLevel.Error,
                                new EventPosition(eventsPart, newMethods[0].Name)));
                        else

                            outMessagesCreatedUserMethods.Add(new OutputError(string.Format(Messages.FormDesignerNewUserEvent, newMethods[0].Name), MessageLevel.Error));
                    else
                        if (eventsPart != null)
                            outMessagesCreatedUserMethods.Add(new OutputError(string.Format(Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), MessageLevel.Error,
                                new SubroutinePosition(eventsPart, newMethods[0].Name)));
                        else
                            outMessagesCreatedUserMethods.Add(new OutputError(string.Format(Messages.FormDesignerNewUserSubroutine, newMethods[0].Name), MessageLevel.Error));
                }
                sbNewMethods.Append(newMethods[0].Name);
            }

       
            // Repeats the index-0 handling for the remaining methods, with the same ", " prefix
            // rule as the variable lists.
            for (int i = 1; i < newMethods.Count; i++)
            {
                sbNewMethods.AppendFormat(", {0}", newMethods[i].Name);
                if (newMethods[i].MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.User)
                {
                    if (newMethods[i].MethodDefAttribute.MethodType == MethodType_Enum.Event)
                        if (eventsPart != null)
                            outMessagesCreatedUserMethods.Add(new OutputError(string.Format(Messages.FormDesignerNewUserEvent, newMethods[i].Name), MessageLevel.Error,
                                new EventPosition(eventsPart, newMethods[i].Name)));
                        else
                            outMessagesCreatedUserMethods.Add(new OutputError(string.Format(Messages.FormDesignerNewUserEvent, newMethods[i].Name), MessageLevel.Error));
                    else
                        if (eventsPart != null)
                            outMessagesCreatedUserMethods.Add(new OutputError(string.Format(Messages.FormDesignerNewUserSubroutine, newMethods[i].Name), MessageLevel.Error,
                               new SubroutinePosition(eventsPart, newMethods[i].Name)));
                        else
                            outMessagesCreatedUserMethods.Add(new OutputError(string.Format(Messages.FormDesignerNewUserSubroutine, newMethods[i].Name), MessageLevel.Error));
                }
            }

            StringBuilder sbDeleteMethods = new StringBuilder();
            if (deleteMethods.Count > 0)
            {
                sbDeleteMethods.Append(deleteMethods[0].Name);
            }

            for (int i = 1; i < deleteMethods.Count; i++)
            {
                sbDeleteMethods.AppendFormat(", {0}", deleteMethods[i].Name);
            }

            // Renamed methods
            OutputMessages outMessagesRenamedMethods = new OutputMessages();
            // A kept method counts as renamed only when old and new names differ. The message
            // format receives the old name, new name, old type and new type, in that order.
            foreach (ReplaceMethod replaceMethod in sameMethods)
            {
                if (replaceMethod.NewMethod.Name != replaceMethod.OldMethod.Name)
                {
                    outMessagesRenamedMethods.Add(new OutputError(string.Format(Messages.MethodRenamedLine,
                        new object[] { 
                                        replaceMethod.OldMethod.Name, 
                                        replaceMethod.NewMethod.Name,
                                        replaceMethod.OldMethod.Type,
                                        replaceMethod.NewMethod.Type }), MessageLevel.Error));
                }
            }

            // The emission order below fixes the order the groups appear in the output, whatever
            // order the lists were built in.
            if (newVariables.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerNewVariables, newVariables.Count), MessageLevel.Error));
                CommonServices.Output.Add(new OutputError(sbNewVariables.ToString(), MessageLevel.Error));
                CommonServices.Output.AddLine("");
            }

            if (deleteVariables.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerDeletedVariables, deleteVariables.Count), MessageLevel.Error));
                CommonServices.Output.Add(new OutputError(sbDeleteVariables.ToString(), MessageLevel.Error));
                CommonServices.Output.AddLine("");
            }

            if (outMessagesRenamedVariables.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerRenamedVariables, outMessagesRenamedVariables.Count), MessageLevel.Error));
                CommonServices.Output.AddAll(outMessagesRenamedVariables);
                CommonServices.Output.AddLine("");
            }

            if (newMethods.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerNewMethods, newMethods.Count), MessageLevel.Error));
                CommonServices.Output.Add(new OutputError(sbNewMethods.ToString(), MessageLevel.Error));
                CommonServices.Output.AddLine("");
            }

            if (deleteMethods.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerDeletedMethods, deleteMethods.Count), MessageLevel.Error));
                CommonServices.Output.Add(new OutputError(sbDeleteMethods.ToString(), MessageLevel.Error));
                CommonServices.Output.AddLine("");
            }

            if (outMessagesRenamedMethods.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerRenamedMethods, outMessagesRenamedMethods.Count), MessageLevel.Error));
                CommonServices.Output.AddAll(outMessagesRenamedMethods);
                CommonServices.Output.AddLine("");
            }

            // Lists the new user methods built above, so each one with a position can lead to the
            // place to customize it.
            if (outMessagesCreatedUserMethods.Count > 0)
            {
                CommonServices.Output.Add(new OutputError(string.Format(Messages.FormDesignerUserMethodsToCustomize, outMessagesCreatedUserMethods.Count), MessageLevel.Error));
                CommonServices.Output.AddAll(outMessagesCreatedUserMethods);
                CommonServices.Output.AddLine("");
            }
        }


        /// <summary>
        /// Returns false only when the list is non-null and holds the name exactly, using List's
        /// default case-sensitive comparison. A null list accepts every name.
        /// </summary>
        internal bool IsValidInternalNameUsedInGenerator(string internalName, List<string> disregard)
        {
            if (disregard?.Contains(internalName) == true)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Cleans the candidate only when the resolver rejects it. The regex removes a first
        /// character that is not a letter and any character anywhere that is not a letter, digit or
        /// underscore, so "1my-btn" becomes "mybtn". A null candidate becomes empty, and a warning
        /// shows the old and new names.
        /// </summary>
        public string GetNewInternalName(string candidateName, IEnumerable<string> disregard)
        {
            if ((!ControlNameValidResolver.IsValid(candidateName)))
            {
                candidateName = candidateName ?? string.Empty;
                string oldName = candidateName;
                candidateName = Regex.Replace(candidateName, @"^[^a-zA-Z]|[^a-zA-Z0-9_]", "");
                CommonServices.Output.AddWarningLine(string.Format(Messages.FormDesignerInternalNameNotSupported, oldName, candidateName));
            }

            // Suffixes are always appended to the cleaned base, not to the last try. With used
            // names {"Button", "Button1"}, "Button" tries "Button1" and then returns "Button2".
            // Each comparison uses EqualsIgnoreCase, and a null list skips the loop.
            int suffix = 0;
            string suffixName = candidateName;
            if (disregard != null)
            {
                // The disregard sequence is enumerated again on each test, so a lazy source such
                // as UsedInternalNames re-reads the node collection every time round the loop.
                while (disregard.Any(internalName => internalName.EqualsIgnoreCase(candidateName)))
                {
                    candidateName = string.Format("{0}{1}", suffixName, ++suffix);
                }
            }
            return candidateName;
        }

        /// <summary>
        /// The node itself is excluded from the used names, so it keeps its current name when no
        /// other node uses it.
        /// </summary>
        public void SetNewInternalName(BaseDesignerNode n)
        {
            n.InternalName = GetNewInternalName(n.InternalName, UsedInternalNames(n));
        }

        /// <summary>
        /// Lazy query: nothing is read until it is enumerated, and each enumeration walks
        /// GetNodesCollection(true) again, leaving out only the given node by reference.
        /// </summary>
        public IEnumerable<string> UsedInternalNames(BaseDesignerNode baseNode)
        {
            return GetNodesCollection(true).Where(node => node != baseNode).Select(node => node.InternalName);
        }

        /// <summary>
        /// Takes untyped arguments and casts them; an argument of another type throws
        /// InvalidCastException. The navigator is moved by this method, and partNavigator and
        /// navigator are the same object.
        /// </summary>
        internal static void Import(object formDesignerPart, object partNavigator, object options, BaseCollection<Guid> importedWebPanels)
        {
            FormDesignerPart _instance = (FormDesignerPart)formDesignerPart;
            XPathNavigator navigator = (XPathNavigator)partNavigator;
            // When the part data holds a Data child and the object's Guid is in the imported set,
            // that Guid is removed from the set the caller passed in.
            if (navigator.SelectChildren("Data", navigator.BaseURI).Count > 0 && importedWebPanels != null && importedWebPanels.Contains(_instance.KBObject.Guid))
            {
                importedWebPanels.Remove(_instance.KBObject.Guid);
            }
            // Moves to the first child element, and only a Data element there leads to reading.
            // Otherwise the part is left unchanged.
            if (navigator.MoveToChild(XPathNodeType.Element) && navigator.Name == "Data")
            {
                // A new XmlDocument is built from the navigator's string form, and its
                // FormDesignerData element gives the generator attributes.
                XmlDocument dataDocument = new XmlDocument();
                dataDocument.LoadXml(partNavigator.ToString());
                XmlElement elem = (XmlElement)dataDocument.SelectSingleNode("FormDesignerData");
                // With no GeneratorId attribute, the part is left with no generator (null Guid)
                // and nothing is deserialized.
                if (elem.HasAttribute("GeneratorId"))
                {
                    XmlAttribute generatorIdAttribute = elem.GetAttributeNode("GeneratorId");
                    _instance.GeneratorManagerGuid = new Guid(generatorIdAttribute.Value);
                    Version currentVersion = (_instance.GeneratorManager as GeneratorManager).GetPlugInVersion();
                    XmlAttribute versionAttribute = elem.GetAttributeNode("GeneratorVersion");
                    // A missing GeneratorVersion falls back to the fixed default version, so older
                    // data still goes through conversion when the plug-in is newer.
                    Version lastVersion = versionAttribute != null ? new Version(versionAttribute.Value) : new Version("10.8.1.6");
                    IFormDesignerVersionAdapter _formDesignerVersionAdapter = _instance.GetGeneratorManager().GetDataVersionAdapter();
                    // Conversion runs only when the generator supplies an adapter and the stored
                    // version is strictly older than the plug-in version. Equal or newer data is
                    // read as it is.
                    if (_formDesignerVersionAdapter != null && lastVersion < currentVersion)
                    {
                        _formDesignerVersionAdapter.ConvertBeforeRead(dataDocument, lastVersion, currentVersion, _instance.Model);
                        // ConvertBeforeRead may rewrite the document, so the element is selected
                        // again before deserializing.
                        elem = (XmlElement)dataDocument.SelectSingleNode("FormDesignerData");
                    }
                    _instance.DeserializeDataFrom(elem, _instance.GeneratorManager, SerializationFormat.ImportExport);
                    if (_formDesignerVersionAdapter != null && lastVersion < currentVersion)
                    {
                        // Runs only after deserialization, because it works on the filled part
                        // instance as well as the document.
                        _formDesignerVersionAdapter.ConvertAfterRead(_instance, dataDocument, lastVersion, currentVersion, true);
                    }
                    // Marks the part as changed so the imported data is kept.
                    _instance.Dirty = true;
                }
                else
                    _instance.GeneratorManagerGuid = null;
            }
        }

        /// <summary>
        /// Copies every node's internal name as it is, keeping duplicates and nulls, in
        /// node-collection order.
        /// </summary>
        internal List<string> GetAllInternalNames()
        {
            List<string> allInternalNames = new List<string>();
            foreach (BaseDesignerNode node in GetNodesCollection(true))
            {
                allInternalNames.Add(node.InternalName);
            }
            return allInternalNames;
        }

        /// <summary>
        /// Unlike GetAllInternalNames, nodes with a null or empty generator name are skipped.
        /// </summary>
        internal List<string> GetAllNamesUsedInGeneraor()
        {
            List<string> allNamesUsedInGenerator = new List<string>();
            foreach (BaseDesignerNode node in GetNodesCollection(true))
            {
                if (!string.IsNullOrEmpty(node.InternalNameUsedInGenerator))
                    allNamesUsedInGenerator.Add(node.InternalNameUsedInGenerator);
            }
            return allNamesUsedInGenerator;
        }

        /// <summary>
        /// Sets the static part Guid and the serialization formats once per type. Property names in
        /// InternalProperties are matched ignoring case.
        /// </summary>
        static FormDesignerPart()
        {
            PartGuid = LanviRa.Utils.Constants.FormDesignerPartGUID;
            FORMATS_TO_XML = new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };
            FORMATS_FROM_XML = new SerializationFormat[] { SerializationFormat.Clipboard, SerializationFormat.ImportExport, SerializationFormat.Internal };
            InternalProperties = new HashSet<string>(new List<string>() { "InternalNameUsedInGenerator", "LastGeneratedVariables", "LastGeneratedEvents", "LastGeneratedControls" }, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Lazy iterator over all designer objects in the model, and objects without this part are
        /// skipped. An object matches when its stored generator Guid equals genGuid. Otherwise it
        /// matches when genGuid's package has a generators manager with that id, a web-panel
        /// generator, and the associator accepts the object's definition Guids for web apps.
        /// </summary>
        public static IEnumerable<KBObject> GetObjects(Guid genGuid, KBModel model)
        {
            foreach (KBObject fdObj in model.Objects.GetByType(Constants.FormDesignerObjectGUID))
            {
                bool compatible = false;
                FormDesignerPart fdPart = (FormDesignerPart)fdObj.Parts.Get(PartGuid);
                if (fdPart != null)
                {
                    if (fdPart.GeneratorManagerGuid != null && (Guid)fdPart.GeneratorManagerGuid == genGuid)
                    {
                        compatible = true;
                    }
                    else if (((Package)PackageManager.Manager.GetPackage(genGuid)).GetIGeneratorsManagers().Any(g => g.Id == genGuid && 
                             g.GetGeneratorManager(genGuid) is IWebPanelGenerator && AppCenterUIAssociator.IsValid(genGuid, fdObj.TypeDescriptor.DefinitionGuids, AppType.Web)))
                    {
                        compatible = true;
                    }
                }
                 
                if (compatible)
                {
                    yield return fdObj;
                }
            }
        }

        /// <summary>
        /// Copies the base references into a new list. Only when the generator manager produces web
        /// panels does it add every node's KB object references, and duplicates are not removed.
        /// </summary>
        public override IEnumerable<EntityReference> GetPartReferences()
        {
            List<EntityReference> entityReferences = new List<EntityReference>(base.GetPartReferences());
            if (GeneratorManager != null && GeneratorManager.GetGeneratedObjectGuid() == ObjClass.WebPanel)
            {
                foreach (BaseDesignerNode n in GetNodesCollection(true))
                {
                    entityReferences.AddRange(n.GetKBObjectReferences());
                }
            }
            return entityReferences;
        }

        /// <summary>
        /// Filled in the static constructor with the Clipboard, ImportExport and Internal formats.
        /// </summary>
        internal static SerializationFormat[] FORMATS_FROM_XML;
    }
}

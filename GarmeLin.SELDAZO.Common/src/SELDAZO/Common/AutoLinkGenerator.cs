/*
 * Fills in automatic links and pop-overs for visible attributes in pattern instances. Each one
 * points to the entity manager web panel, or the summary panel, of the transaction whose metadata
 * describes the attribute. Metadata lookups go through AutomaticAttributeRelatedPanelHelper, which
 * keeps per-attribute results in a collection the caller passes in. When an attribute is not in
 * metadata itself, the helper walks up supertype groups and records the groups so that arguments
 * can later be renamed to subtypes. Each generator also caches, by attribute name, the link or
 * pop-over it built, so a repeated name copies that target, its security and its arguments. The
 * file ends with two property singletons for grid column reordering and frozen column titles.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Metadata;
using Artech.Common.Collections;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework.References;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Common;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using GarmeLin.SELDAZO.Common.CommonElements;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Variables = Artech.Genexus.Common.Helpers.Variables;
using CommonLink = Jalnora.SELDAZO.Common.CommonLink;
using CommonControlInfo = GarmeLin.SELDAZO.Common.CommonElements.CommonControlInfo;

namespace GarmeLin.SELDAZO.Common
{

    /// <summary>
    /// Sets the link of a qualifying attribute to the entity manager web panel of its related
    /// transaction. Reuse one instance across many attributes so its name cache can serve repeats.
    /// </summary>
    public class AutoLinkGenerator
    {
        /// <summary>
        /// Links already built, keyed by attribute name. An entry can hold a null link, which
        /// records that nothing could be built, so metadata is not searched again for that name.
        /// </summary>
        readonly BaseCollection<AttributeNameLink> attributeNameLinkList;

        public AutoLinkGenerator()
        {
            attributeNameLinkList = new BaseCollection<AttributeNameLink>();
        }

        /// <summary>
        /// Reads the entity manager name template and the prefix-compatibility flag from pattern
        /// settings on every call. The other overload lets a caller read them once and pass them
        /// in.
        /// </summary>
        public void GenerateLink(ILinkAttribute att, KBModel model, BaseCollection<AttributeMetadataNode> attMetadataNode)
        {
            string entityManagerDefaultObjectNameString;
            bool use90CompatibilityInEntityManagerName;
            EntityManagerObjectName(model, out entityManagerDefaultObjectNameString, out use90CompatibilityInEntityManagerName);
            GenerateLink(att, entityManagerDefaultObjectNameString, use90CompatibilityInEntityManagerName, model, attMetadataNode);
        }

        /// <summary>
        /// Acts only on attributes that are visible, have autolink on, have no link yet and have
        /// linkable control info. The first time an attribute name is seen, metadata is searched;
        /// later times copy the cached link.
        /// </summary>
        public void GenerateLink(ILinkAttribute att, string entityManagerDefaultObjectNameString, bool use90CompatibilityInEntityManagerName, KBModel model, BaseCollection<AttributeMetadataNode> attMetadataNode)
        {
            if (att.Visible && att.Autolink && att.ILink == null && att.IsControlInfoLinkeable())
            {
                // For a dynamic control with descriptions, this returns the item descriptions
                // attribute, so the link targets that attribute's entity and not the stored code.
                Attribute attribute = AutomaticAttributeRelatedPanelHelper.GetRelatedAttributeFromControlInfo(att);
                if (attribute == null)
                    return; //Ignoro autolink si se trata de un atributo SDT, ya que los servicios de entidades no lo soportan. 

                // Cache match uses ==, so attribute names are compared ordinally and
                // case-sensitively.
                AttributeNameLink attBd = attributeNameLinkList.Find(delegate(AttributeNameLink attElement) { return attElement.AttributeName == attribute.Name; });
                if (attBd == null)
                {
                    // The lookup fills both groups by reference only when the attribute is reached
                    // through supertype groups. Both stay null when the attribute itself is in
                    // metadata.
                    Group startGroup = null;
                    Group endGroup = null;
                    InstanceMetadata metadataInstance = AutomaticAttributeRelatedPanelHelper.GetInstanceInMetadataByAttribute(attribute, model, ref startGroup, ref endGroup, attMetadataNode);
                    if (metadataInstance != null)
                    {
                        // Only the first transaction and its first entity manager are used. When
                        // there is no entity manager no link is set, but the null result is still
                        // cached below.
                        EntityManagerMetadata entityManager = metadataInstance.Transactions.FirstOrDefault().EntityManagers.FirstOrDefault();
                        if (entityManager != null)
                        {
                            Transaction transaction = AutomaticAttributeRelatedPanelHelper.GetTransactionFromMetadata(model, metadataInstance);
                            att.ILink = att.CreateLinkElement();
                            // The web panel is looked up in the transaction's own module, under
                            // the name produced by GetEntityManagerObjectName.
                            att.ILink.SetWebpanel(Artech.Genexus.Common.Objects.WebPanel.Get(model, new QualifiedName(transaction.Module, GetEntityManagerObjectName(entityManager.Name, transaction.Name, entityManagerDefaultObjectNameString, use90CompatibilityInEntityManagerName))));
                            // The security transaction is attached only when the smooth UX setting
                            // is on.
                            if (SELDAZOGeneralSettings.Get(model).HasSmoothUX())
                                att.ILink.SetSecurityTransaction(transaction);

                            // These properties make the first argument "SELDAZOTrnMode.Display"
                            // and turn the trailing "&Tab.Code" into an empty-string literal.
                            IDictionary<string, object> properties = new Dictionary<string, object>();
                            properties["StandardAction"] = "Display";
                            properties["EmptyArgument"] = new string[] { "&Tab.Code" };
                            foreach (IValue argument in GetArgumentsList(properties, entityManager, transaction, model))
                            {
                                // Without an end group, each argument is passed as is. With
                                // groups, an argument that names an attribute is replaced by the
                                // start group's subtype of that attribute. Arguments that are not
                                // attributes fall through unchanged.
                                if (endGroup == null)
                                {
                                    att.ILink.AddArgument(argument.GetValue());
                                }
                                else
                                {
                                    Attribute argumentAttribute = Attribute.Get(model, argument.GetValue());
                                    if (argumentAttribute == null)
                                    {
                                        att.ILink.AddArgument(argument.GetValue());
                                    }
                                    else
                                    {
                                        // The search uses startGroup, the group of the original
                                        // attribute. It is set whenever endGroup is, because the
                                        // first level of the supertype walk assigns both.
                                        GroupMember groupMember = startGroup.GroupStructure.Members.Find((localMember) => localMember.Subtype.IsSubtypeOf(argumentAttribute));
                                        if (groupMember != null)
                                        {
                                            att.ILink.AddArgument(groupMember.Subtype.Name);
                                        }
                                        else
                                        {
                                            att.ILink.AddArgument(argument.GetValue());
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The entry holds the same link object that was assigned to att, or null.
                    // Later copies read its panel, security and arguments.
                    attBd = new AttributeNameLink(attribute.Name, att.ILink);
                    attributeNameLinkList.Add(attBd);
                }
                else
                {
                    // Builds a fresh element rather than sharing the cached object, so each
                    // attribute owns its own link.
                    if (attBd.Link != null)
                    {
                        att.ILink = att.CreateLinkElement();
                        att.ILink.SetWebpanel(attBd.Link.GetWebpanel());
                        att.ILink.SetSecurity(attBd.Link);

                        foreach (string argument in attBd.Link.ArgumentsStringList())
                            att.ILink.AddArgument(argument);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces "&lt;TrnName&gt;" in the template with the transaction name, then passes the
        /// result to ValidValue together with the entity manager's own name. For example, template
        /// "EM&lt;TrnName&gt;", transaction "TCustomer" and compatibility on give the candidate
        /// "EMCustomer".
        /// </summary>
        public string GetEntityManagerObjectName(string entityManagerObjectName, string transactionName, string entityManagerDefaultObjectNameString, bool use90NameCompatibility)
        {
            string context = transactionName;
            if (use90NameCompatibility)
                context = Remove90TransactionPrefix(transactionName);
            return entityManagerObjectName.ValidValue(entityManagerDefaultObjectNameString.Replace("<TrnName>", context));
        }

        /// <summary>
        /// Drops a leading "T" only when the name is longer than two characters and its second
        /// character is uppercase. "TCustomer" becomes "Customer"; "Ticket" and "TA" stay
        /// unchanged.
        /// </summary>
        public string Remove90TransactionPrefix(string transactionName)
        {
            if ((transactionName.Length > 2) && (transactionName.StartsWith("T")) && char.IsUpper(transactionName[1]))
                return transactionName.Substring(1);
            else
                return transactionName;
        }

        /// <summary>
        /// Gathers the entity manager's parameter names in order and builds the base arguments from
        /// them. If there are none, the base arguments come from the transaction instead. The base
        /// list is then framed by the mode and tab arguments.
        /// </summary>
        public IBaseCollection<IValue> GetArgumentsList(IDictionary<string, object> properties, EntityManagerMetadata EMMetadata, Transaction trn, KBModel model)
        {
            BaseCollection<string> entityManagerParameters = new BaseCollection<string>();

            foreach (EMParameterMetadata emParameter in EMMetadata.Parameters)
            {
                entityManagerParameters.Add(emParameter.Name);
            }

            return GetArgumentsList(GetArgumentsList(entityManagerParameters, trn), properties);
        }

        public static IBaseCollection<IValue> GetArgumentsList(IBaseCollection<IValue> pBaseResult, IDictionary<string, object> properties)
        {
            IBaseCollection<IValue> baseArguments = Arguments.getArgumentsList(pBaseResult, properties);
            BaseCollection<IValue> argumentos = new BaseCollection<IValue>();

            // A null properties map yields "&Mode". A StandardAction of "Display" yields
            // "SELDAZOTrnMode.Display".
            AutoLinkArgument modeArgument = new AutoLinkArgument();
            if (properties != null && properties["StandardAction"] != null)
                modeArgument.SetValue(string.Format("SELDAZOTrnMode.{0}", properties["StandardAction"]));
            else
                modeArgument.SetValue("&Mode");
            // The mode argument always comes first, so the result has the base argument count plus
            // two.
            argumentos.Add(modeArgument);

            foreach (IValue argument in baseArguments)
                argumentos.Add(argument);

            // The tab argument always comes last. It becomes the literal !"" when the
            // EmptyArgument array contains "&Tab.Code" exactly, which is what GenerateLink's
            // properties ask for.
            AutoLinkArgument tabArgument = new AutoLinkArgument();
            tabArgument.SetValue("&Tab.Code");
            if (properties != null && properties["EmptyArgument"] != null && System.Array.IndexOf((System.Array)properties["EmptyArgument"], tabArgument.GetValue()) != -1)
                tabArgument.SetValue("!\"\"");
            argumentos.Add(tabArgument);

            return argumentos;
        }

        /// <summary>
        /// Sources are tried in this order: entity manager parameters if any, then the single parm
        /// rule, then the root primary key. A null transaction gives an empty list.
        /// </summary>
        public static IBaseCollection<IValue> GetArgumentsList(IBaseCollection<string> entityManagerParameters, Transaction relatedTransaction)
        {
            //Loop de argumentos
            BaseCollection<IValue> argumentos = new BaseCollection<IValue>();
            if (relatedTransaction != null)
            {
                if (entityManagerParameters.Count == 0)
                {
                    // More than one parm rule cannot be mapped to one argument list, so it raises
                    // a pattern exception naming the transaction.
                    int nroSignatures = relatedTransaction.Rules.Signatures.Count;
                    if (nroSignatures > 1)
                    {
                        string mssg = LanviRa.Resources.Messages.K2BESTransactionHasMoreThanOneParmRuleExceptionMessage;
                        mssg = string.Format(mssg, relatedTransaction.Name);
                        throw new PatternApplicationException(mssg);
                    }
                    else if (nroSignatures == 0)
                    {
                        // Without a parm rule, the root level's primary key attributes are passed
                        // by name, in key order.
                        foreach (TransactionAttribute trnAttribute in relatedTransaction.Structure.Root.PrimaryKey)
                        {
                            AutoLinkArgument newArgument = new AutoLinkArgument();
                            newArgument.SetValue(trnAttribute.Name);
                            argumentos.Add(newArgument);
                        }
                    }
                    else
                    {
                        // One-based position of the current parameter, used only in the error
                        // message for an undefined variable.
                        int i = 0;
                        foreach (Parameter parameter in relatedTransaction.Rules.Signatures[0].Parameters)
                        {
                            i++;
                            AutoLinkArgument newArgument = new AutoLinkArgument();

                            // Attribute parameters are passed by the attribute's name.
                            if (parameter.IsAttribute)
                            {
                                newArgument.SetValue(((Attribute)parameter.Object).Name);
                                argumentos.Add(newArgument);
                            }
                            else
                            {
                                // A variable parameter with no object stops generation with an
                                // error that names the transaction and the parameter position.
                                if (parameter.Object == null)
                                {
                                    string mssg = LanviRa.Resources.Messages.VariableNotDefinedExceptionMessage;
                                    mssg = string.Format(mssg, relatedTransaction.Name, i.ToString());
                                    throw new System.ApplicationException(mssg);
                                }

                                Variable variable = parameter.Object as Variable;
                                // The Mode variable is skipped in any letter case, because the
                                // wrapping overload always adds its own mode argument first.
                                if (string.Compare(variable.Name, "Mode", System.StringComparison.InvariantCultureIgnoreCase) != 0)
                                {

                                    // A variable whose name matches its base attribute, ignoring
                                    // case, is passed by its plain name. Other variables are
                                    // formatted through Variables.VariableName.
                                    if ((variable.AttributeBasedOn != null) && (string.Compare(variable.AttributeBasedOn.Name, variable.Name, System.StringComparison.InvariantCultureIgnoreCase) == 0))
                                        newArgument.SetValue(variable.Name);
                                    else//Si es basada en facet
                                        newArgument.SetValue(Variables.VariableName(variable.Name));
                                    argumentos.Add(newArgument);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Entity manager parameters are passed verbatim, in declared order, and take
                    // precedence over the transaction's rules.
                    foreach (string emParameter in entityManagerParameters)
                    {
                        AutoLinkArgument newArgument = new AutoLinkArgument();
                        newArgument.SetValue(emParameter);
                        argumentos.Add(newArgument);
                    }
                }
            }

            return argumentos;
        }

        /// <summary>
        /// Without the entity services definition, the template is empty and the compatibility flag
        /// is true. Otherwise both come from the "Objects" element of the pattern settings. The
        /// flag is true only when its text equals "true" in any case.
        /// </summary>
        public static void EntityManagerObjectName(KBModel model, out string entityManagerObjectName, out bool use90TransactionPrefixCompatibility)
        {
            if (K2BPattern.EntityServices.Instance.Definition == null)
            {
                entityManagerObjectName = string.Empty;
                use90TransactionPrefixCompatibility = true;
                return;
            }
            PatternSettings ps = PatternSettings.Get(model, PatternEngine.GetPatternDefinition(Constants.GarroTixGUID));
            entityManagerObjectName = ps.PatternPart.RootElement.SelectSingleElement("Objects").Attributes["EntityManager"].ToString();
            use90TransactionPrefixCompatibility = ps.PatternPart.RootElement.SelectSingleElement("Objects").Attributes["Use90TransactionPrefixCompatibility"].ToString().ToLowerInvariant() == "true";
        }
    }

    /// <summary>
    /// Mutable argument holding one string. The value is null until SetValue is called.
    /// </summary>
    public class AutoLinkArgument : IValue
    {
        private string _Value;

        public AutoLinkArgument()
        {
        }

        #region IValue Members

        public string GetValue()
        {
            return this._Value;
        }

        public void SetValue(string value)
        {
            this._Value = value;
        }

        #endregion
    }

    /// <summary>
    /// Cache entry pairing an attribute name with the link built for it, which may be null.
    /// </summary>
    class AttributeNameLink
    {
        readonly string attributeName;
        readonly CommonLink link;

        public AttributeNameLink(string attributeName, CommonLink link)
        {
            this.attributeName = attributeName;
            this.link = link;
        }

        public string AttributeName { get { return attributeName; } }
        public CommonLink Link { get { return link; } }
    }

    /// <summary>
    /// Shared lookups used by both generators: metadata instance, transaction and summary panel,
    /// plus the attribute a control actually displays.
    /// </summary>
    public static class AutomaticAttributeRelatedPanelHelper
    {
        /// <summary>
        /// Reuses an entry from the shared collection and restores its groups when one exists.
        /// Otherwise it runs the supertype walk against the consistent metadata instance and stores
        /// the result. Null results are stored too, so a failed lookup is not repeated. The caller
        /// should pass both groups as null.
        /// </summary>
        public static InstanceMetadata GetInstanceInMetadataByAttribute(Attribute att, KBModel model, ref Group startGroup, ref Group endGroup, BaseCollection<AttributeMetadataNode> metadataCollection)
        {
            AttributeMetadataNode attBd = metadataCollection.Find(delegate(AttributeMetadataNode metadataAtt) { return metadataAtt.AttributeName == att.Name; });
            if (attBd != null)
            {
                startGroup = attBd.StartGroup;
                endGroup = attBd.EndGroup;
                return attBd.MetadataNode;
            }

            InstanceMetadata instanceMetadata = AutomaticAttributeRelatedPanelHelper.GetInstanceInMetadataByAttribute(MetadataManager.GetConsistentMetadataInstance(model), att, att, ref startGroup, ref endGroup);
            attBd = new AttributeMetadataNode(att.Name, instanceMetadata, startGroup, endGroup);
            metadataCollection.Add(attBd);

            return instanceMetadata;
        }

        /// <summary>
        /// When the current attribute is missing from metadata, finds a group where it is a subtype
        /// member and retries with that member's supertype. For example, A is a subtype of B in
        /// group G1, and B is a subtype of C in group G2. If only C is in metadata, the walk ends
        /// with startGroup G1, endGroup G2 and C's instance.
        /// </summary>
        public static InstanceMetadata GetInstanceInMetadataByAttribute(Metadata metadata, Attribute startAttribute, Attribute currentAttribute, ref Group startGroup, ref Group endGroup)
        {
            //Ver si está en la metadata. Si no está, ver si tiene supertipo y hacer lo mismo con el supertipo.
            InstanceMetadata instanceMetadata = metadata.FindAttributeInMetadata(currentAttribute);
            if (instanceMetadata == null)
            {
                Attribute supertype = currentAttribute.SuperType;
                if (supertype != null)
                {
                    //Encontrar el grupo donde está el atributo de nivel más alto, de tal modo de poder después saber donde se encuentra ahora este atributo.
                    foreach (Group group in Group.GetWithAttribute(currentAttribute))
                    {
                        foreach (GroupMember member in group.GroupStructure.Members)
                        {
                            // Matches by reference against the attribute being climbed. The first
                            // matching group decides the next step up.
                            if (member.Subtype == currentAttribute)
                            {
                                endGroup = group;
                                Attribute endGroupMemberSupertype = member.Supertype;
                                // Only the first step of the walk records startGroup; deeper steps
                                // only overwrite endGroup.
                                if (startAttribute == currentAttribute)
                                    startGroup = group;
                                return GetInstanceInMetadataByAttribute(metadata, startAttribute, endGroupMemberSupertype, ref startGroup, ref endGroup);
                            }
                        }
                    }
                }
                // Reached when there is no supertype or no group lists the attribute as a subtype,
                // so the attribute has no metadata instance.
                return null;
            }
            else
                return instanceMetadata;
        }

        /// <summary>
        /// Returns the attribute a link or pop-over should describe: the item descriptions
        /// attribute for dynamic controls with descriptions, otherwise the attribute itself.
        /// </summary>
        public static Attribute GetRelatedAttributeFromControlInfo(ILinkAttribute att)
        {
            Attribute attribute = att.Attribute;
            CommonControlInfo cc = att.GetControlInfo();

            if (cc != null)
            {
                if (cc.IsDynamicControlInfoWithDescription() && cc.GetItemDescriptionsAttribute() != null)
                    attribute = cc.GetItemDescriptionsAttribute();
            }
            return attribute;
        }

        /// <summary>
        /// Same rule as the ILinkAttribute overload, applied to a CommonAttribute.
        /// </summary>
        public static Attribute GetRelatedAttributeFromControlInfo(GarmeLin.SELDAZO.Common.CommonElements.CommonAttribute att)
        {
            Attribute attribute = att.GetAttribute();
            CommonControlInfo cc = att.GetControlInfo();

            if (cc != null)
            {
                if (cc.IsDynamicControlInfoWithDescription() && cc.GetItemDescriptionsAttribute() != null)
                    attribute = cc.GetItemDescriptionsAttribute();
            }
            return attribute;
        }

        /// <summary>
        /// Reads the summary panel key of the first transaction. The result is null when no key is
        /// set or when the object is not a web panel.
        /// </summary>
        public static Artech.Genexus.Common.Objects.WebPanel GetSummaryPanelFromMetadata(KBModel model, InstanceMetadata instanceMetadata)
        {
            WebPanel result = null;
            EntityKey metadataSummaryPanel = instanceMetadata.Transactions.FirstOrDefault().EntitySummaryPanel;
            if (metadataSummaryPanel != null)
            {
                result = KBObject.Get(model, metadataSummaryPanel) as WebPanel;
            }

            return result;
        }

        /// <summary>
        /// Returns the first transaction's object, or null when the key does not resolve to a
        /// Transaction.
        /// </summary>
        public static Transaction GetTransactionFromMetadata(KBModel model, InstanceMetadata instanceMetadata)
        {
            return KBObject.Get(model, instanceMetadata.Transactions.FirstOrDefault().Key) as Transaction;
        }
    }

    /// <summary>
    /// Immutable cache record of one metadata lookup: the attribute name, its instance (possibly
    /// null) and the groups found by the supertype walk.
    /// </summary>
    public class AttributeMetadataNode
    {
        private readonly string _attributeName;
        private readonly InstanceMetadata _metadaNode;
        private readonly Group _startGroup;
        private readonly Group _endGroup;

        public AttributeMetadataNode(string attributeName, InstanceMetadata metadataNode, Group startGroup, Group endGroup)
        {
            this._attributeName = attributeName;
            this._metadaNode = metadataNode;
            this._startGroup = startGroup;
            this._endGroup = endGroup;
        }


        public string AttributeName { get { return _attributeName; } }
        public InstanceMetadata MetadataNode { get { return _metadaNode; } }
        public Group StartGroup { get { return _startGroup; } }
        public Group EndGroup { get { return _endGroup; } }
    }


    /// <summary>
    /// Works like AutoLinkGenerator but attaches the entity's summary panel as a pop-over, and
    /// takes arguments from the primary key instead of entity manager parameters.
    /// </summary>
    public class AutoPopOverGenerator
    {
        /// <summary>
        /// Pop-overs already built, keyed by attribute name. Null entries mark names for which no
        /// summary panel was found.
        /// </summary>
        readonly BaseCollection<AttributeNamePopOver> attributeNamePopOverList;

        public AutoPopOverGenerator()
        {
            attributeNamePopOverList = new BaseCollection<AttributeNamePopOver>();
        }

        public void GeneratePopOver(GarmeLin.SELDAZO.Common.CommonElements.CommonAttribute commonAttribute, KBModel model, BaseCollection<AttributeMetadataNode> attMetadataNode)
        {
            // Requires visibility, auto pop-over on and no existing pop-over. Unlike links,
            // control-info linkability is not checked.
            if (commonAttribute.GetVisible()
              && commonAttribute.GetAutoPopOver()
              && commonAttribute.GetPopOver() == null)
            {
                Attribute attribute = AutomaticAttributeRelatedPanelHelper.GetRelatedAttributeFromControlInfo(commonAttribute);
                if (attribute == null)
                    return; //Ignoro autolink si se trata de un atributo SDT, ya que los servicios de entidades no lo soportan. 

                AttributeNamePopOver attBd = attributeNamePopOverList.Find(delegate(AttributeNamePopOver attElement) { return attElement.AttributeName == attribute.Name; });
                if (attBd == null)
                {
                    CommonPopOver popOver = null;
                    Group startGroup = null;
                    Group endGroup = null;

                    InstanceMetadata metadataInstance = AutomaticAttributeRelatedPanelHelper.GetInstanceInMetadataByAttribute(attribute, model, ref startGroup, ref endGroup, attMetadataNode);
                    if (metadataInstance != null)
                    {
                        Transaction transaction = AutomaticAttributeRelatedPanelHelper.GetTransactionFromMetadata(model, metadataInstance);

                        // A pop-over is created only when a summary panel exists. Its security
                        // transaction is always set, with no smooth UX check.
                        Artech.Genexus.Common.Objects.WebPanel popOverObj = AutomaticAttributeRelatedPanelHelper.GetSummaryPanelFromMetadata(model, metadataInstance);
                        if (popOverObj != null)
                        {
                            popOver = commonAttribute.CreateAndSetPopOverElement();
                            popOver.SetWebPanel(popOverObj);
                            popOver.SetSecurityTransction(transaction);

                            // Arguments are the root primary key attributes in key order, with the
                            // same subtype renaming as links. No mode or tab argument is added.
                            foreach (TransactionAttribute trnAtt in transaction.Structure.Root.PrimaryKey)
                            {
                                if (endGroup == null)
                                {
                                    popOver.AddArgument(trnAtt.Attribute.Name);
                                }
                                else
                                {
                                    GroupMember groupMember = startGroup.GroupStructure.Members.Find((localMember) => localMember.Subtype.IsSubtypeOf(trnAtt.Attribute));
                                    if (groupMember != null)
                                    {
                                        popOver.AddArgument(groupMember.Subtype.Name);
                                    }
                                    else
                                    {
                                        popOver.AddArgument(trnAtt.Attribute.Name);
                                    }
                                }
                            }
                        }
                    }
                    // The entry is keyed by the name of the attribute used for the lookup.
                    attributeNamePopOverList.Add(new AttributeNamePopOver(attribute.Name, popOver));
                }
                else
                {
                    // Copies into a fresh pop-over. The security transaction and arguments are
                    // copied only when the cached pop-over has them.
                    if (attBd.PopOver != null)
                    {
                        CommonPopOver newPopOver = commonAttribute.CreateAndSetPopOverElement();
                        newPopOver.SetWebPanel(attBd.PopOver.GetWebPanel());

                        if (attBd.PopOver.GetSecurityTransaction() != null)
                        {
                            newPopOver.SetSecurityTransction(attBd.PopOver.GetSecurityTransaction());
                        }

                        if (attBd.PopOver.GetArugments() != null)
                        {
                            foreach (var arg in attBd.PopOver.GetArugments().GetArguments())
                            {
                                newPopOver.AddArgument(arg.GetValue());
                            }
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Cache entry pairing an attribute name with its pop-over, which may be null.
    /// </summary>
    class AttributeNamePopOver
    {
        readonly string attributeName;
        readonly CommonPopOver _popOver;

        public AttributeNamePopOver(string attributeName, CommonPopOver popOver)
        {
            this.attributeName = attributeName;
            this._popOver = popOver;
        }

        public string AttributeName { get { return attributeName; } }
        public CommonPopOver PopOver { get { return _popOver; } }
    }

    /// <summary>
    /// Exposes one shared instance of the column reorder property definition.
    /// </summary>
    public class AllowRuntimeColumnReorderProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.AllowRuntimeColumnReorderProperty
    {

        public static AllowRuntimeColumnReorderProperty Instance { get; } = new AllowRuntimeColumnReorderProperty();
    }



    /// <summary>
    /// Frozen column titles property with resolvers that read the pattern instance elements; used
    /// through the shared Instance.
    /// </summary>
    public class FreezeColumnTitleProperty : Jalnora.SELDAZO.Common.FreezeColumnTitlesProperty
    {
        public static FreezeColumnTitleProperty Instance { get; } = new FreezeColumnTitleProperty();

        /// <summary>
        /// Replaces the base visibility, default and values resolvers with the local ones below.
        /// </summary>
        protected FreezeColumnTitleProperty()
            : base()
        {

            this.VisibleResolver = new LocalVisibleResolver();
            this.DefaultResolver = new LocalDefaultResolver();
            this.ValuesResolver = new LocalValuesResolver();
        }

        /// <summary>
        /// Reads "generateGridSettings" from the parent of the pattern instance element the
        /// property bag belongs to.
        /// </summary>
        internal static bool GetPatternGenerateGridSettings(IPropertyBag properties)
        {
            Artech.Packages.Patterns.Objects.PatternInstanceElement element = GarmeLin.SELDAZO.Common.Resolvers.ResolversBasicFunctions.GetPatternInstanceElementFromProperties(properties);
            return element.Parent.Attributes.GetPropertyValue<bool>("generateGridSettings");
        }

        protected class LocalVisibleResolver : AbstractVisibleResolver
        {
            /// <summary>
            /// True only when paging mode is "InfiniteScrolling" and the scroll bar is "Grid",
            /// compared exactly.
            /// </summary>
            public override bool HasInfiniteScrollInGrid(IPropertyBag properties)
            {
                Artech.Packages.Patterns.Objects.PatternInstanceElement element = GarmeLin.SELDAZO.Common.Resolvers.ResolversBasicFunctions.GetPatternInstanceElementFromProperties(properties);
                return element.Attributes.GetPropertyValue<string>("pagingMode") == "InfiniteScrolling" && element.Attributes.GetPropertyValue<string>("scrollBar") == "Grid";
            }

            /// <summary>
            /// Lists the two properties that HasInfiniteScrollInGrid reads.
            /// </summary>
            public override string[] GetDependencies()
            {
                return new string[] { "pagingMode", "scrollBar" };
            }
        }

        /// <summary>
        /// The default depends on the parent element's generateGridSettings value.
        /// </summary>
        protected class LocalDefaultResolver : AbstractDefaultResolver
        {
            protected override bool GetGenerateGridSettings(IPropertyBag properties)
            {
                return FreezeColumnTitleProperty.GetPatternGenerateGridSettings(properties);
            }
        }

        /// <summary>
        /// The allowed values depend on the same parent generateGridSettings value as the default.
        /// </summary>
        protected class LocalValuesResolver : AbstractValuesResolver
        {
            protected override bool GetGenerateGridSettings(IPropertyBag properties)
            {
                return FreezeColumnTitleProperty.GetPatternGenerateGridSettings(properties);
            }
        }

    }


}

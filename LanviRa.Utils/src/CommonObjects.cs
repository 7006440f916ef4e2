/*
 * Holds static readonly ObjectDefinition fields, each pairing a knowledge base object name with,
 * in some cases, an object class such as Domain, SDT, WebPanel or Procedure. The fields are
 * created once, when the class is first used, and readonly keeps them from being reassigned, so
 * code can refer to a field instead of retyping the name string. Most names are qualified by the
 * SELDAZOAudit module. A few sit in SELDAZOLog or LanviRa, and the rest carry no module prefix.
 * The class itself performs no lookup.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using System.Windows.Forms;
using Artech.Common.Properties;
using Artech.Common;
using LanviRa.Utils;
using Artech.Genexus.Common.Entities;
using Artech.Common.Collections;
using LanviRa.Utils;
using Artech.Genexus.Common.CustomTypes;
using System.Diagnostics.CodeAnalysis;
using Diagostics = System.Diagnostics;
using Artech.Architecture.BL.Framework;
using Artech.Genexus.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Parts.SDT;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using Newtonsoft.Json.Linq;
using Artech.Architecture.Common;

namespace LanviRa.Utils
{
	/// <summary>
	/// Names of the knowledge base objects that the add-on looks up or calls. A dotted name such as
	/// "SELDAZOAudit.SchemeName" places the object inside the module named before the dot.
	/// </summary>
	public class CommonObjects
	{
		/// <summary>
		/// These two names are unqualified: one is a domain and the other a structured data type.
		/// The field ContextSDT names the object SELDAZOContext, so the field name and the object
		/// name differ.
		/// </summary>
		public static readonly ObjectDefinition SELDAZOUserCodeDomain = new ObjectDefinition("SELDAZOUserCode", ObjClass.Domain);
        public static readonly ObjectDefinition ContextSDT = new ObjectDefinition("SELDAZOContext", ObjClass.SDT);
        /// <summary>
        /// Definitions without a class argument are left to the ObjectDefinition default. The audit
        /// procedures below all sit in the SELDAZOAudit module, which matches
        /// Constants.SELDAZOAudit.ModuleName.
        /// </summary>
        public static readonly ObjectDefinition SELDAZOAuditDatastoreNameProcedure = new ObjectDefinition("SELDAZOAudit.DatastoreName");
        public static readonly ObjectDefinition SchemeNameProcedure = new ObjectDefinition("SELDAZOAudit.SchemeName");
        public static readonly ObjectDefinition GetFileContentProcedure = new ObjectDefinition("SELDAZOAudit.GetFileContent");

        /// <summary>
        /// This group covers reading the audited tables, creating metadata, creating or dropping
        /// all triggers, and saving audited entities, tables, attributes and their relationships.
        /// In each case the text after the dot is the procedure's name inside SELDAZOAudit.
        /// </summary>
        public static readonly ObjectDefinition GetAllAuditedTablesProcedure = new ObjectDefinition("SELDAZOAudit.GetAllAuditedTables");
        public static readonly ObjectDefinition CreateAuditMetadataProcedure = new ObjectDefinition("SELDAZOAudit.CreateAuditMetadata");
        public static readonly ObjectDefinition CreateAllTriggersMainProcedure = new ObjectDefinition("SELDAZOAudit.CreateAllTriggersMain");
        public static readonly ObjectDefinition DropAllTriggersMainProcedure = new ObjectDefinition("SELDAZOAudit.DropAllTriggersMain");
        public static readonly ObjectDefinition SaveAuditedEntityProcedure = new ObjectDefinition("SELDAZOAudit.SaveAuditedEntity");
        public static readonly ObjectDefinition SaveAuditedTableProcedure = new ObjectDefinition("SELDAZOAudit.SaveAuditedTable");
        public static readonly ObjectDefinition SaveEntityTableRelationshipProcedure = new ObjectDefinition("SELDAZOAudit.SaveEntityTableRelationship");
        public static readonly ObjectDefinition SaveTableAttributeRelationshipProcedure = new ObjectDefinition("SELDAZOAudit.SaveTableAttributeRelationship");
        public static readonly ObjectDefinition SetDescriptionAttributeProcedure = new ObjectDefinition("SELDAZOAudit.SetDescriptionAttribute");
        public static readonly ObjectDefinition SaveAuditedAttributeProcedure = new ObjectDefinition("SELDAZOAudit.SaveAuditedAttribute");

        /// <summary>
        /// There is one before-commit procedure per database, told apart only by the suffix Oracle,
        /// DB2UDB, PostgreSQL or SQLServer. None is module-qualified, so choosing among them means
        /// mapping the database to one of these four fields.
        /// </summary>
        public static readonly ObjectDefinition OracleBeforeCommitProcedure = new ObjectDefinition("SELDAZOBeforeCommitOracle");
        public static readonly ObjectDefinition DB2UDBBeforeCommitProcedure = new ObjectDefinition("SELDAZOBeforeCommitDB2UDB");
        public static readonly ObjectDefinition PostgreSQLBeforeCommitProcedure = new ObjectDefinition("SELDAZOBeforeCommitPostgreSQL");
        public static readonly ObjectDefinition SQLServerBeforeCommitProcedure = new ObjectDefinition("SELDAZOBeforeCommitSQLServer");

        /// <summary>
        /// These names have no dot, so unlike the audit group they carry no module qualifier.
        /// </summary>
        public static readonly ObjectDefinition SessionGetProcedure = new ObjectDefinition("SELDAZOSessionGet");
        public static readonly ObjectDefinition GetContextProcedure = new ObjectDefinition("SELDAZOGetContext");
        public static readonly ObjectDefinition SetContextProcedure = new ObjectDefinition("SELDAZOSetContext");
        public static readonly ObjectDefinition AfterConnectProcedure = new ObjectDefinition("SELDAZOAfterConnectProcedure");
        /// <summary>
        /// The field name speaks of metadata reorganization, but the object it names is the web
        /// panel SELDAZOAudit.CreateAuditTriggersWeb.
        /// </summary>
        public static readonly ObjectDefinition MetadataReorganizationWebPanel = new ObjectDefinition("SELDAZOAudit.CreateAuditTriggersWeb", ObjClass.WebPanel);
        /// <summary>
        /// This is a different object from CreateAllTriggersMainProcedure above: it names
        /// CreateAuditTriggersMain and gives no class, while the next two state Procedure
        /// explicitly.
        /// </summary>
        public static readonly ObjectDefinition CreateAuditTriggersMain = new ObjectDefinition("SELDAZOAudit.CreateAuditTriggersMain");
        public static readonly ObjectDefinition ReorganizationProc = new ObjectDefinition("SELDAZOAudit.Reorganization", ObjClass.Procedure);
        public static readonly ObjectDefinition ReorganizeMetadataProc = new ObjectDefinition("SELDAZOAudit.ReorganizeMetadata", ObjClass.Procedure);

        /// <summary>
        /// Lives in the SELDAZOLog module, matching Constants.ActivityLog.ModuleName.
        /// </summary>
        public static readonly ObjectDefinition ExecuteActivityLogInitializationScript = new ObjectDefinition("SELDAZOLog.ExecuteActivityLogInitializationScript");

        /// <summary>
        /// Qualified with the LanviRa module rather than a SELDAZO one.
        /// </summary>
        public static readonly ObjectDefinition InitializeEventTypes = new ObjectDefinition("LanviRa.InitializeEventTypes", ObjClass.Procedure);

        /// <summary>
        /// These two are also in SELDAZOAudit, with the Procedure class given explicitly.
        /// </summary>
        public static readonly ObjectDefinition GetScriptsDirectory = new ObjectDefinition("SELDAZOAudit.GetScriptsDirectory", ObjClass.Procedure);
        public static readonly ObjectDefinition ExecuteSQL = new ObjectDefinition("SELDAZOAudit.ExecuteSQL", ObjClass.Procedure);
		
		/// <summary>
		/// This is a web panel with no module prefix, placed next to a procedure in the LanviRa
		/// module.
		/// </summary>
		public static readonly ObjectDefinition SELDAZOHomePanel = new ObjectDefinition("SELDAZOHome", ObjClass.WebPanel);
        public static readonly ObjectDefinition GetDesignSystemOptions = new ObjectDefinition("LanviRa.GetDesignSystemOptions", ObjClass.Procedure);
	}
}

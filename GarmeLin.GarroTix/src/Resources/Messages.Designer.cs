#pragma warning disable 1591
namespace GarmeLin.GarroTix.Resources {
	/// <summary>
	///   Strongly-typed and parameterized string resources.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ResXFileCodeGenerator", "12.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	internal class Messages {
		
		private static global::System.Resources.ResourceManager resourceMan;
		
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal Messages() {
		}
		
		/// <summary>
		///   Returns the cached ResourceManager instance used by this class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GarmeLin.GarroTix.Resources.Messages", typeof(Messages).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		/// <summary>
		///   Overrides the current thread's CurrentUICulture property for all
		///   resource lookups using this strongly typed resource class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Help.
		/// </summary>
		internal static string CmdGetNodeHelp {
			get {
				return ResourceManager.GetString("CmdGetNodeHelp", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Add Filter Variable.
		/// </summary>
		internal static string CmdAddFilterVariable {
			get {
				return ResourceManager.GetString("CmdAddFilterVariable", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Add Method Overrides.
		/// </summary>
		internal static string CmdAddMethodOverrides {
			get {
				return ResourceManager.GetString("CmdAddMethodOverrides", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Add Order.
		/// </summary>
		internal static string CmdAddOrder {
			get {
				return ResourceManager.GetString("CmdAddOrder", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Change Entity Manager.
		/// </summary>
		internal static string CmdChangeEntityManager {
			get {
				return ResourceManager.GetString("CmdChangeEntityManager", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Change Grid Layout.
		/// </summary>
		internal static string CmdChangeGridLayout {
			get {
				return ResourceManager.GetString("CmdChangeGridLayout", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Change Report Layout.
		/// </summary>
		internal static string CmdChangeReportLayout {
			get {
				return ResourceManager.GetString("CmdChangeReportLayout", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Change Work With.
		/// </summary>
		internal static string CmdChangeWorkWith {
			get {
				return ResourceManager.GetString("CmdChangeWorkWith", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Create Summary Panel.
		/// </summary>
		internal static string CmdCreateSummaryPanel {
			get {
				return ResourceManager.GetString("CmdCreateSummaryPanel", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Open Dynamic Layout.
		/// </summary>
		internal static string CmdOpenDynamicLayout {
			get {
				return ResourceManager.GetString("CmdOpenDynamicLayout", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Open Summary Panel.
		/// </summary>
		internal static string CmdOpenSummaryPanel {
			get {
				return ResourceManager.GetString("CmdOpenSummaryPanel", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Open User Defined Object.
		/// </summary>
		internal static string CmdOpenUserDefinedObject {
			get {
				return ResourceManager.GetString("CmdOpenUserDefinedObject", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The object name &apos;{0}&apos; is used more than once in the instance..
		/// </summary>
		internal static string ObjectNameDuplicatedInInstance {
			get {
				return ResourceManager.GetString("ObjectNameDuplicatedInInstance", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The instance&apos;s parent must be a transaction or an entity..
		/// </summary>
		internal static string ParentMustBeTransactionOrEntity {
			get {
				return ResourceManager.GetString("ParentMustBeTransactionOrEntity", resourceCulture);
			}
		}
	}
}
#pragma warning restore 1591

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
		///   Looks up a localized string similar to Object name '{0}' is used by more than one element of the instance.
		/// </summary>
		internal static string ObjectNameDuplicatedInInstance {
			get {
				return ResourceManager.GetString("ObjectNameDuplicatedInInstance", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The pattern can only be applied to a transaction.
		/// </summary>
		internal static string ParentMustBeTransactionOrEntity {
			get {
				return ResourceManager.GetString("ParentMustBeTransactionOrEntity", resourceCulture);
			}
		}
	}
}
#pragma warning restore 1591

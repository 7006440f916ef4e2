using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix.Helpers
{
	/// <summary>
	/// Interface implemented by a transaction referenced within the model, it can be of two types,
	/// either the transaction defining the structure or the one pointing to it, plus the information
	/// related to <code>EntityManager</code> and <code>EntityManagersSecurity</code> calls.
	/// </summary>
	public interface IReferencedTransaction
	{
		/// <summary>
		/// Name of the <code>EntityManager</code> that is called from the transaction, with the form
		/// NameOfEntity<code>Manager</code>.
		/// </summary>
		string EntityManagerName { get; }

		/// <summary>
		/// Name of the security or filter list that is called from the transaction, with the form
		/// NameOfEntity<code>Security</code>.
		/// </summary>
		string EntitySecurityName { get; }

		/// <summary>
		/// Collection of attributes that make up the primary key of the structure to which the transaction
		/// is linked. It can be null.
		/// </summary>
		IBaseCollection<string> ParametersCollection { get; }

		/// <summary>
		/// Transaction that is linked (or should be) to the structure being handled (of entity type).
		/// </summary>
		Artech.Genexus.Common.Objects.Transaction Transaction { get; }

		/// <summary>
		/// Generates the code of the transaction.
		/// </summary>
		/// <param name="attNames">Collection of attributes that comprises the primary key.</param>
		/// <param name="returnMode">An indicator of whether transaction will return (ReturnMode) or
		/// not.</param>
		/// <param name="editMode">An indicator if the mode is defined by the user (ByUser), predefined
		/// (Create or Update), or unknown (Unknown).</param>
		/// <param name="filterAttributes">Collection of attributes used as filters from the get-by.</param>
		/// <param name="model">Knowledge Base model to which this entity belongs.</param>
		string PrepareTransaction(IBaseCollection<string> attNames, string returnMode, string editMode, IEnumerable<IFilterAttribute> filterAttributes, KBModel model);

		/// <summary>
		/// Returns a boolean that indicates if the sp has an EntityManager to call
		/// </summary>
		bool HasEntityManagerToCall { get; }
	}
}

/*
 * Fills a sub work-with's argument list once, in the constructor. If the entity manager does not
 * use parameters to create components, the arguments are the primary key attributes of the
 * parent's parent transaction. Otherwise they are the manager's parameter names, and the list
 * stays empty when the manager has no parameters.
 */
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix.Helpers.Parameters_Arguments.Arguments
{
	public class SubWorkWithArguments : Jalnora.SELDAZO.Common.Arguments
	{
		public SubWorkWithArguments(SubWorkWithElement subWorkWith)
		{
			if (!subWorkWith.EntityManagerElement.UseParametersToCreateComponents)
			{
				foreach (Artech.Genexus.Common.Parts.TransactionAttribute current in subWorkWith.ParentParentTransactionElement.Transaction.Structure.Root.PrimaryKey)
				{
					ArgumentElement argumentElement = new ArgumentElement();
					argumentElement.Value = current.Name;
					_arguments.Add(argumentElement);
				}
			}
			else
			{
				if (subWorkWith.EntityManagerElement.Parameters != null)
				{
					foreach (ParameterElement parameter in subWorkWith.EntityManagerElement.Parameters.Parameters)
					{
						ArgumentElement argumentElement = new ArgumentElement();
						argumentElement.Value = parameter.Name;
						_arguments.Add(argumentElement);
					}
				}
			}
		}
	}
}

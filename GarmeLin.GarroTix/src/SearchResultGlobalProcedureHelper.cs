/*
 * Generates GeneXus source text that registers a pattern instance's transaction with a global
 * search procedure. The transaction's qualified name, with dots turned into backslashes, labels
 * both the Case branch and the load code, so the two fragments refer to the same search type.
 */
using System.Text;
using LanviRa.Utils.Helpers;

namespace GarmeLin.GarroTix
{
    public class SearchResultGlobalProcedureHelper
    {
        public bool ShouldBeIncludedInSearchResultProcedure(GarroTixInstance instance)
        {
            TransactionElement transactionElement = instance.Transaction(instance.ParentObject);
            // If no transaction element is found, the transaction counts as not searchable instead
            // of raising an error.
            return transactionElement != null ? transactionElement.Searchable : false;
        }

        public string GetDataProcedureInstanceCode(GarroTixInstance instance)
        {
            var sb = new StringBuilder();
            TransactionElement transactionElement = instance.Transaction(instance.ParentObject);

            sb.AppendLine("\t" + "Case &SearchResultItem.Type = \"" + GetSearchType(instance) + "\"");
            sb.AppendLine("\t\t" + GetSearchGetDataProcedureQualifiedName(transactionElement) + ".Call(&SearchResultItem, &SearchCriteria, &SearchResultTitle, &SearchResultDescription, &SearchResultImage)");

            return sb.ToString();
        }

        private string GetSearchGetDataProcedureQualifiedName(TransactionElement t)
        {
            // An object in the root module is called by its bare name. In any other module the
            // name is prefixed, e.g. module "Sales" gives "Sales.InvoiceSearch".
            if (t.Instance.Module.IsRoot)
            {
                return t.SearchGetDataObjectName;
            }
            else
            {
                return t.Instance.Module.QualifiedName.ToString() + "." + t.SearchGetDataObjectName;
            }
        }

        public string GetSearchableTransactionLoadCode(GarroTixInstance instance)
        {
            StringBuilder activityList = new StringBuilder();

            // Reads the first entry of Transactions, so an instance with no transactions throws
            // here.
            activityList.AppendLine(string.Format("&EntityName = !\"{0}\"", instance.Transactions[0].EntitySecurityName));
            activityList.AppendLine(string.Format("&TransactionDescription = {0}", Strings.DelimitText(instance.ParentObject.Description)));
            activityList.AppendLine(string.Format("&TransactionName = !\"{0}\"", instance.ParentObject.Name));
            activityList.AppendLine(string.Format("&SearchType = \"{0}\"", GetSearchType(instance)));

            activityList.AppendLine("Do 'AddEntity'");
            return activityList.ToString();
        }

        private string GetSearchType(GarroTixInstance instance)
        {
            // For example, "Sales.Invoice" becomes "Sales\Invoice".
            return instance.ParentObject.QualifiedName.ToString().Replace('.', '\\');
        }
    }
}

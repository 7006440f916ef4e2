/*
 * Exposes the loaded parameters element through IParameters, typed as the common parameters base
 * class.
 */
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
	public partial class ParalelTransactionElement
	{
        #region IGetParameters Members

        public Jalnora.SELDAZO.Common.CommonParameters IParameters
        {
            get { return Parameters; }
        }

        #endregion
	}
}

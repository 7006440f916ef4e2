// Stand-in for the host IDE SDK: the image selection dialog, a plain form listing the model's images.
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;

namespace Artech.Genexus.Common.Services
{
    public class SelectImageService
    {
        /// <summary>False (and no image) when the dialog is cancelled or nothing is chosen.</summary>
        public bool SelectImage(KBModel model, out LocalizableImageReference image)
        {
            KBObject chosen = (KBObject)SelectAttributeVariableService.Choose("Select image", "OK", model.Objects.GetAll<Image>(), SelectionMode.One).FirstOrDefault();
            image = chosen == null ? null : new LocalizableImageReference(chosen);
            return chosen != null;
        }
    }
}

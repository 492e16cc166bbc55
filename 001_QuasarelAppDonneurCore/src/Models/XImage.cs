/*
 * Holds image sources for several screen densities, but only DefaultImage can be read back,
 * through Image. The density-specific sources have private getters and are never used by this
 * class.
 */
using Quasarel.AppDonneur.Core.Resources;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Models
{
    public class XImage
    {
        public ImageSource Image
        {
            get
            {
                return DefaultImage;
            }
        }

        public ImageSource DefaultImage
        {
            private get;
            set;
        }

        public ImageSource MdpiImage
        {
            private get;
            set;
        }

        public ImageSource HdpiImage
        {
            private get;
            set;
        }

        public ImageSource Xhdpi
        {
            private get;
            set;
        }

        public ImageSource Xxhdpi
        {
            private get;
            set;
        }
    }
}

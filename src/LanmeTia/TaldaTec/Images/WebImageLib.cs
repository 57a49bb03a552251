/*
 * Pairs an image address with an optional System.Drawing image and two boolean flags, which start
 * as null and false. The image stays null until a caller assigns it through the property, and the
 * caller must release it through dispose. The interface declares how to get a list of image
 * addresses from one address.
 */
using System.Drawing;

namespace LanmeTia.TaldaTec.Images {
    public class WebImage {
        private string _imageUrl;
        private Image _image;
        private bool _bSavePic;
        private bool _bSaveComp;

        public WebImage(string imageUrl) {
            this._imageUrl = imageUrl;
            this._image = null;
            this._bSavePic = false;
            this._bSaveComp = false;
        }

        public string imageUrl {
            set {
                this._imageUrl = value;
            }
            get {
                return this._imageUrl;
            }
        }
        public Image image {
            set {
                this._image = value;
            }
            get {
                return this._image;
            }
        }
        public bool bSavePic {
            set {
                this._bSavePic = value;
            }
            get {
                return this._bSavePic;
            }
        }
        public bool bSaveComp {
            set {
                this._bSaveComp = value;
            }
            get {
                return this._bSaveComp;
            }
        }
        /// <summary>
        /// Reads and writes through the property, so false becomes true and true becomes false.
        /// </summary>
        public void toggleSavePic() {
            this.bSavePic = !(this.bSavePic);
        }
        /// <summary>
        /// Skips disposal when no image has been assigned, so calling this on a fresh instance does
        /// nothing.
        /// </summary>
        public void dispose() {
            if (this.image != null) {
                this.image.Dispose();
            }
        }

    }
    public interface IWebImage {
        string[] getImageUrlList(string url);
    }
}

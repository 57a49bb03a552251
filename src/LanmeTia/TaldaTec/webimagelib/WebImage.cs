/*
 * Holds one image URL fixed at construction, plus an optional image, an optional thumbnail bitmap
 * and a save flag; the image and thumbnail stay null until their setters are called.
 */
using System.Drawing;

namespace lanmetia.taldatec.webimagelib
{
    public class WebImage
    {
        private string imageURL = "";

        private Image image = null;
        private Bitmap thumbBitmap = null;
        private bool bSavePic = false;

        public WebImage(string imageURL) {
            this.imageURL = imageURL;
        }
        
        public string getImageURL() { return imageURL; }

        public void setImage(Image img) { image = img; }
        public Image getImage() { return image; }

        public void setThumbBitmap(Bitmap bitmap) { thumbBitmap = bitmap; }
        public Bitmap getThumbBitmap() { return thumbBitmap; }

        public void setSavePic(bool b) { bSavePic = b; }
        public bool isSavePic() { return bSavePic; }
        /// <summary>
        /// Flips the flag in place, so two calls restore its value; it starts false.
        /// </summary>
        public void toggleSavePic() {  bSavePic = !bSavePic; }

    }

}

/*
 * Declares one method that takes a URL string and returns a string array.
 */
namespace lanmetia.taldatec.webimagelib
{
    public interface IWebImage
    {
        string[] getImageUrlList(string url);
    }
}

/*
 * Declares a single call that takes an image as bytes together with a share text, a link and a
 * subject.
 */
namespace Fillwords.Utils.Share
{
    public interface IShareImageInterface
    {
        void ShareImage(byte[] image, string shareText, string shareLink, string subject);
    }
}

/*
 * Shares a capture of the main camera's view together with localized text, a subject and an app
 * link. Only Android has a share implementation here; on any other platform AskFriends returns
 * before sharing. TakeScreenshot renders the camera into a temporary RenderTexture and copies its
 * pixels into a new Texture2D. AskFriends encodes that texture to bytes, passes them to the share
 * call and then destroys it.
 */
using Fillwords.Utils.Localization;
using UnityEngine;

namespace Fillwords.Utils.Share
{
    public class ShareManager
    {
        private static ShareManager _instance;

        private ShareManager()
        {
        }

        public static ShareManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ShareManager();
                }
                return _instance;
            }
        }

        public void AskFriends()
        {
            // Only the extension matters: it picks the encoding, and ".png" leads to EncodeToPNG
            // below.
            string imageName = "Share//share_screenshot.png";

            Texture2D screenshotTexture = TakeScreenshot(Screen.width, Screen.height, Camera.main);
            IShareImageInterface shareInterface;
            string appLink;
            if(Application.platform == RuntimePlatform.Android)
            {
                shareInterface = new ShareImageAndroid();
                // The localized link is a format string whose placeholder receives the app's
                // bundle identifier.
                appLink = string.Format(LocalizedStringHelper.Instance.LocalizedString("Share.AskFriends.Link.Android", string.Empty),
                    Application.bundleIdentifier);
            }
            else
            {
                return;
            }

            // TakeScreenshot returns null when the width or height is zero or negative.
            if (screenshotTexture != null)
            {
                byte[] bytes;
                if (imageName.ToLower().EndsWith(".jpg"))
                {
                    bytes = screenshotTexture.EncodeToJPG();
                }
                else
                { 
                    bytes = screenshotTexture.EncodeToPNG();
                }
                shareInterface.ShareImage(bytes, 
                    LocalizedStringHelper.Instance.LocalizedString("Share.AskFriends.Text", string.Empty),
                    appLink,
                    LocalizedStringHelper.Instance.LocalizedString("Share.AskFriends.Subject", string.Empty));
                // The encoded bytes have already been handed over, so the texture is no longer
                // needed.
                Object.Destroy(screenshotTexture);
            }
        }

        /// <summary>
        /// The order matters. The camera renders into the render texture, which is then made active
        /// so ReadPixels copies from it. Both the camera target and the active texture are then set
        /// back to null, so later rendering no longer goes into the temporary texture.
        /// </summary>
        private Texture2D TakeScreenshot(int width, int height, Camera screenshotCamera)
        {
            if (width <= 0 || height <= 0)
            {
                return null;
            }

            if (screenshotCamera == null)
            {
                screenshotCamera = Camera.main;
            }

            Texture2D result = new Texture2D(width, height, TextureFormat.RGB24, false);
            // The 24 sets the depth-buffer bits; the copy in result is RGB24 and has no mipmaps.
            RenderTexture renderTexture = new RenderTexture(width, height, 24);
            screenshotCamera.targetTexture = renderTexture;
            screenshotCamera.Render();
            RenderTexture.active = renderTexture;
            result.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            result.Apply(false);
            screenshotCamera.targetTexture = null;
            RenderTexture.active = null;
            // Apply has already stored the pixels in result, so the temporary render texture can
            // be released.
            Object.Destroy(renderTexture);

            return result;
        }
    }
}

/*
 * Shares an image through an Android send intent. The bytes are written to a fixed file in
 * persistent storage, which each share overwrites. An ACTION_SEND intent then points at that file
 * by a file URI, carries the text and subject, and is started from the current Unity activity.
 */
using System;
using System.IO;
using UnityEngine;

namespace Fillwords.Utils.Share
{
	public class ShareImageAndroid : IShareImageInterface
	{
		public ShareImageAndroid()
		{
		}

		public void ShareImage(byte[] image, string shareText, string shareLink, string subject)
		{
			var path = Path.Combine(Application.persistentDataPath, "share_screenshot.png");
			var file = new FileStream(path, FileMode.Create);
			var binaryWriter = new BinaryWriter(file);
			binaryWriter.Write(image);
			// The writer and stream are closed before the intent is built, so the file is complete
			// when the receiving app opens it.
			binaryWriter.Close();
			file.Close();

			var intentClass = new AndroidJavaClass("android.content.Intent");
			var intentObject = new AndroidJavaObject("android.content.Intent");
			intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
			var uriClass = new AndroidJavaClass("android.net.Uri");
			var uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + path);
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
			// Text and link are joined with no separator, so any spacing must already be in
			// shareText.
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText + shareLink);
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
			intentObject.Call<AndroidJavaObject>("setType", "image/png");

			var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
			unityActivity.Call("startActivity", intentObject);
		}
	}
}

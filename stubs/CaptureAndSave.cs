// Stand-in for the screenshot-and-gallery plug-in (renderer and device): a screenshot is a blank
// texture the size of the screen, and the gallery is a folder under persistentDataPath where each
// saved picture is an empty file named with FILENAME_PREFIX.
using System;
using System.IO;
using UnityEngine;

public class CaptureAndSave : MonoBehaviour
{
    public string FILENAME_PREFIX;

    public void GetFullScreenShot()
    {
        CaptureAndSaveEventListener.Raise(new Texture2D(1080, 1920) { name = "Screenshot" });
    }

    public void SaveTextureToGallery(Texture2D texture)
    {
        var gallery = Path.Combine(Application.persistentDataPath, "Gallery");
        Directory.CreateDirectory(gallery);
        File.WriteAllBytes(Path.Combine(gallery, FILENAME_PREFIX + DateTime.Now.ToString("yyyyMMdd_HHmmssfff") + ".png"), new byte[0]);
    }
}

public static class CaptureAndSaveEventListener
{
    public static event Action<Texture2D> onScreenShotInvoker;

    internal static void Raise(Texture2D texture)
    {
        onScreenShotInvoker?.Invoke(texture);
    }
}

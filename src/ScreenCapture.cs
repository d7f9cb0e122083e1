using UnityEngine;

/// <summary>
/// Captures what a camera (or a camera and one UI panel) shows into a texture of the given size. Nothing is
/// rendered, so the capture is blank; a texture handed in is reused.
/// </summary>
public class ScreenCapture : SingletonMonoBehaviour<ScreenCapture>
{
	public Texture2D CaptureScreenshot(Camera pCamera, int pSize, Texture2D pReuse, bool pBlur)
	{
		return pReuse != null ? pReuse : new Texture2D() { name = pCamera.name + " " + pSize };
	}

	public Texture2D CaptureScreenshotUI(Camera pCamera, UIPanel pPanel, int pSize, Texture2D pReuse)
	{
		return pReuse != null ? pReuse : new Texture2D() { name = pPanel.name + " " + pSize };
	}
}

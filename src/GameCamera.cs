using UnityEngine;

// Camera script for the whole game to manipulate the camera
public class GameCamera : MonoBehaviour
{
    // Development resolution width in unit size
    private float devWidth = 6.4f; // DevelopementPixelWidth / pixel per unit = 640 / 100 = 6.4f

    /// <summary>
    /// Only ever enlarges the orthographic size, so the 6.4-unit width stays visible; taller
    /// screens show extra height rather than cropping the sides. Example: size 5 at 9:16 gives
    /// 5*2*0.5625 = 5.625 &lt; 6.4, so size becomes 6.4/(2*0.5625) ≈ 5.69.
    /// </summary>
    void Start()
    {
        // Camera orhtographic size (in units)
        float camOrthoSize = GetComponent<Camera>().orthographicSize;

        // Aspect ratio
        float aspectRatio = (float)Screen.width / Screen.height;

        // Camera visible width
        float camVisibleWidth = camOrthoSize * 2f * aspectRatio;

        // Modify orthogonal size only if the current camera visible width is less than the development width
        if (camVisibleWidth < devWidth)
        {
            // Adjusting the camera orthographic size based on the aspect ratio
            camOrthoSize = (devWidth / (2f * aspectRatio));

            // Setting new cam orthographic size
            GetComponent<Camera>().orthographicSize = camOrthoSize;
        }
    }
}

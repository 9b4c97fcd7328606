using UnityEngine;

/// <summary>
/// Shows average frames per second every updateInterval seconds, coloured by threshold.
/// </summary>
public class FPSCounter : MonoBehaviour
{
    public float updateInterval = 0.5F;

    private float accum; // FPS accumulated over the interval
    private int frames; // Frames drawn over the interval
    private float timeleft; // Left time for current interval

    void Start()
    {
        // Hide in release builds
        if (GameEngine.Instance().IsReleaseBuild())
        {
            this.gameObject.SetActive(false);
        }

        // Disables itself when no GUIText is present, since Update writes to guiText.
        if (!GetComponent<GUIText>())
        {
            Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
            enabled = false;
            return;
        }
        timeleft = updateInterval;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // timeScale over deltaTime is the frame rate at normal speed.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // display without fractional digits (F0 format)
            float fps = accum / frames;
            // Average of per-frame rates, e.g. frames of 50 and 30 fps give 40.
            string format = System.String.Format("{0:F0}", fps);
            guiText.text = "FPS: " + format;

            
            // Below 10 red, below 30 yellow, otherwise green.
            if(fps < 10)
                guiText.material.color = Color.red;
            else if (fps < 30)
                guiText.material.color = Color.yellow;
            else
                guiText.material.color = Color.green;

            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }
}

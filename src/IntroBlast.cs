/*
 * Plays a timed intro: once startBool is set, the dragons, camera animation and sound start, then
 * timeC counts seconds and fixed time windows drive the whole sequence. Those windows hide the
 * dragons, tint and thicken the fog, narrow the view, fire the end blast, whiten the fog and
 * finally restore the original fog. Fog goes through RenderSettings and is mirrored in currentFog
 * and currentFogDensity, so each Lerp continues from the last written value. IntroDeEnder counts
 * trigger hits into collisionCounter.
 */
using UnityEngine;

public class IntroBlast : MonoBehaviour {

    public Camera introCamera;
    private float initCameraFov;
    public GameObject dragon1;
    public GameObject dragon2;
    public ParticleSystem endBlast;
    public GameObject hellFire;
    public float endCameraFov = 30f;
    public Color redcolor = new Color(50f, 50f, 50f, 0.5f);
    Color currentFog;
    private float currentFogDensity;
    private float endFogDensity = 0.0055f;
    private float endFogDensity2 = 0.065f;
    private bool startLerp;
    bool startEnd;
    public delegate void IntroEnded();
    public event IntroEnded introEnd;
    public bool startBool;
    public int collisionCounter;
    private float counter = 0.6f;
    private float counter2 = 2f;
    private bool cameraFovCheck;
    private bool cameraFovCheck2;
    public GameObject beginSound;
    public GameObject endSound;
    public GameObject cameraHolder;
    public GameObject clouds;
    public GameObject fires;
    bool started;
    public SimplePanelAlphaFader afterBoomPanel;
    float timeC;
    public GameObject sparks, rainDownMagic;

    public GameObject wholePrefab;
    void Start()
    {
        // Starting fog is saved before anything changes it, so Reset can put it back.
        initFogDensity = RenderSettings.fogDensity;
        initFogColor = RenderSettings.fogColor;
        initCameraFov = introCamera.fieldOfView;
        currentFog = RenderSettings.fogColor;
        currentFogDensity = RenderSettings.fogDensity;
    }

    void FixedUpdate()
    {
    
    
        // StartIntro clears startBool and sets started, so each raise of startBool starts the
        // sequence once.
        if(startBool)StartIntro();

        if(started)
        {
            if(startLerp)
            {
                Attack();
                hellFire.SetActive(true);
                cameraFovCheck2 = true;
                
                if(18.9f <= timeC && 19.96f > timeC)endSound.SetActive(true);
            }
            // Between 17 and 18.9 s the dragons are hidden and startLerp is latched on until the
            // shutdown step clears it.
            if(17f <= timeC && 18.9f > timeC){
                startLerp = true;
                dragon1.SetActive(false);
                dragon2.SetActive(false);
            }
            
            // This runs before the blast block, so once Reset restores the fog and EndIntro clears
            // startEnd, the blast block's condition is already false in that step and it cannot
            // overwrite the restored fog.
            if(startEnd)
            {
                if(counter2 >= 0)counter2 = counter2-1f*Time.deltaTime;
                if(counter2 <=0)
                {
                    Reset();
                    EndIntro();
                }
            }
            if(cameraFovCheck)CameraFov2();
            if(cameraFovCheck2)CameraFov();
            // From 19.96 seconds on this runs every step until the fog is restored; counter 0.6
            // delays the shutdown by about 0.6 seconds.
            if(19.96f <= timeC && (counter > 0 || startEnd))
            {
                beginSound.SetActive(false);
                hellFire.SetActive(false);
                Attack2();
                if(counter >= 0)counter = counter-1f*Time.deltaTime;
                if(counter <= 0)
                {
                    ShutDownEffects();
                    afterBoomPanel.enabled = true;
                    Attack3();
                    // introEnd is raised only in the step the shutdown starts.
                    if(!startEnd && introEnd != null)introEnd();
                    startEnd = true;
                    startLerp = false;
                }
            }
            
            // In FixedUpdate Time.deltaTime is the fixed step, so timeC counts seconds since the
            // start; it is advanced last, so each step tests the previous total.
            timeC += 1f * Time.deltaTime;
        }
    }

    void Attack()
    {
        // Lerping from the last written value gives an exponential approach: with a 0.02 s step, t
        // is 0.005 for color and 0.009 for density, closing that fraction of the remaining gap
        // each step.
        RenderSettings.fogColor = Color.Lerp(currentFog, redcolor, Time.deltaTime*0.25f);
        currentFog = RenderSettings.fogColor;
        RenderSettings.fogDensity = Mathf.Lerp(currentFogDensity, endFogDensity, Time.deltaTime*0.45f);
        currentFogDensity = RenderSettings.fogDensity;
    }

    void Attack2()
    {
        endBlast.gameObject.SetActive(true);
        RenderSettings.fogDensity = Mathf.Lerp(currentFogDensity, endFogDensity2, Time.deltaTime*1f);
        currentFogDensity = RenderSettings.fogDensity;
    }

    void Attack3()
    {
        // With a 0.02 s step t is 0.3, so the fog turns nearly white within about ten steps.
        RenderSettings.fogColor = Color.Lerp(currentFog, Color.white, Time.deltaTime*15f);
        currentFog = RenderSettings.fogColor;
    }

    void CameraFov()
    {
        // Nothing in this class clears cameraFovCheck2 once set, so the view keeps easing toward
        // endCameraFov.
        introCamera.fieldOfView = Mathf.Lerp(introCamera.fieldOfView, endCameraFov, Time.deltaTime*0.15f);
    }

    void CameraFov2()
    {
        introCamera.fieldOfView = Mathf.Lerp(introCamera.fieldOfView, 50f, Time.deltaTime*4f);
    }

    public void CheckTime()
    {
        Debug.Log(timeC);
    }

    void ShutDownEffects()
    {
        rainDownMagic.SetActive(false);
        sparks.SetActive(false);
    }
    


    void StartIntro()
    {
        dragon1.GetComponent<DragonMover>().enabled = true;
        dragon2.GetComponent<DragonMover>().enabled = true;
        cameraHolder.animation.Play();
        beginSound.SetActive(true);
        started = true;
        startBool = false;
        
    }

    private float initFogDensity;
    private Color initFogColor;

    void Reset()
    {
        RenderSettings.fogColor = initFogColor;
        RenderSettings.fogDensity = initFogDensity;
    }

    void EndIntro()
    {
        startEnd = false;
    }
}

public class IntroDeEnder : MonoBehaviour {

    public GameObject introBlastObject;
    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.name == "MeteorBlast")
        {
            IntroBlast MyScript = introBlastObject.GetComponent<IntroBlast>();
            MyScript.collisionCounter = MyScript.collisionCounter + 1;
        }
        if(other.gameObject.name == "dragonCamera")
        {
            IntroBlast MyScript = introBlastObject.GetComponent<IntroBlast>();
            MyScript.collisionCounter = MyScript.collisionCounter + 1;
        }
    }
}

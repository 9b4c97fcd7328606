/*
 * Debug key shortcuts that switch which cameras are active for screen captures. Holding 5 keeps
 * the normal camera and hides the UI camera, 6 restores both the normal and UI cameras, and 7 or 8
 * leaves only one of the two capture cameras on. Input.GetKey is true on every frame the key is
 * held, so the chosen state is applied again each frame, and when several keys are held the check
 * that runs last wins.
 */
using UnityEngine;

public class ScreenCaptureshortcuts : MonoBehaviour {

    public GameObject Normalcamera;//liget kaamera le
    public GameObject uicamera;//default kameera Ui toimub sellest
    public GameObject screencapture1;//screen capturing camera 1
	public GameObject screencapture2;//screen capturing camera 2

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

        if (Input.GetKey("5"))
        {
            uidisable();
        }
        if (Input.GetKey("6"))
        {
            NormalState();
        }
        if (Input.GetKey("7"))
        {
            CameraState1();
        }
        if (Input.GetKey("8"))
        {
            CameraState2();
        }
	}

    void NormalState()
    {
        Normalcamera.SetActive(true);
        uicamera.SetActive(true);
        screencapture1.SetActive(false);
        screencapture2.SetActive(false);
    }


    void CameraState1()
    {
        screencapture1.SetActive(true);
        screencapture2.SetActive(false);

        Normalcamera.SetActive(false);
        uicamera.SetActive(false);
		
    }

    void CameraState2()
    {
        screencapture2.SetActive(true);
		screencapture1.SetActive(false);

        Normalcamera.SetActive(false);
        uicamera.SetActive(false);
		
	}

    void uidisable()
    {
        Normalcamera.SetActive(true);
        uicamera.SetActive(false);
        screencapture1.SetActive(false);
        screencapture2.SetActive(false);
    }
}

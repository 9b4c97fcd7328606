using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Dialog with + and - buttons that change game speed in steps of 5, kept within 1x to 20x.
/// </summary>
public class BuildingDialog : Dialog
{
    public UILabel labelServerAccTitle;
    public UILabel labelAddAccButton;
    public UILabel labelDecAccButton;
    public UILabel labelServerAccRate;
    public UIButton buttonAddAcc;
    public UIButton buttonDecAcc;

    /// <summary>
    /// Called by mono / unity before the first frame update
    /// </summary>
    private void Start()
    {
        if (labelServerAccTitle == null) {
          Debug.LogError("labelServerAccTitle not assigned. Check the inspector!!", this);
        }

        if (labelAddAccButton == null) {
          Debug.LogError("labelAddAccButton not assigned. Check the inspector!!", this);
        }

        if (labelDecAccButton == null) {
          Debug.LogError("labelDecAccButton not assigned. Check the inspector!!", this);
        }

        if (labelServerAccRate == null) {
          Debug.LogError("labelServerAccRate not assigned. Check the inspector!!", this);
        }

        if (buttonAddAcc == null) {
          Debug.LogError("buttonAddAcc not assigned. Check the inspector!!", this);
        }

        if (buttonDecAcc == null) {
          Debug.LogError("buttonDecAcc not assigned. Check the inspector!!", this);
        }

        GuiCoreInit();
        // The town-data subscription only exists outside world view, where townGameServer is set;
        // OnDestroy unsubscribes when it is set.
        if (this.gUIStateManager.state == ViewStates.viewStates.worldView)
        {
            GuiWorldViewInit();
        }
        else
        {
            GuiTownViewInit();
            this.townGameServer.TownDataChanged += this.Refresh;
        }

        this.gameEngine.gameTime.OneSecChanged += this.Refresh;
        this.gUIStateManager.GUIViewChanged += this.Refresh;

        labelServerAccTitle.text = "Accelerate";
        labelAddAccButton.text = "+";
        labelDecAccButton.text = "-";
        labelServerAccRate.text = this.gameTime.GameSpeed().ToString() + "x";

        // Listens to every NGUI click via the generic handler, so OnClick has to filter by the
        // name of the hit collider.
        UIEventListener.Get(UICamera.genericEventHandler).onClick += OnClick;
        
        this.Refresh();
    }

    private void OnDestroy()
    {
        this.gameEngine.gameTime.OneSecChanged -= this.Refresh;
        this.gUIStateManager.GUIViewChanged -= this.Refresh;
        UIEventListener.Get(UICamera.genericEventHandler).onClick -= OnClick;
        if (this.townGameServer != null)
        {
            this.townGameServer.TownDataChanged -= this.Refresh;
        }  
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnClick(GameObject obj)
    {
        bool addAcc = true;

        if (UICamera.lastHit.collider == null)
        {
            return;
        }
        Log("Click: " + UICamera.lastHit.collider.name);

        // Buttons are matched by name, so another collider with the same name would also change
        // speed.
        if (UICamera.lastHit.collider.name == buttonAddAcc.name)
        {
            addAcc = true;
        }
        else if (UICamera.lastHit.collider.name == buttonDecAcc.name)
        {
            addAcc = false;
        }
        else
        {
            return;
        }

        ChangeAcceleration(addAcc);
    }

    void ChangeAcceleration(bool addAcc)
    {
        const bool AddAccEnum = true; // Clever. Accelerate == bool(True) || Deccelerate == bool(False)
        int changeAccelerationBy = this.gameTime.GameSpeed();

        switch(addAcc)
        {
            case false:
                // Stepping from 8 gives 3; from 3 gives -2, which is clamped to 1.
                changeAccelerationBy -= 5; //post condition, if not perfect mult of 5, we get user friendly numbers like 3
                break;
            case AddAccEnum:
                changeAccelerationBy += 5; //post condition, if not perfect mult of 5, we get user friendly numbers like 8
                break;
        }

        // add or remove 5 to or from the changeAccelerationBy variable
        // addAcc for add, or dec for dec

        if (changeAccelerationBy > 20) //max speed is 20x
        {
            changeAccelerationBy = 20;
        } 
        else if (changeAccelerationBy < 1) //min speed is 1x
        {
            changeAccelerationBy = 1;
        }

        gameEngine.ChangeGameTime(changeAccelerationBy);
        this.Refresh();
    }

    void SetAccRateText()
    {
        labelServerAccRate.text = gameTime.GameSpeed().ToString() + "x";
    }

    private void Refresh()
    {
        // Refresh updates visibility and the speed label.
        this.thisObject.SetActive(this.visibility);
        this.SetAccRateText();
    }
}

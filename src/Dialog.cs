/*
 * Base for dialogs that looks up town and engine services. GuiTownViewInit gets the TownGameServer
 * from the object tagged "Landscape", and ServerConnector, Definitions and GameTime from
 * gameEngine. GuiWorldViewInit only assigns the ServerConnector. Start and Update are empty, so
 * the protected fields are filled only when a subclass calls one of these methods.
 */
using UnityEngine;

/// <summary>
/// Abstracts dialogs. Provides update cycle connections to the core etc...
/// </summary>
public class Dialog : GUICore
{
    #region internal state
    protected TownGameServer townGameServer;
    protected ServerConnector gameServer;
    protected Definitions defs;
    protected GameTime gameTime;
    #endregion

    #region monobehaviour handlers
    private void Start()
    {

    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    private void Update()
    {

    }

    #endregion

    #region protected functions

    protected void GuiTownViewInit()
    {
        /**
         * Init some stuff
         */
        townGameServer = GameObject.FindGameObjectWithTag("Landscape").GetComponent<TownGameServer>();
        gameServer = gameEngine.GetComponent<ServerConnector>();
        defs = gameEngine.GetComponent<Definitions>();
        gameTime = gameEngine.GetComponent<GameTime>();

        // A missing component only logs an error; the method goes on and leaves that field null.
        if (townGameServer == null)
        {
            Debug.LogError("TownGameServer not found. Check the code!!", this);
        }
        if (gameServer == null)
        {
            Debug.LogError("ServerConnector not found. Check the code!!", this);
        }
        if (defs == null)
        {
            Debug.LogError("Definitions not found. Check the code!!", this);
        }
        if (gameTime == null)
        {
            Debug.LogError("GameTime not found. Check the code!!", this);
        }
    }

    /// <summary>
    /// Only gameServer is assigned here; each check below logs an error and does not stop
    /// execution.
    /// </summary>
    protected void GuiWorldViewInit()
    {
        gameServer = gameEngine.GetComponent<ServerConnector>();

        if (gameEngine == null)
        {
            Debug.LogError("TownGameServer not found. Check the code!!", this);
        }

        if (gameServer == null)
        {
            Debug.LogError("TownGameServer not found. Check the code!!", this);
        }

        if (defs == null)
        {
            Debug.LogError("Definitions not found. Check the code!!", this);
        }
    }

    #endregion

}

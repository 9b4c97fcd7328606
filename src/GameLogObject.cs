/*
 * Prefixes each message with the local time as [HH:mm:ss:fff]: and forwards it to Unity's log when
 * GameEngine's logLevel allows; the error and warning checks compare against a threshold, so enum
 * order decides which levels pass.
 */
using UnityEngine;
using GameEngineLib;

public class GameLogObject
{
    public void Log(string logStr)
    {
        if (GameEngine.Instance().logLevel == GameEngine.LogLevel.LogAll)
        {
            Debug.Log(Timestamp() + logStr);
        }
    }

    public void LogError(string logStr)
    {
        if (GameEngine.Instance().logLevel <= GameEngine.LogLevel.NormalAndErrorOnly)
        {
            Debug.LogError(Timestamp() + logStr);
        }
    }

    public void LogWarning(string logStr)
    {
        if (GameEngine.Instance().logLevel <= GameEngine.LogLevel.NormalWarningAndErrorOnly)
        {
            Debug.LogWarning(Timestamp() + logStr);
        }
    }

    private string Timestamp()
    {
        return "[" + System.DateTime.Now.ToString("HH:mm:ss:fff") + "]: ";
    }
}

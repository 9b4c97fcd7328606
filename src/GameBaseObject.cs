/*
 * Base MonoBehaviour with logging helpers. Each helper checks GameEngine's log level, prefixes the
 * message with the local time to the millisecond, and passes it to Unity's Debug log.
 */
using System;
using UnityEngine;

public class GameBaseObject : MonoBehaviour {

	public void Log(string logStr) {
		
		if(GameEngine.Instance().logLevel == GameEngine.LogLevel.LogAll) {
			Debug.Log(Timestamp() + logStr);
		}
	}

	public void LogWarning(string logStr) {
		if(((int)GameEngine.Instance().logLevel) <= (int)GameEngine.LogLevel.LogAll) {
			Debug.LogWarning(Timestamp() + logStr);
		}
	}
	
	public void LogError(string logStr) {
		if(((int)GameEngine.Instance().logLevel) <= (int)GameEngine.LogLevel.LogError) {
			Debug.LogError(Timestamp() + logStr);
		}
	}
    string Timestamp()
    {
        return "[" + DateTime.Now.ToString("HH:mm:ss:fff") + "]: ";
    }
}

using System;
using UnityEngine;

public class GameTime : GameBaseObject
{
	public delegate void OneSecTimerEventHandler();

	public event OneSecTimerEventHandler OneSecChanged;
	private DateTime gameTime;
	private DateTime initTime; 
	private DateTime serverTime;
	/// <summary>
	/// Server clock minus the local clock at sync; adding it to the local time gives server-aligned
	/// time.
	/// </summary>
	private TimeSpan serverTimeDiff;
	private UInt32 serverTicks;
	private UInt32 currentTicks;
	private int gameSpeedX = 1;

	public UInt32 GetServerTicks()
	{
		return currentTicks;
	}
	
	public string GetGameTimeString(string format)
	{
		return gameTime.ToString(format);
	}
	
	public DateTime GetCurrentGameTime()
	{
		return gameTime;
	}
	
	public int GameSpeed()
	{
		return gameSpeedX;
	}
	
	public void SetMultiplier(int newMultiplier)
	{
		gameSpeedX = newMultiplier;
	}
	
	public void InitializeTimer(ServerTimeGetMessage message)
	{
		initTime = DateTime.Now;
		Debug.Log("Current local time: " + initTime.ToString());
		
		serverTime = new DateTime(message.year, message.month, message.day, message.hour, message.minute, message.second);
		Debug.Log("Current server time: " + serverTime.ToString());
		
		serverTimeDiff = serverTime.Subtract(initTime);
		Debug.Log("Server time diff: " + serverTimeDiff.ToString());
		
		serverTicks = message.gameEngineTicks;
		// Ticks start at the server's value and are recomputed from it each second.
		currentTicks = serverTicks;
		
		//autoupdate
		CancelInvoke("RunOneTick");
		InvokeRepeating("RunOneTick",1f,1f);
	}

	void RunOneTick()
	{
		TimeSpan localTimeDiff = DateTime.Now.Subtract(initTime);
		// Example: serverTicks 1000, speed 2, 3.6 seconds elapsed gives 1000 + 7 = 1007, since the
		// cast truncates 7.2.
		currentTicks = serverTicks + (UInt32)(gameSpeedX*localTimeDiff.TotalSeconds);
		
		// Game time is not scaled by gameSpeedX, and it is only set here, so it keeps its default
		// until the first tick.
		gameTime = DateTime.Now+serverTimeDiff;
	
		// The event is null when nothing has subscribed.
		if (OneSecChanged != null)
		{
			OneSecChanged();
		}
	}
}

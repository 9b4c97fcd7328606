/*
 * Writes messages to the game server over a TcpClient stream and adds the byte count sent to
 * GameEngine.outgoingData. Binary payloads are first wrapped in JSON together with the session
 * cookie. Failures are reported through msgSentEvent with the error text, while StartSending
 * raises it with an empty string.
 */
using System;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

public class SenderThread {

	public TcpClient mySocket;
	public GameEngineMsgBase msgToSend;

	public delegate void MessageSent(string res);
	public event MessageSent msgSentEvent;

	public string gameServerCookie = string.Empty;

	public void StartSending()
	{
		if(msgSentEvent != null)
		{
			msgSentEvent(string.Empty);
		}
	}

	void SendData(byte[] data, bool binaryMessage)
	{
		try
		{

			NetworkStream socketStream = mySocket.GetStream();
			if(binaryMessage)
			{
				byte[] tmp = ConvertToMessageWithCookie(data);
				GameEngine.Instance().outgoingData += tmp.Length;
				socketStream.Write(tmp, 0, tmp.Length);
			}
			else
			{
				GameEngine.Instance().outgoingData += data.Length;
				socketStream.Write(data, 0, data.Length);
			}

			socketStream.Flush();

		}
		catch (Exception e)
		{
			Debug.LogError("Unable to connect: " + e.ToString());
			if(msgSentEvent != null)
			{
				msgSentEvent("Unable to connect: " + e.ToString());
			}
		}
	}

	/// <summary>
	/// Base64-encodes the payload. For the bytes 1, 2, 3 this gives
	/// {"msg":"AQID","c":"&lt;cookie&gt;"} in UTF-8.
	/// </summary>
	byte[] ConvertToMessageWithCookie(byte[] binary_message)
	{
		string base64_msg = Convert.ToBase64String(binary_message);
		string str = "{\"msg\":\"" + base64_msg + "\",\"c\":\"" + gameServerCookie + "\"}";
		byte[] message = Encoding.UTF8.GetBytes(str);
		return message;
	}
}

/*
 * Holds one chat line's sender, text and time set through Fill, and formats it as "[time] name:
 * msg". The object overload needs a non-null msg.
 */
using UnityEngine;
using System;

public class ChatEntry : MonoBehaviour
{

	public string Name { get; private set; }

	public string Msg { get; private set; }

	public DateTime TimeStamp { get; private set; }

	// Use this for initialization;
	void Start ()
	{
	
	}

	public void Fill (string name, string msg, DateTime time)
	{
		Name = name;
		Msg = msg;
		TimeStamp = time;
	}

	public void Fill (string name, object msg, DateTime time)
	{
		Fill (name, msg.ToString (), time);
	}

	public override string ToString ()
	{
		return "[" + TimeStamp.ToString ("T") + "] " + Name + ": " + Msg;
	}
}

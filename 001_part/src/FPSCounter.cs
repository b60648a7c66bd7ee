/*
 * Counts frames and, on clients, computes FPS once every updateInterval seconds. When performance
 * testing is on and the camera is near level, it lowers or raises quality after sustained low or
 * high FPS. Each frame it publishes rounded FPS, ping and rangefinder distance as static fields.
 * It rebuilds infoText only when one of those values, or the sent-bytes count, differs from the
 * previous frame.
 */
using System;
using System.Text;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class FPSCounter : MonoBehaviour
{
	public float updateInterval = 1.0f;
	
	private int frames = 0;
	private float timer;
	private float fps = 15.0f;
	
	private float targetDistance;
	
	private int drawMode = 0;
	private float lowFrameTime = 0;
	private float highFrameTime = 0;
	
	public static float thePing;
	public static float theFPS;
	public static float theRange;
	
	public static string infoText;
	public static bool changed = false;

	private float lastFPS;
	private float lastPing;
	private float lastRange;
	private int lastBytesSent = 0;
	
	private StringBuilder sb = new StringBuilder();
	
	public virtual void Start()
	{
		timer = Time.time;
		// Overrides any inspector value with 1 second.
		updateInterval = 1.0f;
	}
	
	public virtual void Update()
	{
		// Previous values are saved before recalculation so that changed compares this frame with
		// the last one.
		lastFPS = theFPS;
		lastPing = thePing;
		lastRange = theRange;
		
		frames++;

		if( NetworkFunctions.network.isClient && Time.time > timer + updateInterval )
		{
			// While the nav menu is visible, neither the timer nor the frame count is reset, so
			// the next reading averages over the whole span.
			if( !NavMenuViewController.IsVisible() )
			{
				// For example, 45 frames over 1.5 seconds gives 30 FPS.
				fps = frames / (Time.time - timer);
				timer = Time.time;
				frames = 0;
				
				if( (bool)CameraControllerScript.theInstance.mainCamera )
				{
					float cameraRot = CameraControllerScript.theInstance.transform.eulerAngles.x;
					
					// eulerAngles.x runs from 0 to 360, so a pitch of 20 degrees upward reads as
					// 340; only views within about 20 degrees of level adjust quality.
					if( Mathf.Abs( cameraRot ) <= 20 || cameraRot >= 340 )
					{
						if( GameSettingsController.testPerformance )
						{
							if( fps < 30.0f )
							{
								lowFrameTime += updateInterval;
								
								// The threshold grows with each switch: with 0 switches the first
								// slow interval triggers a change, and with 2 switches more than
								// 10 seconds are needed.
								if( lowFrameTime > ( 5 * GameSettingsController.qualitySwitches ) )
								{
									GameSettingsController.qualitySwitches++;
									// The cap of 8 limits the threshold to 40 seconds.
									if( GameSettingsController.qualitySwitches > 8 )
										GameSettingsController.qualitySwitches = 8;
									
									GameSettingsController.decreaseQuality();
									lowFrameTime = 0;
								}
							}
							else
							{
								// Good intervals drain the accumulated slow time, never below
								// zero.
								lowFrameTime -= updateInterval;
								
								if( lowFrameTime < 0 )
									lowFrameTime = 0;
							}
							
							if( fps > 60.0f )
							{
								highFrameTime += updateInterval;
								
								if( highFrameTime > ( 5 * GameSettingsController.qualitySwitches ) )
								{
									GameSettingsController.qualitySwitches++;
									if( GameSettingsController.qualitySwitches > 8 )
										GameSettingsController.qualitySwitches = 8;
									GameSettingsController.increaseQuality();
									highFrameTime = 0;
								}
							}
							else
							{
								highFrameTime -= updateInterval;
								
								if( highFrameTime < 0 )
									highFrameTime = 0;
							}
						}
					}
				}
			}
		}

		// 1 when the local player controller is owned here, 2 on a server or for a controller that
		// is not owned, and 0 otherwise.
		if( NetworkFunctions.network.isServer || GameControllerScript.thePlayerController )
		{
			if( GameControllerScript.thePlayerController && GameControllerScript.thePlayerController.networkPlayerScript.isMine() )
				drawMode = 1;
			else
				drawMode = 2;
		}
		else
			drawMode = 0;

		// Range is measured only on a client whose weapon has a rangefinder; otherwise -1, which
		// the text builder skips because it needs a value above 0.
		if( GameControllerScript.thePlayerController && GameControllerScript.thePlayerController.theCharacter && GameControllerScript.thePlayerController.theCharacter.weapon && GameControllerScript.thePlayerController.theCharacter.weapon.rangeFinder )
		{
			if( NetworkFunctions.network.isClient && GameControllerScript.thePlayerController )
				targetDistance = ( GameControllerScript.thePlayerController.targetPoint - GameControllerScript.thePlayerController.theCharacter.transform.position ).magnitude;
			else
				targetDistance = -1;
		}
		else
			targetDistance = -1;
		
		theFPS = Mathf.Round( fps );
		NetworkFunctions.FPS = (int)theFPS;

		if( NetworkFunctions.network.isClient )
			thePing = NetworkFunctions.network.GetAveragePing( NetworkFunctions.network.connections[0] );
		else
			thePing = -1;
		
		theRange = targetDistance;

		if( theFPS != lastFPS || thePing != lastPing || theRange != lastRange || ConnectionManager.bytesSent != lastBytesSent )
			changed = true;
		else
			changed = false;

		if( changed )
		{
			sb.Length = 0;
		
			if( theRange > 0 )
				sb.Append( "Range: " + Mathf.Floor( theRange ) + "m" );
			
			if( ClientScript.player != null && ClientScript.player.adminRole >= 4 )
			{
				if( ConnectionManager.bytesSent > 0 )
				{
					// For example, 1500 bytes shows as "1.5 K/s", while 800 shows as "800 B/s".
					if( ConnectionManager.bytesSent >= 1000 )
						sb.Append( "    Send: " + ( ConnectionManager.bytesSent / 1000.0f ).ToString( "F1" ) + " K/s" );
					else
						sb.Append( "    Send: " + ConnectionManager.bytesSent + " B/s" );
				}
				
				if( ConnectionManager.bytesReceived > 0 )
				{
					if( ConnectionManager.bytesReceived >= 1000 )
						sb.Append( "    Receive: " + ( ConnectionManager.bytesReceived / 1000.0f ).ToString( "F1" ) + " K/s" );
					else
						sb.Append( "    Receive: " + ConnectionManager.bytesReceived + " B/s" );
				}

				// lastBytesSent is updated only for admin roles of 4 or more.
				lastBytesSent = ConnectionManager.bytesSent;
			}

			if( thePing != -1 )
				sb.Append( "    Ping: " + thePing );

			sb.Append( "    FPS: " + theFPS );
			
			infoText = sb.ToString();
		}
	}
}

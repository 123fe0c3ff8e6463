using UnityEngine;
using System;
using LWF;

namespace Jalsato.Ville
{
public class ClientCapability
{
	public static float SCALE;
	public static int VIRTUAL_WIDTH;
	public static int VIRTUAL_HEIGHT;

	public static int FRAMERATE_FOR_INTERACTIVE;
	
	public static int FRAMERATE_FOR_IDLE;
	
	public static float originScreenWidth;
	public static float originScreenHeight;
	
	public static int DEFAULT_CONTENTS_WIDTH = 960;
	
	public static readonly float WAIT_FOR_IDLE = 60f;
	
	public static float MAP_MAX_ORTHOGRAPHIC_SIZE = 5f;
	public static float MAP_MIN_ORTHOGRAPHIC_SIZE = 1.4f;
	
	/// <summary>
	/// Init the specified frameRate.
	/// </summary>
	public static void Init(int frameRate)
	{
		// Both checks cache their result in static fields, so they run before anything reads
		// IsLowSpecDevice or IsMemorySizeSmall.
		CheckMemorySize();
		CheckClockFrequency();
		FRAMERATE_FOR_INTERACTIVE = FRAMERATE_FOR_IDLE = frameRate;
		originScreenWidth = Screen.width;
		originScreenHeight = Screen.height;
		// Only the first Init changes the resolution. Later calls reuse the virtual size worked
		// out the first time and only reset the frame rates.
		if(SCALE == 0)
		{
			// Example: a 2560x1440 screen gives SCALE 2560/1136 ≈ 2.254 and a virtual size of
			// 1136x639. Screens whose longer side is 1136 or less keep SCALE 1 and their native
			// size.
			SCALE = Mathf.Max(Mathf.Max(Screen.width, Screen.height) / 1136.0f , 1f);
			VIRTUAL_WIDTH = Mathf.CeilToInt((float)Screen.width / SCALE);
			VIRTUAL_HEIGHT = Mathf.CeilToInt((float)Screen.height / SCALE);
			Screen.SetResolution(VIRTUAL_WIDTH,VIRTUAL_HEIGHT,true,FRAMERATE_FOR_INTERACTIVE);
		}
		Application.targetFrameRate = FRAMERATE_FOR_INTERACTIVE;
	}
	
	public static void AlignTopLeft(LWF.LWF lwf)
	{
		AlignTop(lwf);
		AlignLeft(lwf);
	}
	
	public static void AlignTopRight(LWF.LWF lwf)
	{
		AlignTop(lwf);
		AlignRight(lwf);
	}
	
	public static void AlignBottomRight(LWF.LWF lwf)
	{
		AlignBottom(lwf);
		AlignRight(lwf);
	}
	
	public static void AlignBottomLeft(LWF.LWF lwf)
	{
		AlignBottom(lwf);
		AlignLeft(lwf);
	}
	
	public static void AlignTop(LWF.LWF lwf)
	{
		if(IsiPad())
		{
			lwf.property.Move(0,-40);
		}
	}
	
	public static void AlignBottom(LWF.LWF lwf)
	{
		if(IsiPad())
		{
			lwf.property.Move(0,40);
		}
	}
	
	public static void AlignRight(LWF.LWF lwf)
	{
		if(Is4inchRetina())
		{
			// Moves right by half the width beyond the 960 content width. For example, a 1136 wide
			// screen moves 88.
			lwf.property.Move((Screen.width - DEFAULT_CONTENTS_WIDTH)/2f, 0);
		}
	}
	
	public static void AlignLeft(LWF.LWF lwf)
	{
		if(Is4inchRetina())
		{
			lwf.property.Move((Screen.width - DEFAULT_CONTENTS_WIDTH)/-2f, 0);
		}
	}
	
	/// <summary>
	/// Determines if current device is tablet.
	/// </summary>
	/// <returns><c>true</c> if this instance is tablet; otherwise, <c>false</c>.</returns>
	public static bool IsTablet()
	{
		return IsiPad();
	}
	
	/// <summary>
	/// Determines if current device is iPad (to distinguish iPad and Android).
	/// </summary>
	/// <returns><c>true</c> if this instance is iPad; otherwise, <c>false</c>.</returns>
	public static bool IsiPad()
	{
		return false;
	}
	
	/// <summary>
	/// Determines if current device is low dpi iPad.
	/// </summary>
	public static bool IsiPadLowDPI()
	{
		return false;
	}
	
	/// <summary>
	/// Determines if current device is High dpi iPad.
	/// </summary>
	public static bool IsiPadRetina()
	{
		return false;
	}
	
	/// <summary>
	/// Determines if this instance is 3.5 inch retina.
	/// </summary>
	/// <returns><c>true</c> if this instance is 3_5inch retina; otherwise, <c>false</c>.</returns>
	public static bool Is3_5inchRetina()
	{
		return false;
	}
	
	/// <summary>
	/// Determines if this instance is 4 inch retina.
	/// </summary>
	/// <returns><c>true</c> if this instance is 4inch retina; otherwise, <c>false</c>.</returns>
	public static bool Is4inchRetina()
	{
		return false;
	}
	
	/// <summary>
	/// Determines if current device is ios (iPhone/iPad) device.
	/// </summary>
	/// <returns><c>true</c> if this instance is ios; otherwise, <c>false</c>.</returns>
	public static bool IsiOS()
	{
		return false;
	}
	
	private static bool isLowSpecDevice ;
	
	public static bool IsLowSpecDevice()
	{
		return isLowSpecDevice ;
	}
	
	public static void CheckClockFrequency()
	{		
		// A device whose model contains SHARP and has 8 cores is always low spec. Other 8 core
		// devices use a 1900 threshold, and everything else uses 1593.
		if(!string.IsNullOrEmpty(SystemInfo.deviceModel)&&SystemInfo.deviceModel.Contains("SHARP"))
		{
			if(SystemInfo.processorCount == 8)
			{			
				isLowSpecDevice = true;
			}
			else
			{
				isLowSpecDevice = SystemInfo.processorFrequency <  1900;
			}
		}
		else if(SystemInfo.processorCount == 8)
		{			
			isLowSpecDevice = SystemInfo.processorFrequency <  1900;
		}
		else
		{			
			isLowSpecDevice = SystemInfo.processorFrequency <  1593;
		}
	}

	private static bool isMemorySizeSmall;
	
	public static bool IsMemorySizeSmall()
	{
		return isMemorySizeSmall;
	}
	
	public static void CheckMemorySize()
	{
		// The limit is inclusive, so a device reporting exactly 1536 counts as small.
		isMemorySizeSmall = SystemInfo.systemMemorySize <= 1536;
	}

	// for texture compression
	public static string ArchiveType()
	{
		if(isAdreno())
		{
			return "android-adreno";
		}
		else
		{
			return "default";
		}
	}

	private static bool isAdreno()
	{
		// The trailing space and the ordinal comparison keep this a plain prefix match that does
		// not depend on culture.
		return SystemInfo.graphicsDeviceName.StartsWith("Adreno ", StringComparison.Ordinal);
	}

	private static bool isAdreno2xx() 
	{
		return SystemInfo.graphicsDeviceName.StartsWith("Adreno 2", StringComparison.Ordinal);
	}

	private static bool isMali4xx()
	{
		return SystemInfo.graphicsDeviceName.StartsWith("Mali-4", StringComparison.Ordinal);
	}

}

}

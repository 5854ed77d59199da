/*
 * Only in the editor, pressing H writes a PNG named with the current time to
 * screenShotPathDirectory. That path is joined without a separator, so it must end with one. Two
 * captures in the same second get the same name.
 */
using UnityEngine;  
using System;  

public class MakeScreenShot : MonoBehaviour
	{
		public String screenShotPathDirectory = "/Users/User/Documents/Work/Sketchwar/Temp/";
		
	    void Update()  
	    {  
	       if ((Application.isEditor) && (Input.GetKeyDown(KeyCode.H))) // make a screenshot in Editor when press "H"  
	            Application.CaptureScreenshot(screenShotPathDirectory + "Screenshot_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".png");    
	    }  
	}

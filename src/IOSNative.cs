/*
 * Static helpers that take an Apple app id or a URL string and hold no instance state.
 */
using UnityEngine;
using JsonFx.Json;

public class IOSNative 
{	
	public static void RedirectToAppStoreRatingPage( string appleId ) {
	}
	
	public static void RedirectToWebPage( string urlString ) {
	}
	
}

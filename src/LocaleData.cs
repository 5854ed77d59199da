using UnityEngine;

// a single item within the configured language
public class LocaleData {

	// the key used to get the localized message
	public string Key;
	//the crc32 of the english title
	public uint Crc;
	// the localized message
	public string Title;
}

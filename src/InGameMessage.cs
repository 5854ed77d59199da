/*
 * Fills a message's id, image URL and link from a compact byte record.
 */
using System;
using System.Text;
using UnityEngine;

public class InGameMessage
{
	public int Id;

	public string ImgUrl;

	public string Link;

	public System.DateTime Date;

	public InGameMessage()
	{
	}

	public void Decode(byte[] bytes)
	{
		this.Id = BitConverter.ToInt32(bytes, 0);
		// Each string has a single length byte, so it is at most 255 bytes. For example,
		// imgUrlLength 10 puts the link length byte at offset 15 and the link itself at offset 16.
		byte imgUrlLength = bytes[4];
		this.ImgUrl = Encoding.UTF8.GetString(bytes, 5, imgUrlLength);
		int offset = 5 + imgUrlLength;
		byte linkLength = bytes[offset];
		offset++;
		this.Link = Encoding.UTF8.GetString(bytes, offset, linkLength);
	}
}

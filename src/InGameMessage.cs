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

	/// <summary>
	/// Layout: Int32 Id, then a length byte and UTF-8 ImgUrl, then a length byte and UTF-8 Link.
	/// Date stays unset.
	/// </summary>
	public void Encode(byte[] bytes)
	{
		this.Id = BitConverter.ToInt32(bytes, 0);
		byte num = bytes[4];
		this.ImgUrl = Encoding.UTF8.GetString(bytes, 5, (int)num);
		int num1 = 5 + num;
		byte num2 = bytes[num1];
		num1++;
		this.Link = Encoding.UTF8.GetString(bytes, num1, (int)num2);
	}
}

/*
 * Drives a vertical scroll list that snaps the item nearest a center marker into place and reports
 * it as the selected weapon. Init stacks the items evenly and picks a start item. Each LateUpdate,
 * CheckPositions measures every item against centerPoint, shades it by distance and records the
 * nearest one. LerpToButton then eases the content toward the start item until that item is
 * nearest, and afterwards toward the nearest item whenever no drag is in progress. The arrow
 * buttons and SelectItem retarget the start item, and the handlers registered in Init receive the
 * scroll and selection events.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class RouletScroll : MonoBehaviour
{
	public  OnRouletScrollHandler OnRouletScroll;
	public  OnRouletSelectHandler OnRouletSelect;

	public  RectTransform     contentPanel;
	public  float             centerMagnetSpeed = 10.0f;
	public  List<WeaponGoldShopRouletItem>	items;
	public  RectTransform	  centerPoint;

	/// <summary>
	/// Absolute vertical gap from each item to centerPoint; Init sizes it and CheckPositions
	/// refills it every frame.
	/// </summary>
	private float[] 		  distance;
	private float[] 		  distanceReposition;
	private float 			  distanceRepositionSize = 800.0f;

	private WeaponGoldShopRoulet			roulet;
	private Transform         viewport;
	/// <summary>
	/// Weapon Id that last played the sound, so reselecting the same weapon stays silent; it is -1
	/// before any selection.
	/// </summary>
	private int 			  lastSelectedWeapon = -1;
	private bool              isEnabled;
	private bool              isDragging;
	private int 			  itemsLength;
	private int 			  itemsDistance;
	private int 			  minButtonNumber;
	private int				  startButtonNumber;
	/// <summary>
	/// False while the content is pulled toward startButtonNumber; CheckPositions sets it true once
	/// that item is nearest, which hands control to nearest-item snapping.
	/// </summary>
	private bool 			  onInit;
	private System.DateTime   LastClickTime;
	private float 			  DoubleClickDelay = 1.0f;
	public  bool			  isNoAvailableWeapons;
	public	bool			  isDisabled = false;

	public int SelectedWeaponId
	{
		get
		{
			return items[minButtonNumber].weapon.Id;
		}
	}

	private float  faderCorner = 0.85f;
	private float  faderMaxCorner = 0.92f;
	private float  faderSize = 3.0f;

	private WeaponGoldShopRoulet Roulet
	{
		get
		{
			if (!roulet)
			{
				roulet = GetComponentInParent<WeaponGoldShopRoulet>();
			}
			return roulet;
		}
	}

	void LateUpdate()
	{
		CheckPositions();
		if (onInit == false)
		{
			// Negating the item's y brings that item to the content origin; for example, an item
			// at y 300 sends the content to -300.
			LerpToButton(-items[startButtonNumber].Rect.anchoredPosition.y);
		}
		else if (isDragging == false)
		{
		   	LerpToButton(-items[minButtonNumber].Rect.anchoredPosition.y);
		}
	}

	public void Init(int startWeaponId, float distanceBeetweenItems, OnRouletScrollHandler OnScroll, OnRouletSelectHandler OnSelect)
	{
		viewport = GetComponent<ScrollRect>().viewport;
		distanceRepositionSize = distanceRepositionSize * FindObjectOfType<Canvas>().scaleFactor;

		itemsLength 	 = items.Count;
		distance 		 = new float[itemsLength];
		distanceReposition = new float[itemsLength];

		for (int i = 0; i < itemsLength; i++)
		{
			// Items are stacked upward from zero; with a spacing of 100, item 2 sits at y 200.
			items[i].Rect.anchoredPosition = new Vector2(items[i].Rect.anchoredPosition.x, distanceBeetweenItems * i);
		}
		// Reads items[1], so Init expects at least two items.
		itemsDistance    = (int)Mathf.Abs(items[1].Rect.anchoredPosition.y - items[0].Rect.anchoredPosition.y);
		// A negative Id sets the flag instead of choosing a start item, and startButtonNumber
		// keeps its value.
		if (startWeaponId >= 0) 
			SelectItem(startWeaponId);
		else
			isNoAvailableWeapons = true;
		OnRouletScroll += OnScroll;
		OnRouletSelect += OnSelect;
		LastClickTime = System.DateTime.Now;
	}

	private void CheckPositions()
	{
		float baseDist = Screen.height / 2.0f;
		for (int i = 0; i < itemsLength; i++)
		{
			distanceReposition[i] = centerPoint.transform.position.y - items[i].transform.position.y;
			distance[i] 		  = Mathf.Abs(distanceReposition[i]);
			float itemToViewPort  = Vector2.Distance(items[i].transform.position, viewport.position);
			// Alpha grows with distance to the viewport relative to half the screen height; on a
			// 1080-pixel screen, 90 units gives 90/540*3 = 0.5, and 162 or more clamps to 0.85.
			float colorAlpha 	  = (itemToViewPort / baseDist) * faderSize;
			colorAlpha = Mathf.Clamp(colorAlpha, 0.0f, faderCorner);

			items[i].Fader.color = new Color(0.0f, 0.0f, 0.0f, colorAlpha);
		}
		float minDistance = Mathf.Min(distance);
		if (minDistance == distance[startButtonNumber])
		{
			onInit = true;
			SelectItemEvent();
		}
		for (int a = 0; a < itemsLength; a++)
		{
		   // Every item tied for the nearest distance is visited, so the highest such index wins
		   // and the select event can fire several times in one frame.
		   if (Mathf.Abs(minDistance - distance[a]) <= double.Epsilon)
			{
				minButtonNumber = a;
				SelectItemEvent();
			}
		}
	}

	private void LerpToButton(float position)
	{
		// Each frame covers the fraction deltaTime*speed of the remaining gap, so the motion eases
		// out; at speed 10 and 60 fps that is about a sixth.
		float newY = Mathf.Lerp(contentPanel.anchoredPosition.y, position, Time.deltaTime * centerMagnetSpeed);
		Vector2 newPosition = new Vector2(contentPanel.anchoredPosition.x, newY);
		contentPanel.anchoredPosition = newPosition;
	}

	public void AddItem(WeaponGoldShopRouletItem item)
	{
		if (items == null)
			items = new List<WeaponGoldShopRouletItem>();
		items.Add(item);
	}

	public void ClearContent()
	{
		items.Clear();
		// Destroys every child of the content panel, not only the objects listed in items.
		foreach (RectTransform child in contentPanel)
		{
			GameObject.Destroy(child.gameObject);
		}
	}

	public void DisableGroup(bool value)
	{
		isDisabled = value;
		foreach (var item in items)
		{
			item.Fader.color = new Color(0.0f, 0.0f, 0.0f, faderMaxCorner);
			item.SetActiveButtons(!value);
		}
	}

	public void RefreshItems()
	{
		foreach (var item in items)
		{
			item.Refresh();
		}
	}

	public void BeginDrag()
	{
		isDragging = true;
		CallOnRouletScroll(false);
	}

	public void EndDrag()
	{
		isDragging = false;
		CallOnRouletScroll(true);
		SelectItemEvent();
	}

	public void UpButton()
	{
		// Presses that come sooner than DoubleClickDelay seconds after the last accepted one are
		// ignored.
		if ((System.DateTime.Now - LastClickTime).TotalSeconds < DoubleClickDelay)
		{
			return;
		}
		LastClickTime = System.DateTime.Now;
		// Wraps from the last item back to the first.
		if (minButtonNumber + 1 <= itemsLength - 1)
		{
			SetItem(minButtonNumber + 1);
		}
		else
		{
			SetItem(0);
		}
	}

	public void DownButton()
	{
		if ((System.DateTime.Now - LastClickTime).TotalSeconds < DoubleClickDelay)
		{
			return;
		}
		LastClickTime = System.DateTime.Now;
		// Wraps from the first item to the last.
		if (minButtonNumber - 1 < 0)
		{
			SetItem(itemsLength - 1);
		}
		else
		{
			SetItem(minButtonNumber - 1);
		}
	}

	public void SelectItemEvent()
	{
		// Nothing is sent and no sound plays until a select handler is registered, which Init
		// does.
		if (OnRouletSelect != null)
		{
			OnRouletSelect(items[minButtonNumber].weapon.Id);
			if (lastSelectedWeapon != SelectedWeaponId)
			{
				lastSelectedWeapon = SelectedWeaponId;
				Roulet.PlaySound();
			}
		}
	}

	public void SelectItem(int weaponId)
	{
		onInit = false;
		// Only records the target index; LateUpdate performs the scroll over the following frames.
		startButtonNumber = items.FindIndex(w => w.Id == weaponId);
	}
	
	/// <summary>
	/// Like SelectItem, but takes a list position; the arrow buttons use it.
	/// </summary>
	private void SetItem(int position)
	{
		onInit = false;
		startButtonNumber = position;
	}

	private void CallOnRouletScroll(bool value)
	{
		if (OnRouletScroll != null)
		{
			OnRouletScroll(value);
		}
	}

}

/*
 * A virtual joystick. Pointer events only record the latest screen position and camera, and
 * FixedUpdate turns them into a local point clamped to radius 100 while the stick is pressed. That
 * point moves AxisPoint and is reported through OnChange. On release the stick recentres and
 * reports zero at once.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class MobileJoystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
   public RectTransform AxisPoint;
   public UnityAction<Vector2> OnChange;
   private RectTransform _rect;
   Vector2 pointerPosition;
   float pointerCornerSize = 100;
   public BattleCam battleCam;
   public Camera targetCamera;
   private bool isActive = false;

   void Awake()
   {
      _rect = GetComponent<RectTransform>();
      // Requires a main camera with a BattleCam component when Awake runs.
      battleCam = Camera.main.GetComponent<BattleCam>();
   }

   void CheckChange(Vector2 pos,Camera cam)
   {
      Vector2 clampedToRect;
      // A point that cannot be mapped onto the rect's plane is ignored, which leaves the last
      // value in place.
      if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(_rect, pos, cam, out clampedToRect))
         return;
      // With a radius of 100, a point at (0,250) is reported as (0,100).
      clampedToRect = Vector2.ClampMagnitude(clampedToRect, pointerCornerSize);
      AxisPoint.localPosition = clampedToRect;
      if (OnChange != null)
         OnChange(clampedToRect);
   }

   public void OnPointerDown(PointerEventData eventData)
   {
      isActive = true;
      pointerPosition = eventData.position;
      targetCamera = eventData.pressEventCamera;
   }

   public void OnPointerUp(PointerEventData eventData)
   {
      AxisPoint.localPosition = Vector3.zero;
      pointerPosition = Vector2.zero;
      if (OnChange != null)
         OnChange(Vector2.zero);
      isActive = false;
   }

   public void OnDrag(PointerEventData eventData)
   {
      pointerPosition = eventData.position;
      targetCamera = eventData.pressEventCamera;
   }

   void FixedUpdate()
   {
      if (isActive)
         CheckChange(pointerPosition,targetCamera);
   }
}

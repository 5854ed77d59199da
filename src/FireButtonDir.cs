/*
 * A fire button that can also act as an aiming stick. Press and release raise OnChange. When a
 * direction callback is set, the touch point, clamped to radius 100, moves DirPoint and is
 * reported relative to DirPoint's starting position. Awake must run before any input arrives,
 * since it caches the rect and that start position.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class FireButtonDir : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
   private RectTransform _rect;
   private float pointerCornerSize = 100;
   private Vector2 _zero;
   private bool _actived;
   public RectTransform DirPoint;
   public event UnityAction<bool> OnChange;
   public event UnityAction<Vector2> DirChanged;

   private void Awake()
   {
      _rect = GetComponent<RectTransform>();
      _zero = DirPoint.localPosition;
   }

   public void SetCallback(UnityAction<Vector2> cb)
   {
      DirChanged = cb;
      // The knob is drawn at 304 when there is no direction callback and at 192 when there is one.
      DirPoint.sizeDelta = DirChanged == null ? new Vector2(304, 304) : new Vector2(192, 192);
   }

   public void OnPointerDown(PointerEventData eventData)
   {
      if (_actived)
         return;
      _actived = true;
      if (OnChange != null)
         OnChange(_actived);
      if (DirChanged == null)
         return;
      Vector2 pointerPosition;
      if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(_rect, eventData.position, eventData.pressEventCamera, out pointerPosition))
         return;
      // Clamping keeps the point within radius 100 of the rect's pivot; (300,400) becomes (60,80).
      pointerPosition = Vector2.ClampMagnitude(pointerPosition, pointerCornerSize);
      DirPoint.localPosition = pointerPosition;
      DirChanged(pointerPosition - _zero);
   }

   public void OnDrag(PointerEventData eventData)
   {
      if (!_actived || DirChanged == null)
         return;
      Vector2 pointerPosition;
      if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(_rect, eventData.position, eventData.pressEventCamera, out pointerPosition))
         return;
      pointerPosition = Vector2.ClampMagnitude(pointerPosition, pointerCornerSize);
      DirPoint.localPosition = pointerPosition;
      DirChanged(pointerPosition - _zero);
   }

   public void OnPointerUp(PointerEventData eventData)
   {
      if (!_actived)
         return;
      _actived = false;
      if (OnChange != null)
         OnChange(_actived);
      if (DirChanged == null)
         return;
      // On release the knob returns to the origin and (0,0) is reported as the direction.
      DirPoint.localPosition = Vector3.zero;
      DirChanged(DirPoint.localPosition);
   }
}

/*
 * Reports pressing and releasing a UI element through OnChange. The Actived flag drops repeated
 * events, so listeners get one true per press and one false per release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class FireButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
   protected bool Actived;
   public event UnityAction<bool> OnChange;

   public virtual void OnPointerDown(PointerEventData eventData)
   {
      if (Actived)
         return;
      Actived = true;
      if (OnChange != null)
         OnChange(Actived);
   }

   public virtual void OnPointerUp(PointerEventData eventData)
   {
      if (!Actived)
         return;
      Actived = false;
      if (OnChange != null)
         OnChange(Actived);
   }
}

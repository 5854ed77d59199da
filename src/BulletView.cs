/*
 * Moves a pooled bullet straight along its up axis until it has gone as far as the aim point, or
 * as far as a closer hit within range, then deactivates it and hands it back through the callback.
 * Play must run first, because Update relies on the transform, start point and callback that Play
 * caches.
 */
using UnityEngine;
using UnityEngine.Events;

public class BulletView : MonoBehaviour
{
   float Speed = 30;
   float _speed;
   float _dist = 999;
   UnityAction<BulletView> _callback;
   LayerMask _mask;
   Vector2 _sp, _ep;
   Transform _transform;
   float _max;

   public void Play(Vector2 endPoint, float range, LayerMask mask, UnityAction<BulletView> cb)
   {
      _transform = transform;
      _mask = mask;
      _speed = Speed;
      _callback = cb;
      _sp = _transform.position;
      _dist = Vector2.Distance(_sp, endPoint);
      _max = range;
      gameObject.SetActive(true);
   }

   void FixedUpdate()
   {
      // Each physics step casts forward, and any hit no farther than _max from the start shortens
      // the stop distance.
      var hit = Physics2D.Raycast(transform.position, transform.up, 300, _mask);
      if (hit.collider == null)
         return;
      var dist = Vector3.Distance(_sp, hit.point);
      if (dist > _max)
         return;
      _dist = dist;
   }

   void Update()
   {
      _transform.Translate(Vector3.up * Time.deltaTime * _speed);
      var dist = Vector3.Distance(_sp, _transform.position);
      if (dist >= _dist)
      {
         gameObject.SetActive(false);
         _callback.Invoke(this);
      }
      // Speed grows by 5 per unit travelled, from 30 up to 150; at distance 10 it is 30 + 50 = 80.
      _speed = Mathf.Clamp(Speed + dist * 5f, Speed, 150);
   }
}

/*
 * Fires bullet visuals for a weapon and recycles them through a pool. Prepare clears the pool and
 * sets the weapon data that both Shoot overloads read. One overload aims at given end points; the
 * other builds end points from a position and direction, fanning multi-pellet group 1 weapons or
 * staggering pellets in time for the rest. Finished bullets return to the pool through their Play
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class WeaponView : MonoBehaviour
{
    /// <summary>
    /// Holds only idle bullets; bullets in flight are not in it, so Clear leaves them alone.
    /// </summary>
    protected readonly List<BulletView> FreeBullets = new List<BulletView>();
    public Transform BulletPrefab;

    public SpriteRenderer Renderer;
    protected WeaponClass Data;

    // for more performance pellets
    private int multyBulletCoef = 10;

    public virtual void Prepare(WeaponClass data, Sprite sprite)
    {
        Clear();
        Data = data;
        Renderer.sprite = sprite;
    }

    public void Clear()
    {
        foreach (var bullet in FreeBullets)
        {
            Destroy(bullet.gameObject);
        }
        FreeBullets.Clear();
    }

    public void Shoot(Vector3[] eps, LayerMask mask)
    {
        if (Data.ActualStats().Pellet > 1 && Data.Group == 1)
        {
            foreach (var ep in eps) // for shotgun 
            {
                var  d = ep - transform.position;
                // The -90 turns the bullet's up axis toward the target: d of (1,0) gives 0 - 90 =
                // -90 degrees.
                OneShoot(ep, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg - 90,mask, Data.ActualStats().Range);
            }
        }
        else
        {
            foreach (var ep in eps)
            {
                var d = ep - transform.position;
                OneShoot(ep, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg - 90, mask, Data.ActualStats().Range);
            }
        }
    }
    
    
    public void Shoot(Vector3 pos, Vector3 dir, LayerMask mask)
    {
        if (Data.ActualStats().Pellet > 1 && Data.Group == 1)
        {
            // Fan starts at -16 degrees and steps 8: five pellets fly at -16, -8, 0, 8 and 16.
            var r = -16F;
            for (var i = 0; i < Data.ActualStats().Pellet; i++) // for shotgun 
            {
                var ep = pos+Quaternion.Euler(0,0, r) *dir * Data.ActualStats().Range;
                var  d = ep - transform.position;
                OneShoot(ep, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg - 90,mask, Data.ActualStats().Range);
                r +=8;
            }
        } 
        else {
            var delay = 0f;
            // With AttackSpeed 0.5 and a coefficient of 10, pellets leave at 0, 0.05, 0.1 seconds
            // and so on, all along the same line.
            var multyBulletTime = Data.ActualStats().AttackSpeed / multyBulletCoef;
            
            for (var i = 0; i < Data.ActualStats().Pellet; i++)
            {
                var ep = pos + dir * Data.ActualStats().Range;
                var d = ep - transform.position;
                
                // Coroutines cannot start on an inactive object, so pellets are fired at once
                // instead.
                if (!gameObject.activeInHierarchy)
                {
                    OneShoot(ep, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg - 90,mask, Data.ActualStats().Range);
                    continue;
                }
                
                StartCoroutine(multyBullets(delay, ep, d, mask));
                delay += multyBulletTime;
            }
        }
    }

    private void  OneShoot(Vector3 endPos, float angle, LayerMask mask, float range)
    {
        BulletView bullet;
        if (FreeBullets.Count > 0)
        {
            // Reuses the earliest returned idle bullet before instantiating a new one.
            bullet = FreeBullets[0];
            FreeBullets.RemoveAt(0);
        }
        else
        {
            bullet = Instantiate(BulletPrefab).GetComponent<BulletView>();
        }
        bullet.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        // Bullets spawn one unit along the weapon's forward axis from its position.
        bullet.transform.position = transform.position + (transform.forward + new Vector3(0,0));
        bullet.Play(endPos, range, mask,b =>
        {
            FreeBullets.Add(b);
        });
    }

    IEnumerator multyBullets(float time, Vector3 ep, Vector3 d, LayerMask mask)
    {
        yield return new WaitForSeconds(time);
        // Range is read when the delayed pellet fires, not when it was scheduled.
        OneShoot(ep, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg - 90,mask, Data.ActualStats().Range);
    }
}

/*
 * Shotgun weapon view that fires five pellets per shot in a fan. Each pellet plays its own copy of
 * the shoot sound, takes a pooled bullet when one is free or instantiates a new one, and goes back
 * to the pool when its Play callback runs.
 */
using UnityEngine;

public class ShootGunView : WeaponView
{
    public override void Shoot(LayerMask mask)
    {
        // Offsets are -16, -8, 0, 8 and 16 degrees from the gun's rotation, a 32-degree spread.
        int angle = -16;
        for (int i = 0; i < 5; i++)
        {
            var sound = Instantiate(ShootSound);
            sound.transform.position = transform.position;
            Destroy(sound.gameObject, sound.clip.length);
            sound.gameObject.SetActive(true);

            BulletView bullet;
            if (FreeBullets.Count > 0)
            {
                bullet = FreeBullets[0];
                FreeBullets.RemoveAt(0);
            }
            else
            {
                bullet = Instantiate(BulletPrefab.transform).GetComponent<BulletView>();
            }

            bullet.transform.rotation = transform.rotation;
            bullet.transform.Rotate(Vector3.forward, angle);
            angle += 8;
            bullet.transform.position = BulletPos.position;
            bullet.Play(mask, (b) => { FreeBullets.Add(b); });
        }
    }
}

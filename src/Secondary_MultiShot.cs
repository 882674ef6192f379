/*
 * Fires two pooled bullets side by side, plus a third from the centre when centerShot is set. The
 * side offsets step perpendicular to fireDir by spread times this object's x scale. They also step
 * forward along fireDir by height scaled screen units. If the pool runs dry midway, bullets
 * already spawned stay in flight and the rest are skipped.
 */
using UnityEngine;

[System.Serializable]
public class Secondary_MultiShot : SecondaryFire
{
	
	public float spread = 0.35f;
	
	public float height = 5;
	
	public bool centerShot;
	
	public override void Fire()
	{
		GameObject bullet = this.SpawnBullet();
		if(bullet == null)
		{
			return;
		}
		/*BULLET OBJECT 1*/
		bullet.transform.position = new Vector3(this.transform.position.x - fireDir.y * this.transform.localScale.x * spread + height * PIXEL_SCALE * fireDir.x, this.transform.position.y + fireDir.x * this.transform.localScale.x * spread + height * PIXEL_SCALE * fireDir.y, -1);
		// Unlike the base class, size here ignores scaleFactor, and mass is fixed at twice the
		// screen ratio.
		float scale = PIXEL_SCALE * 6;		
		bullet.transform.localScale = new Vector3(scale, scale, scale);
		bullet.rigidbody.transform.rotation = Quaternion.identity;
		bullet.rigidbody.velocity = new Vector3(fireDir.x * bulletSpeed, fireDir.y * bulletSpeed, 0);
		
		bullet.rigidbody.mass = PIXEL_SCALE * 2;
		
		
		/*BULLET OBJECT 2*/
		
		bullet = this.SpawnBullet();
		if(bullet == null)
		{
			return;
		}
		// Same offset with the perpendicular sign reversed, mirroring the first bullet about the
		// firing line.
		bullet.transform.position = new Vector3(this.transform.position.x + fireDir.y * this.transform.localScale.x * spread + height * PIXEL_SCALE * fireDir.x, this.transform.position.y - fireDir.x * this.transform.localScale.x * spread + height * PIXEL_SCALE * fireDir.y, -1);
		bullet.transform.localScale = new Vector3(scale, scale, scale);
		bullet.rigidbody.transform.rotation = Quaternion.identity;
		bullet.rigidbody.velocity = new Vector3(fireDir.x * bulletSpeed, fireDir.y * bulletSpeed, 0);
		
		bullet.rigidbody.mass = PIXEL_SCALE * 2;
		
		if(centerShot == false)
			return;
		/*BULLET OBJECT 3*/
		
		bullet = this.SpawnBullet();
		if(bullet == null)
		{
			return;
		}
		// The centre shot gets no forward height offset.
		bullet.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, -1);
		bullet.transform.localScale = new Vector3(scale, scale, scale);
		bullet.rigidbody.transform.rotation = Quaternion.identity;
		bullet.rigidbody.velocity = new Vector3(fireDir.x * bulletSpeed, fireDir.y * bulletSpeed, 0);
		
		bullet.rigidbody.mass = PIXEL_SCALE * 2;
	}
}

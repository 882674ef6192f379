/*
 * Pooled projectile launcher. Start creates 100 bullet instances parked off-screen and asleep, and
 * SpawnBullet hands out the next sleeping one and wakes it. Fire then places that bullet at this
 * object, with size, mass and velocity from the values stored by SetParams. A sleeping rigidbody
 * marks a free slot. ClearActiveBullets returns awake ones to the pool, and OnDestroy destroys
 * them all.
 */
using UnityEngine;

[System.Serializable]
public class SecondaryFire : MonoBehaviour
{
	public int lastSeek;
	
	public GameObject Bullet;
	
	public int preallocate;
	
	protected GameObject[] Bullets;
	
	protected Vector2 fireDir;
	
	protected bool superAmmo = false;
	
	protected float PIXEL_SCALE;
	
	protected float bulletSpeed;
	
	protected float scaleFactor;
	
	public virtual void Fire()
	{
		GameObject bullet = this.SpawnBullet();
		// When every pooled bullet is awake, nothing is fired.
		if(bullet == null)
		{
			return;
		}
		/*BULLET OBJECT*/
		bullet.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, -1);
		// Size and mass grow with screen scale and scaleFactor; e.g. ratio 0.5 and factor 2 give
		// 16.
		float scale = PIXEL_SCALE * 16 * scaleFactor;
		bullet.transform.localScale = new Vector3(scale, scale, scale);
		bullet.rigidbody.velocity = new Vector3(fireDir.x * bulletSpeed, fireDir.y * bulletSpeed, 0);
		
		bullet.rigidbody.mass = scale;
	}
	
	public void Start()
	{
		PIXEL_SCALE = GameManager.pixelRatio();
		Bullets = new GameObject[100];
		for(int i = 0; i < Bullets.Length; i++)
		{
			// Parks each copy far right of the screen; Sleep marks it free for SpawnBullet.
			Bullets[i] = Instantiate(Bullet, new Vector3(Screen.width * 10, 0, 0), Quaternion.identity) as GameObject;
			Bullets[i].rigidbody.Sleep();
		}
	}
	
	public void ClearActiveBullets()
	{
		if(Bullets == null)
			return;
		for(int i = 0; i < Bullets.Length; i++)
		{
			// An awake bullet is in flight, so only those are moved back and put to sleep.
			if(Bullets[i].rigidbody.IsSleeping() == false)
			{
				Bullets[i].transform.position = new Vector3(Screen.width * 10, 0, 0);
				Bullets[i].rigidbody.Sleep();
			}
		}
	}
	
	public void SetParams(Vector2 _fireDir, bool _superAmmo, float _scaleFactor, float _bulletSpeed)
	{
		fireDir = _fireDir;
		superAmmo = _superAmmo;
		scaleFactor = _scaleFactor;
		bulletSpeed = _bulletSpeed;
	}
	
	public GameObject SpawnBullet()
	{
		int arrayLength = Bullets.Length; 
		// lastSeek is public and can point past the end, so it is wrapped before use.
		if(lastSeek >= arrayLength)
		{
			lastSeek = 0;
		}
		for(int i = 0; i < arrayLength; i++)
		{
			// Starts after the last slot handed out and wraps round the whole pool.
			int seek = (i + lastSeek) % arrayLength;
			if(Bullets[seek].rigidbody.IsSleeping())
			{
				Bullets[seek].rigidbody.WakeUp();
				// The next search starts after this slot; e.g. taking slot 99 of 100 sets 100,
				// which the check above turns into 0.
				lastSeek = seek + 1;
				return Bullets[seek];
			}
		}
		return null;
	}
	
	public void OnDestroy()
	{
		if(Bullets == null)
			return;
		for(int i = 0; i < Bullets.Length; i++)
		{
			if(Bullets[i] != null)
			{	
				Destroy(Bullets[i]);
				Bullets[i] = null;
			}
		}
	}
}

/*
 * Handles contact between two objects with the same name: the larger one grows and the smaller one
 * shrinks, and physics bounciness is switched off during the contact and restored afterwards. The
 * collision callbacks set scaleFrom, scaleTo and scaleTimer, and FixedUpdate interpolates the
 * scale over ScaleTime seconds, deactivating the object once its x scale reaches 1 or less. bounce
 * holds the original bounciness, with 0 meaning nothing is saved; SetParams resets it along with
 * the multiplier and Trigger.
 */
using UnityEngine;
using System;

using UnityScript.Lang;

[Serializable]
public class Shrinker : MonoBehaviour
{
    public float ScaleMult = 0.8f;
    public float ScaleTime = 0.5f;
    public GameObject Trigger;
    public bool consume;
    private float bounce;
    public Vector3 scaleTo = Vector3.zero;
    public Vector3 scaleFrom = Vector3.zero;
    public float scaleTimer = 0f;
    public PhysicMaterial dummyMaterial;
    public PhysicMaterial tempMaterial;
    public virtual void OnCollisionStay(Collision collision)
    {
        if (collision.gameObject.name == gameObject.name && bounce == 0)
        {
            // Saves the bounciness once, then zeroes it on both colliders.
            bounce = collider.material.bounciness;
            collider.material.bounciness = 0;
            collision.gameObject.collider.material.bounciness = 0;
        }
    }

    public virtual void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.name == gameObject.name)
        {
            // A second contact keeps the bounciness saved by the first, which is already zeroed.
            if (bounce == 0)
                bounce = collider.material.bounciness;
            tempMaterial = collider.material;
            collider.material = dummyMaterial;
            collider.material = tempMaterial;
            collider.material.bounciness = 0;
            collision.gameObject.collider.material.bounciness = 0;
            // Of two equal ones, the one with the higher instance ID grows.
            if (collision.gameObject.transform.localScale.x < transform.localScale.x
                || collision.gameObject.transform.localScale.x == transform.localScale.x && collision.gameObject.GetInstanceID() < gameObject.GetInstanceID()) // take the smaller one's scale
            {
                scaleFrom = transform.localScale;
                // Growth adds the other object's x scale times (1 - ScaleMult) to every axis; with
                // ScaleMult 0.8 and an other x of 50, the scale grows by 10.
                scaleTo = (scaleFrom + new Vector3(1, 1, 1) * (collision.gameObject.transform.localScale.x * (1f - ScaleMult)));
                scaleTimer = ScaleTime;
            }
            else
            {
                scaleFrom = transform.localScale;
                // The smaller object takes the other object's velocity plus 1% of its own.
                rigidbody.velocity = (collision.gameObject.rigidbody.velocity + rigidbody.velocity * 0.010f);
                // Shrinks by the factor 2 * ScaleMult - 1, which is 0.6 at ScaleMult 0.8, so an x
                // scale of 50 targets 30.
                scaleTo = (scaleFrom * (ScaleMult - (1f - ScaleMult)));
                // Any target below 20 times the pixel ratio collapses to zero, so the shrink runs
                // all the way to deactivation.
                if(scaleTo.x < GameManager.pixelRatio() * 20)
                    scaleTo = Vector3.zero;
                scaleTimer = ScaleTime;
            }
        }
        else
        {
            // Touching anything with a different name restores the saved bounciness.
            if (bounce != 0)
            {
                collider.material.bounciness = bounce;
                bounce = 0;
            }
        }
    }

    public virtual void OnCollisionExit(Collision collision)
    {
        // Leaving a same-named object restores the saved value on both colliders.
        if (collision.gameObject.name == gameObject.name && bounce != 0)
        {
            collider.material.bounciness = bounce;
            collision.gameObject.collider.material.bounciness = bounce;
            bounce = 0;
        }
    }

    public virtual void FixedUpdate()
    {
        if (scaleTimer > 0)
        {
            scaleTimer -= Time.deltaTime;
            if (scaleTimer < 0)
                scaleTimer = 0;
            // t = remaining / ScaleTime falls from 1 to 0, so the scale moves from scaleFrom to
            // scaleTo; halfway through a 0.5 s ScaleTime, it sits at the midpoint.
            transform.localScale = Vector3.Lerp(scaleTo, scaleFrom, scaleTimer / ScaleTime);
            // A scale of 1 or less, including the zero target, deactivates the object.
            if (transform.localScale.x <= 1)
                gameObject.active = false;
        }
    }

    public virtual void SetParams(float _mult, GameObject _trigger)
    {
        ScaleMult = _mult;
        Trigger = _trigger;
        bounce = 0;
    }

	public virtual void Main(){}
}

/*
 * Once the object has been seen, the frame it stops being rendered it is parked far to the right
 * with its rigidbody asleep; OnDisable clears wasVisible so a re-enabled object must be seen again
 * first.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class KillInvisible : MonoBehaviour
{
    private GunScript gun;
    private bool wasVisible;

    public virtual void OnDisable ()
    {
        wasVisible = false;
    }

    public virtual void Update ()
    {
        if(!renderer.isVisible && wasVisible)
        {
            gameObject.rigidbody.Sleep();
            gameObject.transform.position = new Vector3(Screen.width * 10,0);
            wasVisible = false;
        }

        if(renderer.isVisible && !wasVisible)
            wasVisible = true;
    }
}

/*
 * Deactivates this object on its first collision unless the other object's layer is named in
 * exclusion.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using PreviewLabs;

[Serializable]
public class KillOnContact : MonoBehaviour
{
    public bool kill;
    public GameObject ammo;
    public string[] exclusion;
    public float upDownSpeed = 72;
    public float ammoAlpha;
    private GunScript gunScript;

    public virtual void OnCollisionEnter (Collision collisionInfo)
    {
        // Names become layer numbers on each collision; any match returns early and leaves the
        // object active.
        foreach (string ex in exclusion)
            if(collisionInfo.gameObject.layer == LayerMask.NameToLayer(ex))
                return;

        this.gameObject.active = false;
    }

    public virtual void Main ()
    {
        gunScript = GetComponent("GunScript") as GunScript;
    }
}

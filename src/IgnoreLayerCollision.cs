/*
 * At Start, turns off physics collisions between this object's layer and the layer of each Ignore
 * object.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class IgnoreLayerCollision : MonoBehaviour
{
    public GameObject[] Ignore;

    public virtual void Start ()
    {
        foreach (GameObject go in Ignore)
            Physics.IgnoreLayerCollision(gameObject.layer, go.layer);
    }
}

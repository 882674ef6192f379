/*
 * Keeps a rigidbody spinning about the z axis by nudging its angular velocity each physics step,
 * either toward the sign of horizontal gravity (wind mode) or in whichever direction it already
 * turns; SetMinimum sets the target speed and the mode.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using PreviewLabs;

[Serializable]
public class KeepRotating : MonoBehaviour
{
    public float minRotation = 1;
    public bool windBased;
    
    private Rigidbody rbody;

    public virtual void Start ()
    {
        rbody = gameObject.rigidbody;
    }

    public virtual void FixedUpdate ()
    {
        if(rbody != null)
        {
            // Wind mode applies only while gravity has an x part; with gravity.x -3 and a z spin
            // of +2 the signs differ, so each step adds -deltaTime until the spin turns negative.
            if(windBased && Physics.gravity.x != 0)
            {
                var currentZ = Mathf.Abs(rbody.angularVelocity.z);

                if(currentZ < 0.1f)
                    rigidbody.angularVelocity += new Vector3(0,0,UnityEngine.Random.value * 0.1f * Mathf.Sign(Physics.gravity.x)); 
                else if(Mathf.Sign(Physics.gravity.x) != Mathf.Sign(rigidbody.angularVelocity.z) || currentZ < minRotation)
                    rbody.angularVelocity += new Vector3(0,0,Time.deltaTime * Mathf.Sign(Physics.gravity.x));
            }
            else
            {
                var currentZ = Mathf.Abs(rbody.angularVelocity.z);

                if(currentZ < 0.1f)
                    rigidbody.angularVelocity += new Vector3(0,0,UnityEngine.Random.value * 0.1f - 0.05f); 
                else if(currentZ < minRotation)
                {
                    // Dividing by the magnitude gives ±1; currentZ is at least 0.1 here, so there
                    // is no division by zero.
                    var sign = rbody.angularVelocity.z / currentZ;
                    rbody.angularVelocity += new Vector3(0,0,Time.deltaTime * sign);
                }
            }
        }
    }

    public virtual void SetMinimum (float _angular, bool _windBased)
    {
        minRotation = Mathf.Abs(_angular);
        windBased = _windBased;
    }
}

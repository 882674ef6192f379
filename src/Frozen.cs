/*
 * Pins a rigidbody in place until its first collision. During that time its drag is zero and its
 * mass is a tenth; the values captured in Start are restored on destroy.
 */
using UnityEngine;

public class Frozen : MonoBehaviour
{   
   private float originalDrag;
   private float originalMass;
   private bool wasHit;

   private int hits;
   
   public virtual void Start() 
   {
      gameObject.rigidbody.velocity *= 0;
      originalDrag = gameObject.rigidbody.drag;
      gameObject.rigidbody.drag = 0;
      originalMass = gameObject.rigidbody.mass;
      gameObject.rigidbody.mass *= 0.1f;
      hits = 3;
   }

   public virtual void Update () {
      if(!wasHit)
      {
         // Velocity and spin are zeroed every frame until any collision sets wasHit, and after
         // that the body moves freely.
         gameObject.rigidbody.velocity *= 0;
         gameObject.rigidbody.angularVelocity *= 0;
      }
   }
   
   public virtual void OnDestroy()
   {
      gameObject.rigidbody.drag = originalDrag;
      gameObject.rigidbody.mass = originalMass;
   }
   
   public virtual void OnCollisionEnter()
   {
      wasHit = true;
   }
}

/*
 * Spins the object about z at rot degrees per second and pulses its alpha between minAlpha and 1.
 */
using UnityEngine;

public class FalseShield : MonoBehaviour
{
   public float rot;
   public float scale;
   public float minAlpha;
   
   public FalseShield()
   {
      minAlpha = 0.7f;
   }
   
   private float offsetTime;
   
   public virtual void Start () 
   {
      transform.localScale *= scale;
      // Gives each instance a random phase in [0,1].
      offsetTime = Random.value;
   }

   public virtual void Update () {
      transform.rotation = Quaternion.Euler(0, 0, Time.time * rot);
      
      // With minAlpha 0.7, alpha runs from 0.7 to 1.0.
      float alpha = minAlpha + Mathf.Abs((1 - minAlpha) * Mathf.Sin(Time.time + offsetTime));
      Color color = renderer.material.color;
      color.a = alpha;
      renderer.material.color = color;
   }
}

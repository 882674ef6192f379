using UnityEngine;

public class Fader : MonoBehaviour
{
   public float heightOffset; // where to start
   public float range; //how high to go
   public float fadeLimit; //how far to fade before becoming active
   public float fadeTime; //how long to take to fade
   
   private bool moving = false;
   private Vector3 holdPosition;//where the character is
   
   public Fader(){
      fadeLimit = 0.5f;
      fadeTime = 0.5f;
   }
   
   public virtual void SetParameters(float _heightOffset, float _range, float _fadeTime, float _fadeLimit)
   {
      heightOffset = _heightOffset;
      range = _range;
      fadeLimit = _fadeLimit;
      fadeTime = _fadeTime;
      
      Reset();
   }
   
   public virtual void OnDisable()
   {
      Reset();
   }
   
   public virtual void Reset ()
   {
      // Random.value * 2 - 0.5 spans -0.5 to 1.5, so with offset 0.5 and range 0.2 the height is
      // 0.4 to 0.8 of the screen height.
      float height = (heightOffset +( (Random.value * 2f) - 0.5f) *range) * Screen.height;
      Vector3 position = transform.position;
      position.y = height;
      transform.position = position;
      
      moving = false;
      
      holdPosition = transform.position;
      
      // Parks the body asleep and invisible with no collider until it fades back in.
      rigidbody.velocity = Vector3.zero;
      rigidbody.Sleep();
      
      Color color = renderer.material.color;
      color.a = 0;
      renderer.material.color = color;
      this.collider.enabled = false;
   }
   
   public virtual void Start ()
   {
      Reset();
   }
   
   public virtual void Update ()
   {
      // The collider turns on only once alpha passes fadeLimit, so a half-faded object cannot be
      // hit; the body sleeps on unless the fade has already reached full opacity.
      if(renderer.material.color.a > fadeLimit && !this.collider.enabled)
      {
         this.collider.enabled = true;
         if(renderer.material.color.a < 1)
            rigidbody.Sleep();
      }
      if(renderer.material.color.a < 1)
      {
         float fadeAmount = renderer.material.color.a;
         // A fadeTime of zero fades fully in one frame instead of dividing by zero.
         fadeAmount += (fadeTime != 0)? 
                        Time.deltaTime * (1/fadeTime):
                        1;
         if(fadeAmount >= 1)
         {
            fadeAmount = 1;
            // Physics resumes only when fully opaque.
            rigidbody.WakeUp();
         }

         Color color = renderer.material.color;
         color.a = fadeAmount;
         renderer.material.color = color;
      }
   }
}

/*
 * A collision with the trigger's layer, or with anything when no trigger is set, gives the object
 * an Accelerate component with the stored acceleration and marks it bombed. Update then damps any
 * vertical velocity that opposes that acceleration, fades the color toward activeColor and counts
 * life. The SetAcceleration overloads reset this state; the Vector3 one also saves the life.
 */
using UnityEngine;

public class DiveBomb : MonoBehaviour
{
   public Vector2 acceleration;
   public bool wasBombed;
   public Color normalColor;
   public Color activeColor;
   public GameObject trigger;
   public bool recordLife;
   public float life;
   
   public DiveBomb(){
      acceleration = Vector2.zero;
      normalColor = Color.white;
      activeColor = Color.white;
   }
   
   private Rigidbody rbody; //player rigidboty
   private Material mat; //material for transparency
   private float colorLerp; 
	
   public virtual void Start () {
      rbody = gameObject.rigidbody;
      gameObject.renderer.material.color = normalColor;
      colorLerp = 0;
      life = 0;
   }
   
   public virtual void OnCollisionEnter (Collision collisionInfo) {
      if(trigger && collisionInfo.gameObject.layer != trigger.layer) //If there is a trigger and it is not the layer being collided with, don't worry.
         return;
      // Accelerate is added only on the first hit. Later hits reuse it and only replace its
      // acceleration.
      if(!gameObject.GetComponent("Accelerate"))
         gameObject.AddComponent("Accelerate");
      (gameObject.GetComponent("Accelerate") as Accelerate).SetAcceleration(acceleration);
      wasBombed = true;
   }
   
   public virtual void Update () 
   {
      if(wasBombed) //was bombed!
      {
         if(rbody) //rigidbody type
         {
            Vector3 velocity = rbody.velocity;
            // The velocity loses 1% per frame while it points against the acceleration. For
            // example, acceleration.y -2 and velocity.y 10 give 9.9 on the next frame, so the
            // damping depends on the frame rate.
            if(acceleration.y < 0 && velocity.y > 0)
            {
               velocity.y *= 0.99f;
               rbody.velocity = velocity;
            }
            else if(acceleration.y >= 0 && velocity.y < 0)
            {
               velocity.y *= 0.99f;
               rbody.velocity = velocity;
            }
         }
         
         // colorLerp rises by deltaTime and is clamped at 1, so the color blend takes about one
         // second.
         if(colorLerp < 1)
         {
            colorLerp += Time.deltaTime;
            if(colorLerp > 1)
               colorLerp = 1;
            gameObject.renderer.material.color = Color.Lerp(normalColor, activeColor, colorLerp);
         }
         
         // Life only accumulates while y is above minus the screen height in pixels.
         if(gameObject.transform.position.y > - Screen.height)
            life += Time.deltaTime;
      }
   }
   
   //Change the colors
   public virtual void SetColors(Color _norm, Color _active)
   {
      normalColor = _norm;
      activeColor = _active;
   }
   
   //change the trigger
   public virtual void SetTrigger(GameObject _trigger)
   {
      trigger = _trigger;
   }
   
   // Set acceleration and store how long this object lived
   public virtual void SetAcceleration(Vector3 _acceleration)
   {
      // The z component is dropped. The life is rounded and stored under the object's name plus
      // Life, then zeroed; for example, a life of 2.6 is stored as 3.
      acceleration = new Vector2(_acceleration.x, _acceleration.y);
      wasBombed = false;
      gameObject.renderer.material.color = normalColor;
      colorLerp = 0;
      PreviewLabs.PlayerPrefs.SetInt(gameObject.name + "Life", Mathf.RoundToInt(life));
      life = 0;
   }
   
   // Set acceleration 
   public virtual void SetAcceleration(Vector2 _acceleration)
   {
      // The same reset as the Vector3 overload, but life keeps running and nothing is stored.
      acceleration = _acceleration;
      wasBombed = false;
      gameObject.renderer.material.color = normalColor;
      colorLerp = 0;
   }
}

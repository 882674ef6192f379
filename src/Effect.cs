/*
 * A base component whose virtual Do only logs a message.
 */
using UnityEngine;

public class Effect : MonoBehaviour{
   public virtual void Do()
   {
      Debug.Log("Effect enacted");
   }
}

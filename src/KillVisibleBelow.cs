/*
 * Each frame, deals with an object that has left the view: it stops upward drift, deactivates the
 * object once it is far enough out, can count that loss in PlayerPrefs, and strips its hinge
 * joints. For the object named Moon it also shows a one-time hint while the game is playing.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

[Serializable]
public class KillVisibleBelow : MonoBehaviour
{
    public bool recordDeath = false;
    public string[] recordName;
    public bool noBounceBelow;
    public float moonTimer = 3;

    public virtual void Update ()
    {
        if(!renderer.isVisible && rigidbody.velocity.y > 0)
        {
            var tempVel = rigidbody.velocity;
            tempVel.y = 0;
            rigidbody.velocity = tempVel;
        }

        // On a 480x800 screen with noBounceBelow false, this fires below y -2400, above y 5600, or
        // more than 960 plus the x scale from the centre line; noBounceBelow tightens those to
        // -800 and 480.
        if (!renderer.isVisible && ((transform.position.y < -Screen.height * (noBounceBelow? 1 : 3)) || (Mathf.Abs(transform.position.x - Screen.width * 0.5f) > Screen.width * (noBounceBelow? 1 : 2) + transform.localScale.x) || transform.position.y > Screen.height * 7))
        {
            this.gameObject.active = false;
            
            if(recordDeath)
            {
                int i = 0;
                int length = recordName.Length;
                
                while(i < length)
                {
                    
                    // Each recordName entry equal to the object's name adds one to name plus
                    // Destroyed, only while GameManager reports playing, so a name listed twice
                    // counts twice.
                    if(recordName[i] == gameObject.name && (GameObject.Find("GameManager").GetComponent("GameManager") as GameManager).IsPlaying())
                        PlayerPrefs.SetInt(recordName[i] + "Destroyed",PlayerPrefs.GetInt(recordName[i] + "Destroyed") + 1);
                    
                    ++i;
                }
            }
        }

        if(PlayerPrefs.GetInt("ShowMoonWarning") == 1 && (GameObject.Find("GameManager").GetComponent("GameManager") as GameManager).IsPlaying() && gameObject.name == "Moon" )
        {
            Debug.Log("Checking moon");
            moonTimer -= Time.deltaTime;

            // Fires when the moon's lower edge, using half the x scale, drops below y 0 or
            // moonTimer runs out; clearing ShowMoonWarning keeps it from repeating.
            if(transform.position.y - transform.localScale.x * 0.5f < 0 || moonTimer <= 0)
            {
                EtceteraAndroid.showAlert("Having difficulty beating the moon?", "Try hitting the moon at an angle or bouncing balls off the wall to push it off the screen!", "OK");
                PlayerPrefs.SetInt("ShouldPause", 1);
                PlayerPrefs.SetInt("ShowMoonWarning", 0);
                PlayerPrefs.SetInt("MoonWarning" ,1);
            }
        }

        if(!renderer.isVisible)
        {
            // Joints go when the unseen object is still above minus two screen heights, or
            // sideways beyond one screen width plus its scale.
            if(transform.position.y >= -Screen.height * 2 || Mathf.Abs(transform.position.x - Screen.width * 0.5f) > Screen.width + transform.localScale.x)
            {
                var joints = GetComponents(typeof(HingeJoint));
                foreach(Component c in joints)
                    Destroy(c);
            }
        }
    }
}

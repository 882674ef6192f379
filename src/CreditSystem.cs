/*
 * Shows a set of credit messages. Start restricts and skins each message with textInstance, and
 * ShowCredits tints the messages with the MainMenu color and fades them in. While showing is set,
 * Update advances and closes them and OnGUI draws them.
 */
using UnityEngine;
public class CreditSystem : MonoBehaviour
{
   /// messages to output
   public MessageDisplay[] credits;
   /// whether the credits is currently showing
   public bool showing;
   /// instance of screentoolkit text
   public GameObject textInstance;
   /// Called on creation.
   public virtual void Start() {
      foreach(MessageDisplay credit in credits) {
         credit.restrict = true;
         credit.restrictAll = true;
         credit.SetSkin(new GUIStyle(), textInstance, null);
      }
   }
   /// Show the credits.
   public virtual void ShowCredits() {
      showing = true;
      // Each time the credits are shown, a persistent flag named Supporter is set to 1.
      PreviewLabs.PlayerPrefs.SetInt("Supporter", 1);
      foreach(MessageDisplay credit in credits) {
         // This needs a MainMenu component on the same object; without one, the cast gives null
         // and the GetColor call throws.
         credit.SetColor((GetComponent("MainMenu") as MainMenu).GetColor());
         credit.fadeIn();
      }
   }
   /// Called every frame.
   public virtual void Update() {
      if(showing) {
         // Each credit overwrites showing in turn, so after the loop it holds only the last
         // credit's IsShowing result. With an empty array it stays false.
         showing = false;
         foreach(MessageDisplay credit in credits) {
            credit.Update();
            showing = credit.IsShowing();
         }
         // Other code closes the credits by setting CloseCredits to 1. Resetting it to 0 here
         // means the fade out starts only once.
         if(PreviewLabs.PlayerPrefs.GetInt("CloseCredits") == 1) {
            foreach(MessageDisplay credit in credits) credit.fadeOut();
            PreviewLabs.PlayerPrefs.SetInt("CloseCredits", 0);
         }
      }
   }
   /// Called every gui frame.
   public virtual void OnGUI() {
      if(showing) {
         // The alpha of the global GUI color is set to zero before the messages draw.
         Color guiColor = GUI.color;
         guiColor.a = 0;
         GUI.color = guiColor;
         foreach(MessageDisplay credit in credits) credit.Draw();
      }
   }
}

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
      // Every message is restricted and skinned with the shared text instance and no game manager.
      foreach(MessageDisplay _ in credits) {
         _.restrict = true;
         _.restrictAll = true;
         _.SetSkin(new GUIStyle(), textInstance, null);
      }
   }
   /// Show the credits.
   public virtual void ShowCredits() {
      showing = true;
      // Opening the credits marks the player as a supporter.
      PreviewLabs.PlayerPrefs.SetInt("Supporter", 1);
      foreach(MessageDisplay _ in credits) {
         _.SetColor(((GetComponent("MainMenu") as MainMenu).GetColor()));
         _.fadeIn();
      }
   }
   /// Called every frame.
   public virtual void Update() {
      if(showing) {
         // showing ends up as the state of the last message only.
         showing = false;
         foreach(MessageDisplay _ in credits) {
            _.Update();
            showing = _.IsShowing();
         }
         // Another component requests closing through this preference; it is cleared so the
         // fade-out runs once.
         if(PreviewLabs.PlayerPrefs.GetInt("CloseCredits") == 1) {
            foreach(MessageDisplay _ in credits) _.fadeOut();
            PreviewLabs.PlayerPrefs.SetInt("CloseCredits", 0);
         }
      }
   }
   /// Called every gui frame.
   public virtual void OnGUI() {
      if(showing) {
         Color guiColor = GUI.color;
         // GUI alpha is zeroed before drawing.
         guiColor.a = 0;
         GUI.color = guiColor;
         foreach(MessageDisplay _ in credits) _.Draw();
      }
   }
}

/*
 * Asks through the shared confirmation box; on confirm it clears save data and loads scene index
 * 0, and on cancel it only plays a tap.
 */
using UnityEngine.SceneManagement;

public class ResetButton : ButtonAct
{
  public override void PushButton()
  {
    base.PushButton();

    ConfirmationBox.diff.Init(ValidReset, "ui_confirmation_resetgame");
  }

  private void ValidReset(bool ison)
  {
    AudioController.Instance.PlaySound("tap");
    if (ison)
    {
      GameSave.ClearSaveData();
      SceneManager.LoadScene(0);
    }
  }
}

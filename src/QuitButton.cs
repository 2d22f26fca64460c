/*
 * Runs the base button action, then quits the application.
 */
using UnityEngine;

public class QuitButton : ButtonAct
{
  public override void PushButton()
  {
    base.PushButton();
    Application.Quit();
  }
}

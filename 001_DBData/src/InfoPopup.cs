/*
 * A popup with no action: executing it only reports completion through executedCB, when one is
 * given.
 */
using System;
using UnityEngine;

public class InfoPopup : IPopup {

  public InfoPopup() { }

  public override void ExecuteEvent(Action executedCB = null)
  {
    if (executedCB != null) { executedCB(); }
  }
}

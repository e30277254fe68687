/*
 * Level17's violin repair popup: completing it marks STEP_5, and closing it in any way starts the
 * UI controller's completion check.
 */
using UnityEngine;

/// <summary>
/// Violin repair popup of Level17.
/// </summary>
public class ViolinController : StepPopUp<ViolinController>
{
    public RectTransform content;

    protected override GamePageManager page => Level17PageManager.Instance;

    protected override void SetStep()
    {
        // One of the six steps Level17's CheckLevelComplete requires.
        Level17PageManager.Instance.STEP_5 = true;
    }

    protected override void CheckComplete()
    {
        // Started on the UI controller, so the coroutine belongs to that object rather than to
        // this popup.
        Level17PageManager.Instance.uiController.StartCoroutine(Level17PageManager.Instance.uiController.CheckComplete());
    }
}

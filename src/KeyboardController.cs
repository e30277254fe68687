/// <summary>
/// Keyboard repair popup of Level19.
/// </summary>
public class KeyboardController : StepPopUp<KeyboardController>
{
    protected override GamePageManager page => Level19PageManager.Instance;

    /// <summary>
    /// The keyboard counts as STEP_3, one of the four steps Level19's completion check needs.
    /// </summary>
    protected override void SetStep()
    {
        Level19PageManager.Instance.STEP_3 = true;
    }

    protected override void CheckComplete()
    {
        // Started on the UI controller, so the coroutine belongs to that object and not to this
        // closing popup.
        Level19PageManager.Instance.uiController.StartCoroutine(Level19PageManager.Instance.uiController.CheckComplete());
    }
}

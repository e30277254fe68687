using System;

/// <summary>
/// Yes/no prompt; the answer goes to the callback and the prompt closes.
/// </summary>
public class ConfirmPopUpController : BasePopUp
{
    public enum PopupType
    {
        Quit_Game
    }

    /// <summary>
    /// The prompt while it is up.
    /// </summary>
    public static ConfirmPopUpController instance;

    Action<bool> m_callback;

    public static ConfirmPopUpController CreateAlert()
    {
        instance = Show<ConfirmPopUpController>("ConfirmPopUp");
        return instance;
    }

    public void Show(PopupType type, Action<bool> callback)
    {
        m_callback = callback;
    }

    public void OnClickYes()
    {
        Answer(true);
    }

    public void OnClickNo()
    {
        Answer(false);
    }

    void Answer(bool result)
    {
        Action<bool> callback = m_callback;
        m_callback = null;
        if (callback != null)
            callback(result);
        Close();
    }
}

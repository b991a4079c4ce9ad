/*
 * A persistent single instance that routes each Escape press to exactly one overlay, checked in
 * priority order. An open data list comes first, either cancelling its confirmation or hiding the
 * list. Next, on "TitleScene" the press can only close settings. Elsewhere it closes settings,
 * else closes the Esc menu, else opens it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GlobalInputManager : MonoBehaviour
{
    private static GlobalInputManager instance;


    public static GlobalInputManager GetInstance()
    {
        return instance;
    }
    
    /// <summary>
    /// Looked up on every access, so it follows whichever settings controller is current.
    /// </summary>
    GlobalSettingController EscPanel => GlobalSettingController.GetInstance();

    void Awake()
    {
        // A later copy destroys itself and returns, so instance keeps the first one.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        string currScene = SceneManager.GetActiveScene().name;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (NormalDataListManager.isOpened)
            {
                if (NormalDataListManager.isConfirming)
                {
                    NormalDataListManager.CancelConfirmAndHide();
                }
                else
                {
                    NormalDataListManager.HideObj();

                }
                // Returning stops this press from also acting on the settings or Esc menu behind
                // the list.
                return;
            }

            if (currScene == "TitleScene")
            {
                if(EscPanel.isSettingActive) EscPanel.HideSettings("");
                // On the title screen Escape never opens the Esc menu.
                return;
            }

            if (EscPanel.isSettingActive)
            {
                EscPanel.HideSettings("");
            }
            else if (EscPanel.isEscActive)
            {
                EscPanel.HideEsc(false);
            }
            else
            {
                EscPanel.ShowEsc();
            }
        }
    }

}

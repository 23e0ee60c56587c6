using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an app's download: the stage and app name, its version and a progress bar.
/// </summary>
public class SplashScreenController : MonoBehaviour
{
    public string appInstallationStates = "Downloading";
    public TMP_Text loadingText;
    public TMP_Text versionText;
    public Image progressBar;

    public void UpdateLoadingText(string text)
    {
        loadingText.text = text;
    }

    public void UpdateVersionText(string text)
    {
        versionText.text = text;
    }

    public void UpdateProgress(float percentage)
    {
        progressBar.fillAmount = percentage / 100;
    }

    public void ResetSplashScreen()
    {
        loadingText.text = "";
        versionText.text = "";
        progressBar.fillAmount = 0;
    }
}

using TMPro;
using UnityEngine;

/// <summary>
/// Shows a finished mission's result on its "Panel" child for DisplayTime seconds, then hides it
/// and returns to the ambient music.
/// </summary>
public class MissionResultsOverlayController : MonoBehaviour
{
    #region Variables: Public
    /// <summary>
    /// How long, in seconds, a result stays shown.
    /// </summary>
    public float DisplayTime = 3f;
    #endregion

    #region Variables: Private
    private GameObject _Panel;
    private float _TimeShown;
    private bool _IsShowing;
    #endregion

    #region Methods: Public
    /// <summary>
    /// Shows the mission as passed, with its reward.
    /// </summary>
    /// <param name="rewardText">The mission's reward text, e.g. "+$500".</param>
    public void ShowPassed(string rewardText)
    {
        Show("MISSION PASSED", rewardText);
    }

    /// <summary>
    /// Shows the mission as failed.
    /// </summary>
    public void ShowFailed()
    {
        Show("MISSION FAILED", string.Empty);
    }
    #endregion

    #region Methods: Private
    private void Show(string titleText, string rewardText)
    {
        _Panel = gameObject.FindChild("Panel");
        _Panel.FindChild("TitleText").GetComponent<TMP_Text>().text = titleText;
        _Panel.FindChild("RewardText").GetComponent<TMP_Text>().text = rewardText;
        _Panel.SetActive(true);

        _TimeShown = 0f;
        _IsShowing = true;
    }

    /// <summary>
    /// Hides the result once it has been shown for DisplayTime.
    /// </summary>
    private void Update()
    {
        if (_IsShowing)
        {
            _TimeShown += Time.deltaTime;

            if (_TimeShown >= DisplayTime)
            {
                _IsShowing = false;
                _Panel.SetActive(false);
                GameManager.Instance.RestartAmbientMusic();
            }
        }
    }
    #endregion
}

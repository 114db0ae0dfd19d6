/*
 * Shows one reusable modal message box and lets callers await which button was clicked.
 * SetMessageBoxObject must run first: it looks up the title, message and three button components
 * under the given object, hides the box and wires each button's click to OnButtonSelected. Show
 * fills in the text and button labels, then TryShowMessageBox opens the box, lays out the buttons
 * and awaits ClosedTask until a click records SelectedButton and completes it. The box and its
 * optional parent container are then hidden and the clicked index is returned.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MessageBoxManager : MonoBehaviour
{
    #region Properties

    /// <summary>
    /// Zero-based index into the current box's button list; -1 while no button has been clicked.
    /// </summary>
    public int SelectedButton { get; private set; }
    /// <summary>
    /// True from the moment a box opens until it is hidden again, so Show can hold back a second
    /// box.
    /// </summary>
    public bool IsShowingMessageBox { get; private set; }

    static MessageBoxManager _Instance;
    /// <summary>
    /// Found in the scene on first access and cached; if none exists it returns null and searches
    /// again next time.
    /// </summary>
    public static MessageBoxManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<MessageBoxManager>();
            }
            return _Instance;
        }
    }
    /// <summary>
    /// The physical button that was clicked, which OnButtonSelected maps to an index into the
    /// caller's list depending on how many buttons are shown.
    /// </summary>
    enum MessageBoxButtons
    {
        Left,
        Centre,
        Right
    }

    #endregion

    #region Private Variables

    GameObject _ParentContainerObject;
    GameObject _MessageBoxObject;
    TMP_Text _TitleText;
    TMP_Text _MessageText;

    List<string> _Buttons;
    Button _LeftButton;
    Button _CentreButton;
    Button _RightButton;

    /// <summary>
    /// Completed by OnButtonSelected on a click; TryShowMessageBox replaces it each time a box
    /// opens.
    /// </summary>
    TaskCompletionSource<bool> ClosedTask;

    #endregion

    #region Public Methods

    public void SetMessageBoxObject(GameObject messageBoxObject, GameObject parentContainerObject = null)
    {
        _ParentContainerObject = parentContainerObject;
        _MessageBoxObject = messageBoxObject;
        ClosedTask = new TaskCompletionSource<bool>();
        SelectedButton = -1;
        _Buttons = null;

        // Each lookup follows a fixed chain of child names under the box object, so those names
        // must stay as written.
        _TitleText = _MessageBoxObject.FindChild("BackgroundPanelOrange").FindChild("TitleText").GetComponent<TMP_Text>();
        _MessageText = _MessageBoxObject.FindChild("BackgroundPanelGrey").FindChild("MessageText").GetComponent<TMP_Text>();
        _LeftButton = _MessageBoxObject.FindChild("BackgroundPanelGrey").FindChild("Buttons").FindChild("LeftButton").GetComponent<Button>();
        _CentreButton = _MessageBoxObject.FindChild("BackgroundPanelGrey").FindChild("Buttons").FindChild("CentreButton").GetComponent<Button>();
        _RightButton = _MessageBoxObject.FindChild("BackgroundPanelGrey").FindChild("Buttons").FindChild("RightButton").GetComponent<Button>();

        _MessageBoxObject.SetActive(false);

        // Each click passes only the button's position; the index is worked out against the button
        // list in use at click time.
        _LeftButton.onClick.AddListener(delegate {
            OnButtonSelected(MessageBoxButtons.Left);
        });

        _CentreButton.onClick.AddListener(delegate {
            OnButtonSelected(MessageBoxButtons.Centre);
        });

        _RightButton.onClick.AddListener(delegate {
            OnButtonSelected(MessageBoxButtons.Right);
        });
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// One label goes on the centre button; two go left and right with the centre hidden; three or
    /// more fill left, centre and right, and labels past the third are not shown. Navigation is
    /// made explicit so left and right moves only between the visible buttons.
    /// </summary>
    void SetupButtons()
    {
        if(_Buttons.Count == 1)
        {
            _LeftButton.gameObject.SetActive(false);
            _RightButton.gameObject.SetActive(false);
            _CentreButton.gameObject.FindChild("Text").GetComponent<TMP_Text>().SetText(_Buttons[0]);
            _CentreButton.gameObject.SetActive(true);
            _CentreButton.OnSelect(null);
        }
        else if(_Buttons.Count == 2)
        {
            _CentreButton.gameObject.SetActive(false);
            _LeftButton.gameObject.FindChild("Text").GetComponent<TMP_Text>().SetText(_Buttons[0]);
            _RightButton.gameObject.FindChild("Text").GetComponent<TMP_Text>().SetText(_Buttons[1]);
            _LeftButton.gameObject.SetActive(true);
            _RightButton.gameObject.SetActive(true);
            Navigation leftNavigation = _LeftButton.navigation;
            leftNavigation.mode = Navigation.Mode.Explicit;
            leftNavigation.selectOnRight = _RightButton;
            _LeftButton.navigation = leftNavigation;
            Navigation rightNavigation = _RightButton.navigation;
            rightNavigation.mode = Navigation.Mode.Explicit;
            rightNavigation.selectOnLeft = _LeftButton;
            _RightButton.navigation = rightNavigation;
        }
        else
        {
            _LeftButton.gameObject.FindChild("Text").GetComponent<TMP_Text>().SetText(_Buttons[0]);
            _CentreButton.gameObject.FindChild("Text").GetComponent<TMP_Text>().SetText(_Buttons[1]);
            _RightButton.gameObject.FindChild("Text").GetComponent<TMP_Text>().SetText(_Buttons[2]);
            _LeftButton.gameObject.SetActive(true);
            _CentreButton.gameObject.SetActive(true);
            _RightButton.gameObject.SetActive(true);
            Navigation leftNavigation = _LeftButton.navigation;
            leftNavigation.mode = Navigation.Mode.Explicit;
            leftNavigation.selectOnRight = _CentreButton;
            _LeftButton.navigation = leftNavigation;
            Navigation rightNavigation = _RightButton.navigation;
            rightNavigation.mode = Navigation.Mode.Explicit;
            rightNavigation.selectOnLeft = _CentreButton;
            _RightButton.navigation = rightNavigation;
            Navigation centreNavigation = _CentreButton.navigation;
            centreNavigation.mode = Navigation.Mode.Explicit;
            centreNavigation.selectOnLeft = _LeftButton;
            centreNavigation.selectOnRight = _RightButton;
            _CentreButton.navigation = centreNavigation;
        }
    }

    /// <summary>
    /// An empty button list returns -1 at once without showing anything.
    /// </summary>
    async Task<int> TryShowMessageBox()
    {
        if(_Buttons.Count > 0)
        {
            // A fresh completion source and reset index are needed because the previous box's
            // source has already completed.
            ClosedTask = new TaskCompletionSource<bool>();
            SelectedButton = -1;
            _MessageBoxObject.SetActive(true);
            SetParentActive(true);
            IsShowingMessageBox = true;
            SetupButtons();
            // Suspends until OnButtonSelected completes ClosedTask, then the box is hidden and
            // SelectedButton reported.
            await ClosedTask.Task;
            _MessageBoxObject.SetActive(false);
            SetParentActive(false);
            IsShowingMessageBox = false;
            return SelectedButton;
        }
        else
        {
            return -1;
        }
    }

    #endregion

    #region Awaitable method

    public async Task<int> Show(string title, string text)
    {
        // A box that is still open is awaited first, so its caller gets its own click.
        while (IsShowingMessageBox)
        {
            await ClosedTask.Task;
        }

        _TitleText.SetText(title);
        _MessageText.SetText(text);
        // This form always shows a single OK button, so it returns 0 after the click.
        _Buttons = new List<string> { "OK" };
        return await TryShowMessageBox();
    }

    public async Task<int> Show(string title, string text, List<string> buttons)
    {
        // A box that is still open is awaited first, so its caller gets its own click.
        while (IsShowingMessageBox)
        {
            await ClosedTask.Task;
        }

        _TitleText.SetText(title);
        _MessageText.SetText(text);
        // The caller's list is kept by reference, and OnButtonSelected reads its Count when a
        // button is clicked.
        _Buttons = buttons;
        return await TryShowMessageBox();
    }

    #endregion

    #region UI Events

    /// <summary>
    /// Reverses the layout from SetupButtons: centre is 0 with one label and 1 otherwise, right is
    /// 1 with two labels and 2 otherwise. For example, with labels Yes and No, clicking the right
    /// button gives 1.
    /// </summary>
    void OnButtonSelected(MessageBoxButtons selectedButton)
    {
        if(selectedButton == MessageBoxButtons.Left)
        {
            SelectedButton = 0;
        }else if(selectedButton == MessageBoxButtons.Centre)
        {
            if(_Buttons.Count == 1)
            {
                SelectedButton = 0;
            }
            else
            {
                SelectedButton = 1;
            }
        }else if(selectedButton == MessageBoxButtons.Right)
        {
            if(_Buttons.Count == 2)
            {
                SelectedButton = 1;
            }
            else
            {
                SelectedButton = 2;
            }
        }
        // Resumes TryShowMessageBox and any Show call waiting for this box to close.
        ClosedTask.SetResult(true);
    }

    #endregion

    /// <summary>
    /// Does nothing when SetMessageBoxObject was given no container.
    /// </summary>
    void SetParentActive(bool active)
    {
        if(_ParentContainerObject != null)
        {
            _ParentContainerObject.SetActive(active);
        }
    }
}

/*
 * Drives page navigation on one canvas as a singleton. It slides UIPage objects in and out, keeps
 * a history stack for going back, and configures the header and its extra button for each page.
 * Navigation requests are ignored while a transition runs, and each page's OnAppearing,
 * OnDisappearing, OnAppeared and OnDisappeared hooks are called in that order. Start prepares the
 * screen, shows the first page and starts periodic download requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZallaNo;
using UnityEngine;
using UnityEngine.UI;

public class UINav : MonoBehaviour {
    private static UINav _instance;

    public static UINav Instance {
        get { return _instance; }
    }
    
    /// <summary>
    /// This flag is static, so it survives scene reloads. Only the first Start in the process shows
    /// CurrentPage as set in the scene, and later loads go straight to
    /// DefaultPageAlreadySetupAndPassedSafety.
    /// </summary>
    public static bool FirstRun = true;
    public float transitionTime = 1f;

    public UIPage CurrentPage;
    public UIPage PreviousPage;

    public List<UIPage> AllPages;

    public UIPage DefaultPageFirstRun;
    public UIPage DefaultPageAlreadySetup;
    public UIPage DefaultPageAlreadySetupAndPassedSafety;
    public UIPage GuidePageCardboard;
    public UIPage GuidePageMagicWindow;

    public GameObject Header;

    public Button BackButton;
    public Button OtherButton;

    public AudioSource Source;
    public AudioClip Transition;
    public AudioClip TransitionBack;

    bool transitioning = false;
    /// <summary>
    /// Holds the pages left by forward moves, and its top is PreviousPage.
    /// </summary>
    private readonly Stack<UIPage> history = new Stack<UIPage>();

    public IEnumerator DownloadUpdate() {
        // Requests all downloads every 20 seconds for as long as this object runs the coroutine.
        while (true) {
            yield return new WaitForSeconds(20.0f);
            Debug.Log("Req downloads");
            DownloadMgr.Instance.RequestAll();
        }
    }

    void Start() {
        RalvevikPlugin.Instance.Immersive(false);
        Application.targetFrameRate = 30;
        // Instance stays null until this Start runs.
        _instance = this;
        // Covers the screen in black briefly while the orientation switches to portrait.
        StartCoroutine(HideOrientationChange());
        Screen.orientation = ScreenOrientation.Portrait;
        BackButton.gameObject.SetActive(false);
        OtherButton.gameObject.SetActive(false);
        if(FirstRun) {
            SetPage(CurrentPage);
            FirstRun = false;
        } else {
            SetPage(DefaultPageAlreadySetupAndPassedSafety);
        }
        FindObjectOfType<RalvevikLoader>().HandleFeatureLoaded();
        DownloadMgr.Instance.RequestAll();
        StartCoroutine(DownloadUpdate());
    }

    public void GotoPostUpdatePage() {
        if (Settings.HadFirstRun) {
            GotoPage(DefaultPageAlreadySetup.gameObject);
        } else
            GotoPage(DefaultPageFirstRun.gameObject);
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            // Escape first cancels an open popup. Otherwise it goes back when the page allows it,
            // and failing that it sends the back event and closes the feature.
            if (Popup.Instance.IsShowing()) {
                Popup.Instance.ResultCancel();
            } else if (CurrentPage.CanGoBack && !CurrentPage.BackGoesToSWApp) {
                GoBack();
            } else {
                RalvevikAnalyticsManager.sendApplicationBackEvent();
                CyteraLoader.Instance.CloseFeature();
            }
        }
    }

    /// <summary>
    /// This is the smoothstep curve 3v^2 - 2v^3, mapping 0.25 to 0.15625, 0.5 to 0.5 and 1 to 1, so
    /// slides start and end slowly.
    /// </summary>
    float Smooth(float value)
    {
        return value * value * (3.0f - 2.0f * value);
    }

    public void GotoPage(GameObject page) {
        if (page == null) {
            Debug.LogWarning("Page is null", this);
            return;
        }
        UIPage uiPage = page.GetComponent<UIPage>();
        if (uiPage == null) {
            Debug.LogWarning("Target page is null", this);
            return;
        }
        if (transitioning)
            return;
        StartCoroutine(AnimateToPage(uiPage));
    }

    public void GoBack() {
        if (CurrentPage.BackGoesToSWApp) {
            StartCoroutine(CyteraLoaderClose());
            return;
        }
        if (PreviousPage == null) {
            Debug.LogWarning("Last page is null", this);
            return;
        }
        if (transitioning)
            return;
        StartCoroutine(AnimateToPage(PreviousPage, true));
    }

    public IEnumerator CyteraLoaderClose() {
        // Hides the canvas and main camera, then waits one frame before sending the event and
        // closing the feature.
        GetComponent<Canvas>().enabled = false;
        Camera.main.enabled = false;
        yield return null;
        RalvevikAnalyticsManager.sendApplicationBackEvent();
        CyteraLoader.Instance.CloseFeature();
    }

    public void GoBackToPage(GameObject page) {
        if (page == null) {
            Debug.LogWarning("Page is null", this);
            return;
        }
        UIPage uiPage = page.GetComponent<UIPage>();
        if (uiPage == null) {
            Debug.LogWarning("Target page is null", this);
            return;
        }
        if (transitioning)
            return;
        StartCoroutine(AnimateToPage(uiPage, true));
    }

    /// <summary>
    /// A forward move slides the current page to -Screen.width and brings the target in from
    /// +Screen.width, and a backward move mirrors both. Everything before the first yield runs
    /// inside StartCoroutine, so transitioning is already true when the calling method returns.
    /// </summary>
    IEnumerator AnimateToPage(UIPage targetPage, bool backwards = false) {
        //Play transition sound
        Source.clip = backwards ? TransitionBack : Transition;
        Source.Play();

        targetPage.OnAppearing();
        CurrentPage.OnDisappearing();
        transitioning = true;
        Vector3 currentPos = CurrentPage.transform.position;
        Vector3 currentTarget = new Vector3(-Screen.width, 0, 0);
        Vector3 targetPos = new Vector3(Screen.width, 0, 0);
        Vector3 targetTarget = new Vector3(0, 0, 0);

        if (backwards) {
            currentTarget.x = -currentTarget.x;
            targetPos.x = -targetPos.x;
        }

        targetPage.gameObject.SetActive(true);
        for (float time = 0.0f; time < transitionTime; time += Time.deltaTime) {
            CurrentPage.transform.position = Vector3.Lerp(currentPos, currentTarget, Smooth(time / transitionTime));
            targetPage.transform.position = Vector3.Lerp(targetPos, targetTarget, Smooth(time / transitionTime));
            yield return null;
        }
        // The final position is set exactly because the loop ends before time reaches
        // transitionTime.
        targetPage.transform.position = targetTarget;
        CurrentPage.gameObject.SetActive(false);

        transitioning = false;
        UIPage leftPage = CurrentPage;
        // Going forward pushes the page just left. Going back pops up to and including the target
        // when it is in history, and leaves history unchanged otherwise. For example, after A to B
        // to C, history holds A and B and PreviousPage is B; GoBackToPage(A) then pops B and A,
        // leaving PreviousPage null.
        if (!backwards) {
            history.Push(CurrentPage);
        } else if (history.Contains(targetPage)) {
            while (history.Count > 0 && history.Pop() != targetPage) { }
        }
        PreviousPage = history.Count > 0 ? history.Peek() : null;
        CurrentPage = targetPage;

        CurrentPage.OnAppeared();
        leftPage.OnDisappeared();

        // The back button is always hidden, and the extra header button shows only when the page
        // has a HeadButton.
        BackButton.gameObject.SetActive(false);
        OtherButton.gameObject.SetActive(targetPage.HeadButton != null);
        if (targetPage.HeadButton != null) {
            // With the age gate on, an age-gated header button shows its AgeGatedImage, or is
            // hidden when it has none.
            if(targetPage.HeadButton.AgeGated && Settings.AgeGated) {
                if (targetPage.HeadButton.AgeGatedImage != null) {
                    OtherButton.onClick = targetPage.HeadButton.Action;
                    OtherButton.image.sprite = targetPage.HeadButton.AgeGatedImage;
                } else {
                    OtherButton.gameObject.SetActive(false);
                }
            } else {
                OtherButton.onClick = targetPage.HeadButton.Action;
                OtherButton.image.sprite = targetPage.HeadButton.Image;
            }
            
        }
        Header.SetActive(targetPage.ShowHeader);
    }

    /// <summary>
    /// Shows a page immediately with no animation or sound, hiding every active UIPage first.
    /// History and PreviousPage are left untouched, and the age gate is not checked for the header
    /// button.
    /// </summary>
    void SetPage(UIPage page) {
        foreach (UIPage p in FindObjectsOfType<UIPage>())
            p.gameObject.SetActive(false);
        CurrentPage = page;
        CurrentPage.transform.position = Vector3.zero;
        CurrentPage.gameObject.SetActive(true);
        CurrentPage.OnAppearing();
        CurrentPage.OnAppeared();
        BackButton.gameObject.SetActive(false);
        OtherButton.gameObject.SetActive(page.HeadButton != null);
        if (page.HeadButton != null) {
            OtherButton.onClick = page.HeadButton.Action;
            OtherButton.image.sprite = page.HeadButton.Image;
        }
        Header.SetActive(page.ShowHeader);
    }

    public void GotoGuidePage() {
        // Only Cardboard and MagicWindow have guide pages. None throws InvalidOperationException
        // and GearVR throws NotImplementedException.
        switch (Settings.VRMode) {
            case Settings.VRModeType.None:
                throw new InvalidOperationException("VRMode has not been set.");
            case Settings.VRModeType.Cardboard:
                GotoPage(GuidePageCardboard.gameObject);
                break;
            case Settings.VRModeType.MagicWindow:
                GotoPage(GuidePageMagicWindow.gameObject);
                break;
            case Settings.VRModeType.GearVR:
                throw new NotImplementedException();
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public IEnumerator HideOrientationChange() {
        // The overlay is tagged so the next UIPage.OnAppearing can take it over. Stretched anchors
        // with zero offsets make it fill the parent, being the last sibling draws it on top, and
        // it is destroyed after 0.1 seconds.
        GameObject newImageGameObject = new GameObject();
        newImageGameObject.name = "OrientationHider";
        newImageGameObject.tag = "OrientationHider";
        Image newImage = newImageGameObject.AddComponent<Image>();
        newImage.color = Color.black;
        RectTransform rectTransform = newImageGameObject.GetComponent<RectTransform>();
        newImage.transform.SetParent(transform);
        newImage.transform.SetAsLastSibling();
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.sizeDelta = Vector2.zero;
        rectTransform.localScale = Vector3.one;
        yield return new WaitForSeconds(0.1f);
        Destroy(newImageGameObject);
    }
}

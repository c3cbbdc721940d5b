/*
 * Shows a paged carousel of game promotions. The Awake coroutine finds the scroll arrows and the
 * page container and fills each page with a banner, a screenshot and localized text chosen by page
 * index. It then deactivates the form unless it is Dynamic. OpenForm resets to the first page. The
 * arrow buttons cross-fade neighbouring pages, while UpdateButtons hides any arrow with no page
 * beyond it.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MoreGamesUIController : BaseUIController
{
    /// <summary>
    /// Duration in seconds of each page fade.
    /// </summary>
    private const float CHANGE_SPEED = 0.25f;

    /// <summary>
    /// One CanvasGroup per page; the visible page has alpha 1.
    /// </summary>
    private List<CanvasGroup> Groups;

    private int _currentPage;
    private int _pagesCount;

    private GameObject _buttonLeft;
    private GameObject _buttonRight;

    private void Awake()
    {
        // All of SetImages up to its yield runs during this call, so the form is filled in before
        // it may be deactivated.
        StartCoroutine("SetImages");
    }

    private IEnumerator SetImages()
    {
        _pagesCount = 0;
        _currentPage = 0;

        Transform moreGamesFon = transform.Find("MoreGamesFon");
        _buttonLeft = moreGamesFon.Find("ButtonScrollLeft").gameObject;
        _buttonRight = moreGamesFon.Find("ButtonScrollRight").gameObject;

        GameObject icontainer = moreGamesFon.Find("Cont").gameObject;
        Groups = new List<CanvasGroup>();
        // The container already in the scene is page 0.
        Groups.Add(icontainer.GetComponent<CanvasGroup>());
        for (int i = 1; i < _pagesCount; i++)
        {
            GameObject newObj = Instantiate(icontainer, new Vector3(0, 0, 0), Quaternion.identity);
            newObj.transform.SetParent(icontainer.transform.parent);
            newObj.transform.localPosition = icontainer.transform.localPosition;
            newObj.transform.localScale = icontainer.transform.localScale;

            CanvasGroup group = newObj.GetComponent<CanvasGroup>();
            group.alpha = 0;
            Groups.Add(group);
        }
        UpdateButtons();

        for (int i = 0; i < Groups.Count; i++)
        {
            Transform container = Groups[i].transform;
            UnityEngine.UI.Image banner = container.Find("Banner").GetComponent<UnityEngine.UI.Image>();
            // Assets are looked up by page index, e.g. page 0 uses "art/Splash/MoreGamesBanner_0"
            // and the text key "MoreGamesBanner_0".
            banner.sprite = Resources.Load<Sprite>("art/Splash/MoreGamesBanner_" + i.ToString());
            banner.SetNativeSize();
            UnityEngine.UI.Image screenshot = container.Find("Screenshot").GetComponent<UnityEngine.UI.Image>();
            screenshot.sprite = Resources.Load<Sprite>("art/Splash/MoreGamesScreenshot_" + i.ToString());
            screenshot.SetNativeSize();
            container.Find("Text").GetComponent<TextMeshProUGUI>().text = Localer.GetText("MoreGamesBanner_" + i.ToString());
        }

        if (Dynamic == false)
            gameObject.SetActive(false);

        yield return null;
    }

    public override bool OpenForm(EventData e)
    {
        TryRescale();
        ResetPages();
        return true;
    }

    private void ResetPages()
    {
        _currentPage = 0;
        for (int i = 0; i < Groups.Count; i++)
        {
            // Stopping running fades keeps a tween left over from the last visit from changing the
            // alphas set here.
            LeanTween.cancel(Groups[i].gameObject);
            Groups[i].alpha = 0;
        }
        if (Groups.Count > 0)
            Groups[0].alpha = 1;
        UpdateButtons();
    }

    public void ButtonCloseOnClick()
    {
        Hide();
    }

    public void ButtonDownloadOnClick()
    {
    }

    public void ButtonScrollLeftOnClick()
    {
        ChangePage(-1);
    }

    public void ButtonScrollRightOnClick()
    {
        ChangePage(1);
    }

    private void ChangePage(int dPage)
    {
        int old = _currentPage;
        _currentPage += dPage;

        // A step past either end is undone without any fade, e.g. pressing right on the last page
        // keeps the current page.
        if (_currentPage < 0 || _currentPage >= Groups.Count)
        {
            _currentPage = old;
            return;
        }

        Helpers.FadeOutCanvasGroup(Groups[old].gameObject, Groups[old], CHANGE_SPEED, true);
        Helpers.FadeInCanvasGroup(Groups[_currentPage].gameObject, Groups[_currentPage], CHANGE_SPEED, true);

        UpdateButtons();
    }

    private void UpdateButtons()
    {
        // The left arrow shows only after the first page and the right arrow only before the last;
        // with one page, both are hidden.
        if (_currentPage <= 0)
            _buttonLeft.SetActive(false);
        else
            _buttonLeft.SetActive(true);

        if (_currentPage >= Groups.Count - 1)
            _buttonRight.SetActive(false);
        else
            _buttonRight.SetActive(true);
    }
}

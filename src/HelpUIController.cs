/*
 * The help window: it pages through the help pages GameData lists (XMLhelpPagesData), each a
 * picture (Resources art/Help/help_<page>) and a text (key HelpPage_<page>). OpenForm takes the
 * page to start at (Data["page"]) and who opened it (Data["caller"]); closing the window opened
 * from the options window opens the options window again.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HelpUIController : BaseUIController
{
    /// <summary>
    /// This is "" when no caller is given; only "options" reopens a window on close.
    /// </summary>
    private string _caller;
    private int _page;

    private Image _pageImage;
    private TextMeshProUGUI _pageText;
    private TextMeshProUGUI _pageNumberText;
    private GameObject _buttonPrev;
    private GameObject _buttonNext;

    private List<string> Pages
    {
        get { return Singleton<GameManager>.Instance.GameData.XMLhelpPagesData; }
    }

    protected override void Awake()
    {
        base.Awake();
        // The controls are looked up by name under HelpFon, so renaming a child breaks Awake.
        Transform fon = transform.Find("HelpFon");
        _pageImage = fon.Find("PageImage").GetComponent<Image>();
        _pageText = fon.Find("PageText").GetComponent<TextMeshProUGUI>();
        _pageNumberText = fon.Find("PageNumber").GetComponent<TextMeshProUGUI>();
        _buttonPrev = fon.Find("ButtonPrev").gameObject;
        _buttonNext = fon.Find("ButtonNext").gameObject;
    }

    private void Start()
    {
        // A window that is neither dynamic nor already active starts hidden until OpenForm is
        // used.
        if (!Dynamic && !Active)
            gameObject.SetActive(false);
    }

    private void Update()
    {
        UpdateInput();
    }

    public override bool OpenForm(EventData e)
    {
        TryRescale();

        _caller = e.Data.ContainsKey("caller") ? (string)e.Data["caller"] : "";
        _page = e.Data.ContainsKey("page") ? (int)e.Data["page"] : 0;
        // A requested page past the end is pulled back, so page 7 with five pages opens page index
        // 4.
        _page = Mathf.Clamp(_page, 0, Pages.Count - 1);

        ReInit();
        return true;
    }

    public override void ReInit()
    {
        base.ReInit();
        ShowPage();
    }

    private void ShowPage()
    {
        string page = Pages[_page];
        _pageImage.sprite = Resources.Load<Sprite>("art/Help/help_" + page);
        _pageText.text = Localer.GetText("HelpPage_" + page);
        // The label is one-based, so index 0 of five pages reads "1/5".
        _pageNumberText.text = (_page + 1) + "/" + Pages.Count;
        // The arrows hide at either end, and the click handlers also check the bounds themselves.
        _buttonPrev.SetActive(_page > 0);
        _buttonNext.SetActive(_page < Pages.Count - 1);
    }

    void ButtonNextOnClick()
    {
        if (_page < Pages.Count - 1)
        {
            _page++;
            ShowPage();
        }
    }

    void ButtonPrevOnClick()
    {
        if (_page > 0)
        {
            _page--;
            ShowPage();
        }
    }

    void ButtonCloseOnClick()
    {
        // The help form hides before the options form is asked for. The scene value tells that
        // form whether it opens over the match or the main menu.
        Hide();

        if (_caller == "options")
        {
            EventData e = new EventData("OnOpenFormNeededEvent");
            e.Data["form"] = UIConsts.FORM_ID.OPTIONS_WINDOW;
            e.Data["scene"] = Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3 ? "match3" : "mainmenu";
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
        }
    }

    /// <summary>
    /// A tap outside the window closes it just as the close button does.
    /// </summary>
    void RaycastBlockerOnClick()
    {
        ButtonCloseOnClick();
    }
}

/*
 * Builds a grid of 42 numbered level buttons at runtime; clicking one starts that level in the
 * match-three scene. Start creates each button, its TextMeshPro label and its click listener.
 * OnLevelClick stores the number on the player, clears the saved level and asks GameFlow to switch
 * scenes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LevelsListGUI : MonoBehaviour
{
    Vector2 btnSize = new Vector2(150, 100);
    Vector2 cursor = new Vector2(0,0);
    Vector2 margin = new Vector2(2,2);

    void Start()
    {
        TMP_FontAsset font = (TMP_FontAsset)Resources.Load("Fonts/MinionPro-Bold SDF", typeof(TMP_FontAsset));

        for(int i=1;i<=42;i++)
        {
            GameObject btn = new GameObject();
            btn.name = "LevelBtn_"+i;
            btn.transform.parent = transform;
            RectTransform rect = btn.AddComponent<RectTransform>();
            // Position is in screen pixels from the top-left: the centre is at 75 + 152·x across
            // and Screen.height − 50 − 102·y down. For example, button 9 has cursor (0,1) and sits
            // at (75, Screen.height − 152).
            rect.position = new Vector3(btnSize.x/2+(btnSize.x+margin.x)*cursor.x,Screen.height-btnSize.y/2-(btnSize.y+margin.y)*cursor.y,0);
            rect.sizeDelta = btnSize;
            Button b = btn.AddComponent<Button>();
            Image img = btn.AddComponent<Image>();
            b.targetGraphic = img;
            ColorBlock colorBlock = b.colors;
            colorBlock.highlightedColor = Color.green;
            b.colors = colorBlock;

            GameObject t = new GameObject();
            TextMeshProUGUI tmp = t.AddComponent<TextMeshProUGUI>();
            t.transform.SetParent(btn.transform);
            t.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(150,80);
            t.transform.position = rect.position;
            tmp.color = Color.black;
            tmp.font = font;
            tmp.alignment = TextAlignmentOptions.Center;
            tmp.text = i.ToString();
            tmp.fontSize = 36;

            AddListener(b,i);

            // The grid wraps after eight columns, so 42 buttons fill five full rows plus two
            // buttons on a sixth.
            cursor.x++;
            if(cursor.x==8)
            {
                cursor.y++;
                cursor.x = 0;
            }
        }
    }

    /// <summary>
    /// Each call gets its own copy of value for the lambda to capture. If the lambda captured the
    /// shared for-loop variable i, every button would report 43.
    /// </summary>
    void AddListener(Button b, int value)
    {
        b.onClick.AddListener(()=>{OnLevelClick(value);});   
    }

    void OnLevelClick(int iLevel)
    {
        Singleton<GameManager>.Instance.Player.CurrentLevelNumber = iLevel;
        // The saved level is cleared before the transit, and the target scene is also written to
        // GameFlow.SceneToTransit before the call.
        Singleton<GameManager>.Instance.Player.ClearSavedLevel();
        GameFlow.SceneToTransit = UIConsts.SCENE_ID.MATCH3;
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
    }
}

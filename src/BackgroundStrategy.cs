 /*
  * Picks a background sprite for the current level by finding the first map range that contains
  * the level's random index, then instantiates it and scales it and the board background to the
  * screen. It also works out a pixel rectangle from the board's first and last cells, the screen
  * size and the scaled background size. A clone of the background, placed on a higher sorting
  * layer, acts as a fader: on a fresh start it fades out while input is paused, and eye-ball click
  * events later fade it in or out. OnInit subscribes to that event and OnUnInit destroys both
  * objects and unsubscribes. ShowFader and HideFader share _hideFaderTweenId so that a pending
  * hide can be cancelled.
  */
 using System;
 using System.Collections.Generic;
 using UnityEngine;
 
 public class BackgroundStrategy : IBoardStrategy {
     private GameObject                  _boardBackgroundObject;
     private GameObject                  _backgroundObject;
     private GameObject                  _fieldFader;
     private Vector2                     _backSize;
     private Rect                        _backLevelRectInPixels;
     private Rect                        _backLevelRectInCells;
     private bool _reloaded;
     /// <summary>
     /// Holds -1 when no hide tween is pending; HideFader stores the tween id here and ShowFader
     /// cancels it.
     /// </summary>
     private int _hideFaderTweenId = -1;
 
     public BackgroundStrategy(GameObject boardObject, bool reload)
     {
         _boardBackgroundObject   = boardObject;
         _backgroundObject       = null;
         _reloaded = reload;
     }
 
     public void OnUnInit()
     {
         UnityEngine.Object.Destroy(_backgroundObject);
         _backgroundObject = null;
         UnityEngine.Object.Destroy(_fieldFader);
         _fieldFader = null;
         EventManager.OnEyeBallClickEvent -= OnEyeBallClickEvent;
     }
 
     public Bounds OrthographicBounds(Camera camera)
     {
         // The width is the camera height times the aspect ratio, e.g. orthographicSize 5 at
         // 1920x1080 gives 10 by about 17.78, with zero depth.
         float screenAspect = Screen.width / (float)Screen.height;
         float cameraHeight = camera.orthographicSize * 2;
         Bounds bounds = new Bounds(
             camera.transform.position,
             new Vector3(cameraHeight * screenAspect, cameraHeight, 0));
         return bounds;
     }
 
     public void OnInit(MatchBoard board) {
         float scale = 1;
         string sceneId = "";
         // Level numbers are 1-based, so level 1 reads randomlevels[0]; the stored value is
         // matched against the inclusive PointA..PointB ranges.
         int ind = Singleton<GameManager>.Instance.Player.randomlevels[Singleton<GameManager>.Instance.Player.CurrentLevelNumber - 1];
 
         foreach(MapLevelsBackData data in Singleton<GameManager>.Instance.GameData.XMLmapData.BacksData)
             {
                 // The first matching range wins; if none matches, sceneId keeps its initial
                 // value.
                 if (ind >= data.PointA && ind <= data.PointB)
                 {
                     sceneId = data.BackId;
                     break;
                 }
             }
         _backgroundObject = MatchAnimFabrik.InstantiateBackground(board, sceneId, Camera.main.gameObject);
 
         Rect r = _backgroundObject.GetComponent<SpriteRenderer>().sprite.rect;
         
         // The far corner of the sprite rect is used as the background size.
         _backSize = new Vector2(r.xMax, r.yMax);
 
         // A 1024x512 sprite is treated as 2048x1024, so its scale is computed as if it were that
         // size.
         if (_backSize.x == 1024 && _backSize.y == 512)
         {
             _backSize.x = 2048;
             _backSize.y = 1024;
         }
 
         // Example: orthographicSize 5 and screen height 1000 give zoom 1, and a 1024-high
         // background then gives scale 1 * (1000 / 1024) * 1.35, about 1.32.
         float zoom = board.GetCamera().orthographicSize * 200.0f / Screen.height;
         scale *= zoom;
         scale *= (Screen.height / _backSize.y) * 1.35f;
         Vector2 screen = new Vector2(Screen.width, Screen.height) * zoom;
 
         _boardBackgroundObject.transform.localScale = new Vector3(scale, scale);
         _backgroundObject.transform.localScale = new Vector3(scale, scale);
 
         // From here on _backSize holds the scaled size, in the same units as screen.
         _backSize *= scale;
         // The width and height fields hold the last cell's indices, not sizes, e.g. an 8x9 board
         // gives (0, 0, 7, 8).
         _backLevelRectInCells = new Rect(0, 0, board.BoardSize.x - 1, board.BoardSize.y - 1);
 
         // Cell world positions are multiplied by 100 so they share units with screen and
         // _backSize.
         Vector2 fromBackPosition = board.GetCell((int)_backLevelRectInCells.x, (int)_backLevelRectInCells.y).transform.position * 100;
         Vector2 toBackPosition = board.GetCell((int)_backLevelRectInCells.width, (int)_backLevelRectInCells.height).transform.position * 100;
 
         // x and y come from the first cell and the other two fields from the last cell, each
         // pushed by half a screen and by the background size.
         _backLevelRectInPixels = new Rect(
             fromBackPosition.x - screen.x / 2,
             fromBackPosition.y + screen.y / 2,
             toBackPosition.x + screen.x / 2 - _backSize.x,
             toBackPosition.y - screen.y / 2 + _backSize.y);
 
         // The fader is parented to the background, so its local scale of one matches the
         // background's scale.
         _fieldFader = UnityEngine.Object.Instantiate(_backgroundObject, Vector3.zero, Quaternion.identity, _backgroundObject.transform);
         _fieldFader.transform.localScale = Vector3.one;
         _fieldFader.transform.localPosition = new Vector3(0, 0, 3);
         _fieldFader.GetComponent<UnityEngine.SpriteRenderer>().sortingLayerName = Consts.SORTING_LAYER_UNDERUIEFFECTS;
         // Only on a fresh start: input is paused, the fader waits 1 s, fades to transparent over
         // 0.5 s, then is deactivated and input resumes.
         if (!_reloaded)
         {
             _fieldFader.SetActive(true);
 
             board.PauseType = BoardPauseType.BPT_Input;
             LeanTween.alpha(_fieldFader, 0, 0.5f).setDelay(1).setOnComplete(() =>
             {
                 _fieldFader.SetActive(false);
                 board.PauseType = BoardPauseType.BPT_None;
             });
         }
         EventManager.OnEyeBallClickEvent += OnEyeBallClickEvent;
     }
 
     private void OnEyeBallClickEvent(EventData e)
     {
         // Any event carrying a "clicked" key shows the fader; every other event hides it.
         if (e.Data.ContainsKey("clicked"))
         {
             ShowFader();
             return;
         }
         HideFader();
 
     }
 
     public void ShowFader()
     {
         // This cancels a running hide so that its completion callback cannot deactivate the fader
         // in the middle of this fade-in.
         LeanTween.cancel(_hideFaderTweenId);
         _hideFaderTweenId = -1;
         _fieldFader.SetActive(true);
         // Alpha is reset to 0 right away so that the fade-in always starts from transparent.
         LeanTween.alpha(_fieldFader, 0, 0);
         LeanTween.alpha(_fieldFader, 1, 0.5f);
     }
 
     public void HideFader()
     {
         // The id is kept so that a later ShowFader can cancel this tween.
         _hideFaderTweenId = LeanTween.alpha(_fieldFader, 0, 0.5f).setOnComplete(() =>
         {
             _fieldFader.SetActive(false);
         }).uniqueId;
     }
     /// <summary>
     /// OnMatch, Update, OnSetValue and OnLevelComplete are empty for this strategy.
     /// </summary>
     public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell) {
     }
 
     public void Update(MatchBoard board, float dt) {
   
     }
 
     public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos) {
     }
 
     public void OnLevelComplete(MatchBoard board) {
     }
 }

 /*
  * A power-up that zooms the camera out for a fixed time. Start hands an action to a
  * ZActionWorker, which Update advances; that action finds the MatchCameraZoomer, registers Zoom
  * among the board's active power-ups and zooms out. Update counts elapsed time and calls
  * SetComplete once 15 seconds have passed. End zooms back in, unregisters the power-up and raises
  * a power-up-used event. zoomer is assigned only inside the queued action, so End depends on that
  * action having run.
  */
 using System;
 using System.Collections.Generic;
 using UnityEngine;
 
 /**
  * Effect: zooms the camera out for a limited time
  * */
 
 public class Zoom : PowerUpsBase
 {
     private float _time;
     private float _endTime;
 
     private ZActionWorker _worker;
     private float _prevOrthographicSize;
 
     public Zoom() : base()
     {
         _time = 0;
         // The duration in seconds, compared against the sum of the dt values passed to Update.
         _endTime = 15;
 
         _worker = new ZActionWorker();
     }
 
     public override void Start()
     {
         base.Start();
 
         _prevOrthographicSize = Camera.main.orthographicSize;
 
         // The action does not run here; it is queued with 0.1f and carried out by
         // _worker.UpdateActions in Update.
         _worker.AddAction(new ExecuteAction(() => {
                                                  zoomer = UnityEngine.Object.FindObjectOfType<MatchCameraZoomer>();
                                                  zoomer.gameObject.GetComponent<MatchManager>().GetGameBoard().
                                                      activePowerUps.Add(GameData.PowerUpType.Zoom);
                                                  zoomer.ZoomOut(false);
                                                  zoomer.PowerUpZoom = true;
                                                  }, 0.1f));
 
         EventData eventData = new EventData("OnZoomPowerupUseEvent");
         eventData.Data["UsePowerUpEffect"] = true;
         Singleton<GameManager>.Instance.EventManager.CallOnZoomPowerupUseEvent(eventData);
 
         MusicManager.playSound("zoom");
     }
 
     public override void End()
     {
         base.End();
 
         zoomer.ZoomIn(false);
         zoomer.PowerUpZoom = false;
         zoomer.gameObject.GetComponent<MatchManager>().GetGameBoard().
             activePowerUps.Remove(GameData.PowerUpType.Zoom);
 
         EventData eventData = new EventData("OnPowerUpUsedEvent");
         // The event reports the power-up type as an int.
         eventData.Data["type"] = (int)_type;
         Singleton<GameManager>.Instance.EventManager.CallOnPowerUpUsedEvent(eventData);
     }
 
     private MatchCameraZoomer zoomer;
     public override void Update(float dt)
     {
         _time += dt;
         // The check is strictly greater than, so completion comes on the first frame past 15 s,
         // and the worker is not advanced on that frame.
         if (_time > _endTime)
         {
             SetComplete();
             return;
         }
         _worker.UpdateActions(dt);
     }
 
     public override bool CanRunBonus()
     {
         // Zoom never refuses to run.
         return true;
     }
 }

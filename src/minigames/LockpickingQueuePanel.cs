/*
 * The lockpicking panel that asks for the next pair of pipes: colorA and colorB are the colours
 * the board accepts, in either order, set whenever the board raises
 * OnRightMatchMinigameLockpickingEvent ({element1, element2}), and shown with one sprite a colour.
 * It also holds the spring (tumbler) the board copies beside each row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace minigames
{
    public class LockpickingQueuePanel : MonoBehaviour
    {
        public int colorA;
        public int colorB;

        public GameObject spring;

        public Image PipeA;
        public Image PipeB;
        public List<Sprite> ColorSprites;

        private void Awake()
        {
            EventManager.OnRightMatchMinigameLockpickingEvent += OnRightMatchMinigameLockpickingEvent;
        }

        private void OnDestroy()
        {
            EventManager.OnRightMatchMinigameLockpickingEvent -= OnRightMatchMinigameLockpickingEvent;
        }

        private void OnRightMatchMinigameLockpickingEvent(EventData e)
        {
            colorA = (int)e.Data["element1"];
            colorB = (int)e.Data["element2"];

            PipeA.sprite = ColorSprites[colorA];
            PipeB.sprite = ColorSprites[colorB];
        }
    }
}

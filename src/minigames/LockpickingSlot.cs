/*
 * Holds one grid cell's coordinates and the pipe currently in it, and moves pipes between cells:
 * AddPipe creates a pipe as a child, TakePipe releases it and SetPipe adopts one, updating the
 * pipe's stored coordinates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace minigames {
    public class LockpickingSlot : MonoBehaviour
    {


        public bool Checked;


        public bool Empty;


        public int xPos, yPos;


        public LockpickingFieldSlot pipeInSlot;


        LockpickingFieldSlot _pipeInSlot
        {
            // When the field is null, falls back to the first LockpickingFieldSlot among the
            // children, so a pipe parented here is found even if never assigned.
            get { if (pipeInSlot == null) { pipeInSlot = transform.GetComponentInChildren<LockpickingFieldSlot>(); } return pipeInSlot; }
            set { pipeInSlot = value; }
        }

        public virtual void InitSlot(int color, int xx, int yy)
        {

        }

        public virtual void SetNumber(int number)
        {
        }

        public virtual void UpdateNumber(List<Sprite> sprites, bool isCorrect)
        {

        }

        public void SetPipe(LockpickingFieldSlot apipe, bool setPositionToo = true)
        {
            _pipeInSlot = apipe;
            _pipeInSlot.transform.SetParent(transform);
            _pipeInSlot.pipeyPos = yPos;
            _pipeInSlot.pipexPos = xPos;
        }



        public LockpickingFieldSlot TakePipe()
        {
            LockpickingFieldSlot res = _pipeInSlot;
            // Only the reference is cleared; the pipe stays a child until SetPipe reparents it.
            _pipeInSlot = null;
            return res;
        }

        public void AddPipe(GameObject pipe, int type, int y, int x)
        {
            xPos = x;
            yPos = y;
            LockpickingFieldSlot _pipe = Instantiate(pipe, transform).GetComponent<LockpickingFieldSlot>();
            _pipeInSlot = _pipe;
            _pipe.pipexPos = x;
            _pipe.pipeyPos = y;
            _pipe.color = type;
        }

        public virtual void Hide()
        {
        }
    }
}

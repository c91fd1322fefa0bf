/*
 * Per-object hover and press flags plus callback slots, which MousableManager2D updates and
 * invokes as the cursor enters, stays, presses, holds, releases or leaves.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.MonoBehaviours
{
    public class MousableObject2D : MonoBehaviour
    {
        public bool IsMouseOver { get; set; }
        public bool IsMouseDown { get; set; }

        public Action MouseEnter { get; set; }
        public Action MouseOver { get; set; }
        public Action MouseExit { get; set; }
        public Action MouseDown { get; set; }
        public Action MouseDownStay { get; set; }
        public Action MouseUp { get; set; }
    }
}

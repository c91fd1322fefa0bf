/*
 * Tracks 2D objects under the mouse each frame and turns raycast hits plus left-button state into
 * enter, over, down, hold, exit and release callbacks on MousableObject2D components. Hovered
 * objects are registered as they are found and stay known, so exits and releases can reach them
 * after the cursor leaves. Destroyed objects are queued and removed after the exit pass.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.MonoBehaviours
{
    public class MousableManager2D : Singleton<MousableManager2D>
    {
        /// <summary>
        /// Both lists are created in Start; RegisterMousable and Hit rely on them existing.
        /// </summary>
        private List<MousableObject2D> _mousables;
        /// <summary>
        /// Removal queue, emptied each Update after the exit loop, because removing from _mousables
        /// while Except is enumerating it would throw.
        /// </summary>
        private List<MousableObject2D> _unregisteredMousables;

        [SerializeField] private bool _enableLog;

        private void Start()
        {
            _mousables = new List<MousableObject2D>();
            _unregisteredMousables = new List<MousableObject2D>();
        }

        private void Update()
        {
            // A zero-direction RaycastAll returns the colliders at the mouse point; the query is
            // deferred, so it runs again each time overObjets is enumerated below.
            IEnumerable<MousableObject2D> overObjets = Physics2D
                                                        .RaycastAll(MousePosition2D.GetMouseWorldPosition(), Vector2.zero)?
                                                        .Where(hit => hit.collider.GetComponent<MousableObject2D>() != null)
                                                        .Select(hit => hit.collider.GetComponent<MousableObject2D>())
                                                        ?? new List<MousableObject2D>();

            // Hovering new
            foreach (var overItem in overObjets)
            {
                RegisterMousable(overItem);

                // Over enter
                if (!overItem.IsMouseOver)
                {
                    Log($"Mousable enter {overItem.name}");
                    overItem.MouseEnter?.Invoke();
                    overItem.IsMouseOver = true;
                }

                Log($"Mousable over {overItem.name}");
                overItem.MouseOver?.Invoke();


                // Click Down
                if (Input.GetMouseButtonDown(0) && !overItem.IsMouseDown)
                {
                    // The IsMouseDown guard limits MouseDown to one call per press; the same flag
                    // also gates MouseDownStay and the release pass.
                    Log($"Mousable clicked {overItem.name}");
                    overItem.MouseDown?.Invoke();
                    overItem.IsMouseDown = true;
                }

                // Click Stay
                if (Input.GetMouseButton(0) && overItem.IsMouseDown)
                {
                    Log($"Mousable stay {overItem.name}");
                    overItem.MouseDownStay?.Invoke();
                }
            }

            // Exit knowned oldies
            foreach (var overItem in _mousables.Except(overObjets))
            {
                // Killing null item
                if (overItem == null)
                {
                    // Destroyed Unity objects compare equal to null; they are queued instead of
                    // removed because _mousables is being enumerated.
                    UnRegisterMousable(overItem);
                    continue;
                }

                // Try exit
                if (overItem.IsMouseOver)
                {
                    // Registered objects missing from this frame's hits get MouseExit once, while
                    // IsMouseOver is still true.
                    Log($"Mousable exit {overItem.name}");
                    overItem.MouseExit?.Invoke();
                    overItem.IsMouseOver = false;
                }

            }

            // Unregister killed
            foreach (var item in _unregisteredMousables)
            {
                _mousables.Remove(item);
            }
            _unregisteredMousables.Clear();


            // Click Up
            foreach (var item in _mousables.Union(overObjets))
            {
                // Release reaches any known item still marked down, including ones the cursor has
                // already left.
                if (Input.GetMouseButtonUp(0) && item.IsMouseDown)
                {
                    Log($"Mousable click released {item.name}");
                    item.MouseUp?.Invoke();
                    item.IsMouseDown = false;
                }
            }

        }

        /// <summary>
        /// Return mousable if we're hitting it and exist
        /// </summary>
        public T Hit<T>() where T : MonoBehaviour
        {
            // Returns T from the first registered, currently hovered object that has it, or null
            // when none does.
            var mousable = _mousables.FirstOrDefault(m => m.GetComponent<T>() != null && m.IsMouseOver);
            if (mousable == null) return null;

            return mousable.GetComponent<T>();
        }

        public void RegisterMousable(MousableObject2D mousable)
        {
            // Contains keeps each object registered once, even though it is passed in on every
            // frame it is hovered.
            if (!_mousables.Contains(mousable))
            {
                Log($"Register new mousable {mousable.name}");
                _mousables.Add(mousable);
            }
        }

        public void UnRegisterMousable(MousableObject2D mousable)
        {
            // Only already-registered objects are queued; the actual removal happens in Update.
            if (_mousables.Contains(mousable))
            {
                Log($"Unregister");
                _unregisteredMousables.Add(mousable);
            }
        }

        private void Log(string message)
        {
            if (_enableLog)
            {
                Debug.Log(message);
            }
        }
    }
}

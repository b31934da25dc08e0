/*
 * Enlarges a UI element after the pointer has rested on it for a delay, and can lift it to the top
 * of the hierarchy so it is drawn above its siblings. Entering the element starts a coroutine that
 * waits, scales, and optionally reparents. Leaving, or pressing when revertEffectsOnPointerDown is
 * set, stops that coroutine and undoes only the steps that actually ran. The element's original
 * scale, parent and sibling index are recorded just before they are changed, so they can be
 * restored.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Bang.Client.Utils
{
    internal class ScaleOnHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        public float xScaleMultiplier = 2.0f;
        public float yScaleMultiplier = 2.0f;
        public float zScaleMultiplier = 2.0f;
        public float scaleDelayInSeconds = 1.0f;
        public bool putInFrontAfterScaling = true;
        public bool revertEffectsOnPointerDown = true;

        [SerializeField] private Transform transformToScale;

        private Vector3 _originalScale;
        private Transform _originalParent;
        private int _originalSiblingIndex;
        private bool _scaled;
        private bool _wasPutInFront;

        /// <summary>
        /// Held so that RevertEffects can stop the same coroutine instance that OnPointerEnter
        /// started.
        /// </summary>
        private IEnumerator? scalingCoroutine;
        
        
        public void OnPointerEnter(PointerEventData eventData)
        {
            // Flags are reset on each enter, so the next revert undoes only what this hover has
            // done.
            _scaled = false;
            _wasPutInFront = false;
            scalingCoroutine = ScaleDelayed(scaleDelayInSeconds);
            StartCoroutine(scalingCoroutine);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            RevertEffects();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (revertEffectsOnPointerDown)
            {
                RevertEffects();
            }
        }

        private void RevertEffects()
        {
            if (scalingCoroutine != null)
            {
                StopCoroutine(scalingCoroutine);
            }
            // If the pointer leaves before the delay ends, the coroutine is stopped here and
            // neither flag is set, so nothing is restored.
            if (_scaled)
            {
                RestoreOriginalScale();
            }
            if (_wasPutInFront)
            {
                PutBackInHierarchy();
            }
        }

        private IEnumerator ScaleDelayed(float delaySeconds)
        {
            yield return new WaitForSeconds(delaySeconds);
            Scale();
            if (putInFrontAfterScaling)
            {
                PutInFront();
            }
        }

        private void Scale()
        {
            // The scale is read at the moment of scaling; for example (1, 1, 1) with the default
            // multipliers becomes (2, 2, 2) and is later restored to (1, 1, 1).
            _originalScale = transformToScale.localScale;
            transformToScale.localScale = new Vector3(
                _originalScale.x * xScaleMultiplier,
                _originalScale.y * yScaleMultiplier,
                _originalScale.z * zScaleMultiplier
            );
            _scaled = true;
        }
        
        private void RestoreOriginalScale()
        {
            transformToScale.localScale = _originalScale;
        }

        private void PutInFront()
        {
            _originalParent = transformToScale.parent;
            _originalSiblingIndex = transformToScale.GetSiblingIndex();
            // Moving the transform under the root with SetParent's default keeps its world
            // position, and making it the last sibling draws it after the others.
            transformToScale.SetParent(transformToScale.root);
            transformToScale.SetAsLastSibling();
            _wasPutInFront = true;
        }

        private void PutBackInHierarchy()
        {
            transformToScale.SetParent(_originalParent);
            // Restores both the parent and the index, so the element returns to its original slot
            // among its siblings.
            transformToScale.SetSiblingIndex(_originalSiblingIndex);
        }
    }
}

/*
 * Lets a hand card be dragged. On begin it records its hand parent and sibling index, lifts itself
 * to the root so it draws on top, stops blocking raycasts so the drop area beneath can receive the
 * drop, and shows the drop area. On end it either returns to its old slot or, if a drop handler
 * set ParentOnEndDrag, moves under that object and stops being draggable.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace Bang.Client.Scenes.GameField
{
    internal class CardDragHandler : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        [SerializeField] private CanvasGroup canvasGroup;
        public GameObject ParentOnEndDrag { get; set; }
        public int CardIndexInHand { get; private set; }
        private Transform _cardsInHandTransform;


        public void OnBeginDrag(PointerEventData eventData)
        {
            _cardsInHandTransform = transform.parent;
            CardIndexInHand = transform.GetSiblingIndex();

            // Cleared so that only a drop during this drag can claim the card.
            ParentOnEndDrag = null;

            canvasGroup.blocksRaycasts = false;
            transform.SetParent(transform.root);
            transform.SetAsLastSibling();

            CardDropArea.Singleton.OnCardBeginDrag();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            canvasGroup.blocksRaycasts = true;

            if (ParentOnEndDrag == null)
            {
                MoveToHand();
            }
            else
            {
                transform.SetParent(ParentOnEndDrag.transform);
                enabled = false;
            }

            CardDropArea.Singleton.OnCardEndDrag();
        }

        public void OnDrag(PointerEventData eventData)
        {
            transform.position = Input.mousePosition;
        }

        public void MoveToHand()
        {
            transform.SetParent(_cardsInHandTransform);
            transform.SetSiblingIndex(CardIndexInHand);
        }
    }
}

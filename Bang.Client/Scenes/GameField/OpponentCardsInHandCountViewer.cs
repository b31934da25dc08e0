/*
 * Shows an opponent's hand-size label only while the pointer hovers over this element. A count of
 * 3 is written as the localized cards word followed by ": 3".
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;

namespace Bang.Client.Scenes.GameField
{
    internal class OpponentCardsInHandCountViewer : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private LocalizedString cardsLocalizedString;

        [SerializeField] private TMP_Text cardsCountText;

        [SerializeField] private GameObject cardsCountContainer;


        public void SetCardsCountText(int count)
        {
            cardsCountText.text = string.Format("{0}: {1}", cardsLocalizedString.GetLocalizedString(), count);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            cardsCountContainer.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            cardsCountContainer.SetActive(false);
        }
    }
}

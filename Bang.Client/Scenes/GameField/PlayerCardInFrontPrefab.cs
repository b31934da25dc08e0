/*
 * Sends the index of a player's card in front, taken from its position among its siblings, to the
 * server when it is clicked.
 */
using Bang.Networking.ClientSide;
using UnityEngine;

namespace Bang.Client.Scenes.GameField
{
    internal class PlayerCardInFrontPrefab : MonoBehaviour
    {
        public void OnClick()
        {
            int cardInFrontSiblingIndex = transform.GetSiblingIndex();
            ClientCommunicationManager.Singleton.UseCardInFront(cardInFrontSiblingIndex);
        }
    }
}

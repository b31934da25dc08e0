/*
 * Forwards clicks on a server-list row to ServerListScreen.Singleton.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Bang.Client.Scenes.ServerList
{
    internal class ServerRecordPrefabClickHandler : MonoBehaviour, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            // A double click first arrives with count 1, which selects this row, so the count-2
            // connect acts on it; counts above 2 are ignored.
            switch (eventData.clickCount)
            {
                case 1:
                    ServerListScreen.Singleton.OnServerRecordClick(gameObject);
                    break;
                case 2:
                    ServerListScreen.Singleton.OnServerRecordDoubleClick();
                    break;
            }
        }
    }
}

/*
 * Keeps the user's list of game servers. Records are loaded from PlayerPrefs as JSON, one prefab
 * row is shown per record, and the user can add, edit, delete, refresh and connect. Each row
 * carries its dictionary key as text in a child named ID, and that text is how the screen maps the
 * selected row back to its record. The add and edit forms share the name and socket fields and
 * differ only in which done button is visible. The nested managers reach into the outer screen's
 * fields, and the list is written back in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bang.Client.Utils;
using Bang.Networking.ClientSide;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Bang.Client.Scenes.ServerList
{
    internal class ServerListScreen : MonoBehaviour
    {
        /// <summary>
        /// Owns the id-to-record map and the matching row initializers. Ids come from a counter
        /// that only grows, so a deleted id is not handed out again in the same session.
        /// </summary>
        private class ServerRecordsManager
        {
            private ServerListScreen _serverListScreen;
            /// <summary>
            /// Next id to hand out; after loading three saved records it is 3.
            /// </summary>
            private int _highestFreeServerRecordId;
            public Dictionary<int, ServerRecord> ServerRecords { get; private set; }

            private Dictionary<int, ServerRecordPrefabInitializer> _serverRecordInitializers
                = new Dictionary<int, ServerRecordPrefabInitializer>();

            public ServerRecordsManager(ServerListScreen serverListScreen)
            {
                _serverListScreen = serverListScreen;
                string serverListJson = PlayerPrefs.GetString(PlayerPrefsKeys.ServerListJson, "[]");
                // The key selector ignores the record and returns the counter before incrementing
                // it, so saved records get ids 0, 1, 2 in stored order. A missing key defaults to
                // an empty JSON array, which gives an empty map.
                ServerRecords = JsonConvert.DeserializeObject<List<ServerRecord>>(serverListJson)
                    .ToDictionary(_ => _highestFreeServerRecordId++);
            }

            public void InstantiateAllServerRecords()
            {
                foreach (var (id, serverRecord) in ServerRecords)
                {
                    InstantiateServerRecord(id, serverRecord);
                }
            }

            /// <summary>
            /// Adds the record and its row under a fresh id; nothing is written to PlayerPrefs
            /// until OnDestroy.
            /// </summary>
            public void AddServer(ServerRecord serverRecord)
            {
                int id = _highestFreeServerRecordId++;
                ServerRecords[id] = serverRecord;
                InstantiateServerRecord(id, serverRecord);
            }

            /// <summary>
            /// Needs a selected row, which the edit button checks before opening the form. The id
            /// is read back from the row's ID text, and reinitializing the row also restarts its
            /// probes.
            /// </summary>
            public void EditLastSelectedServer(ServerRecord editedServerRecord)
            {
                int id = int.Parse(_serverListScreen._lastSelectedServerRecord.transform
                    .Find("ID")
                    .GetComponent<TMP_Text>().text);
                ServerRecords[id] = editedServerRecord;
                _serverListScreen._lastSelectedServerRecord
                    .GetComponent<ServerRecordPrefabInitializer>()
                    .Initialize(editedServerRecord);
            }

            /// <summary>
            /// Builds a row under content and initializes it, which starts its probes. It also
            /// keeps the initializer so Refresh can reach it.
            /// </summary>
            private void InstantiateServerRecord(int id, ServerRecord serverRecord)
            {
                var instance = Instantiate(
                    _serverListScreen.serverRecordPrefab,
                    _serverListScreen.content.transform);

                var serverRecordPrefabInitializer =
                    instance.GetComponent<ServerRecordPrefabInitializer>();
                serverRecordPrefabInitializer.Initialize(serverRecord);
                _serverRecordInitializers[id] = serverRecordPrefabInitializer;

                // The id text is the only link from a row back to its record; connect, edit and
                // delete all parse it.
                instance.transform
                    .Find("ID")
                    .GetComponent<TMP_Text>()
                    .SetText(id.ToString());
            }

            /// <summary>
            /// Removes the record, its initializer and the row object; callers check first that a
            /// row is selected.
            /// </summary>
            public void DeleteLastSelectedServerRecord()
            {
                int id = int.Parse(_serverListScreen._lastSelectedServerRecord.transform
                    .Find("ID")
                    .GetComponent<TMP_Text>().text);
                ServerRecords.Remove(id);
                _serverRecordInitializers.Remove(id);
                Destroy(_serverListScreen._lastSelectedServerRecord);
            }

            /// <summary>
            /// Restarts the ping and occupancy probes of every row currently listed.
            /// </summary>
            public void RefreshAllServerRecordInstances()
            {
                foreach (var serverRecordInitializer in _serverRecordInitializers.Values)
                {
                    serverRecordInitializer.Refresh();
                }
            }
        }

        /// <summary>
        /// Drives the add form, using the fields it shares with the edit form.
        /// </summary>
        private class AddServerInputFormManager
        {
            private ServerListScreen _serverListScreen;

            public AddServerInputFormManager(ServerListScreen serverListScreen)
            {
                _serverListScreen = serverListScreen;
            }

            private void RestartAddServerInputForm()
            {
                _serverListScreen.serverNameField.text = "";
                _serverListScreen.serverSocketField.text = "";
            }

            public void AddServerFromInputForm()
            {
                string serverName = _serverListScreen.serverNameField.text;
                string serverSocket = _serverListScreen.serverSocketField.text;
                int portSeparatorIndex = serverSocket.IndexOf(':');
                string ip = portSeparatorIndex >= 0
                    ? serverSocket.Substring(0, portSeparatorIndex)
                    : serverSocket;
                string port = portSeparatorIndex >= 0
                    ? serverSocket.Substring(portSeparatorIndex + 1)
                    : "";
                var newServerRecord = new ServerRecord(serverName, ip, port);
                // The form is neither hidden nor cleared here, so its text stays for the next
                // entry.
                _serverListScreen._serverRecordsManager.AddServer(newServerRecord);
            }

            /// <summary>
            /// Brings back the list and the add form's done button, which an unfinished edit
            /// replaced.
            /// </summary>
            private void ShowAddServerForm()
            {
                _serverListScreen.serverList.SetActive(true);
                _serverListScreen.addOrEditServerRecordForm.SetActive(true);
                _serverListScreen.addServerDoneButton.SetActive(true);
                _serverListScreen.editServerDoneButton.SetActive(false);
            }

            /// <summary>
            /// Shows the add layout first and then empties both fields, so text left over from an
            /// edit is cleared.
            /// </summary>
            public void Setup()
            {
                ShowAddServerForm();
                RestartAddServerInputForm();
            }
        }

        /// <summary>
        /// Drives the edit form over the same fields as the add form, with the list hidden while
        /// editing.
        /// </summary>
        private class EditServerInputFormManager
        {
            private ServerListScreen _serverListScreen;

            public EditServerInputFormManager(ServerListScreen serverListScreen)
            {
                _serverListScreen = serverListScreen;
            }

            /// <summary>
            /// Parses the socket the same way as the add form, then replaces the selected record
            /// under its existing id.
            /// </summary>
            public void EditServerRecordFromInputForm()
            {
                string serverName = _serverListScreen.serverNameField.text;
                string serverSocket = _serverListScreen.serverSocketField.text;
                int portSeparatorIndex = serverSocket.IndexOf(':');
                string ip = portSeparatorIndex >= 0
                    ? serverSocket.Substring(0, portSeparatorIndex)
                    : serverSocket;
                string port = portSeparatorIndex >= 0
                    ? serverSocket.Substring(portSeparatorIndex + 1)
                    : "";
                var editedServerRecord = new ServerRecord(serverName, ip, port);
                _serverListScreen._serverRecordsManager.EditLastSelectedServer(editedServerRecord);
            }

            private void ShowEditServerForm()
            {
                _serverListScreen.serverList.SetActive(false);
                _serverListScreen.addOrEditServerRecordForm.SetActive(true);
                _serverListScreen.addServerDoneButton.SetActive(false);
                _serverListScreen.editServerDoneButton.SetActive(true);
            }

            /// <summary>
            /// Prefills from the row's ServerName and ServerSocket texts, which the row set from
            /// its record, so an unchanged socket parses back to the same ip and port.
            /// </summary>
            private void SetupEditServerFormFields()
            {
                string name = _serverListScreen._lastSelectedServerRecord.transform
                    .Find("ServerName").GetComponent<TMP_Text>().text;
                string socket = _serverListScreen._lastSelectedServerRecord.transform
                    .Find("ServerSocket").GetComponent<TMP_Text>().text;
                _serverListScreen.serverNameField.text = name;
                _serverListScreen.serverSocketField.text = socket;
            }

            public void Setup()
            {
                ShowEditServerForm();
                SetupEditServerFormFields();
            }
        }
        private static readonly float s_serverRecordDoubleClickInterval = 0.4f;
        [SerializeField] private GameObject serverRecordPrefab;
        [SerializeField] private GameObject content;
        [SerializeField] private TMP_InputField serverNameField;
        [SerializeField] private TMP_InputField serverSocketField;
        [SerializeField] private GameObject addOrEditServerRecordForm;
        [SerializeField] private GameObject addServerDoneButton;
        [SerializeField] private GameObject editServerDoneButton;
        [SerializeField] private GameObject serverList;

        private float _lastServerRecordClick;
        private GameObject _lastSelectedServerRecord;
        private ServerRecordsManager _serverRecordsManager;
        private AddServerInputFormManager _addServerInputFormManager;
        private EditServerInputFormManager _editServerInputFormManager;
        /// <summary>
        /// Static, so it stays readable after this screen is gone; only OnConnectButtonClick sets
        /// it.
        /// </summary>
        public static ServerRecord SelectedServerRecord { get; private set; }
        /// <summary>
        /// Instance that rows call through ServerRecordPrefabClickHandler; set in Awake and cleared
        /// in OnDestroy.
        /// </summary>
        public static ServerListScreen Singleton { get; private set; }

        public void OnConnectButtonClick()
        {
            if (_lastSelectedServerRecord == null)
            {
                return;
            }
            
            int id = int.Parse(_lastSelectedServerRecord.transform
                .Find("ID")
                .GetComponent<TMP_Text>().text);
            // Looks up the record by the selected row's ID text and stores it before switching
            // views.
            SelectedServerRecord = _serverRecordsManager.ServerRecords[id];
            ClientView.ViewConnectingToServerScreen();
        }

        /// <summary>
        /// Moves the highlight: the new row gets an Outline before the previous row's Outline is
        /// destroyed. Clicking the same row twice adds a second Outline and then removes one,
        /// leaving one.
        /// </summary>
        public void OnServerRecordClick(GameObject serverRecordPrefab)
        {
            serverRecordPrefab.AddComponent<Outline>();
            if (_lastSelectedServerRecord != null)
            {
                Destroy(_lastSelectedServerRecord.GetComponent<Outline>());
            }

            _lastSelectedServerRecord = serverRecordPrefab;
        }

        /// <summary>
        /// Connects to the row that the first click of the double click selected.
        /// </summary>
        public void OnServerRecordDoubleClick()
        {
            OnConnectButtonClick();
        }

        public void OnAddServerButtonClick()
        {
            _addServerInputFormManager.Setup();
        }

        public void OnAddServerDoneButtonClick()
        {
            _addServerInputFormManager.AddServerFromInputForm();
        }

        /// <summary>
        /// Editing needs a selected row, since the form fields and the saved id both come from it.
        /// </summary>
        public void OnEditServerButtonClick()
        {
            if (_lastSelectedServerRecord == null)
            {
                return;
            }

            _editServerInputFormManager.Setup();
        }

        public void OnEditServerDoneButtonClick()
        {
            _editServerInputFormManager.EditServerRecordFromInputForm();
            // The list and the add form come back once the edit is done.
            serverList.SetActive(true);
            addServerDoneButton.SetActive(true);
            editServerDoneButton.SetActive(false);
        }

        public void OnDeleteButtonClick()
        {
            if (_lastSelectedServerRecord == null)
            {
                return;
            }

            _serverRecordsManager.DeleteLastSelectedServerRecord();
        }

        public void OnRefreshButtonClick()
        {
            _serverRecordsManager.RefreshAllServerRecordInstances();
        }

        public void OnBackButtonClick()
        {
            SceneManager.LoadScene(ScenesNames.MainMenu);
        }

        private void Awake()
        {
            // A second instance removes only this component and returns before building managers
            // or rows, so the first instance keeps its state.
            if (Singleton != null && Singleton != this)
            {
                Destroy(this);
                return;
            }

            Singleton = this;
            // The records manager's constructor loads the saved list, which
            // InstantiateAllServerRecords then turns into rows after the form managers exist.
            _serverRecordsManager = new ServerRecordsManager(this);
            _addServerInputFormManager = new AddServerInputFormManager(this);
            _editServerInputFormManager = new EditServerInputFormManager(this);
            _serverRecordsManager.InstantiateAllServerRecords();
        }

        /// <summary>
        /// Records are saved in dictionary order without ids, so ids are handed out again on the
        /// next load. A destroyed duplicate, which loaded no records, leaves the singleton and the
        /// saved list alone.
        /// </summary>
        private void OnDestroy()
        {
            if (Singleton != this)
            {
                return;
            }

            Singleton = null;
            PlayerPrefs.SetString(
                PlayerPrefsKeys.ServerListJson,
                JsonConvert.SerializeObject(
                    _serverRecordsManager.ServerRecords.Values));
        }
    }
}

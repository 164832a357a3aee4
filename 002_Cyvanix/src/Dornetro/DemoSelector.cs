/*
 * Runs a demo menu that persists across scene loads: Start keeps a single selector and builds one
 * SelectorItem per Buttons entry. Clicking an item runs a coroutine that loads that entry's Level,
 * then either hides the menu and its camera or marks the entry unavailable. GoBack, also fired by
 * ToggleKey, destroys every other root object and restores the menu. Event systems are switched
 * off while loading, and afterwards only the assigned EventSystem is reactivated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Cyvanix.Dornetro
{
    [AddComponentMenu("Dornetro/DemoSelector")]
    public class DemoSelector : MonoBehaviour
    {
        /// <summary>
        /// Per-entry settings; when the Level fails to load, Enabled and Description are
        /// overwritten at runtime, and SelectorItem.Refresh reads them back.
        /// </summary>
        [Serializable]
        public class Button
        {
            public string Name;
            public string Level;
            public string Description;
            public bool Enabled = true;
        }

        public EventSystem EventSystem;
        public Canvas Canvas;
        public GameObject ProgressPanel;
        public Slider ProgressSlider;
        public UnityEngine.UI.Button BackButton;
        public RectTransform ItemListView;
        public RectTransform ItemList;
        public SelectorItem SelectorItemPrefab;
        public bool UseAsyncLoading = true;
        [SerializeField]
        bool showSelector = true;
        public List<Button> Buttons;
        /// <summary>
        /// The setter stores the flag and shows or hides the ItemListView object to match.
        /// </summary>
        public bool ShowSelector
        {
            get
            {
                return showSelector;
            }

            set
            {
                showSelector = value;
                ItemListView._(i =>
                {
                    i.gameObject.SetActive(value);
                });
            }
        }

        public bool BackButtonOnScreen = true;
        public KeyCode ToggleKey = KeyCode.Escape;
        public string DescriptionOnFailed = "Not available in this build. This demo is not contained in Build Settings.";

        /// <summary>
        /// Instances created by CreateItems; ClearItems destroys them and empties the list.
        /// </summary>
        [SerializeField]
        List<SelectorItem> items = new List<SelectorItem>();

        void OnDestroy()
        {
            ClearItems();
        }

        void ClearItems()
        {
            foreach (var i in items)
            {
                if (i != null)
                {
                    if (Application.isPlaying)
                    {
                        // Destroy is used in play mode and DestroyImmediate for edit-mode
                        // teardown.
                        Destroy(i);
                    }
                    else
                    {
                        DestroyImmediate(i);
                    }
                }
            }

            items.Clear();
        }

        void CreateItems()
        {
            ItemList._(list =>
            {
                Buttons.ForEach(buttonSetting =>
                {
                    var i = Instantiate(SelectorItemPrefab);
                    // DontSave keeps spawned items out of saved scenes; ButtonSetting and Selector
                    // are set before Refresh because Refresh reads ButtonSetting and Click uses
                    // Selector.
                    i.hideFlags = HideFlags.DontSave;
                    i.transform.SetParent(ItemList);
                    i.transform.localScale = Vector3.one;
                    i.ButtonSetting = buttonSetting;
                    i.Selector = this;
                    i.Refresh();
                    items.Add(i);
                });
            });
        }

        // Use this for initialization
        void Start()
        {
            if (EventSystem == null)
            {
                Debug.LogWarning("EventSystem is not set.");
            }

            // If any other DemoSelector is found, this GameObject is scheduled for destruction;
            // Destroy is deferred, so the rest of Start still runs.
            var destroyRequest = false;
            var selectors = FindObjectsOfType<DemoSelector>();
            foreach (var i in selectors)
            {
                if (i != this)
                {
                    destroyRequest = true;
                    break;
                }
            }

            if (destroyRequest)
            {
                Destroy(gameObject);
            }

            // Keeps the selector alive across level loads so GoBack can return to it.
            DontDestroyOnLoad(this);

            ProgressPanel._(i =>
            {
                i.SetActive(false);
            });

            BackButton._(i =>
            {
                i.gameObject.SetActive(false);
            });

            CreateItems();
        }

        // Update is called once per frame
        void Update()
        {
            if (ToggleKey != KeyCode.None)
            {
                if (Input.GetKeyDown(ToggleKey))
                {
                    GoBack();
                }
            }
        }

        public void GoBack()
        {
            // Destroys every root GameObject except this one, which removes the loaded demo's
            // scene content together with its children.
            foreach (var i in FindObjectsOfType<GameObject>())
            {
                if ((i != gameObject) && (i.transform.parent == null))
                {
                    Destroy(i);
                }
            }

            KeepSingleActiveEventSystem();
            ShowSelector = true;
            // Re-enables this GameObject's Camera, which LoadLevelCoroutine turns off once a demo
            // has loaded.
            GetComponent<UnityEngine.Camera>().enabled = true;
            BackButton._(i =>
            {
                i.gameObject.SetActive(false);
            });
        }

        IEnumerator LoadLevelCoroutine(SelectorItem item)
        {
            var settings = item.ButtonSetting;
            ShowSelector = false;
            // Deactivating every event system keeps UI input off during loading;
            // KeepSingleActiveEventSystem restores only the assigned one at the end.
            DeactiveEventSystem();

            if (UseAsyncLoading)
            {
                var async = Application.LoadLevelAsync(settings.Level);
                if (async != null)
                {
                    if (ProgressPanel != null)
                    {
                        ProgressPanel.SetActive(true);
                    }

                    while (async.isDone == false)
                    {
                        if (ProgressSlider != null)
                        {
                            ProgressSlider.value = async.progress;
                        }

                        yield return new WaitForEndOfFrame();
                    }

                    if (ProgressPanel != null)
                    {
                        ProgressPanel.SetActive(false);
                    }
                }
            }
            else
            {
                Application.LoadLevel(settings.Level);
            }

            // Waits out any load still in progress, which also covers the synchronous path.
            while (Application.isLoadingLevel)
            {
                yield return new WaitForEndOfFrame();
            }

            // Success is judged by comparing the loaded level's name with the requested Level; on
            // a mismatch the entry is disabled, given DescriptionOnFailed and refreshed, and the
            // menu is shown again.
            if (Application.loadedLevelName == settings.Level)
            {
                ShowSelector = false;
                GetComponent<UnityEngine.Camera>().enabled = false;
                BackButton._(i =>
                {
                    i.gameObject.SetActive(BackButtonOnScreen);
                });
            }
            else
            {
                settings.Enabled = false;
                settings.Description = DescriptionOnFailed;
                item.Refresh();
                ShowSelector = true;
            }

            KeepSingleActiveEventSystem();
        }

        public void OpenLevel(SelectorItem item)
        {
            StartCoroutine(LoadLevelCoroutine(item));
        }

        public void DeactiveEventSystem()
        {
            foreach (var i in FindObjectsOfType<EventSystem>())
            {
                i.gameObject.SetActive(false);
            }
        }

        public void KeepSingleActiveEventSystem()
        {
            DeactiveEventSystem();
            // All active event systems are switched off first, so afterwards only the assigned one
            // is active; EventSystem must be set.
            EventSystem.gameObject.SetActive(true);
        }
    }
}

using System;
using System.Reflection;
using EL_Helper;
using UnityEngine;
using UnityEngine.UI;

namespace BrilaRex
{
    /// <summary>
    /// The first screen, made by code under UI Root: the loading view (EL_LoadingView with its bar
    /// and percent) and the upgrade tips.
    /// </summary>
    public class FirstPage : MonoBehaviour
    {
        private static FirstPage instance;

        private GameObject m_loading;
        private EL_LoadingView m_loadingView;
        private Text m_loadingText;
        private GameObject m_tips;
        private Text m_title;
        private Text m_desc;
        private Button m_confirm;
        private Button m_cancel;

        // Progress can come from the download thread, so it is kept here and shown by the page on
        // its next frame.
        private static readonly object s_lockObj = new object();
        private static bool s_progressChanged;
        private static string s_progressText;
        private static float s_progress;

        public static FirstPage Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = NewUI("FirstPage", GameObject.Find("UI Root")).AddComponent<FirstPage>();
                    instance.Build();
                }
                return instance;
            }
        }

        private void Build()
        {
            // Built inactive, so the components are complete before they are enabled.
            m_loading = NewUI("LoadingView", gameObject);
            m_loading.SetActive(false);
            GameObject bar = NewUI("Bar", m_loading);
            Image fill = NewUI("Fill", bar).AddComponent<Image>();
            fill.fillAmount = 0f;
            SetLoadingFillAmount percent = bar.AddComponent<SetLoadingFillAmount>();
            percent.fill = fill;
            percent.txt_fill = NewText("Percent", bar);
            m_loadingText = NewText("Message", m_loading);
            m_loadingView = m_loading.AddComponent<EL_LoadingView>();
            SetSerializedField(m_loadingView, "m_objBar", bar);
            SetSerializedField(m_loadingView, "m_progressBar", fill);

            m_tips = NewUI("UpgradeTips", gameObject);
            m_tips.SetActive(false);
            m_title = NewText("Title", m_tips);
            m_desc = NewText("Desc", m_tips);
            m_confirm = NewUI("BtnConfirm", m_tips).AddComponent<Button>();
            NewText("Text", m_confirm.gameObject);
            m_cancel = NewUI("BtnCancel", m_tips).AddComponent<Button>();
            NewText("Text", m_cancel.gameObject);
        }

        private static GameObject NewUI(string name, GameObject parent)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<RectTransform>();
            if (parent != null)
            {
                go.transform.SetParent(parent.transform, false);
            }
            return go;
        }

        private static Text NewText(string name, GameObject parent)
        {
            return NewUI(name, parent).AddComponent<Text>();
        }

        /// <summary>
        /// What the editor sets on a view's private serialized fields.
        /// </summary>
        private static void SetSerializedField(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        public void ShowLoading()
        {
            m_loading.SetActive(true);
        }

        /// <summary>
        /// The text and the fraction done for the loading view; a fraction below 0 keeps the bar
        /// as it is.
        /// </summary>
        public static void SetLoadingProgress(string text, float progress)
        {
            lock (s_lockObj)
            {
                s_progressText = text;
                s_progress = progress;
                s_progressChanged = true;
            }
        }

        void Update()
        {
            lock (s_lockObj)
            {
                if (!s_progressChanged) return;
                s_progressChanged = false;
                m_loadingText.text = s_progressText;
                if (s_progress >= 0)
                {
                    m_loadingView.UpdatePersent(s_progress);
                }
                ShowLoading();
            }
        }

        /// <summary>
        /// The ids are StartUpLangID keys; the cancel button shows only with an action.
        /// </summary>
        public void SetUpgradeTips(string titleId, string desc, Action onConfirm, Action onCancel, string confirmId, string cancelId)
        {
            ConfigManager config = AppFacade.Instance.GetManager<ConfigManager>("ConfigManager");
            m_title.text = config.GetStartUpLangID(titleId);
            m_desc.text = desc;
            SetButton(m_confirm, config, confirmId, onConfirm);
            SetButton(m_cancel, config, cancelId, onCancel);
            m_tips.SetActive(true);
        }

        private static void SetButton(Button button, ConfigManager config, string textId, Action action)
        {
            button.onClick.RemoveAllListeners();
            button.gameObject.SetActive(action != null);
            if (action != null)
            {
                button.GetComponentInChildren<Text>(true).text = config.GetStartUpLangID(textId);
                button.onClick.AddListener(() => action());
            }
        }

        public void HideUpgradeTips()
        {
            m_tips.SetActive(false);
        }

        public void Close()
        {
            Destroy(gameObject);
            instance = null;
        }
    }
}

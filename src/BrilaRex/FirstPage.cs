using System;
using UnityEngine;

namespace BrilaRex
{
    /// <summary>
    /// The first screen: the loading view and the upgrade tips.
    /// </summary>
    public class FirstPage
    {
        private static FirstPage instance;

        public static FirstPage Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FirstPage();
                }
                return instance;
            }
        }

        public void ShowLoading()
        {
        }

        public void SetUpgradeTips(string titleId, string desc, Action onConfirm, Action onCancel, string confirmId, string cancelId)
        {
        }

        public void HideUpgradeTips()
        {
        }

        public void Close()
        {
        }
    }
}

/*
 * Loading screen view: showing it resets to the start button with the progress bar hidden,
 * clicking start swaps the button for an empty bar, and UpdatePersent sets the bar's fill.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EL_Helper
{
	public class EL_LoadingView : EL_View 
	{
		[SerializeField]
		private Button m_btnStart = null;

		[SerializeField]
		private GameObject m_objBar = null;

		[SerializeField]
		private Image m_progressBar = null;


		public override void ShowView()
		{
			base.ShowView();

			// init
			m_objBar.SetActive(false);
			m_btnStart.gameObject.SetActive(true);
			// Removed first, so showing the view again does not add the listener twice.
			m_btnStart.onClick.RemoveListener(ClickStartGame);
			m_btnStart.onClick.AddListener(ClickStartGame);
		}


		void ClickStartGame()
		{
			m_btnStart.gameObject.SetActive(false);
			m_objBar.SetActive(true);
			m_progressBar.fillAmount = 0f;
		}


		public void UpdatePersent(float persent)
		{
			// Out-of-range input is clamped, so 1.3 fills the bar fully.
			persent = Mathf.Clamp(persent, 0, 1);
			m_progressBar.fillAmount = persent;
		}
	}
}

/*
 * Shows an FPS counter and the screen size, plus a hidden panel for tuning the
 * EL_WorldCameraController reached through its Instance property. Opening the panel copies the
 * controller's settings into input fields once and its live values into labels. While the panel
 * stays open, Update refreshes only the live labels, so text typed into the fields is not
 * overwritten. The OK button parses every field and writes the values back to the controller.
 */
using UnityEngine;
using UnityEngine.UI;  

namespace EL_Helper
{
    public class EL_DebugPanel : MonoBehaviour
    {
        public Text m_textFPS;
        public Text m_screenSize;
        public Button m_showDebugPanel;
        public RectTransform m_debugPanel;
        public Button m_okButton;

        public InputField m_cameraSpeedMin;
        public InputField m_cameraSpeedMax;
        public Text m_cameraSpeedNow;

        public InputField m_cameraDistanceMin;
        public InputField m_cameraDistanceMax;
        public Text m_cameraDistanceCur;


        public InputField m_cameraScaleThereshold;
        public Text m_curFingerDistance;
        public InputField m_cameraScaleSpeed;

        public Text m_curCameraRotation;

        public InputField m_cameraRotateArg_1;
        public InputField m_cameraRotateArg_2;
        public InputField m_cameraRotateArg_3;

        public InputField m_cameraMinRotation;
        public InputField m_cameraMaxRotation;

        /// <summary>
        /// Frame count and elapsed seconds for the current FPS window; both reset once the window
        /// reaches one second.
        /// </summary>
        private float m_timer;
        private int m_renderTimes;


        /// <summary>
        /// Fills the editable fields from the controller; called only when the panel opens.
        /// </summary>
        void RefreshStart()
        {
            m_cameraSpeedMin.text = EL_WorldCameraController.Instance.m_cameraMoveSpeedRange.x.ToString();
            m_cameraSpeedMax.text = EL_WorldCameraController.Instance.m_cameraMoveSpeedRange.y.ToString();

            m_cameraDistanceMin.text = EL_WorldCameraController.Instance.m_minDistance.ToString();
            m_cameraDistanceMax.text = EL_WorldCameraController.Instance.m_maxDistance.ToString();

            m_cameraScaleThereshold.text = EL_WorldCameraController.Instance.m_doubleTouchMoveThreshold.ToString();
            m_cameraScaleSpeed.text = EL_WorldCameraController.Instance.m_cameraScaleSpeed.ToString();

            m_cameraRotateArg_1.text = EL_WorldCameraController.Instance.m_rotateArg_1.ToString();
            m_cameraRotateArg_2.text = EL_WorldCameraController.Instance.m_rotateArg_2.ToString();
            m_cameraRotateArg_3.text = EL_WorldCameraController.Instance.m_rotateArg_3.ToString();

            m_cameraMinRotation.text = EL_WorldCameraController.Instance.m_minAngle.ToString();
            m_cameraMaxRotation.text = EL_WorldCameraController.Instance.m_maxAngle.ToString();
        }


        /// <summary>
        /// Updates the read-only labels; finger distance and camera pitch are shown with one
        /// decimal.
        /// </summary>
        void RefreshView()
        {
            m_cameraSpeedNow.text = EL_WorldCameraController.Instance.m_cameraMoveSpeed.ToString();                                                   
            m_cameraDistanceCur.text = EL_WorldCameraController.Instance.m_curDistance.ToString();
            m_curFingerDistance.text = string.Format("{0:0.0}", EL_WorldCameraController.Instance.m_lastTouchDistance);
            m_curCameraRotation.text = string.Format("{0:0.0}", EL_WorldCameraController.Instance.m_curCameraRotate);
        }

        void Awake()
        { 
            m_showDebugPanel.onClick.AddListener(ActiveDebugPanel);
            // The panel starts hidden until the toggle button is pressed.
            m_debugPanel.gameObject.SetActive(false);
            m_okButton.onClick.AddListener(Sync);
            // Read once here, so later resolution changes are not shown.
            m_screenSize.text = string.Format("Screen: {0} x {1}", Screen.width, Screen.height);
        }

        void ActiveDebugPanel()
        {
            m_debugPanel.gameObject.SetActive(!m_debugPanel.gameObject.activeSelf);

            // Checks the state after toggling, so the fields are filled only when the panel opens.
            if (m_debugPanel.gameObject.activeSelf)
            {
                RefreshStart();
                RefreshView();
            }

        }


        /// <summary>
        /// Writes the fields back in order; float.Parse throws on empty or non-numeric text, which
        /// leaves the assignments after that field undone.
        /// </summary>
        void Sync()
        {
            // x comes from the min field and y from the max field.
            EL_WorldCameraController.Instance.m_cameraMoveSpeedRange.Set(float.Parse(m_cameraSpeedMin.text), float.Parse(m_cameraSpeedMax.text));
            EL_WorldCameraController.Instance.m_minDistance = float.Parse(m_cameraDistanceMin.text);
            EL_WorldCameraController.Instance.m_maxDistance = float.Parse(m_cameraDistanceMax.text);
            EL_WorldCameraController.Instance.m_doubleTouchMoveThreshold = float.Parse(m_cameraScaleThereshold.text);
            EL_WorldCameraController.Instance.m_cameraScaleSpeed = float.Parse(m_cameraScaleSpeed.text);
            EL_WorldCameraController.Instance.m_rotateArg_1 = float.Parse(m_cameraRotateArg_1.text);
            EL_WorldCameraController.Instance.m_rotateArg_2 = float.Parse(m_cameraRotateArg_2.text);
            EL_WorldCameraController.Instance.m_rotateArg_3 = float.Parse(m_cameraRotateArg_3.text);
            EL_WorldCameraController.Instance.m_minAngle = float.Parse(m_cameraMinRotation.text);
            EL_WorldCameraController.Instance.m_maxAngle = float.Parse(m_cameraMaxRotation.text);
        }

        void Update()
        {
            m_renderTimes++;
            m_timer += Time.deltaTime;
            if (m_timer >= 1.0f)
            {
                // Average over the window: 58 frames in 1.02 seconds shows 56.9.
                m_textFPS.text = string.Format("FPS:  {0:0.0}", m_renderTimes / m_timer);
                m_timer = 0;
                m_renderTimes = 0;
            }

            if (m_debugPanel.gameObject.activeSelf)
            {
                // Live values follow the camera every frame while the panel is visible.
                RefreshView();
            }
        }
    }
}

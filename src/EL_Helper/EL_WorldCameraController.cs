/*
 * Drives a top-down world camera that follows a ground target transform. Setup raycasts two
 * reference poses onto the ground layer to place the target, find a world center and set the zoom
 * range. Each Update pans the target from a mouse drag or one finger, and changes m_curDistance
 * from the scroll wheel or a two-finger pinch. LateUpdate slides the target toward the zoom center
 * as the zoom progresses, then sets the pitch from the distance and places the camera behind the
 * target. The debug panel reads and writes the public fields through Instance.
 */
using UnityEngine;


namespace EL_Helper
{
	public class EL_WorldCameraController : MonoBehaviour 
	{

        #region 相机控制
        // 相机控制
        public float m_cameraMoveSpeed = 10;
        [SerializeField, Range(0.1f, 1.0f)] public float m_cameraMoveSmooth = 0.5f;
		public float m_cameraScaleSpeed = 10;
        /// <summary>
        /// True reads mouse input; false reads touches.
        /// </summary>
        public bool m_mouseMode = true;
        /// <summary>
        /// Change in finger spread, in pixels, needed before a pinch applies one zoom step.
        /// </summary>
        public float m_doubleTouchMoveThreshold = 50f;
        #endregion       
        public float m_rotateArg_1 = 5f;
        public float m_rotateArg_2 = 25f;
        public float m_rotateArg_3 = -15f;
        
        public float m_minAngle = 35f;
        public float m_maxAngle = 60f;
        
        #region 声明
        /// <summary>
        /// Looks the component up on the camera returned by Camera.main on first use and caches it.
        /// </summary>
        public static EL_WorldCameraController Instance
		{
			get
			{
				if(null == m_cameraController)
				{
					m_cameraController = Camera.main.GetComponent<EL_WorldCameraController>();	
				}
				return m_cameraController;
			}
		}
        
		/// <summary>
		/// Ground point the camera looks at; panning and zooming move this transform, and the
		/// camera follows it in LateUpdate.
		/// </summary>
		public Transform m_tranWorldCameraTarget;
        
        /// <summary>
        /// Ground point under the end pose; zooming out pulls the target toward it.
        /// </summary>
        private Vector3 m_worldCenter;
        private Camera m_camWorldCamera;
        private Transform m_tranWorldCamera;		
		/// <summary>
		/// Zoom range, measured in InitCameraTargetPos from the start and end poses to the target.
		/// </summary>
		public float m_minDistance;
		public float m_maxDistance;								
		public float m_curDistance;		
		/// <summary>
		/// Pan speed limits read by MoveCameraTarget.
		/// </summary>
		public Vector2 m_cameraMoveSpeedRange;
        public float m_curCameraRotate;
                
        private Quaternion m_startRotation;
        private Quaternion m_endRotation;
        private Vector3 m_startPosition;
        private Vector3 m_endPosition;
		private Vector2 m_cameraMoveDir;					
		private bool m_inited;			
		private int m_scaleDir;	// 0 1 -1 无 缩小 放大
        private static EL_WorldCameraController m_cameraController;

        /// <summary>
        /// Reference poses: the start pose gives the closest view, the end pose the farthest.
        /// </summary>
        [SerializeField]
        private Transform m_startPosAndRotation;
        [SerializeField]
        private Transform m_endCameraPosAndRotation;

        #endregion

        /// <summary>
        /// Lazy one-time setup; if the target is unassigned it logs an error and returns false, so
        /// a later read tries again.
        /// </summary>
        public bool Init
		{
			get
			{
				if(m_inited == false)
				{
					if(!m_tranWorldCameraTarget)
					{
						Debug.LogError("严重错误，相机控制器丢失目标啦！！！！");
						return m_inited;
					}
					m_camWorldCamera = GetComponent<Camera>();
					m_tranWorldCamera = m_camWorldCamera.transform;

					// InitCameraTargetPos below replaces this with the minimum distance.
					m_curDistance = m_maxDistance;
					m_scaleDir = 0;

                    Input.multiTouchEnabled = true;

                    InitCameraTargetPos();

					m_inited = true;
				}
				return m_inited;
			}
		}

        /// <summary>
        /// Order matters: the target must be placed on the ground before the two distances are
        /// measured from it.
        /// </summary>
        void InitCameraTargetPos()
        {
            RaycastHit hit;
            // Casts up to 1000 units along the end pose's forward on the ground layer; a miss
            // leaves the world center unchanged.
            Physics.Raycast(m_endCameraPosAndRotation.position, m_endCameraPosAndRotation.forward, out hit, 1000, m_groundLayer.value);
            if (hit.collider != null)
            {                
                m_worldCenter = hit.point;                               
            }
            else
            {
                Debug.LogError("初始化相机时出错，找不到世界中心");
            }


            Physics.Raycast(m_startPosAndRotation.position, m_startPosAndRotation.forward, out hit, 1000, m_groundLayer.value);
            if (hit.collider != null)
            {                
                m_tranWorldCameraTarget.position = hit.point;                
            }
            else
            {
                Debug.LogError("初始化相机时出错，找不到起始点");
            }

            m_startRotation = m_startPosAndRotation.rotation;
            m_endRotation = m_endCameraPosAndRotation.rotation;

            m_startPosition = m_startPosAndRotation.position;
            m_endPosition = m_endCameraPosAndRotation.position;

            m_minDistance = Vector3.Distance(m_startPosAndRotation.position, m_tranWorldCameraTarget.position);
            m_maxDistance = Vector3.Distance(m_endCameraPosAndRotation.position, m_tranWorldCameraTarget.position);
            m_curDistance = m_minDistance;

            // The camera starts exactly at the start pose, at minimum distance.
            m_tranWorldCamera.transform.position = m_startPosAndRotation.position;
            m_tranWorldCamera.transform.rotation = m_startPosAndRotation.rotation;            
        }

		/// <summary>
		/// Pans the target in its own plane against the input direction, so the ground follows the
		/// pointer. Speed is linear in zoom: y of the speed range at minimum distance, x at
		/// maximum, so with min 10, max 50 and current 30 it is halfway between them.
		/// </summary>
		public void MoveCameraTarget(Vector2 moveDir/* 单位方向 */, float multiple)
		{
			// 计算当前速度
			m_cameraMoveSpeed = Mathf.Lerp(m_cameraMoveSpeedRange.y, m_cameraMoveSpeedRange.x, (m_curDistance - m_minDistance)/ (m_maxDistance - m_minDistance));

            // 设置相机目标
            m_tranWorldCameraTarget.Translate(new Vector3(-moveDir.x, 0, -moveDir.y) * Time.deltaTime * m_cameraMoveSpeed * multiple, Space.Self);
		}

		/// <summary>
		/// 检查滚轮
		/// </summary>
		public int CheckCameraScale(float dir)
		{
			// Dead zone of 0.01 either way: 0.1 gives 1, -0.005 gives 0.
			if(dir > 0.01f)
			{
				return 1;
			}

			if(dir < -0.01f)
			{
				return -1;
			}

			return 0;
		}

        /// <summary>
        /// Finger spread at the last applied pinch step, in pixels.
        /// </summary>
        public float m_lastTouchDistance;
		/// <summary>
		/// Zoom distance from where the current zoom began to the limit it heads for; LateUpdate
		/// divides by it.
		/// </summary>
		public float m_scaleRemainDistance;
		/// <summary>
		/// Target position when the current zoom began.
		/// </summary>
		public Vector3 m_startScalePoint;
        public float m_twoFingerDistance;

        private Vector3 m_touch_0_start;
        bool m_touchScaling = false;
        bool m_singleTouch = false;
        Vector2 m_lastSingleTouchPosition;
        Vector2 m_lastTouchPoint_0;
        Vector2 m_lastTouchPoint_1;
        Vector3 m_scaleCenter;
		/// <summary>
		/// Ends a zoom; with direction 0 LateUpdate leaves the target alone.
		/// </summary>
		void StopScale()
		{
			m_scaleDir = 0;
			m_scaleRemainDistance = 0.001f;
		}


        void Start()
		{
			// Limits shaders to subshaders with LOD 100 or lower, then runs the lazy setup.
			Shader.globalMaximumLOD = 100;

            if (!Init)
			{
				return;
			}            
		}

		void Update()
		{
			#region Mouse
			if(m_mouseMode)
			{
				if(Input.GetMouseButtonDown(0))
				{
                    m_touch_0_start = Input.mousePosition;                                      
				}

				// Left drag pans: 50 pixels of movement since last frame gives a speed multiple of
				// 5.
				if(Input.GetMouseButton(0))
				{
                    // Mouse drag: the direction is normalized, and the magnitude comes from the
                    // distance moved divided by 10, so the /100 on the direction has no effect.
                    Vector3 moveDir = Input.mousePosition - m_touch_0_start;

                    float distance = Vector2.Distance(Input.mousePosition, m_touch_0_start);
                    m_touch_0_start = Input.mousePosition;
                    // 计算单位方向
                    Vector2 dir = new Vector2(moveDir.x / 100, moveDir.y / 100);
					dir.Normalize();

                    MoveCameraTarget(dir, distance / 10f);
				}

				// Pressing the right button starts a zoom session; scrolling while it is held
				// zooms.
				if(Input.GetMouseButtonDown(1))
				{
					m_scaleRemainDistance = m_curDistance - m_minDistance;
					m_startScalePoint = m_tranWorldCameraTarget.position;
                    m_scaleCenter = GetTouchPoint(Input.mousePosition);
                    m_scaleCenter.y = m_tranWorldCameraTarget.position.y;
                }
				else if(Input.GetMouseButton(1))
				{
					int dir = CheckCameraScale(Input.GetAxis("Mouse ScrollWheel"));

					// 当改变方向时
					if(m_scaleDir != dir && dir == -1)
					{
						// On a switch to zooming out, progress restarts from the current distance
						// toward the maximum and the target heads for the world center.
						m_scaleRemainDistance = m_maxDistance - m_curDistance;
						m_startScalePoint = m_tranWorldCameraTarget.position;
                        m_scaleCenter = m_worldCenter;
                        m_scaleCenter.y = m_tranWorldCameraTarget.position.y;
                    }
					else if(m_scaleDir != dir && dir == 1)
					{
						// On a switch to zooming in, the target heads for the ground point under
						// the cursor instead.
						m_scaleRemainDistance = m_curDistance - m_minDistance;
						m_startScalePoint = m_tranWorldCameraTarget.position;
                        m_scaleCenter = GetTouchPoint(Input.mousePosition);
                        m_scaleCenter.y = m_tranWorldCameraTarget.position.y;
                    }
					// A frame with no scroll stores 0, so the next scroll rebases the zoom from
					// the current position.
					m_scaleDir = dir;

                    m_curDistance -= m_scaleDir * m_cameraScaleSpeed * Time.deltaTime;
                    // Example: speed 10 at 60 fps moves about 0.17 units per frame, kept within
                    // the zoom range.
                    m_curDistance = Mathf.Clamp(m_curDistance, m_minDistance, m_maxDistance);
                }
				else if(Input.GetMouseButtonUp(1))
				{
					StopScale();
				}
			}

            #endregion


            // 当为手指时
            else
			{

                #region finger single touch
                // 每次触摸计算推拉
                if (Input.touchCount == 1)
                {
                    // Panning starts only on a touch that begins while not already panning, so the
                    // finger left after a pinch does not pan.
                    if (!m_singleTouch)
                    {
                        if(Input.GetTouch(0).phase == TouchPhase.Began)
                        {
                            m_singleTouch = true;
                            m_lastSingleTouchPosition = Input.GetTouch(0).position;
                        }                        
                    }

                    if ((Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled))
                    {
                        m_singleTouch = false;
                    }
                                     
                    if (m_singleTouch)
                    {
                        var moveDir = Input.GetTouch(0).position - m_lastSingleTouchPosition;
                        float distance = Vector2.Distance(Input.GetTouch(0).position, m_lastSingleTouchPosition);
                        // Distance moved this frame over 100, kept in 0.1 to 10: 30 pixels gives
                        // 0.3, 2 pixels gives 0.1.
                        distance = Mathf.Clamp(distance / 100f, 0.1f, 10);
                        m_lastSingleTouchPosition = Input.GetTouch(0).position;
                        MoveCameraTarget(moveDir.normalized, distance);
                    }
                }

                #endregion

                #region finger double Touch
                else if (Input.touchCount > 1)
                {
                    // A pinch starts when the second finger lands while no pinch runs; the first
                    // spread and the ground point under the midpoint are recorded.
                    if (!m_touchScaling && Input.GetTouch(1).phase == TouchPhase.Began)
                    {
                        m_touchScaling = true;
                        m_lastTouchPoint_0 = Input.GetTouch(0).position;
                        m_lastTouchPoint_1 = Input.GetTouch(1).position;

                        m_lastTouchDistance = Vector2.Distance(m_lastTouchPoint_0, m_lastTouchPoint_1);
                        m_scaleCenter = GetTouchPoint(Vector2.Lerp(m_lastTouchPoint_1, m_lastTouchPoint_0, 0.5f));

                        m_scaleRemainDistance = m_curDistance - m_minDistance;
                        m_startScalePoint = m_tranWorldCameraTarget.position;
                    }
                    else if (Input.GetTouch(1).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Canceled || Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
                    {
                        // Lifting either finger ends both pinch and pan and stops the zoom.
                        m_touchScaling = false;
                        m_singleTouch = false;
                        StopScale();
                    }

                    if (m_touchScaling)
                    {
                        m_lastTouchPoint_0 = Input.GetTouch(0).position;
                        m_lastTouchPoint_1 = Input.GetTouch(1).position;

                        float distance = Vector2.Distance(m_lastTouchPoint_0, m_lastTouchPoint_1);                        
                        // The spread is measured from the last zoom step, so a slow pinch builds
                        // up to the threshold over several frames.
                        float step = Mathf.Abs(distance - m_lastTouchDistance);

                        // Example: with threshold 50, a spread going from 200 to 260 passes and
                        // zooms in; one step changes the distance by one frame of
                        // m_cameraScaleSpeed.
                        if (step >= m_doubleTouchMoveThreshold)
                        {
                            int dir = CheckCameraScale(distance - m_lastTouchDistance);


                            if (m_scaleDir != dir && dir == -1)
                            {
                                m_scaleRemainDistance = m_maxDistance - m_curDistance;
                                m_startScalePoint = m_tranWorldCameraTarget.position;
                                m_scaleCenter = m_worldCenter;
                                m_scaleCenter.y = m_tranWorldCameraTarget.position.y;
                            }
                            else if (m_scaleDir != dir && dir == 1)
                            {
                                m_scaleRemainDistance = m_curDistance - m_minDistance;
                                m_startScalePoint = m_tranWorldCameraTarget.position;
                                m_scaleCenter = GetTouchPoint(Vector2.Lerp(m_lastTouchPoint_1, m_lastTouchPoint_0, 0.5f));
                            }
                            m_scaleDir = dir;

                            m_curDistance -= m_scaleDir * Time.deltaTime * m_cameraScaleSpeed;
                            m_curDistance = Mathf.Clamp(m_curDistance, m_minDistance, m_maxDistance);
                            // Only an applied step resets the base spread.
                            m_lastTouchDistance = distance;
                        }
                    }
                    
                }
                #endregion
                
                else
                {
                    // With no touches both gesture flags clear.
                    m_touchScaling = false;
                    m_singleTouch = false;
                }
                                                        
            }
			
        }

		/// <summary>
		/// Runs after every Update, so this frame's zoom is applied before the camera is placed.
		/// </summary>
		void LateUpdate()
		{
			switch(m_scaleDir)
			{
			case 1:
				if(m_scaleRemainDistance > 1f)
				{
                    // Zooming in: rate runs from 1 at the zoom start to 0 at minimum distance.
                    // With min 10 and a zoom begun at 30, reaching 20 puts the target halfway from
                    // its start point to the zoom center.
                    m_tranWorldCameraTarget.position = CalcLerpIn2D(m_scaleCenter, m_startScalePoint, (m_curDistance - m_minDistance) / m_scaleRemainDistance);
                }

				break;
			case -1:
				if(m_scaleRemainDistance > 1f)
				{
                    // Zooming out: rate runs from 1 at the zoom start to 0 at maximum distance,
                    // where the target reaches the world center.
                    m_tranWorldCameraTarget.position = CalcLerpIn2D(m_scaleCenter, m_startScalePoint, (m_maxDistance - m_curDistance) / m_scaleRemainDistance);
                }

				break;
			default:
				//为0 处于静止状态，不用跟随改变
				break;
			}

			LerpCameraToTarget();
		}


        /// <summary>
        /// Ground point under a screen position; returns Vector3.zero when the ray hits nothing on
        /// the ground layer within 1000 units.
        /// </summary>
        Vector3 GetTouchPoint(Vector2 screenPoint)
        {
            var point = new Vector3(screenPoint.x, screenPoint.y);
            Ray ray = m_camWorldCamera.ScreenPointToRay(point);

            RaycastHit hit;
            Physics.Raycast(ray, out hit, 1000f, (int)m_groundLayer);
            if (hit.collider != null)
            {                
                return hit.point;
            }
            return Vector3.zero;
        }

        void LerpCameraToTarget()
        {
            // 相机跟随目标
            UpdateCameraRotation();

            // Placed after rotating, using the new forward, so the camera sits m_curDistance
            // behind the target.
            m_tranWorldCamera.position = m_tranWorldCameraTarget.position - m_tranWorldCamera.forward * m_curDistance;
            
        }


        private float m_lastDistance;

		/// <summary>
		/// Interpolates only x and z and keeps start's height; within 0.01 units horizontally it
		/// returns to's x and z directly.
		/// </summary>
		Vector3 CalcLerpIn2D(Vector3 start, Vector3 to, float rate)
		{         
            if(CalcDistance(start, to) <= 0.01f)
			{
				start.x = to.x;
				start.z = to.z;
				return start;
			}
			
			float height = start.y;
			start.y = 0;
			to.y = 0;

			Vector3 finalPos = Vector3.Lerp(start, to, rate);
			finalPos.y = height;
			return finalPos;
		}

		/// <summary>
		/// Horizontal distance, ignoring height.
		/// </summary>
		float CalcDistance(Vector3 v1, Vector3 v2)
		{
			v1.y = 0;
			v2.y = 0;

			return Vector3.Distance(v1, v2);
		}
        
		/// <summary>
		/// Copy of newVec3 with its y replaced.
		/// </summary>
		Vector3 ResetVec3(float y, Vector3 newVec3)
		{
			return new Vector3(newVec3.x, y, newVec3.z);
		}
        
        public LayerMask m_groundLayer;

		/// <summary>
		/// Editor view: red sphere at the zoom center, blue at the zoom start point, yellow cube at
		/// the target.
		/// </summary>
		void OnDrawGizmos()
		{            
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(m_scaleCenter, 1f);
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(m_startScalePoint, 1f);

            Gizmos.color = Color.yellow;
            Gizmos.DrawCube(m_tranWorldCameraTarget.position, Vector3.one);
        }

        /// <summary>
        /// Uses each pose's x Euler angle, which Unity reports in 0 to 360. With start pitch 35,
        /// end pitch 60 and the distance halfway through the range, the result is 47.5.
        /// </summary>
        float CalcCameraRotate()
        {
            float rate = (m_curDistance - m_minDistance) / (m_maxDistance - m_minDistance);

            float startAngle = m_startRotation.eulerAngles.x;
            float endAngle = m_endRotation.eulerAngles.x;
            return Mathf.Lerp(startAngle, endAngle, rate);
        }

        void UpdateCameraRotation()
        {
            m_curCameraRotate = CalcCameraRotate();
           
            // Only pitch is kept, yaw and roll become zero, and each frame closes half the
            // remaining rotation gap.
            m_tranWorldCamera.rotation = Quaternion.Lerp(m_tranWorldCamera.rotation, Quaternion.AngleAxis(m_curCameraRotate, Vector3.right), 0.5f);
        }
    }
}

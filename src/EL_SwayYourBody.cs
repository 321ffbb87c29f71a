using UnityEngine;
using UnityEngine.UI;
using EL_Helper;
using ELTools;
using BrilaRex;

public class EL_SwayYourBody : MonoBehaviour
{
    bool m_inited;

    [SerializeField]
    Transform m_tranSway;
    [SerializeField]
    float m_startSpeed;
    [SerializeField]
    float m_maxSwayAngle;
    float m_curSwayAngle;

    // Use this for initialization
    void Start()
    {

    }

    void Init()
    {
        if (m_inited) return;
        m_inited = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_tranSway)
        {
            // Sine of game time keeps the angle between minus and plus m_maxSwayAngle; e.g. speed
            // 2 at time 0.785 gives about the full angle.
            m_curSwayAngle = Mathf.Sin(Time.time * m_startSpeed) * m_maxSwayAngle;
            // Sets world rotation, so any X or Y rotation on the target is replaced.
            m_tranSway.rotation = Quaternion.Euler(0f, 0f, m_curSwayAngle);
        }
    }
}

/*
 * Tank component whose health lives in the EXPTankData given to Init; CurHp, SetHp and HPValue
 * read or write through it, so they throw after release clears it.
 */
using UnityEngine;
using UnityEngine.UI;

public class EXPTank : MonoBehaviour
{
    public const float Speed = 1;
    public const int TurnSpeed = 10;
    public const int GunSpeed = 30;
    public const int HPMax = 100;

    public Transform Body;
    public Transform Gun;
    public Transform AtkTransform;
    public Rigidbody m_Rigidbody;

    public Slider HPSlider;
    public EXPTankData data;
    public void Init(EXPTankData data)
    {
        this.data = data;
    }

    public int CurHp
    {
        get { return data.CurHp; }
    }

    /// <summary>
    /// Negative values become 0; values above HPMax are kept.
    /// </summary>
    public int SetHp(int hp)
    {
        data.CurHp = hp;
        if (data.CurHp < 0)
            data.CurHp = 0;
        return data.CurHp;
    }
    public void release()
    {
        data = null;
    }

    public float HPValue()
    {
        // 75 HP gives 0.75.
        return CurHp / (float)HPMax;
    }
}

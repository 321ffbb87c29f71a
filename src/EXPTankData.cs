/*
 * Plain record for one player's tank, set through the constructor, whose arguments map in order to
 * UserId, NickName, CurHp, Camp and Score.
 */
using UnityEngine;
public class EXPTankData
{
    /// <summary>
    /// 房间内用户ID?
    /// </summary>
    public int UserId;
    public string NickName;
    public int CurHp;
    /// <summary>
    /// 1:红，2:蓝，3:主机红，4主机蓝
    /// </summary>
    public int Camp;
    public int Score;

    public EXPTankData(int roomUserID,string nickName, int hp, int camp, int score)
    {
        UserId = roomUserID;
        NickName = nickName;
        CurHp = hp;
        Camp = camp;
        Score = score;
    }
}

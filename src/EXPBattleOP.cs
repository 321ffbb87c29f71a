/*
 * Holds three skill button objects assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EXPBattleOP : MonoBehaviour {

    public GameObject SkillBtn_1;
    public GameObject SkillBtn_2;
    public GameObject SkillBtn_3;
}

/*
 * ScriptableObject records describing one object to load: bundle and asset names, local transform
 * values and resource type; BuildingData adds no fields.
 */
using UnityEngine;
namespace EL_Helper
{
    public class BuildingData : CommonData {}

    //一些ScriptableObject的基础数据类
    public class CommonData : ScriptableObject
    {
        public bool preLoad;
        public bool already;
        public int index;
        public string bundleName;
        public string assetName;
        public string objName;
        public Vector3 localPos;
        public Vector3 localScale;
        public Vector3 localRotation;
        public ResType resType;
    }
}

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using System.Collections.Generic;
using System;
using System.Linq;

namespace DOW{
    /// <summary>
    /// 主要针对单叶动特效，锁定host区域，不让特效出界
    /// </summary>
    public class MaskForEff : Mask 
    {
        //边界 x为左 y为下 z为右 w为上
	    private Vector4 m_bounds;        
	    private List<Material> effectedMat = new List<Material>();
	    bool inited = false;
	
	    /// <summary>
	    /// The clip rect is (left, bottom, right, top) in world space. It is read from the
	    /// RectTransform on first access and then cached until the rect changes or moves.
	    /// Setting a different value pushes it to every registered material.
	    /// </summary>
	    public Vector4 bounds{
		    get{
				if(!inited){
					m_bounds=GetWorldCorners();
				    inited=true;
				}
				return m_bounds;
			}
			set{
				if (m_bounds != value)
				{
					m_bounds = value;
					SetClipBoundForMaterials();
				}
			}
	    }
	
	
	    private Vector4 GetWorldCorners(){
		    Vector3[] corners = new Vector3[4];
		    RectTransform rectTran = this.transform as RectTransform;
		    rectTran.GetWorldCorners(corners);
            //BottomLeft TopLeft TopRight BottomRight
		    float l = corners[0].x; //左
		    float r = corners[2].x; //右
		    float d = corners[0].y; //下
		    float u = corners[2].y; //上
		    return new Vector4(l,d,r,u);
	    }
	
	    protected override void OnRectTransformDimensionsChange(){
		    base.OnRectTransformDimensionsChange();
		    inited = false;
		    SetClipBoundForMaterials();
	    }
	
	    // A move sends no dimension change, so the bounds follow it here.
	    void LateUpdate(){
		    if(transform.hasChanged){
			    transform.hasChanged = false;
			    inited = false;
			    SetClipBoundForMaterials();
		    }
	    }
	
	    public void SetClipBoundForMaterials(){
		    foreach (var item in effectedMat)
            {
                SetClipBoundForMaterial(item);		    
            }
	    }
	
	    /// <summary>
	    /// The material's shader must expose _MinX/_MinY/_MaxX/_MaxY. A rect from (0,0) to (4,2)
	    /// sends 0, 0, 4, 2.
	    /// </summary>
	    public void SetClipBoundForMaterial(Material mat){
		    mat.SetFloat("_MinX", bounds[0]);
		    mat.SetFloat("_MinY", bounds[1]);
		    mat.SetFloat("_MaxX", bounds[2]);
		    mat.SetFloat("_MaxY", bounds[3]);

	    }
	
	    /// <summary>
	    /// Duplicates are ignored. A newly added material gets the current bounds at once.
	    /// </summary>
	    public void AddEffectedMaterial(Material mat){
            if (!effectedMat.Contains(mat))
            {
                effectedMat.Add(mat);
                SetClipBoundForMaterial(mat);
            }
	    }
	
	    /// <summary>
	    /// A null array throws when the foreach starts.
	    /// </summary>
	    public void AddEffectedMaterials(Material[] mat){
		    foreach (Material item in mat)
            {
                AddEffectedMaterial(item);
            }
	    }
    }
}

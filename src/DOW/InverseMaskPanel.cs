using UnityEngine;
using UnityEngine.UI;
namespace DOW{
//limitation is that it will mask only 1 object per itself
public class InverseMaskPanel : MonoBehaviour {

	public RectTransform touchAera;
	public RectTransform maskAera;
	Vector2 screenSize=new Vector2();

	// Use this for initialization
	void Awake () {

		if (touchAera==null) {
		}
		if(touchAera.gameObject.GetComponent<InverseMask>()==null) {
		}
		if(touchAera.gameObject.GetComponent<InverseImage>()==null) {
		}

		if (maskAera==null) {
		}
		if(maskAera.gameObject.GetComponent<InverseImage>()==null) {
		}
		
	}

	// Use this for initialization
	void Start () {
	}
	/// <summary>
	/// The rect position goes into anchoredPosition, so it is relative to the anchors, not screen
	/// pixels. maskAera gets the negated offset, for example (100,50) becomes (-100,-50).
	/// </summary>
	public void SetTouchRect(Rect rect){
		this.touchAera.anchoredPosition=rect.position;
		this.touchAera.sizeDelta=rect.size;
		this.maskAera.anchoredPosition = - touchAera.anchoredPosition;
	}

	public void SetTouchRect(float x,float y,float width ,float height){
		SetTouchRect(new Rect(x,y,width,height));
	}
}
}

using UnityEngine;
using UnityEngine.UI;
public class SetLoadingFillAmount : MonoBehaviour {

    public Image fill;
    public Text txt_fill;
	// Use this for initialization
	void Start () {
	    
	}

    void OnEnable()
    {
        // Truncates to two decimals, so a fillAmount of 0.12345 shows as 12.34%.
        txt_fill.text = (int)(fill.fillAmount * 10000) / 100f + "%";
    }
	// Update is called once per frame
	void Update () {
        txt_fill.text = (int)(fill.fillAmount * 10000) / 100f + "%";
	}
}

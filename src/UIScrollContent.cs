using UnityEngine;

public class UIScrollContent : MonoBehaviour {
	Vector2 touchfirst=Vector2.zero;
	Vector2 touchsecond=Vector2.zero;
	// Use this for initialization
	void Start () {
		transform.localPosition=new Vector3(0,0,0);
		// The first image starts enlarged at 0.8. Images not on the current page are shrunk to
		// 0.5.
		GameObject.Find("Image (0)").GetComponent<RectTransform>().localScale=new Vector3(0.8f,0.8f,0.8f);
	}
	void OnGUI () {

		// A swipe is the x change between mouse down and mouse up. Any nonzero change moves
		// exactly one page, whatever its length.
		if(Event.current.type==EventType.MouseDown){
			touchfirst=Event.current.mousePosition;
		}
		if(Event.current.type==EventType.MouseUp){
			touchsecond=Event.current.mousePosition;
			float pos_y=transform.localPosition.y;
			// Each page is 510 units along y. At y = 1020, page is 2: "Image (2)" shrinks and a
			// neighbour grows.
			float page=pos_y/510.0f;
			if(touchsecond.x < touchfirst.x){
				// Moving forward stops at y = 5100, which is page 10.
				if(pos_y<5100){
					transform.localPosition=new Vector3(0,pos_y+510,0);
					GameObject.Find("Image ("+page+")").GetComponent<RectTransform>().localScale=new Vector3(0.5f,0.5f,0.5f);
					GameObject.Find("Image ("+(page+1)+")").GetComponent<RectTransform>().localScale=new Vector3(0.8f,0.8f,0.8f);
				}
			}       
			if(touchsecond.x >touchfirst.x ){
				if(pos_y>0){
					transform.localPosition=new Vector3(0,pos_y-510,0);
					GameObject.Find("Image ("+page+")").GetComponent<RectTransform>().localScale=new Vector3(0.5f,0.5f,0.5f);
					GameObject.Find("Image ("+(page-1)+")").GetComponent<RectTransform>().localScale=new Vector3(0.8f,0.8f,0.8f);
				}
			}
			
		}
		
		
	}
	/// <summary>
	/// Jumps straight to a page: the current page's image shrinks and the new page's grows.
	/// </summary>
	public void ButtonClick(int value){
		float page=transform.localPosition.y/510.0f;
		transform.localPosition=new Vector3(0,value*510,0);
		GameObject.Find("Image ("+page+")").GetComponent<RectTransform>().localScale=new Vector3(0.5f,0.5f,0.5f);
		GameObject.Find("Image ("+value+")").GetComponent<RectTransform>().localScale=new Vector3(0.8f,0.8f,0.8f);
	}
}

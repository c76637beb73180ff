/*
 * Fades its object to a translucent trigger at start and, once something leaves that trigger,
 * fades it fully opaque and turns it solid.
 */
using UnityEngine;

public class Appearer : MonoBehaviour {
	int anim1;
	int anim2;
	public float startingAlpha = 0.4f;


	void Start () {
		gameObject.GetComponent<Collider2D> ().isTrigger = true;
		anim1 = LeanTween.alpha (gameObject, startingAlpha, 0.001f).id;
	}

	void OnTriggerExit2D(Collider2D other){
		LeanTween.cancel (gameObject);
		LeanTween.alpha(gameObject,1.0f,0.3f).setOnComplete(onFade);
		gameObject.GetComponent<Collider2D> ().isTrigger = false;
	}

	public void onFade(){
	
	}
}
